// Stand-in for the acoustic unit: what an HPT transceiver reports about itself on the bench
// (self tests STST:1/STST:2, power supplies PSU, hardware check CKHW, tank receive test RXTST).
namespace UnitSimulator
{
    internal partial class UnitState
    {
        public string FirmwareDate = "2024-03-01";
        public string FpgaVersion = "1.4.0.7";
        public bool AdmittanceStored = true;        // admittance data in EEPROM
        public bool RxBoardA = true;
        public bool RxBoardB = false;
        public double ArrayDiameter = 0.12;         // m
        public bool I2COk = true;
        public string LanAddress = "10.0.0.20";
        public double InclineX = 0.4, InclineY = -1.1;   // degrees
        public bool InclinometerOk = true;
        public double Rail3V3 = 3.31, Rail5V = 5.02, RailMinus5V = -5.03;   // volts
        public bool VB1Good = true, VB2Good = true, VB1Trip = false, VB2Trip = false;
        public int Transmissions = 0;               // TXTST pulses sent
        public int Resets = 0;
        public string RxTestChannel = null;         // RXTST channel while the receive test is on
        public int RxTestPings = 0;                 // pings heard in it
    }
}
