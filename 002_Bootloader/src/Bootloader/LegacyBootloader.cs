using System;
using System.Text;
using System.Threading;
using Ixmebex.Communication;
using System.Runtime.InteropServices;

namespace Bootloader
{
	public partial class LegacyBootloader : Bootloader_Base
	{
		/// <summary>
		/// E_TIMEOUT marks a reply that ended with silence after data, the success case of
		/// WaitOnReceive.
		/// </summary>
		private enum ERxState { E_WAITING = 0, E_RXING = 1, E_TIMEOUT = 2, E_ERROR = 3 }

		private string[] m_versions;
		private int m_downloadBaudRate;
		private ManualResetEvent m_rxEvent;
		private DataPacket m_rxDataPkt;

		////////////////////////////////////////////////////////////////
		// CTORs/DTORs
		////////////////////////////////////////////////////////////////

		public LegacyBootloader()
		{
			m_versions = null;
			m_rxDataPkt = new DataPacket();
			m_rxEvent = new ManualResetEvent(false);
			m_downloadBaudRate = 9600;
		}


		////////////////////////////////////////////////////////////////
		// Overrides from IBootloader
		////////////////////////////////////////////////////////////////

		public override string GetIBootloaderVersion()
		{
			return "GP Bootloader SW v2.0a";
		}

		public override string GetBootLoaderVersion(ICommunicationDevice icd)
		{
			const bool SUCCESS = true;
			byte[] vCommand = new byte[1];
			string szBLVersion = "", szTemp;
			string[] versions, splitters;
            int nEndToken;

			m_versions = null;

			// The device is asked for its version with '?' only after the line is back at 9600
			// baud and responding.
			if (SUCCESS == this.TryConnect(icd))
			{
				vCommand[0] = (byte)'?';
				icd.Transmit(vCommand);

				//Allow 2 seconds for the reply
				if (this.WaitOnReceive(icd, 2000) == SUCCESS)
				{
					szTemp = System.Text.Encoding.ASCII.GetString(m_rxDataPkt.GetBytes());
					
					// Looking for the $End string, which terminates the message and if found
					// truncate the message from that point onwards.
					nEndToken = szTemp.IndexOf("$End");
					// A "$End" at position 0 leaves the text as it is, so a reply starting with it
					// is not cut.
					if (nEndToken > 0)
					{
						szTemp = szTemp.Substring(0, nEndToken);
					}
						
					splitters = new string[1] { "\r" };
					versions = szTemp.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
					m_versions = versions;

					// Throws if the reply holds no non-empty line.
					szBLVersion = versions[0];
				}
			}

			return szBLVersion;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool DownloadApplication(int slotnumber, string Filename, ICommunicationDevice commsdevice)
		{
			const bool SUCCESS = true;
			byte[] vData = new byte[0];
			bool bSendData = false;
			bool bFileValid = false, bVerified = false;
			string szReplyCRC = "";
			int nLoop, nDataToSend;
			byte[] data;
			byte[] vChunk;
            byte vValue;
			UInt16 usTemp = 0, usCRC = 0;
			bool bFirstByte = true;
			int nDataCount = 0;
			int nSectorCount = 0;

			bFileValid = this.LoadFileForProgramming(Filename, ref vData);
			if (SUCCESS == bFileValid)
			{
				//We're about to download a file so prepare the thread handle
				m_abortEvent.Reset();

				// Erasing depends on the connection, and EraseApplication itself reconnects at
				// 9600 baud, so the speed change must come after it.
				if ((SUCCESS == this.TryConnect(commsdevice)) && (SUCCESS == this.EraseApplication(slotnumber, commsdevice)))
				{
					int nTempBaudRate = this.m_downloadBaudRate;

					//If the baud rate has been changed from the stock 9600 then send the
					//baud rate change command to the modem before download begins
					if (nTempBaudRate != 9600)
					{
						this.ReportStatus(string.Format("Changing Baudrate to {0}", nTempBaudRate));

						byte[] cmd = new byte[1] { (byte)'{' };
                        int baudRate = System.Convert.ToInt32(m_downloadBaudRate);
						
						switch (baudRate)
                        {
                            case 38400:
                                cmd[0] = (byte)'y';
                                break;
                            case 19200:
                                cmd[0] = (byte)'z';
                                break;
                            case 57600:
                                cmd[0] = (byte)'r';
                                break;
                            case 115200:
                                cmd[0] = (byte)'q';
                                break;
                            default:
                                break;
                        }
						
                        commsdevice.Transmit(cmd);

                        // The device needs time to switch speed before the host port follows;
                        // changing the host rate first would lose the command.
                        Thread.Sleep(500);

                        commsdevice.BaudRate = this.m_downloadBaudRate;

                        Thread.Sleep(100);
					}

					byte[] packet = {0x08, 0xAA};
					commsdevice.Transmit(packet);

					this.ReportStatus(string.Format("Preparing Download"));

					//Allow the device time to get prepared
					Thread.Sleep(5000);

					//Setup the loop values for downloading the hex file data in 128 byte packets
					bVerified = false;
					szReplyCRC = "";
					nSectorCount = 1;

					//Go grab the chunk from hex file data and transmit it!
					vChunk = new byte[128];

					this.ReportStatus(string.Format("Flash Sector {0} Downloading", 0));

					for (nLoop = 0, nDataCount = 0; nLoop < vData.Length; nLoop += nDataToSend, nDataCount++)
					{
						nDataToSend = vData.Length - nLoop;

						if (nDataToSend > 128)
						{
							nDataToSend = 128;
						}
						else
						{
							// A chunk of 128 bytes or fewer marks the last packet, after which the
							// device's CRC reply is awaited instead of the abort check.
							bSendData = true;
						}

						// A shorter final chunk only overwrites the start of vChunk; the full
						// 128-byte buffer is still transmitted.
						Array.Copy(vData, nLoop, vChunk, 0, nDataToSend);

						commsdevice.Transmit(vChunk);

						// Time to send the chunk at 10 bits per byte; at 9600 baud a full 128-byte
						// chunk gives ceil(10000/9600*128) = 134 ms.
						int timeout = Convert.ToInt32(Math.Ceiling(10000 / (double)m_downloadBaudRate * nDataToSend));

						if (!bSendData)
						{
							if (this.m_abortEvent.WaitOne(timeout, false))
							{
								//Download cancelled
								System.GC.KeepAlive(this);
								return bVerified;
							}
						}
						else
						{
							//Last packet sent, wait for the reported CRC
							if (WaitOnReceive(commsdevice, timeout + 2500))
							{
								szReplyCRC = System.Text.Encoding.ASCII.GetString(m_rxDataPkt.GetBytes());
							}
						}

						// Have we sent out enough data to move on to the next flash sector?
						if (nDataCount % 512 == 0)
						{
							Thread.Sleep(1000);

							this.ReportStatus(string.Format("Flash Sector {0} Downloading", nSectorCount));

							nSectorCount++;
						}

						this.ReportProgress(nLoop + nDataToSend, vData.Length);
					}

					//Calculate the CRC over the whole image
					bFirstByte = true;
					data = vData;

					// Bytes are paired big-endian into 16-bit words before each CRC update; an odd
					// trailing byte is shifted in but never added to the CRC.
					foreach (byte datum in data)
					{
						vValue = datum;

						if (bFirstByte)
						{
							usTemp = (UInt16)(vValue << 8);
						}
						else
						{
							usTemp |= vValue;
							usCRC = this.UpdateCrc(usCRC, usTemp);
						}

						bFirstByte = (!bFirstByte);
					}

					//Compare actual and reported CRC
					string szResult = String.Format("{0:X4}", usCRC);
					// The device reply is searched for the four-digit uppercase hex CRC, so any
					// surrounding text in the reply is tolerated.
					bVerified = (szReplyCRC.Contains(szResult));

					if (!bVerified)
					{
						this.ReportStatus("Error: CRC Mismatch");
						// A mismatched image is erased so a corrupt application is not left in the
						// slot.
						this.EraseApplication(slotnumber, commsdevice);
					}
					else
					{
						this.ReportStatus("Application Downloaded Correctly");
					}
				}
			}

			System.GC.KeepAlive(this);
			return bVerified;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetDownloadBaudRate(int nBaudRate)
        {   
            // Only these five rates are accepted; anything else leaves the current rate unchanged
            // and returns false.
            Int32[] nBaudRates = new int[] { 9600, 19200, 38400, 57600, 115200 };
            int nTempBaudRate = System.Array.IndexOf(nBaudRates, nBaudRate);
            bool bSuccess = false;

            if (nTempBaudRate != -1)
            {
                m_downloadBaudRate = nBaudRate;
                bSuccess = true;
            }
         
            return bSuccess; 
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool EraseApplication(int slotnumber, ICommunicationDevice icd)
		{
			const bool SUCCESS = true;
			byte[] packet = new byte[1];
			string response;
			byte ack;
			bool bOp = false;

			//By default, the bootloader is either starting up and in main bootloader mode,
			//or it is running an application, so we need to drop into async mode to completely
			//reset the bootloader and ensure it is in known state.
			if (SUCCESS == this.TryConnect(icd))
			{
				//Issue Initialize ADF command - YES, we have to now specify application slot to erase!!
				packet[0] = (byte)'a';
				// Slot 0 sends 'a', slot 1 'b', and so on.
				packet[0] += (byte)slotnumber;
				icd.Transmit(packet);

				//We should get back an initialization message
				if (this.WaitOnReceive(icd, 1000) == SUCCESS)
				{
					response = System.Text.Encoding.ASCII.GetString(m_rxDataPkt.GetBytes());
					this.ReportStatus(string.Format("Erasing Application Slot {0}", slotnumber));

					//A (0x41) returns ^ (0x5E), B (0x42) returns ] (0x5D), etc
					ack = (byte)(0x9F - response[0]);
					packet[0] = ack;

					icd.Transmit(packet);

					//We should now now expect the bootloader to go away for a few
					//seconds while it clears up the application.
					Thread.Sleep(5000);
					bOp = true;
				}
			}

			return bOp;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetRunningApplication(int slotnumber, ICommunicationDevice icd)
		{
			//This operation is not possible
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool UpdateBootloader(string key, string Filename, ICommunicationDevice commsdevice)
		{
			//Not supported on this legacy bootloader
			return false;
		}


		////////////////////////////////////////////////////////////////
		// Event Handlers
		////////////////////////////////////////////////////////////////

		private void ReceiveDataHandler(object dataObj, EventArgs e)
		{
			ReceivedDataEventArgs args = (ReceivedDataEventArgs)e;
			this.m_rxDataPkt.PushData(args.DataPkt.RawData);
			this.m_rxEvent.Set();
		}


		////////////////////////////////////////////////////////////////
		// Internal Functions
		////////////////////////////////////////////////////////////////

		[return: MarshalAs(UnmanagedType.U1)]
		private bool WaitOnReceive(ICommunicationDevice icd, int timeout)
		{
			const bool SUCCESS = true;
			ERxState sRxState = ERxState.E_WAITING;


			//Setup the receive data handler
			ReceiveData RXDataHandler = new ReceiveData(this.ReceiveDataHandler);
			this.m_rxDataPkt.Clear();
			icd.Flush();
			icd.SubscribeForReception(RXDataHandler);

			//Wait for reply from the bootloader
			while (true)
			{
				this.m_rxEvent.Reset();
				// Each data arrival re-arms the wait; the loop ends only when the line goes quiet,
				// so a whole multi-part reply is gathered before returning.
				if (SUCCESS != this.m_rxEvent.WaitOne(timeout, true))
				{
					break;
				}
				// After the first data arrives, the wait shrinks to 250 ms of silence to mark the
				// end of the reply.
				timeout = 250;
				sRxState = ERxState.E_RXING;
			}

			// Success means at least one arrival was seen before the quiet period; a first wait
			// that times out with nothing received returns false.
			sRxState = (sRxState == ERxState.E_RXING) ? ERxState.E_TIMEOUT : ERxState.E_ERROR;
			icd.UnSubscribeForReception(RXDataHandler);

			return ((sRxState == ERxState.E_TIMEOUT) ? true : false);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		private bool TryConnect(ICommunicationDevice icd)
		{
			const bool SUCCESS = true;
			byte[] sync_request = new byte[6] { (byte)'#', (byte)'d', (byte)'n', (byte)'l', (byte)'d', 0x0D };

			//Assume a connection failure ...
			bool bRetVal = false;

			//We don't know if the Bootloader is in a running application or the main 
			//bootloader menu, so perform a software disconnect which works in both
			//cases.
			//STEP 1: LINE NEGOTIATION
			icd.BaudRate = 9600;

            byte[] packet = { 0x5 };
            icd.Transmit(packet);

            if (SUCCESS == WaitOnReceive(icd, 100))
            {
                // A 0x06 or a carriage return as the first byte counts as already connected,
                // skipping the break-and-sync sequence.
                bRetVal = m_rxDataPkt.RawData[0].Data == 0x6 || m_rxDataPkt.RawData[0].Data == 0x0D;

                //STEP 2: CONNECTED!
                if (bRetVal)
                    return bRetVal;
            }

            //Before we can do anything, we need to be prepared for slow bootloader responses
			this.ReportStatus("Re-Establishing Connection");
			// The break followed by the sync string pulls the device out of a running application
			// back into the loader.
			icd.SendBreak(250);
			Thread.Sleep(750);
			icd.Transmit(sync_request);

			//Allow 1 second to check bootloader didn't just need an update
			//to exit async mode (where dnld would fail at this stage).
			if (SUCCESS == this.WaitOnReceive(icd, 1000))
			{
				//Success if we see "OK"
				bRetVal = 
					(System.Text.Encoding.ASCII.GetString(m_rxDataPkt.GetBytes()).Contains("OK"));
			}

			return bRetVal;
		}
	}
}
