/*
 * Builds a PDF test report for the connected unit when the report control is clicked, after the
 * user picks a destination folder. The first page holds logos, a tick or cross for the overall
 * result with one reason line, four rows of header fields, and then tables for unit status,
 * settings, battery, sensors and hardware identification. The second page holds the stored
 * communication log strings, and each page then gets a footer with the local time and "n of
 * total". Every value comes from state the control already holds: the last parsed command objects,
 * the IDS reply lines, the report log strings and the text of on-screen labels. Positions are in
 * millimetres, and a running vertical position nYPos places each table below the one before it.
 * Any exception, such as a missing image file or a null command object, ends the report with a
 * single message box.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Gios.Pdf;
using EUNITTYPE = WelvoRia.EUnitType;


namespace WelvoRia
{
    /// <summary>
    /// CTransponderSetup
    /// 
    /// This implements the Transponder Setup
    /// 
    /// </summary>
    public partial class CTransponderSetup : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Produces the whole report in one pass. It reads the control's fields without changing
        /// any of them except the remembered folder, so clicking again writes another file from the
        /// same data unless those fields were updated in between.
        /// </summary>
        private void m_GenerateReportClick(object sender, EventArgs e)
        {
            // Stays true throughout. The tick-or-cross choice compares the computed verdict
            // against it, so a true verdict gives the tick.
            bool bSuccess = true;
            // Everything from showing the dialog to opening the saved file is inside this try. A
            // failure at any step, such as an image file missing from the images folder, abandons
            // the rest of the report and shows the message at the bottom.
            try
            {
                FolderBrowserDialog DialogE = new FolderBrowserDialog();
                {
                    // Opens the folder browser at the folder chosen last time. m_szLastDirectory
                    // is only updated after OK, so cancelling keeps the previous folder for next
                    // time.
                    DialogE.SelectedPath = m_szLastDirectory;

                    // Cancelling the dialog skips everything: no file is written and no message is
                    // shown.
                    if (DialogE.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        
                        m_szLastDirectory = DialogE.SelectedPath;

                        // Create a new document in Portrait with A4 size
                        PdfDocument myPDF;
                        Font myfont2;
                        PdfPage Pg;
                        Font myheaderfont, mySmallfont, myBoldfont;
                        Bitmap objBitmap = null;
                        PdfImage objImage = null;
                        string szfilename;
                        PdfTable tPdfTable;
                        PdfTablePage tPdfTablePage;
                        PdfTextArea tPdfTextArea;
                        PdfArea Ara;
                        CVSCommand VSCommand;
                        int i;

                        StringBuilder sb = new StringBuilder();
                        // The file path is the chosen folder, a fixed prefix and
                        // m_szUnitSettingsUID joined directly. For example, a UID of "1234" gives
                        // "<folder>\6G TestReport UID1234" before the timestamp suffix is added.
                        sb.Append(System.IO.Path.Combine(DialogE.SelectedPath, "6G TestReport UID" + m_szUnitSettingsUID));
                        // dtTime is UTC and feeds both the filename and the UTC Date row. dt is
                        // the same instant converted to local time and is used for the Local Date
                        // row and the page footers.
                        DateTime dtTime = DateTime.UtcNow;

                        DateTime dt = dtTime.ToLocalTime();

                        // Appends the UTC time as fourteen digits in brackets, followed by ".pdf".
                        // The digits are the four-digit year, then two digits each for month, day,
                        // hour, minute and second. D2 pads single digits with a zero, so the names
                        // have a fixed width and sort in time order; two reports made within the
                        // same second get the same name.
                        sb.AppendFormat(" ({0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}).pdf", dtTime.Year, dtTime.Month, dtTime.Day, dtTime.Hour, dtTime.Minute, dtTime.Second);
                        szfilename = sb.ToString();

                        // Starts the document on A4 pages, which all pages created below use.
                        myPDF = new PdfDocument(PdfDocumentFormat.A4);

                        // 72 divided by 25.4 converts millimetres to PDF points of 1/72 inch.
                        // Every position and size passed to PdfArea and Add below is therefore in
                        // millimetres. An A4 page is then 210 by 297, which is why tables stop at
                        // y 277 and the footer sits at y 280.
                        myPDF.SetScaleFactor(2.834645669291339);



                        // The body text is 9pt regular Arial, the log table uses 6pt, labels use
                        // 9pt bold and the title uses 24pt bold. The 11pt header font is replaced
                        // by the bold font before any table uses it.
                        myfont2 = new Font("Arial", 9, FontStyle.Regular);
                        mySmallfont = new Font("Arial", 6, FontStyle.Regular);
                        myBoldfont = new Font("Arial", 9, FontStyle.Bold);
                        myheaderfont = new Font("Arial", 11, FontStyle.Bold);
                        Font myTitlefont = new Font("Arial", 24, FontStyle.Bold);

                        // to save as much as a page at a time, an array is needed to remember them
                        ArrayList szPageArray = new ArrayList();


                        // Every page is kept in szPageArray. The footer needs the total page
                        // count, which is only known after the last page exists, and each page is
                        // committed to the document in that final loop.
                        Pg = myPDF.NewPage();
                        szPageArray.Add(Pg);

                        // look where to write things
                        Ara = new PdfArea(myPDF, 25f, 28f, 140f, 10f, true);
                        // The title is centred in a box 140 wide and 10 high starting at x 25, y
                        // 28, and carries the same UID as the filename.
                        tPdfTextArea = new PdfTextArea(myTitlefont, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.MiddleCenter, "6G Test Report " + m_szUnitSettingsUID);
                        Pg.Add(tPdfTextArea);


                        // try aload an image type logo
                        objBitmap = null;
                        objImage = null;
                        // Picks a product picture from the unit type. LPT and LPT7 share one
                        // picture, and so do WSM and WSM6PLUS. Any type not listed falls to
                        // default and leaves objBitmap null, so no picture is drawn. A listed type
                        // whose file is absent makes the Bitmap constructor throw, and that ends
                        // the whole report in the catch.
                        switch (m_eUnitType)
                        {
                            case EUNITTYPE.COMPATT6:
                                objBitmap = new Bitmap(Application.StartupPath + "/" + "images/Compatt6.bmp");
                                break;
                            case EUNITTYPE.COMPATT7:
                                objBitmap = new Bitmap(Application.StartupPath + "/" + "images/Compatt7.bmp");
                                break;
                            case EUNITTYPE.LPT:
                            case EUNITTYPE.LPT7:
                                objBitmap = new Bitmap(Application.StartupPath + "/" + "images/LPT.bmp");
                                break;
                            case EUNITTYPE.HPT:
                                objBitmap = new Bitmap(Application.StartupPath + "/" + "images/HPT.bmp");
                                break;
                            case EUNITTYPE.KA9Q:
                                objBitmap = new Bitmap(Application.StartupPath + "/" + "images/KA9Q Online.bmp");
                                break;
                            case EUNITTYPE.WSM:
                            case EUNITTYPE.WSM6PLUS:
                                objBitmap = new Bitmap(Application.StartupPath + "/" + "images/WSM6Plus.bmp");
                                break;
                            case EUNITTYPE.NANO:
                                objBitmap = new Bitmap(Application.StartupPath + "/" + "images/Nano.bmp");
                                break;
                            case EUNITTYPE.NANOOEM:
                                objBitmap = new Bitmap(Application.StartupPath + "/" + "images/NanoOEM.bmp");
                                break;
                            case EUNITTYPE.MRT:
                                objBitmap = new Bitmap(Application.StartupPath + "/" + "images/MRT.bmp");
                                break;
                            case EUNITTYPE.DIVETRACK:
                                objBitmap = new Bitmap(Application.StartupPath + "/" + "images/Divetrack.bmp");
                                break;
                            default:
                                break;
                        }

                        // Only a matched unit type adds the product picture, placed at the top
                        // right from x 170.
                        if (objBitmap != null)
                        {
                            objImage = myPDF.NewImage(objBitmap);
                            Pg.Add(objImage, 170.0, 15.0, 120.0);
                        }

                        // The logo is loaded for every unit type, so its file must exist for any
                        // report to be written. The same file is loaded again for the second page.
                        objBitmap = new Bitmap(Application.StartupPath + "/" + "images/logo200.bmp");

                        objImage = myPDF.NewImage(objBitmap);
                        Pg.Add(objImage, 10.0, 15.0, 120.0);

                        // nYPos tracks the next free vertical position in millimetres. The four
                        // header rows below use literal y values of 50, 55, 60 and 65. nYPos is
                        // advanced in step with them (50+5+5+5+8 = 73), so the first table starts
                        // at 73, just below the last header row.
                        double nYPos = 50.0f;


                        // Local Date
                        Ara = new PdfArea(myPDF, 20, 50f, 30f, 20, true);
                        // Each header row has four cells: a bold label at x 20, its value at x 38,
                        // a second bold label at x 110 and its value at x 137.
                        Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, "Local Date"));


                        Ara = new PdfArea(myPDF, 38f, 50f, 100f, 20f, true);
                        Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, dt.ToLongDateString() + " " + dt.ToLongTimeString()));


                        // Hardware PASS
                        Ara = new PdfArea(myPDF, 110f, 50f, 30f, 20f, true);
                        Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, "Hardware Test"));

                        // Hardware Result 
                        Ara = new PdfArea(myPDF, 137f, 50f, 40f, 20f, true);
                        // bSyndromic collects the overall verdict. It starts true and each failed
                        // check below can set it false; nothing sets it back to true.
                        bool bSyndromic = true;

                        // The hardware result shows whatever text the label holds.
                        // m_bCheckHardwarePassed only decides the colour, red on failure, and the
                        // verdict.
                        if (!m_bCheckHardwarePassed)
                        {
                            // fail
                            bSyndromic = false;
                            Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Red, Ara, System.Drawing.ContentAlignment.TopLeft, m_CheckHardwarePassFail.Text));

                        }
                        else
                        {
                            Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, m_CheckHardwarePassFail.Text));

                        }

                        // The range and sensor results are judged from label text. Only the exact
                        // string "FAIL" counts as a failure, so any other text, including an empty
                        // label, passes.
                        if (m_RangeTestPassFail.Text == "FAIL")
                        {
                            bSyndromic = false;
                        }
                        if (m_SensorTestPassFail.Text == "FAIL")
                        {
                            bSyndromic = false;
                        }

                        // The battery checks only run when a VS reply exists and reports a
                        // non-empty battery type. With no VS reply, the battery cannot fail the
                        // verdict.
                        VSCommand = m_LastVSCommand;

                        if (VSCommand != null)
                        {
                            if (VSCommand.szBatteryType != "")
                            {
                                // external battery so look for low charge
                                double nCharge = m_LastVSCommand.nBatteryCapacityLeft;
                                // A capacity-left of -1 means there is no reading. With a reading,
                                // anything below 5 percent fails the verdict: 4.9 fails and 5.0
                                // passes.
                                if (nCharge != -1 && nCharge < 5)
                                {
                                    bSyndromic = false;
                                }
                            }
                        }
                        VSCommand = m_LastVSCommand;
                        if (VSCommand!=null)
                        { 
                        if (VSCommand.szBatteryType != "")
                        {
                            // external battery so look for low charge
                            double nCharge = m_LastVSCommand.nBatteryCapacityLeft;
                            // When capacity-left is -1, the voltage decides instead. Anything
                            // below 17.0 V fails, so 16.8 fails and 17.0 passes. Only one of the
                            // two battery checks can apply to a given reply.
                            if (nCharge == -1)  // so no coulomb counter, external battery adapter
                            {
                                if (m_LastVSCommand.nBatteryVoltage < 17.0)
                                {
                                    bSyndromic = false;

                                }
                            }
                        }
                        }
                        // Because bSuccess is true, the tick is drawn when every check passed and
                        // the cross is drawn otherwise.
                        if (bSyndromic == bSuccess)
                        {
                            // put a tick on for success
                            objBitmap = new Bitmap(Application.StartupPath + "/" + "images/tick.bmp");

                            objImage = myPDF.NewImage(objBitmap);
                            // The tick and the cross are both drawn at x 10, y 25, between the
                            // title and the header rows.
                            Pg.Add(objImage, 10.0, 25.0, 400.0);
                        }
                        else
                        {
                            // put a cross
                            objBitmap = new Bitmap(Application.StartupPath + "/" + "images/cross.bmp");

                            // On failure, the cross is followed by a single red reason line at y
                            // 38.
                            objImage = myPDF.NewImage(objBitmap);
                            Pg.Add(objImage, 10.0, 25.0, 200.0);

                            // need to write some words now

                            if (!m_bCheckHardwarePassed)
                            {
                                // Only one reason is written, in this priority: hardware, then
                                // sensor, then range, then battery. For example, a unit that fails
                                // both the sensor and range tests shows only the sensor message,
                                // even though the range check was evaluated first above.
                                Ara = new PdfArea(myPDF, 50f, 38f, 100f, 20f, true);
                                Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Red, Ara, System.Drawing.ContentAlignment.TopLeft, "Check hardware failed, contact Northwind Subsea for support"));

                            }
                            else
                            if (m_SensorTestPassFail.Text == "FAIL")
                            {
                                // The sensor message is longer and starts further left, at x 36,
                                // than the other messages at x 50.
                                Ara = new PdfArea(myPDF, 36f, 38f, 100f, 20f, true);
                                Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Red, Ara, System.Drawing.ContentAlignment.TopLeft, "Sensor test failed, data may be out of date - please repeat test or contact Northwind Subsea for support"));

                            }
                            else
                            if (m_RangeTestPassFail.Text == "FAIL")
                            {
                                Ara = new PdfArea(myPDF, 50f, 38f, 100f, 20f, true);
                                Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Red, Ara, System.Drawing.ContentAlignment.TopLeft, "Range test failed, repeat test or contact Northwind Subsea for support"));

                            }
                            else
                            {
                               // This repeats the two battery conditions used for the verdict, so
                               // the reason printed matches the check that failed. At most one of
                               // the two messages can appear, because one needs capacity-left to
                               // be -1 and the other needs it not to be -1.
                               VSCommand = m_LastVSCommand;

                               if (VSCommand != null)
                               {
                                    if (VSCommand.szBatteryType != "")
                                    {
                                        // external battery so look for low charge
                                        double nCharge = m_LastVSCommand.nBatteryCapacityLeft;
                                        if (nCharge != -1)  // coulomb counter present
                                        {
                                            if (nCharge < 5.0)
                                            {
                                                Ara = new PdfArea(myPDF, 50f, 38f, 100f, 20f, true);
                                                Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Red, Ara, System.Drawing.ContentAlignment.TopLeft, "Battery below 5%, Replace battery or charge battery"));


                                            }
                                        }
                                    }
                                }
                                VSCommand = m_LastVSCommand;

                                if (VSCommand != null)
                                {
                                    if (VSCommand.szBatteryType != "")
                                    {
                                        // external battery so look for low charge
                                        double nCharge = m_LastVSCommand.nBatteryCapacityLeft;
                                        if (nCharge == -1)  // so no coulomb counter, external battery adapter
                                        {
                                            if (m_LastVSCommand.nBatteryVoltage < 17.0)
                                            {
                                                Ara = new PdfArea(myPDF, 50f, 38f, 100f, 20f, true);
                                                Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Red, Ara, System.Drawing.ContentAlignment.TopLeft, "Battery voltage below 17V, charge battery"));

                                            }
                                        }
                                    }
                                }

                            }
                        }



                        // Moves to the second header row, so nYPos is now 55.
                        nYPos += 5.0;

                        // UTC date
                        Ara = new PdfArea(myPDF, 20, 55f, 30f, 20, true);
                        Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, "UTC Date"));

                        Ara = new PdfArea(myPDF, 38f, 55f, 100f, 20f, true);
                        // Shows the same instant as the Local Date row, in UTC, using the long
                        // date and time formats of the current culture.
                        Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, dtTime.ToLongDateString() + " " + dtTime.ToLongTimeString()));


                        // Range Test
                        Ara = new PdfArea(myPDF, 110f, 55f, 30f, 20f, true);
                        Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, "Range Test"));

                        Ara = new PdfArea(myPDF, 137f, 55f, 20f, 20f, true);
                        // The range result text is copied as is, in red only when it is "FAIL".
                        if (m_RangeTestPassFail.Text == "FAIL")
                        {
                            Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Red, Ara, System.Drawing.ContentAlignment.TopLeft, m_RangeTestPassFail.Text));
                        }
                        else
                        {
                            Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, m_RangeTestPassFail.Text));
                        }

                        nYPos += 5.0;


                        // Scenario
                        Ara = new PdfArea(myPDF, 20, 60f, 30f, 20, true);
                        Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, "Scenario"));

                        // Scenario
                        Ara = new PdfArea(myPDF, 38f, 60f, 100f, 20f, true);
                        int nFinalRange=0;

                        // The scenario row shows the scenario label with the larger of the
                        // vertical and horizontal ranges. For example, 300 vertical and 500
                        // horizontal give "<scenario> : 500m Range". When the two are equal,
                        // either gives the same number.
                        if (m_VeritalRange > m_HorizontalRange)
                            nFinalRange = m_VeritalRange;
                        else
                            nFinalRange = m_HorizontalRange;
                        
                        Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, m_ScenarioType.Text + " : "+nFinalRange.ToString() + "m Range" ));

                        // Sensor Test
                        Ara = new PdfArea(myPDF, 110f, 60f, 30f, 20f, true);
                        Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, "Sensor Test"));

                        Ara = new PdfArea(myPDF, 137f, 60f, 20f, 20f, true);
                        if (m_SensorTestPassFail.Text == "FAIL")
                        {
                            Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Red, Ara, System.Drawing.ContentAlignment.TopLeft, m_SensorTestPassFail.Text));
                        }
                        else
                        {
                            Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, m_SensorTestPassFail.Text));
                        }


                        nYPos += 5.0;

                        // software version
                        Ara = new PdfArea(myPDF, 20, 65f, 30f, 20, true);
                        Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, "Software"));

                        // software
                        Ara = new PdfArea(myPDF, 38f, 65f, 100f, 20f, true);
                        // Reports the version of the executing assembly, that is the program
                        // producing the report, not the unit's firmware.
                        Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, "Version "+Assembly.GetExecutingAssembly().GetName().Version.ToString()));

                        // Release Test
                        Ara = new PdfArea(myPDF, 110f, 65f, 30f, 20f, true);
                        Pg.Add(new PdfTextArea(myBoldfont, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, "Release Test"));

                        Ara = new PdfArea(myPDF, 137f, 65f, 20f, 20f, true);
                        // m_LastFSCommand is read here without a null check, and again in the
                        // status and sensor tables. If it is null, the exception ends in the catch
                        // and no report is written. The release row shows N/A when no release is
                        // present; otherwise m_bReleaseTestDone picks "Carried Out" or "Not
                        // Tested".
                        if (m_LastFSCommand.bReleasePresent == true)
                        {
                            if(m_bReleaseTestDone)
                                Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, "Carried Out"));
                            else
                                Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, "Not Tested"));
                        }
                        else
                        {
                            Pg.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.TopLeft, "N/A"));
                        }

                        // An 8 mm gap after the header rows brings nYPos to 73, where the status
                        // table starts.
                        nYPos += 8.0;

                        // From here on every table header uses the 9pt bold font.
                        myheaderfont = myBoldfont;


                        // Unit settings table
                        int[] nColWidth = { 25, 25, 25, 25 };
                        double cellMargin = 2;

                        // create the table
                        tPdfTable = myPDF.NewTable(myfont2, 4, 4, cellMargin);
                        // The status table has four data rows of two label/value pairs. The header
                        // row is separate from those rows, and its single cell spans all four
                        // columns.
                        tPdfTable.HeadersRow.SetColors(System.Drawing.Color.Black, System.Drawing.Color.Gainsboro);
                        tPdfTable.SetColors(System.Drawing.Color.Black, System.Drawing.Color.White);
                        tPdfTable.SetBorders(System.Drawing.Color.Black, 1, BorderType.CompleteGrid);
                        tPdfTable.SetColumnsWidth(nColWidth);
                        tPdfTable.HeadersRow[0].ColSpan = 4;
                        tPdfTable.HeadersRow[0].SetFont(myheaderfont);
                        tPdfTable.HeadersRow[0].SetContent("Unit Status");

                        tPdfTable.Columns[0].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                        tPdfTable.Columns[1].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                        tPdfTable.Columns[2].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                        tPdfTable.Columns[3].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);

                        // Values are copied from the on-screen labels, with a trailing space
                        // appended.
                        tPdfTable.Cell(0, 0).SetContent("Acoustic Address");
                        tPdfTable.Cell(0, 1).SetContent(m_AcousticAddress.Text + " ");
                        tPdfTable.Cell(0, 2).SetContent("Serial Number");
                        tPdfTable.Cell(0, 3).SetContent(m_SerialNumber.Text + " ");

                        tPdfTable.Cell(1, 0).SetContent("Transducer");
                        tPdfTable.Cell(1, 1).SetContent(m_TDR.Text + " ");
                        tPdfTable.Cell(1, 2).SetContent("Depth Rating");
                        // Appends "m" unless the label reads exactly "Unknown". For example,
                        // "1000" becomes "1000m", while "Unknown" stays as it is.
                        if (m_DepthRating.Text != "Unknown")
                        {
                            tPdfTable.Cell(1, 3).SetContent(m_DepthRating.Text + "m");
                        }
                        else
                        {
                            tPdfTable.Cell(1, 3).SetContent(m_DepthRating.Text);
                        }

                        tPdfTable.Cell(2, 0).SetContent("Firmware Version");
                        tPdfTable.Cell(2, 1).SetContent(m_FV.Text + " ");
                        tPdfTable.Cell(2, 2).SetContent("DAS Version");
                        tPdfTable.Cell(2, 3).SetContent(m_DV.Text + " ");


                        tPdfTable.Cell(3, 0).SetContent("Functionality Level");
                        // The functionality level comes straight from the FS reply.
                        tPdfTable.Cell(3, 1).SetContent(m_LastFSCommand.szFL);
                        tPdfTable.Cell(3, 2).SetContent("Endcap SN");

                        // The endcap serial comes from the DCMD reply, or "N/A" when no DCMD reply
                        // is held.
                        CDCMDCommand DCMDCommand = m_LastDCMDCommand;
                        if (DCMDCommand != null)
                        {
                            tPdfTable.Cell(3, 3).SetContent(DCMDCommand.szSerialNumber);
                        }
                        else
                        {
                            tPdfTable.Cell(3, 3).SetContent("N/A    ");
                        }

                        // fPgMaxY is the bottom limit for the tables that grow down the page,
                        // keeping them above the footer line at y 280.
                        double fPgMaxY = 277;
                        tPdfTablePage = null;
                        // The status table is 160 wide and placed at x 20, y 73.
                        tPdfTablePage = tPdfTable.CreateTablePage(new PdfArea(myPDF, 20, nYPos, 160, 204, true));
                        Pg.Add(tPdfTablePage);

                        // next table start pos
                        nYPos += 28.0;

                        // Settings table
                        int[] nColWidth2 = { 30, 20, 30, 20 };

                        // create the table
                        tPdfTable = myPDF.NewTable(myfont2, 6, 4, cellMargin);
                        // The settings table starts at y 101 (73 plus 28) and has six data rows.
                        // Its value columns are narrower than its label columns (30/20/30/20).
                        tPdfTable.HeadersRow.SetColors(System.Drawing.Color.Black, System.Drawing.Color.Gainsboro);
                        tPdfTable.SetColors(System.Drawing.Color.Black, System.Drawing.Color.White);
                        tPdfTable.SetBorders(System.Drawing.Color.Black, 1, BorderType.CompleteGrid);
                        tPdfTable.SetColumnsWidth(nColWidth2);
                        tPdfTable.HeadersRow[0].ColSpan = 4;
                        tPdfTable.HeadersRow[0].SetFont(myheaderfont);
                        tPdfTable.HeadersRow[0].SetContent("Settings");

                        tPdfTable.Columns[0].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                        tPdfTable.Columns[1].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                        tPdfTable.Columns[2].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                        tPdfTable.Columns[3].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);

                        tPdfTable.Cell(0, 0).SetContent("Turn Around Time ");
                        // m_LastCSCommand is read without a null check throughout this table. If
                        // it is null, the exception goes to the catch.
                        int nTAT = m_LastCSCommand.nTAT;
                        tPdfTable.Cell(0, 1).SetContent(nTAT.ToString() + "ms");
                        tPdfTable.Cell(0, 2).SetContent("Navigation Power Level ");
                        int nNPL = m_LastCSCommand.nNPL;

                        tPdfTable.Cell(0, 3).SetContent(nNPL.ToString() + "dB");

                        tPdfTable.Cell(1, 0).SetContent("Linear Gain");
                        int nLG = m_LastCSCommand.nLG;
                        tPdfTable.Cell(1, 1).SetContent(nLG.ToString() + "dB");
                        tPdfTable.Cell(1, 2).SetContent("Telemetry Power Level ");
                        CCSCommand CSCommand = m_LastCSCommand;
                        int nTPL = CSCommand.nTPL;
                        // A telemetry power level of 0 means the navigation level is shown
                        // instead. For example, TPL 0 with NPL 190 gives "190dB", while TPL 187
                        // gives "187dB".
                        if (nTPL == 0)
                        {
                            int nNPL1 = CSCommand.nNPL;
                            tPdfTable.Cell(1, 3).SetContent(nNPL1.ToString() + "dB");
                        }
                        else
                        {
                            int nTPL1 = nTPL;
                            tPdfTable.Cell(1, 3).SetContent(nTPL1.ToString() + "dB");
                        }

                        tPdfTable.Cell(2, 0).SetContent("Blocking ");
                        int nBLK = m_LastCSCommand.nBLK;
                        tPdfTable.Cell(2, 1).SetContent(nBLK.ToString() + "ms");
                        tPdfTable.Cell(2, 2).SetContent("Start Power Level ");
                        CCSCommand CSCommand2 = m_LastCSCommand;
                        int nSPL = CSCommand2.nSPL;
                        // The start power level falls back in a chain: SPL if it is non-zero, else
                        // TPL if that is non-zero, else NPL. For example, SPL 0, TPL 0 and NPL 190
                        // give "190dB".
                        if (nSPL == 0)
                        {
                            nTPL = CSCommand2.nTPL;
                            if (nTPL == 0)
                            {
                                int nNPL2 = CSCommand2.nNPL;
                                tPdfTable.Cell(2, 3).SetContent(nNPL2.ToString() + "dB");
                            }
                            else
                            {
                                int nTPL2 = nTPL;
                                tPdfTable.Cell(2, 3).SetContent(nTPL2.ToString() + "dB");
                            }
                        }
                        else
                        {
                            int nSPL1 = nSPL;
                            tPdfTable.Cell(2, 3).SetContent(nSPL1.ToString() + "dB");
                        }


                        tPdfTable.Cell(3, 0).SetContent("Common Interrogate Channel ");
                        CCSCommand CSCommand3 = m_LastCSCommand;
                        // The CIS number is always printed, and bEC only chooses the word that
                        // follows, as in "CIS3 Enabled" or "CIS3 Disabled".
                        if (CSCommand3.bEC == true)
                        {
                            int nCIS = CSCommand3.nCIS;
                            tPdfTable.Cell(3, 1).SetContent("CIS" + nCIS.ToString() + " Enabled");
                        }
                        else
                        {
                            int nCIS = CSCommand3.nCIS;
                            tPdfTable.Cell(3, 1).SetContent("CIS" + nCIS.ToString() + " Disabled");
                        }

                        tPdfTable.Cell(3, 2).SetContent("Responder Enabled");
                        if (m_LastCSCommand.bRSP == true)
                            tPdfTable.Cell(3, 3).SetContent("Yes");
                        else
                            tPdfTable.Cell(3, 3).SetContent("No");


                        tPdfTable.Cell(4, 0).SetContent("Pulse Position Replies");
                        tPdfTable.Cell(4, 1).SetContent(m_PPRModes.Text);
                        tPdfTable.Cell(4, 2).SetContent("HPR Channel ");
                        // The HPR row shows "N/A" unless m_bHPRAllowed is set. When it is set, the
                        // row shows the HPR address label followed by Enabled or Disabled
                        // according to bEU.
                        if (m_bHPRAllowed)
                        {
                            if (m_LastCSCommand.bEU)
                            {
                                tPdfTable.Cell(4, 3).SetContent(m_HPRAddress.Text + " Enabled");
                            }
                            else
                            {
                                tPdfTable.Cell(4, 3).SetContent(m_HPRAddress.Text + " Disabled");
                            }
                        }
                        else
                        {
                            tPdfTable.Cell(4, 3).SetContent("N/A");
                        }

                        tPdfTable.Cell(5, 0).SetContent("Activity Time");
                        // The activity time is printed exactly as the CS reply's text supplies it.
                        tPdfTable.Cell(5, 1).SetContent(m_LastCSCommand.nATText);
                        tPdfTable.Cell(5, 2).SetContent("Wakeup Channel ");
                        // The wakeup channel comes from the SC reply, which is also read without a
                        // null check. A value of -1 prints "N/A"; anything else prints as a plain
                        // number.
                        int nWakeup = m_LastSCCommand.nWakeupSignal;
                        if (nWakeup == -1)
                        {
                            tPdfTable.Cell(5, 3).SetContent("N/A");
                        }
                        else
                        {
                            int nWakeup1 = nWakeup;
                            tPdfTable.Cell(5, 3).SetContent(nWakeup1.ToString());
                        }

                        tPdfTablePage = null;
                        // The settings table is placed at y 101 and is 160 wide.
                        tPdfTablePage = tPdfTable.CreateTablePage(new PdfArea(myPDF, 20f, nYPos, 160, 176f, true));
                        Pg.Add(tPdfTablePage);


                        // Moves nYPos past the settings table to 137.
                        nYPos += 36.0;

                        // Battery table
                        if (m_LastVSCommand != null && m_LastVSCommand.szBatteryType != "")
                        {
                            // The battery table uses the same condition as the battery checks in
                            // the verdict: a VS reply with a non-empty battery type. When it is
                            // skipped, nYPos stays at 137.
                            cellMargin = 2;

                            // Battery table
                            int[] nColWidth3 = { 25, 25, 25, 25 };

                            // create the table
                            tPdfTable = myPDF.NewTable(myfont2, 3, 4, cellMargin);
                            tPdfTable.HeadersRow.SetColors(System.Drawing.Color.Black, System.Drawing.Color.Gainsboro);
                            tPdfTable.SetColors(System.Drawing.Color.Black, System.Drawing.Color.White);
                            tPdfTable.SetBorders(System.Drawing.Color.Black, 1, BorderType.CompleteGrid);
                            tPdfTable.SetColumnsWidth(nColWidth3);
                            tPdfTable.HeadersRow[0].ColSpan = 4;
                            tPdfTable.HeadersRow[0].SetFont(myheaderfont);
                            tPdfTable.HeadersRow[0].SetContent("Battery Status");

                            tPdfTable.Columns[0].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                            tPdfTable.Columns[1].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                            tPdfTable.Columns[2].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                            tPdfTable.Columns[3].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);

                            tPdfTable.Cell(0, 0).SetContent("Battery Type");
                            tPdfTable.Cell(0, 1).SetContent(m_LastVSCommand.szBatteryType + " ");
                            tPdfTable.Cell(0, 2).SetContent("Battery Voltage");
                            // "f1" gives one decimal place with no space before the unit, so 24.56
                            // becomes "24.6volts".
                            tPdfTable.Cell(0, 3).SetContent(m_LastVSCommand.nBatteryVoltage.ToString("f1") + "volts");

                            tPdfTable.Cell(1, 0).SetContent("Battery Current");
                            double nCurr = m_LastVSCommand.nBatteryCurrent;
                            // Current, capacity, capacity-left and temperature all use -1 to mean
                            // no reading, which prints "N/A".
                            if (nCurr != -1.0f)
                                tPdfTable.Cell(1, 1).SetContent(nCurr.ToString("f1") + "mA");
                            else
                                tPdfTable.Cell(1, 1).SetContent("N/A");


                            tPdfTable.Cell(1, 2).SetContent("Battery Capacity");
                            double nCap = m_LastVSCommand.nBatteryCapacity;
                            if (nCap != -1.0f)
                                tPdfTable.Cell(1, 3).SetContent(nCap.ToString("f1") + "Ah");
                            else
                                tPdfTable.Cell(1, 3).SetContent("N/A");



                            tPdfTable.Cell(2, 0).SetContent("Battery Capacity Left");

                            double nLeft = m_LastVSCommand.nBatteryCapacityLeft;

                            if (nLeft != -1.0f)
                            {
                                // Capacity-left below 20 percent is marked "(Low)" and coloured
                                // red. For example, 12.5 gives "12.5% (Low)". This is only a
                                // warning here; the verdict fails only below 5.
                                if (nLeft < 20.0f)
                                {
                                    tPdfTable.Cell(2, 1).SetContent(nLeft.ToString("f1") + "%" + " (Low)");
                                    tPdfTable.Cell(2, 1).SetColors(System.Drawing.Color.Red, System.Drawing.Color.White);
                                }
                                else
                                {
                                    tPdfTable.Cell(2, 1).SetContent(nLeft.ToString("f1") + "%" + "");
                                }
                            }
                            else
                            {
                                tPdfTable.Cell(2, 1).SetContent("N/A");
                            }

                            tPdfTable.Cell(2, 2).SetContent("Battery Temperature");
                            double nTemp = m_LastVSCommand.nBatteryTemperature;
                            if (nTemp != -1.0f)
                                tPdfTable.Cell(2, 3).SetContent(nTemp.ToString("f1") + " °C");
                            else
                                tPdfTable.Cell(2, 3).SetContent("N/A");


                            fPgMaxY = 277;
                            tPdfTablePage = null;
                            // Places the battery table at the current nYPos, then advances nYPos
                            // by 25, to 162 when the earlier tables were all drawn.
                            tPdfTablePage = tPdfTable.CreateTablePage(new PdfArea(myPDF, 20f, nYPos, 160, 140f, true));
                            Pg.Add(tPdfTablePage);

                        nYPos += 25.0;

                        }


                        // The sensors table appears only when the FS reply lists at least one
                        // sensor. It has one more row than that count, because row 0 holds the
                        // bold column headings.
                        if (m_LastFSCommand.nValidSensors > 0)
                        {
                            // Sensors table
                            int[] nColWidth4 = { 30, 30, 30 };
                            cellMargin = 2;

                            // create the table
                            tPdfTable = myPDF.NewTable(myfont2, m_LastFSCommand.nValidSensors + 1, 3, cellMargin);
                            tPdfTable.HeadersRow.SetColors(System.Drawing.Color.Black, System.Drawing.Color.Gainsboro);
                            tPdfTable.SetColors(System.Drawing.Color.Black, System.Drawing.Color.White);
                            tPdfTable.SetBorders(System.Drawing.Color.Black, 1, BorderType.CompleteGrid);
                            tPdfTable.SetColumnsWidth(nColWidth4);
                            tPdfTable.HeadersRow[0].ColSpan = 3;
                            tPdfTable.HeadersRow[0].SetFont(myheaderfont);
                            tPdfTable.HeadersRow[0].SetContent("Sensors");

                            tPdfTable.Columns[0].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                            tPdfTable.Columns[1].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                            tPdfTable.Columns[2].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);

                            tPdfTable.Cell(0, 0).SetContent("Sensor Type");
                            tPdfTable.Cell(0, 1).SetContent("Details");
                            tPdfTable.Cell(0, 2).SetContent("Last Measurement");


                            tPdfTable.Cell(0, 0).SetFont(myBoldfont);
                            tPdfTable.Cell(0, 1).SetFont(myBoldfont);
                            tPdfTable.Cell(0, 2).SetFont(myBoldfont);

                            i = 0;

                            // i is declared outside the loop, so after the loop it equals
                            // nValidSensors. That value advances nYPos after the table.
                            for (i = 0; i < m_LastFSCommand.nValidSensors; i++)
                            {
                                int row = i + 1;
                                tPdfTable.Cell(row, 0).SetContent(m_LastFSCommand.cSensors[i].szSensorType);
                                // The details and measurement cells are first filled with spaces.
                                // The measurement cell keeps the spaces when there is no SENS
                                // reply or no matching sensor.
                                tPdfTable.Cell(row, 1).SetContent("          ");
                                // Details are built from the low value, then " to " and the high
                                // value, then " Accuracy = " and the accuracy, each part only when
                                // it is non-empty. For example, "0", "100" and "0.1" give "0 to
                                // 100 Accuracy = 0.1".
                                String szText = m_LastFSCommand.cSensors[i].szLowValue;
                                if (m_LastFSCommand.cSensors[i].szHighValue != "")
                                {
                                    szText += " to " + m_LastFSCommand.cSensors[i].szHighValue;
                                }
                                if (m_LastFSCommand.cSensors[i].szAccuracy != "")
                                {
                                    szText += " Accuracy = " + m_LastFSCommand.cSensors[i].szAccuracy;
                                }

                                tPdfTable.Cell(row, 1).SetContent(szText);
                                tPdfTable.Cell(row, 2).SetContent("       ");

                                CSENSCommand SENSCommand = m_LastSENSCommand;

                                if (SENSCommand != null)
                                {
                                    int j;

                                    // ensure the same sensor
                                    for (j = 0; j < SENSCommand.nValidSensors; j++)
                                    {
                                        // Finds the first SENS entry with the same type, treating
                                        // GPS and SUPER_SHORT_BASELINE as a match in either
                                        // direction. When nothing matches, the loop ends with j
                                        // equal to the SENS count.
                                        if (m_LastFSCommand.cSensors[i].eType == SENSCommand.cSensors[j].eType || (m_LastFSCommand.cSensors[i].eType == SENSORType.ST_GPS && SENSCommand.cSensors[j].eType == SENSORType.ST_SUPER_SHORT_BASELINE) || (m_LastFSCommand.cSensors[i].eType == SENSORType.ST_SUPER_SHORT_BASELINE && SENSCommand.cSensors[j].eType == SENSORType.ST_GPS))
                                            break;
                                    }

                                    // With no matching reading, continue skips only this row's
                                    // measurement; the remaining sensors are still filled in.
                                    if (j >= SENSCommand.nValidSensors)
                                        continue;

                                    // Reading A is formatted with two decimals, then a unit
                                    // depending on the type. USBL adds reading B, and GPS or
                                    // super-short-baseline add readings B and C, each followed by
                                    // a degree sign. For example, a temperature of 12.3 becomes
                                    // "12.30°C".
                                    String szReading = SENSCommand.cSensors[j].nReadingA.ToString("F2");

                                    switch (m_LastSENSCommand.cSensors[j].eType)
                                    {
                                        case SENSORType.ST_TEMP:
                                            szReading += "°C";

                                            break;
                                        case SENSORType.ST_PRESSURE:
                                            szReading += "kPa";
                                            break;
                                        case SENSORType.ST_SSPEED:
                                            szReading += "m/s";
                                            break;
                                        case SENSORType.ST_USBL:
                                            szReading += "° ";
                                            szReading += m_LastSENSCommand.cSensors[j].nReadingB.ToString("F2");
                                            szReading += "°";
                                            break;
                                        case SENSORType.ST_GPS:
                                        case SENSORType.ST_SUPER_SHORT_BASELINE:
                                            szReading += "° ";
                                            szReading += m_LastSENSCommand.cSensors[j].nReadingB.ToString("F2");
                                            szReading += "° ";
                                            szReading += m_LastSENSCommand.cSensors[j].nReadingC.ToString("F2");
                                            szReading += "°";
                                            break;
                                        // The inclinometer shows reading A as a percentage
                                        // followed by reading B in °C.
                                        case SENSORType.ST_INCLINOMETER:
                                            szReading += "% ";
                                            szReading += m_LastSENSCommand.cSensors[j].nReadingB.ToString("F2");
                                            szReading += "°C ";
                                            break;
                                        default:
                                            break;

                                    }

                                    // nAgeOrError holds an error code when bError is set, shown as
                                    // " ERR" followed by the code. Otherwise it holds an age in
                                    // seconds, as in "12.30°C Age = 4s".
                                    if (SENSCommand.cSensors[j].bError == true)
                                    {
                                        szReading += " ERR" + SENSCommand.cSensors[j].nAgeOrError;
                                    }
                                    else
                                    {
                                        szReading += " Age = " + SENSCommand.cSensors[j].nAgeOrError + "s";
                                    }



                                    int sr = i + 1;

                                    tPdfTable.Cell(sr, 2).SetContent(szReading);
                                    // The measurement cell turns red on an error or when the age
                                    // is over 10. An age of 10 stays black and 11 turns red.
                                    if (SENSCommand.cSensors[j].bError == true || SENSCommand.cSensors[j].nAgeOrError > 10)
                                    {
                                        // red highlight on this cell if in error or out of date
                                        tPdfTable.Cell(sr, 2).SetColors(System.Drawing.Color.Red, System.Drawing.Color.White);
                                    }
                                }

                            }

                            fPgMaxY = 277;
                            tPdfTablePage = null;
                            // The sensors table can extend down to y 277, however many rows it
                            // has.
                            tPdfTablePage = tPdfTable.CreateTablePage(new PdfArea(myPDF, 20f, nYPos, 160, fPgMaxY - nYPos, true));
                            Pg.Add(tPdfTablePage);

                            // Advances nYPos by 7 mm per sensor plus 10. For example, three
                            // sensors add 31, moving 162 to 193.
                            nYPos += (i * 7) + 10;


                        }

                        //
                        // IDS
                        //

                        if (m_szIDSCommand != null && m_szIDSCommand.Length > 0 )
                        {
                            // Hardware identification table
                            int[] nColWidth4 = { 100 };
                            // When IDS reply lines exist, each line becomes one row of a
                            // single-column table, with array index j going straight to row j.
                            cellMargin = 2;

                            // create the table
                            tPdfTable = myPDF.NewTable(myfont2, m_szIDSCommand.Length, 1, cellMargin);
                            tPdfTable.HeadersRow.SetColors(System.Drawing.Color.Black, System.Drawing.Color.Gainsboro);
                            tPdfTable.SetColors(System.Drawing.Color.Black, System.Drawing.Color.White);
                            tPdfTable.SetBorders(System.Drawing.Color.Black, 1, BorderType.CompleteGrid);
                            tPdfTable.SetColumnsWidth(nColWidth4);
                            tPdfTable.HeadersRow[0].ColSpan = 1;
                            tPdfTable.HeadersRow[0].SetFont(myheaderfont);
                            tPdfTable.HeadersRow[0].SetContent("Hardware Identification");

                            tPdfTable.Columns[0].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);


                            for (int j = 0; j < m_szIDSCommand.Length; j++)
                            {
                                // An empty IDS line is written as a run of spaces instead of an
                                // empty string.
                                if (m_szIDSCommand[j] != "")
                                {
                                    tPdfTable.Cell(j, 0).SetContent(m_szIDSCommand[j]);
                                }
                                else
                                {
                                    tPdfTable.Cell(j, 0).SetContent("                ");
                                }
                            }


                        }
                        else
                        {
                            // Hardware identification table
                            int[] nColWidth4 = { 100 };
                            // When there is no IDS reply, a one-cell table says so, using a larger
                            // margin of 5.
                            cellMargin = 5;

                            // create the table
                            tPdfTable = myPDF.NewTable(myfont2, 1, 1, cellMargin);
                            tPdfTable.HeadersRow.SetColors(System.Drawing.Color.Black, System.Drawing.Color.Gainsboro);
                            tPdfTable.SetColors(System.Drawing.Color.Black, System.Drawing.Color.White);
                            tPdfTable.SetBorders(System.Drawing.Color.Black, 1, BorderType.CompleteGrid);
                            tPdfTable.SetColumnsWidth(nColWidth4);
                            tPdfTable.HeadersRow[0].ColSpan = 1;
                            tPdfTable.HeadersRow[0].SetFont(myheaderfont);
                            tPdfTable.HeadersRow[0].SetContent("Hardware Identification");

                            tPdfTable.Columns[0].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
                            tPdfTable.Cell(0, 0).SetContent("No reply from IDS command");
                        }

                        tPdfTablePage = null;
                        // Whichever identification table was built is placed at the current nYPos,
                        // with a height equal to whatever remains above y 277.
                        tPdfTablePage = tPdfTable.CreateTablePage(new PdfArea(myPDF, 20f, nYPos, 160, fPgMaxY - nYPos, true));
                        Pg.Add(tPdfTablePage);




                        //
                        // Command logs
                        //
                        Pg = myPDF.NewPage();
                        // The second page is added to szPageArray, so the footer loop counts it
                        // and gives it a page number.
                        szPageArray.Add(Pg);
                        // Create the page
                        objBitmap = new Bitmap(Application.StartupPath + "/" + "images/logo200.bmp");


                        objImage = myPDF.NewImage(objBitmap);
                        Pg.Add(objImage, 10.0, 15.0, 120.0);

                        // Resets nYPos to 50 for the new page, leaving room for the logo at the
                        // top.
                        nYPos = 50.0f;

                        // Table Header 
                        int[] nColWidth5 = { 100 };
                        cellMargin = 5;

                        // The log table has sixteen rows in the 6pt font, one for each stored
                        // report string, in a fixed order.
                        tPdfTable = myPDF.NewTable(mySmallfont, 16, 1, cellMargin);
                        tPdfTable.HeadersRow.SetColors(System.Drawing.Color.Black, System.Drawing.Color.Gainsboro);
                        tPdfTable.SetColors(System.Drawing.Color.Black, System.Drawing.Color.White);
                        tPdfTable.SetBorders(System.Drawing.Color.Black, 1, BorderType.CompleteGrid);
                        tPdfTable.SetColumnsWidth(nColWidth5);
                        tPdfTable.HeadersRow[0].ColSpan = 1;
                        tPdfTable.HeadersRow[0].SetFont(myheaderfont);
                        tPdfTable.HeadersRow[0].SetContent("Communications Logs");

                        tPdfTable.Columns[0].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);

                        // The first three log rows are written as stored; the other thirteen have
                        // six spaces appended.
                        tPdfTable.Cell(0, 0).SetContent(szReportCSCmd);
                        tPdfTable.Cell(1, 0).SetContent(szReportFSCmd);
                        tPdfTable.Cell(2, 0).SetContent(szReportVSCmd);
                        tPdfTable.Cell(3, 0).SetContent(szReportSCCmd+"      ");
                        tPdfTable.Cell(4, 0).SetContent(szReportFVICmd + "      ");
                        tPdfTable.Cell(5, 0).SetContent(szReportUSCmd + "      ");
                        tPdfTable.Cell(6, 0).SetContent(szReportMRCmd + "      ");
                        tPdfTable.Cell(7, 0).SetContent(szReportCKHWCmd + "      ");
                        tPdfTable.Cell(8, 0).SetContent(szReportRELCmd + "      ");
                        tPdfTable.Cell(9, 0).SetContent(szReportSENSCmd + "      ");
                        tPdfTable.Cell(10, 0).SetContent(szReportBVCmd + "      ");
                        tPdfTable.Cell(11, 0).SetContent(szReportDCMDCmd + "      ");
                        tPdfTable.Cell(12, 0).SetContent(szReportPORTCmd + "      ");
                        tPdfTable.Cell(13, 0).SetContent(szReportOPTCmd + "      ");
                        tPdfTable.Cell(14, 0).SetContent(szReportSMSCmd1 + "      ");
                        tPdfTable.Cell(15, 0).SetContent(szReportSMSCmd2 + "      ");



                        tPdfTablePage = null;
                        // The log table runs from y 50 down to the 277 limit.
                        tPdfTablePage = tPdfTable.CreateTablePage(new PdfArea(myPDF, 20, nYPos, 160, fPgMaxY - nYPos, true));
                        Pg.Add(tPdfTablePage);



                        // For each page, the footer puts the local time on the left, "n of total"
                        // in the centre and the report title on the right, all at y 280. Page one
                        // of this two-page report reads "1 of 2". SaveToDocument then commits the
                        // page, so all content must already be added to every page before this
                        // loop.
                        int nPageNumber = 1;
                        foreach (PdfPage Pgd in szPageArray)
                        {
                            // footer and headers
                            Ara = new PdfArea(myPDF, 20, 280, 70, 10, true);
                            Pgd.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.MiddleLeft, dt.ToLongDateString() + " " + dt.ToLongTimeString()));


                            Ara = new PdfArea(myPDF, 90, 280, 30, 10, true);
                            Pgd.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.MiddleCenter, nPageNumber + " of " + szPageArray.Count ));


                            Ara = new PdfArea(myPDF, 120, 280, 70, 10, true);
                            Pgd.Add(new PdfTextArea(myfont2, System.Drawing.Color.Black, Ara, System.Drawing.ContentAlignment.MiddleRight, "6G Terminal Transponder Report"));

                            // The page is committed here, and nothing else is added to it after
                            // this call.
                            Pgd.SaveToDocument();
                            nPageNumber++;
                        }


                        // save to the file
                        myPDF.SaveToFile(szfilename);

                        // Process.Start is called with the saved path after the file is written.
                        // If this call throws, the catch still shows the write-failure message
                        // even though the file is already on disk.
                        Process.Start(szfilename);
                    }
                }
            }
            catch (Exception)
            {
                // Every failure gives the same message, and the exception details are not shown or
                // kept.
                MessageBox.Show("Failed to write PDF file");
            }
        }
    }
    }
