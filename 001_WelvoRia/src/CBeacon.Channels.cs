/// <summary>
/// Channel value handed out by the native channel coding (Utilities.dll); 0 means no channel.
/// </summary>
public enum ESonDOS_Channel
{
    None = 0,
}

/// <summary>
/// Band passed to the native channel coding.
/// </summary>
public enum ESonDOS_Band
{
    None = 0,
    MF = 1,
    LMF = 2,
    HF = 3,
}

public enum EBand
{
    eBand_None = 0,
    eBand_MF = 1,
    eBand_LMF = 2,
    eBand_HF = 3,
}

public partial class CBeacon
{
    /// <summary>
    /// A beacon named by its channel string with the band in front, e.g. "MIR100" or "LMII1701".
    /// </summary>
    public unsafe CBeacon(string szChannel)
    {
        m_ChannelString = szChannel;
        byte[] pch = System.Text.Encoding.ASCII.GetBytes(szChannel + "\0");
        fixed (byte* p = pch)
        {
            m_eChannel = (ESonDOS_Channel)ChannelCoding_ParseChannelToEnum((sbyte*)p);
        }
    }

    public CBeacon(string szChannel, double dTAT) : this(szChannel)
    {
        m_TAT = dTAT;
    }

    /// <summary>
    /// A beacon named by its channel string without the band ("IR100"), the band given apart as
    /// "MF", "LMF" or "HF".
    /// </summary>
    public unsafe CBeacon(string szChannel, string szBand)
    {
        m_ChannelString = szChannel;
        byte[] pch = System.Text.Encoding.ASCII.GetBytes(szChannel + "\0");
        fixed (byte* p = pch)
        {
            m_eChannel = (ESonDOS_Channel)ChannelCoding_ParseChannelToEnumWithoutBand((sbyte*)p, (ESonDOS_Band)ParseBandString(szBand));
        }
    }
}
