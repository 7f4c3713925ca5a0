namespace Ixmebex.Observations
{
    /// <summary>
    /// Inertial sensor bias estimates. Gyro biases are in radians per second and the accelerometer
    /// biases are in the units stated below.
    /// </summary>
    public interface IDXMatrixObs : IDataItem
    {
        /// <summary>
        /// In Radians/s
        /// </summary>
        double BiasGyroX { get; set; }

        /// <summary>
        /// In Radians/s
        /// </summary>
        double BiasGyroY { get; set; }

        /// <summary>
        /// In Radians/s
        /// </summary>
        double BiasGyroZ { get; set; }
 
        /// <summary>
		/// In Meters/s
		/// </summary>
        double BiasAccelX { get; set; }

        /// <summary>
		/// In Meters/s
        /// </summary>
        double BiasAccelY { get; set; }

        /// <summary>
        /// In Meters/s
        /// </summary>
        double BiasAccelZ { get; set; }
    }
}
