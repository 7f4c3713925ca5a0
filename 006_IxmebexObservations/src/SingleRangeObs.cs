using System;
using Ixmebex.Helpers;
using Ixmebex.UID;

namespace Ixmebex.Observations
{
    /// <summary>
    /// Represents a single acoustic range measurement from a sensor
    /// </summary>
    [Serializable]
    public class SingleRangeObs
    {
        /// <summary>
        /// Range value
        /// </summary>
        private double m_dRange;

        /// <summary>
        /// Device UID
        /// </summary>
        private DeviceUID m_DeviceUID;


        /// <summary>
        /// Ctr
        /// </summary>
        public SingleRangeObs(double dRange, DeviceUID deviceUID)
        {
            // Stored as given. No range or sign check is made, and there is no unit beyond what
            // the producer supplies.
            m_dRange = dRange;
            m_DeviceUID = deviceUID;
        }


        /// <summary>
        /// Range value
        /// </summary>
        public double Range
        {
            // Read-only after construction. Instances are serializable and immutable.
            get => m_dRange;
        }

        /// <summary>
        /// Device UID
        /// </summary>
        public DeviceUID DeviceUID
        {
            // Identifies the sensor that produced the range. It may be null, since the constructor
            // does not check it.
            get => m_DeviceUID;
        }
    }
}
