using System;

namespace Simulation
{
    /// <summary>
    /// Acoustic environment used by the link set-up to estimate how much a signal weakens on its way.
    /// </summary>
    public class CEnvironment
    {
        /// <summary>
        /// One-way propagation loss in dB over dRange metres: spherical spreading (20 log10 R) plus
        /// Thorp's sea-water absorption at dFrequency Hz. The sound speeds and dDepth are the
        /// caller's conditions; Thorp's absorption does not depend on them.
        /// </summary>
        public double GetPropogationLoss(double dFrequency, double dSoundSpeedTx, double dSoundSpeedRx, double dDepth, double dRange)
        {
            double f2 = (dFrequency / 1000.0) * (dFrequency / 1000.0);
            double alphaPerKm = 0.11 * f2 / (1.0 + f2) + 44.0 * f2 / (4100.0 + f2) + 2.75e-4 * f2 + 0.003;
            return 20.0 * Math.Log10(Math.Max(dRange, 1.0)) + alphaPerKm * dRange / 1000.0;
        }
    }
}
