namespace Ixmebex.Observations
{
    /// <summary>
    /// Pitch and roll interface.
    /// </summary>
    public interface IPitchRollObs : IDataItem
    {
        /// <summary>
        /// In Radians
        /// </summary>
        double Pitch { get; set; }

        /// <summary>
        /// In Radians
        /// </summary>
        double Roll { get; set; }


        /// <summary>
        /// Read-only combination of the pitch and roll flags.
        /// </summary>
        bool PitchRollValid { get; }

        /// <summary>
        /// Per-axis flags that can be set separately.
        /// </summary>
        bool RollValid { get; set; }

        bool PitchValid { get; set; }

        /// <summary>
        /// Read-only overall validity.
        /// </summary>
        bool Valid { get; }


        /// <summary>
        /// Standard deviation of pitch and roll.
        /// </summary>
        double AttitudeSD { get; set; }


        /// <summary>
        /// The attitude source type (if known).
        /// </summary>
        AttitudeType AttitudeType { get; set; }
    }
}
