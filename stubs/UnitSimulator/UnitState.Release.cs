// Stand-in for the acoustic unit: the state of its release (REL), if one is fitted (ReleasePresent).
using System;

namespace UnitSimulator
{
    internal partial class UnitState
    {
        // ARM arms the release for 30 s, in which OPEN or CLOSE is accepted.
        public DateTime ReleaseArmedUntil = DateTime.MinValue;
        public bool ReleaseArmed => DateTime.Now < ReleaseArmedUntil;
        public bool ReleaseOpen = false;
    }
}
