/*
 * Draws a scrolling waterfall display. Each SetData call writes one slice of values into the ring
 * buffer m_Data, advances m_DrawSliceIndex (wrapping to 0 after m_numslices slices) and can then
 * repaint. The paint handler calls DrawGraph, which draws the stored slices from left to right,
 * oldest first. Each slice becomes a column of 1-pixel horizontal bars whose gradient colours come
 * from CColorMapCALROTIA, with m_maxvalue as full scale. The double overload scales its input by a
 * caller-given maximum, while the integer overload stores values as given. Double-clicking shows a
 * settings box, and its Done button hides it again.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public class CWaterfallGraph : PictureBox
{
	private GroupBox m_GraphSettings;

	private Button m_SettingsDone;

	/// <summary>
	/// Becomes true the first time the write index wraps and then stays true, telling DrawGraph
	/// that every slice in the buffer holds data.
	/// </summary>
	private bool b_endslice;

	private CColorMapCALROTIA cColorMapCALROTIA;

	private int m_numslices;

	private int m_originalslices;

	private int m_maxvalue;

	/// <summary>
	/// Ring index of the newest slice; -1 means nothing has been written yet, and DrawGraph then
	/// draws nothing.
	/// </summary>
	private int m_DrawSliceIndex;

	private int m_numPoints;

	/// <summary>
	/// Indexed [slice, point]; each slice is one column of the display.
	/// </summary>
	private int[,] m_Data;

	public CWaterfallGraph(int left, int top, int width, int height, int numslices, int numpoints, int maxvalue)
	{
		m_DrawSliceIndex = -1;
		m_numPoints = numpoints;
		m_maxvalue = maxvalue;
		b_endslice = false;
		// Caps the count at 256 slices; numslices is also used as a divisor just below, so it must
		// be positive.
		if (numslices > 256)
		{
			numslices = 256;
		}
		// Rounds the width down to a whole multiple of the slice count so every column has the
		// same pixel width; for example, 600 wide with 80 slices gives 7 * 80 = 560.
		width = width / numslices * numslices;
		m_numslices = numslices;
		m_originalslices = numslices;
		m_Data = new int[numslices, numpoints];
		Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		BackColor = Color.Black;
		BorderStyle = BorderStyle.FixedSingle;
		Location = new Point(left, top);
		Name = "Graph";
		Size = new Size(width, height);
		base.Paint += Graph_PaintHandler;
		m_GraphSettings = new GroupBox();
		m_SettingsDone = new Button();
		m_SettingsDone.Size = new Size(100, 20);
		m_SettingsDone.Text = "Done";
		m_SettingsDone.Location = new Point(2, 80);
		m_GraphSettings.Controls.Add(m_SettingsDone);
		m_GraphSettings.Location = new Point(20, 20);
		m_GraphSettings.Size = new Size(200, 120);
		m_GraphSettings.Text = "Settings";
		Controls.Add(m_GraphSettings);
		m_GraphSettings.Visible = false;
		base.DoubleClick += m_GraphDoubleClick;
		m_SettingsDone.Click += m_SettingsClick;
		cColorMapCALROTIA = new CColorMapCALROTIA();
	}

	public void SetData(double[] pData, double maximum, bool bRefresh)
	{
		int pointCount = pData.Length;
		// An input of a different length reallocates m_Data, which discards all stored slices but
		// keeps the write index.
		if (pointCount != m_numPoints)
		{
			m_numPoints = pointCount;
			m_Data = new int[m_numslices, pointCount];
		}
		int drawSliceIndex = m_DrawSliceIndex + 1;
		m_DrawSliceIndex = drawSliceIndex;
		if (drawSliceIndex >= m_numslices)
		{
			b_endslice = true;
			m_DrawSliceIndex = 0;
		}
		for (int k = 0; k < m_numPoints; k++)
		{
			// Example: pData[k] = 0.5, maximum = 1.0 and m_maxvalue = 65535 give 32767 after
			// truncation.
			m_Data[m_DrawSliceIndex, k] = (int)(pData[k] / maximum * m_maxvalue);
		}
		// With false, the slice is stored but nothing is repainted until the control next paints.
		if (bRefresh)
		{
			Invalidate();
			Refresh();
		}
	}

	public void SetData(int[] pData)
	{
		int numPoints = m_numPoints;
		// An array of the wrong length is ignored without error; unlike the other overload, this
		// one never resizes the buffer and always repaints.
		if (pData.Length != numPoints)
		{
			return;
		}
		int drawSliceIndex = m_DrawSliceIndex + 1;
		m_DrawSliceIndex = drawSliceIndex;
		if (drawSliceIndex >= m_numslices)
		{
			b_endslice = true;
			m_DrawSliceIndex = 0;
		}
		for (int i = 0; i < numPoints; i++)
		{
			m_Data[m_DrawSliceIndex, i] = pData[i];
		}
		Invalidate();
		Refresh();
	}

	public void SetNumberSlices(int slices)
	{
		if (slices != m_numslices)
		{
			// The new width keeps the per-slice pixel width taken from the current slice count.
			// Reallocating m_Data clears the history, but m_DrawSliceIndex and b_endslice keep
			// their old values.
			int width = GetWidth() / m_numslices * slices;
			m_numslices = slices;
			Size = new Size(width, base.Height);
			m_Data = new int[slices, m_numPoints];
		}
	}

	private int GetWidth()
	{
		return base.Width;
	}

	private void DrawGraph(PaintEventArgs e)
	{
		if (m_DrawSliceIndex < 0)
		{
			return;
		}
		int slice = 0;
		int numslices = m_numslices;
		// This is integer division, so any width beyond a whole multiple of numslices is left
		// undrawn on the right.
		int sliceWidth = base.Width / numslices;
		int lastColumn;
		// After a wrap, drawing starts at the oldest slice (the one after the newest) and runs
		// lastColumn + 1 = numslices + 1 columns; before a wrap, it runs from slice 0 to the
		// newest slice, which is m_DrawSliceIndex + 1 columns.
		if (b_endslice)
		{
			lastColumn = numslices;
			slice = m_DrawSliceIndex + 1;
			if (slice >= numslices)
			{
				slice = 0;
			}
		}
		else
		{
			slice = 0;
			lastColumn = m_DrawSliceIndex;
		}
		if (lastColumn < 0)
		{
			return;
		}
		int x = 0;
		int columnsLeft = lastColumn + 1;
		do
		{
			int[] rowValues = null;
			// Array.Resize on a null reference allocates a fresh zeroed array of Height entries
			// for this column.
			Array.Resize(ref rowValues, base.Height);
			for (int i = 0; i < base.Height; i++)
			{
				int point;
				// Picks one data point per pixel row by proportional index; with 80 points and a
				// height of 600, row 300 reads point 40.
				point = (int)((double)m_numPoints / base.Height * i);
				rowValues[i] = m_Data[slice, point];
			}
			int j;
			for (j = 0; j < base.Height - 1; j++)
			{
				// Row j is drawn at y = Height - j, so low point indices sit at the bottom; each
				// bar shades from row j's colour to row j+1's.
				Rectangle rect = new Rectangle(x, base.Height - j, sliceWidth, 1);
				Color color = cColorMapCALROTIA.GetColor(rowValues[j + 1], m_maxvalue, 2);
				Color color2 = cColorMapCALROTIA.GetColor(rowValues[j], m_maxvalue, 2);
				using (LinearGradientBrush brush = new LinearGradientBrush(rect, color2, color, LinearGradientMode.Vertical))
				{
					e.Graphics.FillRectangle(brush, rect);
				}
			}
			// This final bar uses slice * sliceWidth for its x position rather than x, so after
			// wrap-around it can land in a different column from the rest of the slice.
			Rectangle rect2 = new Rectangle(slice * sliceWidth, base.Height - j, sliceWidth, 1);
			Color color3 = cColorMapCALROTIA.GetColor(rowValues[j], m_maxvalue, 2);
			Color color4 = cColorMapCALROTIA.GetColor(rowValues[j], m_maxvalue, 2);
			using (LinearGradientBrush brush2 = new LinearGradientBrush(rect2, color4, color3, LinearGradientMode.Vertical))
			{
				e.Graphics.FillRectangle(brush2, rect2);
			}
			// Wraps the read index so that the columns after the last slot continue from slice 0.
			slice++;
			slice = ((slice >= m_numslices) ? 0 : slice);
			x = sliceWidth + x;
			columnsLeft--;
		}
		while (columnsLeft != 0);
	}

	private void Graph_PaintHandler(object sender, PaintEventArgs e)
	{
		DrawGraph(e);
	}

	private void m_GraphDoubleClick(object sender, EventArgs e)
	{
		// Shows the settings box, which the constructor added hidden, over the graph.
		m_GraphSettings.Visible = true;
		Invalidate();
		Refresh();
	}

	private void m_SettingsClick(object sender, EventArgs e)
	{
		m_GraphSettings.Visible = false;
		Invalidate();
		Refresh();
	}
}
