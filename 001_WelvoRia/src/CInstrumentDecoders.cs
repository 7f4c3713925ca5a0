/*
 * Decodes GPS and attitude serial sentences. CGPSDecoder.Parse clears the valid flags, has Fields
 * check the checksum and split the text, then picks a decoder from the last three letters of the
 * address field, so any talker prefix is accepted. GGA and ZDA share m_DateTime: GGA keeps its
 * date and sets only the time of day, so a ZDA read earlier supplies the date. CAttitudeDecoder
 * repeats the same checksum test on its own sentence.
 */
using System;
using System.Globalization;

/// <summary>
/// Decodes NMEA GGA (position), ZDA (date and time) and VTG (speed) sentences of any talker and
/// converts the position to UTM (WGS84). A sentence's "*hh" checksum, when present, must match.
/// Each Parse clears the valid flags, so they tell what the last sentence gave.
/// </summary>
public class CGPSDecoder
{
    public bool m_bPositionValid;
    public bool m_bTimeValid;
    public bool m_bVTGValid;
    public double m_fLat;
    public double m_fLong;
    public double m_fAlt;
    public double m_UTMNorthing;
    public double m_UTMEasting;
    public int m_UTMZone;
    public int m_nSattelites;
    public double m_dHDOP;
    public DateTime m_DateTime;
    public double m_dSpeedKM;
    public double m_dSpeedKnots;
    public double m_dHeadingTrue;
    public double m_dHeadingMag;

    public bool Parse(string szSentence)
    {
        m_bPositionValid = false;
        m_bTimeValid = false;
        m_bVTGValid = false;
        string[] f = Fields(szSentence);
        if (f == null)
            return false;
        // Fields guarantees f[0] has at least three characters, so GPGGA and GNGGA both give GGA.
        switch (f[0].Substring(f[0].Length - 3))
        {
            case "GGA": return DecodeGGA(szSentence);
            case "ZDA": return DecodeZDA(f);
            case "VTG": return DecodeVTG(f);
        }
        return false;
    }

    /// <summary>$--GGA,hhmmss.ss,ddmm.mm,N,dddmm.mm,E,quality,sats,hdop,alt,M,...: true for a fix (quality above 0).</summary>
    public bool DecodeGGA(string szSentence)
    {
        m_bPositionValid = false;
        string[] f = Fields(szSentence);
        int nQuality;
        // A blank or zero quality field (no fix), or fewer than ten fields, returns false and
        // leaves the stored position, time and UTM figures untouched.
        if (f == null || !f[0].EndsWith("GGA") || f.Length < 10 || !int.TryParse(f[6], out nQuality) || nQuality <= 0)
            return false;
        double dLat = Degrees(f[2], f[3], "S"), dLong = Degrees(f[4], f[5], "W");
        if (double.IsNaN(dLat) || double.IsNaN(dLong))
            return false;
        m_fLat = dLat;
        m_fLong = dLong;
        // These fields are optional: a blank or bad value sets the field to 0, as TryParse does on
        // failure.
        int.TryParse(f[7], out m_nSattelites);
        double.TryParse(f[8], NumberStyles.Float, CultureInfo.InvariantCulture, out m_dHDOP);
        double.TryParse(f[9], NumberStyles.Float, CultureInfo.InvariantCulture, out m_fAlt);
        TimeSpan time;
        // The date part is kept from m_DateTime, or today's UTC date if nothing was set yet; only
        // the time of day is replaced, e.g. 123519 gives 12:35:19. A bad time field leaves
        // m_DateTime as it was.
        if (Time(f[1], out time))
            m_DateTime = (m_DateTime == default(DateTime) ? DateTime.UtcNow.Date : m_DateTime.Date) + time;
        ToUTM(m_fLat, m_fLong, out m_UTMNorthing, out m_UTMEasting, out m_UTMZone);
        m_bPositionValid = true;
        return true;
    }

    // $--ZDA,hhmmss.ss,dd,mm,yyyy,zh,zm
    private bool DecodeZDA(string[] f)
    {
        int d, m, y;
        TimeSpan time;
        // Day 1..31 and month 1..12 are checked; the year is taken as given.
        if (f.Length < 5 || !Time(f[1], out time) || !int.TryParse(f[2], out d) || !int.TryParse(f[3], out m) || !int.TryParse(f[4], out y)
            || d < 1 || d > 31 || m < 1 || m > 12)
            return false;
        m_DateTime = new DateTime(y, m, d, 0, 0, 0, DateTimeKind.Utc) + time;
        m_bTimeValid = true;
        return true;
    }

    // $--VTG,hdgT,T,hdgM,M,knots,N,km/h,K
    private bool DecodeVTG(string[] f)
    {
        // Both speeds must parse; the headings are optional, and a blank heading reads as 0 while
        // the sentence still counts as valid.
        if (f.Length < 9 || !Num(f[5], out m_dSpeedKnots) || !Num(f[7], out m_dSpeedKM))
            return false;
        Num(f[1], out m_dHeadingTrue);
        Num(f[3], out m_dHeadingMag);
        m_bVTGValid = true;
        return true;
    }

    private static bool Num(string s, out double d) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);

    // Splits "$GPGGA,...*hh" into fields; null when it is no NMEA sentence or its checksum is wrong.
    private static string[] Fields(string szSentence)
    {
        if (szSentence == null)
            return null;
        // Text before the first '$' is dropped, as is surrounding white space such as CR/LF.
        int nStart = szSentence.IndexOf('$');
        if (nStart < 0)
            return null;
        string s = szSentence.Substring(nStart + 1).Trim();
        int nStar = s.IndexOf('*');
        if (nStar >= 0)
        {
            int nSum = 0, nGiven;
            // The checksum is the XOR of every character between '$' and '*', compared with the
            // hex after '*': for "$AB*03", 'A' (0x41) XOR 'B' (0x42) is 0x03. A sentence without
            // '*' is accepted unchecked.
            foreach (char c in s.Substring(0, nStar))
                nSum ^= c;
            if (!int.TryParse(s.Substring(nStar + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nGiven) || nGiven != nSum)
                return null;
            s = s.Substring(0, nStar);
        }
        string[] f = s.Split(',');
        // An address field shorter than three characters is rejected, which keeps Parse's
        // Substring in range.
        return f[0].Length >= 3 ? f : null;
    }

    private static bool Time(string s, out TimeSpan time)
    {
        double d;
        time = TimeSpan.Zero;
        // Needs at least hhmmss and a numeric string; seconds keep their fraction, so 123519.50
        // gives 12 h 35 min 19.5 s.
        if (s.Length < 6 || !Num(s, out d))
            return false;
        time = new TimeSpan(int.Parse(s.Substring(0, 2)), int.Parse(s.Substring(2, 2)), 0) + TimeSpan.FromSeconds(Num(s.Substring(4), out d) ? d : 0);
        return true;
    }

    // "ddmm.mmmm" / "dddmm.mmmm" with its hemisphere letter -> signed decimal degrees (NaN if bad).
    private static double Degrees(string s, string szHemisphere, string szNegative)
    {
        double d;
        if (!Num(s, out d))
            return double.NaN;
        // Degrees are the hundreds, minutes the remainder: 4807.038 gives 48 + 7.038/60 = 48.1173;
        // with 'S' (or 'W' for longitude) it becomes negative.
        double deg = Math.Floor(d / 100.0) + (d % 100.0) / 60.0;
        return szHemisphere == szNegative ? -deg : deg;
    }

    /// <summary>WGS84 latitude/longitude (degrees) to UTM northing/easting (metres) and zone.</summary>
    public static void ToUTM(double dLat, double dLong, out double dNorthing, out double dEasting, out int nZone)
    {
        // WGS84 semi-major axis and flattening, and the UTM scale factor 0.9996 on the central
        // meridian; e2 and ep2 are the eccentricities squared.
        const double a = 6378137.0, f = 1 / 298.257223563, k0 = 0.9996;
        double e2 = f * (2 - f), ep2 = e2 / (1 - e2);
        // Zones are 6 degrees wide from 180 W; longitude 180 would give 61 and is clamped to 60.
        // Example: 11.5 E gives zone 32, central meridian 32*6-183 = 9, so dLon is 2.5 degrees.
        nZone = (int)Math.Floor((dLong + 180.0) / 6.0) + 1;
        if (nZone > 60) nZone = 60;
        double lat = dLat * Math.PI / 180.0, dLon = (dLong - (nZone * 6 - 183)) * Math.PI / 180.0;
        double N = a / Math.Sqrt(1 - e2 * Math.Sin(lat) * Math.Sin(lat));
        double T = Math.Tan(lat) * Math.Tan(lat), C = ep2 * Math.Cos(lat) * Math.Cos(lat), A = Math.Cos(lat) * dLon;
        double M = a * ((1 - e2 / 4 - 3 * e2 * e2 / 64 - 5 * e2 * e2 * e2 / 256) * lat - (3 * e2 / 8 + 3 * e2 * e2 / 32 + 45 * e2 * e2 * e2 / 1024) * Math.Sin(2 * lat)
            + (15 * e2 * e2 / 256 + 45 * e2 * e2 * e2 / 1024) * Math.Sin(4 * lat) - (35 * e2 * e2 * e2 / 3072) * Math.Sin(6 * lat));
        // Easting is offset by 500000 m so points west of the central meridian stay positive.
        dEasting = k0 * N * (A + (1 - T + C) * Math.Pow(A, 3) / 6 + (5 - 18 * T + T * T + 72 * C - 58 * ep2) * Math.Pow(A, 5) / 120) + 500000.0;
        dNorthing = k0 * (M + N * Math.Tan(lat) * (A * A / 2 + (5 - T + 9 * C + 4 * C * C) * Math.Pow(A, 4) / 24
            + (61 - 58 * T + T * T + 600 * C - 330 * ep2) * Math.Pow(A, 6) / 720));
        // Southern latitudes add the 10000000 m false northing, keeping northings positive.
        if (dLat < 0)
            dNorthing += 10000000.0;
    }
}

/// <summary>
/// Decodes the attitude sensor's Son2 sentence "$SON2,&lt;pitch&gt;,&lt;roll&gt;,&lt;heading&gt;[*hh]"
/// (degrees; the NMEA checksum, when present, must match).
/// </summary>
public class CAttitudeDecoder
{
    public double Pitch;
    public double Roll;
    public double Heading;

    /// <summary>
    /// Finds "$SON2," anywhere in the text and checks its checksum as Fields does; returns false
    /// and keeps the previous values unless all three numbers parse.
    /// </summary>
    public bool ParseSon2(string szSentence)
    {
        int nStart = szSentence == null ? -1 : szSentence.IndexOf("$SON2,");
        if (nStart < 0)
            return false;
        string s = szSentence.Substring(nStart + 1).Trim();
        int nStar = s.IndexOf('*');
        if (nStar >= 0)
        {
            int nSum = 0, nGiven;
            foreach (char c in s.Substring(0, nStar))
                nSum ^= c;
            if (!int.TryParse(s.Substring(nStar + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nGiven) || nGiven != nSum)
                return false;
            s = s.Substring(0, nStar);
        }
        string[] f = s.Split(',');
        double p, r, h;
        if (f.Length < 4 || !double.TryParse(f[1], NumberStyles.Float, CultureInfo.InvariantCulture, out p)
            || !double.TryParse(f[2], NumberStyles.Float, CultureInfo.InvariantCulture, out r)
            || !double.TryParse(f[3], NumberStyles.Float, CultureInfo.InvariantCulture, out h))
            return false;
        Pitch = p;
        Roll = r;
        Heading = h;
        return true;
    }
}
