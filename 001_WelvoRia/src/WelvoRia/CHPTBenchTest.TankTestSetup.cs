/*
 * Runs the tank-test side of the bench test form. It fills the transmit and receive test pick
 * lists by drawing number and revision, fills the hydrophone and projector lists from the Mpdb
 * client, and shows whether each selected device's calibration is valid. It also grades the four
 * navigation positions. Position 1 must be graded first, because it records the reference heading
 * that positions 2 to 4 measure their turn against. The receive calibration check reads the
 * projector calibration type chosen while filling the lists, so it must run after that choice.
 */
using ICSharpCode.SharpZipLib.Zip;
using Mpdb.Client;
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Media3D;

namespace WelvoRia
{
    public partial class CHPTBenchTest : Form
    {
        /// <summary>
        /// Grades one navigation position: Test 1 to 4 map to the 12, 3, 6 and 9 o'clock positions,
        /// and any other value matches no case and changes nothing. Only Test 1 writes
        /// m_HeadingValuePoistionA, so the turn windows of Tests 2 to 4 rely on an earlier Test 1
        /// call for the same unit.
        /// </summary>
        private void UpdateNavResult(int Test)
        {
            double dHeading = 0.0;
            bool bVectorPass = true;
            bool bHeadingPass = true;
            dHeading = 0.0;
            // Only these three drawing families take the last reported heading. For every other
            // drawing dHeading stays 0.0, so the heading labels read 0.0 and the summary records
            // carry 0.
            if (m_DrawingNo.Text.Contains("8084") || m_DrawingNo.Text.Contains("8243") || m_DrawingNo.Text.Contains("8317"))
            {
                dHeading = m_LastHeadingValue;
            }
            // Subtracting 1 makes case 0 the first position, so the case numbers run one below the
            // test numbers.
            switch (Test - 1)
            {
                case 0:
                    {
                        m_HeadingValuePoistionA = dHeading;
                        m_NavPosition1Heading.Text = dHeading.ToString("f1");
                        // A reference below 90 is raised by 360 before later subtraction. For
                        // example, a reference of 10.0 becomes 370.0, and a 3 o'clock heading of
                        // 280.0 then gives |370 - 280| = 90, inside that position's window. The
                        // label set just above keeps the unraised value.
                        if (m_HeadingValuePoistionA < 90.0)
                        {
                            m_HeadingValuePoistionA = m_HeadingValuePoistionA + 360.0;
                        }
                        // The three sub-results are stored as separate statements before they are
                        // combined, so every one is recorded even when an earlier one fails.
                        // Folding them into one && expression would skip storing the later ones.
                        bool bXCPass = StoreTankTestResult("3.12", "Nav Test 12 O'Clock Position", m_LastNavXC);
                        bool bSNRPass = StoreTankTestResult("3.13", "Nav Test 12 O'Clock Position", m_LastNavSNR);
                        bool bDBVPass = StoreTankTestResult("3.14", "Nav Test 12 O'Clock Position", m_LastNavDBV);
                        // At 12 o'clock, X must be no more than 0.1 and Y at least 0.8, and a miss
                        // on either clears bVectorPass. X is bounded only from above here.
                        if (m_parsedDetailsNavigationReult.X > 0.1)
                        {
                            bVectorPass = false;
                        }
                        if (m_parsedDetailsNavigationReult.Y < 0.8)
                        {
                            bVectorPass = false;
                        }
                        // A pass requires all three sub-results to pass and the vector to fall in
                        // its window. Position 1 has no heading window, so bHeadingPass is not part of
                        // this test.
                        if (bXCPass && bSNRPass && bDBVPass && bVectorPass)
                        {
                            m_NavTest1PassFail.Text = "Pass";
                            m_NavTest1PassFail.BackColor = Color.LightGreen;
                            // The summary record 3.11 carries the heading and the raw nav text.
                            // Which of the two store calls is made carries the combined verdict
                            // for the position.
                            StoreTankTestResultForcePass("3.11", "Nav Test 12 O'Clock Position", dHeading, m_LastNavText);
                        }
                        else
                        {
                            m_NavTest1PassFail.Text = "Fail";
                            m_NavTest1PassFail.BackColor = Color.Red;
                            StoreTankTestResultForceFail("3.11", "Nav Test 12 O'Clock Position", dHeading, m_LastNavText);
                        }
                        break;
                    }
                case 1:
                    {
                        m_NavPosition2Heading.Text = dHeading.ToString("f1");
                        // The heading window is applied only to 8084 and 8243. For 8317 a heading
                        // is shown and stored, but bHeadingPass stays true.
                        if (m_DrawingNo.Text.Contains("8084") || m_DrawingNo.Text.Contains("8243"))
                        {
                            // The turn is the absolute difference from the stored reference.
                            // Subtracting 360 only matters when the reference was raised above 360
                            // and the current heading is small: a reference of 370.0 and a heading
                            // of 5.0 give 365, reduced to 5. The window here is 80 to 100
                            // inclusive.
                            double dTurn = Math.Abs(m_HeadingValuePoistionA - dHeading);
                            if (dTurn > 360.0)
                            {
                                dTurn -= 360.0;
                            }
                            if (dTurn < 80.0 || dTurn > 100.0)
                            {
                                bHeadingPass = false;
                            }
                        }
                        bool bXCPass = StoreTankTestResult("3.22", "Nav Test 3 O'Clock Position", m_LastNavXC);
                        bool bSNRPass = StoreTankTestResult("3.23", "Nav Test 3 O'Clock Position", m_LastNavSNR);
                        bool bDBVPass = StoreTankTestResult("3.24", "Nav Test 3 O'Clock Position", m_LastNavDBV);
                        // At 3 o'clock, X must be at least 0.8 and Y no more than 0.1.
                        if (m_parsedDetailsNavigationReult.X < 0.8)
                        {
                            bVectorPass = false;
                        }
                        if (m_parsedDetailsNavigationReult.Y > 0.1)
                        {
                            bVectorPass = false;
                        }
                        // The heading window result (bHeadingPass) is included from this position on.
                        if (bXCPass && bSNRPass && bDBVPass && bVectorPass && bHeadingPass)
                        {
                            m_NavTest2PassFail.Text = "Pass";
                            m_NavTest2PassFail.BackColor = Color.LightGreen;
                            StoreTankTestResultForcePass("3.21", "Nav Test 3 O'Clock Position", dHeading, m_LastNavText);
                        }
                        else
                        {
                            m_NavTest2PassFail.Text = "Fail";
                            m_NavTest2PassFail.BackColor = Color.Red;
                            StoreTankTestResultForceFail("3.21", "Nav Test 3 O'Clock Position", dHeading, m_LastNavText);
                        }
                        break;
                    }
                case 2:
                    {
                        m_NavPosition3Heading.Text = dHeading.ToString("f1");
                        if (m_DrawingNo.Text.Contains("8084") || m_DrawingNo.Text.Contains("8243"))
                        {
                            // Same turn calculation as position 2. With a reference of 370.0, a
                            // heading of 190.0 gives 180, inside the 170 to 190 window.
                            double dTurn = Math.Abs(m_HeadingValuePoistionA - dHeading);
                            if (dTurn > 360.0)
                            {
                                dTurn -= 360.0;
                            }
                            if (dTurn < 170.0 || dTurn > 190.0)
                            {
                                bHeadingPass = false;
                            }
                        }
                        bool bXCPass = StoreTankTestResult("3.32", "Nav Test 6 O'Clock Position", m_LastNavXC);
                        bool bSNRPass = StoreTankTestResult("3.33", "Nav Test 6 O'Clock Position", m_LastNavSNR);
                        bool bDBVPass = StoreTankTestResult("3.34", "Nav Test 6 O'Clock Position", m_LastNavDBV);
                        // At 6 o'clock, X must be no more than 0.1 and Y must be -0.8 or lower.
                        if (m_parsedDetailsNavigationReult.X > 0.1)
                        {
                            bVectorPass = false;
                        }
                        if (m_parsedDetailsNavigationReult.Y > -0.8)
                        {
                            bVectorPass = false;
                        }
                        if (bXCPass && bSNRPass && bDBVPass && bVectorPass && bHeadingPass)
                        {
                            m_NavTest3PassFail.Text = "Pass";
                            m_NavTest3PassFail.BackColor = Color.LightGreen;
                            StoreTankTestResultForcePass("3.31", "Nav Test 6 O'Clock Position", dHeading, m_LastNavText);
                        }
                        else
                        {
                            m_NavTest3PassFail.Text = "Fail";
                            m_NavTest3PassFail.BackColor = Color.Red;
                            StoreTankTestResultForceFail("3.31", "Nav Test 6 O'Clock Position", dHeading, m_LastNavText);
                        }
                        break;
                    }
                case 3:
                    {
                        m_NavPosition4Heading.Text = dHeading.ToString("f1");
                        if (m_DrawingNo.Text.Contains("8084") || m_DrawingNo.Text.Contains("8243"))
                        {
                            // Same turn calculation. With a reference of 370.0, a heading of 100.0
                            // gives 270, inside the 260 to 280 window.
                            double dTurn = Math.Abs(m_HeadingValuePoistionA - dHeading);
                            if (dTurn > 360.0)
                            {
                                dTurn -= 360.0;
                            }
                            if (dTurn < 260.0 || dTurn > 280.0)
                            {
                                bHeadingPass = false;
                            }
                        }
                        bool bXCPass = StoreTankTestResult("3.42", "Nav Test 9 O'Clock Position", m_LastNavXC);
                        bool bSNRPass = StoreTankTestResult("3.43", "Nav Test 9 O'Clock Position", m_LastNavSNR);
                        bool bDBVPass = StoreTankTestResult("3.44", "Nav Test 9 O'Clock Position", m_LastNavDBV);
                        // At 9 o'clock, X must be -0.8 or lower and Y no more than 0.1.
                        if (m_parsedDetailsNavigationReult.X > -0.8)
                        {
                            bVectorPass = false;
                        }
                        if (m_parsedDetailsNavigationReult.Y > 0.1)
                        {
                            bVectorPass = false;
                        }
                        if (bXCPass && bSNRPass && bDBVPass && bVectorPass && bHeadingPass)
                        {
                            m_NavTest4PassFail.Text = "Pass";
                            m_NavTest4PassFail.BackColor = Color.LightGreen;
                            StoreTankTestResultForcePass("3.41", "Nav Test 9 O'Clock Position", dHeading, m_LastNavText);
                        }
                        else
                        {
                            m_NavTest4PassFail.Text = "Fail";
                            m_NavTest4PassFail.BackColor = Color.Red;
                            StoreTankTestResultForceFail("3.41", "Nav Test 9 O'Clock Position", dHeading, m_LastNavText);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Appends the message and a CRLF to the status box, so messages build up in call order.
        /// Nothing in this method trims or clears the box.
        /// </summary>
        private void SetStatusText(string szMsg)
        {
            m_Status.Text = m_Status.Text + szMsg + "\r\n";
        }


        /// <summary>
        /// Fills the transmit and receive test pick lists from m_szDrawingNo, and from the revision
        /// for the first family. Each list is preselected by setting its Text to the first item.
        /// The branches are tried in order and matched by substring, so the first branch whose
        /// number appears anywhere in the drawing number wins. If no branch matches, no items are
        /// added and Text is left unchanged.
        /// </summary>
        private void PopulateTankTest()
        {
            m_TankTestTxTest.Items.Clear();
            // The 8084-000-04X6 variant is excluded here even though it contains 8084. That sends
            // it to the 12 to 20 kHz branch further down, shared with 8183.
            if ((m_szDrawingNo.Contains("8142") || m_szDrawingNo.Contains("8212") || m_szDrawingNo.Contains("8091") || m_szDrawingNo.Contains("8130") || m_szDrawingNo.Contains("8084") || m_szDrawingNo.Contains("8191") || m_szDrawingNo.Contains("8285") || m_szDrawingNo.Contains("8090") || m_szDrawingNo.Contains("8021") || m_szDrawingNo.Contains("8182")) && !m_szDrawingNo.Contains("8084-000-04X6"))
            {
                // Revision B gets five frequencies at three levels, 15 tests. Any other revision
                // gets five frequencies at five levels, 25 tests.
                if (m_cRevsion == "B")
                {
                    m_TankTestTxTest.Items.Add("Test 1 17khz @ 180dB");
                    m_TankTestTxTest.Items.Add("Test 2 20khz @ 180dB");
                    m_TankTestTxTest.Items.Add("Test 3 23khz @ 180dB");
                    m_TankTestTxTest.Items.Add("Test 4 26khz @ 180dB");
                    m_TankTestTxTest.Items.Add("Test 5 29khz @ 180dB");
                    m_TankTestTxTest.Items.Add("Test 6 17khz @ 190dB");
                    m_TankTestTxTest.Items.Add("Test 7 20khz @ 190dB");
                    m_TankTestTxTest.Items.Add("Test 8 23khz @ 190dB");
                    m_TankTestTxTest.Items.Add("Test 9 26khz @ 190dB");
                    m_TankTestTxTest.Items.Add("Test 10 29khz @ 190dB");
                    m_TankTestTxTest.Items.Add("Test 11 17khz @ 199dB");
                    m_TankTestTxTest.Items.Add("Test 12 20khz @ 199dB");
                    m_TankTestTxTest.Items.Add("Test 13 23khz @ 199dB");
                    m_TankTestTxTest.Items.Add("Test 14 26khz @ 199dB");
                    m_TankTestTxTest.Items.Add("Test 15 29khz @ 199dB");
                    // Each branch ends by setting Text to the exact string of its first item. The
                    // two must match character for character for that entry to be the one shown.
                    m_TankTestTxTest.Text = "Test 1 17khz @ 180dB";
                }
                else
                {
                    m_TankTestTxTest.Items.Add("Test 1 19khz @ 166dB");
                    m_TankTestTxTest.Items.Add("Test 2 23khz @ 166dB");
                    m_TankTestTxTest.Items.Add("Test 3 26khz @ 166dB");
                    m_TankTestTxTest.Items.Add("Test 4 29khz @ 166dB");
                    m_TankTestTxTest.Items.Add("Test 5 33khz @ 166dB");
                    m_TankTestTxTest.Items.Add("Test 6 19khz @ 178dB");
                    m_TankTestTxTest.Items.Add("Test 7 23khz @ 178dB");
                    m_TankTestTxTest.Items.Add("Test 8 26khz @ 178dB");
                    m_TankTestTxTest.Items.Add("Test 9 29khz @ 178dB");
                    m_TankTestTxTest.Items.Add("Test 10 33khz @ 178dB");
                    m_TankTestTxTest.Items.Add("Test 11 19khz @ 184dB");
                    m_TankTestTxTest.Items.Add("Test 12 23khz @ 184dB");
                    m_TankTestTxTest.Items.Add("Test 13 26khz @ 184dB");
                    m_TankTestTxTest.Items.Add("Test 14 29khz @ 184dB");
                    m_TankTestTxTest.Items.Add("Test 15 33khz @ 184dB");
                    m_TankTestTxTest.Items.Add("Test 16 19khz @ 187dB");
                    m_TankTestTxTest.Items.Add("Test 17 23khz @ 187dB");
                    m_TankTestTxTest.Items.Add("Test 18 26khz @ 187dB");
                    m_TankTestTxTest.Items.Add("Test 19 29khz @ 187dB");
                    m_TankTestTxTest.Items.Add("Test 20 33khz @ 187dB");
                    m_TankTestTxTest.Items.Add("Test 21 19khz @ 196dB");
                    m_TankTestTxTest.Items.Add("Test 22 23khz @ 196dB");
                    m_TankTestTxTest.Items.Add("Test 23 26khz @ 196dB");
                    m_TankTestTxTest.Items.Add("Test 24 29khz @ 196dB");
                    m_TankTestTxTest.Items.Add("Test 25 33khz @ 196dB");
                    m_TankTestTxTest.Text = "Test 1 19khz @ 166dB";
                }
                // This receive list is added for both revisions, after the revision-specific
                // transmit list.
                m_TankTestRxTest.Items.Add("Test 1 19.25khz II101");
                m_TankTestRxTest.Items.Add("Test 2 20.25khz II103");
                m_TankTestRxTest.Items.Add("Test 3 21.25khz II105");
                m_TankTestRxTest.Items.Add("Test 4 22.25khz II107");
                m_TankTestRxTest.Items.Add("Test 5 23.25khz II109");
                m_TankTestRxTest.Items.Add("Test 6 24.25khz II111");
                m_TankTestRxTest.Items.Add("Test 7 25.25khz II113");
                m_TankTestRxTest.Items.Add("Test 8 27.5khz IR113");
                m_TankTestRxTest.Items.Add("Test 9 28.5khz IR111");
                m_TankTestRxTest.Items.Add("Test 10 29.5khz IR109");
                m_TankTestRxTest.Items.Add("Test 11 30.5khz IR107");
                m_TankTestRxTest.Items.Add("Test 12 31.5khz IR105");
                m_TankTestRxTest.Items.Add("Test 13 32.5khz IR103");
                m_TankTestRxTest.Items.Add("Test 14 33.5khz IR101");
                m_TankTestRxTest.Text = "Test 1 19.25khz II101";
            }
            else if (m_szDrawingNo.Contains("8177"))
            {
                // 8177 has eight transmit tests at a single level and six receive tests.
                m_TankTestTxTest.Items.Add("Test 1 33khz @ 184dB");
                m_TankTestTxTest.Items.Add("Test 2 34khz @ 184dB");
                m_TankTestTxTest.Items.Add("Test 3 35khz @ 184dB");
                m_TankTestTxTest.Items.Add("Test 4 36khz @ 184dB");
                m_TankTestTxTest.Items.Add("Test 5 37khz @ 184dB");
                m_TankTestTxTest.Items.Add("Test 6 38khz @ 184dB");
                m_TankTestTxTest.Items.Add("Test 7 39khz @ 184dB");
                m_TankTestTxTest.Items.Add("Test 8 40khz @ 184dB");
                m_TankTestTxTest.Text = "Test 1 33khz @ 184dB";
                m_TankTestRxTest.Items.Add("Test 1 33.25khz II1701");
                m_TankTestRxTest.Items.Add("Test 2 34.25khz II1901");
                m_TankTestRxTest.Items.Add("Test 3 35.25khz II2101");
                m_TankTestRxTest.Items.Add("Test 4 36.25khz II2301");
                m_TankTestRxTest.Items.Add("Test 5 37.25khz II2501");
                m_TankTestRxTest.Items.Add("Test 6 38.25khz II2701");
                m_TankTestRxTest.Text = "Test 1 33.25khz II1701";
            }
            else if (m_szDrawingNo.Contains("8221"))
            {
                // 8221 has four frequencies at three levels, 12 transmit tests, and five HVR
                // receive tests.
                m_TankTestTxTest.Items.Add("Test 1 32khz @ 180dB");
                m_TankTestTxTest.Items.Add("Test 2 34khz @ 180dB");
                m_TankTestTxTest.Items.Add("Test 3 36khz @ 180dB");
                m_TankTestTxTest.Items.Add("Test 4 38khz @ 180dB");
                m_TankTestTxTest.Items.Add("Test 5 32khz @ 190dB");
                m_TankTestTxTest.Items.Add("Test 6 34khz @ 190dB");
                m_TankTestTxTest.Items.Add("Test 7 36khz @ 190dB");
                m_TankTestTxTest.Items.Add("Test 8 38khz @ 190dB");
                m_TankTestTxTest.Items.Add("Test 9 32khz @ 199dB");
                m_TankTestTxTest.Items.Add("Test 10 34khz @ 199dB");
                m_TankTestTxTest.Items.Add("Test 11 36khz @ 199dB");
                m_TankTestTxTest.Items.Add("Test 12 38khz @ 199dB");
                m_TankTestTxTest.Text = "Test 1 32khz @ 180dB";
                m_TankTestRxTest.Items.Add("Test 1 37.879khz HVR1");
                m_TankTestRxTest.Items.Add("Test 2 40.323khz HVR3");
                m_TankTestRxTest.Items.Add("Test 3 43.103khz HVR5");
                m_TankTestRxTest.Items.Add("Test 4 46.296khz HVR7");
                m_TankTestRxTest.Items.Add("Test 5 48.077khz HVR9");
                m_TankTestRxTest.Text = "Test 1 37.879khz HVR1";
            }
            else if (m_szDrawingNo.Contains("8183") || m_szDrawingNo.Contains("8084-000-04X6"))
            {
                m_TankTestTxTest.Items.Add("Test 1 12khz @ 180dB");
                m_TankTestTxTest.Items.Add("Test 2 14khz @ 180dB");
                m_TankTestTxTest.Items.Add("Test 3 16khz @ 180dB");
                m_TankTestTxTest.Items.Add("Test 4 18khz @ 180dB");
                m_TankTestTxTest.Items.Add("Test 5 20khz @ 180dB");
                m_TankTestTxTest.Items.Add("Test 6 12khz @ 190dB");
                m_TankTestTxTest.Items.Add("Test 7 14khz @ 190dB");
                m_TankTestTxTest.Items.Add("Test 8 16khz @ 190dB");
                m_TankTestTxTest.Items.Add("Test 9 18khz @ 190dB");
                m_TankTestTxTest.Items.Add("Test 10 20khz @ 190dB");
                m_TankTestTxTest.Items.Add("Test 11 12khz @ 199dB");
                m_TankTestTxTest.Items.Add("Test 12 14khz @ 199dB");
                m_TankTestTxTest.Items.Add("Test 13 16khz @ 199dB");
                m_TankTestTxTest.Items.Add("Test 14 18khz @ 199dB");
                m_TankTestTxTest.Items.Add("Test 15 20khz @ 199dB");
                m_TankTestTxTest.Text = "Test 1 12khz @ 180dB";
                m_TankTestRxTest.Items.Add("Test 1 14.00khz LMII1701");
                m_TankTestRxTest.Items.Add("Test 2 15.00khz LMII1901");
                m_TankTestRxTest.Items.Add("Test 3 16.00khz LMII2101");
                m_TankTestRxTest.Items.Add("Test 4 17.00khz LMII2301");
                m_TankTestRxTest.Items.Add("Test 5 18.00khz LMII2501");
                m_TankTestRxTest.Items.Add("Test 6 19.00khz LMII2701");
                m_TankTestRxTest.Text = "Test 1 14.00khz LMII1701";
            }
            else if (m_szDrawingNo.Contains("8243") || m_szDrawingNo.Contains("8317"))
            {
                // 8243 and 8317 reach this branch only when the drawing number matches none of the
                // numbers tested before it.
                m_TankTestTxTest.Items.Add("Test 1 17khz @ 184dB");
                m_TankTestTxTest.Items.Add("Test 2 20khz @ 184dB");
                m_TankTestTxTest.Items.Add("Test 3 23khz @ 184dB");
                m_TankTestTxTest.Items.Add("Test 4 26khz @ 184dB");
                m_TankTestTxTest.Items.Add("Test 5 29khz @ 184dB");
                m_TankTestTxTest.Text = "Test 1 17khz @ 184dB";
                m_TankTestRxTest.Items.Add("Test 1 20.50khz IR1801");
                m_TankTestRxTest.Items.Add("Test 2 22.50khz IR2001");
                m_TankTestRxTest.Items.Add("Test 3 24.50khz IR2201");
                m_TankTestRxTest.Items.Add("Test 4 26.50khz IR2401");
                m_TankTestRxTest.Items.Add("Test 5 28.50khz IR2601");
                m_TankTestRxTest.Items.Add("Test 6 30.50khz IR2801");
                m_TankTestRxTest.Items.Add("Test 7 32.50khz IR3001");
                m_TankTestRxTest.Text = "Test 1 20.50khz IR1801";
            }
        }

        /// <summary>
        /// Fills the transmit hydrophone list and the receive projector list from the calibrated
        /// devices the Mpdb client reports. It then selects the first of each and updates their
        /// validity labels. When there is no client, or it is not connected, nothing changes.
        /// </summary>
        private void PopulateHydroponeAndProjectorList()
        {
            if (m_MPDB != null && m_MPDB.IsConnectedToDataBase())
            {
                string[] szTDCRs = m_MPDB.ListCalibratedTDCRs(MpdbClient.eTDCRType.eHydrophone);
                int iFirst = 0;
                // The loop stops at Length - 2, so the last returned entry is not added. With four
                // names, indices 0, 1 and 2 are added. The selected text is still index 0.
                int iLast = szTDCRs.Length - 2;
                int i = iFirst;
                while (i <= iLast)
                {
                    m_TxSourceHydrophone.Items.Add(szTDCRs[i].ToString());
                    i = i + 1;
                }
                m_TxSourceHydrophone.Text = szTDCRs[0].ToString();
                // Runs right after the selection so the transmit validity label matches the
                // hydrophone now shown.
                CheckProjectorCal();
                // 8183 and the 8084-000-04X6 variant use the plain projector type, 8221 uses HVR,
                // and every other drawing uses LMI. 8183 and 8221 are tested against
                // m_DrawingNo.Text, while the variant is tested against m_szDrawingNo.
                if (!m_DrawingNo.Text.Contains("8183") && !m_szDrawingNo.Contains("8084-000-04X6"))
                {
                    if (m_DrawingNo.Text.Contains("8221"))
                    {
                        szTDCRs = m_MPDB.ListCalibratedTDCRs(MpdbClient.eTDCRType.eProjectorHVR);
                        // The type is kept in m_eProjectorCalType because CheckHydrophoneCal reads
                        // it. It must therefore be set before the check at the end of this method.
                        m_eProjectorCalType = MpdbClient.eTDCRType.eProjectorHVR;
                    }
                    else
                    {
                        szTDCRs = m_MPDB.ListCalibratedTDCRs(MpdbClient.eTDCRType.eProjectorLMI);
                        m_eProjectorCalType = MpdbClient.eTDCRType.eProjectorLMI;
                    }
                }
                else
                {
                    szTDCRs = m_MPDB.ListCalibratedTDCRs(MpdbClient.eTDCRType.eProjector);
                    m_eProjectorCalType = MpdbClient.eTDCRType.eProjector;
                }
                iFirst = 0;
                // Same bounds as the hydrophone loop: every projector name except the last is
                // added.
                iLast = szTDCRs.Length - 2;
                i = iFirst;
                while (i <= iLast)
                {
                    m_RxSensProjector.Items.Add(szTDCRs[i].ToString());
                    i = i + 1;
                }
                m_RxSensProjector.Text = szTDCRs[0].ToString();
                // Runs only after m_eProjectorCalType has been set above, so the receive check
                // uses the type that matches the current drawing.
                CheckHydrophoneCal();
            }
        }

        private void PopulateHydrophoneList()
        {
        }

        /// <summary>
        /// Checks the calibration of the hydrophone selected in the transmit source list. It passes
        /// 0.0 and ignores the returned devId. The update control is enabled only when the check
        /// succeeds, and the label turns green or red to match.
        /// </summary>
        private void CheckProjectorCal()
        {
            if (m_MPDB != null && m_MPDB.IsConnectedToDataBase())
            {
                MpdbClient.eTDCRType type = MpdbClient.eTDCRType.eHydrophone;
                double devId = 0.0;
                if (m_MPDB != null && m_MPDB.CheckTDCRCal(m_TxSourceHydrophone.Text, type, 0.0, out devId))
                {
                    m_TxSourceUpdate.Enabled = true;
                    m_TxSourceCalValid.Text = "VALID";
                    m_TxSourceCalValid.BackColor = Color.LightGreen;
                }
                else
                {
                    m_TxSourceUpdate.Enabled = false;
                    m_TxSourceCalValid.Text = "INVALID";
                    m_TxSourceCalValid.BackColor = Color.Red;
                }
            }
        }

        /// <summary>
        /// Checks the projector selected in the receive list against m_eProjectorCalType. It
        /// therefore relies on PopulateHydroponeAndProjectorList having set that type for the
        /// current drawing. Unlike CheckProjectorCal, it only updates the label and enables no
        /// control.
        /// </summary>
        private void CheckHydrophoneCal()
        {
            if (m_MPDB != null && m_MPDB.IsConnectedToDataBase())
            {
                double devId = 0.0;
                // The 0.0 argument and the discarded devId follow the same pattern as the transmit
                // check. Only the returned bool decides the label.
                if (m_MPDB.CheckTDCRCal(m_RxSensProjector.Text, m_eProjectorCalType, 0.0, out devId))
                {
                    m_RxSensProjectorCal.Text = "VALID";
                    m_RxSensProjectorCal.BackColor = Color.LightGreen;
                }
                else
                {
                    m_RxSensProjectorCal.Text = "INVALID";
                    m_RxSensProjectorCal.BackColor = Color.Red;
                }
            }
        }
    }
}
