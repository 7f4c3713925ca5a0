// Stand-in for the acoustic unit: the main window's Sonics event commands (IT, IR, BR) and the
// clock (TIME).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnitSimulator
{
    internal static partial class Commands
    {
        // IT:EVT<n>,<chan>;D<delay>;NPL<power>,... sets event n's transmit channels (NONE clears)
        // -> ">IT:1234,EVT<n>,<fields>" (NONE when empty).
        private static string IT(UnitState u, string szArgs) => SonicsEvent(u, "IT", szArgs, u.TxEvents);

        // IR:EVT<n>,<chan>;RG<gate>;W<window>;LG<gain>;DET<det>;E<element>,... likewise for receive.
        private static string IR(UnitState u, string szArgs) => SonicsEvent(u, "IR", szArgs, u.RxEvents);

        private static string SonicsEvent(UnitState u, string szName, string szArgs, Dictionary<int, List<string>> events)
        {
            string[] f = Fields(szArgs);
            Match m = f.Length > 0 ? Regex.Match(f[0], @"^EVT(\d+)$") : Match.Empty;
            if (!m.Success)
            {
                return ">" + szName + ":FAILED " + szArgs;
            }
            int nEvent = int.Parse(m.Groups[1].Value);
            if (f.Length > 1)
            {
                events[nEvent] = f.Skip(1).Where(s => s != "NONE").ToList();
            }
            List<string> channels;
            string szList = events.TryGetValue(nEvent, out channels) && channels.Count > 0 ? string.Join(",", channels) : "NONE";
            return $">{szName}:{u.Address},EVT{nEvent},{szList}";
        }

        // BR:EVT<n> runs event n -> ">BR:1234,EVT<n>,TX<transmit channels>,RX<receive channels>"; a bare BR
        // while the tank receive test is on is the pinger's ping, which the unit reports (RXTST).
        private static string BR(UnitState u, string szArgs)
        {
            if (szArgs.Length == 0 && u.RxTestChannel != null)
            {
                return RxTestPing(u);
            }
            Match m = Regex.Match(szArgs, @"^EVT(\d+)$");
            if (!m.Success)
            {
                return ">BR:FAILED " + szArgs;
            }
            int nEvent = int.Parse(m.Groups[1].Value);
            List<string> tx, rx;
            int nTx = u.TxEvents.TryGetValue(nEvent, out tx) ? tx.Count : 0, nRx = u.RxEvents.TryGetValue(nEvent, out rx) ? rx.Count : 0;
            if (nTx + nRx == 0)
            {
                return $">BR:FAILED EVT{nEvent}";
            }
            u.BatteryUsed += 0.001 * nTx;
            return $">BR:{u.Address},EVT{nEvent},TX{nTx},RX{nRx}";
        }

        // TIME:<UTC seconds since 1970> sets the unit's clock; TIME reads it -> ">TIME:<seconds>"
        private static string TIME(UnitState u, string szArgs)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            long nSeconds;
            if (szArgs.Length > 0)
            {
                if (!long.TryParse(szArgs, out nSeconds))
                {
                    return ">TIME:FAILED " + szArgs;
                }
                u.ClockOffset = epoch.AddSeconds(nSeconds) - DateTime.UtcNow;
            }
            return ">TIME:" + (long)(DateTime.UtcNow + u.ClockOffset - epoch).TotalSeconds;
        }
    }
}
