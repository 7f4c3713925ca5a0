/*
 * Merges the USBL range, range, vector and phase-data interfaces into one beacon observation, and
 * adds a calibration flag and a sound speed.
 */
namespace Ixmebex.Observations
{
    /// <summary>
    /// USBL beacon observation.
    /// </summary>
    public interface IUSBLBeaconObs : IUSBLRangeObs, 
                                        IRangeObs, 
                                        IDataItem,
                                        IUSBLVectorObs,
                                        IUSBLPhaseDataObs
    {
        bool IsCalibrated { get; set; }
                        
        double SoundSpeed { get; set; }
    }
}
