using System;
using System.Collections.Generic;
using System.Net;
using Ixmebex.Time;
using Ixmebex.Communication;
using Ixmebex.EthernetPorts;

namespace Ixmebex.Communication
{
    //! Defines class <c>EthernetController</c>, the Ethernet communications controller.
    public class EthernetController : MarshalByRefObject, ICommunicationsController
    {
        public EthernetController()
		{
		}

        /// <summary>
        /// Returning null gives this remoting object no lease, so the proxy is not dropped after
        /// the default lifetime while the host still holds it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        //! Returns an empty list; ports are not enumerated.
        public List<string> GetAvailablePorts()
        {
            return new List<string>();
        }

        //! Returns an empty list for any port type; ports are not enumerated.
        public List<string> GetAvailablePorts(string sPortType)
        {
            return new List<string>();
        }

        //! Get a UDP or TCP communication device for the given port description.
        /*! \param sPort Desired Port Number.
            \param itp Gloabal Time Provider.
        */
        public ICommunicationDevice GetPort(string sPort, ITimeProvider itp)
        {
            ICommunicationDevice icd = null;
            // Any text containing "UDP" takes this branch; a count of more than two comma parts
            // yields null.
            if(sPort.Contains("UDP"))
            {
                string[] sPorts = sPort.Split(',');
                if(sPorts.Length == 1)
                {
                    string []splitport = sPorts[0].Split(':');
                    icd = new UDPPort(UDPTransferMode.TIMESTAMPLESS, splitport[1], Convert.ToInt32(splitport[2]), Convert.ToInt32(splitport[2]), itp);
                }
                else if(sPorts.Length == 2)
                {
                    // Expects "UDP:localhost:lport,UDP:remotehost:rport"; index 0 of each part is
                    // ignored.
                    string[] splitlport = sPorts[0].Split(':');
                    string[] splitrport = sPorts[1].Split(':');

                    icd = new UDPPort(UDPTransferMode.TIMESTAMPLESS, splitlport[1], Convert.ToInt32(splitlport[2]), splitrport[1], Convert.ToInt32(splitrport[2]), itp);
                }
            }
            else
            {
                string[] sAddressParts = sPort.Split(':');
                string sAddress = sAddressParts[0];
                string port = sAddressParts[1];
                icd = new AsynchronousNetworkClient(IPAddress.Parse(sAddress), Convert.ToInt32(port), itp);
            }
            return icd;
        }

        //! As GetPort(sPort, itp); the repo does not show what the flag selects, so it is not used.
        public ICommunicationDevice GetPort(string sPort, ITimeProvider itp, bool bFlag)
        {
            return GetPort(sPort, itp);
        }

        //! Returns the name of the resource provider.
        public override string ToString()
        {
            return string.Format("Ethernet Resource Provider");
        }
    }
}
