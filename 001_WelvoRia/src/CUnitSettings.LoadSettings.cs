using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

public partial class CUnitSettings
{
    /// <summary>
    /// Loads the unit table from a text file: one unit a line, "unit number,TAT[,frequency]"
    /// (TAT in ms, frequency in Hz; commas, semicolons or tabs between). Blank lines and lines
    /// starting with '#' are skipped, as is a line whose TAT is not a number (a heading).
    /// </summary>
    public void LoadSettings(string szFileName)
    {
        List<string> units = new List<string>();
        List<double> tats = new List<double>();
        List<double> freqs = new List<double>();
        foreach (string szLine in File.ReadAllLines(szFileName))
        {
            string[] szFields = szLine.Split(new char[] { ',', ';', '\t' });
            double dTAT, dFreq = 0.0;
            if (szLine.Trim().Length == 0 || szLine.TrimStart().StartsWith("#") || szFields.Length < 2
                || !double.TryParse(szFields[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dTAT))
                continue;
            if (szFields.Length > 2)
                double.TryParse(szFields[2].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dFreq);
            units.Add(szFields[0].Trim());
            tats.Add(dTAT);
            freqs.Add(dFreq);
        }
        m_UnitNumbers = units.ToArray();
        m_UnitTATs = tats.ToArray();
        m_UnitFreq = freqs.ToArray();
        m_NumberUnitSettings = units.Count;

        m_UnitDetails.Items.Clear();
        for (int i = 0; i < m_NumberUnitSettings; i++)
        {
            ListViewItem item = new ListViewItem(m_UnitNumbers[i]);
            item.SubItems.Add(m_UnitTATs[i].ToString());
            m_UnitDetails.Items.Add(item);
        }
    }
}
