namespace Ixmebex.Observations
{
    /// <summary>
    /// INS position carrying its own attitude, quality and velocity sub-observations. Any of these
    /// may be null.
    /// </summary>
    public interface IINSLatLongObs : ILatLongObs, IPositionObs, IDataItem
    {
        IPitchRollHeadingObs PitchRollHeading { get; set; }

        INavigationQualityObs NavigationQuality { get; set; }

        IVelocityObs Velocity { get; set; }

        /// <summary>
        /// True once the INS has initialised.
        /// </summary>
        bool Initialised { get; set; }

        /// <summary>
        /// The age since the *most recent* external aiding observation
        /// </summary>
        double Age { get; set; }

        /// <summary>
        /// An integrity indicator whose scale is set by the producer.
        /// </summary>
        int Integrity { get; set; }
    }
}
