/*
 * Maps a title to a pair of Y values from a table sorted by title, returning stored pairs on exact
 * match and interpolating otherwise; AddOrUpdateTitleValue edits the table while keeping that
 * order.
 */
using System.Collections.Generic;

namespace LANVANIXViewer.ViewModels {
    public class YValueCalculator {
        /// <summary>
        /// Kept in ascending Title order, which the bracketing scan in CalculateYValues depends on.
        /// </summary>
        private List<(double Title, double Y1, double Y2)> titleYValues;
        public YValueCalculator() {
            titleYValues = new List<(double, double, double)>
            {
                (10, 45, 55),
                (20, 55, 67),
                (50, 98, 107)
            };
        }
        public (double y1, double y2) CalculateYValues(double title) {
            foreach (var entry in titleYValues) {
                if (entry.Title == title) {
                    return (entry.Y1, entry.Y2);
                }
            }

            // If exact match is not found, interpolate between closest lower and upper values
            var lowerBound = titleYValues[0];
            var upperBound = titleYValues[titleYValues.Count - 1];

            for (int i = 0; i < titleYValues.Count - 1; i++) {
                if (titleYValues[i].Title <= title && titleYValues[i + 1].Title >= title) {
                    lowerBound = titleYValues[i];
                    upperBound = titleYValues[i + 1];
                    break;
                }
            }

            // Example: title 15 lies between 10 and 20, giving Y1 = 45 + 5*10/10 = 50 and Y2 = 55
            // + 5*12/10 = 61.
            double interpolatedY1 = LinearInterpolation(lowerBound.Title, lowerBound.Y1, upperBound.Title, upperBound.Y1, title);
            double interpolatedY2 = LinearInterpolation(lowerBound.Title, lowerBound.Y2, upperBound.Title, upperBound.Y2, title);

            return (interpolatedY1, interpolatedY2);
        }

        private double LinearInterpolation(double x0, double y0, double x1, double y1, double x) {
            return y0 + (x - x0) * (y1 - y0) / (x1 - x0);
        }

        public void AddOrUpdateTitleValue(double title, double y1, double y2) {
            for (int i = 0; i < titleYValues.Count; i++) {
                if (titleYValues[i].Title == title) {
                    titleYValues[i] = (title, y1, y2);
                    return;
                }
            }
            // Inserting before the first larger title keeps the order; with none larger, the entry
            // is appended.
            int insertIndex = titleYValues.FindIndex(entry => entry.Title > title);
            if (insertIndex < 0) {
                insertIndex = titleYValues.Count;
            }
            titleYValues.Insert(insertIndex, (title, y1, y2));
        }
    }
}
