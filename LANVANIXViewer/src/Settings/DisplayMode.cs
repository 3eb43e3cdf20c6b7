namespace LANVANIXViewer.Settings;

/// <summary>
/// What the monthly heat load charts show: the loads in GJ, their electricity in kWh, or its cost.
/// </summary>
public enum DisplayMode
{
    HeatingCoolingLoad,
    ElectricityConsumption,
    ElectricityCost
}
