using System.Drawing;

namespace WelvoRia
{
    class CGraphXYTrace
    {
        public double[] m_pXData;

        public double[] m_pYData;

        public Color m_TraceColour;
        
        public bool bTraceVisible;

        /// <summary>
        /// Name for the trace
        /// </summary>
        public string szName;


        /// <summary>
        /// Generate the colour of the trace for corrosponding trace number
        /// Enough colours to draw many traces on one graph
        /// </summary>
        /// <param name="nTraceNumber">nTraceNumber</param>
        /// <returns>Color</returns>
        public Color GetTraceColour(int nTraceNumber)
        {
            // Trace numbers 0 to 9 get distinct colours; every other number, including negatives,
            // is drawn black.
            switch (nTraceNumber)
            {
                case 0: return Color.Blue;
                case 1: return Color.Red;
                case 2: return Color.Pink;
                case 3: return Color.Green;
                case 4: return Color.Purple;
                case 5: return Color.Turquoise;
                case 6: return Color.Brown;
                case 7: return Color.LightBlue;
                case 8: return Color.LightSalmon;
                case 9: return Color.LightGreen;
                default: return Color.Black;
            }
        }


        /// <summary>
        /// Construct the trace object
        /// </summary>
        public CGraphXYTrace(int nTraceNumber)
        {
            Color traceColour = GetTraceColour(nTraceNumber);
            m_TraceColour = traceColour;
            bTraceVisible = true; 
        }
    }  
}
