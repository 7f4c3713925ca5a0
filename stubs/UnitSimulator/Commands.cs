// Stand-in for the acoustic unit: its command set. Each command name (the text before the first
// ':') maps to one handler in Table; a handler gets the unit's state and the text after the ':'
// and returns the reply line. Add a command by adding a Table entry and its handler.
// Replies are ">NAME:..." ; a refused command answers ">NAME:FAILED <reason>", an unknown one
// ">NAME:?", unless it is a transfer of the admittance test box's I2C link (Commands.AdmittanceBox.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace UnitSimulator
{
    internal static partial class Commands
    {
        private static readonly Dictionary<string, Func<UnitState, string, string>> Table =
            new Dictionary<string, Func<UnitState, string, string>>
            {
                { "US", US }, { "FS", FS }, { "CS", CS }, { "VS", VS }, { "SC", SC }, { "PORT", PORT },
                { "DIAG", DIAG }, { "MON", MON }, { "FFT", FFT }, { "CALL", CALL }, { "RAW", RAW },
                { "REL", REL },
                { "STST", STST },
                { "PSU", PSU },
                { "TXTST", TXTST }, { "RXTST", RXTST },
                { "CKHW", CKHW },
                { "UNLK", UNLK },
                { "SP", SP },
                { "SENS", SENS }, { "DASCAL", DASCAL }, { "IDS", IDS },
                { "PFL", PFL }, { "DISC", DISC }, { "ALS", ALS }, { "TEST", TEST }, { "LBK", LBK }, { "MR", MR }, { "SID", SID }, { "WAND", WAND }, { "ADMB", ADMB }, { "ADMI", ADMI }, { "ADMR", ADMR }, { "ADMM", ADMM }, { "ADMC", ADMC }, { "ADMD", ADMD },
                { "IT", IT }, { "IR", IR }, { "BR", BR }, { "TIME", TIME },
            };

        private static readonly string[] DiagOptions =
            { "XC", "SNR", "DBV", "AZ", "CRP", "DOP", "TEL", "FEC", "E", "SXC", "CHAN", "MCHAN", "RAW", "IFL", "DBGA", "DBGB" };
        private static readonly int[] BaudRates = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200, 230400, 460800 };
        private static readonly Regex Checksum = new Regex(@"\{[0-9A-Fa-f]{4}\}$");
        private static readonly Regex KeyValue = new Regex(@"^([A-Z]+)(-?\d+)$");

        /// <summary>Runs one command line and returns the reply line (without CR LF).</summary>
        public static string Execute(UnitState unit, string szLine)
        {
            string szCmd = Checksum.Replace(szLine.Trim(), "").TrimStart('<').Trim().ToUpperInvariant();
            int nColon = szCmd.IndexOf(':');
            string szName = nColon < 0 ? szCmd : szCmd.Substring(0, nColon);
            string szArgs = nColon < 0 ? "" : szCmd.Substring(nColon + 1);
            Func<UnitState, string, string> handler;
            if (!Table.TryGetValue(szName, out handler))
            {
                return BoxTransfer(unit, szCmd) ?? ">" + szName + ":?";
            }
            return handler(unit, szArgs);
        }

        private static string N(double d, string fmt) => d.ToString(fmt, CultureInfo.InvariantCulture);
        private static int B(bool b) => b ? 1 : 0;
        private static string[] Fields(string szArgs) => szArgs.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        // US -> ">US:1234,SN1234-007,DR3000,TY8262-000"; US:SN<serial>,-<sub> sets the serial number.
        private static string US(UnitState u, string szArgs)
        {
            if (szArgs.StartsWith("SN"))
            {
                string[] f = Fields(szArgs);
                string szSerial = f[0].Substring(2);
                string szSub = f.Length > 1 ? f[1].TrimStart('-') : "";
                if (szSerial.Length == 0 || !szSerial.All(char.IsDigit) || !szSub.All(char.IsDigit))
                {
                    return ">US:FAILED SN";
                }
                u.Serial = szSerial;
                u.SubSerial = szSub;
            }
            return $">US:{u.Address},SN{u.Serial}-{u.SubSerial},DR{u.DepthRating},TY{u.Type}";
        }

        // FS -> ">FS:1234,UID00A1B2C3,FV2.6.0.25,PV3,TDROMNI,BANDMF,PWR184;187;190,FL41F,EL5,REL1,GC60,STEMP;-5;40;0.1,SPRES;0;300;0.5"
        // (each sensor S<type>;<low>;<high>;<accuracy>)
        private static string FS(UnitState u, string szArgs)
        {
            return $">FS:{u.Address},UID{u.UID:X8},FV{u.FirmwareVersion},PV{u.PcbVersion},TDR{u.Transducer},BAND{u.Band}," +
                   $"PWR{string.Join(";", u.PowerLevels)},FL{u.Functionality:X},EL{u.Elements},REL{B(u.ReleasePresent)},GC6{B(u.GC6Present)}" +
                   string.Concat(u.SensorRanges.Select(s => $",S{s.Key};{s.Value}"));
        }

        // CS -> ">CS:1234,TAT80,BLK100,..."; CS:TAT120,LG30 sets the named settings first.
        private static string CS(UnitState u, string szArgs)
        {
            var changes = new List<KeyValuePair<string, int>>();
            foreach (string f in Fields(szArgs))
            {
                Match m = KeyValue.Match(f);
                if (!m.Success || !u.Settings.ContainsKey(m.Groups[1].Value))
                {
                    return ">CS:FAILED " + f;
                }
                changes.Add(new KeyValuePair<string, int>(m.Groups[1].Value, int.Parse(m.Groups[2].Value)));
            }
            if (changes.Count > 0 && u.Locked)
            {
                return ">CS:FAILED LOCKED";
            }
            foreach (var c in changes)
            {
                u.Settings[c.Key] = c.Value;
            }
            return $">CS:{u.Address}," + string.Join(",", u.Settings.Select(s => s.Key + s.Value));
        }

        // VS -> ">VS:1234,WKT1,HPR0,BID1,BTTL123456,V23.9,I12,CAP14.0,LEFT85,T21.5,EXT0,CHG0"
        // (V in volts, I in mA, CAP in Ah, LEFT in %, T in Celsius)
        private static string VS(UnitState u, string szArgs)
        {
            double dCurrent = u.BatteryConnected ? 12.0 : 0.0;
            bool bCharging = u.ExternalPower && u.BatteryLeftPercent < 100.0;
            return $">VS:{u.Address},WKT{u.WakeupTone},HPR{u.HPRChannel},BID{u.BatteryID},BT{u.BatteryType},V{N(u.BatteryVoltage, "0.0")}," +
                   $"I{N(dCurrent, "0")},CAP{N(u.BatteryCapacity, "0.0")},LEFT{N(u.BatteryLeftPercent, "0")},T{N(u.BatteryTemperature, "0.0")}," +
                   $"EXT{B(u.ExternalPower)},CHG{B(bCharging)}";
        }

        // SC -> ">SC:1234,UID00A1B2C3,WKT1,HPR0,CAS0,LKD0,OVR0,AUTH1,CBD1,BAT1"
        // SC:U<uid>,LKD0|LKD1|WKT<n>|HPR<n>|AD<addr>|DIS0|DIS1|CAS<n>|OVR<n>|STR;CS,... changes them;
        // the UID must be this unit's, and a locked unit takes only LKD0.
        private static string SC(UnitState u, string szArgs)
        {
            string[] f = Fields(szArgs);
            if (f.Length > 0)
            {
                string szUID = f[0].StartsWith("U") ? f[0].Substring(1) : "";
                if (szUID.StartsWith("0X"))
                {
                    szUID = szUID.Substring(2);
                }
                uint nUID;
                if (!uint.TryParse(szUID, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nUID) || nUID != u.UID)
                {
                    return ">SC:FAILED UID";
                }
                for (int i = 1; i < f.Length; i++)
                {
                    if (u.Locked && f[i] != "LKD0")
                    {
                        return ">SC:FAILED LOCKED";
                    }
                    if (f[i].StartsWith("STR;"))
                    {
                        if (f[i] != "STR;CS")
                        {
                            return ">SC:FAILED " + f[i];
                        }
                        u.StoredSettings = new Dictionary<string, int>(u.Settings);
                        continue;
                    }
                    Match m = KeyValue.Match(f[i]);
                    int n = m.Success ? int.Parse(m.Groups[2].Value) : 0;
                    switch (m.Success ? m.Groups[1].Value : "")
                    {
                        case "LKD": u.Locked = n != 0; break;
                        case "WKT": u.WakeupTone = n; break;
                        case "HPR": u.HPRChannel = n; break;
                        case "AD": u.Address = n; break;
                        case "CAS": u.CasiusMode = n != 0; break;
                        case "OVR": u.Override = n != 0; break;
                        case "DIS":
                            if (n != 0 && !u.CanBeDisconnected)
                            {
                                return ">SC:FAILED DIS";
                            }
                            u.BatteryConnected = n == 0;
                            break;
                        default: return ">SC:FAILED " + f[i];
                    }
                }
            }
            return $">SC:{u.Address},UID{u.UID:X8},WKT{u.WakeupTone},HPR{u.HPRChannel},CAS{B(u.CasiusMode)},LKD{B(u.Locked)}," +
                   $"OVR{B(u.Override)},AUTH{B(u.Authenticated)},CBD{B(u.CanBeDisconnected)},BAT{B(u.BatteryConnected)}";
        }

        // PORT -> ">PORT:1234,P0;BR9600;CF0,P1;BR115200;CF0"; PORT:P1;BR57600;CF0 sets port 1.
        private static string PORT(UnitState u, string szArgs)
        {
            foreach (string f in Fields(szArgs))
            {
                int nPort = -1, nBaud = -1, nConfig = -1;
                foreach (string p in f.Split(';'))
                {
                    Match m = KeyValue.Match(p);
                    if (!m.Success)
                    {
                        return ">PORT:FAILED " + p;
                    }
                    int n = int.Parse(m.Groups[2].Value);
                    switch (m.Groups[1].Value)
                    {
                        case "P": nPort = n; break;
                        case "BR": nBaud = n; break;
                        case "CF": nConfig = n; break;
                        default: return ">PORT:FAILED " + p;
                    }
                }
                if (nPort < 0 || nPort >= u.PortBaud.Length || (nBaud != -1 && !BaudRates.Contains(nBaud)))
                {
                    return ">PORT:FAILED " + f;
                }
                if (nBaud != -1)
                {
                    u.PortBaud[nPort] = nBaud;
                }
                if (nConfig != -1)
                {
                    u.PortConfig[nPort] = nConfig;
                }
            }
            var sb = new StringBuilder(">PORT:" + u.Address);
            for (int i = 0; i < u.PortBaud.Length; i++)
            {
                sb.AppendFormat(",P{0};BR{1};CF{2}", i, u.PortBaud[i], u.PortConfig[i]);
            }
            return sb.ToString();
        }

        // DIAG -> ">DIAG:XC,SNR" (or ">DIAG:NONE"); DIAG:XC,SNR,DBV,TEL sets the list, DIAG:NONE clears it.
        private static string DIAG(UnitState u, string szArgs)
        {
            string[] f = Fields(szArgs);
            if (f.Length > 0)
            {
                string szBad = f.FirstOrDefault(o => o != "NONE" && !DiagOptions.Contains(o));
                if (szBad != null)
                {
                    return ">DIAG:FAILED " + szBad;
                }
                u.Diagnostics.Clear();
                u.Diagnostics.AddRange(f.Where(o => o != "NONE").Distinct());
            }
            return ">DIAG:" + (u.Diagnostics.Count == 0 ? "NONE" : string.Join(",", u.Diagnostics));
        }

        // Correlation score the unit hears on one discovery address: a beacon's score, or a low
        // noise value fixed by the address.
        private static double Score(UnitState u, int nAddress)
        {
            double d;
            return u.Beacons.TryGetValue(nAddress, out d) ? d : 0.02 + (nAddress * 7919 % 97) / 970.0;
        }

        // MON:[TX;<chan>;..;REP<n>;SPC<n>,]RX;[REP<n>;]<item>;<item>... -> one line of readings,
        // e.g. ">MON:MIR100;0.82;0.05;...,MCR100;...". Items: IR<b>/II<b> (14 addresses b+1..b+14),
        // CR<b> (15 addresses b, b+100 ...), CI<b> (15 addresses b..b+14), N<a>-<b> (sub-channels
        // a..b); an 'L' before IR/II/CR/CI marks the low band. MON:STOP -> ">MON:STOP".
        private static string MON(UnitState u, string szArgs)
        {
            if (szArgs == "STOP")
            {
                u.MonitorRunning = false;
                u.MonitorTx = "";
                return ">MON:STOP";
            }
            var entries = new List<string>();
            foreach (string f in Fields(szArgs))
            {
                string[] items = f.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (items.Length > 0 && items[0] == "TX")
                {
                    u.MonitorTx = string.Join(";", items.Skip(1));
                    continue;
                }
                if (items.Length == 0 || items[0] != "RX")
                {
                    return ">MON:FAILED " + f;
                }
                foreach (string item in items.Skip(1).Where(s => !s.StartsWith("REP")))
                {
                    Match m = Regex.Match(item, @"^(L?)(IR|II|CR|CI)(\d+)$");
                    Match mn = Regex.Match(item, @"^N(\d+)-(\d+)$");
                    var sb = new StringBuilder();
                    if (m.Success)
                    {
                        int nBase = int.Parse(m.Groups[3].Value);
                        string szType = m.Groups[2].Value;
                        sb.Append(m.Groups[1].Value + "M" + szType + nBase);
                        for (int j = 0; j < (szType[0] == 'I' ? 14 : 15); j++)
                        {
                            int nAddress = szType[0] == 'I' ? nBase + 1 + j : szType == "CR" ? nBase + 100 * j : nBase + j;
                            sb.Append(";" + N(Score(u, nAddress), "0.00"));
                        }
                    }
                    else if (mn.Success && int.Parse(mn.Groups[1].Value) <= int.Parse(mn.Groups[2].Value))
                    {
                        sb.Append("MN" + mn.Groups[1].Value);
                        for (int a = int.Parse(mn.Groups[1].Value); a <= int.Parse(mn.Groups[2].Value); a++)
                        {
                            sb.Append(";" + N(Score(u, a), "0.00"));
                        }
                    }
                    else
                    {
                        return ">MON:FAILED " + item;
                    }
                    entries.Add(sb.ToString());
                }
            }
            if (entries.Count == 0)
            {
                return ">MON:FAILED RX";
            }
            u.MonitorRunning = true;
            u.BatteryUsed += 0.001;
            return ">MON:" + string.Join(",", entries);
        }

        // Reads "KEY<value>" options of an FFT:/RAW:/CALL: argument list into a dictionary
        // (a bare key such as SN, DRE or TST maps to "").
        private static Dictionary<string, string> Options(string szArgs, params string[] keys)
        {
            var d = new Dictionary<string, string>();
            foreach (string f in Fields(szArgs))
            {
                string k = keys.FirstOrDefault(f.StartsWith);
                if (k == null)
                {
                    return null;
                }
                d[k] = f.Substring(k.Length);
            }
            return d;
        }

        private static int Int(Dictionary<string, string> d, string k, int nDefault)
        {
            int n;
            return d.ContainsKey(k) && int.TryParse(d[k], out n) ? n : nDefault;
        }

        // FFT:A<avg>,N<points>,E<element>,F<freq|0>[,DRE][,SN][,GAIN<dB>|GAINA] ->
        // ">FFT:A4,N256,E1,F0,SF0,EF62500[,SN][,DRE],GAIN20,<N/2 levels in dB separated by ';'>".
        // F0 gives the whole band 0..62500 Hz, F<f> 15625 Hz around f. Levels are the noise floor
        // plus the tone, smoothed by averaging; DRE detaches the element (20 dB lower, no tone);
        // GAINA picks the gain that keeps the tone under 90 dB; without SN the gain is added.
        private static string FFT(UnitState u, string szArgs)
        {
            var o = Options(szArgs, "A", "N", "E", "F", "DRE", "SN", "GAIN");
            if (o == null)
            {
                return ">FFT:FAILED " + szArgs;
            }
            int nAvg = Math.Max(1, Int(o, "A", 1)), nPoints = Int(o, "N", 256), nElement = Int(o, "E", 0), nFreq = Int(o, "F", 0);
            if (nPoints < 16 || nPoints > 16384 || nElement < 0 || nElement >= u.Elements)
            {
                return ">FFT:FAILED " + szArgs;
            }
            bool bDetached = o.ContainsKey("DRE"), bScaled = o.ContainsKey("SN");
            double dFloor = u.NoiseFloor + 0.5 * nElement - (bDetached ? 20.0 : 0.0);
            int nGain = u.LastGain;
            if (o.ContainsKey("GAIN"))
            {
                nGain = o["GAIN"] == "A" ? (int)Math.Max(0, Math.Min(70, Math.Floor((90.0 - dFloor - u.ToneLevel) / 10.0) * 10)) : Int(o, "GAIN", -1);
                if (nGain < 0 || nGain > 70)
                {
                    return ">FFT:FAILED GAIN";
                }
            }
            u.LastGain = nGain;
            double dMin = nFreq == 0 ? 0.0 : Math.Max(0.0, nFreq - 7812.5), dMax = nFreq == 0 ? 62500.0 : dMin + 15625.0;
            int nBins = nPoints / 2;
            double dBin = (dMax - dMin) / nBins;
            var rnd = new Random(nElement * 7919 + nPoints * 31 + nAvg);
            var levels = new string[nBins];
            for (int i = 0; i < nBins; i++)
            {
                double dLevel = dFloor + (rnd.NextDouble() - 0.5) * 6.0 / Math.Sqrt(nAvg);
                double dDistance = Math.Abs(dMin + dBin * i - u.ToneFrequency) / dBin;
                if (!bDetached && dDistance < 1.5)
                {
                    dLevel += u.ToneLevel * (dDistance < 0.5 ? 1.0 : 0.5);
                }
                levels[i] = N(bScaled ? dLevel : dLevel + nGain, "0.00");
            }
            u.BatteryUsed += 0.001;
            return $">FFT:A{nAvg},N{nPoints},E{nElement},F0,SF{N(dMin, "0")},EF{N(dMax, "0")}" + (bScaled ? ",SN" : "") + (bDetached ? ",DRE" : "") +
                   $",GAIN{nGain}," + string.Join(";", levels);
        }

        private static double Wrap(double dDegrees)
        {
            dDegrees %= 360.0;
            return dDegrees > 180.0 ? dDegrees - 360.0 : dDegrees <= -180.0 ? dDegrees + 360.0 : dDegrees;
        }

        // CALL[:A<avg>][,TST] -> ">CALL:TEMP37.5,F20000.000;T136.000;XC0.900;SNR20.000;DBV-21.500;A0.000;B..;C..;D..;E..,F21500.000;..."
        // One record per frequency (20 to 32 kHz in 1.5 kHz steps); A..E are each element's phase
        // (degrees) against element A after the unit's calibration table; without TST the unit
        // then writes the measured offsets into that table, so the next CALL reads near zero.
        private static string CALL(UnitState u, string szArgs)
        {
            var o = Options(szArgs, "A", "TST");
            if (o == null)
            {
                return ">CALL:FAILED " + szArgs;
            }
            int nAvg = Math.Max(1, Int(o, "A", 1));
            var sum = new double[u.Elements];
            var sb = new StringBuilder(">CALL:TEMP" + N(u.CpuTemperature, "0.0"));
            int nRecords = 0;
            for (double f = 20000.0; f <= 32000.0; f += 1500.0, nRecords++)
            {
                sb.AppendFormat(",F{0};T{1};XC{2};SNR{3};DBV{4}", N(f, "0.000"), N(u.LoopbackTime, "0.000"),
                    N(0.9, "0.000"), N(20.0 + 10.0 * Math.Log10(nAvg) - Math.Abs(f - 26000.0) / 2000.0, "0.000"),
                    N(-20.0 - Math.Abs(f - 26000.0) / 4000.0, "0.000"));
                for (int j = 0; j < u.Elements; j++)
                {
                    double dRaw = u.ElementPhase[j] - u.ElementPhase[0] + 360.0 * f * (u.ElementDelay[j] - u.ElementDelay[0]) * 1e-6;
                    double dPhase = j == 0 ? 0.0 : Wrap(dRaw - u.CalTable[j]);
                    sum[j] += dPhase;
                    sb.AppendFormat(";{0}{1}", (char)('A' + j), N(dPhase, "0.000"));
                }
            }
            if (!o.ContainsKey("TST"))
            {
                for (int j = 1; j < u.Elements; j++)
                {
                    u.CalTable[j] = Wrap(u.CalTable[j] + sum[j] / nRecords);
                }
            }
            u.BatteryUsed += 0.001;
            return sb.ToString();
        }

        // RAW:SE<first element>,NE<elements>,N<samples>[,STM<stream>],F<freq|0>[,TR|TR_REP|TR_DET|TR_DET_REP] ->
        // ">RAW:SE0,N512,NE2,F0[,TR],<hex;hex;...>" with 16-bit two's complement samples, element
        // after element (N each). F0: real ADC samples 8 us apart of the tone; other F: I;Q pairs
        // of the tone 1 kHz off the mixer, at F pairs per second (26000 for F1).
        private static string RAW(UnitState u, string szArgs)
        {
            var o = Options(szArgs, "SE", "NE", "N", "F", "TR", "STM");
            int nFirst = o == null ? -1 : Int(o, "SE", -1), nElements = o == null ? 0 : Int(o, "NE", 1);
            int nSamples = o == null ? 0 : Int(o, "N", 512), nFreq = o == null ? 0 : Int(o, "F", 0);
            if (nFirst < 0 || nElements < 1 || nFirst + nElements > u.Elements || nSamples < 1 || nSamples * nElements > 65536 || nFreq < 0)
            {
                return ">RAW:FAILED " + szArgs;
            }
            double dAmplitude = Math.Min(30000.0, 32.0 * Math.Pow(10.0, u.ToneLevel / 20.0));
            double dNoise = Math.Pow(10.0, u.NoiseFloor / 20.0) / 10.0;
            var rnd = new Random(nFirst * 131 + nSamples);
            var values = new List<string>();
            Func<double, string> hex = v => ((int)Math.Round(v) & 0xFFFF).ToString("X4");
            for (int e = nFirst; e < nFirst + nElements; e++)
            {
                double dPhase = (u.ElementPhase[e] - u.ElementPhase[0]) * Math.PI / 180.0;
                for (int i = 0; i < nSamples; i++)
                {
                    if (nFreq == 0)
                    {
                        double t = i * 8e-6;
                        values.Add(hex(dAmplitude * Math.Sin(2 * Math.PI * u.ToneFrequency * t + dPhase) + (rnd.NextDouble() - 0.5) * dNoise));
                    }
                    else
                    {
                        double t = i / (nFreq == 1 ? 26000.0 : nFreq);
                        values.Add(hex(dAmplitude * Math.Cos(2 * Math.PI * 1000.0 * t + dPhase)));
                        values.Add(hex(dAmplitude * Math.Sin(2 * Math.PI * 1000.0 * t + dPhase)));
                    }
                }
            }
            u.BatteryUsed += 0.001;
            return $">RAW:SE{nFirst},N{nSamples},NE{nElements},F{nFreq}" + (o.ContainsKey("TR") ? ",TR" + o["TR"] : "") + "," + string.Join(";", values);
        }
    }
}
