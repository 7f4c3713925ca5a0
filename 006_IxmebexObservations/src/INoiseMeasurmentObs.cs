using System.Collections.Generic;

namespace Ixmebex.Observations
{
    /// <summary>
    /// Noise measurment interface
    /// </summary>
    public interface INoiseMeasurmentObs : IDataItem
    {
        /// <summary>
        /// Wideband noise in db
        /// </summary>
        double WidebandNoisedB { get; set; }

        /// <summary>
        /// Wideband input signal in db
        /// </summary>
        double WidebandLeveldB  { get; set; }

        /// <summary>
        /// Measured Preamp gain in db
        /// </summary>
        double WidebandGaindB { get; set; }

        /// <summary>
        /// Narrowband gain in db
        /// </summary>
        int NarrowBandGaindB  { get; set; }
     
        /// <summary>
        /// Nosie sampled at 100 Hz intervals. 
        /// A double DataSetItem containing Frequency (Hz) and Value (dB)
        /// </summary>
        Dictionary<double, double> NoiseMeasurementData { get; set; }
    }
}
