namespace Ixmebex.Observations
{
    /// <summary>
    /// Speed interface.
    /// </summary>
    public interface ISpeedObs : IDataItem
    {
        /// <summary>
        /// In Meters/s
        /// </summary>
        double Speed  { get; set; }

        /// <summary>
        /// Set by the producer. Speed is meaningful only when this is true.
        /// </summary>
        bool Valid { get; set; }
    }
}
