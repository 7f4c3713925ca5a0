/*
 * Holds the fields of a status reply, including a fixed table of sensor descriptions. The
 * constructor clears every flag and sets nElements and nValidSensors to 0. It also fills all ten
 * sensor slots before any reply is applied, so code that writes into them needs no allocation.
 */
namespace WelvoRia
{
    public class CFSCommand
    {
        public int nAddress;
        public string szUID;
        public int nFL;                 //FM = ">"; pI returned Firmware Level                //17-May-2012: "make it Firmware LEVEL"
        public string szFV, szPV, szBand, szTDR, szFL;
        public string[] szPower;
        public bool bTimeOut;
        public bool bValid;
        public bool bClassD;
        public bool bReleasePresent;
        public bool bReleaseWantsAScrew;
        public bool m_bGC6Present;  //02-Feb-2022

        //23-Feb-11 - Second Layer Support
        public int nElements;

        //17-May-12 - Generic Sensors
        public int nValidSensors;
        public CSensorClass[] cSensors;

        public CFSCommand()
        {
            bClassD = false;
            bValid = false;
            bReleasePresent = false;
            bReleaseWantsAScrew = false;
            m_bGC6Present = false;
            nElements = 0;

            nValidSensors = 0;
            // Each of the ten slots gets its own new object, so any index from 0 to 9 is non-null
            // right after construction.
            cSensors = new CSensorClass[10];
            for (int i = 0; i < 10; i++)
            {
                cSensors[i] = new CSensorClass();
            }
        }
    }
}
