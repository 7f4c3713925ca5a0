/*
 * Stores a YUV color whose setters clamp Y to 0..1, U to ±0.436 and V to ±0.615; equality compares
 * all three components exactly.
 */
namespace Ixmebex.UI
{
  public struct YUV
  {
    public static readonly YUV Empty = new YUV();

    public static bool operator ==( YUV item1, YUV item2 )
    {
      return item1.Y == item2.Y &&
             item1.U == item2.U &&
             item1.V == item2.V;
    }

    public static bool operator !=( YUV item1, YUV item2 )
    {
      return item1.Y != item2.Y ||
             item1.U != item2.U ||
             item1.V != item2.V;
    }

    double y;
    public double Y
    {
      get { return y; }
      set { y = value; y = y > 1.0 ? 1.0 : y < 0 ? 0 : y; }
    }

    double u;
    public double U
    {
      get { return u; }
      set { u = value; u = u > 0.436 ? 0.436 : u < -0.436 ? -0.436 : u; }
    }

    double v;
    public double V
    {
      get { return v; }
      set { v = value; v = v > 0.615 ? 0.615 : v < -0.615 ? -0.615 : v; }
    }

    /// <summary>
    /// Writes the fields directly, so out-of-range values are kept: new YUV(2, 0, 0) has a Y of 2,
    /// while setting Y to 2 stores 1.
    /// </summary>
    public YUV( double y, double u, double v )
    {
      this.y = y;
      this.u = u;
      this.v = v;
    }

    public override bool Equals( object obj )
    {
      if( obj == null || GetType() != obj.GetType() )
        return false;

      return this == (YUV)obj;
    }

    public override int GetHashCode()
    {
      // Equal colors give equal hashes, since equality and the hash use the same three values.
      return Y.GetHashCode() ^ U.GetHashCode() ^ V.GetHashCode();
    }
  }
}
