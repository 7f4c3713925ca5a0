// Stand-in for the acoustic unit: the state the unit settings page's commands read and change.
using System.Collections.Generic;

namespace UnitSimulator
{
    internal partial class UnitState
    {
        // Sensor readings (SENS): temperature (Celsius) and pressure (bar) in air.
        public readonly Dictionary<string, double> Sensors = new Dictionary<string, double> { { "TEMP", 21.5 }, { "PRES", 0.0 } };
        public bool HRPPower = false;
        public bool DasCal = false;
    }
}
