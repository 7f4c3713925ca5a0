/*
 * Holds a mutable width and height in double precision, with addition and subtraction between
 * sizes and exact componentwise equality. Point2D uses it as an offset, adding Width to X and
 * Height to Y. Conversion from Direct2D's SizeF is implicit since float widens to double, and the
 * reverse is explicit because it rounds to float.
 */
using System;
using WAPI2D = Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace Ixmebex.UI
{
    public class SizeD
    {
        public SizeD()
        {
            this.Width = 0;
            this.Height = 0;
        }

        public SizeD(double w, double h)
        {
            this.Width = w;
            this.Height = h;
        }

        // Properties

        public double Width { get; set; }

        public double Height { get; set; }



        //Define type conversions operators
        public static implicit operator SizeD(WAPI2D.SizeF pf)
        {
            var pd = new SizeD((double)pf.Width, (double)pf.Height);
            return pd;
        }

        public static explicit operator WAPI2D.SizeF(SizeD pd)
        {
            // Casting each dimension to float keeps only about seven significant digits.
            var pf = new WAPI2D.SizeF((float)pd.Width, (float)pd.Height);
            return pf;
        }

        public override string ToString()
        {
            // The R format round-trips each double exactly when parsed back.
            var out_string = string.Format("Width={0:R} Height={1:R}", Width, Height);
            return out_string;
        }

        public override bool Equals(object obj)
        {
            var isEqual = false;
            var size2 = obj as SizeD;
            if (size2 != null)
            {
                isEqual = (this == size2);
            }
            else
            {
                isEqual = false;
            }
            return isEqual;
        }

        public override int GetHashCode()
        {
            // XOR of the two hashes gives equal sizes equal hashes.
            return Width.GetHashCode() ^ Height.GetHashCode();
        }

        public static SizeD operator +(SizeD s1, SizeD s2)
        {
            var newSize = new SizeD(s1.Width + s2.Width, s1.Height + s2.Height);
            return newSize;
        }

        public static SizeD operator -(SizeD s1, SizeD s2)
        {
            // Subtraction is not clamped, so a larger s2 gives a negative Width or Height: (5, 3)
            // - (7, 1) = (-2, 2).
            var newSize = new SizeD(s1.Width - s2.Width, s1.Height - s2.Height);
            return newSize;
        }
        public static bool operator ==(SizeD s1, SizeD s2)
        {
            // When either side is null the sizes count as equal only if both are null;
            // object.Equals is used so this operator does not call itself.
            if (object.Equals(s1, null) || object.Equals(s2, null))
            {
                return object.Equals(s1, null) && object.Equals(s2, null);
            }
            // Both dimensions must match exactly, with no tolerance for rounding.
            return s1.Width == s2.Width && s1.Height == s2.Height;
        }

        public static bool operator !=(SizeD s1, SizeD s2)
        {
            return !(s1 == s2);
        }
    }
}
