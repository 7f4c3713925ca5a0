/*
 * Holds one graph trace's data series, name, visibility and colour; the constructor picks the
 * colour from the trace's index, so traces numbered 0 to 12 get distinct colours.
 */
using System.Drawing;


namespace UnderwaterSound_REMUS_Control
{
	class CGraphTrace
	{
		public double[] m_pData;

		public Color m_TraceColour;

		public bool bTraceVisible;

		public string szName;

		public Color GetTraceColour(int nTraceNumber)
		{
			// Indexes outside 0 to 12, including negatives, fall back to black.
			switch (nTraceNumber)
			{
			case 0:
				return Color.Blue;
			case 1:
				return Color.Red;
			case 2:
				return Color.Pink;
			case 3:
				return Color.Green;
			case 4:
				return Color.Purple;
			case 5:
				return Color.Turquoise;
			case 6:
				return Color.Brown;
			case 7:
				return Color.LightBlue;
			case 8:
				return Color.LightSalmon;
			case 9:
				return Color.LightGreen;
			case 10:
				return Color.BlueViolet;
			case 11:
				return Color.BurlyWood;
			case 12:
				return Color.Magenta;
			default:
				return Color.Black;
			}
		}


		public CGraphTrace(int nTraceNumber)
		{
			Color color = GetTraceColour(nTraceNumber);
			this.m_TraceColour = color;
			// New traces start visible; m_pData and szName stay null until set.
			this.bTraceVisible = true;
		}
	}
}
