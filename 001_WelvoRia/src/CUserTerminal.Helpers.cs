/*
 * Builds the ASCII command strings that set up transmit and receive events and fire the go
 * trigger, and sends them through WriteToCurrentCommPort to the device selected in the connection
 * list. Lookup helpers map the selected list row to a port, a device index and a comms display by
 * scanning m_DeviceListViewItem, using the row position as the index into m_PortConnections and
 * m_pcCommsDisplay and falling back to index 0 when nothing is selected. Other members handle
 * mediator and connection callbacks: received telegrams or an XModem completion advance the
 * scripting state machine, and NSH/ESH link changes are passed to the UI thread. The rest loads,
 * saves and fires twelve user-defined command buttons through the shared m_CustomButtonIdentities
 * table, rebuilds the tab set, applies the latest buffered attitude to a position, and refreshes
 * the docking-station panel from the dock driver.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Threading;
using System.Management;

using Microsoft.Win32;

using WelvoRia;
using xmodem;
using UsbHid;
using Simulation;
using NanoDockDriver;
using Ixmebex;
using Ixmebex.Communication;

    public partial class CUserTerminal : System.Windows.Forms.Form
	{
        /// <summary>
        /// Builds and sends the transmit event command for the current sonics settings
        /// </summary>
        private void SonicsAddTxEvent(bool bSpecialChannel)
        {
            // Fixed offset added to the second HPR channel's delay; the SST, OBC and plain
            // branches do not use it.
            int DELAY_NANO_CHANS = 30;

            StringBuilder strCommand = new System.Text.StringBuilder();
            // Special types build two or three channel entries whose delays come from a number
            // typed in m_SonicsTypeExtendedList. Any other type, a parse failure or an
            // out-of-range value leaves strCommand empty, and that empty string is still passed to
            // WriteToCurrentCommPort at the end.
            if (bSpecialChannel)
            {
                if (m_SonicsSpecialType.Text == "SST")
                {
                    int iSSTTxEvent = 0;
                    int iSSTTxDelay = 0;
                    string sztxChan2 = "VI2";
                    string sztxChan3 = "VI3";
                    bool bValid3rdChannel = true;

                    // SST accepts 1 to 410. Values up to 32 give two channels. Values of 33 and
                    // above give three channels, and 222 to 410 also swap the order of VI2 and
                    // VI3.
                    if (int.TryParse(m_SonicsTypeExtendedList.Text, out iSSTTxEvent) && (iSSTTxEvent >= 1) && (iSSTTxEvent <= 410))
                    {
                        if (iSSTTxEvent <= 32)
                        {
                            // Example: input 5 gives 5*10+65 = 115, so VI2 is sent at the base
                            // delay plus 115 and no VI3 entry follows.
                            iSSTTxDelay = (iSSTTxEvent * 10) + 65;
                            bValid3rdChannel = false;
                        }
                        else
                        {
                            // Rebases the value so that 33 maps to 0. The arithmetic below then
                            // reuses iSSTTxEvent to hold the third channel's delay offset rather
                            // than the typed number.
                            iSSTTxEvent = iSSTTxEvent - 33;
                            if ((iSSTTxEvent >= 0) && (iSSTTxEvent <= 188))
                            {
                                // Example: input 40 becomes 7, giving a second-channel offset of
                                // ((7%21)+7)*10 = 140 and a third-channel offset of
                                // ((7/21)%9+31)*10 = 310. The remainder cycles 70 to 270 in steps
                                // of 10 across each block of 21, and the block number cycles the
                                // third offset between 310 and 390.
                                iSSTTxDelay = ((iSSTTxEvent % 21) + 7) * 10;
                                iSSTTxEvent = (((iSSTTxEvent / 21) % 9) + 31) * 10;
                            }
                            else
                            {
                                // Same arithmetic as the lower range; only the channel names
                                // differ. Example: input 250 becomes 217, giving ((217%21)+7)*10 =
                                // 140 and ((217/21)%9+31)*10 = 320, with VI3 taking the second
                                // slot and VI2 the third.
                                iSSTTxDelay = ((iSSTTxEvent % 21) + 7) * 10;
                                iSSTTxEvent = (((iSSTTxEvent / 21) % 9) + 31) * 10;
                                sztxChan2 = "VI3";
                                sztxChan3 = "VI2";
                            }
                        }

                        // Resulting shape for event 3, base delay 100, power 5 and input 40:
                        // "IT:EVT3<suffix>,VI1;D100;NPL5,VI2;D240;NPL5,VI3;D410;NPL5". Here
                        // <suffix> is the stored m_CurrentTxSonics entry, if there is one.
                        strCommand.Append("IT:");
                        strCommand.AppendFormat("EVT{0}", m_SonicsTxEvent.Value);
                        // The suffix table is indexed by the event number, so
                        // m_SonicsTxEvent.Value must lie within m_CurrentTxSonics; a null entry
                        // just leaves the suffix out.
                        if (m_CurrentTxSonics[Convert.ToInt16(m_SonicsTxEvent.Value)] != null)
                        {
                            strCommand.AppendFormat("{0}", m_CurrentTxSonics[Convert.ToInt16(m_SonicsTxEvent.Value)]);
                        }
                        
                        strCommand.AppendFormat(",{0}", "VI1");
                        strCommand.AppendFormat(";D{0}", m_SonicsTxDelay.Value);
                        strCommand.AppendFormat(";NPL{0}", m_SonicsTxPower.Value);

                        // The channel name is used as a format string with no placeholders, so it
                        // is appended unchanged.
                        strCommand.AppendFormat("," + sztxChan2);
                        strCommand.AppendFormat(";D{0}", m_SonicsTxDelay.Value + iSSTTxDelay);
                        strCommand.AppendFormat(";NPL{0}", m_SonicsTxPower.Value);

                        if (bValid3rdChannel)
                        {
                            strCommand.AppendFormat("," + sztxChan3);
                            // iSSTTxEvent here holds the 310 to 390 offset computed above, not the
                            // typed event number.
                            strCommand.AppendFormat(";D{0}", m_SonicsTxDelay.Value + iSSTTxEvent);
                            strCommand.AppendFormat(";NPL{0}", m_SonicsTxPower.Value);
                        }
                    }
                }
                else if (m_SonicsSpecialType.Text == "OBC")
                {
                    int iOBCTxEvent = 0;
                    int iOBCTxDelay = 0;
                    string sztxChan2 = "HVI2";
                    string sztxChan3 = "HVI1";
                    bool bValid3rdChannel = true;

                    // OBC uses the same 1 to 410 range but splits at 23. Up to 23 gives two
                    // channels, 24 to 212 gives three channels, and 213 to 410 gives three
                    // channels with HVI3 instead of HVI1 as the third.
                    if (int.TryParse(m_SonicsTypeExtendedList.Text, out iOBCTxEvent) && (iOBCTxEvent >= 1) && (iOBCTxEvent <= 410))
                    {
                        if (iOBCTxEvent <= 23)
                        {
                            // Example: input 10 gives 10*10+55 = 155 as the HVI2 offset.
                            iOBCTxDelay = (iOBCTxEvent * 10) + 55;
                            bValid3rdChannel = false;
                        }
                        else
                        {
                            // Example: input 30 becomes 6, which puts HVI2 at base+130 and the
                            // third channel at base+310.
                            iOBCTxEvent = iOBCTxEvent - 24;
                            if ((iOBCTxEvent >= 0) && (iOBCTxEvent <= 188))
                            {
                                iOBCTxDelay = ((iOBCTxEvent % 21) + 7) * 10;
                                iOBCTxEvent = (((iOBCTxEvent / 21) % 9) + 31) * 10;
                            }
                            else
                            {
                                // Undoes the earlier subtraction and rebases at 213 instead, so
                                // 213 maps to 0. Input 213 gives offsets 70 and 310 with HVI3 as
                                // the third channel. Input 410 becomes 197, giving ((197%21)+7)*10
                                // = 150 and ((197/21)%9+31)*10 = 390.
                                iOBCTxEvent = (iOBCTxEvent + 24) - 213;
                                iOBCTxDelay = ((iOBCTxEvent % 21) + 7) * 10;
                                iOBCTxEvent = (((iOBCTxEvent / 21) % 9) + 31) * 10;
                                sztxChan2 = "HVI2";
                                sztxChan3 = "HVI3";
                            }
                        }

                        strCommand.Append("IT:");
                        strCommand.AppendFormat("EVT{0}", m_SonicsTxEvent.Value);
                        if (m_CurrentTxSonics[Convert.ToInt16(m_SonicsTxEvent.Value)] != null)
                        {
                            strCommand.AppendFormat("{0}", m_CurrentTxSonics[Convert.ToInt16(m_SonicsTxEvent.Value)]);
                        }                        
                        // The first entry is always HVI1. In the 24 to 212 range the third entry
                        // also names HVI1.
                        strCommand.AppendFormat(",{0}", "HVI1");
                        strCommand.AppendFormat(";D{0}", m_SonicsTxDelay.Value);
                        strCommand.AppendFormat(";NPL{0}", m_SonicsTxPower.Value);

                        strCommand.AppendFormat("," + sztxChan2);
                        strCommand.AppendFormat(";D{0}", m_SonicsTxDelay.Value + iOBCTxDelay);
                        strCommand.AppendFormat(";NPL{0}", m_SonicsTxPower.Value);

                        if (bValid3rdChannel)
                        {
                            strCommand.AppendFormat("," + sztxChan3);
                            strCommand.AppendFormat(";D{0}", m_SonicsTxDelay.Value + iOBCTxEvent);
                            strCommand.AppendFormat(";NPL{0}", m_SonicsTxPower.Value);
                        }
                    }
                }
                else if (m_SonicsSpecialType.Text == "HPR")
                {
                    int iHPRTxEvent = 0;
                    // Every "B" is stripped before parsing, so "B23" parses as 23. No range check
                    // is applied to the result.
                    if (int.TryParse(m_SonicsTypeExtendedList.Text.Replace("B", ""), out iHPRTxEvent))
                    {
                        strCommand.Append("IT:");
                        strCommand.AppendFormat("EVT{0}", m_SonicsTxEvent.Value);
                        if (m_CurrentTxSonics[Convert.ToInt16(m_SonicsTxEvent.Value)] != null)
                        {
                            strCommand.AppendFormat("{0}", m_CurrentTxSonics[Convert.ToInt16(m_SonicsTxEvent.Value)]);
                        }                       
                        // Splits the number into digits. 23 gives ",HI42" at the base delay and,
                        // below, ",HI43" at the base delay plus DELAY_NANO_CHANS (30). Numbers of
                        // 100 and above give a multi-digit first suffix, so 123 yields HI412 and
                        // HI43.
                        strCommand.AppendFormat(",HI4{0}", iHPRTxEvent / 10);
                        strCommand.AppendFormat(";D{0}", m_SonicsTxDelay.Value);
                        strCommand.AppendFormat(";NPL{0}", m_SonicsTxPower.Value);

                        strCommand.AppendFormat(",HI4{0}", iHPRTxEvent - ((iHPRTxEvent / 10) * 10));
                        strCommand.AppendFormat(";D{0}", m_SonicsTxDelay.Value + DELAY_NANO_CHANS);
                        strCommand.AppendFormat(";NPL{0}", m_SonicsTxPower.Value);
                    }

                }
            }
            else
            {
                // Plain event with a single channel entry taken from m_SonicsTxChan, for example
                // "IT:EVT2,<chan>;D100;NPL5".
                strCommand.Append("IT:");
                strCommand.AppendFormat("EVT{0}", m_SonicsTxEvent.Value);
                if (m_CurrentTxSonics[Convert.ToInt16(m_SonicsTxEvent.Value)] != null)
                {
                    strCommand.AppendFormat("{0}", m_CurrentTxSonics[Convert.ToInt16(m_SonicsTxEvent.Value)]);
                }
                
                strCommand.AppendFormat(",{0}", m_SonicsTxChan.Text);
                strCommand.AppendFormat(";D{0}", m_SonicsTxDelay.Value);
                strCommand.AppendFormat(";NPL{0}", m_SonicsTxPower.Value);
            }
            // Sent even when strCommand is empty, which happens when a special-channel branch
            // produced nothing.
            WriteToCurrentCommPort(strCommand.ToString());
        }

        /// <summary>
        /// Clears a transmit slot by sending "IT:EVTn,NONE" for the chosen event number, with no
        /// channel data.
        /// </summary>
        private void SonicsDeleteTxEvent()
		{
			StringBuilder strCommand = new System.Text.StringBuilder();
			strCommand.Append("IT:");
			strCommand.AppendFormat("EVT{0},NONE",m_SonicsTxEvent.Value);
			WriteToCurrentCommPort(strCommand.ToString());
			
		}


		/// <summary>
		/// Builds "IR:EVTn&lt;suffix&gt;,chan;RGstart;Wwindow;LGgain;DETdet;Eelement" from the
		/// receive controls and sends it.
		/// </summary>
		private void SonicsAddRxEvent(bool bSpecialChannel)
		{
			StringBuilder strCommand = new System.Text.StringBuilder();
			strCommand.Append("IR:");
			strCommand.AppendFormat("EVT{0}",m_SonicsRxEvent.Value);
			// As on the transmit side, the suffix table is indexed by event number and a null
			// entry leaves the suffix out.
			if (m_CurrentRxSonics[Convert.ToInt16(m_SonicsRxEvent.Value)] != null)
			{
				strCommand.AppendFormat("{0}",m_CurrentRxSonics[Convert.ToInt16(m_SonicsRxEvent.Value)]);
			}
			
			strCommand.AppendFormat(",{0}",m_SonicsRxChan.Text);
			strCommand.AppendFormat(";RG{0}",m_SonicsRxRangeGateStart.Value);
			strCommand.AppendFormat(";W{0}",m_SonicsRxRangeGateWindow.Value);
			strCommand.AppendFormat(";LG{0}",m_SonicsRxGain.Value);
			strCommand.AppendFormat(";DET{0}",m_SonicsRxDet.Value);
			strCommand.AppendFormat(";E{0}",m_SonicRxElement.Text);
			WriteToCurrentCommPort(strCommand.ToString());
			
		}

		/// <summary>
		/// Clears a receive slot with "IR:EVTn,NONE".
		/// </summary>
		private void SonicsDeleteRxEvent()
		{
			StringBuilder strCommand = new System.Text.StringBuilder();
			strCommand.Append("IR:");
			strCommand.AppendFormat("EVT{0},NONE",m_SonicsRxEvent.Value);
			WriteToCurrentCommPort(strCommand.ToString());
			
		}


		/// <summary>
		/// Two trigger modes: a hardware pulse on the RTS line when CTS sync is enabled, otherwise
		/// a "BR:EVTn" command naming the event to fire.
		/// </summary>
		private void SonicsGo()
		{
			if (m_EnableCtsSync.Checked)
			{
				// RTS is held high for about 10 ms and then dropped. The pulse goes to the
				// selected device's port, or to index 0 when nothing is selected.
				m_PortConnections[GetCurrentDeviceIndex()].SetRtsState(true);
				Thread.Sleep(10);
				m_PortConnections[GetCurrentDeviceIndex()].SetRtsState(false);
			}
			else
			{
				StringBuilder strCommand = new System.Text.StringBuilder();
				strCommand.Append("BR:");
				strCommand.AppendFormat("EVT{0}",m_SonicsGoEvent.Value);
				WriteToCurrentCommPort(strCommand.ToString());
			}
			
		}

		#region Current device helpers

		/// <summary>
		/// Runs VerifyDeciveList, then scans m_DeviceListViewItem in order for the first row
		/// contained in the list view's selection. Returns that row's index, or 0 when nothing is
		/// selected or the list is empty, so callers cannot tell those cases apart from a selected
		/// first row.
		/// </summary>
		private int GetCurrentDeviceIndex()
		{
			bool bFound = true;
			int ix = 0;
			VerifyDeciveList();

			System.Windows.Forms.ListViewItem[] lst = null;
			System.Windows.Forms.ListView.SelectedListViewItemCollection SelectedItems = m_ConnectionView.SelectedItems;
			lst = m_DeviceListViewItem;
			if (lst.Length > ix)
			{
				// bFound is always true, so the loop runs until it finds a selected row or reaches
				// the end of the array. When nothing is found, ix ends equal to Length.
				while (SelectedItems.Contains(lst[ix]) != bFound)
				{
					ix = ix + 1;
					lst = m_DeviceListViewItem;
					if (lst.Length == ix)
						break;
				}
			}
            if (ix != m_DeviceListViewItem.Length)
            {
                return ix;
            }
            else
            {
                return 0;   // Workaround for no selected devices causing crash
            }
			
		}

		/// <summary>
		/// Same scan as GetCurrentDeviceIndex, but the row index goes straight into
		/// m_PortConnections, so both arrays must keep the same order. The returned entry can be
		/// null if that slot holds no connection.
		/// </summary>
		private CPortConnection GetCurrentPort()
		{
			bool bFound = true;
			int ix = 0;
			VerifyDeciveList();

			System.Windows.Forms.ListViewItem[] lst = null;
			System.Windows.Forms.ListView.SelectedListViewItemCollection SelectedItems = m_ConnectionView.SelectedItems;
			lst = m_DeviceListViewItem;
			if (lst.Length > ix)
			{
				while (SelectedItems.Contains(lst[ix]) != bFound)
				{
					ix = ix + 1;
					lst = m_DeviceListViewItem;
					if (lst.Length == ix)
						break;
				}
			}
            if (ix != m_DeviceListViewItem.Length)
            {
                return m_PortConnections[ix];
            }
            else
            {
                return m_PortConnections[0];   // Workaround for no selected devices causing crash

            }		
		}

        /// <summary>
        /// Returns the first non-null connection flagged m_bBinaryPort, in array order, or null if
        /// none is flagged.
        /// </summary>
        private CPortConnection GetBinaryPort()
        {
            int ibootIndex = 0;
            foreach (CPortConnection portbooter in m_PortConnections)
            {
                if ((portbooter != null) && (portbooter.m_bBinaryPort == true))
                {
                    return m_PortConnections[ibootIndex];
                }
                ibootIndex++;
            }
            return null;
        }

        /// <summary>
        /// Finds matchingport by reference and returns the comms display at the same index in
        /// m_pcCommsDisplay. Returns null when matchingport is null or not in m_PortConnections.
        /// </summary>
        private CSerialCommsDisplay GetCurrentCommsDisplay(CPortConnection matchingport)
        {
            int index = 0;
            foreach (CPortConnection port in m_PortConnections)
            {
                if (port != null)
                {
                    if (port == matchingport)          // works - Increments until the port matches
                        return m_pcCommsDisplay[index];
                }
                // Stops at the end of the array, where the foreach would end anyway.
                if (++index >= m_PortConnections.Length)
                    break;
            }
            return null;
        }

        /// <summary>
        /// Same selected-row scan as GetCurrentDeviceIndex, indexing m_pcCommsDisplay instead and
        /// falling back to entry 0.
        /// </summary>
        private CSerialCommsDisplay GetCurrentCommsDisplay()
        {
            bool bFound = true;
            int ix = 0;
            VerifyDeciveList();

            System.Windows.Forms.ListViewItem[] lst = null;
            System.Windows.Forms.ListView.SelectedListViewItemCollection SelectedItems = m_ConnectionView.SelectedItems;
            lst = m_DeviceListViewItem;
            if (lst.Length > ix)
            {
                while (SelectedItems.Contains(lst[ix]) != bFound)
                {
                    ix = ix + 1;
                    lst = m_DeviceListViewItem;
                    if (lst.Length == ix)
                        break;
                }
            }
            if (ix != m_DeviceListViewItem.Length)
            {
                return m_pcCommsDisplay[ix];
            }
            else
            {
                return m_pcCommsDisplay[0];   // Workaround for no selected devices causing crash
            }

        }

        /// <summary>
        /// Index counterpart of GetCurrentCommsDisplay(CPortConnection): returns the position of
        /// matchingport in m_PortConnections, or -1 when it is absent or null.
        /// </summary>
        private int GetCommsDisplayIndex(CPortConnection matchingport)
        {
            int index = 0;
            foreach (CPortConnection port in m_PortConnections)
            {
                if (port != null)
                {
                    if (port == matchingport)          // works - Increments until the port matches
                        return index;
                }
                if (++index >= m_PortConnections.Length)
                    break;
            }
            return -1;
        }

        #endregion Current device helpers


        /// <summary>
        /// Rotates x, y and z in place through cUSBLrotation.Rpt using roll and pitch from the
        /// latest buffered attitude telegram, and reports that telegram's pitch, roll and heading.
        /// The angle outputs are zeroed first, so when the buffer is missing or the chosen slot is
        /// empty, callers get 0 and the position is left unchanged.
        /// </summary>
        private void CompensateUSBLPosition(ref Double x, ref Double y, ref Double z, ValueType time, ref Double nErrorInSeconds, ref Double pitch, ref Double roll, ref Double heading)
        {
            pitch = 0;
            roll = 0;
            heading = 0;

            if (m_AttitudeTelegrams != null)
            {
                int telegramIndexToUse = m_IndexAttitude;   // use the most recent attitude in the buffer to correct the position
                // The buffer is treated as 100 slots, with m_IndexAttitude as the next slot to
                // write, so the previous slot wraps from 0 to 99. Example: index 0 reads slot 99,
                // and index 5 reads slot 4.
                if (telegramIndexToUse == 0)
                    telegramIndexToUse = 99;
                else
                    telegramIndexToUse--;

                CInstrumentTelegramAttitude attTel = m_AttitudeTelegrams[telegramIndexToUse];
                if (attTel != null)
                {
                    // Roll is passed before pitch.
                    cUSBLrotation.Rpt(attTel.m_Roll, attTel.m_Pitch, ref x, ref y, ref z);
                    pitch = m_AttitudeTelegrams[telegramIndexToUse].m_Pitch;
                    roll = m_AttitudeTelegrams[telegramIndexToUse].m_Roll;
                    heading = m_AttitudeTelegrams[telegramIndexToUse].m_Heading;
                }
            }
        }

        /// <summary>
        /// Mediator callback that drives the script runner. A received telegram can advance the
        /// script through RunScriptingState. An XModem completion ends the transfer and then either
        /// resumes or stops the script.
        /// </summary>
        private void ScriptingCmdCallback(System.Enum eventId, Object dataObj)
        {
            if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM))
            {
                // While mgb_WaitForAnyPort is set, a telegram from any port is accepted and clears
                // the flag. After that, only telegrams from the selected port get past this check.
                CCommsTelegram ereturn = (CCommsTelegram)dataObj;

                // Is this a telegram from the port not expected
                if ((mgb_WaitForAnyPort == false) && (GetCurrentPort() != ereturn.m_PortConnection))
                {   // This telegram is from another port no need to check further 
                    return;
                }
                else
                {   // This is a telegram from the port we are expecting we can now start checking the contents
                    mgb_WaitForAnyPort = false; // all further telegrams are from the port we require.
                }

                // With b_SpecificWait set, the script advances only when the telegram text
                // contains sz_WaitForText. Otherwise any telegram not starting with ">[" advances
                // it, and ">[" lines are ignored.
                if (b_SpecificWait)
                {
                    if ((ereturn.m_Text.Contains(sz_WaitForText) == true))
                    {
                        RunScriptingState();
                    }
                }
                else
                {
                    if (!ereturn.m_Text.StartsWith(">["))
                    {
                        RunScriptingState();
                    }
                }
            }

            if (0 == eventId.CompareTo(CMediatorEvent.EVENT_XMODEM_SEND_FILE_COMPLETE))
            {
                CXModemTelegram tPCW = (CXModemTelegram)dataObj;

                CEventMediator eventMediator = CEventMediator.GetInstance();
                // Unsubscribed first, so later completions are not delivered here until something
                // subscribes again.
                eventMediator.UnSubscribeToEvent(delegatedCallbackScripting, CMediatorEvent.EVENT_XMODEM_SEND_FILE_COMPLETE);

                m_CXModem.Close();

                if (GetCurrentPort() != null)
                {
                    // Takes the selected port out of boot loader comms mode after the transfer,
                    // whether it passed or failed.
                    GetCurrentPort().EnableBootLoaderComms(false);
                }

                // On success the scripting timer restarts and the next step runs at once. On
                // failure the script is stopped and the editor and load button are re-enabled.
                if (tPCW.m_bPass)
                {
                    m_ScriptingTimer.Enabled = true;
                    RunScriptingState();
                }
                else
                {
                    m_ScriptingTimer.Enabled = false;
                    m_ScriptingRun.Text = "Start Script";
                    m_ScriptingText.ReadOnly = false;
                    m_ScriptingLoad.Enabled = true;

                    MessageBox.Show("File transfer failed", "Error");

                }
            }
        } // ScriptingCmdCallback

        /// <summary>
        /// Link-status handler that may run off the UI thread. In that case it re-posts itself to
        /// the UI thread with BeginInvoke and returns, so the update happens later.
        /// </summary>
        private void NSHConnectedCallback(Object dataObj, System.EventArgs e)
        {
            if (this.InvokeRequired)
            {
                Object[] args = { dataObj, e };
                BeginInvoke(new NSHConnectedCallbackUI(this.NSHConnectedCallback), args);
            }
            else
            {
                NSHConnectedEventArgs ereturn = (NSHConnectedEventArgs)e;

                // A connected link turns the shared status label green. A lost link turns it red
                // and disconnects every connection whose name contains "NSH".
                if (ereturn.m_Connected)
                {
                    System.Drawing.Color g = System.Drawing.Color.Green;
                    m_szNSHConnected.BackColor = g;
                    m_szNSHConnected.Text = "NSH Connected";
                    m_szNSHConnected.Visible = true;
                }
                else
                {
                    System.Drawing.Color r = System.Drawing.Color.Red;
                    m_szNSHConnected.BackColor = r;
                    m_szNSHConnected.Text = "NSH Connection Lost";
                    m_szNSHConnected.Visible = true;

                    for (int i = 0; i < m_PortConnections.Length; i++)
                    {
                        if (m_PortConnections[i] != null)
                        {
                            if (m_PortConnections[i].GetPortName().Contains("NSH"))
                            {
                                // i serves as both the port index and the list row index; the row
                                // is selected before DisconnectDevice is called. Ports beyond the
                                // number of rows are skipped.
                                if (m_ConnectionView.Items.Count > i)
                                {
									m_ConnectionView.Items[i].Selected = true;
                                    DisconnectDevice();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like NSHConnectedCallback but for names containing "ESH". It reuses
        /// NSHConnectedEventArgs and the same m_szNSHConnected label, so the last event of either
        /// kind sets the label.
        /// </summary>
        private void ESHConnectedCallback(Object dataObj, System.EventArgs e)
        {
            if (this.InvokeRequired)
            {
                Object[] args = { dataObj, e };
                BeginInvoke(new ESHConnectedCallbackUI(this.ESHConnectedCallback), args);
            }
            else
            {
                NSHConnectedEventArgs ereturn = (NSHConnectedEventArgs)e;

                if (ereturn.m_Connected)
                {
                    System.Drawing.Color g = System.Drawing.Color.Green;
                    m_szNSHConnected.BackColor = g;
                    m_szNSHConnected.Text = "ESH Connected";
                    m_szNSHConnected.Visible = true;
                }
                else
                {
                    System.Drawing.Color r = System.Drawing.Color.Red;
                    m_szNSHConnected.BackColor = r;
                    m_szNSHConnected.Text = "ESH Connection Lost";
                    m_szNSHConnected.Visible = true;

                    // The same ESH sweep as for NSH, with the same row-count guard, so a port
                    // with no matching list row is skipped.
                    for (int i = 0; i < m_PortConnections.Length; i++)
                    {
                        if (m_PortConnections[i] != null)
                        {
                            if (m_PortConnections[i].GetPortName().Contains("ESH"))
                            {
                                if (m_ConnectionView.Items.Count > i)
                                {
                                    m_ConnectionView.Items[i].Selected = true;
                                    DisconnectDevice();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// num is the 1-based button number, mapped to row num-1 of m_CustomButtonIdentities. In
        /// setting mode, the manual command text becomes both caption and command, setting mode
        /// ends, and the whole table is rewritten to the user button file. Otherwise the stored
        /// command is sent.
        /// </summary>
        private void TriggerCustomButton(Button button, int num)
        {
            if (m_bCustomButtonSetting)
            {
                //keep the name of the button to the manual typed name
                button.Text = m_inputTextBox.Text;
                string szLine;
                // Column 0 holds the caption and column 1 the command sent by SendManualCmd.
                m_CustomButtonIdentities[num - 1, 0] = m_inputTextBox.Text;
                m_CustomButtonIdentities[num - 1, 1] = m_inputTextBox.Text;
                m_bCustomButtonSetting = false;
                SetButtonsEnabled(true);

                string szFile1 = m_TerminalSettings.m_UserButtonFile.Text;
                // Create a file.
                try
                {
                    // File.CreateText overwrites the file. Each row with both fields set becomes
                    // one line with both fields quoted, so caption Status and command CS give
                    // "Status","CS". The quotes let LoadCustomButtons keep commas inside a field.
                    StreamWriter writer = File.CreateText(szFile1);
                    for (int i = 0; i < 12; i++)
                    {
                        if ((m_CustomButtonIdentities[i, 0] != null) && (m_CustomButtonIdentities[i, 1] != null))
                        {
                            szLine = null;
                            szLine += '"';
                            szLine += m_CustomButtonIdentities[i, 0];
                            szLine += '"';
                            szLine += ',';
                            szLine += '"';
                            szLine += m_CustomButtonIdentities[i, 1];
                            szLine += '"';
                            writer.WriteLine(szLine);
                        }
                    }
                    writer.Close();
                }
                catch (Exception)
                {
                    MessageBox.Show(this, "Error creating custom buttons file");
                }
            }
            else
            {
                // A button captioned "Unassigned" is treated as an empty slot and sends nothing.
                if (button.Text != "Unassigned")
                {
                    SendManualCmd(m_CustomButtonIdentities[num - 1, 1]);
                }
            }
        }

        /// <summary>
        /// Arms setting mode, so the next custom button pressed takes the manual command text (see
        /// TriggerCustomButton). All twelve buttons are enabled so that any of them can be chosen.
        /// </summary>
        private void AddSelectCustomButton()
        {
            MessageBox.Show("The Next button pressed will inherit the text in the manual command window", "Message");
            m_bCustomButtonSetting = true;
            m_CustomButton1.Enabled = true;
            m_CustomButton2.Enabled = true;
            m_CustomButton3.Enabled = true;
            m_CustomButton4.Enabled = true;
            m_CustomButton5.Enabled = true;
            m_CustomButton6.Enabled = true;
            m_CustomButton7.Enabled = true;
            m_CustomButton8.Enabled = true;
            m_CustomButton9.Enabled = true;
            m_CustomButton10.Enabled = true;
            m_CustomButton11.Enabled = true;
            m_CustomButton12.Enabled = true;
        }

        //adds in the tabs to the window depending on the terminal settings
        private void RefreshTabs()
        {
            // Tabs are cleared and re-added in a fixed order on each call.
            m_tabControl.Controls.Clear();

            // These four flags are forced true before the checks, so those tabs are always shown.
            // Only the release tab depends on saved settings.
            m_TerminalSettings.bDisplayManualCmds = true;
            m_TerminalSettings.bDisplayScripting = true;
            m_TerminalSettings.bDisplayFFT = true;
            m_TerminalSettings.bDisplayUnitSettings = true;


            if (m_TerminalSettings.bDisplayManualCmds)
                m_tabControl.Controls.Add(m_manualPage);
            if (m_TerminalSettings.bDisplayScripting)
                m_tabControl.Controls.Add(m_tabscript);
            if (m_TerminalSettings.bDisplayFFT)
                m_tabControl.Controls.Add(m_TabFFT);
            if (m_TerminalSettings.bDisplayUnitSettings)
                m_tabControl.Controls.Add(m_TabUnitSettings);
            if (m_TerminalSettings.bDisplayReleaseTab)
                m_tabControl.Controls.Add(m_TabPageRelease);

            // Unit settings is selected after every refresh.
            m_tabControl.SelectedTab = m_TabUnitSettings;
        }

        //reads in the custom buttons file and populates the custom buttons
        private void LoadCustomButtons()
        {
            // Reads up to 12 lines of the form "caption","command" into m_CustomButtonIdentities
            // and sets the button captions. Falls back to four built-in status buttons when the
            // file is missing or yields no entry.
            string sw_Temp;
            int i_Comma, i_Quote1, i_Quote2, i_Extent, i_Index;
            string sz_Part1, sz_Part2, sz_Host;
            int iLoop;
            StreamReader hFile;
            string szFileName1;
            bool bCloseFiles = false;

            // The table is replaced on each load, so any row not filled from the file stays null.
            m_CustomButtonIdentities = new string[12, 2];

            if (m_TerminalSettings.m_UserButtonFile.Text != null)	//file specified
            {
                szFileName1 = m_TerminalSettings.m_UserButtonFile.Text;
                if (File.Exists(szFileName1))
                {
                    // Reading stops at end of file, at the first line with no comma after
                    // unquoting, or after 12 lines. Lines are assigned to buttons by position.
                    hFile = File.OpenText(szFileName1);
                    i_Index = 0;
                    while (true)
                    {
                        sw_Temp = hFile.ReadLine();
                        if (sw_Temp == null)
                        {
                            break;
                        }

                        // Removes each pair of quotes and replaces commas inside them with the
                        // marker "$%*", so only the separating comma remains. Example: "A,B","CS"
                        // becomes A$%*B,"CS" after the first pair and A$%*B,CS after the second. A
                        // line without a closing quote stops the scan and is split as it stands.
                        for (iLoop = 0; iLoop < sw_Temp.Length; )
                        {
                            i_Quote1 = sw_Temp.IndexOf('\"', iLoop);
                            if (i_Quote1 < 0)
                            {
                                break;
                            }

                            i_Quote2 = sw_Temp.IndexOf('\"', i_Quote1 + 1);
                            if (i_Quote2 < 0)
                            {
                                break;
                            }
                            if ((i_Quote2 > 0) && (i_Quote2 > i_Quote1))
                            {
                                i_Extent = i_Quote2 - i_Quote1;
                                sz_Host = sw_Temp.Substring(i_Quote1 + 1, i_Extent - 1);
                                sz_Host = sz_Host.Replace(",", "$%*");

                                sw_Temp = sw_Temp.Remove(i_Quote1, i_Extent + 1);
                                sw_Temp = sw_Temp.Insert(i_Quote1, sz_Host);
                            }

                            // Resumes two before the closing quote's original position. The two
                            // quotes have been removed, so this lies within or just past the
                            // unquoted field, and the next quote found is a later one.
                            iLoop = i_Quote2 - 1;
                        }

                        i_Comma = sw_Temp.IndexOf(',');
                        if (i_Comma < 0)
                        {
                            break;
                        }

                        sz_Part1 = sw_Temp.Substring(0, i_Comma);
                        sz_Part2 = sw_Temp.Substring(i_Comma + 1);

                        // The marker is turned back into commas after the split, so the example
                        // gives caption A,B and command CS.
                        sz_Part1 = sz_Part1.Replace("$%*", ",");
                        sz_Part2 = sz_Part2.Replace("$%*", ",");

                        m_CustomButtonIdentities[i_Index, 0] = sz_Part1;
                        m_CustomButtonIdentities[i_Index, 1] = sz_Part2;

                        // Set as soon as any line is stored, which suppresses the defaults below.
                        bCloseFiles = true;

                        if (m_CustomButtonIdentities[i_Index, 0] != null)
                        {
                            switch (i_Index)
                            {
                                case 0: { m_CustomButton1.Text = m_CustomButtonIdentities[0, 0]; break; }
                                case 1: { m_CustomButton2.Text = m_CustomButtonIdentities[1, 0]; break; }
                                case 2: { m_CustomButton3.Text = m_CustomButtonIdentities[2, 0]; break; }
                                case 3: { m_CustomButton4.Text = m_CustomButtonIdentities[3, 0]; break; }
                                case 4: { m_CustomButton5.Text = m_CustomButtonIdentities[4, 0]; break; }
                                case 5: { m_CustomButton6.Text = m_CustomButtonIdentities[5, 0]; break; }
                                case 6: { m_CustomButton7.Text = m_CustomButtonIdentities[6, 0]; break; }
                                case 7: { m_CustomButton8.Text = m_CustomButtonIdentities[7, 0]; break; }
                                case 8: { m_CustomButton9.Text = m_CustomButtonIdentities[8, 0]; break; }
                                case 9: { m_CustomButton10.Text = m_CustomButtonIdentities[9, 0]; break; }
                                case 10: { m_CustomButton11.Text = m_CustomButtonIdentities[10, 0]; break; }
                                case 11: { m_CustomButton12.Text = m_CustomButtonIdentities[11, 0]; break; }
                            }
                        }
                        i_Index++;
                        if (i_Index >= 12)
                        {
                            break;
                        }
                    }
                    hFile.Close();

                    if (bCloseFiles)
                        return;
                }
            }

            {
                // Defaults fill only the first four slots and leave the other eight null. This
                // block also runs when the file exists but its first line has no comma.
                m_CustomButton1.Text = "Configurable Status";
                m_CustomButtonIdentities[0, 0] = "Configurable Status";
                m_CustomButtonIdentities[0, 1] = "CS";

                m_CustomButton2.Text = "Fixed Status";
                m_CustomButtonIdentities[1, 0] = "Fixed Status";
                m_CustomButtonIdentities[1, 1] = "FS";

                m_CustomButton3.Text = "Volatile Status";
                m_CustomButtonIdentities[2, 0] = "Volatile Status";
                m_CustomButtonIdentities[2, 1] = "VS";

                m_CustomButton4.Text = "Modem Status";
                m_CustomButtonIdentities[3, 0] = "Modem Status";
                m_CustomButtonIdentities[3, 1] = "MS";
            }
        }

        #region Nano driver functions

        /// <summary>
        /// Connects to the dock if needed and returns false only when that connection attempt
        /// fails. Otherwise it shows the docking tab, reads the status once, updates the panel and
        /// returns true.
        /// </summary>
        private bool NanoRefresh()
        {
            bool res = true;

            if ( m_NanoDock.Connected != ConnectionStatus.Connected )
            {
              res = m_NanoDock.ConnectToDock();

                if ( !res )
                {   // Not connected so just return
                  return res;
                }
            }

            ShowDockingStationTab(); // make sure the tab is showing

            bool xbEnabled, xbConnected;
            bool xbCharging;

            byte byDeviceId;
            UInt16 xChargeCurrent;

            // The out parameters come back in this order: connected, enabled, charging, charge
            // current, device id.
            m_NanoDock.GetNanoStatus(out xbConnected,out xbEnabled, out xbCharging, out xChargeCurrent, out byDeviceId);

           // Both images are loaded from the images folder under the application start path on
           // every call. blue_img holds the tick and green_img the cross, so a tick means the flag
           // is true.
           var blue_img = new Bitmap(Application.StartupPath + "/" + "images/tick.bmp");
           var green_img = new Bitmap(Application.StartupPath + "/" + "images/cross.bmp");

            if (xbConnected == true)
            {
                if (xbEnabled == false)
                {
                    // A unit that is connected but not enabled is flagged as needing connection,
                    // and a connected, enabled unit clears the flag. When the unit is not
                    // connected, the flag is left as it was.
                    m_CTransponderSetup.SetPortTypeToNanoNeedsConnecting(true);
                }
                else
                {
                    m_CTransponderSetup.SetPortTypeToNanoNeedsConnecting(false);
                }

              m_NanoDockUI.picNanoConnected.Image = blue_img;
            }
            else
            {
              m_NanoDockUI.picNanoConnected.Image = green_img;
            }

            if (xbEnabled == true)
            {
              m_NanoDockUI.picNanoEnabled.Image = blue_img;
            }
            else
            {
              m_NanoDockUI.picNanoEnabled.Image = green_img;
            }


            if (xbCharging == true)
            {
                m_NanoDockUI.picNanoCharging.Image = blue_img;
            }
            else
            {
              m_NanoDockUI.picNanoCharging.Image = green_img;
            }

            UInt16 xCurrent = xChargeCurrent;
            // The current is shown as reported, with an mA suffix.
            m_NanoDockUI.lblChargeCurrent.Text = xCurrent.ToString() + " mA";


            int devicetype = byDeviceId;

            // Only the two known device ids get a name; any other byte shows UNKNOWN.
            switch (devicetype)
            {
                case (int)Device_ID.DEV_TYPE_NANO:
    		        m_NanoDockUI.lblDeviceType.Text = "NANO";
                    break;
                case (int)Device_ID.DEV_TYPE_NANO_SST:
    		        m_NanoDockUI.lblDeviceType.Text = "SST";
                    break;

                default:
    		        m_NanoDockUI.lblDeviceType.Text = "UNKNOWN";
                    break;

            }
            string MCRev = "";

            // The firmware revision string is shown exactly as returned.
            m_NanoDock.GetFirmwareVersion(out MCRev);
            {
                m_NanoDockUI.lblMCRev.Text = MCRev;
            }

            return res;
        }


        #endregion Nano driver functions
    }
