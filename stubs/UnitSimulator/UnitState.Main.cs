// Stand-in for the acoustic unit: what the main window's Sonics and time commands read and change
// (transmit/receive event tables, the unit's clock).
using System;
using System.Collections.Generic;

namespace UnitSimulator
{
    internal partial class UnitState
    {
        // Sonics (IT:/IR:/BR:): the channel fields of each transmit and receive event
        public readonly Dictionary<int, List<string>> TxEvents = new Dictionary<int, List<string>>();
        public readonly Dictionary<int, List<string>> RxEvents = new Dictionary<int, List<string>>();

        // Clock (TIME): offset of the unit's clock from the PC's UTC clock
        public TimeSpan ClockOffset = TimeSpan.FromHours(-3);
    }
}
