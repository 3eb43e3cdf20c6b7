/*
 * Static lookup tables map readable data names to short codes or prefixes, and name the column
 * that holds the date and time.
 */
namespace LANVANIX.CSVParser.Models;

public static class DataFileColumns
{
    /// <summary>
    /// Keys are readable weather quantity names and values are three-letter codes. The field is
    /// readonly, but the dictionary's entries can still be added, removed or changed at runtime.
    /// </summary>
    public readonly static Dictionary<string, string> WeatherColumnsDic = new Dictionary<string, string>
    {
        {"Ambient", "otm"},
        {"Relative Humidity", "orh" },
        {"Absolute Humidity", "oah" },
        {"Global Solar Radiation on Horizontal Surface", "gsr" },
        {"Sky Solar Radiation", "ssr" },
        {"Atmospheric Radiation", "ahr" },
        {"Nocturnal Radiation", "ncr" },
        {"Wind Speed", "wds" },
        {"Wind Direction", "wdd" }
    };

    /// <summary>
    /// Each value is a prefix rather than a full column name. Surface Temperature maps to just r,
    /// which is also the last letter of every other prefix here, such as tem-r.
    /// </summary>
    public readonly static Dictionary<string, string> ResultPrefixDic = new Dictionary<string, string>
    {
        { "Temperature", "tem-r" },
        { "Relative Humidity", "rhm-r" },
        { "Absolute Humidity", "ahm-r" },
        { "PMV", "pmv-r" },
        { "SET*", "set-r" },
        { "Air Conditioning Operation", "aco-r" },
        { "Sensible Heat", "shl-r" },
        { "Latent Heat", "lhl-r" },
        { "Solar Heat Gain", "shg-r" },
        { "Ventilation Load", "vhl-r" },
        { "Transmitted Heat Load", "thl-r" },
        { "Surface Temperature","r" }
    };

    /// <summary>
    /// Column name which contains date and time.
    /// </summary>
    public static string DateTimeCol = "date and time";

}
