/*
 * Carries two positioning trees, each a list of sets of reference-frame UIDs, from whoever raises
 * a tree-changed event to its handlers. The constructor stores both lists by reference without
 * copying or null checks. The properties return those same instances, so a change made to a list
 * by either side after the event is visible to the other.
 */
using System;
using System.Collections.Generic;

using Ixmebex;
using Ixmebex.Observations;
using Ixmebex.UID;

namespace Ixmebex.Filters
{
	/// <summary>
	/// Notification that positioning tree has been changed.
	/// </summary>
	[Serializable]
	public class PositioningTreeChangedEventArgs : EventArgs
	{
		private List<HashSet<ReferenceFrameUID>> m_PositioningTree;
		private List<HashSet<ReferenceFrameUID>> m_FilteredPositioningTree;

		/// <summary>
		/// Construct a new instance.
		/// </summary>
		public PositioningTreeChangedEventArgs( List<HashSet<ReferenceFrameUID>> PositioningTree, 
                                                List<HashSet<ReferenceFrameUID>> FilteredPositioningTree
												)
		{
			m_PositioningTree = PositioningTree;
			m_FilteredPositioningTree = FilteredPositioningTree;
		}


		public List<HashSet<ReferenceFrameUID>> PositioningTree
		{
			get
			{
				return m_PositioningTree;
			}
		}

		public List<HashSet<ReferenceFrameUID>> FilteredPositioningTree
		{
			get
			{
				return m_FilteredPositioningTree;
			}
		}
	}
}
