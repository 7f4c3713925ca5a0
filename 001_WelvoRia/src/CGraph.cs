using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UnderwaterSound_REMUS_Control;

/// <summary>
/// Line graph of one or more traces, each in its own colour (CGraphTrace), against their index or
/// against given x values. The y range is the data's own (auto mode) or the one set by SetMinMax;
/// the ends of both axes are written with SetUnitDecimalPlaces decimals, the units in the corners.
/// In clear mode (the default) each SetData replaces the traces shown; otherwise it adds to them.
/// </summary>
public class CGraph : UserControl
{
    private string m_szXUnits;
    private string m_szYUnits;
    private List<CGraphTrace> m_Traces = new List<CGraphTrace>();
    private List<double[]> m_XData = new List<double[]>();
    private List<bool> m_Pairs = new List<bool>();
    private bool m_bAutoMode = true;
    private bool m_bClearMode = true;
    private bool m_bPointsVisible;
    private bool m_bShowUnits = true;
    private int m_nDecimalPlaces = 1;
    private double m_Min = -1.0;
    private double m_Max = 1.0;

    public CGraph(string szXUnits, string szYUnits, int left, int top, int width, int height)
    {
        m_szXUnits = szXUnits;
        m_szYUnits = szYUnits;
        Location = new Point(left, top);
        Size = new Size(width, height);
        BackColor = Color.White;
        DoubleBuffered = true;
    }

    public void ShowUnits(bool bShow)
    {
        m_bShowUnits = bShow;
        Invalidate();
    }

    public void SetMinMax(int min, int max)
    {
        m_Min = min;
        m_Max = max;
        Invalidate();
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

    public void SetPointsVisable(bool bVisible)
    {
        m_bPointsVisible = bVisible;
        Invalidate();
    }

    public void SetUnitDecimalPlaces(int nPlaces)
    {
        m_nDecimalPlaces = nPlaces;
        Invalidate();
    }

    /// <summary>Colour that trace number n is drawn in.</summary>
    public Color GetTraceColour(int nTraceNumber)
    {
        return new CGraphTrace(nTraceNumber).m_TraceColour;
    }

    private void AddTrace(double[] y, double[] x, int n, bool bPairs)
    {
        if (y == null)
            return;
        n = Math.Min(n, y.Length);
        if (x != null)
            n = Math.Min(n, x.Length);
        CGraphTrace trace = new CGraphTrace(m_Traces.Count);
        trace.m_pData = new double[n];
        Array.Copy(y, trace.m_pData, n);
        double[] pX = null;
        if (x != null)
        {
            pX = new double[n];
            Array.Copy(x, pX, n);
        }
        m_Traces.Add(trace);
        m_XData.Add(pX);
        m_Pairs.Add(bPairs);
    }

    private void StartData()
    {
        if (m_bClearMode)
        {
            m_Traces.Clear();
            m_XData.Clear();
            m_Pairs.Clear();
        }
    }

    public void SetData(double[] data)
    {
        StartData();
        AddTrace(data, null, data == null ? 0 : data.Length, false);
        Invalidate();
    }

    /// <summary>Two traces against their index.</summary>
    public void SetData(double[] data1, double[] data2)
    {
        StartData();
        AddTrace(data1, null, data1 == null ? 0 : data1.Length, false);
        AddTrace(data2, null, data2 == null ? 0 : data2.Length, false);
        Invalidate();
    }

    /// <summary>Three traces against their index.</summary>
    public void SetData(double[] data1, double[] data2, double[] data3)
    {
        StartData();
        AddTrace(data1, null, data1 == null ? 0 : data1.Length, false);
        AddTrace(data2, null, data2 == null ? 0 : data2.Length, false);
        AddTrace(data3, null, data3 == null ? 0 : data3.Length, false);
        Invalidate();
    }

    /// <summary>
    /// The first n points of y against x. With bPairs, samples come in pairs (2i, 2i+1) that are
    /// each drawn as a stroke of their own, not joined to the next pair.
    /// </summary>
    public void SetData(double[] y, double[] x, int n, bool bPairs)
    {
        StartData();
        AddTrace(y, x, n, bPairs);
        Invalidate();
    }

    /// <summary>
    /// nTraces traces data[trace, i], the first n points of each against x; the y range is the
    /// data's own with bAuto, else min..max.
    /// </summary>
    public void SetData(double[,] data, double[] x, int n, int nTraces, bool bAuto, double max, double min)
    {
        StartData();
        for (int t = 0; t < nTraces && t < data.GetLength(0); t++)
        {
            double[] y = new double[Math.Min(n, data.GetLength(1))];
            for (int i = 0; i < y.Length; i++)
                y[i] = data[t, i];
            AddTrace(y, x, y.Length, false);
        }
        m_bAutoMode = bAuto;
        m_Max = max;
        m_Min = min;
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        double min = m_Min, max = m_Max;
        double xMin = double.MaxValue, xMax = double.MinValue;
        double yMin = double.MaxValue, yMax = double.MinValue;
        for (int t = 0; t < m_Traces.Count; t++)
        {
            double[] y = m_Traces[t].m_pData;
            for (int i = 0; i < y.Length; i++)
            {
                double x = m_XData[t] == null ? i : m_XData[t][i];
                xMin = Math.Min(xMin, x);
                xMax = Math.Max(xMax, x);
                yMin = Math.Min(yMin, y[i]);
                yMax = Math.Max(yMax, y[i]);
            }
        }
        if (xMax < xMin)
        {
            xMin = 0.0;
            xMax = 1.0;
        }
        if (m_bAutoMode && yMax >= yMin)
        {
            min = yMin;
            max = yMax;
        }
        if (max <= min)
            max = min + 1.0;
        if (xMax <= xMin)
            xMax = xMin + 1.0;

        for (int t = 0; t < m_Traces.Count; t++)
        {
            double[] y = m_Traces[t].m_pData;
            PointF[] points = new PointF[y.Length];
            for (int i = 0; i < y.Length; i++)
            {
                double x = m_XData[t] == null ? i : m_XData[t][i];
                points[i] = new PointF((float)((x - xMin) * (Width - 1.0) / (xMax - xMin)), (float)((max - y[i]) * (Height - 1.0) / (max - min)));
            }
            using (Pen pen = new Pen(m_Traces[t].m_TraceColour))
            {
                if (m_Pairs[t])
                {
                    for (int i = 0; i + 1 < points.Length; i += 2)
                        e.Graphics.DrawLine(pen, points[i], points[i + 1]);
                }
                else if (points.Length > 1)
                {
                    e.Graphics.DrawLines(pen, points);
                }
                if (m_bPointsVisible)
                {
                    foreach (PointF p in points)
                        e.Graphics.DrawRectangle(pen, p.X - 1.5f, p.Y - 1.5f, 3f, 3f);
                }
            }
        }
        string szFormat = "F" + m_nDecimalPlaces;
        e.Graphics.DrawString(max.ToString(szFormat), Font, Brushes.Black, 2, 2);
        e.Graphics.DrawString(min.ToString(szFormat), Font, Brushes.Black, 2, Height - 30);
        e.Graphics.DrawString(xMin.ToString(szFormat), Font, Brushes.Black, 2, Height - 16);
        e.Graphics.DrawString(xMax.ToString(szFormat), Font, Brushes.Black, Width - 60, Height - 30);
        if (m_bShowUnits)
        {
            e.Graphics.DrawString(m_szYUnits, Font, Brushes.Black, 2, 16);
            e.Graphics.DrawString(m_szXUnits, Font, Brushes.Black, Width - 60, Height - 16);
        }
    }
}
