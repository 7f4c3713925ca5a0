/*
 * Drives a firmware download to a device bootloader over a serial or network ICommunicationDevice.
 * An S2/S3 S-record file is parsed into a 0xFF-filled image buffer, then sent as fixed-size data
 * packets sector by sector, and each 65536-byte sector can be confirmed by a commit packet
 * carrying its CRC8. Every outgoing frame is two sync bytes, a type byte, a big-endian 16-bit
 * payload length, the payload and a CRC8 over everything after the sync bytes. Replies arrive on
 * the device's reception callback, where a byte-wise state machine rebuilds one frame, checks its
 * CRC and signals the wait handle that GetPacket blocks on, so each send is followed by ReceiveAck
 * before the next one. Progress percentages and status text go out through subscriber delegates,
 * and a cancel flag is polled between packets.
 */
using System;
using System.Threading;
using System.IO;
using System.Text;
using Ixmebex.Communication;
using Ixmebex.EthernetPorts;

namespace Bootloader
{
	public partial class CHPTBootLoader : IBootloader, IDisposable
	{
		/// <summary>
		/// Every frame starts with these two bytes, and EventHandler hunts for them before it reads
		/// a type and length.
		/// </summary>
		const byte SYNC_WORD0 = 0xAA;
		const byte SYNC_WORD1 = 0xBF;
		/// <summary>
		/// Packet lengths count 2 sync bytes, type, 2 length bytes, payload and 1 CRC byte: a
		/// commit is 5 + 2 + 1 = 8, an init is the same, a baud packet is 5 + 1 + 1 = 7, and a data
		/// packet is 5 + 4 address bytes + 1 = 10 plus its data.
		/// </summary>
		const int COMMIT_LEN = 2;
		const int COMMIT_PACKETLEN = 8;
		const int DATA_PACKETLEN = 10;
		const int INIT_LEN = 2;
		const int INIT_TOTALLEN = 8;
		const int BAUD_LEN = 1;
		const int BAUD_PACKETLEN = 7;
		/// <summary>
		/// Serves both as the count of image bytes set to 0xFF before loading and as the mask
		/// applied to every S-record address, so loaded addresses fall in 0..0x1FFFFF.
		/// </summary>
		const int MAXSIZE = 0x1fffff;
		/// <summary>
		/// Per-packet retry budget on serial links; network links use the larger wifi count
		/// instead.
		/// </summary>
		const int ATTEMPTS = 5;
		const int NUM_PACKET_RETRIES_WIFI = 100;
		const int NEW_DOWNLOAD_PACKET_SIZE = 512;
		/// <summary>
		/// Passed as milliseconds to WaitOne in GetPacket; the longer init value applies only while
		/// waiting for the init packet's ack.
		/// </summary>
		const int INIT_PACKET_TIMEOUT_TICKS = 20000;
		const int NORMAL_PACKET_TIMEOUT_TICKS = 5000;
		const int NORMAL_PACKET_TIMEOUT_TICKS_WIFI = 2000;
		/// <summary>
		/// Pause after each received packet, taken in GetPacket on network links only.
		/// </summary>
		const int InterPacketGapMS = 20;
		const int defaultBreakLength = 300;
		const int GOODBYE_BREAKLENGTH = 100;
		/// <summary>
		/// GetIBootloaderVersion joins these after the fixed prefix, giving 6G Bootloader 1.1.2.9.
		/// </summary>
		const int bootloaderMajorVersion = 1;
		const int bootloaderMinorVersion = 1;
		const int bootloaderDotVersion = 2;
		const int bootloaderBuildVersion = 9;

		/// <summary>
		/// Selects the message header style. GetApplicationDetails flips it to retry, network
		/// downloads force it on, and it also lengthens the post-break wait in SendSerialBreak.
		/// </summary>
		bool m_bNewStyleBootloading;
		int m_BootloaderFirmwareVersion;
		/// <summary>
		/// Multicast delegates built by the Subscribe methods; progress events carry a percentage,
		/// status events carry text.
		/// </summary>
		Ixmebex.Communication.ReceiveData m_ProgressEvent;
		Ixmebex.Communication.ReceiveData m_StatusEvent;
		/// <summary>
		/// ExitBootloader sends its goodbye break on this field, not on m_CommsInterface.
		/// </summary>
		ICommunicationDevice m_commsdeviceForDestructor;
		bool m_bGotAppdetailsPriorToDownload;

		ICommunicationDevice m_CommsInterface;	// Serial/network port passed to dll

		/// <summary>
		/// CRC8 lookup table. Each step replaces the running CRC with the entry at crc XOR next
		/// byte, so the table needs 256 entries.
		/// </summary>
		byte [] m_ucCRC8Table;
		/// <summary>
		/// Reply wait in milliseconds used by GetPacket, switched between the init and normal
		/// values by SendProgInitPacket.
		/// </summary>
		int m_PacketTimeOutMS;
		/// <summary>
		/// When set, SendSerialBreak neither breaks nor resets the baud rate.
		/// </summary>
		bool m_bBreakTempDisable;
		/// <summary>
		/// iWand mode. Only then does ExitBootloader send a goodbye break, and it clears this flag
		/// so the break is sent once.
		/// </summary>
		bool m_biWand;
		
		Ixmebex.Communication.ReceiveData m_ReceiveData;		// Called to handle data received from comms port

		// Used to assemble a packet coming in
    	byte [] m_PacketData;
		int m_PacketType;
		int m_PacketSize;
		/// <summary>
		/// Payload bytes still expected while in state 5; when it reaches zero the machine moves on
		/// to the CRC byte.
		/// </summary>
		int m_PacketCntDown;
		/// <summary>
		/// Running CRC8 of the type, length and payload of the frame being received.
		/// </summary>
		byte m_PacketCRC;
		int m_PacketDataIndex;
		/// <summary>
		/// Set by EventHandler when a frame's CRC matches and cleared by GetPacket once it takes
		/// the frame. GetPacket tests this flag, not the WaitOne result.
		/// </summary>
		bool m_bPacketReady;
		/// <summary>
		/// Receive state: 0 awaits the first sync byte, 1 the second sync byte, 2 the type, 3 the
		/// length high byte, 4 the length low byte, 5 the payload and 6 the CRC. GetPacket resets
		/// it to 0 after every wait.
		/// </summary>
		int m_PacketState;

		/// <summary>
		/// Sum of the data bytes of all loaded records, not the highest address, so gaps between
		/// records are not counted. It sets the sector count and bounds the version scan.
		/// </summary>
		int m_nSizeOfProgFile;
		/// <summary>
		/// Polled between packets by the download loop, which clears it when it aborts.
		/// </summary>
		bool m_RequestCancel;
		string m_BootLoaderVersion;
		bool m_bEnableBreak;
		bool m_bEnableUNLKBreak;
		int m_nBreakLength;
		int m_OriginalBaud;
		int m_bNewCommsDeviceEnabled;
		int mDownloadPacketSize;
		int m_nSystemDefinedApplications;
		int m_SelectedApp;
		bool m_bUserCommPort;
		/// <summary>
		/// Signalled by EventHandler on a good frame and waited on by GetPacket.
		/// </summary>
		System.Threading.EventWaitHandle m_ewh;

		/// <summary>
		/// Program image indexed by address minus the first record's address; bytes no record sets
		/// stay 0xFF.
		/// </summary>
		byte [] m_pProgData;
		/// <summary>
		/// Rate stored by SetDownloadBaudRate and applied to the local port by SetBaudRate.
		/// </summary>
		int m_DownloadBaudRate;

		public CHPTBootLoader( bool bBreakEnabled, ICommunicationDevice commsdevice, bool biWand, int nBreakLength, bool bBreakUNLKEnabled)
		{
			Construct( bBreakEnabled, commsdevice, biWand, nBreakLength, bBreakUNLKEnabled);
		}

		public CHPTBootLoader( bool bBreakEnabled, bool bBreakUNLKEnabled)
		{
			// Uses no device, iWand mode off and the default break length.
			Construct(bBreakEnabled, null, false, defaultBreakLength, bBreakUNLKEnabled);
		}

		void Destruct()
		{
			ExitBootloader();
		}

		/// <summary>
		/// Destruct and Dispose(true) both end up here. Clearing m_biWand keeps the goodbye break
		/// from being sent twice.
		/// </summary>
		public void ExitBootloader()
		{
			if (m_biWand)
			{
				if (m_commsdeviceForDestructor != null)
				{
					m_commsdeviceForDestructor.SendBreak(GOODBYE_BREAKLENGTH);
				}
				m_biWand = false;
			}
		}

		public virtual string GetIBootloaderVersion()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("6G Bootloader ");
			builder.Append(bootloaderMajorVersion);
			builder.Append(".");
			builder.Append(bootloaderMinorVersion);
			builder.Append(".");
			builder.Append(bootloaderDotVersion);
			builder.Append(".");
			builder.Append(bootloaderBuildVersion);

			return builder.ToString();
		}

		public virtual bool SubscribeForProgress(Ixmebex.Communication.ReceiveData progevent)
		{
			// Delegate.Combine appends, so subscribing the same handler twice makes it run twice,
			// and Remove takes out one occurrence. All four methods return true.
			m_ProgressEvent = (Ixmebex.Communication.ReceiveData) System.Delegate.Combine (m_ProgressEvent, progevent);
			return true;
									
		}

		public virtual bool UnSubscribeForProgress(Ixmebex.Communication.ReceiveData progevent)
		{
			m_ProgressEvent = (Ixmebex.Communication.ReceiveData) System.Delegate.Remove (m_ProgressEvent, progevent);
			return true;
		}


		public virtual bool SubscribeForStatus(Ixmebex.Communication.ReceiveData progevent)
		{
			m_StatusEvent = (Ixmebex.Communication.ReceiveData) System.Delegate.Combine (m_StatusEvent, progevent);
			return true;
									
		}

		public virtual bool UnSubscribeForStatus(Ixmebex.Communication.ReceiveData progevent)
		{
			m_StatusEvent = (Ixmebex.Communication.ReceiveData) System.Delegate.Remove (m_StatusEvent, progevent);
			return true;
		}
		
		public virtual bool CancelDownloadOperations()
		{
			// Only sets a flag. The download loop notices it after a packet attempt and aborts
			// with a User Cancelled status.
			m_RequestCancel=true;
			return true;
		}
		/// <summary>
		/// Searches the loaded image for a version tag and returns the 52 characters after it, or
		/// an empty string when neither tag form occurs. The scan stops VERSION_OFFSET bytes short
		/// of m_nSizeOfProgFile.
		/// </summary>
		private string GetFileVersion()
		{
			byte [] pVersion;
			uint x;
			StringBuilder string1 = new StringBuilder();
			uint y;

			const int VERSION_OFFSET = 56;  // from the end
			const int VERSION_LEN = 52;  // counting the nul...
			x = 0;
			int progFileSizeIgnoreTrailer = m_nSizeOfProgFile - VERSION_OFFSET;

			while (x < progFileSizeIgnoreTrailer)
			{
				pVersion = m_pProgData;
                // Plain ASCII tag @(#); the 52 bytes right after it are taken as they are,
                // including any nul.
                if (pVersion[x] == '@' && pVersion[x + 1] == '(' && pVersion[x + 2] == '#' && pVersion[x + 3] == ')')
                {
                    for (y =0; y<VERSION_LEN; y++)
					{
						string1.AppendFormat("{0}", Convert.ToChar(m_pProgData[x+4+y]));
					}
					return string1.ToString();
                }
                x++;
			}

			// now look for new T6 tags
			x =  0;
			while (x < progFileSizeIgnoreTrailer)
			{
				pVersion = m_pProgData;
                // Two-byte character form of the same tag, with each character preceded by a zero
                // byte. x + 8 holds the next zero, so the text starts at x + 9 and every other
                // byte is read.
                if (pVersion[x] == '\0' && pVersion[x + 1] == '@' && pVersion[x + 2] == '\0' && pVersion[x + 3] == '(' && pVersion[x + 4] == '\0' && pVersion[x + 5] == '#' && pVersion[x + 6] == '\0' && pVersion[x + 7] == ')')
                {
					bool bPrinting = true;
					int versionReadIndex = (int)x + 9;
					uint ui =  0;
				
					for (ui=0; ui<VERSION_LEN; ui+=1)
					{
						byte c = m_pProgData[versionReadIndex];

						// Once a byte outside space..tilde is met, it and every later character
						// become spaces, so the text is cut at the first terminator while the
						// length stays 52.
						if (c < ' ' || c > '~')
						{
							bPrinting = false;
							string1.Append(" ");
						}
						else
						{
							if (bPrinting)
							{
								string1.AppendFormat("{0}", Convert.ToChar(c));
							}
							else
							{
								// Only print spaces after tags - to replace unprintable chars
								string1.Append(" ");
							}
						}
						versionReadIndex += 2; // skip over embedded zero
					}
					return string1.ToString();
				}
				x ++;
			}

			return string1.ToString();
		}

		/// <summary>
		/// Loads the file into the image and returns the tag text, also reporting version, byte
		/// count and sector count as status; for example, 70000 bytes gives 70000/65536 + 1 = 2
		/// sectors. A missing or unparsable file and a file without a tag both return Invalid file
		/// version.
		/// </summary>
		public virtual string GetFileVersion(String szFilename)
		{
			var pverstring = new StringBuilder();


			if (LoadFileForProgramming(szFilename))
			{
				String VersionRead = GetFileVersion();
				if (VersionRead.Length == 0)
				{
					SendProgressMessage("Invalid file version");
					return "Invalid file version";
				}
				else
				{
					pverstring.Remove(0, pverstring.Length);
					pverstring.Append("File Version: ");
					pverstring.Append(VersionRead);
					SendProgressMessage(pverstring.ToString());

					pverstring.Remove(0, pverstring.Length);
					pverstring.AppendFormat("Size of file {0}", m_nSizeOfProgFile);
					SendProgressMessage(pverstring.ToString());

					pverstring.Remove(0, pverstring.Length);
					pverstring.AppendFormat("Number of sectors {0}", (m_nSizeOfProgFile / 65536)+1);
					SendProgressMessage(pverstring.ToString());

					return VersionRead;
				}
			}
			else
			{
				return "Invalid file version";
			}

		}

		//
		// Handle poor/old RTT boot firmware
		//
		bool GetApplicationDetails()	// May call twice if first has illegal command error (sent with wrong known packet header)
		{
            // The first try uses the current header style. On failure the style is flipped for one
            // more try and restored only if that also fails, so a success keeps whichever style
            // worked.
            if (GetApplicationDetailsWorker())
            {
                return true;
            }
            else // If things didn't work with the current setup, try switching the message header.
            {																// e.g. for old RTT firmware
                bool oldstyle = m_bNewStyleBootloading;
                m_bNewStyleBootloading = !oldstyle;			// This should stop an infinite loop...
                if (GetApplicationDetailsWorker())
                {
                    return true;
                }
                m_bNewStyleBootloading = oldstyle;
            }
            return false;
		}

		public virtual bool SetDownloadBaudRate(int nBaudRate)
		{
			// Accepts only the seven rates SetBaudRate can encode. It just stores the rate, which
			// takes effect when SetBaudRate runs.
			switch (nBaudRate)
			{
				case 2400:
				case 4800:
				case 9600:
				case 19200:
				case 38400:
				case 57600:
				case 115200:
				    m_DownloadBaudRate = nBaudRate;
					String s = "Download baud rate changed to " + nBaudRate;
					SendProgressMessage(s);
					return true;
				default:
					return false;
			}							
	
		}


		int isdigit(UInt16 c)
		{
			// Unsigned arithmetic: for c below '0' the subtraction wraps to a huge value, so only
			// '0'..'9' pass the single <= 9 test.
			if ((c - 0x30U) <= 9)
				return 1;

			return 0;

		}

		/// <summary>
		/// Turns two hex characters into a byte value: digits subtract 0x30 and uppercase A-F
		/// subtract 0x37 (A is 0x41, giving 10). For example, '3','F' gives 3*16 + 15 = 63.
		/// </summary>
		UInt16 GetDataByte(UInt16 uppper, UInt16 lower)
		{
			UInt16 byte1;
			if (((uppper-0x30U) <= 9))
				byte1 = (UInt16)(uppper - 0x30U);
			else
				byte1 = (UInt16)(uppper - 0x37U);

			if (((lower-0x30U) <= 9))
				return (UInt16)(byte1 * 16 + ((lower - 0x30U)));
			else
				return (UInt16)(byte1 * 16 + ((lower - 0x37U)));

		}

		byte CRC8_SingleByte(byte lastcrc, byte newdata)
		{
			// One step of the table-driven CRC8 that the packet builders also write out inline.
			return m_ucCRC8Table[lastcrc ^ newdata];
		}

		void SubscribeForReceptionOnDevice()
		{
			// The handler has to be registered and old input flushed before any packet is sent,
			// because replies are only seen through EventHandler.
			m_ReceiveData = new Ixmebex.Communication.ReceiveData(EventHandler);
			m_CommsInterface.SubscribeForReception(m_ReceiveData);
			m_CommsInterface.Flush();
		
			Thread.Sleep(200); // Fails without this - always not sure why.
		}
		void UnSubscribeForReceptionOnDevice()
		{
			m_CommsInterface.UnSubscribeForReception(m_ReceiveData);
		}

		/// <summary>
		/// Commit (type 3) asks the device to accept a sector, with the sector number then the
		/// sector CRC as payload. The CRC loop covers indexes 2..6: type, both length bytes and
		/// both payload bytes. Returns 1 on ack and 0 on timeout, bad CRC or nonzero status.
		/// </summary>
		int SendCommitPacket(byte nSector, byte cSectorCrc)
		{
			byte [] packet = null;
			StringBuilder ErrorMessage = new StringBuilder();

			packet = null;



			Array.Resize<byte>(ref packet, COMMIT_PACKETLEN);

			packet[0] = SYNC_WORD0;
			packet[1] = SYNC_WORD1;
			packet[2] = 3;
			packet[3] = 0;
			packet[4] = COMMIT_LEN;
			packet[5] = nSector;
			packet[6] = cSectorCrc;
			byte crc = 0;
			int index;

			for (index = 0; index < COMMIT_LEN+3; index ++)
			{

				crc =  m_ucCRC8Table[packet[index+2] ^ crc];
			}
			packet[COMMIT_PACKETLEN-1] = crc;

			m_CommsInterface.Transmit(packet);

			if (!ReceiveAck())
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Type 18 commit for bootloader updates, with a three-byte payload of sector CRC, unlock
		/// key and sector number in that order. It is one byte longer than the plain commit, so the
		/// CRC covers six bytes and lands at index 8.
		/// </summary>
		int SendExtendedBootloadCommitPacket(byte nSector, byte cSectorCrc, byte cUnlock) 
		{ 
			byte [] packet = null;
			StringBuilder ErrorMessage = new StringBuilder();

			packet = null;

			

			Array.Resize<byte>(ref packet, COMMIT_PACKETLEN+1);

			packet[0] = SYNC_WORD0;
			packet[1] = SYNC_WORD1;
			packet[2] = 18; // o/b message type
			packet[3] = 0;
			packet[4] = COMMIT_LEN+1;

			packet[5] = cSectorCrc;	
			packet[6] = cUnlock; 
			packet[7] = nSector; 

			byte crc = 0;
			int index;

			for (index = 0; index < COMMIT_LEN+4; index ++)
			{

				crc =  m_ucCRC8Table[packet[index+2] ^ crc];
			}
			packet[COMMIT_PACKETLEN] = crc;

			m_CommsInterface.Transmit(packet);

			if (!ReceiveAck())
			{
				return 0;
			}
			return 1;
		}


		/// <summary>
		/// Data packet (type 2). The length field counts the 4 address bytes plus the data, the
		/// address is big-endian at 5..8 and the data starts at 9. For example, 512 data bytes give
		/// a length of 516 (0x02, 0x04) and a 522-byte packet.
		/// </summary>
		int SendDownLoadPacket(uint nAddress, byte [] szData)
		{
			byte [] packet = null;
			StringBuilder ErrorMessage = new StringBuilder();

			packet = null;


			int nLen = szData.Length;

			Array.Resize<byte>(ref packet, nLen + DATA_PACKETLEN);

			packet[0] = SYNC_WORD0;
			packet[1] = SYNC_WORD1;
			packet[2] = 2;
			packet[3] = (byte) ((nLen + 4) >> 8);
			packet[4 ] = (byte) (nLen + 4);

			packet[5] = (byte) (nAddress >> 24);
			packet[6] = (byte) (nAddress >> 16);
			packet[7] = (byte) (nAddress >> 8);
			packet[8] = (byte) (nAddress);

			int index;
			for (index=0; index < nLen; index ++)
			{
				packet[index + 9] = szData[index];
			}
			byte crc = 0;

			for (index = 0; index < nLen + 7; index ++)
			{
				crc =  m_ucCRC8Table[packet[index+2] ^ crc];
			}
			// After the loop index equals nLen + 7, so the CRC goes into the last byte, nLen + 9.
			packet[index + 2] = crc;

			m_CommsInterface.Transmit(packet);

			if (!ReceiveAck())
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Sends the whole image in 65536-byte sectors, size/65536 + 1 of them (100000 bytes gives
		/// 2). Each sector goes out as back-to-back data packets at flat addresses rising from 0.
		/// When bCommit is set, a commit follows carrying the CRC8 of all 65536 sector bytes, 0xFF
		/// fill included, and bBootLoader selects the extended commit with cUnlock. Returns false
		/// on cancel, exhausted retries or a failed commit.
		/// </summary>
		bool DownLoadApplicationInternal(bool bCommit, bool bBootLoader, byte cUnlock)	// Send packets to T6 bootloader firmware
		{
			int attempts;
			int nSector;
			int number_of_sectors;
			int nSectorOffset;
			int nSizeInSector;
			uint nAddress;
			int x;
			byte cSectorCrc;
			byte [] pData = null;
			StringBuilder TmpString =new StringBuilder();
			int SecRetry;
			number_of_sectors = m_nSizeOfProgFile/65536+1;
			nAddress = 0;
			attempts = ATTEMPTS;
			SecRetry = 5;

			// Network transports use the new header style, 512-byte packets and 100 retries per
			// packet.
			if (m_CommsInterface.GetType() == typeof (Ixmebex.Communication.UDPPort) || m_CommsInterface.GetType() == typeof (AsynchronousNetworkClient))
			{
				m_bNewStyleBootloading = true;
				mDownloadPacketSize = NEW_DOWNLOAD_PACKET_SIZE;
				attempts = NUM_PACKET_RETRIES_WIFI;
			}

			SendProgressMessage(0, 100);  // within sector

			nSectorOffset = 0;
			for (nSector = 0; nSector < number_of_sectors; nSector++)
			{
				// Steps through the sector until the offset passes 65535; with 512-byte packets
				// that is 128 packets covering exactly 65536 bytes.
				for (nSizeInSector = 0; nSizeInSector < 65535; nSizeInSector+=mDownloadPacketSize) 
				{
					if (attempts > 0)
					{
						while (attempts > 0)
						{

							pData = null;
						
							Array.Resize<byte>(ref pData, mDownloadPacketSize);

							// Reads past m_nSizeOfProgFile run into the 0xFF fill, so the final
							// sector is sent padded.
							Array.Copy(m_pProgData, nSectorOffset+nSizeInSector, pData, 0, mDownloadPacketSize);

							// A success refills the retry budget for the next packet; each failure
							// costs one attempt and reports a retry.
							if (0 != SendDownLoadPacket(nAddress, pData))
							{
								attempts = (m_CommsInterface.GetType() == typeof (Ixmebex.Communication.UDPPort) || m_CommsInterface.GetType() == typeof (AsynchronousNetworkClient)) ? NUM_PACKET_RETRIES_WIFI : ATTEMPTS;
								break;
							}

							if (m_RequestCancel == true)
							{
								m_RequestCancel=false;
								SendProgressMessage("User Cancelled");
								SendErrorProgressMessage();
								return false;
							}
							attempts --;

							SendProgressMessage("Retrying packet...");
						}
						
						// Running out of attempts aborts the whole download with an error progress
						// event.
						if (0 == attempts)
						{
							SendErrorProgressMessage();
							return false;
						}
					}
				 		
					nAddress += (uint) mDownloadPacketSize;

					// Progress is measured against the padded total of sectors * 65536 bytes.
					SendProgressMessage((int) nAddress, number_of_sectors * 65536);

					if (m_RequestCancel == true)
					{
						m_RequestCancel=false;
						SendProgressMessage("User Cancelled");
						SendErrorProgressMessage();
						return false;
					}
					

				}
				// calculate CRC for a sector
				cSectorCrc = 0;
				for (x = 0; x < 65536; x++)
				{	

					cSectorCrc =  m_ucCRC8Table[m_pProgData[nSectorOffset+x] ^ cSectorCrc];
				}

				// Commits are tried up to ATTEMPTS times. Either branch leaves attempts at 0 or
				// below only when every try failed.
				if (bCommit)
				{
					attempts = ATTEMPTS;
					while (true)
					{
						if (bBootLoader) 
						{
							// extended commit command supports bootloader update via unlockkey 
							if (0 != SendExtendedBootloadCommitPacket((byte) nSector, cSectorCrc, cUnlock))
							{
								break;
							}
							else
							{
								--attempts;
								SendProgressMessage("Retrying packet...");
							}
						}
						else
						{
							if (0 != SendCommitPacket((byte)nSector, cSectorCrc))
							{
								break;
							}

							attempts --;
							SendProgressMessage("Retrying packet...");
							if (0 == attempts)
							{
								break;
							}
						}

						if (attempts <= 0)
						{
							break;
						}

						
							
					}
				
					if (attempts <= 0)
					{
						bool bDownloadFailed = bBootLoader;

						// A failed plain commit re-sends the whole sector. Stepping nSector and
						// nSectorOffset back cancels the increments at the end of this pass, and
						// nAddress returns to the sector start. For example, failing sector 1 sets
						// nSectorOffset to 0 and nAddress to 65536, and the next pass redoes
						// sector 1. After five such retries the download fails; a failed extended
						// commit fails at once.
						if (!bBootLoader)
						{
							nSector--;
							nSectorOffset = nSectorOffset - 65536;
							nAddress = (uint)(nSectorOffset + 65536);
						
							SendProgressMessage("Retrying sector download");
							--SecRetry;
							if (SecRetry <= 0)
							{
								bDownloadFailed = true;
							}
							attempts = ATTEMPTS;
						}

						// On failure the bootloader is asked to set the download rate before false
						// is returned; a failed rate change also raises an error progress event.
						if (bDownloadFailed)
						{
							if (0 == SetBaudRate(m_DownloadBaudRate))
							{
								SendProgressMessage("Failed to set baud rate");
								SendErrorProgressMessage();
								return false;
							}
							SendProgressMessage("Download Failed");
							return false;
						}
					}
				}
		
				TmpString.Remove(0, TmpString.Length);
				TmpString.AppendFormat("Sector {0} downloaded", nSector);
				
				SendProgressMessage(TmpString.ToString());
				nSectorOffset += 65536;
			}
			
			SendProgressMessage(100, 100);

			return true;

		}


		/// <summary>
		/// Waits for one reply frame, whose first payload byte must be 0 for success. Any failure
		/// flushes the port so stale bytes do not feed into the next reply.
		/// </summary>
		bool ReceiveAck()
		{
			if (true == GetPacket())
			{
				if (m_PacketData[0] != 0)
				{
					SendProgressMessage("Downlink comms checksum error");
					m_CommsInterface.Flush();
					return false;
				}
				return true;
			}
			
			m_CommsInterface.Flush();
			return false;
		}

		/// <summary>
		/// Network transports skip this. With break enabled, it drops the serial port to 9600 and
		/// either sends an a line then UNLK, 100 ms apart, or a hardware break. It then waits for
		/// the device (550 ms new style, 250 ms old) and flushes; with break disabled it only sets
		/// 9600 and flushes.
		/// </summary>
		void SendSerialBreak()
		{
			if(!(m_CommsInterface.GetType() == typeof(UDPPort) || m_CommsInterface.GetType() == typeof(AsynchronousNetworkClient)))
			{
				Boolean tempDisable = m_bBreakTempDisable;


				if ((tempDisable == false) && (m_bEnableBreak == true))
				{

					m_CommsInterface.BaudRate = 9600;

					if (m_bEnableUNLKBreak == true)
					{
						byte [] EnterCommand = System.Text.Encoding.ASCII.GetBytes("a\r\n"); 
						byte [] p ;
						p = System.Text.Encoding.ASCII.GetBytes("UNLK\r\n"); 
						m_CommsInterface.Transmit(EnterCommand);
						System.Threading.Thread.Sleep(100);
						m_CommsInterface.Transmit(p);

					}
					else
						m_CommsInterface.SendBreak(m_nBreakLength);



					if (m_bNewStyleBootloading)
					{
						System.Threading.Thread.Sleep(550);
					}
					else
					{
						System.Threading.Thread.Sleep(250);  // Wait for end of break pulse and the connect menu
					}

					m_CommsInterface.Flush();
				}
				else if ((tempDisable == false) &&  (m_bEnableBreak == false)) // EM760
				{
					m_CommsInterface.BaudRate = 9600;
					m_CommsInterface.Flush();
				}
				System.Threading.Thread.Sleep(50);

			}
		}

		/// <summary>
		/// Starts a download with a break and then an init packet (type 1) holding the application
		/// number and sector count, each truncated to a byte, tried at most twice. The ack wait
		/// uses the long init timeout, and the normal per-transport timeout is restored whether or
		/// not the ack came. Returns 1 if acked, else 0.
		/// </summary>
		int SendProgInitPacket(int nAppNumber, int nSectors)
		{
			byte [] packet = null;
			StringBuilder Alfred = new StringBuilder();
			int attempts;
			int go;
			attempts = 2;

			packet = null;

			byte crc = 0;

			int index ;
			go = 0;

			while (go == 0)
			{

				SendSerialBreak();
			
				Array.Resize<byte>(ref packet, INIT_TOTALLEN);

				packet[0] = SYNC_WORD0;
				packet[1] = SYNC_WORD1;
				packet[2] = 1;  // packet type
				packet[3] =	0;
				packet[4] = INIT_LEN;
				packet[5] = (byte) nAppNumber;
				packet[6] = (byte) nSectors;
				crc = 0;

				for (index = 0; index < packet[4]+3; index ++)
				{
					crc =  m_ucCRC8Table[packet[index+2] ^ crc];
				}


				packet[7] = crc;
				m_CommsInterface.Transmit(packet);
				SendProgressMessage("Sent init packet...");
				m_PacketTimeOutMS = INIT_PACKET_TIMEOUT_TICKS;

				if (ReceiveAck())
				{
					go = 1;
				}

				if (m_CommsInterface.GetType() == typeof (Ixmebex.Communication.UDPPort) || m_CommsInterface.GetType() == typeof (AsynchronousNetworkClient))
				{
					m_PacketTimeOutMS = NORMAL_PACKET_TIMEOUT_TICKS_WIFI;
				}
				else
				{
					m_PacketTimeOutMS = NORMAL_PACKET_TIMEOUT_TICKS;
				}

				attempts --;
				if (attempts <= 0)
				{
					break;
				}
			}

			return go;

		}

		/// <summary>
		/// Type 17 commit with a CRC and unlock key as payload; the framing matches
		/// SendCommitPacket.
		/// </summary>
		int SendBootloderUpdateCommit(byte cCRC, byte cUnlockKey)
		{
			byte [] packet = null;
			StringBuilder Alfred = new StringBuilder();
			packet = null;

			Array.Resize<byte>(ref packet, COMMIT_PACKETLEN);

			packet[0] = SYNC_WORD0;
			packet[1] = SYNC_WORD1;
			packet[2] = 17;
			packet[3] = 0;
			packet[4] = COMMIT_LEN;
			packet[5] = cCRC;
			packet[6] = cUnlockKey;
			byte crc = 0;
			int index;

			for (index = 0; index < COMMIT_LEN+3; index ++)
			{

				crc =  m_ucCRC8Table[packet[index+2] ^ crc];
			}
			packet[COMMIT_PACKETLEN-1] = crc;

			m_CommsInterface.Transmit(packet);
			SendProgressMessage("Sent bootloader update commit packet...");


			if (!ReceiveAck())
			{
				return 0;
			}
			return 1;


		}

		/// <summary>
		/// On serial ports, sends a type 6 request carrying a code 0..6 for the rate (19200 is 3),
		/// then switches the local port and repeats the request at the new rate before waiting for
		/// the ack. Network transports and a port already at the rate return 1 at once; an unlisted
		/// rate returns 0.
		/// </summary>
		int SetBaudRate(int nBaudRate)
		{
			byte [] packet = null;
			int index;
			byte crc = 0;
			StringBuilder Alfred = new StringBuilder();
			packet = null;
			crc = 0;

			if(!(m_CommsInterface.GetType() == typeof(UDPPort) || m_CommsInterface.GetType() == typeof (AsynchronousNetworkClient)))
			{
				if (m_CommsInterface.BaudRate == nBaudRate)
				{
					return 1;  // bootloader doesn't need to change baud rate - already set.
				}

				Array.Resize<byte>(ref packet, BAUD_PACKETLEN);
	
				packet[0] = SYNC_WORD0;
				packet[1] = SYNC_WORD1;
				packet[2] = 6;  // packet type
				packet[3] = 0;
				packet[4] = BAUD_LEN;
				switch (nBaudRate)
				{
					case 19200:
						packet[5] = 3;
						break;
				    case 2400:
					    packet[5] = 0;
					    break;
				    case 4800:
					    packet[5] = 1;
					    break;
				    case 9600:
					    packet[5] = 2;
					    break;
				    case 38400:
					    packet[5] = 4;
					    break;
				    case 57600:
					    packet[5] = 5;
					    break;
				    case 115200:
					    packet[5] = 6;
					    break;
				    default:
					    return 0;
				}

				for (index = 0; index < BAUD_LEN+3; index ++)
				{
					crc =  m_ucCRC8Table[packet[index+2] ^ crc];
				}
				// The loop stops with index 4, so the CRC lands at index 6, the last byte.
				packet[index + 2] = crc;

				m_CommsInterface.Transmit(packet);

				Alfred.AppendFormat("Setting baud rate to {0}", nBaudRate);
				SendProgressMessage(Alfred.ToString());
				// change the baud rate now

				Thread.Sleep(80);
				// The local port takes m_DownloadBaudRate rather than nBaudRate.
				m_CommsInterface.BaudRate =  m_DownloadBaudRate;
				Thread.Sleep(80);
				m_CommsInterface.Transmit(packet);

				if (!ReceiveAck())
				{
					return 0;
				}	
			}
			return 1;
		}
		
		/// <summary>
		/// Parses a Motorola S-record file into m_pProgData. The first line must be an S0 header;
		/// S2 (24-bit address) and S3 (32-bit) records are loaded and other record types are
		/// skipped. The first record's masked address becomes the base subtracted from every later
		/// one, so the image starts at 0. A malformed, out-of-range or bad-checksum record stops
		/// the load with false.
		/// </summary>
		bool LoadFileForProgramming(String szFileName)
		{
			// first load the S-record file into memory.
			StringBuilder tmpstring = new StringBuilder();
			String line;
			int addresssofar;
			int abyte;
			StringBuilder PrintMessage = new StringBuilder();

			StringBuilder Rootmessage = new StringBuilder();

			StreamReader sr;
			int wholeFileCount;
			int z;
			bool firsttime = true;
			wholeFileCount = 0;

			if (false == File.Exists(szFileName))
			{
				return false;
			}
			sr = new StreamReader(szFileName);

			for (z =0; z<MAXSIZE; z++)
			{
				m_pProgData[z] = 0xff;
			}

			m_nSizeOfProgFile = 0;

			line = sr.ReadLine();

			if (line != null && line.StartsWith("S0"))
			{
				line = sr.ReadLine();
				if (line != null)
				{
					do
					{
						if (line.StartsWith("S3") || line.StartsWith("S2"))
						{ 
							if (line.Length < 4)
							{
								SendProgressMessage("Malformed record, ending file load");
								sr.Close();
								return false;
							}

							// The count byte covers address, data and checksum. An S3 count of
							// 0x15 (21) is 4 address bytes, 16 data bytes and 1 checksum, needing
							// 4 + 42 characters.
							int nLen = GetDataByte(line[2], line[3]);  // total length in bytes: addresslenght+data length+1byte checksum

							int addressLen = line.StartsWith("S3") ? 4 : 3;
							if (nLen < addressLen + 1 || line.Length < 4 + nLen * 2)
							{
								SendProgressMessage("Malformed record, ending file load");
								sr.Close();
								return false;
							}

							abyte = nLen;

							int pos = 4;

							if (line.StartsWith("S3"))
							{
								addresssofar = GetDataByte(line[pos+0], line[pos+1])<<24;
								// abyte sums the count, address and data bytes for the checksum
								// test.
								abyte = (GetDataByte(line[pos+0], line[pos+1])+abyte);
								pos +=2;
							}
							else
							{
								addresssofar = 0;
							}
							addresssofar = addresssofar | GetDataByte(line[pos+0], line[pos+1])<<16;
							abyte = (GetDataByte(line[pos+ 0],line[pos+1])+abyte);
							pos +=2;

							addresssofar = addresssofar | GetDataByte(line[pos+0], line[pos+1])<<8;
							abyte = (GetDataByte(line[pos+ 0],line[pos+1])+abyte);
							pos +=2;

							addresssofar = addresssofar | GetDataByte(line[pos],line[pos+1]);
							abyte = (GetDataByte(line[pos], line[pos+1])+abyte);
							pos +=2;
							addresssofar = addresssofar & 0x1fffff;


							if (firsttime == true)
							{
								firsttime = false;
								wholeFileCount = addresssofar;
								if (addresssofar != 0)
								{
									PrintMessage.Remove(0, PrintMessage.Length);
									PrintMessage.AppendFormat("Applying offest to all program locations of {0} ", addresssofar);
									SendProgressMessage(PrintMessage.ToString());						
								}
							}

							addresssofar -= wholeFileCount;

							if (line.StartsWith("S3"))
								nLen = nLen - 5;
							else
								nLen = nLen - 4;

							if (addresssofar < 0 || addresssofar + nLen > m_pProgData.Length)
							{
								SendProgressMessage("Record address out of range, ending file load");
								sr.Close();
								return false;
							}

							m_nSizeOfProgFile = m_nSizeOfProgFile + nLen;

							for (z=0; z<nLen*2; z+=2)
							{
								byte Number = (byte)GetDataByte(line[z+pos],line[pos+z+1]);
								m_pProgData[addresssofar] =Number;
								abyte = (m_pProgData[addresssofar]+abyte);
								addresssofar++;
							}

							// The S-record checksum is the one's complement of the low byte of
							// that sum; z now points at the checksum pair after the data.
							if (0xff-(abyte&0xff)==GetDataByte(line[pos+z],line[pos+z+1]))
							{
								// Do nothing - verified file
							}
							else
							{
								SendProgressMessage("Checksum error, ending file load");
								SendSerialBreak();
								sr.Close();
								return false;
							}
						}
						line = sr.ReadLine();
					} while (line != null);
				}

				PrintMessage.AppendFormat("File loaded,  {0} bytes ", m_nSizeOfProgFile);

				SendProgressMessage(PrintMessage.ToString());
				sr.Close();
				return true;	
			}
			else
			{
				return false; // dodgy file;
			}
		}
		// Event handler, for assembling packets coming in.  When we have a full packet, an event is flagged to allow the command packet to proceed.
		#region CommsPortEventHandler
		void EventHandler(Object dataObj, EventArgs evts)
		{
			int index;

			
			// Bytes may arrive split across calls, so the state lives in fields and a frame can
			// span several calls.
			byte [] data = new DataPacket(((ReceivedDataEventArgs) evts).DataPkt.RawData).GetBytes();

			for (index=0; index<data.Length; index++)
			{
				switch (m_PacketState)
				{
					case 0:
						{		
							if (data[index] == SYNC_WORD0)
							{
									m_PacketState = 1;
							}
							break;
						}
					case 1:
						{
							if (data[index] == SYNC_WORD1)
							{
									m_PacketState = 2;
								
							}
							else
							{
								m_PacketState = 0;
							}
							break;						
						}
					case 2:
						{
							m_PacketCRC = 0;

							m_PacketType = data[index];

							// Seeding with table[type] equals one step from CRC 0, matching
							// senders that start at 0 and include the type byte.
							m_PacketCRC = m_ucCRC8Table[data[index]];

							m_PacketState = 3;

							break;
						}
					case 3: 
						{
							m_PacketSize = data[index] << 8;

							m_PacketCRC = m_ucCRC8Table[data[index] ^ m_PacketCRC];

							m_PacketState = 4;

							break;						
						}
					case 4:
						{
							m_PacketSize = data[index] | m_PacketSize;

							m_PacketCRC = m_ucCRC8Table[data[index] ^ m_PacketCRC];

							m_PacketState = 5;
							// The buffer is resized to the announced payload length, at most 65535
							// bytes.
							Array.Resize<byte>(ref m_PacketData, m_PacketSize);
							m_PacketDataIndex = 0;
							m_PacketCntDown = m_PacketSize;

							break;						
						}
					case 5:
						{
							m_PacketData[m_PacketDataIndex] = data[index];
							m_PacketDataIndex++;
					
							m_PacketCRC = m_ucCRC8Table[data[index] ^ m_PacketCRC];

							if (0 == --m_PacketCntDown)
							{
								m_PacketState = 6;
							}
							break;						
						}
					case 6:
						{
							// Good frame: signal the waiter and return, dropping any further bytes
							// in this chunk.
							if (data[index] == m_PacketCRC)
							{
								
								m_PacketState = 0;

								m_bPacketReady = true;

								m_ewh.Set();

								return;						
							}
							else
							{
								SendProgressMessage("Packet CRC error");
							}

							m_PacketState = 0;
							break;
						}

				} // switch

			}
		}
		#endregion


		// Gets a packet from the comms airwaves.. a timeout occurs if it doesn't come back after a certain period.
		// Return: false - no packet
		//			true - packet has been read
		bool GetPacket()
		{
			// Returns when the handle is signalled or the timeout passes; whether a frame arrived
			// is decided by the flag EventHandler sets.
			m_ewh.WaitOne(m_PacketTimeOutMS);
			

			if (! m_bPacketReady)
			{
				m_PacketState = 0;
				SendProgressMessage("Comms timeout");
				
				return false;
			}
			
			m_PacketState = 0;

			m_PacketDataIndex = 0;
			
			m_bPacketReady = false;

			// Gives the network device a gap before the next send.
			if ((m_CommsInterface.GetType() == typeof (Ixmebex.Communication.UDPPort) || (m_CommsInterface.GetType() == typeof (AsynchronousNetworkClient))))
			{
				Thread.Sleep(InterPacketGapMS);
			}

			return true;
		}

		private void SendProgressMessage(int progress, int outof)
		{
			double DisplayProgress;
			// The percentage is capped at 100; for example, 65536 of 131072 gives 50.
			DisplayProgress = progress * 100.0 / outof;
			if (DisplayProgress > 100.0)
			{
				DisplayProgress = 100.0;
			}
	
			BootloaderProgressEventArgs e = new BootloaderProgressEventArgs((int)DisplayProgress);

			if (m_ProgressEvent != null) 
			{
				m_ProgressEvent(this, e);
							
			}

		}
		
		private void SendProgressMessage(string data)
		{
			BootloaderStatusEventArgs e = new BootloaderStatusEventArgs(data);

			if (m_StatusEvent != null)
			{
				m_StatusEvent(this, e);
			}
		}

		/// <summary>
		/// Progress event with default arguments, raised by the download code on its failure paths.
		/// </summary>
		private void SendErrorProgressMessage()
		{
			BootloaderProgressEventArgs e = new BootloaderProgressEventArgs();
			if (m_ProgressEvent != null) 
			{
				m_ProgressEvent(this, e);
							
			}


		}

		/// <summary>
		/// Only the disposing path says goodbye to the device; with disposing false nothing is
		/// done.
		/// </summary>
		protected virtual void Dispose(bool disposing) 
		{
			if (disposing)
			{
				ExitBootloader();
			}
		
		}
		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
