/*
 * Draws a grid of read-only channel boxes as a discovery display, tints each box by a correlation
 * level, and then fades the tints over time. CreateDiscoveryDisplay must run first. It builds
 * 14-by-15 interrogation and reply grids plus 15-box CIS and CRS rows, labels each box with its
 * numeric address, and lays them out through ReSizeDiscoveryCells. SetDiscoveryCellFound maps an
 * address to one box, colors it through the CALROTIA color map, keeps the highest correlation seen
 * in the box's tooltip and colormapindex, and opens a ten-pass fade window. Timer ticks call
 * FadeCells while bGlobalFadeEnable is set, and it lowers each box's colormapindex through
 * PerformFade and repaints the box; ClearAllDiscoveryCells resets colors and tooltips.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace WelvoRia
{
    public partial class CWidebandTwoChannelQ63 : GroupBox
    {
        private int m_Left;
        private int m_Top;
        private int m_Width;
        private int m_Height;

        /// <summary>
        /// Public switch read on each timer tick. While it is false, FadeCells is not called, so
        /// colors stay as last painted even while a fade window is open.
        /// </summary>
        public bool bGlobalFadeEnable;

        private GroupBox m_Settings = new GroupBox();
        private Button m_SettingsDone = new Button();
        private Button m_DisplayColor = new Button();
        /// <summary>
        /// The difference between m_MaxXCValue and m_MinXCValue is the span that
        /// SetDiscoveryCellFound divides a correlation by before scaling it against the color map's
        /// 100 steps.
        /// </summary>
        private NumericUpDown m_MaxXCValue = new NumericUpDown();
        private NumericUpDown m_MinXCValue = new NumericUpDown();

        /// <summary>
        /// Grid cells are indexed [row, column], 14 rows by 15 columns. The box at [i, j] stands
        /// for address (17 + j) * 100 + (i + 1), so [4, 2] is 1905; the reply grid below uses the
        /// same mapping.
        /// </summary>
        private CChannelBox[,] m_DiscoveryCellInterrogations = new CChannelBox[14, 15];
        private CChannelBox[,] m_DiscoveryCellReplies = new CChannelBox[14, 15];
        /// <summary>
        /// CIS box k stands for address 1600 + k, so the 15 boxes cover 1600 through 1614.
        /// </summary>
        private CChannelBox[] m_DiscoveryCellCIS = new CChannelBox[15];
        /// <summary>
        /// CRS box k stands for address 1700 + 100 * k, so the 15 boxes cover 1700 through 3100.
        /// </summary>
        private CChannelBox[] m_DiscoveryCellCRS = new CChannelBox[15];
        private Timer m_Timer = new Timer();
        /// <summary>
        /// The tooltip text doubles as storage: the last correlation written to a box is parsed
        /// back from it to decide whether a new hit may repaint that box.
        /// </summary>
        private ToolTip toolTip1 = new ToolTip();
        private readonly CColorMapCALROTIA m_ColorMapCALROTIA = new CColorMapCALROTIA();
        /// <summary>
        /// Passed to every GetColor call, so all boxes and all fade passes use one palette.
        /// </summary>
        private int m_nColorMapType;
        /// <summary>
        /// bFadeOn and nFadeCount form the fade window. SetDiscoveryCellFound opens it for 10
        /// FadeCells passes, and FadeCells closes it when the count reaches zero.
        /// </summary>
        private bool bFadeOn = false;
        private int nFadeCount; 

        /// <summary>
        /// Restores the freshly built colors and empties every tooltip, which also drops the stored
        /// correlation so the next hit on a box repaints unconditionally. colormapindex is left as
        /// it was, so an open fade window repaints cleared boxes from their old indexes.
        /// </summary>
        public void ClearAllDiscoveryCells()
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if (m_DiscoveryCellInterrogations[j, i] != null)
                    {
                        m_DiscoveryCellInterrogations[j, i].BackColor = Color.LightGray;
                        toolTip1.SetToolTip(m_DiscoveryCellInterrogations[j, i], "");
                    }

                    if (m_DiscoveryCellReplies[j, i] != null)
                    {
                        m_DiscoveryCellReplies[j, i].BackColor = Color.LightGray;
                        toolTip1.SetToolTip(m_DiscoveryCellReplies[j, i], "");
                    }
                }
            }

            // The CIS and CRS boxes are not null-checked, so CreateDiscoveryDisplay must have run
            // before this call.
            for (int i = 0; i < 15; i++)
            {
                m_DiscoveryCellCIS[i].BackColor = Color.Gray;
                toolTip1.SetToolTip(m_DiscoveryCellCIS[i], "");
            }

            for (int i = 0; i < 15; i++)
            {
                m_DiscoveryCellCRS[i].BackColor = Color.DarkGray;
                toolTip1.SetToolTip(m_DiscoveryCellCRS[i], "");
            }
        }

        /// <summary>
        /// Marks the box for nAddress in the grid or row chosen by eType; an address with no box
        /// changes no box. Any call, even one that matches nothing, reopens the fade window at 10
        /// passes for all boxes.
        /// </summary>
        public void SetDiscoveryCellFound(int nAddress, double nCorr, EChannelType eType)
        {
            //Build Tooltip string
            Color defaultColor = default(Color);
            // 1 is the index kept when nCorr is not positive; it is also the floor that
            // PerformFade fades down to.
            int nCorrValue = 1;
            bFadeOn = true;
            nFadeCount = 10;
            System.Text.StringBuilder sbTooltip = new System.Text.StringBuilder();
            if (nCorr > 0)
            {
                // Scales the correlation by the spinner span. With max 1, min 0 and nCorr 0.45,
                // nCorrValue is (int)(45 / 1) = 45. nCorr itself is not offset by the minimum;
                // only the span uses it.
                nCorrValue = (int)((nCorr * 100) / (Convert.ToDouble(m_MaxXCValue.Value) - Convert.ToDouble(m_MinXCValue.Value)));
                defaultColor = m_ColorMapCALROTIA.GetColor(nCorrValue, 100, m_nColorMapType);
                // This format must match the "Correlation level =" search and the +20 offset used
                // when the text is read back.
                sbTooltip.AppendFormat("Correlation level = {0}", nCorr);
            }
            else
            {
                // A non-positive correlation gets the fixed index-10 color and no tooltip text,
                // while nCorrValue stays 1.
                defaultColor = m_ColorMapCALROTIA.GetColor(10, 100, m_nColorMapType);
            }

            if (eType == EChannelType.eChannelType_Interrogation)
            {
                // Walks addresses in the order CreateDiscoveryDisplay labeled the boxes.
                // nSecondAddress cycles 1 to 14 down a column, then nFirstAddress moves to the
                // next hundred for the next column.
                int nFirstAddress = 17;
                int nSecondAddress = 1;
                for (int j = 0; j < 15; j++)
                {
                    int nRowAddress = nFirstAddress * 100;
                    for (int i = 0; i < 14; i++)
                    {
                        // A match ends the method; nAddress 1905 is found at j = 2, i = 4.
                        if (nRowAddress + nSecondAddress == nAddress)
                        {
                            //check tooltip
                            bool bUpdate = true;
                            string sTooltip = toolTip1.GetToolTip(m_DiscoveryCellInterrogations[i, j]);
                            int nIndex = sTooltip.IndexOf("Correlation level =");
                            if (nIndex >= 0)
                            {
                                sTooltip = sTooltip.Substring(nIndex + 20);
                                // A stored correlation above the new one blocks the repaint, so
                                // the box keeps showing its best hit; an equal value still
                                // repaints.
                                if (Convert.ToDouble(sTooltip) > nCorr)
                                {
                                    bUpdate = false;
                                }
                            }

                            // colormapindex only rises here, even when the repaint is blocked, so
                            // fading starts from the highest index seen.
                            if (nCorrValue > m_DiscoveryCellInterrogations[i, j].colormapindex)
                            {
                                m_DiscoveryCellInterrogations[i, j].colormapindex = nCorrValue;
                            }

                            if (bUpdate)
                            {
                                m_DiscoveryCellInterrogations[i, j].BackColor = defaultColor;

                                // Without a positive correlation the color changes, but the
                                // previous tooltip and its stored value are kept.
                                if(nCorr > 0)
                                    toolTip1.SetToolTip(m_DiscoveryCellInterrogations[i, j], sbTooltip.ToString());
                            }
                            return;
                        }
                        nSecondAddress++;
                        if (nSecondAddress > 14)
                        {
                            nSecondAddress = 1;
                            nFirstAddress++;
                            nRowAddress += 100;
                            // After column 14 the row address becomes 3200, so an address beyond
                            // 3114 ends the search here without a match.
                            if (nRowAddress > 3100)
                            {
                                return;
                            }
                        }
                    }
                }
            }

            // Replies follow the same address layout and update rules as interrogations, applied
            // to m_DiscoveryCellReplies.
            if (eType == EChannelType.eChannelType_Reply)
            {
                int nFirstAddress = 17;
                int nSecondAddress = 1;
                for (int j = 0; j < 15; j++)
                {
                    int nRowAddress = nFirstAddress * 100;
                    for (int i = 0; i < 14; i++)
                    {
                        if (nRowAddress + nSecondAddress == nAddress)
                        {
                            //check tooltip
                            bool bUpdate = true;
                            string sTooltip = toolTip1.GetToolTip(m_DiscoveryCellReplies[i, j]);
                            int nIndex = sTooltip.IndexOf("Correlation level =");
                            if (nIndex >= 0)
                            {
                                sTooltip = sTooltip.Substring(nIndex + 20);
                                if (Convert.ToDouble(sTooltip) > nCorr)
                                {
                                    bUpdate = false;
                                }
                            }
                            if (nCorrValue > m_DiscoveryCellReplies[i, j].colormapindex)
                            {
                                m_DiscoveryCellReplies[i, j].colormapindex = nCorrValue;
                            }

                            if (bUpdate)
                            {
                                m_DiscoveryCellReplies[i, j].BackColor = defaultColor; 

                                if(nCorr > 0)
                                    toolTip1.SetToolTip(m_DiscoveryCellReplies[i, j], sbTooltip.ToString());
                            }

                            return;
                        }
                        nSecondAddress++;
                        if (nSecondAddress > 14)
                        {
                            nSecondAddress = 1;
                            nFirstAddress++;
                            nRowAddress += 100;
                            if (nRowAddress > 3100)
                            {
                                return;
                            }
                        }
                    }
                }
            }
            if (eType == EChannelType.eChannelType_CISChannel)
            {
                int nCell = 0;
                while (true)
                {
                    // CIS box nCell matches address 1600 + nCell, so 1607 is box 7; the walk stops
                    // after box 14.
                    if (nCell + 1600 == nAddress)
                    {
                        bool bUpdate = true;
                        string sTooltip2 = toolTip1.GetToolTip(m_DiscoveryCellCIS[nCell]);
                        int nIndex;
                        if ((nIndex = sTooltip2.IndexOf("Correlation level =")) >= 0)
                        {
                            sTooltip2 = sTooltip2.Substring(nIndex + 20);
                            if (Convert.ToDouble(sTooltip2) > nCorr)
                            {
                                bUpdate = false;
                            }
                        }

                        CChannelBox cellToBeUpdated = m_DiscoveryCellCIS[nCell];
                        if (nCorrValue > cellToBeUpdated.colormapindex)
                        {
                            cellToBeUpdated.colormapindex = nCorrValue;
                        }
                        if (bUpdate)
                        {
                            m_DiscoveryCellCIS[nCell].BackColor = defaultColor;
                            if (nCorr > 0)
                                toolTip1.SetToolTip(m_DiscoveryCellCIS[nCell], sbTooltip.ToString());
                        }
                        return;
                    }
                    if (++nCell >= 15)
                    {
                        break;
                    }
                }
            }
            if (eType == EChannelType.eChannelType_CRSChannel)
            {
                int nCell = 0;
                int nCellAddress = 1700;
                while (true)
                {
                    // CRS addresses step by 100 from 1700, so 2400 is box 7; the walk ends once
                    // the address reaches 3200.
                    if (nCellAddress == nAddress)
                    {
                        bool bUpdate = true;
                        string sTooltip3 = toolTip1.GetToolTip(m_DiscoveryCellCRS[nCell]);
                        int nIndex;
                        if ((nIndex = sTooltip3.IndexOf("Correlation level =")) >= 0)
                        {
                            sTooltip3 = sTooltip3.Substring(nIndex + 20);
                            if (Convert.ToDouble(sTooltip3) > nCorr)
                            {
                                bUpdate = false;
                            }
                        }


                        CChannelBox cellToBeUpdated = m_DiscoveryCellCRS[nCell];
                        if (nCorrValue > cellToBeUpdated.colormapindex)
                        {
                            cellToBeUpdated.colormapindex = nCorrValue;
                        }

                        if (bUpdate)
                        {
                            m_DiscoveryCellCRS[nCell].BackColor = defaultColor;
                            if (nCorr > 0)
                                toolTip1.SetToolTip(m_DiscoveryCellCRS[nCell], sbTooltip.ToString());
                        }
                        return;
                    }
                    ++nCell;
                    nCellAddress += 100;
                    if (nCellAddress >= 3200)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds every box, labels it with its address behind an II, IR, CI or CR prefix, adds it
        /// to Controls and then lays everything out. Each call creates new boxes and adds them as
        /// further child controls.
        /// </summary>
        public void CreateDiscoveryDisplay()
        { 
            bool rowlimitreached = false;
            bool replyrowlimitreached;
            // One builder serves all labels and is emptied before each one.
            System.Text.StringBuilder sbAddress = new System.Text.StringBuilder();
            int i, nRowAddress, nCell, nCellAddress;
            int nFirstAddress = 17;
            int nSecondAddress = 1;
            // The address arithmetic matches SetDiscoveryCellFound, so the box labeled II1905 is
            // [4, 2], the box that call updates for address 1905.
            for (int j = 0; j < 15; j++)
            {
                i = 0;
                nRowAddress = nFirstAddress * 100;
                do
                {
                    m_DiscoveryCellInterrogations[i, j] = new CChannelBox();
                    m_DiscoveryCellInterrogations[i, j].Name = "m_DiscoveryCellInterrogations";
                    m_DiscoveryCellInterrogations[i, j].TabIndex = 0;
                    m_DiscoveryCellInterrogations[i, j].AutoSize = false;
                    sbAddress.Remove(0, sbAddress.Length);
                    if (rowlimitreached)
                    {
                        sbAddress.Append("-");
                    }
                    else
                    {
                        sbAddress.AppendFormat("II{0}", (nRowAddress + nSecondAddress));
                    }
                    m_DiscoveryCellInterrogations[i, j].Text = sbAddress.ToString();

                    m_DiscoveryCellInterrogations[i, j].BackColor = Color.LightGray;
                    m_DiscoveryCellInterrogations[i, j].ForeColor = Color.White;
                    m_DiscoveryCellInterrogations[i, j].ReadOnly = true;
                    Controls.Add(m_DiscoveryCellInterrogations[i, j]);
                    if (++nSecondAddress > 14)
                    {
                        nSecondAddress = 1;                        
                        nFirstAddress++;
                        nRowAddress += 100;
                        if(nFirstAddress > 63)
                            rowlimitreached = true;
                    }
                    i++;
                }
                while (i < 14);
            }
            // The counters restart so reply labels also run from 1701 upward, matching their grid
            // positions.
            nFirstAddress = 17;
            nSecondAddress = 1;
            replyrowlimitreached = false;
            for (int j = 0; j < 15; j++)
            {
                i = 0;
                nRowAddress = nFirstAddress * 100;
                do
                {
                    m_DiscoveryCellReplies[i, j] = new CChannelBox();
                    m_DiscoveryCellReplies[i, j].Name = "m_DiscoveryCellInterrogations";
                    m_DiscoveryCellReplies[i, j].TabIndex = 0;
                    m_DiscoveryCellReplies[i, j].AutoSize = false;
                    sbAddress.Remove(0, sbAddress.Length);
                    if (replyrowlimitreached)
                    {
                        sbAddress.Append("-");
                    }
                    else
                    {
                        sbAddress.AppendFormat("IR{0}", (nRowAddress + nSecondAddress));
                    }
                    m_DiscoveryCellReplies[i, j].Text = sbAddress.ToString();

                    m_DiscoveryCellReplies[i, j].BackColor = Color.LightGray;
                    m_DiscoveryCellReplies[i, j].ForeColor = Color.White;
                    m_DiscoveryCellReplies[i, j].ReadOnly = true;
                    Controls.Add(m_DiscoveryCellReplies[i, j]);
                    if (++nSecondAddress > 14)
                    {
                        nSecondAddress = 1;
                        nFirstAddress++;
                        nRowAddress += 100;
                        if (nFirstAddress > 63)
                            replyrowlimitreached = true;
                    }
                    i++;
                }
                while (i < 14);
            }
            for (int k = 0; k < 15; k++)
            {
                m_DiscoveryCellCIS[k] = new CChannelBox();
                m_DiscoveryCellCIS[k].Name = "m_DiscoveryCellInterrogations";
                m_DiscoveryCellCIS[k].TabIndex = 0;
                m_DiscoveryCellCIS[k].AutoSize = false;
                sbAddress.Remove(0, sbAddress.Length);
                // CI labels run from CI1600 to CI1614.
                sbAddress.AppendFormat("CI{0}", k + 1600);
                m_DiscoveryCellCIS[k].Text = sbAddress.ToString();

                m_DiscoveryCellCIS[k].BackColor = Color.Gray;
                m_DiscoveryCellCIS[k].ForeColor = Color.White;
                m_DiscoveryCellCIS[k].ReadOnly = true;
                Controls.Add(m_DiscoveryCellCIS[k]);
            }
            nCell = 0;
            nCellAddress = 1700;
            // The loop ends after CR3100, the 15th box, which matches the array size.
            do
            {
                m_DiscoveryCellCRS[nCell] = new CChannelBox();
                m_DiscoveryCellCRS[nCell].Name = "m_DiscoveryCellInterrogations";
                m_DiscoveryCellCRS[nCell].TabIndex = 0;
                m_DiscoveryCellCRS[nCell].AutoSize = false;
                sbAddress.Remove(0, sbAddress.Length);
                sbAddress.AppendFormat("CR{0}", nCellAddress);
                m_DiscoveryCellCRS[nCell].Text = sbAddress.ToString();

                m_DiscoveryCellCRS[nCell].BackColor = Color.DarkGray;
                m_DiscoveryCellCRS[nCell].ForeColor = Color.White;
                m_DiscoveryCellCRS[nCell].ReadOnly = true;
                Controls.Add(m_DiscoveryCellCRS[nCell]);
                nCell++;
                nCellAddress += 100;
            }
            while (nCellAddress < 3200);
            // Layout depends on the current Width and Height, so it runs once all boxes exist.
            ReSizeDiscoveryCells();
        }

        /// <summary>
        /// Event handler that reruns the layout for the control's new size.
        /// </summary>
        private void ResizePanel(object sender, EventArgs e)
        {
            ReSizeDiscoveryCells();
        }

        /// <summary>
        /// Lays the boxes on a grid of slots, each width wide and height tall, starting at a
        /// 25-pixel margin. Each box is one pixel narrower and two pixels shorter than its slot,
        /// which leaves visible gaps.
        /// </summary>
        private void ReSizeDiscoveryCells()
        {
            int nRow;
            // After a 20-pixel allowance the control is split into 32 slot rows and 30 slot
            // columns; at 620 by 660 pixels each slot is 20 wide and 20 tall.
            int height = (Height - 20) / 32;
            int width = (Width - 20) / 30;
            // Skips layout until CreateDiscoveryDisplay has filled the arrays; box [1, 0] serves
            // as the marker.
            if (m_DiscoveryCellInterrogations[1, 0] != null)
            {
                Font font; 
                // Font size follows slot height: under 20 gives 6 pt, under 30 gives 7 pt,
                // otherwise 8 pt. A 20-pixel slot therefore gets 7 pt.
                if (height < 20)
                {
                    font = new Font("Arial", 6F);
                }
                else if (height < 30)
                {
                    font = new Font("Arial", 7F);
                }
                else
                {
                    font = new Font("Arial", 8F);
                }
                int nCisX = width + 25;
                int nInterrogationX = width + 25;
                int nYOffset;
                int nOdd;
                // Interrogation columns sit in odd slot columns. X advances only after an even
                // column, so column 0 stands alone at slot column 1, while columns 1 and 2, 3 and
                // 4, and so on share a slot column, the odd one above the even one; column 14
                // lands at slot column 15.
                for (int i = 0; i < 15; i++)
                {
                    nOdd = i & 1;
                    if (nOdd != 0)
                    {
                        nYOffset = height << 1;
                    }
                    else
                    {
                        // 0x10 is 16 slot rows. An odd column runs 14 rows from row 2 down to row
                        // 16, so even columns start just below it.
                        nYOffset = height * 0x10;
                    }
                    nRow = 0;
                    int nY = nYOffset + 25;
                    do
                    {
                        m_DiscoveryCellInterrogations[nRow, i].Location = new System.Drawing.Point(nInterrogationX, nY);
                        m_DiscoveryCellInterrogations[nRow, i].Size = new System.Drawing.Size(width - 1, height - 2);
                        m_DiscoveryCellInterrogations[nRow, i].Font = font;
                        nRow++;
                        nY = height + nY;
                    }
                    while (nRow < 14);
                    if (nOdd == 0)
                    {
                        nInterrogationX = (width * 2) + nInterrogationX;
                    }
                }
                // Reply columns fill the even slot columns 0, 2 and so on up to 28, each running
                // 14 rows down from the top margin.
                int nColumn = 0;
                int nReplyX = 25;
                for (int j = 0; j < 15; j++)
                {
                    nRow = 0;
                    int nReplyY = 25;
                    do
                    {
                        m_DiscoveryCellReplies[nRow, nColumn].Location = new System.Drawing.Point(nReplyX, nReplyY);
                        m_DiscoveryCellReplies[nRow, nColumn].Size = new System.Drawing.Size(width - 1, height - 2);
                        m_DiscoveryCellReplies[nRow, nColumn].Font = font;
                        nRow++;
                        nReplyY = height + nReplyY;
                    }
                    while (nRow < 14);
                    nColumn++;
                    nReplyX = (width * 2) + nReplyX;
                }
                // CIS boxes take the top two slot rows of the odd slot columns, above the
                // interrogation blocks that start at row 2. Box 0 goes to slot column 15. The
                // others pair up as 1 and 2, 3 and 4, and so on, with the odd box in row 0 and the
                // even one in row 1.
                for (int k = 0; k < 15; k++)
                {
                    if (k == 0)
                    {
                        m_DiscoveryCellCIS[0].Location = new System.Drawing.Point(((width * 15) + 25), 25);
                        m_DiscoveryCellCIS[0].Size = new System.Drawing.Size(width - 1, height - 2);
                        m_DiscoveryCellCIS[0].Font = font;
                    }
                    else
                    {
                        nOdd = k & 1;
                        int nCisYOffset;
                        if (nOdd == 0)
                        {
                            nCisYOffset = height;
                        }
                        else
                        {
                            nCisYOffset = 0;
                        }
                        m_DiscoveryCellCIS[k].Location = new System.Drawing.Point(nCisX, nCisYOffset + 25);
                        m_DiscoveryCellCIS[k].Size = new System.Drawing.Size(width - 1, height - 2);
                        m_DiscoveryCellCIS[k].Font = font;
                        if (nOdd == 0)
                        {
                            nCisX = (width * 2) + nCisX;
                        }
                    }
                }
                int nCrsIndex = 0;
                // CRS boxes form one row at slot row 14, just under the reply columns, with one
                // box per even slot column.
                int nCrsY = (height * 14) + 25;
                int nCrsX = 25;
                for (int indx = 0; indx < 15; indx++)
                {
                    m_DiscoveryCellCRS[nCrsIndex].Location = new System.Drawing.Point(nCrsX, nCrsY);
                    m_DiscoveryCellCRS[nCrsIndex].Size = new System.Drawing.Size(width - 1, height - 2);
                    m_DiscoveryCellCRS[nCrsIndex].Font = font;
                    nCrsIndex++;
                    nCrsX = (width * 2) + nCrsX;
                }
            }
        }

        /// <summary>
        /// Returns the next color map index for one fade step. Above 30 it drops by 2, from 6 to 30
        /// it drops by 1, and at 5 or less it snaps to 1, so the result is always at least 1. For
        /// example, 45 becomes 43, 6 becomes 5, and 5 becomes 1.
        /// </summary>
        private int PerformFade(int currentindex)
        {
            const int FAST_FADE_FACTOR = 2;
            const int MED_FADE_FACTOR = 1;

            if (currentindex > 50)
            {
                return currentindex - FAST_FADE_FACTOR;
            }
            else if (currentindex > 30)
            {
                return currentindex - FAST_FADE_FACTOR;
            }
            else if (currentindex > 5)
            {
                return currentindex - MED_FADE_FACTOR;
            }
            return 1;
        }

        /// <summary>
        /// One fade pass repaints every existing box from its colormapindex, including boxes never
        /// found and boxes cleared by ClearAllDiscoveryCells. The pass in which the count reaches
        /// zero still runs, so a window opened at 10 gives exactly 10 passes, and a box found at
        /// index 45 ends at 27.
        /// </summary>
        private void FadeCells()
        {
            if (!bFadeOn)
                return;
            int newindex;
            if (--nFadeCount == 0)
                bFadeOn = false;


            for (int j = 0; j < 15; ++j)
            {
                for (int i = 0; i < 14; ++i)
                {
                    if (m_DiscoveryCellInterrogations[i, j] != null)
                    {
                        // Color and index are written together so the next pass continues from the
                        // faded value.
                        newindex = PerformFade(m_DiscoveryCellInterrogations[i, j].colormapindex);
                        if (newindex >= 0)
                        {
                            m_DiscoveryCellInterrogations[i, j].BackColor = m_ColorMapCALROTIA.GetColor(newindex, 100, m_nColorMapType);
                            m_DiscoveryCellInterrogations[i, j].colormapindex = newindex;
                        }                        
                    }
                }

            }

            for (int j = 0; j < 15; ++j)
            {
                for (int i = 0; i < 14; ++i)
                {
                    if (m_DiscoveryCellReplies[i, j] != null)
                    {
                        newindex = PerformFade(m_DiscoveryCellReplies[i, j].colormapindex);
                        if (newindex >= 0)
                        {
                            m_DiscoveryCellReplies[i, j].BackColor = m_ColorMapCALROTIA.GetColor(newindex, 100, m_nColorMapType);
                            m_DiscoveryCellReplies[i, j].colormapindex = newindex;
                        }                        
                    }
                }
            }


            for (int i = 0; i < 15; ++i)
            {
                CChannelBox cellToBeUpdated = m_DiscoveryCellCRS[i];
                if (cellToBeUpdated != null)
                {
                    newindex = PerformFade(cellToBeUpdated.colormapindex);
                    if (newindex >= 0)
                    {
                        m_DiscoveryCellCRS[i].BackColor = m_ColorMapCALROTIA.GetColor(newindex, 100, m_nColorMapType);
                        m_DiscoveryCellCRS[i].colormapindex = newindex;
                    }
                }
            }

            for (int i = 0; i < 15; ++i)
            {
                CChannelBox cellToBeUpdated = m_DiscoveryCellCIS[i];
                if (cellToBeUpdated != null)
                {
                    newindex = PerformFade(cellToBeUpdated.colormapindex);
                    if (newindex >= 0)
                    {
                        m_DiscoveryCellCIS[i].BackColor = m_ColorMapCALROTIA.GetColor(newindex, 100, m_nColorMapType);
                        m_DiscoveryCellCIS[i].colormapindex = newindex;
                    }
                }
            }



        }

        /// <summary>
        /// Shows the settings group box; m_SettingsClick below hides it again.
        /// </summary>
        private void m_DoubleClick(object sender, EventArgs e)
        {
            m_Settings.Visible = true;
        }

        private void m_SettingsClick(object sender, EventArgs e)
        {
            m_Settings.Visible = false;
        }

        /// <summary>
        /// nFadeCount only counts down inside FadeCells, so while bGlobalFadeEnable is false an
        /// open fade window stays open until fading is enabled again.
        /// </summary>
        private void m_TimerTick(object sender, EventArgs e)
        {
            if (bGlobalFadeEnable == true)
            {
                FadeCells();
            }
        }

        /// <summary>
        /// Has nothing to release, yet Dispose still calls it first on the disposing path.
        /// </summary>
        public void ReleaseResources()
        {
        }

        /// <summary>
        /// On the disposing path, nested finally blocks make each step run even if an earlier one
        /// throws: ReleaseResources first, then the base GroupBox disposal, which also disposes its
        /// child controls, and then the color map.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        m_ColorMapCALROTIA.Dispose();
                    }
                }
            }
            else
            {
                // On the finalizer path, only the base is disposed, and m_ColorMapCALROTIA is not
                // touched.
                base.Dispose(false);
            }
        }
    }
}
