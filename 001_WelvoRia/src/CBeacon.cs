/*
 * Describes a beacon by its address and XC values, a channel enumeration and a TAT value, with
 * channel coding delegated to native Utilities.dll functions. GetFrequency and IsValidAddress both
 * read the stored channel enumeration, so their results follow whatever channel value the instance
 * holds.
 */
using System;
using System.Runtime.InteropServices;
public partial class CBeacon
{
    public int Address;
    public int XC;
    [DllImport("Utilities.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    unsafe static extern int     ChannelCoding_ParseChannelToEnum(sbyte* pch);
    [DllImport("Utilities.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    unsafe static extern int     ChannelCoding_ParseChannelToEnumWithoutBand(sbyte* pch, ESonDOS_Band band);

    [DllImport("Utilities.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern int    ChannelCoding_ReturnFrequencyFromEnum(ESonDOS_Channel eChan);
    private string m_ChannelString;
    private ESonDOS_Channel m_eChannel;
    private double m_TAT;

	public CBeacon(int address, int xc)
	{
            Address = address;
            XC = xc;
    }

    public double GetFrequency()
    {
        // The native lookup returns an int, which is widened to double here, so the result never
        // has a fractional part.
        return ChannelCoding_ReturnFrequencyFromEnum(m_eChannel);   
    }
    public double GetTAT()
    {
        return m_TAT;
    }

    public bool IsValidAddress()
    {
        // Validity is judged only by the channel enumeration's underlying value: zero or any
        // negative value counts as invalid.
        return (m_eChannel > 0);
    }

        public EBand ParseBandString(string ted)
        {
            // Comparisons are exact and case-sensitive, so "mf" or "HF " fall through to
            // eBand_None.
            if (ted.Equals("MF"))
            {
                return EBand.eBand_MF;
            }
            else if (ted.Equals("LMF"))
            {
                return EBand.eBand_LMF;
            }
            else if (ted.Equals("HF"))
            {
                return EBand.eBand_HF;
            }
            else
            {
                return EBand.eBand_None;
            }
        }

}
