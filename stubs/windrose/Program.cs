// Working replacement of windrose.exe, the program the viewer's Wind Rose page runs
// (WindRosePageViewModel.ExecuteLoadFileAsync), written from that caller:
//   windrose "<csv>" --radialaxis-max N [--no-radialaxis_autorange] [--full-month-coverage]
//            --fixed-days-threshold N --theme light|dark|auto
// It counts the wind direction (wdd, degrees clockwise from north, 16 sectors) against classes of
// the wind speed (wds), as percentages of the time steps, and writes into the working directory
// <name>_wind_rose_annual_chart.html (one rose for the whole file) and
// <name>_wind_rose_monthly_charts.html (one rose per month, the months kept as the parser keeps
// them for its monthly charts). Each is one HTML file with inline SVG and no script.
using System.Globalization;
using System.Text;
using LANVANIX.CSVParser.Models;

string? csvPath = null;
double radialAxisMax = 25;
bool autoRange = true, fullMonthCoverage = false;
int fixedDaysThreshold = 15;
string theme = "auto";
for (int i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--radialaxis-max": radialAxisMax = double.Parse(args[++i], CultureInfo.CurrentCulture); break;
        case "--no-radialaxis_autorange": autoRange = false; break;
        case "--full-month-coverage": fullMonthCoverage = true; break;
        case "--fixed-days-threshold": fixedDaysThreshold = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
        case "--theme": theme = args[++i]; break;
        default: csvPath = args[i]; break;
    }
}

if (csvPath is null || !File.Exists(csvPath))
{
    Console.Error.WriteLine($"The weather data file was not found: {csvPath}");
    return 1;
}

TimeSeriesData data;
try
{
    data = TimeSeriesDataFactory.Load(csvPath);
}
catch (Exception e)
{
    Console.Error.WriteLine($"The weather data file could not be read: {e.Message}");
    return 1;
}

string direction = DataFileColumns.WeatherColumnsDic["Wind Direction"], speed = DataFileColumns.WeatherColumnsDic["Wind Speed"];
foreach (var column in new[] { direction, speed })
{
    if (!data.DataColumnsDic.ContainsKey(column))
    {
        Console.Error.WriteLine($"The file has no '{column}' column: {csvPath}");
        return 1;
    }
}

var steps = data.DataColumnsDic[direction].Zip(data.DataColumnsDic[speed], (d, s) => (d.DateTime, Direction: d.Value, Speed: s.Value)).ToList();
string name = Path.GetFileNameWithoutExtension(csvPath);

// The months the parser keeps for its monthly charts, by the same coverage rule.
var months = TimeSeriesDataFactory.CreateBoxPlotData(data.DataFrame, speed, fullMonthCoverage, fixedDaysThreshold)
    .Select(box => box.Argument).ToList();

var annual = Rose.Count(steps.Select(s => (s.Direction, s.Speed)));
File.WriteAllText($"{name}_wind_rose_annual_chart.html",
    Rose.Page($"{name} - Wind Rose", theme, [Rose.Svg("Annual", annual, autoRange ? annual.Max : radialAxisMax)]));

var monthlyRoses = months.Select(month =>
{
    var rose = Rose.Count(steps.Where(s => $"{s.DateTime.Year}/{s.DateTime.Month}" == month).Select(s => (s.Direction, s.Speed)));
    return Rose.Svg(month, rose, autoRange ? rose.Max : radialAxisMax);
});
File.WriteAllText($"{name}_wind_rose_monthly_charts.html", Rose.Page($"{name} - Monthly Wind Roses", theme, monthlyRoses));
return 0;

/// <summary>
/// The frequency of each direction sector and speed class, in percent of the time steps counted.
/// </summary>
internal sealed class Rose
{
    public static readonly string[] Sectors = ["N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW"];

    /// <summary>
    /// Upper bounds of the speed classes in m/s; the last class has none.
    /// </summary>
    private static readonly double[] SpeedBounds = [1, 2, 4, 6, 8];
    private static readonly string[] ClassNames = ["< 1 m/s", "1 - 2 m/s", "2 - 4 m/s", "4 - 6 m/s", "6 - 8 m/s", ">= 8 m/s"];
    private static readonly string[] ClassColors = ["#9ecae1", "#6baed6", "#41ab5d", "#fdae6b", "#f16913", "#cb181d"];

    private readonly double[,] percent = new double[Sectors.Length, ClassNames.Length];

    /// <summary>
    /// The largest total of one sector.
    /// </summary>
    public double Max => Enumerable.Range(0, Sectors.Length).Max(SectorTotal);

    private double SectorTotal(int sector) => Enumerable.Range(0, ClassNames.Length).Sum(c => percent[sector, c]);

    public static Rose Count(IEnumerable<(double Direction, double Speed)> steps)
    {
        var rose = new Rose();
        var list = steps.ToList();
        foreach (var (direction, speed) in list)
        {
            // Each sector spans 22.5 degrees centred on its direction, so N covers 348.75 to 11.25.
            int sector = (int)Math.Floor(((direction % 360 + 360) % 360 + 11.25) / 22.5) % Sectors.Length;
            int speedClass = SpeedBounds.Count(bound => speed >= bound);
            rose.percent[sector, speedClass] += 100.0 / list.Count;
        }
        return rose;
    }

    public static string Page(string title, string theme, IEnumerable<string> svgs)
    {
        const string light = "--bg:#ffffff;--fg:#222222;--grid:#c8c8c8;";
        const string dark = "--bg:#1e1e1e;--fg:#e0e0e0;--grid:#555555;";
        string colors = theme switch
        {
            "light" => $":root{{{light}}}",
            "dark" => $":root{{{dark}}}",
            _ => $":root{{{light}}}@media (prefers-color-scheme: dark){{:root{{{dark}}}}}"
        };
        var html = new StringBuilder();
        html.Append($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{title}</title><style>{colors}");
        html.Append("body{margin:0;background:var(--bg);color:var(--fg);font-family:sans-serif}");
        html.Append("main{display:flex;flex-wrap:wrap;justify-content:center}svg{width:420px;height:470px}");
        html.Append("text{fill:var(--fg);font-size:12px}.grid{fill:none;stroke:var(--grid)}</style></head><body><main>");
        foreach (var svg in svgs) html.Append(svg);
        html.Append("</main></body></html>");
        return html.ToString();
    }

    /// <summary>
    /// One rose: per sector, the speed classes stacked outward; the radial axis ends at axisMax percent.
    /// </summary>
    public static string Svg(string title, Rose rose, double axisMax)
    {
        const double cx = 210, cy = 230, radius = 160;
        axisMax = axisMax > 0 ? axisMax : 1;
        var svg = new StringBuilder($"<svg viewBox=\"0 0 420 470\" xmlns=\"http://www.w3.org/2000/svg\"><text x=\"210\" y=\"24\" text-anchor=\"middle\">{title}</text>");
        foreach (var ring in new[] { 0.25, 0.5, 0.75, 1.0 })
        {
            svg.Append(Inv($"<circle class=\"grid\" cx=\"{cx}\" cy=\"{cy}\" r=\"{radius * ring:0.##}\"/><text x=\"{cx + 3}\" y=\"{cy - radius * ring - 2:0.##}\">{axisMax * ring:0.#} %</text>"));
        }
        for (int sector = 0; sector < Sectors.Length; sector++)
        {
            var (x, y) = Point(cx, cy, radius + 16, sector * 22.5);
            svg.Append(Inv($"<text x=\"{x:0.##}\" y=\"{y + 4:0.##}\" text-anchor=\"middle\">{Sectors[sector]}</text>"));
            double inner = 0;
            for (int c = 0; c < ClassNames.Length; c++)
            {
                double outer = inner + rose.percent[sector, c];
                if (rose.percent[sector, c] > 0)
                {
                    svg.Append(Inv($"<path fill=\"{ClassColors[c]}\" d=\"{Wedge(cx, cy, Math.Min(inner, axisMax) / axisMax * radius, Math.Min(outer, axisMax) / axisMax * radius, sector * 22.5)}\"><title>{Sectors[sector]}, {ClassNames[c]}: {rose.percent[sector, c]:0.000} %</title></path>"));
                }
                inner = outer;
            }
        }
        for (int c = 0; c < ClassNames.Length; c++)
        {
            svg.Append(Inv($"<rect x=\"{10 + c * 68}\" y=\"440\" width=\"12\" height=\"12\" fill=\"{ClassColors[c]}\"/><text x=\"{25 + c * 68}\" y=\"450\">{ClassNames[c]}</text>"));
        }
        return svg.Append("</svg>").ToString();
    }

    /// <summary>
    /// The ring segment of one sector between two radii, 20 degrees wide around its direction.
    /// </summary>
    private static string Wedge(double cx, double cy, double inner, double outer, double angle)
    {
        var (x1, y1) = Point(cx, cy, outer, angle - 10);
        var (x2, y2) = Point(cx, cy, outer, angle + 10);
        var (x3, y3) = Point(cx, cy, inner, angle + 10);
        var (x4, y4) = Point(cx, cy, inner, angle - 10);
        return Inv($"M{x1:0.##},{y1:0.##} A{outer:0.##},{outer:0.##} 0 0 1 {x2:0.##},{y2:0.##} L{x3:0.##},{y3:0.##} A{inner:0.##},{inner:0.##} 0 0 0 {x4:0.##},{y4:0.##} Z");
    }

    /// <summary>
    /// A point at the given radius, clockwise from north (up) by the given degrees.
    /// </summary>
    private static (double X, double Y) Point(double cx, double cy, double r, double degrees)
        => (cx + r * Math.Sin(degrees * Math.PI / 180), cy - r * Math.Cos(degrees * Math.PI / 180));

    private static string Inv(FormattableString text) => text.ToString(CultureInfo.InvariantCulture);
}
