namespace Ixmebex.Observations
{
    /// <summary>
    /// Velocity observation interface.
    /// </summary>
    public interface IVelocityObs : IDataItem
    {
        /// <summary>
        /// In Meters/s
        /// </summary>
        double X  { get; set; }

        /// <summary>
        /// In Meters/s
        /// </summary>
        double Y { get; set; }

        /// <summary>
        /// In Meters/s
        /// </summary>
        double Z { get; set; }


        /// <summary>
        /// Read-only and computed by the implementation.
        /// </summary>
        bool Valid { get; }

        /// <summary>
        /// Per-axis flags that can be set separately.
        /// </summary>
        bool XValid { get; set; }

        bool YValid { get; set; }

        bool ZValid { get; set; }
    }
}
