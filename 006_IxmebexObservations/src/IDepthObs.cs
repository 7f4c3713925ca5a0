namespace Ixmebex.Observations
{
    /// <summary>
    /// Depth observation interface.
    /// </summary>
    public interface IDepthObs : IDataItem
    {
        /// <summary>
        /// In Meters
        /// </summary>
        double Depth { get; set; }

        /// <summary>
        /// Set by the producer. Depth is meaningful only when this is true.
        /// </summary>
        bool Valid { get; set; }


        /// <summary>
        /// In Meters
        /// </summary>
        double SD { get; set; }
    }
}
