namespace Ixmebex.Observations
{
    /// <summary>
    /// Temperature observation interface.
    /// </summary>
    public interface ITemperatureObs : IDataItem
    {
        /// <summary>
        /// In C
        /// </summary>
        double Temperature { get; set; }

        /// <summary>
        /// Set by the producer. Temperature is meaningful only when this is true.
        /// </summary>
        bool Valid { get; set; }
    }
}
