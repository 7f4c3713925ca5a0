/*
 * Holds up to ten sensor readings; the constructor fills every slot with a new CSensorReadingClass
 * and sets nValidSensors to 0.
 */
namespace WelvoRia
{
    public class CSENSCommand
    {
        public int nAddress;
        public bool bValid;
        public bool bTimeOut;
        public int nValidSensors;
        public CSensorReadingClass[] cSensors;

        public CSENSCommand()
        {
            nValidSensors = 0;
            cSensors = new CSensorReadingClass[10];
            for (int i = 0; i < 10; i++)
            {
                cSensors[i] = new CSensorReadingClass();
            }
        }
    }
}
