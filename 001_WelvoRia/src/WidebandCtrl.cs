/*
 * Builds and runs a grid of read-only text cells that shows, by colour, the correlation level
 * found for each numeric address. The cells form an interrogation grid, a reply grid and the CRS
 * and CIS cell sets. CreateDiscoveryDisplay must run first: it creates every cell, writes its
 * address as text, then calls ReSizeDiscoveryCells to place the cells on a 31-column layout.
 * SetDiscoveryCellFound finds a cell by parsing that text, paints it with a colour-map colour
 * scaled by the correlation, records the level in the cell's tooltip and starts a ten-pass fade.
 * m_TimerTick calls FadeCells when bGlobalFadeEnable is set, and ClearAllDiscoveryCells returns
 * colours and tooltips to their resting greys. The tooltip text and each cell's colormapindex are
 * the state shared by lookup, painting and fading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Maps an index within 0..max to a colour by one of three schemes chosen by type. It holds no
/// state, so one instance can serve every cell.
/// </summary>
class CColorMapCALROTIA : IDisposable
{
    public CColorMapCALROTIA()
    {
    }

    public Color GetColor(int index, int max, int type)
    {
        switch (type)
        {
            case 0:
                // Type 0 ramps green from 0 to 255 with index/max. Index 50 of 100 gives green 127
                // after truncation. Color.FromArgb throws ArgumentException for a component
                // outside 0..255, so index must stay within 0..max.
                return Color.FromArgb(0, (int)(((double)index / max) * 255.0), 0);
            case 1:
                return Color.FromArgb((int)(((double)index / max) * 255.0), 0, 0);
        }
        if (type == 2)
        {
            // Type 2 splits 0..max into 64 buckets and looks the bucket up in a fixed table. With
            // max 100, index 50 gives bucket 32 and index 1 gives bucket 0. An index equal to max
            // gives bucket 64, which has no entry and falls through to Azure.
            switch ((int)(((double)index / max) * 64.0))
            {
                case 0: return Color.FromArgb(0, 0, 0);
                case 1: return Color.FromArgb(0, 0, 20);
                case 2: return Color.FromArgb(0, 0, 41);
                case 3: return Color.FromArgb(0, 0, 62);
                case 4: return Color.FromArgb(0, 0, 83);
                case 5: return Color.FromArgb(0, 0, 104);
                case 6: return Color.FromArgb(0, 0, 124);
                case 7: return Color.FromArgb(0, 0, 145);
                case 8: return Color.FromArgb(0, 0, 166);
                case 9: return Color.FromArgb(0, 0, 187);
                case 10: return Color.FromArgb(0, 0, 208);
                case 11: return Color.FromArgb(0, 0, 228);
                case 12: return Color.FromArgb(4, 0, 249);
                case 13: return Color.FromArgb(23, 0, 239);
                case 14: return Color.FromArgb(42, 0, 218);
                case 15: return Color.FromArgb(61, 0, 196);
                case 16: return Color.FromArgb(81, 0, 174);
                case 17: return Color.FromArgb(81, 0, 152);
                case 18: return Color.FromArgb(80, 0, 131);
                case 19: return Color.FromArgb(80, 0, 109);
                case 20: return Color.FromArgb(84, 0, 87);
                case 21: return Color.FromArgb(104, 0, 66);
                case 22: return Color.FromArgb(124, 0, 44);
                case 23: return Color.FromArgb(144, 0, 22);
                case 24: return Color.FromArgb(164, 0, 0);
                case 25: return Color.FromArgb(185, 0, 0);
                case 26: return Color.FromArgb(206, 0, 0);
                case 27: return Color.FromArgb(228, 0, 0);
                case 28: return Color.FromArgb(255, 0, 0);
                case 29: return Color.FromArgb(255, 16, 0);
                case 30: return Color.FromArgb(255, 37, 0);
                case 31: return Color.FromArgb(255, 59, 0);
                case 32: return Color.FromArgb(255, 81, 0);
                case 33: return Color.FromArgb(255, 100, 19);
                case 34: return Color.FromArgb(255, 119, 38);
                case 35: return Color.FromArgb(255, 138, 57);
                case 36: return Color.FromArgb(255, 158, 77);
                case 37: return Color.FromArgb(255, 163, 65);
                case 38: return Color.FromArgb(255, 163, 41);
                case 39: return Color.FromArgb(255, 163, 18);
                case 40: return Color.FromArgb(255, 163, 0);
                case 41: return Color.FromArgb(240, 163, 0);
                case 42: return Color.FromArgb(209, 163, 0);
                case 43: return Color.FromArgb(179, 163, 0);
                case 44: return Color.FromArgb(173, 163, 0);
                case 45: return Color.FromArgb(193, 187, 12);
                case 46: return Color.FromArgb(214, 212, 25);
                case 47: return Color.FromArgb(234, 236, 38);
                case 48: return Color.FromArgb(255, 255, 51);
                case 49: return Color.FromArgb(255, 255, 64);
                case 50: return Color.FromArgb(255, 255, 77);
                case 51: return Color.FromArgb(255, 255, 90);
                case 52: return Color.FromArgb(255, 255, 103);
                case 53: return Color.FromArgb(255, 255, 116);
                case 54: return Color.FromArgb(255, 255, 129);
                case 55: return Color.FromArgb(255, 255, 142);
                case 56: return Color.FromArgb(255, 255, 154);
                case 57: return Color.FromArgb(255, 255, 167);
                case 58: return Color.FromArgb(255, 255, 180);
                case 59: return Color.FromArgb(255, 255, 193);
                case 60: return Color.FromArgb(255, 255, 206);
                case 61: return Color.FromArgb(255, 255, 219);
                case 62: return Color.FromArgb(255, 255, 232);
                case 63: return Color.FromArgb(255, 255, 245);
            }
        }
        // Reached for any type other than 0, 1 or 2, and for a type-2 bucket outside 0..63.
        return Color.Azure;
    }

    /// <summary>
    /// Holds no resources. The public Dispose below calls it and then suppresses finalization,
    /// following the standard IDisposable pattern.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
    }
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

/// <summary>
/// Text box used for one discovery cell. Its Text holds the cell's address, and
/// SetDiscoveryCellFound parses that text to find the cell.
/// </summary>
public class CChannelBox : TextBox
{
    /// <summary>
    /// Read and written as an index on the 0..100 scale that is passed to GetColor with max 100.
    /// FadeCells lowers it pass by pass and paints from it.
    /// </summary>
    public int colormapindex;

    public CChannelBox()
    {
        try
        {
            colormapindex = 0;
            ForeColor = Color.SteelBlue;
            BackColor = Color.Black;
            TextAlign = HorizontalAlignment.Center;
            BorderStyle = BorderStyle.Fixed3D;
        }
        catch
        {
            // If a property setter throws, the partly built control is released before the
            // exception reaches the caller.
            Dispose(true);
            throw;
        }
    }
}

public partial class CWidebandOneChannel : GroupBox
{
    /// <summary>
    /// Checked by m_TimerTick. While it is false, timer ticks do not fade the cells, whatever
    /// bFadeOn says.
    /// </summary>
    public bool bGlobalFadeEnable;
    private int m_Left;
    private int m_Top;
    private int m_Width;
    private int m_Height;
    /// <summary>
    /// Set by SetDiscoveryCellFound and cleared by FadeCells once nFadeCount reaches zero.
    /// FadeCells does nothing while it is false.
    /// </summary>
    private bool bFadeOn;
    /// <summary>
    /// Passes left in the current fade. Each find resets it to 10, so repeated finds extend one
    /// fade rather than stacking.
    /// </summary>
    private int nFadeCount;
    private GroupBox m_Settings;
    private Button m_SettingsDone;
    private Button m_DisplayColor;
    private NumericUpDown m_MaxXCValue;
    private NumericUpDown m_MinXCValue;
    private System.Windows.Forms.Timer m_Timer;
    /// <summary>
    /// Indexed [row, column], 16 rows by 14 columns as the loops use it. The slot where row equals
    /// column is left null, and a CIS cell takes its place on screen.
    /// </summary>
    private CChannelBox[,] m_DiscoveryCellInterrogations;
    /// <summary>
    /// Indexed [row, column]. In column c the slot at row 13 - c is left null.
    /// </summary>
    private CChannelBox[,] m_DiscoveryCellReplies;
    /// <summary>
    /// Index 0 sits at the top of the middle column with text 0. Indices 1..14 sit on the
    /// interrogation grid's diagonal, and cell k shows address k.
    /// </summary>
    private CChannelBox[] m_DiscoveryCellCIS;
    /// <summary>
    /// These cells fill rows 1..15 of the middle column, and cell k shows address (k + 1) * 100.
    /// </summary>
    private CChannelBox[] m_DiscoveryCellCRS;
    /// <summary>
    /// Each cell's tooltip also stores its best correlation so far. SetDiscoveryCellFound parses
    /// that value back to decide whether to repaint.
    /// </summary>
    private ToolTip toolTip1;
    private readonly CColorMapCALROTIA m_ColorMapCALROTIA;
    /// <summary>
    /// Passed as the type argument to GetColor, choosing the colour scheme for every cell.
    /// </summary>
    private int m_nColorMapType;

    /// <summary>
    /// Returns every cell to its resting grey and empties its tooltip. Emptying the tooltip matters
    /// because SetDiscoveryCellFound compares a new correlation with the one parsed from it, so a
    /// stale tooltip would block repaints for weaker finds. Only colours and tooltips are reset:
    /// colormapindex keeps its value, and a later FadeCells pass paints from it.
    /// </summary>
    public void ClearAllDiscoveryCells()
    {
        int index1,
            index2,
            index3;
        for (index2 = 0; index2 < 14; ++index2)
        {
            for (index1 = 0; index1 < 16; ++index1)
            {
                // The diagonal slots are null and are skipped here.
                if (m_DiscoveryCellInterrogations[index1, index2] != null)
                {
                    m_DiscoveryCellInterrogations[index1, index2].BackColor = Color.LightGray;
                    toolTip1.SetToolTip(m_DiscoveryCellInterrogations[index1, index2], "");
                }
            }
        }
        for (index3 = 0; index3 < 14; ++index3)
        {
            for (index1 = 0; index1 < 16; ++index1)
            {
                if (m_DiscoveryCellReplies[index1, index3] != null)
                {
                    m_DiscoveryCellReplies[index1, index3].BackColor = Color.LightGray;
                    toolTip1.SetToolTip(m_DiscoveryCellReplies[index1, index3], "");
                }
            }
        }
        // The CRS and CIS cells are used without null checks, so this method must run after
        // CreateDiscoveryDisplay.
        for (index1 = 0; index1 < 15; ++index1)
        {
            m_DiscoveryCellCRS[index1].BackColor = Color.DarkGray;
            toolTip1.SetToolTip(m_DiscoveryCellCRS[index1], "");
            m_DiscoveryCellCIS[index1].BackColor = Color.Gray;
            toolTip1.SetToolTip(m_DiscoveryCellCIS[index1], "");
        }
    }

    /// <summary>
    /// Finds the first cell of the group chosen by eType whose text parses to nAddress. It paints
    /// that cell with the colour for nCorr unless the cell's tooltip already records a higher
    /// correlation. The colour-map index is raised to the new value even when the repaint is
    /// skipped. An eType outside the four handled values, or an address with no cell, changes only
    /// the fade state.
    /// </summary>
    public void SetDiscoveryCellFound(int nAddress, double nCorr, EChannelType eType)
    {
        int index1 = 0;
        StringBuilder stringBuilder = new StringBuilder();
        Color color = new Color();
        int colorIndex = 0;
        // Set before any lookup, so the fade restarts even when no cell matches.
        this.bFadeOn = true;
        this.nFadeCount = 10;
        if (nCorr > 0.0)
        {
            double maxCorr = Convert.ToDouble(m_MaxXCValue.Value);
            double minCorr = Convert.ToDouble(m_MinXCValue.Value);
            // This scales the correlation to the 0..100 index used by the colour map and the fade.
            // With max 0.8 and min 0.2, nCorr 0.3 gives 0.3*100/0.6 = 50. Results above 100 are
            // held at 100, the top of the colour map range.
            colorIndex = Math.Min((int)((nCorr * 100.0) / (maxCorr - minCorr)), 100);
            // With type 2, a colorIndex of 100 lands in bucket 64, which GetColor returns as
            // Azure. A colorIndex of 50 lands in bucket 32.
            color = m_ColorMapCALROTIA.GetColor(colorIndex, 100, m_nColorMapType);
            // This text is later parsed back, so this format and the search string used below must
            // stay in step.
            stringBuilder.AppendFormat("Correlation level = {0}", nCorr);
        }
        else
        {
            // A non-positive correlation paints the index-1 colour but leaves colorIndex at 0. The
            // cell's colormapindex is therefore not raised, and no tooltip is written.
            color = m_ColorMapCALROTIA.GetColor(1, 100, m_nColorMapType);
        }
        if (eType == EChannelType.Interrogation)
        {
            // Cells are scanned column by column, and the first match ends the call, so a
            // duplicate address would only update its first cell.
            for (index1 = 0; index1 < 14; ++index1)
            {
                for (int index2 = 0; index2 < 16; ++index2)
                {
                    if (m_DiscoveryCellInterrogations[index2, index1] != null)
                    {
                        // Interrogation cells always hold digits written by
                        // CreateDiscoveryDisplay, so this parse has no guard. Convert.ToInt32
                        // throws FormatException on any other text.
                        int cellAddress = Convert.ToInt32(m_DiscoveryCellInterrogations[index2, index1].Text);
                        if (cellAddress == nAddress)
                        {
                            bool repaint = true;
                            string toolTip = toolTip1.GetToolTip(m_DiscoveryCellInterrogations[index2, index1]);
                            int levelPos = toolTip.IndexOf("Correlation level =");
                            if (levelPos >= 0)
                            {
                                double storedCorr = Convert.ToDouble(toolTip.Substring(levelPos + 20));
                                // An equal or lower stored level allows the repaint. For example,
                                // stored 0.4 with new 0.4 repaints, but stored 0.5 with new 0.4
                                // does not.
                                if (storedCorr > nCorr)
                                    repaint = false;
                            }
                            // The index only rises here, so a weaker find never shortens a
                            // stronger find's fade.
                            if (colorIndex > m_DiscoveryCellInterrogations[index2, index1].colormapindex)
                                m_DiscoveryCellInterrogations[index2, index1].colormapindex = colorIndex;
                            if (repaint)
                            {
                                m_DiscoveryCellInterrogations[index2, index1].BackColor = color;
                                // A non-positive correlation keeps any tooltip already set, so the
                                // stored best level survives.
                                if (nCorr > 0.0)
                                    toolTip1.SetToolTip(m_DiscoveryCellInterrogations[index2, index1], stringBuilder.ToString());
                                return;
                            }
                            return;
                        }
                    }
                }
            }
        }
        else if (eType == EChannelType.InterrogationReply)
        {
            int cellAddress = 0;
            for (index1 = 0; index1 < 14; ++index1)
            {
                for (int index2 = 0; index2 < 16; ++index2)
                {
                    if (m_DiscoveryCellReplies[index2, index1] != null)
                    {
                        // Text that is not an integer is passed over here. cellAddress then keeps
                        // the last parsed value, which did not match, because a match returns at
                        // once. Only the starting 0 could match, and only when nAddress is 0.
                        try
                        {
                            cellAddress = Convert.ToInt32(m_DiscoveryCellReplies[index2, index1].Text);
                        }
                        catch (Exception)
                        {
                        }
                        if (cellAddress == nAddress)
                        {
                            bool repaint = true;
                            string toolTip = toolTip1.GetToolTip(m_DiscoveryCellReplies[index2, index1]);
                            int levelPos = toolTip.IndexOf("Correlation level =");
                            if (levelPos >= 0)
                            {
                                double storedCorr = Convert.ToDouble(toolTip.Substring(levelPos + 20));
                                if (storedCorr > nCorr)
                                    repaint = false;
                            }
                            if (colorIndex > m_DiscoveryCellReplies[index2, index1].colormapindex)
                                m_DiscoveryCellReplies[index2, index1].colormapindex = colorIndex;
                            if (!repaint)
                                return;
                            m_DiscoveryCellReplies[index2, index1].BackColor = color;
                            if (nCorr <= 0.0)
                                return;
                            toolTip1.SetToolTip(m_DiscoveryCellReplies[index2, index1], stringBuilder.ToString());
                            return;
                        }
                    }
                }
            }
        }
        else if (eType == EChannelType.InterrogationInterrogation)
        {
            // The CRS cells show 100 through 1500, so only those addresses can match here.
            for (index1 = 0; index1 < 15; ++index1)
            {
                int cellAddress = Convert.ToInt32(m_DiscoveryCellCRS[index1].Text);
                if (cellAddress == nAddress)
                {
                    bool repaint = true;
                    string toolTip = toolTip1.GetToolTip(m_DiscoveryCellCRS[index1]);
                    int levelPos = toolTip.IndexOf("Correlation level =");
                    if (levelPos >= 0)
                    {
                        double storedCorr = Convert.ToDouble(toolTip.Substring(levelPos + 20));
                        if (storedCorr > nCorr)
                            repaint = false;
                    }
                    CChannelBox discoveryCell = m_DiscoveryCellCRS[index1];
                    if (colorIndex > discoveryCell.colormapindex)
                        discoveryCell.colormapindex = colorIndex;
                    if (repaint)
                    {
                        m_DiscoveryCellCRS[index1].BackColor = color;
                        // Unlike the other groups, a repaint here also sets colormapindex to
                        // colorIndex directly, which can lower the index raised just above. A
                        // non-positive correlation sets it to 0.
                        m_DiscoveryCellCRS[index1].colormapindex = colorIndex;
                        if (nCorr > 0.0)
                            toolTip1.SetToolTip(m_DiscoveryCellCRS[index1], stringBuilder.ToString());
                        break;
                    }
                    break;
                }
            }
        }
        else if (eType == EChannelType.InterrogationReplyReply)
        {
            for (index1 = 0; index1 < 15; ++index1)
            {
                // The CIS cells show 0 through 14, so only those addresses can match here.
                int cellAddress = Convert.ToInt32(m_DiscoveryCellCIS[index1].Text);
                if (cellAddress == nAddress)
                {
                    bool repaint = true;
                    string toolTip = toolTip1.GetToolTip(m_DiscoveryCellCIS[index1]);
                    int levelPos = toolTip.IndexOf("Correlation level =");
                    if (levelPos >= 0)
                    {
                        double storedCorr = Convert.ToDouble(toolTip.Substring(levelPos + 20));
                        if (storedCorr > nCorr)
                            repaint = false;
                    }
                    CChannelBox discoveryCell = m_DiscoveryCellCIS[index1];
                    if (colorIndex > discoveryCell.colormapindex)
                        discoveryCell.colormapindex = colorIndex;
                    if (repaint)
                    {
                        m_DiscoveryCellCIS[index1].BackColor = color;
                        if (nCorr > 0.0)
                            toolTip1.SetToolTip(m_DiscoveryCellCIS[index1], stringBuilder.ToString());
                        break;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Creates every cell, gives it its address as text and adds it to this control, then lays all
    /// the cells out. Each call creates new boxes and adds them to Controls without removing
    /// earlier ones. ClearAllDiscoveryCells, ReSizeDiscoveryCells and the CRS and CIS branches of
    /// SetDiscoveryCellFound use these cells without null checks.
    /// </summary>
    public void CreateDiscoveryDisplay()
    {
        StringBuilder stringBuilder = new StringBuilder();
        int hundreds = 17;
        // Counts the CIS cells placed on the diagonal. It starts at 1 because CIS[0] is created in
        // the next loop.
        int index1 = 1;
        for (int index2 = 0; index2 < 14; ++index2)
        {
            // Starting from 17 makes the first column begin at 0. Since 16 row steps bring hundreds
            // back to its start, each later column begins one lower: 15, 14, and so on.
            hundreds = (hundreds - 1) & 15;
            for (int index3 = 0; index3 < 16; ++index3)
            {
                if (index3 != index2)
                {
                    m_DiscoveryCellInterrogations[index3, index2] = new CChannelBox();
                    m_DiscoveryCellInterrogations[index3, index2].Name = "m_DiscoveryCellInterrogations";
                    m_DiscoveryCellInterrogations[index3, index2].TabIndex = 0;
                    m_DiscoveryCellInterrogations[index3, index2].AutoSize = false;
                    // Interrogation addresses are hundreds*100 + column+1, where the hundreds
                    // digit is (row - column) mod 16. hundreds restarts one lower in each column and
                    // steps once per row. For example, column 2, row 0 gives 14*100 + 3 = 1403,
                    // and the diagonal (row == column) always lands on hundreds 0.
                    int address = index2 + (hundreds * 100) + 1;
                    hundreds = (hundreds + 1) & 15;
                    stringBuilder.Remove(0, stringBuilder.Length);
                    stringBuilder.AppendFormat("{0}", address);
                    m_DiscoveryCellInterrogations[index3, index2].Text = stringBuilder.ToString();
                    m_DiscoveryCellInterrogations[index3, index2].BackColor = Color.LightGray;
                    m_DiscoveryCellInterrogations[index3, index2].ForeColor = Color.White;
                    m_DiscoveryCellInterrogations[index3, index2].ReadOnly = true;
                    this.Controls.Add(m_DiscoveryCellInterrogations[index3, index2]);
                }
                else
                {
                    // The diagonal slot still advances hundreds, so the rows below it keep the
                    // (row - column) mod 16 pattern. Its own address is column + 1, giving 1..14.
                    m_DiscoveryCellCIS[index1] = new CChannelBox();
                    m_DiscoveryCellCIS[index1].Name = "m_DiscoveryCellCIS";
                    m_DiscoveryCellCIS[index1].TabIndex = 0;
                    m_DiscoveryCellCIS[index1].AutoSize = false;
                    int address = index2 + (hundreds * 100) + 1;
                    hundreds = (hundreds + 1) & 15;
                    stringBuilder.Remove(0, stringBuilder.Length);
                    stringBuilder.AppendFormat("{0}", address);
                    m_DiscoveryCellCIS[index1].Text = stringBuilder.ToString();
                    m_DiscoveryCellCIS[index1].BackColor = Color.Gray;
                    m_DiscoveryCellCIS[index1].ForeColor = Color.White;
                    m_DiscoveryCellCIS[index1].ReadOnly = true;
                    this.Controls.Add(m_DiscoveryCellCIS[index1]);
                    ++index1;
                }
            }
        }
        // Builds the middle column: CIS[0] with text 0 at the top, then CRS[0..14] with 100..1500
        // below it.
        for (int index2 = 0; index2 < 16; ++index2)
        {
            if (index2 == 0)
            {
                m_DiscoveryCellCIS[0] = new CChannelBox();
                m_DiscoveryCellCIS[0].Name = "m_DiscoveryCellInterrogations";
                m_DiscoveryCellCIS[0].TabIndex = 0;
                m_DiscoveryCellCIS[0].AutoSize = false;
                stringBuilder.Remove(0, stringBuilder.Length);
                stringBuilder.AppendFormat("{0}", 0);
                m_DiscoveryCellCIS[0].Text = stringBuilder.ToString();
                m_DiscoveryCellCIS[0].BackColor = Color.Gray;
                m_DiscoveryCellCIS[0].ForeColor = Color.White;
                m_DiscoveryCellCIS[0].ReadOnly = true;
                this.Controls.Add(m_DiscoveryCellCIS[0]);
            }
            else
            {
                int index3 = index2 - 1;
                m_DiscoveryCellCRS[index3] = new CChannelBox();
                m_DiscoveryCellCRS[index3].Name = "m_DiscoveryCellInterrogations";
                m_DiscoveryCellCRS[index3].TabIndex = 0;
                m_DiscoveryCellCRS[index3].AutoSize = false;
                stringBuilder.Remove(0, stringBuilder.Length);
                stringBuilder.AppendFormat("{0}", index2 * 100);
                m_DiscoveryCellCRS[index3].Text = stringBuilder.ToString();
                m_DiscoveryCellCRS[index3].BackColor = Color.DarkGray;
                m_DiscoveryCellCRS[index3].ForeColor = Color.White;
                m_DiscoveryCellCRS[index3].ReadOnly = true;
                this.Controls.Add(m_DiscoveryCellCRS[index3]);
            }
        }
        // replyHundreds is raised once before each column, so column c starts at 3 + c (mod 16).
        // The 16 steps within a column bring it back to that start.
        int replyHundreds = 2;
        int index4 = 0;
        int replyEnding = 14;
        for (; replyEnding > 0; --replyEnding)
        {
            replyHundreds = (replyHundreds + 1) & 15;
            int index3 = 0;
            // index2 runs from 13 down to -2, sixteen rows. The row where it equals the column
            // index, row 13 - column, gets no cell.
            for (int index2 = 13; index2 > -3; --index2)
            {
                if (index2 != index4)
                {
                    m_DiscoveryCellReplies[index3, index4] = new CChannelBox();
                    m_DiscoveryCellReplies[index3, index4].Name = "m_DiscoveryCellInterrogations";
                    m_DiscoveryCellReplies[index3, index4].TabIndex = 0;
                    m_DiscoveryCellReplies[index3, index4].AutoSize = false;
                    // Column c shows addresses ending in 14 - c, and row r has hundreds (3 + c +
                    // r) mod 16. Column 0, row 0 gives 314, and column 1, row 0 gives 413. In each
                    // column the hundreds reach 0 at row 13 - c, which is the skipped row.
                    int address = (replyEnding & 15) + (replyHundreds * 100);
                    replyHundreds = (replyHundreds + 1) & 15;
                    stringBuilder.Remove(0, stringBuilder.Length);
                    if (address > 14)
                        stringBuilder.AppendFormat("{0}", address);
                    else
                        stringBuilder.Append("-");
                    m_DiscoveryCellReplies[index3, index4].Text = stringBuilder.ToString();
                    m_DiscoveryCellReplies[index3, index4].BackColor = Color.LightGray;
                    m_DiscoveryCellReplies[index3, index4].ForeColor = Color.White;
                    m_DiscoveryCellReplies[index3, index4].ReadOnly = true;
                    this.Controls.Add(m_DiscoveryCellReplies[index3, index4]);
                }
                else
                    replyHundreds = (replyHundreds + 1) & 15;
                ++index3;
            }
            ++index4;
        }
        // Layout needs every cell in place, so it comes last.
        this.ReSizeDiscoveryCells();
    }

    /// <summary>
    /// Runs one fade pass. Each non-null cell's colormapindex goes through PerformFade, and the
    /// cell is repainted with the new colour. The pass that brings nFadeCount to 0 still runs and
    /// then ends the fade, so one find yields ten passes. Cells never found are repainted too:
    /// their index 0 becomes 1, the same colour SetDiscoveryCellFound uses for non-positive
    /// correlations.
    /// </summary>
    public void FadeCells()
    {
        int index1,
            index2,
            index3;
        if (!this.bFadeOn)
            return;
        // Indices above 30 lose 2 per pass, so ten passes take a cell from 100 down to 80.
        int fadesLeft = this.nFadeCount - 1;
        this.nFadeCount = fadesLeft;
        if (fadesLeft == 0)
            this.bFadeOn = false;
        for (index3 = 0; index3 < 14; ++index3)
        {
            for (index1 = 0; index1 < 16; ++index1)
            {
                if (m_DiscoveryCellInterrogations[index1, index3] != null)
                {
                    int index4 = PerformFade(m_DiscoveryCellInterrogations[index1, index3].colormapindex);
                    if (index4 >= 0)
                    {
                        m_DiscoveryCellInterrogations[index1, index3].BackColor = m_ColorMapCALROTIA.GetColor(index4, 100, m_nColorMapType);
                        m_DiscoveryCellInterrogations[index1, index3].colormapindex = index4;
                    }
                }
            }
        }
        for (index2 = 0; index2 < 14; ++index2)
        {
            for (index1 = 0; index1 < 16; ++index1)
            {
                if (m_DiscoveryCellReplies[index1, index2] != null)
                {
                    int index4 = PerformFade(m_DiscoveryCellReplies[index1, index2].colormapindex);
                    if (index4 >= 0)
                    {
                        m_DiscoveryCellReplies[index1, index2].BackColor = m_ColorMapCALROTIA.GetColor(index4, 100, m_nColorMapType);
                        m_DiscoveryCellReplies[index1, index2].colormapindex = index4;
                    }
                }
            }
        }
        for (index1 = 0; index1 < 15; ++index1)
        {
            CChannelBox cchannelBox = m_DiscoveryCellCRS[index1];
            if (cchannelBox != null)
            {
                int index4 = PerformFade(cchannelBox.colormapindex);
                if (index4 >= 0)
                {
                    m_DiscoveryCellCRS[index1].BackColor = m_ColorMapCALROTIA.GetColor(index4, 100, m_nColorMapType);
                    m_DiscoveryCellCRS[index1].colormapindex = index4;
                }
            }
        }
        for (index2 = 0; index2 < 15; ++index2)
        {
            CChannelBox cchannelBox = m_DiscoveryCellCIS[index2];
            if (cchannelBox != null)
            {
                int index4 = PerformFade(cchannelBox.colormapindex);
                if (index4 >= 0)
                {
                    m_DiscoveryCellCIS[index2].BackColor = m_ColorMapCALROTIA.GetColor(index4, 100, m_nColorMapType);
                    m_DiscoveryCellCIS[index2].colormapindex = index4;
                }
            }
        }
    }

    /// <summary>
    /// Returns the next fade index. Above 30 it drops by 2, from 6 to 30 by 1, and at 5 or below it
    /// jumps to 1. Tracing 7 gives 6, then 5, then 1, after which it stays at 1.
    /// </summary>
    private int PerformFade(int currentindex)
    {
        if (currentindex > 50)
            return currentindex - 2;
        if (currentindex > 30)
            return currentindex - 2;
        if (currentindex > 5)
            return currentindex - 1;
        return 1;
    }

    private void ResizePanel(Object sender, EventArgs e)
    {
        this.ReSizeDiscoveryCells();
    }

    /// <summary>
    /// Lays the cells out on a 16-row, 31-column grid with a 25-pixel margin. Interrogation columns
    /// are 0..13, the CIS[0]/CRS column is 15 and the reply columns are 17..30, leaving columns 14
    /// and 16 as gaps. For a Width of 640, columnWidth is 20, so the middle column starts at x =
    /// 325 and the replies at 365.
    /// </summary>
    private void ReSizeDiscoveryCells()
    {
        int rowHeight = (this.Height - 20) / 16;
        int columnWidth = (this.Width - 20) / 31;
        Font font;
        // [0,0] lies on the diagonal and is always null, so [1,0], the first interrogation cell,
        // shows whether CreateDiscoveryDisplay has run. Until then a resize does nothing.
        if (m_DiscoveryCellInterrogations[1, 0] != null)
        {
            // Font size follows row height. A control 500 pixels high gives rowHeight 30 and so an
            // 8 pt font.
            if (rowHeight < 20)
                font = new Font("Arial", 6f);
            else if (rowHeight < 30)
                font = new Font("Arial", 7f);
            else
                font = new Font("Arial", 8f);
            int cisIndex = 1;
            int left = 25;
            for (int index2 = 0; index2 < 14; ++index2)
            {
                int top = 25;
                for (int index3 = 0; index3 < 16; ++index3)
                {
                    if (index3 != index2)
                    {
                        m_DiscoveryCellInterrogations[index3, index2].Location = new Point(left, top);
                        // One pixel across and two down are left between neighbouring cells.
                        m_DiscoveryCellInterrogations[index3, index2].Size = new Size(columnWidth - 1, rowHeight - 2);
                        m_DiscoveryCellInterrogations[index3, index2].Font = font;
                    }
                    else
                    {
                        m_DiscoveryCellCIS[cisIndex].Location = new Point(left, top);
                        m_DiscoveryCellCIS[cisIndex].Size = new Size(columnWidth - 1, rowHeight - 2);
                        m_DiscoveryCellCIS[cisIndex].Font = font;
                        ++cisIndex;
                    }
                    top += rowHeight;
                }
                left += columnWidth;
            }
            for (int index2 = 0; index2 < 16; ++index2)
            {
                if (index2 == 0)
                {
                    m_DiscoveryCellCIS[0].Location = new Point(columnWidth * 15 + 25, 25);
                    m_DiscoveryCellCIS[0].Size = new Size(columnWidth - 1, rowHeight - 2);
                    m_DiscoveryCellCIS[0].Font = font;
                }
                else
                {
                    int index3 = index2 - 1;
                    m_DiscoveryCellCRS[index3].Location = new Point(columnWidth * 15 + 25, index2 * rowHeight + 25);
                    m_DiscoveryCellCRS[index3].Size = new Size(columnWidth - 1, rowHeight - 2);
                    m_DiscoveryCellCRS[index3].Font = font;
                }
            }
            int index4 = 0;
            int replyLeft = columnWidth * 17 + 25;
            for (int index5 = 0; index5 < 14; ++index5)
            {
                int index2 = 0;
                int top = 25;
                // Mirrors the creation loop, so the null slot at row 13 - column is skipped in the
                // same place.
                int mirroredRow = 13;
                for (; mirroredRow > -3; --mirroredRow)
                {
                    if (mirroredRow != index4)
                    {
                        m_DiscoveryCellReplies[index2, index4].Location = new Point(replyLeft, top);
                        m_DiscoveryCellReplies[index2, index4].Size = new Size(columnWidth - 1, rowHeight - 2);
                        m_DiscoveryCellReplies[index2, index4].Font = font;
                    }
                    ++index2;
                    top += rowHeight;
                }
                ++index4;
                replyLeft += columnWidth;
            }
        }
    }

    /// <summary>
    /// Shows the settings group box, and m_SettingsClick hides it again.
    /// </summary>
    private void m_DoubleClick(Object sender, EventArgs e)
    {
        this.m_Settings.Visible = true;
    }

    private void m_SettingsClick(Object sender, EventArgs e)
    {
        this.m_Settings.Visible = false;
    }

    private void m_TimerTick(Object sender, EventArgs e)
    {
        // This flag is one of two gates: FadeCells also returns at once while bFadeOn is false.
        if (!this.bGlobalFadeEnable)
            return;
        this.FadeCells();
    }

    public void Cleanup()
    {
    }

    /// <summary>
    /// The nested finally blocks make base disposal and the colour map's disposal run even if an
    /// earlier step throws. The colour map is disposed only on the disposing path; the finalizer
    /// path passes false straight to the base.
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                this.Cleanup();
            }
            finally
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    ((IDisposable)this.m_ColorMapCALROTIA).Dispose();
                }
            }
        }
        else
            base.Dispose(false);
    }
}
