namespace Ixmebex.Observations
{
    /// <summary>
    /// Pressure observation interface.
    /// </summary>
    public interface IPressureObs : IDataItem
    {
        /// <summary>
        /// In db
        /// </summary>
        double Pressure  { get; set; }

        /// <summary>
        /// Set by the producer. Pressure is meaningful only when this is true.
        /// </summary>
        bool Valid { get; set; }
    }
}
