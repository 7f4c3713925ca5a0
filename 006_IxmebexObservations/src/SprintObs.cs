/*
 * Holds a range, a heading and a bearing fixed at construction. The class is serializable and has
 * no setters, so an instance cannot change after it is built.
 */
using System;

namespace Ixmebex.Observations
{
    [Serializable]
    public class SprintObs
    {
        double m_dRange;
        double m_dHeading;
        double m_dBearing;

        /// <summary>
        /// Stores the three values exactly as given, without any checks.
        /// </summary>
        public SprintObs(double dRange, double dHeading, double dBearing)
        {
            m_dRange = dRange;
            m_dHeading = dHeading;
            m_dBearing = dBearing;
        }

        public double Range
        {
            get
            {
                return m_dRange;
            }
        }

        public double Heading
        {
            get
            {
                return m_dHeading;
            }
        }

        public double Bearing
        {
            get
            {
                return m_dBearing;
            }
        }
    }
}
