/*
 * Runs a link-setup sequence for one unit address inside a small WinForms group box. Start
 * subscribes to received telegrams through the CEventMediator singleton and enables a 200 ms
 * timer. Both timer ticks and each non-echo received telegram call RunNextState. RunNextState uses
 * m_State to send a diagnostic and configuration telegram, query MR, and then run ALS and CS with
 * the current telemetry scheme, posting each telegram to the current port. Failures change the
 * receive gain, step the scheme down or use up retries. Stop ends a run by disabling the timer and
 * unsubscribing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// A group box holding a Start/Stop button, an address spinner and a status list; while
    /// running, each step of the sequence waits for either a reply telegram or the next timer tick.
    /// </summary>
    public class CEstablishLink : GroupBox
    {
        /// <summary>
        /// Holds the constructor's unit string, which also sets the spinner's starting value.
        /// </summary>
        public string m_szUnitAddress;

        private bool m_bRunning;

        private Button m_StartStop;

        private Timer m_Timer;
        private Label label1;

        private ListView m_StatusDisplay;
        private ColumnHeader columnHeader1;
        private NumericUpDown m_Address;

        /// <summary>
        /// Step of the sequence, from 0 to 8; Start resets it to 0.
        /// </summary>
        private int m_State;

        /// <summary>
        /// The switch in RunNextState only runs while this is zero; Start sets it to zero.
        /// </summary>
        private int m_TimerTicks;

        private int m_MyTxPower;

        /// <summary>
        /// Receive gain sent as LG in the configuration telegram. It moves in steps of 3 and Start
        /// does not reset it, so a new run begins with the last gain that was accepted.
        /// </summary>
        private int m_MyGain;

        /// <summary>
        /// One retry budget shared by the MR stage and the CS stage. Start sets it to 5, and any
        /// retries the MR stage uses are no longer available to CS.
        /// </summary>
        private int m_Retry;

        /// <summary>
        /// Telemetry scheme sent as TS; it steps down 9, 3, 2, 1, 0 after ALS or CS failures.
        /// </summary>
        private int nTelemScheme;

        /// <summary>
        /// Kept in a field so that Start and Stop pass the same delegate to subscribe and
        /// unsubscribe.
        /// </summary>
        private MediatedEventHandler delegatedCallback;

        public CEstablishLink(int left, int top, bool bShow, string szUnit)
        {
            m_szUnitAddress = szUnit;
            try
            {
                Anchor = (AnchorStyles.Top | AnchorStyles.Left);

                BackColor = Color.LightGray;
                Location = new Point(left, top);
                Name = "Graph";
                Size = new Size(150, 150);

                label1 = new Label();
                label1.AutoSize = true;
                label1.Size = new Size(150, 20);
                label1.Text = "Establish Link Control";
                label1.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
                label1.Location = new Point(2, 2);

                label1.Name = "label1";
                m_StartStop = new Button();
                m_StartStop.Size = new Size(60, 20);
                m_StartStop.Text = "Start";
                m_StartStop.Location = new Point(2, 20);
                m_StartStop.Click += new EventHandler(m_StartStoplick);

                m_Address = new NumericUpDown();
                m_Address.Size = new Size(60, 20);
                m_Address.Location = new Point(62, 20);
                m_Address.Increment = 1;
                m_Address.Maximum = 6314;
                m_Address.Minimum = 101;
                m_Address.Name = "m_Address";
                // Convert.ToDecimal throws on a non-numeric string, and NumericUpDown throws for a
                // value outside 101..6314; the catch below then disposes the box and rethrows.
                m_Address.Value = Convert.ToDecimal(szUnit);

                columnHeader1 = new ColumnHeader();
                columnHeader1.Text = "Status";
                columnHeader1.Width = 149;

                m_StatusDisplay = new ListView();
                m_StatusDisplay.BackColor = System.Drawing.Color.White;
                m_StatusDisplay.Columns.AddRange(new ColumnHeader[] { columnHeader1 });
                m_StatusDisplay.GridLines = true;
                m_StatusDisplay.HeaderStyle = ColumnHeaderStyle.None;
                m_StatusDisplay.Location = new Point(2, 40);
                m_StatusDisplay.Name = "m_progstatus";
                m_StatusDisplay.ShowGroups = false;
                // The status list is sized from the box width; with a width of 150 it is 146 by
                // 106.
                m_StatusDisplay.Size = new System.Drawing.Size(this.Width-4, this.Width-44);
                m_StatusDisplay.UseCompatibleStateImageBehavior = false;
                m_StatusDisplay.View = System.Windows.Forms.View.Details;
                m_StatusDisplay.Scrollable = true;

                m_Timer = new Timer();
                m_Timer.Interval = 200;
                m_Timer.Tick += new EventHandler(m_TimerTick);

                Controls.Add(label1);
                Controls.Add(m_StartStop);
                Controls.Add(m_StatusDisplay);
                Controls.Add(m_Address);

                m_bRunning = false;

                delegatedCallback = new MediatedEventHandler(EventHandler);


                m_MyTxPower = 178;
                m_MyGain = 0;

                m_Retry = 5;
                nTelemScheme = 9;

                Visible = bShow;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// True both before the first Start and after any Stop, including the automatic stops at
        /// the end of a run.
        /// </summary>
        public bool IsFinished()
        {
            return m_bRunning == false;
        }

        public void Start()
        {
            // Each run starts again at the fastest scheme and with a full retry budget.
            nTelemScheme = 9;
            m_Retry = 5;
            m_Timer.Enabled = true;
            m_StartStop.Text = "Stop";
            m_bRunning = true;
            m_StatusDisplay.Items.Clear();
            Status("ELK started");
            m_State = 0;
            m_TimerTicks = 0;

            CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);

        }

        public void Stop()
        {
            m_Timer.Enabled = false;
            m_StartStop.Text = "Start";
            m_bRunning = false;
            Status("ELK Stopped");
            CEventMediator.GetInstance().UnSubscribeToEvent(this.delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
        }

        /// <summary>
        /// Maps 9 to 3, 3 to 2, 2 to 1 and 1 to 0. Zero and any other value come back unchanged, so
        /// callers check for a value above zero before they step down.
        /// </summary>
        private int GetSlowerTelemScheme(int nTelemScheme)
        {
            if (nTelemScheme == 9)
            {
                nTelemScheme = 3;
            }
            else if (nTelemScheme == 3)
            {
                nTelemScheme = 2;
            }
            else if (nTelemScheme == 2)
            {
                nTelemScheme = 1;
            }
            else if (nTelemScheme == 1)
            {
                nTelemScheme = 0;
            }

            return nTelemScheme;
        }

        private void EventHandler(Enum eventId, object dataObj)
        {
            if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM))
            {
                var telegram = (CCommsTelegram)dataObj;

                // if the incoming telegram is an echo - ignore it
                if (!telegram.m_Text.Contains(">["))
                {
                    var parsedDetails = new CParsedDetails();
                    parsedDetails.Parse(telegram.m_Text);

                    RunNextState(parsedDetails);
                }
            }
        }

        private void RunNextState(CParsedDetails details)
        {
            // The spinner maximum of 6314 fits in Int16.
            int address = Convert.ToInt16(m_Address.Value);
            int tp = m_MyTxPower;

            // The telegrams are rebuilt on every call from the current address, gain and scheme.
            // Because of this, a recursive call made after the gain or scheme changes sends the
            // new values.
            CCommsTelegram dummyTelegram = new CCommsTelegram("DIAG:XC,SNR,DBV,FEC");
            CCommsTelegram csConfigure = new CCommsTelegram("CS:RXW4800,LG" +
                m_MyGain + ",NPL" + tp + ",TPL" + tp + ",SPL" + tp);
            CCommsTelegram queryMR = new CCommsTelegram("MR:" + address + ";W1;W2");
            CCommsTelegram startALS = new CCommsTelegram("ALS:" + address + ";W1;W2" + ";TS" + nTelemScheme);
            CCommsTelegram startCS = new CCommsTelegram("CS:" + address + ";W1;W2" + ";TS" + nTelemScheme);

            // Stops the timer during the step and always resets its interval. The timer restarts
            // at the end only if still running, so a step that calls Stop leaves it off.
            m_Timer.Stop();
            m_Timer.Interval = 200;
            if (m_TimerTicks == 0)
            {
                switch (m_State)
                {
                    case 0:
                    case 1:
                        // The diagnostic telegram is sent only at the very start (state 0). State
                        // 1 is the re-entry point after a gain change and resends only the
                        // configuration.
                        if (m_State == 0)
                        {
                            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, dummyTelegram);
                        }
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, csConfigure);
                        m_State = 2;
                        break;
                    case 2:
                    case 3:
                        if (m_State == 2)
                        {
                            // State 2 waits until a parsed reply carries a CSCommand. Calls
                            // without one break out and leave the state unchanged.
                            if (details.CSCommand == null)
                            {
                                break;
                            }
                            m_State = 3;
                        }
                        // Reached as state 3 on an MR retry, which resends the query directly;
                        // either way the state ends at 4.
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, queryMR);
                        m_State = m_State + 1;
                        break;
                    case 4:
                        if (details.Range != 0)
                        {
                            bool bDBVok = true;
                            // A DBV above -5 lowers the gain by 3, and a DBV below -30 raises it
                            // by 3. If the new gain would be 0 or less, or 60 or more, it is
                            // reverted and the reading is accepted. Example: gain 6 becomes 3 and
                            // the step is reconfigured, while gain 3 would become 0, so it reverts
                            // to 3 and MR is accepted.
                            if (details.nDBV() > -5.0)
                            {
                                m_MyGain = (m_MyGain - 3);
                                if (m_MyGain <= 0)
                                {
                                    m_MyGain = (m_MyGain + 3);
                                }
                                else
                                {
                                    bDBVok = false;
                                    // Goes back to state 1 and recurses so the configuration is
                                    // resent with the new gain. Passing null is allowed because
                                    // states 1, 3, 5 and 7 never read details.
                                    m_State = 1;
                                    RunNextState(null);
                                }
                            }
                            else if (details.nDBV() < -30)
                            {
                                m_MyGain = (m_MyGain + 3);
                                if (m_MyGain >= 60)
                                {
                                    m_MyGain = (m_MyGain - 3);
                                }
                                else
                                {
                                    bDBVok = false;
                                    m_State = 1;
                                    RunNextState(null);
                                }
                            }

                            if (bDBVok)
                            {
                                Status("MR Ok");
                                m_State = m_State + 1;
                                RunNextState(null);
                            }
                        }
                        else
                        {
                            // Any call in state 4 whose details have a Range of zero, whether from
                            // a reply or a tick, uses up one retry; after five such calls in a run
                            // the sequence stops.
                            m_Retry = (m_Retry-1);
                            if (m_Retry == 0)
                            {
                                Status("No MR Reply");
                                // Toggles the button handler; because the run is active, this
                                // always calls Stop.
                                m_StartStoplick(null, null);
                            }
                            else
                            {
                                m_State = 3;
                                RunNextState(null);
                            }
                        }
                        break;
                    case 5:
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, startALS);
                        m_State = m_State + 1;
                        break;
                    case 6:
                        // Without an ALSCommand the step just waits, as in state 2.
                        CALSCommand als = details.ALSCommand;
                        if (als != null)
                        {
                            if ((details.Range != 0) && (als.bTelemError == false) && (als.bTimeOut == false))
                            {
                                // On success execution falls through to the ALS Ok step below,
                                // which moves to state 7 and recurses at once to send CS.
                                Status("ALS done");
                            }
                            else
                            {
                                if (nTelemScheme > 0)
                                {
                                    nTelemScheme = GetSlowerTelemScheme(nTelemScheme);
                                    // Steps back to state 5 and recurses, so startALS is rebuilt
                                    // and sent with the slower scheme. Example: a failure at
                                    // scheme 9 resends ALS with TS3.
                                    --m_State;
                                    RunNextState(null);
                                    break;
                                }
                                else 
                                {
                                    Status("No ALS Reply");
                                    m_StartStoplick(null, null);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                        Status("ALS Ok");
                        m_State = m_State + 1;
                        RunNextState(null);
                        break;
                    case 7:
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, startCS);
                        m_State = m_State + 1;
                        break;
                    case 8:
                        CCSCommand csCmd = details.CSCommand;
                        if (csCmd != null)
                        {
                            if ((details.Range != 0) && (!csCmd.bTelemError) && (!csCmd.bTimeOut))
                            {
                                Status("CS done");
                                m_StartStoplick(null, null);
                            }
                            else
                            {
                                // CS failures first slow the scheme down to 0; after that each
                                // further failure uses a retry. In both cases the state steps back
                                // to 7, which resends startCS.
                                if (nTelemScheme > 0)
                                {
                                    nTelemScheme = GetSlowerTelemScheme(nTelemScheme);
                                }
                                else
                                {
                                    m_Retry = m_Retry - 1;
                                    if (m_Retry == 0)
                                    {
                                        Status("No CS Reply");
                                        m_StartStoplick(null, null);
                                        break;
                                    }
                                }
                                --m_State;
                                RunNextState(null);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            if (m_TimerTicks > 0)
            {
                --m_TimerTicks;
            }

            if (m_bRunning)
            {
                m_Timer.Start();
            }
        }

        private void Status(string txt)
        {
            m_StatusDisplay.Items.Insert(0, txt);
        }

        private void m_StartStoplick(object sender, EventArgs e)
        {
            if (m_bRunning)
            {
                Stop();
            }
            else
            {
                Start();
            }
        }

        private void m_TimerTick(object sender, EventArgs e)
        {
            RunNextState(new CParsedDetails());
        }
    }
}
