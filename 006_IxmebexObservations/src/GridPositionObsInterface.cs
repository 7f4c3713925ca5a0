using System;

namespace Ixmebex.Observations
{
    /// <summary>
    /// Indicates whether (and how) the depth channel is aided
    /// </summary>
    [Flags]
    public enum DepthAidingModes : uint
    {
        /// <summary>
        /// Depth channel not aided
        /// </summary>
        None = 0x00000000,

        /// <summary>
        /// Depth measurment aiding
        /// </summary>
        Measurement = 0x00000001,

        /// <summary>
        /// Manual depth aiding
        /// </summary>
        Manual = 0x00000002
    };


    /// <summary>
    /// Grid position observation.
    /// </summary>
    public interface IGridPositionObs : IPositionObs, IDataItem
	{
        /// <summary>
        /// Position X in meters.
        /// </summary>
        double X { get; set; }

        /// <summary>
        /// Position Y in meters.
        /// </summary>
        double Y { get; set; }

        /// <summary>
        /// Position depth in meters.
        /// </summary>
        double Z { get; set; }

        /// <summary>
        /// Read-only and computed by the implementation. It may require all three axis flags.
        /// </summary>
        bool Valid { get; }

        /// <summary>
        /// Per-axis validity flags that can be set separately from the coordinate values.
        /// </summary>
        bool XValid { get; set; }

        bool YValid { get; set; }

        bool ZValid { get; set; }

        /// <summary>
        /// Standard deviation of horizontal position.
        /// </summary>
        double HorizontalPositionSD { get; set; }

        /// <summary>
        /// Standard deviation of vertical (depth) position.
        /// </summary>
        double VerticalPositionSD { get; set; }

        
        /// <summary>
        /// UTM zone as an alphanumeric string (e.g. 33N)
        /// or an empty string if unknown.
        /// </summary>
        string UTMZone { get; set; }

        /// <summary>
		/// A user defined object that may be associated with this grid position.
        /// For example, a LatLongAlt object (with horizontal position SD and vertical 
        /// position SD).
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// Indicates whether (and how) the depth channel is aided
        /// </summary>
        DepthAidingModes DepthAidingMode { get; set; }

        /// <summary>
        /// True when backgrould filter attained correct filtering
        /// mode (PositionAiding)
        /// </summary>
        bool PositionAided { get; set; }
    }
}
