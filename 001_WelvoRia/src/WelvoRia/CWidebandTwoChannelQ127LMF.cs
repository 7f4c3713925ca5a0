/*
 * Shows discovery results as read-only colored cells: two 14-by-11 address grids labeled II and
 * IR, plus two 11-cell strips labeled CI and CR. CreateDiscoveryDisplay must run before the clear,
 * lookup and fade methods, because it builds every cell they index into; ReSizeDiscoveryCells then
 * lays the cells out from the control's current size. SetDiscoveryCellFound maps an address to one
 * cell and colors it by a correlation scaled against the two numeric limits. It keeps the
 * strongest level in that cell's tooltip and colormapindex, and arms a ten-pass fade. On each
 * m_TimerTick call with bGlobalFadeEnable set, FadeCells lowers colormapindex in all four groups
 * through PerformFade and repaints from the color map until the fade count runs out.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;

using System.Timers;
using System.Windows.Forms;

namespace WelvoRia {
  public partial class CWidebandTwoChannelQ127LMF: System.Windows.Forms.GroupBox {
    /// <summary>
    /// Gates fading on timer ticks; while false, m_TimerTick does nothing and cells keep their last
    /// color.
    /// </summary>
    public bool bGlobalFadeEnable;
    int m_Left;
    int m_Top;
    int m_Width;
    int m_Height;

    #region Screen stuff

    System.Windows.Forms.GroupBox m_Settings;

    System.Windows.Forms.Button m_SettingsDone;
    System.Windows.Forms.Button m_DisplayColor;

    System.Windows.Forms.NumericUpDown m_MaxXCValue;
    System.Windows.Forms.NumericUpDown m_MinXCValue;

    /// <summary>
    /// Both grids are indexed [column,row], 14 by 11: row r holds addresses (49+r)*100 plus 1
    /// through 14, and column c holds the last part c+1.
    /// </summary>
    CChannelBox[,] m_DiscoveryCellInterrogations;
    CChannelBox[,] m_DiscoveryCellReplies;

    /// <summary>
    /// CIS cells stand for addresses 4800 through 4810, one per index; CRS cells stand for 4900,
    /// 5000, up to 5900.
    /// </summary>
    CChannelBox[] m_DiscoveryCellCIS;
    CChannelBox[] m_DiscoveryCellCRS;
    CChannelBox[] m_DiscoveryCellNav;

    System.Windows.Forms.Timer m_Timer;

    #endregion


    System.Windows.Forms.ToolTip toolTip1;

    /// <summary>
    /// Disposed by Dispose after the base control.
    /// </summary>
    readonly CColorMapCALROTIA m_ColorMapCALROTIA;
    /// <summary>
    /// Map type passed with every GetColor call.
    /// </summary>
    int m_nColorMapType;

    /// <summary>
    /// SetDiscoveryCellFound sets these to true and 10; FadeCells counts nFadeCount down and clears
    /// bFadeOn after the tenth pass.
    /// </summary>
    bool bFadeOn;
    int nFadeCount;
    /// <summary>
    /// Restores base colors and empties tooltips, which also removes the stored correlation text,
    /// so the next hit on any cell is accepted. colormapindex is not reset, so an armed fade
    /// repaints cleared cells from their stored index.
    /// </summary>
    public void ClearAllDiscoveryCells() {
      int x;
      int y = 0;
      do {
        for (x = 0; x < 14; x++) {
          if (m_DiscoveryCellInterrogations[x,y] != null) {
            m_DiscoveryCellInterrogations[x,y].BackColor = Color.LightGray;
            toolTip1.SetToolTip(m_DiscoveryCellInterrogations[x,y],"");
          }
          if (m_DiscoveryCellReplies[x,y] != null) {
            m_DiscoveryCellReplies[x,y].BackColor = Color.LightGray;
            toolTip1.SetToolTip(m_DiscoveryCellReplies[x,y],"");
          }
        }
        y++;
      }
      while (y<11);
      // The strips are indexed without null checks, so CreateDiscoveryDisplay must have run first
      // or this throws.
      y=0;
      do {
        m_DiscoveryCellCIS[y].BackColor = Color.Gray;
        toolTip1.SetToolTip(m_DiscoveryCellCIS[y],"");
        y++;
      }
      while (y<11);
      y=0;
      do {
        m_DiscoveryCellCRS[y].BackColor = Color.DarkGray;
        toolTip1.SetToolTip(m_DiscoveryCellCRS[y],"");
        y++;
      }
      while (y<11);
    }

    /// <summary>
    /// Colors the one cell whose address equals nAddress within the group chosen by eType. A cell's
    /// color changes only if no stronger correlation is stored in its tooltip. Its colormapindex is
    /// raised to the new level either way. An address matching no cell changes no cell.
    /// </summary>
    public void SetDiscoveryCellFound(int nAddress,double nCorr,EChannelType eType) {
      int nCorrLimitPct;
      int x,y,row,column,index,j;
      Color color_code = Color.Black;
      String cs;
      string tip;
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      int loop_max;
      int start_ajd;
      int pos,cell_pos;
      double cell_corr;
      bool aok;

      // Stays 1 when nCorr is zero or negative: then a fixed level of 10 gives the color, and no
      // tooltip is written.
      nCorrLimitPct=1;

      if (nCorr > 0) {
        double nCorrLimitMax = System.Convert.ToDouble(m_MaxXCValue.Value);
        double nCorrLimitMin = System.Convert.ToDouble(m_MinXCValue.Value);
        // Scales nCorr against the width of the limit range and truncates, e.g. nCorr 0.8 with
        // limits 0 and 2 gives 0.8*100/2 = 40.
        nCorrLimitPct = (int)(nCorr*100/(nCorrLimitMax-nCorrLimitMin));
        color_code = m_ColorMapCALROTIA.GetColor(nCorrLimitPct,100,m_nColorMapType);
        sb.AppendFormat("Correlation level = {0}",nCorr);
      }
      else
        color_code = m_ColorMapCALROTIA.GetColor(10,100,m_nColorMapType);
      // Armed on every call, even when no cell matches, so the next ten fade passes run over all
      // cells.
      bFadeOn = true;
      nFadeCount = 10;
      switch (eType) {

        // Walks the grid row by row, tracking the address each cell stands for. Example: 5203 sits
        // in row 3, where start_ajd is 5200, at column 2, where y is 3.
        case EChannelType.INTERROGATION_REPLY:
          x = 49;
          y = 1;
          row = 0;
          do {
            column = 0;
            start_ajd = x*100;
            do {
              if (start_ajd+y == nAddress) {
                aok = true;
                tip = toolTip1.GetToolTip(m_DiscoveryCellInterrogations[column,row]);
                // Reads back the correlation this method stored. The offset of 20 skips the
                // 19-character marker plus the space written by AppendFormat.
                cell_pos = tip.IndexOf("Correlation level =");
                if (cell_pos >= 0) {
                  tip = tip.Substring(cell_pos+20);
                  cell_corr = System.Convert.ToDouble(tip);
                  if (cell_corr > nCorr)
                    aok = false;
                }
                // Raised even when aok is false, so the fade starts from the highest level this
                // cell has seen.
                if (nCorrLimitPct > m_DiscoveryCellInterrogations[column,row].colormapindex)
                  (m_DiscoveryCellInterrogations[column,row]).colormapindex = nCorrLimitPct;
                if (aok) {
                  m_DiscoveryCellInterrogations[column,row].BackColor = color_code;
                  if (nCorr > 0)
                    toolTip1.SetToolTip(m_DiscoveryCellInterrogations[column,row],sb.ToString());
                }
                // Stops at the first match; each address appears at most once in the grid.
                return;
              }
              y++;
              // y runs 1 to 14 in step with column 0 to 13, so the step to the next hundred lands
              // exactly at the end of a row. Each row then recomputes start_ajd from x.
              if (y > 14) {
                y=1;
                x++;
                start_ajd+=100;
                if (start_ajd > 6300)
                  return;
              }
              column++;
            }
            while (column < 14);
            row++;
          }
          while (row < 11);
          break;

        // The cell at index row stands for address 4800+row, e.g. 4805 is cell 5. Addresses
        // outside 4800 to 4810 reach break with no cell changed.
        case EChannelType.INTERROGATION_CIS:
          row = 0;
          do {
            if (row+4800 == nAddress) {
              aok = true;
              tip = toolTip1.GetToolTip(m_DiscoveryCellCIS[row]);
              pos = tip.IndexOf("Correlation level =");
              if (pos >= 0) {
                tip = tip.Substring(pos+20);
                cell_corr = System.Convert.ToDouble(tip);
                if (cell_corr > nCorr)
                  aok = false;
              }
              if (nCorrLimitPct > m_DiscoveryCellCIS[row].colormapindex)
                (m_DiscoveryCellCIS[row]).colormapindex = nCorrLimitPct;
              if (aok) {
                m_DiscoveryCellCIS[row].BackColor = color_code;
                if (nCorr > 0)
                  toolTip1.SetToolTip(m_DiscoveryCellCIS[row],sb.ToString());
              }
              return;
            }
            row++;
          }
          while (row<11);
          break;

        // Same address walk as the interrogation grid, with x and y swapping roles, over the reply
        // cells.
        case EChannelType.REPLY_INTERROGATION:
          y=49;
          x=1;
          row = 0;
          do {
            column = 0;
            start_ajd = y*100;
            do {
              if (start_ajd+x == nAddress) {
                aok = true;
                tip = toolTip1.GetToolTip(m_DiscoveryCellReplies[column,row]);
                cell_pos = tip.IndexOf("Correlation level =");
                if (cell_pos >= 0) {
                  tip = tip.Substring(cell_pos+20);
                  cell_corr = System.Convert.ToDouble(tip);
                  if (cell_corr > nCorr)
                    aok = false;
                }
                if (nCorrLimitPct > m_DiscoveryCellReplies[column,row].colormapindex)
                  (m_DiscoveryCellReplies[column,row]).colormapindex = nCorrLimitPct;
                if (aok) {
                  m_DiscoveryCellReplies[column,row].BackColor = color_code;
                  if (nCorr > 0)
                    toolTip1.SetToolTip(m_DiscoveryCellReplies[column,row],sb.ToString());
                }
                return;
              }
              x+=1;
              if (x > 14) {
                x=1;
                y=y+1;
                start_ajd+=100;
                if (start_ajd > 6300)
                  return;
              }
              column++;
            }
            while (column < 14);
            row++;
          }
          while (row < 11);
          break;

        // Cell row stands for 4900+100*row, e.g. 5300 is cell 4. Only whole hundreds from 4900 to
        // 5900 match.
        case EChannelType.REPLY_CRS:
          row = 0;
          loop_max = 6000;
          index = 4900;
          do {
            if (index == nAddress) {
              aok = true;
              cs = toolTip1.GetToolTip(m_DiscoveryCellCRS[row]);
              j = cs.IndexOf("Correlation level =");
              if (j >= 0) {
                cs = cs.Substring(j+20);
                cell_corr = System.Convert.ToDouble(cs);
                if (cell_corr > nCorr)
                  aok = false;
              }
              CChannelBox t_cb=m_DiscoveryCellCRS[row];
              if (nCorrLimitPct > t_cb.colormapindex)
                t_cb.colormapindex = nCorrLimitPct;
              if (aok) {
                m_DiscoveryCellCRS[row].BackColor = color_code;
                if (nCorr>0)
                  toolTip1.SetToolTip(m_DiscoveryCellCRS[row],sb.ToString());
              }
              return;
            }
            row++;
            index += 100;
          }
          while (index<loop_max);
          break;
      }
    }

    /// <summary>
    /// Creates every grid and strip cell, labels it with its address, adds it to Controls, and
    /// finally lays all cells out. The Nav strip is not created here.
    /// </summary>
    public void CreateDiscoveryDisplay() {
      int c;
      bool bZceroFirst = true;
      StringBuilder sb = new StringBuilder();
      int j,y,k,x,column,row;
      int first_column = 49;
      x = 1;
      bool bDash;
      int node;
      bool bFirstRow = false;
      y=0;
      do {
        column = 0;
        node = first_column*100;
        do {
          m_DiscoveryCellInterrogations[column,y] = new CChannelBox();
          m_DiscoveryCellInterrogations[column,y].Name = "m_DiscoveryCellInterrogations";
          m_DiscoveryCellInterrogations[column,y].TabIndex = 0;
          m_DiscoveryCellInterrogations[column,y].AutoSize = false;
          sb.Remove(0,sb.Length);
          // bFirstRow starts false and turns true only once first_column passes 63. Over 11 rows
          // first_column reaches at most 60, so every cell gets an II label, e.g. row 2, column 5
          // reads II5106.
          if (bFirstRow == bZceroFirst) {
            sb.Append("-");
          }
          else {
            sb.AppendFormat("II{0}",node+x);
          }

          m_DiscoveryCellInterrogations[column,y].Text = sb.ToString();
          m_DiscoveryCellInterrogations[column,y].BackColor = Color.LightGray;
          m_DiscoveryCellInterrogations[column,y].ForeColor = Color.White;
          m_DiscoveryCellInterrogations[column,y].ReadOnly = true;
          Controls.Add(m_DiscoveryCellInterrogations[column,y]);

          // x is not reset per row, but it wraps after 14, matching the column count, so every row
          // begins at x=1.
          x++;
          if (x > 14) {
            x=1;
            first_column = first_column+1;
            node+=100;
            bFirstRow = first_column <= 63 ? bFirstRow : true;
          }
          column++;
        }
        while (column < 14);
        y++;
      }
      while (y<11);
      j = 49;
      k = 1;
      bDash = false;
      row = 0;
      do {
        column = 0;
        node = j*100;
        do {
          m_DiscoveryCellReplies[column,row] = new CChannelBox();
          m_DiscoveryCellReplies[column,row].Name = "m_DiscoveryCellInterrogations";
          m_DiscoveryCellReplies[column,row].TabIndex = 0;
          m_DiscoveryCellReplies[column,row].AutoSize = false;
          sb.Remove(0,sb.Length);
          // Same labeling as the interrogation grid, with IR labels and the bDash flag in place of
          // bFirstRow.
          if (bDash == bZceroFirst) {
            sb.Append("-");
          }
          else {
            sb.AppendFormat("IR{0}",node+k);
          }
          m_DiscoveryCellReplies[column,row].Text = sb.ToString();
          m_DiscoveryCellReplies[column,row].BackColor = Color.LightGray;
          m_DiscoveryCellReplies[column,row].ForeColor = Color.White;
          m_DiscoveryCellReplies[column,row].ReadOnly = true;
          Controls.Add(m_DiscoveryCellReplies[column,row]);
          k += 1;
          if (k > 14) {
            k = 1;
            j = j+1;
            node+=100;
            bDash = j <= 63 ? bDash : true;
          }
          column++;
        }
        while (column < 14);
        row++;
      }
      while (row < 11);
      c = 0;
      do {
        m_DiscoveryCellCIS[c] = new CChannelBox();
        m_DiscoveryCellCIS[c].Name = "m_DiscoveryCellInterrogations";
        m_DiscoveryCellCIS[c].TabIndex = 0;
        m_DiscoveryCellCIS[c].AutoSize = false;
        sb.Remove(0,sb.Length);
        // Labels run CI4800 to CI4810, matching the CIS addresses in SetDiscoveryCellFound.
        sb.AppendFormat("CI{0}",c+4800);
        m_DiscoveryCellCIS[c].Text = sb.ToString();
        m_DiscoveryCellCIS[c].BackColor = Color.Gray;
        m_DiscoveryCellCIS[c].ForeColor = Color.White;
        m_DiscoveryCellCIS[c].ReadOnly = true;
        Controls.Add(m_DiscoveryCellCIS[c]);
        c++;
      }
      while (c < 11);
      int index = 0;
      int count = 4900;
      do {
        m_DiscoveryCellCRS[index] = new CChannelBox();
        m_DiscoveryCellCRS[index].Name = "m_DiscoveryCellInterrogations";
        m_DiscoveryCellCRS[index].TabIndex = 0;
        m_DiscoveryCellCRS[index].AutoSize = false;
        sb.Remove(0,sb.Length);
        // Labels run CR4900 to CR5900; stopping at 6000 gives exactly 11 cells, indexes 0 through
        // 10.
        sb.AppendFormat("CR{0}",count);
        m_DiscoveryCellCRS[index].Text = sb.ToString();
        m_DiscoveryCellCRS[index].BackColor = Color.DarkGray;
        m_DiscoveryCellCRS[index].ForeColor = Color.White;
        m_DiscoveryCellCRS[index].ReadOnly = true;
        Controls.Add(m_DiscoveryCellCRS[index]);
        index++;
        count += 100;
      }
      while (count < 6000);
      // Runs after creation because ReSizeDiscoveryCells does nothing while the grid cells are
      // null.
      ReSizeDiscoveryCells();
    }

    void ResizePanel(object sender, System.EventArgs e) {
      ReSizeDiscoveryCells();
    }


    /// <summary>
    /// Splits the control into 30 box widths by 32 box heights after a 20-pixel margin. Example:
    /// Width 620 and Height 660 give 20-by-20 boxes and a 7-point font. Each cell is one pixel
    /// narrower and two pixels shorter than its box, leaving gaps.
    /// </summary>
    void ReSizeDiscoveryCells() {
      int boxwidth;
      int boxheight = (Height-20)/32;
      boxwidth = (Width-20)/30;
      // Skips layout until CreateDiscoveryDisplay has filled the grid, so resizes before that are
      // harmless.
      if (m_DiscoveryCellInterrogations[1,0] != null) {
        Font font;
        if (boxheight < 20)
          font = new Font("Arial",6);
        else if (boxheight < 30)
          font = new Font("Arial",7);
        else
          font = new Font("Arial",8);
        int row = 0;
        int current_x = boxwidth+25;
        // Each array row becomes one vertical stack of 14 cells, and the stacks step right by two
        // box widths.
        do {
          int column = 0;
          int current_y = boxheight+25;
          do {
            m_DiscoveryCellInterrogations[column,row].Location = new Point(current_x,current_y);
            m_DiscoveryCellInterrogations[column,row].Size = new Size(boxwidth-1,boxheight-2);
            m_DiscoveryCellInterrogations[column,row].Font = font;
            column++;
            current_y= boxheight+current_y;
          }
          while (column < 14);
          row++;
          current_x= boxwidth*2+current_x;
        }
        while (row < 11);

        int column1 = 0;
        // The reply grid starts 15 box heights down and one box width right of the interrogation
        // stacks, so its stacks sit in the gaps between them.
        int current_y1 = boxheight*15+25;
        int current_x1 = boxwidth*2+25;
        int current_x2 = current_x1;
        do {
          int current_row = 0;
          int current_y2 = current_y1;
          do {
            m_DiscoveryCellReplies[current_row,column1].Location = new Point(current_x2,current_y2);
            m_DiscoveryCellReplies[current_row,column1].Size = new Size(boxwidth-1,boxheight-2);
            m_DiscoveryCellReplies[current_row,column1].Font = font;
            current_row++;
            current_y2= boxheight+current_y2;
          }
          while (current_row < 14);
          column1++;
          current_x2= boxwidth*2+current_x2;
        }
        while (column1 < 11);
        int index = 0;
        int current_x4 = boxwidth+25;
        do {
          // The CIS strip runs along the top at y=25, above the interrogation stacks.
          m_DiscoveryCellCIS[index].Location = new Point(current_x4,25);
          m_DiscoveryCellCIS[index].Size = new Size(boxwidth-1,boxheight-2);
          m_DiscoveryCellCIS[index].Font = font;
          index++;
          current_x4= boxwidth*2+current_x4;
        }
        while (index < 11);
        int index1 = 0;
        // The CRS strip sits 29 box heights down, under the reply stacks.
        int current_y3 = boxheight*29+25;
        int current_x6 = current_x1;
        do {
          m_DiscoveryCellCRS[index1].Location = new Point(current_x6,current_y3);
          m_DiscoveryCellCRS[index1].Size = new Size(boxwidth-1,boxheight-2);
          m_DiscoveryCellCRS[index1].Font = font;
          index1++;
          current_x6 = boxwidth*2+current_x6;
        }
        while (index1 < 11);
      }
    }

    /// <summary>
    /// Steps a color level down: above 30 by two, above 5 by one, and 5 or below jumps to 1.
    /// Example: 40 gives 38, 20 gives 19, 4 gives 1.
    /// </summary>
    int PerformFade(int currentindex) {
      if (currentindex > 50) {
        return currentindex-2;
      }
      if (currentindex > 30) {
        return currentindex-2;
      }
      if (currentindex > 5) {
        return currentindex-1;
      }
      return 1;
    }


    /// <summary>
    /// Lowers colormapindex of every non-null cell in the two grids and the CRS and CIS strips by
    /// one PerformFade step, then repaints each from the color map. Cells that were never hit are
    /// repainted from whatever level they hold.
    /// </summary>
    void FadeCells() {
      if (bFadeOn) {
        int newvalue;
        int i;
        int j;
        int x;
        int y;

        // Pre-decrement: the pass that reaches zero still fades, giving exactly ten passes after
        // count 10 is set.
        if (--nFadeCount == 0)
          bFadeOn = false;
        y = 0;
        do {
          i = 0;
          do {
            if (m_DiscoveryCellInterrogations[i,y] != null) {
              newvalue = PerformFade(m_DiscoveryCellInterrogations[i,y].colormapindex);
              if (newvalue >= 0) {
                m_DiscoveryCellInterrogations[i,y].BackColor = m_ColorMapCALROTIA.GetColor(newvalue,100,m_nColorMapType);
                (m_DiscoveryCellInterrogations[i,y]).colormapindex = newvalue;
              }
            }
            i++;
          }
          while (i < 14);
          y++;
        }
        while (y < 11);
        x = 0;
        do {
          i = 0;
          do {
            if (m_DiscoveryCellReplies[i,x] != null) {
              newvalue = PerformFade(m_DiscoveryCellReplies[i,x].colormapindex);
              if (newvalue >= 0) {
                m_DiscoveryCellReplies[i,x].BackColor = m_ColorMapCALROTIA.GetColor(newvalue,100,m_nColorMapType);
                (m_DiscoveryCellReplies[i,x]).colormapindex = newvalue;
              }
            }
            i++;
          }
          while (i < 14);
          x++;
        }
        while (x < 11);
        j = 0;
        do {
          CChannelBox current_cell = m_DiscoveryCellCRS[j];
          if (current_cell != null) {
            int current_color_index = PerformFade(current_cell.colormapindex);
            if (current_color_index >= 0) {
              m_DiscoveryCellCRS[j].BackColor = m_ColorMapCALROTIA.GetColor(current_color_index,100,m_nColorMapType);
              (m_DiscoveryCellCRS[j]).colormapindex = current_color_index;
            }
          }
          j++;
        }
        while (j < 11);
        i = 0;
        do {
          CChannelBox current_cell = m_DiscoveryCellCIS[i];
          if (current_cell != null) {
            int current_color_index = PerformFade(current_cell.colormapindex);
            if (current_color_index >= 0) {
              m_DiscoveryCellCIS[i].BackColor = m_ColorMapCALROTIA.GetColor(current_color_index,100,m_nColorMapType);
              (m_DiscoveryCellCIS[i]).colormapindex = current_color_index;
            }
          }
          i++;
        }
        while (i < 11);
      }
    }

    /// <summary>
    /// Shows the settings panel.
    /// </summary>
    void m_DoubleClick(object sender,System.EventArgs e) {
      m_Settings.Visible = true;
    }

    /// <summary>
    /// Hides the settings panel again.
    /// </summary>
    void m_SettingsClick(object sender,System.EventArgs e) {
      m_Settings.Visible = false;
    }

    void m_TimerTick(object sender,System.EventArgs e) {
      if (bGlobalFadeEnable)
        FadeCells();
    }

    /// <summary>
    /// When disposing, the base control is disposed inside try, so the color map is disposed even
    /// if that throws. On the finalizer path only the base is disposed.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        try {
          base.Dispose(true);
        }
        finally {
          ((IDisposable)m_ColorMapCALROTIA).Dispose();
        }
      }
      else
        base.Dispose(false);
    }


  }
}
