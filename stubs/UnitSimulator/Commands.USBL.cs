// Stand-in for the acoustic unit: its USBL fix command.
// SP[:<addr>;<addr>...] -> ">SP:IR1201;R130;KX2.231;KY2.974;QB0.010,[XC90.0,SNR17.7,DBV-32.3,DOP0.0,AZ36.9,EL67.4],IR1302;..."
// One fix per beacon asked for (all the unit tracks when none is named), from its position: R the
// slant range in metres (at 1500 m/s), KX/KY the direction cosines over the wavelength of the
// beacon's own channel (cycles per metre), AZ from north, EL below the horizontal; a beacon it does
// not track gives "IR<addr>;NO_REPLY". With DIAG SXC on, each fix is followed by its diagnostics
// without the comma ("QB0.010[XC...,SXC<elements>;<lags>;re;im;...]", the USBL signal analyser's
// form): each element's correlation over 24 lags, peaking at lag 12 with the phase that the
// beacon's direction gives an element on the unit's ring array (element e at 360 * e / elements
// degrees from east, on the array's diameter).
using System;
using System.Linq;
using System.Text;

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
            var fixes = addresses.Select(a =>
            {
                double[] p;
                if (!u.BeaconPositions.TryGetValue(a, out p))
                {
                    return "IR" + a + ";NO_REPLY";
                }
                double r = Range(p), dWavelength = 1500.0 / UnitState.ChannelFrequency(a);
                bool bSXC = u.Diagnostics.Contains("SXC");
                return $"IR{a};R{N(r, "0")};KX{N(p[0] / r / dWavelength, "0.000")};KY{N(p[1] / r / dWavelength, "0.000")};QB{N(0.01, "0.000")}" +
                       (bSXC ? "[" : ",[") + FixDiagnostics(p) + (bSXC ? "," + SXC(u, p, dWavelength) : "") + "]";
            });
            u.BatteryUsed += 0.001;
            return ">SP:" + string.Join(",", fixes);
        }

        private static double Range(double[] p) => Math.Sqrt(p[0] * p[0] + p[1] * p[1] + p[2] * p[2]);

        // "XC90.0,SNR..,DBV..,DOP0.0,AZ..,EL.." of a beacon at p: the SNR falls 20 dB a decade from 40 dB at 10 m.
        private static string FixDiagnostics(double[] p)
        {
            double dSNR = 40.0 - 20.0 * Math.Log10(Range(p) / 10.0);
            return $"XC{N(90.0, "0.0")},SNR{N(dSNR, "0.0")},DBV{N(dSNR - 50.0, "0.0")},DOP{N(0.0, "0.0")}," +
                   $"AZ{N(Math.Atan2(p[0], p[1]) * 180.0 / Math.PI, "0.0")},EL{N(Math.Atan2(p[2], Math.Sqrt(p[0] * p[0] + p[1] * p[1])) * 180.0 / Math.PI, "0.0")}";
        }

        private static string SXC(UnitState u, double[] p, double dWavelength)
        {
            const int nLags = 24;
            var sb = new StringBuilder("SXC" + u.Elements + ";" + nLags);
            double r = Range(p);
            for (int e = 0; e < u.Elements; e++)
            {
                double a = 2 * Math.PI * e / u.Elements, x = Math.Cos(a) * u.ArrayDiameter / 2, y = Math.Sin(a) * u.ArrayDiameter / 2;
                double dPhase = 2 * Math.PI * (p[0] / r * x + p[1] / r * y) / dWavelength;
                for (int k = 0; k < nLags; k++)
                {
                    double dMag = 0.9 * Math.Max(0.0, 1.0 - Math.Abs(k - nLags / 2) / 6.0);
                    sb.Append(";" + N(dMag * Math.Cos(dPhase), "0.0000") + ";" + N(dMag * Math.Sin(dPhase), "0.0000"));
                }
            }
            return sb.ToString();
        }
    }
}
