// Stand-in for the acoustic unit: the release commands of the release tab and the unit settings page.
// REL:U<uid hex>[,ARM|OPEN|CLOSE|FOPEN|FCLOSE] -> ">REL:1234,UID00A1B2C3,ARM<0|1>,<OPEN|CLOSED>".
// The UID must be the unit's; opening or closing needs the release armed in the last 30 s and disarms it.
// Refused: ">REL:FAILED UID", ">REL:FAILED NO RELEASE" (FS reports REL0), ">REL:FAILED NOT ARMED".
using System;
using System.Globalization;

namespace UnitSimulator
{
    internal static partial class Commands
    {
        private static string REL(UnitState u, string szArgs)
        {
            string[] f = Fields(szArgs);
            uint uid;
            if (f.Length < 1 || !f[0].StartsWith("U") || !uint.TryParse(f[0].Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uid) || uid != u.UID)
            {
                return ">REL:FAILED UID";
            }
            if (!u.ReleasePresent)
            {
                return ">REL:FAILED NO RELEASE";
            }
            string szCmd = f.Length > 1 ? f[1] : "";
            if (szCmd == "ARM")
            {
                u.ReleaseArmedUntil = DateTime.Now.AddSeconds(30);
            }
            else if (szCmd == "OPEN" || szCmd == "CLOSE" || szCmd == "FOPEN" || szCmd == "FCLOSE")
            {
                if (!u.ReleaseArmed)
                {
                    return ">REL:FAILED NOT ARMED";
                }
                u.ReleaseOpen = szCmd.EndsWith("OPEN");
                u.ReleaseArmedUntil = DateTime.MinValue;
            }
            else if (szCmd != "")
            {
                return ">REL:FAILED " + szCmd;
            }
            return $">REL:{u.Address},UID{u.UID:X8},ARM{B(u.ReleaseArmed)},{(u.ReleaseOpen ? "OPEN" : "CLOSED")}";
        }
    }
}
