/*
 * Joins an IPv4 multicast group on a bound UDP port and passes each datagram it receives to the
 * subscribed handlers on a background thread of its own. Start needs a non-negative port, set with
 * Start(int) or the property. It parses the group address, binds the socket and joins the group on
 * each IPv4 address that IPHelpers returns, then launches the thread. The receive loop runs while
 * the started flag is set. Stop clears the flag and closes the socket. OnNetworkChanged shares the
 * joined-address list with Start under a lock and joins the group on addresses it has not seen
 * before.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace Ixmebex
{
	/// <summary>
	/// Class for receiving IP multicast data
	/// </summary>
	public class IPMulticastReceiver : IDisposable
	{
		private int			m_nMaxMulticastReceiveSize = 4096;
		private string		m_MultiCastGroupDottedAddress = "230.229.228.227";
		private int			m_MulticastReceivePort = -1;
		private ReceivedIPMulticastDelegate m_ReceivedIPMulticastHandlers = null;		// Observer callback list 
		private Thread m_ReceiveThread = null;
		private IPAddress	m_MulticastGroupIPAddr = null;
		private Socket m_MulticastReceiveSocket = null;
		private bool m_bIsStarted = false;
		private List<IPAddress>	m_CurrentlyAvailableIPAddresses = new List<IPAddress>();
		
		private bool m_bMulticastOnLocalHost = true;		// whether to multicast on the local host 127.0.0.1

		#region Events

		/// <summary>
		/// Delegate for getting notification of datagram receipt
		/// </summary>
		public delegate void ReceivedIPMulticastDelegate(byte[] data);
		/// <summary>
		/// Event to get notification from a received datagram
		/// </summary>
		public event ReceivedIPMulticastDelegate ReceivedIPMulticastEvent
		{
			// A lock-free compare-and-swap loop: it combines the handler into a snapshot and
			// retries if another thread replaced the field in the meantime, so concurrent
			// subscriptions are not lost.
			add
			{
				ReceivedIPMulticastDelegate oldHandler;
				ReceivedIPMulticastDelegate assumed;
				oldHandler = m_ReceivedIPMulticastHandlers;
				do
				{
					assumed = oldHandler;
					ReceivedIPMulticastDelegate newHandler = (ReceivedIPMulticastDelegate)System.Delegate.Combine(assumed, value);
					oldHandler = System.Threading.Interlocked.CompareExchange<ReceivedIPMulticastDelegate>(ref m_ReceivedIPMulticastHandlers, newHandler, assumed);
				} while (!object.ReferenceEquals(oldHandler, assumed));
			}

			// Mirrors add: it retries the removal until the exchange sees an unchanged snapshot.
			remove
			{
				ReceivedIPMulticastDelegate oldHandler;
				ReceivedIPMulticastDelegate removed;
				oldHandler = m_ReceivedIPMulticastHandlers;
				do
				{
					removed = oldHandler;
					ReceivedIPMulticastDelegate newHandler = (ReceivedIPMulticastDelegate)System.Delegate.Remove(removed, value);
					oldHandler = System.Threading.Interlocked.CompareExchange<ReceivedIPMulticastDelegate>(ref m_ReceivedIPMulticastHandlers, newHandler, removed);
				} while (!object.ReferenceEquals(oldHandler, removed));
			}
		}
		
		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Maximum size of a Multicast PDU
		/// </summary>
		public int MaxMulticastReceiveSize
		{
			get { return m_nMaxMulticastReceiveSize; }
			set { m_nMaxMulticastReceiveSize = value; }
		}
		/// <summary>
		/// Multicast group
		/// </summary>
		public string MultiCastGroupDottedAddress
		{
			get { return m_MultiCastGroupDottedAddress; }
			set { m_MultiCastGroupDottedAddress = value; }
		}
		/// <summary>
		/// Multicast receive port
		/// </summary>
		public int MulticastReceivePort
		{
			get { return m_MulticastReceivePort; }
			set { m_MulticastReceivePort = value; }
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
		/// Constructor
		/// </summary>
		public IPMulticastReceiver()
		{
		}
		
		/// <summary>
		/// dispose of resources
		/// </summary> 
		public void Dispose()
		{
			if (m_MulticastReceiveSocket != null) Stop();
		}

		/// <summary>
		/// Start
		/// </summary> 
		/// <param name="nPortToUse"></param>
		public void Start(int nPortToUse)
		{
			m_MulticastReceivePort = nPortToUse;
			Start();
			
		}
		/// <summary>
		/// Start
		/// </summary> 
		public void Start()
		{
			// The default port of -1 makes Start return without creating a socket or thread, so
			// Dispose then skips Stop because the socket is still null.
			if (m_MulticastReceivePort < 0 ) return;
			
			// An address string that cannot be parsed throws here, before any socket exists.
			m_MulticastGroupIPAddr = System.Net.IPAddress.Parse(m_MultiCastGroupDottedAddress);

			m_MulticastReceiveSocket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, m_MulticastReceivePort);
			// Binding to IPAddress.Any on the port lets datagrams arriving on any local interface
			// reach this one socket.
			m_MulticastReceiveSocket.Bind(localEndPoint);
			
			lock(m_CurrentlyAvailableIPAddresses)
			{
				try
				{
					// Storing the list lets OnNetworkChanged tell which addresses have already
					// joined.
					m_CurrentlyAvailableIPAddresses = IPHelpers.GetAvailableIPAddresses(MulticastOnLocalHost);

					foreach ( IPAddress ipAddr in m_CurrentlyAvailableIPAddresses )
					{
						// The socket and group are IPv4, so other address families are skipped.
						if ( ipAddr.AddressFamily == AddressFamily.InterNetwork)
						{
							System.Net.Sockets.MulticastOption optionValue = 
								new System.Net.Sockets.MulticastOption(m_MulticastGroupIPAddr, ipAddr);
							
							m_MulticastReceiveSocket.SetSocketOption(
								System.Net.Sockets.SocketOptionLevel.IP,
								System.Net.Sockets.SocketOptionName.AddMembership, optionValue);
						}
					}
				} 
				catch(Exception ex)
				{
					// A failed join is only logged, and the receive thread is started anyway.
					WindowsEvent.Log(ex);
				}
			}
            			
			m_ReceiveThread = new Thread(this.ReceiveThread);
			// As a background thread it does not keep the process alive at exit.
			m_ReceiveThread.IsBackground = true;
			m_ReceiveThread.Priority = ThreadPriority.Highest;
			// The flag is set before the thread starts, so the loop's first check sees true.
			m_bIsStarted = true;
			m_ReceiveThread.Start();
		}
		/// <summary>
		/// Stop
		/// </summary> 
		public void Stop()
		{
			// The loop sees the cleared flag only after Receive returns; closing the socket makes
			// a blocked Receive throw, and the thread's catch logs that.
			m_bIsStarted = false;
			m_MulticastReceiveSocket.Close();
		}

		public void OnNetworkChanged()
		{
			lock(m_CurrentlyAvailableIPAddresses)
			{
				try
				{
					List<IPAddress> addrList = IPHelpers.GetAvailableIPAddresses(MulticastOnLocalHost);
					
					foreach ( IPAddress ipAddr in addrList )
					{
						if ( ipAddr.AddressFamily == AddressFamily.InterNetwork)
						{
							// Only addresses missing from the list are joined, so an address is
							// never added twice.
							if ( !m_CurrentlyAvailableIPAddresses.Exists((addr) => { return addr.Equals(ipAddr); }) )
							{
								System.Net.Sockets.MulticastOption optionValue = 
									new System.Net.Sockets.MulticastOption(m_MulticastGroupIPAddr, ipAddr);
								
								m_MulticastReceiveSocket.SetSocketOption(
									System.Net.Sockets.SocketOptionLevel.IP,
									System.Net.Sockets.SocketOptionName.AddMembership, optionValue);

								m_CurrentlyAvailableIPAddresses.Add(ipAddr);
								// The break joins at most one new address per call. If two
								// interfaces appear at once, the second is joined on a later call.
								break;
							}
						}
					}
				} 
				catch(Exception ex)
				{
					WindowsEvent.Log(ex);
				}
			}
		}
		
		private void ReceiveThread()
		{
			try
			{
				while (m_bIsStarted) 	// i.e. is Started
				{
					// A fresh buffer each time lets handlers keep the array after returning. It is
					// cut to the datagram's length, so handlers get only the received bytes.
					byte[] data = new byte[m_nMaxMulticastReceiveSize];
					
					// Receive blocks until a datagram arrives and returns its length. For example,
					// a 100-byte datagram in the 4096-byte buffer gives nReceived = 100, and the
					// resize leaves a 100-byte array.
					int nReceived = m_MulticastReceiveSocket.Receive(data);
					Array.Resize(ref data, nReceived);
						
					if (m_ReceivedIPMulticastHandlers != null) 
					{
						m_ReceivedIPMulticastHandlers(data);
					}
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			finally
			{
				// This runs whether the loop ended because the flag was cleared or because of an
				// exception, so the socket is closed in both cases.
				m_MulticastReceiveSocket.Close();
			}
		}
	}
}
