/*
 * Holds a mutable 3-D point or vector in double precision with the arithmetic of Point2D extended
 * to a Z component: scaling, addition, a dot product, length and in-place normalization. Each
 * operator returns a new Point3D, while Normalize and the setters change the instance itself.
 * Equality is exact on all three components, and Equals(object) defers to == so both give the same
 * answer.
 */
using System;
using WAPI2D = Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace Ixmebex.UI
{
    /// <summary>
    /// A Point structure with double (basic) elements as opposed to the WindowsAPI
    /// float type.
    /// </summary>
    public class Point3D
    {
        public Point3D()
        {
            this.X = 0;
            this.Y = 0;
            this.Z = 0;
        }

        public Point3D(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        // Methods

        public double Length
        {
            get
            {
                // For example (2, 3, 6) has length sqrt(4 + 9 + 36) = 7.
                return Math.Sqrt(X * X + Y * Y + Z * Z);
            }
        }

        public void Normalize()
        {
            var length = Length;
            // A length of 1e-20 or less, such as the zero vector, leaves the point unchanged
            // instead of dividing by zero; otherwise (2, 3, 6) becomes (2/7, 3/7, 6/7).
            if (length > 1e-20)
            {
                X /= length;
                Y /= length;
                Z /= length;
            }
        }



        // Properties

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }


        public override string ToString()
        {
            // The R format writes each double so that it parses back to the identical value.
            var out_string = string.Format("X={0:R} Y={1:R} Z={2:R}", X, Y, Z);
            return out_string;
        }

        public override bool Equals(object obj)
        {
            var isEqual = false;
            var point2 = obj as Point3D;
            if (point2 != null)
            {
                // Null and objects that are not a Point3D give false; otherwise == decides.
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
            // Only X and Y feed the hash, which still gives equal hashes to points that are equal
            // under ==.
            return X.GetHashCode() ^ Y.GetHashCode();
        }


        // Point3D Operators

        public static Point3D operator /(Point3D p1, double scale)
        {
            // A zero scale follows double rules and gives infinities or NaN rather than an
            // exception.
            var newPoint = new Point3D(p1.X / scale, p1.Y / scale, p1.Z / scale);
            return newPoint;
        }

        public static Point3D operator *(Point3D p1, double scale)
        {
            var newPoint = new Point3D(p1.X * scale, p1.Y * scale, p1.Z * scale);
            return newPoint;
        }

        public static Point3D operator *(double scale, Point3D p1)
        {
            var newPoint = new Point3D(p1.X * scale, p1.Y * scale, p1.Z * scale);
            return newPoint;
        }

        public static Point3D operator +(Point3D p1, Point3D p2)
        {
            var newPoint = new Point3D(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);
            return newPoint;
        }

        public static double operator *(Point3D p1, Point3D p2)
        {
            // Dot product, for example (1, 0, 2) * (3, 5, 1) = 3 + 0 + 2 = 5.
            var dotProduct = p1.X * p2.X + p1.Y * p2.Y + p1.Z * p2.Z;
            return dotProduct;
        }

        public static bool operator ==(Point3D point1, Point3D point2)
        {
            // object.Equals performs the null checks so that this operator does not call itself
            // recursively.
            if(!object.Equals(point1, null) && !object.Equals(point2, null))
            {
                return point1.X == point2.X && point1.Y == point2.Y && point1.Z == point2.Z;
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
        public static bool operator !=(Point3D point1, Point3D point2)
        {
            return !(point1 == point2);
        }
    }
}
