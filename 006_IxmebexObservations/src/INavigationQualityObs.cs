/*
 * Declares a data item of error figures for a navigation solution. Position and velocity errors
 * are each given as major and minor values with a direction, alongside separate depth, level,
 * heading and downward-velocity errors.
 */
namespace Ixmebex.Observations
{
    /// <summary>
    /// Navigation quality interface.
    /// </summary>
    public interface INavigationQualityObs : IDataItem
    {
        double PositionErrorMajor { get; set; }

        double PositionErrorMinor { get; set; }

        double PositionErrorDirectionMajor { get; set; }

        double DepthError { get; set; }

        double NorthLevelError { get; set; }

        double EastLevelError { get; set; }

        double HeadingError { get; set; }

        double VelocityErrorMajor { get; set; }

        double VelocityErrorMinor { get; set; }

        double VelocityErrorDirectionMajor { get; set; }

        double VelocityDownError { get; set; }
    }
}
