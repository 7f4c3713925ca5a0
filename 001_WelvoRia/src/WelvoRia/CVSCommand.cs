namespace WelvoRia
{
    /// <summary>
    /// The numeric battery fields start at 0 and the flags false. Only validity, battery type and
    /// wakeup signal are set in the constructor.
    /// </summary>
    public class CVSCommand
    {
        public int nAddress;
        public int nWakeupSignal;
        public int nHPRChannel;         //SR for MDL-DC
        public int nBatteryID;
        public string szBatteryType;    //Empty string is LIOCL. String is: "TLXXXXXX".
        public double nBatteryVoltage;    //In Volts
        public double nBatteryCurrent;    //In Amps
        public double nBatteryCapacity;   //In Amp Hr
        public double nBatteryCapacityLeft;				//A Gauge Based on Serial Data Only - Power Level Display - Percentage of % (or mAH from MPDB)	//28-Nov-2013: Changed to Capacity (ie mAh) used from MPDB and Runtime (Time_Left)
        public double nBatteryTemperature;	//In Celcius
        public bool bTimeOut;
        public bool bValid;
        public bool bExternalPower;	//Bad name really - Primary Power. No longer being used. 
        public bool bCharging;

        ///<summary>
        ///Battery V2 - U_V=(Multiple) - Copied from CSCCommand.cs ("Security Check")<para/>
        ///</summary>
        public CVSCommand()
        {
            this.bValid = false;
            this.szBatteryType = "";
            // -1 keeps an unreported wakeup signal apart from 0, as in CSCCommand.
            this.nWakeupSignal = -1;
        }
    }
}
