namespace Ixmebex.Observations
{
    /// <summary>
    /// Sound speed structure.
    /// </summary>
    public interface ISoundSpeedObs : IDataItem
    {
        /// <summary>
        /// In meters per second
        /// </summary>
        double Speed { get; set; }

        /// <summary>
        /// Each quantity has its own validity flag.
        /// </summary>
        bool ValidSpeed { get; set; }

        /// <summary>
        /// In Meters
        /// </summary>
        double Depth { get; set; }

        /// <summary>
        /// Validity of Depth.
        /// </summary>
        bool ValidDepth { get; set; }

        /// <summary>
        /// In decibar
        /// </summary>
        double Pressure { get; set; }

        /// <summary>
        /// Validity of Pressure.
        /// </summary>
        bool ValidPressure { get; set; }

        /// <summary>
        /// In C
        /// </summary>
        double Temperature { get; set; }

        /// <summary>
        /// Validity of Temperature.
        /// </summary>
        bool ValidTemperature { get; set; }

        /// <summary>
        /// In parts per thousand
        /// </summary>
        double Salinity { get; set; }

        /// <summary>
        /// Validity of Salinity.
        /// </summary>
        bool ValidSalinity { get; set; }

        /// <summary>
        /// Read-only summary validity.
        /// </summary>
        bool Valid { get; }

        /// <summary>
        /// Read-only, and stricter than Valid as its name implies: it reflects all the flags.
        /// </summary>
        bool AllValid { get; }
    }
}
