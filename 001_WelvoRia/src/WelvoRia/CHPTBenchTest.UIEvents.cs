/*
 * Drives the bench and tank test screens of this form from user input and timers. A typed serial
 * number is matched, looked up in the database for its drawing number, and mapped to a test
 * procedure name. That procedure's local threshold table is then loaded into m_LocalResultsHolder,
 * and identification telegrams go out through the event mediator. Switching the outer tab swaps
 * which telegram handler is subscribed to the mediator. Switching the inner tank-test tab posts
 * setup telegrams, reads thresholds and starts or stops the matching timer, whose ticks keep
 * posting commands. m_szDrawingNo, m_TPText and Module1.ni are shared state that later handlers
 * rely on, so the serial number must be identified before the tab and timer handlers make sense.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Mpdb.Client;
using System.IO.Ports;
using DataTable = System.Data.DataTable;
using Button = System.Windows.Forms.Button;
using MessageBox = System.Windows.Forms.MessageBox;
using Mpdb;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace WelvoRia
{
    public partial class CHPTBenchTest : Form
    {
        /// <summary>
        /// Runs on every edit of the serial box, so partial input goes through it too. The pattern
        /// is not anchored and its groups are greedy: "12345-01" gives SerialNo "12345" and
        /// subserial "01", while "12-34-5" gives SerialNo "12-34" and subserial "5", because the
        /// first group takes everything up to the last hyphen that is followed by a digit.
        /// </summary>
        private void m_SerialNumberTextChanged(object sender, EventArgs e)
        {
            // Stays null unless a test procedure UID is found further down.
            DataTable dt = null;

            // Regex pattern for valid input serial number
            Regex regex = new Regex(@"(?<SerialNo>\d.*)-(?<subserial>\d.*)",
              RegexOptions.Compiled | RegexOptions.CultureInvariant);

            if (regex.IsMatch(m_SerialNumber.Text) == true)
            {
                // The full text, hyphen included, is kept; m_SavePDFClick later uses it in the
                // report file name.
                m_szSerialNo = m_SerialNumber.Text;

                // Get S/n no.

                var match = regex.Match(m_SerialNumber.Text);

                // When there is no database connection, FindAssembly is skipped and m_szDrawingNo
                // keeps whatever value it held before this call.
                if (m_MPDB?.IsConnectedToDataBase() == true)
                {
                    m_MPDB.FindAssembly(m_SerialNumber.Text, out m_szDrawingNo);
                }

                // An empty drawing number ends identification here: no procedure lookup, no
                // telegram and no call to PopulateTankTest or UnitIdentified.
                if (m_szDrawingNo == "")
                {
                    m_DrawingNo.Text = "Unknown";
                }
                else
                {
                    // Matching uses Contains, so a listed number anywhere in the drawing string
                    // selects this group. 8084 only counts here in its "8084-000" form.
                    if (m_szDrawingNo.Contains("8142") || m_szDrawingNo.Contains("8212") ||
                        m_szDrawingNo.Contains("8221") ||
                        m_szDrawingNo.Contains("8091")
                        || m_szDrawingNo.Contains("8130") || m_szDrawingNo.Contains("8183") ||
                        m_szDrawingNo.Contains("8084-000")
                        || m_szDrawingNo.Contains("8191") || m_szDrawingNo.Contains("8285") ||
                        m_szDrawingNo.Contains("8090")
                        || m_szDrawingNo.Contains("8021") || m_szDrawingNo.Contains("8182") ||
                        m_szDrawingNo.Contains("8263"))
                    {
                        // Within the group, only 8084 drawings show the m_NavLodestar control and
                        // relabel the port 2 button. Every other drawing hides the control and
                        // restores the label, so switching units resets both.
                        if (m_szDrawingNo.Contains("8084"))
                        {
                            m_NavLodestar.Visible = true;
                            m_BTTestPort2.Text = "Test Comms";
                        }
                        else
                        {
                            m_NavLodestar.Visible = false;
                            m_BTTestPort2.Text = "Test Port 2";
                        }

                        // 8212 and 8221 units get a PORT telegram on the current port before the
                        // serial telegram further down is posted.
                        if (m_szDrawingNo.Contains("8212") || m_szDrawingNo.Contains("8221"))
                        {
                            CCommsTelegram telegram = new CCommsTelegram("PORT:P1;BR115200;CF0");
                            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT,
                                telegram);
                        }

                        // The drawing label is only updated in this group and in the 8243/8317
                        // branch. For 8177 and unrecognised drawings it keeps its earlier text.
                        m_DrawingNo.Text = m_szDrawingNo;

                        // The bench tab being visible picks a BT procedure; otherwise a TT (tank)
                        // procedure is chosen below. For 8263 the nominal and maximum current
                        // inputs are disabled and label23 shows "24V"; all other drawings
                        // re-enable them and show "20V".
                        if (m_TabBench.Visible)
                        {
                            if (m_szDrawingNo.Contains("8263"))
                            {
                                m_TPText.Text = "BT-8263-000-01";
                                label23.Text = "24V";
                                m_CurrentNom.Enabled = false;
                                m_CurrentMax.Enabled = false;
                            }
                            else
                            {
                                m_TPText.Text = "BT-8142-000-01";
                                label23.Text = "20V";
                                m_CurrentNom.Enabled = true;
                                m_CurrentMax.Enabled = true;
                            }
                        }
                        else
                        {
                            // Order matters here. 8212-000 and 8221-000 are tested first and force
                            // revision B. Any other drawing outside 8183-000 and 8084-000-04X6
                            // takes the 8142 procedure, with the revision copied from m_Revision.
                            // The final else is reached only by those two excluded drawings.
                            if (m_szDrawingNo.Contains("8212-000"))
                            {
                                m_cRevsion = "B";
                                m_TPText.Text = "TT-8212-000-01-B";
                            }
                            else if (m_szDrawingNo.Contains("8221-000"))
                            {
                                m_cRevsion = "B";
                                m_TPText.Text = "TT-8221-000-01-B";
                            }
                            else if (!m_szDrawingNo.Contains("8183-000") && !m_szDrawingNo.Contains("8084-000-04X6"))
                            {
                                // Only the exact text "B" selects revision B; anything else,
                                // including empty or lower-case "b", falls back to A.
                                if (m_Revision.Text == "B")
                                {
                                    m_cRevsion = "B";
                                    m_TPText.Text = "TT-8142-000-01-B";
                                }
                                else
                                {
                                    m_cRevsion = "A";
                                    m_TPText.Text = "TT-8142-000-01";
                                }
                            }
                            else
                            {
                                m_cRevsion = "A";
                                m_TPText.Text = "TT-8183-000-01";
                            }
                        }
                    }
                    else if (m_szDrawingNo.Contains("8177-000"))
                    {
                        // Neither this branch nor the 8243/8317 one sets m_cRevsion, so it keeps
                        // the previous unit's value.
                        m_TPText.Text = "TT-8177-000-01";
                    }
                    else if (m_szDrawingNo.Contains("8243-000") || m_szDrawingNo.Contains("8317-000"))
                    {
                        m_DrawingNo.Text = m_szDrawingNo;
                        m_TPText.Text = "TT-8243-000-01";
                    }
                    else
                    {
                        // "Unknown" is not a stop: it is read back below and passed on as the
                        // procedure name like any other.
                        m_TPText.Text = "Unknown";
                    }


                    // The procedure name is taken from the text box, so whatever any branch above
                    // wrote there becomes m_szTestProcedureNo.
                    string szTP = m_TPText.Text;
                    m_szTestProcedureNo = szTP;

                    // If the UID lookup fails, m_LocalResultsHolder keeps the previous unit's
                    // table. It is only cleared to null when the UID is found but its results
                    // table cannot be read.
                    if (m_MPDB != null && m_MPDB.GetTestProcUidOfLatestTestProcedure(szTP, out int testProcUID))
                    {
                        dt = new DataTable();

                        if (!m_MPDB.GetLocalResultsDataTable(testProcUID, out dt))
                        {
                            m_LocalResultsHolder = null;
                        }
                        else
                        {
                            m_LocalResultsHolder = dt;
                        }
                    }


                    m_szUser = m_User.Text;
                    // With "12345-01" the telegram text is "US:SN12345,-01": the hyphen is put
                    // back after a comma between the two captured groups.
                    CCommsTelegram telegram2 = new CCommsTelegram("US:SN" + match.Groups["SerialNo"].Value + ",-" +
                                                                  match.Groups["subserial"].Value);
                    CEventMediator.GetInstance()
                        .PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram2);
                    // Runs only after the procedure table and user have been refreshed above, so
                    // both calls see the new unit's state.
                    PopulateTankTest();
                    UnitIdentified();
                }
            }
            else
            {
                // A non-matching entry only changes the label. m_szDrawingNo is not cleared, so
                // the tab and timer handlers still act on the last identified unit.
                m_DrawingNo.Text = "Unknown";
            }
        }

        private void m_GetSerialNumberClick(object sender, EventArgs e)
        {
            // Posts a bare "US" telegram on the current port; this handler sets no fields.
            CCommsTelegram telegram = new CCommsTelegram("US");
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
        }

        private void m_SavePDFClick(object sender, EventArgs e)
        {
            // mb_ReadyToSave is compared against this constant true, so the dialog only opens when
            // that flag is true.
            bool bT = true;

            // Determine if there is any results to actually save

            if (mb_ReadyToSave == bT)
            {
                var folderBrowserDialog = new FolderBrowserDialog();
                if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // A trailing separator is added so the file name goes inside the chosen folder
                    // and is not appended to its name.
                    string szPath = folderBrowserDialog.SelectedPath + System.IO.Path.DirectorySeparatorChar;
                    // No extension is added here. For a chosen folder C:\Reports and serial
                    // "12345-01", the name passed on is C:\Reports\BenchTest12345-01.
                    String szFileName = szPath + "BenchTest" + m_szSerialNo;
                    SavePDFReport(szFileName);
                }
            }
            else
            {
                MessageBox.Show("You can only save report once full test done on unit");
            }
        }

        private void m_UserTextChanged(object sender, EventArgs e)
        {
            // Only a length of exactly three unlocks serial entry. Text of any other length leaves
            // both controls as they were, and nothing here disables them again.
            if (m_User.Text.Length == 3)
            {
                m_szUser = m_User.Text;
                m_SerialNumber.Enabled = true;
                m_GetSerialNumber.Enabled = true;
            }
        }

        private void ClosingDown(object sender, FormClosingEventArgs e)
        {
            // Both the bench handler and the tank handler are unsubscribed here.
            CEventMediator.GetInstance().UnSubscribeToEvent(this.delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
            // The stored delegate fields are passed back so the mediator receives the same
            // instances that m_TabControlSelectedIndexChanged subscribed. The tank handler is
            // removed from both of its events.
            CEventMediator.GetInstance().UnSubscribeToEvent(this.delegatedCallbackTankTest, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
            CEventMediator.GetInstance().UnSubscribeToEvent(this.delegatedCallbackTankTest, CMediatorEvent.EVENT_ATTITUDE);
        }

        /// <summary>
        /// Empty handler; clicking this tab has no effect.
        /// </summary>
        private void m_TabTankTestRx_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Empty handler; clicking this tab has no effect.
        /// </summary>
        private void m_TabTankTestTx_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Plain mutable holder of four public string fields with no behaviour of its own.
        /// </summary>
        public class ResultToWrite
        {
            public string szTest;
            public string Description;
            public string szPass;
            public string szResultText;
        }
        /// <summary>
        /// Starts the work for the newly selected tank-test tab, then stops timers that belonged to
        /// the tab being left. dMin and dMax start at zero and are reused for every threshold
        /// lookup. Without a database connection every threshold set in this call stays 0.0, and
        /// NAV, for example, ends with all six of its limits at zero.
        /// </summary>
        private void m_TabTankTestSelectedIndexChanged(object sender, EventArgs e)
        {
            double dMin = 0.0f, dMax = 0.0f;

            if (tabControl1.SelectedIndex == (int)eTankTests.TANKTEST_TX)
            {
                // Only starts the timer; each tick then calls SendTxToneCommand.
                m_TTTimerTxSource.Enabled = true;
            }

            else if (tabControl1.SelectedIndex == (int)eTankTests.TANKTEST_RX)
            {
                CCommsTelegram telegram;

                telegram = new CCommsTelegram("CS:LG60");
                // Each setup telegram is followed by Thread.Sleep on the UI thread, so the form is
                // frozen for the pause before the next step runs.
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
                Thread.Sleep(300);

                // RX setup is switched off again by the Module1.ni check below once another tab is
                // chosen.
                RxTestSetup(true);
            }
            else if (tabControl1.SelectedIndex == (int)eTankTests.TANKTEST_NOISE)
            {
                CCommsTelegram telegram;

                //Fish is 50
                telegram = new CCommsTelegram("CS:LG50");
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
                Thread.Sleep(500);

                //And send in fish
                telegram = new CCommsTelegram("FS");
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
                Thread.Sleep(300);
                if (m_MPDB?.IsConnectedToDataBase() == true)
                {
                    // Key "3.51" is the same key that m_NoiseConfirmClick stores its first noise
                    // result under.
                    MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, "3.51", out dMin, out dMax);
                }

                // The limits are copied into fields whether or not the lookup ran, so a
                // disconnected database gives 0.0 for both.
                m_NoiseMin = dMin;
                m_NoiseMax = dMax;

                // The tick cycles through the elements; m_NoiseTestCurrentElement is not reset
                // here, so a restart carries on from the last element sent.
                m_TTTimerNoiseTests.Enabled = true; //start time for this
            }
            else if (tabControl1.SelectedIndex == (int)eTankTests.TANKTEST_NAV)
            {
                CCommsTelegram telegram;

                // NAV setup posts the CS settings and then the DIAG telegram, with a 300 ms pause
                // after each. It then reads three limit pairs under keys 3.12, 3.13 and 3.14.
                telegram = new CCommsTelegram("CS:LG0,RXW1200,NPL166,TPL166,ME1");
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
                Thread.Sleep(300);


                telegram = new CCommsTelegram("DIAG:XC,SNR,DBV,MCHAN");
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
                Thread.Sleep(300);

                if (m_MPDB?.IsConnectedToDataBase() == true)
                {
                    MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, "3.12", out dMin, out dMax);
                }

                m_NavXCMin = dMin;
                m_NavXCMax = dMax;

                if (m_MPDB?.IsConnectedToDataBase() == true)
                {
                    MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, "3.13", out dMin, out dMax);
                }

                m_NavSNRMin = dMin;
                m_NavSNRMax = dMax;

                if (m_MPDB?.IsConnectedToDataBase() == true)
                {
                    MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, "3.14", out dMin, out dMax);
                }

                m_NavDBVMin = dMin;
                m_NavDBVMax = dMax;

                m_TTTimerNavTests.Enabled = true; //start time for this
            }
            else if (tabControl1.SelectedIndex == (int)eTankTests.TANKTEST_REPTEST)
            {
                CCommsTelegram telegram;
                //new limits
                if (m_MPDB?.IsConnectedToDataBase() == true)
                {
                    // Keys 3.52 to 3.55 match those written by m_TankTestRepeatabilityWriteClick.
                    MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, "3.52", out dMin, out dMax);
                }

                m_RepeatabilityStdXMin = dMin;
                m_RepeatabilityStdXMax = dMax;

                if (m_MPDB?.IsConnectedToDataBase() == true)
                {
                    MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, "3.53", out dMin, out dMax);
                }

                m_RepeatabilityStdYMin = dMin;
                m_RepeatabilityStdYMax = dMax;

                if (m_MPDB?.IsConnectedToDataBase() == true)
                {
                    MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, "3.54", out dMin, out dMax);
                }

                m_RepeatabilityStdZMin = dMin;
                m_RepeatabilityStdZMax = dMax;

                if (m_MPDB?.IsConnectedToDataBase() == true)
                {
                    MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, "3.55", out dMin, out dMax);
                }

                m_RepeatabilitydBVSpanMin = dMin;
                m_RepeatabilitydBVSpanMax = dMax;

                //repeatability test
                telegram = new CCommsTelegram("CS:LG0,RXW1200,NPL166,TPL166,ME1");
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
                Thread.Sleep(300);


                telegram = new CCommsTelegram("DIAG:XC,SNR,DBV,MCHAN");
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
                Thread.Sleep(300);

                // Counters and the worst span are cleared so each entry to this tab starts a fresh
                // run.
                m_nRepeatabilityTestIndex = 0;
                m_nRepeatabilityTestTotal = 0;
                m_TankRepeatSpanWorst = 0.0;

                m_TankTestRepeatabilityWrite.Enabled = false;
                m_TTTimerNavTests.Enabled =
                    true; //start time for this, will use follow standard nav routine but then calculate result differently

            }

            if (Module1.ni == (int)eTankTests.TANKTEST_RX)
            {
                if (tabControl1.SelectedIndex != (int)eTankTests.TANKTEST_RX)
                {
                    RxTestSetup(false);
                }
            }

            if (Module1.ni == (int)eTankTests.TANKTEST_TX)
            {
                if (tabControl1.SelectedIndex != (int)eTankTests.TANKTEST_TX)
                {
                    m_TTTimerTxSource.Enabled = false;
                }
            }

            if (Module1.ni == (int)eTankTests.TANKTEST_NOISE)
            {
                if (tabControl1.SelectedIndex != (int)eTankTests.TANKTEST_NOISE)
                {
                    m_TTTimerNoiseTests.Enabled = false;
                }
            }

            // NAV and REPTEST share m_TTTimerNavTests, so moving between those two leaves it
            // running. It is only stopped when the new tab is neither of them. When the same tab
            // is reselected, nothing is stopped, but its start branch above runs again.
            if (Module1.ni == (int)eTankTests.TANKTEST_NAV || Module1.ni == (int)eTankTests.TANKTEST_REPTEST)
            {
                if (tabControl1.SelectedIndex != (int)eTankTests.TANKTEST_REPTEST)
                {
                    if (tabControl1.SelectedIndex != (int)eTankTests.TANKTEST_NAV)
                    {
                        m_TTTimerNavTests.Enabled = false;
                    }
                }
            }

            Module1.ni = tabControl1.SelectedIndex;
        }

        /// <summary>
        /// Index 0 is the bench tab. Choosing it stops all four tank timers and swaps the mediator
        /// subscription to the bench handler. Any other index swaps to the tank handler on both
        /// received-telegram and attitude events.
        /// </summary>
        private void m_TabControlSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_TabControl.SelectedIndex == 0)
            {
                m_TTTimerTxSource.Enabled = false;
                m_TTTimerRxSens.Enabled = false;
                m_TTTimerNavTests.Enabled = false;
                m_TTTimerNoiseTests.Enabled = false;
                CEventMediator.GetInstance().UnSubscribeToEvent(this.delegatedCallbackTankTest, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
                CEventMediator.GetInstance().UnSubscribeToEvent(this.delegatedCallbackTankTest, CMediatorEvent.EVENT_ATTITUDE);

                // A new delegate is created on each switch and stored in the field, replacing the
                // previous one; ClosingDown and later switches unsubscribe through these fields.
                MediatedEventHandler mediated = EventHandler;
                this.delegatedCallback = mediated;
                CEventMediator.GetInstance().SubscribeToEvent(mediated, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
                // Unlike the serial handler, this only sets the procedure text; label23 and the
                // current inputs are left as they were.
                if (m_szDrawingNo.Contains("8263"))
                {
                    m_TPText.Text = "BT-8263-000-01";
                }
                else
                {
                    m_TPText.Text = "BT-8142-000-01";
                }
            }
            else
            {
                CEventMediator.GetInstance().UnSubscribeToEvent(this.delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);

                MediatedEventHandler mediated = EventHandlerTankTest;
                this.delegatedCallbackTankTest = mediated;
                CEventMediator.GetInstance().SubscribeToEvent(mediated, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
                CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallbackTankTest, CMediatorEvent.EVENT_ATTITUDE);

                // Here 8183 and 8084-000-04X6 are checked before the broad list, so any other
                // drawing containing 8084 gets the 8142 procedure. If nothing matches, m_TPText
                // keeps its previous text.
                if (m_szDrawingNo.Contains("8183") || m_szDrawingNo.Contains("8084-000-04X6"))
                {
                    m_cRevsion = "A";
                    m_TPText.Text = "TT-8183-000-01";
                }
                else
                {
                    if (m_szDrawingNo.Contains("8142") || m_szDrawingNo.Contains("8091") ||
                        m_szDrawingNo.Contains("8130") || m_szDrawingNo.Contains("8084") ||
                        m_szDrawingNo.Contains("8191") ||
                        m_szDrawingNo.Contains("8285") || m_szDrawingNo.Contains("8090") ||
                        m_szDrawingNo.Contains("8021") ||
                        m_szDrawingNo.Contains("8182") || m_szDrawingNo.Contains("8263"))
                    {
                        // Only the exact text "B" selects revision B; anything else falls back to
                        // A.
                        if (m_Revision.Text == "B")
                        {
                            m_cRevsion = "B";
                            m_TPText.Text = "TT-8142-000-01-B";
                        }
                        else
                        {
                            m_cRevsion = "A";
                            m_TPText.Text = "TT-8142-000-01";
                        }
                    }
                    else if (m_szDrawingNo.Contains("8212"))
                    {
                        m_cRevsion = "B";
                        m_TPText.Text = "TT-8212-000-01-B";
                    }
                    else if (m_szDrawingNo.Contains("8221"))
                    {
                        m_cRevsion = "B";
                        m_TPText.Text = "TT-8221-000-01-B";
                    }
                    else if (m_szDrawingNo.Contains("8177"))
                    {
                        m_TPText.Text = "TT-8177-000-01";
                    }
                    else if (m_szDrawingNo.Contains("8243") || m_szDrawingNo.Contains("8317"))
                    {
                        m_cRevsion = "A";
                        m_TPText.Text = "TT-8243-000-01";
                    }
                }
            }

            string szTP = m_TPText.Text;
            m_szTestProcedureNo = szTP;
            DataTable dt = null;

            // Same lookup as in the serial handler: a failed UID lookup keeps the previous table,
            // and a failed table read sets it to null.
            if (m_MPDB.GetTestProcUidOfLatestTestProcedure(szTP, out int testProcUID))
            {
                dt = new DataTable();
                if (!m_MPDB.GetLocalResultsDataTable(testProcUID, out dt))
                {
                    m_LocalResultsHolder = null;
                }
                else
                {
                    m_LocalResultsHolder = dt;
                }
            }

            // Re-running the inner handler starts the test of whichever tank tab is already
            // selected. It only runs when the tank tab control is enabled.
            if (m_TabControl.SelectedIndex != 0 && m_TabTankTest.Enabled == true)
            {
                m_TabTankTestSelectedIndexChanged(sender, e);
            }
        }


        private void m_TxSourceUpdateClick(object sender, EventArgs e)
        {
            CalculateTxSourceLevel(true);
        }

        private void m_TxSourceHydrophoneTextChange(object sender, EventArgs e)
        {
            CheckProjectorCal();
        }

        /// <summary>
        /// Each spin value is in hundredths of an amp: a value of 150 gives 1.5 and is shown as
        /// "1.500".
        /// </summary>
        private void m_CurrentValChanged(object sender, EventArgs e)
        {
            double dCurrent;

            // Update display to show current level in amps

            dCurrent = Decimal.ToDouble(m_CurrentMin.Value) / 100;
            m_CurrentMinAmps.Text = dCurrent.ToString("f3");

            dCurrent = Decimal.ToDouble(m_CurrentNom.Value) / 100;
            m_CurrentNomAmps.Text = dCurrent.ToString("f3");

            dCurrent = Decimal.ToDouble(m_CurrentMax.Value) / 100;
            m_CurrentMaxAmps.Text = dCurrent.ToString("f3");
        }

        private void m_BTTestConnectionClick(object sender, EventArgs e)
        {
            CCommsTelegram telegram;

            telegram = new CCommsTelegram("FS");
            // Posts a single "FS" telegram on the current port; no timer or flag is set, unlike
            // m_BTTestPort2Click.
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
        }

        private void m_BTTimerCommsCheckTick(object sender, EventArgs e)
        {
            // This timer is enabled by m_BTTestPort2Click.
            TimeoutTests();
        }

        private void m_TTTimerTxSourceTick(object sender, EventArgs e)
        {
            SendTxToneCommand();
        }

        /// <summary>
        /// Posts "BR" on the calibrated transmit ports on each tick. The expected count climbs by
        /// one per tick up to 10. After that, m_TTRxSensNumberRxed drops by one whenever it is
        /// above 10 or equals Module1.nh. This tick sets Module1.nh to the count before clamping.
        /// </summary>
        private void m_TTTimerRxSensTick(object sender, EventArgs e)
        {
            int n, t;

            CCommsTelegram telegram = new CCommsTelegram("BR");

            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CAL_TX_PORTS, telegram);
            t = m_TTRxSensExpectedRxed;

            if (t < 10)
            {
                m_TTRxSensExpectedRxed = t + 1;
            }
            else
            {
                n = m_TTRxSensNumberRxed;
                if (n > 0)
                {
                    // Example: a count of 7 with Module1.nh 7 drops to 6 and shows 60. A count of
                    // 13 drops to 12, Module1.nh becomes 12, and the count is clamped to 10. On
                    // the next tick, 10 neither exceeds 10 nor equals 12, so it stays.
                    if ((n > 10) || (Module1.nh == n))
                    {
                        m_TTRxSensNumberRxed = n - 1;
                    }
                }
            }

            n = m_TTRxSensNumberRxed;

            Module1.nh = n;

            // Clamping before the next two lines keeps the progress value between 0 and 100.
            if (m_TTRxSensNumberRxed > 10)
            {
                m_TTRxSensNumberRxed = 10;
            }

            m_TankTestRxProgress.Value = m_TTRxSensNumberRxed * 10;

            m_TankTestRxProgress.Text = (m_TTRxSensNumberRxed * 10).ToString();
        }

        private void m_TTTimerNavTestsTick(object sender, EventArgs e)
        {
            // The command set depends on the drawing. 8221 units get three telegrams per tick.
            // 8243 and 8317 get MR:2310, and every other drawing gets MR:5510.
            if (m_szDrawingNo.Contains("8221"))
            {
                CCommsTelegram bvT = new CCommsTelegram("IT:HVI1;D50;NPL190,HVI2;D115;NPL190");

                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, bvT);

                bvT = new CCommsTelegram("IR:HVR1");
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, bvT);

                bvT = new CCommsTelegram("BR");
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, bvT);
            }
            else
            {
                if (m_szDrawingNo.Contains("8243") || m_szDrawingNo.Contains("8317"))
                {
                    CCommsTelegram bvT = new CCommsTelegram("MR:2310;W1");

                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, bvT);
                }
                else
                {
                    CCommsTelegram bvT = new CCommsTelegram("MR:5510;W1");

                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, bvT);
                }
            }
        }

        private void m_TTTimerNoiseTestsTick(object sender, EventArgs e)
        {
            int n;

            var tb = new StringBuilder();
            n = m_NoiseTestCurrentElement;

            CCommsTelegram telegram;

            // The element number is formatted first and then incremented. With 7 elements,
            // successive ticks request E0 to E6, and the reset below then returns to E0.
            tb.AppendFormat("FFT:E{0},SN,A16,N256", m_NoiseTestCurrentElement++);

            telegram = new CCommsTelegram(tb.ToString());
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);

            if (m_NoiseTestCurrentElement >= m_NumberElementsForNoiseTest)
            {
                m_NoiseTestCurrentElement = 0;
            }
        }

        private void m_RxSensProjectorIndexChanged(object sender, EventArgs e)
        {
            CheckHydrophoneCal();
        }

        private void m_RxSensUpdateResultClick(object sender, EventArgs e)
        {
            CalculateRxSensitivity(true);
        }

        private void m_NavConfirmTest1Click(object sender, EventArgs e)
        {
            UpdateNavResult(1);
        }

        private void m_NavConfirmTest2Click(object sender, EventArgs e)
        {
            UpdateNavResult(2);
        }

        private void m_NavConfirmTest3Click(object sender, EventArgs e)
        {
            UpdateNavResult(3);
        }

        private void m_NavConfirmTest4Click(object sender, EventArgs e)
        {
            UpdateNavResult(4);
        }

        private void m_NoiseConfirmClick(object sender, EventArgs e)
        {
            int i;
            bool bResult;

            var hzBuffer = new StringBuilder();
            var hzBufferB = new StringBuilder();
            var hzBufferC = new StringBuilder();
            var hzBufferD = new StringBuilder();
            var hzBufferE = new StringBuilder();
            var hzBufferF = new StringBuilder();
            var hzBufferG = new StringBuilder();

            // Each of the seven arrays contributes its first ten level and frequency pairs, so
            // every array must hold at least ten entries. Each pair ends with a comma, the last
            // one included.
            for (i = 0; i < 10; i++)
            {
                hzBuffer.AppendFormat("{0}dB at {1}Hz,", m_LastNoiseArrayA[i], m_LastNoiseArrayFreqA[i]);
                hzBufferB.AppendFormat("{0}dB at {1}Hz,", m_LastNoiseArrayB[i], m_LastNoiseArrayFreqB[i]);
                hzBufferC.AppendFormat("{0}dB at {1}Hz,", m_LastNoiseArrayC[i], m_LastNoiseArrayFreqC[i]);
                hzBufferD.AppendFormat("{0}dB at {1}Hz,", m_LastNoiseArrayD[i], m_LastNoiseArrayFreqD[i]);
                hzBufferE.AppendFormat("{0}dB at {1}Hz,", m_LastNoiseArrayE[i], m_LastNoiseArrayFreqE[i]);
                hzBufferF.AppendFormat("{0}dB at {1}Hz,", m_LastNoiseArrayF[i], m_LastNoiseArrayFreqF[i]);
                hzBufferG.AppendFormat("{0}dB at {1}Hz,", m_LastNoiseArrayG[i], m_LastNoiseArrayFreqG[i]);
            }

            bResult = true;

            // The store call comes before && bResult, so every store still runs after an earlier
            // failure, and one failure makes the final result false.
            bResult = (StoreTankTestResult("3.51", "Noise test, FFT measurement", m_LastNoiseAverage[0], hzBuffer.ToString())) && bResult;
            bResult = (StoreTankTestResult("3.512", "Noise test, FFT measurement", m_LastNoiseAverage[1], hzBufferB.ToString())) && bResult;
            bResult = (StoreTankTestResult("3.513", "Noise test, FFT measurement", m_LastNoiseAverage[2], hzBufferC.ToString())) && bResult;
            bResult = (StoreTankTestResult("3.514", "Noise test, FFT measurement", m_LastNoiseAverage[3], hzBufferD.ToString())) && bResult;
            bResult = (StoreTankTestResult("3.515", "Noise test, FFT measurement", m_LastNoiseAverage[4], hzBufferE.ToString())) && bResult;

            // 8243 and 8317 units store only five results; the F and G texts are built but not
            // stored.
            if (!m_szDrawingNo.Contains("8243") && !m_szDrawingNo.Contains("8317"))
            {
                if (m_NumberElementsForNoiseTest == 7)
                {
                    bResult = (StoreTankTestResult("3.516", "Noise test, FFT measurement", m_LastNoiseAverage[5], hzBufferF.ToString())) && bResult;
                    bResult = (StoreTankTestResult("3.517", "Noise test, FFT measurement", m_LastNoiseAverage[6], hzBufferG.ToString())) && bResult;
                }
                else
                {
                    // Forced passes do not feed bResult, so a unit with fewer than seven elements
                    // is judged on the first five results only.
                    StoreTankTestResultForcePass("3.516", "Noise test, FFT measurement", 0.0, "N/A");
                    StoreTankTestResultForcePass("3.517", "Noise test, FFT measurement", 0.0, "N/A");
                }
            }

            if (bResult == true)
            {
                m_NoisePassFail.Text = "Passed";
                m_NoisePassFail.BackColor = Color.LightGreen;
            }
            else
            {
                m_NoisePassFail.Text = "Failed";
                m_NoisePassFail.BackColor = Color.Red;
            }
        }

        private void m_TelemConfirmClick(object sender, EventArgs e)
        {
            // Records a forced pass with value 0.0 and turns the label green; no measurement is
            // checked.
            StoreTankTestResultForcePass("3.61", "Telemetry Tests", 0.0, "Telemetry tests confirmed sucessful");
            m_TelemTestPassFail.Text = "Passed";
            m_TelemTestPassFail.BackColor = Color.LightGreen;
        }

        private void m_ExtendConfirmClick(object sender, EventArgs e)
        {
            // Records a forced pass with value 0.0 and turns the label green; no measurement is
            // checked.
            StoreTankTestResultForcePass("3.71", "Extended Telemetry Tests", 0.0,
                "Extended soak tests confirmed sucessful");
            m_ExtendPassFail.Text = "Passed";
            m_ExtendPassFail.BackColor = Color.LightGreen;
        }

        private void m_TTRunScriptingToolClick(object sender, EventArgs e)
        {
            // The new tool is kept in m_cGenericTest before it is shown. ShowDialog is modal, so
            // this handler returns only when the tool closes.
            CGenericTest genericTest = new CGenericTest(m_PortConnections, @"c:\temp");
            m_cGenericTest = genericTest;

            genericTest.ShowDialog(this);
        }

        private void m_TankTestRepeatabilityWriteClick(object sender, EventArgs e)
        {
            // Writes the four repeatability values under the keys whose limits the REPTEST tab
            // loaded. Unlike the noise confirm, the results are not combined into a pass/fail
            // label here.
            StoreTankTestResult("3.52", "Repeatability test, x", m_TankRepeatStdX, "");
            StoreTankTestResult("3.53", "Repeatability test, y", m_TankRepeatStdY, "");
            StoreTankTestResult("3.54", "Repeatability test, z", m_TankRepeatStdZ, "");
            StoreTankTestResult("3.55", "Repeatability test, dBV Span", m_TankRepeatSpanWorst, "");
        }

        private void BenchTestVisibilityChanged(object sender, EventArgs e)
        {
            // Becoming visible with an enabled tank tab restarts the selected tank test through
            // the inner handler. Every other case, hiding included, stops all four tank timers.
            if ((Visible == true) && (m_TabTankTest.Visible == true) && (m_TabTankTest.Enabled == true))
            {
                m_TabTankTestSelectedIndexChanged(sender, e);
            }
            else
            {
                m_TTTimerTxSource.Enabled = false;
                m_TTTimerRxSens.Enabled = false;
                m_TTTimerNavTests.Enabled = false;
                m_TTTimerNoiseTests.Enabled = false;
            }
        }

        private void m_BTTestPort2Click(object sender, EventArgs e)
        {
            CCommsTelegram telegram;

            // The flag and the comms-check timer are set before the telegram goes out, so each
            // tick's TimeoutTests call sees a port 2 test in progress.
            m_bTestingPort2 = true;
            m_BTTimerCommsCheck.Enabled = true;

            telegram = new CCommsTelegram("FS");

            // For 8084 drawings the "FS" telegram is not sent. It is passed straight to
            // EventHandler as if it had been received, while other drawings post it on the current
            // port.
            if (m_szDrawingNo.Contains("8084"))
            {
                EventHandler(CMediatorEvent.EVENT_RECEIVED_TELEGRAM, telegram);
            }
            else
            {
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
            }
        }


        private void m_RxSensProjectorVoltageChanged(object sender, EventArgs e)
        {
            // Same calculation as m_RxSensUpdateResultClick, but called with false instead of
            // true.
            CalculateRxSensitivity(false);
        }

        private void m_VoltageChanged(object sender, EventArgs e)
        {
            // Same calculation as m_TxSourceUpdateClick, but called with false instead of true.
            CalculateTxSourceLevel(false);
        }

        /// <summary>
        /// Empty handler; clicking the label has no effect.
        /// </summary>
        private void label74_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Empty handler; clicking the bench tab has no effect.
        /// </summary>
        private void m_TabBench_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// When disposing, ReleaseResources runs first and base.Dispose(true) sits in finally, so
        /// the base form is still disposed if ReleaseResources throws. Without disposing, only the
        /// base class runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }

            else
            {
                base.Dispose(false);
            }
        }
    }
}
