/*
 * Describes one sensor with a type value and four text fields.
 */
namespace WelvoRia
{
    public class CSensorClass
    {
        public SENSORType eType;
        public string szSensorType;
        public string szLowValue;
        public string szHighValue;
        public string szAccuracy;
    }
}
