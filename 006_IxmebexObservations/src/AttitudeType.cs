/*
 * Lists the possible sources of an observation's attitude. Each member carries a Description
 * attribute with the same text as its name, and each numeric value is set explicitly.
 */
using System.ComponentModel;

namespace Ixmebex.Observations
{
    /// <summary>
    /// Attitude source type.
    /// </summary>
    public enum AttitudeType
    {
        /// <summary>
        /// Unknown is -1 rather than 0, so a default-initialised AttitudeType holds
        /// TransceiverInclinometer, not Unknown. The values skip 3, 5 and 6, so casting any of
        /// those ints gives an unnamed value.
        /// </summary>
        [Description("Unknown")]
        Unknown = -1,

        [Description("TransceiverInclinometer")]
        TransceiverInclinometer = 0,

        [Description("BeaconInclinometerPulsePosition")]
        BeaconInclinometerPulsePosition = 1,

        [Description("BeaconInclinometerTelemetry")]
        BeaconInclinometerTelemetry = 2,

        [Description("LodeStarInertial")]
        LodeStarInertial = 4,

        [Description("VRU")]
        VRU = 7,

        [Description("LodestarAHRS")]
        LodestarAHRS = 8,

        [Description("TransceiverAHRSAugmented")]
        TransceiverAHRSAugmented = 9
    }
}
