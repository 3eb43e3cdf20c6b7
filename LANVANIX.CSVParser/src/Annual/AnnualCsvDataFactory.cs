/*
 * Reads a CSV whose first row is the header and returns one list per header, holding that column's
 * cells in row order. Cells in the first column are stored as DateTime when they parse, and cells
 * in every other column are stored as double. Any cell that fails to parse is kept as its original
 * string, so one list can mix types. Unlike TimeSeriesDataFactory00.Load, no row is dropped.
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
    public static class AnnualCsvDataFactory
    {
        /// <summary>
        /// CSVファイルを読み込み、ヘッダー行をキー、列データをリストとする辞書を作成するメソッド。
        /// </summary>
        /// <param name="csvFilePath">CSVファイルのパス</param>
        /// <returns>ヘッダー行をキー、列データをリストとする辞書</returns>
        public static Dictionary<string, List<object>> LoadCsvData(string csvFilePath)
        {
            var data = new Dictionary<string, List<object>>();

            // Tabs are stripped only when headers are matched for by-name lookups such as
            // GetField(header). The dictionary keys come from HeaderRecord as it was read.
            var config = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = true,
                TrimOptions = TrimOptions.Trim,
                PrepareHeaderForMatch = args => args.Header.Replace("\t", "")
            };

            using (var reader = new StreamReader(csvFilePath))
            using (var csv = new CsvReader(reader, config))
            {
                // ヘッダー読み込みの前に1行読み出す
                csv.Read();

                // ヘッダーの読み込み
                csv.ReadHeader();
                string[] headers = csv.HeaderRecord ?? throw new InvalidOperationException("CSVにヘッダーがありません。");
                if (headers.Length < 1)
                {
                    throw new InvalidOperationException("CSVにヘッダーがありません。");
                }

                // 各ヘッダー名に対して空のリストを用意
                foreach (var header in headers)
                {
                    data[header] = new List<object>();
                }

                // データ読み込み
                while (csv.Read())
                {
                    foreach (var header in headers)
                    {
                        // 最初の列（日付・時刻）はDateTime型に変換
                        if (header == headers[0])
                        {
                            string fieldStr = csv.GetField(header);

                            // This parse uses the current culture's date format, while the numeric
                            // parse below uses the invariant culture.
                            if (DateTime.TryParse(fieldStr, out var dateTime))
                            {
                                // DateTime型に変換できた場合
                                data[header].Add(dateTime);
                            }
                            else
                            {
                                // パース失敗時はそのまま文字列を追加
                                data[header].Add(fieldStr);
                            }

                        }
                        else
                        {
                            // 他の列は可能であれば数値(double)に、失敗時は文字列として格納
                            string fieldStr = csv.GetField(header);
                            // NumberStyles.Any with the invariant culture accepts thousands
                            // separators and exponents, so "1,234.5" becomes 1234.5 and "1e3"
                            // becomes 1000. A blank cell does not parse and stays a string.
                            if (double.TryParse(fieldStr, NumberStyles.Any, CultureInfo.InvariantCulture, out double num))
                            {
                                data[header].Add(num);
                            }
                            else
                            {
                                data[header].Add(fieldStr);
                            }
                        }
                    }
                }
            }

            return data;
        }

    }
}
