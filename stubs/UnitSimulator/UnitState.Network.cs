// Stand-in for the acoustic unit: how it shows itself on the network to plug-and-play discovery
// (012's CPnPComms): its 64-bit unique id, whose low 48 bits are its MAC address (the terminal's
// prefix 8ce7b3 and the low 3 bytes of the UID), and the name, address and mask that a configure
// message may change.
using System.Net;

namespace UnitSimulator
{
    internal partial class UnitState
    {
        public long UniqueID => 0x8CE7B3000000L | (UID & 0xFFFFFF);
        public string DeviceName = "HPT 1234-007";
        public IPAddress NetAddress = IPAddress.Loopback, NetMask = IPAddress.Parse("255.0.0.0");
        public bool StayInBootloader = false;       // asked for by the last magic-packet reset
    }
}
