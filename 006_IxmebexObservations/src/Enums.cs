namespace Ixmebex.Observations
{
	/// <summary>
	/// Data Retrieval Methods Enumeration
	/// </summary>
	public enum eDataRetrievalMethod
	{
		/// <summary>
		/// deliver the full set of data rather than any selected range in time
		/// or index as it was available at the start of data acquisition. Data 
		/// which becomes available after this point is unavailable and shall not 
		/// be delivered through this method.
		/// </summary>
		Full,

		/// <summary>
		/// deliver data items in time slice mode i.e. according to a start and a 
		/// stop time as available at the start of data acquisition. Data which 
		/// becomes available after this point is unavailable and shall not be 
		/// delivered through this method.
		/// </summary>
		TimeSliced,

		/// <summary>
		/// must have a start and a stop time as available at start of data 
		/// acquisition and must keep to deliver data items which become 
		/// available until the client explicitly stops data acquisition 
		/// (i.e. asynchronous data sharing). This method may be used to retrieve 
		/// data interleaved i.e. in case new data becomes available the data 
		/// available up to the time of the previous and all the new data may be 
		/// retrieved.
		/// </summary>
		TimeInterleaved
	}

	/// <summary>
	/// Filter ID Enumeration
	/// </summary>
	public enum eFilterID
	{
		/// <summary>
		/// Least squares filter
		/// </summary>
		LeastSquares = 1,

		/// <summary>
		/// Kalman filter
		/// </summary>
		Kalman = 2,

		/// <summary>
		/// Ins passthrough filter
		/// </summary>
		INSPassthrough = 3,

		/// <summary>
		/// Sprint rins filter
		/// </summary>
		SprintFilter = 4
	}

}
