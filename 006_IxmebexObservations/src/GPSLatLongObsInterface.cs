using System;
using System.ComponentModel;

namespace Ixmebex.Observations
{
    /// <summary>
    /// GPS fix quality format valid form RMC.GPS
    /// </summary>
    public enum GPSFixQuality : byte
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [Description("Unknown")]
        Unknown = 0xFF,

        /// <summary>
        /// Invalid
        /// </summary>
        [Description("Invalid")]
        Invalid = 0,

        /// <summary>
        /// Simple GPS fix
        /// </summary>
        [Description("Simple GPS")]
        GPS = 1,

        /// <summary>
        /// Differential
        /// </summary>
        [Description("DGPS")]
        DGPS = 2,

        /// <summary>
        /// Precise Position System
        /// </summary>
        [Description("PPS")]
        PPS = 3,

        /// <summary>
        /// Real-Time Kinematic Integer (ambiguity resolved)
        /// </summary>
        [Description("RTKfi")]
        RTKfi = 4,

        /// <summary>
        /// Real-Time Kinematic Float (ambiguity not resolved)
        /// </summary>
        [Description("RTK Float")]
        RTKfl = 5,

        /// <summary>
        /// Estimated
        /// </summary>
        [Description("Estimated")]
        Estim = 6,

        /// <summary>
        /// Manual
        /// </summary>
        [Description("Manual")]
        Manual = 7,

        /// <summary>
        /// Simulation
        /// </summary>
        [Description("Simulated")]
        Simul = 8
    }

    /// <summary>
    /// A GPS fix that combines lat-long, position and data-item members.
    /// </summary>
    public interface IGPSLatLongObs : ILatLongObs, IPositionObs, IDataItem
    {
        /// <summary>
        /// Fix quality
        /// </summary>
        GPSFixQuality Quality { get; set; }

        /// <summary>
        /// Horizontal Dilution of Precision
        /// </summary>
        double HDOP { get; set; }

        /// <summary>
        /// Geoidal Separation
        /// </summary>
        double GeoidalSeparation { get; set; }

        /// <summary>
        /// Satellites
        /// </summary>
        ushort Satellites { get; set; }

        /// <summary>
        /// UTC TIME
        /// </summary>
        DateTime UTCTime { get; set; }

        /// <summary>
        /// Age since differential correction
        /// </summary>
        double Age { get; set; }

        /// <summary>
        /// Corrections actually used from this differential station
        /// </summary>
        int StationID { get; set; }


        /// <summary>
        /// Is GPS quality valid, i.e. != None
        /// </summary>
        bool GPSValid { get; }
    }
}
