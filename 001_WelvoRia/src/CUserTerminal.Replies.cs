/*
 * Handles incoming instrument data and device replies for the terminal form. Attitude and GPS
 * telegrams are decoded and posted again as typed events on the event mediator. Nano-dock command
 * events are forwarded to the dock driver. Text reply lines for monitor, calibration, USBL, FFT
 * and capture commands are parsed into plots, list views and CSV files in the storage directory.
 * Outgoing text or bytes are never written to a port here; they are wrapped in a CCommsTelegram
 * and posted as a send event, so whichever handler receives that event does the writing. The
 * decoders are created on first input and then reused for every later telegram.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using WelvoRia;
using NanoDockDriver;
using Ixmebex;

public partial class CUserTerminal : Form
{
    /// <summary>
    /// Event callback for a received attitude telegram. dataObj must be a CCommsTelegram, or the
    /// cast throws. Only when ParseSon2 accepts the text is a pitch/roll/heading telegram built,
    /// posted as EVENT_ATTITUDE and stored in the attitude ring buffer. Rejected text is dropped
    /// without any event.
    /// </summary>
    private void AttitudeInput(Enum eventId, object dataObj)
    {
        // The decoder is created on the first call and kept in the field, so every later telegram
        // goes through the same instance.
        if (this.m_Attitude == null)
        {
            this.m_Attitude = new CAttitudeDecoder();
        }
        CCommsTelegram telegram = (CCommsTelegram)dataObj;
        if (this.m_Attitude.ParseSon2(telegram.m_Text))
        {
            CAttitudeDecoder attitude = this.m_Attitude;
            // The telegram keeps the receive time and port of the raw telegram, so consumers can
            // match attitude samples to other data by time.
            CInstrumentTelegramAttitude attitudeTelegram = new CInstrumentTelegramAttitude(attitude.Pitch, attitude.Roll, attitude.Heading, telegram.m_RxTxTime, telegram.m_PortConnection);
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_ATTITUDE, attitudeTelegram);
            // m_AttitudeTelegrams works as a 100-slot ring buffer: the index wraps after slot 99,
            // so the 101st telegram overwrites slot 0. The array must hold at least 100 entries.
            this.m_AttitudeTelegrams[this.m_IndexAttitude] = attitudeTelegram;
            if (++this.m_IndexAttitude >= 100)
            {
                this.m_IndexAttitude = 0;
            }
        }
    }

    /// <summary>
    /// Event callback for a received GPS sentence. When the decoder reports a valid position or a
    /// valid time, a position event is posted, and VTG speed data is not looked at for that
    /// telegram. Only when neither is valid is a speed/heading event posted, and then only if
    /// m_bVTGValid is set. Text the decoder rejects produces no event.
    /// </summary>
    private void GPSInput(Enum eventId, object dataObj)
    {
        if (this.m_GPSDecoder == null)
        {
            this.m_GPSDecoder = new CGPSDecoder();
        }
        CCommsTelegram telegram = (CCommsTelegram)dataObj;
        if (this.m_GPSDecoder.Parse(telegram.m_Text))
        {
            CGPSDecoder decoder = this.m_GPSDecoder;
            // A telegram with a valid time but no valid position is still posted, with
            // bPositionValid false, so consumers of EVENT_GPS_POSITION must check that flag before
            // using the coordinates.
            bool bPositionValid = decoder.m_bPositionValid;
            if (bPositionValid || decoder.m_bTimeValid)
            {
                var gpsPosition = new CInstrumentTelegramGPS(
                    telegram.m_Text,
                    decoder.m_fLat,
                    decoder.m_fLong,
                    decoder.m_UTMNorthing,
                    decoder.m_UTMEasting,
                    decoder.m_UTMZone,
                    decoder.m_fAlt,
                    decoder.m_nSattelites,
                    decoder.m_dHDOP,
                    telegram.m_RxTxTime,
                    decoder.m_DateTime,
                    bPositionValid,
                    decoder.m_bTimeValid);
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_GPS_POSITION, gpsPosition);
            }
            else if (decoder.m_bVTGValid)
            {
                var gpsSpeed = new CInstrumentTelegramGPSVTG(telegram.m_Text, telegram.m_RxTxTime, decoder.m_dSpeedKM, decoder.m_dSpeedKnots, decoder.m_dHeadingTrue, decoder.m_dHeadingMag);
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_GPS_SPEED, gpsSpeed);
            }
        }
    }

    /// <summary>
    /// Maps each dock command event to one driver call by comparing eventId with each known event
    /// in turn. Any event that matches none of them, including events that have nothing to do with
    /// the dock, falls through to NanoRefresh.
    /// </summary>
    private void NanoDockingCommandCallback(Enum eventId, object dataObj)
    {
        if (0 == eventId.CompareTo(CMediatorEvent.EVENT_NANO_DOCK_ENABLE_NANO))
        {
            this.m_NanoDock.EnableNano();
            // Blocks the calling thread for three seconds, and only then refreshes the dock state
            // and clears the transponder details. Moving those two calls before the sleep would
            // change when they see the newly enabled unit.
            Thread.Sleep(3000);
            this.NanoRefresh();
            this.m_CTransponderSetup.ResetTransponderDetails();
        }
        else if (0 == eventId.CompareTo(CMediatorEvent.EVENT_NANO_DOCK_DISABLE_NANO))
        {
            this.m_NanoDock.DisableNano();
        }
        else if (0 == eventId.CompareTo(CMediatorEvent.EVENT_NANO_DOCK_ENABLE_CHARGER))
        {
            this.m_NanoDock.EnableCharger();
        }
        else if (0 == eventId.CompareTo(CMediatorEvent.EVENT_NANO_DOCK_DISABLE_CHARGER))
        {
            this.m_NanoDock.DisableCharger();
        }
        else if (0 == eventId.CompareTo(CMediatorEvent.EVENT_NANO_DOCK_RESET_NANO))
        {
            this.m_NanoDock.ResetNano();
        }
        else
        {
            this.NanoRefresh();
        }
    }

    /// <summary>
    /// A null port routes the telegram through EVENT_SEND_TELEGRAM_CURRENT_PORT, so the handler of
    /// that event picks the port. The two overloads below do the same for plain text and for text
    /// tagged with a uid.
    /// </summary>
    private void WriteToCurrentCommPort(byte[] binarydata)
    {
        CCommsTelegram dataObj = new CCommsTelegram(null, binarydata);
        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, dataObj);
    }

    private void WriteToCurrentCommPort(string szText)
    {
        CCommsTelegram dataObj = new CCommsTelegram(null, szText);
        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, dataObj);
    }

    private void WriteToCurrentCommPort(string szText, uint uid)
    {
        CCommsTelegram dataObj = new CCommsTelegram(null, szText, uid);
        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, dataObj);
    }

    /// <summary>
    /// Unlike the overloads above, this names the port explicitly and posts EVENT_SEND_TELEGRAM.
    /// </summary>
    private void WriteToCommPort(string szText, CPortConnection poPort)
    {
        CCommsTelegram dataObj = new CCommsTelegram(poPort, szText);
        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM, dataObj);
    }

    /// <summary>
    /// Parses a monitor reply: "MON:" followed by comma-separated entries. Each entry is a
    /// semicolon list whose first field gives the channel kind, an optional L band prefix and a
    /// start address. The remaining fields are correlation values for consecutive addresses. Every
    /// value is sent to the plot for its address range and band, and a beacon-detected event is
    /// posted when the value passes that range's threshold. Lines containing STOP, FAILED or
    /// STARTED are status replies and are ignored.
    /// </summary>
    private void MonitorReplyHandler(string szDataInputLine)
    {
        // Always true here, so each comparison with it is simply a test of bAddressValid or
        // bLowBand being true.
        bool bLongMessageFormat = true;
        if (szDataInputLine.Contains("MON:") && !szDataInputLine.Contains("STOP") && !szDataInputLine.Contains("FAILED") && !szDataInputLine.Contains("STARTED"))
        {
            // The patterns are unanchored and are rebuilt on every call. An optional leading L
            // marks the low band, and the address digits may be empty.
            Regex regexChannelInitiator = new Regex("(?<Band>L?)MCI(?<Address>\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
            Regex regexChannelResponder = new Regex("(?<Band>L?)MCR(?<Address>\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
            Regex regexDiscoveryInitiator = new Regex("(?<Band>L?)MII(?<Address>\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
            Regex regexDiscoveryResponder = new Regex("(?<Band>L?)MIR(?<Address>\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
            Regex regexSubChannels = new Regex("MN(?<Address>\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
            // Drops the first four characters, so the line is expected to begin with "MON:".
            szDataInputLine = szDataInputLine.Remove(0, 4);
            string[] szEntries = szDataInputLine.Split(new char[] { ',' });
            for (int i = 0; i < szEntries.Length; i++)
            {
                string[] szFields = szEntries[i].Split(new char[] { ';' });
                // An entry with fewer than four fields ends the parse of the whole line, not just
                // that entry, so any later entries are not read.
                if (szFields.Length < 4)
                {
                    break;
                }
                bool bLowBand = false;
                bool bAddressValid = false;
                EChannelType type;
                int nBeaconAddress;
                // The kinds are tested in this order, and the first pattern found anywhere in the
                // field decides the type.
                if (regexChannelInitiator.IsMatch(szFields[0]))
                {
                    Match match = regexChannelInitiator.Match(szFields[0]);
                    if (int.TryParse(match.Groups["Address"].Value, out nBeaconAddress))
                    {
                        bAddressValid = true;
                    }
                    if (match.Groups["Band"].Value == "L")
                    {
                        bLowBand = true;
                    }
                    type = EChannelType.CM_CHANNEL_INITIATOR;
                }
                else if (regexChannelResponder.IsMatch(szFields[0]))
                {
                    Match match = regexChannelResponder.Match(szFields[0]);
                    if (int.TryParse(match.Groups["Address"].Value, out nBeaconAddress))
                    {
                        bAddressValid = true;
                    }
                    if (match.Groups["Band"].Value == "L")
                    {
                        bLowBand = true;
                    }
                    type = EChannelType.CM_CHANNEL_RESPONDER;
                }
                else if (regexDiscoveryInitiator.IsMatch(szFields[0]))
                {
                    Match match = regexDiscoveryInitiator.Match(szFields[0]);
                    if (int.TryParse(match.Groups["Address"].Value, out nBeaconAddress))
                    {
                        bAddressValid = true;
                    }
                    if (match.Groups["Band"].Value == "L")
                    {
                        bLowBand = true;
                    }
                    type = EChannelType.CM_DISCOVERY_INITIATOR;
                }
                else if (regexDiscoveryResponder.IsMatch(szFields[0]))
                {
                    Match match = regexDiscoveryResponder.Match(szFields[0]);
                    if (int.TryParse(match.Groups["Address"].Value, out nBeaconAddress))
                    {
                        bAddressValid = true;
                    }
                    if (match.Groups["Band"].Value == "L")
                    {
                        bLowBand = true;
                    }
                    type = EChannelType.CM_DISCOVERY_RESPONDER;
                }
                else
                {
                    // A first field that matches none of the five patterns skips only this entry.
                    if (!regexSubChannels.IsMatch(szFields[0]))
                    {
                        continue;
                    }
                    Match match = regexSubChannels.Match(szFields[0]);
                    if (int.TryParse(match.Groups["Address"].Value, out nBeaconAddress))
                    {
                        bAddressValid = true;
                    }
                    // The sub-channel pattern has no Band group, so this value is always empty and
                    // sub-channel entries are never treated as low band.
                    if (match.Groups["Band"].Value == "L")
                    {
                        bLowBand = true;
                    }
                    type = EChannelType.CM_DISCOVERY_SUB_CHANNELS;
                }
                // TryParse leaves nBeaconAddress at 0 when the digits are missing, so an entry
                // without an address is skipped entirely.
                if (bAddressValid == bLongMessageFormat)
                {
                    // How the address steps depends on the kind. Discovery kinds add 1 before each
                    // value, so "MII10;a;b;c" gives a=11, b=12, c=13. Channel initiators and
                    // sub-channels add 1 after each value, so MCI10 gives 10, 11, 12. Channel
                    // responders add 100 after each value, so MCR10 gives 10, 110, 210. The step
                    // happens even when a value fails to parse, so a bad value still uses up its
                    // address.
                    for (int j = 1; j < szFields.Length; j++)
                    {
                        if (type != EChannelType.CM_CHANNEL_INITIATOR && type != EChannelType.CM_CHANNEL_RESPONDER && type != EChannelType.CM_DISCOVERY_SUB_CHANNELS)
                        {
                            nBeaconAddress++;
                        }
                        if (double.TryParse(szFields[j], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out double result))
                        {
                            // Address bands: non-sub-channel addresses below 1600 go to the WB1
                            // plots with threshold 0.55. Addresses 1600–4799 go to the Q63 plots
                            // with 0.4, or to the sub-channel plot with 0.34. Addresses 4800 and
                            // up go to the Q127 plots or the sub-channel plot, both with 0.34.
                            // Sub-channel addresses below 1600 fail the first test and land in the
                            // 1600–4799 branch.
                            if (nBeaconAddress < 1600 && type != EChannelType.CM_DISCOVERY_SUB_CHANNELS)
                            {
                                if (bLowBand == bLongMessageFormat)
                                {
                                    m_MonitorWB1PlotLMF.SetDiscoveryCellFound(nBeaconAddress, result, type);
                                }
                                else
                                {
                                    m_MonitorWB1Plot.SetDiscoveryCellFound(nBeaconAddress, result, type);
                                }
                                if (result > 0.55)
                                {
                                    // The detection message is the plain text "address,value", for
                                    // example "1234,0.61".
                                    string message = nBeaconAddress.ToString() + "," + result.ToString();
                                    CCommsTelegram dataObj = new CCommsTelegram(message);
                                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_BEACON_DETECTED, dataObj);
                                }
                            }
                            else if (nBeaconAddress < 4800)
                            {
                                if (type == EChannelType.CM_DISCOVERY_SUB_CHANNELS)
                                {
                                    m_MonitorSubChans.SetDiscoveryCellFound(nBeaconAddress, result, type);
                                    if (result > 0.34)
                                    {
                                        string message = nBeaconAddress.ToString() + "," + result.ToString();
                                        CCommsTelegram dataObj = new CCommsTelegram(message);
                                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_BEACON_DETECTED, dataObj);
                                    }
                                }
                                else if (bLowBand == bLongMessageFormat)
                                {
                                    m_MonitorWB2PlotQ63LMF.SetDiscoveryCellFound(nBeaconAddress, result, type);
                                    if (result > 0.4)
                                    {
                                        string message = nBeaconAddress.ToString() + "," + result.ToString();
                                        CCommsTelegram dataObj = new CCommsTelegram(message);
                                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_BEACON_DETECTED, dataObj);
                                    }
                                }
                                else
                                {
                                    m_MonitorWB2PlotQ63.SetDiscoveryCellFound(nBeaconAddress, result, type);
                                    if (result > 0.4)
                                    {
                                        string message = nBeaconAddress.ToString() + "," + result.ToString();
                                        CCommsTelegram dataObj = new CCommsTelegram(message);
                                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_BEACON_DETECTED, dataObj);
                                    }
                                }
                            }
                            else
                            {
                                if (type == EChannelType.CM_DISCOVERY_SUB_CHANNELS)
                                {
                                    m_MonitorSubChans.SetDiscoveryCellFound(nBeaconAddress, result, type);
                                    if (result > 0.34)
                                    {
                                        string message = nBeaconAddress.ToString() + "," + result.ToString();
                                        CCommsTelegram dataObj = new CCommsTelegram(message);
                                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_BEACON_DETECTED, dataObj);
                                    }
                                }
                                else
                                {
                                    if (bLowBand == bLongMessageFormat)
                                    {
                                        m_MonitorWB2PlotQ127LMF.SetDiscoveryCellFound(nBeaconAddress, result, type);
                                    }
                                    else
                                    {
                                        m_MonitorWB2PlotQ127.SetDiscoveryCellFound(nBeaconAddress, result, type);
                                    }
                                    if (result > 0.34)
                                    {
                                        string message = nBeaconAddress.ToString() + "," + result.ToString();
                                        CCommsTelegram dataObj = new CCommsTelegram(message);
                                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_BEACON_DETECTED, dataObj);
                                    }
                                }
                            }
                        }
                        // The steps after each value, matching the pre-increment for discovery
                        // kinds above.
                        if (type == EChannelType.CM_CHANNEL_RESPONDER)
                        {
                            nBeaconAddress += 100;
                        }
                        else if (type == EChannelType.CM_CHANNEL_INITIATOR || type == EChannelType.CM_DISCOVERY_SUB_CHANNELS)
                        {
                            nBeaconAddress++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles a CALL reply that contains neither "FAILED" nor "Failed". The CSV lines are written
    /// to a new timestamped file. The CPU temperature label is set, phase columns are added if
    /// needed, the list view is filled with one row per frequency, and the phase matrix is passed
    /// to the phase graph. Any other line leaves the view untouched.
    /// </summary>
    private void CalibrationReplyHandler(string szDataInputLine)
    {
        StringBuilder stringBuilder = new StringBuilder();
        if (szDataInputLine.Contains("CALL") && !szDataInputLine.Contains("FAILED") && !szDataInputLine.Contains("Failed"))
        {
            DateTime now = DateTime.Now;
            stringBuilder.Append(m_TerminalSettings.GetStorageDirectory());
            // The date and time parts are not zero-padded. File.CreateText replaces any existing
            // file with the same name.
            stringBuilder.AppendFormat("\\{0}{1}{2}{3}{4}{5}OffsetCal.csv", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            // The writer stays open while the view and graph are filled, and is closed only at the
            // end of the method.
            StreamWriter streamWriter = File.CreateText(stringBuilder.ToString());
            var cCALLCommand = new CCALLCommand(szDataInputLine);
            string[] szCSVArray = cCALLCommand.szCSVArray;
            foreach (var csvLine in szCSVArray)
            {
                streamWriter.WriteLine(csvLine);
            }
            m_CalOffsetView.Items.Clear();
            double dTemperature = cCALLCommand.m_CPUTemperature;
            m_CALCPUTemperature.Text = "CAL Temp =" + dTemperature.ToString("f1");
            // When there are more than five elements and the column count is not nElements + 5,
            // one "Phase" column is appended for each element beyond five. For example, nElements
            // 7 appends "Phase F" and "Phase G". Headings go from F at j=0 to N at j=8; any higher
            // j gets an empty heading, because the builder is cleared first.
            if (cCALLCommand.nElements > 5)
            {
                int nElements = cCALLCommand.nElements;
                if (m_CalOffsetView.Columns.Count != nElements + 5)
                {
                    for (int j = 0; j < cCALLCommand.nElements - 5; j++)
                    {
                        // Clearing is needed because the builder still holds the file path from
                        // above.
                        stringBuilder.Remove(0, stringBuilder.Length);
                        switch (j)
                        {
                            case 0:
                                stringBuilder.Append("Phase F");
                                break;
                            case 1:
                                stringBuilder.Append("Phase G");
                                break;
                            case 2:
                                stringBuilder.Append("Phase H");
                                break;
                            case 3:
                                stringBuilder.Append("Phase I");
                                break;
                            case 4:
                                stringBuilder.Append("Phase J");
                                break;
                            case 5:
                                stringBuilder.Append("Phase K");
                                break;
                            case 6:
                                stringBuilder.Append("Phase L");
                                break;
                            case 7:
                                stringBuilder.Append("Phase M");
                                break;
                            case 8:
                                stringBuilder.Append("Phase N");
                                break;
                        }
                        m_CalOffsetView.Columns.Add(stringBuilder.ToString(), 57);
                    }
                }
            }
            // One row per frequency. pTimeOffset, pXCValue, pSNRValue, pDBVValue and the second
            // index of pPhaseOffset must each be at least as long as pFreq.
            int nRow = 0;
            double[] pFreq = cCALLCommand.pFreq;
            while (nRow < pFreq.Length)
            {
                double dFreq = pFreq[nRow];
                // Turning UseItemStyleForSubItems off is what lets the ForeColor set on each phase
                // sub-item take effect in WinForms.
                ListViewItem newItem = new ListViewItem(dFreq.ToString("f0"), 0)
                {
                    UseItemStyleForSubItems = false
                };
                double dTimeOffset = cCALLCommand.pTimeOffset[nRow];
                newItem.SubItems.Add(dTimeOffset.ToString("f0"));
                double dXCValue = cCALLCommand.pXCValue[nRow];
                newItem.SubItems.Add(dXCValue.ToString("f2"));
                double dSNRValue = cCALLCommand.pSNRValue[nRow];
                newItem.SubItems.Add(dSNRValue.ToString("f2"));
                double dDBVValue = cCALLCommand.pDBVValue[nRow];
                newItem.SubItems.Add(dDBVValue.ToString("f2"));
                for (int j = 0; j < cCALLCommand.nElements; j++)
                {
                    double dPhaseOffset = cCALLCommand.pPhaseOffset[j, nRow];
                    ListViewItem.ListViewSubItem item = newItem.SubItems.Add(dPhaseOffset.ToString("f3"));
                    // Each phase cell gets the colour of trace j in the phase graph, so table
                    // columns and graph traces match by colour.
                    Color traceColour = m_CalPhaseGraph.GetTraceColour(j);
                    item.ForeColor = traceColour;
                }
                m_CalOffsetView.Items.Add(newItem);
                nRow++;
            }
            m_CalPhaseGraph.SetData(cCALLCommand.pPhaseOffset, pFreq, pFreq.Length, cCALLCommand.nElements, false, 360.0, 0.0);
            streamWriter.Close();
        }
    }

    /// <summary>
    /// Handles a line containing "SP:", which may hold several IR reply groups joined by ",IR".
    /// Each group that matches is parsed and turned into a beacon position. That position is posted
    /// raw and attitude-compensated as EVENT_BEACON_POSITION. A CSV row is written for the group
    /// when the USBL log writer is open.
    /// </summary>
    private void USBLReplyHandler(string szDataInputLine)
    {
        StringBuilder stringBuilder = new StringBuilder();
        // The inclination stays 0 when the line has no X/Y pair. When present, it is read once and
        // written into every group's row.
        double dXInc = 0.0;
        double dYInc = 0.0;
        if (szDataInputLine.IndexOf("SP:") >= 0)
        {
            // The numeric groups use \d*, so they can match empty text, and int.Parse/double.Parse
            // then throw. Every field of a reply group must carry digits.
            Regex regexReply = new Regex("IR\\s?(?<BeaconAddress>\\d*);R(?<Range>\\d*);KX(?<KXValue>[-+]?\\d*.\\d*);KY(?<KYValue>[-+]?\\d*.\\d*);QB(?<QBValue>[-+]?\\d*.\\d*),[[]XC(?<Correlation>\\d*.\\d*),SNR(?<SignalToNoise>[-+]?\\d*.\\d*),DBV(?<SignalLevel>[-+]?\\d*.\\d*),DOP(?<Doppler>[-+]?\\d*.\\d*),AZ(?<Azimuth>[-+]?\\d*.\\d*),EL(?<Elevation>[-+]?\\d*.\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
            Regex regexIncline = new Regex("X(?<Xinc>[-+]?\\d*.\\d*);Y(?<Yinc>[-+]?\\d*.\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
            if (regexIncline.IsMatch(szDataInputLine))
            {
                Match match = regexIncline.Match(szDataInputLine);
                dXInc = double.Parse(match.Groups["Xinc"].Value, System.Globalization.CultureInfo.InvariantCulture);
                dYInc = double.Parse(match.Groups["Yinc"].Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            // One timestamp covers all groups in the line, both in the CSV rows and in the
            // compensation and event.
            DateTime now = DateTime.Now;
            while (true)
            {
                // IsMatch searches the remaining text, so each pass handles the first group still
                // left after the trimming at the bottom of the loop. A pass with no match still
                // advances to the next ",IR".
                if (regexReply.IsMatch(szDataInputLine))
                {
                    Match match = regexReply.Match(szDataInputLine);
                    int nAddress = int.Parse(match.Groups["BeaconAddress"].Value);
                    int nRange = int.Parse(match.Groups["Range"].Value);
                    double dKX = double.Parse(match.Groups["KXValue"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    double dKY = double.Parse(match.Groups["KYValue"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    double dQB = double.Parse(match.Groups["QBValue"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    double dCorrelation = double.Parse(match.Groups["Correlation"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    double dSignalToNoise = double.Parse(match.Groups["SignalToNoise"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    double dSignalLevel = double.Parse(match.Groups["SignalLevel"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    double dDoppler = double.Parse(match.Groups["Doppler"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    double dAzimuth = double.Parse(match.Groups["Azimuth"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    double dElevation = double.Parse(match.Groups["Elevation"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    stringBuilder.Remove(0, stringBuilder.Length);
                    // The time parts are not zero-padded.
                    stringBuilder.AppendFormat("{0}:{1}:{2},", now.Hour, now.Minute, now.Second);
                    stringBuilder.AppendFormat("{0},", nAddress);
                    stringBuilder.AppendFormat("{0},", m_nStepperAngle);
                    stringBuilder.AppendFormat("{0},", dXInc);
                    stringBuilder.AppendFormat("{0},", dYInc);
                    stringBuilder.AppendFormat("{0},", nRange);
                    stringBuilder.AppendFormat("{0},", dKX);
                    stringBuilder.AppendFormat("{0},", dKY);
                    int nBeaconAddress = nAddress;
                    // The beacon is looked up by the name "MIR" plus its address, with that unit's
                    // TAT. The wavelength is the speed of sound divided by the beacon frequency,
                    // for example 1500 / 30000 = 0.05.
                    CBeacon cBeacon = new CBeacon("MIR" + nBeaconAddress, m_UnitSettings.GetUnitTAT(nAddress));
                    double dFrequency = cBeacon.GetFrequency();
                    double dWavelength = m_TerminalSettings.nSpeedOfSound / dFrequency;
                    // Wavelength times KY is logged here and reused below as the Y direction
                    // cosine.
                    double value = dWavelength * dKY;
                    stringBuilder.AppendFormat("{0},", dWavelength * dKX);
                    stringBuilder.AppendFormat("{0},", value);
                    // The beacon's position from range and direction cosines (z down), rotated by the
                    // latest attitude, goes to the radar.
                    double dX = nRange * dWavelength * dKX, dY = nRange * value, dZ = Math.Sqrt(Math.Max(0.0, (double)nRange * nRange - dX * dX - dY * dY));
                    // Compensation works on copies, so the raw X/Y/Z stay available and the event
                    // carries both sets. The error and angle outputs are not used here.
                    double dCX = dX, dCY = dY, dCZ = dZ, dError = 0.0, dPitch = 0.0, dRoll = 0.0, dHeading = 0.0;
                    CompensateUSBLPosition(ref dCX, ref dCY, ref dCZ, now, ref dError, ref dPitch, ref dRoll, ref dHeading);
                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_BEACON_POSITION, new CInstrumentTelegramUSBL(nAddress, "MIR" + nAddress, dX, dY, dZ, dCX, dCY, dCZ, now));
                    // The quality fields go after the position columns, and every row ends with a
                    // trailing comma.
                    stringBuilder.AppendFormat("{0},", dQB);
                    stringBuilder.AppendFormat("{0},", dCorrelation);
                    stringBuilder.AppendFormat("{0},", dSignalToNoise);
                    stringBuilder.AppendFormat("{0},", dSignalLevel);
                    stringBuilder.AppendFormat("{0},", dDoppler);
                    stringBuilder.AppendFormat("{0},", dAzimuth);
                    stringBuilder.AppendFormat("{0},", dElevation);
                    if (m_StreamWriterUSBL != null)
                    {
                        m_StreamWriterUSBL.WriteLine(stringBuilder.ToString());
                    }
                }
                // Substring from nNextIndex + 1 drops the comma so the rest starts with "IR". The
                // loop ends when no later ",IR" is found.
                int nNextIndex = szDataInputLine.IndexOf(",IR");
                if (nNextIndex <= 0)
                {
                    break;
                }
                szDataInputLine = szDataInputLine.Substring(nNextIndex + 1);
            }
        }
    }

    /// <summary>
    /// Handles a valid "FFT:" reply. It updates the spectrum graph, the waterfall and its
    /// frequency-range tooltip, then appends one row to the FFT log. Invalid or non-FFT lines are
    /// ignored.
    /// </summary>
    private void FFTReplyHandler(string szDataInputLine)
    {
        StringBuilder stringBuilder = new StringBuilder();
        if (szDataInputLine.Contains("FFT:"))
        {
            CFFTCommand cFFTCommand = new CFFTCommand(szDataInputLine);
            if (cFFTCommand.m_bValid)
            {
                m_FFTGraph.SetData(cFFTCommand.pFFT, cFFTCommand.pFreq, cFFTCommand.m_nPoints, false);
                m_WaterfallFFT.SetData(cFFTCommand.pFFT, cFFTCommand.nMaxNoiseSpike, true);
                // Hz to kHz with one decimal, for example 20000 becomes "20.0kHz".
                double dMinFrequency = cFFTCommand.m_nMinFrequency / 1000.0;
                string szYAxisMin = dMinFrequency.ToString("f1") + "kHz";
                double dMaxFrequency = cFFTCommand.m_nMaxFrequency / 1000.0;
                toolTip1.SetToolTip(m_WaterfallFFT, szYAxisMin + " - " + dMaxFrequency.ToString("f1") + "kHz");
                // The FFT log is created on the first valid reply, gets its two header lines, and
                // stays open in the field for all later replies.
                if (m_StreamWriterFFT == null)
                {
                    DateTime now = DateTime.Now;
                    stringBuilder.Append(m_TerminalSettings.GetStorageDirectory());
                    stringBuilder.AppendFormat("\\{0}{1}{2}{3}{4}{5}FFT.csv", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
                    m_StreamWriterFFT = File.CreateText(stringBuilder.ToString());
                    stringBuilder.Remove(0, stringBuilder.Length);
                    stringBuilder.Append("FFT Data");
                    m_StreamWriterFFT.WriteLine(stringBuilder.ToString());
                    m_StreamWriterFFT.WriteLine("Gain,FFT Data");
                }
                stringBuilder.Clear();
                int nLength = cFFTCommand.pFFT.Length;
                int nStep;
                // Decimation step for the logged values. For example, 1024 points give step 4 and
                // exactly 256 values, while 1000 points give step 3 and 334 values (0, 3, …, 999).
                // Rows can therefore exceed 256 values.
                if (nLength > 256)
                {
                    nStep = nLength / 256;
                }
                else
                {
                    nStep = 1;
                }
                DateTime now2 = DateTime.Now;
                stringBuilder.AppendFormat("{0}{1}{2}{3}{4}{5},", now2.Year, now2.Month, now2.Day, now2.Hour, now2.Minute, now2.Second);
                stringBuilder.AppendFormat("{0},", cFFTCommand.m_nGain);
                double[] pFFT = cFFTCommand.pFFT;
                for (int i = 0; i < pFFT.Length; i = nStep + i)
                {
                    stringBuilder.AppendFormat("{0},", pFFT[i]);
                }
                m_StreamWriterFFT.WriteLine(stringBuilder.ToString());
                // Invalidate followed by Refresh repaints the form at once instead of waiting for
                // the next paint message.
                Invalidate();
                Refresh();
            }
        }
    }

    /// <summary>
    /// Handles a raw capture line starting with "RAW:SE" or "&gt;RAW:SE". The last comma field
    /// holds semicolon-separated hex samples. Other fields that start with F, NE and N give the
    /// frequency code, element count and samples per element. The samples are plotted against a
    /// time axis chosen by the frequency code and written to a new timestamped Capture CSV.
    /// </summary>
    private void CaptureReplyHandler(string szDataInputLine)
    {
        StringBuilder stringBuilder = new StringBuilder();
        double[] pSamples = null;
        double[] pTime = null;
        // These defaults apply when a field is missing: no F field (−1) gives an index time axis,
        // one element, and 512 samples per element.
        int nFrequency = -1;
        int nElements = 1;
        int nSampleCount = 512;
        bool polarityFlag = true;
        if (szDataInputLine.StartsWith("RAW:SE") || szDataInputLine.StartsWith(">RAW:SE"))
        {
            string[] szFields = szDataInputLine.Split(new char[] { ',' });
            string[] szHexSamples = szFields[szFields.Length - 1].Split(new char[] { ';' });
            // pSamples is sized to the token count, while nSamples counts only accepted values.
            Array.Resize(ref pSamples, szHexSamples.Length);
            int nSamples = 0;
            for (int i = 0; i < szHexSamples.Length; i++)
            {
                // A token that is not valid hex is skipped silently and uses no slot.
                try
                {
                    int nValue = int.Parse(szHexSamples[i], System.Globalization.NumberStyles.HexNumber);
                    // Values above 32767 are two's-complement negatives, so hex 8001 (32769)
                    // becomes -32767.
                    if (nValue > 32767)
                    {
                        nValue -= 65536;
                    }
                    // Accepts −32767 to 32768. Hex 8000 (32768) becomes −32768 and is rejected. A
                    // rejected value writes 0 to the current slot without advancing nSamples, so
                    // the next accepted value overwrites it.
                    if ((uint)(nValue + 32767) <= 65535u)
                    {
                        pSamples[nSamples] = nValue;
                        nSamples++;
                    }
                    else
                    {
                        pSamples[nSamples] = 0.0;
                    }
                }
                catch (Exception)
                {
                }
            }
            // Only the first field with each prefix counts. Field 0 is the command itself and is
            // skipped.
            for (int i = 1; i < szFields.Length; i++)
            {
                if (szFields[i].IndexOf("F") == 0)
                {
                    szFields[i] = szFields[i].Substring(1);
                    nFrequency = Convert.ToInt32(szFields[i]);
                    break;
                }
            }
            for (int i = 1; i < szFields.Length; i++)
            {
                if (szFields[i].IndexOf("NE") == 0)
                {
                    // Stripping "NE" here means this field no longer starts with "N", so the "N"
                    // search below can only find the sample-count field. Reordering these searches
                    // would break that.
                    szFields[i] = szFields[i].Substring(2);
                    nElements = Convert.ToInt32(szFields[i]);
                    break;
                }
            }
            for (int i = 1; i < szFields.Length; i++)
            {
                if (szFields[i].IndexOf("N") == 0)
                {
                    szFields[i] = szFields[i].Substring(1);
                    nSampleCount = Convert.ToInt32(szFields[i]);
                    break;
                }
            }
            // Time axis by frequency code. −1 uses the sample index. 0 uses a fixed step and turns
            // the polarity flag off. 1 uses a different fixed step with samples in pairs. Any
            // other value uses 1/F with pairs; for example F=50000 puts samples 0 and 1 at 0, and
            // samples 2 and 3 at 2e-5. With an odd count, the last time stays 0.
            Array.Resize(ref pTime, nSamples);
            if (nFrequency == -1)
            {
                for (int i = 0; i < nSamples; i++)
                {
                    pTime[i] = i;
                }
            }
            else if (nFrequency == 0)
            {
                polarityFlag = false;
                for (int i = 0; i < nSamples; i++)
                {
                    pTime[i] = i * 8E-06;
                }
            }
            else if (nFrequency == 1)
            {
                for (int i = 0; i < nSamples / 2; i++)
                {
                    double dTime = i * 3.846153846153846E-05;
                    pTime[i * 2] = dTime;
                    pTime[i * 2 + 1] = dTime;
                }
            }
            else
            {
                for (int i = 0; i < nSamples / 2; i++)
                {
                    double dTime = i * (1.0 / nFrequency);
                    pTime[i * 2] = dTime;
                    pTime[i * 2 + 1] = dTime;
                }
            }
            m_CaptureGraph.SetData(pSamples, pTime, nSamples, polarityFlag);
            DateTime now = DateTime.Now;
            stringBuilder.Append(m_TerminalSettings.GetStorageDirectory());
            stringBuilder.AppendFormat("\\{0}{1}{2}{3}{4}{5}Capture.csv", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            StreamWriter streamWriter = File.CreateText(stringBuilder.ToString());
            // Row i holds, for each element e, the value pSamples[i + e·nSampleCount], written
            // twice when polarityFlag is set. For example, 512 per element and 2 elements give row
            // 0 = s[0], s[0], s[512], s[512]. The bound uses pSamples.Length, so unused zero slots
            // at the tail can appear.
            for (int i = 0; i < nSampleCount && i < pSamples.Length; i++)
            {
                stringBuilder.Remove(0, stringBuilder.Length);
                int nIndex = i;
                if (nElements > 0)
                {
                    int nRemaining = nElements;
                    do
                    {
                        if (nIndex >= pSamples.Length)
                        {
                            break;
                        }
                        stringBuilder.AppendFormat("{0},", pSamples[nIndex]);
                        if (polarityFlag)
                        {
                            stringBuilder.AppendFormat("{0},", pSamples[nIndex]);
                        }
                        nIndex = nSampleCount + nIndex;
                        nRemaining--;
                    }
                    while (nRemaining > 0);
                }
                // Removes the trailing comma. nElements must be positive; otherwise nothing was
                // appended and Remove throws.
                stringBuilder.Remove(stringBuilder.Length - 1, 1);
                streamWriter.WriteLine(stringBuilder.ToString());
            }
            streamWriter.Close();
            Invalidate();
            Refresh();
        }
    }
}
