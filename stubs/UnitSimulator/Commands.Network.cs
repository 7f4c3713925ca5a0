// Stand-in for the acoustic unit: its plug-and-play discovery messages, in the layout that 012
// (LanleNia) decodes and encodes; integers big-endian, text ASCII padded with zeros.
// - Identify (type 0), multicast by the unit every second to 230.229.228.227:30000: "1.0",
//   maker "Ixmebex" (16), device type 8142 (HPT), instance (the unit's TCP port, so several
//   stand-in units on one machine are listed apart), status 1 (running) or 2 (a command link is
//   open), unique id (8), UID (4), name (32), mask (4), address (16), TCP port: 104 bytes, no UDP
//   blocks (the unit has no UDP command port).
// - Configure (type 1, 92 bytes), received on 230.229.228.227:3000: for this unit's unique id it
//   takes the name, address and mask, which the next identify message carries.
// - Magic-packet reset (UDP to the unit's address at its TCP port number): 6 x 0xFF, the MAC 16
//   times, then 0xFF to stop in the bootloader or 0. The unit restarts: its links drop and its
//   settings and diagnostics go back as UNLK does.
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace UnitSimulator
{
    internal static partial class Commands
    {
        private static byte[] BE(long v, int n) => Enumerable.Range(0, n).Select(i => (byte)(v >> (8 * (n - 1 - i)))).ToArray();
        private static byte[] Pad(byte[] b, int n) { var a = new byte[n]; Array.Copy(b, a, Math.Min(n, b.Length)); return a; }
        private static long FromBE(byte[] m, int i, int n) => m.Skip(i).Take(n).Aggregate(0L, (v, b) => (v << 8) | b);

        public static byte[] Identify(UnitState u, int nTcpPort, bool bLinkOpen)
        {
            return new[] { BE(0, 4), Pad(Encoding.ASCII.GetBytes("1.0"), 4), Pad(Encoding.ASCII.GetBytes("Ixmebex"), 16), BE(8142, 4), BE(nTcpPort, 4),
                BE(bLinkOpen ? 2 : 1, 4), BE(u.UniqueID, 8), BE(u.UID, 4), Pad(Encoding.ASCII.GetBytes(u.DeviceName), 32),
                u.NetMask.GetAddressBytes(), Pad(u.NetAddress.GetAddressBytes(), 16), BE(nTcpPort, 4) }.SelectMany(b => b).ToArray();
        }

        /// <summary>Takes a configure message; the line to log, or null when it is not one for this unit.</summary>
        public static string Configure(UnitState u, byte[] m)
        {
            if (m.Length < 92 || FromBE(m, 0, 4) != 1 || FromBE(m, 24, 8) != u.UniqueID)
                return null;
            u.DeviceName = Encoding.ASCII.GetString(m, 40, 32).TrimEnd('\0');
            u.NetAddress = new IPAddress(m.Skip(72).Take(4).ToArray());
            u.NetMask = new IPAddress(m.Skip(88).Take(4).ToArray());
            return $"configured: name \"{u.DeviceName}\", address {u.NetAddress}, mask {u.NetMask}";
        }

        /// <summary>Takes a magic packet: true when it names this unit's MAC, which resets the unit.</summary>
        public static bool MagicPacket(UnitState u, byte[] p)
        {
            byte[] mac = BE(u.UniqueID, 6);
            if (p.Length < 103 || p.Take(6).Any(b => b != 0xFF) || Enumerable.Range(0, 96).Any(i => p[6 + i] != mac[i % 6]))
                return false;
            u.StayInBootloader = p[102] == 0xFF;
            UNLK(u, "");
            return true;
        }
    }
}
