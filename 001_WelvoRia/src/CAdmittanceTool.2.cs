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
    /// Stores one element's G or B sweep for the CSV (the frequency axis with element 1's G) and
    /// plots it on the conductance or susceptance graph.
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

        bool bG = m.Groups["Kind"].Value == "G";
        if (bG && (nElement == 0))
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
    /// The admittance test box is driven over its I2C link through CAdmittanceClient, whose sweep
    /// and read-out commands for the box are not in this code; the run ends at once.
    /// </summary>
    private void RunStateAdmittanceTestBoxHardware(object state)
    {
        AdmittanceTestBoxNotAvailable();
    }

    private void GetCalibrationDataAdmitanceBoxHardware(object state)
    {
        AdmittanceTestBoxNotAvailable();
    }

    private void AdmittanceTestBoxNotAvailable()
    {
        MessageBox.Show("The admittance test box sequence is not available; use the HPT hardware.");
        SetDisplayEnabled(true);
    }
}
