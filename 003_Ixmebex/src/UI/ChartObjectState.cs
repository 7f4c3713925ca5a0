namespace Ixmebex.UI
{
    using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
    using System.Collections.Generic;

    /// <summary>
    /// One position slot of a chart object (primary, A or B): the current position, a history of
    /// up to MaximumHistory positions (newest first), heading, fill colour and its brush.
    /// </summary>
    internal class ChartObjectState
    {
        private Point3D m_CurrentPosition = null;
        private ColorF m_FillColor = new ColorF(1f, 1f, 1f);
        private SolidColorBrush m_FillBrush = null;

        public int MaximumHistory { get; set; } = 1;
        public List<Point2D> History { get; } = new List<Point2D>();
        public int Length { get { return History.Count; } }
        public HistoryStyle RenderStyle { get; set; }
        public double Heading { get; set; }
        public bool HeadingValid { get; set; }
        public SolidColorBrush FillBrush { get { return m_FillBrush; } }

        /// <summary>Null until a position is set. Setting one also records it in the history.</summary>
        public Point3D CurrentPosition
        {
            get { return m_CurrentPosition; }
            set
            {
                m_CurrentPosition = value;
                if (value != null)
                {
                    History.Insert(0, new Point2D(value.X, value.Y));
                    while (History.Count > MaximumHistory)
                        History.RemoveAt(History.Count - 1);
                }
            }
        }

        public Point2D CurrentPosition2D
        {
            get { return m_CurrentPosition == null ? null : new Point2D(m_CurrentPosition.X, m_CurrentPosition.Y); }
        }

        public ColorF FillColor
        {
            get { return m_FillColor; }
            set
            {
                m_FillColor = value;
                if (m_FillBrush != null)
                    m_FillBrush.Color = value;
            }
        }

        public void SetPositionMetres_WithoutHistoryUpdate(Point3D posMetres)
        {
            m_CurrentPosition = posMetres;
        }

        /// <summary>Forgets the position and its history.</summary>
        public void Clear()
        {
            m_CurrentPosition = null;
            History.Clear();
        }

        /// <summary>Keeps only the current position in the history.</summary>
        public void ResetPositionHistory()
        {
            History.Clear();
            if (m_CurrentPosition != null)
                History.Add(new Point2D(m_CurrentPosition.X, m_CurrentPosition.Y));
        }

        public void CreateResources(RenderTarget renderTarget)
        {
            DestroyResources();
            m_FillBrush = renderTarget.CreateSolidColorBrush(m_FillColor);
        }

        public void DestroyResources()
        {
            if (m_FillBrush != null)
            {
                m_FillBrush.Dispose();
                m_FillBrush = null;
            }
        }

        public void SetBrightness(double amountBrighter)
        {
            if (m_FillBrush != null)
                Utilities.SetBrushBrightness(m_FillColor, ref m_FillBrush, amountBrighter);
        }
    }
}
