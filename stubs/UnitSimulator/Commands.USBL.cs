// Stand-in for the acoustic unit: its USBL fix command.
// SP[:<addr>;<addr>...] -> ">SP:IR1201;R130;KX3.92;KY5.23;QB0.010,[XC90.0,SNR27.7,DBV-22.3,DOP0.0,AZ36.9,EL67.4],IR1302;..."
// One fix per beacon asked for (all the unit tracks when none is named), from its position: R the
// slant range in metres (at 1500 m/s), KX/KY the direction cosines over the wavelength (cycles per
// metre), AZ from north, EL below the horizontal; a beacon it does not track gives "IR<addr>;NO_REPLY".
using System;
using System.Linq;

namespace UnitSimulator
{
    internal static partial class Commands
    {
        private static string SP(UnitState u, string szArgs)
        {
            var addresses = szArgs.Length == 0 ? u.BeaconPositions.Keys.ToList()
                : szArgs.Split(';', ',').Select(a => { int n; return int.TryParse(a.Replace("IR", ""), out n) ? n : -1; }).ToList();
            if (addresses.Count == 0 || addresses.Contains(-1))
            {
                return ">SP:FAILED " + szArgs;
            }
            double dWavelength = 1500.0 / u.USBLFrequency;
            var fixes = addresses.Select(a =>
            {
                double[] p;
                if (!u.BeaconPositions.TryGetValue(a, out p))
                {
                    return "IR" + a + ";NO_REPLY";
                }
                double r = Math.Sqrt(p[0] * p[0] + p[1] * p[1] + p[2] * p[2]);
                double dSNR = 40.0 - 20.0 * Math.Log10(r / 10.0);
                return $"IR{a};R{N(r, "0")};KX{N(p[0] / r / dWavelength, "0.000")};KY{N(p[1] / r / dWavelength, "0.000")};QB{N(0.01, "0.000")}," +
                       $"[XC{N(90.0, "0.0")},SNR{N(dSNR, "0.0")},DBV{N(dSNR - 50.0, "0.0")},DOP{N(0.0, "0.0")}," +
                       $"AZ{N(Math.Atan2(p[0], p[1]) * 180.0 / Math.PI, "0.0")},EL{N(Math.Atan2(p[2], Math.Sqrt(p[0] * p[0] + p[1] * p[1])) * 180.0 / Math.PI, "0.0")}]";
            });
            u.BatteryUsed += 0.001;
            return ">SP:" + string.Join(",", fixes);
        }
    }
}
