/*
 * Handles device-side traffic and connection state for the terminal form. Sonics reply lines are
 * parsed into the transmit and receive list views. A periodic monitor command alternates between
 * two scan phases, and baud-rate reports can post a change event. Per-device state lives in
 * parallel arrays (m_PortConnections, m_bPortInUse, m_pcCommsDisplay, m_DeviceListViewItem,
 * m_pszComPortText) indexed by GetCurrentDeviceIndex(), while m_nMonitorCycleState persists
 * between monitor calls. Commands leave through WriteToCurrentCommPort, and DisconnectDevice turns
 * controls off through SetButtonsEnabled(false) once no port is still marked in use.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using WelvoRia;
using TCX;

public partial class CUserTerminal : Form
{
  /// <summary>
  /// Parses IT: (transmit) and IR: (receive) signal reports into their lists and echoes BR: lines
  /// to the comms display. Each field after the first comma is handled in order: an EVTn field
  /// selects channel n and clears its cached string, so fields that follow belong to that channel.
  /// </summary>
  private void SonicsReplyHandler(string szDataInputLine)
  {
    // Starts at 0, so any data fields that come before the first EVT field are stored under
    // channel 0.
    int nChannel = 0;
    StringBuilder stringBuilder = new StringBuilder();
    if (szDataInputLine.StartsWith("IT:"))
    {
      // Everything up to and including the first comma is dropped. With no comma, IndexOf gives
      // -1, Remove(0, 0) removes nothing, and the prefix stays in the first field.
      int nCommaIndex = szDataInputLine.IndexOf(",");
      string szFields = szDataInputLine.Remove(0, nCommaIndex + 1);
      char[] fieldSeparators = new char[1] { ',' };
      bool bTxListCleared = false;
      foreach (string szField in szFields.Split(fieldSeparators))
      {
        if (szField.StartsWith("EVT"))
        {
          // A new EVT field first saves what was gathered for the previous channel. Example:
          // "IT:x,EVT1,A;D5,EVT2,B;NPL3" stores ",A;D5" for channel 1 here, and ",B;NPL3" for
          // channel 2 after the loop.
          if (stringBuilder.Length > 0)
          {
            this.m_CurrentTxSonics[nChannel] = stringBuilder.ToString();
            stringBuilder.Remove(0, stringBuilder.Length);
          }
          string szChannel = szField.Remove(0, 3);
          // int.Parse throws on a non-numeric suffix, and the parsed number is used directly as an
          // index into m_CurrentTxSonics, so it must lie within that array.
          nChannel = int.Parse(szChannel, NumberStyles.Integer);
          // Leaves an existing entry as an empty string rather than null.
          if (m_CurrentTxSonics[nChannel] != null)
            m_CurrentTxSonics[nChannel] = m_CurrentTxSonics[nChannel].Remove(0, m_CurrentTxSonics[nChannel].Length);
          // The list is cleared only on the first EVT field of a line, so rows for every channel
          // in one line build up together. A line with no EVT field appends to the old rows.
          if (!bTxListCleared)
            this.m_SonicsTxList.Items.Clear();
          bTxListCleared = true;
        }
        else
        {
          // A FAILED field ends the whole call at once. The builder's text for the current channel
          // is never stored, but rows already added stay in the list.
          if (szField.EndsWith("FAILED"))
            return;
          if (!szField.StartsWith("NONE"))
          {
            // Each kept field is stored with a leading comma, which is the form saved per channel.
            stringBuilder.AppendFormat(",{0}", szField);
            char[] partSeparators = new char[1]{ ';' };
            string[] szParts = szField.Split(partSeparators);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}", (object) nChannel);
            // Column one is the channel number and column two is the first ';' part unchanged.
            // Later parts add a column only with a D or NPL prefix, which is stripped. Example:
            // "A;D12;NPL3;X" gives columns n, A, 12, 3.
            ListViewItem lvItem = new ListViewItem(sb.ToString(), 0);
            lvItem.SubItems.Add(szParts[0]);
            for (int index = 1; index < szParts.Length; ++index)
            {
              if (szParts[index].StartsWith("D"))
              {
                szParts[index] = szParts[index].Remove(0, 1);
                lvItem.SubItems.Add(szParts[index]);
              }
              else if (szParts[index].StartsWith("NPL"))
              {
                szParts[index] = szParts[index].Remove(0, 3);
                lvItem.SubItems.Add(szParts[index]);
              }
            }
            this.m_SonicsTxList.Items.Add(lvItem);
          }
        }
      }
      // Stores the fields for the last channel. If none followed its EVT field, an empty string is
      // stored.
      this.m_CurrentTxSonics[nChannel] = stringBuilder.ToString();
    }
    else if (szDataInputLine.StartsWith("IR:"))
    {
      int nCommaIndex = szDataInputLine.IndexOf(",");
      string szFields = szDataInputLine.Remove(0, nCommaIndex + 1);
      char[] fieldSeparators = new char[1] { ',' };
      bool bRxListCleared = false;
      foreach (string szField in szFields.Split(fieldSeparators))
      {
        if (szField.StartsWith("EVT"))
        {
          if (stringBuilder.Length > 0)
          {
            this.m_CurrentRxSonics[nChannel] = stringBuilder.ToString();
            stringBuilder.Remove(0, stringBuilder.Length);
          }
          string szChannel = szField.Remove(0, 3);
          nChannel = int.Parse(szChannel, NumberStyles.Integer);
          if (m_CurrentRxSonics[nChannel] != null)
            m_CurrentRxSonics[nChannel] = m_CurrentRxSonics[nChannel].Remove(0, m_CurrentRxSonics[nChannel].Length);
          if (!bRxListCleared)
            this.m_SonicsRxList.Items.Clear();
          bRxListCleared = true;
        }
        else
        {
          if (szField.EndsWith("FAILED"))
            return;
          // RXW fields are skipped in the same way as NONE fields.
          if (!szField.StartsWith("NONE") && !szField.StartsWith("RXW"))
          {
            stringBuilder.AppendFormat(",{0}", szField);
            char[] partSeparators = new char[1]{ ';' };
            string[] szParts = szField.Split(partSeparators);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}", (object) nChannel);
            ListViewItem lvItem = new ListViewItem(sb.ToString(), 0);
            lvItem.SubItems.Add(szParts[0]);
            // Parts are kept only for the four tags, each with its prefix stripped. Example:
            // "T;RG5;W2;LG1;DET0" gives columns n, T, 5, 2, 1, 0, and untagged parts are dropped.
            for (int index = 1; index < szParts.Length; ++index)
            {
              if (szParts[index].StartsWith("RG"))
              {
                szParts[index] = szParts[index].Remove(0, 2);
                lvItem.SubItems.Add(szParts[index]);
              }
              else if (szParts[index].StartsWith("W"))
              {
                szParts[index] = szParts[index].Remove(0, 1);
                lvItem.SubItems.Add(szParts[index]);
              }
              else if (szParts[index].StartsWith("LG"))
              {
                szParts[index] = szParts[index].Remove(0, 2);
                lvItem.SubItems.Add(szParts[index]);
              }
              else if (szParts[index].StartsWith("DET"))
              {
                szParts[index] = szParts[index].Remove(0, 3);
                lvItem.SubItems.Add(szParts[index]);
              }
            }
            this.m_SonicsRxList.Items.Add(lvItem);
          }
        }
      }
      this.m_CurrentRxSonics[nChannel] = stringBuilder.ToString();
    }
    else
    {
      // Lines with any other prefix are ignored.
      if (!szDataInputLine.StartsWith("BR:"))
        return;
      // Carriage returns and line feeds are removed from both ends before display.
      char[] trimChars = new char[2]{ '\r', '\n' };
      string szTrimmed = szDataInputLine.Trim(trimChars);
      ListViewItem lvItem1 = new ListViewItem(szTrimmed, 0);
      this.m_SonicsCommsDisplay.Items.Add(lvItem1);
      Color blue = Color.Blue;
      // Colours only the row just added.
      this.m_SonicsCommsDisplay.Items[this.m_SonicsCommsDisplay.Items.Count - 1].ForeColor = blue;
      this.m_SonicsCommsDisplay.RedrawItems(0, this.m_SonicsCommsDisplay.Items.Count - 1, false);
      // Scrolls so the newest line is visible.
      this.m_SonicsCommsDisplay.Items[this.m_SonicsCommsDisplay.Items.Count - 1].EnsureVisible();
    }
  }

  /// <summary>
  /// Builds one MON: command per call from the transmit list and the current phase of a two-step
  /// cycle, then writes it to the current port.
  /// </summary>
  private void MonitorRepeatHandler()
  {
    // A control value of zero means its token is left out of the command.
    int nDisabled = 0;
    StringBuilder stringBuilder = new StringBuilder();
    stringBuilder.Append("MON:");
    // Example: with the TX list holding "CI0", rep rate 5 and spacing 0, the prefix becomes
    // "MON:TX;CI0;REP5,RX;" before the phase tokens. An empty TX list gives "MON:RX;".
    if (this.m_MonitorTxList.Items.Count > 0)
    {
      stringBuilder.Append("TX");
      for (int index = 0; index < this.m_MonitorTxList.Items.Count; ++index)
      {
        stringBuilder.Append(";");
        stringBuilder.Append(this.m_MonitorTxList.Items[index].ToString());
      }
      if (this.m_DiscoveryTxRepRate.Value != nDisabled)
      {
        Decimal repRate = this.m_DiscoveryTxRepRate.Value;
        stringBuilder.AppendFormat(";REP{0}", (object) repRate);
      }
      if (this.m_DiscoveryTxSpacing.Value != nDisabled)
      {
        Decimal spacing = this.m_DiscoveryTxSpacing.Value;
        stringBuilder.AppendFormat(";SPC{0}", (object) spacing);
      }
      stringBuilder.Append(",RX;");
    }
    else
      stringBuilder.Append("RX;");
    // Phase 0 appends IR tokens and phase 1 appends II tokens, 15 of each. The range is 1700 to
    // 3100 when m_MonitorWB2 is checked, otherwise 100 to 1500. Each phase ends with one closing
    // token.
    switch (this.m_nMonitorCycleState)
    {
      case 0:
        if (this.m_MonitorWB2.Checked)
        {
          for (int index = 1700; index <= 3100; index += 100)
            stringBuilder.AppendFormat("IR{0};", (object) index);
          stringBuilder.Append("CR1700");
          break;
        }
        for (int index = 100; index <= 1500; index += 100)
          stringBuilder.AppendFormat("IR{0};", (object) index);
        stringBuilder.Append("CR100");
        break;
      case 1:
        if (this.m_MonitorWB2.Checked)
        {
          for (int index = 1700; index <= 3100; index += 100)
            stringBuilder.AppendFormat("II{0};", (object) index);
          stringBuilder.Append("CI1600");
          break;
        }
        for (int index = 100; index <= 1500; index += 100)
          stringBuilder.AppendFormat("II{0};", (object) index);
        stringBuilder.Append("CI0");
        break;
      // An out-of-range state appends no phase tokens. It is reset to 0 and then stepped to 1
      // below, so the next call runs phase 1.
      default:
        this.m_nMonitorCycleState = 0;
        break;
    }
    // The state goes 0, 1, 0, 1, so successive calls alternate between the IR and II phases.
    int nNextState = this.m_nMonitorCycleState + 1;
    this.m_nMonitorCycleState = nNextState;
    if (nNextState == 2)
      this.m_nMonitorCycleState = 0;
    this.WriteToCurrentCommPort(stringBuilder.ToString());
  }

  private void AuthenticateReplyHandler(string szDataInputLine, CPortConnection poPort)
  {
  }

  /// <summary>
  /// Acts only on a line that reports a port baud rate, optionally posting a rate change and
  /// resetting the transponder setup view.
  /// </summary>
  private void BaudRateChangeHandler(string szDataInputLine, CPortConnection poPort)
  {
    if (!szDataInputLine.Contains("PORT:"))
      return;
    // regex1 finds "PORT:<digits>,P0;BR<digits>;" anywhere in the line. A line that also matches
    // the regex2 pattern is ignored.
    Regex regex1 = new Regex("PORT:(?<ADDR>\\d*),P0;BR(?<BAUDRATE>\\d*);", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    Regex regex2 = new Regex("R(?<Range>[-+]?\\d*);JX(?<JXValue>.*);JY(?<JYValue>.*);RT(?<RTValue>[-+]?\\d*.\\d*);QJ(?<QJValue>.*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    if (!regex1.IsMatch(szDataInputLine) || regex2.IsMatch(szDataInputLine))
      return;
    Match match = regex1.Match(szDataInputLine);
    int nBaudRate = -1;
    // An empty or overflowing BAUDRATE group makes Convert throw, which is caught. nBaudRate then
    // stays at -1, and the check below returns.
    try
    {
      nBaudRate = Convert.ToInt32(match.Groups["BAUDRATE"].Value);
    }
    catch (Exception)
    {
    }
    if (nBaudRate <= 0)
      return;
    // Posts the change only if auto change is on, a port is given, its name contains none of the
    // listed substrings, and its rate differs from the reported one. Contains is case-sensitive,
    // so both spellings are listed. The calling thread then pauses for 100 ms.
    if (this.m_TerminalSettings.GetAutoBaudRateChangeState() && poPort != null && !poPort.GetName().Contains("NANO") && !poPort.GetName().Contains("iWand") && !poPort.GetName().Contains("iWAND") && !poPort.GetName().Contains("UDP") && !poPort.GetName().Contains("TCP") && poPort.GetPortBaudRate() != nBaudRate)
    {
      CCommsBaudRateTelegram oData = new CCommsBaudRateTelegram(poPort, nBaudRate);
      CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_CHANGE_BAUD_RATE, oData);
      Thread.Sleep(100);
    }
    // Runs whether or not a rate change was posted, but only when the unit settings tab is
    // selected and the setup control is enabled.
    if (this.m_tabControl.SelectedTab != null && this.m_TabUnitSettings != null && this.m_CTransponderSetup.Enabled && this.m_tabControl.SelectedTab == this.m_TabUnitSettings)
      this.m_CTransponderSetup.ResetTransponderDetails();
  }

  private void Authenticate(int nRange, CPortConnection poPort)
  {
  }

  /// <summary>
  /// Appends the fixed debug option tokens in this order. Nothing is cleared first, so a second
  /// call adds them again.
  /// </summary>
  private void HPTCommandInit()
  {
    this.m_DebugOptions.Items.Add("XC");
    this.m_DebugOptions.Items.Add("SNR");
    this.m_DebugOptions.Items.Add("DBV");
    this.m_DebugOptions.Items.Add("AZ");
    this.m_DebugOptions.Items.Add("CRP");
    this.m_DebugOptions.Items.Add("DOP");
    this.m_DebugOptions.Items.Add("TEL");
    this.m_DebugOptions.Items.Add("FEC");
    this.m_DebugOptions.Items.Add("E");
    this.m_DebugOptions.Items.Add("SXC");
    this.m_DebugOptions.Items.Add("CHAN");
    this.m_DebugOptions.Items.Add("MCHAN");
    this.m_DebugOptions.Items.Add("RAW");
    this.m_DebugOptions.Items.Add("IFL");
    this.m_DebugOptions.Items.Add("DBGA");
    this.m_DebugOptions.Items.Add("DBGB");
  }

  /// <summary>
  /// Appends the script keyword list and selects the first entry. It then calls the selection
  /// handler directly with null sender and arguments, so that handler must accept nulls.
  /// </summary>
  private void HPTScriptInit()
  {
    this.m_ScriptingDescriptionList.Items.Add("DELAYx.xx");
    this.m_ScriptingDescriptionList.Items.Add("DELAYUNTILMINUTEx");
    this.m_ScriptingDescriptionList.Items.Add("BREAK");
    this.m_ScriptingDescriptionList.Items.Add("WAITFORREPLYx.xx");
    this.m_ScriptingDescriptionList.Items.Add("WAITFORANYREPLYx.xx");
    this.m_ScriptingDescriptionList.Items.Add("LOOPxx");
    this.m_ScriptingDescriptionList.Items.Add("LOOPEND");
    this.m_ScriptingDescriptionList.Items.Add("ENDLOOP");
    this.m_ScriptingDescriptionList.Items.Add("%PORTx");
    this.m_ScriptingDescriptionList.Items.Add("%STOP");
    this.m_ScriptingDescriptionList.Items.Add("%VOLTAGEx");
    this.m_ScriptingDescriptionList.Items.Add("%SEC");
    this.m_ScriptingDescriptionList.Items.Add("%MIN");
    this.m_ScriptingDescriptionList.Items.Add("%HOUR");
    this.m_ScriptingDescriptionList.Items.Add("%DAY");
    this.m_ScriptingDescriptionList.Items.Add("%MONTH");
    this.m_ScriptingDescriptionList.Items.Add("%YEAR");
    this.m_ScriptingDescriptionList.Items.Add("%BAUDxx");
    this.m_ScriptingDescriptionList.Items.Add("//");
    this.m_ScriptingDescriptionList.Items.Add("%SETTCVRTIME");
    this.m_ScriptingDescriptionList.Items.Add("%SETTCVRTIMETRIG");
    this.m_ScriptingDescriptionList.Items.Add("%RTSTRIG");
    this.m_ScriptingDescriptionList.Items.Add("%RTSTRIGSET");
    this.m_ScriptingDescriptionList.Items.Add("%RTSTRIGCLR");
    this.m_ScriptingDescriptionList.Items.Add("%TESTDATAx");
    this.m_ScriptingDescriptionList.Items.Add("%TESTDATAASCIIx");
    this.m_ScriptingDescriptionList.Items.Add("%SENDBINARYDATA");
    this.m_ScriptingDescriptionList.Items.Add("%XMODEMSEND file");
    this.m_ScriptingDescriptionList.Items.Add("%COMMSLOGSTART");
    this.m_ScriptingDescriptionList.Items.Add("%COMMSLOGSTOP");
    this.m_ScriptingDescriptionList.Items.Add("%LOGSTART");
    this.m_ScriptingDescriptionList.Items.Add("%LOGLINE");
    this.m_ScriptingDescriptionList.Items.Add("% LOGLINEEND");
    this.m_ScriptingDescriptionList.Items.Add("%LOGSTOP");
    this.m_ScriptingDescriptionList.Items.Add("%CONNECTTCPx");
    this.m_ScriptingDescriptionList.Items.Add("%CONNECTCOMx");
    this.m_ScriptingDescriptionList.Items.Add("%DISCONNECT");
    this.m_ScriptingDescriptionList.Items.Add("%NANO_DOCK_STATUS");
    this.m_ScriptingDescriptionList.Items.Add("Variable Names");
    this.m_ScriptingDescriptionList.Items.Add("Variable Value");
    this.m_ScriptingDescriptionList.SelectedIndex = 0;
    this.m_ScriptingDescriptionListChanged(null, null);
  }

  /// <summary>
  /// Each custom button is enabled only when bEnabled is true and its text is not "Unassigned". For
  /// example, "Unassigned" with bEnabled true gives false. Every other control simply follows
  /// bEnabled.
  /// </summary>
  private void SetButtonsEnabled(bool bEnabled)
  {
    this.m_CustomButton1.Enabled = !(this.m_CustomButton1.Text != "Unassigned") || !bEnabled ? false : bEnabled;
    this.m_CustomButton2.Enabled = !(this.m_CustomButton2.Text != "Unassigned") || !bEnabled ? false : bEnabled;
    this.m_CustomButton3.Enabled = !(this.m_CustomButton3.Text != "Unassigned") || !bEnabled ? false : bEnabled;
    this.m_CustomButton4.Enabled = !(this.m_CustomButton4.Text != "Unassigned") || !bEnabled ? false : bEnabled;
    this.m_CustomButton5.Enabled = !(this.m_CustomButton5.Text != "Unassigned") || !bEnabled ? false : bEnabled;
    this.m_CustomButton6.Enabled = !(this.m_CustomButton6.Text != "Unassigned") || !bEnabled ? false : bEnabled;
    this.m_CustomButton7.Enabled = !(this.m_CustomButton7.Text != "Unassigned") || !bEnabled ? false : bEnabled;
    this.m_CustomButton8.Enabled = !(this.m_CustomButton8.Text != "Unassigned") || !bEnabled ? false : bEnabled;
    this.m_CustomButton9.Enabled = !(this.m_CustomButton9.Text != "Unassigned") || !bEnabled ? false : bEnabled;
    this.m_CustomButton10.Enabled = !(this.m_CustomButton10.Text != "Unassigned") || !bEnabled ? false : bEnabled;
    this.m_CustomButton11.Enabled = !(this.m_CustomButton11.Text != "Unassigned") || !bEnabled ? false : bEnabled;
    this.m_CustomButton12.Enabled = !(this.m_CustomButton12.Text != "Unassigned") || !bEnabled ? false : bEnabled;
    this.m_btnSend.Enabled = bEnabled;
    this.m_DebugOptions.Enabled = bEnabled;
    this.m_SendBreak.Enabled = bEnabled;
    this.m_HPTCmd.Enabled = bEnabled;
    this.m_StartMonitor.Enabled = bEnabled;
    this.m_StopMonitor.Enabled = bEnabled;
    this.m_OffsetCalibration.Enabled = bEnabled;
    this.m_Disconnect.Enabled = bEnabled;
    this.m_CTransponderSetup.Enabled = bEnabled;
    this.m_AttitudeDisplayStripMenuItem.Enabled = bEnabled;
    this.m_PingerTrackingStripMenuItem.Enabled = bEnabled;
    this.m_PassiveTrackerStripMenuItem.Enabled = bEnabled;
    this.m_BootLoaderToolStripMenuItem.Enabled = bEnabled;
    this.m_InterferenceToolToolStripMenuItem.Enabled = bEnabled;
    this.m_RotationToolToolStripMenuItem.Enabled = bEnabled;
    this.m_ShowRadarToolStripMenuItem.Enabled = bEnabled;
    this.m_ShowUSBLToolStripMenuItem.Enabled = bEnabled;
    this.acousticReplayViaEthernetToolStripMenuItem.Enabled = bEnabled;
    this.m_ShowTelemTool.Enabled = bEnabled;
    this.m_ShowGenericDisplay.Enabled = bEnabled;
    this.m_ShowAccuracyTool.Enabled = bEnabled;
    this.m_RepeatabilityToolToolStripMenuItem.Enabled = bEnabled;
    // Disabling also clears the legacy bootloader check and zeroes m_SetTimeInterval.
    // m_Authenticate is hidden on every call, whatever bEnabled is.
    if (!bEnabled)
      this.m_bBootloaderLegacyC55.Checked = false;
    this.m_LodestarToolStripMenuItem.Enabled = bEnabled;
    this.m_Authenticate.Enabled = bEnabled;
    this.m_BenchTestMenuItem.Enabled = bEnabled;
    this.m_GenericTestMenuItem.Enabled = bEnabled;
    this.m_PerformFFT.Enabled = bEnabled;
    this.m_Capture.Enabled = bEnabled;
    this.m_AddToCustomButton.Enabled = bEnabled;
    this.m_EnableSetUnitTime.Enabled = bEnabled;
    if (!bEnabled)
      this.m_SetTimeInterval = 0;
    this.m_Authenticate.Visible = false;
  }

  /// <summary>
  /// Tears down the current device: pairing, port, comms display, list entry, playback and the FFT
  /// writer. Controls are disabled only when no other port is still in use.
  /// </summary>
  private void DisconnectDevice()
  {
    if (this.m_PortConnections[this.GetCurrentDeviceIndex()] != null)
    {
      if (this.m_PortConnections[this.GetCurrentDeviceIndex()].IsPaired())
      {
        CPortConnection pairedPort = this.m_PortConnections[this.GetCurrentDeviceIndex()].GetPairedPort();
        // Linear search for the paired port's slot. It stops at the match, or at length if none is
        // found, and then the second image reset below is skipped.
        int nPairedIndex = 0;
        CPortConnection[] portConnections = this.m_PortConnections;
        int length = portConnections.Length;
        if (0 < length)
        {
          while (portConnections[nPairedIndex] != pairedPort && ++nPairedIndex < length)
            ;
        }
        this.m_DeviceListViewItem[this.GetCurrentDeviceIndex()].ImageKey = "ConnectionView";
        if (nPairedIndex < this.m_PortConnections.Length)
          this.m_DeviceListViewItem[nPairedIndex].ImageKey = "ConnectionView";
        // Pairing is removed from both ends so neither port keeps a link to the other.
        this.m_PortConnections[this.GetCurrentDeviceIndex()].RemovePairing();
        pairedPort.RemovePairing();
      }
      this.m_PortConnections[this.GetCurrentDeviceIndex()].Close();
      this.m_PortConnections[this.GetCurrentDeviceIndex()] = null;
    }
    this.m_bPortInUse[this.GetCurrentDeviceIndex()] = false;
    if (this.m_pcCommsDisplay[this.GetCurrentDeviceIndex()] != null)
    {
      this.m_pcCommsDisplay[this.GetCurrentDeviceIndex()].Close();
      this.m_pcCommsDisplay[this.GetCurrentDeviceIndex()] = null;
    }
    this.m_ConnectionView.Items.Remove(this.m_DeviceListViewItem[this.GetCurrentDeviceIndex()]);
    // Playback is closed only when the current device's label is exactly "PLAYBACK".
    if (this.m_pszComPortText[this.GetCurrentDeviceIndex()] != null && this.m_pszComPortText[this.GetCurrentDeviceIndex()] == "PLAYBACK")
    {
      this.m_PlayBack.Close();
      this.m_PlayBack = null;
    }
    // The FFT writer is a single field, so it is closed whichever device is disconnected.
    StreamWriter mStreamWriterFft = this.m_StreamWriterFFT;
    if (mStreamWriterFft != null)
    {
      mStreamWriterFft.Close();
      this.m_StreamWriterFFT = null;
    }
    // Counts the slots still marked in use. Because the current slot was cleared above, a count of
    // zero means this was the last connection.
    int nPortsInUse = 0;
    foreach (bool bInUse in this.m_bPortInUse)
    {
      if (bInUse)
        ++nPortsInUse;
    }
    if (nPortsInUse != 0)
      return;
    this.SetButtonsEnabled(false);
  }

  private void ShowDeviceCommsDialog()
  {
    // The current slot must already hold a display, because Visible is read before anything else.
    if (this.m_pcCommsDisplay[this.GetCurrentDeviceIndex()].Visible)
      return;
    // A port flagged as binary gets a binary socket display. A null port or a non-binary port gets
    // a serial display.
    CPortConnection currentPort = this.GetCurrentPort();
    if (currentPort == null)
      this.m_pcCommsDisplay[this.GetCurrentDeviceIndex()] = new CSerialCommsDisplay(this.m_pszComPortText[this.GetCurrentDeviceIndex()], this.m_PortConnections[this.GetCurrentDeviceIndex()], this.m_CommsFactoryInterface, -1, -1, this.m_TerminalSettings.GetStorageDirectory());
    else if (currentPort.m_bBinaryPort)
      this.m_pcCommsDisplay[this.GetCurrentDeviceIndex()] = new CBinarySocketCommsDisplay(this.m_pszComPortText[this.GetCurrentDeviceIndex()], this.m_PortConnections[this.GetCurrentDeviceIndex()], this.m_CommsFactoryInterface, -1, -1, this.m_TerminalSettings.GetStorageDirectory());
    else
      this.m_pcCommsDisplay[this.GetCurrentDeviceIndex()] = new CSerialCommsDisplay(this.m_pszComPortText[this.GetCurrentDeviceIndex()], this.m_PortConnections[this.GetCurrentDeviceIndex()], this.m_CommsFactoryInterface, -1, -1, this.m_TerminalSettings.GetStorageDirectory());
  }

  /// <summary>
  /// Selects the first device entry when the list has entries but none is selected.
  /// </summary>
  private void VerifyDeciveList()
  {
    if (this.m_ConnectionView.Items.Count <= 0 || this.m_ConnectionView.SelectedItems.Count >= 1)
      return;
    this.m_ConnectionView.Items[0].Selected = true;
  }

  private void SendManualCmd(string szText) => this.WriteToCurrentCommPort(szText);

  /// <summary>
  /// Each option is checked on its own, in this order: delete the selected entry, add the typed
  /// text if absent, clear, then defaults. Default entries are appended with no duplicate check,
  /// unlike the typed text.
  /// </summary>
  private void MonitorAddRxItem()
  {
    StringBuilder stringBuilder = new StringBuilder();
    if (this.m_DeleteChannelString.Selected && this.m_MonitorRxList.SelectedIndex >= 0)
      this.m_MonitorRxList.Items.RemoveAt(this.m_MonitorRxList.SelectedIndex);
    if (this.m_AddChannelString.Selected && !this.m_MonitorRxList.Items.Contains(this.m_MonitorRxItem.Text))
      this.m_MonitorRxList.Items.Add(this.m_MonitorRxItem.Text);
    if (this.m_ClearChannelStrings.Selected)
      this.m_MonitorRxList.Items.Clear();
    if (this.m_DefaultWB1Strings.Selected)
    {
      // Adds IR100 through IR1500 in steps of 100, which is 15 entries. The WB2 block below adds
      // IR1700 through IR3100.
      for (int index = 100; index <= 1500; index += 100)
      {
        stringBuilder.Remove(0, stringBuilder.Length);
        stringBuilder.AppendFormat("IR{0}", (object) index);
        this.m_MonitorRxList.Items.Add(stringBuilder.ToString());
      }
    }
    if (this.m_DefaultWB2Strings.Selected)
    {
      for (int index = 1700; index <= 3100; index += 100)
      {
        stringBuilder.Remove(0, stringBuilder.Length);
        stringBuilder.AppendFormat("IR{0}", (object) index);
        this.m_MonitorRxList.Items.Add(stringBuilder.ToString());
      }
    }
    // The two NAV options add one fixed range string each.
    if (this.m_DefaultNAV63Strings.Selected)
      this.m_MonitorRxList.Items.Add("N1-112");
    if (!this.m_DefaultNAV127Strings.Selected)
      return;
    this.m_MonitorRxList.Items.Add("N129-240");
  }

  /// <summary>
  /// Uses the same option order as the receive list. The WB1 and WB2 defaults add "CI0" and
  /// "CI1600", the same tokens that close phase 1 of the monitor command.
  /// </summary>
  private void MonitorAddTxItem()
  {
    if (this.m_DeleteChannelString.Selected && this.m_MonitorTxList.SelectedIndex >= 0)
      this.m_MonitorTxList.Items.RemoveAt(this.m_MonitorTxList.SelectedIndex);
    if (this.m_AddChannelString.Selected && !this.m_MonitorTxList.Items.Contains(this.m_MonitorTxItem.Text))
      this.m_MonitorTxList.Items.Add(this.m_MonitorTxItem.Text);
    if (this.m_ClearChannelStrings.Selected)
      this.m_MonitorTxList.Items.Clear();
    if (this.m_DefaultWB1Strings.Selected)
      this.m_MonitorTxList.Items.Add("CI0");
    if (!this.m_DefaultWB2Strings.Selected)
      return;
    this.m_MonitorTxList.Items.Add("CI1600");
  }
}
