using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Line graph of one trace: the data against its index, scaled to the data's own range (auto
/// mode) or to a fixed range set by SetMinMax, with the axis units written in the corners.
/// </summary>
public class CGraph : UserControl
{
    private string m_szXUnits;
    private string m_szYUnits;
    private double[] m_Data = new double[0];
    private bool m_bAutoMode = true;
    private bool m_bShowUnits = true;
    private double m_Min = -1.0;
    private double m_Max = 1.0;

    public CGraph(string szXUnits, string szYUnits, int left, int top, int width, int height)
    {
        m_szXUnits = szXUnits;
        m_szYUnits = szYUnits;
        Location = new Point(left, top);
        Size = new Size(width, height);
        BackColor = Color.Black;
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

    public void SetData(double[] data)
    {
        m_Data = data == null ? new double[0] : (double[])data.Clone();
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        double min = m_Min, max = m_Max;
        if (m_bAutoMode && m_Data.Length > 0)
        {
            min = double.MaxValue;
            max = double.MinValue;
            foreach (double d in m_Data)
            {
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }
        if (max <= min)
            max = min + 1.0;

        if (m_Data.Length > 1)
        {
            PointF[] points = new PointF[m_Data.Length];
            for (int i = 0; i < m_Data.Length; i++)
                points[i] = new PointF((float)(i * (Width - 1.0) / (m_Data.Length - 1)), (float)((max - m_Data[i]) * (Height - 1.0) / (max - min)));
            e.Graphics.DrawLines(Pens.LightGreen, points);
        }
        if (m_bShowUnits)
        {
            e.Graphics.DrawString(m_szYUnits, Font, Brushes.White, 2, 2);
            e.Graphics.DrawString(m_szXUnits, Font, Brushes.White, Width - 60, Height - 16);
        }
    }
}
