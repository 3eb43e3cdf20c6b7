using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

using LANVANIXViewer.Helpers;

namespace LANVANIXViewer.Settings
{
    public partial class MonthlyHeatLoad : ChartSettingBase, INavigation, ITooltip
    {
        // === Basic Chart Display Settings ===

        /// <summary>
        /// Animation type for chart rendering
        /// </summary>
        [ObservableProperty]
        private ChartAnimationType _animationType = ChartAnimationType.FadeIn;

        /// <summary>
        /// Enable/disable X-axis navigation (zoom, pan)
        /// </summary>
        [ObservableProperty]
        private bool _xNavigation = true;

        /// <summary>
        /// Show/hide value labels on data points
        /// </summary>
        [ObservableProperty]
        private bool _showValueLabels = true;

        /// <summary>
        /// Show/hide total labels above monthly bars
        /// </summary>
        [ObservableProperty]
        private bool _showTotals = true;

        /// <summary>
        /// Show/hide chart tooltips
        /// </summary>
        [ObservableProperty]
        private bool _showTooltip = true;

        /// <summary>
        /// Show full 12-month labels even if some months at the beginning/end have no data
        /// When true: Shows "Jul 2023 - Jun 2025" even if Jul 2023 has limited data
        /// When false: Shows only months with data "Aug 2023 - Jun 2025" (cuts off partial coverage)
        /// </summary>
        [ObservableProperty]
        private bool _fullMonthCoverage = true;

        /// <summary>
        /// Fixed days threshold for month inclusion (1-31).
        /// Months are included if they have at least this many days of data.
        /// </summary>
        [Range(1, 31, ErrorMessage = "Values must be entered in the range 1 to 31.")]
        public int FixedDaysThreshold
        {
            // With the default of 15, a month with 14 days of data is left out and one with 15 is
            // kept.
            get => _fixedDaysThreshold;
            // Passing true validates on every set, so a value outside 1 to 31 is still stored but
            // raises an error for the bound field.
            set => SetProperty(ref _fixedDaysThreshold, value, true);
        }
        private int _fixedDaysThreshold = 15;

        // === End Basic Chart Display Settings ===

        // === Legend display controls (monthly and annual) ===

        [ObservableProperty]
        private bool _showMonthlyLoadLegend;

        /// <summary>
        /// These flags are plain observable fields with no dependent properties, so they notify
        /// only themselves.
        /// </summary>
        [ObservableProperty]
        private bool _showAnnualLoadLegend;

        // === Display Mode and Unit Settings ===

        /// <summary>
        /// Signals that conversion parameters (COP, electricity rate) have changed
        /// </summary>
        [JsonIgnore]
        public bool ConversionParametersChanged => true; // Always signal changes for immediate refresh


        // === Heating & Cooling Load Range Settings ===

        /// <summary>
        /// Monthly load maximum value for Heating & Cooling Load mode [GJ]
        /// </summary>
        [GreaterThan(nameof(LoadMonthlyLoadMin))]
        public double LoadMonthlyLoadMax
        {
            get => _loadMonthlyLoadMax;
            set
            {
                // The mode-independent aliases are raised only when this field is the one the
                // chart shows; in another mode they still return the other pair, so notifying them
                // would redraw nothing.
                if (SetProperty(ref _loadMonthlyLoadMax, value, true) && DisplayMode == DisplayMode.HeatingCoolingLoad)
                {
                    OnPropertyChanged(nameof(MonthlyLoadMax));
                    OnPropertyChanged(nameof(CurrentMonthlyLoadMax));
                }
            }
        }
        /// <summary>
        /// Heating loads plot above zero and cooling below, so the defaults give a symmetric -15 to
        /// 15 GJ range; 15 divides evenly by the 5 GJ monthly grid step.
        /// </summary>
        private double _loadMonthlyLoadMax = 15.0;

        /// <summary>
        /// Monthly load minimum value for Heating & Cooling Load mode [GJ]
        /// </summary>
        [LesserThan(nameof(LoadMonthlyLoadMax))]
        public double LoadMonthlyLoadMin
        {
            get => _loadMonthlyLoadMin;
            set
            {
                if (SetProperty(ref _loadMonthlyLoadMin, value, true) && DisplayMode == DisplayMode.HeatingCoolingLoad)
                {
                    OnPropertyChanged(nameof(MonthlyLoadMin));
                    OnPropertyChanged(nameof(CurrentMonthlyLoadMin));
                }
            }
        }
        private double _loadMonthlyLoadMin = -15.0;

        /// <summary>
        /// Annual load maximum value for Heating & Cooling Load mode [GJ]
        /// </summary>
        [GreaterThan(nameof(LoadAnnualLoadMin))]
        public double LoadAnnualLoadMax
        {
            get => _loadAnnualLoadMax;
            set
            {
                if (SetProperty(ref _loadAnnualLoadMax, value, true) && DisplayMode == DisplayMode.HeatingCoolingLoad)
                {
                    OnPropertyChanged(nameof(AnnualLoadMax));
                    OnPropertyChanged(nameof(CurrentAnnualLoadMax));
                }
            }
        }
        /// <summary>
        /// The annual default of -50 to 50 GJ lines up with the 10 GJ annual grid step.
        /// </summary>
        private double _loadAnnualLoadMax = 50.0;

        /// <summary>
        /// Annual load minimum value for Heating & Cooling Load mode [GJ]
        /// </summary>
        [LesserThan(nameof(LoadAnnualLoadMax))]
        public double LoadAnnualLoadMin
        {
            get => _loadAnnualLoadMin;
            set
            {
                if (SetProperty(ref _loadAnnualLoadMin, value, true) && DisplayMode == DisplayMode.HeatingCoolingLoad)
                {
                    OnPropertyChanged(nameof(AnnualLoadMin));
                    OnPropertyChanged(nameof(CurrentAnnualLoadMin));
                }
            }
        }
        private double _loadAnnualLoadMin = -50.0;

        // === Electricity Consumption Range Settings ===

        /// <summary>
        /// Monthly load maximum value for Electricity Consumption mode [kWh]
        /// </summary>
        [GreaterThan(nameof(ElectricityMonthlyLoadMin))]
        public double ElectricityMonthlyLoadMax
        {
            get => _electricityMonthlyLoadMax;
            set
            {
                if (SetProperty(ref _electricityMonthlyLoadMax, value, true) && DisplayMode == DisplayMode.ElectricityConsumption)
                {
                    OnPropertyChanged(nameof(MonthlyLoadMax));
                    OnPropertyChanged(nameof(CurrentMonthlyLoadMax));
                }
            }
        }
        /// <summary>
        /// The electricity range is lopsided, 600 up and 50 down, so the cooling side keeps less
        /// room than in GJ mode; widen the minimum if cooling bars get clipped.
        /// </summary>
        private double _electricityMonthlyLoadMax = 600.0;

        /// <summary>
        /// Monthly load minimum value for Electricity Consumption mode [kWh]
        /// </summary>
        [LesserThan(nameof(ElectricityMonthlyLoadMax))]
        public double ElectricityMonthlyLoadMin
        {
            get => _electricityMonthlyLoadMin;
            set
            {
                if (SetProperty(ref _electricityMonthlyLoadMin, value, true) && DisplayMode == DisplayMode.ElectricityConsumption)
                {
                    OnPropertyChanged(nameof(MonthlyLoadMin));
                    OnPropertyChanged(nameof(CurrentMonthlyLoadMin));
                }
            }
        }
        private double _electricityMonthlyLoadMin = -50.0; // Negative values representing cooling

        /// <summary>
        /// Annual load maximum value for Electricity Consumption mode [kWh]
        /// </summary>
        [GreaterThan(nameof(ElectricityAnnualLoadMin))]
        public double ElectricityAnnualLoadMax
        {
            get => _electricityAnnualLoadMax;
            set
            {
                if (SetProperty(ref _electricityAnnualLoadMax, value, true) && DisplayMode == DisplayMode.ElectricityConsumption)
                {
                    OnPropertyChanged(nameof(AnnualLoadMax));
                    OnPropertyChanged(nameof(CurrentAnnualLoadMax));
                }
            }
        }
        private double _electricityAnnualLoadMax = 5000.0;

        /// <summary>
        /// Annual load minimum value for Electricity Consumption mode [kWh]
        /// </summary>
        [LesserThan(nameof(ElectricityAnnualLoadMax))]
        public double ElectricityAnnualLoadMin
        {
            get => _electricityAnnualLoadMin;
            set
            {
                if (SetProperty(ref _electricityAnnualLoadMin, value, true) && DisplayMode == DisplayMode.ElectricityConsumption)
                {
                    OnPropertyChanged(nameof(AnnualLoadMin));
                    OnPropertyChanged(nameof(CurrentAnnualLoadMin));
                }
            }
        }
        private double _electricityAnnualLoadMin = -400.0; // Negative values representing cooling

        /// <summary>
        /// Heating Coefficient of Performance (COP) for electricity conversion
        /// </summary>
        [Range(1.0, double.MaxValue, ErrorMessage = "COP must be 1.0 or greater.")]
        public double HeatingCOP
        {
            get => _heatingCOP;
            set
            {
                // The COP only matters once loads are converted to electricity, so in plain load
                // mode a change updates the value without forcing the chart to recompute.
                if (SetProperty(ref _heatingCOP, value, true) && DisplayMode != DisplayMode.HeatingCoolingLoad)
                {
                    // ConversionParametersChanged always reads true; raising its change
                    // notification is what tells listeners to reconvert the data, not a change in
                    // its value.
                    OnPropertyChanged(nameof(ConversionParametersChanged));
                }
            }
        }
        /// <summary>
        /// With COP 4.5, a heating load of 9 kWh of heat needs 2 kWh of electricity; the cooling
        /// default 3.7 works the same way.
        /// </summary>
        private double _heatingCOP = 4.5;

        /// <summary>
        /// Cooling Coefficient of Performance (COP) for electricity conversion
        /// </summary>
        [Range(1.0, Double.MaxValue, ErrorMessage = "COP must be 1.0 or greater.")]
        public double CoolingCOP
        {
            get => _coolingCOP;
            set
            {
                if (SetProperty(ref _coolingCOP, value, true) && DisplayMode != DisplayMode.HeatingCoolingLoad)
                {
                    OnPropertyChanged(nameof(ConversionParametersChanged));
                }
            }
        }
        private double _coolingCOP = 3.7;

        /// <summary>
        /// Cost-based consumption maximum value for Electricity Cost mode [currency]
        /// </summary>
        [GreaterThan(nameof(CostMonthlyLoadMin))]
        public double CostMonthlyLoadMax
        {
            get => _costMonthlyLoadMax;
            set
            {
                if (SetProperty(ref _costMonthlyLoadMax, value, true) && DisplayMode == DisplayMode.ElectricityCost)
                {
                    OnPropertyChanged(nameof(MonthlyLoadMax));
                    OnPropertyChanged(nameof(CurrentMonthlyLoadMax));
                }
            }
        }
        /// <summary>
        /// The cost defaults sit on the cost grid steps: 20000 is four monthly steps of 5000, and
        /// 200000 is four annual steps of 50000.
        /// </summary>
        private double _costMonthlyLoadMax = 20000.0;

        /// <summary>
        /// Cost-based consumption minimum value for Electricity Cost mode [currency]
        /// </summary>
        [LesserThan(nameof(CostMonthlyLoadMax))]
        public double CostMonthlyLoadMin
        {
            get => _costMonthlyLoadMin;
            set
            {
                if (SetProperty(ref _costMonthlyLoadMin, value, true) && DisplayMode == DisplayMode.ElectricityCost)
                {
                    OnPropertyChanged(nameof(MonthlyLoadMin));
                    OnPropertyChanged(nameof(CurrentMonthlyLoadMin));
                }
            }
        }
        private double _costMonthlyLoadMin = -1000.0;

        /// <summary>
        /// Annual cost-based consumption maximum value for Electricity Cost mode [currency]
        /// </summary>
        [GreaterThan(nameof(CostAnnualLoadMin))]
        public double CostAnnualLoadMax
        {
            get => _costAnnualLoadMax;
            set
            {
                if (SetProperty(ref _costAnnualLoadMax, value, true) && DisplayMode == DisplayMode.ElectricityCost)
                {
                    OnPropertyChanged(nameof(AnnualLoadMax));
                    OnPropertyChanged(nameof(CurrentAnnualLoadMax));
                }
            }
        }
        private double _costAnnualLoadMax = 200000.0;

        /// <summary>
        /// Annual cost-based consumption minimum value for Electricity Cost mode [currency]
        /// </summary>
        [LesserThan(nameof(CostAnnualLoadMax))]
        public double CostAnnualLoadMin
        {
            get => _costAnnualLoadMin;
            set
            {
                if (SetProperty(ref _costAnnualLoadMin, value, true) && DisplayMode == DisplayMode.ElectricityCost)
                {
                    OnPropertyChanged(nameof(AnnualLoadMin));
                    OnPropertyChanged(nameof(CurrentAnnualLoadMin));
                }
            }
        }
        private double _costAnnualLoadMin = -10000.0;

        /// <summary>
        /// Electricity rate for cost calculations [currency/kWh]
        /// </summary>
        [Range(0.0, double.MaxValue, ErrorMessage = "Electricity rate must be greater than 0.")]
        public double ElectricityRate
        {
            get => _electricityRate;
            set
            {
                // The rate only enters the cost conversion, so consumption mode ignores it and
                // only cost mode triggers a reconversion.
                if (SetProperty(ref _electricityRate, value, true) && DisplayMode == DisplayMode.ElectricityCost)
                {
                    OnPropertyChanged(nameof(ConversionParametersChanged));
                }
            }
        }
        /// <summary>
        /// The default 30 per kWh turns 100 kWh into a cost of 3000 in the chosen currency.
        /// </summary>
        private double _electricityRate = 30.0;

        /// <summary>
        /// Currency format for cost display
        /// </summary>
        public string Currency
        {
            get => _currency;
            set
            {
                // Both axis titles embed the currency text, so they are refreshed even outside
                // cost mode, while UnitLabel only shows the currency in cost mode.
                if (SetProperty(ref _currency, value, true))
                {
                    OnPropertyChanged(nameof(MonthlyLoadYAxisLabel));
                    OnPropertyChanged(nameof(AnnualLoadYAxisLabel));
                    if (DisplayMode == DisplayMode.ElectricityCost)
                    {
                        OnPropertyChanged(nameof(UnitLabel));
                    }
                }
            }
        }
        /// <summary>
        /// The currency is free text inserted directly into the axis titles and units, so an empty
        /// string gives "Electricity Cost []" and an empty unit.
        /// </summary>
        private string _currency = "JPY";

        // === Dynamic Properties - Control UI field enable/disable states ===

        /// <summary>
        /// Current monthly load maximum value based on selected display mode
        /// </summary>
        [JsonIgnore]
        public double CurrentMonthlyLoadMax
        {
            // Unknown modes fall back to the GJ load pair, matching the fallback of every other
            // mode switch in this class.
            get => DisplayMode switch
            {
                DisplayMode.HeatingCoolingLoad => LoadMonthlyLoadMax,
                DisplayMode.ElectricityConsumption => ElectricityMonthlyLoadMax,
                DisplayMode.ElectricityCost => CostMonthlyLoadMax,
                _ => LoadMonthlyLoadMax
            };
            set
            {
                // Unlike the getter, this switch has no default branch, so a value set under an
                // unknown mode is silently dropped.
                switch (DisplayMode)
                {
                    case DisplayMode.HeatingCoolingLoad:
                        LoadMonthlyLoadMax = value;
                        break;
                    case DisplayMode.ElectricityConsumption:
                        ElectricityMonthlyLoadMax = value;
                        break;
                    case DisplayMode.ElectricityCost:
                        CostMonthlyLoadMax = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Current monthly load minimum value based on selected display mode
        /// </summary>
        [JsonIgnore]
        public double CurrentMonthlyLoadMin
        {
            get => DisplayMode switch
            {
                DisplayMode.HeatingCoolingLoad => LoadMonthlyLoadMin,
                DisplayMode.ElectricityConsumption => ElectricityMonthlyLoadMin,
                DisplayMode.ElectricityCost => CostMonthlyLoadMin,
                _ => LoadMonthlyLoadMin
            };
            set
            {
                switch (DisplayMode)
                {
                    case DisplayMode.HeatingCoolingLoad:
                        LoadMonthlyLoadMin = value;
                        break;
                    case DisplayMode.ElectricityConsumption:
                        ElectricityMonthlyLoadMin = value;
                        break;
                    case DisplayMode.ElectricityCost:
                        CostMonthlyLoadMin = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Current annual load maximum value based on selected display mode
        /// </summary>
        [JsonIgnore]
        public double CurrentAnnualLoadMax
        {
            get => DisplayMode switch
            {
                DisplayMode.HeatingCoolingLoad => LoadAnnualLoadMax,
                DisplayMode.ElectricityConsumption => ElectricityAnnualLoadMax,
                DisplayMode.ElectricityCost => CostAnnualLoadMax,
                _ => LoadAnnualLoadMax
            };
            set
            {
                switch (DisplayMode)
                {
                    case DisplayMode.HeatingCoolingLoad:
                        LoadAnnualLoadMax = value;
                        break;
                    case DisplayMode.ElectricityConsumption:
                        ElectricityAnnualLoadMax = value;
                        break;
                    case DisplayMode.ElectricityCost:
                        CostAnnualLoadMax = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Current annual load minimum value based on selected display mode
        /// </summary>
        [JsonIgnore]
        public double CurrentAnnualLoadMin
        {
            get => DisplayMode switch
            {
                DisplayMode.HeatingCoolingLoad => LoadAnnualLoadMin,
                DisplayMode.ElectricityConsumption => ElectricityAnnualLoadMin,
                DisplayMode.ElectricityCost => CostAnnualLoadMin,
                _ => LoadAnnualLoadMin
            };
            set
            {
                switch (DisplayMode)
                {
                    case DisplayMode.HeatingCoolingLoad:
                        LoadAnnualLoadMin = value;
                        break;
                    case DisplayMode.ElectricityConsumption:
                        ElectricityAnnualLoadMin = value;
                        break;
                    case DisplayMode.ElectricityCost:
                        CostAnnualLoadMin = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Monthly load maximum value based on selected display mode
        /// </summary>
        [JsonIgnore]
        public double MonthlyLoadMax => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => LoadMonthlyLoadMax,
            DisplayMode.ElectricityConsumption => ElectricityMonthlyLoadMax,
            DisplayMode.ElectricityCost => CostMonthlyLoadMax,
            _ => LoadMonthlyLoadMax
        };

        /// <summary>
        /// Monthly load minimum value based on selected display mode
        /// </summary>
        [JsonIgnore]
        public double MonthlyLoadMin => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => LoadMonthlyLoadMin,
            DisplayMode.ElectricityConsumption => ElectricityMonthlyLoadMin,
            DisplayMode.ElectricityCost => CostMonthlyLoadMin,
            _ => LoadMonthlyLoadMin
        };

        /// <summary>
        /// Annual load maximum value based on selected display mode
        /// </summary>
        [JsonIgnore]
        public double AnnualLoadMax => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => LoadAnnualLoadMax,
            DisplayMode.ElectricityConsumption => ElectricityAnnualLoadMax,
            DisplayMode.ElectricityCost => CostAnnualLoadMax,
            _ => LoadAnnualLoadMax
        };

        /// <summary>
        /// Annual load minimum value based on selected display mode
        /// </summary>
        [JsonIgnore]
        public double AnnualLoadMin => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => LoadAnnualLoadMin,
            DisplayMode.ElectricityConsumption => ElectricityAnnualLoadMin,
            DisplayMode.ElectricityCost => CostAnnualLoadMin,
            _ => LoadAnnualLoadMin
        };

        /// <summary>
        /// Currency format enabled state (Electricity Cost mode only)
        /// </summary>
        [JsonIgnore]
        public bool IsCurrencyEnabled => DisplayMode == DisplayMode.ElectricityCost;

        /// <summary>
        /// Electricity rate field enabled state (Electricity Cost mode only)
        /// </summary>
        [JsonIgnore]
        public bool IsElectricityRateEnabled => DisplayMode == DisplayMode.ElectricityCost;

        /// <summary>
        /// Heating COP field enabled state (Electricity Consumption and Cost modes)
        /// </summary>
        [JsonIgnore]
        public bool IsHeatingCOPEnabled => DisplayMode == DisplayMode.ElectricityConsumption || DisplayMode == DisplayMode.ElectricityCost;

        /// <summary>
        /// Cooling COP field enabled state (Electricity Consumption and Cost modes)
        /// </summary>
        [JsonIgnore]
        public bool IsCoolingCOPEnabled => DisplayMode == DisplayMode.ElectricityConsumption || DisplayMode == DisplayMode.ElectricityCost;

        /// <summary>
        /// Monthly load chart Y-axis label based on display mode
        /// </summary>
        [JsonIgnore]
        public string MonthlyLoadYAxisLabel => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => "Heating & Cooling Load [GJ]",
            DisplayMode.ElectricityConsumption => "Electricity Consumption [kWh]",
            DisplayMode.ElectricityCost => $"Electricity Cost [{Currency}]",
            _ => "Monthly Load [GJ]"
        };

        /// <summary>
        /// Annual load chart Y-axis label based on display mode
        /// </summary>
        [JsonIgnore]
        public string AnnualLoadYAxisLabel => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => "Heating & Cooling Load [GJ]",
            DisplayMode.ElectricityConsumption => "Electricity Consumption [kWh]",
            DisplayMode.ElectricityCost => $"Electricity Cost [{Currency}]",
            _ => "Annual Load [GJ]"
        };

        /// <summary>
        /// Monthly load chart grid spacing based on display mode
        /// </summary>
        [JsonIgnore]
        public double MonthlyLoadGridSpacing => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => 5,
            DisplayMode.ElectricityConsumption => 100,
            DisplayMode.ElectricityCost => 5000,
            _ => 5
        };

        /// <summary>
        /// Annual load chart grid spacing based on display mode
        /// </summary>
        [JsonIgnore]
        public double AnnualLoadGridSpacing => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => 10,
            DisplayMode.ElectricityConsumption => 1000,
            DisplayMode.ElectricityCost => 50000,
            _ => 10
        };

        /// <summary>
        /// Data label format for chart series based on display mode
        /// </summary>
        [JsonIgnore]
        public string SeriesLabelFormat => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => "{V:0.000}",
            DisplayMode.ElectricityConsumption => "{V:0.000}",
            DisplayMode.ElectricityCost => "{V:0}",
            _ => "{V:0.000}"
        };

        /// <summary>
        /// Total label decimal format for chart totals based on display mode
        /// </summary>
        [JsonIgnore]
        public string TotalLabelDecimalFormat => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => "0.000",
            DisplayMode.ElectricityConsumption => "0.000",
            DisplayMode.ElectricityCost => "0",
            _ => "0.000"
        };

        /// <summary>
        /// Tooltip decimal format based on display mode
        /// </summary>
        [JsonIgnore]
        public string TooltipDecimalFormat => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => "0.000",
            DisplayMode.ElectricityConsumption => "0.000",
            DisplayMode.ElectricityCost => "0",
            _ => "0.000"
        };

        /// <summary>
        /// Axis label format based on display mode
        /// </summary>
        [JsonIgnore]
        public string AxisLabelFormat => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => "N0",
            DisplayMode.ElectricityConsumption => "N0",
            DisplayMode.ElectricityCost => "N0",
            _ => "N0"
        };

        /// <summary>
        /// Unit label for tooltips based on display mode
        /// </summary>
        [JsonIgnore]
        public string UnitLabel => DisplayMode switch
        {
            DisplayMode.HeatingCoolingLoad => "GJ",
            DisplayMode.ElectricityConsumption => "kWh",

            DisplayMode.ElectricityCost => Currency,
            _ => "GJ"
        };

        /// <summary>
        /// Current display mode: Heating & Cooling Load, Electricity Consumption, or Electricity Cost
        /// </summary>
        [ObservableProperty]
        private DisplayMode _displayMode;


        /// <summary>
        /// Updates all dependent Y-axis label, grid spacing, and format properties.
        /// This simplifies UI binding by computing values here.
        /// </summary>
        partial void OnDisplayModeChanged(DisplayMode value)
        {
            // Notify load range properties
            OnPropertyChanged(nameof(MonthlyLoadMin));
            OnPropertyChanged(nameof(MonthlyLoadMax));
            OnPropertyChanged(nameof(AnnualLoadMin));
            OnPropertyChanged(nameof(AnnualLoadMax));
            // Both the read-only aliases and the settable Current* pairs are raised, since UI
            // bindings may use either name for the same value.
            OnPropertyChanged(nameof(CurrentMonthlyLoadMin));
            OnPropertyChanged(nameof(CurrentMonthlyLoadMax));
            OnPropertyChanged(nameof(CurrentAnnualLoadMin));
            OnPropertyChanged(nameof(CurrentAnnualLoadMax));

            // Notify control enabled state properties
            OnPropertyChanged(nameof(IsCurrencyEnabled));
            OnPropertyChanged(nameof(IsElectricityRateEnabled));
            OnPropertyChanged(nameof(IsHeatingCOPEnabled));
            OnPropertyChanged(nameof(IsCoolingCOPEnabled));

            // Notify chart-related properties
            OnPropertyChanged(nameof(MonthlyLoadYAxisLabel));
            OnPropertyChanged(nameof(AnnualLoadYAxisLabel));
            OnPropertyChanged(nameof(MonthlyLoadGridSpacing));
            OnPropertyChanged(nameof(AnnualLoadGridSpacing));
            OnPropertyChanged(nameof(SeriesLabelFormat));
            OnPropertyChanged(nameof(TotalLabelDecimalFormat));
            OnPropertyChanged(nameof(TooltipDecimalFormat));
            // The axis format is the same N0 in every mode, but it is still raised so a future
            // per-mode value stays in sync.
            OnPropertyChanged(nameof(AxisLabelFormat));
            // UnitLabel reads Currency in cost mode, so it must follow the mode change as well as
            // the currency setter.
            OnPropertyChanged(nameof(UnitLabel));
        }
    }
}
