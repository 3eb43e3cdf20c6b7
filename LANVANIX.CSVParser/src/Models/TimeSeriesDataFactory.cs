/*
 * Reads a CSV file into a DataFrame with one parsed DateTime column followed by double columns,
 * then builds chart series and heat-load results from that frame. Load works on a copy of the file
 * in a shared temp folder, lowercases the headers and drops rows made only of commas. It then
 * parses the text with DataFrame.LoadCsv, removes ColumnN columns and converts the rest through
 * ConvertToDoubleDataFrame. The Create methods group the rows by day, by hour or by year and
 * month. They also group columns by a room number that follows a prefix taken from
 * resultPrefixDic. RemoveLessThanOneMonth trims partial months, FilterByPeriod slices rows by a
 * Period, and the post-processing methods add up per-room results for a chosen set of room
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using CsvHelper;
using Microsoft.Data.Analysis;

namespace LANVANIX.CSVParser.Models;

public static class TimeSeriesDataFactory
{
    /// <summary>
    /// One static lock shared by every Load call in the process, so the clear-copy-read sequence on
    /// the temp folder runs for one caller at a time.
    /// </summary>
    private static readonly object TempDirLock = new();

    /// <summary>
    /// Loads a CSV file and converts it into a <see cref="TimeSeriesData"/> object.
    /// </summary>
    /// <param name="filePath">The file path of the CSV file to load.</param>
    /// <exception cref="InvalidDataException">
    /// Thrown when the 'DateTime' column cannot be found or processed.
    /// </exception>
    public static TimeSeriesData Load(string filePath)
    {
        // Collects one series per value column, keyed by column name, plus the converted frame at
        // the end.
        var timeSeriesData = new TimeSeriesData();

        DataFrame df;

        // Every load first empties this shared temp folder, so loads take turns with it until
        // their copy has been read; otherwise two loads running at once delete each other's copies.
        string[] csvLines;
        lock (TempDirLock)
        {
            // A fixed per-user folder under local application data, so every Load call in the
            // process uses the same path.
            var tempDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "LANVANIX UI", "temp");

            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }
            else
            {
                // Deletes every file left from earlier loads. A file held open elsewhere makes
                // File.Delete throw, and the load aborts before the copy.
                foreach (var file in Directory.GetFiles(tempDir))
                {
                    File.Delete(file);
                }
            }

            // copy the original CSV file to the temp directory
            var fileName = Path.GetFileName(filePath);
            var tempFilePath = Path.Combine(tempDir, fileName);
            // Only the file name is kept, so a source with the same name from another directory
            // lands on the same path; the overwrite flag makes File.Copy replace it instead of
            // throwing.
            File.Copy(filePath, tempFilePath, true);

            // The whole file is read into memory while the lock is still held. Once the lock is
            // released, another load may delete the copy without affecting this one.
            csvLines = File.ReadAllLines(tempFilePath);
        }

        // Convert column names to lowercase
        var headers = csvLines[0].Split(',');
        for (int i = 0; i < headers.Length; i++) headers[i] = headers[i].Trim().ToLowerInvariant();
        csvLines[0] = string.Join(",", headers);

        // Remove empty lines
        var cleanedLines = csvLines.AsParallel().AsOrdered()
            .Where(line => !Regex.IsMatch(line, @"^\s*(,\s*)+$"))
            .ToArray();

        // AsOrdered keeps the parallel filter in the original line order. The pattern needs at
        // least one comma, so ",,," and " , " are dropped but a fully empty line is kept.
        var csvContent = string.Join(Environment.NewLine, cleanedLines);

        // The cleaned text is re-encoded as UTF-8 so LoadCsv can read it from an in-memory stream
        // instead of the temp copy.
        using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(csvContent)))
        {
            // LoadCsv infers each column's type from the data, and ConvertToDoubleDataFrame later
            // turns every non-date cell into a double through its string form.
            df = DataFrame.LoadCsv(stream);
        }

        // Prints up to five rows to the console. Math.Min keeps the count within the row count,
        // which is a long and is cast to int for Head.
        Console.WriteLine(df.Head((int)Math.Min(5, df.Rows.Count)).ToString());
        Console.WriteLine("-----------------------\n\n");

        // RemoveNullColumn runs before conversion, so columns named Column plus digits never reach
        // the double parse, which throws on text. Since the headers were lowercased first, the
        // case-sensitive pattern only matches names not taken from the header line.
        RemoveNullColumn(df);
        var doubleDataFrame = ConvertToDoubleDataFrame(df);

        foreach (var column in doubleDataFrame.Columns)
        {
            if (column == null) continue;
            // The DateTime column is the time axis paired with every other column, so it gets no
            // series of its own.
            if (string.Equals(column.Name, "DateTime", StringComparison.OrdinalIgnoreCase)) continue;

            ObservableCollection<DoubleValue> dataValues = [];
            // Looked up by the exact name "DateTime", which is the name ConvertToDoubleDataFrame
            // always gives the rebuilt column.
            var dateTimeColumn = doubleDataFrame.Columns["DateTime"];

            // Every row is taken, so each series starts at StartDate and has one point per row.
            for (var idx = 0; idx < doubleDataFrame.Rows.Count; idx++)
            {
                // The casts rely on the converted frame: DateTime cells hold DateTime values and
                // other cells hold doubles. Empty cells arrive as NaN, and unparseable dates
                // arrive as DateTime.MinValue.
                dataValues.Add(new DoubleValue((DateTime)dateTimeColumn![idx]!, (double)column[idx]!));
            }

            // The indexer assignment replaces any earlier entry with the same key instead of
            // throwing.
            timeSeriesData.DataColumnsDic[column.Name] = dataValues;
        }

        // The converted frame is kept so the Create methods can regroup the same rows later.
        timeSeriesData.DataFrame = doubleDataFrame;

        return timeSeriesData;
    }

    /// <summary>
    /// Converts a DataFrame to a double DataFrame.
    /// </summary>
    /// <exception cref="InvalidDataException">
    /// Thrown when the 'DateTime' column does not exist in the DataFrame.
    /// Or the value in the 'DateTime' column is not in the correct format.
    /// </exception>
    private static DataFrame ConvertToDoubleDataFrame(DataFrame df)
    {
        // The comparison below is ordinal and case-sensitive and runs against the lowercased
        // header names, so the match depends on how DataFileColumns.DateTimeCol is spelled.
        var dtcol = DataFileColumns.DateTimeCol;

        if (df.Columns.All(col => col.Name != dtcol))
        {
            throw new InvalidDataException($"The column '{dtcol}' does not exist in the DataFrame.");
        }

        var dateColumn = df.Columns[dtcol];

        if (dateColumn == null)
        {
            throw new InvalidDataException($"The '{dtcol}' column cannot be found or is not in the correct format.");
        }

        List<DateTime> dateTimes = [];

        // Each cell is parsed from its string form with the current culture. A null or unparseable
        // cell, such as "abc", becomes DateTime.MinValue instead of throwing, so the new column
        // keeps one entry per row.
        foreach (var value in dateColumn)
        {
            if (value != null && DateTime.TryParse(value.ToString(), out var dateTime))
            {
                dateTimes.Add(dateTime);
            }
            else
            {
                dateTimes.Add(DateTime.MinValue);
            }
        }

        // The rebuilt column is always named "DateTime", whatever the source column was called.
        // The other methods in this class look it up by that exact name.
        var dateTimeColumn = new DateTimeDataFrameColumn("DateTime", dateTimes);

        // This mutates the frame passed in: the parsed column goes to index 0 and the original
        // text column is removed.
        df.Columns.Insert(0, dateTimeColumn);
        df.Columns.Remove(dateColumn);

        var doubleDf = new DataFrame();
        // The same column instance is added to the new frame, so the result starts with DateTime
        // and then the converted columns in their original order.
        doubleDf.Columns.Add(dateTimeColumn);

        foreach (var column in df.Columns)
        {
            // Every column whose name equals "DateTime" ignoring case is left out, not only the
            // one built above.
            if (!string.Equals(column.Name, "DateTime", StringComparison.OrdinalIgnoreCase))
            {
                List<double> values = [];

                foreach (var value in column)
                {
                    // An empty cell becomes NaN, so the column keeps one value per row, as long as
                    // the DateTime column.
                    if (value == null)
                    {
                        values.Add(double.NaN);
                        continue;
                    }

                    // Parsed from the cell's string form with the current culture. A column
                    // LoadCsv typed as text or boolean, for example a cell "n/a", fails here and
                    // stops the whole load.
                    if (double.TryParse(value.ToString(), out var doubleValue))
                    {
                        values.Add(doubleValue);
                    }
                    else
                    {
                        // The message shows the offending cell value after the word "Index", not
                        // its row position.
                        throw new InvalidDataException($"The value in the {column.Name} column is incorrect.\n" +
                                                       $" Index : {value}");
                    }
                }

                // Each rebuilt column keeps its name and has one value per row, the same length as
                // the DateTime column.
                var doubleColumn = new DoubleDataFrameColumn(column.Name, values);
                doubleDf.Columns.Add(doubleColumn);
            }
        }

        return doubleDf;
    }

    /// <summary>
    /// Removes columns with names matching the pattern ColumnXX, 
    /// where XX represents the index of the column from the specified DataFrame.
    /// </summary>
    /// <param name="df">The DataFrame from which to remove the columns.</param>
    private static void RemoveNullColumn(DataFrame df)
    {
        // The pattern is anchored and case-sensitive: "Column12" matches, while "column12" and
        // "Column12a" do not.
        const string pattern = @"^Column\d+$";
        Regex regex = new Regex(pattern);

        // ToList takes a snapshot, so removing from df.Columns inside the loop does not disturb
        // the enumeration. The frame passed in is changed in place.
        foreach (var col in df.Columns.ToList())
        {
            if (regex.IsMatch(col.Name))
            {
                df.Columns.Remove(col);
            }
        }
    }

    /// <summary>
    /// Groups rows by the calendar date of the DateTime cell, in order of first appearance, and
    /// averages the column per day. For example, 24 hourly values from 1 to 24 give 12.5. One NaN
    /// row makes that day's average NaN, and a non-double column throws on the cast.
    /// </summary>
    public static ObservableCollection<DoubleValue> CreateDailyAverageList(DataFrame df, string columnName)
    {
        var groupedData = df.Rows
            .GroupBy(row => ((DateTime)row["DateTime"]).Date);

        ObservableCollection<DoubleValue> dailyAverageValues = [];

        foreach (var group in groupedData)
        {
            var date = group.Key;
            var average = group.Select(row => (double)row[columnName]).Average();
            dailyAverageValues.Add(new DoubleValue(date, average));
        }

        return dailyAverageValues;
    }

    /// <summary>
    /// Same daily grouping as the average list, taking the maximum. Enumerable.Max on doubles
    /// returns NaN only if every value of the day is NaN.
    /// </summary>
    public static ObservableCollection<DoubleValue> CreateDailyMaxList(DataFrame dataFrame, string columnName)
    {
        var groupedData = dataFrame.Rows
            .GroupBy(row => ((DateTime)row["DateTime"]).Date);

        ObservableCollection<DoubleValue> dailyMaxValues = [];

        foreach (var group in groupedData)
        {
            var date = group.Key;
            var max = group.Select(row => (double)row[columnName]).Max();
            dailyMaxValues.Add(new DoubleValue(date, max));
        }

        return dailyMaxValues;
    }

    /// <summary>
    /// Same daily grouping, taking the minimum. Enumerable.Min on doubles returns NaN as soon as
    /// the day has one NaN value.
    /// </summary>
    public static ObservableCollection<DoubleValue> CreateDailyMinList(DataFrame dataFrame, string columnName)
    {
        var groupedData = dataFrame.Rows
            .GroupBy(row => ((DateTime)row["DateTime"]).Date);

        ObservableCollection<DoubleValue> dailyMinValues = [];

        foreach (var group in groupedData)
        {
            var date = group.Key;
            var min = group.Select(row => (double)row[columnName]).Min();
            dailyMinValues.Add(new DoubleValue(date, min));
        }

        return dailyMinValues;
    }

    public static ObservableCollection<DoubleValue> CreateCumulativeSolarRadiationList(DataFrame dataFrame,
        string columnName)
    {
        // The step in hours comes from the first two timestamps only, so the frame needs at least
        // two rows and a constant interval. Hourly rows give 1.0 and half-hourly rows give 0.5.
        var hours = ((DateTime)dataFrame["DateTime"][1]! - (DateTime)dataFrame["DateTime"][0]!).TotalHours;

        var groupedData = dataFrame.Rows
            .GroupBy(row => ((DateTime)row["DateTime"]).Date);

        ObservableCollection<DoubleValue> dailyDataValues = [];

        foreach (var group in groupedData)
        {
            var date = group.Key;
            var sum = group.Select(row => (double)row[columnName]).Sum();
            // Daily sum times step. For example, hourly readings of 100, 200 and 300 in one day
            // give 600 × 1 = 600, and the same readings every half hour give 300.
            sum *= hours;

            dailyDataValues.Add(new DoubleValue(date, sum));
        }

        return dailyDataValues;
    }

    public static ObservableCollection<BoxPlotData> CreateBoxPlotData(DataFrame dataFrame, string colLabel,
        bool fullMonthCoverage, int fixedDaysThreshold)
    {
        if (dataFrame == null)
        {
            throw new ArgumentNullException(nameof(dataFrame), "The data could not be loaded.");
        }

        // The interval is passed on to RemoveLessThanOneMonth, which adds it as hours to the last
        // timestamp and divides 24 by it.
        var timeSpan = Utility.CalcTimeInterval(dataFrame);

        // Groups rows by year and month in order of first appearance, relying on how YearMonthKey
        // compares for equality. ToList is needed because RemoveLessThanOneMonth removes groups
        // from the list.
        var groups = dataFrame.Rows.GroupBy(row => new YearMonthKey()
        {
            Year = ((DateTime)row["DateTime"]).Year,
            Month = ((DateTime)row["DateTime"]).Month
        }).ToList();

        RemoveLessThanOneMonth(fullMonthCoverage, fixedDaysThreshold, timeSpan, groups);

        ObservableCollection<BoxPlotData> boxPlotDataList = [];
        foreach (var group in groups)
        {
            var year = group.Key.Year;
            var month = group.Key.Month;
            // Every row of the month goes into the box, NaN included. The label has no zero
            // padding, so month 3 of year Y becomes "Y/3".
            List<double> values = new(group.Select(row => (double)row[colLabel]));
            var boxPlotData = new BoxPlotData($"{year}/{month}", values);
            boxPlotDataList.Add(boxPlotData);
        }

        return boxPlotDataList;
    }

    public static ObservableCollection<ClimographPoint> CreateClimographList(DataFrame dataFrame, string colRH,
        string colTamb, bool fullMonthCoverage, int fixedDaysThreshold)
    {
        if (dataFrame == null)
        {
            throw new ArgumentNullException(nameof(dataFrame), "The data could not be loaded.");
        }

        // The same interval and month grouping as CreateBoxPlotData, so both trim the same partial
        // months.
        var timeSpan = Utility.CalcTimeInterval(dataFrame);

        var groups = dataFrame.Rows.GroupBy(row => new YearMonthKey()
        {
            Year = ((DateTime)row["DateTime"]).Year,
            Month = ((DateTime)row["DateTime"]).Month
        }).ToList();

        RemoveLessThanOneMonth(fullMonthCoverage, fixedDaysThreshold, timeSpan, groups);

        ObservableCollection<ClimographPoint> climographPoints = [];
        foreach (var group in groups)
        {
            var month = group.Key.Month;
            List<double> valuesRH = [.. group.Select(row => (double)row[colRH])];
            // Monthly mean of each column. One NaN row makes that month's mean NaN.
            var meanValueRH = valuesRH.Average();
            List<double> valuesTamb = [.. group.Select(row => (double)row[colTamb])];
            var meanValueTamb = valuesTamb.Average();

            ClimographPoint climographPoint = new()
            {
                Month = month,
                RH = meanValueRH,
                Tamb = meanValueTamb
            };
            climographPoints.Add(climographPoint);
        }

        // Only the first twelve months, in order of appearance, are kept, so a two-year file plots
        // just its first year.
        if (climographPoints.Count > 12)
            climographPoints = new ObservableCollection<ClimographPoint>(climographPoints.Take(12));

        // With three or more points, the first point is appended again as the same object so the
        // plotted line closes into a loop. Twelve months give thirteen points.
        if (climographPoints.Count >= 3)
            climographPoints.Add(climographPoints[0]);

        return climographPoints;
    }

    public static TimeSeriesCase CreateRoomTempAndHumidityData(DataFrame dataFrame,
        Dictionary<string, string> resultPrefixDic)
    {
        if (dataFrame == null)
        {
            throw new ArgumentNullException(nameof(dataFrame), "The data could not be loaded.");
        }

        var timeSpan = Utility.CalcTimeInterval(dataFrame);

        TimeSeriesCase result = new TimeSeriesCase() { Rooms = [] };

        // Each key names a result kind and its value is the column prefix. Keys missing from the
        // switch below still build series and create rooms, but store nothing.
        foreach (var key in resultPrefixDic.Keys)
        {
            var prefix = resultPrefixDic[key];

            // Short prefixes need digits right after them. For example, prefix "t" matches "t12"
            // but not "tamb". Longer prefixes use a plain case-insensitive StartsWith.
            var columns = prefix.Length < 3
                ? dataFrame.Columns.Where(col => Regex.IsMatch(col.Name,
                    "^" + Regex.Escape(prefix) + @"\d+", RegexOptions.IgnoreCase))
                : dataFrame.Columns.Where(col => col.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));

            foreach (var col in columns)
            {
                var roomNo = -1;
                // Only a leading prefix is stripped, ignoring case. With prefix "ts", the column
                // "TS3-Floor" leaves "3-Floor", which gives room 3 and surface "floor". Text after
                // a second dash is dropped.
                var name = Regex.Replace(col.Name, "^" + Regex.Escape(prefix), "", RegexOptions.IgnoreCase);
                var surfaceName = "";

                if (name.Contains('-'))
                {
                    var tmp = name.Split('-');
                    name = tmp[0];
                    surfaceName = tmp[1].ToLower().Trim();
                }

                // Any remainder that is not a whole number, such as "3a", throws, naming the
                // column.
                if (!int.TryParse(name, out roomNo))
                {
                    throw new InvalidDataException("The Room No. could not be obtained from the column name. " +
                                                   "Column Name : " + col.Name);
                }

                // Rooms are shared across keys, so the temperature and humidity columns of room 3
                // land on one Room object.
                var room = result.Rooms.FirstOrDefault(r => r.No == roomNo);

                if (room == null)
                {
                    room = new Room()
                    {
                        No = roomNo,
                        SurfaceTempDic = new Dictionary<string, ObservableCollection<DoubleValue>>(),
                        TimeSeriesDataDic = []
                    };
                    result.Rooms.Add(room);
                }

                ObservableCollection<DoubleValue> valueCollection = [];

                // This loop starts at row 0, as Load does.
                for (var row = 0; row < dataFrame.Rows.Count; row++)
                {
                    DoubleValue roomValue = new()
                    {
                        DateTime = (DateTime)dataFrame["DateTime"]![row]!,
                        Value = (double)dataFrame[col.Name]![row]!
                    };

                    valueCollection.Add(roomValue);
                }

                switch (key)
                {
                    case "Temperature":
                        room.Temperature = valueCollection;
                        break;
                    case "Relative Humidity":
                        room.RelHumidity = valueCollection;
                        break;
                    case "Absolute Humidity":
                        room.AbsHumidity = valueCollection;
                        break;
                    case "Surface Temperature":
                        // Dictionary.Add throws if one room has two columns with the same surface
                        // name after lowercasing.
                        room.SurfaceTempDic.Add(surfaceName, valueCollection);
                        break;
                }
            }
        }

        return result;
    }

    public static TimeSeriesCase CreateHeatingAndCoolingLoadData(DataFrame dataFrame,
        Dictionary<string, string> resultPrefixDic)
    {
        if (dataFrame == null)
        {
            throw new ArgumentNullException(nameof(dataFrame), "The data could not be loaded.");
        }

        var timeSpan = Utility.CalcTimeInterval(dataFrame);

        TimeSeriesCase result = new TimeSeriesCase();

        foreach (var key in resultPrefixDic.Keys)
        {
            var prefix = resultPrefixDic[key];
            var columns = dataFrame.Columns.Where(col
                => col.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));

            foreach (var col in columns)
            {
                // The prefix is removed wherever it occurs in the uppercased name, not only at the
                // start. With prefix "sh", "SH12" gives 12, and a name with no digits after the
                // prefix throws.
                if (!int.TryParse(col.Name.ToUpper().Replace(prefix.ToUpper(), ""), out var roomNo))
                {
                    throw new InvalidDataException("The Room No. could not be obtained from the column name. " +
                                                   "Column Name : " + col.Name);
                }

                var room = result.Rooms.FirstOrDefault(r => r.No == roomNo);

                if (room == null)
                {
                    room = new Room()
                    {
                        No = roomNo, TimeSeriesDataDic = [],
                    };
                    result.Rooms.Add(room);
                }

                ObservableCollection<DoubleValue> valueCollection = [];

                for (var row = 0; row < dataFrame.Rows.Count; row++)
                {
                    DoubleValue roomValue = new()
                    {
                        DateTime = (DateTime)dataFrame["DateTime"]![row]!,
                        Value = (double)dataFrame[col.Name]![row]!
                    };
                    valueCollection.Add(roomValue);
                }

                switch (key)
                {
                    case "Sensible Heat":
                    {
                        // The sign splits one column into two series with the same timestamps. A
                        // value of 150 gives heating 150 and cooling 0, -150 gives heating 0 and
                        // cooling 150, and 0 or NaN gives 0 in both.
                        var positiveValues = valueCollection.Select(x => new DoubleValue
                        {
                            DateTime = x.DateTime, Value = x.Value > 0 ? x.Value : 0
                        });

                        var negativeValues = valueCollection.Select(x => new DoubleValue
                        {
                            DateTime = x.DateTime, Value = x.Value < 0 ? -x.Value : 0
                        });

                        room.HeatingSensibleLoad = new ObservableCollection<DoubleValue>(positiveValues);
                        room.CoolingSensibleLoad = new ObservableCollection<DoubleValue>(negativeValues);

                        break;
                    }
                    case "Latent Heat":
                    {
                        var positiveValues = valueCollection.Select(x => new DoubleValue
                        {
                            DateTime = x.DateTime, Value = x.Value > 0 ? x.Value : 0
                        });

                        var negativeValues = valueCollection.Select(x => new DoubleValue
                        {
                            DateTime = x.DateTime, Value = x.Value < 0 ? -x.Value : 0
                        });

                        room.HeatingLatentLoad = new ObservableCollection<DoubleValue>(positiveValues);
                        room.CoolingLatentLoad = new ObservableCollection<DoubleValue>(negativeValues);

                        break;
                    }
                }
            }
        }

        // Building totals add up the rooms' series per timestamp, after all keys have been
        // processed.
        result.BuildingHeatingSensibleLoad = AggregateLoad(result.Rooms, r => r.HeatingSensibleLoad);
        result.BuildingHeatingLatentLoad = AggregateLoad(result.Rooms, r => r.HeatingLatentLoad);
        result.BuildingCoolingSensibleLoad = AggregateLoad(result.Rooms, r => r.CoolingSensibleLoad);
        result.BuildingCoolingLatentLoad = AggregateLoad(result.Rooms, r => r.CoolingLatentLoad);

        return result;
    }

    /// <summary>
    /// Sums every room's selected series by timestamp and skips rooms where the selector returns
    /// null. For example, room 1 {t0: 10, t1: 0} and room 2 {t0: 5} give {t0: 15, t1: 0}. Repeated
    /// timestamps within one series, such as several DateTime.MinValue rows, merge into one point.
    /// </summary>
    private static ObservableCollection<DoubleValue> AggregateLoad(
        IEnumerable<Room> rooms,
        Func<Room, ObservableCollection<DoubleValue>> loadSelector)
    {
        var aggregateDict = new Dictionary<DateTime, double>();

        foreach (var room in rooms)
        {
            var loads = loadSelector(room);

            if (loads != null)
            {
                foreach (var load in loads)
                {
                    if (aggregateDict.ContainsKey(load.DateTime))
                    {
                        aggregateDict[load.DateTime] += load.Value;
                    }
                    else
                    {
                        aggregateDict[load.DateTime] = load.Value;
                    }
                }
            }
        }

        // The dictionary has no order, so the result is sorted by timestamp ascending.
        var aggregatedCollection = aggregateDict
            .OrderBy(kvp => kvp.Key)
            .Select(kvp => new DoubleValue(kvp.Key, kvp.Value));

        return new ObservableCollection<DoubleValue>(aggregatedCollection);
    }

    public static TimeSeriesCase CreatePMVSETData(DataFrame dataFrame,
        Dictionary<string, string> resultPrefixDic)
    {
        if (dataFrame == null)
        {
            throw new ArgumentNullException(nameof(dataFrame), "The data could not be loaded.");
        }

        var timeSpan = Utility.CalcTimeInterval(dataFrame);

        TimeSeriesCase result = new TimeSeriesCase() { Rooms = [] };

        foreach (var key in resultPrefixDic.Keys)
        {
            var prefix = resultPrefixDic[key];
            // Plain StartsWith with no digit check, so any column starting with the prefix must
            // have an integer remainder or the call throws.
            var columns = dataFrame.Columns.Where(col
                => col.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));

            foreach (var col in columns)
            {
                if (!int.TryParse(col.Name.ToUpper().Replace(prefix.ToUpper(), ""), out var roomNo))
                {
                    throw new InvalidDataException("The Room No. could not be obtained from the column name. " +
                                                   "Column Name : " + col.Name);
                }

                var room = result.Rooms.FirstOrDefault(r => r.No == roomNo);

                if (room == null)
                {
                    room = new Room()
                    {
                        No = roomNo, TimeSeriesDataDic = [],
                    };
                    result.Rooms.Add(room);
                }

                ObservableCollection<DoubleValue> valueCollection = [];

                for (var row = 0; row < dataFrame.Rows.Count; row++)
                {
                    DoubleValue roomValue = new()
                    {
                        DateTime = (DateTime)dataFrame["DateTime"]![row]!,
                        Value = (double)dataFrame[col.Name]![row]!
                    };
                    valueCollection.Add(roomValue);
                }

                // Only the "PMV" and "SET*" keys store a series; any other key still creates the
                // room.
                switch (key)
                {
                    case "PMV":
                        room.PMV = valueCollection;
                        break;
                    case "SET*":
                        room.SET = valueCollection;
                        break;
                }
            }
        }

        return result;
    }

    public static Dictionary<string, ObservableCollection<CellData>> CreateHeatMapData(DataFrame? dataFrame, string colName,
        bool average = false)
    {
        var heatMapData = new Dictionary<string, ObservableCollection<CellData>>();

        // A null frame gives an empty dictionary instead of an exception.
        if (dataFrame is null) return heatMapData;

        // One heat-map entry per column whose name starts with colName, ignoring case.
        foreach (var col in dataFrame.Columns.Where(col =>
                     col.Name.StartsWith(colName, StringComparison.OrdinalIgnoreCase)))
        {
            ObservableCollection<CellData> cells = [];

            if (average == false)
            {
                for (var row = 0; row < dataFrame.Rows.Count; row++)
                {
                    // Without averaging, each row becomes one cell with its date and full time of
                    // day. Half-hourly data gives 48 cells per day.
                    CellData cell = new()
                    {
                        Date = DateOnly.FromDateTime((DateTime)dataFrame["DateTime"]![row]!),
                        Hour = TimeOnly.FromDateTime((DateTime)dataFrame["DateTime"]![row]!),
                        Value = (double)dataFrame[col.Name]![row]!
                    };
                    cells.Add(cell);
                }
            }
            else
            {
                // With averaging, rows are grouped by date and hour, so 30-minute rows at :00 and
                // :30 become one cell at the full hour holding their mean.
                var groupedData = dataFrame.Rows
                    .GroupBy(row => new
                    {
                        Date = ((DateTime)row["DateTime"]).Date,
                        Hour = ((DateTime)row["DateTime"]).Hour
                    });

                foreach (var group in groupedData)
                {
                    var date = group.Key.Date;
                    var hour = group.Key.Hour;
                    var averageValue = group.Select(row => (double)row[col.Name]).Average();

                    CellData cell = new()
                    {
                        Date = DateOnly.FromDateTime(date),
                        Hour = new TimeOnly(hour, 0),
                        Value = averageValue
                    };
                    cells.Add(cell);
                }
            }

            // GroupBy reads all of cells into its groups when the loop starts, so removing from
            // cells inside the loop does not disturb the enumeration.
            var groupedCells = cells.GroupBy(cell => cell.Date);

            foreach (var group in groupedCells)
            {
                // Days with fewer than 24 cells are dropped. For example, a first day that starts
                // at 14:00 has 10 hourly cells and is removed, while a full half-hourly day with
                // 48 cells stays.
                if (group.Count() >= 24)
                    continue;

                foreach (var v in group)
                {
                    cells.Remove(v);
                }
            }

            // Assign the collected cells to the result.
            heatMapData[col.Name] = cells;
        }

        return heatMapData;
    }

    public static TimeSeriesCase CreateResultBoxPlotData(DataFrame dataFrame,
        Dictionary<string, string> resultPrefixDic,
        bool fullMonthCoverage, int fixedDaysThreshold)
    {
        if (dataFrame == null)
        {
            throw new ArgumentNullException(nameof(dataFrame), "The data could not be loaded.");
        }

        var timeSpan = Utility.CalcTimeInterval(dataFrame);

        var result = new TimeSeriesCase
        {
            Rooms = []
        };

        foreach (var key in resultPrefixDic.Keys)
        {
            var prefix = resultPrefixDic[key];
            // The columns and names are parsed the same way as in CreateRoomTempAndHumidityData,
            // including the digit check for prefixes shorter than three characters and the dash
            // for surface position.
            var columns = (prefix.Length < 3)
                ? dataFrame.Columns.Where(col
                    => Regex.IsMatch(col.Name, "^" + Regex.Escape(prefix) + @"\d+", RegexOptions.IgnoreCase))
                : dataFrame.Columns.Where(col => col.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));

            foreach (var col in columns)
            {
                var roomNo = -1;
                var name = Regex.Replace(col.Name, "^" + Regex.Escape(prefix), "", RegexOptions.IgnoreCase);
                var posName = "";
                if (name.Contains('-'))
                {
                    var tmp = name.Split('-');
                    name = tmp[0];
                    posName = tmp[1].ToLower().Trim();
                }

                if (!int.TryParse(name, out roomNo))
                {
                    throw new InvalidDataException("The Room No. could not be obtained from the column name. " +
                                                   "Column Name : " + col.Name);
                }

                var room = result.Rooms.FirstOrDefault(r => r.No == roomNo);

                // Rooms made here get a fresh BoxPlot. Rooms are looked up by number, so later
                // columns of the same room reuse it.
                if (room == null)
                {
                    BoxPlot boxPlot = new();
                    room = new Room()
                    {
                        No = roomNo,
                        BoxPlot = boxPlot
                    };
                    result.Rooms.Add(room);
                }

                // Regroups the whole frame and trims months again for every column, so each box
                // list covers the same months.
                var boxPlotData =
                    CreateBoxPlotData(dataFrame, col.Name, fullMonthCoverage, fixedDaysThreshold);

                switch (key)
                {
                    case "Temperature":
                        room.BoxPlot.Temperature = boxPlotData;
                        break;
                    case "Relative Humidity":
                        room.BoxPlot.RelHumidity = boxPlotData;
                        break;
                    case "Absolute Humidity":
                        room.BoxPlot.AbsHumidity = boxPlotData;
                        break;
                    case "Surface Temperature":
                        // Throws on a second column with the same position name for one room.
                        room.BoxPlot.SurfaceTempDic.Add(posName, boxPlotData);
                        break;
                }
            }
        }

        return result;
    }

    public static MonthlyLoadCase CreateMonthlyHeatLoadData(DataFrame dataFrame,
        Dictionary<string, string> resultPrefixDic,
        bool fullMonthCoverage, int fixedDaysThreshold = 15)
    {
        if (dataFrame == null)
        {
            throw new ArgumentNullException(nameof(dataFrame), "The data could not be loaded.");
        }

        var timeSpan = Utility.CalcTimeInterval(dataFrame);

        var result = new MonthlyLoadCase
        {
            Rooms = []
        };

        foreach (var key in resultPrefixDic.Keys)
        {
            var prefix = resultPrefixDic[key];
            var columns = dataFrame.Columns.Where(col
                => col.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));

            foreach (var col in columns)
            {
                if (!int.TryParse(col.Name.ToUpper().Replace(prefix.ToUpper(), ""), out var roomNo))
                {
                    throw new InvalidDataException("The Room No. could not be obtained from the column name. " +
                                                   "Column Name : " + col.Name);
                }

                var room = result.Rooms.FirstOrDefault(r => r.No == roomNo);

                if (room == null)
                {
                    room = new Room
                    {
                        No = roomNo,
                        MonthlyLoads = []
                    };
                    result.Rooms.Add(room);
                }

                // Months are regrouped for each column and trimmed by the same rule, so every room
                // gets the same month list in the same order.
                var groups = dataFrame.Rows.GroupBy(row => new YearMonthKey()
                {
                    Year = ((DateTime)row["DateTime"]).Year,
                    Month = ((DateTime)row["DateTime"]).Month
                }).ToList();

                RemoveLessThanOneMonth(fullMonthCoverage, fixedDaysThreshold, timeSpan, groups);

                foreach (var group in groups)
                {
                    var year = group.Key.Year;
                    var month = group.Key.Month;
                    var values = group.Select(row => (double)row[col.Name]);
                    // Positive and negative values are summed separately. NaN fails both
                    // comparisons and adds nothing.
                    var posValue = values.Where(v => v > 0).Sum();
                    var negValue = values.Where(v => v < 0).Sum();

                    // Matched by year and month, so the sensible and latent keys fill the same
                    // MonthlyLoad record for a room.
                    var monthlyLoad = room.MonthlyLoads.FirstOrDefault(ml => ml.Year == year && ml.Month == month);
                    if (monthlyLoad == null)
                    {
                        monthlyLoad = new MonthlyLoad
                        {
                            Year = year,
                            Month = month
                        };
                        room.MonthlyLoads.Add(monthlyLoad);
                    }

                    if (key.Contains("Sensible Heat"))
                    {
                        // The sums are multiplied by the interval before Utility.ConvertWhToGJ.
                        // For example, hourly values of 1000 and 2000 pass 3000. The cooling
                        // figure keeps its negative sign here, unlike LoadPeriodicHeatLoad.
                        monthlyLoad.HeatingSensibleLoad = Utility.ConvertWhToGJ(posValue * timeSpan);
                        monthlyLoad.CoolingSensibleLoad = Utility.ConvertWhToGJ(negValue * timeSpan);
                    }
                    else if (key.Contains("Latent Heat"))
                    {
                        monthlyLoad.HeatingLatentLoad = Utility.ConvertWhToGJ(posValue * timeSpan);
                        monthlyLoad.CoolingLatentLoad = Utility.ConvertWhToGJ(negValue * timeSpan);
                    }
                }
            }
        }

        return result;
    }

    public static PeriodicLoadCase CreatePeriodicHeatLoadData(TimeSeriesData tsData,
        Dictionary<string, string> resultPrefixDic, Period heating, Period cooling)
    {
        if (tsData.DataFrame == null)
        {
            throw new ArgumentNullException("dataFrame", "The data could not be loaded.");
        }

        // The null-coalescing throw stops the call when the TimeSeriesData has no time step.
        // Otherwise the step is passed on for the Wh scaling.
        double? timeSpan = tsData.TimeStep ??
                           throw new ArgumentNullException(nameof(timeSpan), "The timeSpan could not be loaded.");

        var dateColumn = tsData.DataFrame.Columns["DateTime"];

        if (tsData.DataFrame.Columns.All(col => col.Name != "DateTime"))
        {
            throw new InvalidDataException("The 'DateTime' column is missing in the DataFrame.");
        }

        // The pattern check requires the column built by ConvertToDoubleDataFrame, because
        // FilterByPeriod compares dates with DateTimeDataFrameColumn methods.
        if (tsData.DataFrame.Columns["DateTime"] is not DateTimeDataFrameColumn)
        {
            throw new ArgumentNullException(nameof(dateColumn), "The dateColumn could not be loaded.");
        }

        // Heating and cooling periods are filtered separately from the same full frame.
        // Overlapping periods therefore count the shared rows in both results.
        var filteredDataHeat = FilterByPeriod(tsData, heating);
        var filteredDataCool = FilterByPeriod(tsData, cooling);

        var result = new PeriodicLoadCase()
        {
            HeatingPeriodLoad = new PeriodicLoad() { Rooms = [] },
            CoolingPeriodLoad = new PeriodicLoad() { Rooms = [] },
        };

        foreach (var key in resultPrefixDic.Keys)
        {
            var prefix = resultPrefixDic[key];

            // Every key fills both results from its own filtered frame, and rooms are shared
            // between keys within each result.
            LoadPeriodicHeatLoad(result.HeatingPeriodLoad, timeSpan, filteredDataHeat, key, prefix);
            LoadPeriodicHeatLoad(result.CoolingPeriodLoad, timeSpan, filteredDataCool, key, prefix);
        }

        return result;
    }

    public static PeriodicLoadCase CreateIntegratedLoadData(TimeSeriesData tsData,
        Dictionary<string, string> resultPrefixDic, Period period)
    {
        if (tsData.DataFrame == null)
        {
            throw new ArgumentNullException("dataFrame", "The data could not be loaded.");
        }

        // The same time-step check as CreatePeriodicHeatLoadData, but here one period feeds both
        // results.
        double? timeStep = tsData.TimeStep ??
                           throw new ArgumentNullException(nameof(tsData.TimeStep), "The timeStep could not be loaded.");

        var filteredData = FilterByPeriod(tsData, period);

        var result = new PeriodicLoadCase()
        {
            HeatingPeriodLoad = new PeriodicLoad() { Rooms = [] },
            CoolingPeriodLoad = new PeriodicLoad() { Rooms = [] },
        };

        foreach (var key in resultPrefixDic.Keys)
        {
            var prefix = resultPrefixDic[key];

            // Both results are built from the same rows. Heating counts only rows whose
            // operation-mode cell is 1, and cooling only rows whose cell is 2.
            IntegratedHeatLoadByAC(result.HeatingPeriodLoad, 1,
                timeStep, filteredData, prefix);
            IntegratedHeatLoadByAC(result.CoolingPeriodLoad, 2,
                timeStep, filteredData, prefix);
        }

        return result;
    }

    private static DataFrame FilterByPeriod(TimeSeriesData tsData, Period period)
    {
        var dateColumn = tsData.DataFrame.Columns["DateTime"];

        if (tsData.DataFrame.Columns.All(col => col.Name != "DateTime"))
        {
            throw new InvalidDataException("The 'DateTime' column is missing in the DataFrame.");
        }

        if (tsData.DataFrame.Columns["DateTime"] is not DateTimeDataFrameColumn dateTimeCol)
        {
            throw new ArgumentNullException(nameof(dateColumn), "The dateColumn could not be loaded.");
        }

        DataFrame filteredDataFrame;

        // When start is before end, a row is kept if start ≤ t ≤ end. Otherwise a row is kept if t
        // ≥ start or t ≤ end, which takes both ends of the data. Equal start and end therefore
        // keep every row.
        if (period.StartDate < period.EndDate)
        {
            // The false argument asks for a new mask column instead of overwriting the first
            // comparison result in place.
            var mask = dateTimeCol.ElementwiseEquals(period.StartDate)
                .Or(dateTimeCol.ElementwiseGreaterThan(period.StartDate), false)
                .And(dateTimeCol.ElementwiseLessThanOrEqual(period.EndDate), false);

            // Filter returns a new frame with only the masked rows. The frame in tsData is
            // unchanged.
            filteredDataFrame = tsData.DataFrame.Filter(mask);
        }
        else
        {
            var mask = dateTimeCol.ElementwiseEquals(period.StartDate)
                .Or(dateTimeCol.ElementwiseGreaterThan(period.StartDate), false)
                .Or(dateTimeCol.ElementwiseLessThanOrEqual(period.EndDate), false);

            filteredDataFrame = tsData.DataFrame.Filter(mask);
        }

        return filteredDataFrame;
    }

    private static void IntegratedHeatLoadByAC(PeriodicLoad integratedLoad,
        int acMode, double? timeStep, DataFrame dataFrame, string prefix)
    {
        var heatColumns = dataFrame.Columns.Where(col
            => col.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));

        // Operation-mode columns share a prefix from DataFileColumns.ResultPrefixDic and carry the
        // same room numbers as the heat columns. Each heat column is matched to its mode column
        // through that number.
        var acModePrefix = DataFileColumns.ResultPrefixDic["Air Conditioning Operation"];
        var acModeColumns = dataFrame.Columns.Where(col
            => col.Name.StartsWith(acModePrefix, StringComparison.OrdinalIgnoreCase));

        // No column with this prefix leaves the result untouched, so absent prefixes are skipped
        // quietly.
        if (heatColumns.Count() == 0)
        {
            return;
        }

        // A first check on counts only. The per-room check below catches heat rooms with no mode
        // column even when the counts allow it.
        if (heatColumns.Count() > acModeColumns.Count())
        {
            throw new InvalidDataException($"The target columns exceed the definition of the air conditioner mode." +
                                           $"\r\tTarget Column({prefix}) : {heatColumns.Count()}" +
                                           $"\r\tAir conditioner mode definitions: {acModeColumns.Count()}");
        }

        // The prefix is removed anywhere in the uppercased name, and a remainder that is not an
        // integer throws, quoting the remainder.
        List<int> heatRoomNoList = [.. heatColumns.Select(col
            => col.Name.ToUpper().Replace(prefix.ToUpper(), ""))
            .Select(roomNo =>
            {
                if (!int.TryParse(roomNo, out var number))
                {
                    throw new InvalidDataException("Invalid Room No. format: " + roomNo);
                }

                return number;
            })];

        List<int> acModeRoomNoList = [.. acModeColumns.Select(col
            => col.Name.ToUpper().Replace(acModePrefix.ToUpper(), ""))
            .Select(roomNo =>
            {
                if (!int.TryParse(roomNo, out var number))
                {
                    throw new InvalidDataException("Invalid AC Room No. format: " + roomNo);
                }
                return number;
            })];

        // Sorting leaves Contains unaffected. It keeps the room numbers in the error message
        // ascending.
        heatRoomNoList.Sort();
        acModeRoomNoList.Sort();

        var error = "";
        foreach (var r in heatRoomNoList)
        {
            if (!acModeRoomNoList.Contains(r))
            {
                error += r + ",";
            }
        }

        if (error != "")
        {
            // Lists every heat room with no matching mode column, for example "3,7".
            error = error.TrimEnd(',');
            throw new InvalidDataException("There is no air conditioner mode corresponding to the room. " +
                                           "Room No. : " + error);
        }

        // Both maps throw on a repeated room number, and the earlier check guarantees acColumnDict
        // has every key of heatColumnDict.
        var heatColumnDict = CreateColumnDictionary(heatColumns, prefix);
        var acColumnDict = CreateColumnDictionary(acModeColumns, acModePrefix);

        foreach (var no in heatColumnDict.Keys)
        {
            var heatCol = heatColumnDict[no];
            var acCol = acColumnDict[no];

            var room = integratedLoad.Rooms.FirstOrDefault(r => r.No == no);

            if (room == null)
            {
                room = new Room()
                {
                    No = no,
                    HeatLoad = new HeatLoad()
                };
                integratedLoad.Rooms.Add(room);
            }

            // Both columns come from the same frame, so their lengths match. Convert.ToInt32
            // rounds a double mode to the nearest integer, with halves going to the even one, so
            // 1.5 becomes 2.
            for (var row = 0; row < acCol.Length; row++)
            {
                var mode = Convert.ToInt32(acCol[row]);
                var value = (double)heatCol[row]!;

                if (mode != acMode)
                {
                    continue;
                }

                if (value > 0)
                {
                    // The prefix is matched exactly and case-sensitively, while columns were
                    // matched ignoring case. The dictionary value must be exactly "vhl-r", "thl-r"
                    // or "shg-r" for anything to accumulate.
                    switch (prefix)
                    {
                        case "vhl-r":
                            room.HeatLoad.VentilationPositiveLoad += value;
                            break;
                        case "thl-r":
                            room.HeatLoad.HeatTransPositiveLoad += value;
                            break;
                        case "shg-r":
                            room.HeatLoad.SolarLoad += value;
                            break;
                    }
                }
                else if (value < 0)
                {
                    // Negative values are added as they are, so the negative fields hold negative
                    // totals. A negative value under "shg-r" aborts the whole calculation.
                    switch (prefix)
                    {
                        case "vhl-r":
                            room.HeatLoad.VentilationNegativeLoad += value;
                            break;
                        case "thl-r":
                            room.HeatLoad.HeatTransNegativeLoad += value;
                            break;
                        case "shg-r":
                            throw new InvalidDataException($"The Solar Load is negative. " +
                                                           $"Room No. : {room.No}, Value : {value}");
                    }
                }
            }
        }

        // Raw sums are scaled and converted once, after every row has been added. Only this
        // prefix's fields are touched, so fields filled by other prefix calls are not converted
        // twice.
        foreach (var room in integratedLoad.Rooms)
        {
            switch (prefix)
            {
                case "vhl-r":
                    room.HeatLoad.VentilationPositiveLoad =
                        Utility.ConvertWhToGJ(room.HeatLoad.VentilationPositiveLoad * (double)timeStep!);
                    room.HeatLoad.VentilationNegativeLoad =
                        Utility.ConvertWhToGJ(room.HeatLoad.VentilationNegativeLoad * (double)timeStep!);
                    break;
                case "thl-r":
                    room.HeatLoad.HeatTransPositiveLoad =
                        Utility.ConvertWhToGJ(room.HeatLoad.HeatTransPositiveLoad * (double)timeStep!);
                    room.HeatLoad.HeatTransNegativeLoad =
                        Utility.ConvertWhToGJ(room.HeatLoad.HeatTransNegativeLoad * (double)timeStep!);
                    break;
                case "shg-r":
                    room.HeatLoad.SolarLoad =
                        Utility.ConvertWhToGJ(room.HeatLoad.SolarLoad * (double)timeStep!);
                    break;
            }
        }
    }

    /// <summary>
    /// Maps room number to column. Dictionary.Add throws if two columns resolve to the same number,
    /// for example "vhl-r3" and "VHL-R03".
    /// </summary>
    private static Dictionary<int, DataFrameColumn> CreateColumnDictionary(IEnumerable<DataFrameColumn> columns,
        string prefix)
    {
        Dictionary<int, DataFrameColumn> dictionary = new Dictionary<int, DataFrameColumn>();

        foreach (var col in columns)
        {
            if (!int.TryParse(col.Name.ToUpper().Replace(prefix.ToUpper(), ""),
                    out var roomNo))
            {
                throw new InvalidDataException("The Room No. could not be obtained from the column name. " +
                                               "Column Name : " + col.Name);
            }

            dictionary.Add(roomNo, col);
        }

        return dictionary;
    }

    /// <summary>
    /// Adds each room's positive and negative sums over the filtered rows into the PeriodicLoad
    /// passed in, and returns that same instance.
    /// </summary>
    private static PeriodicLoad LoadPeriodicHeatLoad(PeriodicLoad periodicLoad, double? timeStep, DataFrame
        dataFrame, string key, string prefix)
    {
        var heatColumns = dataFrame.Columns.Where(col
            => col.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));

        foreach (var col in heatColumns)
        {
            if (!int.TryParse(col.Name.ToUpper().Replace(prefix.ToUpper(), ""), out var roomNo))
            {
                throw new InvalidDataException("The Room No. could not be obtained from the column name. " +
                                               "Column Name : " + col.Name);
            }

            var room = periodicLoad.Rooms.FirstOrDefault(r => r.No == roomNo);

            if (room is null)
            {
                room = new Room()
                {
                    No = roomNo,
                    HeatLoad = new HeatLoad()
                };
                periodicLoad.Rooms.Add(room);
            }

            // Select is deferred, so the rows are read once for each of the two sums below.
            var values = dataFrame.Rows.Select(row => (double)row[col.Name]!);

            // NaN fails both comparisons and contributes to neither sum.
            var posValue = values.Where(v => v > 0).Sum();
            var negValue = values.Where(v => v < 0).Sum();

            if (key.Contains("Sensible Heat"))
            {
                room.HeatLoad.HeatingSensibleLoad =
                    Utility.ConvertWhToGJ(posValue * (double)timeStep!);
                // Cooling is multiplied by -1 so it is stored positive. For example, hourly values
                // 500, -200 and -300 pass 500 for heating and -500 for cooling, and the cooling
                // result is then negated.
                room.HeatLoad.CoolingSensibleLoad =
                    Utility.ConvertWhToGJ(negValue * (double)timeStep!) * -1;
            }
            else if (key.Contains("Latent Heat"))
            {
                room.HeatLoad.HeatingLatentLoad =
                    Utility.ConvertWhToGJ(posValue * (double)timeStep!);
                room.HeatLoad.CoolingLatentLoad =
                    Utility.ConvertWhToGJ(negValue * (double)timeStep!) * -1;
            }
        }

        return periodicLoad;
    }

    /// <summary>
    /// Removes the first and last group if they are incomplete.
    /// </summary>
    private static void RemoveLessThanOneMonth(bool fullMonthCoverage, int fixedDaysThreshold, double timeSpan,
        List<IGrouping<YearMonthKey, DataFrameRow>> groups)
    {
        // In full-month mode, the first month is kept only if its first row is at 00:00:00 on day
        // 1.
        if (fullMonthCoverage)
        {
            // First throws when there are no groups; when the first group was the only month and
            // has been removed, no month is left.
            var firstGroup = groups.First();
            var start = (DateTime)firstGroup.First()["DateTime"];
            if (!(start.Day == 1 && start.Hour == 0 && start.Minute == 0 && start.Second == 0))
            {
                groups.Remove(firstGroup);
            }

            if (groups.Count == 0) return;
            var lastGroup = groups.Last();
            // The last month is kept only if its last timestamp plus one step lands on 00:00:00 of
            // day 1. For example, hourly data ending at 23:00 on a month's last day gives midnight
            // on day 1, so the month stays.
            var lastTime = (DateTime)lastGroup.Last()["DateTime"];
            var next = lastTime.AddHours(timeSpan);
            if (!(next.Day == 1 && next.Hour == 0 && next.Minute == 0 && next.Second == 0))
            {
                groups.Remove(lastGroup);
            }
        }
        else
        {
            // Otherwise the first month counts its complete days, meaning days with exactly 24 /
            // timeSpan rows: 24 for hourly data and 48 for half-hourly. A step that does not
            // divide 24, such as 5 hours, never yields a complete day.
            var firstGroup = groups.First();
            var count = 0;
            foreach (var date in firstGroup.Select(row
                             => ((DateTime)row["DateTime"]).Date).Distinct().ToList())
            {
                if (firstGroup.Where(row
                        => ((DateTime)row["DateTime"]).Date == date).Count()
                    == (24 / timeSpan))
                {
                    count++;
                }
            }

            // For example, with a threshold of 15, a first month holding 14 complete days is
            // removed.
            if (count < fixedDaysThreshold)
            {
                groups.Remove(firstGroup);
            }

            if (groups.Count == 0) return;
            var lastGroup = groups.Last();
            // The last month is checked only by how many distinct days it touches, not by whether
            // those days are complete.
            if (lastGroup.Select(row => ((DateTime)row["DateTime"]).Day).Distinct().Count() < fixedDaysThreshold)
            {
                groups.Remove(lastGroup);
            }
        }
    }

    /// <summary>
    /// Works on System.Data DataRow groups. A group is kept only if its first timestamp plus one
    /// month equals its last timestamp plus one step.
    /// </summary>
    private static IEnumerable<IGrouping<object, DataRow>> ValidateAndRemoveIncompleteGroup(
        IEnumerable<IGrouping<object, DataRow>> groups,
        IGrouping<object, DataRow> targetGroup,
        double timeSpan)
    {
        var start = targetGroup.First()["DateTime"];
        var end = targetGroup.Last()["DateTime"];

        var nextMonth = ((DateTime)start).AddMonths(1);
        var next = ((DateTime)end).AddHours(timeSpan);

        // For example, an hourly group from midnight on day 1 to 23:00 on the last day matches and
        // stays. A group starting on day 10 does not match and is removed. The result is a
        // deferred Where over the input.
        if (nextMonth != next)
        {
            groups = groups.Where(g => !g.Key.Equals(targetGroup.Key));
        }

        return groups;
    }

    #region Post-processing

    public static List<MonthlyLoad> CalcMonthlyTotalLoads(MonthlyLoadCase loadData, List<int> checkedRoomNoList)
    {
        // The first room's month list is the template, and months are matched by position i. This
        // relies on every room holding the same months in the same order, as
        // CreateMonthlyHeatLoadData builds them. An empty room list throws.
        int monthCount = loadData.Rooms[0].MonthlyLoads.Count;
        List<MonthlyLoad> totals = new List<MonthlyLoad>();
        for (int i = 0; i < monthCount; i++)
        {
            MonthlyLoad total = new MonthlyLoad
            {
                Year = loadData.Rooms[0].MonthlyLoads[i].Year,
                Month = loadData.Rooms[0].MonthlyLoads[i].Month
            };
            // Room numbers not found are skipped, and a number listed twice is added twice.
            foreach (int roomNo in checkedRoomNoList)
            {
                Room? room = loadData.Rooms.FirstOrDefault(r => r.No == roomNo);
                if (room != null)
                {
                    MonthlyLoad roomLoad = room.MonthlyLoads[i];
                    total.HeatingSensibleLoad += roomLoad.HeatingSensibleLoad;
                    total.HeatingLatentLoad += roomLoad.HeatingLatentLoad;
                    total.CoolingSensibleLoad += roomLoad.CoolingSensibleLoad;
                    total.CoolingLatentLoad += roomLoad.CoolingLatentLoad;
                }
            }

            totals.Add(total);
        }

        return totals;
    }

    /// <summary>
    /// Adds up every HeatLoad field over the checked rooms. Missing rooms are skipped and repeated
    /// numbers count twice.
    /// </summary>
    public static HeatLoad CalcPeriodicTotalLoad(PeriodicLoad periodicLoad, List<int> checkedRoomNoList)
    {
        HeatLoad ret = new HeatLoad();
        foreach (int roomNo in checkedRoomNoList)
        {
            Room? room = periodicLoad.Rooms.FirstOrDefault(r => r.No == roomNo);
            if (room != null)
            {
                ret.HeatingSensibleLoad += room.HeatLoad.HeatingSensibleLoad;
                ret.HeatingLatentLoad += room.HeatLoad.HeatingLatentLoad;
                ret.CoolingSensibleLoad += room.HeatLoad.CoolingSensibleLoad;
                ret.CoolingLatentLoad += room.HeatLoad.CoolingLatentLoad;
                ret.VentilationPositiveLoad += room.HeatLoad.VentilationPositiveLoad;
                ret.VentilationNegativeLoad += room.HeatLoad.VentilationNegativeLoad;
                ret.HeatTransPositiveLoad += room.HeatLoad.HeatTransPositiveLoad;
                ret.HeatTransNegativeLoad += room.HeatLoad.HeatTransNegativeLoad;
                ret.SolarLoad += room.HeatLoad.SolarLoad;
            }
        }

        return ret;
    }


    /// <summary>
    /// Adds up the four load fields over all months. Year and Month stay as constructed, and an
    /// empty list returns the fresh MonthlyLoad unchanged.
    /// </summary>
    public static MonthlyLoad CalcAnnualTotalLoad(List<MonthlyLoad> monthlyLoads)
    {
        MonthlyLoad ret = new MonthlyLoad();
        foreach (MonthlyLoad m in monthlyLoads)
        {
            ret.HeatingSensibleLoad += m.HeatingSensibleLoad;
            ret.HeatingLatentLoad += m.HeatingLatentLoad;
            ret.CoolingSensibleLoad += m.CoolingSensibleLoad;
            ret.CoolingLatentLoad += m.CoolingLatentLoad;
        }

        return ret;
    }

    #endregion
}
