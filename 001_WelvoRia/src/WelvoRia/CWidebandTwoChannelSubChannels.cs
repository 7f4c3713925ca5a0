/*
 * Shows discovery results as 224 read-only cells: addresses 1 to 112 in
 * m_DiscoveryCellSubscriptionWBV2 and 129 to 240 in m_DiscoveryCellSubscriptionWBV2Plus, laid out
 * as two grids of 8 rows by 14 columns. SetDiscoveryCellFound colours the cell for an address by
 * its correlation, scaled against the span of the two NumericUpDown limits. It also records the
 * value in the cell's tooltip so that a weaker later report does not overwrite it. Each report
 * arms a ten-tick fade, and while bGlobalFadeEnable is set, timer ticks step every cell's colour
 * index down. CreateDiscoveryDisplay must fill both arrays before ClearAllDiscoveryCells or
 * SetDiscoveryCellFound touches the cells.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia;

public partial class CWidebandTwoChannelSubChannels : GroupBox
{
	/// <summary>
	/// Checked on every timer tick; when it is false, fading pauses, but reports still re-arm the
	/// countdown.
	/// </summary>
	public bool bGlobalFadeEnable;

	private int m_Left;

	private int m_Top;

	private int m_Width;

	private int m_Height;

	private GroupBox m_Settings;

	private Button m_SettingsDone;

	private Button m_DisplayColor;

	private NumericUpDown m_MaxXCValue;

	private NumericUpDown m_MinXCValue;

	private CChannelBox[] m_DiscoveryCellSubscriptionWBV2;

	private CChannelBox[] m_DiscoveryCellSubscriptionWBV2Plus;

	private Timer m_Timer;

	private ToolTip toolTip1;

	private readonly CColorMapCALROTIA m_ColorMapCALROTIA;

	/// <summary>
	/// Passed as the type argument to every CColorMapCALROTIA.GetColor call here.
	/// </summary>
	private int m_nColorMapType;

	private bool bFadeOn;

	/// <summary>
	/// Set to 10 by each report and counted down by FadeCells, which stops fading at 0; all cells
	/// keep fading for ten ticks after the most recent report for any cell.
	/// </summary>
	private int nFadeCount;

	public void ClearAllDiscoveryCells()
	{
		// Dark grey marks cleared cells, unlike the grey used at creation; emptying the tooltip
		// also drops the stored correlation, so the next report for a cell is applied.
		for (int i = 0; i < 112; i++)
		{
			m_DiscoveryCellSubscriptionWBV2[i].BackColor = Color.DarkGray;
			toolTip1.SetToolTip(m_DiscoveryCellSubscriptionWBV2[i], "");
			m_DiscoveryCellSubscriptionWBV2Plus[i].BackColor = Color.DarkGray;
			toolTip1.SetToolTip(m_DiscoveryCellSubscriptionWBV2Plus[i], "");
		}
	}

	public void SetDiscoveryCellFound(int nAddress, double nCorr, EChannelType eType)
	{
		int nIndex = 1;
		string strMessage = "";
		Color color = default(Color);
		bFadeOn = true;
		nFadeCount = 10;
		// A non-positive correlation keeps nIndex at 1, colours the cell as index 10 and adds no
		// tooltip text.
		if (nCorr > 0.0)
		{
			// Scales nCorr by the min/max span to a 0..100 colour index; for example, with a span
			// of 0.5, a correlation of 0.25 gives 50. If the two values are equal, the span is
			// zero and the index is set to the top of the 0..100 range.
			double span = Convert.ToDouble(m_MaxXCValue.Value) - Convert.ToDouble(m_MinXCValue.Value);
			nIndex = (span != 0.0) ? (int)(nCorr * 100.0 / span) : 100;
			color = m_ColorMapCALROTIA.GetColor(nIndex, 100, m_nColorMapType);
			strMessage += $"Correlation level = {nCorr}";
		}
		else
		{
			color = m_ColorMapCALROTIA.GetColor(10, 100, m_nColorMapType);
		}
		// Address n maps to slot n - 1 in the first array or slot n - 129 in the second; addresses
		// outside 1 to 112 and 129 to 240 match no cell and change nothing.
		for (int i = 0; i < 112; i++)
		{
			if (i + 1 == nAddress)
			{
				bool bSet = true;
				string strText = toolTip1.GetToolTip(m_DiscoveryCellSubscriptionWBV2[i]);
				// The text after the 19-character marker and its following space (hence + 20) is
				// the number that strMessage wrote. A stored correlation above nCorr blocks the
				// recolour, keeping the strongest report. An empty tooltip has no marker, so the
				// cell is set.
				int nMarker = strText.IndexOf("Correlation level =");
				if (nMarker >= 0)
				{
					strText = strText.Substring(nMarker + 20);
					if (Convert.ToDouble(strText) > nCorr)
					{
						bSet = false;
					}
				}
				// colormapindex only rises here, even when the colour is left unchanged, which
				// gives the fade its starting point.
				if (nIndex > m_DiscoveryCellSubscriptionWBV2[i].colormapindex)
				{
					m_DiscoveryCellSubscriptionWBV2[i].colormapindex = nIndex;
				}
				if (bSet)
				{
					m_DiscoveryCellSubscriptionWBV2[i].BackColor = color;
					if (nCorr > 0.0)
					{
						toolTip1.SetToolTip(m_DiscoveryCellSubscriptionWBV2[i], strMessage.ToString());
					}
				}
				// Each address matches at most one cell, so the search stops there.
				break;
			}
			if (i + 129 == nAddress)
			{
				bool bSet = true;
				string strText = toolTip1.GetToolTip(m_DiscoveryCellSubscriptionWBV2Plus[i]);
				int nMarker = strText.IndexOf("Correlation level =");
				if (nMarker >= 0)
				{
					strText = strText.Substring(nMarker + 20);
					if (Convert.ToDouble(strText) > nCorr)
					{
						bSet = false;
					}
				}
				if (nIndex > m_DiscoveryCellSubscriptionWBV2Plus[i].colormapindex)
				{
					m_DiscoveryCellSubscriptionWBV2Plus[i].colormapindex = nIndex;
				}
				if (bSet)
				{
					m_DiscoveryCellSubscriptionWBV2Plus[i].BackColor = color;
					if (nCorr > 0.0)
					{
						toolTip1.SetToolTip(m_DiscoveryCellSubscriptionWBV2Plus[i], strMessage.ToString());
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Assumes both arrays already have 112 slots; the labels run from N1 to N112 and from N129 to
	/// N240.
	/// </summary>
	public void CreateDiscoveryDisplay()
	{
		for (int i = 0; i < 112; i++)
		{
			m_DiscoveryCellSubscriptionWBV2[i] = new CChannelBox();
			m_DiscoveryCellSubscriptionWBV2[i].Name = "m_DiscoveryCellInterrogations";
			m_DiscoveryCellSubscriptionWBV2[i].TabIndex = 0;
			m_DiscoveryCellSubscriptionWBV2[i].AutoSize = false;
			int nCellAddress = i + 1;
			m_DiscoveryCellSubscriptionWBV2[i].Text = "N" + nCellAddress;
			m_DiscoveryCellSubscriptionWBV2[i].BackColor = Color.Gray;
			m_DiscoveryCellSubscriptionWBV2[i].ForeColor = Color.White;
			m_DiscoveryCellSubscriptionWBV2[i].ReadOnly = true;
			Controls.Add(m_DiscoveryCellSubscriptionWBV2[i]);
		}
		for (int j = 0; j < 112; j++)
		{
			m_DiscoveryCellSubscriptionWBV2Plus[j] = new CChannelBox();
			m_DiscoveryCellSubscriptionWBV2Plus[j].Name = "m_DiscoveryCellSubscriptionWBV2Plus";
			m_DiscoveryCellSubscriptionWBV2Plus[j].TabIndex = 0;
			m_DiscoveryCellSubscriptionWBV2Plus[j].AutoSize = false;
			int nCellAddress = j + 129;
			m_DiscoveryCellSubscriptionWBV2Plus[j].Text = "N" + nCellAddress;
			m_DiscoveryCellSubscriptionWBV2Plus[j].BackColor = Color.Gray;
			m_DiscoveryCellSubscriptionWBV2Plus[j].ForeColor = Color.White;
			m_DiscoveryCellSubscriptionWBV2Plus[j].ReadOnly = true;
			Controls.Add(m_DiscoveryCellSubscriptionWBV2Plus[j]);
		}
		ReSizeDiscoveryCells();
	}

	private void ResizePanel(object sender, EventArgs e)
	{
		ReSizeDiscoveryCells();
	}

	private void ReSizeDiscoveryCells()
	{
		// Slot 1 being filled shows that CreateDiscoveryDisplay has run; until then, resize events
		// do nothing.
		if (m_DiscoveryCellSubscriptionWBV2[1] == null)
		{
			return;
		}
		// The height is split into 19 box rows: the first block uses rows 1 to 8 and the second
		// rows 10 to 17, from the (rown + 1) and (rown + 10) offsets. The width is split into 28
		// box widths because the 14 columns are placed two box widths apart.
		int boxheight = (base.Height - 20) / 19;
		int boxwidth = (base.Width - 20) / 28;
		Font font;
		// The font size follows the box height; for example, a 400-pixel-high group gives (400 -
		// 20) / 19 = 20, which selects 7 point.
		if (boxheight < 20)
		{
			font = new Font("Arial", 6f);
		}
		else if (boxheight < 30)
		{
			font = new Font("Arial", 7f);
		}
		else
		{
			font = new Font("Arial", 8f);
		}
		int rown = 0;
		int indx = 0;
		int colpitch = boxwidth * 2;
		int xoffset = 25;
		do
		{
			m_DiscoveryCellSubscriptionWBV2[indx].Location = new Point(xoffset, (rown + 1) * boxheight + 25);
			m_DiscoveryCellSubscriptionWBV2[indx].Size = new Size(boxwidth - 1, boxheight - 2);
			m_DiscoveryCellSubscriptionWBV2[indx].Font = font;
			m_DiscoveryCellSubscriptionWBV2Plus[indx].Location = new Point(xoffset, (rown + 10) * boxheight + 25);
			m_DiscoveryCellSubscriptionWBV2Plus[indx].Size = new Size(boxwidth - 1, boxheight - 2);
			m_DiscoveryCellSubscriptionWBV2Plus[indx].Font = font;
			rown++;
			// Every 8 cells the column moves right by colpitch, so the 112 cells fill 14 columns.
			if (rown == 8)
			{
				rown = 0;
				xoffset = colpitch + xoffset;
			}
			indx++;
		}
		while (indx < 112);
	}

	/// <summary>
	/// Steps an index toward a floor of 1: above 30 it drops by 2, from 6 to 30 it drops by 1, and
	/// at 5 or below it becomes 1. For example, ten steps from 100 leave 80.
	/// </summary>
	private int PerformFade(int currentindex)
	{
		if (currentindex > 50)
		{
			return currentindex - 2;
		}
		if (currentindex > 30)
		{
			return currentindex - 2;
		}
		if (currentindex > 5)
		{
			return currentindex - 1;
		}
		return 1;
	}

	/// <summary>
	/// Runs only while a report has armed the countdown; each call lowers the countdown once and
	/// recolours every created cell from its faded index.
	/// </summary>
	private void FadeCells()
	{
		if (bFadeOn)
		{
			nFadeCount--;
			if (nFadeCount == 0)
			{
				bFadeOn = false;
			}
			for (int indx = 0; indx < 112; indx++)
			{
				// The null checks let the timer tick before CreateDiscoveryDisplay without error.
				if (m_DiscoveryCellSubscriptionWBV2[indx] != null)
				{
					int cindx = PerformFade(m_DiscoveryCellSubscriptionWBV2[indx].colormapindex);
					if (cindx >= 0)
					{
						m_DiscoveryCellSubscriptionWBV2[indx].BackColor = m_ColorMapCALROTIA.GetColor(cindx, 100, m_nColorMapType);
						m_DiscoveryCellSubscriptionWBV2[indx].colormapindex = cindx;
					}
				}
				if (m_DiscoveryCellSubscriptionWBV2Plus[indx] != null)
				{
					int cindx = PerformFade(m_DiscoveryCellSubscriptionWBV2Plus[indx].colormapindex);
					if (cindx >= 0)
					{
						m_DiscoveryCellSubscriptionWBV2Plus[indx].BackColor = m_ColorMapCALROTIA.GetColor(cindx, 100, m_nColorMapType);
						m_DiscoveryCellSubscriptionWBV2Plus[indx].colormapindex = cindx;
					}
				}
			}
		}
	}

	private void m_DoubleClick(object sender, EventArgs e)
	{
		m_Settings.Visible = true;
	}

	private void m_SettingsClick(object sender, EventArgs e)
	{
		m_Settings.Visible = false;
	}

	private void m_TimerTick(object sender, EventArgs e)
	{
		if (bGlobalFadeEnable)
		{
			FadeCells();
		}
	}

	protected override void Dispose(bool disposing)
	{
		// On the disposing path, the colour map is disposed in finally after the base GroupBox;
		// the other path leaves it alone.
		if (disposing)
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
		else
		{
			base.Dispose(false);
		}
	}
}
