/*
 * User-control event handlers that turn timer ticks and operator actions into telegrams posted
 * through CEventMediator to the current port. UI handlers either post a command at once or store a
 * value in an m_szUnitSettings field and raise the matching m_bUpdate flag. m_TimerTick later
 * gathers all raised flags into one CS telegram and follows it with a store command. Every direct
 * send sets m_nHoldOffTick to 1, so the next tick does nothing. Replies cached in m_LastSCCommand,
 * m_LastCSCommand and m_LastFSCommand decide which prompts appear and which changes are queued at
 * all.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing;

namespace WelvoRia {
	public partial class CTransponderSetup : System.Windows.Forms.UserControl {

		/// <summary>
		/// Drives the outgoing queue, one step per tick. A send sets the hold-off to 1, so the next
		/// tick only decrements it to 0 and returns, and the tick after that resumes work.
		/// </summary>
		private void m_TimerTick(object sender, System.EventArgs e) {
			if (m_nHoldOffTick > 0) {
				--m_nHoldOffTick;
				return;
			}

			// While a reply is awaited, each tick only counts down, and none of the sending in the
			// else branch runs. The unit-state checks run once, on the tick where the count
			// reaches 0.
			if (m_nIDSReplyExpected > 0) {
				--m_nIDSReplyExpected;
				if (m_nIDSReplyExpected == 0) {
					// A local copy of the last SC reply is used for the lock check. Answering Yes
					// posts an unlock telegram built from the unit UID.
					CSCCommand ccLastSCCommand = m_LastSCCommand;
					if (ccLastSCCommand != null)
					{
						if (ccLastSCCommand.bLocked == true)
						{
							if (MessageBox.Show("The unit is locked, no settings can be changed. Would you like to unlock?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
							{
								CCommsTelegram ccUnlockTelegram = new CCommsTelegram("SC:U" + m_szUnitSettingsUID + ",LKD0");
								CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccUnlockTelegram);
								m_nHoldOffTick = 1;
							}
						}
					}

					// Both this wake-up prompt and the lock prompt above can appear on the same
					// tick. A wake-up signal of -1 skips the comparison with the configured tone.
					CSCCommand ccSCCommand = m_LastSCCommand;
					if (ccSCCommand != null) {
						int nWakeupTone = m_poSettings.Get6GSetupWakeupTone();
						if (ccSCCommand.nWakeupSignal != -1 && m_LastSCCommand.nWakeupSignal != nWakeupTone)
						{
							string szMsg = "The unit is on a different Wakeup Channel, would you like to change it to WKT" + nWakeupTone + " ?";
							if (MessageBox.Show(szMsg, "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
							{
								int value = m_poSettings.Get6GSetupWakeupTone();
								CCommsTelegram ccWakeupTelegram = new CCommsTelegram("SC:U" + m_szUnitSettingsUID + ",WKT" + value);
								CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccWakeupTelegram);
								m_nHoldOffTick = 1;
							}
						}

						// This reads m_LastCSCommand, not the SC reply checked above, and is
						// skipped while no CS reply exists. Answering No only queues DET0 for the next
						// batched CS telegram; it is not sent here.
						if (m_LastCSCommand != null && m_LastCSCommand.nDET != 0) {
							string szMsg = "The unit is not set to an automatic detection level, do you want to keep the non-standard detection level ? (may result in acoustic problems)";
							if (MessageBox.Show(szMsg, "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
							{
								m_bUpdateDET = true;
							}
						}
					}
				}
			} else {
				// The batching block at the end runs only while bTriggerNextCommand is false, and
				// this branch forces that once m_nNextRefreshTimeout has counted down to zero.
				if (m_nNextRefreshTimeout > 0) {
					--m_nNextRefreshTimeout;
				} else {
					bTriggerNextCommand = false;
				}

				// Sends FS once for each time the flag is raised, then holds off a tick.
				if (m_bDASCALBeingSent == true) {
					m_bDASCALBeingSent = false;
					CCommsTelegram ccCsCommand = new CCommsTelegram("FS");
					CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccCsCommand);
					m_nHoldOffTick = 1;
				}

				// Posts PORT once without setting the hold-off, so later sends on this same tick
				// still go out.
				if (m_bSendPort == true) {
					CCommsTelegram ccPortTelegram = new CCommsTelegram("PORT");
					CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccPortTelegram);
					m_bSendPort = false;
				}

                if (m_bUpdateReleaseCounter == true)
                {
                    // Interval is in milliseconds and the division is integer, so an Interval of
                    // 1000 lowers the countdown by 1 per tick. The label is hidden and the
                    // Open/Close button disabled only when the count lands exactly on 0.
                    int nTimerSeconds = m_Timer.Interval / 1000;
                    m_nReleaseCountDown -= nTimerSeconds;
                    m_ReleaseTimer.Text = m_nReleaseCountDown.ToString();
                    if (m_nReleaseCountDown == 0)
                    {
                        m_bUpdateReleaseCounter = false;
                        m_ReleaseTimer.Visible = false;
                        m_ReleaseOpenClose.Enabled = false;
                    }
                }

                if(m_bSendReleaseCommand == true)
                {
                    CCommsTelegram ccTelegram = new CCommsTelegram("REL:U" + m_szUnitSettingsUID);
                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccTelegram);
                    m_nHoldOffTick = 1;
                    m_bSendReleaseCommand = false;
                }

                if (bTriggerNextCommand == false) {
					// For the nano family without FPGA, a pending AT change is forced to "14".
					// With FPGA, a pending AT change is dropped. Other unit types keep the queued
					// AT unchanged. This runs before the pending-flag test below, so a dropped AT
					// no longer counts as pending.
					if (m_bUpdateAT == true) {
						switch (m_eUnitType) {
							case EUnitType.EUT_nano:
							case EUnitType.EUT_nanoPlus:
							case EUnitType.EUT_nanoDC:
							case EUnitType.EUT_nanoPlusBasic:
								if (m_bNanoWithFPGA == false) {
									m_szUnitSettingsAT = "14";
								} else {
									m_bUpdateAT = false;
								}
								break;
							default:
								break;
						}
					}

					// When no setting is pending, a store command takes priority over a sensor
					// retry, and at most one of the two is sent per tick.
					if (m_bUpdateTAT == false &&
						m_bUpdateRXW == false &&
						m_bUpdateCIS == false &&
						m_bUpdateNPL == false &&
						m_bUpdateSPL == false &&
						m_bUpdateTPL == false &&
						m_bUpdateBLK == false &&
						m_bUpdateLG == false &&
						m_bUpdateAT == false &&
						m_bUpdateEU == false &&
						m_bUpdateEC == false &&
						m_bUpdateRSP == false &&
						m_bUpdatePPR == false &&
                        m_bUpdateDET == false)
					{
						if (m_bStoreToUnit == true) {
							// m_bStoreToUnit is raised after each batched CS telegram, so the
							// store follows on the first eligible tick that finds nothing left to
							// batch.
							CCommsTelegram ccTelegram = new CCommsTelegram("SC:U" + m_szUnitSettingsUID + ",STR;CS");
							CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccTelegram);
							m_nHoldOffTick = 1;
							m_bStoreToUnit = false;
						} else if (m_bRetrySensorMeasurement == true) {
							CCommsTelegram ccTelegram = new CCommsTelegram("SENS");
							CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccTelegram);
							m_nHoldOffTick = 1;
							m_bRetrySensorMeasurement = false;
						}
					} else {
						// Every flag in the condition above is appended here with a trailing comma
						// and then cleared. A value changed several times between ticks is
						// therefore sent once, with its latest string.
						string szTelegramToSend = "CS:";
                        if (m_bUpdateDET == true)
                        {
                            szTelegramToSend += "DET0,";
                            m_bUpdateDET = false;
                        }
                        if (m_bUpdateTAT == true)
						{
							szTelegramToSend += "TAT" + m_szUnitSettingsTAT + ",";
							m_bUpdateTAT = false;
						}
						if (m_bUpdateEU == true)
						{
							szTelegramToSend = szTelegramToSend + "EU" + m_szUnitSettingsEU + ",";
							m_bUpdateEU = false;
						}
						if (m_bUpdateEC == true)
						{
							szTelegramToSend = szTelegramToSend + "EC" + m_szUnitSettingsEC + ",";
							m_bUpdateEC = false;
						}
						if (m_bUpdateRSP == true)
						{
							szTelegramToSend = szTelegramToSend + "RSP" + m_szUnitSettingsRSP + ",";
							m_bUpdateRSP = false;
						}
						if (m_bUpdateAT == true)
						{
							szTelegramToSend = szTelegramToSend + "AT" + m_szUnitSettingsAT + ",";
							m_bUpdateAT = false;
						}
						if (m_bUpdateRXW == true)
						{
							szTelegramToSend += "RXW" + m_szUnitSettingsRXW + ",";
							m_bUpdateRXW = false;
						}
						if (m_bUpdateCIS == true)
						{
							szTelegramToSend += "CIS" + m_szUnitSettingsCIS + ",";
							m_bUpdateCIS = false;
						}
						if (m_bUpdateNPL == true)
						{
							szTelegramToSend += "NPL" + m_szUnitSettingsNPL + ",";
							m_bUpdateNPL = false;
						}
						if (m_bUpdateSPL == true)
						{
							szTelegramToSend += "SPL" + m_szUnitSettingsSPL + ",";
							m_bUpdateSPL = false;
						}
						if (m_bUpdateTPL == true)
						{
							szTelegramToSend += "TPL" + m_szUnitSettingsTPL + ",";
                            m_bUpdateTPL = false;
						}
						if (m_bUpdateBLK == true)
						{
							szTelegramToSend += "BLK" + m_szUnitSettingsBLK + ",";
							m_bUpdateBLK = false;
						}
						if (m_bUpdateLG == true)
						{
							szTelegramToSend += "LG" + m_szUnitSettingsLG + ",";
                            m_bUpdateLG = false;
						}
						if (m_bUpdatePPR == true)
						{
							szTelegramToSend += "PPR" + m_szUnitSettingsPPR + ",";
							m_bUpdatePPR = false;
						}

						// This branch is only reached with at least one flag raised, so a trailing
						// comma always exists. For example, with DET and a TAT of "80" pending,
						// "CS:DET0,TAT80," becomes "CS:DET0,TAT80".
						szTelegramToSend = szTelegramToSend.Remove(szTelegramToSend.Length - 1);

						CCommsTelegram ccCsTelegram = new CCommsTelegram(szTelegramToSend);
						CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccCsTelegram);
						m_nHoldOffTick = 1;
						// Marks that a store must follow this batch once nothing else is pending.
						m_bStoreToUnit = true;
					}
				}
			}
		}

		/// <summary>
		/// For a release whose last FS reply wants a screw, asks the operator for the direction and
		/// writes it on the Open/Close button, which m_ReleaseOpenCloseClick reads later. The ARM
		/// command is posted whether or not an FS reply exists.
		/// </summary>
		private void m_ReleaseArmClick(object sender, System.EventArgs e)
		{
			if (m_LastFSCommand != null)
			{
				if (m_LastFSCommand.bReleaseWantsAScrew == true)
				{
					CGenericMessageBox msg = new CGenericMessageBox("Screw release - Select operation?", "Open", "Close", this);
					// Option 1 maps to "OPEN"; any other choice, including closing the box, maps
					// to "CLOSE".
					if (msg.ChosenOption == 1)
					{
						m_ReleaseOpenClose.Text = "OPEN";
					}
					else
					{
						m_ReleaseOpenClose.Text = "CLOSE";
					}
				}
			}

			CCommsTelegram ccTelegram = new CCommsTelegram("REL:U" + m_szUnitSettingsUID + ",ARM");
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccTelegram);
			m_nHoldOffTick = 1;
		}

		/// <summary>
		/// Sends the button text as the release command. For a screw release, CLOSE becomes FCLOSE
		/// and OPEN becomes FOPEN, giving for example "REL:U&lt;uid&gt;,FOPEN". Any other text is
		/// sent unchanged.
		/// </summary>
		private void m_ReleaseOpenCloseClick(object sender, System.EventArgs e)
		{
			string szCommand = m_ReleaseOpenClose.Text;
			if (m_ReleaseOpenClose.Text == "CLOSE")
			{
				if (m_LastFSCommand != null)
				{
					if (m_LastFSCommand.bReleaseWantsAScrew == true)
					{
						szCommand = "FCLOSE";
					}
				}
			}
			if (m_ReleaseOpenClose.Text == "OPEN")
			{
				if (m_LastFSCommand != null)
				{
					if (m_LastFSCommand.bReleaseWantsAScrew == true)
					{
						szCommand = "FOPEN";
					}
				}
			}
			CCommsTelegram ccTelegram = new CCommsTelegram("REL:U" + m_szUnitSettingsUID + "," + szCommand);
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccTelegram);
			m_nHoldOffTick = 1;

			// Records that a release test was performed; this handler never clears the flag.
			m_bReleaseTestDone = true;
		}

		/// <summary>
		/// USBL Positioning and Modem show only the vertical bar, and LBL Positioning shows both
		/// bars. Any other scenario text leaves the picture and visibility as they were. The images
		/// load from an images folder under the application startup path.
		/// </summary>
		private void m_ScenarioTypeChange(object sender, System.EventArgs e)
		{
			if (m_ScenarioType.Text == "USBL Positioning" || m_ScenarioType.Text == "Modem")
			{
				m_ScenarioPicture.Image = System.Drawing.Image.FromFile(System.Windows.Forms.Application.StartupPath + "/" + "images/USBL.jpg");
				m_TrackBarHorizontal.Visible = false;
				m_TrackBarVertical.Visible = true;
				m_VerticalTrackBarLabel.Visible = true;
				m_HorizontalTrackBarLabel.Visible = false;
				m_PowerGainNoteGroupBox.Visible = false;
			}
			else if (m_ScenarioType.Text == "LBL Positioning")
			{
				m_ScenarioPicture.Image = System.Drawing.Image.FromFile(System.Windows.Forms.Application.StartupPath + "/" + "images/LBL.jpg");
				m_TrackBarHorizontal.Visible = true;
				m_TrackBarVertical.Visible = true;
				m_VerticalTrackBarLabel.Visible = true;
				m_HorizontalTrackBarLabel.Visible = true;
			}
		}

		/// <summary>
		/// The AD command is posted immediately. The TAT and CIS values that go with it are only
		/// queued, and reach the unit in the next batched CS telegram from m_TimerTick.
		/// </summary>
		private void m_AddressSetClick(object sender, System.EventArgs e)
		{
			CAddressSelector ccAddreserSelectDlg;
			string szTAT;
			string szAcousticAddress;
			string szCISValue;
			bool bSelectionValid;

			CCSCommand ccCsCommand = m_LastCSCommand;
			int nPPR = 0;
			int nAcousticAddr = 0;

			// Without a CS reply, the dialog starts from PPR 0 and address 0. A text field that
			// fails to parse also leaves the address at 0.
			if (ccCsCommand != null)
			{
				nPPR = ccCsCommand.nPPR;
				Int32.TryParse(m_AcousticAddress.Text, out nAcousticAddr);
			}

			// nanoDC, nanoPlusBasic and nano_nXPdr pass false for the dialog's b6000 argument, and
			// every other unit type passes true. The same mapping is repeated in the HPR and
			// range-address handlers.
			bool b6000 = false;
			switch (m_eUnitType) {
				case EUnitType.EUT_nanoDC:
				case EUnitType.EUT_nanoPlusBasic:
					break;
				case EUnitType.EUT_nano_nXPdr:
					b6000 = false;
					break;
				default:
					b6000 = true;
					break;
			}

			ccAddreserSelectDlg = new CAddressSelector(false, false, m_bLMF, nPPR, nAcousticAddr, b6000, true, true);
			ccAddreserSelectDlg.ShowDialog(this);

			// An empty selection means the dialog was left without choosing, and then nothing is
			// sent.
			if (ccAddreserSelectDlg.SelectedAddress != "")
			{
				szAcousticAddress = ccAddreserSelectDlg.SelectedAddress;
				szTAT = "";
				szCISValue = "0";
				bSelectionValid = true;

				// The leading letter picks the CIS value: 6 for A and X, 7 for B and Y, 8 for C
				// and Z. A digit 1, 2 or 3 then replaces the address with a fixed one and sets
				// TAT, and the digits are tested in that order. For example, "B2" sends AD1403 and
				// queues TAT 120 and CIS 7.
				if (ccAddreserSelectDlg.SelectedAddress.StartsWith("A"))
				{
					szCISValue = "6";
					if (ccAddreserSelectDlg.SelectedAddress.Contains("1"))
					{
						szAcousticAddress = "1501";
						szTAT = "80";
					}
					else if (ccAddreserSelectDlg.SelectedAddress.Contains("2"))
					{
						szAcousticAddress = "1503";
						szTAT = "120";
					}
					else if (ccAddreserSelectDlg.SelectedAddress.Contains("3"))
					{
						szAcousticAddress = "1505";
						szTAT = "160";
					}
				}
				else if (ccAddreserSelectDlg.SelectedAddress.StartsWith("B"))
				{
					szCISValue = "7";
					if (ccAddreserSelectDlg.SelectedAddress.Contains("1"))
					{
						szAcousticAddress = "1401";
						szTAT = "80";
					}
					else if (ccAddreserSelectDlg.SelectedAddress.Contains("2"))
					{
						szAcousticAddress = "1403";
						szTAT = "120";
					}
					else if (ccAddreserSelectDlg.SelectedAddress.Contains("3"))
					{
						szAcousticAddress = "1405";
						szTAT = "160";
					}
				}
				else if (ccAddreserSelectDlg.SelectedAddress.StartsWith("C"))
				{
					szCISValue = "8";
					if (ccAddreserSelectDlg.SelectedAddress.Contains("1"))
					{
						szAcousticAddress = "1301";
						szTAT = "80";
					}
					else if (ccAddreserSelectDlg.SelectedAddress.Contains("2"))
					{
						szAcousticAddress = "1303";
						szTAT = "120";
					}
					else if (ccAddreserSelectDlg.SelectedAddress.Contains("3"))
					{
						szAcousticAddress = "1305";
						szTAT = "160";
					}
				}
				else if (ccAddreserSelectDlg.SelectedAddress.StartsWith("X"))
				{
					szCISValue = "6";
					if (ccAddreserSelectDlg.SelectedAddress.Contains("1"))
					{
						szAcousticAddress = "2702";
						szTAT = "160";
					}
					else if (ccAddreserSelectDlg.SelectedAddress.Contains("2"))
					{
						szAcousticAddress = "2705";
						szTAT = "240";
					}
					else if (ccAddreserSelectDlg.SelectedAddress.Contains("3"))
					{
						szAcousticAddress = "2708";
						szTAT = "320";
					}
				}
				else if (ccAddreserSelectDlg.SelectedAddress.StartsWith("Y"))
				{
					szCISValue = "7";
					if (ccAddreserSelectDlg.SelectedAddress.Contains("1"))
					{
						szAcousticAddress = "2802";
						szTAT = "160";
					}
					else if (ccAddreserSelectDlg.SelectedAddress.Contains("2"))
					{
						szAcousticAddress = "2805";
						szTAT = "240";
					}
					else if (ccAddreserSelectDlg.SelectedAddress.Contains("3"))
					{
						szAcousticAddress = "2808";
						szTAT = "320";
					}
				}
				else if (ccAddreserSelectDlg.SelectedAddress.StartsWith("Z"))
				{
					szCISValue = "8";
					if (ccAddreserSelectDlg.SelectedAddress.Contains("1"))
					{
						szAcousticAddress = "2902";
						szTAT = "160";
					}
					else if (ccAddreserSelectDlg.SelectedAddress.Contains("2"))
					{
						szAcousticAddress = "2905";
						szTAT = "240";
					}
					else if (ccAddreserSelectDlg.SelectedAddress.Contains("3"))
					{
						szAcousticAddress = "2908";
						szTAT = "320";
					}
				}
				else
				{
					// With an unrecognised prefix, the selected text is still sent as the address,
					// but TAT and CIS are not queued.
					bSelectionValid = false;
				}

				string szTelegramToSend = "SC:U" + m_szUnitSettingsUID + ",AD" + szAcousticAddress;
				if (bSelectionValid == true)
				{
					m_szUnitSettingsTAT = szTAT;
					m_szUnitSettingsCIS = szCISValue;
					m_bUpdateTAT = true;
					m_bUpdateCIS = true;
				}

				CCommsTelegram ccTelegram = new CCommsTelegram(szTelegramToSend);
				CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccTelegram);
				m_nHoldOffTick = 1;
			}
		}

		/// <summary>
		/// The guard stops re-entry while this handler itself assigns a trackbar value below.
		/// </summary>
		private void m_TrackBarChanged(object sender, System.EventArgs e)
		{
			if (m_bTrackBarChangeInProgress)
			{
				return;
			}
			m_bTrackBarChangeInProgress = true;

			Color objFontColour;
			string szLabel;

			// The vertical bar is inverted: range index = 11 − Value, so a Value of 11 gives index
			// 0. In USBL and Modem mode the horizontal bar is moved to match, and the baseline
			// copies the range.
			if (m_ScenarioType.Text == "USBL Positioning" || m_ScenarioType.Text == "Modem")
			{
				//Horizontal value shoudl be the same as the Verticial_
				m_VeritalRange = IndexToRange(11 - m_TrackBarVertical.Value);
				m_TrackBarHorizontal.Value = 11 - m_TrackBarVertical.Value;
				m_HorizontalRange = m_VeritalRange;
			}
			else if (m_ScenarioType.Text == "LBL Positioning")
			{
				m_HorizontalRange = IndexToRange(m_TrackBarHorizontal.Value);
				m_VeritalRange = IndexToRange(11 - m_TrackBarVertical.Value);
			}

			// The note follows the return value, while the label colours below follow the
			// m_bBeyondExpectedRange and m_bBeyondExpectedBaseline fields. For any other scenario
			// text, both ranges keep their previous values.
			if (IsBeyondExpectedRange(m_VeritalRange, m_HorizontalRange) == true)
			{
				m_AboveExpectedRangeNote.Visible = true;
			}
			else
			{
				m_AboveExpectedRangeNote.Visible = false;
			}

			// A range of 0 shows the in-air label and leaves the label colour unchanged.
			if (m_VeritalRange == 0)
			{
				m_VerticalTrackBarLabel.Text = "In Air Testing";
			}
			else
			{
				szLabel = "Range = " + m_VeritalRange + "m";
				m_VerticalTrackBarLabel.Text = szLabel;

				if (m_bBeyondExpectedRange == true)
				{
					objFontColour = Color.Red;
					m_VerticalTrackBarLabel.ForeColor = objFontColour;
				}
				else
				{
					objFontColour = Color.Black;
					m_VerticalTrackBarLabel.ForeColor = objFontColour;
				}
			}

			if (m_HorizontalRange == 0)
			{
				m_HorizontalTrackBarLabel.Text = "In Air Testing";
			}
			else
			{
				szLabel = "Baseline = " + m_HorizontalRange + "m";
				m_HorizontalTrackBarLabel.Text = szLabel;

				if (m_bBeyondExpectedBaseline == true)
				{
					objFontColour = Color.Red;
					m_HorizontalTrackBarLabel.ForeColor = objFontColour;
				}
				else
				{
					objFontColour = Color.Black;
					m_HorizontalTrackBarLabel.ForeColor = objFontColour;
				}
			}
			m_bTrackBarChangeInProgress = false;
		}

		/// <summary>
		/// Marks the wheel event as handled so the control ignores the wheel. The cast needs e to
		/// actually be HandledMouseEventArgs.
		/// </summary>
		private void DummyMouseWheelHandler(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			((System.Windows.Forms.HandledMouseEventArgs)e).Handled = true;
		}

		/// <summary>
		/// Delegates entirely to ResetTransponderDetails.
		/// </summary>
		private void m_RefreshClick(object sender, System.EventArgs e)
		{
			ResetTransponderDetails();
		}

		/// <summary>
		/// Unlike address setting, this dialog starts with PPR and address 0 and a first argument
		/// of true. The chosen text is shown as is, but every "B" character is removed before
		/// sending the HPR command immediately.
		/// </summary>
		private void m_SetHPRClick(object sender, System.EventArgs e)
		{
			CAddressSelector ccAddreserSelectDlg;

			bool b6000 = false;
			switch (m_eUnitType) {
				case EUnitType.EUT_nanoDC:
				case EUnitType.EUT_nanoPlusBasic:
					break;
				case EUnitType.EUT_nano_nXPdr:
					b6000 = false;
					break;
				default:
					b6000 = true;
					break;
			}

			ccAddreserSelectDlg = new CAddressSelector(true, false, m_bLMF, 0, 0, b6000, true, true);
			ccAddreserSelectDlg.ShowDialog(this);

			if (ccAddreserSelectDlg.SelectedAddress != "")
			{
				m_HPRAddress.Text = ccAddreserSelectDlg.SelectedAddress;
				string szAcousticAddress = ccAddreserSelectDlg.SelectedAddress.Replace("B", "");
				CCommsTelegram ccTelegram = new CCommsTelegram("SC:U" + m_szUnitSettingsUID + ",HPR" + szAcousticAddress);
				CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccTelegram);
				m_nHoldOffTick = 1;
			}
		}

		/// <summary>
		/// Acts only when a CS reply exists and the checkbox differs from its EU bit. EU is queued
		/// in both directions.
		/// </summary>
		private void m_EnableHPRChanged(object sender, System.EventArgs e)
		{
			if (m_LastCSCommand != null)
			{
				if (m_LastCSCommand.bEU != m_EnableHPR.Checked)
				{
					// Enabling also ticks and enables Always ON, and queues AT 14 unless the reply
					// already reports 14.
					if (m_EnableHPR.Checked == true)
					{
						m_AlwaysON.Enabled = true;
						m_szUnitSettingsEU = "1";
						m_AlwaysON.Checked = true;
						if (m_LastCSCommand.nAT != 14)
						{
							m_szUnitSettingsAT = "14";
							m_bUpdateAT = true;
						}
					}
					else
					{
						// Disabling clears Always ON for every unit type. Only types outside the
						// nano family also restore AT to the configured value.
						switch (m_eUnitType) {
							case EUnitType.EUT_nano:
							case EUnitType.EUT_nanoPlus:
							case EUnitType.EUT_nanoDC:
							case EUnitType.EUT_nanoPlusBasic:
							case EUnitType.EUT_nano_nXPdr:
								m_AlwaysON.Checked = false;
								m_AlwaysON.Enabled = false;
								m_szUnitSettingsEU = "0";
								break;
							default:
								m_AlwaysON.Checked = false;
								m_AlwaysON.Enabled = false;
								m_szUnitSettingsEU = "0";
								int nAT = m_poSettings.Get6GSetupATValue();
								m_szUnitSettingsAT = nAT.ToString();
								m_bUpdateAT = true;
								break;
						}
					}
					m_bUpdateEU = true;
				}
			}
		}

		/// <summary>
		/// Checked requests AT 14, and unchecked requests the configured AT value. With no CS reply
		/// the change is always queued; otherwise it is queued only when the reply's AT differs.
		/// </summary>
		private void m_AlwaysONChanged(object sender, System.EventArgs e)
		{
			if (m_AlwaysON.Checked == true)
			{
				if (m_LastCSCommand == null || m_LastCSCommand.nAT != 14)
				{
					m_szUnitSettingsAT = "14";
					m_bUpdateAT = true;
				}
			}
			else
			{
				if (m_LastCSCommand == null || m_LastCSCommand.nAT != m_poSettings.Get6GSetupATValue())
				{
					int nAT = m_poSettings.Get6GSetupATValue();
					m_szUnitSettingsAT = nAT.ToString();
					m_bUpdateAT = true;
				}
			}
		}

		/// <summary>
		/// Queues the responder bit as "1" or "0" when there is no CS reply or the reply differs
		/// from the checkbox.
		/// </summary>
		private void m_ResponderEnabledChanged(object sender, System.EventArgs e)
		{
			if (m_LastCSCommand == null || m_LastCSCommand.bRSP != m_ResponderEnabled.Checked)
			{
				if (m_ResponderEnabled.Checked == true)
				{
					m_szUnitSettingsRSP = "1";
					m_bUpdateRSP = true;
				}
				else
				{
					m_szUnitSettingsRSP = "0";
					m_bUpdateRSP = true;
				}
			}
		}

		/// <summary>
		/// Same rule as the responder handler, applied to the EC bit.
		/// </summary>
		private void m_CommonInterrogateEnabledChanged(object sender, System.EventArgs e)
		{
			if (m_LastCSCommand == null || m_LastCSCommand.bEC != m_CommonInterrogateEnabled.Checked)
			{
				if (m_CommonInterrogateEnabled.Checked == true)
				{
					m_szUnitSettingsEC = "1";
					m_bUpdateEC = true;
				}
				else
				{
					m_szUnitSettingsEC = "0";
					m_bUpdateEC = true;
				}
			}
		}

		/// <summary>
		/// The value is whatever remains after removing each "CIS00", "CIS16" and "CIS48"
		/// substring. For example, "CIS0012" leaves "12". Only the last assignment to
		/// m_szUnitSettingsCIS counts, and it is kept even when no update is queued.
		/// </summary>
		private void m_CommonInterrogateChannelChanged(object sender, System.EventArgs e)
		{
			string szCIS = m_CommonInterrogateChannel.Text;
			m_szUnitSettingsCIS = szCIS;

			string szCISReplaceCIS00 = szCIS.Replace("CIS00", "");
			m_szUnitSettingsCIS = szCISReplaceCIS00;

			string szCISReplacedValue = szCISReplaceCIS00.Replace("CIS16", "");
			m_szUnitSettingsCIS = szCISReplacedValue;

			szCISReplacedValue = szCISReplacedValue.Replace("CIS48", "");
			m_szUnitSettingsCIS = szCISReplacedValue;

			int nCISValue;
			// A remainder that fails to parse compares as 0 against the reply's nCIS.
			Int32.TryParse(szCISReplacedValue, out nCISValue);

			CCSCommand ccCSCommand = m_LastCSCommand;

			if (ccCSCommand == null || nCISValue != ccCSCommand.nCIS)
			{
				m_bUpdateCIS = true;
			}
		}

		/// <summary>
		/// Posts the range test to the address in the text field, as "MR:&lt;address&gt;;W1", and
		/// shows an orange "Active" state. This handler only raises m_bRangeTestActive and never
		/// clears it.
		/// </summary>
		private void m_PerformRangeTestClick(object sender, System.EventArgs e)
		{
			CCommsTelegram ccRangeTestTelegram = new CCommsTelegram("MR:" + m_RangeAddress.Text + ";W1");
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ccRangeTestTelegram);

			m_nHoldOffTick = 1;
			m_bRangeTestActive = true;

			m_RangeTestPassFail.Text = "Active";
			m_RangeTestPassFail.Visible = true;
			Color activeColour = Color.Orange;
			m_RangeTestPassFail.ForeColor = activeColour;
		}

		/// <summary>
		/// The dialog is preset with address 2010. The choice is only stored in the text field that
		/// m_PerformRangeTestClick reads, and nothing is sent here.
		/// </summary>
		private void m_SetRangeAddressClick(object sender, System.EventArgs e)
		{
			CAddressSelector ccAddreserSelectDlg;

			bool b6000 = false;
			switch (m_eUnitType) {
				case EUnitType.EUT_nanoDC:
				case EUnitType.EUT_nanoPlusBasic:
					break;
				case EUnitType.EUT_nano_nXPdr:
					b6000 = false;
					break;
				default:
					b6000 = true;
					break;
			}

			ccAddreserSelectDlg = new CAddressSelector(false, false, m_bLMF, 0, 2010, b6000, true, true);
			ccAddreserSelectDlg.ShowDialog(this);

			if (ccAddreserSelectDlg.SelectedAddress != "")
			{
				m_RangeAddress.Text = ccAddreserSelectDlg.SelectedAddress;
			}
		}

	}
}
