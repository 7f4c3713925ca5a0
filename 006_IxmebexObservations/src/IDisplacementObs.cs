namespace Ixmebex.Observations
{
    /// <summary>
    /// Displacement interface.
    /// </summary>
    public interface IDisplacementObs : IDataItem
    {
        /// <summary>
        /// In Meters
        /// </summary>
        double Surge { get; set; }

        /// <summary>
        /// In Meters
        /// </summary>
        double Sway { get; set; }

        /// <summary>
        /// In Meters
        /// </summary>
        double Heave { get; set; }


        /// <summary>
        /// Read-only summary derived from the three per-axis flags.
        /// </summary>
        bool Valid { get; }

        /// <summary>
        /// Per-axis flags that can be set separately.
        /// </summary>
        bool SurgeValid { get; set; }

        bool SwayValid { get; set; }

        bool HeaveValid { get; set; }
    }
}
