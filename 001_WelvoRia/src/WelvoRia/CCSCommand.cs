namespace WelvoRia
{
    /// <summary>
    /// Holder for CS reply fields; anything the constructor does not set starts at zero, false or
    /// null.
    /// </summary>
    public class CCSCommand
    {
        public int nAddress;
        public int nTAT;
        public int nBLK;
        public int nTXW;
        public int nRXW;
        public int nNPL;
        public int nSPL;		//SPEED_OF_SOUND_V2.6.8.0
        public int nTPL;
        public int nLG;
        public int nDET;
        public int nCIS;
        public int nPPR;
        public bool bEC;
        public bool bEU;
        public bool bME;
        public bool bRSP;
        public bool bOff;
        public int nAT;
        public string nATText;
        public bool bTimeOut;
        public bool bTelemError;

        //13-Mar-2018 - Stopped Decoding Pressure & Sound Velocity Messages & Keep Last Response
        public CCSCommand()
        {		//05-Jan-21: 26518:"Ping Pressure = 0" - Complying with ICD for Ping Pressure
            // These already have the int default, so the assignments only make the zero start
            // explicit.
            this.nPPR = 0;
            this.nSPL = 0; //SPEED_OF_SOUND_V2.6.8.0
            this.nDET = 0;
        }
    }
}
