using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using LANVANIXViewer.Helpers;

namespace LANVANIXViewer.Settings;

/// <summary>
/// Settings for the integrated load chart component.
/// </summary>
public partial class IntegratedLoad : ChartSettingBase, ITooltip, ILegend
{
    /// <summary>
    /// The defaults of -20 and 20 already satisfy the GreaterThan and LesserThan checks, so a new
    /// instance starts without validation errors.
    /// </summary>
    private double _integratedLoadMax = 20d;
    /// <summary>
    /// Gets or sets the maximum integrated load.
    /// </summary>
    [GreaterThan(nameof(IntegratedLoadMin), ErrorMessage = "The maximum periodic load must be greater than the minimum periodic load.")]
    public double IntegratedLoadMax
    {
        get => _integratedLoadMax;
        // Passing true validates this property on every set. Only this property is checked, so an
        // error on IntegratedLoadMin stays until IntegratedLoadMin is set again.
        set => SetProperty(ref _integratedLoadMax, value, true);
    }

    private double _integratedLoadMin = -20d;
    /// <summary>
    /// Gets or sets the minimum integrated load.
    /// </summary>
    [LesserThan(nameof(IntegratedLoadMax), ErrorMessage = "The minimum periodic load must be less than the maximum periodic load.")]
    public double IntegratedLoadMin
    {
        get => _integratedLoadMin;
        // Validates only this property, so after narrowing the gap an existing error on
        // IntegratedLoadMax clears only when IntegratedLoadMax is set again.
        set => SetProperty(ref _integratedLoadMin, value, true);
    }

    /// <summary>
    /// Gets or sets a value indicating whether X navigation is enabled.
    /// </summary>
    [ObservableProperty]
    private bool _xNavigation = true;

    /// <summary>
    /// Gets or sets a value indicating whether to show tooltips for the chart.
    /// </summary>
    [ObservableProperty]
    private bool _showTooltip = true;

    /// <summary>
    /// Gets or sets a value indicating whether to show a legend for the chart.
    /// </summary>
    [ObservableProperty]
    private bool _showLegend;

    /// <summary>
    /// Gets or sets a value indicating whether to display value labels on the chart.
    /// </summary>
    [ObservableProperty]
    private bool _showValueLabels = true;

    /// <summary>
    /// Gets or sets a value indicating whether to display totals on the chart.
    /// </summary>
    [ObservableProperty]
    private bool _showTotals = true;

    /// <summary>
    /// Gets or sets the start limit of the whole range.
    /// </summary>
    [ObservableProperty] 
    private DateTime _wholeRangeStartLimit = DateTime.Today.AddMonths(-1);
    
    /// <summary>
    /// Gets or sets the end limit of the whole range.
    /// </summary>
    [ObservableProperty] 
    private DateTime _wholeRangeEndLimit = DateTime.Today;

    /// <summary>
    /// DateTime.Today is read when the instance is created, giving local midnight. By default the
    /// integration period covers the same month-long span as the whole range.
    /// </summary>
    private DateTime _integratedPeriodRangeStart = DateTime.Today.AddMonths(-1);
    /// <summary>
    /// Gets or sets the range start date for the integrated period chart.
    /// </summary>
    public DateTime IntegrationPeriodRangeStart
    {
        get => _integratedPeriodRangeStart;
        set => SetProperty(ref _integratedPeriodRangeStart, value, true);
    }
    
    private DateTime _integratedPeriodRangeEnd = DateTime.Today;
    /// <summary>
    /// Gets or sets the range end date for the integrated period chart.
    /// </summary>
    public DateTime IntegrationPeriodRangeEnd
    {
        get => _integratedPeriodRangeEnd;
        // The validating overload is used here too, so any validation attributes on this property
        // run when it is set.
        set => SetProperty(ref _integratedPeriodRangeEnd, value, true);
    }
}
