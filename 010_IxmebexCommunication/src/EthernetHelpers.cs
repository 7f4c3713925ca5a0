using System;

namespace Ixmebex.Communication
{
    //! Defines class <c>EthernetHelpers</c>: builds the port strings that EthernetController.GetPort parses.
    public static class EthernetHelpers
    {
        //! Returns "UDP:txaddress:txport,UDP:rxaddress:rxport", the two-part UDP form of EthernetController.GetPort.
        /*! The port made from it sends to the transmit address and port and receives on the receive port,
            joining the receive address as a group when it is a multicast address. A port of 0 turns that
            direction off. The transfer modes and the last argument are not part of the string.
        */
        public static string FormatUDPSettings(UDPTransferMode eTxMode, string sTxAddress, int nTxPort,
                                               UDPTransferMode eRxMode, string sRxAddress, int nRxPort, string sOptions)
        {
            return string.Format("UDP:{0}:{1},UDP:{2}:{3}", sTxAddress, nTxPort, sRxAddress, nRxPort);
        }
    }
}
