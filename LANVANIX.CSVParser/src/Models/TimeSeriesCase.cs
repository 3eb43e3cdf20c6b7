using System.Collections.ObjectModel;

namespace LANVANIX.CSVParser.Models;

public class TimeSeriesCase
{
    #region File Info

    public string FilePath { get; set; }
    public string StackGroupName { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    /// <summary>
    /// Length of each step in hours; it defaults to 1.
    /// </summary>
    public double TimeStep { get; set; } = 1;
    public TimeOnly TimeStepTimeOnly
    {
        get
        {
            // Converts hours to a time of day. TimeOnly wraps past 24 hours, so a step of 25
            // yields 01:00, and a step of exactly 24 yields 00:00.
            return TimeOnly.FromDateTime(DateTime.Today.AddHours(TimeStep));
        }
    }

    #endregion

    public TimeSeriesData TimeSeriesData { get; set; }
    public List<Room> Rooms { get; set; } = [];

    /// <summary>
    /// The hourly sensible heating load of the whole zone which is equipped with an air
    /// conditioner (Unit: J). (LANVANIX v10.4) 
    /// </summary>
    public ObservableCollection<DoubleValue> BuildingHeatingSensibleLoad { get; set; } = new ObservableCollection<DoubleValue>();

    /// <summary>
    /// The hourly latent heating load of the whole zone which is equipped with an air
    /// conditioner.(Unit: J). (LANVANIX v10.4)
    /// </summary>
    public ObservableCollection<DoubleValue> BuildingHeatingLatentLoad { get; set; } = new ObservableCollection<DoubleValue>();
    /// <summary>
    /// The hourly sensible cooling load of the whole zone which is equipped with an air
    /// conditioner (Unit: J). (LANVANIX v10.4)
    /// </summary>
    public ObservableCollection<DoubleValue> BuildingCoolingSensibleLoad { get; set; } = new ObservableCollection<DoubleValue>();

    /// <summary>
    /// The hourly latent cooling load of the whole zone which is equipped with an air
    /// conditioner.(Unit: J). (LANVANIX v10.4)
    /// </summary>
    public ObservableCollection<DoubleValue> BuildingCoolingLatentLoad { get; set; } = new ObservableCollection<DoubleValue>();
}
