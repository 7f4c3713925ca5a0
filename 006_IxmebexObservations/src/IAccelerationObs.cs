namespace Ixmebex.Observations
{
    /// <summary>
    /// Acceleration interface.
    /// </summary>
    public interface IAccelerationObs : IDataItem
    {
        /// <summary>
        /// In Meters/s
        /// </summary>
        double X { get; set; }

        /// <summary>
        /// In Meters/s
        /// </summary>
        double Y { get; set; }

        /// <summary>
        /// In Meters/s
        /// </summary>
        double Z { get; set; }

        /// <summary>
        /// Read-only and computed by the implementation from the per-axis flags.
        /// </summary>
        bool Valid { get; }

        /// <summary>
        /// Per-axis validity flags, settable independently of the value they describe.
        /// </summary>
        bool XValid { get; set; }

        bool YValid { get; set; }

        bool ZValid { get; set; }
    }
}
