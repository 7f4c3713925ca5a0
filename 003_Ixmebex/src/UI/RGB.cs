/*
 * Colour value made of three integer channels, each clamped to 0..255 by the constructor and by
 * every setter, and compared channel by channel.
 */
namespace Ixmebex.UI
{
    using Ixmebex.Helpers;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public struct RGB
    {
        public static readonly RGB Empty = new RGB();

        private int red;

        private int green;

        private int blue;

        public static Boolean operator ==(RGB item1, RGB item2)
        {
            // Equality holds only when all three channels match; != is its exact negation.
            return (item1.Red == item2.Red && item1.Green == item2.Green && item1.Blue == item2.Blue);
        }

        public static Boolean operator !=(RGB item1, RGB item2)
        {
            return (item1.Red != item2.Red || item1.Green != item2.Green || item1.Blue != item2.Blue);
        }

        /// <summary>
        /// Red component.
        /// </summary>
        [Description("Red component.")]
        public int Red
        {
            get
            {
                return this.red;
            }

            set
            {
                // Out-of-range values are clamped rather than rejected: 300 stores 255 and -5
                // stores 0.
                this.red = value > 255 ? 255 : value < 0 ? 0 : value;
            }
        }

        /// <summary>
        /// Green component.
        /// </summary>
        [Description("Green component.")]
        public int Green
        {
            get
            {
                return this.green;
            }

            set
            {
                this.green = value > 255 ? 255 : value < 0 ? 0 : value;
            }
        }

        /// <summary>
        /// Blue component.
        /// </summary>
        [Description("Blue component.")]
        public int Blue
        {
            get
            {
                return this.blue;
            }

            set
            {
                this.blue = value > 255 ? 255 : value < 0 ? 0 : value;
            }
        }

        public RGB(int R, int G, int B)
        {
            // Applies the same clamping as the setters but writes the fields directly.
            this.red = R > 255 ? 255 : R < 0 ? 0 : R;
            this.green = G > 255 ? 255 : G < 0 ? 0 : G;
            this.blue = B > 255 ? 255 : B < 0 ? 0 : B;
        }

        public override bool Equals(object obj)
        {
            // Null and boxed values of any other type compare unequal; otherwise equality defers
            // to the operator.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            RGB p = (RGB)obj;
            return this == p;
        }

        public override int GetHashCode()
        {
            // XORs the three channel hashes, so values equal under == share a hash code.
            return this.Red.GetHashCode() ^ this.Green.GetHashCode() ^ this.Blue.GetHashCode();
        }
    }
}
