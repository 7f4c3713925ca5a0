/*
 * Holds the chart control's default state and its public set-up and object-management calls:
 * colours, display toggles, view geometry, and the collections of chart objects, vessel shapes,
 * lines, regions and paths. Construction sets the paint styles, creates the render lock and starts
 * two UI timers, but drawing only becomes possible after Initialize creates the factories and
 * render target under that lock. Objects are keyed by UID in m_ChartObjects, and vessel geometries
 * are keyed by shape UID in m_VesselGeometries; objects refer to a shape through ScalableShapeUID,
 * with -1 meaning no shape. Every public method catches and logs its own exceptions instead of
 * throwing, so a failure shows up only as a false or empty result or an unchanged chart. Mutating
 * calls can request RefreshAll, which does nothing until Initialize has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using D2DAlphaMode = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.AlphaMode;
using Ixmebex.Dxf;
using Ixmebex.Helpers;

namespace Ixmebex.UI
{
    public sealed partial class D2DChartCore : UserControl
    {

        #region Private Fields

        /// <summary>
        /// Delegate to provide feedback when pinned object changes
        /// </summary>
        /// <param name="switchedToObjectUID"></param>
        /// <param name="switchedToObjectType"></param>
        public delegate void PinnedObjectChangedDelegate(long switchedToObjectUID, ObjectType switchedToObjectType);

        /// <summary>
        /// Maximum number of history positions kept for each object.
        /// </summary>
        private int m_nMaximumHistoryForAllObjects = 200;

        /// <summary>
        /// Display unit used by ConvertInternalToDisplayValue and ConvertDisplayToInternalValue;
        /// values held inside the chart are in metres.
        /// </summary>
        private Unit m_Unit = Unit.DistanceMetres;

        /// <summary>
        /// Default colours for chart elements, given as Direct2D ColorF red, green and blue
        /// components (plus alpha where a fourth value is given), each in the 0 to 1 range.
        /// </summary>
        private ColorF m_BackgroundColor = new ColorF(0f, 0f, 0f);
        private ColorF m_BackdropGeometryColor = new ColorF(0.1f, 0.75f, 0.2f, 1f);
        private ColorF m_MouseCoordTextLabelColor = new ColorF(1f, 1f, 1f, 1f);

        private ColorF m_TopLeftInfoTextLabelColor = new ColorF(0.1f, 0.7f, 0.2f, 1f);
        private ColorF m_TopRightInfoTextLabelColor = new ColorF(0.1f, 0.7f, 0.2f, 1f);
        private ColorF m_BottomLeftInfoTextLabelColor = new ColorF(0.1f, 0.7f, 0.2f, 1f);
        private ColorF m_BottomRightInfoTextLabelColor = new ColorF(0.1f, 0.7f, 0.2f, 1f);

        private ColorF m_TopLeftInfoTextDataColor = new ColorF(0.2f, 0.9f, 0.2f, 1f);
        private ColorF m_TopRightInfoTextDataColor = new ColorF(0.2f, 0.9f, 0.2f, 1f);
        private ColorF m_BottomLeftInfoTextDataColor = new ColorF(0.2f, 0.9f, 0.2f, 1f);
        private ColorF m_BottomRightInfoTextDataColor = new ColorF(0.2f, 0.9f, 0.2f, 1f);

        private ColorF m_ObjectTextColor = new ColorF(0.3f, 0.7f, 1f, 1f);
        private ColorF m_HighlightColor = new ColorF(1f, 1f, 0.3f, 1f);

        private ColorF m_PinColor = new ColorF(1f, 0.9f, 0f, 1f);

        private ColorF m_BeaconBodyColor = new ColorF(0.9f, 0.8f, 0.2f, 1f);
        private ColorF m_BeaconTopBottomColor = new ColorF(0.4f, 0.4f, 0.4f, 1f);

        /// <summary>
        /// AddObject copies this into PrimaryFillColor for surface and subsea vehicles when they
        /// are added.
        /// </summary>
        private ColorF m_VehicleCRPColor = new ColorF(0f, 1f, 1f, 1f);

        /// <summary>
        /// Copied into PrimaryFillColor of WayPoint objects when AddObject creates them.
        /// </summary>
        private ColorF m_WayPointColor = new ColorF(1f, 0.3f, 1f, 1f);

        /// <summary>
        /// Copied into PrimaryFillColor of VehicleReferencePoint objects when AddObject creates
        /// them.
        /// </summary>
        private ColorF m_VehicleReferencePointColor = new ColorF(0f, 1f, 0.5f, 1f);

        private ColorF m_GridLineColor = new ColorF(0f, 0.4f, 1f, 1f);
        private ColorF m_GridTextColor = new ColorF(0f, 0.5f, 1f, 1f);

        private ColorF m_CompassRingColor = new ColorF(0f, 0.5f, 1f, 0.5f);
        private ColorF m_NorthSymbolColor = new ColorF(0f, 0.5f, 1f, 0.5f);
        private ColorF m_NorthRingColor = new ColorF(0f, 0.5f, 1f, 0.3f);
        private ColorF m_BannerColor = new ColorF(0.7f, 0f, 0f, 0.3f);

        private ColorF m_RangeBearingColor = new ColorF(1f, 0.9f, 0f, 1f);
        private ColorF m_RegionColor = new ColorF(0.3f, 0.9f, 0.3f, 1f);
        private ColorF m_HitRegionColor = new ColorF(0f, 1f, 0f, 1f);
        private ColorF m_RegionFillColor = new ColorF(0.3f, 0.9f, 0.3f, 0.3f);
        private ColorF m_HitRegionFillColor = new ColorF(0f, 1f, 0f, 0.5f);

        private ColorF m_RunLineActiveColor = new ColorF(0f, 0.7f, 0.7f);
        private ColorF m_RunLineInActiveColor = new ColorF(0.4f, 0.4f, 0.4f);

        private ColorF m_WatchCircleNotTriggeredColor = new ColorF(0.3f, 1f, 0.5f, 1f);
        /// <summary>
        /// Alpha is zero here, so this fill is fully transparent.
        /// </summary>
        private ColorF m_WatchCircleNotTriggeredFillColor = new ColorF(0f, 0f, 0f, 0f);
        private ColorF m_WatchCircleWarningColor = new ColorF(1f, 0.5f, 0f, 0.5f);
        private ColorF m_WatchCircleAlarmColor = new ColorF(1f, 0f, 0f, 0.5f);
        private ColorF m_WatchCircleWarningLineColor = new ColorF(1f, 0.5f, 0f, 1f);
        private ColorF m_WatchCircleAlarmLineColor = new ColorF(1f, 0f, 0f, 1f);

        private ColorF m_ErrorEllipseColor = new ColorF(1f, 1f, 0f, 1f);

        private ColorF m_RangeLineTxColor = new ColorF(0f, 0.8f, 1f, 1f);
        private ColorF m_RangeLineRxNotUsedColor = new ColorF(0f, 0.75f, 1f, 1f);
        private ColorF m_RangeLineRxGoodColor = new ColorF(0f, 1f, 0f, 1f);
        private ColorF m_RangeLineRxSoSoColor = new ColorF(1f, 0.643f, 0f, 1f);
        private ColorF m_RangeLineRxBadColor = new ColorF(1f, 0f, 0f, 1f);
        private ColorF m_RangeLineInformationColor = new ColorF(0.2f, 0.9f, 1f, 1f);

        /// <summary>
        /// Text shown in the four corner info areas; ClearChart empties these data strings but
        /// leaves the matching labels below unchanged.
        /// </summary>
        private string m_TopLeftData = String.Empty;
        private string m_TopRightData = String.Empty;
        private string m_BottomLeftData = String.Empty;
        private string m_BottomRightData = String.Empty;

        private string m_TopLeftLabel = String.Empty;
        private string m_TopRightLabel = String.Empty;
        private string m_BottomLeftLabel = String.Empty;
        private string m_BottomRightLabel = String.Empty;

        /// <summary>
        /// Display switches, all on by default.
        /// </summary>
        private bool m_bHighQualityRendering = true;
        private bool m_bShowBannerMessage = true;
        private bool m_bShowBackdrop = true;
        private bool m_bShowHistory = true;
        private bool m_bShowHeadingArrows = true;
        private bool m_bShowRegions = true;
        private bool m_bShowRangeBearingLines = true;
        private bool m_bShowPulsedAcousticPaths = true;
        private bool m_bShowAcousticPaths = true;
        private bool m_bShowWatchCircles = true;
        private bool m_bShowWayPoints = true;
        private bool m_bShowVehicleReferencePoints = true;
        private bool m_bShowRunLines = true;
        private bool m_bShowInfoText = true;
        private bool m_bShowMiniNorthUpSymbol = true;
        /// <summary>
        /// Besides being a display switch, this value is read once in CommonConstruct to pick the
        /// housekeeping timer interval: short when animated paths are on, long when they are off.
        /// </summary>
        private bool m_bShowAnimatedAcousticPaths = true;
        private bool m_bShowBeaconLabels = true;
        private bool m_bShowWayPointLabels = true;
        private bool m_bShowVehicleReferencePointLabels = true;
        private bool m_bShowCalibratingBeaconAnimation = true;
        private bool m_bShowErrorEllipses = true;

        /// <summary>
        /// Chart objects keyed by UID. AddObject refuses a UID that is already present. Each entry
        /// gets render resources when added, and those are destroyed by RemoveObject and
        /// ClearChart.
        /// </summary>
        private Dictionary<long, ChartObject> m_ChartObjects = new Dictionary<long, ChartObject>();

        /// <summary>
        /// Vessel outline geometries keyed by shape UID. RemoveVesselShape and ClearChart dispose
        /// them, so any object that still refers to one must be detached first.
        /// </summary>
        private Dictionary<long, Geometry> m_VesselGeometries = new Dictionary<long, Geometry>();

        private List<RunLineTemplate> m_RunLineTemplates = new List<RunLineTemplate>();

        private List<RangeBearingLine> m_RangeBearingLines = new List<RangeBearingLine>();

        private List<PolyRegion> m_Regions = new List<PolyRegion>();

        private List<PulsedAcousticPath> m_PulsedAcousticPaths = new List<PulsedAcousticPath>();

        private List<StaticPath> m_StaticPaths = new List<StaticPath>();

        /// <summary>
        /// ClearChart resets this to NorthUp.
        /// </summary>
        private ChartOrientation m_ChartOrientation = ChartOrientation.NorthUp;

        private bool m_bAllowPanning = true;

        private RunLineType m_SelectedRunLineType = RunLineType.Circle;

        /// <summary>
        /// Run line defaults: 20 metre spacing and a count of 8.
        /// </summary>
        private double m_SelectedRunLineSpacingMetres = 20;
        private int m_SelectedRunLineCount = 8;
        /// <summary>
        /// Scale factor for error ellipses, 10 by default.
        /// </summary>
        private double m_ErrorEllipseScaleFactor = 10;

        private float m_BackdropGeometryLineWidth = 1f;

        private string m_Bannermessage = "";

        /// <summary>
        /// UID of the pinned object, where -1 means none. AddObject pins the first object added
        /// while this is -1. RemoveObject reassigns it when the pinned object is removed, and
        /// ClearChart sets it back to -1.
        /// </summary>
        long m_PinnedObject = -1;

        /// <summary>
        /// Screen scale; it starts at one pixel per metre.
        /// </summary>
        private float m_PixelsPerMetre = 1f;

        private Point2F m_ClickDelta = new Point2F(0f, 0f);

        private Point2D m_MouseCoordinateMetres = new Point2D(0.0, 0.0);
        private Point2F m_MouseCoordinatePixels = new Point2F(0.0f, 0.0f);
        private Point2F m_PanPositionPixels = new Point2F(0f, 0f);
        private Point2F m_CentrePositionPixels = new Point2F(0f, 0f);

        /// <summary>
        /// Offset held in metres; the backdrop geometry named WithGlobalOffsetRemoved is disposed
        /// alongside it in ClearChart and RemoveBackdrop.
        /// </summary>
        private Point2D m_GlobalOffsetMetres = new Point2D(0.0, 0.0);
        /// <summary>
        /// Extra backdrop offset in metres, set through SetUserDefinedBackdropOffset and read back
        /// through GetUserDefinedBackdropOffset.
        /// </summary>
        private Point2D m_UserDefinedBackdropOffsetMetres = new Point2D(0.0, 0.0);
        private RectF m_BackdropGeometryBoundsMetres = new RectF(0f, 0f, 0f, 0f);

        private Point2F m_ClientOriginRelMetres = new Point2F(0.0f, 0.0f);
        private SizeF m_ClientSizeMetres = new SizeF(1.0f, 1.0f);

        private Point2F m_ZRelPixels = new Point2F(0.0f, 0.0f);
        private Point2F m_ZAbsMetres = new Point2F(0.0f, 0.0f);
        private Point2F m_ClickPointPixels = new Point2F(0.0f, 0.0f);
        private Point2F m_ClientRectOriginAbsMetresOnMouseDown = new Point2F(0.0f, 0.0f);

        /// <summary>
        /// Windows Forms timers, so their Tick handlers run on the UI thread. Both are started in
        /// CommonConstruct.
        /// </summary>
        private Timer m_RangeLineHouseKeeperTimer = new Timer();
        private Timer m_BeaconAnimationTimer = new Timer();

        /// <summary>
        /// Label font heights for the four corner info areas, 18 by default; the data font heights
        /// below default to 48.
        /// </summary>
        private float m_TopLeftInfoTextLabelFontHeight = 18f;
        private float m_TopRightInfoTextLabelFontHeight = 18f;
        private float m_BottomLeftInfoTextLabelFontHeight = 18f;
        private float m_BottomRightInfoTextLabelFontHeight = 18f;

        private float m_TopLeftInfoTextDataFontHeight = 48f;
        private float m_TopRightInfoTextDataFontHeight = 48f;
        private float m_BottomLeftInfoTextDataFontHeight = 48f;
        private float m_BottomRightInfoTextDataFontHeight = 48f;

        /// <summary>
        /// Ten slots, allocated empty; each entry is null until assigned.
        /// </summary>
        private TextFormat[] m_RingScaleTextFormat = new TextFormat[10];

        private RectF m_BackgroundBitmapBounds = new RectF(0f, 0f, 0f, 0f);

        /// <summary>
        /// Four slots for calibrating beacon geometries, null until assigned.
        /// </summary>
        private Geometry [] m_CalibratingBeaconGeometries = new Geometry[4];

        private DxfEngine m_DxfEngine = new DxfEngine();

        private DxfRender m_DxfRender = new DxfRender();

        /// <summary>
        /// Zoom-to-fit distance in metres around the pinned object, 5000 by default.
        /// </summary>
        private double m_ZoomToFitDistanceMetresRelativeToPinnedObject = 5000;

        #endregion

        #region Construction

        /// <summary>
        /// Both constructors share CommonConstruct; this one is used when no container is supplied.
        /// </summary>
        public D2DChartCore()
        {
            CommonConstruct();
        }

        public D2DChartCore(IContainer components)
        {
            // Registers the control with the designer container before the shared set-up runs.
            components.Add(this);
            CommonConstruct();
        }

        /// <summary>
        /// Supplies the geodesy helper used by the chart
        /// </summary>
        public void InjectGeodesyInterface(IGeodesyHelper geodesy)
        {
            // Stores the helper as given; no other call in this part reads it.
            m_IGeodesyHelper = geodesy;
        }

        private void CommonConstruct()
        {
            // Called outside the try block so that logging is ready before the catch below can
            // call WindowsEvent.Log.
            WindowsEvent.Initialise("D2DChartCore");

            try
            {
                // LicenseManager.Validate throws a LicenseException when no licence can be
                // granted. Control then jumps to the catch, so none of the steps below run: no
                // context menus, no render lock and no timers.
                m_Lc = LicenseManager.Validate(typeof(D2DChartCore), this);

                CreateContextMenus();

                // UserPaint together with AllPaintingInWmPaint makes the control draw everything
                // itself in WM_PAINT and skip the separate background erase, so the erase does not
                // flash before the Direct2D frame is drawn. UpdateStyles applies the change.
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                UpdateStyles();

                // The render lock must exist before Initialize, because Initialize locks on it;
                // the kill event is created unsignalled.
                m_RenderSyncObject = new object();
                m_KillThreadEvent = new System.Threading.ManualResetEvent(false);

                // Example: with m_bShowAnimatedAcousticPaths at its default of true, the interval
                // is PulsedAcousticPath.ShortIntervalMillisecs.
                m_RangeLineHouseKeeperTimer.Interval = m_bShowAnimatedAcousticPaths ? PulsedAcousticPath.ShortIntervalMillisecs : PulsedAcousticPath.LongIntervalMillisecs;
                m_RangeLineHouseKeeperTimer.Tick += new EventHandler(RangeLineHouseKeeperTimer_Tick);
                m_RangeLineHouseKeeperTimer.Start();

                // The beacon animation ticks every 150 ms.
                m_BeaconAnimationTimer.Interval = 150;
                m_BeaconAnimationTimer.Tick += new EventHandler(BeaconAnimationTimer_Tick);
                m_BeaconAnimationTimer.Start();

                // Pan is the starting interaction mode; Initialize sets it again after the render
                // target exists.
                InteractionMode = UIMode.Pan;
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the factories and the render target
        /// </summary>
        public void Initialize()
        {
            // Must be called after construction and before any drawing. The work runs under
            // m_RenderSyncObject so it cannot overlap other code that takes the same lock.
            // m_bIsInitializing is set for the duration of the factory and render-mode set-up. If
            // either call throws, the catch logs it and m_bIsInitialized stays false, so
            // RefreshAll keeps doing nothing.
            try
            {
                lock (m_RenderSyncObject)
                {
                    m_bIsInitializing = true;
                    CreateFactories();
                    SetRenderMode(m_RenderMode);
                    m_bIsInitializing = false;
                    m_bIsInitialized = true;
                    InteractionMode = UIMode.Pan;
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Redraws the whole chart
        /// </summary>
        public void RefreshAll()
        {
            // Does nothing until Initialize has succeeded. When a compatible render target is in
            // use, that target is redrawn first, and the client area is then invalidated so the
            // next paint shows the new content.
            try
            {
                if (m_bIsInitialized)
                {
                    if (UsingCompatibleRenderTarget)
                    {
                        RefreshCompatibleRenderTarget();
                    }

                    InvalidateClientRectangle();
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Removes all objects, shapes, lines, regions and paths from the chart
        /// </summary>
        public void ClearChart()
        {
            try
            {
                // Drops the hover, drag, move and cursor references before the objects are
                // destroyed, so none of them point at a removed object.
                m_CursorBeforePan = null;
                m_HoveredObject = null;
                m_MovingObject = null;
                m_CurrentDraggedRangeLine = null;
                m_PinnedObject = -1;

                // Each object's render resources are destroyed before the dictionary is cleared,
                // because afterwards nothing in this class still refers to them.
                foreach (ChartObject chartObject in m_ChartObjects.Values)
                {
                    chartObject.DestroyResources();
                }
                m_ChartObjects.Clear();

                // Shape geometries are disposed here; the objects that used them are removed in
                // the same call.
                foreach (Geometry geometry in m_VesselGeometries.Values)
                {
                    geometry.Dispose();
                }
                m_VesselGeometries.Clear();

                m_RangeBearingLines.Clear();

                // The region currently being edited is not in m_Regions, so its geometries are
                // removed separately.
                if (m_CurrentRegion != null)
                {
                    m_CurrentRegion.RemoveGeometries();
                }
                m_CurrentRegion = null;

                foreach (PolyRegion region in m_Regions)
                {
                    region.RemoveGeometries();
                }
                m_Regions.Clear();

                m_PulsedAcousticPaths.Clear();
                m_StaticPaths.Clear();

                // Only the offset-removed backdrop geometry is released here; m_BackdropGeometry
                // and the backdrop DXF model are left in place. RemoveBackdrop releases both
                // geometries.
                if (m_BackdropGeometryWithGlobalOffsetRemoved != null)
                {
                    m_BackdropGeometryWithGlobalOffsetRemoved.Dispose();
                    m_BackdropGeometryWithGlobalOffsetRemoved = null;
                }

                m_TopLeftData = String.Empty;
                m_TopRightData = String.Empty;
                m_BottomLeftData = String.Empty;
                m_BottomRightData = String.Empty;

                // The four corner labels and the display switches keep their values; only the data
                // strings and the orientation are reset.
                m_ChartOrientation = ChartOrientation.NorthUp;

                RefreshAll();
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Creates a vessel shape from a DXF file
        /// </summary>
        public void CreateVesselShapeFromDxfFile(long shapeUID, string fileName, Unit shapeUnits)
        {
            try
            {
                // The caller's unit replaces whatever unit the decoded model carried. If decoding
                // fails, the error is logged and no shape is created or replaced.
                DxfModel model = DxfEngine.DecodeFile(fileName);
                model.Units = shapeUnits;
                CreateVesselGeometryFromModel(shapeUID, model);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Creates a vessel shape from DXF content
        /// </summary>
        public void CreateVesselShapeFromDxfString(long shapeUID, string fileContent, Unit shapeUnits)
        {
            try
            {
                // Same as the file variant, except the DXF text is decoded from memory.
                DxfModel model = DxfEngine.DecodeString(fileContent);
                model.Units = shapeUnits;
                CreateVesselGeometryFromModel(shapeUID, model);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Returns the bounds of a vessel shape, or an empty rectangle if the shape is unknown
        /// </summary>
        public RectF GetVesselShapeBoundsMetres(long shapeUID)
        {
            // Stays as an all-zero rectangle when the UID is unknown or when reading the bounds
            // fails.
            RectF bounds = new RectF(0f, 0f, 0f, 0f);

            try
            {
                if (m_VesselGeometries.ContainsKey(shapeUID))
                {
                    bounds = m_VesselGeometries[shapeUID].GetBounds();
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }

            return bounds;
        }

        /// <summary>
        /// Removes a vessel shape and detaches it from any object using it
        /// </summary>
        public void RemoveVesselShape(long shapeUID)
        {
            try
            {
                // An unknown shape UID is ignored.
                if (m_VesselGeometries.ContainsKey(shapeUID))
                {
                    // Every object using the shape is detached before the geometry is disposed, so
                    // none keeps a disposed geometry. The -1 UID and the zero bounds and size
                    // match the state of an object that never had a shape.
                    foreach (ChartObject chartObject in m_ChartObjects.Values)
                    {
                        if (chartObject.ScalableShapeUID == shapeUID)
                        {
                            chartObject.ScalableShapeUID = -1;
                            chartObject.ScalableShape = null;
                            chartObject.ScalableShapeBounds = new RectF(0f, 0f, 0f, 0f);
                            chartObject.ScalableShapeRequiredSizeMetres = new SizeD(0.0, 0.0);
                        }
                    }

                    Geometry geometry = m_VesselGeometries[shapeUID];
                    geometry.Dispose();
                    m_VesselGeometries.Remove(shapeUID);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Creates the backdrop from a DXF file
        /// </summary>
        public void CreateBackdropFromDxfFile(string fileName, Unit backdropUnits)
        {
            try
            {
                // The decoded model is kept in a field and CreateBackdropGeometryFromModel is
                // called after it; if decoding throws, the field keeps the previous model.
                m_BackdropDxfModel = DxfEngine.DecodeFile(fileName);
                m_BackdropDxfModel.Units = backdropUnits;
                CreateBackdropGeometryFromModel();
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Creates the backdrop from DXF content
        /// </summary>
        public void CreateBackdropFromDxfString(string fileContent, Unit backdropUnits)
        {
            try
            {
                // Same as the file variant, except the DXF text is decoded from memory.
                m_BackdropDxfModel = DxfEngine.DecodeString(fileContent);
                m_BackdropDxfModel.Units = backdropUnits;
                CreateBackdropGeometryFromModel();
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Sets the user defined offset applied to the backdrop
        /// </summary>
        public void SetUserDefinedBackdropOffset(Point2D offset, bool bRefresh = true)
        {
            try
            {
                // Only the offset is stored. Passing bRefresh as false lets a caller make several
                // changes before one redraw.
                m_UserDefinedBackdropOffsetMetres = offset;

                if (bRefresh)
                {
                    RefreshAll();
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public Point2D GetUserDefinedBackdropOffset()
        {
            return m_UserDefinedBackdropOffsetMetres;
        }

        /// <summary>
        /// Converts a value in metres to the current display unit held in m_Unit.
        /// </summary>
        public double ConvertInternalToDisplayValue(double dMetres)
        {
            return ChartUnits.ConvertInternalToDisplayValue(m_Unit, dMetres);
        }

        /// <summary>
        /// Converts a value in the current display unit back to metres.
        /// </summary>
        public double ConvertDisplayToInternalValue(double dDisplayValue)
        {
            return ChartUnits.ConvertDisplayToInternalValue(m_Unit, dDisplayValue);
        }

        /// <summary>
        /// Releases the backdrop geometries
        /// </summary>
        public void RemoveBackdrop()
        {
            try
            {
                // Both backdrop geometries are disposed and set to null. The DXF model is kept,
                // and no redraw is requested.
                if (m_BackdropGeometryWithGlobalOffsetRemoved != null)
                {
                    m_BackdropGeometryWithGlobalOffsetRemoved.Dispose();
                    m_BackdropGeometryWithGlobalOffsetRemoved = null;
                }

                if (m_BackdropGeometry != null)
                {
                    m_BackdropGeometry.Dispose();
                    m_BackdropGeometry = null;
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Clears the position history of every object
        /// </summary>
        public void ResetChartHistory(bool bRefesh = true)
        {
            try
            {
                // Clears the stored positions of every object; the objects themselves stay on the
                // chart.
                foreach (ChartObject chartObject in m_ChartObjects.Values)
                {
                    chartObject.ResetPositionHistory();
                }

                if (bRefesh)
                {
                    RefreshAll();
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Adds an object to the chart. Returns false if an object with the same UID already exists.
        /// </summary>
        public bool AddObject(long uid, ObjectType type, string name, Point2D absPosition, long vehicleShapeUID = -1, bool bRefesh = true)
        {
            bool bAdded = false;

            try
            {
                // A duplicate UID leaves the existing object untouched and returns false.
                if (!m_ChartObjects.ContainsKey(uid))
                {
                    // The object is always created with no shape (-1); a shape is attached only by
                    // the vehicle branch below.
                    ChartObject chartObject = new ChartObject(uid, type, name, absPosition, -1);
                    chartObject.CreateResources(m_CurrentRenderTarget);
                    // The history limit is copied into the object at creation time.
                    chartObject.MaximumHistory = m_nMaximumHistoryForAllObjects;
                    m_ChartObjects.Add(uid, chartObject);

                    if (type == ObjectType.SurfaceVehicle || type == ObjectType.SubseaVehicle)
                    {
                        chartObject.PrimaryFillColor = m_VehicleCRPColor;

                        // The shape is attached only if it was created before this call; an
                        // unknown shape UID is silently skipped, and the vehicle is shown without
                        // a shape.
                        if (vehicleShapeUID != -1 && m_VesselGeometries.ContainsKey(vehicleShapeUID))
                        {
                            SetObjectShape(uid, vehicleShapeUID, false);
                        }
                    }
                    else if (type == ObjectType.WayPoint)
                    {
                        chartObject.PrimaryFillColor = m_WayPointColor;
                    }
                    else if (type == ObjectType.VehicleReferencePoint)
                    {
                        chartObject.PrimaryFillColor = m_VehicleReferencePointColor;
                    }
                    else if (type == ObjectType.RegionDragPoint)
                    {
                        // RegionDragPoint objects get a fully transparent fill (alpha zero).
                        chartObject.PrimaryFillColor = new ColorF(0f, 0f, 0f, 0f);
                    }

                    if (type == ObjectType.CalibratingBeacon)
                    {
                        // Marks that at least one calibrating beacon exists; RemoveObject
                        // recomputes this flag.
                        m_bAnimatableBeaconExists = true;
                    }

                    // The redraw is requested before pinning, so any pinning code below runs after
                    // the refresh.
                    if (bRefesh)
                    {
                        RefreshAll();
                    }

                    // Example: on an empty chart with nothing pinned, adding UID 7 makes 7 the
                    // pinned object; later adds leave the pin unchanged.
                    if (m_PinnedObject == -1)
                    {
                        m_PinnedObject = uid;

                        if (ai != null)
                        {
                            ai(uid, chartObject.ObjectType);
                        }
                    }

                    bAdded = true;
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }

            return bAdded;
        }

        /// <summary>
        /// Removes an object and its associated lines and paths from the chart
        /// </summary>
        public bool RemoveObject(long uid, bool bRefesh = true)
        {
            bool bRemoved = false;

            try
            {
                if (m_ChartObjects.ContainsKey(uid))
                {
                    ChartObject chartObject = m_ChartObjects[uid];
                    // Resources are destroyed and associated lines and paths removed while the UID
                    // is still in the dictionary, and only then is the entry dropped.
                    chartObject.DestroyResources();

                    RemoveAssociatedLinesAndPathsFromObject(uid);

                    m_ChartObjects.Remove(uid);

                    // The flag is rebuilt by scanning the remaining objects. Example: removing one
                    // of two calibrating beacons leaves it true, and removing the last one leaves
                    // it false.
                    m_bAnimatableBeaconExists = false;
                    foreach (ChartObject remaining in m_ChartObjects.Values)
                    {
                        if (remaining.ObjectType == ObjectType.CalibratingBeacon)
                        {
                            m_bAnimatableBeaconExists = true;
                            break;
                        }
                    }

                    // The pin is reassigned only after the object has left m_ChartObjects, so the
                    // removed object is no longer in the dictionary when that happens.
                    if (PinnedObject == uid)
                    {
                        ReAssignPinnedObject();
                    }

                    if (bRefesh)
                    {
                        RefreshAll();
                    }

                    bRemoved = true;
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }

            return bRemoved;
        }

        #endregion

    }
}
