/*
 * Holds security and connection flags plus a few integers. The constructor sets every flag to
 * false and nWakeupSignal to -1; nAddress and nHPRChannel keep their default of 0.
 */
namespace WelvoRia
{
    public class CSCCommand
    {
        public int nAddress;				//Not Implemented
        public string szUID;
        public int nWakeupSignal;           //Depreciated
        public int nHPRChannel;             //SR support.

        public bool bCasiusMode;
        public bool bLocked;
        public bool bOverride;
        public bool bAuthenticated;
        public bool bCanBeDisconnected;
        public bool bBatteryConnected;
        public bool bTimeOut;
        public bool bValid;

        //25-Nov-2023
        public CSCCommand()
        {
            this.bCasiusMode = false;
            this.bLocked = false;
            this.bOverride = false;
            this.bValid = false;
            this.bTimeOut = false;
            this.bAuthenticated = false;
            this.bCanBeDisconnected = false;
            this.bBatteryConnected = false;
            this.nWakeupSignal = -1;
        }
    }
}
