using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;
using Ixmebex.Dxf;
using Ixmebex.Diamond.LicenseProvider;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using FontStyle = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStyle;
 

namespace Ixmebex.UI
{
    [LicenseProvider(typeof(CLP))]
    public sealed partial class D2DChartCore : UserControl
    {
        #region Constants


        // A bit of clear space needs to exist between the true edges of the rendering surface & 
        // the text, otherwise the right side characters, especially T1, will get clipped off.
        // As this value is in device independent units, no horizontal or vertical scaling is
        // required at the point of use.
        private const int InfoTextMargin = 3;

        // Constants that govern pin marker geometry...
        private const float PinMarkerRadius = 8.0f;

        // Constant defining the mouse proximity tolerance for an object hit test.
        // Allows the user some space so the don't have to shoot right on bang on the object.
        private const float HitTestTolerance = 12.0f;


        // These fonts are independent of chart range/zoom etc - i.e. they are of fixed size 
        // upon the rendering surface. The corrspondinf font members are private but do have 
        // property wrappers exposed, as these fonts can be changed by the client deemed necessary.
        private const float MouseCoordFontHeight = 16.0f;
        /// <summary>
        /// Object labels keep this fixed device-independent height whatever the chart range or
        /// zoom.
        /// </summary>
        private const float ObjectFontHeight = 16.0f;
        /// <summary>
        /// This is the default range/bearing text size when the larger font option is off.
        /// </summary>
        private const float RangeBearingFontHeight = 18.0f;
        /// <summary>
        /// Used instead of the application's chosen range/bearing font whenever large range/bearing
        /// text is enabled.
        /// </summary>
        private const float RangeBearingFontHeightLarger = 28.0f;

        // In this case, the scale will never go bigger than this font size. It can get LOWER than this, but
        // only under manual scalling control from the client etc.
        private const float m_MinRingScaleFontHeight = 12.0f;
        /// <summary>
        /// Grid ring distance labels use this fixed surface size, independent of zoom.
        /// </summary>
        private const float GridFontHeight = 10.0f;
        /// <summary>
        /// Very large banner text is intended to stay readable on a remote or secondary display.
        /// </summary>
        private const float BannerFontHeight = 120.0f;


        // Duration of each beacon pulse as a time based animation...
        private const long PulsedAcousticPathDurationMS = 300;


        // Size of grid markers...
        private const int GridMarkerSize = 5;


        // The number of frames created for the calibrate beacon...
        private const int NumberOfBeaconAnimationFrames = 4;

        #endregion Constants


        #region Events

        // ----------------------------
        // Outbound Events to Clients:
        // ----------------------------


        // This event is raised when an object has either been added from the DXF model, or moved 
        // interactively by the user. 
        /// <summary>
        /// Raised both for objects added from the DXF model and for interactive moves. The point is
        /// passed by ref, so a handler can alter the position the control ends up using.
        /// </summary>
        public event ObjectCreatedDelegate ObjectCreatedEvent;


        // This event is raised as the user moves an object around the screen, or has finished doing so.
        // Note that the PositionChangedDelegate mechanism is used to return the location of the object
        // to the client, so our local object always has the correct position in our local coordinate system.
        /// <summary>
        /// bInitialMove distinguishes the first notification of a drag from the ones that follow.
        /// The point is by ref so the host can return a corrected position in the control's
        /// coordinate system.
        /// </summary>
        public event ObjectMovedDelegate ObjectMovedEvent;


        // This event is raised when the user finally finishes moving an object, not only with the
        // latest X/Y position, but also with its original position prior to movement. Allows UI comamnd
        // patterns to easily be built on panel interactions. 
        /// <summary>
        /// Both the position before the drag and the final position are supplied. A host can record
        /// the move as one undoable step.
        /// </summary>
        public event ObjectFinishedMoveDelegate ObjectFinishedMoveEvent;


        // Client can implement their own context menu.
        // Ownership of passed parameters is NOT taken!!
        // (client owns, context caller owns)
        /// <summary>
        /// Every argument except the point may be absent, depending on what was under the mouse.
        /// The returned Point is handed back to the control. The menu strip and chart objects
        /// passed in remain owned by the caller.
        /// </summary>
        public event ContextMenuDelegate ContextMenuEvent;


        // Client can request notifications when the zoom level has changed.
        /// <summary>
        /// This reports the new scale factor together with the distance between scale rings, so the
        /// host can refresh any scale readout without querying the control.
        /// </summary>
        public event ZoomChangeDelegate ZoomChangeEvent;


        // Client can request notifications when the pinned object changes.
        /// <summary>
        /// Only the name of the newly pinned object is passed.
        /// </summary>
        public event PinnedObjectChangedDelegate PinnedObjectChangedEvent;



        // Client can request notification when a UI interaction has deemed finished.
        // It allows UI command patterns to be easily built.
        /// <summary>
        /// This fires once an interaction is complete, not during it, so a host can treat
        /// everything since the last notification as a single command.
        /// </summary>
        public event UIInteractionCompleteDelegate UIInteractionCompleteEvent;


        // Internal handler used to render the background content...
        private event RenderHandler m_BackgroundRenderHandler;

        #endregion Events


        #region Fields


        // Geodesy helper supplied by the client...
        public IGeodesyHelper m_IGeodesyHelper;

        // Flag indicating that a dump of the rendering is required...
        public bool DumpRequired;


        // Represents the current viewport position's heading w.r.t. True North...
        // e.g. if the viewport has not yet been rotated or is completely surrounded by 0 to 360
        // rotation discontinuities, the value will be 0. It it happens to be in the region of 0 to
        // -180 or 180 to 360, it will be the appropriate heading.
        // Note that this value is set externally by UpdatePolarCompassRing to avoid having urgent
        // rotational rendering during zoom-out, which is not desirable.
        // This value only makes sense for POLAR GRID mode.
        private double m_dChartHeading;


        // ALL Geometries upon the D2D target are owned by this client class!
        // During re-creation events, care must be taken to delete the geometry in the 
        // virtual Dispose handler.
        private Geometry m_BackdropGeometry;

        // ALL Brushes upon the D2D target are owned by this client class!
        // During re-creation events, care must be taken to delete the brushes in the 
        // virtual Dispose handler.
        private SolidColorBrush m_BackgroundBrush;

        /// <summary>
        /// The ownership rule stated above applies to each brush below: every one must be released
        /// in Dispose and on render target re-creation.
        /// </summary>
        private SolidColorBrush m_BackdropGeometryBrush;

        private SolidColorBrush m_MouseCoordTextLabelBrush;

        /// <summary>
        /// One brush exists per info panel corner for labels and one per corner for data, so each
        /// corner can be coloured independently.
        /// </summary>
        private SolidColorBrush m_TopLeftInfoTextLabelBrush;
        private SolidColorBrush m_TopRightInfoTextLabelBrush;
        private SolidColorBrush m_BottomLeftInfoTextLabelBrush;
        private SolidColorBrush m_BottomRightInfoTextLabelBrush;

        /// <summary>
        /// These data brushes pair one to one with the four label brushes above.
        /// </summary>
        private SolidColorBrush m_TopLeftInfoTextDataBrush;
        private SolidColorBrush m_TopRightInfoTextDataBrush;
        private SolidColorBrush m_BottomLeftInfoTextDataBrush;
        private SolidColorBrush m_BottomRightInfoTextDataBrush;


        private SolidColorBrush m_ObjectTextBrush;

        private SolidColorBrush m_HighlightBrush;

        private SolidColorBrush m_PinBrush;

        /// <summary>
        /// Beacons use two brushes, one for the body and one for the top and bottom.
        /// </summary>
        private SolidColorBrush m_BeaconBodyBrush;
        private SolidColorBrush m_BeaconTopBottomBrush;

        private SolidColorBrush m_VehicleCRPBrush;

        private SolidColorBrush m_WayPointBrush;

        private SolidColorBrush m_VehicleReferencePointBrush;

        private SolidColorBrush m_GridLineBrush;

        private SolidColorBrush m_GridTextBrush;

        private SolidColorBrush m_CompassRingBrush;
        private SolidColorBrush m_NorthSymbolBrush;
        private SolidColorBrush m_NorthRingBrush;
        private SolidColorBrush m_BannerBrush;

        /// <summary>
        /// Hit and normal region brushes differ so that the region under the mouse stands out from
        /// the other regions.
        /// </summary>
        private SolidColorBrush m_RangeBearingBrush;
        private SolidColorBrush m_HitRegionBrush;
        private SolidColorBrush m_RegionBrush;

        /// <summary>
        /// Separate fill brushes allow the region interior to be coloured differently from its
        /// outline.
        /// </summary>
        private SolidColorBrush m_HitRegionFillBrush;
        private SolidColorBrush m_RegionFillBrush;

        // RunLine specific highlighter brushes...
        private SolidColorBrush m_RunLineActiveBrush;
        /// <summary>
        /// Run lines are drawn with the active or inactive brush depending on their state.
        /// </summary>
        private SolidColorBrush m_RunLineInActiveBrush;

        // Watch circle colouring scheme...
        private SolidColorBrush m_WatchCircleNotTriggeredBrush;
        /// <summary>
        /// The warning and alarm brushes below mark the watch circle states. The line brushes
        /// further down colour the related lines to match.
        /// </summary>
        private SolidColorBrush m_WatchCircleNotTriggeredFillBrush;
        private SolidColorBrush m_WatchCircleWarningBrush;
        private SolidColorBrush m_WatchCircleAlarmBrush;

        /// <summary>
        /// These line brushes pair with the watch circle warning and alarm brushes above.
        /// </summary>
        private SolidColorBrush m_WatchCircleWarningLineBrush;
        private SolidColorBrush m_WatchCircleAlarmLineBrush;


        private SolidColorBrush m_ErrorEllipseBrush;

        /// <summary>
        /// The transmit path has one brush. Receive paths are coloured by quality, with a separate
        /// brush when a reply is not used.
        /// </summary>
        private SolidColorBrush m_RangeLineTxBrush;
        private SolidColorBrush m_RangeLineRxNotUsedBrush;

        /// <summary>
        /// The three receive brushes grade a received path as good, so-so or bad.
        /// </summary>
        private SolidColorBrush m_RangeLineRxGoodBrush;
        private SolidColorBrush m_RangeLineRxSoSoBrush;
        private SolidColorBrush m_RangeLineRxBadBrush;

        private SolidColorBrush m_RangeLineInformationBrush;


        // Show ground vehicle Course Made Good (CMG) as arrows from previous waypoint to vehicle CRP?
        // This is off by default, as the CMD calculations are crude and awaiting the same algorithms in the
        // track engine code. However they are accurate when the code is a straight line, but any turns in
        // the line will look wrong.
        // IN FACT THIS VALUE IS NEVER CHANGED!! IT DOES NOT DISPLAY USEFUL AND ACCURATE INFORMATION!!!!
        // AND IS AWAITING ALGORITHM UPGRADES AT CELL TRACK ENGINE END!
        // LEAVE THIS ALWAYS FALSE BECAUSE THE ARROWS ARE DANGEROUS/INNACURATE/MISLEADING!!!
        private bool m_bShowCourseMadeGoodArrows;

        // Show larger bearing and range values? If this field is true, the application's font choice
        // is overriden!
        private bool m_bShowRangeBearingLargeFont;

        // Indication whether we are rendering a Polar grid...
        private bool m_bShowPolarGrid;

        // Indication whether we are rendering a NSEW grid with hydrophone compass rose...
        private bool m_bShowPolarCompassRing;

        // Indication whether we are rendering a NSEW grid...
        private bool m_bShowPolarNSEWAxes;

        // Indication whether we are rendering a raw acoustic positions...
        private bool m_bShowRawAcousticPositions;

        // Indication of whether we are rendering curved acoustic paths...
        private bool m_bShowCurvedAcousticPaths;

        // Indication whether there is an animatable beacon present...
        private bool m_bAnimatableBeaconExists;

        // A geometry caching mechanism is used to store the clipped backdrop
        // geometry with the global X/Y offset removed - i.e. the clip geometry
        // has been moved into the DXF LCS such that its aligned with the current
        // view...
        // This somewhat avoids calls to the geometry's Simplify and Move methods each time
        // the backdrop content is redrawn.
        // In effect, this field will be an open, but reduced polygon!
        private Geometry m_BackdropGeometryWithGlobalOffsetRemoved;

        // There is no practical point trying to save/restore the current drawing state 
        // block, as the current D2D implementation flushes all state back to default 
        // when EndDraw is called. Therefore, only style properties that need to be 
        // specific to our implementation are saved in this object during the first
        // frame...
        private DrawingStateBlock m_DrawingStateBlock;


        /// <summary>
        /// Selects which grid layout is drawn.
        /// </summary>
        private GridStyle m_GridStyle;


        // How the app behaves when the mouse moves...
        // Once the user has interactively finished moving an object around, the application 
        // defaults to the SELECT mode.
        private UIMode m_InteractionMode;

        /// <summary>
        /// The cursor is saved when panning starts so it can be restored once panning ends.
        /// </summary>
        private Cursor m_CursorBeforePan;


        // Graphical object currently under the mouse, if any...
        // Default is null.
        private ChartObject m_HoveredObject;

        // The object being moved at this time, if any...
        // Default is null.
        private ChartObject m_MovingObject;

        // A range bearing line that is currently hit under the mouse,
        // if any.
        private RangeBearingLine m_HitRangeBearingLine;

        // Such is the way the current engine implementation leads to a slight ground 
        // range error in range bearing lines it is necessary to adjust this once the 
        // user has finished dragging, by figuring out the fix times and using the 
        // navigator to get heave accurately. To do this, we need to know the current
        // range bearing line being dragged!!
        private RangeBearingLine m_CurrentDraggedRangeLine;

        // A run line template that is currently hit under the mouse,
        // if any.
        private RunLineTemplate m_HitRunLineTemplate;

        // Such is the way the current engine implementation leads to a slight ground 
        // range error in range bearing lines it is necessary to adjust this once the 
        // user has finished dragging, by figuring out the fix times and using the 
        // navigator to get heave accurately. To do this, we need to know the current
        // range bearing line being dragged!!
        private RunLineTemplate m_CurrentDraggedRunLineTemplate;

        // A poly region that is currently hit under the mouse,
        // if any.
        private PolyRegion m_HitRegion;

        // A poly region currently under construction, if any.
        // This doesn't even need to be published at the moment.
        private PolyRegion m_CurrentRegion;

        // Application level tracking of panning state...
        private bool m_bPanning;




        // Current index into the rendering of the calibrate beacon...
        // Will increment according to the number of frame, and the
        // interval length.
        private int m_CalibrateBeaconAnimationIndex;


        // This object is used to synchronise our rendering resources in the various
        // render target rebuilding cases. Required to overcome a system crash during
        // real time execution. EndDraw and other rendering operations occur inside
        // a C++ critical section anyway, but here we need to prevent other threads
        // from trying to disrupt the current render operations by virtue of implementing 
        // a .NET lock/unlock around certain resource building/rebuilding aspects
        // https://msdn.microsoft.com/en-us/library/system.threading.monitor.aspx
        private object m_RenderSyncObject;


        // Native D2D factory reference...
        private D2DFactory m_D2DFactory;


        // Native WIC factory reference...
        private ImagingFactory m_ImagingFactory;


        // Native DirectWrite factory reference...
        private DWriteFactory m_DirectWriteFactory;


        // Hardware/Software control for display device...
        private HwndRenderTarget m_HwndRenderTarget;


        // Hardware/Software command recording for printing/ offline saving of rendering display...
        private BitmapRenderTarget m_BitmapRenderTarget;


        // Software only control for GDI interop printing...
        private DCRenderTarget m_DCRenderTarget;


        // D2D rendering target reference. Which mode it is depends on how we 
        // set it up in UpdateRenderTarget.
        private RenderTarget m_CurrentRenderTarget;


        // Kill the render thread cleanly...
        private ManualResetEvent m_KillThreadEvent;


        // How do we render the GUI display...
        private RenderModes m_RenderMode;


        // Initialised state flag...
        private bool m_bIsInitialized;

        // Initialising state flag...
        private bool m_bIsInitializing;

        // Boolean indicator of IDisposable pattern status...
        private bool m_bDisposed;


        // Layer system to support hit clip geometries...
        private Layer m_Layer;


        // Bitmap for the overall background image used by the UI,
        // such as the D2D domes/metal corners logo...
        private D2DBitmap m_BackgroundBitmap;


        // Format object for the first row info panel. This char format object is responsible for the
        // top left labels and font. It is an independent client owned resource.
        private TextFormat m_TopLeftInfoTextLabelFormat;


        // Format object for the first row info panel. This char format object is responsible for the
        // top right labels and font. It is an independent client owned resource.
        private TextFormat m_TopRightInfoTextLabelFormat;


        // Format object for the second row info panel. This char format object is responsible for the
        // bottom left labels and font. It is an independent client owned resource.
        private TextFormat m_BottomLeftInfoTextLabelFormat;


        // Format object for the second row info panel. This char format object is responsible for the
        // bottom right labels and font. It is an independent client owned resource.
        private TextFormat m_BottomRightInfoTextLabelFormat;


        // Format object for the first row info panel. This char format object is responsible for the
        // top left labels and font. It is an independent client owned resource.
        private TextFormat m_TopLeftInfoTextDataFormat;


        // Format object for the first row info panel. This char format object is responsible for the
        // top right labels and font. It is an independent client owned resource.
        private TextFormat m_TopRightInfoTextDataFormat;


        // Format object for the second row info panel. This char format object is responsible for the
        // bottom left labels and font. It is an independent client owned resource.
        private TextFormat m_BottomLeftInfoTextDataFormat;


        // Format object for the second row info panel. This char format object is responsible for the
        // bottom right labels and font. It is an independent client owned resource.
        private TextFormat m_BottomRightInfoTextDataFormat;


        // D2D factory rendering text format object. Text format objects are responsible for the 
        // font itself, the size, big/small etc. It is an independent client owned resource.
        private TextFormat m_MouseCoordTextLabelFormat;


        // D2D factory rendering text format object. Text format objects are responsible for the 
        // font itself, the size, big/small etc. It is an independent client owned resource.
        private TextFormat m_ObjectTextFormat;


        // Char format objects are responsible for the font itself, the size, big/small etc.
        // This char format object is responsible for showing the current range/bearing line 
        // info. It is an independent client owned resource.
        private TextFormat m_RangeBearingTextFormat;


        // Char format objects are responsible for the font itself, the size, big/small etc.
        // This char format object is responsible for showing the current range/bearing line 
        // info. It is an independent client owned resource.
        // Used when m_bShowRangeBearingLargeFont is true.
        private TextFormat m_RangeBearingTextFormatLarger;


        // Char format objects are responsible for the font itself, the size, big/small etc.
        // This char format object is responsible for showing the current grid scale ring
        // distances. It is an independent client owned resource.
        // Used when polar style grids are enabled.
        private TextFormat m_GridTextFormat;


        // Char format objects are responsible for the font itself, the size, big/small etc.
        // Used when the GUI is in PLAY/LOAD mode, so display can be easily sported via CCTV etc.
        private TextFormat m_BannerTextFormat;


        // Cursors used for the various interaction modes...
        private Cursor m_HandCursor;
        /// <summary>
        /// A distinct cursor is kept for each interaction mode, so the current mode is visible from
        /// the pointer alone.
        /// </summary>
        private Cursor m_AddWPCursor;
        private Cursor m_RangeBearingCursor;
        private Cursor m_RunLineCursor;
        private Cursor m_CrossCursor;
        private Cursor m_MoveCursor;


        // D2D style stroke object. This stroke style represents the main geometry stroke...
        // It is an independent client owned resource.
        private StrokeStyle m_WatchCircleStrokeStyle;

        // D2D style stroke object. This stroke style represents drag-drop range/bearing 
        // line stroke...
        // It is an independent client owned resource.
        private StrokeStyle m_RangeBearingStrokeStyle;


        // D2D style stroke object. This stroke style represents RunLine template tracks...
        // It is an independent client owned resource.
        private StrokeStyle m_RunLineStrokeStyleSolid;


        // D2D style stroke object. This stroke style represents RunLine template gate tracks
        // composed dotted line from vehicle CRP to RunLine track line...
        // It is an independent client owned resource.
        private StrokeStyle m_RunLineStrokeStyleDotted;


        // D2D style stroke object. This stroke style represents the stroke that surrounds the main
        //  geometry that is the subject of a hit test.
        // It is an independent client owned resource.
        private StrokeStyle m_HitTestStrokeStyle;

        // D2D style stroke object. This stroke style represents the stroke that surrounds the north
        // symbol when the Ctrl key is held down. It does nothing unless m_bShowPolarCompassRing is true!
        // It is an independent client owned resource.
        private StrokeStyle m_NorthSymbolStrokeStyle;


        // D2D path geometry object. It represents the outline of the north symbol marker...
        // It is an independent client owned resource that is static and never needs rebuilding!
        private Geometry m_NorthSymbolGeometryOutLine;


        // D2D path geometry object. It represents the filled version of the north symbol marker...
        // It is an independent client owned resource that is static and never needs rebuilding!
        private Geometry m_NorthSymbolGeometryFill;


        // D2D path geometry object. It represents the letter N of the compass rose marker...
        // It is an independent client owned resource that is static and never needs rebuilding!
        private Geometry m_NorthNGeometryOutLine;


        // D2D path geometry object. It represents the body of a mobile style beacon in absolute 
        // screen xy coordinates. Direct D2D rendering GPU hardware can render path geometries quickly...
        // It is an independent client owned resource that is static and 
        // never needs rebuilding!
        private Geometry m_MobileBeaconGeometry;


        // D2D path geometry object. It represents the body of a reference style beacon in absolute 
        // screen xy coordinates. Direct D2D rendering GPU hardware can render path geometries quickly...
        // It is an independent client owned resource that is static and 
        // never needs rebuilding!
        private Geometry m_ReferenceBeaconGeometry;


        // Context menu object for pop up on the range/bearing line...
        private ContextMenuStrip m_DeleteRangeBearingLineContextMenu;
        // Menu item for the ctx menu...
        private ToolStripMenuItem m_DeleteRangeBearingLineMenuItem;


        // Context menu object for pop up on the run line template...
        private ContextMenuStrip m_DeleteRunLineTemplateContextMenu;
        // Menu item for the ctx menu...
        private ToolStripMenuItem m_DeleteRunLineTemplateMenuItem;


        // Context menu object for pop up on the polygonal region...
        private ContextMenuStrip m_DeleteRegionContextMenu;
        // Menu item for the ctx menu...
        private ToolStripMenuItem m_DeleteRegionMenuItem;


        // License manager object...
        private License m_Lc;


        // Backdrop .dxf file or memory string...
        private DxfModel m_BackdropDxfModel;

        #endregion Fields


        #region Properties

        // List of polygonal regions...
        public List<PolyRegion> Regions
        {
            get
            {
                // This returns the control's own list instance, not a copy. Adding or removing
                // regions through it changes what the control holds directly.
                return m_Regions;
            }
        }


        // Distance from the pinned object in metres, up to which a zoom event mouse action will adhere to...
        public double ZoomToFitDistanceRelativeToPinnedObject
        {
            get
            {
                return m_ZoomToFitDistanceMetresRelativeToPinnedObject;
            }
            // The value is stored as given, in metres, with no range check. Zero or negative
            // values are not rejected here.
            set
            {
                m_ZoomToFitDistanceMetresRelativeToPinnedObject = value;
            }
        }


        // Font height of the top left info panel data. Rebuilds the text format object...
        public float TopLeftInfoTextDataFontHeight
        {
            get
            {
                return m_TopLeftInfoTextDataFontHeight;
            }
            set
            {
                // Until the DirectWrite factory exists, assigning this property does nothing at
                // all: the new height is not stored and the getter keeps returning the old value.
                // A host that sets font sizes before the control has initialised must set them
                // again afterwards.
                if (m_DirectWriteFactory != null)
                {
                    // The height is stored before the format is rebuilt so the new format is
                    // created from the field. The value is passed to CreateTextFormat unchecked,
                    // so it must already be a usable positive font size.
                    m_TopLeftInfoTextDataFontHeight = value;

                    // The old format is released before it is replaced. Text formats here are
                    // client-owned resources and must be disposed explicitly. Assigning over the
                    // field without this would leave the previous format undisposed.
                    if (m_TopLeftInfoTextDataFormat != null)
                    {
                        m_TopLeftInfoTextDataFormat.Dispose();
                        m_TopLeftInfoTextDataFormat = null;
                    }

                    // The rebuilt format must keep the same face, weight, style, stretch and
                    // culture as the other info panel formats. Otherwise one panel renders
                    // differently from the rest after a size change. Only the height is meant to
                    // vary here.
                    m_TopLeftInfoTextDataFormat = m_DirectWriteFactory.CreateTextFormat("Arial", m_TopLeftInfoTextDataFontHeight,
                        FontWeight.Bold, FontStyle.Normal, FontStretch.Normal, CultureInfo.CurrentUICulture);
                    // Leading alignment is set again on every rebuild. A freshly created format
                    // does not inherit the alignment of the one it replaces.
                    m_TopLeftInfoTextDataFormat.TextAlignment = TextAlignment.Leading;
                }
            }
        }


        // Font height of the top right info panel data. Rebuilds the text format object...
        public float TopRightInfoTextDataFontHeight
        {
            get
            {
                return m_TopRightInfoTextDataFontHeight;
            }
            set
            {
                // As for the top-left data height, an assignment made before the DirectWrite
                // factory exists is discarded without being stored.
                if (m_DirectWriteFactory != null)
                {
                    m_TopRightInfoTextDataFontHeight = value;

                    // The previous format is disposed first so that each rebuild releases the
                    // client-owned format it replaces.
                    if (m_TopRightInfoTextDataFormat != null)
                    {
                        m_TopRightInfoTextDataFormat.Dispose();
                        m_TopRightInfoTextDataFormat = null;
                    }

                    // Only the height differs from the other info panel formats. Face, weight,
                    // style, stretch and culture must stay in step with them.
                    m_TopRightInfoTextDataFormat = m_DirectWriteFactory.CreateTextFormat("Arial", m_TopRightInfoTextDataFontHeight,
                        FontWeight.Bold, FontStyle.Normal, FontStretch.Normal, CultureInfo.CurrentUICulture);
                    m_TopRightInfoTextDataFormat.TextAlignment = TextAlignment.Leading;
                }
            }
        }


        // Font height of the bottom left info panel data. Rebuilds the text format object...
        public float BottomLeftInfoTextDataFontHeight
        {
            get
            {
                return m_BottomLeftInfoTextDataFontHeight;
            }
            set
            {
                // An assignment made before the DirectWrite factory exists is discarded, and the
                // getter keeps its earlier value.
                if (m_DirectWriteFactory != null)
                {
                    m_BottomLeftInfoTextDataFontHeight = value;

                    // The current format is released before its replacement is created, since this
                    // class owns and disposes its text formats.
                    if (m_BottomLeftInfoTextDataFormat != null)
                    {
                        m_BottomLeftInfoTextDataFormat.Dispose();
                        m_BottomLeftInfoTextDataFormat = null;
                    }

                    // This is rebuilt with the same parameters as the other info formats apart
                    // from height, so the bottom-left data stays visually consistent with the rest
                    // of the panel.
                    m_BottomLeftInfoTextDataFormat = m_DirectWriteFactory.CreateTextFormat("Arial", m_BottomLeftInfoTextDataFontHeight,
                        FontWeight.Bold, FontStyle.Normal, FontStretch.Normal, CultureInfo.CurrentUICulture);
                    m_BottomLeftInfoTextDataFormat.TextAlignment = TextAlignment.Leading;
                }
            }
        }


        // Font height of the bottom right info panel data. Rebuilds the text format object...
        public float BottomRightInfoTextDataFontHeight
        {
            get
            {
                return m_BottomRightInfoTextDataFontHeight;
            }
            set
            {
                // As with the other info font properties, nothing is stored until the DirectWrite
                // factory exists.
                if (m_DirectWriteFactory != null)
                {
                    m_BottomRightInfoTextDataFontHeight = value;

                    // The replaced format is disposed here rather than left to finalisation.
                    if (m_BottomRightInfoTextDataFormat != null)
                    {
                        m_BottomRightInfoTextDataFormat.Dispose();
                        m_BottomRightInfoTextDataFormat = null;
                    }

                    // The other info formats use the same face, weight, style, stretch and
                    // culture. Only the stored height differs.
                    m_BottomRightInfoTextDataFormat = m_DirectWriteFactory.CreateTextFormat("Arial", m_BottomRightInfoTextDataFontHeight,
                        FontWeight.Bold, FontStyle.Normal, FontStretch.Normal, CultureInfo.CurrentUICulture);
                    m_BottomRightInfoTextDataFormat.TextAlignment = TextAlignment.Leading;
                }
            }
        }


        // Font height of the top left info panel labels. Rebuilds the text format object...
        public float TopLeftInfoTextLabelFontHeight
        {
            get
            {
                return m_TopLeftInfoTextLabelFontHeight;
            }
            set
            {
                // Label heights follow the same rule as data heights: the value is kept only once
                // the DirectWrite factory is available.
                if (m_DirectWriteFactory != null)
                {
                    m_TopLeftInfoTextLabelFontHeight = value;

                    // The existing label format is disposed before the new one is assigned,
                    // keeping one live format per panel corner.
                    if (m_TopLeftInfoTextLabelFormat != null)
                    {
                        m_TopLeftInfoTextLabelFormat.Dispose();
                        m_TopLeftInfoTextLabelFormat = null;
                    }

                    // Labels use the same bold Arial as the data text. The label and data heights
                    // are independent, so they can be sized separately.
                    m_TopLeftInfoTextLabelFormat = m_DirectWriteFactory.CreateTextFormat("Arial", m_TopLeftInfoTextLabelFontHeight,
                        FontWeight.Bold, FontStyle.Normal, FontStretch.Normal, CultureInfo.CurrentUICulture);
                    m_TopLeftInfoTextLabelFormat.TextAlignment = TextAlignment.Leading;
                }
            }
        }


        // Font height of the top right info panel labels. Rebuilds the text format object...
        public float TopRightInfoTextLabelFontHeight
        {
            get
            {
                return m_TopRightInfoTextLabelFontHeight;
            }
            set
            {
                // An assignment made before the DirectWrite factory exists is ignored, and the
                // earlier height remains.
                if (m_DirectWriteFactory != null)
                {
                    m_TopRightInfoTextLabelFontHeight = value;

                    // The old format is released first so that repeated size changes do not
                    // accumulate undisposed text formats.
                    if (m_TopRightInfoTextLabelFormat != null)
                    {
                        m_TopRightInfoTextLabelFormat.Dispose();
                        m_TopRightInfoTextLabelFormat = null;
                    }

                    // This is created with the same settings as the other info formats apart from
                    // the stored height.
                    m_TopRightInfoTextLabelFormat = m_DirectWriteFactory.CreateTextFormat("Arial", m_TopRightInfoTextLabelFontHeight,
                        FontWeight.Bold, FontStyle.Normal, FontStretch.Normal, CultureInfo.CurrentUICulture);
                    m_TopRightInfoTextLabelFormat.TextAlignment = TextAlignment.Leading;
                }
            }
        }

        #endregion Properties
    }
}
