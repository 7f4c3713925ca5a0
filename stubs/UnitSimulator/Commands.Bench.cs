// Stand-in for the acoustic unit: the commands of the iWand and uCOMM bench tests (PFL, DISC,
// ALS, TEST, LBK, MR, SID, WAND; TXTST and CKHW are the HPT bench's) and of the admittance tool on HPT hardware
// (ADMB, ADMI, ADMR, ADMM, ADMC, ADMD).
using System;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;

namespace UnitSimulator
{
    internal static partial class Commands
    {
        // PFL:PSTR<text> stores the PIC lock text -> ">PFL:1234,UID00A1B2C3,FV2.6.0.25,PV3,FL41F,PSTR<text>"
        private static string PFL(UnitState u, string szArgs)
        {
            if (szArgs.StartsWith("PSTR"))
                u.PicLock = szArgs.Substring(4);
            else if (szArgs.Length > 0)
                return ">PFL:FAILED " + szArgs;
            return $">PFL:{u.Address},UID{u.UID:X8},FV{u.FirmwareVersion},PV{u.PcbVersion},FL{u.Functionality:X},PSTR{u.PicLock}";
        }

        // DISC:WBV2 -> ">DISC:1234,5" (the sub-channel beacon heard best, above 0.5) or ">DISC:1234,NONE"
        private static string DISC(UnitState u, string szArgs)
        {
            if (szArgs != "WBV2")
                return ">DISC:FAILED " + szArgs;
            var heard = u.Beacons.Where(b => b.Key <= 240 && b.Value > 0.5).OrderByDescending(b => b.Value).ToList();
            u.BatteryUsed += 0.001;
            return $">DISC:{u.Address}," + (heard.Count == 0 ? "NONE" : heard[0].Key.ToString());
        }

        // ALS:<addr>;W1;W2 -> ">ALS:5,XC90,SNR24,DBV-23,CRP1/2,IFL0,FEC0,TEL0"; a beacon not heard gives
        // ">ALS:<addr>,TIMEOUT"; FEC-1 and TEL1 mark telemetry that did not decode (score under 0.6).
        // With DIAG TEL on, ",[XC90,SNR24,DBV-23,DOP0.00,FEC0;0;0],TEL;RPSKv2_200" comes before TEL<0|1>.
        private static string ALS(UnitState u, string szArgs)
        {
            string[] p = szArgs.Split(';');
            int nAddress;
            double dScore;
            if (!int.TryParse(p[0], out nAddress))
                return ">ALS:FAILED " + szArgs;
            u.BatteryUsed += 0.001;
            if (!u.Beacons.TryGetValue(nAddress, out dScore))
                return $">ALS:{nAddress},TIMEOUT";
            int nSNR = (int)Math.Round(10.0 + 15.0 * dScore), nXC = (int)(dScore * 100), nDBV = (int)(-u.NoiseFloor + nSNR / 2), nFEC = dScore < 0.6 ? -1 : 0;
            // With DIAG ...,TEL the reply carries the telemetry diagnostics of the two telemetry blocks.
            string szDiag = u.Diagnostics.Contains("TEL") ? $",[XC{nXC},SNR{nSNR},DBV{nDBV},DOP0.00,FEC0;{nFEC};{nFEC}],TEL;RPSKv2_{u.TelemetryRate}" : "";
            return $">ALS:{nAddress},XC{nXC},SNR{nSNR},DBV{nDBV},CRP1/2,IFL0,FEC{nFEC}" + szDiag + $",TEL{(nFEC < 0 ? 1 : 0)}";
        }

        // TEST:104,<0|1> sets the test mode -> ">TEST:104,1"; TEST:50 runs the self test ->
        // ">TEST:50,TEST0;RAM;PASS,TEST1;FLASH;PASS,..." (FLASH fails when under 10 % is free,
        // BATTERY when its voltage is under 20 V).
        private static string TEST(UnitState u, string szArgs)
        {
            string[] f = Fields(szArgs);
            int nTest;
            if (f.Length == 0 || !int.TryParse(f[0], out nTest))
                return ">TEST:FAILED " + szArgs;
            if (nTest == 104)
            {
                u.TestMode = f.Length > 1 && f[1] == "1" ? 104 : 0;
                return ">TEST:104," + (u.TestMode == 104 ? 1 : 0);
            }
            if (nTest != 50)
                return ">TEST:FAILED " + szArgs;
            var sb = new StringBuilder(">TEST:50");
            for (int i = 0; i < u.SelfTestParts.Length; i++)
            {
                string szPart = u.SelfTestParts[i];
                bool bPass = szPart == "FLASH" ? u.FlashFree >= 0.1 : szPart == "BATTERY" ? u.BatteryVoltage >= 20.0 : true;
                sb.AppendFormat(",TEST{0};{1};{2}", i, szPart, bPass ? "PASS" : "FAIL");
            }
            return sb.ToString();
        }

        // LBK:<0|1> -> ">LBK:1"
        private static string LBK(UnitState u, string szArgs)
        {
            if (szArgs != "0" && szArgs != "1")
                return ">LBK:FAILED " + szArgs;
            u.Loopback = szArgs == "1";
            return ">LBK:" + szArgs;
        }

        // MR:<addr>[;W<n>] ranges to an address (the ;W option is taken, not used): with loopback on, its
        // own address answers after the loopback time -> ">MR:1234,RT136.0"; a beacon it tracks by USBL
        // after the two-way travel time (ms at 1500 m/s), with its fix as direction cosines ->
        // ">MR:5510,RT8.9,R6.7;JX0.000;JY0.894;JZ0.447;QJ0.010,[XC90.0,SNR..,DBV..,DOP..,AZ..,EL..]";
        // another beacon after a time set by its score; otherwise ">MR:<addr>,R0" (no reply).
        private static string MR(UnitState u, string szArgs)
        {
            int nAddress;
            double[] p;
            if (!int.TryParse(szArgs.Split(';')[0], out nAddress))
                return ">MR:FAILED " + szArgs;
            u.BatteryUsed += 0.001;
            if (nAddress == u.Address)
                return u.Loopback ? $">MR:{nAddress},RT{N(u.LoopbackTime, "0.0")}" : $">MR:{nAddress},R0";
            if (u.BeaconPositions.TryGetValue(nAddress, out p))
            {
                double r = Range(p);
                return $">MR:{nAddress},RT{N(2000.0 * r / 1500.0, "0.0")},R{N(r, "0.0")};JX{N(p[0] / r, "0.000")};JY{N(p[1] / r, "0.000")};" +
                       $"JZ{N(p[2] / r, "0.000")};QJ{N(0.01, "0.000")},[" + FixDiagnostics(p) + "]";
            }
            return u.Beacons.ContainsKey(nAddress) ? $">MR:{nAddress},RT{N(u.LoopbackTime + 1000.0 * (1.0 - u.Beacons[nAddress]), "0.0")}" : $">MR:{nAddress},R0";
        }

        // SID -> ">SID:120;USB" (system id and the port the unit sees the host on)
        private static string SID(UnitState u, string szArgs) => $">SID:{u.SystemID};{u.PortType}";

        // WAND:INIT resets the wand's set-up (PIC lock, diagnostics, loopback) -> ">WAND:INIT,OK"
        private static string WAND(UnitState u, string szArgs)
        {
            if (szArgs != "INIT")
                return ">WAND:FAILED " + szArgs;
            u.PicLock = "";
            u.Diagnostics.Clear();
            u.Loopback = false;
            u.TestMode = 0;
            return ">WAND:INIT,OK";
        }

        // ADMB -> ">ADMB:D12,M3,Y2021,SN4321,B5,T8021-002-C1" (the array's build data)
        private static string ADMB(UnitState u, string szArgs) =>
            $">ADMB:D{u.BuildDay},M{u.BuildMonth},Y{u.BuildYear},SN{u.ArraySerial},B{u.ArrayBatch},T{u.ArrayType}";

        // ADMI:F<start>,S<step>,N<steps> sets the sweep -> ">ADMI:F30000,S60,N512"
        private static string ADMI(UnitState u, string szArgs)
        {
            var o = Options(szArgs, "F", "S", "N");
            int nStart = o == null ? -1 : Int(o, "F", u.AdmStart), nStep = o == null ? -1 : Int(o, "S", u.AdmStep), nSteps = o == null ? -1 : Int(o, "N", u.AdmSteps);
            if (nStart < 1000 || nStep < 1 || nSteps < 64 || nSteps > 512)
                return ">ADMI:FAILED " + szArgs;
            u.AdmStart = nStart; u.AdmStep = nStep; u.AdmSteps = nSteps;
            return $">ADMI:F{nStart},S{nStep},N{nSteps}";
        }

        // Admittance (siemens) of element e at f: jwC0 + 1/(Rm + jwLm + 1/(jwCm)), Cm = C0 / 8.
        private static Complex Admittance(UnitState u, int e, double f, bool bBuilt)
        {
            double c0 = (bBuilt ? u.AdmBuiltC0[e] : u.AdmC0[e]) * 1e-12, cm = c0 / 8.0, ws = 2 * Math.PI * u.AdmResonance[e];
            double lm = 1.0 / (ws * ws * cm), rm = ws * lm / u.AdmQ[e], w = 2 * Math.PI * f;
            return new Complex(0, w * c0) + 1.0 / new Complex(rm, w * lm - 1.0 / (w * cm));
        }

        // ADMR:E<n> (as built) / ADMM:E<n> (measured now) -> ">ADMM:E1,L0.00560;P,C399.52;P,F55980;P,G0.000299,Q20.28,N0.000027":
        // loss factor G/B and capacitance (pF) at the sweep start, resonance (largest G), G there,
        // Q from the half-G width, G at the sweep end. C fails when 5 % off the as-built value.
        private static string AdmResult(UnitState u, string szName, string szArgs, bool bBuilt)
        {
            int nElement;
            if (!szArgs.StartsWith("E") || !int.TryParse(szArgs.Substring(1), out nElement) || nElement < 1 || nElement > u.AdmC0.Length)
                return $">{szName}:FAILED " + szArgs;
            u.AdmElement = nElement;
            u.AdmAsBuilt = bBuilt;
            int e = nElement - 1;
            Complex[] y = Enumerable.Range(0, u.AdmSteps).Select(i => Admittance(u, e, u.AdmStart + i * u.AdmStep, bBuilt)).ToArray();
            double[] r = AdmFigures(y, u.AdmStart, u.AdmStep);
            double dBuiltCap = Admittance(u, e, u.AdmStart, true).Imaginary / (2 * Math.PI * u.AdmStart) * 1e12;
            string szCap = Math.Abs(r[1] - dBuiltCap) > 0.05 * dBuiltCap ? "F" : "P";
            return $">{szName}:E{nElement},L{N(r[0], "0.00000")};P,C{N(r[1], "0.00")};{szCap},F{N(r[2], "0")};P," +
                   $"G{N(r[3], "0.000000")},Q{N(r[4], "0.00")},N{N(r[5], "0.000000")}";
        }

        // The figures of one sweep y: loss factor and capacitance (pF) at the start, resonance (Hz),
        // G there, Q and G at the end.
        private static double[] AdmFigures(Complex[] y, int nStart, int nStep)
        {
            int nPeak = Enumerable.Range(0, y.Length).OrderByDescending(i => y[i].Real).First();
            double dPeakG = y[nPeak].Real, dWidth = nStep * y.Count(v => v.Real >= dPeakG / 2), dFreq = nStart + nPeak * nStep;
            return new[] { y[0].Real / y[0].Imaginary, y[0].Imaginary / (2 * Math.PI * nStart) * 1e12, dFreq, dPeakG, dFreq / dWidth, y[y.Length - 1].Real };
        }

        private static string ADMR(UnitState u, string szArgs) => AdmResult(u, "ADMR", szArgs, true);
        private static string ADMM(UnitState u, string szArgs) => AdmResult(u, "ADMM", szArgs, false);

        // ADMC calibrates against the reference resistor -> ">ADMC:G<gain factor>;P,H<per Hz>;P,V<error ppm>;P,
        // T<timing>;P,P<phase>;P,L<loss factor error>;P,C<temperature>;P" (temperature fails outside 0..60 C).
        private static string ADMC(UnitState u, string szArgs)
        {
            double dMagnitude = 1.0e4 * (1.0 - 0.0005 * (u.CpuTemperature - 25.0));
            double dGain = 1.0 / (u.AdmReference * dMagnitude);
            double dGainEnd = 1.0 / (u.AdmReference * dMagnitude * (1.0 - 1e-7 * u.AdmStep * u.AdmSteps));
            string T(bool b) => b ? "P" : "F";
            return $">ADMC:G{dGain:0.000000E+0};P,H{(dGainEnd - dGain) / (u.AdmStep * u.AdmSteps):0.000E+0};P," +
                   $"V{N((dGainEnd - dGain) / dGain * 1e6, "0.00")};P,T{N(0.5 * (u.CpuTemperature - 25.0), "0.00")};P,P{N(0.0, "0.00")};P," +
                   $"L{N(1e-4 * (u.CpuTemperature - 25.0), "0.00000")};P,C{N(u.CpuTemperature, "0.0")};{T(u.CpuTemperature >= 0 && u.CpuTemperature <= 60)}";
        }

        // ADMD:G|B -> ">ADMD:G,E1,F30000,S60,N512,<N values in siemens separated by ';'>" for the
        // element of the last ADMR/ADMM.
        private static string ADMD(UnitState u, string szArgs)
        {
            if (szArgs != "G" && szArgs != "B")
                return ">ADMD:FAILED " + szArgs;
            var values = Enumerable.Range(0, u.AdmSteps).Select(i => Admittance(u, u.AdmElement - 1, u.AdmStart + i * u.AdmStep, u.AdmAsBuilt))
                .Select(y => N(szArgs == "G" ? y.Real : y.Imaginary, "0.000000E+0"));
            return $">ADMD:{szArgs},E{u.AdmElement},F{u.AdmStart},S{u.AdmStep},N{u.AdmSteps}," + string.Join(";", values);
        }
    }
}
