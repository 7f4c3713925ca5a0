namespace Ixmebex.Observations
{
    /// <summary>
    /// Latlong observation.
    /// </summary>
    public interface ILatLongObs : IPositionObs, IDataItem
    {
        /// <summary>
        /// In Radians
        /// </summary>
        double Latitude { get; set; }

        /// <summary>
        /// In Radians
        /// </summary>
        double Longitude { get; set; }

        /// <summary>
        /// In meters
        /// </summary>
        double Altitude { get; set; }

        /// <summary>
        /// Read-only overall validity. LatLongOnlyValid below ignores altitude.
        /// </summary>
        bool Valid { get; }

        /// <summary>
        /// Usable for horizontal position even when altitude is not valid.
        /// </summary>
        bool LatLongOnlyValid { get; }

        /// <summary>
        /// Per-component flags that can be set independently.
        /// </summary>
        bool LatitudeValid { get; set; }

        bool LongitudeValid { get; set; }

        bool AltitudeValid { get; set; }

        /// <summary>
        /// In meters
        /// </summary>
        double HorizontalPositionSD { get; set; }

        /// <summary>
        /// In meters
        /// </summary>
        double VerticalPositionSD { get; set; }

        /// <summary>
        /// Indicates whether (and how) the depth channel is aided
        /// </summary>
        DepthAidingModes DepthAidingMode { get; set; }

        /// <summary>
        /// True when backgrould filter attained correct filtering
        /// mode (PositionAiding)
        /// </summary>
        bool PositionAided { get; set; }
    }
}
