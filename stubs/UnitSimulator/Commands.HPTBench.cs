// Stand-in for the acoustic unit: the HPT bench test commands (STST, PSU, TXTST, CKHW, UNLK, RXTST).
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnitSimulator
{
    internal static partial class Commands
    {
        // STST:1 -> ">STST:1,FV2.6.0.25 (2024-03-01),LV1.4.0.7,UID0x00A1B2C3,AADR1234,ADM1,RXA1,RXB0,ARRAY0.120,EL5,I2C1,LAN10.0.0.20,FL0x41F"
        // STST:2 -> ">STST:2,INC0.40;-1.10" (inclination X;Y in degrees)
        private static string STST(UnitState u, string szArgs)
        {
            if (szArgs == "1")
            {
                return $">STST:1,FV{u.FirmwareVersion} ({u.FirmwareDate}),LV{u.FpgaVersion},UID0x{u.UID:X8},AADR{u.Address},ADM{B(u.AdmittanceStored)}," +
                       $"RXA{B(u.RxBoardA)},RXB{B(u.RxBoardB)},ARRAY{N(u.ArrayDiameter, "0.000")},EL{u.Elements},I2C{B(u.I2COk)},LAN{u.LanAddress},FL0x{u.Functionality:X}";
            }
            if (szArgs == "2")
            {
                return $">STST:2,INC{N(u.InclineX, "0.00")};{N(u.InclineY, "0.00")}";
            }
            return ">STST:FAILED " + szArgs;
        }

        // PSU -> ">PSU:1234,3V33.31,5V5.02,M5V-5.03,VB1G,VB2G" (rails in volts; VB<n> G good or B bad,
        // then T when tripped)
        private static string PSU(UnitState u, string szArgs)
        {
            return $">PSU:{u.Address},3V3{N(u.Rail3V3, "0.00")},5V{N(u.Rail5V, "0.00")},M5V{N(u.RailMinus5V, "0.00")}," +
                   $"VB1{(u.VB1Good ? "G" : "B")}{(u.VB1Trip ? "T" : "")},VB2{(u.VB2Good ? "G" : "B")}{(u.VB2Trip ? "T" : "")}";
        }

        // TXTST:<channel> (e.g. MIR1701, VI3) or TXTST:F<Hz>,SPL<dB> sends one pulse ->
        // ">TXTST:1234,MIR1701,N<pulses sent so far>"
        private static string TXTST(UnitState u, string szArgs)
        {
            if (!Regex.IsMatch(szArgs, @"^([A-Z]+\d+|F\d+,SPL\d+)$"))
            {
                return ">TXTST:FAILED " + szArgs;
            }
            u.Transmissions++;
            u.BatteryUsed += 0.001;
            return $">TXTST:{u.Address},{szArgs},N{u.Transmissions}";
        }

        // RXTST:<channel> starts the tank receive test on a channel (e.g. II101) -> ">RXTST:1234,II101";
        // RXTST:OFF ends it -> ">RXTST:1234,OFF". While it is on, each ping of the tank's pinger (a bare
        // BR on the link) is heard on the channel -> ">RXTST:1234,II101,P<pings heard>".
        private static string RXTST(UnitState u, string szArgs)
        {
            if (!Regex.IsMatch(szArgs, @"^([A-Z]+\d+|OFF)$"))
            {
                return ">RXTST:FAILED " + szArgs;
            }
            u.RxTestChannel = szArgs == "OFF" ? null : szArgs;
            u.RxTestPings = 0;
            return $">RXTST:{u.Address},{szArgs}";
        }

        private static string RxTestPing(UnitState u) => $">RXTST:{u.Address},{u.RxTestChannel},P{++u.RxTestPings}";

        // CKHW -> ">CKHW:1234,INCPASS,I2CPASS,RXAPASS" (FAIL for a part that does not answer)
        private static string CKHW(UnitState u, string szArgs)
        {
            System.Func<bool, string> r = b => b ? "PASS" : "FAIL";
            return $">CKHW:{u.Address},INC{r(u.InclinometerOk)},I2C{r(u.I2COk)},RXA{r(u.RxBoardA)}";
        }

        // UNLK resets the unit: its settings go back to the stored ones, its diagnostics off; on
        // restart it reports its ports as PORT does (">PORT:1234,P0;BR9600;CF0,...").
        private static string UNLK(UnitState u, string szArgs)
        {
            u.Resets++;
            if (u.StoredSettings != null)
            {
                foreach (KeyValuePair<string, int> s in u.StoredSettings)
                {
                    u.Settings[s.Key] = s.Value;
                }
            }
            u.Diagnostics.Clear();
            return PORT(u, "");
        }
    }
}
