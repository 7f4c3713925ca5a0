/*
 * Declares a USBL range that both implements and holds a range, a vector and phase data as
 * settable parts, plus internal pitch and roll values.
 */
using System;

namespace Ixmebex.Observations
{
    public interface IUSBLRangeObs : IRangeObs,
                                        IDataItem,
                                        IUSBLVectorObs,
                                        IUSBLPhaseDataObs
    {
        IRangeObs Range { get; set; }

        IUSBLVectorObs USBLVector { get; set; }

        IUSBLPhaseDataObs USBLPhaseData { get; set; }

        double InternalRoll { get; set; }

        double InternalPitch { get; set; }
    }
}
