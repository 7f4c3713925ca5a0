using Ixmebex.Helpers;

namespace Ixmebex.Observations
{
    /// <summary>
    /// Long baseline vector observation
    /// </summary>
    public interface IBeaconVectorObs
    {
        /// <summary>
        /// USBL observation.
        /// </summary>
        IUSBLVectorObs Vector { get; }

        /// <summary>
        /// Diagnostic.
        /// </summary>
        IDiagnostics Diagnostics { get; }

        /// <summary>
        /// In metres per second, the speed used for this vector.
        /// </summary>
        double SoundVelocity { get; set; }

        /// <summary>
        /// True when the vector comes from a calibrated system.
        /// </summary>
        bool Calibrated { get; set; }

        /// <summary>
        /// Formatting is relative to the given common time base.
        /// </summary>
        string ToString(CommonTime commonTime);


        string ToString(string type, CommonTime commonTime);
    }
}
