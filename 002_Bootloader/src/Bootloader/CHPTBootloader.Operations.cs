using System;
using System.Threading;
using System.Text;
using Ixmebex.Communication;
using Ixmebex.EthernetPorts;

namespace Bootloader
{
	// The rest of CHPTBootLoader: construction, application details and the public IBootloader
	// operations composed from the packet helpers in CHPTBootloader.cs.
	// Assumed packet codes of the bootloader protocol (the repo holds none for these):
	//   4  application details, old-style header     20  application details, new-style header
	//   5  erase application [slot]                   7  set running application [slot]
	// Every reply is a packet whose first data byte is 0 for success.
	public partial class CHPTBootLoader
	{
		const byte APPDETAILS_OLD = 4;		// assumed
		const byte APPDETAILS_NEW = 20;		// assumed
		const byte ERASE_APP = 5;			// assumed
		const byte SET_RUNNING_APP = 7;		// assumed
		const byte BOOTLOADER_SLOT = 0xFF;	// assumed: init packet slot number that addresses the bootloader
		const int SERIAL_DOWNLOAD_PACKET_SIZE = 128;	// assumed: packet size on a serial line
		const int VERSION_TEXT_LEN = 52;

		string[] m_AppDetails;
		int[] m_AppLength;
		int[] m_AppCRC;

		void Construct(bool bBreakEnabled, ICommunicationDevice commsdevice, bool biWand, int nBreakLength, bool bBreakUNLKEnabled)
		{
			m_bEnableBreak = bBreakEnabled;
			m_bEnableUNLKBreak = bBreakUNLKEnabled;
			m_CommsInterface = commsdevice;
			m_commsdeviceForDestructor = commsdevice;
			m_biWand = biWand;
			m_nBreakLength = nBreakLength;
			m_ewh = new EventWaitHandle(false, EventResetMode.AutoReset);
			m_pProgData = new byte[MAXSIZE + 1];
			m_PacketData = new byte[0];
			m_DownloadBaudRate = 9600;
			mDownloadPacketSize = SERIAL_DOWNLOAD_PACKET_SIZE;
			m_PacketTimeOutMS = NORMAL_PACKET_TIMEOUT_TICKS;
			m_BootLoaderVersion = "";

			// Assumed: CRC-8 with polynomial 0x07 (x^8+x^2+x+1), MSB first, initial value 0.
			m_ucCRC8Table = new byte[256];
			for (int i = 0; i < 256; i++)
			{
				int crc = i;
				for (int bit = 0; bit < 8; bit++)
				{
					crc = (crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1;
				}
				m_ucCRC8Table[i] = (byte) crc;
			}
		}

		void UseDevice(ICommunicationDevice commsdevice)
		{
			m_CommsInterface = commsdevice;
			m_commsdeviceForDestructor = commsdevice;
			if (m_CommsInterface.GetType() == typeof (UDPPort) || m_CommsInterface.GetType() == typeof (AsynchronousNetworkClient))
			{
				m_PacketTimeOutMS = NORMAL_PACKET_TIMEOUT_TICKS_WIFI;
			}
		}

		// Sends one framed packet and waits for its reply; m_PacketData holds the reply afterwards.
		bool SendCommandPacket(byte nType, params byte [] data)
		{
			byte [] packet = new byte[data.Length + 6];
			packet[0] = SYNC_WORD0;
			packet[1] = SYNC_WORD1;
			packet[2] = nType;
			packet[3] = (byte) (data.Length >> 8);
			packet[4] = (byte) data.Length;
			Array.Copy(data, 0, packet, 5, data.Length);
			byte crc = 0;
			for (int index = 2; index < packet.Length - 1; index ++)
			{
				crc = m_ucCRC8Table[packet[index] ^ crc];
			}
			packet[packet.Length - 1] = crc;
			m_CommsInterface.Transmit(packet);
			return ReceiveAck();
		}

		// Assumed reply: status, bootloader firmware version, number of slots, running slot,
		// bootloader text (52), then per slot: length (4, big-endian), CRC8 (1), version text (52).
		bool GetApplicationDetailsWorker()
		{
			SendSerialBreak();
			if (!SendCommandPacket(m_bNewStyleBootloading ? APPDETAILS_NEW : APPDETAILS_OLD) || m_PacketData.Length < 4 + VERSION_TEXT_LEN)
			{
				SendProgressMessage("Failed to get application details");
				return false;
			}
			m_BootloaderFirmwareVersion = m_PacketData[1];
			m_nSystemDefinedApplications = m_PacketData[2];
			m_SelectedApp = m_PacketData[3];
			m_BootLoaderVersion = Encoding.ASCII.GetString(m_PacketData, 4, VERSION_TEXT_LEN).TrimEnd('\0', ' ');
			m_AppDetails = new string[m_nSystemDefinedApplications];
			m_AppLength = new int[m_nSystemDefinedApplications];
			m_AppCRC = new int[m_nSystemDefinedApplications];
			int pos = 4 + VERSION_TEXT_LEN;
			for (int app = 0; app < m_nSystemDefinedApplications && pos + 5 + VERSION_TEXT_LEN <= m_PacketData.Length; app++)
			{
				m_AppLength[app] = (m_PacketData[pos] << 24) | (m_PacketData[pos + 1] << 16) | (m_PacketData[pos + 2] << 8) | m_PacketData[pos + 3];
				m_AppCRC[app] = m_PacketData[pos + 4];
				m_AppDetails[app] = Encoding.ASCII.GetString(m_PacketData, pos + 5, VERSION_TEXT_LEN).TrimEnd('\0', ' ');
				pos += 5 + VERSION_TEXT_LEN;
			}
			m_bGotAppdetailsPriorToDownload = true;
			return true;
		}

		public virtual string GetBootLoaderVersion(ICommunicationDevice commsdevice)
		{
			UseDevice(commsdevice);
			SubscribeForReceptionOnDevice();
			bool bGot = GetApplicationDetails();
			UnSubscribeForReceptionOnDevice();
			return bGot ? m_BootLoaderVersion : "";
		}

		public virtual bool GetApplicationDetails(ref string[] szAppDetails, ref int[] nLength, ref int[] nCRC, ref int nActiveSlot, ICommunicationDevice commsdevice)
		{
			UseDevice(commsdevice);
			SubscribeForReceptionOnDevice();
			bool bGot = GetApplicationDetails();
			UnSubscribeForReceptionOnDevice();
			if (bGot)
			{
				szAppDetails = m_AppDetails;
				nLength = m_AppLength;
				nCRC = m_AppCRC;
				nActiveSlot = m_SelectedApp;
			}
			return bGot;
		}

		public virtual bool DownloadApplication(int slotnumber, string filename, ICommunicationDevice commsdevice)
		{
			UseDevice(commsdevice);
			m_RequestCancel = false;
			if (!LoadFileForProgramming(filename))
			{
				SendProgressMessage("Invalid download file");
				SendErrorProgressMessage();
				return false;
			}
			bool bDone = false;
			m_OriginalBaud = m_CommsInterface.BaudRate;
			SubscribeForReceptionOnDevice();
			if ((m_bGotAppdetailsPriorToDownload || GetApplicationDetails()) && 0 != SendProgInitPacket(slotnumber, m_nSizeOfProgFile / 65536 + 1) && 0 != SetBaudRate(m_DownloadBaudRate))
			{
				bDone = DownLoadApplicationInternal(true, false, 0);
			}
			else
			{
				SendProgressMessage("Bootloader not responding");
				SendErrorProgressMessage();
			}
			m_CommsInterface.BaudRate = m_OriginalBaud;
			UnSubscribeForReceptionOnDevice();
			m_bGotAppdetailsPriorToDownload = false;
			if (bDone)
			{
				SendProgressMessage("Application downloaded to slot " + slotnumber);
			}
			return bDone;
		}

		public virtual bool EraseApplication(int slotnumber, ICommunicationDevice commsdevice)
		{
			return SendSlotCommand(ERASE_APP, slotnumber, commsdevice, "Application {0} erased", "Failed to erase application {0}");
		}

		public virtual bool SetRunningApplication(int slotnumber, ICommunicationDevice commsdevice)
		{
			return SendSlotCommand(SET_RUNNING_APP, slotnumber, commsdevice, "Application {0} set running", "Failed to set application {0} running");
		}

		bool SendSlotCommand(byte nType, int slotnumber, ICommunicationDevice commsdevice, string szDone, string szFailed)
		{
			UseDevice(commsdevice);
			SubscribeForReceptionOnDevice();
			SendSerialBreak();
			int nTimeOut = m_PacketTimeOutMS;
			m_PacketTimeOutMS = INIT_PACKET_TIMEOUT_TICKS;
			bool bDone = SendCommandPacket(nType, (byte) slotnumber);
			m_PacketTimeOutMS = nTimeOut;
			UnSubscribeForReceptionOnDevice();
			SendProgressMessage(string.Format(bDone ? szDone : szFailed, slotnumber));
			return bDone;
		}

		// The key is reduced to the unlock byte as the CRC8 of its ASCII text (assumed). Each sector
		// goes with an extended commit; a final update commit carries the CRC8 of all sectors.
		public virtual bool UpdateBootloader(string key, string Filename, ICommunicationDevice commsdevice)
		{
			UseDevice(commsdevice);
			m_RequestCancel = false;
			if (!LoadFileForProgramming(Filename))
			{
				SendProgressMessage("Invalid bootloader file");
				SendErrorProgressMessage();
				return false;
			}
			byte cUnlock = 0;
			foreach (byte b in Encoding.ASCII.GetBytes(key))
			{
				cUnlock = CRC8_SingleByte(cUnlock, b);
			}
			int nSectors = m_nSizeOfProgFile / 65536 + 1;
			byte cCRC = 0;
			for (int x = 0; x < nSectors * 65536; x++)
			{
				cCRC = CRC8_SingleByte(cCRC, m_pProgData[x]);
			}
			SubscribeForReceptionOnDevice();
			bool bDone = 0 != SendProgInitPacket(BOOTLOADER_SLOT, nSectors) && DownLoadApplicationInternal(true, true, cUnlock) && 0 != SendBootloderUpdateCommit(cCRC, cUnlock);
			UnSubscribeForReceptionOnDevice();
			SendProgressMessage(bDone ? "Bootloader updated" : "Bootloader update failed");
			return bDone;
		}
	}
}
