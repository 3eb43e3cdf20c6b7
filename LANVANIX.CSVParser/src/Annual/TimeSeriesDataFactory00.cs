/*
 * Loads a CSV of timestamped numeric readings into parallel lists, then computes per-day averages
 * from them. Load keeps the first column as DateTimes and each later column as a list of doubles
 * keyed by its header. It appends to all of them only for rows whose timestamp parses, so index i
 * in every column belongs to DateTimes[i]. GetDailyAverages depends on that alignment: it groups
 * row indices by calendar day and averages each column's non-NaN values within each group.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CsvHelper;
using CsvHelper.Configuration;

namespace LANVANIX.CSVParser.Annual
{
    // CSVから読み込むデータを格納するクラス
    public class TimeSeriesData00
    {
        // 日時の列
        public List<DateTime> DateTimes { get; set; }

        // 数値データの各列 (ヘッダ名辞書)
        public Dictionary<string, List<double>> DataColumnsDic { get; set; }

        public TimeSeriesData00()
        {
            DateTimes = new List<DateTime>();
            DataColumnsDic = new Dictionary<string, List<double>>();
        }
    }

    // 日別平均値を格納するクラス
    public class DailyAverageData
    {
        /// <summary>
        /// Midnight of the day, because grouping uses DateTime.Date and drops the time part.
        /// </summary>
        public DateTime Date { get; set; }
        // Key: カラム名, Value: 日平均値
        public Dictionary<string, double> Averages { get; set; }

        public DailyAverageData()
        {
            Averages = new Dictionary<string, double>();
        }
    }

    public static class TimeSeriesDataFactory00
    {
        /// <summary>
        /// CSVファイルを読み込み、TimeSeriesDataオブジェクトとして返す
        /// </summary>
        /// <param name="filePath">CSVファイルのパス</param>
        /// <returns></returns>
        public static TimeSeriesData00 Load(string filePath)
        {
            var ts = new TimeSeriesData00();

            var config = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = true,
                TrimOptions = TrimOptions.Trim,
                PrepareHeaderForMatch = args => args.Header.Replace("\t", "")
            };

            using (var reader = new StreamReader(filePath))
            using (var csv = new CsvReader(reader, config))
            {
                // Moves to the first row so that ReadHeader can treat it as the header.
                csv.Read();
                csv.ReadHeader(); // ヘッダ行１行目だけ

                var headerRecord = csv.HeaderRecord.ToList(); // ヘッダを配列に

                // ヘッダ名を取得 (0番目が日時列と想定)
                for (int i = 1; i < headerRecord.Count; i++)
                {
                    // Column 0 is taken as the timestamp and gets no list; each other header text
                    // is used as a key as it stands.
                    ts.DataColumnsDic[headerRecord[i]] = new List<double>();
                }

                // データ行をパース
                while (csv.Read()) // １つレコード読み込む
                {
                    // A row whose first field does not parse as a date (current culture) is
                    // skipped whole, with neither its timestamp nor its values added. This keeps
                    // every column the same length as DateTimes.
                    if (DateTime.TryParse(csv.GetField(0), out var dt))
                    {
                        ts.DateTimes.Add(dt);

                        // 数値データ読み込み (1列目～)
                        for (int i = 1; i < headerRecord.Count; i++)
                        {
                            if (double.TryParse(csv.GetField(i), NumberStyles.Any, CultureInfo.InvariantCulture, out var val))
                            {
                                ts.DataColumnsDic[headerRecord[i]].Add(val);
                            }
                            else
                            {
                                // NaN fills the slot of an unreadable cell so the indices stay
                                // aligned; GetDailyAverages leaves these slots out.
                                ts.DataColumnsDic[headerRecord[i]].Add(double.NaN);
                            }
                        }
                    }
                }
            }

            return ts;
        }

        /// <summary>
        /// 日平均値を計算した結果を返す
        /// </summary>
        /// <param name="tsData"></param>
        /// <returns></returns>
        public static List<DailyAverageData> GetDailyAverages(TimeSeriesData00 tsData)
        {
            var result = new List<DailyAverageData>();

            // 日付でグループ化 (時刻を切り捨てて日付に変換)
            var grouped = tsData.DateTimes
                .Select((dt, index) => new { Date = dt.Date, Index = index })
                .GroupBy(x => x.Date)
                .OrderBy(g => g.Key);

            // Groups come in ascending date order, and each holds the original row indices of that
            // day. For example, readings at 00:30 and 23:30 on the same day share one group.
            foreach (var group in grouped)
            {
                var dailyData = new DailyAverageData
                {
                    Date = group.Key
                };

                // DataColumnsDic の各カラムを走査
                foreach (var column in tsData.DataColumnsDic)
                {
                    // Each column is read at the group's row indices. For example, values 10, NaN
                    // and 20 on one day give 15, while a day with only NaN gives NaN rather than
                    // calling Average on an empty sequence.
                    var values = group
                        .Select(x => column.Value[x.Index])
                        .Where(v => !double.IsNaN(v));

                    dailyData.Averages[column.Key] =
                        values.Any() ? values.Average() : double.NaN;
                }

                result.Add(dailyData);
            }

            return result;
        }
    }
}
