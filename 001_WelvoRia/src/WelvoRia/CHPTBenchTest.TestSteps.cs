using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Gios.Pdf;
using Mpdb;
using Mpdb.Client;

namespace WelvoRia
{
    /// <summary>
    /// Tank sub-tests, in the order of the tank tab's pages.
    /// </summary>
    public enum eTankTests
    {
        TANKTEST_TX = 0,
        TANKTEST_RX = 1,
        TANKTEST_NOISE = 2,
        TANKTEST_NAV = 3,
        TANKTEST_REPTEST = 4,
    }

    public partial class CHPTBenchTest
    {
        // Tank test entries: "Test 3 23khz @ 180dB" (Tx: frequency, level) and "Test 2 20.25khz II103"
        // (Rx: frequency, channel). The test number N gives the result number: Tx 1.N, Rx 2.N.
        private static readonly Regex TankTestLookup = new Regex(@"Test (?<N>\d+) (?<F>[\d.]+)khz (@ (?<L>\d+)dB|(?<C>\w+))", RegexOptions.CultureInvariant);

        /// <summary>
        /// Starts the bench chain: the previous run's results and boxes are cleared and self test one
        /// is requested. Each reply then sends the next command (EventHandler).
        /// </summary>
        private void m_TestOneClick(object sender, EventArgs e)
        {
            m_PDFResults = new ResultToWrite[0];
            m_CalibrationResults = null;
            mb_ReadyToSave = false;
            m_bResetTest = false;
            m_bResetMagicPacket = false;
            m_szLogFileTxt = "";
            foreach (TextBox box in new TextBox[] { m_UID, m_FirmwareVersion, m_FPGAVersion, m_AcousticAddress, m_AdmitanceResult,
                m_RXA, m_RXB, m_ArrayDiameter, m_Elements, m_I2C, m_LAN, m_FL, m_3V3, m_5V, m_Minus5V, m_VB1, m_VB2, m_BTTxResult,
                m_BTNoiseA, m_BTNoiseB, m_BTNoiseC, m_BTNoiseD, m_BTNoiseE, m_BTNoiseF, m_BTNoiseG, m_CALLResult, m_CKHWResult,
                m_Inliconmeter, m_ResetResult, m_Admittance })
            {
                box.Text = "";
                box.BackColor = SystemColors.Window;
            }
            SetStatusText("Starting self test one");
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, new CCommsTelegram("STST:1"));
        }

        /// <summary>
        /// Once the serial number has given a known drawing the unit is identified: the tank tab opens,
        /// results may go to the database when the procedure's table is loaded, and the calibrated
        /// hydrophones and projectors are listed.
        /// </summary>
        private void UnitIdentified()
        {
            m_TabTankTest.Enabled = true;
            m_UpdateMPDB.Enabled = m_LocalResultsHolder != null;
            m_TxSourceHydrophone.Items.Clear();
            m_RxSensProjector.Items.Clear();
            PopulateHydroponeAndProjectorList();
        }

        /// <summary>
        /// Saves one bench result to the database (when "Update MPDB" is ticked and the procedure's
        /// table is loaded) and keeps it for the PDF report. The reset result (4.1) ends the bench
        /// chain, so the report may be saved from then on. Always returns true.
        /// </summary>
        private bool StoreTestResult(string szTest, string Description, int nPass, double result, string szResultText)
        {
            if (m_LocalResultsHolder != null && m_UpdateMPDB.Checked)
            {
                int nTestUid;
                MpdbHelpers.GetTestUidByTestNumber(m_LocalResultsHolder, szTest, out nTestUid);
                m_MPDB.SaveSingleResultToMpdb(m_szSerialNo, nTestUid, nPass != 0, result, szResultText, m_szUser);
            }

            if (m_PDFResults == null)
                m_PDFResults = new ResultToWrite[0];
            Array.Resize(ref m_PDFResults, m_PDFResults.Length + 1);
            m_PDFResults[m_PDFResults.Length - 1] = new ResultToWrite { szTest = szTest, Description = Description, szPass = nPass != 0 ? "Pass" : "Fail", szResultText = szResultText };

            if (szTest == "4.1")
                mb_ReadyToSave = true;
            return true;
        }

        /// <summary>
        /// A tank result whose text is its value; judged against the procedure's limits.
        /// </summary>
        private bool StoreTankTestResult(string szTest, string Description, double result)
        {
            return StoreTankTestResult(szTest, Description, result, result.ToString("f2"));
        }

        /// <summary>
        /// Runs on a pool thread at the end of the bench chain; the admittance tool is opened on the
        /// window's own thread and runs its test straight away.
        /// </summary>
        private void ShowAdmittanceTool(object o)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ShowAdmittanceToolUI(ShowAdmittanceTool), new object[] { o });
                return;
            }
            SetStatusText("Starting admittance test");
            m_CAdmittanceTool = new CAdmittanceTool(true, m_MPDB, true);
        }

        /// <summary>
        /// Writes the bench results kept by StoreTestResult, then the loopback calibration table, to
        /// szFileName + ".pdf", and the comms log of the run to szFileName + ".txt".
        /// </summary>
        private void SavePDFReport(string szFileName)
        {
            if (!WritePDFReportSettings())
                return;
            foreach (ResultToWrite r in m_PDFResults)
                WriteTestEntryToPDFReport(r.szTest, r.Description, r.szPass, r.szResultText, false);
            // An entry of another group puts the last open table on the page.
            WriteTestEntryToPDFReport(m_nPDFCurrentTestGroup == 1 ? "2." : "1.", "", "", "", true);
            WriteLoopbackCaldetailsToPDF();
            try
            {
                foreach (PdfPage page in m_PDFPages)
                    page.SaveToDocument();
                m_PDFBenchTestReport.SaveToFile(szFileName + ".pdf");
                File.WriteAllText(szFileName + ".txt", m_szLogFileTxt);
                SetStatusText("Report saved to " + szFileName + ".pdf");
            }
            catch (Exception)
            {
                MessageBox.Show("Failed to write to PDF file");
            }
        }

        private static double TankTestFrequency(Match m)
        {
            return double.Parse(m.Groups["F"].Value, CultureInfo.InvariantCulture) * 1000.0;
        }

        /// <summary>
        /// Puts the unit in its receive test on the selected Rx test's channel (or takes it out) and
        /// starts (or stops) the pings of the calibration transmitter, with the reply count cleared.
        /// </summary>
        private void RxTestSetup(bool bStart)
        {
            Match m = TankTestLookup.Match(m_TankTestRxTest.Text);
            m_TTTimerRxSens.Enabled = false;
            m_TTRxSensNumberRxed = 0;
            m_TTRxSensExpectedRxed = 0;
            Module1.nh = 0;
            m_TankTestRxProgress.Value = 0;
            string szCommand = (bStart && m.Success) ? "RXTST:" + m.Groups["C"].Value : "RXTST:OFF";
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, new CCommsTelegram(szCommand));
            m_TTTimerRxSens.Enabled = bStart;
        }

        /// <summary>
        /// Makes the unit transmit the selected Tx test's tone at its level (sent every timer tick
        /// while the Tx page is shown).
        /// </summary>
        private void SendTxToneCommand()
        {
            Match m = TankTestLookup.Match(m_TankTestTxTest.Text);
            if (!m.Success || !m.Groups["L"].Success)
                return;
            string szCommand = "TXTST:F" + TankTestFrequency(m).ToString("f0", CultureInfo.InvariantCulture) + ",SPL" + m.Groups["L"].Value;
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, new CCommsTelegram(szCommand));
        }

        /// <summary>
        /// Source level in dB re 1uPa @ 1m from the hydrophone's pk-pk volts at the range:
        /// 20log10(Vrms) - M + 20log10(range), M being the hydrophone's calibrated sensitivity
        /// (dB re 1V/uPa) at the test frequency. With store, it is judged and saved as result 1.N.
        /// </summary>
        private void CalculateTxSourceLevel(bool store)
        {
            Match m = TankTestLookup.Match(m_TankTestTxTest.Text);
            double dSensitivity = 0.0;
            if (!m.Success || m_MPDB == null || m_Voltage.Value <= 0 || m_TxRange.Value <= 0 ||
                !m_MPDB.CheckTDCRCal(m_TxSourceHydrophone.Text, MpdbClient.eTDCRType.eHydrophone, TankTestFrequency(m), out dSensitivity))
            {
                m_TxSourceResult.Text = "";
                return;
            }
            double dLevel = 20 * Math.Log10((double)m_Voltage.Value / (2 * Math.Sqrt(2))) - dSensitivity + 20 * Math.Log10((double)m_TxRange.Value);
            m_TxSourceResult.Text = dLevel.ToString("f1");
            if (store)
            {
                bool bPass = StoreTankTestResult("1." + m.Groups["N"].Value, "Tx source level, " + m_TankTestTxTest.Text, dLevel);
                ShowTankTestResult(m_TxSourceResultPassFail, m_TxSourceResults, m_TankTestTxTest.Text, dLevel, bPass, null);
            }
        }

        /// <summary>
        /// Level in dB re 1uPa reaching the unit from the projector's pk-pk volts at the range:
        /// TVR + 20log10(Vrms) - 20log10(range), TVR being the projector's calibrated transmit response
        /// (dB re 1uPa/V @ 1m) at the test frequency. The unit passes at that level only if it answered
        /// every ping (the reply bar is full); with store it is saved as result 2.N.
        /// </summary>
        private void CalculateRxSensitivity(bool store)
        {
            Match m = TankTestLookup.Match(m_TankTestRxTest.Text);
            double dResponse = 0.0;
            if (!m.Success || m_MPDB == null || m_RxSensProjectorVoltage.Value <= 0 || m_RxSensProjectorRange.Value <= 0 ||
                !m_MPDB.CheckTDCRCal(m_RxSensProjector.Text, m_eProjectorCalType, TankTestFrequency(m), out dResponse))
            {
                m_RxSensPassFailValue.Text = "";
                return;
            }
            double dLevel = dResponse + 20 * Math.Log10((double)m_RxSensProjectorVoltage.Value / (2 * Math.Sqrt(2))) - 20 * Math.Log10((double)m_RxSensProjectorRange.Value);
            m_RxSensPassFailValue.Text = dLevel.ToString("f1") + "dB";
            if (store)
            {
                string szTest = "2." + m.Groups["N"].Value, szDescription = "Rx sensitivity, " + m_TankTestRxTest.Text;
                string szReplies = (m_TTRxSensNumberRxed * 10).ToString() + "% replies";
                bool bPass = false;
                if (m_TTRxSensNumberRxed >= 10)
                    bPass = StoreTankTestResult(szTest, szDescription, dLevel, szReplies);
                else
                    StoreTankTestResultForceFail(szTest, szDescription, dLevel, szReplies);
                ShowTankTestResult(m_RxSensPassFail, m_RxSourceResults, m_TankTestRxTest.Text, dLevel, bPass, szReplies);
            }
        }

        private void ShowTankTestResult(TextBox passFail, ListView results, string szTest, double dLevel, bool bPass, string szReplies)
        {
            passFail.Text = bPass ? "Passed" : "Failed";
            passFail.BackColor = bPass ? Color.LightGreen : Color.Red;
            ListViewItem item = results.Items.Add(szTest);
            item.SubItems.Add(dLevel.ToString("f1"));
            if (szReplies != null)
                item.SubItems.Add(szReplies);
            item.SubItems.Add(passFail.Text);
        }
    }
}
