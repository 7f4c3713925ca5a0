// Stands in for the NAVCHARTAXLib COM interop types (tlbimp of the NavChartAX ActiveX control): the
// control's enums, its outgoing event interface, the event delegates and the sink helper that 007's
// event provider advises on the control's connection point.
using System;
using System.Runtime.InteropServices;

namespace NAVCHARTAXLib
{
    public enum ENavChartAXControlInteraction
    {
        NAVCHARTAX_INTERACTION_NONE,
        NAVCHARTAX_INTERACTION_CENTRE_OBJECT,
        NAVCHARTAX_INTERACTION_MEASURE
    }

    public enum ENavChartAXOrientation
    {
        NAVCHARTAX_ORIENTATION_NORTH_UP,
        NAVCHARTAX_ORIENTATION_BOW_UP
    }

    public delegate void _DNavChartAXEvents_OpenObjectPropertiesEventHandler();
    public delegate void _DNavChartAXEvents_OpenRadarPropertiesEventHandler();
    public delegate void _DNavChartAXEvents_OpenTextPropertiesEventHandler();
    public delegate void _DNavChartAXEvents_ChartRangeChangedEventHandler();
    public delegate void _DNavChartAXEvents_ObjectPositionChangedEventHandler();
    public delegate void _DNavChartAXEvents_MouseWheelMovedEventHandler(int nDelta);
    public delegate void _DNavChartAXEvents_LeftButtonDownEventHandler(int x, int y);
    public delegate void _DNavChartAXEvents_LeftButtonUpEventHandler(int x, int y);
    public delegate void _DNavChartAXEvents_RightClickOnRadarEventHandler(int x, int y);
    public delegate void _DNavChartAXEvents_RightClickOnInfoTextEventHandler(int x, int y);
    public delegate void _DNavChartAXEvents_RightClickOnCentreObjectEventHandler(int x, int y);
    public delegate void _DNavChartAXEvents_RightClickOnNonCentreObjectEventHandler(int x, int y);
    public delegate void _DNavChartAXEvents_MouseMovedEventHandler();
    public delegate void _DNavChartAXEvents_ChartRecentredEventHandler();
    public delegate void _DNavChartAXEvents_AddWayPointEventHandler(double dPositionX, double dPositionY);
    public delegate void _DNavChartAXEvents_FailedCreatingDirectDrawObjectEventHandler();
    public delegate void _DNavChartAXEvents_FailedSettingCooperativeLevelEventHandler();
    public delegate void _DNavChartAXEvents_FailedCreatingClipperEventHandler();
    public delegate void _DNavChartAXEvents_FailedSettingHWndEventHandler();
    public delegate void _DNavChartAXEvents_FailedCreatingPrimarySurfaceEventHandler();
    public delegate void _DNavChartAXEvents_FailedToSetClipperEventHandler();
    public delegate void _DNavChartAXEvents_FailedCreatingSecondarySurfaceEventHandler();
    public delegate void _DNavChartAXEvents_LineAddedEventHandler(int nSourceUID, int nDestUID);

    /// <summary>
    /// The control's outgoing event interface; its GUID is the one the event provider asks the
    /// connection point container for.
    /// </summary>
    [Guid("9c6cfdd1-4c43-4dd1-9d03-e35858f340e6")]
    public interface _DNavChartAXEvents
    {
        /// <summary>
        /// Unlike the interface in the imported interop assembly, this one has no ComImport,
        /// InterfaceIsIDispatch or DispId attributes. The runtime therefore treats it as an
        /// ordinary managed interface with default dual-interface dispatch IDs, not as the
        /// control's dispinterface.
        /// </summary>
        void OpenObjectProperties();
        void OpenRadarProperties();
        void OpenTextProperties();
        void ChartRangeChanged();
        void ObjectPositionChanged();
        void MouseWheelMoved(int nDelta);
        void LeftButtonDown(int x, int y);
        void LeftButtonUp(int x, int y);
        void RightClickOnRadar(int x, int y);
        void RightClickOnInfoText(int x, int y);
        void RightClickOnCentreObject(int x, int y);
        void RightClickOnNonCentreObject(int x, int y);
        void MouseMoved();
        void ChartRecentred();
        void AddWayPoint(double dPositionX, double dPositionY);
        void FailedCreatingDirectDrawObject();
        void FailedSettingCooperativeLevel();
        void FailedCreatingClipper();
        void FailedSettingHWnd();
        void FailedCreatingPrimarySurface();
        void FailedToSetClipper();
        void FailedCreatingSecondarySurface();
        void LineAdded(int nSourceUID, int nDestUID);
    }

    /// <summary>
    /// Subscribe and unsubscribe methods for each event, as the event provider implements them.
    /// </summary>
    public interface _DNavChartAXEvents_Event
    {
        /// <summary>
        /// The imported interface is marked ComEventInterface, which ties it to the event provider
        /// so that casting the control to it and calling add_ advises a sink. This stub has no such
        /// attribute, so these are plain interface methods and nothing is advised unless a class
        /// implements them.
        /// </summary>
        void add_OpenObjectProperties(_DNavChartAXEvents_OpenObjectPropertiesEventHandler NewDelegate);
        void remove_OpenObjectProperties(_DNavChartAXEvents_OpenObjectPropertiesEventHandler RemovedDelegate);
        void add_OpenRadarProperties(_DNavChartAXEvents_OpenRadarPropertiesEventHandler NewDelegate);
        void remove_OpenRadarProperties(_DNavChartAXEvents_OpenRadarPropertiesEventHandler RemovedDelegate);
        void add_OpenTextProperties(_DNavChartAXEvents_OpenTextPropertiesEventHandler NewDelegate);
        void remove_OpenTextProperties(_DNavChartAXEvents_OpenTextPropertiesEventHandler RemovedDelegate);
        void add_ChartRangeChanged(_DNavChartAXEvents_ChartRangeChangedEventHandler NewDelegate);
        void remove_ChartRangeChanged(_DNavChartAXEvents_ChartRangeChangedEventHandler RemovedDelegate);
        void add_ObjectPositionChanged(_DNavChartAXEvents_ObjectPositionChangedEventHandler NewDelegate);
        void remove_ObjectPositionChanged(_DNavChartAXEvents_ObjectPositionChangedEventHandler RemovedDelegate);
        void add_MouseWheelMoved(_DNavChartAXEvents_MouseWheelMovedEventHandler NewDelegate);
        void remove_MouseWheelMoved(_DNavChartAXEvents_MouseWheelMovedEventHandler RemovedDelegate);
        void add_LeftButtonDown(_DNavChartAXEvents_LeftButtonDownEventHandler NewDelegate);
        void remove_LeftButtonDown(_DNavChartAXEvents_LeftButtonDownEventHandler RemovedDelegate);
        void add_LeftButtonUp(_DNavChartAXEvents_LeftButtonUpEventHandler NewDelegate);
        void remove_LeftButtonUp(_DNavChartAXEvents_LeftButtonUpEventHandler RemovedDelegate);
        void add_RightClickOnRadar(_DNavChartAXEvents_RightClickOnRadarEventHandler NewDelegate);
        void remove_RightClickOnRadar(_DNavChartAXEvents_RightClickOnRadarEventHandler RemovedDelegate);
        void add_RightClickOnInfoText(_DNavChartAXEvents_RightClickOnInfoTextEventHandler NewDelegate);
        void remove_RightClickOnInfoText(_DNavChartAXEvents_RightClickOnInfoTextEventHandler RemovedDelegate);
        void add_RightClickOnCentreObject(_DNavChartAXEvents_RightClickOnCentreObjectEventHandler NewDelegate);
        void remove_RightClickOnCentreObject(_DNavChartAXEvents_RightClickOnCentreObjectEventHandler RemovedDelegate);
        void add_RightClickOnNonCentreObject(_DNavChartAXEvents_RightClickOnNonCentreObjectEventHandler NewDelegate);
        void remove_RightClickOnNonCentreObject(_DNavChartAXEvents_RightClickOnNonCentreObjectEventHandler RemovedDelegate);
        void add_MouseMoved(_DNavChartAXEvents_MouseMovedEventHandler NewDelegate);
        void remove_MouseMoved(_DNavChartAXEvents_MouseMovedEventHandler RemovedDelegate);
        void add_ChartRecentred(_DNavChartAXEvents_ChartRecentredEventHandler NewDelegate);
        void remove_ChartRecentred(_DNavChartAXEvents_ChartRecentredEventHandler RemovedDelegate);
        void add_AddWayPoint(_DNavChartAXEvents_AddWayPointEventHandler NewDelegate);
        void remove_AddWayPoint(_DNavChartAXEvents_AddWayPointEventHandler RemovedDelegate);
        void add_FailedCreatingDirectDrawObject(_DNavChartAXEvents_FailedCreatingDirectDrawObjectEventHandler NewDelegate);
        void remove_FailedCreatingDirectDrawObject(_DNavChartAXEvents_FailedCreatingDirectDrawObjectEventHandler RemovedDelegate);
        void add_FailedSettingCooperativeLevel(_DNavChartAXEvents_FailedSettingCooperativeLevelEventHandler NewDelegate);
        void remove_FailedSettingCooperativeLevel(_DNavChartAXEvents_FailedSettingCooperativeLevelEventHandler RemovedDelegate);
        void add_FailedCreatingClipper(_DNavChartAXEvents_FailedCreatingClipperEventHandler NewDelegate);
        void remove_FailedCreatingClipper(_DNavChartAXEvents_FailedCreatingClipperEventHandler RemovedDelegate);
        void add_FailedSettingHWnd(_DNavChartAXEvents_FailedSettingHWndEventHandler NewDelegate);
        void remove_FailedSettingHWnd(_DNavChartAXEvents_FailedSettingHWndEventHandler RemovedDelegate);
        void add_FailedCreatingPrimarySurface(_DNavChartAXEvents_FailedCreatingPrimarySurfaceEventHandler NewDelegate);
        void remove_FailedCreatingPrimarySurface(_DNavChartAXEvents_FailedCreatingPrimarySurfaceEventHandler RemovedDelegate);
        void add_FailedToSetClipper(_DNavChartAXEvents_FailedToSetClipperEventHandler NewDelegate);
        void remove_FailedToSetClipper(_DNavChartAXEvents_FailedToSetClipperEventHandler RemovedDelegate);
        void add_FailedCreatingSecondarySurface(_DNavChartAXEvents_FailedCreatingSecondarySurfaceEventHandler NewDelegate);
        void remove_FailedCreatingSecondarySurface(_DNavChartAXEvents_FailedCreatingSecondarySurfaceEventHandler RemovedDelegate);
        void add_LineAdded(_DNavChartAXEvents_LineAddedEventHandler NewDelegate);
        void remove_LineAdded(_DNavChartAXEvents_LineAddedEventHandler RemovedDelegate);
    }

    /// <summary>
    /// One advised sink: passes each event to the delegate set for it, if any.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DNavChartAXEvents_SinkHelper : _DNavChartAXEvents
    {
        public int m_dwCookie;
        public _DNavChartAXEvents_OpenObjectPropertiesEventHandler m_OpenObjectPropertiesDelegate;
        public _DNavChartAXEvents_OpenRadarPropertiesEventHandler m_OpenRadarPropertiesDelegate;
        public _DNavChartAXEvents_OpenTextPropertiesEventHandler m_OpenTextPropertiesDelegate;
        public _DNavChartAXEvents_ChartRangeChangedEventHandler m_ChartRangeChangedDelegate;
        public _DNavChartAXEvents_ObjectPositionChangedEventHandler m_ObjectPositionChangedDelegate;
        public _DNavChartAXEvents_MouseWheelMovedEventHandler m_MouseWheelMovedDelegate;
        public _DNavChartAXEvents_LeftButtonDownEventHandler m_LeftButtonDownDelegate;
        public _DNavChartAXEvents_LeftButtonUpEventHandler m_LeftButtonUpDelegate;
        public _DNavChartAXEvents_RightClickOnRadarEventHandler m_RightClickOnRadarDelegate;
        public _DNavChartAXEvents_RightClickOnInfoTextEventHandler m_RightClickOnInfoTextDelegate;
        public _DNavChartAXEvents_RightClickOnCentreObjectEventHandler m_RightClickOnCentreObjectDelegate;
        public _DNavChartAXEvents_RightClickOnNonCentreObjectEventHandler m_RightClickOnNonCentreObjectDelegate;
        public _DNavChartAXEvents_MouseMovedEventHandler m_MouseMovedDelegate;
        public _DNavChartAXEvents_ChartRecentredEventHandler m_ChartRecentredDelegate;
        public _DNavChartAXEvents_AddWayPointEventHandler m_AddWayPointDelegate;
        public _DNavChartAXEvents_FailedCreatingDirectDrawObjectEventHandler m_FailedCreatingDirectDrawObjectDelegate;
        public _DNavChartAXEvents_FailedSettingCooperativeLevelEventHandler m_FailedSettingCooperativeLevelDelegate;
        public _DNavChartAXEvents_FailedCreatingClipperEventHandler m_FailedCreatingClipperDelegate;
        public _DNavChartAXEvents_FailedSettingHWndEventHandler m_FailedSettingHWndDelegate;
        public _DNavChartAXEvents_FailedCreatingPrimarySurfaceEventHandler m_FailedCreatingPrimarySurfaceDelegate;
        public _DNavChartAXEvents_FailedToSetClipperEventHandler m_FailedToSetClipperDelegate;
        public _DNavChartAXEvents_FailedCreatingSecondarySurfaceEventHandler m_FailedCreatingSecondarySurfaceDelegate;
        public _DNavChartAXEvents_LineAddedEventHandler m_LineAddedDelegate;

        public void OpenObjectProperties() { if (m_OpenObjectPropertiesDelegate != null) m_OpenObjectPropertiesDelegate(); }
        public void OpenRadarProperties() { if (m_OpenRadarPropertiesDelegate != null) m_OpenRadarPropertiesDelegate(); }
        public void OpenTextProperties() { if (m_OpenTextPropertiesDelegate != null) m_OpenTextPropertiesDelegate(); }
        public void ChartRangeChanged() { if (m_ChartRangeChangedDelegate != null) m_ChartRangeChangedDelegate(); }
        public void ObjectPositionChanged() { if (m_ObjectPositionChangedDelegate != null) m_ObjectPositionChangedDelegate(); }
        public void MouseWheelMoved(int nDelta) { if (m_MouseWheelMovedDelegate != null) m_MouseWheelMovedDelegate(nDelta); }
        public void LeftButtonDown(int x, int y) { if (m_LeftButtonDownDelegate != null) m_LeftButtonDownDelegate(x, y); }
        public void LeftButtonUp(int x, int y) { if (m_LeftButtonUpDelegate != null) m_LeftButtonUpDelegate(x, y); }
        public void RightClickOnRadar(int x, int y) { if (m_RightClickOnRadarDelegate != null) m_RightClickOnRadarDelegate(x, y); }
        public void RightClickOnInfoText(int x, int y) { if (m_RightClickOnInfoTextDelegate != null) m_RightClickOnInfoTextDelegate(x, y); }
        public void RightClickOnCentreObject(int x, int y) { if (m_RightClickOnCentreObjectDelegate != null) m_RightClickOnCentreObjectDelegate(x, y); }
        public void RightClickOnNonCentreObject(int x, int y) { if (m_RightClickOnNonCentreObjectDelegate != null) m_RightClickOnNonCentreObjectDelegate(x, y); }
        public void MouseMoved() { if (m_MouseMovedDelegate != null) m_MouseMovedDelegate(); }
        public void ChartRecentred() { if (m_ChartRecentredDelegate != null) m_ChartRecentredDelegate(); }
        public void AddWayPoint(double dPositionX, double dPositionY) { if (m_AddWayPointDelegate != null) m_AddWayPointDelegate(dPositionX, dPositionY); }
        public void FailedCreatingDirectDrawObject() { if (m_FailedCreatingDirectDrawObjectDelegate != null) m_FailedCreatingDirectDrawObjectDelegate(); }
        public void FailedSettingCooperativeLevel() { if (m_FailedSettingCooperativeLevelDelegate != null) m_FailedSettingCooperativeLevelDelegate(); }
        public void FailedCreatingClipper() { if (m_FailedCreatingClipperDelegate != null) m_FailedCreatingClipperDelegate(); }
        public void FailedSettingHWnd() { if (m_FailedSettingHWndDelegate != null) m_FailedSettingHWndDelegate(); }
        public void FailedCreatingPrimarySurface() { if (m_FailedCreatingPrimarySurfaceDelegate != null) m_FailedCreatingPrimarySurfaceDelegate(); }
        public void FailedToSetClipper() { if (m_FailedToSetClipperDelegate != null) m_FailedToSetClipperDelegate(); }
        public void FailedCreatingSecondarySurface() { if (m_FailedCreatingSecondarySurfaceDelegate != null) m_FailedCreatingSecondarySurfaceDelegate(); }
        public void LineAdded(int nSourceUID, int nDestUID) { if (m_LineAddedDelegate != null) m_LineAddedDelegate(nSourceUID, nDestUID); }
    }
}
