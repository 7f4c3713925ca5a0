/*
 * Carries raw pitch/roll and heading observations, the frame they are relative to and a longevity
 * in seconds to event handlers. Each value is fixed at construction and exposed read-only.
 */
using System;
using Ixmebex.UID;

namespace Ixmebex.Observations
{
    public class RawPitchRollHeadingEventArgs : EventArgs
    {
        private IHeadingObs m_Heading;
        private IPitchRollObs m_PitchRoll;
        private ReferenceFrameUID m_RelativeTo;
        private double m_dLongevityInSeconds = Double.NaN;

        /// <summary>
		/// Construct a new instance.
		/// </summary>
		public RawPitchRollHeadingEventArgs(IHeadingObs headingObs, IPitchRollObs pitchRollObs, ReferenceFrameUID relativeTo, double dLongevityInSeconds)
        {
            m_Heading = headingObs;
            m_PitchRoll = pitchRollObs;
            m_RelativeTo = relativeTo;
            m_dLongevityInSeconds = dLongevityInSeconds;
        }


		public IHeadingObs Heading
        {
            get
            {
                return m_Heading;
            }
        }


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


        /// <summary>
        /// Returns the caller's value unchanged, with no unit conversion or range check, so NaN or
        /// a negative value passes straight through.
        /// </summary>
        public double LongevityInSeconds
        {
            get 
            { 
                return m_dLongevityInSeconds; 
            }
        }
    }
}
