namespace Ixmebex.UI
{
    /// <summary>
    /// Injected by the host (D2DChartCore.InjectGeodesyInterface) to show grid positions in metres
    /// as latitude and longitude text when the chart unit is LatLong.
    /// </summary>
    public interface IGeodesyHelper
    {
        void ConvertGridToLatLong(double easting, double northing, out string longitude, out string latitude);
    }
}
