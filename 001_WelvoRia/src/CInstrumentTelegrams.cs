using System;

/// <summary>
/// Position fix from a GPS feed (GGA, or the time of a ZDA), posted as EVENT_GPS_POSITION.
/// </summary>
public class CInstrumentTelegramGPS
{
    public string m_Text;
    public double m_fLat;
    public double m_fLong;
    public double m_UTMNorthing;
    public double m_UTMEasting;
    public int m_UTMZone;
    public double m_fAlt;
    public int m_nSattelites;
    public double m_dHDOP;
    public ValueType m_RxTxTime;
    public DateTime m_DateTime;
    public bool m_bPositionValid;
    public bool m_bTimeValid;

    public CInstrumentTelegramGPS(string szText, double fLat, double fLong, double dNorthing, double dEasting, int nZone, double fAlt,
        int nSattelites, double dHDOP, ValueType rxTxTime, DateTime dateTime, bool bPositionValid, bool bTimeValid)
    {
        m_Text = szText;
        m_fLat = fLat;
        m_fLong = fLong;
        m_UTMNorthing = dNorthing;
        m_UTMEasting = dEasting;
        m_UTMZone = nZone;
        m_fAlt = fAlt;
        m_nSattelites = nSattelites;
        m_dHDOP = dHDOP;
        m_RxTxTime = rxTxTime;
        m_DateTime = dateTime;
        m_bPositionValid = bPositionValid;
        m_bTimeValid = bTimeValid;
    }
}

/// <summary>
/// Speed and course over ground from a GPS VTG sentence, posted as EVENT_GPS_SPEED.
/// </summary>
public class CInstrumentTelegramGPSVTG
{
    public string m_Text;
    public ValueType m_RxTxTime;
    public double m_dSpeedKM;
    public double m_dSpeedKnots;
    public double m_dHeadingTrue;
    public double m_dHeadingMag;

    public CInstrumentTelegramGPSVTG(string szText, ValueType rxTxTime, double dSpeedKM, double dSpeedKnots, double dHeadingTrue, double dHeadingMag)
    {
        m_Text = szText;
        m_RxTxTime = rxTxTime;
        m_dSpeedKM = dSpeedKM;
        m_dSpeedKnots = dSpeedKnots;
        m_dHeadingTrue = dHeadingTrue;
        m_dHeadingMag = dHeadingMag;
    }
}

/// <summary>
/// Pitch, roll and heading (degrees) from an attitude sensor, posted as EVENT_ATTITUDE.
/// </summary>
public class CInstrumentTelegramAttitude
{
    public double m_Pitch;
    public double m_Roll;
    public double m_Heading;
    public ValueType m_RxTxTime;
    public CPortConnection m_PortConnection;

    public CInstrumentTelegramAttitude(double dPitch, double dRoll, double dHeading, ValueType rxTxTime, CPortConnection portConnection)
    {
        m_Pitch = dPitch;
        m_Roll = dRoll;
        m_Heading = dHeading;
        m_RxTxTime = rxTxTime;
        m_PortConnection = portConnection;
    }
}

/// <summary>
/// A beacon's USBL position (metres), raw and pitch/roll corrected, posted as EVENT_BEACON_POSITION.
/// </summary>
public class CInstrumentTelegramUSBL
{
    public int m_UniqueID;
    public string m_ID;
    public double m_X;
    public double m_Y;
    public double m_Z;
    public double m_PitchRollCorrectedX;
    public double m_PitchRollCorrectedY;
    public double m_PitchRollCorrectedZ;
    public ValueType m_RxTxTime;

    public CInstrumentTelegramUSBL(int nUniqueID, string szID, double dX, double dY, double dZ, double dCorrectedX, double dCorrectedY, double dCorrectedZ, ValueType rxTxTime)
    {
        m_UniqueID = nUniqueID;
        m_ID = szID;
        m_X = dX;
        m_Y = dY;
        m_Z = dZ;
        m_PitchRollCorrectedX = dCorrectedX;
        m_PitchRollCorrectedY = dCorrectedY;
        m_PitchRollCorrectedZ = dCorrectedZ;
        m_RxTxTime = rxTxTime;
    }
}

/// <summary>
/// The rotator's shaft angle (degrees), posted as EVENT_ROTATOR_POSITION.
/// </summary>
public class CRotatorTelegram
{
    public double m_Angle;
    public ValueType m_RxTxTime;

    public CRotatorTelegram(double dAngle, ValueType rxTxTime)
    {
        m_Angle = dAngle;
        m_RxTxTime = rxTxTime;
    }
}
