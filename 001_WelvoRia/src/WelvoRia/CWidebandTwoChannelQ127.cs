/*
 * Draws a grid of small read-only CChannelBox cells inside a group box, one per numbered address
 * in five groups: II and IR (5001 to 6314), CI (4800 to 4814), CR (5000 to 6300 in hundreds) and N
 * (129 to 248). Cells are colored by correlation level. CreateDiscoveryDisplay builds and labels
 * the cells and then lays them out through ReSizeDiscoveryCells, which ResizePanel also calls.
 * SetDiscoveryCellFound maps an address to its cell, colors it through m_ColorMapCALROTIA, keeps
 * the largest correlation in the cell's tooltip and arms a ten-step fade. FadeCells, run from the
 * timer handler while bGlobalFadeEnable is set, steps each cell's colormapindex down.
 * CreateDiscoveryDisplay must fill the arrays before ClearAllDiscoveryCells or
 * SetDiscoveryCellFound run, since both read the cells directly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace WelvoRia
{
    public partial class CWidebandTwoChannelQ127 : GroupBox
	{
		/// <summary>
		/// Read on every timer tick; while false, FadeCells is not called, so neither cell colors
		/// nor nFadeCount change and a pending fade waits until it is set again.
		/// </summary>
		public bool bGlobalFadeEnable;
        Int32 m_Left;
        Int32 m_Top;
        Int32 m_Width;
        Int32 m_Height;
        GroupBox m_Settings;
        Button m_SettingsDone;
        Button m_DisplayColor;
        NumericUpDown m_MaxXCValue;
        NumericUpDown m_MinXCValue;
        /// <summary>
        /// Indexed [column, row], 14 by 14. Row r, column c stands for address (50 + r) * 100 + c +
        /// 1, so [0,0] is 5001 and [13,13] is 6314. m_DiscoveryCellReplies uses the same mapping.
        /// </summary>
        CChannelBox[,] m_DiscoveryCellInterrogations;
        CChannelBox[,] m_DiscoveryCellReplies;
        /// <summary>
        /// 15 cells for addresses 4800 to 4814; index = address - 4800.
        /// </summary>
        CChannelBox[] m_DiscoveryCellCIS;
        /// <summary>
        /// 14 cells for addresses 5000, 5100 ... 6300; index = (address - 5000) / 100.
        /// </summary>
        CChannelBox[] m_DiscoveryCellCRS;
        /// <summary>
        /// 120 cells for addresses 129 to 248; index = address - 129.
        /// </summary>
        CChannelBox[] m_DiscoveryCellNav;
        Timer m_Timer;
		ToolTip toolTip1;
        /// <summary>
        /// Single color source for found and fading cells; Dispose disposes it after the base
        /// class.
        /// </summary>
        readonly CColorMapCALROTIA m_ColorMapCALROTIA = new CColorMapCALROTIA();
        /// <summary>
        /// Passed as the map selector to every GetColor call here, so found and faded colors come
        /// from the same map.
        /// </summary>
        Int32 m_nColorMapType;
		/// <summary>
		/// Fade state that SetDiscoveryCellFound arms (true, 10) and FadeCells counts down. Each
		/// new report restarts the count, so fading runs for ten enabled ticks after the latest
		/// report.
		/// </summary>
		bool bFadeOn;
		Int32 nFadeCount;

        /// <summary>
        /// Restores the idle colors (light gray for II and IR, gray for CI, dark gray for CR and N)
        /// and empties every tooltip, which also erases the stored correlation that
        /// SetDiscoveryCellFound compares against. colormapindex is left unchanged, so a later
        /// FadeCells pass repaints cells from their old index.
        /// </summary>
        public void ClearAllDiscoveryCells()
        {
            Int32 rown;
            for (rown = 0; rown < 14; ++rown)
            {
                for (int coln = 0; coln < 14; ++coln)
                {
                    // II and IR cells are checked for null; the CI, CR and N loops below are not,
                    // so they need CreateDiscoveryDisplay to have run.
                    if (m_DiscoveryCellInterrogations[coln, rown] != null)
                    {
                        var colbak = System.Drawing.Color.LightGray;
                        m_DiscoveryCellInterrogations[coln, rown].BackColor = colbak;
                        toolTip1.SetToolTip(m_DiscoveryCellInterrogations[coln, rown], "");
                    }
                    if (m_DiscoveryCellReplies[coln, rown] != null)
                    {
                        var colbak = System.Drawing.Color.LightGray;
                        m_DiscoveryCellReplies[coln, rown].BackColor = colbak;
                        toolTip1.SetToolTip(m_DiscoveryCellReplies[coln, rown], "");
                    }
                }
            }
            for (var inssi = 0; inssi < 15; ++inssi)
            {
                var colbak = System.Drawing.Color.Gray;
                m_DiscoveryCellCIS[inssi].BackColor = colbak;
                toolTip1.SetToolTip(m_DiscoveryCellCIS[inssi], "");
            }
            for (rown = 0; rown < 14; ++rown)
            {
                var colbak = System.Drawing.Color.DarkGray;
                m_DiscoveryCellCRS[rown].BackColor = colbak;
                toolTip1.SetToolTip(m_DiscoveryCellCRS[rown], "");
            }
            for (rown = 0; rown < 120; ++rown)
            {
                var colbak = System.Drawing.Color.DarkGray;
                m_DiscoveryCellNav[rown].BackColor = colbak;
                toolTip1.SetToolTip(m_DiscoveryCellNav[rown], "");
            }
        }

        /// <summary>
        /// Colors the cell for nAddress according to nCorr. An address outside its group's range
        /// makes the method return, or skip the cell, without touching any cell, but the fade is
        /// armed either way.
        /// </summary>
        public void SetDiscoveryCellFound(Int32 nAddress, Double nCorr, EChannelType eType)
        {
			Int32 colindx;
            // Default index kept when nCorr is not positive; it is still compared against the
            // cell's colormapindex below.
            colindx = 1;
            // Set before any address lookup, so even an unmatched address restarts the ten-tick
            // fade.
            bFadeOn = true;
            nFadeCount = 10;

            var colbak = new Color();
            var sfields = new StringBuilder();

            if (nCorr > 0)
            {
                var dFullScale = (Double)m_MaxXCValue.Value;
                var minxc = m_MinXCValue.Value;
                // Scales nCorr by the span of the two spin boxes. For example, max 8, min 2 and
                // nCorr 3 give (3 * 100) / 6 = 50; the cast truncates any fraction.
                colindx = (Int32)((nCorr * 100) / (dFullScale - (Double)minxc));
                colbak = m_ColorMapCALROTIA.GetColor(colindx, 100, m_nColorMapType);
                sfields.AppendFormat("Correlation level = {0}", nCorr);
            }
            else
            {
				// Non-positive correlations get the color for index 10 and no tooltip.
				colbak = m_ColorMapCALROTIA.GetColor(10, 100, m_nColorMapType);
            }

            // The search walks the grid in the same order CreateDiscoveryDisplay labels it: colnum
            // runs 1..14 across a row's columns and coloff rises by one per row. For example,
            // nAddress 5203 is found at coln 2, rown 2.
            if (eType == EChannelType.EChannelTypeInterrogation)
			{
                // loop offset by line
                Int32 colnum= 1;
                Int32 coloff = 50;
                Int32 rown = 0;
                Int32 coloffm;
                Int32 coln = 0;
                bool bfound = false;
                while (true)
                {
                    coloffm = coloff * 100;
                    
                    for (coln = 0; coln < 14; ++coln)
                    {
                        if (coloffm + colnum == nAddress)
                        {
                            bfound = true;
                            break;
                        }
                        ++colnum;
                        if (colnum > 14)
                        {
                            colnum = 1;
                            ++coloff;
                            coloffm += 100;
                            // After the last cell of row 13, coloffm becomes 6400, so an address
                            // not matched anywhere in the grid returns here before the outer row
                            // check is reached.
                            if (coloffm > 6300)
                                return;
                        }
                    }
                    if (bfound)
                        break;
                    ++rown;
                    if (rown >= 14)
                        return;
                }

			    // check if already filled
                bool bupdate = true;
                // Reads back the correlation already shown; Substring skips the 19-character label
                // plus the space after it.
                var sval = toolTip1.GetToolTip(m_DiscoveryCellInterrogations[coln, rown]);
                Int32 istatpos = sval.IndexOf("Correlation level =");
                if (istatpos >= 0)
                {
                    sval = sval.Substring(istatpos + 20);
                    // Only a strictly larger stored value keeps the existing color and tooltip; an
                    // equal value is overwritten.
                    if (Convert.ToDouble(sval) > nCorr)
                        bupdate = false;
                }

                // Raised to colindx when larger, regardless of bupdate. This is the value
                // FadeCells later steps down.
                if (colindx > m_DiscoveryCellInterrogations[coln, rown].colormapindex)
                    m_DiscoveryCellInterrogations[coln, rown].colormapindex = colindx;

				if (bupdate)
				{
					m_DiscoveryCellInterrogations[coln, rown].BackColor = colbak;
					if (nCorr > 0)
						toolTip1.SetToolTip(m_DiscoveryCellInterrogations[coln, rown], sfields.ToString());
				}
			}
            else if (eType == EChannelType.EChannelTypeDataReply)
            {
                // Same address-to-cell search as the interrogation branch, applied to the reply
                // grid.
                Int32 colnum = 1;
                Int32 coloff = 50;
                Int32 rown = 0;
                Int32 coloffm;
                Int32 coln = 0;
                bool bfound = false;
                while (true)
                {
                    coloffm = coloff * 100;
                    for (coln = 0; coln < 14; ++coln)
                    {
                        if (coloffm + colnum == nAddress)
                        {
                            bfound = true;
                            break;
                        }
                        ++colnum;
                        if (colnum > 14)
                        {
                            colnum = 1;
                            ++coloff;
                            coloffm += 100;
                            if (coloffm > 6300)
                                return;
                        }
                    }
                    if (bfound)
                        break;
                    ++rown;
                    if (rown >= 14)
                        return;
                }

			    // check if already filled
                bool bupdate = true;
                var sreps = toolTip1.GetToolTip(m_DiscoveryCellReplies[coln, rown]);
                Int32 istatpos = sreps.IndexOf("Correlation level =");
                if (istatpos >= 0)
                {
                    sreps = sreps.Substring(istatpos + 20);
                    if (Convert.ToDouble(sreps) > nCorr)
                        bupdate = false;
                }

                if (colindx > m_DiscoveryCellReplies[coln, rown].colormapindex)
                    m_DiscoveryCellReplies[coln, rown].colormapindex = colindx;

				if (bupdate)
				{
					m_DiscoveryCellReplies[coln, rown].BackColor = colbak;
					if (nCorr > 0)
						toolTip1.SetToolTip(m_DiscoveryCellReplies[coln, rown], sfields.ToString());
				}
            }
            else if (eType == EChannelType.EChannelTypeCIS)
            {
                // Maps 4800..4814 to index 0..14; any other address returns once coln reaches 15.
                Int32 coln=0;
                Int32 coloff=4800;
                while (true)
                {
                    if (coloff == nAddress)
						break;
                    if (++coln >= 15)
                        return;
                    ++coloff;
                }

				// check if already filled
                bool bupdate = true;
                var sval = toolTip1.GetToolTip(m_DiscoveryCellCIS[coln]);
                Int32 istatpos = sval.IndexOf("Correlation level =");
                if (istatpos >= 0)
                {
                    sval = sval.Substring(istatpos + 20);
                    if (Convert.ToDouble(sval) > nCorr)
                        bupdate = false;
                }

                var disp = m_DiscoveryCellCIS[coln];
                if (colindx > disp.colormapindex)
                    disp.colormapindex = colindx;

				if (bupdate)
				{
					m_DiscoveryCellCIS[coln].BackColor = colbak;
					if (nCorr > 0)
						toolTip1.SetToolTip(m_DiscoveryCellCIS[coln], sfields.ToString());
				}
            }
            else if (eType == EChannelType.EChannelTypeCRS)
            {
                Int32 coln = 0;
                // Steps through 5000, 5100 ... 6300. An unmatched address leaves coln at 14, which
                // the check below skips instead of indexing past the array.
                for (Int32 al=5000; al < 6400; ++coln, al += 100)
                {
                    if (al == nAddress)
						break;
                }

				// check if already filled
				if (coln < 14)
				{
					bool bupdate = true;
					var sval = toolTip1.GetToolTip(m_DiscoveryCellCRS[coln]);
					Int32 istatpos = sval.IndexOf("Correlation level =");
					if (istatpos >= 0)
					{
						sval = sval.Substring(istatpos + 20);
						if (Convert.ToDouble(sval) > nCorr)
							bupdate = false;
					}
				
					var disp = m_DiscoveryCellCRS[coln];
					if (colindx > disp.colormapindex)
						disp.colormapindex = colindx;

					if (bupdate)
					{
						m_DiscoveryCellCRS[coln].BackColor = colbak;
						if (nCorr > 0)
							toolTip1.SetToolTip(m_DiscoveryCellCRS[coln], sfields.ToString());
					}
				}
            }
            else
            {
                Int32 coln = 0;
                // Maps 129..248 to index 0..119; anything else leaves coln at 120 and returns.
                for (Int32 al = 129; al < 249; ++coln, ++al)
                {
                    if (al == nAddress)
						break;
                }
                if (coln >= 120)
                    return;

				// check if already filled
                bool bupdate = true;
                var sval = toolTip1.GetToolTip(m_DiscoveryCellNav[coln]);
                Int32 istatpos = sval.IndexOf("Correlation level =");
                if (istatpos >= 0)
                {
                    sval = sval.Substring(istatpos + 20);
                    if (Convert.ToDouble(sval) > nCorr)
                        bupdate = false;
                }

                var disp = m_DiscoveryCellNav[coln];
                if (colindx > disp.colormapindex)
                    disp.colormapindex = colindx;


				if (bupdate)
				{
					m_DiscoveryCellNav[coln].BackColor = colbak;
					if (nCorr > 0)
						toolTip1.SetToolTip(m_DiscoveryCellNav[coln], sfields.ToString());
				}
            }
        }

        /// <summary>
        /// Fills the five arrays with new read-only CChannelBox controls, labels each with its
        /// prefix and address, adds them to this group box and lays them out. The arrays must
        /// already be allocated with the sizes indexed here. Calling this again adds a second set
        /// of controls without removing the first.
        /// </summary>
        public void CreateDiscoveryDisplay()
        {
            const Boolean bReadOnly = true;
            Int32 indx;
            var sval = new StringBuilder();

            Int32 rown;
            Int32 coloff = 50;
            Int32 colnum = 1;
            bool brepeat = false;

            for (rown = 0; rown < 14; ++rown)
            {
                var coloffm = coloff * 100;
                for (Int32 coln = 0; coln < 14; ++coln)
                {
                    m_DiscoveryCellInterrogations[coln, rown] = new CChannelBox();
                    this.m_DiscoveryCellInterrogations[coln, rown].Name = "m_DiscoveryCellInterrogations";
                    this.m_DiscoveryCellInterrogations[coln, rown].TabIndex = 0;

                    this.m_DiscoveryCellInterrogations[coln, rown].AutoSize = false;
                    // The StringBuilder is reused for every label, so it is emptied first.
                    sval.Remove(0, sval.Length);
                    // A dash would replace the label once coloff passes 63. With 14 rows starting
                    // at 50, brepeat only turns true after the last cell, so the labels run from
                    // II5001 to II6314.
                    if (brepeat)
                        sval.Append("-");
                    else
                        sval.AppendFormat("II{0}", coloffm + colnum);
                    this.m_DiscoveryCellInterrogations[coln, rown].Text = sval.ToString();

                    m_DiscoveryCellInterrogations[coln, rown].BackColor = Color.LightGray;
                    m_DiscoveryCellInterrogations[coln, rown].ForeColor = Color.White;
                    m_DiscoveryCellInterrogations[coln, rown].ReadOnly = true;
                    this.Controls.Add(m_DiscoveryCellInterrogations[coln, rown]);

                    ++colnum;
                    if (colnum > 14)
                    {
                        colnum = 1;
                        ++coloff;
                        coloffm += 100;
                        if (coloff > 63)
                            brepeat = true;
                    }
                }
            }

            coloff = 50;
            colnum = 1;
            brepeat = false;
            for (rown = 0; rown < 14; ++rown)
            {
                var coloffm = coloff * 100;
                for (Int32 coln = 0; coln < 14; ++coln)
                {
                    m_DiscoveryCellReplies[coln, rown] = new CChannelBox();
                    // Every cell in every group gets this same Name, so Name cannot tell cells
                    // apart; the code here finds cells only through the arrays.
                    this.m_DiscoveryCellReplies[coln, rown].Name = "m_DiscoveryCellInterrogations";
                    this.m_DiscoveryCellReplies[coln, rown].TabIndex = 0;

                    this.m_DiscoveryCellReplies[coln, rown].AutoSize = false;
                    sval.Remove(0, sval.Length);
                    if (brepeat)
                        sval.Append("-");
                    else
                        sval.AppendFormat("IR{0}", coloffm + colnum);
                    this.m_DiscoveryCellReplies[coln, rown].Text = sval.ToString();

                    m_DiscoveryCellReplies[coln, rown].BackColor = Color.LightGray;
                    m_DiscoveryCellReplies[coln, rown].ForeColor = Color.White;
                    m_DiscoveryCellReplies[coln, rown].ReadOnly = true;
                    this.Controls.Add(m_DiscoveryCellReplies[coln, rown]);

                    ++colnum;
                    if (colnum > 14)
                    {
                        colnum = 1;
                        ++coloff;
                        coloffm += 100;
                        if (coloff > 63)
                            brepeat = true;
                    }
                }
            }

            for (indx = 0; indx < 15; ++indx)
            {
                m_DiscoveryCellCIS[indx] = new CChannelBox();
                m_DiscoveryCellCIS[indx].Name = "m_DiscoveryCellInterrogations";
                m_DiscoveryCellCIS[indx].TabIndex = 0;

                m_DiscoveryCellCIS[indx].AutoSize = false;
                sval.Remove(0, sval.Length);
                // Labels CI4800 to CI4814.
                sval.AppendFormat("CI{0}", indx + 4800);
                m_DiscoveryCellCIS[indx].Text = sval.ToString();

                m_DiscoveryCellCIS[indx].BackColor = Color.Gray;
                m_DiscoveryCellCIS[indx].ForeColor = Color.White;
                m_DiscoveryCellCIS[indx].ReadOnly = true;
                this.Controls.Add(m_DiscoveryCellCIS[indx]);
            }

            int indxa = 0;
            // ienum supplies the label (CR5000 to CR6300) while indxa counts 0..13.
            for (int ienum = 5000; ienum < 6400; ++indxa, ienum += 100)
            {
                m_DiscoveryCellCRS[indxa] = new CChannelBox();
                    m_DiscoveryCellCRS[indxa].Name = "m_DiscoveryCellInterrogations";
                    m_DiscoveryCellCRS[indxa].TabIndex = 0;
                    m_DiscoveryCellCRS[indxa].AutoSize = false;

                    sval.Remove(0, sval.Length);
                    sval.AppendFormat("CR{0}", ienum);
				    m_DiscoveryCellCRS[indxa].Text = sval.ToString();

                    m_DiscoveryCellCRS[indxa].BackColor = Color.DarkGray;
                    m_DiscoveryCellCRS[indxa].ForeColor = Color.White;
                    m_DiscoveryCellCRS[indxa].ReadOnly = bReadOnly;
                    Controls.Add(m_DiscoveryCellCRS[indxa]);
            }
            for (indx = 0; indx < 120; ++indx)
            {
                m_DiscoveryCellNav[indx] = new CChannelBox();
                    m_DiscoveryCellNav[indx].Name = "m_DiscoveryCellInterrogations";
                    m_DiscoveryCellNav[indx].TabIndex = 0;
                    m_DiscoveryCellNav[indx].AutoSize = false;

                    // Labels N129 to N248. These start gray, while ClearAllDiscoveryCells resets
                    // them to dark gray.
                    var nCellAddress = indx + 129;
                    m_DiscoveryCellNav[indx].Text = "N" + nCellAddress;

                    m_DiscoveryCellNav[indx].BackColor = Color.Gray;
                    m_DiscoveryCellNav[indx].ForeColor = Color.White;
                    m_DiscoveryCellNav[indx].ReadOnly = bReadOnly;
                    Controls.Add(m_DiscoveryCellNav[indx]);


            }
            // Layout sets positions on the cells, so it runs after they exist.
            ReSizeDiscoveryCells();
        }

        /// <summary>
        /// Re-lays out all cells from the group box's current size whenever this handler is raised.
        /// </summary>
        void ResizePanel(Object sender, EventArgs e)
        {
            ReSizeDiscoveryCells();
        }

        /// <summary>
        /// Splits the area into slots 1/30 of the width and 1/32 of the height; for example, 620 by
        /// 660 pixels gives boxwidth 20 and boxheight 20. Each cell is one pixel narrower and two
        /// pixels shorter than its slot, leaving gaps.
        /// </summary>
        void ReSizeDiscoveryCells()
        {
            Int32 boxheight = (Height - 20) / 32;
            Int32 boxwidth = (Width - 20) / 30;
            // A call before CreateDiscoveryDisplay has created the cells does nothing.
            if (m_DiscoveryCellInterrogations[1, 0] != null)
            {

                Font curfont;
                // Font size follows slot height: below 20 px uses 6 pt, below 30 px 7 pt,
                // otherwise 8 pt. One Font object is shared by all cells.
                if (boxheight < 20)
                    curfont = new Font("Arial", 6.0f);
                else if (boxheight < 30)
                    curfont = new Font("Arial", 7.0f);
                else
                    curfont = new Font("Arial", 8.0f);

                int coln;
                Int32 yoffset;
                Int32 coffset;
                Int32 rown = 0, rown1 = 0;
                Int32 xoffset = boxwidth + 25;
                for (rown = 0; rown < 14; ++rown)
                {
                    // Each grid row becomes a screen column. Odd rows start two slots down and
                    // even rows sixteen, and xoffset advances two slots only after even rows. So
                    // row 0 sits alone at x = boxwidth + 25, rows 1 and 2 share 3 * boxwidth + 25
                    // one above the other, and row 13 ends at 15 * boxwidth + 25.
                    yoffset = (rown & 1) > 0 ? (boxheight + boxheight) : (boxheight * 16);
                    for (coln = 0, coffset = yoffset + 25; coln < 14; ++coln)
                    {
                        m_DiscoveryCellInterrogations[coln, rown].Location = new Point(xoffset, coffset);
                        m_DiscoveryCellInterrogations[coln, rown].Size = new Size(boxwidth - 1, boxheight - 2);
                        m_DiscoveryCellInterrogations[coln, rown].Font = curfont;

                        coffset = boxheight + coffset;
                    }
                    if ((rown & 1) == 0)
                        xoffset = boxwidth + boxwidth + xoffset;
                }

                rown1 = 0;
                // Reply columns start at 2 * boxwidth + 25 and step two slots, interleaving with
                // the interrogation columns at odd multiples of boxwidth. Each reply column runs
                // 14 slots down from y = 25.
                coffset = boxwidth + boxwidth + 25;
                xoffset = coffset;
                for (rown = 0; rown < 14; ++rown, ++rown1)
                {
                    for (coln = 0, yoffset = 25; coln < 14; ++coln)
                    {
                        m_DiscoveryCellReplies[coln, rown1].Location = new Point(xoffset, yoffset);
                        m_DiscoveryCellReplies[coln, rown1].Size = new Size(boxwidth - 1, boxheight - 2);
                        m_DiscoveryCellReplies[coln, rown1].Font = curfont;

                        yoffset = boxheight + yoffset;
                    }
                    xoffset = boxwidth + boxwidth + xoffset;
                }

                Int32 newheight;
                xoffset = boxwidth + 25;
                var initialx = boxwidth + boxwidth + 25;
                Int32 coln1 = 0;
                Int32 coln2 = 0;
                // CI cells 1 and 2 take the top two slots at x = boxwidth + 25, and each later
                // pair takes the top two slots of the next odd column, above interrogation rows
                // that start two slots down. Cell 0 goes alone to 15 * boxwidth + 25, above row
                // 13.
                for (coln1 = 0, yoffset = initialx; coln1 < 15; ++coln1)
                {
                    if (coln1 == 0)
                    {
                        m_DiscoveryCellCIS[0].Location = new Point(boxwidth * 15 + 25, 25);
                        m_DiscoveryCellCIS[0].Size = new Size(boxwidth - 1, boxheight - 2);
                        m_DiscoveryCellCIS[0].Font = curfont;
                    }
                    else
                    {
                        newheight = ((coln1 & 1) == 0) ? boxheight : 0;

                        m_DiscoveryCellCIS[coln1].Location = new Point(xoffset, newheight + 25);
                        m_DiscoveryCellCIS[coln1].Size = new Size(boxwidth - 1, boxheight - 2);
                        m_DiscoveryCellCIS[coln1].Font = curfont;

                        if ((coln1 & 1) == 0)
                            xoffset = boxwidth + boxwidth + xoffset;
                    }
                }

                yoffset = (boxheight * 14) + 25;
                for (coln1 = 0, coln2 = initialx, coffset = 0; coln1 < 14; ++coffset, ++coln1, coln2 = boxwidth + boxwidth + coln2)
                {
                    m_DiscoveryCellCRS[coln1].Location = new Point(coln2, yoffset);
                    m_DiscoveryCellCRS[coln1].Size = new Size(boxwidth - 1, boxheight - 2);
                    m_DiscoveryCellCRS[coln1].Font = curfont;
                }

                Int32 indx = 0;
                // N cells fill columns of eight starting at slot row 15 and move two slots right
                // after every eighth, so the 120 cells make 15 columns starting at x = 25.
                for (xoffset = 25, newheight = 0; indx < 120; ++indx)
                {
                    m_DiscoveryCellNav[indx].Location = new Point(xoffset, (newheight + 15) * boxheight + 25);
                    m_DiscoveryCellNav[indx].Size = new Size(boxwidth - 1, boxheight - 2);
                    m_DiscoveryCellNav[indx].Font = curfont;

                    ++newheight;
                    if (newheight == 8)
                    {
                        newheight = 0;
                        xoffset = boxwidth + boxwidth + xoffset;
                    }
                }
            }
        }

        /// <summary>
        /// Gives the next index for one fade step: above 30 it drops by 2, above 5 by 1, and 5 or
        /// below jumps to 1. For example, 60 becomes 58, then 56; 6 becomes 5, then 1.
        /// </summary>
        Int32 PerformFade(Int32 currentindex)
		{
			if (currentindex > 50)
				return currentindex - 2;
			else if (currentindex > 30)
				return currentindex - 2;
			else if (currentindex > 5)
				return currentindex - 1;
			return 1;
		}
		/// <summary>
		/// One fade step over all five groups: each cell's colormapindex goes through PerformFade
		/// and the cell is repainted from the color map, reported or not. nFadeCount is decremented
		/// first, so the step on which it reaches zero still runs and is the last.
		/// </summary>
		void FadeCells()
		{
			if (bFadeOn)
			{
				--nFadeCount;
				if (nFadeCount == 0)
					bFadeOn = false;

                for (int rown = 0; rown < 14; ++rown)
                    for (int coln = 0; coln < 14; ++coln)
                    {
                        if (m_DiscoveryCellInterrogations[coln, rown] != null)
                        {
                            var cindx = PerformFade(m_DiscoveryCellInterrogations[coln, rown].colormapindex);
                            if (cindx >= 0)
                            {
                                var cbak =  m_ColorMapCALROTIA.GetColor(cindx, 100, m_nColorMapType);
                                m_DiscoveryCellInterrogations[coln, rown].BackColor = cbak;
                                m_DiscoveryCellInterrogations[coln, rown].colormapindex = cindx;
                            }
                        }
                    }

                for (int rown = 0; rown < 14; ++rown)
                    for (int coln = 0; coln < 14; ++coln)
                    {
                        if (m_DiscoveryCellReplies[coln, rown] != null)
                        {
                            var cindx = PerformFade(m_DiscoveryCellReplies[coln, rown].colormapindex);
                            if (cindx >= 0)
                            {
                                var cbak = m_ColorMapCALROTIA.GetColor(cindx, 100, m_nColorMapType);
                                m_DiscoveryCellReplies[coln, rown].BackColor = cbak;
                                m_DiscoveryCellReplies[coln, rown].colormapindex = cindx;
                            }
                        }
                    }

                for (int coln = 0; coln < 14; ++coln)
                {
                    var control = m_DiscoveryCellCRS[coln];
                        if (control == null)
                        continue;

					var cindx = PerformFade(control.colormapindex);
					if (cindx >= 0)
					{
						var cbak = m_ColorMapCALROTIA.GetColor(cindx, 100, m_nColorMapType);
						m_DiscoveryCellCRS[coln].BackColor = cbak;
						m_DiscoveryCellCRS[coln].colormapindex = cindx;
					}
				}

                for (int inssi = 0; inssi < 15; ++inssi)
                {
                    var control = m_DiscoveryCellCIS[inssi];
                    if (control == null)
                        continue;
                    var cindx = PerformFade(control.colormapindex);
					if (cindx >= 0)
					{
						var cbak = m_ColorMapCALROTIA.GetColor(cindx, 100, m_nColorMapType);
						m_DiscoveryCellCIS[inssi].BackColor = cbak;
						m_DiscoveryCellCIS[inssi].colormapindex = cindx;
					}
				}
				for (int rown = 0; rown < 120; ++rown)
				{
                    var control = m_DiscoveryCellNav[rown];
                    if (control == null)
                        continue;
                    var cindx = PerformFade(control.colormapindex);
					if (cindx >= 0)
					{
						var cbak = m_ColorMapCALROTIA.GetColor(cindx, 100, m_nColorMapType);
						m_DiscoveryCellNav[rown].BackColor = cbak;
						m_DiscoveryCellNav[rown].colormapindex = cindx;
					}
				}
			}
		}
        /// <summary>
        /// Shows the settings group box; m_SettingsClick hides it again.
        /// </summary>
        void m_DoubleClick(Object sender, EventArgs e)
        {
            m_Settings.Visible = true;
        }

        void m_SettingsClick(Object sender, EventArgs e)
        {
            m_Settings.Visible = false;
        }
        /// <summary>
        /// Each tick runs one fade step, and only while bGlobalFadeEnable is true.
        /// </summary>
        void m_TimerTick(Object sender, EventArgs e)
        {
            if (bGlobalFadeEnable)
                FadeCells();
        }
        public void zp()
        {
        }
        /// <summary>
        /// When A_0 is true, calls zp (whose body is empty), then base.Dispose(true), then disposes
        /// m_ColorMapCALROTIA; the nested finally blocks let each later step run even if an earlier
        /// one throws. When A_0 is false, the method only forwards to base.Dispose(false).
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            if (A_0)
            {
                try
                {
                    zp();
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
                base.Dispose(false);
        }
    }
}
