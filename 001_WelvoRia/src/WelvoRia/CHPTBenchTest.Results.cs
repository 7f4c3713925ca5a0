/*
 * Builds the phase calibration table of the PDF bench test report, saves test outcomes to the
 * production database, and handles timeouts of the port 2 and reset tests. The PDF method reads
 * m_CalibrationResults and adds one page to m_PDFPages. It shares m_newPdfPage, m_PDFCurrentY and
 * m_PDFtable with the rest of the report code. Each storage method finds the test uid by test
 * number in m_LocalResultsHolder and saves only when the update checkbox is checked. TimeoutTests
 * acts on the m_bTestingPort2 and m_bResetTest flags, which other code sets, and stops
 * m_BTTimerCommsCheck when it records a failure.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Timers;
using System.IO.Ports;
using Mpdb;

namespace WelvoRia
{
    public partial class CHPTBenchTest : Form
    {

        #region " PDF report "

        /// <summary>
        /// Returns false only for an element count other than 5, 7 or 13. It returns true without
        /// writing anything when the results or their frequency array are null.
        /// </summary>
        private bool WriteLoopbackCaldetailsToPDF()
        {
            int[] pColumnWidths;
            int nCols;

            if (m_CalibrationResults != null)
            {
                if (m_CalibrationResults.pFreq != null)
                {
                    nCols = 10;
                    // There are five fixed columns (Freq, Time, XC, SNR, DBV) plus one column per
                    // element, so 5 elements give 10 columns, 7 give 12 and 13 give 18.
                    switch (m_CalibrationResults.nElements)
                    {
                        case 5:
                            pColumnWidths = new int[] { 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 };
                            break;

                        case 7:
                            nCols = 12;
                            pColumnWidths = new int[] { 10, 10, 10, 10, 10, 7, 7, 7, 7, 7, 7, 7 };
                            break;

                        case 13:
                            nCols = 18;
                            pColumnWidths = new int[] { 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5 };
                            break;

                        default:
                            return false;
                    }

                    // Results table


                    Gios.Pdf.PdfPage newPdfPage = (Gios.Pdf.PdfPage)m_PDFBenchTestReport.NewPage();
                    m_newPdfPage = newPdfPage;
                    // Y 40 is where the table starts on the new page, and the table area is sized
                    // from it further down.
                    m_PDFCurrentY = 40;
                    m_PDFPages.Add(newPdfPage);

                    // table

                    m_PDFtable = (Gios.Pdf.PdfTable)m_PDFBenchTestReport.NewTable(m_PDFFontRegular, m_CalibrationResults.pFreq.Length + 1, nCols, 2);

                    // The table was created with pFreq.Length + 1 rows, so row 0 holds the column
                    // captions and row i + 1 holds frequency i.
                    m_PDFtable.HeadersRow.SetColors(System.Drawing.Color.Black, System.Drawing.Color.Gainsboro);
                    m_PDFtable.SetColors(System.Drawing.Color.Black, System.Drawing.Color.White);
                    m_PDFtable.SetBorders(System.Drawing.Color.Black, 1, Gios.Pdf.BorderType.CompleteGrid);
                    m_PDFtable.SetColumnsWidth(pColumnWidths);
                    m_PDFtable.HeadersRow[0].ColSpan = 10;
                    m_PDFtable.HeadersRow[0].SetFont(m_PDFFontBold);
                    m_PDFtable.HeadersRow[0].SetContent("Phase calibration results");

                    for (int i = 0; i < nCols; i++)
                    {
                        ((Gios.Pdf.PdfCellRange)m_PDFtable.Columns[i]).SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                    }
                    m_PDFtable.Cell(0, 0).SetContent("Freq");
                    m_PDFtable.Cell(0, 1).SetContent("Time");
                    m_PDFtable.Cell(0, 2).SetContent("XC  ");
                    m_PDFtable.Cell(0, 3).SetContent("SNR ");
                    m_PDFtable.Cell(0, 4).SetContent("DBV ");

                    m_PDFtable.Cell(0, 5).SetContent("A   ");
                    m_PDFtable.Cell(0, 6).SetContent("B   ");
                    m_PDFtable.Cell(0, 7).SetContent("C   ");
                    m_PDFtable.Cell(0, 8).SetContent("D   ");
                    m_PDFtable.Cell(0, 9).SetContent("E   ");

                    // Element captions run from A in column 5, so 7 elements add F and G, and 13
                    // elements add H to M, which ends at column 17.
                    if (m_CalibrationResults.nElements > 5)
                    {
                        m_PDFtable.Cell(0, 10).SetContent("F   ");
                        m_PDFtable.Cell(0, 11).SetContent("G   ");
                    }
                    if (m_CalibrationResults.nElements > 7)
                    {
                        m_PDFtable.Cell(0, 12).SetContent("H   ");
                        m_PDFtable.Cell(0, 13).SetContent("I   ");
                        m_PDFtable.Cell(0, 14).SetContent("J   ");
                        m_PDFtable.Cell(0, 15).SetContent("K   ");
                        m_PDFtable.Cell(0, 16).SetContent("L   ");
                        m_PDFtable.Cell(0, 17).SetContent("M   ");
                    }

                    // pTimeOffset, pXCValue, pSNRValue and pDBVValue must each hold at least
                    // pFreq.Length entries. pPhaseOffset is indexed as [element, frequency].
                    for (int i = 0; i < m_CalibrationResults.pFreq.Length; i++)
                    {
                        int index = i + 1;
                        double freq = m_CalibrationResults.pFreq[i];
                        // Frequency and time are shown without decimals, while the other values
                        // are shown with two.
                        m_PDFtable.Cell(index, 0).SetContent(freq.ToString("f0"));

                        double t = m_CalibrationResults.pTimeOffset[i];
                        m_PDFtable.Cell(index, 1).SetContent(t.ToString("f0"));

                        double XCValue = m_CalibrationResults.pXCValue[i];
                        m_PDFtable.Cell(index, 2).SetContent(XCValue.ToString("f2"));

                        double SNRValue = m_CalibrationResults.pSNRValue[i];
                        m_PDFtable.Cell(index, 3).SetContent(SNRValue.ToString("f2"));

                        double DBVValue = m_CalibrationResults.pDBVValue[i];
                        m_PDFtable.Cell(index, 4).SetContent(DBVValue.ToString("f2"));
                        for (int j = 0; j < m_CalibrationResults.nElements; j++)
                        {
                            double value = m_CalibrationResults.pPhaseOffset[j, i];
                            // Element j goes to column j + 5, so element 0 lands under "A" and
                            // element 12 under "M".
                            m_PDFtable.Cell(index, j + 5).SetContent(value.ToString("f2"));
                        }
                    }

                    Gios.Pdf.PdfTablePage newTablePage;
                    double newY = m_PDFCurrentY;
                    // The area starts at x 20 with width 160, and its height is 277 minus the
                    // current Y, which gives 237 for the Y of 40 set above.
                    Gios.Pdf.PdfArea newPdfArea = new Gios.Pdf.PdfArea(m_PDFBenchTestReport, 20, newY, 160, 277 - newY, true);
                    newTablePage = (Gios.Pdf.PdfTablePage)m_PDFtable.CreateTablePage(newPdfArea);
                    m_newPdfPage.Add(newTablePage);
                }
            }
            return true;
        }

        #endregion

        #region "Pass Fail test storage"


        /// <summary>
        /// Always saves the result as a pass, whatever its value, and always returns true. Nothing
        /// is written unless a results holder exists and the update box is checked.
        /// </summary>
        private bool StoreTankTestResultForcePass(string szTest, string Description, double result, string szResultText)

        {
            int iTestUid;
            bool bRetVal = true;

            if (m_LocalResultsHolder != null && m_UpdateMPDB.Checked)
            {
                iTestUid = 0;
                MpdbHelpers.GetTestUidByTestNumber(m_LocalResultsHolder, szTest, out iTestUid);
                m_MPDB.SaveSingleResultToMpdb(m_szSerialNo, iTestUid, true, result, szResultText, m_szUser);
            }
            return bRetVal;
        }

        /// <summary>
        /// Same as the forced pass, but the result is saved as a fail. It still returns true.
        /// </summary>
        private bool StoreTankTestResultForceFail(string szTest, string Description, double result, string szResultText)

        {
            int iTestUid;
            bool bRetVal = true;

            if (m_LocalResultsHolder != null && m_UpdateMPDB.Checked)
            {
                iTestUid = 0;
                MpdbHelpers.GetTestUidByTestNumber(m_LocalResultsHolder, szTest, out iTestUid);
                m_MPDB.SaveSingleResultToMpdb(m_szSerialNo, iTestUid, false, result, szResultText, m_szUser);
            }
            return bRetVal;
        }


        /// <summary>
        /// Pass is decided by an inclusive range check, so with thresholds 1.0 and 2.0 a result of
        /// 2.0 passes and 2.01 fails. When the database is not connected, no thresholds are read
        /// and the result counts as a pass. The pass/fail value is returned even when nothing is
        /// saved.
        /// </summary>
        private bool StoreTankTestResult(string szTest, string Description, double result, string szResultText)
        {
            double dLowerThreshold;
            double dUpperThreshold;
            int iTestUid;
            bool bTestResult;
            dLowerThreshold = 0.0;
            dUpperThreshold = 0.0;
            bTestResult = true;

            if (m_MPDB != null && m_MPDB.IsConnectedToDataBase() == true)
            {
                MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, szTest, out dLowerThreshold, out dUpperThreshold);
                if (result >= dLowerThreshold && result <= dUpperThreshold)
                {
                    bTestResult = true;
                }
                else
                {
                    bTestResult = false;
                }
            }

            if (m_LocalResultsHolder != null && m_UpdateMPDB.Checked)
            {
                iTestUid = 0;
                MpdbHelpers.GetTestUidByTestNumber(m_LocalResultsHolder, szTest, out iTestUid);
                m_MPDB.SaveSingleResultToMpdb(m_szSerialNo, iTestUid, bTestResult, result, szResultText, m_szUser);
            }
            return bTestResult;
        }

        #endregion

        #region " Timed Events "

        /// <summary>
        /// Only one branch runs per call, and the port 2 test is checked before the reset test.
        /// </summary>
        private void TimeoutTests()
        {
            bool bTestResult = true;
            if (m_bTestingPort2)
            {
                // Records test 1.05 with the failure text, stops the comms check timer and shows
                // Failed in red. Clearing the flag keeps later timeouts out of this branch.
                StoreTestResult("1.05", "Port 2 Test", 0, 0.0, "Port 2 communications test failed");
                m_BTTimerCommsCheck.Enabled = false;
                m_BTPort2Result.Text = "Failed";
                m_BTPort2Result.BackColor = System.Drawing.Color.Red;
                m_bTestingPort2 = false;
            }
            else if (m_bResetTest)
            {
                // bTestResult is always true here, so this checks whether m_bResetMagicPacket is
                // set. On the first timeout with it set, the flag is cleared and a "PORT" telegram
                // is posted to the current port. m_bResetTest stays set, so a later timeout
                // records the failure unless other code clears that flag first.
                if (m_bResetMagicPacket == bTestResult)
                {
                    m_bResetMagicPacket = false;
                    CCommsTelegram telegram = new CCommsTelegram("PORT\r\n");
                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);

                }
                else
                {
                    // Records test 4.1 as failed, stops the timer, shows Failed in red and ends
                    // the reset test.
                    StoreTestResult("4.1", "Reset operation", 0, 0.0, "Reset Failed ");
                    m_BTTimerCommsCheck.Enabled = false;
                    m_ResetResult.Text = "Failed";
                    m_ResetResult.BackColor = System.Drawing.Color.Red;
                    m_bResetTest = false;
                    // The admittance tool is shown on a thread pool thread, not on the calling
                    // thread, and only when the drawing number does not contain "8263".
                    if (!(m_szDrawingNo.Contains("8263")))
                    {
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ShowAdmittanceTool));
                    }
                }
            }
        }





        #endregion "Timed Events"
    }
}
