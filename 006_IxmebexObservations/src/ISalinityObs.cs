namespace Ixmebex.Observations
{
    /// <summary>
    /// Salinty observation interface.
    /// </summary>
    public interface ISalinityObs: IDataItem
    {
        /// <summary>
        /// In parts per thousand
        /// </summary>
        double Salinity  { get; set; }

        /// <summary>
        /// Set by the producer. Salinity is meaningful only when this is true.
        /// </summary>
        bool Valid { get; set; }
    }
}
