// Stand-in for the acoustic unit: everything the simulated unit knows about itself. Commands read
// and change it, so a value set by one command is read back by the next poll.
using System.Collections.Generic;

namespace UnitSimulator
{
    internal partial class UnitState
    {
        // Identity (US, FS, SC)
        public int Address = 1234;
        public uint UID = 0x00A1B2C3;
        public string Serial = "1234";
        public string SubSerial = "007";
        public string DepthRating = "3000";
        public string Type = "8262-000";
        public string FirmwareVersion = "2.6.0.25";
        public string PcbVersion = "3";
        public string Transducer = "OMNI";
        public string Band = "MF";
        public int[] PowerLevels = { 184, 187, 190 };
        public int Functionality = 0x41F;           // FL bits: TCVR, HPR, SMS, MODEM, NAV ...
        public bool ReleasePresent = true;
        public bool GC6Present = false;

        // Acoustic settings (CS); "stored" copy is what SC:...,STR;CS last saved.
        public readonly Dictionary<string, int> Settings = new Dictionary<string, int>
        {
            { "TAT", 80 }, { "BLK", 100 }, { "TXW", 0 }, { "RXW", 0 }, { "NPL", 184 }, { "SPL", 0 },
            { "TPL", 187 }, { "LG", 20 }, { "DET", 0 }, { "CIS", 6 }, { "PPR", 0 }, { "EC", 0 },
            { "EU", 0 }, { "ME", 0 }, { "RSP", 0 }, { "AT", 0 }, { "OFF", 0 },
        };
        public Dictionary<string, int> StoredSettings;

        // Security and wake-up (SC)
        public int WakeupTone = 1;
        public int HPRChannel = 0;
        public bool CasiusMode = false;
        public bool Locked = false;
        public bool Override = false;
        public bool Authenticated = true;
        public bool CanBeDisconnected = true;
        public bool BatteryConnected = true;

        // Battery (VS)
        public int BatteryID = 1;
        public string BatteryType = "TL123456";
        public double BatteryCapacity = 14.0;       // Ah
        public double BatteryUsed = 2.1;            // Ah, grows with every acoustic command
        public double BatteryTemperature = 21.5;
        public bool ExternalPower = false;

        // Serial ports (PORT): baud rate and config flags per port
        public readonly int[] PortBaud = { 9600, 115200 };
        public readonly int[] PortConfig = { 0, 0 };

        // Diagnostics (DIAG)
        public readonly List<string> Diagnostics = new List<string>();

        // Receiver array: element count, per-element phase (degrees) and delay (microseconds);
        // CalTable holds the phase offsets written by the last CALL without TST.
        public int Elements = 5;
        public double[] ElementPhase = { 0.0, 12.5, -7.25, 3.75, 21.0 };
        public double[] ElementDelay = { 0.0, 0.4, -0.3, 0.2, 0.6 };
        public double[] CalTable = new double[5];
        public double LoopbackTime = 136.0;
        public double CpuTemperature = 37.5;

        // Water around the unit: noise floor (dB), a tone (Hz, dB above floor) and the beacons
        // that answer on the discovery channels (address -> correlation score).
        public double NoiseFloor = 35.0;
        public double ToneFrequency = 30000.0;
        public double ToneLevel = 30.0;
        public int LastGain = 20;
        public readonly Dictionary<int, double> Beacons = new Dictionary<int, double>
        {
            { 101, 0.82 }, { 1205, 0.61 }, { 1703, 0.7 }, { 5, 0.9 },
        };

        // Monitor (MON:)
        public string MonitorTx = "";
        public bool MonitorRunning = false;

        public double BatteryLeftPercent => 100.0 * (BatteryCapacity - BatteryUsed) / BatteryCapacity;
        public double BatteryVoltage => BatteryConnected ? 18.0 + 7.0 * BatteryLeftPercent / 100.0 : 0.0;
    }
}
