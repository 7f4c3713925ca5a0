namespace Ixmebex.Observations
{
    /// <summary>
    /// Beacon sensor observation interface.
    /// </summary>
    public interface IBeaconSensorObs : IDataItem
    {
        /// <summary>
        /// Beacon address.
        /// </summary>
        int BeaconAddress { get; set; }


        /// <summary>
        /// Depth in Meters
        /// </summary>
        double Depth  { get; set; }

        /// <summary>
        /// Pitch in Radians
        /// </summary>
        double Pitch { get; set; }

        /// <summary>
        /// Roll in Radians
        /// </summary>
        double Roll { get; set; }

        /// <summary>
        /// Heading in Radians
        /// </summary>
        double Heading { get; set; }

        /// <summary>
        /// AttitudeType
        /// </summary>
        AttitudeType AttitudeType { get; set; }

        /// <summary>
        /// Temperature in Degrees C
        /// </summary>
        double Temperature { get; set; }

		///<summary>
        /// Local sound speed in meters/second
		///</summary>
        double SoundSpeed { get; set; }


        /// <summary>
        /// Depth validity flag.
        /// </summary>
        bool DepthValid { get; set; }

        /// <summary>
        /// Pitch validity flag.
        /// </summary>
        bool PitchValid { get; set; }

        /// <summary>
        /// Roll validity flag.
        /// </summary>
        bool RollValid { get; set; }

        /// <summary>
        /// Heading validity flag.
        /// </summary>
        bool HeadingValid { get; set; }
        
        /// <summary>
        /// Temperature validity flag.
        /// </summary>
        bool TemperatureValid { get;set;}

		///<summary>
		///Sound Speed Valid flag
		///</summary>
        bool SoundSpeedValid { get;set;}


        /// <summary>
        /// Depth requested flag.
        /// </summary>
        bool DepthRequested { get; set; }

        /// <summary>
        /// Pitch requested flag.
        /// </summary>
        bool PitchRequested { get; set; }

        /// <summary>
        /// Roll requested flag.
        /// </summary>
        bool RollRequested { get; set; }

        /// <summary>
        /// Heading requested flag.
        /// </summary>
        bool HeadingRequested { get; set; }

        /// <summary>
        /// Temperarture requested flag.
        /// </summary>
        bool TemperatureRequested { get; set; }

		///<summary>
		///Sound Speed requested flag.
		/// </summary>
        bool SoundSpeedRequested { get; set; }
    }
}
