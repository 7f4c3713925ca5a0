using System;
using System.Text;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Ixmebex
{
	/// <summary>
	/// Class for Sending IP multicast data
	/// </summary>
	public class IPMulticastSender : IDisposable
	{
		private string		m_MultiCastGroupDottedAddress = "230.229.228.227";
		private IPAddress	m_MulticastGroupIPAddr = null;
		private int			m_MulticastSendPortStart = 6000;
		private int			m_MulticastSendPortEnd = 6010;
		/// <summary>
		/// TTL 1 keeps datagrams on the local subnet; routers do not forward them.
		/// </summary>
		private int			m_MulticastSendTTL = 1;
		private ASCIIEncoding m_TextEncoder = new ASCIIEncoding();
		private bool m_bIsStarted = false;
		
		// A list of the Multicast sockets defined thus far - these will correspond to the various available IPaddresses that the machine's network cards have
		private List<SocketInfo>	m_MulticastSendSocketList = new List<SocketInfo>();
		
		private bool m_bMulticastOnLocalHost = true;		// whether to multicast on the local host 127.0.0.1

		/// <summary>
		/// private class for holding multicast socket info
		/// </summary>
		private class SocketInfo
		{
			public Socket Socket
			{
				get;
				set;
			}
			public IPAddress IPAddress
			{
				get;
				set;
			}

			public SocketInfo(Socket sock, IPAddress ipAddr)
			{
				Socket = sock;
				IPAddress = ipAddr;
			}
		}

		#region Public Properties
		
		/// <summary>
		/// Multicast group
		/// </summary>
		public string MultiCastGroupDottedAddress
		{
			get { return m_MultiCastGroupDottedAddress; }
			set { m_MultiCastGroupDottedAddress = value; }
		}
		/// <summary>
		/// Multicast TTL
		/// </summary>
		public int MulticastTTL
		{
			get { return m_MulticastSendTTL; }
			set { m_MulticastSendTTL = value; }
		}
		/// <summary>
		/// Multicast send port range Start
		/// </summary>
		public int MulticastSendPortStart
		{
			get { return m_MulticastSendPortStart; }
			set { m_MulticastSendPortStart = value; }
		}
		/// <summary>
		/// Multicast send port range End
		/// </summary>
		public int MulticastSendPortEnd
		{
			get { return m_MulticastSendPortEnd; }
			set { m_MulticastSendPortEnd = value; }
		}
		/// <summary>
		/// Start / Stop
		/// </summary>
		public bool IsStarted
		{
			get { return m_bIsStarted; }
			set { m_bIsStarted = value; }
		}
		/// <summary>
		/// Whether to Multicast on the local host
		/// </summary>
		public bool MulticastOnLocalHost
		{
			get { return m_bMulticastOnLocalHost; }
			set { m_bMulticastOnLocalHost = value; }
		}
		
		#endregion
		
		/// <summary>
		/// class initialiser
		/// </summary> 
		public IPMulticastSender()
		{
		}
		
		/// <summary>
		/// dispose of resources
		/// </summary> 
		public void Dispose()
		{
			lock(m_MulticastSendSocketList)
			{
				foreach ( SocketInfo si in m_MulticastSendSocketList )
				{
					si.Socket.Close();
				}
				m_MulticastSendSocketList.Clear();
			}
		}

		/// <summary>
		/// Start
		/// </summary> 
		public void Start()
		{
			m_MulticastGroupIPAddr = System.Net.IPAddress.Parse(m_MultiCastGroupDottedAddress);
			
			List<System.Net.IPAddress> addrList = IPHelpers.GetAvailableIPAddresses(MulticastOnLocalHost);

			foreach ( IPAddress ipAddr in addrList )
			{
				if ( ipAddr.AddressFamily == AddressFamily.InterNetwork )
				{
					AddSendSocket(ipAddr);
				}
			}
			
			m_bIsStarted = true;
		}

		/// <summary>
		/// Stop
		/// </summary> 
		public void Stop()
		{
		}
		

		/// <summary>
		/// Send data to all available interfaces on all multicast Sockets
		/// </summary> 
		/// <param name="data"></param>
		public void Send(byte[] data)
		{
			// Calls before Start are ignored, since the group address and sockets exist only after
			// Start.
			if ( !m_bIsStarted ) return;
			
			try 
			{
				lock(m_MulticastSendSocketList)
				{
					// The port range is inclusive, so with the defaults 6000..6010 each socket
					// sends the same datagram 11 times, once per port.
					for ( int i = m_MulticastSendPortStart; i <= m_MulticastSendPortEnd ; i++)
					{
						IPEndPoint multicastSendEndPoint = new IPEndPoint(m_MulticastGroupIPAddr, i);
						
						foreach ( SocketInfo si in m_MulticastSendSocketList )
						{
							si.Socket.SendTo(data, multicastSendEndPoint);
						}
					}
				}
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Send data to a specific IP address on all multicast Sockets
		/// </summary>
		/// <param name="addr"></param>
		/// <param name="data"></param>
		public void Send(IPAddress addr, byte[] data)
		{
			if ( !m_bIsStarted ) return;
			
			try 
			{
				lock(m_MulticastSendSocketList)
				{
					for ( int i = m_MulticastSendPortStart; i <= m_MulticastSendPortEnd ; i++)
					{
						IPEndPoint multicastSendEndPoint = new IPEndPoint(m_MulticastGroupIPAddr, i);
						
						foreach ( SocketInfo si in m_MulticastSendSocketList )
						{
							// With no matching address, nothing is sent.
							if ( si.IPAddress.Equals(addr) )
							{
								si.Socket.SendTo(data, multicastSendEndPoint);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Each call adds at most one new address and removes at most one vanished address, so
		/// several interface changes need several calls.
		/// </summary>
		public void OnNetworkChanged()
		{
			lock(m_MulticastSendSocketList)
			{
				// check for IP addresses that exist in machine's currently available network interfaces, but not in our list, and add them to our list
				List<System.Net.IPAddress> addrList = IPHelpers.GetAvailableIPAddresses(MulticastOnLocalHost);
				foreach ( IPAddress ipAddr in addrList )
				{
					if ( !m_MulticastSendSocketList.Exists( si => si.IPAddress.Equals(ipAddr)) )
					{
						if ( !m_MulticastSendSocketList.Exists( si => si.IPAddress.Equals(ipAddr)) )
						{
							AddSendSocket(ipAddr);
							// Leaving here keeps the list from being modified while the
							// enumeration continues.
							break;
						}
					}
				}
				
				// check for IP addresses that exist in our list, but no longer exist in our machine's currently available network interfaces, and remove them from our list
				foreach ( SocketInfo si in m_MulticastSendSocketList )
				{
					if ( !addrList.Exists( ip => ip.Equals(si.IPAddress) ) )
					{
						si.Socket.Close();
						RemoveSendSocket(si.IPAddress);
						// RemoveSendSocket changes the list being enumerated; continuing the
						// foreach after it would throw InvalidOperationException.
						break;
					}
				}
			}
		}
		
		private void AddSendSocket(IPAddress ipAddr)
		{
			System.Net.Sockets.Socket multicastSendSocket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			// The TTL is read when the socket is created, so changing MulticastTTL later only
			// affects sockets added afterwards.
			multicastSendSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastTimeToLive, m_MulticastSendTTL);
			multicastSendSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastInterface, ipAddr.GetAddressBytes());
			m_MulticastSendSocketList.Add(new SocketInfo(multicastSendSocket, ipAddr));
		}
		
		private void RemoveSendSocket(IPAddress ipAddr)
		{
			// Removes every entry for the address, though the add path creates only one per
			// address.
			m_MulticastSendSocketList.RemoveAll(si => si.IPAddress.Equals(ipAddr));
		}
	}
}
