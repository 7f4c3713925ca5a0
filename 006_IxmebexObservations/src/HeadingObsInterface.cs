namespace Ixmebex.Observations
{
	/// <summary>
	/// Heading type enumeration.
	/// </summary>
	public enum HeadingType
	{
		/// <summary>
		/// Unknown
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// True
		/// </summary>
		True = 0,

		/// <summary>
		/// Magnetic
		/// </summary>
		Magnetic = 1,

		/// <summary>
		/// Grid
		/// </summary>
		Grid = 2
	}

    
    /// <summary>
    /// Heading observation interface.
    /// </summary>
    public interface IHeadingObs : IDataItem
    {
        /// <summary>
        /// In Radians
        /// </summary>
        double Heading { get; set; }

        /// <summary>
        /// Settable validity of the heading value. Valid below is read-only and derived by the
        /// implementation.
        /// </summary>
        bool HeadingValid { get; set; }

        /// <summary>
        /// Read-only summary validity.
        /// </summary>
        bool Valid { get; }

		/// <summary>
		/// Corrected from Geographic into Grid
		/// </summary>
        HeadingType HeadingType { get; set; }

        /// <summary>
        /// Standard deviation of Heading.
        /// </summary>
        double HeadingSD { get; set; }
    }
}
