using System;
using System.Collections.Generic;

using Ixmebex;
using Ixmebex.Observations;
using Ixmebex.UID;

namespace Ixmebex.Filters
{
	/// <summary>
	/// Notification that a buffered frame slot output component has been computed changed.
	/// </summary>
	[Serializable]
	public class BufferedReferenceFramePositionChangedEventArgs : EventArgs
	{
        /// <summary>
        /// Created empty and exposed only through a getter, so callers fill this list in place. The
        /// same list instance is shared with every handler of the event.
        /// </summary>
        private List<IDataItem> m_PositionUpdates = new List<IDataItem>();


		/// <summary>
		/// Notification that a buffered frame slot output component has been computed.
		/// </summary>
		/// <param name="withRespectTo">relative to</param>
		public BufferedReferenceFramePositionChangedEventArgs( ReferenceFrameUID withRespectTo )
		{
			// May be null; nothing checks it. Handlers read it as the frame that the queued
			// updates are relative to.
			WithRespectToReferenceFrameUID = withRespectTo;
		}

		/// <summary>
		/// Gets or sets the with respect to uid.
		/// </summary>
		/// <value>
		/// The with respect to uid.
		/// </value>
		public ReferenceFrameUID WithRespectToReferenceFrameUID { get; set; }

        /// <summary>
        /// Gets the position updates.
        /// </summary>
        /// <value>
        /// The position updates.
        /// </value>
        public List<IDataItem> PositionUpdates
        {
            // Returns the live list, not a copy. A handler that adds or removes items changes what
            // later handlers see.
            get { return m_PositionUpdates; }
        }
	}
}
