/*
 * Turns the unit's text replies into the page's cached command objects and controls, and turns a
 * track bar pick back into queued power/gain changes. EventHandler splits each reply into comma
 * fields, which the static Str and Num helpers search by key prefix. ShowCSReply is called from it
 * once a CS reply arrives; it fills the acoustic controls and sets m_LastCSCommand.
 * m_TrackBarClicked compares its computed settings against m_LastCSCommand, so it does nothing
 * until that first CS reply. m_szRefreshReply is shared state that keeps a refresh to one chain of
 * requests.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace WelvoRia
{
    public partial class CTransponderSetup : UserControl
    {
        // Seconds an armed release waits for OPEN or CLOSE (assumed; the unit's reply gives none).
        private const int ReleaseArmWindow = 30;
        // The reply the running refresh waits for.
        private string m_szRefreshReply;

        /// <summary>
        /// Replies from the unit (EVENT_RECEIVED_TELEGRAM, on the page's thread through the
        /// mediator). A reply is ">NAME:&lt;address&gt;,KEY&lt;value&gt;,..."; each fills its
        /// C*Command and the page. While a refresh runs (bTriggerNextCommand) each reply asks for
        /// the next: PORT, FS, US, VS, SC, CS, then SENS when the unit has sensors and IDS, after
        /// which the timer checks the lock, wake-up tone and detection level.
        /// </summary>
        private void EventHandler(Enum eventId, object dataObj)
        {
            CCommsTelegram telegram = dataObj as CCommsTelegram;
            // Other mediator events, non-telegram data and empty telegrams are ignored.
            if (0 != eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM) || telegram == null || telegram.m_Text == null)
            {
                return;
            }
            string szText = telegram.m_Text.Trim();
            int nStart = szText.IndexOf('>');
            int nColon = szText.IndexOf(':', Math.Max(nStart, 0));
            if (nStart < 0 || nColon < 0)
            {
                return;
            }
            // For ">FS:1,UID..." szName is "FS" and f is {"1", "UID..."}.
            string szName = szText.Substring(nStart + 1, nColon - nStart - 1).Trim();
            string[] f = szText.Substring(nColon + 1).Split(',');
            // A failure is any occurrence of FAILED or TIMEOUT anywhere in the reply, not just in
            // one field.
            bool bFailed = szText.Contains("FAILED") || szText.Contains("TIMEOUT");
            // An empty key matches every field, so this is the first field that parses as a
            // number. For ">VS:5,WKT3" f is {"5", "WKT3"} and nAddress is 5; with no numeric field
            // it is -1.
            int nAddress = (int)Num(f, "", -1);
            string szNext = null;

            switch (szName)
            {
                case "PORT":
                    // The raw reply text is kept whatever its content.
                    szReportPORTCmd = szText;
                    szNext = "FS";
                    break;
                case "FS":
                    szReportFSCmd = szText;
                    // FS is read by CParsedDetails, as every other window reads it
                    CParsedDetails parsed = new CParsedDetails();
                    parsed.Parse(szText);
                    CFSCommand fs = parsed.FSCommand;
                    if (bFailed || fs == null)
                    {
                        // On a failed FS the controls keep their old values, but szNext stays
                        // null, so the refresh stops here.
                        break;
                    }
                    m_LastFSCommand = fs;
                    m_szUnitSettingsUID = fs.szUID;
                    m_UID.Text = fs.szUID;
                    m_FV.Text = fs.szFV;
                    m_PV.Text = fs.szPV;
                    m_DV.Text = Str(f, "DV");
                    m_TDR.Text = fs.szTDR;
                    m_FL.Text = GetFunctionalityList(fs.nFL);
                    m_bGC6 = fs.m_bGC6Present;
                    m_GroupBoxGC6.Enabled = m_bGC6;
                    m_ReleaseGroupBox.Enabled = fs.bReleasePresent;
                    // Only the first nValidSensors entries count; entries after them are ignored
                    // here and in the two checks below.
                    m_Sensors.Text = string.Join("\r\n", fs.cSensors.Take(fs.nValidSensors).Select(c => c.szSensorType + " " + c.szLowValue + " to " + c.szHighValue));
                    m_SensorTestGroupBox.Enabled = fs.nValidSensors > 0;
                    // The list is rebuilt on every FS reply, so entries from a unit with other
                    // sensors do not linger.
                    m_PPRModes.Items.Clear();
                    m_PPRModes.Items.Add("NONE");
                    if (fs.cSensors.Take(fs.nValidSensors).Any(c => c.eType == SENSORType.ST_PRESSURE))
                    {
                        m_PPRModes.Items.Add("Depth");
                    }
                    if (fs.cSensors.Take(fs.nValidSensors).Any(c => c.eType == SENSORType.ST_INCLINOMETER))
                    {
                        m_PPRModes.Items.Add("Inclinometer");
                    }
                    szNext = "US";
                    break;
                case "US":
                    szReportUSCmd = szText;
                    if (!bFailed)
                    {
                        m_LastUSCommand = new CUSCommand() { bValid = true, szSerialNumber = Str(f, "SN"), szDepthRating = Str(f, "DR"), szType = Str(f, "TY") };
                        m_SerialNumber.Text = m_LastUSCommand.szSerialNumber;
                        m_DepthRating.Text = m_LastUSCommand.szDepthRating == "" ? "Unknown" : m_LastUSCommand.szDepthRating;
                    }
                    szNext = "VS";
                    break;
                case "VS":
                    szReportVSCmd = szText;
                    if (!bFailed)
                    {
                        m_LastVSCommand = new CVSCommand()
                        {
                            bValid = true, nAddress = nAddress, nWakeupSignal = (int)Num(f, "WKT", -1), nHPRChannel = (int)Num(f, "HPR", 0),
                            nBatteryID = (int)Num(f, "BID", 0), szBatteryType = Str(f, "BT"), nBatteryVoltage = Num(f, "V", 0),
                            nBatteryCurrent = Num(f, "I", -1), nBatteryCapacity = Num(f, "CAP", -1), nBatteryCapacityLeft = Num(f, "LEFT", -1),
                            nBatteryTemperature = Num(f, "T", -1), bExternalPower = Num(f, "EXT", 0) != 0, bCharging = Num(f, "CHG", 0) != 0
                        };
                        // The unit type needs all three replies, so it is only set when FS and US
                        // have both been stored; a failed earlier reply leaves it unchanged.
                        if (m_LastFSCommand != null && m_LastUSCommand != null)
                        {
                            SetUnitType(m_LastFSCommand.nFL, m_LastFSCommand.szTDR, m_LastFSCommand.szBand, m_LastVSCommand.szBatteryType, m_LastUSCommand.szType);
                        }
                        SetBatteryStatus();
                    }
                    szNext = "SC";
                    break;
                case "SC":
                    szReportSCCmd = szText;
                    if (!bFailed)
                    {
                        m_LastSCCommand = new CSCCommand()
                        {
                            bValid = true, nAddress = nAddress, szUID = Str(f, "UID"), nWakeupSignal = (int)Num(f, "WKT", -1), nHPRChannel = (int)Num(f, "HPR", 0),
                            bCasiusMode = Num(f, "CAS", 0) != 0, bLocked = Num(f, "LKD", 0) != 0, bOverride = Num(f, "OVR", 0) != 0,
                            bAuthenticated = Num(f, "AUTH", 0) != 0, bCanBeDisconnected = Num(f, "CBD", 0) != 0, bBatteryConnected = Num(f, "BAT", 0) != 0
                        };
                        m_HPRAddress.Text = m_LastSCCommand.nHPRChannel == 0 ? "" : "B" + m_LastSCCommand.nHPRChannel;
                        if (m_LastSCCommand.bAuthenticated)
                        {
                            m_NavigationGroupBox.Enabled = true;
                        }
                        SetBatteryStatus();
                    }
                    szNext = "CS";
                    break;
                case "CS":
                    szReportCSCmd = szText;
                    if (!bFailed)
                    {
                        ShowCSReply(f, nAddress);
                    }
                    // The chain goes through SENS only when the last FS reported at least one
                    // sensor; without an FS it goes straight to IDS.
                    szNext = (m_LastFSCommand != null && m_LastFSCommand.nValidSensors > 0) ? "SENS" : "IDS";
                    break;
                case "SENS":
                    szReportSENSCmd = szText;
                    CSENSCommand sens = new CSENSCommand() { nAddress = nAddress, bTimeOut = bFailed, bValid = !bFailed };
                    // Readings: <type>;<a>;<b>;<c>;<age>, or <type>;E<error>
                    foreach (string[] s in f.Where(o => o.Contains(";") && !o.StartsWith("PWR")).Select(o => o.Split(';')).Take(sens.cSensors.Length))
                    {
                        CSensorReadingClass r = sens.cSensors[sens.nValidSensors++];
                        CParsedDetails.SensorTypes.TryGetValue(s[0], out r.eType);
                        r.szSensorType = s[0];
                        // "TMP;12.5;0;0;30" has five parts and s[1] does not start with E, so it
                        // is a reading: A is 12.5, B and C are 0 and the age is 30. "TMP;E4" has
                        // two parts, so it is an error with code 4.
                        r.bError = s.Length < 5 || s[1].StartsWith("E");
                        // The last part is the age on a reading and the error code on an error;
                        // TrimStart strips the E so it parses.
                        r.nAgeOrError = (int)Num(new[] { s[s.Length - 1].TrimStart('E') }, "", 0);
                        r.nReadingA = s.Length > 1 ? Num(new[] { s[1] }, "", 0) : 0;
                        r.nReadingB = s.Length > 2 ? Num(new[] { s[2] }, "", 0) : 0;
                        r.nReadingC = s.Length > 3 ? Num(new[] { s[3] }, "", 0) : 0;
                    }
                    if (sens.bValid && sens.nValidSensors > 0)
                    {
                        m_LastSENSCommand = sens;
                        m_SensorsResults.Text = string.Join("\r\n", sens.cSensors.Take(sens.nValidSensors).Select(r => r.szSensorType + (r.bError ? " error " + r.nAgeOrError : " " + r.nReadingA.ToString("F2"))));
                        bool bPass = sens.cSensors.Take(sens.nValidSensors).All(r => !r.bError);
                        m_SensorTestPassFail.Text = bPass ? "PASS" : "FAIL";
                        m_SensorTestPassFail.ForeColor = bPass ? System.Drawing.Color.Green : System.Drawing.Color.Red;
                        m_SensorTestPassFail.Visible = true;
                    }
                    else if (!szText.Contains("PWR") && m_nSensorRetryTick > 0)
                    {
                        --m_nSensorRetryTick;
                        m_bRetrySensorMeasurement = true;
                    }
                    szNext = "IDS";
                    break;
                case "IDS":
                    if (!bFailed)
                    {
                        // The first field is skipped and only the remaining fields are kept.
                        m_szIDSCommand = f.Skip(1).ToArray();
                    }
                    if (bTriggerNextCommand)
                    {
                        // IDS sets no szNext, so the reply chain ends here.
                        m_nIDSReplyExpected = 2;
                    }
                    break;
                case "REL":
                    // >REL:<address>,UID<uid>,ARM<0|1>,<OPEN|CLOSED>: armed, OPEN or CLOSE may be sent
                    // for ReleaseArmWindow seconds.
                    szReportRELCmd = szText;
                    if (!bFailed)
                    {
                        // ARM1 starts a ReleaseArmWindow countdown and enables OPEN/CLOSE; ARM0 or
                        // no ARM field zeroes and hides it.
                        m_bUpdateReleaseCounter = Num(f, "ARM", 0) != 0;
                        m_nReleaseCountDown = m_bUpdateReleaseCounter ? ReleaseArmWindow : 0;
                        m_ReleaseTimer.Text = m_nReleaseCountDown.ToString();
                        m_ReleaseTimer.Visible = m_bUpdateReleaseCounter;
                        m_ReleaseOpenClose.Enabled = m_bUpdateReleaseCounter;
                    }
                    break;
                case "MR":
                    szReportMRCmd = szText;
                    // An MR reply is only judged when a range test is running. The flag is cleared
                    // first, so a second MR reply leaves the result unchanged.
                    if (m_bRangeTestActive)
                    {
                        m_bRangeTestActive = false;
                        bool bPass = !bFailed && Num(f, "RT", 0) > 0;
                        m_RangeTestPassFail.Text = bPass ? "PASS" : "FAIL";
                        m_RangeTestPassFail.ForeColor = bPass ? System.Drawing.Color.Green : System.Drawing.Color.Red;
                    }
                    break;
                case "CKHW":
                    szReportCKHWCmd = szText;
                    // Any "FAIL" substring counts, and that also matches FAILED.
                    m_bCheckHardwarePassed = !szText.Contains("FAIL");
                    m_CheckHardwarePassFail.Text = m_bCheckHardwarePassed ? "PASS" : "FAIL";
                    m_CheckHardwarePassFail.ForeColor = m_bCheckHardwarePassed ? System.Drawing.Color.Green : System.Drawing.Color.Red;
                    break;
                case "DASCAL":
                    m_bDASCALBeingSent = !bFailed;
                    break;
                case "DCMD":
                    szReportDCMDCmd = szText;
                    m_LastDCMDCommand = new CDCMDCommand() { bValid = !bFailed, szSerialNumber = Str(f, "SN") };
                    break;
                case "FVI": szReportFVICmd = szText; break;
                case "MS": szReportMSCmd = szText; break;
                case "BV": szReportBVCmd = szText; break;
                case "OPT": szReportOPTCmd = szText; break;
                // The first SMS reply fills slot 1. Every later one overwrites slot 2 until slot 1
                // is emptied again.
                case "SMS": if (string.IsNullOrEmpty(szReportSMSCmd1)) szReportSMSCmd1 = szText; else szReportSMSCmd2 = szText; break;
            }

            // A refresh starts at the PORT reply and goes on only from the reply it asked for, so a
            // late reply to an earlier command does not start a second chain.
            if (szNext != null && bTriggerNextCommand && m_bSubscribed && (szName == "PORT" || szName == m_szRefreshReply))
            {
                m_szRefreshReply = szNext;
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, new CCommsTelegram(szNext));
                // m_nHoldOffTick is set to 1 each time a request is sent.
                m_nHoldOffTick = 1;
            }
        }

        /// <summary>
        /// Shows the unit's acoustic settings. The page then shows what the unit holds, so the
        /// changes its controls queued while being filled are dropped.
        /// </summary>
        private unsafe void ShowCSReply(string[] f, int nAddress)
        {
            // Keys missing from the reply become 0 or false.
            CCSCommand cs = new CCSCommand()
            {
                nAddress = nAddress, nTAT = (int)Num(f, "TAT", 0), nBLK = (int)Num(f, "BLK", 0), nTXW = (int)Num(f, "TXW", 0), nRXW = (int)Num(f, "RXW", 0),
                nNPL = (int)Num(f, "NPL", 0), nSPL = (int)Num(f, "SPL", 0), nTPL = (int)Num(f, "TPL", 0), nLG = (int)Num(f, "LG", 0), nDET = (int)Num(f, "DET", 0),
                nCIS = (int)Num(f, "CIS", 0), nPPR = (int)Num(f, "PPR", 0), bEC = Num(f, "EC", 0) != 0, bEU = Num(f, "EU", 0) != 0, bME = Num(f, "ME", 0) != 0,
                bRSP = Num(f, "RSP", 0) != 0, nAT = (int)Num(f, "AT", 0), bOff = Num(f, "OFF", 0) != 0
            };
            cs.nATText = cs.nAT.ToString();
            m_LastCSCommand = cs;

            m_AcousticAddress.Text = nAddress.ToString();
            m_TATDisplay.Enabled = true;
            m_TATDisplay.Text = cs.nTAT.ToString();
            m_CommonInterrogateChannel.Enabled = true;
            PopulateCISSettings(cs.nCIS);
            // PPR 1 is Depth and 2 is Inclinometer; any other value shows NONE.
            m_PPRModes.Text = cs.nPPR == 1 ? "Depth" : cs.nPPR == 2 ? "Inclinometer" : "NONE";
            m_ResponderEnabled.Checked = cs.bRSP;
            m_CommonInterrogateEnabled.Checked = cs.bEC;
            m_EnableHPR.Checked = cs.bEU;
            m_AlwaysON.Enabled = cs.bEU;
            // Always ON is ticked only for an AT value of exactly 14.
            m_AlwaysON.Checked = cs.nAT == 14;

            int nBaseline = 0;
            // The baseline comes back through the pointer to the local variable, and the range is
            // the return value.
            m_CurrentRange = ReturnRangeBasedOnPowerGainSettings(m_eUnitType, cs.nNPL, cs.nTPL, cs.nSPL, cs.nLG, cs.nBLK, &nBaseline);
            m_CurrentBaseline = nBaseline;
            SetTrackBarRange(m_CurrentRange, m_CurrentBaseline);

            // These flags must be cleared after every control above has been set. Otherwise a flag
            // raised by a change handler would survive and send the unit's own values back.
            m_bUpdateTAT = m_bUpdateRXW = m_bUpdateCIS = m_bUpdateNPL = m_bUpdateSPL = m_bUpdateTPL = m_bUpdateBLK = false;
            m_bUpdateLG = m_bUpdateAT = m_bUpdateEU = m_bUpdateEC = m_bUpdateRSP = m_bUpdatePPR = false;
            m_GenerateReport.Enabled = true;
        }

        /// <summary>
        /// A range or baseline picked on a track bar: the power/gain settings for it (and the
        /// receive window) are queued for the next CS telegram, those that differ from the unit's.
        /// </summary>
        private unsafe void m_TrackBarClicked(object sender, MouseEventArgs e)
        {
            // Before the first CS reply there is nothing to compare against, so a click is
            // ignored.
            CCSCommand cs = m_LastCSCommand;
            if (cs == null)
            {
                return;
            }
            // The unit's current values are the start; the call below overwrites them through the
            // pointers.
            int nNPL = cs.nNPL, nTPL = cs.nTPL, nSPL = cs.nSPL, nLG = cs.nLG, nBLK = cs.nBLK, nRXW = cs.nRXW;
            bool bSettings = ReturnPowerGainSettingsBasedOnRange(m_VeritalRange, m_HorizontalRange, m_eUnitType, &nNPL, &nTPL, &nSPL, &nLG, &nBLK, &nRXW);
            // RXW is queued even when the call returns false; the other five are only taken when
            // it returns true.
            if (nRXW != cs.nRXW) { m_szUnitSettingsRXW = nRXW.ToString(); m_bUpdateRXW = true; }
            if (bSettings)
            {
                // If the unit has NPL 3 and the pick gives 5, "5" is stored and NPL is flagged; an
                // equal value queues nothing.
                if (nNPL != cs.nNPL) { m_szUnitSettingsNPL = nNPL.ToString(); m_bUpdateNPL = true; }
                if (nTPL != cs.nTPL) { m_szUnitSettingsTPL = nTPL.ToString(); m_bUpdateTPL = true; }
                if (nSPL != cs.nSPL) { m_szUnitSettingsSPL = nSPL.ToString(); m_bUpdateSPL = true; }
                if (nLG != cs.nLG) { m_szUnitSettingsLG = nLG.ToString(); m_bUpdateLG = true; }
                if (nBLK != cs.nBLK) { m_szUnitSettingsBLK = nBLK.ToString(); m_bUpdateBLK = true; }
            }
        }

        // The text after the first field starting with szKey ("" for none).
        private static string Str(string[] f, string szKey)
        {
            // The match is by prefix, so a shorter key can also match a longer one.
            // Str(["SN1234","DR300"], "SN") gives "1234".
            string s = f.FirstOrDefault(o => o.StartsWith(szKey));
            return s == null ? "" : s.Substring(szKey.Length).Trim();
        }

        // The number after the first field that is szKey followed by a number, else nDefault.
        private static double Num(string[] f, string szKey, double nDefault)
        {
            // Fields whose rest does not parse are skipped and the search goes on.
            // Num(["WKTx","WKT3"], "WKT", -1) gives 3.
            foreach (string o in f.Where(o => o.StartsWith(szKey)))
            {
                double d;
                // The invariant culture makes "12.5" parse with a dot whatever the PC's locale is.
                if (double.TryParse(o.Substring(szKey.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return d;
                }
            }
            return nDefault;
        }
    }
}
