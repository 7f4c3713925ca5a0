using System;
using System.Text;

public partial class CPortConnection
{
    /// <summary>
    /// Ticks of the 500 ms timer a transmit may take before TimerTick gives up on the port.
    /// </summary>
    private const int TRANSMIT_WATCHDOG_TICKS = 10;

    /// <summary>
    /// Sends raw bytes. Byte-stuffed ports wrap them in a DLE STX ... DLE ETX packet, GDT ports in a
    /// GDT packet; other ports send them as they are. Line ends are added only by the text Write.
    /// </summary>
    public bool Write(byte[] data, ValueType time, bool bCR, bool bLF)
    {
        byte[] packet = data;

        if (m_bGDTConnection)
            packet = CreateGDTByteStuffedPacket(data);
        else if (m_bByteStuffedPort)
            packet = CreateByteStuffedPacket(data);

        if (m_szType == "SOCKET")
        {
            if (m_NetworkStream == null)
                return false;
            m_NetworkStream.Write(packet, 0, packet.Length);
            return true;
        }

        if (m_CommsDevice == null)
            return false;

        // Armed while the transmit runs; TimerTick counts it down and ends the program if the
        // device never returns.
        m_nTransmitting = TRANSMIT_WATCHDOG_TICKS;
        bool bSent = m_CommsDevice.Transmit(packet);
        m_nTransmitting = 0;

        return bSent;
    }

    /// <summary>
    /// Sends a text telegram (ASCII). Unframed ports get CR and/or LF after it when asked.
    /// </summary>
    public bool Write(string szText, ValueType time, bool bCR, bool bLF)
    {
        if (!m_bGDTConnection && !m_bByteStuffedPort)
        {
            if (bCR)
                szText += "\r";
            if (bLF)
                szText += "\n";
        }

        return Write(Encoding.ASCII.GetBytes(szText), time, bCR, bLF);
    }
}
