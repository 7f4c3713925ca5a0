/*
 * Holds a colour as hue, saturation and brightness, clamping hue to 0 to 360 and the other two to
 * 0 to 1 both in the constructor and on every property set. Equality compares all three components
 * exactly.
 */
using System;
using System.Security.Permissions;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Ixmebex.UI
{
    public struct HSB
    {
        private double hue;
        private double saturation;
        private double brightness;

        public HSB(double h, double s, double b)
        {
            // Out-of-range input is clamped, not rejected: HSB(400, -0.2, 0.5) stores (360, 0,
            // 0.5).
            hue = h > 360 ? 360 : h < 0 ? 0 : h;
            saturation = s > 1 ? 1 : s < 0 ? 0 : s;
            brightness = b > 1 ? 1 : b < 0 ? 0 : b;
        }

        /// <summary>
        /// The default struct bypasses the constructor, but its zeros already lie inside every
        /// range.
        /// </summary>
        public static readonly HSB Empty = new HSB();

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="item1">Left hand operand.</param>
        /// <param name="item2">Right hand operand.</param>
        /// <returns>True, if operands are equal; False otherwise.</returns>
        public static bool operator ==(HSB item1, HSB item2)
        {
            // Uses exact double comparison, so values that differ only by rounding are unequal,
            // and hue 0 and hue 360 count as different.
            return ((item1.Hue == item2.Hue) &&
                    (item1.Saturation == item2.Saturation) &&
                    (item1.Brightness == item2.Brightness));
        }

        /// <summary>
        /// Inequality operator.
        /// </summary>
        /// <param name="item1">Left hand operand.</param>
        /// <param name="item2">Right hand operand.</param>
        /// <returns>True, if operands are not equal; False otherwise.</returns>
        public static bool operator !=(HSB item1, HSB item2)
        {
            return ((item1.Hue != item2.Hue) ||
                    (item1.Saturation != item2.Saturation) ||
                    (item1.Brightness != item2.Brightness));
        }

        [Description("Hue component")]
        public double Hue
        {
            get { return hue; }
            set { hue = (value > 360) ? 360 : ((value < 0) ? 0 : (double)value); }
        }

        [Description("Saturation component")]
        public double Saturation
        {
            get { return saturation; }
            set { saturation = (value > 1) ? 1 : ((value < 0) ? 0 : (double)value); }
        }

        [Description("Brightness component")]
        public double Brightness
        {
            get { return brightness; }
            set { brightness = (value > 1) ? 1 : ((value < 0) ? 0 : (double)value); }
        }

        public override bool Equals(Object obj)
        {
            // The type check makes any non-HSB object return false rather than throw on the cast.
            if (obj == null || GetType() != obj.GetType())
                return false;

            return (this == (HSB)obj);
        }

        public override int GetHashCode()
        {
            // Equal values always hash alike, but matching hashes cancel under XOR: hue 0.5 with
            // saturation 0.5 leaves only the brightness hash.
            return Hue.GetHashCode() ^ Saturation.GetHashCode() ^ Brightness.GetHashCode();
        }
    }
}
