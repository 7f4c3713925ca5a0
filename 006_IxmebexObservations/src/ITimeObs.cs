using System;

namespace Ixmebex.Observations
{
    /// <summary>
	/// Time observation interface.
	/// </summary>
	public interface ITimeObs: IDataItem
	{
        /// <summary>
        /// date time 
        /// </summary>
        DateTime Time { get;set; }


        /// <summary>
        /// Set by the producer. Time is meaningful only when this is true.
        /// </summary>
        bool Valid { get; set; }
	}
}
