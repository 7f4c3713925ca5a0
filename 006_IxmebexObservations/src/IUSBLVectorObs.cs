namespace Ixmebex.Observations
{
    /// <summary>
    /// USBL vector observation interface.
    /// </summary>
    public interface IUSBLVectorObs : IDataItem
    {
        /// <summary>
        /// X component of the 3D Vector
        /// </summary>
        double Jx { get; set; }


        /// <summary>
        /// Y component of the 3D Vector
        /// </summary>
        double Jy { get; set; }


        /// <summary>
        /// Z component of the 3D Vector
        /// </summary>
        double Jz { get; set; }


        /// <summary>
        /// A single flag covers all three vector components.
        /// </summary>
        bool JxJyJzValid { get; set; }

        ///<summary>
        /// Number of USBL Samples used per estimate.
        ///</summary>
        double FrequencyHz { get; set; }

        /// <summary>
        /// QBsum
        /// </summary>
        double QJSum { get; set; }
         
        ///<summary>
        /// Number of good samples per multi-fix estimate
        ///</summary>
        int GoodSamples { get; set; }

        /// <summary>
        ///  Directional prediction error from USBL estimate (RMS)
        /// </summary>
        double DirectionSD { get; set; }
    }
}
