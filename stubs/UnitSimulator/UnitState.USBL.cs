// Stand-in for the acoustic unit: where the beacons it tracks by USBL are (metres east, north,
// down from its array) and the frequency their replies arrive on.
using System.Collections.Generic;

namespace UnitSimulator
{
    internal partial class UnitState
    {
        public readonly Dictionary<int, double[]> BeaconPositions = new Dictionary<int, double[]>
        {
            { 1201, new[] { 30.0, 40.0, 120.0 } }, { 1302, new[] { -250.0, 100.0, 500.0 } },
        };
        public double USBLFrequency = 25500.0;
    }
}
