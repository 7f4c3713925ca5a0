using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WelvoRia;

public partial class CAdmittanceTool
{
    // ADMB reply: build date, serial number, batch and type of the array.
    private static readonly Regex regexBuildData = new Regex(@"ADMB:D(?<Day>\d+),M(?<Month>\d+),Y(?<Year>\d+),SN(?<SN>\d+),B(?<Batch>\d+),T(?<Type>[^,\r\n]*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    // ADMD reply: conductance (G) or susceptance (B) of one element over the sweep.
    private static readonly Regex regexSweepData = new Regex(@"ADMD:(?<Kind>G|B),E(?<Element>\d+),F(?<Start>\d+),S(?<Step>\d+),N(?<Steps>\d+),(?<Data>[-+0-9.Ee;]*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Takes the unit's ADM replies (HPT hardware): build data, element results (as built and
    /// as measured), calibration and sweep data, then moves the sequence on by one step.
    /// Replies are handled on the UI thread.
    /// </summary>
    private void EventHandler(Enum eventId, object dataObj)
    {
        if (0 != eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM))
        {
            return;
        }
        if (InvokeRequired)
        {
            BeginInvoke(new MediatedEventHandler(EventHandler), eventId, dataObj);
            return;
        }

        string szLine = ((CCommsTelegram)dataObj).m_Text;
        if ((szLine == null) || !m_bHPTHardware || !szLine.Contains("ADM"))
        {
            return;
        }

        Match m = regexBuildData.Match(szLine);
        if (m.Success)
        {
            UpdateBuildData(int.Parse(m.Groups["Day"].Value), int.Parse(m.Groups["Month"].Value), int.Parse(m.Groups["Year"].Value),
                int.Parse(m.Groups["SN"].Value), int.Parse(m.Groups["Batch"].Value), m.Groups["Type"].Value.Trim());
        }
        else if (szLine.Contains("ADMR:") || szLine.Contains("ADMM:"))
        {
            DecodeMeasurementResult(szLine, false);
            SetStoredData(szLine.Trim());
        }
        else if (szLine.Contains("ADMC:"))
        {
            DecodeCalibrationResult(szLine, true);
            SetStoredData(szLine.Trim());
        }
        else if ((m = regexSweepData.Match(szLine)).Success)
        {
            DecodeSweepData(m);
        }
        else if (!szLine.Contains("ADMI:"))
        {
            return;
        }

        RunState();
    }

    /// <summary>
    /// Takes one element's G or B sweep from the unit's ADMD reply.
    /// </summary>
    private void DecodeSweepData(Match m)
    {
        double[] pData = m.Groups["Data"].Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        int nElement = int.Parse(m.Groups["Element"].Value) - 1;
        int nStart = int.Parse(m.Groups["Start"].Value);
        int nStep = int.Parse(m.Groups["Step"].Value);
        double[] pAxis = new double[pData.Length];
        for (int i = 0; i < pAxis.Length; i++)
        {
            pAxis[i] = nStart + i * nStep;
        }
        StoreSweep(pData, nElement, pAxis, m.Groups["Kind"].Value == "G", nElement == 0);
    }

    /// <summary>
    /// Stores one element's G or B sweep for the CSV (the frequency axis with the first element's
    /// G) and plots it on the conductance or susceptance graph.
    /// </summary>
    private void StoreSweep(double[] pData, int nElement, double[] pAxis, bool bG, bool bFirst)
    {
        if (bG && bFirst)
        {
            SetStoredData(pAxis, 0, true, true, null);
        }
        SetStoredData(pData, nElement, bG, false, null);

        if (bG)
        {
            m_pDataG = pData;
            m_CondGraph.SetData(pData, pAxis, pData.Length, false);
        }
        else
        {
            m_SusGraph.SetData(pData, pAxis, pData.Length, false);
            if (m_pDataG != null)
            {
                m_AdmitGraph.SetData(m_pDataG, pData);
            }
        }
    }

    /// <summary>
    /// Reads back a results file saved by this tool (its header and the ADMR/ADMM/ADMC lines)
    /// into the tables, without running the sequence.
    /// </summary>
    private void m_ImportClick(object sender, EventArgs e)
    {
        OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.Title = "Import admittance results";
        openFileDialog.Filter = "Results (*.csv)|*.csv|All files (*.*)|*.*";
        if (openFileDialog.ShowDialog(this) != DialogResult.OK)
        {
            return;
        }

        m_bImportingData = true;
        try
        {
            m_BuildResultsTable.Items.Clear();
            m_ResultsTable.Items.Clear();
            foreach (string szLine in File.ReadAllLines(openFileDialog.FileName))
            {
                if (szLine.StartsWith("SN "))
                {
                    m_SerialNumber.Text = szLine.Substring(3);
                }
                else if (szLine.StartsWith("Build Date "))
                {
                    m_BuildDate.Text = szLine.Substring(11);
                }
                else if (szLine.StartsWith("Type "))
                {
                    m_TypeString.Text = szLine.Substring(5);
                }
                else if (szLine.Contains("ADMC:"))
                {
                    DecodeCalibrationResult(szLine, false);
                }
                else if (szLine.Contains("ADMR:") || szLine.Contains("ADMM:"))
                {
                    DecodeMeasurementResult(szLine, false);
                }
            }
        }
        finally
        {
            m_bImportingData = false;
        }
    }

    /// <summary>
    /// In the database modes the operator types the array's serial number: it passes when the
    /// database knows the assembly. Serial numbers set from the unit's build data are kept as
    /// they are.
    /// </summary>
    private void m_SerialNumberTextChanged(object sender, EventArgs e)
    {
        m_szSerialNo = m_SerialNumber.Text;
        if (!m_bAllowSerialNumberUpdate)
        {
            return;
        }

        m_bSNPassed = false;
        if (Regex.IsMatch(m_SerialNumber.Text, @"^\d+-\d+$") && (m_MPDB != null) && m_MPDB.IsConnectedToDataBase())
        {
            m_bSNPassed = m_MPDB.FindAssembly(m_SerialNumber.Text, out m_szDrawingNo);
        }
        bNewArrayBuild = m_bSNPassed && (m_AdmitanceSubType.Text == "Array (new)");
        m_MPDBDetails.Visible = m_bSNPassed;

        if ((m_bSNPassed) && (m_bUserPassed) && (m_bTestBoxSerialNumberPassed))
        {
            m_Run.Enabled = true;
        }
    }

    /// <summary>
    /// The admittance test box's run, on a pool thread, in the HPT run's order: the box calibrates
    /// and its calibration is read, then each element is swept and read in turn. Tables, graphs,
    /// progress and the CSV follow as for the unit's ADMC, ADMM and ADMD replies; a cancel stops
    /// between elements and saves nothing.
    /// </summary>
    private void RunStateAdmittanceTestBoxHardware(object state)
    {
        ResetStoredData();
        bool bAnswered = StartAdmittanceTestBox();
        for (int i = 0; bAnswered && (i < m_nNumberElements) && !m_bForceCancel; i++)
        {
            int nElement = m_nCurrentElementNumber + i;
            double[] pdResults, pdFrequency, pdG, pdB;
            bAnswered = mc_AdmClient.bMeasureBoxElement(nElement + 1, out pdResults, out pdFrequency, out pdG, out pdB);
            if (bAnswered)
            {
                // The box grades nothing itself: its figures go into an ADMM line flagged N.
                ShowAdmittanceBoxResult(string.Format(CultureInfo.InvariantCulture, "ADMM:E{0},L{1:0.00000};N,C{2:0.00};N,F{3:0};N,G{4:0.000000},Q{5:0.00},N{6:0.000000}",
                    nElement + 1, pdResults[0], pdResults[1], pdResults[2], pdResults[3], pdResults[4], pdResults[5]), nElement, pdFrequency, pdG, pdB);
            }
            UpdateProgressBar(100 * (i + 1) / (m_nNumberElements + 1));
        }

        bool bCancelled = m_bForceCancel;
        m_bForceCancel = false;
        SetDisplayEnabled(true);
        if (bAnswered && !bCancelled)
        {
            SaveParamatersToFile();
        }
    }

    private void GetCalibrationDataAdmitanceBoxHardware(object state)
    {
        StartAdmittanceTestBox();
        SetDisplayEnabled(true);
    }

    /// <summary>
    /// Hands the sweep to the client, has the box calibrate and shows its calibration as an ADMC
    /// line, each value graded P, W or F by the client's limits. False, after a message, when the
    /// box does not answer.
    /// </summary>
    private bool StartAdmittanceTestBox()
    {
        double[] c;
        mc_AdmClient.SetParamaters(m_StartFrequency, m_StepFrequency, m_Steps, m_szHardwareType);
        mc_AdmClient.ResetI2CAddress();
        if (!mc_AdmClient.bReadBoxCalibration(out c))
        {
            MessageBox.Show("The admittance test box did not answer.");
            return false;
        }
        ShowAdmittanceBoxResult(string.Format(CultureInfo.InvariantCulture, "ADMC:G{0:0.000000E+0};{7},H{1:0.000E+0};{8},V{2:0.00};{9},T{3:0.000};{10},P{4:0.00000};{11},L{5:0.00000};{12},C{6:0.0};{13}",
            c[0], c[1], c[2], c[3], c[4], c[5], c[6], Grade(mc_AdmClient.eTestGainFactor(c[0])), Grade(mc_AdmClient.eTestFreqGainFactor(c[1])),
            Grade(mc_AdmClient.eTestGainFactorError(c[2] / 1000000)), Grade(mc_AdmClient.eTestTimeFactor(c[3] / 1000000)),
            Grade(mc_AdmClient.eTestPhaseFactor(c[4])), Grade(mc_AdmClient.eTestLossFactorError(c[5])), Grade(mc_AdmClient.eTestTemperature(c[6]))), 0, null, null, null);
        return true;
    }

    private static string Grade(EAdmTestStatus eStatus)
    {
        return (eStatus == EAdmTestStatus.ePass) ? "P" : ((eStatus == EAdmTestStatus.eWarning) ? "W" : "F");
    }

    /// <summary>
    /// Shows one read-out of the test box on the UI thread as the unit's replies are: the calibration
    /// (ADMC) or element (ADMM) line is decoded and kept for the CSV, and an element's sweeps stored
    /// and plotted.
    /// </summary>
    private void ShowAdmittanceBoxResult(string szResult, int nElement, double[] pdFrequency, double[] pdG, double[] pdB)
    {
        if (InvokeRequired)
        {
            BeginInvoke(new Action<string, int, double[], double[], double[]>(ShowAdmittanceBoxResult), szResult, nElement, pdFrequency, pdG, pdB);
            return;
        }

        if (pdG == null)
        {
            DecodeCalibrationResult(szResult, true);
        }
        else
        {
            DecodeMeasurementResult(szResult, false);
            StoreSweep(pdG, nElement, pdFrequency, true, nElement == m_nCurrentElementNumberReload);
            StoreSweep(pdB, nElement, pdFrequency, false, false);
        }
        SetStoredData(szResult);
    }

    private void UpdateProgressBar(int progress)
    {
        if (InvokeRequired)
        {
            BeginInvoke(new UpdateProgressBarUI(UpdateProgressBar), progress);
            return;
        }
        m_Progress.Value = progress;
    }
}
