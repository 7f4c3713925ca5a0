/*
 * Carries a reference frame's updated position and attitude to handlers of a position-changed
 * event. It also carries the frame the data is relative to, an editable flag and a bows-up flag.
 * The five constructors fill different subsets of the fields. Whatever a constructor does not set
 * keeps its default, so handlers must expect null for Position, Heading, PitchRoll or LatLong and
 * false for the flags. Every property is read-only, so the contents are fixed once built.
 */
using System;

namespace Ixmebex.Filters
{
	using Ixmebex.Observations;
    using Ixmebex.UID;

	/// <summary>
	/// Event arguments for reference frame position change event.
	/// </summary>
	[Serializable]
	public class ReferenceFramePositionChangedEventArgs: EventArgs
	{
		private IGridPositionObs m_Position;
		private IHeadingObs m_Heading;
		private IPitchRollObs m_PitchRoll;
		/// <summary>
		/// Set by the four constructors that take bEditable; the attitude-only constructor leaves
		/// it false.
		/// </summary>
		private bool m_bEditable;
		private ReferenceFrameUID m_RelativeTo;
		private ILatLongObs m_LatLong;
        /// <summary>
        /// Only constructors with a bBowsUp argument can make this true; the other two leave it
        /// false.
        /// </summary>
        private bool m_bBowsUp;
		
		
		/// <summary>
		/// Construct a new instance.
		/// </summary>
        public ReferenceFramePositionChangedEventArgs( IGridPositionObs position, ReferenceFrameUID relativeTo, bool bEditable, bool bBowsUp )
		{
			m_Position = position;
			m_RelativeTo = relativeTo;
			m_bEditable = bEditable;
			m_bBowsUp = false;
            m_bBowsUp = bBowsUp;
		}

		/// <summary>
		/// Construct a new instance.
		/// </summary>
		public ReferenceFramePositionChangedEventArgs( IGridPositionObs position, ReferenceFrameUID relativeTo, bool bEditable, IPitchRollObs pr, IHeadingObs h )
		{
			m_Position = position;
			m_RelativeTo = relativeTo;
			m_bEditable = bEditable;
			m_PitchRoll = pr;
			m_Heading = h;
		}


        /// <summary>
        /// The only constructor that fills LatLong; every other overload leaves it null.
        /// </summary>
        public ReferenceFramePositionChangedEventArgs(IGridPositionObs position, ReferenceFrameUID relativeTo, bool bEditable, IPitchRollObs pr, IHeadingObs h, ILatLongObs INSLatLong, bool bBowsUp)
        {
            m_Position = position;
            m_RelativeTo = relativeTo;
            m_bEditable = bEditable;
            m_PitchRoll = pr;
            m_Heading = h;
            m_LatLong = INSLatLong;
            m_bBowsUp = bBowsUp;
        }

		/// <summary>
		/// Construct a new instance.
		/// </summary>
		public ReferenceFramePositionChangedEventArgs( IGridPositionObs position, ReferenceFrameUID relativeTo, IHeadingObs heading, bool bEditable, bool bBowsUp )
		{
			m_Position = position;
			m_Heading = heading;
			m_RelativeTo = relativeTo;
			m_bEditable = bEditable;
            m_bBowsUp = bBowsUp;
		}

		/// <summary>
		/// Construct a new instance.
		/// </summary>
		public ReferenceFramePositionChangedEventArgs(IHeadingObs headingObs, IPitchRollObs pitchRollObs, ReferenceFrameUID relativeTo )
		{
			// In this attitude-only update, Position is null, so handlers must check it before
			// reading a grid position.
			m_Position = null;
			m_Heading = headingObs;
			m_PitchRoll = pitchRollObs;
			m_RelativeTo = relativeTo;
            m_bBowsUp = false;
		}


		public IGridPositionObs Position
		{
			get
			{
				return m_Position;
			}
		}

		
		/// <summary>
		/// Left unset, and so null, only by the first constructor, which takes no heading.
		/// </summary>
		public IHeadingObs Heading
		{
			get
			{
				return m_Heading;
			}
		}

		public bool BowsUp
		{
			get
			{                
				return m_bBowsUp;
			}
		}

		/// <summary>
		/// Filled only by the two constructors that take pr and by the attitude-only constructor;
		/// null otherwise.
		/// </summary>
		public IPitchRollObs PitchRoll
		{
			get
			{
				return m_PitchRoll;
			}
		}

		public ReferenceFrameUID RelativeTo
		{
			get
			{
				return m_RelativeTo;
			}
		}


		public bool Editable
		{
			get
			{
				return m_bEditable;
			}
		}


        /// <summary>
        /// Gets the lat long.
        /// </summary>
        /// <value>
        /// The lat long.
        /// </value>
        public ILatLongObs LatLong
        {
            get
            {
                return m_LatLong;
            }
        }

	}
}
