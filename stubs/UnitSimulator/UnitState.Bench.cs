// Stand-in for the acoustic unit: what the bench tests and the admittance tool read from it
// (self test parts, loopback, the receive array's element admittance and build data).
namespace UnitSimulator
{
    internal partial class UnitState
    {
        // iWand / uCOMM bench (PFL, TEST, LBK, MR, SID, WAND)
        public string PicLock = "";
        public bool Loopback = false;               // LBK:1 loops the transmitter into the receiver
        public int TestMode = 0;                    // TEST:104,1 sets 104
        public int SystemID = 120;
        public string PortType = "USB";
        public int TelemetryRate = 200;             // RPSKv2 telemetry rate of ALS replies
        public readonly string[] SelfTestParts = { "RAM", "FLASH", "GPS", "DISPLAY", "BATTERY" };
        public double FlashFree = 0.4;              // fraction of the data flash still free

        // Receive array admittance (ADM*): a Butterworth-Van Dyke model per element, static
        // capacitance C0 (pF), series resonance (Hz) and Q; the as-built copy is what the array
        // measured when it was made. The sweep defaults are the client's (30 kHz, 60 Hz, 512).
        // Element D is damaged: it has lost over a quarter of its capacitance since it was built.
        public int AdmStart = 30000, AdmStep = 60, AdmSteps = 512;
        public double[] AdmC0 = { 340.0, 348.0, 330.0, 250.0, 342.0 };
        public double[] AdmResonance = { 56000.0, 56300.0, 55700.0, 56200.0, 55900.0 };
        public double[] AdmQ = { 20.0, 19.0, 22.0, 18.0, 20.0 };
        public double[] AdmBuiltC0 = { 340.0, 348.0, 340.0, 345.0, 342.0 };
        public int AdmElement = 1;                  // element of the last ADMR/ADMM
        public bool AdmAsBuilt = true;
        public double AdmReference = 200000.0;      // calibration resistor, ohms
        public int BuildDay = 12, BuildMonth = 3, BuildYear = 2021, ArraySerial = 4321, ArrayBatch = 5;
        public string ArrayType = "8021-002-C1";
    }
}
