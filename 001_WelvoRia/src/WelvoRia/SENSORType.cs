namespace WelvoRia
{
    /// <summary>Kinds of sensor a unit lists in its FS reply and reads in its SENS reply.</summary>
    public enum SENSORType
    {
        ST_TEMP, ST_PRESSURE, ST_SSPEED, ST_USBL, ST_GPS, ST_SUPER_SHORT_BASELINE, ST_INCLINOMETER
    }
}
