// Stand-in for the acoustic unit: the commands of the unit settings page (CTransponderSetup)
// besides US, FS, VS, SC, CS and PORT.
// SENS -> ">SENS:1234,TEMP;21.5;0.00;0.00;0,PRES;0.00;0.00;0.00;0" (<type>;<a>;<b>;<c>;<age s>);
// SENS:PWR;ON|OFF;HRP switches the HRP sensor -> ">SENS:1234,PWR;ON;HRP".
// DASCAL:ON|OFF -> ">DASCAL:1234,ON". IDS -> ">IDS:1234,SN1234-007,PCB3,FW2.6.0.25,EL5".
using System.Linq;

namespace UnitSimulator
{
    internal static partial class Commands
    {
        private static string SENS(UnitState u, string szArgs)
        {
            if (szArgs.StartsWith("PWR"))
            {
                string[] p = szArgs.Split(';');
                if (p.Length != 3 || (p[1] != "ON" && p[1] != "OFF") || p[2] != "HRP")
                {
                    return ">SENS:FAILED " + szArgs;
                }
                u.HRPPower = p[1] == "ON";
                return $">SENS:{u.Address},PWR;{(u.HRPPower ? "ON" : "OFF")};HRP";
            }
            u.BatteryUsed += 0.001;
            return $">SENS:{u.Address}," + string.Join(",", u.Sensors.Select(s => $"{s.Key};{N(s.Value, "0.00")};0.00;0.00;0"));
        }

        private static string DASCAL(UnitState u, string szArgs)
        {
            if (szArgs != "ON" && szArgs != "OFF")
            {
                return ">DASCAL:FAILED " + szArgs;
            }
            u.DasCal = szArgs == "ON";
            return $">DASCAL:{u.Address},{szArgs}";
        }

        private static string IDS(UnitState u, string szArgs)
        {
            return $">IDS:{u.Address},SN{u.Serial}-{u.SubSerial},PCB{u.PcbVersion},FW{u.FirmwareVersion},EL{u.Elements}";
        }
    }
}
