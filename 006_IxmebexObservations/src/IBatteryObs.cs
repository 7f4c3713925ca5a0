namespace Ixmebex.Observations
{
    /// <summary>
    /// Battery observation interface.
    /// </summary>
    public interface IBatteryObs : IDataItem
    {
        /// <summary>
        /// In Volts
        /// </summary>
        double Voltage  { get; set; }

        /// <summary>
        /// Number of battery packs
        /// </summary>
        int Count { get; set; }

        /// <summary>
        /// Voltage valid flag.
        /// </summary>
        bool VoltageValid { get; set; }

        /// <summary>
        /// Battery count valid flag.
        /// </summary>
        bool CountValid { get; set; }
    }
}
