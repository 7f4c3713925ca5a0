// Stand-in for the acoustic unit: where the beacons it tracks by USBL are (metres east, north,
// down from its array; 5510 is the HPT tank test's beacon) and the frequency their replies arrive
// on: each its own MF responder channel IR<address>, 2500 + 1000 * (address / 100) Hz, as the
// channel table of stubs/Utilities gives it (14.5 kHz for 1201).
using System.Collections.Generic;

namespace UnitSimulator
{
    internal partial class UnitState
    {
        public readonly Dictionary<int, double[]> BeaconPositions = new Dictionary<int, double[]>
        {
            { 1201, new[] { 30.0, 40.0, 120.0 } }, { 1302, new[] { -250.0, 100.0, 500.0 } }, { 5510, new[] { 0.0, 6.0, 3.0 } },
        };
        public static double ChannelFrequency(int nAddress) => 2500.0 + 1000.0 * (nAddress / 100);
    }
}
