/*
 * Provides unit and sampling helpers: converting watt-hours to gigajoules, and reading the time
 * step between the first two timestamps of a DataFrame.
 */
using System;
using System.Linq;
using Microsoft.Data.Analysis;

namespace LANVANIX.CSVParser.Models
{
    public class Utility
    {
        public static double ConvertWhToGJ(double wattHours)
        {
            // One Wh is 3600 J, or 3.6e-6 GJ, so 1,000,000 Wh gives 3.6 GJ.
            return wattHours * 0.0000036;
        }

        public static double CalcTimeInterval(DataFrame df)
        {
            if (df == null || df.Rows.Count < 2)
            {
                throw new ArgumentException("DataFrameには少なくとも2行必要です。", nameof(df));
            }

            if (!df.Columns.Any(col => col.Name == "DateTime"))
            {
                throw new ArgumentException("DataFrameにDateTimeカラムが存在しません。", nameof(df));
            }

            // Only the first two rows are used, and their cells must be DateTime. A 30-minute step
            // returns 0.5.
            var timeInterval = (DateTime)df["DateTime"][1] - (DateTime)df["DateTime"][0];

            return timeInterval.TotalHours;
        }

    }
}
