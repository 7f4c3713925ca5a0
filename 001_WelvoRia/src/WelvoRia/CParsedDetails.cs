/*
 * Turns a unit's telegram text into typed values. Every '>'-separated reply with a known
 * upper-case name goes to ParseCommand, which cuts its comma fields by key and replaces the
 * matching command object. ParseFix then scans the whole telegram again for position, correlation
 * lists, cross-correlation blocks and attitude. Command objects and fix values are replaced only
 * when a telegram carries them, while the XC, SNR, DBV and cross-correlation arrays are reset on
 * every parse. Callers read the public fields after Parse returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace WelvoRia
{
	/// <summary>
	/// The unit's reply parser. A telegram holds one or more replies ">NAME:&lt;address&gt;,KEY&lt;value&gt;,...";
	/// each known NAME fills its command object (null when the telegram has no such reply). Fixes
	/// (MR:, SP:, BR: and log lines) carry "R&lt;range&gt;;JX;JY[;JZ];RT;QJ" (or "KX;KY;QB") with
	/// diagnostics in "[...]"; a list of values follows its key separated by ';' (XC45;44;46).
	/// </summary>
	public class CParsedDetails
	{
		/// <summary>
		/// Each command field gets a new object when its reply parses, and otherwise keeps whatever
		/// an earlier Parse on this instance left.
		/// </summary>
		public CFSCommand FSCommand;
		public CCSCommand CSCommand;
		public CPFLCommand PFLCommand;
		public CDISCCommand DISCCommand;
		internal CALSCommand ALSCommand;
		public CPSUCommand PSUCommand;
		public CVSCommand VSCommand;
		public CSCCommand SCCommand;
		public CUSCommand USCommand;
		public CMSCommand MSCommand;
		public CSENSCommand SENSCommand;
		internal CBRCommand BRCommand;
		public CFVICommand FVICommand;
		public CDCMDCommand DCMDCommand;

		// The fix: range as the unit reports it (metres at 1500 m/s) and in metres at the given
		// speed of sound; direction cosines JX/JY/JZ, phase slopes KX/KY (cycles per metre), their
		// quality sums, and the alternate fix (A...).
		public double Range;
		public double RangeInMeters;
		public double JXValue, JYValue, JZValue, KXValue, KYValue, QBSum, QJSum;
		public double AJXValue, AJYValue, ARTValue, AQJSum;
		public int RTValue;
		public double X, Y, Z;

		/// <summary>
		/// Every value of the telegram's XC, SNR and DBV lists, in order, or null when the telegram
		/// has none.
		/// </summary>
		public double[] nXCArray;
		public double[] nSNRArray;
		public double[] nDBVArray;

		// Spatial cross-correlation "SXC<elements>;<lags>;re;im;..." (element by element, lag by lag); ASXC: alternate.
		public int sxcElements;
		public int sxcLags;
		public double[,] pfSXCReal, pfSXCImag, pfSXCMag;
		public double[,] pfASXCReal, pfASXCImag, pfASXCMag;

		// Attitude appended to a fix: "AHRP<heading>;<roll>;<pitch>".
		public bool m_AHRPValid;
		public double m_AppendedHeading, m_AppendedRoll, m_AppendedPitch;

		/// <summary>
		/// Splits one reply into its upper-case name and the rest after the first colon.
		/// </summary>
		private static readonly Regex ReplyName = new Regex(@"^(?<name>[A-Z]+):(?<rest>.*)$");
		/// <summary>
		/// Matches tokens such as "JX-0.25" or "R123.4": an upper-case key directly followed by a
		/// signed decimal. Exponents and bare keys do not match.
		/// </summary>
		private static readonly Regex KeyValue = new Regex(@"^(?<key>[A-Z]+)(?<value>[-+]?(\d+\.?\d*|\.\d+))$");

		/// <summary>Mean correlation (percent) of the fix's XC list; 0 without one.</summary>
		public double nXC() { return Mean(nXCArray); }
		public double nSNR() { return Mean(nSNRArray); }
		public double nDBV() { return Mean(nDBVArray); }

		private static double Mean(double[] a) { return a == null || a.Length == 0 ? 0.0 : a.Average(); }

		/// <summary>
		/// RangeInMeters then equals Range, and no frequency, threshold or alternate fix is used.
		/// </summary>
		public bool Parse(string szText)
		{
			return Parse(szText, 1500.0);
		}

		/// <summary>
		/// Parses every reply in the telegram. With a frequency the fix's KX/KY turn into direction
		/// cosines (times the wavelength); a fix whose correlation is under dDetectThreshold (0..1)
		/// is no detection; bAlternate places X/Y/Z from the alternate fix. True when a command or
		/// a fix was read.
		/// </summary>
		public bool Parse(string szText, double dSpeedOfSound, double dFrequency = 0.0, double dDetectThreshold = 0.0, bool bAlternate = false)
		{
			if (string.IsNullOrEmpty(szText))
			{
				return false;
			}
			bool bParsed = false;
			// Replies are split at '>' only, so text before the first '>' is tried as a reply too.
			// A reply whose rest starts with FAIL or ? is skipped, so a refused command never
			// replaces an earlier object.
			foreach (string szReply in szText.Split('>'))
			{
				Match m = ReplyName.Match(szReply.Trim());
				if (m.Success && !m.Groups["rest"].Value.StartsWith("FAIL") && !m.Groups["rest"].Value.StartsWith("?"))
				{
					bParsed |= ParseCommand(m.Groups["name"].Value, m.Groups["rest"].Value);
				}
			}
			// ParseFix is called first, so the fix, lists and attitude are read even when a
			// command already parsed. A fix below the threshold still sets X, Y and Z, but the
			// call then returns true only if a command parsed.
			return ParseFix(szText, dSpeedOfSound, dFrequency, dDetectThreshold, bAlternate) || bParsed;
		}

		// "KEY<value>" fields of a reply (split at ','), each by the longest key of the list it starts with.
		private static Dictionary<string, string> Fields(string szRest, out int nAddress, params string[] keys)
		{
			// For example, "5,UID12AB,FV3" gives address 5, UID 12AB and FV 3. If the first field
			// is not an integer, it is read as a key field and the address is 0. A repeated key
			// overwrites the earlier value, and fields matching no key are dropped.
			var d = new Dictionary<string, string>();
			string[] f = szRest.Split(',');
			int nFirst = int.TryParse(f[0], out nAddress) ? 1 : 0;
			foreach (string s in f.Skip(nFirst).Select(x => x.Trim()))
			{
				// The longest matching key wins, so with MS's keys "PU50" gives PU = 50 rather
				// than P = "U50".
				string k = keys.Where(s.StartsWith).OrderByDescending(x => x.Length).FirstOrDefault();
				if (k != null)
				{
					d[k] = s.Substring(k.Length);
				}
			}
			return d;
		}

		/// <summary>
		/// A missing or unreadable value gives the default, so an absent key cannot be told from
		/// one holding the default, such as -1 for VS's WKT.
		/// </summary>
		private static int I(Dictionary<string, string> d, string k, int nDefault = 0)
		{
			int n;
			return d.ContainsKey(k) && int.TryParse(d[k], out n) ? n : nDefault;
		}

		private static double D(Dictionary<string, string> d, string k, double dDefault = 0.0)
		{
			double v;
			return d.ContainsKey(k) && double.TryParse(d[k], NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : dDefault;
		}

		/// <summary>
		/// Any non-zero integer is true; text that is not an integer reads as false.
		/// </summary>
		private static bool B(Dictionary<string, string> d, string k) { return I(d, k) != 0; }
		private static string S(Dictionary<string, string> d, string k) { return d.ContainsKey(k) ? d[k] : ""; }

		/// <summary>
		/// Sensor codes shared by FS sensor lists and SENS readings. An unknown code makes SENS
		/// fail, but leaves an FS sensor with the enum's default type.
		/// </summary>
		internal static readonly Dictionary<string, SENSORType> SensorTypes = new Dictionary<string, SENSORType>
		{
			{ "TEMP", SENSORType.ST_TEMP }, { "PRES", SENSORType.ST_PRESSURE }, { "SSPD", SENSORType.ST_SSPEED }, { "USBL", SENSORType.ST_USBL },
			{ "GPS", SENSORType.ST_GPS }, { "SSBL", SENSORType.ST_SUPER_SHORT_BASELINE }, { "INCL", SENSORType.ST_INCLINOMETER },
		};

		private bool ParseCommand(string szName, string szRest)
		{
			int nAddress;
			Dictionary<string, string> d;
			switch (szName)
			{
				case "FS":
					d = Fields(szRest, out nAddress, "UID", "FV", "PV", "TDR", "BAND", "PWR", "FL", "EL", "REL", "GC6");
					if (!d.ContainsKey("UID"))
						return false;
					FSCommand = new CFSCommand { nAddress = nAddress, szUID = S(d, "UID"), szFV = S(d, "FV"), szPV = S(d, "PV"), szTDR = S(d, "TDR"),
						szBand = S(d, "BAND"), szPower = S(d, "PWR").Split(';'), szFL = S(d, "FL"), nElements = I(d, "EL"),
						bReleasePresent = I(d, "REL") > 0, bReleaseWantsAScrew = I(d, "REL") > 1, m_bGC6Present = B(d, "GC6"), bValid = true };
					int nFL;
					// FL is hexadecimal: "1A" gives 26, and unreadable text gives 0.
					FSCommand.nFL = int.TryParse(FSCommand.szFL, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nFL) ? nFL : 0;
					// More than one ';'-separated PWR value marks a class D unit.
					FSCommand.bClassD = FSCommand.szPower.Length > 1;
					// Sensors the unit carries: "S<type>;<low>;<high>;<accuracy>".
					foreach (string s in szRest.Split(',').Where(x => x.StartsWith("S") && x.Contains(";")).Take(FSCommand.cSensors.Length))
					{
						// For example, "STEMP;0;40;0.1" gives type TEMP, low 0, high 40 and
						// accuracy 0.1, and missing parts become empty. Take caps the entries at
						// the array's length.
						string[] p = s.Substring(1).Split(';');
						CSensorClass c = FSCommand.cSensors[FSCommand.nValidSensors++];
						c.szSensorType = p[0];
						SensorTypes.TryGetValue(p[0], out c.eType);
						c.szLowValue = p.Length > 1 ? p[1] : "";
						c.szHighValue = p.Length > 2 ? p[2] : "";
						c.szAccuracy = p.Length > 3 ? p[3] : "";
					}
					return true;
				case "CS":
					d = Fields(szRest, out nAddress, "TAT", "BLK", "TXW", "RXW", "NPL", "SPL", "TPL", "LG", "DET", "CIS", "PPR", "EC", "EU", "ME", "RSP", "AT", "OFF", "TEL");
					// CS counts as read when any one of its keys is present. TIMEOUT is searched
					// for anywhere in the rest, not as a key.
					if (d.Count == 0)
						return false;
					CSCommand = new CCSCommand { nAddress = nAddress, nTAT = I(d, "TAT"), nBLK = I(d, "BLK"), nTXW = I(d, "TXW"), nRXW = I(d, "RXW"),
						nNPL = I(d, "NPL"), nSPL = I(d, "SPL"), nTPL = I(d, "TPL"), nLG = I(d, "LG"), nDET = I(d, "DET"), nCIS = I(d, "CIS"),
						nPPR = I(d, "PPR"), bEC = B(d, "EC"), bEU = B(d, "EU"), bME = B(d, "ME"), bRSP = B(d, "RSP"), nAT = I(d, "AT"),
						nATText = S(d, "AT"), bOff = B(d, "OFF"), bTelemError = B(d, "TEL"), bTimeOut = szRest.Contains("TIMEOUT") };
					return true;
				case "PFL":
					d = Fields(szRest, out nAddress, "UID", "FV", "PV", "FL");
					if (!d.ContainsKey("UID"))
						return false;
					PFLCommand = new CPFLCommand { nAddress = nAddress, szUID = S(d, "UID"), szFV = S(d, "FV"), szPV = S(d, "PV"), szFL = S(d, "FL"), bValid = true };
					int nPFL;
					PFLCommand.nFL = int.TryParse(PFLCommand.szFL, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nPFL) ? nPFL : 0;
					return true;
				case "DISC":
					// ">DISC:<address>,<found address>" or ">DISC:<address>,NONE"
					string[] df = szRest.Split(',');
					DISCCommand = new CDISCCommand { nAddress = int.TryParse(df[0], out nAddress) ? nAddress : 0, bValid = true };
					// A second field of NONE, or no second field, leaves the address empty and
					// bUnitDiscovered false.
					DISCCommand.szDiscoveredAddress = df.Length > 1 && df[1].Trim() != "NONE" ? df[1].Trim() : "";
					DISCCommand.bUnitDiscovered = DISCCommand.szDiscoveredAddress.Length > 0;
					return true;
				case "ALS":
					// Semicolons become commas, so a list's extra values become keyless fields
					// that are dropped: "XC45;44;46" gives nXC 45.
					d = Fields(szRest.Replace(';', ','), out nAddress, "XC", "SNR", "DBV", "CRP", "IFL", "FEC", "TEL", "TIMEOUT");
					ALSCommand = new CALSCommand { nAddress = nAddress, nXC = I(d, "XC"), nSNR = I(d, "SNR"), nDBV = I(d, "DBV"), nIFL = I(d, "IFL"),
						nFEC = I(d, "FEC"), bTelemError = B(d, "TEL"), bTimeOut = d.ContainsKey("TIMEOUT") };
					string[] crp = S(d, "CRP").Split('/');
					// nAddress is reused as a scratch integer only after ALSCommand has copied it.
					// "CRP3/5" gives 3 and 5, and a missing part gives 0.
					ALSCommand.nCRPa = crp.Length > 0 && int.TryParse(crp[0], out nAddress) ? nAddress : 0;
					ALSCommand.nCRPb = crp.Length > 1 && int.TryParse(crp[1], out nAddress) ? nAddress : 0;
					return true;
				case "PSU":
					d = Fields(szRest, out nAddress, "3V3", "5V", "M5V", "VB1", "VB2");
					if (!d.ContainsKey("3V3"))
						return false;
					// PSU takes no address, and a voltage is 0 when absent. A VB value of "GT"
					// means good and tripped, while "B" means bad and not tripped.
					PSUCommand = new CPSUCommand { n3V3 = D(d, "3V3"), n5V = D(d, "5V"), nMinus5V = D(d, "M5V"), bValid = true };
					// VB<n><G|B>[T]: good or bad, T when tripped.
					PSUCommand.bVB1Good = S(d, "VB1").StartsWith("G");
					PSUCommand.bVB1Trip = S(d, "VB1").Contains("T");
					PSUCommand.bVB2Good = S(d, "VB2").StartsWith("G");
					PSUCommand.bVB2Trip = S(d, "VB2").Contains("T");
					return true;
				case "VS":
					d = Fields(szRest, out nAddress, "WKT", "HPR", "BID", "BT", "V", "I", "CAP", "LEFT", "T", "EXT", "CHG");
					if (!d.ContainsKey("V"))
						return false;
					// -1 marks an absent wakeup signal, current, capacity, charge left or
					// temperature. Voltage defaults to 0 but is required above.
					VSCommand = new CVSCommand { nAddress = nAddress, nWakeupSignal = I(d, "WKT", -1), nHPRChannel = I(d, "HPR"), nBatteryID = I(d, "BID"),
						szBatteryType = S(d, "BT"), nBatteryVoltage = D(d, "V"), nBatteryCurrent = D(d, "I", -1.0), nBatteryCapacity = D(d, "CAP", -1.0),
						nBatteryCapacityLeft = D(d, "LEFT", -1.0), nBatteryTemperature = D(d, "T", -1.0), bExternalPower = B(d, "EXT"),
						bCharging = B(d, "CHG"), bValid = true };
					return true;
				case "SC":
					d = Fields(szRest, out nAddress, "UID", "WKT", "HPR", "CAS", "LKD", "OVR", "AUTH", "CBD", "BAT");
					if (!d.ContainsKey("UID"))
						return false;
					SCCommand = new CSCCommand { nAddress = nAddress, szUID = S(d, "UID"), nWakeupSignal = I(d, "WKT", -1), nHPRChannel = I(d, "HPR"),
						bCasiusMode = B(d, "CAS"), bLocked = B(d, "LKD"), bOverride = B(d, "OVR"), bAuthenticated = B(d, "AUTH"),
						bCanBeDisconnected = B(d, "CBD"), bBatteryConnected = B(d, "BAT"), bValid = true };
					return true;
				case "US":
					d = Fields(szRest, out nAddress, "SN", "DR", "TY");
					if (!d.ContainsKey("SN"))
						return false;
					USCommand = new CUSCommand { szSerialNumber = S(d, "SN"), szDepthRating = S(d, "DR"), szType = S(d, "TY"), bValid = true };
					return true;
				case "MS":
					d = Fields(szRest, out nAddress, "MV", "DD", "MD", "UD", "TS", "P", "MR", "SM", "TH", "ICT", "FQ", "MU", "MM", "BS", "PU");
					if (d.Count == 0)
						return false;
					MSCommand = new CMSCommand { nAddress = nAddress, nModemVersion = I(d, "MV"), nDataDelay = I(d, "DD"), nModemDelay = I(d, "MD"),
						nUplinkDelay = I(d, "UD"), nTelemetryScheme = I(d, "TS"), nPort = I(d, "P"), nMasterRetries = I(d, "MR"),
						nSubframesMissed = I(d, "SM"), nThreshold = I(d, "TH"), nInterCharactorTime = I(d, "ICT"), bForwardQueue = B(d, "FQ"),
						bMultiUser = B(d, "MU"), bMasterMode = B(d, "MM"), nBufferSize = I(d, "BS"), nPercentUsed = I(d, "PU"), m_bValid = true };
					return true;
				case "SENS":
					// ">SENS:<address>,<type>;<a>[;<b>;<c>];<age>|E<error>,..."
					SENSCommand = new CSENSCommand();
					string[] sf = szRest.Split(',');
					SENSCommand.nAddress = int.TryParse(sf[0], out nAddress) ? nAddress : 0;
					foreach (string s in sf.Skip(1).Take(SENSCommand.cSensors.Length))
					{
						string[] p = s.Split(';');
						SENSORType eType;
						// A field with fewer than three parts or an unknown type stops with false.
						// The new SENSCommand then holds the sensors read so far, and bValid is
						// not set.
						if (p.Length < 3 || !SensorTypes.TryGetValue(p[0], out eType))
							return false;
						CSensorReadingClass r = SENSCommand.cSensors[SENSCommand.nValidSensors++];
						r.eType = eType;
						r.szSensorType = p[0];
						// The parts between type and last are readings, and double.Parse throws on
						// a non-numeric one. For example, "TEMP;12.5;30" gives A 12.5, B and C 0,
						// and age 30.
						double[] v = p.Skip(1).Take(p.Length - 2).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
						r.nReadingA = v[0];
						r.nReadingB = v.Length > 1 ? v[1] : 0.0;
						r.nReadingC = v.Length > 2 ? v[2] : 0.0;
						string szLast = p[p.Length - 1];
						// A last part "E3" means error 3; otherwise the last part is the age, and
						// an unreadable one gives 0.
						r.bError = szLast.StartsWith("E");
						int.TryParse(szLast.TrimStart('E'), out r.nAgeOrError);
					}
					SENSCommand.bValid = true;
					return true;
				case "BR":
					// BR keeps only SV and CH, and counts as read even when both are missing.
					d = Fields(szRest.Replace(';', ','), out nAddress, "SV", "CH");
					BRCommand = new CBRCommand { nAddress = nAddress, nSoundVelocity = D(d, "SV"), szChannelString = S(d, "CH") };
					return true;
				case "FVI":
					// The whole trimmed rest is the version; an empty one is stored but returns
					// false.
					FVICommand = new CFVICommand { szDV = szRest.Trim(), bValid = szRest.Trim().Length > 0 };
					return FVICommand.bValid;
				case "DCMD":
					d = Fields(szRest, out nAddress, "SN");
					DCMDCommand = new CDCMDCommand { szSerialNumber = S(d, "SN"), bValid = d.ContainsKey("SN") };
					return DCMDCommand.bValid;
			}
			return false;
		}

		// Every "KEY<number>" of the telegram, with the bare numbers after it (split at ';') as its list.
		private static Dictionary<string, List<double>> Values(string szText)
		{
			var d = new Dictionary<string, List<double>>();
			List<double> last = null;
			// For example, "MR:R123.4;JX0.3;JY-0.4 [XC45;44;46]" gives R [123.4], JX [0.3], JY
			// [-0.4] and XC [45, 44, 46].
			foreach (string s in szText.Split(',', ';', '|', '[', ']', ' ', '\t'))
			{
				// Text up to the last ':' is dropped, so a key right after a reply name, as in
				// "MR:R12", is still read.
				string t = s.Contains(':') ? s.Substring(s.LastIndexOf(':') + 1) : s;
				Match m = KeyValue.Match(t);
				double v;
				if (m.Success)
				{
					// Only a key's first appearance is kept. A repeat also closes the open list,
					// so its bare numbers are not added to the first one.
					if (!d.ContainsKey(m.Groups["key"].Value))
					{
						d[m.Groups["key"].Value] = last = new List<double>();
						last.Add(double.Parse(m.Groups["value"].Value, CultureInfo.InvariantCulture));
					}
					else
					{
						last = null;
					}
				}
				else if (last != null && double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
				{
					last.Add(v);
				}
				else
				{
					// Any other token, including the empty one between two separators, closes the
					// list: "XC45;;44" gives XC [45].
					last = null;
				}
			}
			return d;
		}

		private bool ParseFix(string szText, double dSpeedOfSound, double dFrequency, double dDetectThreshold, bool bAlternate)
		{
			Dictionary<string, List<double>> v = Values(szText);
			// Absent keys read as 0.
			Func<string, double> first = k => v.ContainsKey(k) ? v[k][0] : 0.0;
			nXCArray = v.ContainsKey("XC") ? v["XC"].ToArray() : null;
			nSNRArray = v.ContainsKey("SNR") ? v["SNR"].ToArray() : null;
			nDBVArray = v.ContainsKey("DBV") ? v["DBV"].ToArray() : null;
			ReadSXC(v, "SXC", out pfSXCReal, out pfSXCImag, out pfSXCMag);
			ReadSXC(v, "ASXC", out pfASXCReal, out pfASXCImag, out pfASXCMag);
			// m_AHRPValid is only ever set here, so a telegram without AHRP leaves the earlier
			// flag and attitude as they were.
			if (v.ContainsKey("AHRP") && v["AHRP"].Count >= 3)
			{
				m_AHRPValid = true;
				m_AppendedHeading = v["AHRP"][0];
				m_AppendedRoll = v["AHRP"][1];
				m_AppendedPitch = v["AHRP"][2];
			}
			// A fix needs a range plus JX/JY or KX/KY. JZ, the quality sums and the alternate
			// values are optional and read as 0.
			bool bFix = v.ContainsKey("R") && ((v.ContainsKey("JX") && v.ContainsKey("JY")) || (v.ContainsKey("KX") && v.ContainsKey("KY")));
			if (!bFix)
			{
				// Without a fix, the telegram counts only if it brought an XC list or a complete
				// SXC block, and the fix fields keep their earlier values.
				return nXCArray != null || pfSXCMag != null;
			}
			Range = first("R");
			// For example, R 150 at 1480 m/s gives 148 m.
			RangeInMeters = Range * dSpeedOfSound / 1500.0;
			JXValue = first("JX"); JYValue = first("JY"); JZValue = first("JZ");
			KXValue = first("KX"); KYValue = first("KY");
			QBSum = first("QB"); QJSum = first("QJ");
			RTValue = (int)first("RT");
			AJXValue = first("AJX"); AJYValue = first("AJY"); ARTValue = first("ART"); AQJSum = first("AQJ");
			// Converts only when JX is absent and a frequency is given. At 1500 m/s and 25 kHz the
			// wavelength is 0.06 m, so KX 5 gives JX 0.3. Without a frequency, JX and JY stay 0.
			if (!v.ContainsKey("JX") && dFrequency > 0)
			{
				double dWavelength = dSpeedOfSound / dFrequency;
				JXValue = KXValue * dWavelength;
				JYValue = KYValue * dWavelength;
			}
			double jx = bAlternate ? AJXValue : JXValue, jy = bAlternate ? AJYValue : JYValue;
			// The alternate fix has no JZ, so its vertical cosine is always derived: jx 0.3 and jy
			// 0.4 give sqrt(0.75) ≈ 0.866. The clamp gives 0 when the squares sum past 1.
			double jz = !bAlternate && v.ContainsKey("JZ") ? JZValue : Math.Sqrt(Math.Max(0.0, 1.0 - jx * jx - jy * jy));
			if (!v.ContainsKey("JZ"))
			{
				// JZValue holds the primary fix's cosine even when X, Y and Z come from the
				// alternate one.
				JZValue = Math.Sqrt(Math.Max(0.0, 1.0 - JXValue * JXValue - JYValue * JYValue));
			}
			X = RangeInMeters * jx;
			Y = RangeInMeters * jy;
			Z = RangeInMeters * jz;
			// For example, XC 45, 44, 46 has mean 45, so 0.45 passes a 0.4 threshold. Without a
			// threshold or an XC list, the fix always counts.
			return dDetectThreshold <= 0 || nXCArray == null || nXC() / 100.0 >= dDetectThreshold;
		}

		private void ReadSXC(Dictionary<string, List<double>> v, string szKey, out double[,] re, out double[,] im, out double[,] mag)
		{
			re = im = mag = null;
			List<double> l;
			// The layout is element count, lag count, then re/im pairs element by element, lag by
			// lag. A short list leaves all three arrays null.
			if (!v.TryGetValue(szKey, out l) || l.Count < 2)
				return;
			int nElements = (int)l[0], nLags = (int)l[1];
			if (nElements <= 0 || nLags <= 0 || l.Count < 2 + 2 * nElements * nLags)
				return;
			re = new double[nElements, nLags];
			im = new double[nElements, nLags];
			mag = new double[nElements, nLags];
			for (int e = 0; e < nElements; e++)
				for (int k = 0; k < nLags; k++)
				{
					// Element e, lag k starts at 2 + 2*(e*nLags + k). With 3 lags, element 1 lag 0
					// is at indices 8 and 9, and 2 elements need 14 values.
					re[e, k] = l[2 + 2 * (e * nLags + k)];
					im[e, k] = l[3 + 2 * (e * nLags + k)];
					mag[e, k] = Math.Sqrt(re[e, k] * re[e, k] + im[e, k] * im[e, k]);
				}
			// Only the primary block sets sxcElements and sxcLags; ASXC's sizes come from its
			// arrays.
			if (szKey == "SXC")
			{
				sxcElements = nElements;
				sxcLags = nLags;
			}
		}
	}
}
