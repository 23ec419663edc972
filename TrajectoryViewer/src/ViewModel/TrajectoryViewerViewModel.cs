/*
 * Shows recorded scanner and stage trajectories in a SciChart chart, through one lazily created
 * instance that owns a TrajectoryViewerModel and is bound to by the window. Initialisation builds
 * the axes, pushes default settings to the model, parses command-line switches and can load files
 * through PreviewFiles and OpenFile. When the model raises DataChanged, Model_DataChanged copies
 * the samples, extrema, machine limits and head count into fields, and RefreshView then builds up
 * to five line series on worker threads. Each series comes from one slot of DataXYZTypeChosenList,
 * and each point is coloured by limit breaches or by a colour-map range. SetViewType, SetAxisType,
 * SetDeviceType and SetSegmentType turn UI choices into Options and slot values before ChangeData
 * or DisplayData redraws. Guide lines and limit lines share the Annotations collection, and the
 * tooltip and export methods read the same Data list that the series were built from.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using SciChart.Charting.Model.ChartData;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Data.Model;
using TrajectoryViewer.Model;

namespace TrajectoryViewer.ViewModel
{
    /// <summary>
    /// Single view model behind the chart. It holds the display options, the machine limits read
    /// from the XML config, the measuring guides and the breach flags, and rebuilds all series in
    /// RefreshView.
    /// </summary>
    class TrajectoryViewerViewModel : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// The three parameter collections (display names here, axis titles in
        /// _laserControlParameterUnits, XML names in _LaserControlParameterXmlItemIndex) are
        /// indexed in the same order. Index 4 (spot distance) and indices 5 and 6 (defaults in
        /// InitializeTracker) are also used as literal numbers elsewhere. Reordering any list
        /// breaks those.
        /// </summary>
        private readonly ObservableCollection<string> _laserControlParameterListViewItems = new ObservableCollection<string>()
        {
            "Analog out 1",
            "Analog out 2",
            "Pulse length",
            "Half period",
            "Spot distance",
            "Active channel 1",
            "Active channel 2",
        };

        /// <summary>
        /// Must have the same length and order as _laserControlParameterListViewItems. It is used
        /// as the secondary-axis title and as the tooltip label.
        /// </summary>
        private readonly List<string> _laserControlParameterUnits = new List<string>()
        {
            "Analog out 1 [a.u.]",
            "Analog out 2 [a.u.]",
            "Pulse length [s]",
            "Half period [s]",
            "Spot distance [\u00B5m]",
            "Active channel 1 [a.u.]",
            "Active channel 2 [a.u.]",
        };
            

        /// <summary>
        /// Maps the parameter name read from the XML config to an index into the two lists above.
        /// The indexer throws KeyNotFoundException if the config names a parameter that is not
        /// listed here.
        /// </summary>
        public Dictionary<string, int> _LaserControlParameterXmlItemIndex = new Dictionary<string, int>()
        {
            { "AnalogOut1", 0 },
            { "AnalogOut2", 1 },
            { "PulseLength", 2 },
            { "HalfPeriod", 3 },
            { "SpotDistance", 4 },
            { "Active channel 1", 5 },
            { "Active channel 2", 6 },
        };

        /// <summary>
        /// Each of these view dictionaries is read with the indexer, so every ViewType must have an
        /// entry or the lookup throws.
        /// </summary>
        private Dictionary<ViewType, string> _plotName = new Dictionary<ViewType, string>()
        {
            { ViewType.None, "" },
            { ViewType.Position, "Position" },
            { ViewType.Position2D, "Position2D" },
            { ViewType.Velocity, "Velocity" },
            { ViewType.PathVelocity, "Path Velocity" },
            { ViewType.Acceleration, "Acceleration" },
            { ViewType.Jerk, "Jerk" },
        };

        /// <summary>
        /// Replaced by SetLegends on every refresh, with or without z labels depending on ZAxis.
        /// </summary>
        private Dictionary<ViewType, string> _plotUnit = new Dictionary<ViewType, string>()
        {
            { ViewType.Position, "x,y,z [mm]" },
            { ViewType.Position2D, "y [mm]" },
            { ViewType.Velocity, "vx,vy,vz [m/s]" },
            { ViewType.PathVelocity, "v [m/s]" },
            { ViewType.Acceleration, "ax,ay,az [m/s²]" },
            { ViewType.Jerk, "jx,jy,jz [m/s³]" },
            { ViewType.None, "" },
        };

        /// <summary>
        /// Bare unit of the primary Y quantity for each view. It is used as the unit of the
        /// horizontal guide distance, as the extrema unit and inside the brackets of the tooltip
        /// labels. None maps to mm, so InitializePlot finds a unit even before any view has been
        /// chosen.
        /// </summary>
        private Dictionary<ViewType, string> _unitAxisY = new Dictionary<ViewType, string>()
        {
            { ViewType.None, "mm" },
            { ViewType.Position, "mm" },
            { ViewType.Position2D, "mm" },
            { ViewType.Velocity, "m/s" },
            { ViewType.PathVelocity, "m/s" },
            { ViewType.Acceleration, "m/s²" },
            { ViewType.Jerk, "m/s³" },
        };

        /// <summary>
        /// Only the 2D view has position on the X axis. Every other view is plotted over time.
        /// </summary>
        private Dictionary<ViewType, string> _unitAxisX = new Dictionary<ViewType, string>()
        {
            { ViewType.None, "s" },
            { ViewType.Position, "s" },
            { ViewType.Position2D, "mm" },
            { ViewType.Velocity, "s" },
            { ViewType.PathVelocity, "s" },
            { ViewType.Acceleration, "s" },
            { ViewType.Jerk, "s" },
        };

        /// <summary>
        /// The prefix joined with "x", "y" or "z_*" to form legend and tooltip labels. For example,
        /// Jerk gives "jx".
        /// </summary>
        private Dictionary<ViewType, string> _symbol = new Dictionary<ViewType, string>()
        {
            { ViewType.None, "" },
            { ViewType.Position, "" },
            { ViewType.Position2D, "" },
            { ViewType.Velocity, "v" },
            { ViewType.PathVelocity, "v" },
            { ViewType.Acceleration, "a" },
            { ViewType.Jerk, "j" },
        };

        /// <summary>
        /// Raised by OnError for errors the model reports through _model_ErrorOccured and for
        /// errors found here, such as a failed refresh or a file that cannot be opened. Handlers
        /// receive the message text together with its Level.
        /// </summary>
        public event EventHandler<ErrorOccuredEventArgs> ErrorOccured;

        /// <summary>
        /// Exposes the fixed parameter names only through the notification interface, so a binding
        /// can list them while outside code sees no typed list.
        /// </summary>
        public INotifyCollectionChanged LaserControlParameterListViewItems => _laserControlParameterListViewItems;
        /// <summary>
        /// Data source passed as the first argument to QueryX and QueryY for every point, extreme
        /// value and tooltip. SetDeviceType keeps it in step with Options.Device, and
        /// ChooseStartDisplaySeries starts it at Scanner.
        /// </summary>
        public DataType DataTypeChosen { get; set; }
        /// <summary>
        /// Source of each point's horizontal coordinate. It is time in every view except
        /// Position2D, where SetViewType switches it to the x position so that the path is drawn as
        /// y over x.
        /// </summary>
        public DataTimeOrXType DataTimeOrXTypeChosen { get; set; }
        /// <summary>
        /// Five slots that tell DrawPath what to plot. ChooseStartDisplaySeries creates them, and
        /// SetViewType, SetAxisType and SetDynamicDataTypes rewrite them. A slot set to None is
        /// skipped, while NoData still produces a series.
        /// </summary>
        public List<DataXYZType> DataXYZTypeChosenList { get; set; }
        /// <summary>
        /// Which quantity QueryX and QueryY return: position, velocity, acceleration or jerk.
        /// SetViewType sets it together with the view, so the quantity and the axis titles stay
        /// consistent.
        /// </summary>
        public DataDynamicsType DataDynamicsTypeChosen { get; set; }
        /// <summary>
        /// Copied from the model in Model_DataChanged and again inside RefreshView. It decides the
        /// z part of the axis titles, the Z extrema labels, the Z tooltip line and whether
        /// SetAxisType writes slot 2.
        /// </summary>
        public ZAxisType ZAxis { get; set; }
        /// <summary>
        /// Set from each DataChanged event and shown as the last line of the chart title.
        /// </summary>
        public string FileName { get; private set; }
        /// <summary>
        /// Null until InitializeTrajectoryViewerViewModel has created the model.
        /// </summary>
        public TrajectoryViewerModel Model => _model;



        /// <summary>
        /// Source bitmap for colorArray. colorArray holds bmapwidth + 1 colours indexed
        /// 0..bmapwidth.
        /// </summary>
        private System.Drawing.Bitmap gradientBitmap;
        /// <summary>
        /// Assigned once by SetGradientBrush and afterwards only read, including from the worker
        /// threads that build series through DetermineLineColor and ValueToColor.
        /// </summary>
        private Color[] colorArray;
        /// <summary>
        /// Number of colour steps. A normalised value of 1 lands on index bmapwidth, so with 1000
        /// the table has indices 0 to 1000, which is 1001 entries.
        /// </summary>
        private readonly int bmapwidth = 1000;
        /// <summary>
        /// SetGradientBrush appends the sampled colours here without clearing the list and then
        /// copies it into colorArray. The table has the expected bmapwidth + 1 entries because that
        /// private method is called once, from initialisation.
        /// </summary>
        private List<Color> colorList = new List<Color>();

        /// <summary>
        /// Current colouring mode, which starts at LimitsBreached. With LimitsBreached each sample
        /// is coloured by DetermineLimitBreached. Any other key selects a range from _extrema and
        /// the query arguments stored in _colorMapChoices.
        /// </summary>
        private ColorMapChoices _selectedColorMapIndex = ColorMapChoices.LimitsBreached;
        /// <summary>
        /// Handed to every CreatePolygonTask, which reports 0.0 on it before building points.
        /// Progress per sample goes through the model's file-progress event instead.
        /// </summary>
        private Progress<double> _progressPlotting = new Progress<double>();

        /// <summary>
        /// Line width shared by the data series and the legend-only dummy series, so that each
        /// legend entry looks like the lines it describes.
        /// </summary>
        private readonly int _strokeThickness = 2;

        /// <summary>
        /// DisplayData cancels this source before each redraw. Cancel_Click cancels it as well and
        /// then replaces it with a new source.
        /// </summary>
        private CancellationTokenSource _ctsDisplayData;
        /// <summary>
        /// Replaced by every DataChanged and by Cancel_Click, with the previous source cancelled
        /// first. CreatePolygonTask reads its token. Series are built only once Data is set, and
        /// Data is set by the same handler that first creates this source.
        /// </summary>
        private CancellationTokenSource _ctsDataChanged;
        /// <summary>
        /// Created in InitializeTrajectoryViewerViewModel. Every setter that forwards to it fails
        /// before that point.
        /// </summary>
        private TrajectoryViewerModel _model;
        /// <summary>
        /// For each colour-map choice this holds the label shown in the selector, a subtitle for
        /// the legend, and the DataType, axis and dynamics that DetermineLineColor passes to
        /// QueryY. SetColorMapItems points it at ColorMap.Dictionary.
        /// </summary>
        private Dictionary<ColorMapChoices, Tuple<string, string, DataType, DataXYZType, DataDynamicsType>> _colorMapChoices;
        /// <summary>
        /// Bottom-axis title for views plotted over time. InitializePlot uses _positionXAxisUnit
        /// instead for Position2D, where the bottom axis shows the x position.
        /// </summary>
        private string _timeXAxisUnit = "Time [s]";
        private string _positionXAxisUnit = "x [mm]";
        /// <summary>
        /// Legend name of the single series in the Position2D view.
        /// </summary>
        private readonly string _legendPosition2D = "Position";
        /// <summary>
        /// Suffixes joined to the view symbol in CreatePolygonTask and in the tooltip labels. For
        /// example, Velocity plus _legendY gives "vy".
        /// </summary>
        private readonly string _legendX = "x";
        private readonly string _legendY = "y";
        /// <summary>
        /// The Z label names the Z source: the scanner label when the model reports a scanner Z
        /// axis, and the stage label otherwise.
        /// </summary>
        private readonly string _legendZScanner = "z_Scanner";
        private readonly string _legendZStage = "z_Stage";

        /// <summary>
        /// Prefixes of the tooltip lines built in TooltipDataContext. Time appears in every
        /// tooltip; velocity, laser state and job function appear only when the matching Tracker
        /// option is on.
        /// </summary>
        private readonly string _trackerTimeText = "Time [s] : ";
        private readonly string _trackerVelocityText = "v [m/s] : ";
        private readonly string _trackerLaserOnText = "Laser On : ";
        private readonly string _trackerJobFunctionText = "Job Func : ";

        /// <summary>
        /// Stage position limits from the XML config, copied by LoadDynamicLimits. They are used
        /// both for the dashed orange limit lines and for the per-sample checks in
        /// DetermineLimitBreached.
        /// </summary>
        private double _xAxisStageMax;
        private double _yAxisStageMax;
        private double _xAxisStageMin;
        private double _yAxisStageMin;
        /// <summary>
        /// Maximum magnitudes of the dynamics. DetermineLimitBreached passes each one with a factor
        /// of 1.05 to IsAbsAbove, and GenerateLimitAnnotation draws the stage values as a band from
        /// -max to +max.
        /// </summary>
        private double _maxStageVelocity;
        private double _maxStageAcceleration;
        private double _maxStageJerk;
        private double _maxScannerVelocity;
        private double _maxScannerAcceleration;
        private double _maxScannerJerk;
        /// <summary>
        /// Head count from the last DataChanged. It sizes the head selector through
        /// SetHeadNumberListViewItems.
        /// </summary>
        private int _numberOfScanheads;

        /// <summary>
        /// Each of these three flags adds one legend-only entry after a refresh: the limit breach
        /// colour, the jump transition colour and the colour-map violation colour, in that order.
        /// </summary>
        private bool _showColorMapViolated;
        private bool _showLimitsBreached;
        private bool _showJumpVisualized;
        /// <summary>
        /// Set by -t or --report on the command line. PreviewFiles copies it into the CreateReport
        /// field of each config.
        /// </summary>
        private bool _saveReport;

        /// <summary>
        /// Axis ids "First", "Second" and "Third" are set during initialisation. Series and
        /// annotations refer to them through YAxisId.
        /// </summary>
        SciChart.Charting.Model.ChartSeries.NumericAxisViewModel _linearAxis1 = new NumericAxisViewModel();
        /// <summary>
        /// Bottom X axis. It gets no Id, and the vertical guides take their start positions from
        /// its VisibleRange.
        /// </summary>
        SciChart.Charting.Model.ChartSeries.NumericAxisViewModel _linearAxis2 = new NumericAxisViewModel();
        /// <summary>
        /// Right-hand axis with Id "Second" for laser control parameter 1. RefreshView puts it into
        /// YAxes only while that parameter is plotted.
        /// </summary>
        SciChart.Charting.Model.ChartSeries.NumericAxisViewModel _linearAxis3 = new NumericAxisViewModel();
        /// <summary>
        /// Right-hand axis with Id "Third" for laser control parameter 2, handled in the same way
        /// as the axis for parameter 1.
        /// </summary>
        SciChart.Charting.Model.ChartSeries.NumericAxisViewModel _linearAxis4 = new NumericAxisViewModel();
        /// <summary>
        /// Empty extrema, used until data is loaded and after a cancelled read.
        /// </summary>
        TrajectoryViewer.Model.Extrema _extrema = new TrajectoryViewer.Model.Extrema(ZAxisType.None, 1);

        #region AnnotationItems
        /// <summary>
        /// The two draggable horizontal guides. The same objects are re-added on every annotation
        /// rebuild, so they keep their positions; they are set to null when horizontal guides are
        /// hidden.
        /// </summary>
        private SciChart.Charting.Model.ChartSeries.HorizontalLineAnnotationViewModel _guideHorz1 = null;
        private SciChart.Charting.Model.ChartSeries.HorizontalLineAnnotationViewModel _guideHorz2 = null;
        /// <summary>
        /// The two draggable vertical guides, kept and dropped by the same rules as the horizontal
        /// ones.
        /// </summary>
        private SciChart.Charting.Model.ChartSeries.VerticalLineAnnotationViewModel _guideVert1 = null;
        private SciChart.Charting.Model.ChartSeries.VerticalLineAnnotationViewModel _guideVert2 = null;
        /// <summary>
        /// The position of each guide in Annotations, or -1 while that guide is not present.
        /// </summary>
        private int _guideHorz1Index = -1;
        private int _guideHorz2Index = -1;
        private int _guideVert1Index = -1;
        private int _guideVert2Index = -1;
        /// <summary>
        /// True while GenerateAnnotation or UpdateGuides rebuild the list.
        /// Annotations_PropertyChanged returns at once while it is set.
        /// </summary>
        private bool _inhibitUpdate = false;
        #endregion

        /// <summary>
        /// The chart control, assigned from outside. ChangeData and Refresh test it for null, while
        /// ZoomOut and ExportImage require it to be set.
        /// </summary>
        public SciChart.Charting.Visuals.SciChartSurface SciChartSurface;
        private bool _draggingGuides = false;
        public bool DraggingGuides => _draggingGuides;

        /// <summary>
        /// Samples of the current load, replaced on each DataChanged. Point i of every data series
        /// and tooltip index i both refer to element i of this list.
        /// </summary>
        private List<DataTuple> _data;
        public List<DataTuple> Data { get { return _data; } private set { _data = value; } }

        /// <summary>
        /// Zero-based head index. The chart title shows it plus one, and it indexes the per-head
        /// scanner samples, scanner limits and extrema.
        /// </summary>
        private int _headNumber;
        private bool _isBusy = false;
        /// <summary>
        /// Polled by CreatePolygonTask after each appended point. RefreshView sets it back to false
        /// at the start of each rebuild.
        /// </summary>
        private bool _cancelRefresh = false;
        private bool _loadInProgress = false;
        private bool _refreshInProgress;
        private bool _multipleFilesLoading = false;
        /// <summary>
        /// The _dataType_* flags mirror the view radio buttons. Each branch of SetViewType sets
        /// exactly one of them true and the others false.
        /// </summary>
        private bool _dataType_Position_Checked;
        private bool _dataType_Position2D_Checked = false;
        private bool _dataType_Velocity_Checked = false;
        private bool _dataType_Acceleration_Checked = false;
        private bool _dataType_Jerk_Checked = false;
        private bool _dataType_None_Checked = false;
        /// <summary>
        /// SetViewType clears both flags in Position2D and sets both in the other views, because
        /// laser parameters cannot be plotted against an x-position axis.
        /// </summary>
        private bool _laserControlParameter1Enabled;
        private bool _laserControlParameter2Enabled;

        /// <summary>
        /// These mirror the axis radio buttons. Each branch of SetAxisType sets one true and the
        /// rest false, and SetDynamicDataTypes reads them to fill slots 0 to 2.
        /// </summary>
        private bool _axisType_X_Checked;
        private bool _axisType_Y_Checked;
        private bool _axisType_Z_Checked;
        private bool _axisType_All_Checked;
        private bool _axisType_Abs_Checked;

        /// <summary>
        /// Which devices the loaded data offers, decided by DetermineEnabledDeviceTypes.
        /// SetDeviceType uses them to fall back to an available device.
        /// </summary>
        private bool _deviceTypeScannerEnabled;
        private bool _deviceTypeStageEnabled;
        private bool _deviceTypeCombinedEnabled;

        /// <summary>
        /// Radio states for the device, set by SetDeviceType with one true and the other two false.
        /// </summary>
        private bool _deviceTypeScannerChecked;
        private bool _deviceTypeStageChecked;
        private bool _deviceTypeCombinedChecked;
        /// <summary>
        /// Radio states for jump display, set by SetSegmentType in the same one-of-three way.
        /// </summary>
        private bool _segmentTypeVisualizeJumpsChecked;
        private bool _segmentTypeHideJumpsChecked = false;
        private bool _segmentTypeShowJumpsChecked = false;
        /// <summary>
        /// Mirrors _model.DataLoaded after initialisation and after OpenFile. DisplayExtrema shows
        /// nothing while it is false, and AppendClickEnabled follows it.
        /// </summary>
        private bool _validDataLoaded = false;
        private bool _channelType_Enabled;
        private bool _axisType_Enabled;
        private bool _isometricEnabled;
        /// <summary>
        /// Two lines of text: the label and the subtitle of the selected colour map.
        /// </summary>
        private string _colorMapLegend;
        private bool _showLegend;
        private LinearGradientBrush _defaultBrush;
        private bool _showColorMap = false;
        /// <summary>
        /// OR of all sixteen breach flags, computed in UpdateLimitBreachedProperties.
        /// </summary>
        private bool _limitsBreached;
        /// <summary>
        /// Breach flags, one per device, axis and quantity. Worker tasks set them without
        /// notifications while colouring points, and ClearLimitBreachedTexts resets them when new
        /// data arrives.
        /// </summary>
        private bool _positionStageXBreached;
        private bool _positionScannerXBreached;
        private bool _velocityStageXBreached;
        private bool _velocityScannerXBreached;
        private bool _accelerationStageXBreached;
        private bool _accelerationScannerXBreached;
        private bool _accelerationScannerYBreached;
        private bool _jerkStageXBreached;
        private bool _jerkScannerXBreached;
        private bool _jerkScannerYBreached;
        private bool _positionStageYBreached;
        private bool _positionScannerYBreached;
        private bool _velocityStageYBreached;
        private bool _velocityScannerYBreached;
        private bool _accelerationStageYBreached;
        private bool _jerkStageYBreached;

        /// <summary>
        /// Forwarded to the model by its setter and shown in the data reduction summary text.
        /// </summary>
        private bool _accurateLimitsChecked;
        /// <summary>
        /// Starts true. Command-line loading sets it from -a, and it is restored to this start
        /// value when the loaded files carried no XML config.
        /// </summary>
        private bool _laserDelayShift = true;
        /// <summary>
        /// Step of Nth-line reduction. Its setter keeps it at 1 or more and also derives the
        /// ordinal suffix.
        /// </summary>
        private int _nthLine;
        private string _nthModifier;
        private string _dataReductionOptionsText;
        private string _fileLoadOptionsText;
        /// <summary>
        /// Copied from each DataChanged event for display.
        /// </summary>
        private double _microvectors;
        /// <summary>
        /// Collapsed when the data has no Z axis. Model_DataChanged sets it from ZAxis, and its
        /// setter also updates the axes button text.
        /// </summary>
        private Visibility _is3D = Visibility.Collapsed;
        /// <summary>
        /// Parts of the stage delay. StageDelayTotal is their sum, and both setters announce it.
        /// </summary>
        private double _stageDelayOffset;
        private double _stageDelay;
        private double _scannerDelay;
        /// <summary>
        /// Extreme values for the current view, device and head, filled by DisplayExtrema.
        /// </summary>
        private double _minX;
        private double _minY;
        private double _maxX;
        private double _maxY;
        /// <summary>
        /// Labels for the extrema fields, such as "Min(vx)", built in DisplayExtrema from the view
        /// symbol.
        /// </summary>
        private string _minXText;
        private string _minYText;
        private double _minZ;
        private double _maxZ;
        private string _minZText;
        private string _maxXText;
        private string _maxYText;
        private string _maxZText;
        private string _extremaUnit;
        /// <summary>
        /// Range into which DetermineLineColor normalises colour-map values. SetColorMapExtrema
        /// loads it from _extrema for the selected map.
        /// </summary>
        private double _minColorMapValue;
        private double _maxColorMapValue;
        /// <summary>
        /// Activity label beside the progress display. The load and refresh progress flags switch
        /// it when they change.
        /// </summary>
        private string _actvityName = "Refresh Progress";
        /// <summary>
        /// Percentages driven by the model's two progress events.
        /// </summary>
        private double _percentCompletedFile;
        private double _percentCompletedLoad;
        private double _estimatedTimeRemaining;
        private string _estimatedTimeRemainingTxt;
        private Visibility _estimatedTimeRemainingTxtVisibility = Visibility.Collapsed;
        private string _windowTitle;
        private bool _loadClickEnabled = true;
        private bool _appendClickEnabled;
        /// <summary>
        /// Shared display options (view, axis, device, jumps and laser parameters) that every
        /// drawing method reads.
        /// </summary>
        private Options _options = new Options();
        /// <summary>
        /// Whether the last DataChanged carried an XML config. Stage limits are checked only when
        /// it is true, and the command-line settings are kept after loading only when it is true.
        /// </summary>
        private bool _xmlLoaded;
        private string _dataFilenamesLoaded = "";
        private bool _correctionFileLoaded;
        private bool _calibrationFactorSet;
        /// <summary>
        /// True while neither a load nor a refresh is running, because both progress flags write
        /// the inverse of their new value into it.
        /// </summary>
        private bool _txtLoaded = true;
        /// <summary>
        /// Shows "None" until a DataChanged sets it from the model's display file name.
        /// </summary>
        private string _xmlFileName = "None";
        private string _correctionFileName;
        private string _calibrationFactor;

        /// <summary>
        /// Forwarded to the model, so it is only usable once initialisation has created the model.
        /// </summary>
        public bool FileReadCancel
        {
            get
            {
                return _model.FileReadCancel;
            }
            set
            {
                _model.FileReadCancel = value;
            }
        }

        /// <summary>
        /// Setting a non-negative head forwards it to the model and starts an unawaited refresh.
        /// Negative values, such as an empty list selection, are stored but neither forwarded nor
        /// drawn.
        /// </summary>
        public int HeadNumber
        {
            get
            {
                return _headNumber;
            }
            set
            {
                // Setting the same head again does nothing, so no extra refresh is started.
                if (_headNumber != value)
                {
                    _headNumber = value;
                    if (value >= 0)
                    {
                        _model.ScanHeadNumber = _headNumber;
                        RefreshView();
                    }
                    OnPropertyChanged("HeadNumber");
                }
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public bool CancelRefresh
        {
            get
            {
                return _cancelRefresh;
            }
            set
            {
                _cancelRefresh = value;
                OnPropertyChanged("CancelRefresh");
            }
        }

        /// <summary>
        /// Used only together with the Position2D view: DisplayData and ChangeData pass it to the
        /// viewport manager, and ZoomOut uses it to choose the isometric zoom.
        /// </summary>
        public bool Isometric
        {
            get
            {
                return _isometric;
            }
            set
            {
                _isometric = value;
                OnPropertyChanged("Isometric");
            }
        }

        /// <summary>
        /// False from the start of OpenFile until its end. PreviewFiles also sets it true after
        /// previewing.
        /// </summary>
        public bool LoadHasFinished
        {
            get
            {
                return _loadHasFinished;
            }
            set
            {
                _loadHasFinished = value;
                OnPropertyChanged("LoadHasFinished");
            }
        }

        public bool LoadInProgress
        {
            get
            {
                return _loadInProgress;
            }
            // LoadInProgress and RefreshInProgress share ActvityName and TxtLoaded, so whichever
            // changed last decides the activity text.
            set
            {
                if (_loadInProgress != value)
                {
                    _loadInProgress = value;
                    ActvityName = "File Progress";
                    TxtLoaded = !_loadInProgress;
                    OnPropertyChanged("LoadInProgress");
                }
            }
        }

        /// <summary>
        /// Set true at the start of RefreshView and cleared at its end.
        /// </summary>
        public bool RefreshInProgress
        {
            get
            {
                return _refreshInProgress;
            }
            set
            {
                if (_refreshInProgress != value)
                {
                    _refreshInProgress = value;
                    ActvityName = "Refresh Progress";
                    TxtLoaded = !_refreshInProgress;
                    OnPropertyChanged("RefreshInProgress");
                }
            }
        }

        public bool MultipleFilesLoading
        {
            get
            {
                return _multipleFilesLoading;
            }
            set
            {
                if (_multipleFilesLoading != value)
                {
                    _multipleFilesLoading = value;
                    OnPropertyChanged("MultipleFilesLoading");
                }
            }
        }

        /// <summary>
        /// Cleared while ColorMapStyleChosen applies a choice, and set again once the redraw has
        /// been started.
        /// </summary>
        public bool ColorChangeEnabled
        {
            get
            {
                return _colorChangeEnabled;
            }
            set
            {
                _colorChangeEnabled = value;
                OnPropertyChanged("ColorChangeEnabled");
            }
        }

        /// <summary>
        /// These guarded setters raise PropertyChanged only when the value actually changes.
        /// </summary>
        public bool DataType_Position_Checked
        {
            get
            {
                return _dataType_Position_Checked;
            }
            set
            {
                if (_dataType_Position_Checked != value)
                {
                    _dataType_Position_Checked = value;
                    OnPropertyChanged("DataType_Position_Checked");
                }
            }
        }

        public bool DataType_Position2D_Checked
        {
            get
            {
                return _dataType_Position2D_Checked;
            }
            set
            {
                if (_dataType_Position2D_Checked != value)
                {
                    _dataType_Position2D_Checked = value;
                    OnPropertyChanged("DataType_Position2D_Checked");
                }
            }
        }
        public bool DataType_Velocity_Checked
        {
            get
            {
                return _dataType_Velocity_Checked;
            }
            set
            {
                if (_dataType_Velocity_Checked != value)
                {
                    _dataType_Velocity_Checked = value;
                    OnPropertyChanged("DataType_Velocity_Checked");
                }
            }
        }
        public bool DataType_Acceleration_Checked
        {
            get
            {
                return _dataType_Acceleration_Checked;
            }
            set
            {
                if (_dataType_Acceleration_Checked != value)
                {
                    _dataType_Acceleration_Checked = value;
                    OnPropertyChanged("DataType_Acceleration_Checked");
                }
            }
        }

        public bool DataType_Jerk_Checked
        {
            get
            {
                return _dataType_Jerk_Checked;
            }
            set
            {
                if (_dataType_Jerk_Checked != value)
                {
                    _dataType_Jerk_Checked = value;
                    OnPropertyChanged("DataType_Jerk_Checked");
                }
            }
        }
        public bool DataType_None_Checked
        {
            get
            {
                return _dataType_None_Checked;
            }
            set
            {
                if (_dataType_None_Checked != value)
                {
                    _dataType_None_Checked = value;
                    OnPropertyChanged("DataType_None_Checked");
                }
            }
        }

        public bool LaserControlParameter1Enabled
        {
            get
            {
                return _laserControlParameter1Enabled;
            }
            set
            {
                _laserControlParameter1Enabled = value;
                OnPropertyChanged("LaserControlParameter1Enabled");
            }
        }

        public bool LaserControlParameter2Enabled
        {
            get
            {
                return _laserControlParameter2Enabled;
            }
            set
            {
                _laserControlParameter2Enabled = value;
                OnPropertyChanged("LaserControlParameter2Enabled");
            }
        }

        public bool AxisType_X_Checked
        {
            get
            {
                return _axisType_X_Checked;
            }
            set
            {
                if (_axisType_X_Checked != value)
                {
                    _axisType_X_Checked = value;
                    OnPropertyChanged("AxisType_X_Checked");
                }
            }
        }
        public bool AxisType_Y_Checked
        {
            get
            {
                return _axisType_Y_Checked;
            }
            set
            {
                if (_axisType_Y_Checked != value)
                {
                    _axisType_Y_Checked = value;
                    OnPropertyChanged("AxisType_Y_Checked");
                }
            }
        }
        public bool AxisType_Z_Checked
        {
            get
            {
                return _axisType_Z_Checked;
            }
            set
            {
                if (_axisType_Z_Checked != value)
                {
                    _axisType_Z_Checked = value;
                    OnPropertyChanged("AxisType_Z_Checked");
                }
            }
        }
        public bool AxisType_All_Checked
        {
            get
            {
                return _axisType_All_Checked;
            }
            set
            {
                if (_axisType_All_Checked != value)
                {
                    _axisType_All_Checked = value;
                    OnPropertyChanged("AxisType_All_Checked");
                }
            }
        }

        public bool AxisType_Abs_Checked
        {
            get
            {
                return _axisType_Abs_Checked;
            }
            set
            {
                if (_axisType_Abs_Checked != value)
                {
                    _axisType_Abs_Checked = value;
                    OnPropertyChanged("AxisType_Abs_Checked");
                }
            }
        }

        public bool DeviceTypeScannerEnabled
        {
            get
            {
                return _deviceTypeScannerEnabled;
            }
            set
            {
                if (_deviceTypeScannerEnabled != value)
                {
                    _deviceTypeScannerEnabled = value;
                    OnPropertyChanged("DeviceTypeScannerEnabled");
                }
            }
        }

        public bool DeviceTypeStageEnabled
        {
            get
            {
                return _deviceTypeStageEnabled;
            }
            set
            {
                if (_deviceTypeStageEnabled != value)
                {
                    _deviceTypeStageEnabled = value;
                    OnPropertyChanged("DeviceTypeStageEnabled");
                }
            }
        }

        public bool DeviceTypeCombinedEnabled
        {
            get
            {
                return _deviceTypeCombinedEnabled;
            }
            set
            {
                if (_deviceTypeCombinedEnabled != value)
                {
                    _deviceTypeCombinedEnabled = value;
                    OnPropertyChanged("DeviceTypeCombinedEnabled");
                }
            }
        }

        public bool DeviceTypeScannerChecked
        {
            get
            {
                return _deviceTypeScannerChecked;
            }
            set
            {
                if (_deviceTypeScannerChecked != value)
                {
                    _deviceTypeScannerChecked = value;
                    OnPropertyChanged("DeviceTypeScannerChecked");
                }
            }
        }

        public bool DeviceTypeStageChecked
        {
            get
            {
                return _deviceTypeStageChecked;
            }
            set
            {
                if (_deviceTypeStageChecked != value)
                {
                    _deviceTypeStageChecked = value;
                    OnPropertyChanged("DeviceTypeStageChecked");
                }
            }
        }

        public bool DeviceTypeCombinedChecked
        {
            get
            {
                return _deviceTypeCombinedChecked;
            }
            set
            {
                if (_deviceTypeCombinedChecked != value)
                {
                    _deviceTypeCombinedChecked = value;
                    OnPropertyChanged("DeviceTypeCombinedChecked");
                }
            }
        }
        public bool SegmentTypeVisualizeJumpsChecked
        {
            get
            {
                return _segmentTypeVisualizeJumpsChecked;
            }
            set
            {
                if (_segmentTypeVisualizeJumpsChecked != value)
                {
                    _segmentTypeVisualizeJumpsChecked = value;
                    OnPropertyChanged("SegmentTypeVisualizeJumpsChecked");
                }
            }
        }

        public bool SegmentTypeHideJumpsChecked
        {
            get
            {
                return _segmentTypeHideJumpsChecked;
            }
            set
            {
                if (_segmentTypeHideJumpsChecked != value)
                {
                    _segmentTypeHideJumpsChecked = value;
                    OnPropertyChanged("SegmentTypeHideJumpsChecked");
                }
            }
        }

        public bool SegmentTypeShowJumpsChecked
        {
            get
            {
                return _segmentTypeShowJumpsChecked;
            }
            set
            {
                if (_segmentTypeShowJumpsChecked != value)
                {
                    _segmentTypeShowJumpsChecked = value;
                    OnPropertyChanged("SegmentTypeShowJumpsChecked");
                }
            }
        }

        /// <summary>
        /// The setter notifies even when the value stays the same.
        /// </summary>
        public bool ValidDataLoaded
        {
            get
            {
                return _validDataLoaded;
            }
            set
            {
                _validDataLoaded = value;
                OnPropertyChanged("ValidDataLoaded");
            }
        }

        private bool _showDeviceTypes = true;
        public bool ShowDeviceTypes
        {
            get
            {
                return _showDeviceTypes;
            }
            set
            {
                _showDeviceTypes = value;
                OnPropertyChanged("ShowDeviceTypes");
            }
        }

        public bool ChannelType_Enabled
        {
            get
            {
                return _channelType_Enabled;
            }
            set
            {
                _channelType_Enabled = value;
                OnPropertyChanged("ChannelType_Enabled");
            }
        }

        public bool AxisType_Enabled
        {
            get
            {
                return _axisType_Enabled;
            }
            set
            {
                _axisType_Enabled = value;
                OnPropertyChanged("AxisType_Enabled");
            }
        }

        public bool IsometricEnabled
        {
            get
            {
                return _isometricEnabled;
            }
            set
            {
                _isometricEnabled = value;
                OnPropertyChanged("IsometricEnabled");
            }
        }

        public string ColorMapLegend
        {
            get
            {
                return _colorMapLegend;
            }
            set
            {
                _colorMapLegend = value;
                OnPropertyChanged("ColorMapLegend");
            }
        }

        /// <summary>
        /// The setter is private. DrawPath clears it on the UI thread, and each CreatePolygonTask
        /// sets it on a worker thread when it finishes, so the series that finishes last decides
        /// whether the legend is shown.
        /// </summary>
        public bool ShowLegend
        {
            get
            {
                return _showLegend;
            }
            private set
            {
                _showLegend = value;
                OnPropertyChanged("ShowLegend");
            }
        }

        public LinearGradientBrush DefaultBrush
        {
            get
            {
                return _defaultBrush;
            }
            set
            {
                _defaultBrush = value;
                OnPropertyChanged("DefaultBrush");
            }
        }

        /// <summary>
        /// True while a colour map other than LimitsBreached is selected.
        /// </summary>
        public bool ShowColorMap
        {
            get
            {
                return _showColorMap;
            }
            set
            {
                _showColorMap = value;
                OnPropertyChanged("ShowColorMap");
            }
        }

        /// <summary>
        /// Summary of all breach flags, assigned by UpdateLimitBreachedProperties.
        /// </summary>
        public bool LimitsBreached
        {
            get
            {
                return _limitsBreached;
            }
            set
            {
                _limitsBreached = value;
                OnPropertyChanged("LimitsBreached");
            }
        }

        /// <summary>
        /// Every visibility toggle starts true, so each breach colours the line until the user
        /// hides that limit.
        /// </summary>
        private bool _positionStageXBreachedVisible = true;
        public bool PositionStageXBreachedVisible
        {
            get
            {
                return _positionStageXBreachedVisible;
            }
            set
            {
                _positionStageXBreachedVisible = value;
                OnPropertyChanged("PositionStageXBreachedVisible");
                // Each visibility toggle redraws the whole chart, because the breach colour is
                // decided per point while the series is built.
                DisplayData();
            }
        }

        private bool _positionScannerXBreachedVisible = true;
        public bool PositionScannerXBreachedVisible
        {
            get
            {
                return _positionScannerXBreachedVisible;
            }
            set
            {
                _positionScannerXBreachedVisible = value;
                OnPropertyChanged("PositionScannerXBreachedVisible");
                DisplayData();
            }
        }

        private bool _velocityStageXBreachedVisible = true;
        public bool VelocityStageXBreachedVisible
        {
            get
            {
                return _velocityStageXBreachedVisible;
            }
            set
            {
                _velocityStageXBreachedVisible = value;
                OnPropertyChanged("VelocityStageXBreachedVisible");
                DisplayData();
            }
        }

        private bool _accelerationStageXBreachedVisible = true;
        public bool AccelerationStageXBreachedVisible
        {
            get
            {
                return _accelerationStageXBreachedVisible;
            }
            set
            {
                _accelerationStageXBreachedVisible = value;
                OnPropertyChanged("AccelerationStageXBreachedVisible");
                DisplayData();
            }
        }

        private bool _accelerationScannerXBreachedVisible = true;
        public bool AccelerationScannerXBreachedVisible
        {
            get
            {
                return _accelerationScannerXBreachedVisible;
            }
            set
            {
                _accelerationScannerXBreachedVisible = value;
                OnPropertyChanged("AccelerationScannerXBreachedVisible");
                DisplayData();
            }
        }

        private bool _accelerationScannerYBreachedVisible = true;
        public bool AccelerationScannerYBreachedVisible
        {
            get
            {
                return _accelerationScannerYBreachedVisible;
            }
            set
            {
                _accelerationScannerYBreachedVisible = value;
                OnPropertyChanged("AccelerationScannerYBreachedVisible");
                DisplayData();
            }
        }

        private bool _jerkStageXBreachedVisible = true;
        public bool JerkStageXBreachedVisible
        {
            get
            {
                return _jerkStageXBreachedVisible;
            }
            set
            {
                _jerkStageXBreachedVisible = value;
                OnPropertyChanged("JerkStageXBreachedVisible");
                DisplayData();
            }
        }

        private bool _jerkScannerXBreachedVisible = true;
        public bool JerkScannerXBreachedVisible
        {
            get
            {
                return _jerkScannerXBreachedVisible;
            }
            set
            {
                _jerkScannerXBreachedVisible = value;
                OnPropertyChanged("JerkScannerXBreachedVisible");
                DisplayData();
            }
        }

        private bool _jerkScannerYBreachedVisible = true;
        public bool JerkScannerYBreachedVisible
        {
            get
            {
                return _jerkScannerYBreachedVisible;
            }
            set
            {
                _jerkScannerYBreachedVisible = value;
                OnPropertyChanged("JerkScannerYBreachedVisible");
                DisplayData();
            }
        }

        private bool _positionStageYBreachedVisible = true;
        public bool PositionStageYBreachedVisible
        {
            get
            {
                return _positionStageYBreachedVisible;
            }
            set
            {
                _positionStageYBreachedVisible = value;
                OnPropertyChanged("PositionStageYBreachedVisible");
                DisplayData();
            }
        }

        private bool _positionScannerYBreachedVisible = true;
        public bool PositionScannerYBreachedVisible
        {
            get
            {
                return _positionScannerYBreachedVisible;
            }
            set
            {
                _positionScannerYBreachedVisible = value;
                OnPropertyChanged("PositionScannerYBreachedVisible");
                DisplayData();
            }
        }

        private bool _velocityScannerXBreachedVisible = true;
        public bool VelocityScannerXBreachedVisible
        {
            get
            {
                return _velocityScannerXBreachedVisible;
            }
            set
            {
                _velocityScannerXBreachedVisible = value;
                OnPropertyChanged("VelocityScannerXBreachedVisible");
                DisplayData();
            }
        }

        private bool _velocityScannerYBreachedVisible = true;
        public bool VelocityScannerYBreachedVisible
        {
            get
            {
                return _velocityScannerYBreachedVisible;
            }
            set
            {
                _velocityScannerYBreachedVisible = value;
                OnPropertyChanged("VelocityScannerYBreachedVisible");
                DisplayData();
            }
        }

        private bool _velocityStageYBreachedVisible = true;
        public bool VelocityStageYBreachedVisible
        {
            get
            {
                return _velocityStageYBreachedVisible;
            }
            set
            {
                _velocityStageYBreachedVisible = value;
                OnPropertyChanged("VelocityStageYBreachedVisible");
                DisplayData();
            }
        }

        private bool _accelerationStageYBreachedVisible = true;
        public bool AccelerationStageYBreachedVisible
        {
            get
            {
                return _accelerationStageYBreachedVisible;
            }
            set
            {
                _accelerationStageYBreachedVisible = value;
                OnPropertyChanged("AccelerationStageYBreachedVisible");
                DisplayData();
            }
        }

        private bool _jerkStageYBreachedVisible = true;
        public bool JerkStageYBreachedVisible
        {
            get
            {
                return _jerkStageYBreachedVisible;
            }
            set
            {
                _jerkStageYBreachedVisible = value;
                OnPropertyChanged("JerkStageYBreachedVisible");
                DisplayData();
            }
        }

        /// <summary>
        /// Notifying wrappers for the breach fields. UpdateLimitBreachedProperties assigns each
        /// field to itself through these to push the values to the bindings.
        /// </summary>
        public bool PositionStageXBreached
        {
            get
            {
                return _positionStageXBreached;
            }
            set
            {
                _positionStageXBreached = value;
                OnPropertyChanged("PositionStageXBreached");
            }
        }

        public bool PositionScannerXBreached
        {
            get
            {
                return _positionScannerXBreached;
            }
            set
            {
                _positionScannerXBreached = value;
                OnPropertyChanged("PositionScannerXBreached");
            }
        }

        public bool VelocityStageXBreached
        {
            get
            {
                return _velocityStageXBreached;
            }
            set
            {
                _velocityStageXBreached = value;
                OnPropertyChanged("VelocityStageXBreached");
            }
        }

        public bool VelocityScannerXBreached
        {
            get
            {
                return _velocityScannerXBreached;
            }
            set
            {
                _velocityScannerXBreached = value;
                OnPropertyChanged("VelocityScannerXBreached");
            }
        }

        public bool AccelerationStageXBreached
        {
            get
            {
                return _accelerationStageXBreached;
            }
            set
            {
                _accelerationStageXBreached = value;
                OnPropertyChanged("AccelerationStageXBreached");
            }
        }

        public bool AccelerationScannerXBreached
        {
            get
            {
                return _accelerationScannerXBreached;
            }
            set
            {
                _accelerationScannerXBreached = value;
                OnPropertyChanged("AccelerationScannerXBreached");
            }
        }

        public bool AccelerationScannerYBreached
        {
            get
            {
                return _accelerationScannerYBreached;
            }
            set
            {
                _accelerationScannerYBreached = value;
                OnPropertyChanged("AccelerationScannerYBreached");
            }
        }

        public bool JerkStageXBreached
        {
            get
            {
                return _jerkStageXBreached;
            }
            set
            {
                _jerkStageXBreached = value;
                OnPropertyChanged("JerkStageXBreached");
            }
        }

        public bool JerkScannerXBreached
        {
            get
            {
                return _jerkScannerXBreached;
            }
            set
            {
                _jerkScannerXBreached = value;
                OnPropertyChanged("JerkScannerXBreached");
            }
        }

        public bool JerkScannerYBreached
        {
            get
            {
                return _jerkScannerYBreached;
            }
            set
            {
                _jerkScannerYBreached = value;
                OnPropertyChanged("JerkScannerYBreached");
            }
        }

        public bool PositionStageYBreached
        {
            get
            {
                return _positionStageYBreached;
            }
            set
            {
                _positionStageYBreached = value;
                OnPropertyChanged("PositionStageYBreached");
            }
        }

        public bool PositionScannerYBreached
        {
            get
            {
                return _positionScannerYBreached;
            }
            set
            {
                _positionScannerYBreached = value;
                OnPropertyChanged("PositionScannerYBreached");
            }
        }

        public bool VelocityStageYBreached
        {
            get
            {
                return _velocityStageYBreached;
            }
            set
            {
                _velocityStageYBreached = value;
                OnPropertyChanged("VelocityStageYBreached");
            }
        }

        public bool VelocityScannerYBreached
        {
            get
            {
                return _velocityScannerYBreached;
            }
            set
            {
                _velocityScannerYBreached = value;
                OnPropertyChanged("VelocityScannerYBreached");
            }
        }

        public bool AccelerationStageYBreached
        {
            get
            {
                return _accelerationStageYBreached;
            }
            set
            {
                _accelerationStageYBreached = value;
                OnPropertyChanged("AccelerationStageYBreached");
            }
        }

        public bool JerkStageYBreached
        {
            get
            {
                return _jerkStageYBreached;
            }
            set
            {
                _jerkStageYBreached = value;
                OnPropertyChanged("JerkStageYBreached");
            }
        }

        /// <summary>
        /// Scanner position limits of the current head. DetermineLimitBreached and the limit lines
        /// read these fields.
        /// </summary>
        private double _xAxisScannerMax;
        public double XAxisScannerMax
        {
            get
            {
                return _xAxisScannerMax;
            }
            set
            {
                _xAxisScannerMax = value;
                // Also written into the model's per-head array at the current HeadNumber, so the
                // model must exist and its array must cover that head.
                _model.XAxisScannerMax[HeadNumber] = _xAxisScannerMax;
                OnPropertyChanged("XAxisScannerMax");
            }
        }

        private double _xAxisScannerMin;
        public double XAxisScannerMin
        {
            get
            {
                return _xAxisScannerMin;
            }
            set
            {
                _xAxisScannerMin = value;
                _model.XAxisScannerMin[HeadNumber] = _xAxisScannerMin;
                OnPropertyChanged("XAxisScannerMin");
            }
        }

        private double _yAxisScannerMax;
        public double YAxisScannerMax
        {
            get
            {
                return _yAxisScannerMax;
            }
            set
            {
                _yAxisScannerMax = value;
                _model.YAxisScannerMax[HeadNumber] = _yAxisScannerMax;
                OnPropertyChanged("YAxisScannerMax");
            }
        }

        private double _yAxisScannerMin;
        public double YAxisScannerMin
        {
            get
            {
                return _yAxisScannerMin;
            }
            set
            {
                _yAxisScannerMin = value;
                _model.YAxisScannerMin[HeadNumber] = _yAxisScannerMin;
                OnPropertyChanged("YAxisScannerMin");
            }
        }
        private bool _guidesVisible = false;
        public bool GuidesVisible
        {
            get
            {
                return _guidesVisible;
            }
            set
            {
                _guidesVisible = value;
                OnPropertyChanged("GuidesVisible");
            }
        }


        private bool _guideVisibleVert = false;
        public bool GuideVisibleVert
        {
            get
            {
                return _guideVisibleVert;
            }
            set
            {
                _guideVisibleVert = value;
                // GenerateAnnotation clears the whole annotation list, so the limit lines must be
                // added after it, not before.
                GenerateAnnotation();
                GenerateLimitAnnotation();
                OnPropertyChanged("GuideVisibleVert");
            }
        }

        /// <summary>
        /// Absolute distance between the two vertical guides in bottom-axis units, recomputed after
        /// each rebuild and each drag.
        /// </summary>
        private double _guideDifferenceVert = 0;
        public double GuideDifferenceVert
        {
            get
            {
                return _guideDifferenceVert;
            }
            set
            {
                _guideDifferenceVert = value;
                OnPropertyChanged("GuideDifferenceVert");
            }
        }


        private string _guideDifferenceUnitVert = "";
        public string GuideDifferenceUnitVert
        {
            get
            {
                return _guideDifferenceUnitVert;
            }
            set
            {
                _guideDifferenceUnitVert = value;
                OnPropertyChanged("GuideDifferenceUnitVert");
            }
        }

        private bool _guideVisibleHorz = false;
        public bool GuideVisibleHorz
        {
            get
            {
                return _guideVisibleHorz;
            }
            set
            {
                _guideVisibleHorz = value;
                // GenerateAnnotation clears the whole annotation list, so the limit lines must be
                // added after it, not before.
                GenerateAnnotation();
                GenerateLimitAnnotation();
                OnPropertyChanged("GuideVisibleHorz");
            }
        }

        /// <summary>
        /// Absolute distance between the two horizontal guides in primary Y axis units.
        /// </summary>
        private double _guideDifferenceHorz = 0;
        public double GuideDifferenceHorz
        {
            get
            {
                return _guideDifferenceHorz;
            }
            set
            {
                _guideDifferenceHorz = value;
                OnPropertyChanged("GuideDifferenceHorz");
            }
        }

        private string _guideDifferenceUnitHorz = "";
        public string GuideDifferenceUnitHorz
        {
            get
            {
                return _guideDifferenceUnitHorz;
            }
            set
            {
                _guideDifferenceUnitHorz = value;
                OnPropertyChanged("GuideDifferenceUnitHorz");
            }
        }

        /// <summary>
        /// Y positions of the horizontal guides. They are set to 0 when those guides are hidden.
        /// </summary>
        private double _guideHorz1Pos = 0;
        public double GuideHorz1Pos
        {
            get
            {
                return _guideHorz1Pos;
            }
            set
            {
                _guideHorz1Pos = value;
                OnPropertyChanged("GuideHorz1Pos");
            }
        }

        private double _guideHorz2Pos = 0;
        public double GuideHorz2Pos
        {
            get
            {
                return _guideHorz2Pos;
            }
            set
            {
                _guideHorz2Pos = value;
                OnPropertyChanged("GuideHorz2Pos");
            }
        }

        /// <summary>
        /// X positions of the vertical guides. They are set to 0 when those guides are hidden.
        /// </summary>
        private double _guideVert1Pos = 0;
        public double GuideVert1Pos
        {
            get
            {
                return _guideVert1Pos;
            }
            set
            {
                _guideVert1Pos = value;
                OnPropertyChanged("GuideVert1Pos");
            }
        }

        private double _guideVert2Pos = 0;
        public double GuideVert2Pos
        {
            get
            {
                return _guideVert2Pos;
            }
            set
            {
                _guideVert2Pos = value;
                OnPropertyChanged("GuideVert2Pos");
            }
        }
        public bool AccurateLimitsChecked
        {
            get
            {
                return _accurateLimitsChecked;
            }
            set
            {
                _accurateLimitsChecked = value;
                OnPropertyChanged("AccurateLimitsChecked");
                _model.AccurateLimitsChecked = _accurateLimitsChecked;
            }
        }

        public bool LaserDelayShift
        {
            get
            {
                return _laserDelayShift;
            }
            set
            {
                _laserDelayShift = value;
                OnPropertyChanged("LaserDelayShift");
                _model.LaserDelayShift = _laserDelayShift;
            }
        }

        /// <summary>
        /// There is no backing field here. The model stores the value, so the model must exist
        /// before this is read or set.
        /// </summary>
        public bool ShowLaserPreTrigger
        {
            get
            {
                return _model.ShowLaserPreTrigger;
            }
            set
            {
                _model.ShowLaserPreTrigger = value;
                OnPropertyChanged("ShowLaserPreTrigger");
            }
        }

        public bool ShowLaserSwitchOffset
        {
            get
            {
                return _model.ShowLaserSwitchOffset;
            }
            set
            {
                _model.ShowLaserSwitchOffset = value;
                OnPropertyChanged("ShowLaserSwitchOffset");
            }
        }

        /// <summary>
        /// Default Douglas-Peucker tolerance, shown with a "mm" suffix by
        /// SetDataReductionOptionsText. The setter clamps negative values to 0.
        /// </summary>
        private double _reductionTolerance = 0.01;
        /// <summary>
        /// Index into the parallel parameter lists for laser parameter 1. The value 4 selects spot
        /// distance, which is read from the sample instead of the laser data.
        /// </summary>
        private int _laserControlParameter1SelectedIndex;
        public int LaserControlParameter1SelectedIndex
        {
            get
            {
                return _laserControlParameter1SelectedIndex;
            }
            set
            {
                _laserControlParameter1SelectedIndex = value;
                OnPropertyChanged("LaserControlParameter1SelectedIndex");
            }
        }

        private int _laserControlParameter2SelectedIndex;
        public int LaserControlParameter2SelectedIndex
        {
            get
            {
                return _laserControlParameter2SelectedIndex;
            }
            set
            {
                _laserControlParameter2SelectedIndex = value;
                OnPropertyChanged("LaserControlParameter2SelectedIndex");
            }
        }

        /// <summary>
        /// Selects which lines the tooltip shows. InitializeTracker switches all of them on.
        /// </summary>
        private TrackerOptions _tracker;
        public TrackerOptions Tracker
        {
            get
            {
                return _tracker;
            }
            set
            {
                _tracker = value;
                OnPropertyChanged("Tracker");
            }
        }

        private double _width;
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        public double ReductionTolerance
        {
            get
            {
                return _reductionTolerance;
            }
            set
            {
                _reductionTolerance = value;
                // Negative tolerances are clamped to 0 before they reach the model.
                if (_reductionTolerance < 0)
                {
                    _reductionTolerance = 0;
                }
                _model.ReductionTolerance = _reductionTolerance;
                OnPropertyChanged("ReductionTolerance");
            }
        }

        public int NthLine
        {
            get
            {
                return _nthLine;
            }
            set
            {
                // Values below 1 are shown as 1.
                _nthLine = value;
                // ensure _nthLine is a valid value
                if (_nthLine < 1)
                {
                    _nthLine = 1;
                }

                // pass it to the model
                _model.NthLine = _nthLine;

                // determine modifier
                int digit = _nthLine % 10;

                // The ordinal suffix follows the English rules, with 11, 12 and 13 as exceptions.
                // Examples: 1 → "st", 11 → "th", 21 → "st", 112 → "th", 23 → "rd".
                if ((digit == 1) && (_nthLine % 100 != 11))
                {
                    NthModifier = "st";
                }

                else if ((digit % 10 == 2) && ((_nthLine % 100) != 12))
                {
                    // digit is already below 10, so the digit % 10 tests here and below are tests
                    // of digit itself. For example, 22 reaches this branch and 12 does not.
                    NthModifier = "nd";
                }

                else if ((digit % 10 == 3) && ((_nthLine % 100) != 13))
                {
                    NthModifier = "rd";
                }

                else
                {
                    NthModifier = "th";
                }

                OnPropertyChanged("NthLine");
            }
        }

        /// <summary>
        /// Ordinal suffix shown after NthLine, for example "nd" for 2 or "th" for 12.
        /// </summary>
        public string NthModifier
        {
            get
            {
                return _nthModifier;
            }
            set
            {
                _nthModifier = value;
                OnPropertyChanged("NthModifier");
            }
        }

        /// <summary>
        /// Set by SetDataReductionOptionsText at the end of each OpenFile.
        /// </summary>
        public string DataReductionOptionsText
        {
            get
            {
                return _dataReductionOptionsText;
            }
            set
            {
                _dataReductionOptionsText = value;
                OnPropertyChanged("DataReductionOptionsText");
            }
        }

        public string FileLoadOptionsText
        {
            get
            {
                return _fileLoadOptionsText;
            }
            set
            {
                _fileLoadOptionsText = value;
                OnPropertyChanged("FileLoadOptionsText");
            }
        }

        public double Microvectors
        {
            get
            {
                return _microvectors;
            }
            set
            {
                _microvectors = value;
                OnPropertyChanged("Microvectors");
            }
        }
        /// <summary>
        /// Button text that follows Is3D: "X/Y" without Z data and "X/Y/Z" with it.
        /// </summary>
        private string _allAxesButtonText = "X/Y";
        public string AllAxesButtonText
        {
            get
            {
                return _allAxesButtonText;
            }
            set
            {
                _allAxesButtonText = value;
                OnPropertyChanged("AllAxesButtonText");
            }
        }

        public Visibility Is3D
        {
            get
            {
                return _is3D;
            }
            set
            {
                _is3D = value;
                OnPropertyChanged("Is3D");
                // The axes button text follows whether Z data exists.
                if (_is3D == Visibility.Collapsed)
                {
                    AllAxesButtonText = "X/Y";
                }
                else
                {
                    AllAxesButtonText = "X/Y/Z";
                }
            }
        }

        /// <summary>
        /// Derived from the offset and the delay. Both setters raise a change for this property
        /// too.
        /// </summary>
        public double StageDelayTotal
        {
            get
            {
                return _stageDelayOffset + _stageDelay;
            }
        }

        public double StageDelayOffset
        {
            get
            {
                return _stageDelayOffset;
            }
            set
            {
                _stageDelayOffset = value;
                OnPropertyChanged("StageDelayOffset");
                OnPropertyChanged("StageDelayTotal");
            }
        }

        public double StageDelay
        {
            get
            {
                return _stageDelay;
            }
            set
            {
                _stageDelay = value;
                OnPropertyChanged("StageDelay");
                OnPropertyChanged("StageDelayTotal");
            }
        }

        public double ScannerDelay
        {
            get
            {
                return _scannerDelay;
            }
            set
            {
                _scannerDelay = value;
                OnPropertyChanged("ScannerDelay");
            }
        }

        private string _fileVersion = "";
        public string FileVersion
        {
            get
            {
                return _fileVersion;
            }
            set
            {
                _fileVersion = value;
                OnPropertyChanged("FileVersion");
            }
        }

        /// <summary>
        /// Built by Model_DataChanged from the Display text of each loaded config.
        /// </summary>
        private string _configInfoText = "";
        public string ConfigInfoText
        {
            get
            {
                return _configInfoText;
            }
            set
            {
                _configInfoText = value;
                OnPropertyChanged("ConfigInfoText");
            }
        }

        public double MinX
        {
            get
            {
                return _minX;
            }
            set
            {
                _minX = value;
                OnPropertyChanged("MinX");
            }
        }

        public double MinY
        {
            get
            {
                return _minY;
            }
            set
            {
                _minY = value;
                OnPropertyChanged("MinY");
            }
        }

        public double MaxX
        {
            get
            {
                return _maxX;
            }
            set
            {
                _maxX = value;
                OnPropertyChanged("MaxX");
            }
        }

        public double MaxY
        {
            get
            {
                return _maxY;
            }
            set
            {
                _maxY = value;
                OnPropertyChanged("MaxY");
            }
        }

        public string MinXText
        {
            get
            {
                return _minXText;
            }
            set
            {
                _minXText = value;
                OnPropertyChanged("MinXText");
            }
        }

        public string MinYText
        {
            get
            {
                return _minYText;
            }
            set
            {
                _minYText = value;
                OnPropertyChanged("MinYText");
            }
        }

        public double MinZ
        {
            get
            {
                return _minZ;
            }
            set
            {
                _minZ = value;
                OnPropertyChanged("MinZ");
            }
        }

        public double MaxZ
        {
            get
            {
                return _maxZ;
            }
            set
            {
                _maxZ = value;
                OnPropertyChanged("MaxZ");
            }
        }

        public string MinZText
        {
            get
            {
                return _minZText;
            }
            set
            {
                _minZText = value;
                OnPropertyChanged("MinZText");
            }
        }

        public string MaxXText
        {
            get
            {
                return _maxXText;
            }
            set
            {
                _maxXText = value;
                OnPropertyChanged("MaxXText");
            }
        }

        public string MaxYText
        {
            get
            {
                return _maxYText;
            }
            set
            {
                _maxYText = value;
                OnPropertyChanged("MaxYText");
            }
        }

        public string MaxZText
        {
            get
            {
                return _maxZText;
            }
            set
            {
                _maxZText = value;
                OnPropertyChanged("MaxZText");
            }
        }

        public string ExtremaUnit
        {
            get
            {
                return _extremaUnit;
            }
            set
            {
                _extremaUnit = value;
                OnPropertyChanged("ExtremaUnit");
            }
        }

        public double MinColorMapValue
        {
            get
            {
                return _minColorMapValue;
            }
            set
            {
                _minColorMapValue = value;
                OnPropertyChanged("MinColorMapValue");
            }
        }

        public double MaxColorMapValue
        {
            get
            {
                return _maxColorMapValue;
            }
            set
            {
                _maxColorMapValue = value;
                OnPropertyChanged("MaxColorMapValue");
            }
        }

        /// <summary>
        /// Set to "File Progress" while loading, to "Refresh Progress" while redrawing, and to
        /// "Nothing" right after initialisation.
        /// </summary>
        public string ActvityName
        {
            get
            {
                return _actvityName;
            }
            set
            {
                _actvityName = value;
                OnPropertyChanged("ActvityName");
            }
        }

        /// <summary>
        /// Driven by the model's file-progress event. CreatePolygonTask also raises that event
        /// through OnProgressFileChanged, so the same value shows plotting progress.
        /// </summary>
        public double PercentCompletedFile
        {
            get
            {
                return _percentCompletedFile;
            }
            set
            {
                _percentCompletedFile = value;
                OnPropertyChanged("PercentCompletedFile");
            }
        }

        public double PercentCompletedLoad
        {
            get
            {
                return _percentCompletedLoad;
            }
            set
            {
                _percentCompletedLoad = value;
                OnPropertyChanged("PercentCompletedLoad");
            }
        }

        public double EstimatedTimeRemaining
        {
            get
            {
                return _estimatedTimeRemaining;
            }
            set
            {
                _estimatedTimeRemaining = value;
                OnPropertyChanged("EstimatedTimeRemaining");
            }
        }

        public string EstimatedTimeRemainingTxt
        {
            get
            {
                return _estimatedTimeRemainingTxt;
            }
            set
            {
                _estimatedTimeRemainingTxt = value;
                OnPropertyChanged("EstimatedTimeRemainingTxt");
            }
        }

        public Visibility EstimatedTimeRemainingTxtVisibility
        {
            get
            {
                return _estimatedTimeRemainingTxtVisibility;
            }
            set
            {
                _estimatedTimeRemainingTxtVisibility = value;
                OnPropertyChanged("EstimatedTimeRemainingTxtVisibility");
            }
        }

        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            set
            {
                _windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// OpenFile sets it true again at its end, whatever the outcome.
        /// </summary>
        public bool LoadClickEnabled
        {
            get
            {
                return _loadClickEnabled;
            }
            set
            {
                _loadClickEnabled = value;
                OnPropertyChanged("LoadClickEnabled");
            }
        }

        /// <summary>
        /// Appending is offered only while valid data is loaded. OpenFile sets it from
        /// ValidDataLoaded.
        /// </summary>
        public bool AppendClickEnabled
        {
            get
            {
                return _appendClickEnabled;
            }
            set
            {
                _appendClickEnabled = value;
                OnPropertyChanged("AppendClickEnabled");
            }
        }

        /// <summary>
        /// Spot distance from the XML config, copied by InitializeXmlTracker.
        /// </summary>
        private double _spotDistance;
        public double SpotDistance
        {
            get
            {
                return _spotDistance;
            }
            set
            {
                _spotDistance = value;
                OnPropertyChanged("SpotDistance");

            }
        }

        /// <summary>
        /// The setter raises no PropertyChanged.
        /// </summary>
        public Options Options
        {
            get
            {
                return _options;
            }
            set
            {
                _options = value;
            }
        }

        public bool XmlLoaded
        {
            get
            {
                return _xmlLoaded;
            }
            set
            {
                _xmlLoaded = value;
                OnPropertyChanged("XmlLoaded");
            }
        }

        public string DataFilenamesLoaded
        {
            get
            {
                return _dataFilenamesLoaded;
            }
            set
            {
                _dataFilenamesLoaded = value;
                OnPropertyChanged("DataFilenamesLoaded");
            }
        }

        public bool CorrectionFileLoaded
        {
            get
            {
                return _correctionFileLoaded;
            }
            set
            {
                _correctionFileLoaded = value;
                OnPropertyChanged("CorrectionFileLoaded");
            }
        }

        public bool CalibrationFactorSet
        {
            get
            {
                return _calibrationFactorSet;
            }
            set
            {
                _calibrationFactorSet = value;
                OnPropertyChanged("CalibrationFactorSet");
            }
        }

        public bool TxtLoaded
        {
            get
            {
                return _txtLoaded;
            }
            set
            {
                _txtLoaded = value;
                OnPropertyChanged("TxtLoaded");
            }
        }

        public string XmlFileName
        {
            get
            {
                return _xmlFileName;
            }
            set
            {
                _xmlFileName = value;
                OnPropertyChanged("XmlFileName");
            }
        }


        public string CorrectionFileName
        {
            get
            {
                return _correctionFileName;
            }
            set
            {
                _correctionFileName = value;
                OnPropertyChanged("CorrectionFileName");
            }
        }

        public string CalibrationFactor
        {
            get
            {
                return _calibrationFactor;
            }
            set
            {
                _calibrationFactor = value;
                OnPropertyChanged("CalibrationFactor");
            }
        }

        /// <summary>
        /// Three lines: the view name, "Scan head: n" counted from 1, and the file name. It is
        /// empty after a cancelled read.
        /// </summary>
        public string ChartTitle
        {
            get
            {
                return _chartTitle;
            }
            set
            {
                _chartTitle = value;
                OnPropertyChanged("ChartTitle");
            }
        }

        /// <summary>
        /// Display name of laser parameter 1, taken from the list item at its selected index.
        /// </summary>
        private string _laserControlParameter1Label = "";
        public string LaserControlParameter1Label
        {
            get { return _laserControlParameter1Label; }
            set
            {
                _laserControlParameter1Label = value;
                OnPropertyChanged("LaserControlParameter1Label");
            }
        }

        private string _laserControlParameter2Label = "";
        public string LaserControlParameter2Label
        {
            get { return _laserControlParameter2Label; }
            set
            {
                _laserControlParameter2Label = value;
                OnPropertyChanged("LaserControlParameter2Label");
            }
        }

        public DataReductionMode DataReductionMode
        {
            get
            {
                return _dataReductionMode;
            }
            set
            {
                _dataReductionMode = value;
                _model.DataReductionMode = _dataReductionMode;

                // Only None and NthLine update the two radio flags. DouglasPeucker leaves both as
                // they were.
                if (_dataReductionMode == DataReductionMode.None)
                {
                    NoneSelected = true;
                    NthLineSelected = false;

                }

                if (_dataReductionMode == DataReductionMode.NthLine)
                {
                    NoneSelected = false;
                    NthLineSelected = true;
                }

                OnPropertyChanged("DataReductionMode");
            }
        }

        /// <summary>
        /// Radio state for Nth-line mode, written by the DataReductionMode setter.
        /// </summary>
        public bool NthLineSelected
        {
            get
            {
                return _nthLineSelected;
            }
            set
            {
                _nthLineSelected = value;
                OnPropertyChanged("NthLineSelected");
            }
        }

        public bool NoneSelected
        {
            get
            {
                return _noneSelected;
            }
            set
            {
                _noneSelected = value;

                OnPropertyChanged("NoneSelected");
            }
        }

        /// <summary>
        /// Labels offered in the colour-map selector. SetColorMapItems replaces the whole
        /// collection, and ColorMapStyleChosen maps a chosen label back to its key.
        /// </summary>
        public ObservableCollection<string> ColorMapItems
        {
            get
            {
                return _colorMapItems;
            }
            set
            {
                _colorMapItems = value;
                OnPropertyChanged("ColorMapItems");
            }
        }
        /// <summary>
        /// Cleared and refilled by each RefreshView. UpdateLegend may append a "Guide" dummy series
        /// at the end.
        /// </summary>
        public ObservableCollection<IRenderableSeriesViewModel> RenderableSeries
        {
            get
            {
                return _renderableSeries;
            }
            set
            {
                _renderableSeries = value;
                OnPropertyChanged("RenderableSeries");
            }
        }

        /// <summary>
        /// Holds _linearAxis2, which is added during initialisation.
        /// </summary>
        public ObservableCollection<IAxisViewModel> XAxes
        {
            get
            {
                return _xAxes;
            }
            set
            {
                _xAxes = value;
                OnPropertyChanged("XAxes");
            }
        }
        /// <summary>
        /// Holds _linearAxis1 from initialisation on. RefreshView adds or removes _linearAxis3 and
        /// _linearAxis4 as laser parameters are switched.
        /// </summary>
        public ObservableCollection<IAxisViewModel> YAxes
        {
            get
            {
                return _yAxes;
            }
            set
            {
                _yAxes = value;
                OnPropertyChanged("YAxes");
            }
        }

        /// <summary>
        /// Shared by the guides and the limit lines. GenerateAnnotation, UpdateGuides and
        /// Model_DataChanged clear it whole.
        /// </summary>
        public ObservableCollection<IAnnotationViewModel> Annotations
        {
            get
            {
                return _annotations;
            }
            set
            {
                _annotations = value;
                OnPropertyChanged("Annotations");
            }
        }

        /// <summary>
        /// Lazily created on first access. Construction also starts the async initialisation, which
        /// continues after Instance returns.
        /// </summary>
        private static TrajectoryViewerViewModel _instance = null;
        public static TrajectoryViewerViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TrajectoryViewerViewModel();
                    // The field is assigned before initialisation starts, so any code reached
                    // during InitializeTrajectoryViewerViewModel that reads Instance gets this
                    // same object instead of creating a second one.
                    _instance.InitializeTrajectoryViewerViewModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Its Isometric flag is set before every redraw by DisplayData and ChangeData.
        /// </summary>
        private CustomViewportManager _viewportManager = new CustomViewportManager();
        public CustomViewportManager ViewportManager
        {
            get
            {
                return _viewportManager;
            }
            set
            {
                _viewportManager = value;
                OnPropertyChanged("ViewportManager");
            }

        }

        private string _chartTitle;
        private DataReductionMode _dataReductionMode;
        private bool _nthLineSelected = false;
        private bool _noneSelected = false;
        private ObservableCollection<string> _colorMapItems;
        private ObservableCollection<IRenderableSeriesViewModel> _renderableSeries;
        private ObservableCollection<IAxisViewModel> _xAxes;
        private ObservableCollection<IAxisViewModel> _yAxes;
        private ObservableCollection<IAnnotationViewModel> _annotations;

        /// <summary>
        /// Private, so instances come from Instance. As a DependencyObject the instance belongs to
        /// the thread that creates it, and ZoomOut uses that thread's Dispatcher.
        /// </summary>
        private TrajectoryViewerViewModel()
        {
        }

        /// <summary>
        /// This runs once from Instance. Because it is async void, Instance returns as soon as the
        /// first await is reached, and anything after ChangeData, including command-line loading,
        /// completes later on the UI thread. Exceptions thrown after the first await are not
        /// observed by the caller.
        /// </summary>
        public async void InitializeTrajectoryViewerViewModel()
        {
            // The title does not depend on data, so it is set first. Model_DataChanged sets it
            // again later.
            SetWindowTitle();

            // The slot list must exist before any setter or refresh indexes DataXYZTypeChosenList.
            ChooseStartDisplaySeries();

            // Builds colorArray, which DetermineLineColor needs before any colour map can be
            // drawn.
            SetGradientBrush();

            // Before a file is loaded, the choices are filtered as for a setup with both devices.
            SetColorMapItems(ConfigInfoStruct.OperationModeType.ScannerAndStage);

            // The bound collections are created before the axes are added to them and before the
            // first refresh clears RenderableSeries.
            RenderableSeries = new ObservableCollection<IRenderableSeriesViewModel>();
            Annotations = new ObservableCollection<IAnnotationViewModel>();
            XAxes = new ObservableCollection<IAxisViewModel>();
            YAxes = new ObservableCollection<IAxisViewModel>();
            // InitializeTracker writes into Tracker, so Tracker is created first.
            Tracker = new TrackerOptions();

            InitializeTracker();

            Width = 200;
            _linearAxis1.AxisAlignment = SciChart.Charting.Visuals.Axes.AxisAlignment.Left;
            _linearAxis1.Id = "First";
            // GrowBy adds a margin of 1 % of the data range at each end of the axis.
            _linearAxis1.GrowBy.SetMinMax(0.01, 0.01);
            // Shows up to nine decimals and drops trailing zeros.
            _linearAxis1.TextFormatting = "0.#########";

            YAxes.Add(_linearAxis1);

            // no data loaded, no refresh in progress
            LoadInProgress = false;
            RefreshInProgress = false;
            // Both flags were already false, so their setters did not change the activity text. It
            // is therefore set here explicitly.
            ActvityName = "Nothing";
            MultipleFilesLoading = false;

            // Bottom X axis. It is added to XAxes without an Id.
            _linearAxis2.AxisAlignment = SciChart.Charting.Visuals.Axes.AxisAlignment.Bottom;
            _linearAxis2.GrowBy.SetMinMax(0.01, 0.01);
            _linearAxis2.TextFormatting = "0.#########";

            XAxes.Add(_linearAxis2);

            // The right-hand axes are configured now but put into YAxes only while a laser
            // parameter is plotted.
            _linearAxis3.AxisAlignment = SciChart.Charting.Visuals.Axes.AxisAlignment.Right;
            _linearAxis4.AxisAlignment = SciChart.Charting.Visuals.Axes.AxisAlignment.Right;

            _linearAxis3.GrowBy.SetMinMax(0.01, 0.01);
            _linearAxis4.GrowBy.SetMinMax(0.01, 0.01);

            _linearAxis3.Id = "Second";
            _linearAxis4.Id = "Third";

            _linearAxis3.TextFormatting = "0.#########";
            _linearAxis4.TextFormatting = "0.#########";

            // The model is created only here. Every property setter that forwards to _model
            // (NthLine, AccurateLimitsChecked, DataReductionMode, LaserDelayShift, FileReadCancel,
            // the scanner limit setters) must run after this line.
            _model = new TrajectoryViewerModel();

            // The NthLine setter recomputes the suffix; for 50 it is also "th".
            NthModifier = "th";
            // A default step of 50. It is captured below and restored when the loaded files
            // carried no XML.
            NthLine = 50;

            AccurateLimitsChecked = false;
            // Mode None also sets NoneSelected true and NthLineSelected false.
            DataReductionMode = DataReductionMode.None;

            ShowDeviceTypes = true;

            // The handlers are attached after the defaults reach the model and before any file is
            // opened, so no model event from a command-line load is missed.
            _model.ProgressFileChanged += Model_ProgressFileChanged;
            _model.ProgressLoadChanged += Model_ProgressLoadChanged;
            _model.EstmatedTimeRemainingChanged += Model_EstimatedTimeRemainingChanged;
            _model.ErrorOccured += _model_ErrorOccured;
            _model.DataChanged += Model_DataChanged;
            _model.LoadClickCanceled += Model_LoadClickCanceled;

            // Options for the first, empty refresh. AfterLoadSetup replaces the view and axis
            // after a successful load.
            Options.Axis = AxisType.X;
            Options.Device = DeviceType.Scanner;
            Options.View = ViewType.Position;

            // The first refresh runs with no data loaded. DrawPath returns null for every slot, so
            // only the axes and titles are set up.
            await ChangeData();

            // order foo.exe config.xml file.xml -r 3 -l -t
            List<string> filenames = new List<string>();
            // Captured now because the argument handling below overwrites these properties through
            // their setters.
            int nthLineDef = NthLine;
            DataReductionMode dataReductionModeDef = DataReductionMode;
            bool accurateLimitsCheckedDef = AccurateLimitsChecked;
            bool laserDelayShiftDef = LaserDelayShift;
            // An argNth of 1 and a tolerance of 0 mean no reduction; only larger values switch the
            // mode.
            int argNth = 1;
            double argTolerance = 0.0;
            DataReductionMode argDataReductionMode = DataReductionMode.None;
            bool argAccurate = false;
            bool argShiftedLaser = false;
            // Crop bounds of 0 mean "not given" and leave the previewed values in place.
            ulong argCropStartJob = 0;
            ulong argCropEndJob = 0;
            double argCropStartTime = 0.0;
            double argCropEndTime = 0.0;
            _saveReport = false;

            // App.Args may be null. The null-conditional then makes the comparison false, and no
            // argument is read.
            if (App.Args?.Count() > 0)
            {
                // i is advanced inside the loop whenever an option consumes its value, so that
                // value is not examined again.
                for (int i = 0; i < App.Args.Count(); i++)
                {
                    // Any argument that names an existing file is treated as a data file before it
                    // is matched against the option switches.
                    if (File.Exists(App.Args[i]))
                    {
                        filenames.Add(App.Args[i]);
                    }
                    else if (App.Args[i] == "-r" || App.Args[i] == "--read-each")
                    {
                        // The value after -r is consumed only if it parses as an integer. A
                        // non-numeric next argument is then examined as its own item. Values of 1
                        // or less are accepted but leave Nth-line reduction off.
                        int index = i + 1;
                        if (App.Args.Count() > index)
                        {
                            int nth = 0;
                            if (int.TryParse(App.Args[index], out nth))
                            {
                                i++;
                                if (nth > 1)
                                {
                                    argNth = nth;
                                    argDataReductionMode = DataReductionMode.NthLine;
                                }
                            }
                        }
                    }
                    else if (App.Args[i] == "-d" || App.Args[i] == "--data-reduction")
                    {
                        // A tolerance above zero switches to DouglasPeucker. If both -r and -d are
                        // given, whichever comes last decides the mode. For example, "-r 3 -d
                        // 0.05" ends in DouglasPeucker. The tolerance goes into each config, not
                        // into ReductionTolerance.
                        int index = i + 1;
                        if (App.Args.Count() > index)
                        {
                            double tolerance = 0.0;
                            if (double.TryParse(App.Args[index], out tolerance))
                            {
                                i++;
                                if (tolerance > 0.0)
                                {
                                    argTolerance = tolerance;
                                    argDataReductionMode = DataReductionMode.DouglasPeucker;
                                }
                            }
                        }
                    }
                    else if (App.Args[i] == "-b" || App.Args[i] == "--crop-startjob")
                    {
                        int index = i + 1;
                        if (App.Args.Count() > index)
                        {
                            ulong jobno = 0;
                            if (ulong.TryParse(App.Args[index], out jobno))
                            {
                                // A parsed value is consumed even when it is 0, so "-b 0" uses up
                                // both arguments without setting a crop.
                                i++;
                                if (jobno > 0)
                                {
                                    argCropStartJob = jobno;
                                }
                            }
                        }
                    }
                    else if (App.Args[i] == "-e" || App.Args[i] == "--crop-endjob")
                    {
                        // The end job follows the same pattern: a parsed value is consumed, and
                        // only values above 0 are kept.
                        int index = i + 1;
                        if (App.Args.Count() > index)
                        {
                            ulong jobno = 0;
                            if (ulong.TryParse(App.Args[index], out jobno))
                            {
                                i++;
                                if (jobno > 0)
                                {
                                    argCropEndJob = jobno;
                                }
                            }
                        }
                    }
                    else if (App.Args[i] == "-s" || App.Args[i] == "--crop-starttime")
                    {
                        // Times parse with the current culture's number format. A start of 0 or
                        // less is consumed but ignored.
                        int index = i + 1;
                        if (App.Args.Count() > index)
                        {
                            double time = 0.0;
                            if (double.TryParse(App.Args[index], out time))
                            {
                                i++;
                                if (time > 0.0)
                                {
                                    argCropStartTime = time;
                                }
                            }
                        }

                    }
                    else if (App.Args[i] == "-f" || App.Args[i] == "--crop-endtime")
                    {
                        // The end time is parsed and filtered in the same way as the start time.
                        int index = i + 1;
                        if (App.Args.Count() > index)
                        {
                            double time = 0.0;
                            if (double.TryParse(App.Args[index], out time))
                            {
                                i++;
                                if (time > 0.0)
                                {
                                    argCropEndTime = time;
                                }
                            }
                        }

                    }
                    else if (App.Args[i] == "-a" || App.Args[i] == "--accurate-position")
                    {
                        // This switch ends up in LaserDelayShift once files are found.
                        argShiftedLaser = true;
                    }
                    else if (App.Args[i] == "-l" || App.Args[i] == "--accurate-limits")
                    {
                        // This switch ends up in AccurateLimitsChecked and in the AccurateLimits
                        // field of each config.
                        argAccurate = true;
                    }

                    else if (App.Args[i] == "-t" || App.Args[i] == "--report")
                    {
                        // Copied into every previewed config by PreviewFiles.
                        _saveReport = true;
                    }
                    else if (App.Args[i] == "-g" || App.Args[i] == "--log")
                    {
                        // The log file defaults to "Log.txt". The next argument is taken as the
                        // name without advancing i, so on the next iteration it is still examined
                        // as a separate item, for example as a data file if such a file exists.
                        _model.LogFileName = "Log.txt";

                        int index = i + 1;

                        if (App.Args.Count() > index)
                        {
                            _model.LogFileName = App.Args[index];
                        }
                    }
                }
            }

            if (filenames.Count > 0)
            {
                // The command-line choices go through the properties so that the model receives
                // them before PreviewFiles and OpenFile run.
                DataReductionMode = argDataReductionMode;

                // The step is applied only in Nth-line mode; otherwise NthLine keeps its current
                // value.
                if (DataReductionMode == DataReductionMode.NthLine)
                {
                    NthLine = argNth;
                }

                // These setters forward the values to the model right away.
                AccurateLimitsChecked = argAccurate;
                LaserDelayShift = argShiftedLaser;
                // Crop times are only applied as a valid pair. Because an end time that was not
                // given stays at 0, giving only a start time resets both values. For example, "-s
                // 0.5" alone gives no time crop, while "-f 2.0" alone keeps the end and starts at
                // 0.
                if (argCropStartTime >= argCropEndTime)
                {
                    argCropStartTime = 0.0;
                    argCropEndTime = 0.0;
                }
                // Job crops follow the same rule with a strict comparison. "-b 5" alone (end 0) is
                // discarded, "-e 10" alone is kept, and equal start and end values are kept.
                if (argCropStartJob > argCropEndJob)
                {
                    argCropStartJob = 0;
                    argCropEndJob = 0;
                }

                // PreviewFiles drops invalid files, so configList may be shorter than filenames or
                // empty. An empty list makes OpenFile skip the model and only update the UI state.
                List<ConfigInfoStruct> configList = PreviewFiles(filenames);
                foreach (var config in configList)
                {
                    // Zero means "not given", so the previewed config keeps the crop values it
                    // already had.
                    if(argCropStartTime != 0)
                    {
                        config.DataTimeStart = argCropStartTime;
                    }
                    if (argCropEndTime != 0)
                    {
                        config.DataTimeEnd = argCropEndTime;
                    }
                    if (argCropStartJob != 0)
                    {
                        config.JobFunctionStart = argCropStartJob;
                    }
                    if (argCropEndJob != 0)
                    {
                        config.JobFunctionEnd = argCropEndJob;
                    }

                    // The -d tolerance is written only when Douglas-Peucker mode was the last
                    // reduction option given.
                    if (DataReductionMode == DataReductionMode.DouglasPeucker)
                    {
                        config.DataReductionTolerance = argTolerance;
                    }

                    // Each config takes the current laser-offset display settings and the limits
                    // choice from the properties, replacing the values it had from its preview.
                    config.ShowLaserSwitch = ShowLaserSwitchOffset;
                    config.ShowPreTrigger = ShowLaserPreTrigger;

                    config.AccurateLimits = AccurateLimitsChecked;
                }

                await OpenFile(configList, false);

            }
            // If the loaded files carried no XML configuration, the reduction, limits and
            // laser-shift settings are restored to the defaults captured before argument parsing.
            if (!_xmlLoaded)
            {
                NthLine = nthLineDef;
                AccurateLimitsChecked = accurateLimitsCheckedDef;
                DataReductionMode = dataReductionModeDef;
                LaserDelayShift = laserDelayShiftDef;
            }

            // Read from the model, because a failed or cancelled load may leave no data.
            ValidDataLoaded = _model.DataLoaded;

            if (ValidDataLoaded)
            {
                AfterLoadSetup();
            }
        }

        /// <summary>
        /// Fills the colour-map choices. Z-axis maps are shown only for the Z source that exists.
        /// Scanner-only and stage-only modes drop entries whose enum name contains the other device
        /// or "Combined", so renaming ColorMapChoices members changes this filter.
        /// </summary>
        private void SetColorMapItems(ConfigInfoStruct.OperationModeType mode)
        {
            try
            {
                // The shared dictionary is kept by reference. DetermineLineColor and
                // ColorMapStyleChosen read the same entries.
                _colorMapChoices = ColorMap.Dictionary;

                // A new collection replaces the bound one, so the selector reloads its items.
                ColorMapItems = new ObservableCollection<string>();
                ColorMapItems.Clear();
                foreach (var keyVal in _colorMapChoices)
                {
                    // Z maps are listed only for the Z source that exists. For example, with a
                    // scanner Z axis, ZAxisScanner stays and ZAxisStage is dropped.
                    if (keyVal.Key == ColorMapChoices.ZAxisScanner && (ZAxis == ZAxisType.None || ZAxis == ZAxisType.Stage))
                    {
                        continue;
                    }

                    if (keyVal.Key == ColorMapChoices.ZAxisStage && (ZAxis == ZAxisType.None || ZAxis == ZAxisType.Scanner))
                    {
                        continue;
                    }

                    bool add = true;
                    if (mode == ConfigInfoStruct.OperationModeType.ScannerOnly)
                    {
                        // The test is on the enum member name. For example, any member whose name
                        // contains "Stage" is dropped in scanner-only mode.
                        if (keyVal.Key.ToString().Contains("Stage") || keyVal.Key.ToString().Contains("Combined"))
                        {
                            add = false;
                            continue;
                        }
                    }

                    if (mode == ConfigInfoStruct.OperationModeType.StageOnly)
                    {
                        if (keyVal.Key.ToString().Contains("Scanner") || keyVal.Key.ToString().Contains("Combined"))
                        {
                            add = false;
                            continue;
                        }
                    }

                    if (add)
                    {
                        // Only the label (Item1) is shown. ColorMapStyleChosen maps it back to the
                        // key.
                        ColorMapItems.Add(keyVal.Value.Item1);
                    }
                }
            }
            catch (Exception e)
            {

            }
        }


        private void SetGradientBrush()
        {

            // The legend brush shown beside the chart while a colour map is active.
            var stops = new GradientStopCollection();
            stops.Add(new GradientStop(Colors.DarkBlue, 0.0));
            stops.Add(new GradientStop(Colors.CornflowerBlue, 0.2));
            stops.Add(new GradientStop(Colors.DarkGreen, 0.4));
            stops.Add(new GradientStop(Colors.Chartreuse, 0.6));
            stops.Add(new GradientStop(Colors.Yellow, 0.8));
            stops.Add(new GradientStop(Colors.Red, 1.0));
            DefaultBrush = new LinearGradientBrush(stops);

            // The same six stops are rendered into a 1-pixel-high GDI bitmap and sampled pixel by
            // pixel. This way the line colours match the WPF legend brush above. Both stop lists
            // must be kept identical.
            using System.Drawing.Drawing2D.LinearGradientBrush gradient = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.RectangleF(0, 0, bmapwidth + 1, 5), System.Drawing.Color.Black, System.Drawing.Color.Black, 0f, false);
            System.Drawing.Drawing2D.ColorBlend colorBlend = new System.Drawing.Drawing2D.ColorBlend();
            colorBlend.Positions = new float[] { 0.0F, 0.2F, 0.4F, 0.6F, 0.8F, 1.0F };
            colorBlend.Colors = new System.Drawing.Color[] { System.Drawing.Color.DarkBlue, System.Drawing.Color.CornflowerBlue, System.Drawing.Color.DarkGreen, System.Drawing.Color.Chartreuse, System.Drawing.Color.Yellow, System.Drawing.Color.Red };
            gradient.InterpolationColors = colorBlend;
            // The bitmap width is bmapwidth + 1, so that both ends of the gradient (0 and
            // bmapwidth) have a pixel.
            gradientBitmap = new System.Drawing.Bitmap(bmapwidth + 1, 1);
            using System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(gradientBitmap);
            // The brush gradient runs horizontally, so each column has one colour and sampling row
            // 0 is enough.
            g.FillRectangle(gradient, new System.Drawing.RectangleF(0, 0, gradientBitmap.Width, gradientBitmap.Height));
            // i runs to bmapwidth inclusive, which gives bmapwidth + 1 samples.
            for (int i = 0; i <= bmapwidth; i++)
            {
                System.Drawing.Color pixel = gradientBitmap.GetPixel(i, 0);
                // Each GDI pixel becomes a WPF Color with the same alpha and channel values.
                colorList.Add(Color.FromArgb(pixel.A, pixel.R, pixel.G, pixel.B));
            }

            colorArray = colorList.ToArray();

        }

        private void _model_ErrorOccured(object sender, ErrorOccuredEventArgs e)
        {
            // Model errors are re-raised as this view model's ErrorOccured with the same message
            // and level.
            OnError(e.Message, e.Level);
        }

        private void ChooseStartDisplaySeries()
        {
            // The start selection is scanner X position over time, with slots 1 to 4 drawing
            // nothing until a view or axis is chosen.
            DataTypeChosen = DataType.Scanner;
            // Five slots: 0 is the main path, 1 is Y, 2 is Z, and 3 and 4 are laser control
            // parameters 1 and 2. DrawPath's taskNo indexes this list, so it must keep five
            // entries.
            DataXYZTypeChosenList = new List<DataXYZType>() { DataXYZType.X, DataXYZType.None, DataXYZType.None, DataXYZType.None, DataXYZType.None };
            DataDynamicsTypeChosen = DataDynamicsType.Position;
        }

        /// <summary>
        /// The title is the fixed name followed by the assembly version and the process bitness.
        /// </summary>
        private void SetWindowTitle()
        {
            WindowTitle = "syncAXIS Viewer - V";
            // The version comes from the executing assembly's metadata.
            WindowTitle += Assembly.GetExecutingAssembly().GetName().Version.ToString();

            if (Environment.Is64BitProcess)
            {
                WindowTitle += " - 64 bit";
            }
            else
            {
                WindowTitle += " - 32 bit";
            }
        }

        public List<ConfigInfoStruct> GetConfigs()
        {
            // Returns the list that the model exposes as ConfigInfoList.
            // DetermineEnabledDeviceTypes walks it.
            return _model.ConfigInfoList;
        }

        private void InitializeTracker()
        {
            // Every tooltip line is switched on by default.
            Tracker.EnableTracker = true;
            Tracker.PathVelocity = true;
            Tracker.LaserControlParameter1 = true;
            Tracker.LaserControlParameter2 = true;
            Tracker.LaserOn = true;
            Tracker.JobFunction = true;

            // Indices 5 and 6 are "Active channel 1" and "Active channel 2" in the parameter
            // lists.
            LaserControlParameter1SelectedIndex = 5;
            LaserControlParameter2SelectedIndex = 6;
            // The labels are read at the indices just chosen, so the label list and the index
            // defaults must stay in the same order.
            LaserControlParameter1Label = _laserControlParameterListViewItems[LaserControlParameter1SelectedIndex];
            LaserControlParameter2Label = _laserControlParameterListViewItems[LaserControlParameter2SelectedIndex];
        }

        /// <summary>
        /// Rebuilds every series, axis and annotation for the current options. Callers that do not
        /// await it continue while the series are still being built on worker threads. IsBusy and
        /// RefreshInProgress are cleared only at the end, including after cancellation or errors.
        /// </summary>
        private async Task RefreshView()
        {
            try
            {
                // The busy and progress flags are raised before any work, so the UI shows the
                // rebuild from its start.
                IsBusy = true;
                CancelRefresh = false;
                RefreshInProgress = true;
                // These flags are raised by the worker tasks while points are coloured. They must
                // be reset before the tasks start.
                _showColorMapViolated = false;
                _showLimitsBreached = false;
                _showJumpVisualized = false;

                // SetLegends reads ZAxis before it is re-read from the model below, so it uses the
                // value set by Model_DataChanged or by the previous refresh.
                SetLegends();

                // Old series are dropped first. The chart stays empty until the tasks finish.
                RenderableSeries.Clear();
                // The five task variables match slots 0 to 4 and are gathered in slot order below.
                List<Task<LineRenderableSeriesViewModel>> renderSeriesTasks = new List<Task<LineRenderableSeriesViewModel>>();
                Task<LineRenderableSeriesViewModel> renderSeriesTask1 = null;
                Task<LineRenderableSeriesViewModel> renderSeriesTask2 = null;
                Task<LineRenderableSeriesViewModel> renderSeriesTask3 = null;
                Task<LineRenderableSeriesViewModel> renderSeriesTask4 = null;
                Task<LineRenderableSeriesViewModel> renderSeriesTask5 = null;

                // Titles, units and extrema are set before any series is built.
                InitializePlot();
                ZAxis = _model.ZAxis;

                // fall back to the X axis when no Z data is available
                if (this.Options.Axis == AxisType.Z && ZAxis == ZAxisType.None)
                {
                    AxisType_X_Checked = true;
                    this.Options.Axis = AxisType.X;
                    DataTimeOrXTypeChosen = DataTimeOrXType.Time;
                    // For ViewType.None slot 0 gets NoData, so it still builds an empty series.
                    DataXYZTypeChosenList[0] = (this.Options.View == ViewType.None ? DataXYZType.NoData : DataXYZType.X);
                    DataXYZTypeChosenList[1] = DataXYZType.None;
                    // This recursive refresh ends because the axis has just been switched to X, so
                    // the Z condition no longer holds on the inner call; it draws the series.
                    await ChangeData();
                    return;
                }

                // Slot 0 is requested in every view. DrawPath still returns null when the slot is
                // None or no data exists.
                renderSeriesTask1 = DrawPath(0, DataAxis.TimeOrX, Color.FromRgb(198, 6, 81), "First");

                // Position2D and PathVelocity plot a single curve, so the Y and Z slots are not
                // requested there.
                if (this.Options.View != ViewType.Position2D && this.Options.View != ViewType.PathVelocity)
                {
                    renderSeriesTask2 = DrawPath(1, DataAxis.Y, Colors.Green, "First");

                    if (_model.ZAxis != ZAxisType.None)
                    {
                        // Slot 2 is requested only when the model reports Z data.
                        renderSeriesTask3 = DrawPath(2, DataAxis.Y, Colors.DarkKhaki, "First");
                    }
                }

                // The secondary Y axes ("Second", "Third") are present only while their laser
                // control parameter is plotted. A series with a YAxisId that has no matching axis
                // cannot be placed.
                if (!this.Options.LaserControlParameter1 && !this.Options.LaserControlParameter2)
                {
                    if (YAxes.Contains(_linearAxis3))
                    {
                        YAxes.Remove(_linearAxis3);
                    }

                    if (YAxes.Contains(_linearAxis4))
                    {
                        YAxes.Remove(_linearAxis4);
                    }
                }

                if (this.Options.LaserControlParameter1 && !this.Options.LaserControlParameter2)
                {
                    if (!YAxes.Contains(_linearAxis3))
                    {
                        YAxes.Add(_linearAxis3);
                    }

                    if (YAxes.Contains(_linearAxis4))
                    {
                        YAxes.Remove(_linearAxis4);
                    }

                    // Parameter 1 is drawn black on the "Second" axis.
                    renderSeriesTask4 = DrawPath(3, DataAxis.SecondaryAxis1, Colors.Black, "Second");
                }

                if (this.Options.LaserControlParameter2 && !this.Options.LaserControlParameter1)
                {
                    if (!YAxes.Contains(_linearAxis4))
                    {
                        YAxes.Add(_linearAxis4);
                    }

                    if (YAxes.Contains(_linearAxis3))
                    {
                        YAxes.Remove(_linearAxis3);
                    }

                    // Parameter 2 is drawn blue on the "Third" axis.
                    renderSeriesTask5 = DrawPath(4, DataAxis.SecondaryAxis2, Colors.Blue, "Third");
                }

                if (this.Options.LaserControlParameter1 && this.Options.LaserControlParameter2)
                {
                    if (!YAxes.Contains(_linearAxis3))
                    {
                        YAxes.Add(_linearAxis3);
                    }

                    if (!YAxes.Contains(_linearAxis4))
                    {
                        YAxes.Add(_linearAxis4);
                    }

                    renderSeriesTask4 = DrawPath(3, DataAxis.SecondaryAxis1, Colors.Black, "Second");
                    renderSeriesTask5 = DrawPath(4, DataAxis.SecondaryAxis2, Colors.Blue, "Third");
                }


                // A null task marks a skipped slot, so only real tasks are awaited.
                if (renderSeriesTask1 != null)
                {
                    renderSeriesTasks.Add(renderSeriesTask1);
                }

                if (renderSeriesTask2 != null)
                {
                    renderSeriesTasks.Add(renderSeriesTask2);
                }

                if (renderSeriesTask3 != null)
                {
                    renderSeriesTasks.Add(renderSeriesTask3);
                }

                if (renderSeriesTask4 != null)
                {
                    renderSeriesTasks.Add(renderSeriesTask4);
                }

                if (renderSeriesTask5 != null)
                {
                    renderSeriesTasks.Add(renderSeriesTask5);
                }

                // Task.WhenAll returns results in the order of the task list, not the order of
                // completion, so the series always appear as slot 0..4 in the legend.
                foreach (var renderSeries in await Task.WhenAll(renderSeriesTasks))
                {
                    RenderableSeries.Add(renderSeries);
                }

                // The three extra series have empty data and exist only to add legend entries for
                // the orange, grey and black segment colours. They can only be decided after all
                // path tasks have finished.
                if (_showLimitsBreached)
                {
                    LineRenderableSeriesViewModel renderSeries = new LineRenderableSeriesViewModel();
                    // AcceptsUnsortedData is set for Position2D and for Hide, where X values need
                    // not rise from point to point.
                    XyDataSeries<double, double> data = new XyDataSeries<double, double>()
                    {
                        SeriesName = "Limits Breach",
                        AcceptsUnsortedData = (this.Options.View == ViewType.Position2D) | (this.Options.Jumps == JumpType.Hide)
                    };
                    renderSeries.StrokeThickness = _strokeThickness;
                    renderSeries.YAxisId = "First";
                    renderSeries.IsSelected = true;
                    renderSeries.PaletteProvider = new LineSeriesPaletteProvider();
                    renderSeries.StyleKey = "PropertyStyles";
                    renderSeries.DataSeries = data;
                    // The stroke uses the same colour that the breached points get, so the legend
                    // entry matches the coloured segments.
                    renderSeries.Stroke = LimitBreach();
                    RenderableSeries.Add(renderSeries);
                }

                if (_showJumpVisualized)
                {
                    LineRenderableSeriesViewModel renderSeries = new LineRenderableSeriesViewModel();
                    XyDataSeries<double, double> data = new XyDataSeries<double, double>()
                    {
                        SeriesName = "Jump Visualized",
                        AcceptsUnsortedData = (this.Options.View == ViewType.Position2D) | (this.Options.Jumps == JumpType.Hide)
                    };
                    renderSeries.StrokeThickness = _strokeThickness;
                    renderSeries.YAxisId = "First";
                    renderSeries.IsSelected = true;
                    renderSeries.PaletteProvider = new LineSeriesPaletteProvider();
                    renderSeries.StyleKey = "PropertyStyles";
                    renderSeries.DataSeries = data;
                    renderSeries.Stroke = JumpVisualized();
                    RenderableSeries.Add(renderSeries);
                }
                if (_showColorMapViolated)
                {
                    LineRenderableSeriesViewModel renderSeries = new LineRenderableSeriesViewModel();
                    XyDataSeries<double, double> data = new XyDataSeries<double, double>()
                    {
                        SeriesName = "ColorMap Violation",
                        AcceptsUnsortedData = (this.Options.View == ViewType.Position2D) | (this.Options.Jumps == JumpType.Hide)
                    };
                    renderSeries.StrokeThickness = _strokeThickness;
                    renderSeries.YAxisId = "First";
                    renderSeries.IsSelected = true;
                    renderSeries.PaletteProvider = new LineSeriesPaletteProvider();
                    renderSeries.StyleKey = "PropertyStyles";
                    renderSeries.DataSeries = data;
                    renderSeries.Stroke = ColorMapViolation();
                    RenderableSeries.Add(renderSeries);
                }

                // add horiz/vertical limits
                GenerateAnnotation();
                // Limit lines depend on the data and options that were just drawn, so they are
                // added after the series.
                GenerateLimitAnnotation();
                // The worker tasks wrote the breach fields directly, without notifications. This
                // publishes them for the bindings.
                UpdateLimitBreachedProperties();
            }
            catch (OperationCanceledException)
            {
                // After a cancellation the series added so far stay in place. The flags are
                // cleared below.
                IsBusy = false;
                Console.WriteLine("Model_DataChanged cancelled async operation");
            }
            catch (Exception e)
            {
                IsBusy = false;
                // Other failures are reported through ErrorOccured, and the rest of the rebuild is
                // skipped.
                OnError(e.Message, Level.Error);
            }

            // Reached after success and after both catch blocks.
            IsBusy = false;
            RefreshInProgress = false;
        }

        /// <summary>
        /// Keeps a dashed grey dummy series named "Guide" in the legend while any guide is visible,
        /// and removes it otherwise. The chart is redrawn only when the entry was actually added or
        /// removed.
        /// </summary>
        private void UpdateLegend()
        {
            // Before the first series exists there is no legend to adjust.
            if (RenderableSeries.Count == 0)
            {
                return;
            }

            try
            {
                bool showGuide = (GuideVisibleHorz | GuideVisibleVert);
                int indexGuide = -1;
                // If several guide entries exist, the last one found is the one that is removed.
                for (int i = 0; i < RenderableSeries.Count; i++)
                {
                    if (RenderableSeries[i].DataSeries?.SeriesName == "Guide")
                    {
                        indexGuide = i;
                    }
                }

                bool refresh = false;
                if (showGuide && indexGuide == -1)
                {
                    LineRenderableSeriesViewModel renderSeries = new LineRenderableSeriesViewModel();
                    XyDataSeries<double, double> data = new XyDataSeries<double, double>()
                    {
                        SeriesName = "Guide",
                        AcceptsUnsortedData = (this.Options.View == ViewType.Position2D) | (this.Options.Jumps == JumpType.Hide)
                    };
                    renderSeries.StrokeThickness = _strokeThickness;
                    renderSeries.YAxisId = "First";
                    renderSeries.IsSelected = true;
                    renderSeries.PaletteProvider = new LineSeriesPaletteProvider();
                    renderSeries.StyleKey = "PropertyStyles";
                    renderSeries.StrokeDashArray = new double[] { 1, 1 };
                    renderSeries.DataSeries = data;
                    renderSeries.Stroke = Colors.DimGray;
                    RenderableSeries.Add(renderSeries);

                    refresh = true;
                }

                if (!showGuide && indexGuide != -1)
                {
                    // Removal uses the index found above, so the list must not change in between.
                    RenderableSeries.RemoveAt(indexGuide);
                    refresh = true;
                }

                if (refresh)
                {
                    // Refresh only invalidates the surface and is not awaited.
                    Refresh();
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Removes the z component from the axis titles when the recording has no Z axis. For
        /// example, Velocity becomes "vx,vy [m/s]".
        /// </summary>
        private void SetLegends()
        {
            if (ZAxis == ZAxisType.None)
            {
                // Both branches rebuild all seven entries, so InitializePlot finds every view.
                _plotUnit = new Dictionary<ViewType, string>()
                {
                    { ViewType.Position, "x,y [mm]" },
                    { ViewType.Position2D, "y [mm]" },
                    { ViewType.Velocity, "vx,vy [m/s]" },
                    { ViewType.PathVelocity, "v [m/s]" },
                    { ViewType.Acceleration, "ax,ay [m/s²]" },
                    { ViewType.Jerk, "jx,jy [m/s³]" },
                    { ViewType.None, "" },
                };
            }
            else
            {
                _plotUnit = new Dictionary<ViewType, string>()
                {
                    { ViewType.Position, "x,y,z [mm]" },
                    { ViewType.Position2D, "y [mm]" },
                    { ViewType.Velocity, "vx,vy,vz [m/s]" },
                    { ViewType.PathVelocity, "v [m/s]" },
                    { ViewType.Acceleration, "ax,ay,az [m/s²]" },
                    { ViewType.Jerk, "jx,jy,jz [m/s³]" },
                    { ViewType.None, "" },
                };
            }
        }

        /// <summary>
        /// Raises notifications for the breach fields and combines them into LimitsBreached.
        /// </summary>
        private void UpdateLimitBreachedProperties()
        {
            // Each assignment goes through the property, which notifies even though the value does
            // not change.
            PositionStageXBreached = _positionStageXBreached;
            PositionScannerXBreached = _positionScannerXBreached;
            VelocityStageXBreached = _velocityStageXBreached;
            AccelerationStageXBreached = _accelerationStageXBreached;
            JerkStageXBreached = _jerkStageXBreached;
            PositionStageYBreached = _positionStageYBreached;
            PositionScannerYBreached = _positionScannerYBreached;
            VelocityStageYBreached = _velocityStageYBreached;
            AccelerationStageYBreached = _accelerationStageYBreached;
            JerkStageYBreached = _jerkStageYBreached;
            VelocityScannerXBreached = _velocityScannerXBreached;
            VelocityScannerYBreached = _velocityScannerYBreached;
            AccelerationScannerXBreached = _accelerationScannerXBreached;
            AccelerationScannerYBreached = _accelerationScannerYBreached;
            JerkScannerXBreached = _jerkScannerXBreached;
            JerkScannerYBreached = _jerkScannerYBreached;

            // The summary is recomputed from scratch, so clearing the flags also clears it.
            _limitsBreached = false;
            _limitsBreached |= _positionStageXBreached;
            _limitsBreached |= _positionScannerXBreached;
            _limitsBreached |= _velocityStageXBreached;
            _limitsBreached |= _accelerationStageXBreached;
            _limitsBreached |= _jerkStageXBreached;
            _limitsBreached |= _positionStageYBreached;
            _limitsBreached |= _positionScannerYBreached;
            _limitsBreached |= _velocityStageYBreached;
            _limitsBreached |= _accelerationStageYBreached;
            _limitsBreached |= _jerkStageYBreached;
            _limitsBreached |= _velocityScannerXBreached;
            _limitsBreached |= _velocityScannerYBreached;
            _limitsBreached |= _accelerationScannerXBreached;
            _limitsBreached |= _accelerationScannerYBreached;
            _limitsBreached |= _jerkScannerXBreached;
            _limitsBreached |= _jerkScannerYBreached;

            LimitsBreached = _limitsBreached;
        }

        /// <summary>
        /// Handles a model data change. The old breach flags, config summary, head list and
        /// annotations are reset here. The previous data cancellation source is cancelled and
        /// replaced so that new plotting reads a fresh token.
        /// </summary>
        private void Model_DataChanged(object sender, DataChangedEventArgs e)
        {
            // ZAxis must be current before SetColorMapItems filters the Z maps and before Is3D is
            // set.
            ZAxis = _model.ZAxis;
            // Breach flags of the old data are cleared. New ones appear only after the next
            // refresh colours points.
            ClearLimitBreachedTexts();

            SetWindowTitle();

            // With no configs, every choice for both devices is offered.
            if (_model.ConfigInfoList == null || _model.ConfigInfoList.Count == 0)
            {
                SetColorMapItems(ConfigInfoStruct.OperationModeType.ScannerAndStage);
            }
            else
            {
                // When several files are loaded, the colour-map choices follow the operation mode
                // of the last config in the list.
                SetColorMapItems(_model.ConfigInfoList[_model.ConfigInfoList.Count - 1].Mode);
            }


            // Publishes XmlLoaded and takes the laser parameters from the XML before the head-list
            // reset below can start a refresh that uses them.
            InitializeXmlTracker(e);

            FileName = e.Filename;
            Microvectors = e.Microvectors;
            _extrema = e.Extrema;
            // The colour-map range follows the new extrema at once.
            SetColorMapExtrema();
            Data = e.Data;
            ConfigInfoText = "";
            // Summaries are joined with a separator between entries. For example, two configs give
            // A, the separator, then B.
            for (int i = 0; i < _model.ConfigInfoList.Count; i++)
            {
                ConfigInfoText += _model.ConfigInfoList[i].Display();

                if ((i + 1) != _model.ConfigInfoList.Count)
                {
                    ConfigInfoText += "\n================\n";
                }
            }

            _numberOfScanheads = e.NumberOfScanheads;

            // This resets HeadNumber to 0, which triggers a refresh when the head was previously
            // another value. The limits are indexed by HeadNumber, so they are loaded after it.
            SetHeadNumberListViewItems(_numberOfScanheads);
            LoadDynamicLimits(e);

            if (_ctsDataChanged != null)
            {
                _ctsDataChanged.Cancel();
            }
            _ctsDataChanged = new CancellationTokenSource();

            // Limit lines and guides of the old data are removed. The next refresh rebuilds them.
            Annotations.Clear();

            Is3D = ZAxis == ZAxisType.None ? Visibility.Collapsed : Visibility.Visible;

            // Raised without assigning the property; the load code sets the value itself.
            OnPropertyChanged("ValidDataLoaded");
        }

        private readonly ObservableCollection<string> _headNumberListViewItems = new ObservableCollection<string>();
        private bool _isometric = true;
        private bool _loadHasFinished = true;
        private bool _colorChangeEnabled = true;

        public ObservableCollection<string> HeadNumberListViewItems => _headNumberListViewItems;

        /// <summary>
        /// Rebuilds the head selector as "1".."count" while keeping the first entry. For example, a
        /// count of 3 gives ["1", "2", "3"]. Counts below 1 are treated as 1, so the list is never
        /// empty.
        /// </summary>
        private void SetHeadNumberListViewItems(int count=1)
        {
            if (count < 1)
            {
                count = 1;
            }

            // The first entry is kept and only the rest is removed, so a bound selection on head 1
            // survives the rebuild.
            while (_headNumberListViewItems.Count > 1)
            {
                _headNumberListViewItems.RemoveAt(1);
            }

            // Starts at the current count, which is 1 after trimming or 0 for an empty list, so
            // the first call also adds "1".
            for (int i = _headNumberListViewItems.Count; i < count; i++)
            {
                _headNumberListViewItems.Add((i+1).ToString());
            }

            // Head index 0 is the first entry. The setter refreshes only if the head actually
            // changed.
            HeadNumber = 0;

            OnPropertyChanged("HeadNumberListViewItems");
            OnPropertyChanged("HeadNumber");
        }

        private void ClearLimitBreachedTexts()
        {
            // Cleared without notifications. UpdateLimitBreachedProperties publishes the values
            // after the next refresh.
            _positionStageXBreached = false;
            _positionScannerXBreached = false;
            _velocityStageXBreached = false;
            _accelerationStageXBreached = false;
            _jerkStageXBreached = false;
            _positionStageYBreached = false;
            _positionScannerYBreached = false;
            _velocityStageYBreached = false;
            _accelerationStageYBreached = false;
            _jerkStageYBreached = false;
            _velocityScannerXBreached = false;
            _velocityScannerYBreached = false;
            _accelerationScannerXBreached = false;
            _accelerationScannerYBreached = false;
            _jerkScannerXBreached = false;
            _jerkScannerYBreached = false;
        }

        /// <summary>
        /// Copies the machine limits from the XML config. Without an XML config the previous limits
        /// are kept.
        /// </summary>
        private void LoadDynamicLimits(DataChangedEventArgs e)
        {
            if (e.XmlParameter.XmlLoaded == false)
            {
                return;
            }

            // Stage position limits are single values, not per head.
            _xAxisStageMax = e.XmlParameter.XAxisStageMax;
            _yAxisStageMax = e.XmlParameter.YAxisStageMax;
            _xAxisStageMin = e.XmlParameter.XAxisStageMin;
            _yAxisStageMin = e.XmlParameter.YAxisStageMin;
            // The scanner limits go through the properties. These also write into the model's
            // per-head arrays at the current HeadNumber.
            XAxisScannerMax = e.XmlParameter.XAxisScannerMax[HeadNumber];
            YAxisScannerMax = e.XmlParameter.YAxisScannerMax[HeadNumber];
            XAxisScannerMin = e.XmlParameter.XAxisScannerMin[HeadNumber];
            YAxisScannerMin = e.XmlParameter.YAxisScannerMin[HeadNumber];
            // The dynamic maxima are single values too, shared by all heads.
            _maxStageVelocity = e.XmlParameter.MaxStageVelocity;
            _maxStageAcceleration = e.XmlParameter.MaxStageAcceleration;
            _maxStageJerk = e.XmlParameter.MaxStageJerk;
            _maxScannerVelocity = e.XmlParameter.MaxScannerVelocity;
            _maxScannerAcceleration = e.XmlParameter.MaxScannerAcceleration;
            _maxScannerJerk = e.XmlParameter.MaxScannerJerk;
        }

        /// <summary>
        /// Adds dashed orange lines at the configured limits for the current view and device.
        /// Velocity, acceleration and jerk limits are symmetric about zero. The Combined device
        /// gets no limit lines. Finally the guide legend entry is synced.
        /// </summary>
        public void GenerateLimitAnnotation()
        {
            // Without data there is nothing to compare against, so no limit lines are drawn.
            if (Data == null || Data.Count == 0)
            {
                return;
            }

            if (this.Options.View == ViewType.Position && this.Options.Device == DeviceType.Stage)
            {
                if (this.Options.Axis == AxisType.X || this.Options.Axis == AxisType.All)
                {
                    PlotHorizontalLimitAnnotion(_xAxisStageMax, _xAxisStageMin, Colors.Orange);
                }

                if (this.Options.Axis == AxisType.Y || this.Options.Axis == AxisType.All)
                {
                    PlotHorizontalLimitAnnotion(_yAxisStageMax, _yAxisStageMin, Colors.Orange);
                }
            }

            // Scanner lines need the model to report valid scanner limits. Stage lines are drawn
            // without such a test.
            if (this.Options.View == ViewType.Position && this.Options.Device == DeviceType.Scanner && _model.ScannerLimitsValid)
            {
                if (this.Options.Axis == AxisType.X || this.Options.Axis == AxisType.All)
                {
                    PlotHorizontalLimitAnnotion(_xAxisScannerMax, _xAxisScannerMin, Colors.Orange);
                }

                if (this.Options.Axis == AxisType.Y || this.Options.Axis == AxisType.All)
                {
                    PlotHorizontalLimitAnnotion(_yAxisScannerMax, _yAxisScannerMin, Colors.Orange);
                }
            }

            // In Position2D the x limits become vertical lines and the y limits horizontal ones.
            if (this.Options.View == ViewType.Position2D && this.Options.Device == DeviceType.Stage)
            {
                PlotVerticalLimitAnnotion(_xAxisStageMax, _xAxisStageMin, Colors.Orange);
                PlotHorizontalLimitAnnotion(_yAxisStageMax, _yAxisStageMin, Colors.Orange);
            }

            if (this.Options.View == ViewType.Position2D && this.Options.Device == DeviceType.Scanner && _model.ScannerLimitsValid)
            {
                PlotVerticalLimitAnnotion(_xAxisScannerMax, _xAxisScannerMin, Colors.Orange);
                PlotHorizontalLimitAnnotion(_yAxisScannerMax, _yAxisScannerMin, Colors.Orange);
            }

            if (this.Options.View == ViewType.Velocity && this.Options.Device == DeviceType.Stage)
            {
                // Velocity, acceleration and jerk lines are drawn for the stage. For example, a
                // maximum of 2 gives lines at 2 and -2.
                PlotHorizontalLimitAnnotion(_maxStageVelocity, -_maxStageVelocity, Colors.Orange);
            }

            if (this.Options.View == ViewType.PathVelocity && this.Options.Device == DeviceType.Stage)
            {
                // Path velocity is a magnitude, so its band runs from 0 to the maximum instead of
                // ±max.
                PlotHorizontalLimitAnnotion(_maxStageVelocity, 0, Colors.Orange);
            }

            if (this.Options.View == ViewType.Acceleration && this.Options.Device == DeviceType.Stage)
            {
                PlotHorizontalLimitAnnotion(_maxStageAcceleration, -_maxStageAcceleration, Colors.Orange);
            }

            if (this.Options.View == ViewType.Jerk && this.Options.Device == DeviceType.Stage)
            {
                PlotHorizontalLimitAnnotion(_maxStageJerk, -_maxStageJerk, Colors.Orange);
            }

            UpdateLegend();
        }

        /// <summary>
        /// Draws one dashed line at the maximum and one at the minimum on the primary Y axis
        /// ("First"). The lines cannot be dragged, unlike the guides.
        /// </summary>
        private void PlotHorizontalLimitAnnotion(double yMaxAnnotation, double yMinAnnotation, Color color)
        {
            // The maximum line is added first, then the minimum. These lines are not recorded in
            // the guide index fields.
            Annotations.Add(new HorizontalLineAnnotationViewModel()
            {
                Stroke = color,
                StrokeThickness = 2,
                StrokeDashArray = new DoubleCollection() { 5, 5 },
                Y1 = yMaxAnnotation,
                IsEditable = false,
                YAxisId = "First",
            });

            Annotations.Add(new HorizontalLineAnnotationViewModel()
            {
                Stroke = color,
                StrokeThickness = 2,
                StrokeDashArray = new DoubleCollection() { 5, 5 },
                Y1 = yMinAnnotation,
                IsEditable = false,
                YAxisId = "First",
            });
        }

        private void PlotVerticalLimitAnnotion(double xMaxAnnotation, double xMinAnnotation, Color color)
        {
            // X1 is in bottom-axis units, which are x positions in Position2D.
            Annotations.Add(new VerticalLineAnnotationViewModel()
            {
                Stroke = color,
                StrokeThickness = 2,
                StrokeDashArray = new DoubleCollection() { 5, 5 },
                X1 = xMaxAnnotation,
                IsEditable = false,
                YAxisId = "First"
            });

            Annotations.Add(new VerticalLineAnnotationViewModel()
            {
                Stroke = color,
                StrokeThickness = 2,
                StrokeDashArray = new DoubleCollection() { 5, 5 },
                X1 = xMinAnnotation,
                IsEditable = false,
                YAxisId = "First"
            });
        }

        /// <summary>
        /// Copies the positions of the visible guide lines back into the Guide*Pos properties and
        /// recomputes the distances shown to the user. The Count &gt; 1 test needs at least a guide
        /// pair to be present.
        /// </summary>
        private void Annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // While the guides are being rebuilt, the Y1/X1 assignments raise PropertyChanged on
            // the guides. This flag stops those events from overwriting the stored positions with
            // half-built state.
            if (_inhibitUpdate)
            {
                return;
            }

            // Exposed as DraggingGuides while the positions are being copied back from a moved
            // guide.
            _draggingGuides = true;
            if (Annotations != null && Annotations.Count > 1)
            {
                // Each visible direction copies its pair back. An index of -1 means that guide is
                // not in the list.
                if ((GuideVisibleHorz) && (GuideVisibleVert))
                {
                    if (_guideHorz1Index >= 0)
                    {
                        GuideHorz1Pos = (double)Annotations[_guideHorz1Index].Y1;
                    }

                    if (_guideHorz2Index >= 0)
                    {
                        GuideHorz2Pos = (double)Annotations[_guideHorz2Index].Y1;
                    }

                    if (_guideVert1Index >= 0)
                    {
                        GuideVert1Pos = (double)Annotations[_guideVert1Index].X1;
                    }

                    if (_guideVert2Index >= 0)
                    {
                        GuideVert2Pos = (double)Annotations[_guideVert2Index].X1;
                    }
                }
                else if (GuideVisibleHorz)
                {
                    if (_guideHorz1Index >= 0)
                    {
                        GuideHorz1Pos = (double)Annotations[_guideHorz1Index].Y1;
                    }

                    if (_guideHorz2Index >= 0)
                    {
                        GuideHorz2Pos = (double)Annotations[_guideHorz2Index].Y1;
                    }
                }
                else if (GuideVisibleVert)
                {
                    if (_guideVert1Index >= 0)
                    {
                        GuideVert1Pos = (double)Annotations[_guideVert1Index].X1;
                    }

                    if (_guideVert2Index >= 0)
                    {
                        GuideVert2Pos = (double)Annotations[_guideVert2Index].X1;
                    }
                }

                // The distances use the stored positions, so a hidden direction gives |0 - 0| = 0.
                GuideDifferenceHorz = Math.Abs(GuideHorz2Pos - GuideHorz1Pos);
                GuideDifferenceVert = Math.Abs(GuideVert2Pos - GuideVert1Pos);

            }
            _draggingGuides = false;
        }

        /// <summary>
        /// Rebuilds the annotation list from scratch. Clearing also removes the limit lines, which
        /// are regenerated only when no guide is visible. The existing guide objects are re-added
        /// so that they keep their positions and event subscriptions.
        /// </summary>
        public void UpdateGuides()
        {
            _inhibitUpdate = true;
            Annotations.Clear();
            _guideHorz1Index = -1;
            _guideHorz2Index = -1;
            _guideVert1Index = -1;
            _guideVert2Index = -1;

            if (!GuideVisibleVert && !GuideVisibleHorz)
            {
                GenerateLimitAnnotation();
                GuideHorz1Pos = 0;
                GuideHorz2Pos = 0;
                GuideVert1Pos = 0;
                GuideVert2Pos = 0;
                _guideHorz1 = null;
                _guideHorz2 = null;
                _guideVert1 = null;
                _guideVert2 = null;
            }
            else
            {
                if (GuideVisibleHorz)
                {
                    // Existing guides keep their positions in these temporaries; only new guides
                    // get quarter positions.
                    double tempGuideHorz1Pos = _guideHorz1Pos;
                    double tempGuideHorz2Pos = _guideHorz2Pos;

                    if (_guideHorz1 == null)
                    {
                        _guideHorz1 = new HorizontalLineAnnotationViewModel()
                        {
                            Stroke = Colors.DimGray,
                            StrokeThickness = 2,
                            StrokeDashArray = new DoubleCollection() { 1, 1 },
                            Y1 = _guideHorz1Pos,
                            IsEditable = true,
                            YAxisId = "First",
                        };

                        // A new guide is placed at a quarter of the visible range from the bottom,
                        // and its partner at a quarter from the top. For example, a visible range
                        // of 0..8 gives 2 and 6. A guide that already exists keeps its previous
                        // position.
                        tempGuideHorz1Pos = (double)_linearAxis1.VisibleRange.Min + (((double)_linearAxis1.VisibleRange.Max - (double)_linearAxis1.VisibleRange.Min) / 4);

                        _guideHorz1.PropertyChanged += Annotations_PropertyChanged;
                    }

                    Annotations.Add(_guideHorz1);
                    // The index is taken right after Add. Annotations_PropertyChanged reads the
                    // guide back by this index, so nothing may be inserted before a guide without
                    // updating these indices.
                    _guideHorz1Index = (Annotations.Count) - 1;
                    _guideHorz1Pos = tempGuideHorz1Pos;
                    // Writing Y1 raises PropertyChanged on the guide, which is ignored while
                    // _inhibitUpdate is set.
                    Annotations[_guideHorz1Index].Y1 = _guideHorz1Pos;

                    if (_guideHorz2 == null)
                    {
                        _guideHorz2 = new HorizontalLineAnnotationViewModel()
                        {
                            Stroke = Colors.DimGray,
                            StrokeThickness = 2,
                            StrokeDashArray = new DoubleCollection() { 1, 1 },
                            Y1 = _guideHorz2Pos,
                            IsEditable = true,
                            YAxisId = "First",
                        };

                        tempGuideHorz2Pos = (double)_linearAxis1.VisibleRange.Max - (((double)_linearAxis1.VisibleRange.Max - (double)_linearAxis1.VisibleRange.Min) / 4);
                        _guideHorz2.PropertyChanged += Annotations_PropertyChanged;
                    }

                    Annotations.Add(_guideHorz2);
                    _guideHorz2Index = (Annotations.Count) - 1;
                    _guideHorz2Pos = tempGuideHorz2Pos;
                    Annotations[_guideHorz2Index].Y1 = _guideHorz2Pos;
                }
                else
                {
                    // Hidden horizontal guides are dropped, so showing them again creates them
                    // afresh.
                    _guideHorz1 = null;
                    _guideHorz2 = null;
                    GuideHorz1Pos = 0;
                    GuideHorz2Pos = 0;
                }

                if (GuideVisibleVert)
                {
                    double tempGuideVert1Pos = _guideVert1Pos;
                    double tempGuideVert2Pos = _guideVert2Pos;

                    if (_guideVert1 == null)
                    {
                        _guideVert1 = new VerticalLineAnnotationViewModel()
                        {
                            Stroke = Colors.DimGray,
                            StrokeThickness = 2,
                            StrokeDashArray = new DoubleCollection() { 1, 1 },
                            X1 = _guideVert1Pos,
                            IsEditable = true,
                            YAxisId = "First",
                        };

                        tempGuideVert1Pos = (double)_linearAxis2.VisibleRange.Min + (((double)_linearAxis2.VisibleRange.Max - (double)_linearAxis2.VisibleRange.Min) / 4);

                        _guideVert1.PropertyChanged += Annotations_PropertyChanged;
                    }
                    // Vertical guides follow the horizontal ones in the list; for example, they
                    // get indices 2 and 3 when both directions are shown.
                    Annotations.Add(_guideVert1);
                    _guideVert1Index = (Annotations.Count) - 1;
                    _guideVert1Pos = tempGuideVert1Pos;
                    Annotations[_guideVert1Index].X1 = _guideVert1Pos;

                    if (_guideVert2 == null)
                    {
                        _guideVert2 = new VerticalLineAnnotationViewModel()
                        {
                            Stroke = Colors.DimGray,
                            StrokeThickness = 2,
                            StrokeDashArray = new DoubleCollection() { 1, 1 },
                            X1 = _guideVert2Pos,
                            IsEditable = true,
                            YAxisId = "First",
                        };

                        tempGuideVert2Pos = (double)_linearAxis2.VisibleRange.Max - (((double)_linearAxis2.VisibleRange.Max - (double)_linearAxis2.VisibleRange.Min) / 4);

                        _guideVert2.PropertyChanged += Annotations_PropertyChanged;
                    }
                    Annotations.Add(_guideVert2);
                    _guideVert2Index = (Annotations.Count) - 1;
                    _guideVert2Pos = tempGuideVert2Pos;
                    Annotations[_guideVert2Index].X1 = _guideVert2Pos;
                }
                else
                {
                    _guideVert1 = null;
                    _guideVert2 = null;
                    GuideVert1Pos = 0;
                    GuideVert2Pos = 0;
                }

                // Uses the fields. For example, guides at 2 and 6 give a difference of 4.
                GuideDifferenceHorz = Math.Abs(_guideHorz2Pos - _guideHorz1Pos);
                GuideDifferenceVert = Math.Abs(_guideVert2Pos - _guideVert1Pos);
            }
            _inhibitUpdate = false;
            // Called with null arguments once the rebuild is finished, to push the final positions
            // and distances to the bindings.
            Annotations_PropertyChanged(null, null);
        }

        /// <summary>
        /// Rebuilds the annotation list from scratch. Clearing also removes the limit lines, which
        /// are regenerated here only when no guide is visible. Callers that show guides call
        /// GenerateLimitAnnotation afterwards to put the limits back.
        /// </summary>
        public void GenerateAnnotation()
        {
            // The flag covers the whole rebuild, from Clear to the last position write.
            _inhibitUpdate = true;
            Annotations.Clear();
            _guideHorz1Index = -1;
            _guideHorz2Index = -1;
            _guideVert1Index = -1;
            _guideVert2Index = -1;

            // With both guides off, the guide objects are dropped. The next time a guide is shown
            // it is created fresh at the quarter positions.
            if (!GuideVisibleVert && !GuideVisibleHorz)
            {
                GenerateLimitAnnotation();
                GuideHorz1Pos = 0;
                GuideHorz2Pos = 0;
                GuideVert1Pos = 0;
                GuideVert2Pos = 0;
                _guideHorz1 = null;
                _guideHorz2 = null;
                _guideVert1 = null;
                _guideVert2 = null;
            }
            else
            {
                if (GuideVisibleHorz)
                {
                    // Existing guides keep their positions in these temporaries.
                    double tempGuideHorz1Pos = _guideHorz1Pos;
                    double tempGuideHorz2Pos = _guideHorz2Pos;

                    if (_guideHorz1 == null)
                    {
                        _guideHorz1 = new HorizontalLineAnnotationViewModel()
                        {
                            Stroke = Colors.DimGray,
                            StrokeThickness = 2,
                            StrokeDashArray = new DoubleCollection() { 1, 1 },
                            Y1 = _guideHorz1Pos,
                            IsEditable = true,
                            YAxisId = "First",
                        };

                        // A new guide is placed at a quarter of the visible range from the bottom,
                        // and its partner at a quarter from the top. For example, a visible range
                        // of 0..8 gives 2 and 6. A guide that already exists keeps its previous
                        // position.
                        tempGuideHorz1Pos = (double)_linearAxis1.VisibleRange.Min + (((double)_linearAxis1.VisibleRange.Max - (double)_linearAxis1.VisibleRange.Min) / 4.0);

                        _guideHorz1.PropertyChanged += Annotations_PropertyChanged;
                    }

                    // Re-adding the same object keeps its PropertyChanged subscription, which is
                    // attached once, when the guide is created.
                    Annotations.Add(_guideHorz1);
                    _guideHorz1Index = (Annotations.Count) - 1;
                    _guideHorz1Pos = tempGuideHorz1Pos;
                    Annotations[_guideHorz1Index].Y1 = _guideHorz1Pos;

                    if (_guideHorz2 == null)
                    {
                        _guideHorz2 = new HorizontalLineAnnotationViewModel()
                        {
                            Stroke = Colors.DimGray,
                            StrokeThickness = 2,
                            StrokeDashArray = new DoubleCollection() { 1, 1 },
                            Y1 = _guideHorz2Pos,
                            IsEditable = true,
                            YAxisId = "First",
                        };

                        tempGuideHorz2Pos = (double)_linearAxis1.VisibleRange.Max - (((double)_linearAxis1.VisibleRange.Max - (double)_linearAxis1.VisibleRange.Min) / 4.0);
                        _guideHorz2.PropertyChanged += Annotations_PropertyChanged;
                    }

                    Annotations.Add(_guideHorz2);
                    _guideHorz2Index = (Annotations.Count) - 1;
                    _guideHorz2Pos = tempGuideHorz2Pos;
                    Annotations[_guideHorz2Index].Y1 = _guideHorz2Pos;
                }
                else
                {
                    GuideHorz1Pos = 0;
                    GuideHorz2Pos = 0;
                    _guideHorz1 = null;
                    _guideHorz2 = null;
                }

                if (GuideVisibleVert)
                {
                    double tempGuideVert1Pos = _guideVert1Pos;
                    double tempGuideVert2Pos = _guideVert2Pos;

                    if (_guideVert1 == null)
                    {
                        _guideVert1 = new VerticalLineAnnotationViewModel()
                        {
                            Stroke = Colors.DimGray,
                            StrokeThickness = 2,
                            StrokeDashArray = new DoubleCollection() { 1, 1 },
                            X1 = _guideVert1Pos,
                            IsEditable = true,
                            YAxisId = "First",
                        };

                        tempGuideVert1Pos = (double)_linearAxis2.VisibleRange.Min + (((double)_linearAxis2.VisibleRange.Max - (double)_linearAxis2.VisibleRange.Min) / 4.0);

                        _guideVert1.PropertyChanged += Annotations_PropertyChanged;
                    }
                    Annotations.Add(_guideVert1);
                    // Vertical guides come after the horizontal ones, so their indices are 2 and 3
                    // with both directions shown, or 0 and 1 when they are shown alone.
                    _guideVert1Index = Annotations.Count - 1;
                    _guideVert1Pos = tempGuideVert1Pos;
                    Annotations[_guideVert1Index].X1 = _guideVert1Pos;

                    if (_guideVert2 == null)
                    {
                        _guideVert2 = new VerticalLineAnnotationViewModel()
                        {
                            Stroke = Colors.DimGray,
                            StrokeThickness = 2,
                            StrokeDashArray = new DoubleCollection() { 1, 1 },
                            X1 = _guideVert2Pos,
                            IsEditable = true,
                            YAxisId = "First",
                        };

                        tempGuideVert2Pos = (double)_linearAxis2.VisibleRange.Max - (((double)_linearAxis2.VisibleRange.Max - (double)_linearAxis2.VisibleRange.Min) / 4.0);

                        _guideVert2.PropertyChanged += Annotations_PropertyChanged;
                    }
                    Annotations.Add(_guideVert2);
                    _guideVert2Index = Annotations.Count - 1;
                    _guideVert2Pos = tempGuideVert2Pos;
                    Annotations[_guideVert2Index].X1 = _guideVert2Pos;
                }
                else
                {
                    // Hidden vertical guides are dropped, so showing them again creates them
                    // afresh.
                    GuideVert1Pos = 0;
                    GuideVert2Pos = 0;
                    _guideVert1 = null;
                    _guideVert2 = null;
                }

                // For example, vertical guides at 0.25 and 0.75 give a difference of 0.5.
                GuideDifferenceHorz = Math.Abs(_guideHorz2Pos - _guideHorz1Pos);
                GuideDifferenceVert = Math.Abs(_guideVert2Pos - _guideVert1Pos);
            }
            _inhibitUpdate = false;
            // Called with null arguments once the rebuild is finished, to push the final positions
            // and distances to the bindings.
            Annotations_PropertyChanged(null, null);
        }

        /// <summary>
        /// Publishes the XML config state. The laser control parameter selection and labels are
        /// taken from the config only when an XML was loaded; otherwise the user's current
        /// selection is kept.
        /// </summary>
        private void InitializeXmlTracker(DataChangedEventArgs e)
        {
            XmlLoaded = e.XmlParameter.XmlLoaded;
            // The file name texts come from the model rather than from the event.
            XmlFileName = _model.DisplayFilename;
            DataFilenamesLoaded = _model.DataFilenamesLoaded;
            CorrectionFileLoaded = e.XmlParameter.CorrectionFileLoaded;
            CorrectionFileName = e.XmlParameter.CorrectionFileName;
            CalibrationFactorSet = e.XmlParameter.CalibrationFactorSet;
            CalibrationFactor = e.XmlParameter.CalibrationFactor;

            if (XmlLoaded)
            {
                string parameter1XmlName = e.XmlParameter.LaserControlParameter1;
                string parameter2XmlName = e.XmlParameter.LaserControlParameter2;
                // Throws if the XML names a parameter missing from
                // _LaserControlParameterXmlItemIndex.
                LaserControlParameter1SelectedIndex = _LaserControlParameterXmlItemIndex[parameter1XmlName];
                LaserControlParameter2SelectedIndex = _LaserControlParameterXmlItemIndex[parameter2XmlName];
                LaserControlParameter1Label = _laserControlParameterListViewItems[LaserControlParameter1SelectedIndex];
                LaserControlParameter2Label = _laserControlParameterListViewItems[LaserControlParameter2SelectedIndex];
            }

            // Spot distance is copied whether or not an XML was loaded.
            SpotDistance = e.XmlParameter.SpotDistance;
        }

        /// <summary>
        /// Sets the axis titles, guide units and chart title for the current view. The _unitAxisX,
        /// _unitAxisY and _plotUnit lookups throw if a ViewType is missing from those dictionaries.
        /// </summary>
        private void InitializePlot()
        {
            ViewType viewType = this.Options.View;

            // Horizontal guides measure along Y and use the Y unit. Vertical guides use the X
            // unit, for example "mm" in Position2D and "s" elsewhere.
            GuideDifferenceUnitHorz = " " + _unitAxisY[viewType];
            GuideDifferenceUnitVert = " " + _unitAxisX[viewType];

            // Secondary titles change only for parameters that are plotted; the others keep their
            // previous text.
            if (this.Options.LaserControlParameter1)
            {
                _linearAxis3.AxisTitle = _laserControlParameterUnits[LaserControlParameter1SelectedIndex];
            }
            if (this.Options.LaserControlParameter2)
            {
                _linearAxis4.AxisTitle = _laserControlParameterUnits[LaserControlParameter2SelectedIndex];
            }

            _linearAxis1.AxisTitle = _plotUnit[viewType];

            if (this.Options.View == ViewType.Position2D)
            {
                _linearAxis2.AxisTitle = _positionXAxisUnit;
            }
            else
            {
                _linearAxis2.AxisTitle = _timeXAxisUnit;
            }

            // After a cancelled read, the title is blanked and the extrema are replaced with an
            // empty set, so no values from the previous file are shown.
            if (FileReadCancel)
            {
                ChartTitle = "";
                _extrema = new TrajectoryViewer.Model.Extrema(ZAxisType.None, 1);
            }
            else
            {
                // For example, Velocity, head index 0 and file "run.txt" give "Velocity", "Scan
                // head: 1" and "run.txt" on three lines.
                ChartTitle = _plotName[viewType] + "\nScan head: " + (HeadNumber + 1).ToString() + "\n" + FileName;
            }

            // Runs with the empty extrema when the read was cancelled.
            DisplayExtrema();
        }

        /// <summary>
        /// Fills the min/max fields for the selected device and head. Nothing is shown for
        /// ViewType.None or before valid data has been loaded.
        /// </summary>
        private void DisplayExtrema()
        {
            if (this.Options.View == ViewType.None)
            {
                return;
            }

            if (!ValidDataLoaded)
            {
                return;
            }

            // Labels use the view symbol. For example, Acceleration gives "Min(ax)".
            MinXText = "Min(" + _symbol[this.Options.View] + "x)";
            MaxXText = "Max(" + _symbol[this.Options.View] + "x)";
            MinYText = "Min(" + _symbol[this.Options.View] + "y)";
            MaxYText = "Max(" + _symbol[this.Options.View] + "y)";
            // Z labels are set only for a scanner Z axis; otherwise the previous text stays.
            if (ZAxis == ZAxisType.Scanner)
            {
                MinZText = "Min(" + _symbol[this.Options.View] + "z)";
                MaxZText = "Max(" + _symbol[this.Options.View] + "z)";
            }

            // Path velocity has a single value, so only the X slots are used and the Y slots show
            // "--".
            if (this.Options.View == ViewType.PathVelocity)
            {
                MinXText = "Min(v)";
                MaxXText = "Max(v)";
                MinYText = "--";
                MaxYText = "--";
            }

            ExtremaUnit = _unitAxisY[this.Options.View];

            if (this.Options.Device == DeviceType.Combined)
            {
                // For path velocity the extremes are taken from the NormVelocityCombined
                // colour-map entry. For every other view, Combined reads per-head combined
                // extrema.
                MinX = this.Options.View == ViewType.PathVelocity ? _extrema.MinColorMapValue[ColorMapChoices.NormVelocityCombined] : _extrema.MinCombined[HeadNumber].Query(DataXYZType.X, DataDynamicsTypeChosen);
                MaxX = this.Options.View == ViewType.PathVelocity ? _extrema.MaxColorMapValue[ColorMapChoices.NormVelocityCombined] : _extrema.MaxCombined[HeadNumber].Query(DataXYZType.X, DataDynamicsTypeChosen);
                MinY = this.Options.View == ViewType.PathVelocity ? 0 : _extrema.MinCombined[HeadNumber].Query(DataXYZType.Y, DataDynamicsTypeChosen);
                MaxY = this.Options.View == ViewType.PathVelocity ? 0 : _extrema.MaxCombined[HeadNumber].Query(DataXYZType.Y, DataDynamicsTypeChosen);
                MinZ = this.Options.View == ViewType.PathVelocity ? 0 : _extrema.MinCombined[HeadNumber].Query(DataXYZType.Z, DataDynamicsTypeChosen);
                MaxZ = this.Options.View == ViewType.PathVelocity ? 0 : _extrema.MaxCombined[HeadNumber].Query(DataXYZType.Z, DataDynamicsTypeChosen);
            }
            else
            {
                // For Scanner or Stage, the values are queried per head from the overall minimum
                // and maximum sets for the chosen device and dynamics.
                MinX = this.Options.View == ViewType.PathVelocity ? _extrema.MinColorMapValue[ColorMapChoices.NormVelocityCombined] : _extrema.Min.QueryY(DataTypeChosen, DataXYZType.X, DataDynamicsTypeChosen, HeadNumber, false);
                MaxX = this.Options.View == ViewType.PathVelocity ? _extrema.MaxColorMapValue[ColorMapChoices.NormVelocityCombined] : _extrema.Max.QueryY(DataTypeChosen, DataXYZType.X, DataDynamicsTypeChosen, HeadNumber, false);
                MinY = this.Options.View == ViewType.PathVelocity ? 0 : _extrema.Min.QueryY(DataTypeChosen, DataXYZType.Y, DataDynamicsTypeChosen, HeadNumber, false);
                MaxY = this.Options.View == ViewType.PathVelocity ? 0 : _extrema.Max.QueryY(DataTypeChosen, DataXYZType.Y, DataDynamicsTypeChosen, HeadNumber, false);
                MinZ = this.Options.View == ViewType.PathVelocity ? 0 : _extrema.Min.QueryY(DataTypeChosen, DataXYZType.Z, DataDynamicsTypeChosen, HeadNumber, false);
                MaxZ = this.Options.View == ViewType.PathVelocity ? 0 : _extrema.Max.QueryY(DataTypeChosen, DataXYZType.Z, DataDynamicsTypeChosen, HeadNumber, false);
            }
        }

        /// <summary>
        /// Returns null, which RefreshView skips, when the slot is DataXYZType.None, no data is
        /// loaded, or there are fewer than two samples. NoData slots still create a series.
        /// </summary>
        private Task<LineRenderableSeriesViewModel> DrawPath(int taskNo, DataAxis dataAxis, Color pathColor, string yAxisId)
        {
            int length;

            Task<LineRenderableSeriesViewModel> task = null;

            // The legend is hidden until a series with a non-empty name has finished building.
            ShowLegend = false;
            if (DataXYZTypeChosenList[taskNo] != DataXYZType.None)
            {
                if (Data != null)
                {
                    // length is taken on the UI thread and handed to the worker.
                    length = Data.Count();
                    if (length > 1)
                    {
                        // The series is built on a thread-pool thread. The lambda captures taskNo
                        // and the other arguments.
                        task = Task.Run(() =>
                        {
                            return CreatePolygonTask(taskNo, pathColor, length, dataAxis, yAxisId, _progressPlotting);
                        });
                    }
                }
            }

            return task;
        }

        /// <summary>
        /// This builds one line series for a slot of DataXYZTypeChosenList on a thread-pool thread.
        /// It also sets the _show* flags that RefreshView reads after all tasks finish, so those
        /// flags must only be tested after Task.WhenAll. Any exception is caught and an empty
        /// series is returned, so a failing slot never breaks the other slots.
        /// </summary>
        private LineRenderableSeriesViewModel CreatePolygonTask(int taskNo, Color pathColor, int length, DataAxis dataAxis, String yAxisId, IProgress<double> progress)
        {
            var token = _ctsDataChanged.Token;
            // True only for a laser parameter slot that shows spot distance.
            bool spotDistance = false;
            LineRenderableSeriesViewModel renderSeries = new LineRenderableSeriesViewModel();
            try
            {
                // Legend
                var legend = _symbol[this.Options.View];
                // The legend text is derived from the view symbol. For example, Velocity plus slot
                // 0 gives "vx", slot 1 gives "vy", and in Absolute mode it gives "|v|". Position
                // has an empty symbol, so slot 0 gives "x" and Absolute gives "|x/y|".
                if (dataAxis == DataAxis.SecondaryAxis1)
                {
                    legend = _laserControlParameterListViewItems[LaserControlParameter1SelectedIndex];
                    // Index 4 is "Spot distance" in the three parallel parameter lists. For that
                    // parameter the Y value is queried with the spot-distance switch on, instead
                    // of reading the raw laser control value.
                    spotDistance = (LaserControlParameter1SelectedIndex == 4);
                }
                else if (dataAxis == DataAxis.SecondaryAxis2)
                {
                    legend = _laserControlParameterListViewItems[LaserControlParameter2SelectedIndex];
                    spotDistance = (LaserControlParameter2SelectedIndex == 4);
                }
                else if (this.Options.Axis == AxisType.Absolute)
                {
                    // Reached only for data slots, because the laser slots were named above.
                    if (legend == "")
                    {
                        legend = "|x/y|";
                    }
                    else
                    {
                        legend = "|" + legend + "|";
                    }
                }
                else if (dataAxis == DataAxis.TimeOrX && this.Options.View == ViewType.Position2D)
                {
                    legend = _legendPosition2D;
                }
                else if (dataAxis == DataAxis.TimeOrX && this.Options.View != ViewType.Position2D && this.Options.View != ViewType.PathVelocity && this.Options.View != ViewType.None)
                {
                    // Time-based views other than PathVelocity and None add "x". PathVelocity
                    // keeps "v" alone, and None keeps "", which hides the legend.
                    legend += _legendX;
                }
                else if (dataAxis == DataAxis.Y && this.Options.View != ViewType.PathVelocity && this.Options.View != ViewType.None)
                {
                    // Slot 1 gets "y" and slot 2 a Z name. Other slot numbers keep the bare
                    // symbol.
                    if (taskNo == 1)
                    {
                        legend += _legendY;
                    }

                    if (taskNo == 2)
                    {
                        if (_model.ZAxis == ZAxisType.Scanner)
                        {
                            legend += _legendZScanner;
                        }
                        else
                        {
                            legend += _legendZStage;
                        }
                    }
                }

                progress.Report(0.0);
                // Unsorted data is accepted for every slot, because 2D paths and NaN gap points do
                // not keep X rising.
                var dataSeries = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };

                renderSeries.StrokeThickness = _strokeThickness;
                renderSeries.YAxisId = yAxisId;
                renderSeries.IsSelected = true;
                renderSeries.PaletteProvider = new LineSeriesPaletteProvider();
                renderSeries.StyleKey = "PropertyStyles";
             

                dataSeries.SeriesName = legend;
                // SuspendUpdates batches the appends, so the chart updates once, when the using
                // block ends.
                using (dataSeries.SuspendUpdates())
                {
                    // The file progress is reported about once per percent of samples. For
                    // example, 250 samples give onePercent = 2, so every second sample reports.
                    // With fewer than 100 samples the integer division yields 0; it is forced to 1
                    // so that the modulo below never divides by zero and every sample reports.
                    var onePercent = Data.Count / 100;
                    if (onePercent == 0) onePercent = 1;
                    for (var i = 0; i < Data.Count(); i++)
                    {
                        // previous falls back to the sample itself for the first index.
                        DataTuple input = Data.ElementAt(i);
                        DataTuple previous = (i > 0) ? Data.ElementAt(i - 1) : input;
                        //Report on progress every 1%
                        if ((i % onePercent) == 0)
                        {
                            // Progress goes through the model's file-progress event. With several
                            // slots built at once, the value shown is whichever slot reported
                            // last.
                            _model.OnProgressFileChanged(100.0 * i / Data.Count());
                        }
                        // A sample that has no scanner entry for the selected head still gets a
                        // NaN point. This breaks the line and keeps the one-point-per-sample
                        // alignment that the tooltip relies on.
                        if (HeadNumber >= input.Scanner.Count())
                        {
                            dataSeries.Append(double.NaN, double.NaN, new PointMetadata(Colors.Transparent));
                            continue;
                        }

                        // Determine Stroke Color
                        Color segmentColor = pathColor;
                        // In LimitsBreached mode each sample is checked against the limits;
                        // otherwise its colour-map value picks the colour.
                        if (_selectedColorMapIndex == ColorMapChoices.LimitsBreached)
                        {
                            segmentColor = DetermineLimitBreached(pathColor, input);
                            // Set from a worker thread. RefreshView reads it only after awaiting
                            // all render tasks, to decide whether to add the orange legend entry.
                            _showLimitsBreached = true;
                        }
                        else
                        {
                            segmentColor = DetermineLineColor(input);
                        }
                        // Add Data Points
                        Point point = AddPoint(input, taskNo, spotDistance);

                        // In Hide mode, laser-off samples become NaN points, so the line is
                        // interrupted instead of drawing straight across the jump. The series then
                        // needs AcceptsUnsortedData, which is set above.
                        if (this.Options.Jumps == JumpType.Hide)
                        {
                            if (input.LaserData.LaserToggle)
                            {
                                // The colour of each point travels in its PointMetadata.
                                dataSeries.Append(point.X, point.Y, new PointMetadata(segmentColor));
                            }
                            else
                            {
                                dataSeries.Append(double.NaN, double.NaN, new PointMetadata(Colors.Transparent));
                            }
                        }
                        else if (this.Options.Jumps == JumpType.Visualize)
                        {
                            // A sample is drawn in the path colour only when both it and the
                            // previous sample have the laser on. Any transition into or out of a
                            // jump is drawn grey. The first sample is compared with itself,
                            // because previous falls back to input.
                            _showJumpVisualized = true;
                            if (input.LaserData.LaserToggle && previous.LaserData.LaserToggle)
                            {
                                dataSeries.Append(point.X, point.Y, new PointMetadata(segmentColor));
                            }
                            else
                            {
                                dataSeries.Append(point.X, point.Y, new PointMetadata(JumpVisualized()));
                            }
                        }
                        else if (this.Options.Jumps == JumpType.Show)
                        {
                            // Show draws every sample in its computed colour, jumps included.
                            dataSeries.Append(point.X, point.Y, new PointMetadata(segmentColor));
                        }

                        // The flag is checked after each point is appended, so a cancelled refresh
                        // returns a partial series that still covers the samples processed so far.
                        if (CancelRefresh)
                        {
                            break;
                        }
                    }
                }

                // The series is attached after the loop, so the chart never sees it half filled.
                renderSeries.DataSeries = dataSeries;
                // The stroke is the base colour. Points carry their own colours in their metadata.
                renderSeries.Stroke = pathColor;

                ShowLegend = (legend != "");
            }
            catch (OperationCanceledException)
            {
                Console.WriteLine("Cancelled async operation");
            }
            catch (Exception e)
            {
                string msg = e.Message;
            }

            return renderSeries;
        }

        private Color DetermineLineColor(DataTuple data)
        {
            Color ret;
            // Item3 to Item5 of the selected choice give the device, axis and dynamics to query,
            // for the current head.
            double value = data.QueryY(_colorMapChoices[_selectedColorMapIndex].Item3, _colorMapChoices[_selectedColorMapIndex].Item4, _colorMapChoices[_selectedColorMapIndex].Item5, HeadNumber, false);
            // Values outside the colour-map range are drawn black and switch on the "ColorMap
            // Violation" legend entry.
            if (value > MaxColorMapValue || value < MinColorMapValue)
            {
                ret = ColorMapViolation();
                _showColorMapViolated = true;
            }
            else
            {
                // The value is normalised into 0..1 and scaled to the colour table. For example,
                // with min 0, max 2 and value 0.5: 0.25 · 1000 = 250, so colorArray[250] is used.
                // When min equals max, a value at the limit gives 0/0 = NaN, which ValueToColor
                // maps to the first colour.
                double normalizedValue = (value - MinColorMapValue) / (MaxColorMapValue - MinColorMapValue);
                ret = ValueToColor(normalizedValue * bmapwidth);
            }

            return ret;
        }

        private Color ValueToColor(double value)
        {
            // colorArray holds bmapwidth + 1 entries, so valid positions are 0..bmapwidth
            // inclusive. Anything else, including NaN, falls back to the first colour.
            if ((value >= 0) && (value <= bmapwidth))
            {
                // Convert.ToInt32 rounds half to even, so 250.5 maps to 250 and 251.5 maps to 252.
                return colorArray[Convert.ToInt32(value)];
            }
            else
            {
                return colorArray[0];
            }
        }

        /// <summary>
        /// Switches the line colouring to the colour map whose label matches selectedValue. An
        /// unknown label falls back to LimitsBreached colouring. If several entries share a label,
        /// the last match wins.
        /// </summary>
        internal void ColorMapStyleChosen(string selectedValue)
        {
            if (selectedValue == null)
            {
                return;
            }

            // Disabled while the choice is applied; see below for when it is re-enabled.
            ColorChangeEnabled = false;

            // If the label matches the current choice, the current map is kept as it is.
            if (ColorMap.Dictionary[_selectedColorMapIndex].Item1 != selectedValue)
            {
                //Reset to default coloring
                _selectedColorMapIndex = ColorMapChoices.LimitsBreached;

                //search for matching dict value
                foreach (var keyVal in ColorMap.Dictionary)
                {
                    if (keyVal.Value.Item1 == selectedValue)
                    {
                        _selectedColorMapIndex = keyVal.Key;
                    }
                }
            }

            if (_selectedColorMapIndex != ColorMapChoices.LimitsBreached)
            {
                ShowColorMap = true;
                // The range must be set before the refresh, because DetermineLineColor reads
                // MinColorMapValue and MaxColorMapValue.
                SetColorMapExtrema();
                ColorMapLegend = _colorMapChoices[_selectedColorMapIndex].Item1 + "\n" + _colorMapChoices[_selectedColorMapIndex].Item2;
            }
            else
            {
                // LimitsBreached hides the colour-map legend, and lines are coloured by breaches
                // instead.
                ShowColorMap = false;
            }

            RefreshView();

            // RefreshView is not awaited, so the control is re-enabled once the redraw has
            // started, not when it ends.
            ColorChangeEnabled = true;
        }

        /// <summary>
        /// Returns the breach colour when any visible limit is exceeded by this sample for the
        /// selected head. The per-limit fields stay true once set and are cleared only by
        /// ClearLimitBreachedTexts when new data arrives, so they summarise the whole recording.
        /// The colour, however, depends only on the matching *Visible toggle.
        /// </summary>
        private Color DetermineLimitBreached(Color pathColor, DataTuple data)
        {
            bool breached = false;

            // Scanner limits are checked once a field is set, stage limits once a configuration
            // has been loaded.
            if (_model.ScannerLimitsValid)
            {
                // Positions are tested with InRange and a tolerance argument of 0.001, dynamics
                // with IsAbsAbove and a factor of 1.05. Their exact rules are in ExtensionMethods.
                if (!TrajectoryViewer.Model.ExtensionMethods.InRange(data.Scanner[HeadNumber].X.Position, _xAxisScannerMin, _xAxisScannerMax, 0.001))
                {
                    // The flag is recorded even when this limit is hidden, so the breach list
                    // still reports it. Only the line colour honours the visibility toggle.
                    _positionScannerXBreached = true;
                    breached |= PositionScannerXBreachedVisible;
                }

                if (!TrajectoryViewer.Model.ExtensionMethods.InRange(data.Scanner[HeadNumber].Y.Position, _yAxisScannerMin, _yAxisScannerMax, 0.001))
                {
                    _positionScannerYBreached = true;
                    breached |= PositionScannerYBreachedVisible;
                }

                // Scanner X and Y share one velocity maximum, and likewise one acceleration and
                // one jerk maximum.
                if (TrajectoryViewer.Model.ExtensionMethods.IsAbsAbove(data.Scanner[HeadNumber].X.Velocity, _maxScannerVelocity, 1.05))
                {
                    _velocityScannerXBreached = true;
                    breached |= VelocityScannerXBreachedVisible;
                }

                if (TrajectoryViewer.Model.ExtensionMethods.IsAbsAbove(data.Scanner[HeadNumber].Y.Velocity, _maxScannerVelocity, 1.05))
                {
                    _velocityScannerYBreached = true;
                    breached |= VelocityScannerYBreachedVisible;
                }

                if (TrajectoryViewer.Model.ExtensionMethods.IsAbsAbove(data.Scanner[HeadNumber].X.Acceleration, _maxScannerAcceleration, 1.05))
                {
                    _accelerationScannerXBreached = true;
                    breached |= AccelerationScannerXBreachedVisible;
                }

                if (TrajectoryViewer.Model.ExtensionMethods.IsAbsAbove(data.Scanner[HeadNumber].Y.Acceleration, _maxScannerAcceleration, 1.05))
                {
                    _accelerationScannerYBreached = true;
                    breached |= AccelerationScannerYBreachedVisible;
                }

                if (TrajectoryViewer.Model.ExtensionMethods.IsAbsAbove(data.Scanner[HeadNumber].X.Jerk, _maxScannerJerk, 1.05))
                {
                    _jerkScannerXBreached = true;
                    breached |= JerkScannerXBreachedVisible;
                }

                if (TrajectoryViewer.Model.ExtensionMethods.IsAbsAbove(data.Scanner[HeadNumber].Y.Jerk, _maxScannerJerk, 1.05))
                {
                    _jerkScannerYBreached = true;
                    breached |= JerkScannerYBreachedVisible;
                }
            }

            if (XmlLoaded)
            {
                // Stage checks read the single stage sample rather than a per-head entry.
                if (!TrajectoryViewer.Model.ExtensionMethods.InRange(data.Stage.X.Position, _xAxisStageMin, _xAxisStageMax, 0.001))
                {
                    _positionStageXBreached = true;
                    breached |= PositionStageXBreachedVisible;
                }

                if (!TrajectoryViewer.Model.ExtensionMethods.InRange(data.Stage.Y.Position, _yAxisStageMin, _yAxisStageMax, 0.001))
                {
                    _positionStageYBreached = true;
                    breached |= PositionStageYBreachedVisible;
                }

                if (TrajectoryViewer.Model.ExtensionMethods.IsAbsAbove(data.Stage.X.Velocity, _maxStageVelocity, 1.05))
                {
                    _velocityStageXBreached = true;
                    breached |= VelocityStageXBreachedVisible;
                }

                if (TrajectoryViewer.Model.ExtensionMethods.IsAbsAbove(data.Stage.Y.Velocity, _maxStageVelocity, 1.05))
                {
                    _velocityStageYBreached = true;
                    breached |= VelocityStageYBreachedVisible;
                }

                if (TrajectoryViewer.Model.ExtensionMethods.IsAbsAbove(data.Stage.X.Acceleration, _maxStageAcceleration, 1.05))
                {
                    _accelerationStageXBreached = true;
                    breached |= AccelerationStageXBreachedVisible;
                }

                if (TrajectoryViewer.Model.ExtensionMethods.IsAbsAbove(data.Stage.Y.Acceleration, _maxStageAcceleration, 1.05))
                {
                    _accelerationStageYBreached = true;
                    breached |= AccelerationStageYBreachedVisible;
                }

                if (TrajectoryViewer.Model.ExtensionMethods.IsAbsAbove(data.Stage.X.Jerk, _maxStageJerk, 1.05))
                {
                    _jerkStageXBreached = true;
                    breached |= JerkStageXBreachedVisible;
                }

                if (TrajectoryViewer.Model.ExtensionMethods.IsAbsAbove(data.Stage.Y.Jerk, _maxStageJerk, 1.05))
                {
                    _jerkStageYBreached = true;
                    breached |= JerkStageYBreachedVisible;
                }
            }

            // When nothing visible was breached the path colour is kept, so hidden breaches leave
            // the line unchanged.
            if (!breached)
            {
                return pathColor;
            }

            return LimitBreach();

        }

        private Color LimitBreach()
        {
            // Orange matches the limit lines drawn by GenerateLimitAnnotation.
            return Colors.Orange;
        }

        private Color JumpVisualized()
        {
            // Grey marks jump transitions and their legend entry.
            return Colors.Gray;
        }

        private Color ColorMapViolation()
        {
            // Black marks out-of-range colour-map values and their legend entry.
            return Colors.Black;
        }

        /// <summary>
        /// X comes from the chosen time/X source and Y from slot i of DataXYZTypeChosenList. The
        /// spot-distance switch applies only to the laser parameter slots.
        /// </summary>
        private Point AddPoint(DataTuple data, int i, bool spotdistance)
        {
            return new Point(data.QueryX(DataTypeChosen, DataTimeOrXTypeChosen, DataDynamicsTypeChosen, HeadNumber),
                data.QueryY(DataTypeChosen, DataXYZTypeChosenList[i], DataDynamicsTypeChosen, HeadNumber, spotdistance));
        }

        private void Model_LoadClickCanceled(Object sender, EventArgs e)
        {
        }

        private void Model_ProgressFileChanged(object sender, TrajectoryViewer.Model.ProgressChangedEventArgs e)
        {
            // Model progress events set the bound percentages directly.
            PercentCompletedFile = e.PercentCompleted;
        }

        private void Model_ProgressLoadChanged(object sender, TrajectoryViewer.Model.ProgressChangedEventArgs e)
        {
            PercentCompletedLoad = e.PercentCompleted;
        }

        /// <summary>
        /// Displayed as "&lt;step&gt;: &lt;read&gt; / &lt;total&gt;".
        /// </summary>
        private void Model_EstimatedTimeRemainingChanged(object sender, ProgressChangedEventArgsEx e)
        {
            EstimatedTimeRemainingTxt = e.Progress.StepName + ": " + e.Progress.DataRead.ToString() + " / " + e.Progress.DataTotal.ToString();
        }

        /// <summary>
        /// Previews each file through the model. Files that do not preview as valid are left out of
        /// the result. Each config carries the report flag set by -t/--report.
        /// </summary>
        public List<ConfigInfoStruct> PreviewFiles(IEnumerable<String> filenames)
        {
            List<ConfigInfoStruct> Filelist = new List<ConfigInfoStruct>();
            foreach (string filename in filenames)
            {
                // Each file is previewed by the model synchronously.
                ConfigInfoStruct configInfo = _model.PreviewFile(filename);
                configInfo.CreateReport = _saveReport;
                if (configInfo.IsValid)
                {
                    Filelist.Add(configInfo);
                }
            }

            // Marks loading as finished, although nothing has been opened yet.
            LoadHasFinished = true;

            return Filelist;
        }

        /// <summary>
        /// Loads or appends the configs through the model. Afterwards, whatever the outcome, the
        /// load and append buttons, the option texts and ValidDataLoaded are set from the model's
        /// state.
        /// </summary>
        public async Task OpenFile(IEnumerable<ConfigInfoStruct> files, bool append)
        {
            // Progress starts from zero for each open.
            ResetPercentCompleted();
            LoadHasFinished = false;
            LoadInProgress = true;

            // A null or empty list skips the model call; the UI state below is still updated.
            if (files != null && files.Count() > 0)
            {
                // Cleared so that a previous cancel does not count against this load.
                FileReadCancel = false;
                try
                {
                    await _model.OpenFiles(files, append);
                }
                // another process is using the file
                catch (IOException e)
                {
                    // An IOException is reported as the file being held open elsewhere. The model
                    // data is not reset in this case.
                    OnError("File currently open in another application", Level.Error);
                }
                // unhandled error
                catch (Exception e)
                {
                    // Clear Data
                    if (FileReadCancel)
                    {
                        // Any other failure clears the model data and the head list. A user cancel
                        // gets no message; otherwise the model's own error is reported if it has
                        // one.
                        _model.ResetData();
                        SetHeadNumberListViewItems(1);
                    }
                    else
                    {
                        _model.ResetData();
                        SetHeadNumberListViewItems(1);
                        string message;
                        Level level;
                        // Get Errors from the Model
                        if (_model.GetError(out message, out level))
                        {
                            OnError(message, level);
                        }
                        else
                        {
                            // Generic Error
                            OnError("Error while opening file.", Level.Error);
                        }
                    }
                }
            }

            // This reflects the model's state even after a failure or cancel, so the UI never
            // keeps data that the model has dropped.
            ValidDataLoaded = _model.DataLoaded;

            // The option texts describe the settings in force for this load.
            SetFileLoadOptionsText();
            SetDataReductionOptionsText();

            AppendClickEnabled = ValidDataLoaded;
            LoadClickEnabled = true;

            LoadHasFinished = true;
            LoadInProgress = false;
        }

        private void ResetPercentCompleted()
        {
            PercentCompletedFile = 0.0;
            PercentCompletedLoad = 0.0;
        }

        /// <summary>
        /// Cancels the model's load and both plotting sources, then creates fresh sources so that
        /// later refreshes have a token that is not cancelled.
        /// </summary>
        internal void Cancel_Click()
        {
            try
            {
                // The model is cancelled first, then the plotting sources.
                _model.Cancel_Click();

                if (_ctsDisplayData != null)
                {
                    _ctsDisplayData.Cancel();
                }
                _ctsDisplayData = new CancellationTokenSource();

                if (_ctsDataChanged != null)
                {
                    _ctsDataChanged.Cancel();
                }
                _ctsDataChanged = new CancellationTokenSource();
            }
            catch (OperationCanceledException)
            {
                Console.WriteLine("DisplayData cancelled async operation");
            }
        }

        /// <summary>
        /// Redraws after a display option changes. Isometric scaling only applies to the 2D
        /// position view.
        /// </summary>
        internal void DisplayData()
        {
            ViewportManager.Isometric = this.Options.View == ViewType.Position2D && Isometric;
            IsometricEnabled = this.Options.View == ViewType.Position2D;

            try
            {
                ResetPercentCompleted();

                // The old source is cancelled here but replaced only by Cancel_Click.
                if (_ctsDisplayData != null)
                {
                    _ctsDisplayData.Cancel();
                }

                // The range is refreshed before drawing because DetermineLineColor reads it.
                SetColorMapExtrema();
                // Not awaited, so DisplayData returns while the series are still being built.
                RefreshView();
            }
            catch (OperationCanceledException)
            {
                Console.WriteLine("DisplayData cancelled async operation");
            }
        }

        /// <summary>
        /// The colour-map range is taken from the loaded extrema for the selected map. Before any
        /// extrema exist the previous range is kept.
        /// </summary>
        private void SetColorMapExtrema()
        {
            if (_extrema.MinColorMapValue.Count > 0)
            {
                MinColorMapValue = _extrema.MinColorMapValue[_selectedColorMapIndex];
                MaxColorMapValue = _extrema.MaxColorMapValue[_selectedColorMapIndex];
            }
        }

        /// <summary>
        /// Awaited version of a refresh, used where later steps (such as ZoomOut) need the series
        /// to exist.
        /// </summary>
        internal async Task ChangeData()
        {
            ViewportManager.Isometric = this.Options.View == ViewType.Position2D && Isometric;
            IsometricEnabled = this.Options.View == ViewType.Position2D;

            await RefreshView();
            // Forces a redraw once all series are in place.
            if (SciChartSurface != null)
            {
                SciChartSurface.InvalidateElement();
            }
        }

        /// <summary>
        /// This uses the parent surface of the first series and the pixel size of axis 0. It does
        /// nothing when no series exist, and both ranges stay 0..0 when the axes have no data
        /// range.
        /// </summary>
        internal void ZoomOutIsometric()
        {
            if (RenderableSeries != null && RenderableSeries.Count() > 0)
            {
                // The surface is found through the first series, so it is the surface that draws
                // that series.
                var surface = RenderableSeries.ElementAt(0).DataSeries.ParentSurface;

                // Sizes in device-independent pixels of the first X and Y axes.
                var width = surface.XAxes[0].ActualWidth;
                var height = surface.YAxes[0].ActualHeight;
                double xMin = 0.0;
                double xMax = 0.0;
                double yMin = 0.0;
                double yMax = 0.0;

                if (surface.XAxes[0].DataRange != null)
                {
                    xMin = (double)surface.XAxes[0].DataRange.Min;
                    xMax = (double)surface.XAxes[0].DataRange.Max;
                }
                if (surface.YAxes[0].DataRange != null)
                {
                    yMin = (double)surface.YAxes[0].DataRange.Min;
                    yMax = (double)surface.YAxes[0].DataRange.Max;
                }

                var xDif = xMax - xMin;
                var yDif = yMax - yMin;

                // A zero span (a single point or a flat line) is replaced by 1 so that the ratios
                // below never divide by zero.
                if (xDif == 0)
                {
                    xDif = 1;
                }

                if (yDif == 0)
                {
                    yDif = 1;
                }

                // The zoom is widened along one axis so that both axes show the same data units
                // per pixel, plus a 2 % margin. For example, with 800x400 px and both spans 10:
                // xFactor = max(2·1, 1)·1.02 = 2.04 and yFactor = max(0.5, 1)·1.02 = 1.02, so X
                // shows 20.4 units and Y shows 10.2.
                double xFactor = (Math.Max(width / (height) * yDif / xDif, 1)) * 1.02;
                double yFactor = (Math.Max(height / (width) * xDif / yDif, 1)) * 1.02;
                // The centre of the data stays fixed while the spans grow.
                var center_x = (xMax + xMin) / 2;
                var center_y = (yMax + yMin) / 2;



                // Each bound is scaled about the centre. For example, 0..10 with factor 2.04 gives
                // -5.2..15.2.
                DoubleRange newRangeX = new DoubleRange((xMin - (center_x)) * xFactor + (center_x), (xMax - (center_x)) * xFactor + (center_x));
                DoubleRange newRangeY = new DoubleRange((yMin - (center_y)) * yFactor + (center_y), (yMax - (center_y)) * yFactor + (center_y));

                // A zero duration applies the range at once.
                surface.XAxes[0].AnimateVisibleRangeTo(newRangeX, TimeSpan.FromMilliseconds(0), null);
                surface.YAxes[0].AnimateVisibleRangeTo(newRangeY, TimeSpan.FromMilliseconds(0), null);
            }
        }

        /// <summary>
        /// Waits up to 2 s on a worker thread for the first series to be attached to a chart
        /// surface, then zooms to the data on the UI thread. If no surface appears in time, the
        /// zoom is skipped.
        /// </summary>
        internal async Task ZoomOut()
        {
            SciChartSurface.ChartModifier.ResetInertia();
            SciChart.Charting.Visuals.ISciChartSurface parentSurface = null;
            Task delay = Task.Delay(2000);
            // The worker polls repeatedly until a surface appears or the 2 s delay completes.
            // parentSurface is written by the worker and read after the await.
            Task task = Task.Run(() =>
            {
                while (parentSurface == null && !delay.IsCompleted)
                {
                    if (RenderableSeries.Count() > 0)
                    {
                        parentSurface = RenderableSeries.ElementAt(0).DataSeries.ParentSurface;
                    }
                }
            });

            // The zoom needs both conditions: the polling task finished first, and it found a
            // surface.
            if (await Task.WhenAny(task, delay) == task && parentSurface != null)
            {
                // Axis ranges belong to the chart's UI thread, so the zoom is marshalled through
                // the dispatcher.
                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                {
                    if (Isometric && this.Options.View == ViewType.Position2D)
                    {
                        // The isometric zoom needs both the option and the 2D view, and it keeps
                        // the same units per pixel on both axes.
                        ZoomOutIsometric();
                    }
                    else
                    {
                        // For all other views, the chart's own zoom-to-extents fits every series.
                        SciChartSurface.AnimateZoomExtents(TimeSpan.FromMilliseconds(0));
                    }
                }));
            }
        }

        internal async Task Refresh()
        {
            // Only invalidates the surface so that the chart redraws; callers do not need to await
            // it.
            if (SciChartSurface != null)
            {
                SciChartSurface.InvalidateElement();
            }
        }

        public void OnPropertyChanged(string propertyChanged)
        {
            // Public, so outside code can announce names too. The setters here route through it.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyChanged));
        }

        public Func<SeriesInfo, object> TooltipDataContext
        {
            get
            {
                // A new delegate is returned on each read of the property.
                return new Func<SeriesInfo, object>(seriesInfo =>
                {
                    var vm = new TooltipViewModel();

                    // Data.Count bounds the index because the data-series index is used directly
                    // as an index into Data. This only works because CreatePolygonTask appends
                    // exactly one point per Data element, including the NaN points for gaps and
                    // hidden jumps. If points are ever skipped rather than appended as NaN, the
                    // tooltip will show values from the wrong sample.
                    int index = seriesInfo.DataSeriesIndex;
                    if (index >= Data.Count || index < 0)
                    {
                        return vm;
                    }
                    try
                    {
                        double position_x = 0;
                        double position_y = 0;
                        double position_z = 0;
                        double sqrtxy = 0;
                        String xpos = "";
                        String ypos = "";
                        String zpos = "";

                        DataTuple data = Data[index];
                        double time = data.Time;

                        double laserControl1 = 0;
                        double laserControl2 = 0;
                        // Index 4 is spot distance. That value comes from the sample itself, not
                        // from the laser control channels.
                        if (LaserControlParameter1SelectedIndex == 4)
                        {
                            laserControl1 = data.SpotDistance;
                        }
                        else
                        {
                            laserControl1 = data.LaserData.LaserCntlParam1;
                        }

                        if (LaserControlParameter2SelectedIndex == 4)
                        {
                            laserControl2 = data.SpotDistance;
                        }
                        else
                        {
                            laserControl2 = data.LaserData.LaserCntlParam2;
                        }

                        // x, y and z share the view's Y unit. For example, Velocity gives "vx
                        // [m/s] : ".
                        xpos = _symbol[this.Options.View] + _legendX + " [" + _unitAxisY[this.Options.View] + "]" + " : ";
                        ypos = _symbol[this.Options.View] + _legendY + " [" + _unitAxisY[this.Options.View] + "]" + " : ";

                        if (ZAxis == ZAxisType.Scanner)
                        {
                            zpos = _symbol[this.Options.View] + _legendZScanner + " [" + _unitAxisY[this.Options.View] + "]" + " : ";
                        }

                        if (ZAxis == ZAxisType.Stage)
                        {
                            zpos = _symbol[this.Options.View] + _legendZStage + " [" + _unitAxisY[this.Options.View] + "]" + " : ";
                        }

                        // Values are queried for the chosen device and dynamics, whatever the
                        // bottom axis shows.
                        position_x = data.QueryY(DataTypeChosen, DataXYZType.X, DataDynamicsTypeChosen, HeadNumber, false);
                        position_y = data.QueryY(DataTypeChosen, DataXYZType.Y, DataDynamicsTypeChosen, HeadNumber, false);
                        if (ZAxis == ZAxisType.Scanner)
                        {
                            position_z = data.QueryY(DataTypeChosen, DataXYZType.Z, DataDynamicsTypeChosen, HeadNumber, false);
                        }

                        // The path velocity line is the xy velocity magnitude, whatever the view.
                        sqrtxy = data.QueryY(DataTypeChosen, DataXYZType.SqrtX2Y2, DataDynamicsType.Velocity, HeadNumber, false);

                        // Time is shown with nine decimals and positions with six.
                        string tooltipText = _trackerTimeText + time.ToString("N9") + Environment.NewLine +
                            xpos + position_x.ToString("F6") + Environment.NewLine + ypos + position_y.ToString("F6") + Environment.NewLine;

                        if (ZAxis != ZAxisType.None)
                        {
                            tooltipText += zpos + position_z.ToString("F6") + Environment.NewLine;
                        }

                        if (Tracker.PathVelocity)
                        {
                            tooltipText += _trackerVelocityText + sqrtxy.ToString("N6") + Environment.NewLine;
                        }

                        if (Tracker.LaserControlParameter1)
                        {
                            tooltipText += _laserControlParameterUnits[LaserControlParameter1SelectedIndex] + " : " + laserControl1.ToString("N6") + Environment.NewLine;
                        }

                        if (Tracker.LaserControlParameter2)
                        {
                            tooltipText += _laserControlParameterUnits[LaserControlParameter2SelectedIndex] + " : " + laserControl2.ToString("N6") + Environment.NewLine;
                        }

                        // Index and SubIndex are joined with a dot, followed by Fake in brackets.
                        tooltipText += "Index: " + data.Index.ToString() + "." + data.SubIndex.ToString() + " (" + data.Fake.ToString() + ")" + Environment.NewLine;

                        // The file line appears only when there are several configs and FileIndex
                        // lies inside the list.
                        if (_model.ConfigInfoList.Count > 1 && data.FileIndex < _model.ConfigInfoList.Count)
                        {
                            tooltipText += "File: " + _model.ConfigInfoList[data.FileIndex].ShortFileName + Environment.NewLine;
                        }

                        if (Tracker.LaserOn)
                        {
                            tooltipText += _trackerLaserOnText + data.LaserData.LaserToggle.ToString() + Environment.NewLine;
                        }

                        if (Tracker.JobFunction)
                        {
                            tooltipText += _trackerJobFunctionText + data.JobFunction.ToString();
                        }


                        vm.Text = tooltipText;
                        vm.Fill = System.Windows.Media.Brushes.White;
                        vm.Stroke = Colors.SteelBlue;
                    }
                    catch (Exception e)
                    {
                        string msg = e.Message;
                    }

                    return vm;
                });
            }
        }

        /// <summary>
        /// Pretty-prints the XML for export. Text that does not parse as XML is returned unchanged.
        /// </summary>
        internal string FormatXml(string xml)
        {
            try
            {
                XDocument doc = XDocument.Parse(xml);
                // XDocument.ToString indents the elements and leaves out the XML declaration.
                return doc.ToString();
            }
            catch (Exception)
            {
                return xml;
            }
        }

        /// <summary>
        /// Writes the XML config of every loaded file into the chosen folder. Cancelling the folder
        /// dialog writes nothing.
        /// </summary>
        internal void ExportHeaders()
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();

            // The dialog picks a folder, not a file.
            dialog.IsFolderPicker = true;
            dialog.Multiselect = false;

            CommonFileDialogResult result = dialog.ShowDialog();

            string output = "";

            if (result == CommonFileDialogResult.Cancel || result == CommonFileDialogResult.None)
            {
                return;
            }

            // An empty name leaves output empty, so the files are written relative to the current
            // directory.
            if (dialog.FileName.Length > 0)
            {
                output = dialog.FileName + "\\";
            }

            string message = "The following configuration file(s) were exported . . .\n\n";

            // One file is written per loaded config.
            for (int i = 0; i < _model.ConfigInfoList.Count; i++)
            {
                // Example: "run1.txt" becomes "<folder>\run1_config.xml".
                string filename = output + Path.GetFileNameWithoutExtension(_model.ConfigInfoList[i].FileName) + "_config.xml";
                // StreamWriter(string) overwrites an existing file of the same name.
                using (StreamWriter outputFile = new StreamWriter(filename))
                {
                    // Each XmlString is pretty-printed if it parses, or written unchanged if it
                    // does not.
                    outputFile.Write(FormatXml(_model.ConfigInfoList[i].XmlString));
                }

                message += filename + "\n";
            }

            string caption = "Configuration Files Exported";
            MessageBoxButton buttons = MessageBoxButton.OK;
            MessageBoxImage icon = MessageBoxImage.Information;

            System.Windows.MessageBox.Show(message, caption, buttons, icon);
        }

        /// <summary>
        /// Saves the chart surface to an image file chosen by the user. The result or the error
        /// text is shown in a message box.
        /// </summary>
        internal void ExportImage()
        {
            string output = "";

            CommonSaveFileDialog dialog = new CommonSaveFileDialog();

            // Filter order matters: index 1 is bmp, 2 is jpg and 3 is png.
            dialog.Filters.Add(new CommonFileDialogFilter("bmp", ".bmp"));
            dialog.Filters.Add(new CommonFileDialogFilter("jpg", ".jpg"));
            dialog.Filters.Add(new CommonFileDialogFilter("png", ".png"));

            CommonFileDialogResult result = dialog.ShowDialog();

            if (result == CommonFileDialogResult.Cancel || result == CommonFileDialogResult.None)
            {
                return;
            }

            if (dialog.FileName.Length > 0)
            {
                output = dialog.FileName;
            }
            else
            {
                output = "Export";
            }

            // SelectedFileTypeIndex counts filters from 1, hence the -1.
            string extension = "." + dialog.Filters[dialog.SelectedFileTypeIndex - 1].Extensions[0];

            // The extension is appended unless the name already ends with it. For example, "chart"
            // with the png filter becomes "chart.png".
            if (output.LastIndexOf(extension) != (output.Length - extension.Length))
            {
                output += extension;
            }

            string message = "";
            try
            {
                bool includeLegends = false;
                // Anything other than bmp or jpg is exported as png.
                SciChart.Core.ExportType exportType = extension == ".bmp" ? SciChart.Core.ExportType.Bmp : extension == ".jpg" ? SciChart.Core.ExportType.Jpeg : SciChart.Core.ExportType.Png;
                SciChartSurface.ExportToFile(output, exportType, includeLegends);
                
                message = "Fille image exported as \n" + output + "\n";
            }
            catch (Exception e)
            {
                message = "File failed to export: " + e.Message;
            }

            string caption = "Exporting Image";
            MessageBoxButton buttons = MessageBoxButton.OK;
            MessageBoxImage icon = MessageBoxImage.Information;

            System.Windows.MessageBox.Show(message, caption, buttons, icon);
        }

        private void SetFileLoadOptionsText()
        {
            string temp = "";

            temp += "File Load Options: ";

            // Showing both offsets gives the combined text, and showing neither gives " None".
            if (ShowLaserSwitchOffset &&
                ShowLaserPreTrigger)
            {
                temp += "Laser Switch Offset & Pre-Trigger Offset Shown";
            }
            else if (ShowLaserSwitchOffset)
            {
                temp += "Laser Switch Offset Shown";
            }
            else if (ShowLaserPreTrigger)
            {
                temp += "Pre-Trigger Offset Shown";
            }
            else
            {
                temp += " None";
            }

            FileLoadOptionsText = temp;
        }

        /// <summary>
        /// Builds the summary line, for example "Read only each 50th (possible inaccurate limits)".
        /// </summary>
        private void SetDataReductionOptionsText()
        {
            string temp = "";

            temp += "Data Reduction Options: ";

            if (DataReductionMode == DataReductionMode.NthLine)
            {
                temp += "Read only each ";
                temp += NthLine.ToString();
                temp += NthModifier;

                if (AccurateLimitsChecked)
                {
                    temp += " (accurate limits)";
                }
                else
                {
                    temp += " (possible inaccurate limits)";
                }
            }
            else if (DataReductionMode == DataReductionMode.DouglasPeucker)
            {
                temp += "Douglas Pecker (" + ReductionTolerance.ToString() + "mm )";
            }
            else
            {
                temp += "None";
            }

            DataReductionOptionsText = temp;
        }

        private void OnError(string message, Level level)
        {
            // Raises ErrorOccured synchronously on the calling thread.
            ErrorOccured?.Invoke(this, new ErrorOccuredEventArgs(message, level));
        }

        private void OnError(List<Tuple<string, Level, string>> errors)
        {
            string text = "";

            string errorText = "";
            foreach (Tuple<string, Level, string> error in errors)
            {
                if (error.Item2 == Level.Error)
                {
                    errorText += error.Item1 + " => " + error.Item3 + "\n";
                    errorText += "----------\n";
                }
            }

            if (errorText.Length > 0)
            {
                text += "\nERRORS\n";
                text += errorText;
            }

            string warningText = "";
            foreach (Tuple<string, Level, string> error in errors)
            {
                if (error.Item2 == Level.Warning)
                {
                    warningText += error.Item1 + " => " + error.Item3 + "\n";
                    warningText += "----------\n";
                }
            }

            if (warningText.Length > 0)
            {
                text += "\nWARNINGS\n";
                text += warningText;
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fills slots 0..2 from the axis check boxes. Absolute overrides slot 0 with the xy
        /// magnitude, even when X is also checked.
        /// </summary>
        private void SetDynamicDataTypes(DataDynamicsType dynamics)
        {
            if (AxisType_X_Checked || AxisType_All_Checked)
            {
                DataXYZTypeChosenList[0] = DataXYZType.X;
            } 
            else
            {
                DataXYZTypeChosenList[0] = DataXYZType.NoData;
            }
            
            if (AxisType_Abs_Checked)
            {
                DataXYZTypeChosenList[0] = DataXYZType.SqrtX2Y2;
            }
            
            if (AxisType_Y_Checked || AxisType_All_Checked)
            {
                DataXYZTypeChosenList[1] = DataXYZType.Y;
            } 
            else
            {
                DataXYZTypeChosenList[1] = DataXYZType.NoData;
            }
            
            if (AxisType_Z_Checked || AxisType_All_Checked)
            {
                DataXYZTypeChosenList[2] = DataXYZType.Z;
            } 
            else
            {
                DataXYZTypeChosenList[2] = DataXYZType.NoData;
            }
            
            DataDynamicsTypeChosen = dynamics;
            // These views are plotted over time.
            DataTimeOrXTypeChosen = DataTimeOrXType.Time;
        }

        /// <summary>
        /// Sets the view, the data slots and the radio states. For Position the axis is then reset
        /// to All; for Velocity, Acceleration and Jerk it is reset to Absolute. SetViewType
        /// therefore also changes the axis selection.
        /// </summary>
        public void SetViewType(ViewType view)
        {
            if (view == ViewType.Position)
            {
                this.Options.View = ViewType.Position;

                // The slots are first filled from the axis check boxes; SetAxisType(All) below
                // then overrides them.
                SetDynamicDataTypes(DataDynamicsType.Position);

                LaserControlParameter1Enabled = true;
                LaserControlParameter2Enabled = true;

                ChannelType_Enabled = true;
                AxisType_Enabled = true;

                DataType_Position_Checked = true;
                DataType_Position2D_Checked = false;
                DataType_Velocity_Checked = false;
                DataType_Acceleration_Checked = false;
                DataType_Jerk_Checked = false;
                DataType_None_Checked = false;

                SetAxisType(AxisType.All);
            }
            else if (view == ViewType.Position2D)
            {
                this.Options.View = ViewType.Position2D;

                // In 2D the laser parameters and the axis and channel choices are disabled.
                LaserControlParameter1Enabled = false;
                LaserControlParameter2Enabled = false;

                ChannelType_Enabled = false;
                AxisType_Enabled = false;

                DataDynamicsTypeChosen = DataDynamicsType.Position;
                DataTimeOrXTypeChosen = DataTimeOrXType.X;

                // In the 2D view the X axis shows x position and slot 0 plots y. The remaining
                // slots are cleared, so laser parameters and Z are not drawn.
                DataXYZTypeChosenList[0] = DataXYZType.Y;
                DataXYZTypeChosenList[1] = DataXYZType.None;
                DataXYZTypeChosenList[2] = DataXYZType.None;
                DataXYZTypeChosenList[3] = DataXYZType.None;
                DataXYZTypeChosenList[4] = DataXYZType.None;

                DataType_Position_Checked = false;
                DataType_Position2D_Checked = true;
                DataType_Velocity_Checked = false;
                DataType_Acceleration_Checked = false;
                DataType_Jerk_Checked = false;
                DataType_None_Checked = false;
            }
            else if (view == ViewType.Velocity)
            {
                this.Options.View = ViewType.Velocity;

                LaserControlParameter1Enabled = true;
                LaserControlParameter2Enabled = true;

                ChannelType_Enabled = true;
                AxisType_Enabled = true;

                SetDynamicDataTypes(DataDynamicsType.Velocity);

                DataType_Position_Checked = false;
                DataType_Position2D_Checked = false;
                DataType_Velocity_Checked = true;
                DataType_Acceleration_Checked = false;
                DataType_Jerk_Checked = false;
                DataType_None_Checked = false;

                // Velocity, acceleration and jerk start with the magnitude curve.
                SetAxisType(AxisType.Absolute);
            }
            else if (view == ViewType.Acceleration)
            {
                this.Options.View = ViewType.Acceleration;

                LaserControlParameter1Enabled = true;
                LaserControlParameter2Enabled = true;

                ChannelType_Enabled = true;
                AxisType_Enabled = true;
                
                SetDynamicDataTypes(DataDynamicsType.Acceleration);

                DataType_Position_Checked = false;
                DataType_Position2D_Checked = false;
                DataType_Velocity_Checked = false;
                DataType_Acceleration_Checked = true;
                DataType_Jerk_Checked = false;
                DataType_None_Checked = false;

                SetAxisType(AxisType.Absolute);
            }
            else if (view == ViewType.Jerk)
            {
                this.Options.View = ViewType.Jerk;

                LaserControlParameter1Enabled = true;
                LaserControlParameter2Enabled = true;

                ChannelType_Enabled = true;
                AxisType_Enabled = true;

                SetDynamicDataTypes(DataDynamicsType.Jerk);

                DataType_Position_Checked = false;
                DataType_Position2D_Checked = false;
                DataType_Velocity_Checked = false;
                DataType_Acceleration_Checked = false;
                DataType_Jerk_Checked = true;
                DataType_None_Checked = false;

                SetAxisType(AxisType.Absolute);
            }
            else if (view == ViewType.None)
            {
                this.Options.View = ViewType.None;

                LaserControlParameter1Enabled = true;
                LaserControlParameter2Enabled = true;

                ChannelType_Enabled = true;
                AxisType_Enabled = true;

                // None clears slots 0 to 2 and leaves slots 3 and 4 as they were.
                DataXYZTypeChosenList[0] = DataXYZType.None;
                DataXYZTypeChosenList[1] = DataXYZType.None;
                DataXYZTypeChosenList[2] = DataXYZType.None;
                DataTimeOrXTypeChosen = DataTimeOrXType.Time;

                DataType_Position_Checked = false;
                DataType_Position2D_Checked = false;
                DataType_Velocity_Checked = false;
                DataType_Acceleration_Checked = false;
                DataType_Jerk_Checked = false;
                DataType_None_Checked = true;
            }
        }

        /// <summary>
        /// Sets the axis selection and the slots it controls. For ViewType.None the chosen slot
        /// gets NoData, so it still yields an empty series rather than being skipped.
        /// </summary>
        public void SetAxisType(AxisType axis)
        {
            if (axis == AxisType.X)
            {
                this.Options.Axis = AxisType.X;

                AxisType_X_Checked = true;
                AxisType_Y_Checked = false;
                AxisType_Z_Checked = false;
                AxisType_All_Checked = false;
                AxisType_Abs_Checked = false;

                DataTimeOrXTypeChosen = DataTimeOrXType.Time;

                // X uses only slot 0.
                DataXYZTypeChosenList[0] = (this.Options.View == ViewType.None ? DataXYZType.NoData : DataXYZType.X);
                DataXYZTypeChosenList[1] = DataXYZType.None;
                DataXYZTypeChosenList[2] = DataXYZType.None;
            }
            else if (axis == AxisType.Y)
            {
                this.Options.Axis = AxisType.Y;

                AxisType_X_Checked = false;
                AxisType_Y_Checked = true;
                AxisType_Z_Checked = false;
                AxisType_All_Checked = false;
                AxisType_Abs_Checked = false;

               
                DataTimeOrXTypeChosen = DataTimeOrXType.Time;

                DataXYZTypeChosenList[0] = DataXYZType.None;
                DataXYZTypeChosenList[1] = (this.Options.View == ViewType.None ? DataXYZType.NoData : DataXYZType.Y);
                DataXYZTypeChosenList[2] = DataXYZType.None;

                
            }
            else if (axis == AxisType.Z)
            {
                this.Options.Axis = AxisType.Z;

                AxisType_X_Checked = false;
                AxisType_Y_Checked = false;
                AxisType_Z_Checked = true;
                AxisType_All_Checked = false;
                AxisType_Abs_Checked = false;

                DataTimeOrXTypeChosen = DataTimeOrXType.Time;

                DataXYZTypeChosenList[0] = DataXYZType.None;
                DataXYZTypeChosenList[1] = DataXYZType.None;
                // Z fills only slot 2. RefreshView falls back to X when no Z data exists.
                DataXYZTypeChosenList[2] = (this.Options.View == ViewType.None ? DataXYZType.NoData : DataXYZType.Z);
            }
            else if (axis == AxisType.All)
            {
                this.Options.Axis = AxisType.All;

                AxisType_X_Checked = false;
                AxisType_Y_Checked = false;
                AxisType_Z_Checked = false;
                AxisType_All_Checked = true;
                AxisType_Abs_Checked = false;

                DataTimeOrXTypeChosen = DataTimeOrXType.Time;

                DataXYZTypeChosenList[0] = (this.Options.View == ViewType.None ? DataXYZType.NoData : DataXYZType.X);
                DataXYZTypeChosenList[1] = (this.Options.View == ViewType.None ? DataXYZType.NoData : DataXYZType.Y);
                // Without Z data, slot 2 keeps whatever value it had before.
                if (ZAxis != ZAxisType.None)
                {
                    DataXYZTypeChosenList[2] = (this.Options.View == ViewType.None ? DataXYZType.NoData : DataXYZType.Z);
                }
            }
            else if (axis == AxisType.Absolute)
            {
                this.Options.Axis = AxisType.Absolute;

                AxisType_X_Checked = false;
                AxisType_Y_Checked = false;
                AxisType_Z_Checked = false;
                AxisType_All_Checked = false;
                AxisType_Abs_Checked = true;

                DataTimeOrXTypeChosen = DataTimeOrXType.Time;

                DataXYZTypeChosenList[0] = (this.Options.View == ViewType.None ? DataXYZType.NoData : DataXYZType.SqrtX2Y2);
                // In Absolute mode only slot 0 carries data (the magnitude); slot 1, and slot 2
                // when Z exists, get NoData.
                DataXYZTypeChosenList[1] = (this.Options.View == ViewType.None ? DataXYZType.NoData : DataXYZType.NoData);

                if (ZAxis != ZAxisType.None)
                {
                    DataXYZTypeChosenList[2] = (this.Options.View == ViewType.None ? DataXYZType.NoData : DataXYZType.NoData);
                }
            }
        }

        /// <summary>
        /// Enables the device choices across all loaded configs, and the last config decides the
        /// default device. Scanner-only and stage-only files loaded together enable Combined. For
        /// example, [ScannerOnly, StageOnly] gives Combined.
        /// </summary>
        private void DetermineEnabledDeviceTypes()
        {
            DeviceTypeScannerEnabled = false;
            DeviceTypeStageEnabled = false;
            DeviceTypeCombinedEnabled = false;

            foreach (ConfigInfoStruct configInfo in GetConfigs())
            {
                if (configInfo.Mode == ConfigInfoStruct.OperationModeType.ScannerOnly)
                {
                    DeviceTypeScannerEnabled = true;
                    this.Options.Device = DeviceType.Scanner;
                    if (DeviceTypeStageEnabled)
                    {
                        DeviceTypeCombinedEnabled = true;
                        this.Options.Device = DeviceType.Combined;
                    }
                }
                else if (configInfo.Mode == ConfigInfoStruct.OperationModeType.StageOnly)
                {
                    DeviceTypeStageEnabled = true;
                    this.Options.Device = DeviceType.Stage;
                    if (DeviceTypeScannerEnabled)
                    {
                        DeviceTypeCombinedEnabled = true;
                        this.Options.Device = DeviceType.Combined;
                    }
                }
                else
                {
                    // A config that uses both devices enables all three choices at once.
                    DeviceTypeScannerEnabled = true;
                    DeviceTypeStageEnabled = true;
                    DeviceTypeCombinedEnabled = true;
                    this.Options.Device = DeviceType.Combined;
                }
            }
        }

        /// <summary>
        /// Falls back to an available device. Scanner or Combined without scanner data becomes
        /// Stage; Stage or Combined without stage data becomes Scanner.
        /// </summary>
        public void SetDeviceType(DeviceType device)
        {
            if ((device == DeviceType.Scanner || device == DeviceType.Combined) && !DeviceTypeScannerEnabled)
            {
                // For example, Combined with stage data only becomes Stage here, because the
                // scanner test comes first.
                device = DeviceType.Stage;
            }
            else if ((device == DeviceType.Stage || device == DeviceType.Combined) && !DeviceTypeStageEnabled)
            {
                device = DeviceType.Scanner;
            }

            if (device == DeviceType.Scanner)
            {
                this.Options.Device = DeviceType.Scanner;
                DataTypeChosen = DataType.Scanner;

                DeviceTypeScannerChecked = true;
                DeviceTypeStageChecked = false;
                DeviceTypeCombinedChecked = false;
            }
            else if (device == DeviceType.Stage)
            {
                this.Options.Device = DeviceType.Stage;
                DataTypeChosen = DataType.Stage;

                DeviceTypeScannerChecked = false;
                DeviceTypeStageChecked = true;
                DeviceTypeCombinedChecked = false;
            }
            else if (device == DeviceType.Combined)
            {
                this.Options.Device = DeviceType.Combined;
                DataTypeChosen = DataType.Combined;

                DeviceTypeScannerChecked = false;
                DeviceTypeStageChecked = false;
                DeviceTypeCombinedChecked = true;
            }
        }

        public void SetSegmentType(JumpType segment)
        {
            // Each branch sets Options.Jumps and one radio flag; a value outside the three changes
            // nothing.
            if (segment == JumpType.Show)
            {
                this.Options.Jumps = JumpType.Show;
                SegmentTypeShowJumpsChecked = true;
                SegmentTypeHideJumpsChecked = false;
                SegmentTypeVisualizeJumpsChecked = false;
            }
            else if (segment == JumpType.Hide)
            {
                this.Options.Jumps = JumpType.Hide;
                SegmentTypeShowJumpsChecked = false;
                SegmentTypeHideJumpsChecked = true;
                SegmentTypeVisualizeJumpsChecked = false;
            }
            else if (segment == JumpType.Visualize)
            {
                this.Options.Jumps = JumpType.Visualize;
                SegmentTypeShowJumpsChecked = false;
                SegmentTypeHideJumpsChecked = false;
                SegmentTypeVisualizeJumpsChecked = true;
            }
        }

        public double GetDataSize()
        {
            // Delegates to the model.
            return _model.CurrentDataSize();
        }

        /// <summary>
        /// Runs after a successful load. The default view is set to 2D position with jumps
        /// visualised and laser parameters off. The device choices must be determined before
        /// SetDeviceType uses them.
        /// </summary>
        public async void AfterLoadSetup()
        {
            // A cancelled read leaves the display settings as they were.
            if (FileReadCancel == true)
            {
                return;
            }

            this.Options.Jumps = JumpType.Visualize;
            this.Options.View = ViewType.Position2D;
            this.Options.LaserControlParameter1 = false;
            this.Options.LaserControlParameter2 = false;
            // The enabled devices come from the loaded configs, and this step also sets
            // Options.Device to the default device.
            DetermineEnabledDeviceTypes();
            SetDeviceType(this.Options.Device);
            SetSegmentType(this.Options.Jumps);
            // The axis is applied before the view, and SetViewType(Position2D) then overwrites
            // slot 0 and clears the other slots.
            SetAxisType(this.Options.Axis);
            SetViewType(this.Options.View);
            // Draws the new data with the settings above.
            await ChangeData();
            // The zoom needs the series attached to the surface, so it must follow the awaited
            // refresh.
            await ZoomOut();
        }

    }
}
