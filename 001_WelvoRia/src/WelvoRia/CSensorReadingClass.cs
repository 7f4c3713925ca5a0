/*
 * One sensor reading: three double values, plus an error flag and nAgeOrError, both cleared by the
 * constructor.
 */
namespace WelvoRia
{
    public class CSensorReadingClass
    {
        public SENSORType eType;
        public string szSensorType;
        public double nReadingA;
        public double nReadingB;
        public double nReadingC;
        public bool bError;
        public int nAgeOrError;

        public CSensorReadingClass()
        {
            bError = false;
            nAgeOrError = 0;
        }
    }
}
