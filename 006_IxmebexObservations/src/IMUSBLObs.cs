namespace Ixmebex.Observations
{
    /// <summary>
    /// MUSBL observation.
    /// </summary>
    public interface IMUSBLObs : IDataItem
    {
        /// <summary>
        /// Beacon address of rejected beacon.
        /// </summary>
        ushort BeaconAddr { get; set; }

        /// <summary>
        /// Beacon had acoustic timeout, imdicates residual is true/false.
        /// If false then esidual holds beacon reject code.
        /// </summary>
        bool RejectAcoustic { get; set; }

        /// <summary>
        /// The beacon reject code.  See MUSBL index on reject_residual.
        /// </summary>
        ushort RejectCode { get; set; }
    }
}
