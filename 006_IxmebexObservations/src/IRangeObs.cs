using Ixmebex.Helpers;
using System.Collections.Generic;
using System;

namespace Ixmebex.Observations
{
    /// <summary>
    /// Range observation interface.
    /// </summary>
    public interface IRangeObs : IDataItem
    {
        /// <summary>
        /// Event ID.
        /// </summary>
        int EventID { get; set; }

        /// <summary>
        /// Travel time (transmit to receive time).
        /// </summary>
        TimeSpan TravelTime { get; set; }

        /// <summary>
        /// Indicates whether or not the travel time is valid.
        /// </summary>
        bool TravelTimeValid { get; set; }


        /// <summary>
        /// Signal Level dB (Maximum chirp signalto noise ratio).
        /// </summary>
        double SignalLevel { get; set; }

        /// <summary>
        /// SNR dB, M1 pressure to measured average in-band noise ratio.
        /// </summary>
        double SignalNoiseRatio { get; set; }

        /// <summary>
        /// Orientation
        /// </summary>
        double Doppler { get; set; }

        ///<summary>
        /// Standard Deviation of content report.
        ///</summary>
        TimeSpan RangeSD { get; set; }
        
        /// <summary>
        /// Length of the transmitted pulse.
        /// </summary>
        TimeSpan PulseLength { get; set; }

        ///<summary>
        /// List of paths through the comms graph
        ///</summary>
        List<INode> Nodes { get; set; }

        /// <summary>
        /// Read-only and computed by the implementation.
        /// </summary>
        bool Valid { get; }

        /// <summary>
        /// Receive channel identifier.
        /// </summary>
        int ChannelID { get; set; }

        /// <summary>
        /// Free text supplied by the producer.
        /// </summary>
        string Tag { get; set; }

        /// <summary>
        /// Gets total TaT
        /// </summary>
        TimeSpan GetTotalTaT();

        /// <summary>
        /// An optional vector solution attached to this range. It may be null.
        /// </summary>
        IBeaconVectorObs BeaconVectorObs { get; set; }

        /// <summary>
        /// Read-only diagnostics for the link.
        /// </summary>
        IDiagnostics Diagnostics { get; }

        /// <summary>
        /// Surface and water-column sound speeds, in metres per second.
        /// </summary>
        double SurfaceSV { get; set; }

        double ColumnSV { get; set; }
    }
}
