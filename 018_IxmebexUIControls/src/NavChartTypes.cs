namespace Ixmebex.UIControls
{
    /// <summary>
    /// Names for NavChartControl.DisplayUnits, in the chart's units order (0 feet, 1 km, 2 m, 3 nm, 4 miles).
    /// </summary>
    public static class eDisplayUnits
    {
        public const int Metres = 2;
    }

    /// <summary>
    /// Names for NavChartControl.GridType; 1 is the crossed grid the radar windows use.
    /// </summary>
    public static class eGridType
    {
        public const int Crossed = 1;
    }
}
