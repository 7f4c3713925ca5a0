/*
 * Handles the tank-test events of the bench-test form and builds the PDF test report.
 * EventHandlerTankTest takes attitude events and received telegrams, sorting each telegram by its
 * text into one of four paths: noise-test setup (FS:), per-element noise results (FFT:), position
 * fixes for the Navigation or Repeatability tab, or a plain count of RXTST: telegrams. Results
 * stay in form fields such as the last noise arrays, the last navigation values and the 100-entry
 * repeatability buffers. WritePDFReportSettings must run before WriteTestEntryToPDFReport: it
 * creates the document, first page, fonts and header, and resets the row counter and current
 * group. WriteTestEntryToPDFReport then writes rows into one table per test group, placing the
 * finished table on the page whenever the group changes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows;
using System.IO.Ports;

using System.Media;    // Adds the SoundPlayer class
using System.Net.Sockets;
using Gios.Pdf; //PDF library

namespace WelvoRia
{
	/// <summary>
	/// Summary description for CHPTBenchTest.
	/// </summary>
	public partial class CHPTBenchTest : System.Windows.Forms.Form
	{
        /// <summary>
        /// Chooses a branch with CompareTo on the event id; any event other than attitude or
        /// received telegram is ignored.
        /// </summary>
        private void EventHandlerTankTest(System.Enum eventId, object dataObj)
        {
            CCommsTelegram commsTelegram;
            // An attitude event shows pitch, roll and heading with two decimals, keeps the raw
            // values, and returns so that no telegram handling runs.
            if(0 == eventId.CompareTo(CMediatorEvent.EVENT_ATTITUDE))
            {
                CInstrumentTelegramAttitude attitude = (CInstrumentTelegramAttitude)dataObj;

                m_NavPitch.Text = attitude.m_Pitch.ToString("f2");
                m_NavRoll.Text = attitude.m_Roll.ToString("f2");
                m_NavHeading.Text = attitude.m_Heading.ToString("f2");

                // These same fields are overwritten by AHRP values appended to navigation fixes,
                // so whichever source arrived last wins.
                m_LastPitchValue = attitude.m_Pitch;
                m_LastRollValue = attitude.m_Roll;
                m_LastHeadingValue = attitude.m_Heading;

                return;
            }

            if(0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM))
            {
                commsTelegram = (CCommsTelegram)dataObj;
                // Tests run in this order: RXTST:, then FS:, then FFT:, then the position-fix
                // markers. A telegram containing both FS: and FFT: takes only the FS path.
                if(!commsTelegram.m_Text.Contains("RXTST:"))
                {
                    if(commsTelegram.m_Text.Contains("FS:"))
                    {
                        // Uses the one-argument Parse overload. The noise-test setup changes only
                        // when the FS command is non-null and valid.
                        CParsedDetails parsedDetailsFS = new CParsedDetails();
                        parsedDetailsFS.Parse(commsTelegram.m_Text);
                        
                        CFSCommand fsCommand = parsedDetailsFS.FSCommand;
                        if ((fsCommand!=null)&&(fsCommand.bValid))
                        {
                            // Each FS command restarts the noise test at element 0.
                            m_NoiseTestCurrentElement=0;
                            // A "7" anywhere in the TDR field selects the 7-element test and
                            // enables the F and G results. Otherwise the 5-element test is
                            // selected, and F and G are disabled.
                            if (parsedDetailsFS.FSCommand.szTDR.Contains("7"))
                            {
                                m_NumberElementsForNoiseTest = 7;
                                m_NoiseResultF.Enabled = true;
                                m_NoiseResultG.Enabled = true;
                            }
                            else
                            {
                                m_NumberElementsForNoiseTest = 5;
                                m_NoiseResultF.Enabled = false;
                                m_NoiseResultG.Enabled = false;
                            }
                        }
                    }
                    else
                    {
                        if(commsTelegram.m_Text.Contains("FFT:"))
                        {
                            // Builds the FFT command from the full telegram text; an invalid
                            // command is dropped without any display change.
                            CFFTCommand cFFTCommand = new CFFTCommand(commsTelegram.m_Text);
                            if(cFFTCommand.m_bValid==true)
                            {
                                TextBox nextTextBox;
                                double[] pArray;
                                double[] pArrayFreq;

                                int i;
                                // The element index picks the result box and the two 10-point
                                // arrays for that element. Any index outside 0–6 writes to element
                                // A's box and arrays.
                                switch (cFFTCommand.nElementIndex )
                                {
                                    case 0:
                                    nextTextBox = m_NoiseResultA;
                                    pArray = m_LastNoiseArrayA;
                                    pArrayFreq = m_LastNoiseArrayFreqA;
                                    break;
                                    case 1:
                                    nextTextBox = m_NoiseResultB;
                                    pArray = m_LastNoiseArrayB;
                                    pArrayFreq = m_LastNoiseArrayFreqB;
                                    break;
                                    case 2:
                                    nextTextBox = m_NoiseResultC;
                                    pArray = m_LastNoiseArrayC;
                                    pArrayFreq = m_LastNoiseArrayFreqC;
                                    break;
                                    case 3:
                                    nextTextBox = m_NoiseResultD;
                                    pArray = m_LastNoiseArrayD;
                                    pArrayFreq = m_LastNoiseArrayFreqD;
                                    break;
                                    case 4:
                                    nextTextBox = m_NoiseResultE;
                                    pArray = m_LastNoiseArrayE;
                                    pArrayFreq = m_LastNoiseArrayFreqE;
                                    // In the 5-element test, E is the last element, so its result
                                    // enables the confirm control.
                                    if (m_NumberElementsForNoiseTest == 5)
                                    {
                                        m_NoiseConfirm.Enabled = true;
                                    }
                                    break;
                                    case 5:
                                    nextTextBox = m_NoiseResultF;
                                    pArray = m_LastNoiseArrayF;
                                    pArrayFreq = m_LastNoiseArrayFreqF;
                                    break;
                                    case 6:
                                    nextTextBox = m_NoiseResultG;
                                    pArray = m_LastNoiseArrayG;
                                    pArrayFreq = m_LastNoiseArrayFreqG;
                                    // G enables confirm without checking the element count. G only
                                    // arrives in the 7-element test, where it is the last element.
                                    m_NoiseConfirm.Enabled = true;
                                    break;
                                    default:
                                    nextTextBox = m_NoiseResultA;
                                    pArray = m_LastNoiseArrayA;
                                    pArrayFreq = m_LastNoiseArrayFreqA;
                                    break;

                                }

                                // The graph always shows the full spectrum of the latest FFT,
                                // whichever element it came from.
                                m_FFTGraph.SetData( cFFTCommand.pFFT, cFFTCommand.pFreq, cFFTCommand.m_nPoints, false);
                                // For example, an average of 42.37 shows as "Average Noise
                                // 42.4dB". Both limits are strict, so a value exactly at
                                // m_NoiseMin or m_NoiseMax turns red.
                                nextTextBox.Text = "Average Noise " + cFFTCommand.nAverageNoise.ToString("f1") + "dB";
                                if (cFFTCommand.nAverageNoise > m_NoiseMin && cFFTCommand.nAverageNoise < m_NoiseMax)
                                    nextTextBox.BackColor = System.Drawing.Color.LightGreen;
                                else
                                    nextTextBox.BackColor = System.Drawing.Color.Red;

                                // Keeps 10 evenly spaced samples. The stride is pFFT.Length/10 in
                                // integer division, so 512 points give a stride of 51 and indices
                                // 0, 51, …, 459. Frequencies use the same indices, based on the
                                // FFT length. With fewer than 10 points the stride is 0, and all
                                // ten entries copy index 0.
                                for (i = 0; i<10; i++)
                                {
                                    pArray[i] = cFFTCommand.pFFT[i*(cFFTCommand.pFFT.Length/10)];
                                    pArrayFreq[i] = cFFTCommand.pFreq[i*(cFFTCommand.pFFT.Length/10)];
                                }

                                // Stores the average and the raw telegram per element index for
                                // later use.
                                m_LastNoiseAverage[cFFTCommand.nElementIndex] = cFFTCommand.nAverageNoise;
                                m_LastNoiseText[cFFTCommand.nElementIndex] = commsTelegram.m_Text;
                            }
                        }
                        else
                        {
                    // A position fix is accepted when it has either MR marker. For drawing numbers
                    // containing "8221", it is also accepted when it has both "BR:" and "VR1".
                    bool bDataIsGood = false;
                        if (commsTelegram.m_Text.Contains("MR:5510")||commsTelegram.m_Text.Contains("MR:2310"))
                        {
                            bDataIsGood = true;
                        }
                        else
                        {
                            if (m_szDrawingNo.Contains("8221"))
                            {
                                if (commsTelegram.m_Text.Contains("BR:")&&(commsTelegram.m_Text.Contains("VR1")))
                                    bDataIsGood = true;
                            }
                        }
                        if (bDataIsGood==true)
                        {
                            // The two parse parameter sets differ only in their second and third
                            // numeric arguments, and the drawing number picks which one is used.
                            CParsedDetails parsedDetails = new CParsedDetails();
                            if (m_szDrawingNo.Contains("8221"))
                            {
                                parsedDetails.Parse(commsTelegram.m_Text, 1490, 37879, 0.35, false);
                            }
                            else
                            {
                                parsedDetails.Parse(commsTelegram.m_Text, 1490, 25500, 0.32, false);
                            }

                            // SelectedIndex has a single value, so each fix feeds at most one of
                            // the Navigation (3) and Repeatability (4) branches. On any other tab
                            // the fix is parsed and then discarded.
                            if (tabControl1.SelectedIndex == 3) // Navigation;
                            {
                                m_parsedDetailsNavigationReult = parsedDetails;
                                // The port offset is 0 unless the drawing number matches one of
                                // the listed prefixes, which all set 30. It goes to Rpt as its
                                // second argument.
                                double m_dProwLongitudinalOffsetToPort = 0;
                                if (m_szDrawingNo.Contains("8084-000-0443") || m_szDrawingNo.Contains("8142-000-11") || m_szDrawingNo.Contains("8142-000-12"))
                                {
										m_dProwLongitudinalOffsetToPort = 30;
	                            }
								else
								{
									if (m_szDrawingNo.Contains("8084-000-9902"))
									{	
										m_dProwLongitudinalOffsetToPort = 30;
									}
								}

                                CUSBLrotation usblRotation = new CUSBLrotation();
                                // Rpt updates X, Y and Z of the stored navigation result in place
                                // through ref parameters.
                                usblRotation.Rpt(0, m_dProwLongitudinalOffsetToPort,
                                    ref m_parsedDetailsNavigationReult.X, ref m_parsedDetailsNavigationReult.Y, ref m_parsedDetailsNavigationReult.Z);
                                m_cRadarNav.SetObjectPositionHistoryLength(170, 100);
                                m_cRadarNav.SetObjectPosition(170, parsedDetails.X, parsedDetails.Y);
                                m_cRadarNav.InfoTextBottomLeftLabel = "Depth";
                                m_cRadarNav.InfoTextBottomLeftValue = parsedDetails.Z.ToString("f2") + "m";
                                
                                // SNR and DBV show one decimal and XC shows none. Each limit check
                                // is strict, so a value equal to a min or max turns red.
                                m_NavSNR.Text = parsedDetails.nSNR().ToString("f1");
                                m_NavDBV.Text = parsedDetails.nDBV().ToString("f1");
                                m_NavXC.Text = parsedDetails.nXC().ToString("f0");

                                if (parsedDetails.nSNR() > m_NavSNRMin && parsedDetails.nSNR() < m_NavSNRMax)
                                    m_NavSNR.BackColor = System.Drawing.Color.LightGreen;
                                else
                                    m_NavSNR.BackColor = System.Drawing.Color.Red;

                                if (parsedDetails.nDBV() > m_NavDBVMin && parsedDetails.nDBV() < m_NavDBVMax)
                                    m_NavDBV.BackColor = System.Drawing.Color.LightGreen;
                                else
                                    m_NavDBV.BackColor = System.Drawing.Color.Red;

                                if (parsedDetails.nXC() > m_NavXCMin && parsedDetails.nXC() < m_NavXCMax)
                                    m_NavXC.BackColor = System.Drawing.Color.LightGreen;
                                else
                                    m_NavXC.BackColor = System.Drawing.Color.Red;

                                // Keeps the last navigation telegram and its quality values.
                                m_LastNavText = commsTelegram.m_Text;
                                
                                m_LastNavSNR = parsedDetails.nSNR();
                                m_LastNavXC = parsedDetails.nXC();
                                m_LastNavDBV = parsedDetails.nDBV();

                                // When the fix carries valid appended AHRP data, it replaces the
                                // attitude values that came from EVENT_ATTITUDE.
                                if (parsedDetails.m_AHRPValid == true)
                                {
                                    m_LastHeadingValue = parsedDetails.m_AppendedHeading;
                                    m_LastRollValue = parsedDetails.m_AppendedRoll;
                                    m_LastPitchValue = parsedDetails.m_AppendedPitch;
                                }
                            }

                            if (tabControl1.SelectedIndex == 4) // Repeatability
                            {

                                // Only fixes with RTValue of 7 or more are recorded. Lower ones
                                // turn the X/Y/Z boxes red and leave every buffer and statistic
                                // unchanged.
                                if (parsedDetails.RTValue>=7)
                                {
                                    m_cRadarRepeatability.SetObjectPositionHistoryLength(170, 100);
                                    m_cRadarRepeatability.SetObjectPosition(170, parsedDetails.X, parsedDetails.Y);
                                    m_cRadarRepeatability.InfoTextBottomLeftLabel = "Depth";
                                    m_cRadarRepeatability.InfoTextBottomLeftValue = parsedDetails.Z.ToString("f2") + "m";

                                    m_TankTestRepeatabilityX.Text = parsedDetails.X.ToString("f3");
                                    m_TankTestRepeatabilityY.Text = parsedDetails.Y.ToString("f3");
                                    m_TankTestRepeatabilityZ.Text = parsedDetails.Z.ToString("f3");

                                    // Writes the fix into three parallel buffers at the current
                                    // index, which wraps at 100, so they hold the last 100
                                    // accepted fixes.
                                    m_RepeatabilityTestX[m_nRepeatabilityTestIndex] = parsedDetails.X;
                                    m_RepeatabilityTestY[m_nRepeatabilityTestIndex] = parsedDetails.Y;
                                    m_RepeatabilityTestZ[m_nRepeatabilityTestIndex] = parsedDetails.Z;

                                    // Computes the dBV span (max minus min) over the array. For
                                    // drawing numbers containing 8243 or 8317 it starts at element
                                    // 1. The seeds matter: fMax starts at -80 and fmin at 0, so
                                    // {-20,-35,-28} gives a span of -20 - -35 = 15, while values
                                    // all above 0 keep min at 0 and values all below -80 keep max
                                    // at -80.
                                    double[] pDBVArray =  parsedDetails.nDBVArray;
                                    double fMax = -80;
                                    double fmin = 0;
                                    int index = 0 ;
                                    if ((m_szDrawingNo.Contains("8243"))||(m_szDrawingNo.Contains("8317")))
                                    {
                                        index = 1;
                                    }
                                    fMax = -80;
                                    for(int i=index; i<pDBVArray.Length; i++)
                                    {
                                        if(pDBVArray[i]>fMax)
                                            fMax = pDBVArray[i];
                                        if(pDBVArray[i]<fmin)
                                            fmin = pDBVArray[i];
                                    }
                                    double dBVSpanCurrent = fMax - fmin;

                                    // The worst span is latched only while it exceeds the limit,
                                    // and it then stays shown in red. For example, with a limit of
                                    // 10, a span of 12 shows "12 dB's" in red, and a later span of
                                    // 8 still shows 12. Below the limit, the current span replaces
                                    // the worst one and shows green.
                                    if((dBVSpanCurrent>m_RepeatabilitydBVSpanMax)&&(dBVSpanCurrent>m_TankRepeatSpanWorst))
                                        m_TankRepeatSpanWorst = dBVSpanCurrent;

                                    if(m_TankRepeatSpanWorst>m_RepeatabilitydBVSpanMax)
                                    {
                                        m_TankTestRepeatabilityMaxDBVSpan.Text = m_TankRepeatSpanWorst + " dB's";
                                        m_TankTestRepeatabilityMaxDBVSpan.BackColor = System.Drawing.Color.Red;
                                    }
                                    else
                                    {
                                        m_TankRepeatSpanWorst = dBVSpanCurrent;
                                        m_TankTestRepeatabilityMaxDBVSpan.Text = dBVSpanCurrent + " dB's";
                                        m_TankTestRepeatabilityMaxDBVSpan.BackColor = System.Drawing.Color.LightGreen;
                                    }

                                    m_nRepeatabilityTestIndex = m_nRepeatabilityTestIndex + 1;
                                    if(m_nRepeatabilityTestIndex>=100)
                                        m_nRepeatabilityTestIndex = 0;

                                    //Calculate mean

                                    double XAverage = 0;
                                    double YAverage = 0;
                                    double ZAverage = 0;

                                    double XStd = 0;
                                    double YStd = 0;
                                    double ZStd = 0;

                                    // Mean and standard deviation cover the first
                                    // m_nRepeatabilityTestTotal entries and divide by N, not N-1.
                                    // For example, X values 1.00 and 1.02 give a mean of 1.01, a
                                    // squared-deviation sum of 0.0002, 0.0002/2 = 0.0001, and a
                                    // deviation of 0.01. The total only grows after this step.
                                    for(int i=0; i<m_nRepeatabilityTestTotal; i++)
                                    {
                                        XAverage = XAverage + m_RepeatabilityTestX[i];
                                        YAverage = YAverage + m_RepeatabilityTestY[i];
                                        ZAverage = ZAverage + m_RepeatabilityTestZ[i];
                                    }
                                    XAverage = XAverage / m_nRepeatabilityTestTotal;
                                    YAverage = YAverage / m_nRepeatabilityTestTotal;
                                    ZAverage = ZAverage / m_nRepeatabilityTestTotal;

                                    for(int i=0; i<m_nRepeatabilityTestTotal; i++)
                                    {
                                        XStd =  Math.Pow((m_RepeatabilityTestX[i] - XAverage),2) + XStd;
                                        YStd =  Math.Pow((m_RepeatabilityTestY[i] - YAverage),2) + YStd;
                                        ZStd =  Math.Pow((m_RepeatabilityTestZ[i] - ZAverage),2) + ZStd;
                                    }
                                    XStd = Math.Pow((XStd/(m_nRepeatabilityTestTotal)),0.5);
                                    YStd = Math.Pow((YStd/(m_nRepeatabilityTestTotal)),0.5);
                                    ZStd = Math.Pow((ZStd/(m_nRepeatabilityTestTotal)),0.5);

                                    m_TankRepeatStdX = XStd;
                                    m_TankRepeatStdY = YStd;
                                    m_TankRepeatStdZ = ZStd;

                                    m_TankTestRepeatabilitySDX.Text = XStd.ToString("f4") + "m";
                                    m_TankTestRepeatabilitySDY.Text = YStd.ToString("f4") + "m";
                                    m_TankTestRepeatabilitySDZ.Text = ZStd.ToString("f4") + "m";

                                    // Standard-deviation limits are inclusive (>= and <=), unlike
                                    // the strict navigation and noise checks.
                                    if((XStd>=m_RepeatabilityStdXMin)&&(XStd<=m_RepeatabilityStdXMax))
                                        m_TankTestRepeatabilitySDX.BackColor = System.Drawing.Color.LightGreen;
                                    else
                                        m_TankTestRepeatabilitySDX.BackColor = System.Drawing.Color.Red;

                                    if((YStd>=m_RepeatabilityStdYMin)&&(YStd<=m_RepeatabilityStdYMax))
                                        m_TankTestRepeatabilitySDY.BackColor = System.Drawing.Color.LightGreen;
                                    else    
                                        m_TankTestRepeatabilitySDY.BackColor = System.Drawing.Color.Red;

                                    if((ZStd>=m_RepeatabilityStdZMin)&&(ZStd<=m_RepeatabilityStdZMax))
                                        m_TankTestRepeatabilitySDZ.BackColor = System.Drawing.Color.LightGreen;
                                    else    
                                        m_TankTestRepeatabilitySDZ.BackColor = System.Drawing.Color.Red;

                                    // The total stops at 100. From then on the write control is
                                    // enabled, and the statistics cover the whole ring buffer as
                                    // it keeps being overwritten.
                                    if(m_nRepeatabilityTestTotal>=100)
                                    {
                                        m_TankTestRepeatabilityWrite.Enabled = true;
                                    }
                                    else
                                    {
                                        m_nRepeatabilityTestTotal ++;
                                    }

                                    m_TankTestRepeatabilityX.BackColor = System.Drawing.Color.LightGreen;
                                    m_TankTestRepeatabilityY.BackColor = System.Drawing.Color.LightGreen;
                                    m_TankTestRepeatabilityZ.BackColor = System.Drawing.Color.LightGreen;
                                    // The progress bar follows the total, so it rises by one per
                                    // accepted fix until it stops at 100.
                                    m_TankTestRepeatabilityProgress.Value = m_nRepeatabilityTestTotal;

                                }
                                else
                                {
                                    m_TankTestRepeatabilityX.BackColor = System.Drawing.Color.Red;
                                    m_TankTestRepeatabilityY.BackColor = System.Drawing.Color.Red;
                                    m_TankTestRepeatabilityZ.BackColor = System.Drawing.Color.Red;
                                }
                            }
                        }
                        }
                    }
                }
                else
                {
                    // RXTST: telegrams are only counted here; their text is not parsed in this
                    // handler.
                    m_TTRxSensNumberRxed ++;
                }
            }
        }
	
		#region Output PDF test report files
		
		/// <summary>
		/// Starts a new report with document, fonts, first page, title, image and header fields.
		/// Any exception shows a message box and returns false. This includes images/HPT.bmp
		/// missing from the current working directory, since Bitmap throws on a missing file.
		/// </summary>
		private bool WritePDFReportSettings()
		{
			try
			{
				m_bPDFNotWrittenFooter = true;
				m_PDFBenchTestReport = new PdfDocument(PdfDocumentFormat.A4);
				m_PDFScale = 1 / 0.3527777777777777777777777777778; //72/25.4, 1 point = 1/72 Inch, 1 mm = 1/0.3528 points
				// With this scale, every PdfArea coordinate below is in millimetres; for example,
				// the title box is at (20, 22) and is 140 by 10.
				m_PDFBenchTestReport.SetScaleFactor(m_PDFScale);

				m_PDFFontRegular = new Font("Arial", 9f, System.Drawing.FontStyle.Regular);
				m_PDFFontBold = new Font("Arial", 9f, System.Drawing.FontStyle.Bold);
				m_PDFFontSection = new Font("Arial", 11, System.Drawing.FontStyle.Bold);
				m_PDFFontTitle = new Font("Arial", 24, System.Drawing.FontStyle.Bold);

				// Holds every page of the report; the first page is added right away and also kept
				// as m_newPdfPage, which later tables are added to.
				m_PDFPages = new ArrayList();

				PdfPage newPdfPage = m_PDFBenchTestReport.NewPage(); 
				m_newPdfPage = newPdfPage;
				m_PDFPages.Add(newPdfPage);

				PdfArea area = new PdfArea(m_PDFBenchTestReport, 20, 22, 140, 10);
				PdfTextArea textArea = new PdfTextArea(m_PDFFontTitle, System.Drawing.Color.Black, area, System.Drawing.ContentAlignment.MiddleCenter, "HPT Bench test report");
				m_newPdfPage.Add(textArea);

				System.Drawing.Bitmap m_Image = null;
				m_Image = new System.Drawing.Bitmap(@"images/" + "HPT.bmp");
				PdfImage img = m_PDFBenchTestReport.NewImage(m_Image);

				m_newPdfPage.Add(img,160,15,650);

				// The header is a two-column grid: labels at x 20 and 110, values at x 48 and 137,
				// on rows y 35 and 40.
				int infoXOffset = 20;

				area = new PdfArea(m_PDFBenchTestReport, infoXOffset, 35, 30, 20);
				textArea = new PdfTextArea(m_PDFFontBold, System.Drawing.Color.Black, area, System.Drawing.ContentAlignment.TopLeft, "Test Procedure:");
				m_newPdfPage.Add(textArea);

				area = new PdfArea(m_PDFBenchTestReport, 48, 35, 100, 20);
				textArea = new PdfTextArea(m_PDFFontRegular, System.Drawing.Color.Black, area, System.Drawing.ContentAlignment.TopLeft, m_szTestProcedureNo);
				m_newPdfPage.Add(textArea);

				area = new PdfArea(m_PDFBenchTestReport, 110, 35, 30, 20);
				textArea = new PdfTextArea(m_PDFFontBold, System.Drawing.Color.Black, area, System.Drawing.ContentAlignment.TopLeft, "Drawing Number:");
				m_newPdfPage.Add(textArea);

				area = new PdfArea(m_PDFBenchTestReport, 137, 35, 20, 20);
				textArea = new PdfTextArea(m_PDFFontRegular, System.Drawing.Color.Black, area, System.Drawing.ContentAlignment.TopLeft, m_szDrawingNo);
				m_newPdfPage.Add(textArea);

				area = new PdfArea(m_PDFBenchTestReport, infoXOffset, 40, 30, 20);
				textArea = new PdfTextArea(m_PDFFontBold, System.Drawing.Color.Black, area, System.Drawing.ContentAlignment.TopLeft, "Serial number:");
				m_newPdfPage.Add(textArea);

				area = new PdfArea(m_PDFBenchTestReport, 48, 40, 100, 20);
				textArea = new PdfTextArea(m_PDFFontRegular, System.Drawing.Color.Black, area, System.Drawing.ContentAlignment.TopLeft, m_szSerialNo);
				m_newPdfPage.Add(textArea);

				area = new PdfArea(m_PDFBenchTestReport, 110, 40, 30, 20);
				textArea = new PdfTextArea(m_PDFFontBold, System.Drawing.Color.Black, area, System.Drawing.ContentAlignment.TopLeft, "Operator:");
				m_newPdfPage.Add(textArea);

				area = new PdfArea(m_PDFBenchTestReport, 137, 40, 20, 20);
				textArea = new PdfTextArea(m_PDFFontRegular, System.Drawing.Color.Black, area, System.Drawing.ContentAlignment.TopLeft, m_User.Text);
				m_newPdfPage.Add(textArea);
 
				// m_PDFCurrentY is the running vertical position in mm. The section heading sits
				// at 56, and the first table is placed at 56 + 7 = 63.
				m_PDFCurrentY = 55+1;

				area = new PdfArea(m_PDFBenchTestReport, infoXOffset, 55+1, 120, 10);
				textArea = new PdfTextArea(m_PDFFontSection, System.Drawing.Color.Black, area, System.Drawing.ContentAlignment.MiddleLeft, "Test Results");
				m_newPdfPage.Add(textArea);
                m_PDFCurrentY = m_PDFCurrentY + 7;

				// Group -1 matches no test group, so the first entry always creates a table. The
				// >0 check then skips emitting a previous table that doesn't exist yet.
				m_PDFTableItemCnt = 0;
				m_nPDFCurrentTestGroup = -1;

			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show("Failed to write to PDF file");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Maps the test id prefix to a group and a fixed row count: "1." has 17 rows, "2." to "5."
		/// have 1 row each, and any other id is group 6 with 7 rows. The row counter wraps to 0
		/// when the table is full, so later entries overwrite from the top; in a 1-row group every
		/// entry replaces row 0.
		/// </summary>
		private bool WriteTestEntryToPDFReport(string szTest, string Description, string szPass, string szResultText, bool bFinishTable)
		{
			int nTestGroup;
			double dAbsoluteHeightMM;
			int nVisibleRows, i;
			int[] widths;

			if (szTest.StartsWith("1."))
			{
				nTestGroup = 1;
				nVisibleRows = 17;
			}
			else
			{
				if (szTest.StartsWith("2."))
				{
					nTestGroup = 2;
					nVisibleRows = 1;
					// For groups 2 and 4, an entry in the same group restarts at row 0, which
					// matches the wrap at the full-table check for their single row.
					if (m_nPDFCurrentTestGroup==2)
						m_PDFTableItemCnt = 0;
				}
				else
				{
					if (szTest.StartsWith("3."))
					{
						nTestGroup = 3;
						nVisibleRows = 1;
					}
					else
					{
						if (szTest.StartsWith("4."))
						{
							nTestGroup = 4;
							nVisibleRows = 1;
							if (m_nPDFCurrentTestGroup==4)
								m_PDFTableItemCnt = 0;
						}
						else
						{
							if (szTest.StartsWith("5."))
							{
								nTestGroup = 5;
								nVisibleRows = 1;
							}
							else
							{
								nTestGroup = 6;
								nVisibleRows = 7;
							}
						}
					}
				}
			}

			if (m_PDFTableItemCnt==nVisibleRows)
				m_PDFTableItemCnt = 0;

			// On a group change, the previous table is rendered at m_PDFCurrentY, 160 mm wide,
			// using the height left down to 277 mm. Y then moves 100 mm after group 1 and 17 mm
			// after any other group.
			if (m_nPDFCurrentTestGroup != nTestGroup)
			{
				if (m_nPDFCurrentTestGroup>0)
				{
					dAbsoluteHeightMM = m_PDFCurrentY;
					PdfTablePage tablePage = m_PDFtable.CreateTablePage(
						new PdfArea(m_PDFBenchTestReport, 20, dAbsoluteHeightMM, 160, 277-dAbsoluteHeightMM));
					m_newPdfPage.Add(tablePage);
					if (m_nPDFCurrentTestGroup==1)
						m_PDFCurrentY = m_PDFCurrentY + 100;//AbsoluteHeight + table height
					else
                        m_PDFCurrentY = m_PDFCurrentY + 17;
				}
				m_nPDFCurrentTestGroup = nTestGroup;

				// To flush the last table, call with bFinishTable true and a test id from a
				// different group than the current one. The method then returns before creating a
				// table or writing a row. With the same group, the flag is ignored and the row is
				// written.
				if (bFinishTable)
					return true;
				
				// Columns are test id, description, result text and pass. Note that the cell order
				// puts the result before the pass value, unlike the parameter order.
				widths = new int[4] { 20, 50, 80, 20 }; 
				m_PDFtable = m_PDFBenchTestReport.NewTable(m_PDFFontRegular, nVisibleRows, 4, 2); 
				m_PDFtable.HeadersRow.SetColors(System.Drawing.Color.Black, System.Drawing.Color.Gainsboro);
				m_PDFtable.SetColors(System.Drawing.Color.Black, System.Drawing.Color.White);
				m_PDFtable.SetBorders(System.Drawing.Color.Black, 1, BorderType.RowsAndBounds);
				m_PDFtable.SetColumnsWidth(widths);
				m_PDFtable.HeadersRow[0].ColSpan = 4;
				m_PDFtable.HeadersRow[0].SetFont(m_PDFFontBold);
				m_PDFtable.HeadersRow[0].SetContent("Test " + m_nPDFCurrentTestGroup.ToString() + " Results");
				m_PDFtable.Columns[0].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
				m_PDFtable.Columns[1].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);
				m_PDFtable.Columns[2].SetContentAlignment(System.Drawing.ContentAlignment.MiddleLeft);

				// Every cell starts as spaces so that rows with no entry still render as empty
				// bordered rows.
				for(i=0; i<nVisibleRows; i++)
				{
					m_PDFtable.Cell(i, 0).SetContent("    ");
					m_PDFtable.Cell(i, 1).SetContent("    ");
					m_PDFtable.Cell(i, 2).SetContent("    ");
					m_PDFtable.Cell(i, 3).SetContent("    ");
				}

				m_PDFTableItemCnt = 0;

			}

			m_PDFtable.Cell(m_PDFTableItemCnt, 0).SetContent(szTest);
			m_PDFtable.Cell(m_PDFTableItemCnt, 1).SetContent(Description);
			m_PDFtable.Cell(m_PDFTableItemCnt, 2).SetContent(szResultText);
			// The post-increment moves to the next row only after the pass cell is written, so all
			// four cells of an entry share one row.
			m_PDFtable.Cell(m_PDFTableItemCnt++, 3).SetContent(szPass);

			return true;
		}


		#endregion // Output PDF test report files
    }
}
