using Microsoft.Data.Analysis;

namespace LANVANIX.CSVParser.Models;

/// <summary>
/// Aggregated loads for one room or a whole period. Positive and negative components are both kept
/// as non-negative magnitudes, according to the property comments.
/// </summary>
public class HeatLoad
{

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

    /// <summary>
    /// Positive component of ventilation load  (more than 0)
    /// </summary>
    public double VentilationPositiveLoad { get; set; }

    /// <summary>
    /// Negative component of ventilation load  (more than 0)
    /// </summary>
    public double VentilationNegativeLoad { get; set; }

    /// <summary>
    /// Positive component of heat transition load (more than 0)
    /// </summary>
    public double HeatTransPositiveLoad { get; set; }

    /// <summary>
    /// Negative component of heat transition load (more than 0)
    /// </summary>
    public double HeatTransNegativeLoad { get; set; }

    /// <summary>
    /// Solar Heat Gain
    /// </summary>
    public double SolarLoad { get; set; }
}
