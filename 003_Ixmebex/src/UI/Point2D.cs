/*
 * Holds a mutable 2-D point or vector in double precision and supplies vector arithmetic on it:
 * scaling, addition and subtraction with other points or with a SizeD offset, a dot product,
 * length and in-place normalization. Every arithmetic operator returns a new Point2D and leaves
 * its operands untouched, so only Normalize and the property setters change an instance. Equality
 * compares the components exactly, and Equals(object) is routed through the == operator so the two
 * always agree. Conversion from the Direct2D Point2F float type is implicit because widening to
 * double loses nothing, while the reverse must be explicit since casting to float can round.
 */
using System;
using WAPI2D = Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace Ixmebex.UI
{
    /// <summary>
    /// A Point structure with double (basic) elements as opposed to the WindowsAPI
    /// float type.
    /// </summary>
    public class Point2D
    {
        public Point2D()
        {
            this.X = 0;
            this.Y = 0;
        }

        public Point2D(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        // Methods

        public double Length
        {
            get
            {
                // Euclidean length of the vector from the origin, for example (3, 4) gives sqrt(9
                // + 16) = 5.
                return Math.Sqrt(X * X + Y * Y);
            }
        }

        public void Normalize()
        {
            var length = Length;
            // A length of 1e-20 or less, which includes the zero vector, leaves the point
            // unchanged, so the divisions below never divide by zero and produce NaN or infinity.
            // Otherwise (3, 4) with length 5 becomes (0.6, 0.8).
            if (length > 1e-20)
            {
                X /= length;
                Y /= length;
            }
        }



        // Properties

        public double X { get; set; }

        public double Y { get; set; }



        //Define type conversions operators
        public static implicit operator Point2D(WAPI2D.Point2F pf)
        {
            var pd = new Point2D((double)pf.X, (double)pf.Y);
            return pd;
        }

        public static explicit operator WAPI2D.Point2F(Point2D pd)
        {
            // Each component is cast to float, which keeps only about seven significant digits.
            var pf = new WAPI2D.Point2F((float)pd.X, (float)pd.Y);
            return pf;
        }

        public override string ToString()
        {
            // The R format writes each double so that parsing the text gives back exactly the same
            // value.
            var out_string = string.Format("X={0:R} Y={1:R}", X, Y);
            return out_string;
        }


        public override bool Equals(object obj)
        {
            bool isEqual;
            // Null and any object that is not a Point2D give false; otherwise the result is
            // whatever == decides.
            var point2 = obj as Point2D;
            if (point2 != null)
            {
                isEqual = (this == point2);
            }
            else
            {
                isEqual = false;
            }
            return isEqual;
        }

        public override int GetHashCode()
        {
            // Component hashes are combined by XOR, so points equal under == get equal hashes.
            return X.GetHashCode() ^ Y.GetHashCode();
        }


        // Point2D Operators

        public static Point2D operator /(Point2D p1, double scale)
        {
            // Dividing by a zero scale follows double rules and yields infinities or NaN rather
            // than throwing.
            var newPoint = new Point2D(p1.X / scale, p1.Y / scale);
            return newPoint;
        }

        public static Point2D operator *(Point2D p1, double scale)
        {
            var newPoint = new Point2D(p1.X * scale, p1.Y * scale);
            return newPoint;
        }

        public static Point2D operator *(double scale, Point2D p1)
        {
            var newPoint = new Point2D(p1.X * scale, p1.Y * scale);
            return newPoint;
        }

        public static Point2D operator +(Point2D p1, Point2D p2)
        {
            var newPoint = new Point2D(p1.X + p2.X, p1.Y + p2.Y);
            return newPoint;
        }

        /// <summary>
        /// Size is effectively treated as a Point2D here.
        /// </summary>
        public static Point2D operator +(Point2D p1, SizeD s1)
        {
            var newPoint = new Point2D(p1.X + s1.Width, p1.Y + s1.Height);
            return newPoint;
        }

        public static Point2D operator -(Point2D p1, Point2D p2)
        {
            var newPoint = new Point2D(p1.X - p2.X, p1.Y - p2.Y);
            return newPoint;
        }

        public static double operator *(Point2D p1, Point2D p2)
        {
            // Overloading * on two points yields the dot product, a scalar rather than a point:
            // (1, 2) * (3, 4) = 1*3 + 2*4 = 11.
            var dotProduct = p1.X * p2.X + p1.Y * p2.Y;
            return dotProduct;
        }

        /// <summary>
        /// Size is effectively treated as a Point2D here.
        /// </summary>
        public static Point2D operator -(Point2D p1, SizeD s1)
        {
            var newPoint = new Point2D(p1.X - s1.Width, p1.Y - s1.Height);
            return newPoint;
        }

        public static bool operator ==(Point2D point1, Point2D point2)
        {
            // object.Equals is used for the null checks because writing point1 == null here would
            // call this operator again and recurse without end.
            if(!object.Equals(point1, null) && !object.Equals(point2, null))
            {
                // Components are compared exactly with no tolerance, so values that differ only by
                // rounding count as unequal.
                return point1.X == point2.X && point1.Y == point2.Y;
            }
            else if(object.Equals(point1, null) && object.Equals(point2, null))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static bool operator !=(Point2D point1, Point2D point2)
        {
            return !(point1 == point2);
        }
    }
}
