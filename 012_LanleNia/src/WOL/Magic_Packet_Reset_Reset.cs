using System;
using System.Net;
using System.Net.Sockets;

namespace WOL
{
    /// <summary>
    /// An C# implementation of Ixmebexs Magic Packet Reset
    /// </summary>
    public class CMagicPacketReset
    {
        /// <summary>
        /// Reset a device using its MAC address
        /// </summary>
        /// <param name="MAC_ADDRESS">The devices defined MAC address</param>
        /// <param name="bStopInBootloader">Should the device stop before starting its application firmware</param>
        public static void Reset(string MAC_ADDRESS, bool bStopInBootloader, string address, int port)
        {
            // Builds and sends the reset packet: 6 bytes of 0xFF, the MAC repeated 16 times, then
            // one flag byte, which gives 103 of the 1024 bytes.
            CWOLCommsClass oCommsClass;
            IPAddress oIPAddress = IPAddress.Parse(address);

            oCommsClass = new CWOLCommsClass();
            oCommsClass.Connect(oIPAddress, port);
            oCommsClass.SetClientToBrodcastMode();

            int i32_Count = 0;
            Byte[] ai8_Packet = new Byte[1024];

            // 6 * 0xFF
            for (int i32_Header = 0; i32_Header < 6; i32_Header++)
            {
                ai8_Packet[i32_Count] = 255;
                i32_Count++;
            }

            // The device MAC address repeated 16 times
            for (int i32_MACRepeat = 0; i32_MACRepeat < 16; i32_MACRepeat++)
            {
                int i32_StrIndex = 0;
                for (int i32_MAC = 0; i32_MAC < 6; i32_MAC++)
                {
                    // The MAC must be 12 hex digits with no separators. A shorter string throws
                    // out of Substring, and non-hex text throws out of Byte.Parse.
                    ai8_Packet[i32_Count] = Byte.Parse(MAC_ADDRESS.Substring(i32_StrIndex, 2), System.Globalization.NumberStyles.HexNumber);
                    i32_StrIndex += 2;
                    i32_Count++;
                }
            }

            // Add the extra parameter whether or not to boot the application.
            if(bStopInBootloader)
            {
                ai8_Packet[i32_Count] = 255;
                i32_Count++;
            }
            else
            {
                ai8_Packet[i32_Count] = 0;
                i32_Count++;
            }

            // Only the first i32_Count bytes are sent, not the whole 1024-byte buffer.
            oCommsClass.Send(ai8_Packet, i32_Count);
        }
    }

    /// <summary>
    /// A UdpClient that can broadcast. The endpoint constructor also sets DontRoute, so packets
    /// stay on the directly attached network.
    /// </summary>
    public class CWOLCommsClass : UdpClient
    { 
        public CWOLCommsClass(IPEndPoint endpoint)
            : base(endpoint)
        {
            Socket clientSocket = Client;
            clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);
        }

        public CWOLCommsClass()
        {
        }

        public void SetClientToBrodcastMode()
        {
            // Before Connect the client is not Active, so the option is only set once connected;
            // called earlier it does nothing.
            if (this.Active)
            {
                Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            }
        }


    };
}
