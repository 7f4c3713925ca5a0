// Stand-in for the acoustic unit: what the bench tests and the admittance tool read from it
// (self test parts, loopback, the receive array's element admittance and build data).
namespace UnitSimulator
{
    internal partial class UnitState
    {
        // iWand / uCOMM bench (PFL, TEST, LBK, MR, SID, WAND, TXTST, CKHW)
        public string PicLock = "";
        public bool Loopback = false;               // LBK:1 loops the transmitter into the receiver
        public int TestMode = 0;                    // TEST:104,1 sets 104
        public int SystemID = 120;
        public string PortType = "USB";
        public int TonesSent = 0;
        public readonly string[] SelfTestParts = { "RAM", "FLASH", "GPS", "DISPLAY", "BATTERY" };
        public double FlashFree = 0.4;              // fraction of the data flash still free

        // Receive array admittance (ADM*): a Butterworth-Van Dyke model per element, static
        // capacitance C0 (pF), series resonance (Hz) and Q; the as-built copy is what the array
        // measured when it was made. The sweep defaults are the client's (30 kHz, 60 Hz, 512).
        public int AdmStart = 30000, AdmStep = 60, AdmSteps = 512;
        public double[] AdmC0 = { 1500.0, 1540.0, 1455.0, 1620.0, 1510.0 };
        public double[] AdmResonance = { 45000.0, 45500.0, 44600.0, 46000.0, 45200.0 };
        public double[] AdmQ = { 8.0, 7.5, 8.5, 7.0, 8.0 };
        public double[] AdmBuiltC0 = { 1500.0, 1540.0, 1500.0, 1620.0, 1510.0 };
        public int AdmElement = 1;                  // element of the last ADMR/ADMM
        public bool AdmAsBuilt = true;
        public double AdmReference = 200000.0;      // calibration resistor, ohms
        public int BuildDay = 12, BuildMonth = 3, BuildYear = 2021, ArraySerial = 4321, ArrayBatch = 5;
        public string ArrayType = "8021-002-C1";
    }
}
