using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace LanleNia
{
	/// <summary>
	/// Details of a PnP device.
	/// </summary>
	public class CPnPDeviceDetails : IComparable
	{
		// Define constants
		private const String m_szREFERENCE_PROTOCOL_VERSION		= "1.0";
		private const String m_szREFERENCE_MANUFACTURER_NAME	= "Ixmebex";
		/// <summary>
		/// A value of 0 in the first 4 bytes marks an identify message. Any other type is ignored.
		/// </summary>
		private const int m_n32_MESSAGETYPEIDENTIFY				= 0x00000000;

		/// <summary>
		/// Defines the recognised types of device.
		/// </summary>
		public enum EDeviceTypes : int
		{
			Unknown			= -1,	///< Unrecognised type

			// Device types - as defined in the Device Details header files
			IxmebexPC		= 8026,	///< Ixmebex PC (old/new?)
			Lodestar		= 8084,	///< Lodestar
			HPT				= 8142,	///< HPT
			miniTCVR		= 8235,	///< miniTCVR
			ESH				= 8211,	///< ESH
			iHPT			= 8191,	///< iHPT
			TZT				= 8263,	///< TZT
			SYRINX			= 8275	///< SYRINX
		};

		/// <summary>
		/// Defines the various instances of a Lodestar that could exist
		/// </summary>
		public enum EDeviceInstances_Lodestar
		{
			Unknown					= -1,	///< Unknown / not valid
			AHRSSurfaceDualTCVR		= 0,	///< AHRS Surface comms with dual tcvrs
			AHRSSurfaceSingleTCVR	= 1,	///< AHRS Surface comms with just squitter 
			AHRSSubsea1km4Conn		= 11,	///< AHRS Subsea 1km model with 4 connectors
			AHRSSubsea1km5Conn		= 1110,	///< AHRS Subsea 1km model with 5 connectors
			AHRSSubsea3km5Conn		= 3110,	///< AHRS Subsea 3km model with 5 connectors
			AHRSSubsea5km5Conn		= 5310	///< AHRS Subsea 5km model with 5 connectors
		};
			
		/// <summary>
		/// Enumeration for current device status
		/// </summary>
		public enum EDeviceStatus
		{
			Unknown					= -1,	///< Unknown / not valid
			InBootloader			= 0,	///< Device is in bootloader
			CommandPortNotConnected	= 1,	///< Device is initialised/running but command-port isn't connected
			CommandPortConnected	= 2,	///< Device is initialised/running and command-port is connected
			Offline					= 3		///< Device is offline
		};

		/// <summary>
		/// Enumeration for UDP device status, e.g. does it support Unicast, Multicast etc.
		/// </summary>
		public enum EUDPDeviceStatus
		{
			NoUDP					= -1,	///< Unknown / not valid
			Unicast					= 0,	///< Unicast
			Multicast				= 1,	///< Multicast
			Broadcast				= 2,	///< Broadcast
		};

		/// <summary>
		/// Indicated the current known status of a device.
		/// N.B. Only discovered devices on local subnet are listed using UDP broadcast, so the connection status isn't actually part of that.
		/// </summary>
		public enum EDeviceConnectionStatus
		{
			/// <summary>
			/// Unknown is value 0, the enum default, and is also what the constructor sets.
			/// </summary>
			Unknown,				///< Unknown / not valid - just created
			FirstSeen,				///< Seen for first time
			Online,					///< Online - reguarly seen
			Offline,				///< Offline - not been seen for a while
			Reconfigured			///< Reconfigured - offline to online to offline quickly
		};

		// Device details, including discovery protocol version, manufacturer, type instance etc.
		private String m_szProtocolVersion;
		private String m_szManufacturer;
		private EDeviceTypes m_eDeviceType;
		/// <summary>
		/// One field backs HPTInstance, LodestarInstance and DeviceInstance, so all three read the
		/// same value.
		/// </summary>
		private int m_u32_DeviceInstance;
		private EDeviceStatus m_eDeviceStatus;
		private Int64 m_n64_UniqueID;
		private UInt32 m_u32_IxmebexUniqueID;
		private String m_szDeviceName;
		private IPAddress m_oSubnetMask;
		private IPAddress m_oIPAddress;
		private UInt32 m_u32_TcpPortNumber;
		private EUDPDeviceStatus m_eUDPRxDeviceStatus;
		private IPAddress m_oUDPRxAddress;
		private UInt32 m_u32UDPRxPortNumber;
		private EUDPDeviceStatus m_eUDPTxDeviceStatus;
		private IPAddress m_oUDPTxAddress;
		private UInt32 m_u32UDPTxPortNumber;
		/// <summary>
		/// Once this is set true, nothing in this class sets it back to false. A later rejected
		/// message leaves it true.
		/// </summary>
		private bool bMessageValid;

		/// <summary>
		/// Return the device type
		/// </summary>
		public EDeviceTypes DeviceType { get { return this.m_eDeviceType; } }
		/// <summary>
		/// Return the HPT device instance
		/// Validity of this data is only guaranteed if the devices is an HPT
		/// </summary>
		public int HPTInstance { get { return this.m_u32_DeviceInstance; } }
		/// <summary>
		/// Return the Lodestar device instance
		/// Validity of this data is only guaranteed if the devices is a Lodestar
		/// </summary>
		public EDeviceInstances_Lodestar LodestarInstance { get { return (EDeviceInstances_Lodestar)this.m_u32_DeviceInstance; } }

		//   Noting that different vendors will have different Device Status enums and semantics
		// either use new fields or change semantics here to match vendor device status enums.
		/// <summary>
		/// Returns current device status
		/// Meaning of status values is a Ixmebex specific thing
		/// </summary>
		public EDeviceStatus DeviceStatus
		{
			get { return this.m_eDeviceStatus; }
			set { this.m_eDeviceStatus = value; }
		}
		/// <summary>
		/// Protocol version of the discovered device
		/// Which must match CPnPDeviceDetails.szREFERENCE_PROTOCOL_VERSION for this message to be accepted and decoded.
		/// </summary>
		public String ProtocolVersion		{ get { return this.m_szProtocolVersion; } }
		/// <summary>
		/// Vendor of the discovered device
		/// Which must include CPnPDeviceDetails.szREFERENCE_MANUFACTURER_NAME for this message to be accepted and decoded
		/// </summary>
		public String Manufacturer			{ get { return this.m_szManufacturer; } }
		/// <summary>
		/// Ixmebex Unique ID
		/// </summary>
		
		public UInt32 IxmebexUID			{ get { return this.m_u32_IxmebexUniqueID; } }
		/// <summary>
		/// Vendor's Unique Identifier for this device
		/// </summary>
		public Int64 UniqueID				{ get { return this.m_n64_UniqueID; } }
		/// <summary>
		/// IP Address of the discovered device
		/// </summary>
		public IPAddress DeviceIPAddress	{ get { return this.m_oIPAddress; } }
		/// <summary>
		/// IP Address of the discovered device's subnet mask
		/// </summary>
		public IPAddress DeviceSubnetMask	{ get { return this.m_oSubnetMask; } }
		/// <summary>
		/// User-configurable name of the discovered device
		/// </summary>
		public String DeviceName			{ get { return this.m_szDeviceName; } }
		/// <summary>
		/// Discovered device's published TCP port number
		/// </summary>
		public UInt32 TCPCommandPort		{ get { return this.m_u32_TcpPortNumber; } }
        /// <summary>
        /// Discovered device's status of locating its UDP port for sending
        /// </summary>
        public EUDPDeviceStatus UDPRxStatus { get { return this.m_eUDPRxDeviceStatus; } }
        /// <summary>
        /// Discovered device's status of locating its UDP port for receiving
        /// </summary>
        public EUDPDeviceStatus UDPTxStatus { get { return this.m_eUDPTxDeviceStatus; } }
		/// <summary>
		/// Discovered device's dynamically configured UDP port number for sending
		/// Note this may be at a dynamically defined IP address - i.e. multicast or broadcast
		/// </summary>
		public UInt32 UDPRxCommandPort { get { return this.m_u32UDPRxPortNumber; } }
        /// <summary>
        /// Discovered device's dynamically configured UDP port number for receiving
        /// Note this may be at a dynamically defined IP address - i.e. multicast or broadcast
        /// </summary>
        public UInt32 UDPTxCommandPort { get { return this.m_u32UDPTxPortNumber; } }
		/// <summary>
		/// Discovered device's dynamically configured UDP port IP address to receive
		/// </summary>
		public IPAddress UDPRxAddress { get { return this.m_oUDPRxAddress; } }
		/// <summary>
		/// Discovered device's dynamically configured UDP port IP address to send to
		/// </summary>
		public IPAddress UDPTxAddress { get { return this.m_oUDPTxAddress; } }
		/// <summary>
		/// Are the currently stored details for this device considered to be valid?
		/// N.B. Set to true once an identify message has been successfully decoded
		/// </summary>
		public bool IsMessageValid			{ get { return this.bMessageValid; } }

		// Statistical data about the device
		private DateTime m_oUtcTimeFirstSeen;
		private DateTime m_oUtcTimeLastSeen;
		private int m_n32_NumberOfIdentifyMessagesReceived;
		private EDeviceConnectionStatus m_oConnectionStatus;
		/// <summary>
		/// Returns when the device was first seen, in UTC
		/// </summary>
		public DateTime UtcTimeFirstSeen	{ get { return this.m_oUtcTimeFirstSeen; } }
		/// <summary>
		/// Returns when the device was last seen, in UTC
		/// </summary>
		public DateTime UtcTimeLastSeen
		{
			get { return this.m_oUtcTimeLastSeen; }
			set { this.m_oUtcTimeLastSeen = value; }
		}
		/// <summary>
		/// Returns count of number of identify messages that have been seen from this device
		///  This number can be set back to zero periodically to see if devices are still there.
		/// </summary>
		public int NumberOfIdentifyMessagesReceived
		{
			get { return this.m_n32_NumberOfIdentifyMessagesReceived; }
			set { this.m_n32_NumberOfIdentifyMessagesReceived = value; }
		}
		/// <summary>
		/// Returns the current known connection status of the device
		/// </summary>
		public EDeviceConnectionStatus ConnectionStatus
		{
			get { return this.m_oConnectionStatus; }
			set { this.m_oConnectionStatus = value; }
		}

		/// <summary>
		/// General-learning index of the particular device - use in whatever way you see fit
		/// </summary>
		public int					DeviceIndex
		{ 
			get { return this.m_n32_DeviceIndex;  }
			set { this.m_n32_DeviceIndex = value; }
		}
		private int m_n32_DeviceIndex;
		
		/// <summary>
		/// Specific-learning index of the particular single device - use in whatever way you see fit
		/// </summary>
		public int DeviceInstance
		{
			get { return this.m_u32_DeviceInstance;  }
			set { this.m_u32_DeviceInstance = value; }
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		public CPnPDeviceDetails()
		{
			// Initially make strings invalid
			this.m_szProtocolVersion = "0.0";
			this.m_szManufacturer = "Unknown";
			this.m_eDeviceType = EDeviceTypes.Unknown;
			// -1 matches Unknown in EDeviceInstances_Lodestar, so LodestarInstance reads Unknown
			// before a decode.
			this.m_u32_DeviceInstance = -1;
			this.m_eDeviceStatus = EDeviceStatus.Unknown;
			this.m_n64_UniqueID = 0;
			this.m_u32_IxmebexUniqueID = 0;
			this.m_szDeviceName = "Unknown";
			this.m_oSubnetMask = IPAddress.Parse("0.0.0.0");
			this.m_oIPAddress = IPAddress.Parse("0.0.0.0");
			this.m_u32_TcpPortNumber = 0;
			// First-seen has no setter, so it stays at the construction time. Only last-seen can
			// be moved afterwards.
			this.m_oUtcTimeFirstSeen = DateTime.UtcNow;
			this.m_oUtcTimeLastSeen  = DateTime.UtcNow;
			this.m_n32_NumberOfIdentifyMessagesReceived = 0;
			this.m_oConnectionStatus = EDeviceConnectionStatus.Unknown;
			this.m_n32_DeviceIndex = -1;
			this.bMessageValid = false;
		}
	
		/// <summary>
		/// Decodes received Identify message into relevant structures
		/// </summary>
		/// <param name="aby_ReceivedData"></param>
		/// <returns></returns>
		public void DecodeFromBytes(byte[] aby_ReceivedData, int n32_offsetIndex)
		{
			// Offsets below are relative to n32_offsetIndex. The fixed part is 104 bytes: type 4,
			// version 4, manufacturer 16, device type 4, instance 4, status 4, 64-bit ID 8, 32-bit
			// ID 4, name 32, mask 4, IP 16, TCP port 4. Two optional UDP blocks of 24 bytes each
			// bring the total to 152. A shorter buffer makes Array.Copy or GetString throw partway
			// through, and any fields already set keep their new values.
			int n32_ByteOffset = 0;
			byte[] by_ShortByteArray = new byte[4];
			byte[] by_FullByteArray = new byte[8];
			ASCIIEncoding oASCIIEncoder = new ASCIIEncoding();

			// Decode message type
			Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
			// Integer fields arrive most significant byte first. BitConverter reads in host order,
			// so the bytes are reversed on little-endian hosts. For example, 00 00 1F 94 gives
			// 8084 (Lodestar).
			if (BitConverter.IsLittleEndian)
				Array.Reverse(by_ShortByteArray);
			int n32_MessageType = BitConverter.ToInt32(by_ShortByteArray, 0);
			n32_ByteOffset += 4;

			// N.B. Ignore message type 1 (configure) and only use type 0 (identify) messages
			if (n32_MessageType != m_n32_MESSAGETYPEIDENTIFY)
				return;


			// Get protocol version
			// Verify long as first 4 characters are as expected
			String szProtocolVersion = oASCIIEncoder.GetString(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, 4);
			// Trailing NUL padding is removed so that a padded "1.0" still matches. Any other text
			// fails the exact comparison.
			szProtocolVersion = szProtocolVersion.TrimEnd('\0');
			if (szProtocolVersion != m_szREFERENCE_PROTOCOL_VERSION)
				return;
			this.m_szProtocolVersion = szProtocolVersion;
			n32_ByteOffset += 4;

			// Get manufacturer name
			String szManufacturer = oASCIIEncoder.GetString(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, 16);
			// The text is cut at the first NUL, so bytes after it are ignored.
			int n32_FirstNulCharIndex = szManufacturer.IndexOf('\0');
			if (n32_FirstNulCharIndex >= 0)
				szManufacturer = szManufacturer.Remove(n32_FirstNulCharIndex);
			// This is a substring match, so any name that contains the reference, for example with
			// a suffix, passes. The comparison is case-sensitive.
			if (szManufacturer.Contains(m_szREFERENCE_MANUFACTURER_NAME) == false)
				return;
			this.m_szManufacturer = szManufacturer;
			n32_ByteOffset += 16;

			// Get device type
			Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(by_ShortByteArray);
			// The value is cast without a range check, so a code missing from EDeviceTypes becomes
			// an undefined enum value rather than Unknown. Device status and UDP status are cast
			// the same way.
			this.m_eDeviceType = (EDeviceTypes)BitConverter.ToInt32(by_ShortByteArray, 0);
			n32_ByteOffset += 4;

			// Get device instance
			Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(by_ShortByteArray);
			this.m_u32_DeviceInstance = BitConverter.ToInt32(by_ShortByteArray, 0);
			n32_ByteOffset += 4;

			// Get device status
			Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(by_ShortByteArray);
			this.m_eDeviceStatus = (EDeviceStatus)BitConverter.ToInt32(by_ShortByteArray, 0);
			n32_ByteOffset += 4;

			// Get 64-bit unique ID
			Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_FullByteArray, 0, 8);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(by_FullByteArray);
			this.m_n64_UniqueID = BitConverter.ToInt64(by_FullByteArray, 0);
			n32_ByteOffset += 8;

			// Get 32-bit unique ID
			Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(by_ShortByteArray);
			this.m_u32_IxmebexUniqueID = BitConverter.ToUInt32(by_ShortByteArray, 0);
			n32_ByteOffset += 4;

			// Get device name
			this.m_szDeviceName = oASCIIEncoder.GetString(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, 32);
			n32_ByteOffset += 32;

			// Get subnet mask
			Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
			// No reversal here, because IPAddress(byte[]) takes bytes in network order. A 4-byte
			// array gives an IPv4 address.
			this.m_oSubnetMask = new IPAddress(by_ShortByteArray);
			n32_ByteOffset += 4;

			// Get IP address
			Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
			this.m_oIPAddress = new IPAddress(by_ShortByteArray);
			// The IP field takes 16 bytes, but only its first 4 are read, as IPv4. The other 12
			// are skipped.
			n32_ByteOffset += 16;

			// Get TCP port number
			Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(by_ShortByteArray);
			this.m_u32_TcpPortNumber = BitConverter.ToUInt32(by_ShortByteArray, 0);
			n32_ByteOffset += 4;

			// Get UDP port & IP address, only if we haven't reached the end of the message with no msg type further message versions
			if (n32_ByteOffset + n32_offsetIndex < aby_ReceivedData.Length) {

				// Get UDP device status
				Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
				if (BitConverter.IsLittleEndian)
					Array.Reverse(by_ShortByteArray);
				// The first UDP block on the wire fills the Tx fields and the second fills the Rx
				// fields.
				this.m_eUDPTxDeviceStatus = (EUDPDeviceStatus)BitConverter.ToInt32(by_ShortByteArray, 0);
				n32_ByteOffset += 4;

				// Get UDP IP address
				Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
				this.m_oUDPTxAddress = new IPAddress(by_ShortByteArray);
				// As with the device IP, only the first 4 of these 16 bytes are used.
				n32_ByteOffset += 16;

				// Get UDP port
				Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
				if (BitConverter.IsLittleEndian)
					Array.Reverse(by_ShortByteArray);
				this.m_u32UDPTxPortNumber = BitConverter.ToUInt32(by_ShortByteArray, 0);
				n32_ByteOffset += 4;


				// Get UDP device status
				Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
				if (BitConverter.IsLittleEndian)
					Array.Reverse(by_ShortByteArray);
				this.m_eUDPRxDeviceStatus = (EUDPDeviceStatus)BitConverter.ToInt32(by_ShortByteArray, 0);
				n32_ByteOffset += 4;

				// Get UDP IP address
				Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
				this.m_oUDPRxAddress = new IPAddress(by_ShortByteArray);
				n32_ByteOffset += 16;

				// Get UDP port
				Array.Copy(aby_ReceivedData, n32_ByteOffset + n32_offsetIndex, by_ShortByteArray, 0, 4);
				if (BitConverter.IsLittleEndian)
					Array.Reverse(by_ShortByteArray);
				this.m_u32UDPRxPortNumber = BitConverter.ToUInt32(by_ShortByteArray, 0);
				n32_ByteOffset += 4;
			}

			// Count this identify message
			this.m_n32_NumberOfIdentifyMessagesReceived++;

			// Finally mark message as valid
			this.bMessageValid = true;
		}

		/// <summary>
		/// Compares a CDeviceDetails object with this instance.  
		/// Used for sorting lists of detected devices
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public int CompareTo(Object obj)
		{
			// Sorts by UniqueID in descending order, and equal IDs compare as 0. An argument of
			// another type throws InvalidCastException, and null throws NullReferenceException.
			CPnPDeviceDetails oDeviceDetails = (CPnPDeviceDetails)obj;
			if (this.UniqueID < oDeviceDetails.UniqueID)
				return 1;
			if (this.UniqueID > oDeviceDetails.UniqueID)
				return -1;
			return 0;
		}


		/// <summary>
		/// Updates a detected device's details.  
		/// Ixmebex devices can be configured over TCP, so their details can be changed without the device being re-initialised (rebooted)
		/// This function allows for the original detected device instance to be updated correctly, whilst maintaining the same array index 
		/// it was detected at
		/// </summary>
		public void UpdateDetails(CPnPDeviceDetails mNewDetails)
		{
			// Update just the values that can really be updated in the field!
			this.m_oIPAddress         = mNewDetails.DeviceIPAddress;
			this.m_oSubnetMask        = mNewDetails.DeviceSubnetMask;
			this.m_szDeviceName       = mNewDetails.DeviceName;
			this.m_eDeviceStatus      = mNewDetails.DeviceStatus;
		}
	}
}
