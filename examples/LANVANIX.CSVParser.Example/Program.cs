using LANVANIX.CSVParser.Models;

// Loads one LANVANIX CSV and prints its time span, its columns and the monthly box-plot
// statistics of the ambient temperature.
if (args.Length != 1)
{
    Console.Error.WriteLine("usage: LANVANIX.CSVParser.Example <file.csv>");
    return 1;
}

var data = TimeSeriesDataFactory.Load(args[0]);
Console.WriteLine($"Start:     {data.StartDate:yyyy-MM-dd HH:mm}");
Console.WriteLine($"End:       {data.EndDate:yyyy-MM-dd HH:mm}");
Console.WriteLine($"Time step: {data.TimeStep} h");
Console.WriteLine($"Columns:   {string.Join(", ", data.DataFrame.Columns.Select(c => c.Name))}");

var ambient = DataFileColumns.WeatherColumnsDic["Ambient"];
Console.WriteLine($"Monthly {ambient}: month, min, Q1, median, Q3, max, mean");
foreach (var box in TimeSeriesDataFactory.CreateBoxPlotData(data.DataFrame, ambient, true, 15))
{
    Console.WriteLine($"{box.Argument,-8} {box.Min,7:F1} {box.Q1,7:F1} {box.Median,7:F1} {box.Q3,7:F1} {box.Max,7:F1} {box.Mean,7:F1}");
}
return 0;
