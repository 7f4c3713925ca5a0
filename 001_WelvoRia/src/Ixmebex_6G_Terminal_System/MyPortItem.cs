/*
 * Holds per-port state as plain public-field classes: a set of byte-stuffing flags with a write
 * index, a queued text entry paired with a boxed time value, and the connection settings for a
 * port (serial, IP, UDP, SSH and port-forwarding fields plus a screen position). None of the
 * classes calls another. They share only the UDPTransferMode enum, which the settings class both
 * stores and parses from text.
 */
using System;
using System.Windows.Forms;

using Ixmebex;
using Ixmebex.Communication;

namespace Ixmebex_6G_Terminal_System
{
    public class CByteStuffing
        // For Byte Stuffing
    {
        public bool bGotDLE;                    // Track DLE
        public bool bByteStuffGotDLE;
        public bool bByteStuffSTX_ETXPair;      // Used in byte stuffing.
        public byte cPrevCh;
        public int nInputBufferWrIndex;

        /// <summary>
        /// Every flag starts false, and the write index and previous byte start at zero, so a new
        /// instance begins with no partial stuffing sequence pending.
        /// </summary>
        public CByteStuffing()
        {
            bGotDLE = false;
            bByteStuffGotDLE = false;
            bByteStuffSTX_ETXPair = false;
            cPrevCh = 0;
            nInputBufferWrIndex = 0;
        }
    }

    public class CQueuedInput
    {
        public string m_Text;
        public System.ValueType m_RxTxTime;

        /// <summary>
        /// The time is stored as System.ValueType, so any boxed struct is accepted; nothing here
        /// checks its actual type.
        /// </summary>
        public CQueuedInput(string text, System.ValueType time)
        {
            m_Text = text;
            m_RxTxTime = time;
        }
    }

    public class CPortConnectionDetails
    {
        public int Top;
        public int Left;

        public string szCommPortType;            // String used for matching port types
        public string szCommPortSUBType;
        public string szCommPortDataType;
        public string szCommPortIPAddress;
        public string szCommPortMACAddress;
        public string szCommPortIPPort;
        public string szBaudRate;
        public string szCommPortUDPRxAddress;
        public string szCommPortUDPTxAddress;
        public string szCommPortUDPRxPort;
        public string szCommPortUDPTxPort;
        public UDPTransferMode eCommPortUDPRxType;
        public UDPTransferMode eCommPortUDPTxType;

        public string szUser;                       // SSH Terminal
        public string szPassword;

        public string szPortForwardRemoteIP;        // Port Forwarding
        public string szPortForwardRemotePort;
        public string szPortForwardLocalPort;

        /// <summary>
        /// Every string starts empty rather than null. UDP receive defaults to Multicast, while
        /// transmit defaults to Unicast.
        /// </summary>
        public CPortConnectionDetails()
        {
            szCommPortType = "";
            szCommPortSUBType = "";
            szCommPortDataType = "";
            szCommPortIPAddress = "";
            szCommPortMACAddress = "";
            szCommPortIPPort = "";
            szBaudRate = "";
            szCommPortUDPRxAddress = "";
            szCommPortUDPTxAddress = "";
            szCommPortUDPRxPort = "";
            szCommPortUDPTxPort = "";
            eCommPortUDPRxType = UDPTransferMode.Multicast;
            eCommPortUDPTxType = UDPTransferMode.Unicast;
            szUser = "";
            szPassword = "";
            szPortForwardRemoteIP = "";
            szPortForwardRemotePort = "";
            szPortForwardLocalPort = "";

            Top = 0;
            Left = 0;
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "Broadcast" gives Broadcast, but "broadcast", null
        /// or any unknown text falls through to the Multicast default.
        /// </summary>
        public UDPTransferMode ReturnUDPType(string szType)
        {
            UDPTransferMode Return = UDPTransferMode.Multicast;

            if (szType == "Unicast")
            {
                Return = UDPTransferMode.Unicast;
            }
            else if (szType == "Multicast")
            {
                Return = UDPTransferMode.Multicast;
            }
            else if (szType == "Broadcast")
            {
                Return = UDPTransferMode.Broadcast;
            }

            return Return;
        }
    }
}
