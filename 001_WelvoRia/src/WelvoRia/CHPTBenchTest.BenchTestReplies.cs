/*
 * Drives a bench test of a connected unit from its replies. The handler logs every sent and
 * received telegram into m_szLogFileTxt. It then matches each received reply against a fixed order
 * of patterns, colours the matching result boxes, records each check through StoreTestResult and
 * posts the next command through CEventMediator. Without an 8263 drawing number the chain runs
 * self test 1, PSU, fourteen TXTST transmits, one FFT per element, CALL, CKHW, STST:2, a baud-rate
 * reset and the >PORT reply. m_nTXTSTCommands, nBenchTestPassedElements and m_bResetTest carry
 * progress between replies, and a declined failure prompt ends the chain by returning without
 * sending.
 */
using System;
using System.Management;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.IO.Ports;
using System.Drawing.Printing;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

using Mpdb;
using Mpdb.Client;

namespace WelvoRia
{
    public partial class CHPTBenchTest : System.Windows.Forms.Form
    {
        /// <summary>
        /// Acts only on the two telegram events tested below, comparing eventId with CompareTo; for
        /// both, dataObj must be a CCommsTelegram or the cast throws. Any other event passes
        /// through without effect.
        /// </summary>
        void EventHandler(Enum eventId, Object dataObj)
        {

            // Added to the reported Y inclination for the drawing numbers listed in the STST:2
            // branch, so a unit that reports Y as -28.0 there is judged on 2.0 against the ±5
            // limit.
            var applicable_incline = 30.0;

            // Outgoing telegrams are only logged here, each on its own line ending in CRLF.
            if (eventId.CompareTo(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT)==0)
            {
                CCommsTelegram ST = (CCommsTelegram)dataObj;

                m_szLogFileTxt += ST.m_Text;
                m_szLogFileTxt += "\r\n";
            }

            // Received telegram
            else if (eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM)==0)
            {


                // Pass value for the current check, reused by every check in turn; most checks set
                // it to 1 or 0 before StoreTestResult, while the TryParse checks leave the parsed
                // digit in it.
                int res;

                CCommsTelegram ST;

                ST = (CCommsTelegram)dataObj;

                // Logged before any branch runs, so the log keeps the full reply even though the
                // serial branch later trims ST.m_Text to one field.
                m_szLogFileTxt += ST.m_Text;
                m_szLogFileTxt += "\r\n";

                // SerialNo is greedy, so it runs up to the last hyphen: SN12-34-5 gives SerialNo
                // 12-34 and subserial 5.
                Regex SerialNoLookup = new Regex(@"SN(?<SerialNo>\d.*)-(?<subserial>\d.*)",RegexOptions.Compiled | RegexOptions.CultureInvariant);

                // Matches the first self-test reply. The labels must appear in exactly this order,
                // and each group ends where the next literal label lets the rest of the pattern
                // still match; for example, FV runs up to the ,LV that follows it. UID and FL are
                // read as hex after their 0x prefix.
                Regex StestLookup = new Regex(@"STST:1,FV(?<FV>.*),LV(?<LV>.*),UID0x(?<UID>\w.*),AADR(?<AADR>\w.*),ADM(?<ADM>\d),RXA(?<RXA>\d),RXB(?<RXB>\d),ARRAY(?<ARRAYDIAM>\d.*\d.*),EL(?<Elements>\d.*),I2C(?<I2C>\d),LAN(?<LAN>.*),FL0x(?<FL>\w.*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

                // Matches the second self-test reply and captures the X and Y inclinations,
                // separated by a semicolon, as signed number text such as -1.25.
                Regex STest2Lookup = new Regex(@"STST:2,INC(?<INCX>[-+]?\d*.\d*);(?<INCY>[-+]?\d*.\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

                // Branch order matters because a reply is handled by the first test it fits. Text
                // containing ADMB is kept out of the serial branch and falls through to the later
                // checks, even when it also holds an SN pattern.
                if (!ST.m_Text.Contains("ADMB") && SerialNoLookup.IsMatch(ST.m_Text))
                {
                    // The bench and tank tabs and the connection button stay disabled unless the
                    // sub-serial parses. A reply with a bad sub-serial leaves them locked.
                    m_TabBench.Enabled = false;
                    m_TabTankTest.Enabled = false;
                    m_BTTestConnection.Enabled = false;

                    // Narrows the reply to the first comma-separated field that starts with SN, so
                    // later fields cannot be swallowed by the greedy subserial group; if no field
                    // starts with SN, the whole reply is kept.
                    string []szDataFields = ST.m_Text.Split(new char[] {','} );

                    int nIndex = 0;
                    if (nIndex < szDataFields.Length)
                    {
                        for (; ; )
                        {
                            if (szDataFields[nIndex].StartsWith("SN"))
                            {
                                break;
                            }
                            nIndex++;
                            if (nIndex >= szDataFields.Length)
                            {
                                break;
                            }
                        }

                        if (nIndex < szDataFields.Length)
                        {
                            // Overwrites the telegram's own text, so anything else holding this
                            // telegram sees only the SN field from here on.
                            ST.m_Text = szDataFields[nIndex];
                        }
                    }

                    SetStatusText("Decoded serial number from HPT");
                    Match SerialNoMatch = SerialNoLookup.Match(ST.m_Text);
                    int nSerialSubNumber;
                    if (int.TryParse(SerialNoMatch.Groups["subserial"].Value, out nSerialSubNumber))
                    {
                        // The sub-serial is padded to three digits, so SN1234-7 is shown as
                        // 1234-007.
                        m_SerialNumber.Text = SerialNoMatch.Groups["SerialNo"].Value + "-" + nSerialSubNumber.ToString("D3");

                        m_TabBench.Enabled = true;
                        m_TabTankTest.Enabled = true;
                        m_BTTestConnection.Enabled = true;
                    }
                }
                else if(StestLookup.IsMatch(ST.m_Text))
                {
                    SetStatusText("Self test one complete");
                    Match StestMatch = StestLookup.Match(ST.m_Text);
                    bool bResult = true;

                    // UID
                    m_UID.Text = StestMatch.Groups["UID"].Value;
                    int nTmpUID;
                    // A missing or non-hex UID leaves nTmpUID at 0. That value falls outside the
                    // accepted range of 2 to 16777214 and fails check 1.1.
                    int.TryParse(StestMatch.Groups["UID"].Value,System.Globalization.NumberStyles.HexNumber, null, out nTmpUID);
                    if (nTmpUID >= 2 && nTmpUID<=16777214)
                    {
                        m_UID.BackColor = Color.LightGreen;
                        res = 1;
                    }
                    else
                    {
                        m_UID.BackColor = Color.Red;
                        res = 0;
                        bResult = false;
                    }

                    // StoreTestResult takes the test ID, the name, the pass value, a numeric
                    // reading and the display text, in this order, for every check in the handler.
                    StoreTestResult("1.1", "UID of device", res, nTmpUID, m_UID.Text);

                    // Firmware Version
                    m_FirmwareVersion.Text = StestMatch.Groups["FV"].Value;

                    // Only the length of the firmware version text is checked: more than 10
                    // characters passes, whatever the characters are.
                    if (StestMatch.Groups["FV"].Value.Length > 10)
                    {
                        m_FirmwareVersion.BackColor = Color.LightGreen;
                        res = 1;
                    }
                    else
                    {
                        m_FirmwareVersion.BackColor = Color.Red;
                        res = 0;
                        bResult = false;

                    }

                    StoreTestResult("1.2", "Firmware version", res, 0, m_FirmwareVersion.Text);

                    // FPGA Version
                    m_FPGAVersion.Text = StestMatch.Groups["LV"].Value;

                    // The FPGA version is likewise judged only by its length and needs more than 6
                    // characters to pass.
                    if (StestMatch.Groups["LV"].Value.Length > 6)
                    {
                        m_FPGAVersion.BackColor = Color.LightGreen;
                        res = 1;
                    }
                    else
                    {
                        m_FPGAVersion.BackColor = Color.Red;
                        res = 0;
                        bResult = false;

                    }

                    StoreTestResult("1.3", "CPU FPGA version", res, 0, m_FPGAVersion.Text);

                    // Acoustic Address

                    m_AcousticAddress.Text = StestMatch.Groups["AADR"].Value;
                    int nTmpAcoustic;
                    // Parsed as a decimal integer. Text that does not parse becomes 0 and so fails
                    // the 101 to 6314 range.
                    int.TryParse(StestMatch.Groups["AADR"].Value, out nTmpAcoustic);
                    if (nTmpAcoustic >= 101 && nTmpAcoustic <= 6314)
                    {
                        m_AcousticAddress.BackColor = Color.LightGreen;
                        res = 1;
                    }
                    else
                    {
                        
                        m_AcousticAddress.BackColor = Color.Red;
                        res = 0;
                        bResult = false;

                    }

                    StoreTestResult("1.3a", "Acoustic Address",res,nTmpAcoustic,m_AcousticAddress.Text);
                    // Admittance Test
                    if (int.TryParse(StestMatch.Groups["ADM"].Value, out res))
                    {
                        if (res == 1)
                        {
                            m_AdmitanceResult.Text = "Passed";
                            m_AdmitanceResult.BackColor = Color.LightGreen;
                        }
                        else
                        {
                            m_AdmitanceResult.Text = "Failed";
                            m_AdmitanceResult.BackColor = Color.Red;
                            bResult = false;
                        }
                    }
                    else
                    {
                        m_AdmitanceResult.Text = "Failed";
                        m_AdmitanceResult.BackColor = Color.Red;
                        bResult = false;
                    }

                    // res still holds what TryParse wrote into it: the parsed ADM digit, or 0 when
                    // the group did not parse.
                    StoreTestResult("1.4", "Admittance data retrieved from EEPROM ", res, 0, m_AdmitanceResult.Text);

                    // RXA
                    if (int.TryParse(StestMatch.Groups["RXA"].Value, out res))
                    {
                        if (res == 1)
                        {
                            m_RXA.Text = "Connected";
                            m_RXA.BackColor = Color.LightGreen;
                        }
                        else
                        {
                            m_RXA.Text = "missing";
                            m_RXA.BackColor = Color.Red;
                            bResult = false;
                        }

                    }
                    else
                    {
                        m_RXA.Text = "missing";
                        m_RXA.BackColor = Color.Red;
                        bResult = false;
                    }

                    StoreTestResult("1.5", "Rx board A", res, 0, m_RXA.Text);

                    // RXB
                    if (int.TryParse(StestMatch.Groups["RXB"].Value, out res))
                    {
                        if (res == 1)
                        {
                            m_RXB.Text = "Connected";
                            m_RXB.BackColor = Color.Red;
                            res = 0;
                            bResult = false;
                        }
                        else
                        {
                            m_RXB.Text = "missing";
                            m_RXB.BackColor = Color.LightGreen;
                            res = 1;
                        }
                    }
                    else
                    {
                        m_RXB.Text = "missing";
                        m_RXB.BackColor = Color.LightGreen;
                        res = 1;
                    }

                    StoreTestResult("1.6", "Rx board B", res, 0, m_RXB.Text);
                    double nTmp;

                    // Array diameter
                    double.TryParse(StestMatch.Groups["ARRAYDIAM"].Value, out nTmp);

                    // TryParse uses the current culture and gives 0 on failure, which is shown as
                    // 0.000. The diameter passes when it is strictly between 0.05 and 0.3, such as
                    // 0.125, or with any value when m_DrawingNo contains 8263.
                    m_ArrayDiameter.Text = nTmp.ToString("f3");

                    if ((nTmp > 0.05 && nTmp < 0.3) || (m_DrawingNo.Text.Contains("8263")))
                    {
                        m_ArrayDiameter.BackColor = Color.LightGreen;
                        res = 1;
                    }
                    else
                    {
                        m_ArrayDiameter.BackColor = Color.Red;
                        res = 0;
                        bResult = false;
                    }

                    StoreTestResult("1.8", "Array diameter", res, 0, m_ArrayDiameter.Text);

                    // Number of Elements
                    int nElements;
                    // The FFT branch later reads this count back from m_Elements.Text with
                    // int.Parse to decide how many elements to measure, so the box always gets a
                    // plain integer; an unparsable count becomes 0.
                    int.TryParse(StestMatch.Groups["Elements"].Value, out nElements);

                    m_Elements.Text = nElements.ToString();

                    // Because && binds tighter than ||, a drawing number containing 8263 passes
                    // check 1.9 whatever the count is. Otherwise 5 to 15 elements inclusive pass,
                    // so 0 from a failed parse fails.
                    if (nElements >= 5 && nElements <= 15 || (m_DrawingNo.Text.Contains("8263")))
                    {
                        m_Elements.BackColor = Color.LightGreen;
                        res = 1;
                    }
                    else
                    {
                        m_Elements.BackColor = Color.Red;
                        res = 0;
                        bResult = false;
                    }

                    StoreTestResult("1.9", "Number of elements", res, nElements, m_Elements.Text);

                    // I2C Test

                    if (int.TryParse(StestMatch.Groups["I2C"].Value, out res))
                    {
                        if (res == 1)
                        {
                            m_I2C.Text = "Passed";
                            m_I2C.BackColor = Color.LightGreen;
                        }
                        else
                        {
                            m_I2C.Text = "Failed";
                            m_I2C.BackColor = Color.Red;
                            bResult = false;
                        }
                    }
                    else
                    {
                        m_I2C.Text = "Failed";
                        m_I2C.BackColor = Color.Red;
                        bResult = false;
                    }

                    StoreTestResult("1.10", "I2C operation", res, 0, m_I2C.Text);


                    // Ethernet Communications Test
                    m_LAN.Text = StestMatch.Groups["LAN"].Value;

                    // Only the exact text 0 fails the Ethernet check; any other value passes,
                    // including an empty group.
                    if (m_LAN.Text == "0")
                    {
                        m_LAN.BackColor = Color.Red;
                        res = 0;
                        bResult = false;
                    }
                    else
                    {
                        m_LAN.BackColor = Color.LightGreen;
                        res = 1;
                    }

                    StoreTestResult("1.11", "Ethernet IP address", res, 0, m_LAN.Text);

                    // Functionality Level

                    int nTmpFL;
                    // The functionality level is recorded but never fails. Unparsable hex gives 0,
                    // and the value is shown as four hex digits, so 1F becomes 001F.
                    int.TryParse(StestMatch.Groups["FL"].Value, System.Globalization.NumberStyles.HexNumber, null, out nTmpFL);

                    m_FL.Text = System.String.Format("{0:X4}", nTmpFL);
                    m_FL.BackColor = Color.LightGreen;
                    res = 1;

                    StoreTestResult("1.12", "Functionality level", res, nTmpFL, m_FL.Text);


                    // A single prompt covers all self-test 1 checks. Answering No returns before
                    // the next command is posted, which halts the bench sequence at this step.
                    if (bResult == false)
                    {
                        if (System.Windows.Forms.MessageBox.Show(this, "Would you like to continue, even though a test failed? ", "Warning", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
                        {
                            bResult = true;
                        }


                        // Setting and then clearing TopMost after the dialog brings the form back
                        // in front of other windows without leaving it pinned on top.
                        TopMost = true;
                        this.Focus();
                        TopMost = false;

                        if (!bResult)
                        {
                            return;
                        }
                    }

                    // Drawing numbers containing 8263 skip the PSU step and go straight to the
                    // transmit test with TXTST:VI3. Other units ask for PSU and continue in the
                    // PSU: branch.
                    if (m_DrawingNo.Text.Contains("8263"))
                    {

                        // Counts the TXTST replies still expected. Fourteen commands are sent in
                        // total: the first one here and the other thirteen from the >TXTST branch.
                        m_nTXTSTCommands = 14;
                        CCommsTelegram tmpST = new CCommsTelegram("CS:NPL190,TPL190,SPL190");

                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST);
                        // Thread.Sleep blocks the thread running this handler for 500 ms between
                        // the CS telegram and the first TXTST.
                        Thread.Sleep(500);

                        tmpST = new CCommsTelegram("TXTST:VI3");

                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST);
                    }
                    else
                    {
                        ST = new CCommsTelegram("PSU");

                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, ST);
                    }

                }
                else if (ST.m_Text.Contains(">TXTST"))
                {
                    // Trace from a start of 14: the first reply leaves 13 and sends command two,
                    // and the thirteenth reply leaves 1 and sends command fourteen. The fourteenth
                    // reply reaches 0 and asks the operator about the pulses.
                    m_nTXTSTCommands--;
                    if (m_nTXTSTCommands > 0)
                    {
                        // Insert a delay to allow ITC a chance to reply
                        Thread.Sleep(50);

                        CCommsTelegram tmpST;
                        if (m_DrawingNo.Text.Contains("8263"))
                        {
                            tmpST = new CCommsTelegram("TXTST:VI3");
                        }
                        else
                        {
                            tmpST = new CCommsTelegram("TXTST:MIR1701");
                        }

                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST);
                    }
                    else
                    {
                        // The transmit result depends only on the operator's answer; nothing in
                        // the replies is checked.
                        if (System.Windows.Forms.MessageBox.Show(this, "Did you hear the Transmission of approx 14 pulses?", "Status", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
                        {
                            m_BTTxResult.BackColor = Color.LightGreen;
                            m_BTTxResult.Text = "Passed";
                            StoreTestResult("2.0", "Transmit operation", 1, 0, "Passed");
                        }
                        else
                        {
                            if (System.Windows.Forms.MessageBox.Show(this, "Would you like to try again?", "Status", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
                            {
                                // A retry restarts the count at 14 and returns, so the sequence
                                // resumes in this branch as the new replies arrive.
                                m_nTXTSTCommands = 14;

                                CCommsTelegram tmpST = new CCommsTelegram("TXTST:MIR1701");

                                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST);
                                return;
                            }
                            m_BTTxResult.BackColor = Color.Red;
                            m_BTTxResult.Text = "Failed";

                            StoreTestResult("2.0", "Transmit operation", 0, 0, "Failed");

                            if (System.Windows.Forms.MessageBox.Show(this, "Would you like to continue, even though a test failed? ", "Warning", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) != System.Windows.Forms.DialogResult.Yes)
                            {
                                return;
                            }
                        }

                        // Whether the transmit test passed or the operator chose to continue, the
                        // noise test starts at element 0 with the passed-element count cleared.
                        CCommsTelegram tmpST2 = new CCommsTelegram("FFT:E0,SN,A64,N256,GAINA");
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST2);
                        nBenchTestPassedElements = 0;
                    }
                }
                else if (ST.m_Text.Contains("FFT:"))
                {
                    // CFFTCommand parses the reply. When m_bValid is false, nothing is shown or
                    // stored for the reply, but its nElementIndex still drives the move to the
                    // next element below.
                    CFFTCommand NC = new CFFTCommand(ST.m_Text);
                    TextBox tmpBox = m_BTNoiseA;
                    string szTestID = "2.11";
                    string szTestName = "Noise Measurement A";

                    if (NC.m_bValid)
                    {

                        // Element indexes 0 to 6 map to boxes A to G and test IDs 2.11 to 2.17;
                        // any other index keeps the element A defaults set above.
                        switch (NC.nElementIndex)
                        {
                            case 0:
                                tmpBox = m_BTNoiseA;
                                szTestID = "2.11";
                                szTestName = "Noise Measurement A";
                                break;
                            case 1:
                                tmpBox = m_BTNoiseB;
                                szTestID = "2.12";
                                szTestName = "Noise Measurement B";
                                break;
                            case 2:
                                tmpBox = m_BTNoiseC;
                                szTestID = "2.13";
                                szTestName = "Noise Measurement C";
                                break;
                            case 3:
                                tmpBox = m_BTNoiseD;
                                szTestID = "2.14";
                                szTestName = "Noise Measurement D";
                                break;
                            case 4:
                                tmpBox = m_BTNoiseE;
                                szTestID = "2.15";
                                szTestName = "Noise Measurement E";
                                break;
                            case 5:
                                tmpBox = m_BTNoiseF;
                                szTestID = "2.16";
                                szTestName = "Noise Measurement F";
                                break;
                            case 6:
                                tmpBox = m_BTNoiseG;
                                szTestID = "2.17";
                                szTestName = "Noise Measurement G";
                                break;
                        }
                        var maxNoiseLevel = NC.nMaxNoiseSpike;
                        tmpBox.Text = maxNoiseLevel.ToString("f1");

                        // With a database connection, the database supplies the spike limits for
                        // this test ID while the average-noise limit stays at 40. Without a
                        // connection, the wider limits of 5, 100 and 100 apply.
                        double lowVol = 25;
                        double highVol = 35;
                        double averageNoiseHigh = 40;

                        if (m_MPDB != null && m_MPDB.IsConnectedToDataBase())
                            MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, szTestID, out lowVol, out highVol);
                        else
                        {
                            lowVol = 5;
                            highVol = 100;
                            averageNoiseHigh = 100;
                        }

					    // Keeps the spike limits used for the latest element in the form's fields.
					    m_NoiseMin = lowVol;
						m_NoiseMax = highVol;

                        double pulseSpike = NC.nMaxNoiseSpike;
                        var bTmpResult = false;

                        // Both limits are exclusive. With limits of 25 and 35, a spike of 30 with
                        // an average of 20 passes, but a spike of exactly 35 fails. A failing
                        // element is shown orange and does not stop the sequence by itself.
                        if (pulseSpike > lowVol && pulseSpike < highVol && NC.nAverageNoise < averageNoiseHigh)
                        {
                            tmpBox.BackColor = Color.LightGreen;
                            bTmpResult = true;
                            nBenchTestPassedElements += 1;
                        }
                        else
                        {
                            tmpBox.BackColor = Color.Orange;
                            bTmpResult = false;
                        }

                        // The maximum spike is stored as the numeric reading, and the average
                        // noise, to two decimals, as the text.
                        StoreTestResult(szTestID, szTestName, bTmpResult ? 1 : 0, NC.nMaxNoiseSpike, "Average Noise = " + NC.nAverageNoise.ToString("f2"));
                    }

                    // Tested all the elements so time to move on
                    if ((NC.nElementIndex + 1) >= int.Parse(m_Elements.Text))
                    {
                        // Reached when the last element's reply arrives; indexes are zero-based,
                        // so with 5 elements the reply for index 4 ends the test. Units with fewer
                        // than 7 elements, other than 8263, get 2.16 and 2.17 stored as passed N/A
                        // and have the F and G boxes and labels hidden. Otherwise these are shown
                        // again, undoing any earlier hide.
                        if (int.Parse(m_Elements.Text) < 7 && !m_DrawingNo.Text.Contains("8263"))
                        {
                            StoreTestResult("2.16", "Noise Measurement F", 1, 0, "N/A - 5 element system ");
                            StoreTestResult("2.17", "Noise Measurement G", 1, 0, "N/A - 5 element system ");

                            // If it's a 5 element borehole terminal don't bother checking elements 6 and 7, tidy up the display
                            m_BTNoiseF.Visible = false;
                            m_BTNoiseG.Visible = false;
                            m_BTNoiseFDesc.Visible = false;
                            m_BTNoiseGDesc.Visible = false;
                        }
                        else
                        {
                            m_BTNoiseF.Visible = true;
                            m_BTNoiseG.Visible = true;
                            m_BTNoiseFDesc.Visible = true;
                            m_BTNoiseGDesc.Visible = true;
                        }

                        // The noise test passes only when every element passed since the count was
                        // last cleared. The next step is CKHW for 8263 drawings and CALL
                        // otherwise, and m_Elements.Text must hold an integer here or int.Parse
                        // throws.
                        if (nBenchTestPassedElements >= int.Parse(m_Elements.Text))
                        {
                            if (m_DrawingNo.Text.Contains("8263"))
                            {
                                CCommsTelegram tmpST = new CCommsTelegram("CKHW");
                                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST);
                            }
                            else
                            {
                                CCommsTelegram tmpST = new CCommsTelegram("CALL");
                                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST);
                            }

                            return;
                        }

                        // Add an option to retry the noise tests again or move on
                        else
                        {
                            // A retry restarts from element 0 with the count cleared. Declining
                            // moves on to the same next step as a pass.
                            if (System.Windows.Forms.MessageBox.Show(this, "Noise Test failed, would you like to try again?", "Warning", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
                            {
                                CCommsTelegram tmpST2 = new CCommsTelegram("FFT:E0,SN,A64,N256,GAINA");
                                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST2);
                                nBenchTestPassedElements = 0;
                                return;

                            }
                            else
                            {
                                if (m_DrawingNo.Text.Contains("8263"))
                                {
                                    CCommsTelegram tmpST = new CCommsTelegram("CKHW");
                                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST);
                                }
                                else
                                {
                                    CCommsTelegram tmpST = new CCommsTelegram("CALL");
                                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Asks for the next element; for example, after index 2 this sends
                        // FFT:E3,SN,A64,N256,GAINA.
                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.AppendFormat("FFT:E{0},SN,A64,N256,GAINA", NC.nElementIndex + 1);

                        CCommsTelegram tmpST2 = new CCommsTelegram(stringBuilder.ToString());
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST2);
                    }

                }
                else if (ST.m_Text.Contains("CALL:"))
                {
                    // Keeps the parsed calibration reply in m_CalibrationResults. The pass or fail
                    // shown here depends only on whether the reply text contains FAILED.
                    m_CalibrationResults = new CCALLCommand(ST.m_Text);
                    SetStatusText("Decoded Loopback calibration result");

                    if (ST.m_Text.Contains("FAILED"))
                    {
                        m_CALLResult.Text = "Failed";

                        m_CALLResult.BackColor = Color.Red;
                        res = 0;
                    }
                    else
                    {
                       

						// TEMP is greedy and can run past several commas, so the value is cut at
						// its first comma: CALL:TEMP23.5,A,B, yields 23.5 and the text Passed
						// @23.50 degrees. Parsing uses the invariant culture, so the decimal
						// separator is a dot; without a match the temperature shows as 0.00.
						Regex tempLookup = new Regex(@"CALL:TEMP(?<TEMP>\d.*),", RegexOptions.Compiled | RegexOptions.CultureInvariant);

                        var szTemperature = 0.00;

                        if (tempLookup.IsMatch(ST.m_Text))
                        {
                            Match tempMatch = tempLookup.Match(ST.m_Text);
                            string temp = tempMatch.Groups["TEMP"].Value;

                            var iTmpIndex = temp.IndexOf(',');
                            if (iTmpIndex > 0)
                            {
                                temp = temp.Substring(0, iTmpIndex);
                            }
                            double.TryParse(temp, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out szTemperature);
                        }

						m_CALLResult.Text ="Passed @"+ szTemperature.ToString("f2") + " degrees";

						m_CALLResult.BackColor = Color.LightGreen;

                        res= 1;
                    }

                    StoreTestResult("3.0", "Loopback calibration", res, 0, m_CALLResult.Text);

                    // Test the inclination
                    CCommsTelegram tmpST = new CCommsTelegram("CKHW");

                    // CKHW is requested after the calibration whether it passed or failed.
                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST);


                }
                else if (ST.m_Text.Contains("CKHW"))
                {
                    // Any CKHW reply containing FAIL fails check 3.1. Either way, STST:2 is then
                    // requested for the inclination readings.
                    if (ST.m_Text.Contains("FAIL"))
                    {
                        StoreTestResult("3.1", "Inclinometer operation", 0, 0, m_CKHWResult.Text);
                        m_CKHWResult.Text = "Failed";
                        m_CKHWResult.BackColor = Color.Red;
                    }
                    else
                    {
                        StoreTestResult("3.1", "Inclinometer operation", 1, 0, m_CKHWResult.Text);
                        m_CKHWResult.Text = "Passed";

                        m_CKHWResult.BackColor = Color.LightGreen;
                    }

                    CCommsTelegram tmpST = new CCommsTelegram("STST:2");

                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST);

                }
                else if (STest2Lookup.IsMatch(ST.m_Text))
                {
                    if (STest2Lookup.IsMatch(ST.m_Text))
                    {
                        Match STest2Match = STest2Lookup.Match(ST.m_Text);

                        double givenIncX = -99;
                        double givenIncY = -99;

                        // TryParse uses the current culture and sets the value to 0 when the text
                        // does not parse, replacing the -99 start value.
                        double.TryParse(STest2Match.Groups["INCX"].Value, out givenIncX);
                        double.TryParse(STest2Match.Groups["INCY"].Value, out givenIncY);

                        var incY_tweaked = givenIncY;

                        // Only drawing numbers containing these strings have 30 added to Y before
                        // the check. The displayed text below still shows Y as reported.
                        if (m_szDrawingNo.Contains("8084-000-0443") || m_szDrawingNo.Contains("8142-000-11") || m_szDrawingNo.Contains("8142-000-12"))
                            incY_tweaked += applicable_incline;
                        else if (m_szDrawingNo.Contains("8084-000-9902"))
                            incY_tweaked += applicable_incline;

                        // Both axes must be within ±5 inclusive. X = 3.00 with a tweaked Y of
                        // -5.00 passes, while a tweaked Y of 5.01 fails.
                        if (Math.Abs(givenIncX) <= 5 &&
							Math.Abs(incY_tweaked) <= 5
							)
                        {
                            res = 1;
                            m_Inliconmeter.BackColor = Color.LightGreen;
                        }
                        else
                        {
                            res = 0;
                            m_Inliconmeter.BackColor = Color.Red;
                        }

                        // Drawing numbers containing 8212 or 8221 get an (XSENS) suffix on the
                        // displayed reading.
                        if (!m_szDrawingNo.Contains("8212") && !m_szDrawingNo.Contains("8221"))
                            m_Inliconmeter.Text = "X = " + givenIncX.ToString("f2") + " Y = " + givenIncY.ToString("f2");
							else
                        {
                            m_Inliconmeter.Text = "X = " + givenIncX.ToString("f2") + " Y = " + givenIncY.ToString("f2") + " (XSENS)";
                        }

                       
                        // For 8263 drawings the inclination is only displayed. No 4.0 result is
                        // stored, no retry is offered, and the handler goes straight on to the
                        // reset.
                        if (!m_szDrawingNo.Contains("8263"))
                        {
                            StoreTestResult("4.0", "Inclinometer operation", res, 0, m_Inliconmeter.Text);

                            if (res == 0)
                            {
                                // A retry re-sends STST:2 and returns, so the next reply re-enters
                                // this branch. Declining offers to continue, and No ends the
                                // sequence.
                                if (MessageBox.Show(this, "Try again ( make sure unit is on flat surface) ", "Inclination " + m_Inliconmeter.Text, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
                                {
                                    CCommsTelegram tmpST3 = new CCommsTelegram("STST:2");

                                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST3);

                                    return;
                                }
                                else
                                {
                                    if (MessageBox.Show(this, "Would you like to continue, even though a test failed? ", "Warning", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) != System.Windows.Forms.DialogResult.Yes)
                                    {
                                        return;
                                    }

                                }

                            }
                        }

						// Revert back to 9600
						CCommsBaudRateTelegram br2 = new CCommsBaudRateTelegram(ST.m_PortConnection,9600);
						// The baud change is posted for the port the reply came in on, followed by
						// a 100 ms pause before the reset is triggered.
						CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_CHANGE_BAUD_RATE, br2);
						Thread.Sleep(100);

                        // The comms-check timer is started and m_bResetTest is set before the
                        // reset, so the next >PORT reply is counted as the reset passing.
                        m_BTTimerCommsCheck.Enabled = true;
                        m_bResetTest = true;

                        // Ports that support it are reset with SendBreak(200), and
                        // m_bResetMagicPacket is set; other ports are sent the UNLK telegram
                        // instead.
                        if(ST.m_PortConnection.CanAcceptMagicPacketReset())
                        {
                            ST.m_PortConnection.SendBreak(200);
                            m_bResetMagicPacket = true;
                        }
                        else
                        {
                            CCommsTelegram UnlockST = new CCommsTelegram("UNLK\r\n                                                           UNLK\r\n");

                            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, UnlockST);
                        }                          

                    }
                }
                else if (ST.m_Text.Contains(">PORT"))
                {

                    // Only the first >PORT reply after the STST:2 step counts, because clearing
                    // m_bResetTest makes later >PORT replies do nothing.
                    if (m_bResetTest == true)
                    {
                        StoreTestResult("4.1", "Reset operation", 1, 0, "Passed");

                        m_ResetResult.Text = "Passed";
                        m_ResetResult.BackColor = Color.LightGreen;
                              
                        m_bResetTest = false;

                        if (!m_szDrawingNo.Contains("8263"))
                        {
                            // ShowAdmittanceTool is queued on a thread-pool thread rather than run
                            // on the handler's thread, and it is skipped for 8263 drawings.
                            ThreadPool.QueueUserWorkItem(new WaitCallback(ShowAdmittanceTool));
                        }
                    }
                }				
                else if (ST.m_Text.Contains("PSU:"))
                {
                    // When parsing yields no PSUCommand, every supply box is marked FAIL, and the
                    // same retry and continue prompts follow.
                    CParsedDetails decodedstuff = new CParsedDetails();
                    bool bRes = decodedstuff.Parse(ST.m_Text);

                    if (decodedstuff.PSUCommand != null)
                    {

                        // bResult collects the overall PSU outcome, while bRes is reused for each
                        // single check just before its StoreTestResult call.
                        bool bResult = true;
                        var valLow = 3.2;
                        var valHigh = 3.5;
                        // With a database connection, the limits for each test ID come from
                        // MpdbHelpers; otherwise the fixed defaults in each else branch apply.
                        if (m_MPDB != null && m_MPDB.IsConnectedToDataBase())
                            MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, "6.0" , out valLow, out valHigh);
                        else
                        {
                            valLow = 3.2;
                            valHigh = 3.5;
                        }
                        m_3V3.Text = decodedstuff.PSUCommand.n3V3.ToString();
						var curValue = decodedstuff.PSUCommand.n3V3;
						// The limits are exclusive: a 3V3 reading of 3.30 passes against the
						// defaults of 3.2 and 3.5, but exactly 3.5 fails.
						if (curValue < valHigh && curValue > valLow)
                        {
                            bRes = true;
                            m_3V3.BackColor = Color.LightGreen;
                        }
                        else
                        {
                            bResult = false;
                            bRes = false;
                            m_3V3.BackColor = Color.Red;
                        }

                        StoreTestResult("6.0", "3V3 Power Supply", bRes ? 1 : 0, decodedstuff.PSUCommand.n3V3, m_3V3.Text);

                        if (m_MPDB != null && m_MPDB.IsConnectedToDataBase())
                            MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, "6.1", out valLow, out valHigh);
                        else
                        {
                            valLow = 4.7;
                            valHigh = 5.2;
                        }

                        m_5V.Text = decodedstuff.PSUCommand.n5V.ToString();
						curValue = decodedstuff.PSUCommand.n5V;
						if (curValue < valHigh && curValue> valLow)
                        {
                            bRes = true;
                            m_5V.BackColor = Color.LightGreen;
                        }
                        else
                        {
                            bResult = false;
                            bRes = false;
                            m_5V.BackColor = Color.Red;
                        }

                        StoreTestResult("6.1", "5V Power Supply", bRes ? 1 : 0, decodedstuff.PSUCommand.n5V, m_5V.Text);

                        if (m_MPDB != null && m_MPDB.IsConnectedToDataBase())
                            MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, "6.2", out valLow, out valHigh);
                        else
                        {
                            // The negative rail uses the limits -5.27 and -4.8, so a reading of
                            // -5.00 passes because it lies between them.
                            valLow = -5.27;
                            valHigh = -4.8;
                        }

                        m_Minus5V.Text = decodedstuff.PSUCommand.nMinus5V.ToString();
						curValue = decodedstuff.PSUCommand.nMinus5V; 
						if (curValue < valHigh && curValue > valLow)
                        {
                            bRes = true;
                            m_Minus5V.BackColor = Color.LightGreen;
                        }
                        else
                        {
                            bResult = false;
                            bRes = false;
                            m_Minus5V.BackColor = Color.Red;
                        }

                        StoreTestResult("6.2", "Minus 5V Power Supply", bRes ? 1 : 0, decodedstuff.PSUCommand.nMinus5V, m_Minus5V.Text);

                        if (decodedstuff.PSUCommand.bVB1Good == true)
                        {
                            m_VB1.Text = "GOOD";
                            bRes = true;
                            m_VB1.BackColor = Color.LightGreen;
                        }
                        else
                        {
                            m_VB1.Text = "BAD";
                            bResult = false;
                            bRes = false;
                            m_VB1.BackColor = Color.Red;
                        }

                        StoreTestResult("6.3", "VB1 Supply", bRes ? 1 : 0, 0, m_VB1.Text);

                        if (decodedstuff.PSUCommand.bVB2Good == true)
                        {
                            m_VB2.Text = "GOOD";
                            bRes = true;
                            m_VB2.BackColor = Color.LightGreen;
                        }
                        else
                        {
                            m_VB2.Text = "BAD";
                            bResult = false;
                            bRes = false;
                            m_VB2.BackColor = Color.Red;
                        }

                        StoreTestResult("6.5", "VB2 Supply", bRes ? 1 : 0, 0, m_VB2.Text);

                        // A trip flag fails its own check, turns the VB box red and appends (T) to
                        // its text, even when the supply itself was GOOD.
                        if (decodedstuff.PSUCommand.bVB1Trip == false)
                        {
                            bRes = true;
                        }
                        else
                        {
                            m_VB1.Text += "(T)";
                            bResult = false;
                            bRes = false;
                            m_VB1.BackColor = Color.Red;
                        }

                        // The trip results are stored after both supply results, so the stored
                        // order is 6.3, 6.5, 6.4, 6.6.
                        StoreTestResult("6.4", "VB1 Trip Supply", bRes ? 1 : 0, 0, m_VB1.Text);

                        if (decodedstuff.PSUCommand.bVB2Trip == false)
                        {
                            bRes = true;
                        }
                        else
                        {
                            m_VB2.Text += "(T)";
                            bResult = false;
                            bRes = false;
                            m_VB2.BackColor = Color.Red;
                        }

                        StoreTestResult("6.6", "VB2 Trip Supply", bRes ? 1 : 0, 0, m_VB2.Text);

                        // On any PSU failure, a retry re-sends PSU and returns. Refusing both the
                        // retry and the continue prompt stops here without starting the transmit
                        // test.
                        if (bResult == false)
                        {
                            if (MessageBox.Show(this, "The PSU test failed would you like to try again? ", "Try Again? ", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
                            {
                                CCommsTelegram tmpST = new CCommsTelegram("PSU");

                                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST);
                                return;
                            }
                            else
                            {
                                if (MessageBox.Show(this, "Would you like to continue, even though a test failed? ", "Warning", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) != System.Windows.Forms.DialogResult.Yes)
                                {
                                    return;
                                }

                            }
                        }


                    }
                    else
                    {
                        m_3V3.BackColor = Color.Red;
                        m_5V.BackColor = Color.Red;
                        m_Minus5V.BackColor = Color.Red;
                        m_VB1.BackColor = Color.Red;
                        m_VB2.BackColor = Color.Red;

                        m_3V3.Text = "FAIL";
                        m_5V.Text = "FAIL";
                        m_Minus5V.Text = "FAIL";
                        m_VB1.Text = "FAIL";
                        m_VB2.Text = "FAIL";

                        if (MessageBox.Show(this, "The PSU test failed would you like to try again? ", "Try Again? ", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
                        {
                            CCommsTelegram tmpST = new CCommsTelegram("PSU");

                            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST);
                            return;
                        }
                        else
                        {
                            if (MessageBox.Show(this, "Would you like to continue, even though a test failed? ", "Warning", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) != System.Windows.Forms.DialogResult.Yes)
                            {
                                return;
                            }
                        }
                    }
                    // Check the noise levels
                    m_nTXTSTCommands = 14;


                    // After a PSU pass or an accepted failure, m_nTXTSTCommands is set to 14 and
                    // the transmit test starts as in the 8263 branch of self test 1, but with
                    // TXTST:MIR1701.
                    CCommsTelegram tmpST2 = new CCommsTelegram("CS:NPL190,TPL190,SPL190");

                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST2);
                    Thread.Sleep(500);
                    tmpST2 = new CCommsTelegram("TXTST:MIR1701");

                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tmpST2);

                }
                else if (ST.m_Text.Contains(">FS:"))
                {
                    // A >FS: reply stops the comms-check timer and confirms the connection to the
                    // operator.
                    m_BTTimerCommsCheck.Enabled = false;
                    MessageBox.Show(this, "HPT Connection Good");

					// The port 2 result is stored only while m_bTestingPort2 is set. Clearing the
					// flag means repeated >FS: replies store nothing more, and drawings containing
					// 8084 get the text N/A.
					if (m_bTestingPort2)
					{
						if (m_szDrawingNo.Contains("8084"))
							StoreTestResult("1.05", "Port 2 Test", 1, 0, "N/A");
						else
							StoreTestResult("1.05", "Port 2 Test", 1, 0, "Port 2 communications test passed");

						m_BTPort2Result.Text = "Passed";
						m_BTPort2Result.BackColor = Color.LightGreen;

						m_bTestingPort2 = false;
					}
                }
            }
        }
    }
}
