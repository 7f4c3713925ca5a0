// Stand-in for the acoustic unit: the state the unit settings page's commands read and change.
using System.Collections.Generic;

namespace UnitSimulator
{
    internal partial class UnitState
    {
        // Sensor readings (SENS): temperature (Celsius) and pressure (bar) in air.
        public readonly Dictionary<string, double> Sensors = new Dictionary<string, double> { { "TEMP", 21.5 }, { "PRES", 0.0 } };
        // The sensors' ranges as FS lists them: <low>;<high>;<accuracy>.
        public readonly Dictionary<string, string> SensorRanges = new Dictionary<string, string> { { "TEMP", "-5;40;0.1" }, { "PRES", "0;300;0.5" } };
        public bool HRPPower = false;
        public bool DasCal = false;
    }
}
