using System;
using System.ComponentModel;

namespace Ixmebex.UI
{
    /// <summary>
    /// Encapsulates Hue, Saturation and Luminance color-space components. 
    /// </summary>
    public struct HSL
    {
        #region Empty Field

        // Exposed static Field to return Empty HSL structure

        public static readonly HSL Empty;

        #endregion

        #region Private Members

        private double hue;
        private double saturation;
        private double luminance;

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the hash code of the object.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // This XORs the three component hashes. Equal structs under == compare the same three
            // values, so they always produce equal hashes.
            return Hue.GetHashCode() ^ Saturation.GetHashCode() ^ Luminance.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">C# Object to compare with the current object.</param>
        /// <returns>True if the specified object is equal to the current object otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // The type check guarantees the cast below cannot throw for a non-HSL object.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return (this == (HSL)obj);
        }

        #endregion

        #region Operators

        /// <summary>
        /// Tests whether two C# HSL structures have the same values.
        /// </summary>
        /// <param name="item1">The first HSL structure to compare.</param>
        /// <param name="item2">The second HSL structure to compare.</param>
        /// <returns>True if Hue,Saturation and Luminance of left is the same as the Hue,Saturation and Luminance of Right</returns>
        public static bool operator ==(HSL item1, HSL item2)
        {
            // Exact double comparison, so values that differ only by rounding are unequal.
            return item1.Hue == item2.Hue && item1.Saturation == item2.Saturation && item1.Luminance == item2.Luminance;
        }

        /// <summary>
        /// Tests whether two C# HSL structures have different values.
        /// </summary>
        /// <param name="item1">The first HSL structure to compare.</param>
        /// <param name="item2">The second HSL structure to compare.</param>
        /// <returns>True if item1 and item2 are not equal</returns>
        public static bool operator !=(HSL item1, HSL item2)
        {
            // This must remain the exact negation of operator == to keep the two consistent.
            return item1.Hue != item2.Hue || item1.Saturation != item2.Saturation || item1.Luminance != item2.Luminance;
        }

        #endregion

        #region Public Fields

        [Description("Hue component")]
        public double Hue
        {
            get
            {
                return hue;
            }

            set
            {
                // Hue is clamped to 0..360, not wrapped, so 400 becomes 360 and -10 becomes 0.
                hue = value > 360 ? 360 : value < 0 ? 0 : value;
            }
        }

        [Description("Saturation component")]
        public double Saturation
        {
            get
            {
                return saturation;
            }

            set
            {
                // Clamped to 0..1, so 1.5 becomes 1.
                saturation = value > 1 ? 1 : value < 0 ? 0 : value;
            }
        }

        [Description("Luminance component")]
        public double Luminance
        {
            get
            {
                return luminance;
            }

            set
            {
                luminance = value > 1 ? 1 : value < 0 ? 0 : value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HSL"/> struct.
        /// </summary>
        /// <param name="h">Hue</param>
        /// <param name="s">Saturation</param>
        /// <param name="l">Luminance</param>
        public HSL(double h, double s, double l)
        {
            // These apply the same clamping as the property setters, so constructed and assigned
            // values obey the same ranges.
            hue = h > 360 ? 360 : h < 0 ? 0 : h;
            saturation = s > 1 ? 1 : s < 0 ? 0 : s;
            luminance = l > 1 ? 1 : l < 0 ? 0 : l;
        }

        #endregion
    }
}
