using System;

namespace Ixmebex.UI
{
    /// <summary>
    /// The kinds of item the chart holds. None and All are used as filters; the two drag points are
    /// the handles of regions and range/bearing lines.
    /// </summary>
    public enum ObjectType
    {
        None,
        All,
        ArrayBeacon,
        MobileBeacon,
        CalibratingBeacon,
        SubseaVehicle,
        SurfaceVehicle,
        WayPoint,
        VehicleReferencePoint,
        RegionDragPoint,
        RangeBearingLineDragPoint
    }

    /// <summary>What a mouse drag or click on the chart does.</summary>
    public enum UIMode
    {
        Pan,
        MouseCoordinates,
        AddWayPoint,
        DrawRangeBearingLine,
        MoveObject,
        EditRunLineTemplate,
        DrawRegion
    }

    public enum RenderModes
    {
        HwndRenderTarget,
        DCRenderTarget,
        BitmapRenderTargetOnPaint,
        BitmapRenderTargetRealTime
    }

    /// <summary>The four corner info texts; combined as flags.</summary>
    [Flags]
    public enum InfoBox
    {
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 4,
        BottomRight = 8
    }

    public enum AcousticPathState
    {
        Transmit,
        ReceiveGreen,
        ReceiveAmber,
        ReceiveRed,
        ReceiveDeepSkyBlue,
        Information
    }

    /// <summary>Display units; metres are the internal unit (see ChartUnits).</summary>
    public enum Unit
    {
        DistanceMetres,
        DistanceMilliMetres,
        DistanceInternationalFeet,
        DistanceUSSurveyFeet,
        LatLong
    }

    public enum WatchStatus
    {
        NotTriggered,
        NotTriggeredWarning,
        NotTriggeredAlarm,
        Warning,
        Alarm
    }

    /// <summary>The position slots of a chart object; Primary, A and B index its three states.</summary>
    public enum AdditionalType
    {
        Primary = 0,
        A = 1,
        B = 2,
        LonLat = 3
    }

    public enum RunLineType
    {
        None,
        LawnMower,
        TramLines,
        Cardinal,
        Circle
    }

    public enum ChartOrientation
    {
        NorthUp,
        BowUp,
        SternUp
    }

    public enum GridStyle
    {
        None,
        Absolute,
        Relative
    }

    /// <summary>How an object's position history is drawn; a state's index picks its style.</summary>
    public enum HistoryStyle
    {
        Circle,
        Plus,
        Cross,
        Square,
        JoinedLines
    }

    /// <summary>AutoCAD colour index values with a special meaning in DXF group code 62.</summary>
    public enum ACI : uint
    {
        ByBlock = 0,
        White = 7,
        ByLayer = 256
    }

    public static class Units
    {
        /// <summary>DXF line weight (group code 370) values with a special meaning.</summary>
        public enum Width
        {
            ByLayer = -1,
            ByBlock = -2,
            Default = -3
        }
    }
}
