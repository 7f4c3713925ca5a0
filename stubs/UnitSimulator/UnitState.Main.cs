// Stand-in for the acoustic unit: what the main window's Sonics, USBL and time commands read and
// change (transmit/receive event tables, the beacons' positions, the unit's tilt and clock).
using System;
using System.Collections.Generic;

namespace UnitSimulator
{
    internal partial class UnitState
    {
        // Sonics (IT:/IR:/BR:): the channel fields of each transmit and receive event
        public readonly Dictionary<int, List<string>> TxEvents = new Dictionary<int, List<string>>();
        public readonly Dictionary<int, List<string>> RxEvents = new Dictionary<int, List<string>>();

        // USBL (SP:): beacon address -> position (x east, y north, z down) in metres
        public readonly Dictionary<int, double[]> BeaconPositions = new Dictionary<int, double[]>
        {
            { 101, new[] { 120.0, 80.0, 40.0 } }, { 1205, new[] { -300.0, 150.0, 95.0 } }, { 5, new[] { 15.0, -20.0, 10.0 } },
        };
        public double TiltX = 0.4, TiltY = -1.1;    // degrees

        // Clock (TIME): offset of the unit's clock from the PC's UTC clock
        public TimeSpan ClockOffset = TimeSpan.FromHours(-3);
    }
}
