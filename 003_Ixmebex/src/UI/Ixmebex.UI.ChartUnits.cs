/*
 * Converts distances between internal metres and a display unit, and supplies the suffix printed
 * after a displayed value; each conversion multiplies or divides by one fixed factor.
 */
using System;

namespace Ixmebex.UI
{
    public static class ChartUnits
    {
        /// <summary>
        /// The US survey foot is 1200/3937 m, so this is 3937/1200 feet per metre.
        /// </summary>
        static double USSurveyFeetPerMetre = 3.2808333333333333;
        /// <summary>
        /// The international foot is exactly 0.3048 m, so this is 1/0.3048 feet per metre.
        /// </summary>
        static double InternationalFeetPerMetre = 3.280839895013123;

        /// <summary>
        /// Both foot units return "ft", so the suffix alone does not tell them apart; a unit with
        /// no case returns an empty string.
        /// </summary>
        public static string GetSpecificDisplayUnitAsString(Unit unitValue)
        {
            string strResult = String.Empty;
            switch (unitValue)
            {
                case Unit.DistanceMetres:
                    strResult = "m";
                    break;
                case Unit.DistanceUSSurveyFeet:
                    strResult = "ft";
                    break;
                case Unit.DistanceMilliMetres:
                    strResult = "mm";
                    break;
                case Unit.DistanceInternationalFeet:
                    strResult = "ft";
                    break;
            }
            return strResult;
        }

		/// <summary>
		/// Example: 2 m is 6.5617 in international feet and 2000 in millimetres; a unit with no
		/// branch, metres included, returns the input unchanged.
		/// </summary>
		public static double ConvertInternalToDisplayValue(Unit unit, double internalNumber)
		{
			double result = internalNumber;
			if (unit == Unit.DistanceUSSurveyFeet)
			{
				result = USSurveyFeetPerMetre * internalNumber;
			}
			else if (unit == Unit.DistanceMilliMetres)
			{
				result = 1000.0 * internalNumber;
			}
			else if (unit == Unit.DistanceInternationalFeet)
			{
				result = InternationalFeetPerMetre * internalNumber;
			}
			return result;
		}

		/// <summary>
		/// Inverse of ConvertInternalToDisplayValue with the same factors, e.g. 500 mm gives 0.5 m.
		/// </summary>
		public static double ConvertDisplayToInternalValue(Unit unit, double displayValue)
		{
			double result = displayValue;
			if (unit == Unit.DistanceUSSurveyFeet)
			{
				result = displayValue / USSurveyFeetPerMetre;
			}
			else if (unit == Unit.DistanceMilliMetres)
			{
				result = displayValue / 1000.0;
			}
			else if (unit == Unit.DistanceInternationalFeet)
			{
				result = displayValue / InternationalFeetPerMetre;
			}
			return result;
		}

	}
}
