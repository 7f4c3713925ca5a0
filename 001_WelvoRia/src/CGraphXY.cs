/*
 * Draws XY line graphs: SetData copies an x and a y array into a new trace and repaints, and
 * OnPaint scales each visible trace into the control and writes the range ends. In auto mode every
 * paint recomputes m_Range from all stored points; otherwise the range kept from the last auto
 * paint is used, so points outside it fall off the control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WelvoRia;

/// <summary>
/// XY graph: each trace (CGraphXYTrace) is its y values against its x values, joined in order,
/// in the trace's colour. Axis ranges are the data's own (auto mode) or the last ones used when
/// auto mode was turned off. In clear mode (the default) each SetData replaces the traces shown;
/// otherwise it adds one.
/// </summary>
public class CGraphXY : UserControl
{
    private string m_szXUnits;
    private string m_szYUnits;
    private List<CGraphXYTrace> m_Traces = new List<CGraphXYTrace>();
    private bool m_bAutoMode = true;
    private bool m_bClearMode = true;
    private int m_nDecimalPlaces = 1;
    /// <summary>
    /// Range shown: X and Y are the smallest x and y, Width and Height the spans, so Bottom is the
    /// largest y.
    /// </summary>
    private RectangleF m_Range = new RectangleF(0f, 0f, 1f, 1f);

    public CGraphXY(string szXUnits, string szYUnits, int left, int top, int width, int height)
    {
        m_szXUnits = szXUnits;
        m_szYUnits = szYUnits;
        Location = new Point(left, top);
        Size = new Size(width, height);
        BackColor = Color.White;
        DoubleBuffered = true;
    }

    public void SetAutoMode(bool bAuto)
    {
        m_bAutoMode = bAuto;
        Invalidate();
    }

    public void SetClearMode(bool bClear)
    {
        m_bClearMode = bClear;
    }

    public void SetUnitDecimalPlaces(int nPlaces)
    {
        m_nDecimalPlaces = nPlaces;
        Invalidate();
    }

    public void SetData(double[] x, double[] y)
    {
        if (m_bClearMode)
            m_Traces.Clear();
        CGraphXYTrace trace = new CGraphXYTrace(m_Traces.Count);
        // Unequal arrays are cut to the shorter: 5 x values and 3 y values give a 3-point trace.
        int n = Math.Min(x.Length, y.Length);
        trace.m_pXData = new double[n];
        trace.m_pYData = new double[n];
        Array.Copy(x, trace.m_pXData, n);
        Array.Copy(y, trace.m_pYData, n);
        m_Traces.Add(trace);
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        if (m_bAutoMode)
        {
            double xMin = double.MaxValue, xMax = double.MinValue, yMin = double.MaxValue, yMax = double.MinValue;
            foreach (CGraphXYTrace trace in m_Traces)
            {
                for (int i = 0; i < trace.m_pXData.Length; i++)
                {
                    xMin = Math.Min(xMin, trace.m_pXData[i]);
                    xMax = Math.Max(xMax, trace.m_pXData[i]);
                    yMin = Math.Min(yMin, trace.m_pYData[i]);
                    yMax = Math.Max(yMax, trace.m_pYData[i]);
                }
            }
            // Hidden traces count toward the range too. With no points the min/max stay inverted
            // and the old range is kept; spans are floored at 1e-9 so a flat trace does not divide
            // by zero.
            if (xMax >= xMin)
                m_Range = new RectangleF((float)xMin, (float)yMin, (float)Math.Max(xMax - xMin, 1e-9), (float)Math.Max(yMax - yMin, 1e-9));
        }
        foreach (CGraphXYTrace trace in m_Traces)
        {
            // Traces with fewer than two points are skipped, since DrawLines needs at least two.
            if (!trace.bTraceVisible || trace.m_pXData.Length < 2)
                continue;
            PointF[] points = new PointF[trace.m_pXData.Length];
            // y is flipped so the largest y lands on row 0. Example: an x range of 0..10 on a
            // 101-pixel-wide control puts x=5 at pixel 50.
            for (int i = 0; i < points.Length; i++)
                points[i] = new PointF((float)((trace.m_pXData[i] - m_Range.X) * (Width - 1.0) / m_Range.Width), (float)((m_Range.Bottom - trace.m_pYData[i]) * (Height - 1.0) / m_Range.Height));
            using (Pen pen = new Pen(trace.m_TraceColour))
                e.Graphics.DrawLines(pen, points);
        }
        string szFormat = "F" + m_nDecimalPlaces;
        // Bottom is the largest y, so it goes at the top left and Top near the bottom.
        e.Graphics.DrawString(m_Range.Bottom.ToString(szFormat) + " " + m_szYUnits, Font, Brushes.Black, 2, 2);
        e.Graphics.DrawString(m_Range.Top.ToString(szFormat), Font, Brushes.Black, 2, Height - 30);
        e.Graphics.DrawString(m_Range.Left.ToString(szFormat), Font, Brushes.Black, 2, Height - 16);
        e.Graphics.DrawString(m_Range.Right.ToString(szFormat) + " " + m_szXUnits, Font, Brushes.Black, Width - 80, Height - 16);
    }
}
