namespace Ixmebex.UIControls
{
    using System;

    /// <summary>
    /// Units of a slider range, in the order of the chart's display units
    /// (0 = feet, 1 = kilometres, 2 = metres, 3 = nautical miles, 4 = miles).
    /// </summary>
    public enum RangeType
    {
        RT_Feet,
        RT_Kilometres,
        RT_Metres,
        RT_NM,
        RT_Miles
    }

    public partial class SliderPadControl
    {
        /// <summary>
        /// Rounds a range up to its first two significant figures, the readable limit shown on
        /// the slider: 65.6 gives 66, 2500 stays 2500, 1.99998 gives 2.
        /// </summary>
        private double GetUpperLimit(double dValue)
        {
            if (dValue <= 0.0)
                return 0.0;

            // Decimal places that keep two significant figures (negative for 100 and above).
            int nDecimals = 1 - (int)Math.Floor(Math.Log10(dValue));
            double dScale = Math.Pow(10.0, Math.Abs(nDecimals));
            double dScaled = nDecimals >= 0 ? dValue * dScale : dValue / dScale;

            // Rounded to 9 places first so that floating noise (20.000000000000004) is not
            // taken up to the next step.
            dScaled = Math.Ceiling(Math.Round(dScaled, 9));
            return nDecimals >= 0 ? dScaled / dScale : dScaled * dScale;
        }
    }
}
