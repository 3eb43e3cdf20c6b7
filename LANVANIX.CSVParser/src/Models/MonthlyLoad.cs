namespace LANVANIX.CSVParser.Models;

/// <summary>
/// Loads summed for one calendar month; Year keeps months from different years apart.
/// </summary>
public class MonthlyLoad
{
    public int Year { get; set; }
    public int Month { get; set; }

    /// <summary>
    /// Hourly sensible heating load based on neweet (LANVANIX_10.7?) result.
    /// </summary>
    public double HeatingSensibleLoad { get; set; }

    /// <summary>
    /// Hourly latent heating load based on neweet (LANVANIX_10.7?) result.
    /// </summary>
    public double HeatingLatentLoad { get; set; }

    /// <summary>
    /// Hourly sensible cooling load based on neweet (LANVANIX_10.7?) result.
    /// </summary>
    public double CoolingSensibleLoad { get; set; }

    /// <summary>
    /// Hourly latent cooling load based on neweet (LANVANIX_10.7?) result.
    /// </summary>
    public double CoolingLatentLoad { get; set; }
}
