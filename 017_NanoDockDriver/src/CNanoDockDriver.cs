namespace NanoDockDriver
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Net;
    using System.IO.Ports;
    using System.Threading;
    using System.Collections.Generic;
    using Ixmebex.Helpers;
    using Ixmebex.Communication;
    using UsbHid;

    /// <summary>
    /// Driver for the USB HID docking station. Every dock command is one 64-byte report answered by
    /// one reply report, and instrument data moves by writing and reading 4-byte blocks of the
    /// instrument's tag EEPROM through that channel.
    /// </summary>
    public class CNanoDockDriver : ICommunicationDevice
    {
        /// <summary>
        /// Vendor and product IDs used to open the HID device. Changing them makes ConnectToDock
        /// find nothing.
        /// </summary>
        private const int nVendorID = 0x2775;
        private const int nProductID = 0xD0D0;

        // command report ID
        private const byte byReportID = 1;

        // command data starts at byte 2 of the report,
        // byte 1 of the report is the command index
        private const int nReportLen = 64;      // length of comands and replies
        /// <summary>
        /// Command indexes sent in report byte 1. A good reply echoes the same index in its byte 1,
        /// which SendCommand uses to match reply to request.
        /// </summary>
        private const byte byCmd_GetFwVersion = 1;
        private const byte byCmd_GetNanoStatus = 2;
        private const byte byCmd_EnableNano = 3;
        private const byte byCmd_DisableNano = 4;
        private const byte byCmd_ReadEEPROM = 5;
        private const byte byCmd_WriteEEPROM = 6;
        private const byte byCmd_ChargerEnable = 7;
        private const byte byCmd_ChargerDisable = 8;
        private const byte byCmd_ResetNano = 9;

        // error codes
        private const byte byErr_InvCmd = 255;
        /// <summary>
        /// Dock error codes arrive in reply byte 1 in place of the echoed command. SendCommand
        /// stops retrying on 255 and 254 only, so 253 and 252 are retried.
        /// </summary>
        private const byte byErr_NoNano = 254;
        private const byte byErr_RFID   = 253;
        private const byte byErr_RFID_Busy = 252;

        /// <summary>
        /// Negative driver results, kept apart from 0 for success. Transmit adds results together,
        /// so any nonzero total means at least one failure.
        /// </summary>
        private const int nErrNotConnected = -1;
        private const int nErrNoReply = -2;
        private const int nErrInvalidReply = -3;

        private UsbHidDevice m_NanoDockingStation = null;
        /// <summary>
        /// Shared receive buffer filled on the HID callback thread and read by SendCommand after
        /// the wait handle is signalled. Only one command can be in flight at a time.
        /// </summary>
        private byte[] m_aby_rxData = new byte[nReportLen];
        private bool m_bDockConnected = false;
        private int m_nRxDataLen = 0;
        private AutoResetEvent m_stopWaitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Rolling sequence ID kept in the range 1..7 by GetNewSequenceId. It fits the 3-bit field
        /// of the tag command block.
        /// </summary>
        private byte mby_SequenceId = 1;

        #region Events

        /// <summary>
        /// Defines the Receive Data event
        /// </summary>
        private ReceiveData m_ReceiveDataEvent;

        #endregion Events

        #region SetupDock

        /// <summary>
        /// Creates the device and hooks its events once, then connects on every call. Calling it
        /// again reuses the same handlers, so events are never subscribed twice.
        /// </summary>
        public bool ConnectToDock()
        {
            if (m_NanoDockingStation == null)
            {
                m_NanoDockingStation = new UsbHidDevice(nVendorID, nProductID);
                m_NanoDockingStation.OnConnected += DockConnected;
                m_NanoDockingStation.OnDisConnected += DockDisconnected;
                m_NanoDockingStation.DataReceived += DeviceDataReceived;
            }

            m_NanoDockingStation.Connect();
            // Copies the connection state right away because the connected event may not have
            // fired yet. SendCommand refuses to send while this flag is false.
            m_bDockConnected = m_NanoDockingStation.IsDeviceConnected;

            return m_bDockConnected;
        }

        #endregion SetupDock

        public bool CanSchedule()
        {
            return false;
        }

        public long TimestampOriginatorUID
        {
            get
            {
                // hard coded in the NRID sonobuoy DIAG.
                return 1;
            }
        }

        public ITimeSync TimeSync
        {
            get
            {
                return null;
            }
        }

        public DataParityStop DataParityStop
        {
            get
            {
                return Ixmebex.Communication.DataParityStop.None;
            }
            set
            {
            }
        }

        public virtual void SyncToTimeMessageNow()
        {
        }

        #region ICommunicationDevice Members

        public IPAddress IpAddress { get; set; }
        public long MacAddress { get; set; }

        #endregion END ICommunicationDevice Members

        // ----------------------------------------------------------
        // API
        // ----------------------------------------------------------
        public int GetFirmwareVersion(out string version)
        {
            byte[] aby_reply;
            string szVers = string.Empty;

            // Dock commands share the same pattern: 3 attempts with a 2000 ms wait each. A missing
            // dock can block for up to about 6 s.
            int nRet = SendCommand(byCmd_GetFwVersion, null, 0, out aby_reply, 3, 2000);
            if (nRet == 0)
            {
                // The reply must echo the command and report a 4-byte payload. Otherwise the
                // version stays empty while the return code can still be 0.
                if ((aby_reply[1] == byCmd_GetFwVersion) && (aby_reply[2] == 4))
                {
                    szVers = aby_reply[3].ToString() + "." + aby_reply[4].ToString() + "." + aby_reply[5].ToString() + "." + aby_reply[6].ToString();
                }
            }
            version = szVers;
            return nRet;
        }

        public int GetNanoStatus(out bool bConnected, out bool bEnabled, out bool bCharging, out ushort u16_chargeCurrent, out byte by_deviceType)
        {
            byte[] aby_reply;
            bool bDeviceDetected = false;
            bool bNanoEnabled = false;
            bool bChargerEnabled = false;
            ushort u16_charge_current = 0;
            byte u8DeviceType = 0;

            int nRet = SendCommand(byCmd_GetNanoStatus, null, 0, out aby_reply, 3, 2000);

            if (nRet == 0)
            {
                // Payload layout: detected, enabled and charger flags in bytes 3-5, charge current
                // as a little-endian ushort in bytes 6-7 (BitConverter on x86), and device type in
                // byte 8.
                if ((aby_reply[1] == byCmd_GetNanoStatus) && (aby_reply[2] == 6)) // Expected response for Nano status and payload length
                {
                    if (aby_reply[3] != 0)
                    {
                        bDeviceDetected = true;
                    }
                    if (aby_reply[4] != 0)
                    {
                        bNanoEnabled = true;
                    }
                    if (aby_reply[5] != 0)
                    {
                        bChargerEnabled = true;
                    }
                    u16_charge_current = BitConverter.ToUInt16(aby_reply, 6);
                    u8DeviceType = aby_reply[8];
                }
            }

            bConnected = bDeviceDetected;
            bCharging = bChargerEnabled;
            bEnabled = bNanoEnabled; 
            u16_chargeCurrent = u16_charge_current;
            by_deviceType = u8DeviceType;

            return nRet;
        }

        /// <summary>
        /// Reads one 4-byte block. The address goes out low byte first, for example 0x00E1 is sent
        /// as E1 00. On failure or a bad reply the data is all zeros, so check the return code.
        /// </summary>
        public int ReadNanoEEPROM(ushort addr, out byte[] data)
        {
            byte[] aby_data = new byte[4];

            // args to read EEPROM command
            byte[] aby_arg = new byte[2];
            aby_arg[0] = (byte)(addr & 0xff);
            aby_arg[1] = (byte)((addr >> 8) & 0xff);

            byte[] aby_reply;
            int nRet = SendCommand(byCmd_ReadEEPROM, aby_arg, aby_arg.Length, out aby_reply, 3, 2000);

            // extract data (only if these reply matches what we're expecting)
            if (nRet == 0)
            {
                if ((aby_reply[1] == byCmd_ReadEEPROM) && (aby_reply[2] == 4)) // Expected response for Read EEPROM command, and the payload length
                {
                    Array.Copy(aby_reply, 3, aby_data, 0, 4);
                }
            }

            data = aby_data;
            return nRet;
        }

        /// <summary>
        /// Writes one 4-byte block. data must hold at least 4 bytes or Array.Copy throws, and any
        /// bytes past the fourth are ignored.
        /// </summary>
        public int WriteNanoEEPROM(ushort addr, byte[] data, int nTimeoutms)
        {
            // args to write EEPROM command
            byte[] aby_arg = new byte[6];
            aby_arg[0] = (byte)(addr & 0xff);
            aby_arg[1] = (byte)((addr >> 8) & 0xff);
            Array.Copy(data, 0, aby_arg, 2, 4);

            byte[] aby_reply;
            return SendCommand(byCmd_WriteEEPROM, aby_arg, aby_arg.Length, out aby_reply, 3, nTimeoutms);
        }

        public int EnableNano()
        {
            byte[] aby_reply;
            return SendCommand(byCmd_EnableNano, null, 0, out aby_reply, 3, 2000);
        }

        public int DisableNano()
        {
            byte[] aby_reply;
            return SendCommand(byCmd_DisableNano, null, 0, out aby_reply, 3, 2000);
        }

        public int EnableCharger()
        {
            byte[] aby_reply;
            return SendCommand(byCmd_ChargerEnable, null, 0, out aby_reply, 3, 2000);
        }
        
        public int DisableCharger()
        {
            byte[] aby_reply;
            return SendCommand(byCmd_ChargerDisable, null, 0, out aby_reply, 3, 2000);
        }

        public int ResetNano()
        {
            byte[] aby_reply;
            return SendCommand(byCmd_ResetNano, null, 0, out aby_reply, 3, 2000);
        }


        /** Recieve handler from USB interface
         */
        private void DeviceDataReceived(byte[] data)
        {
            // Clamps to the report length so an oversized report cannot overrun the shared buffer.
            // Setting the handle afterwards means the waiter sees a complete copy.
            m_nRxDataLen = Math.Min(data.Length, nReportLen);
            Array.Copy(data, m_aby_rxData, m_nRxDataLen);
            m_stopWaitHandle.Set();
        }

        private void DockConnected()
        {
            m_bDockConnected = true;
        }

        private void DockDisconnected()
        {
            m_bDockConnected = false;
        }

        /// <summary>
        /// Returns 0 only when a reply echoing byCmd arrives. aby_recv is always a fresh 64-byte
        /// array, all zeros when nothing was received.
        /// </summary>
        private int SendCommand(byte byCmd, byte[] aby_send, int nSendLen, out byte[] aby_recv, int nRetries, int nTimeoutms)
        {
            int nRet = nErrNotConnected;
            byte[] reply = new byte[nReportLen];

            // Setup data as before
            if (m_bDockConnected)
            {
                byte []aby_msg = new byte[nReportLen];

                aby_msg[0] = byReportID;
                aby_msg[1] = byCmd; // command

                if (nSendLen > 0)
                {
                    // The payload is capped at 62 bytes, since bytes 0 and 1 hold the report ID
                    // and the command, and at the real length of aby_send.
                    nSendLen = Math.Min(nSendLen, nReportLen - 2); // biggest payload we can accept
                    nSendLen = Math.Min(nSendLen, aby_send.Length);
                    Array.Copy(aby_send, 0, aby_msg, 2, nSendLen);
                }

                while (nRetries > 0)
                {
                    // Clears the length before sending so that a timeout shows up as 0 here and
                    // not as the previous reply.
                    m_nRxDataLen = 0;
                    m_stopWaitHandle.Reset();

                    m_NanoDockingStation.SendMessage(aby_msg);

                    // wait for a reply
                    m_stopWaitHandle.WaitOne(nTimeoutms);

                    if (m_nRxDataLen > 0)
                    {
                        // check reply length and check that the reply is for the command we sent
                        Array.Copy(m_aby_rxData, reply, m_nRxDataLen);
                        if (reply[1] == byCmd)
                        {
                            nRet = 0;
                            break;
                        }
                        else
                        {
                            nRet = nErrInvalidReply;
                            // An unknown command or a missing instrument will not change on a
                            // retry, so the loop stops at once.
                            if ((reply[1] == byErr_InvCmd) || (reply[1] == byErr_NoNano))
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        nRet = nErrNoReply;
                    }
                    nRetries--;
                }
            }
            aby_recv = reply;
            return nRet;
        }
        /// <summary>
        /// Returns the current ID, then advances it through 1..7 and back to 1. 0 is never
        /// returned, so the ID shows up in the command block.
        /// </summary>
        public byte GetNewSequenceId()
        {
            byte by_SequenceId = (byte)(mby_SequenceId & 0x07);
            mby_SequenceId++;
            if (mby_SequenceId > 0x07)
            {
                mby_SequenceId = 1;
            }
            return by_SequenceId;
        }
        public bool Transmit(byte[] aby_Command)
        {
            return Transmit(aby_Command, 2000);
        }

        /// <summary>
        /// Sends a command to the instrument through its tag: writes the payload into the command
        /// sectors, latches the current reply header, sends DATA_TRANSFER_STD, polls for the reply,
        /// then reads the reply payload and raises ReceiveData.
        /// </summary>
        public bool Transmit(byte[] aby_Command, int nTimeoutms)
        {
            int nStatusWrite = 0;
            int nStatusRead = 0;
            int nNumberBytesCommand = 0;
            int nNumberBlocksPayload = 0;
            int nBytesCounter = 0;
            int nReplyPayloadLength = 0;
            byte[] aby_LatchedReplyHeader;
            byte[] aby_EEPROMBlock = new byte[NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK];
            byte[] aby_PayloadBlocked;
            uint u32_PayloadLength = 0;
            ushort u16_Address = 0;
            string sAll = string.Empty;
            string sPollingResult = string.Empty;
            string sCommandText = string.Empty;
            byte bySequenceId = GetNewSequenceId();
            byte[] aby_AllBytes = null;
            u32_PayloadLength = (uint)aby_Command.Length;
            nNumberBytesCommand = aby_Command.Length;
            // Rounds up to whole 4-byte blocks, for example 10 bytes gives 3 blocks of 12 bytes
            // with 2 zero pad bytes.
            nNumberBlocksPayload = nNumberBytesCommand / NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK;
            if ((nNumberBytesCommand % NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK) != 0)
            {   // Not an exact multiple of bytes per block
                nNumberBlocksPayload++;
            }
            byte[] aby_Payload = new byte[nNumberBlocksPayload * NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK];
            Array.Copy(aby_Command, 0, aby_Payload, 0, nNumberBytesCommand);
            // Block address = sector × 32, so the command payload starts at block 8 × 32 = 256.
            u16_Address = (ushort)(NANO_RFID_DEFINITIONS.COMMAND_PAYLOAD_SECTOR_START * NANO_RFID_DEFINITIONS.NUMBER_BLOCKS_IN_SECTOR);
            for (int i = 0; i < nNumberBlocksPayload; i++)
            {
                Array.Copy(aby_Payload, nBytesCounter, aby_EEPROMBlock, 0, NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK);
                // Write failures are added to nStatusWrite, and any failure stops the command being sent.
                nStatusWrite += WriteNanoEEPROM(u16_Address, aby_EEPROMBlock, nTimeoutms);
                u16_Address++;
                nBytesCounter += NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK;
            }
            // The reply header is latched before the command is sent, so polling can tell a new
            // reply apart from the one already in the tag.
            if ((nStatusWrite == 0) && LatchReplyHeader(out aby_LatchedReplyHeader))
            {   // RFID comms seemed to work
                SendRfidCommand(eRFIDCommand.DATA_TRANSFER_STD, bySequenceId, out sCommandText, u32_PayloadLength);
                nStatusRead += PollForReplyHeader(bySequenceId, out sPollingResult, nTimeoutms, aby_LatchedReplyHeader, out nReplyPayloadLength);
                if ((nStatusRead == 0) && (nReplyPayloadLength != 0))
                {
                    nNumberBlocksPayload = nReplyPayloadLength / NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK;
                    if ((nReplyPayloadLength % NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK) != 0)
                    {       // Not an exact multiple of bytes per block
                        nNumberBlocksPayload++;
                    }
                    aby_PayloadBlocked = new byte[nNumberBlocksPayload * NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK];
                    // The reply payload starts at block 0x18 × 32 = 768.
                    u16_Address = (ushort)(NANO_RFID_DEFINITIONS.REPLY_PAYLOAD_SECTOR_START * NANO_RFID_DEFINITIONS.NUMBER_BLOCKS_IN_SECTOR);
                    if (ReadDataBlocks(u16_Address, nNumberBlocksPayload, out aby_PayloadBlocked))
                    {   // Had a reply and have managed to pull out the payload                            
                        aby_AllBytes = new byte[nReplyPayloadLength];
                        Array.Copy(aby_PayloadBlocked, 0, aby_AllBytes, 0, nReplyPayloadLength);
                        sAll += (new string(System.Text.Encoding.UTF8.GetString(aby_AllBytes).ToCharArray())) + "\n";
                    }
                }
            }
            else
            {
                sPollingResult = ("No RFID comms");
            }

            DataPacket destinationPacket = null;
            try
            {
                // With no reply payload aby_AllBytes is null, DecodeData throws, and Transmit
                // returns false.
                destinationPacket = this.DecodeData(aby_AllBytes);
            }
            catch(Exception)
            {
                if (sPollingResult.Contains("NOT_IN_SESSION") == true)
                {   // Create a session before trying again
                    CreateSession();
                }
                return false;
            }

            if (m_ReceiveDataEvent != null)
            {
                if (destinationPacket != null)
                {
                    var args = new ReceivedDataEventArgs(destinationPacket, null);
                    this.m_ReceiveDataEvent(this, args);
                }
            }

            // A NOT_IN_SESSION reply still raises the event above, but then asks for a session and
            // reports failure so the caller sends again.
            if (sPollingResult.Contains("NOT_IN_SESSION") == true)
            {   // Create a session before trying again
                CreateSession();
                return false;
            }

            return true;
        }

        protected virtual DataPacket DecodeData(byte[] bBytes)
        {
            byte[] DataBytes = new byte[bBytes.Length];

            List<DataByte> databyteList = new List<DataByte>();

            foreach (byte b in bBytes)
            {
                databyteList.Add(new DataByte(b, PCInstrumentTime.Now));
            }

            DataPacket dataPacket = new DataPacket(databyteList);

            return dataPacket;
        }

        // Low Level Funcions
        private bool LatchReplyHeader(out byte[] aby_LatchedReplyHeader_out)
        {
            int nStatusLatchingHeader = 0;
            byte[] aby_LatchedReplyHeader;
            // The reply header lives at block 7 × 32 + 1 = 225, and the command block is at 224.
            ushort u16_Address = (ushort)((NANO_RFID_DEFINITIONS.COMMAND_REPLY_SECTOR * NANO_RFID_DEFINITIONS.NUMBER_BLOCKS_IN_SECTOR) + NANO_RFID_DEFINITIONS.REPLY_BLOCK);
            nStatusLatchingHeader += ReadNanoEEPROM(u16_Address, out aby_LatchedReplyHeader);
            aby_LatchedReplyHeader_out = aby_LatchedReplyHeader;
            return nStatusLatchingHeader == 0;
        }

        private bool SendRfidCommand(eRFIDCommand eCmd, byte by_SequenceId, out string sCommandText_out, uint u32_PayloadLength = 0)
        {
            int nStatusSend = 0;
            ushort u16_Address = 0;
            byte[] aby_CommandBlock = new byte[4];
            string sCommandText = string.Empty;
            string sCRCStatus = string.Empty;
            u16_Address = (ushort)(NANO_RFID_DEFINITIONS.COMMAND_REPLY_SECTOR * NANO_RFID_DEFINITIONS.NUMBER_BLOCKS_IN_SECTOR);
            aby_CommandBlock[0] = 0x00;
            sCommandText += "Command:\n";
            sCommandText += eCmd.ToString() + "\n";
            switch (eCmd)
            {
                case eRFIDCommand.REFRESH_STATUS_BLOCK:
                    aby_CommandBlock[0] |= 0x08;
                    break;
                case eRFIDCommand.DATA_TRANSFER_STD:
                    aby_CommandBlock[0] |= 0x30; // Write to Tag
                    aby_CommandBlock[0] |= by_SequenceId; // Set the Sequence ID (0-7)
                    // The 11-bit payload length is split: its top 8 bits go in byte 1 and its low
                    // 3 bits go in bits 7-5 of byte 2. For example, 100 = 0x64 gives 0x0C and
                    // 0x80.
                    aby_CommandBlock[1]  = (byte)(u32_PayloadLength >> 0x03);
                    aby_CommandBlock[2]  = (byte)((u32_PayloadLength << 0x05) & 0xE0);
                    break;
                case eRFIDCommand.OVERWRITE_HARDWARE_INFO:
                    u16_Address = (ushort)(NANO_RFID_DEFINITIONS.HARDWARE_INFO_SECTOR * NANO_RFID_DEFINITIONS.NUMBER_BLOCKS_IN_SECTOR);
                    break;
                case eRFIDCommand.REQUEST_SESSION:
                    break;
                default:
                    break;
            }
            sCommandText += "Sequence ID " + by_SequenceId.ToString() + "\n";
            // The sequence ID is ORed in again for every command type. For DATA_TRANSFER_STD it
            // was already set, and the OR changes nothing.
            aby_CommandBlock[0] |= by_SequenceId;
            // The CRC is computed last, over the finished block, and stored in byte 3, so every
            // field must be set before this call.
            NanoRFIDHelpers.UpdateDataChecksumCRC8(ref aby_CommandBlock, 4);
            sCommandText += "CRC 0x" + aby_CommandBlock[3].ToString("X2") + "\n\n";
            // OVERWRITE_HARDWARE_INFO writes to the hardware info sector, and all other commands
            // write to the command block.
            nStatusSend += WriteNanoEEPROM(u16_Address, aby_CommandBlock, 2000);
            sCommandText_out = sCommandText;
            return nStatusSend == 0;
        }

        private int PollForReplyHeader(byte by_SequenceIdSent, out string sText_out, int nTimeoutms, byte[] aby_LatchedReplyHeader, out int nPayloadLength_out)
        {
            // Polls every 100 ms up to 1000 times. In practice nTimeoutms, measured by the
            // stopwatch, ends the loop first.
            int nWaitTimems = 100;
            int nMaxWaits = 1000;
            int nNumberPolls;
            int nStatus = 0;
            int nPayloadLength = 0;
            byte[] aby_polledreply = new byte[NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK];
            ushort u16_Address = (ushort)((NANO_RFID_DEFINITIONS.COMMAND_REPLY_SECTOR * NANO_RFID_DEFINITIONS.NUMBER_BLOCKS_IN_SECTOR) + NANO_RFID_DEFINITIONS.REPLY_BLOCK);
            byte by_SequenceIdRcvd = 0;
            string sText_local = string.Empty; 
            bool crcValid_local = false;
            Stopwatch s = new Stopwatch();
            int replyType = 0;
            s.Start();
            for (nNumberPolls = 0; nNumberPolls < nMaxWaits; nNumberPolls++)
            {   // Poll for maximum of about 100s
                Thread.Sleep(nWaitTimems);
                if (ReadNanoEEPROM(u16_Address, out aby_polledreply) == 0)
                {   // Reply and check version is different, stops it latching on (or into) the request
                    // A header equal to the latched one is the old reply, so it is skipped until
                    // the tag changes it.
                    if ((aby_polledreply[0] != aby_LatchedReplyHeader[0]) ||
                        (aby_polledreply[1] != aby_LatchedReplyHeader[1]) ||
                        (aby_polledreply[2] != aby_LatchedReplyHeader[2]) ||
                        (aby_polledreply[3] != aby_LatchedReplyHeader[3]))
                    {
                        if (NanoRFIDHelpers.VerifyDataChecksumCRC8(ref aby_polledreply, NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK))
                        {
                            crcValid_local = true;
                            by_SequenceIdRcvd = (byte)(aby_polledreply[0] & 0x07);
                            if (by_SequenceIdRcvd == by_SequenceIdSent)
                            {
                                replyType = (aby_polledreply[2] & 0x0F);
                                if (replyType == 2)
                                {   // In Progress
                                    // Rebuilds the 11-bit length packed in the same way as the
                                    // command block, for example 0x0C and 0x80 give 100.
                                    nPayloadLength = ((aby_polledreply[1] << 3) & 0x07F8) | ((aby_polledreply[2] >> 5) & 0x07);
                                    Thread.Sleep(nWaitTimems);
                                }
                                else if (replyType == 3)
                                {   // Complete
                                    break;
                                }
                            }
                        }
                    }
                }

                // Options 
                // Some Reply Types 
                // 2 - In Process - Give the host computer time to pull out some of the payload
                // 3 - Complete - Stop the polling
                // Or Request Sequence ID does not match the latched one - continue to poll -ve return

                if (s.ElapsedMilliseconds > nTimeoutms)
                {
                    // A timeout and running out of polls both give nonzero, and Transmit then
                    // skips reading the payload.
                    nStatus++;
                    break;
                }
            }
            if (nNumberPolls == nMaxWaits)
            {
                nStatus++;
            }
            sText_local += "Reply:\n";
            // The text below decodes the last polled header even when it was never accepted, so it
            // may describe the old reply.
            int nType = (aby_polledreply[0x00] >> 0x03) & 0x0F;
            sText_local += ((eCommand)nType).ToString() + "\n";
            int nReceivedSequenceId = (aby_polledreply[0x00] & 0x07);
            sText_local += "Sequence ID " + nReceivedSequenceId.ToString();
            if (by_SequenceIdSent == by_SequenceIdRcvd)
            {
                sText_local += " (Match)";
            }
            else
            {
                sText_local += " (Mismatch)";
            }
            sText_local += "\n";
            nPayloadLength = ((aby_polledreply[0x01] << 3) & 0x07F8) | ((aby_polledreply[0x02] >> 5) & 0x07);
            sText_local += "Payload Length " + nPayloadLength.ToString() + "\n";
            replyType = (aby_polledreply[0x02] & 0x0F);
            sText_local += ((eReplyStatus)replyType).ToString() + "\n";
            sText_local += "CRC 0x" + aby_polledreply[0x03].ToString("X2");
            if (crcValid_local)
            {
                sText_local += " (Valid)\n";
            }
            else
            {
                sText_local += " (Not Valid)\n";
            }
            sText_local += "Response Time: " + s.ElapsedMilliseconds.ToString() + "ms";
            if (0 != nStatus)
            {
                sText_local += " (Timeout)";
            }
            sText_local += "\n";            
            nPayloadLength_out = nPayloadLength;
            sText_out = sText_local;
            return nStatus;
        }

        private bool ReadDataBlocks(ushort u16_BlockAddress, int nNumberBlocks, out byte[] aby_AllBytes_out)
        {
            int nStatus = 0;
            ushort u16_Address = u16_BlockAddress;
            byte[] aby_EEPROMBlock = new byte[NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK];
            // Status is summed across the blocks, and a failed read leaves zeros in that block's 4
            // bytes.
            byte[] aby_AllBytes = new byte[nNumberBlocks * NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK];
            int nBytesCounter = 0;

            for (int i = 0; i < nNumberBlocks; i++)
            {
                nStatus += ReadNanoEEPROM(u16_Address, out aby_EEPROMBlock);
                u16_Address++;
                Array.Copy(aby_EEPROMBlock, 0, aby_AllBytes, nBytesCounter, NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK);
                nBytesCounter += NANO_RFID_DEFINITIONS.NUMBER_BYTES_IN_BLOCK;
            }
            aby_AllBytes_out = aby_AllBytes;
            return (nStatus == 0);
        }

        #region DeviceAPI
#pragma warning disable

        /// <summary>
        /// Transmit the specified packet to a Network Driver Interface module.
        /// </summary>
        /// <param name="bData">The array of bytes to send.</param>
        /// <param name="TransmitTime">.</param>
        /// <param name="nMessageID">The message labelling to be applied to the tx packet.</param>
        /// <param name="ValidityTime">The time over which the packet is valid once it has hit the USBL devices.</param>
        /// <returns>Returns <c>true</c> if the transmit succeeds.</returns>
        public bool Transmit(byte[] bData, InstrumentTime TransmitTime, int nMessageID, InstrumentTime ValidityTime)
        {
            return Transmit(bData);
        }

        /// <summary>
        /// Transmit the specified packet to a Network Driver Interface module.
        /// </summary>
        /// <param name="bData">The array of bytes to send.</param>
        /// <param name="TransmitTime">.</param>
        /// <returns>Returns <c>true</c> if the transmit succeeds.</returns>
        public bool Transmit(byte[] bData, InstrumentTime TransmitTime)
        {
            return Transmit(bData);
        }

        /// <summary>
        /// Reconnects an existing connection.
        /// <para><i>Normally used following a lost connection.</i></para>
        /// </summary>
        public void Reconnect()
        {
        }

        /// <summary>
        /// Set the Flow control on a serial port.
        /// </summary>
        /// <param name="eHandShake">The new Flow Control</param>
        public void SetHandshaking(Handshake eHandShake)
        {
        }

        /// <summary>
        /// Gets or sets the Flow control on a serial port.
        /// </summary>
        /// <value>
        /// The <see cref="Handshake"/> value of the serial port.
        /// <para>The value is governed by the <see cref="Handshake"/> enumeration.</para>
        /// </value>
        [Category("Communication"),
        Description("IO:Flow Control")]
        public Handshake FlowControl
        {
            get
            {
                return Handshake.None;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the ASDIC is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if connected; otherwise, <c>false</c>.
        /// </value>
        public ConnectionStatus Connected
        {
            get
            {
                if (m_bDockConnected)
                    return ConnectionStatus.CONNECTED;

                return ConnectionStatus.DISCONNECTED;
            }
        }

        #endregion

        #region Interface Standard Calls
        /// <summary>
        ///		Sets the RTS line
        /// </summary>
        /// <param name="bOn">RTS on or off</param>
        public void RtsEnable(bool bOn)
        {
        }

        /// <summary>
        /// Flush the input and output buffers
        /// </summary>
        public void Flush()
        {
        }

        /// <summary>
        ///		Provide a descriptive name for this interface.
        /// </summary>
        /// <returns>
        ///		The stationary name of the interface.
        /// </returns>
        public string GetInterfaceName()
        {
            return "Nano Driver";
        }

        /// <summary>
        /// Returns if the port is open or not
        /// </summary>
        /// <returns></returns>
        public bool IsOpen()
        {
            return true;
        }


        /// <summary>
        /// returns name of com port
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            return string.Format("Nano connection");
        }

        /// <summary>
        /// Returns port type.
        /// </summary>
        /// <returns></returns>
        public string GetPortType()
        {
            return "USB";
        }

        /// <summary>
        /// Sends a serial break for a specified length in milliseconds.
        /// </summary>
        /// <returns>Returns <c>true</c> if the serial break is sent.</returns>
        public bool SendBreak(int nBreakLengthMs)
        {
            // The interface's serial break is mapped to resetting the instrument. The reset result
            // is dropped and true is always returned.
            ResetNano();
            return true;
        }

        /// <summary>
        /// Sets the break state of the serial port.
        /// </summary>
        /// <param name="bOn">Break state on or off.</param>
        public void SetBreakState(bool bOn)
        {
        }

        /// <summary>
        /// Unsubscribe from receiving incoming data events.
        /// </summary>
        /// <param name="RXDataHandler">Pointer to the event to unsubscribe.</param>
        /// <returns>Returns <c>true</c> if the event is unsubscribed.</returns>

        public bool UnSubscribeForReception(ReceiveData RXDataHandler)
        {
            m_ReceiveDataEvent = (ReceiveData)Delegate.Remove(m_ReceiveDataEvent, RXDataHandler);
            return true;
        }

        public bool SubscribeForReception(ReceiveData RXDataHandler)
        {
            m_ReceiveDataEvent = (ReceiveData)Delegate.Combine(m_ReceiveDataEvent, RXDataHandler);
            return true;
        }

        public void SubscribeForIsConnected(Connected ConnectedHandler)
        {
        }

        public void UnSubscribeForIsConnected(Connected ConnectedHandler)
        {
        }

        public bool Close()
        {
            return true;
        }

        public void SetPortFunction(PortFunction ePortFunction)
        {
        }

        public bool SetTriggerType(bool bPositive)
        {
            return false;
        }

        public bool SetTriggerLength(int nLengthMicroseconds)
        {
            return false;
        }

        public bool SetDetectionPostion(bool bPreTrigger)
        {
            return false;
        }

        public bool SetPortVoltage(Voltages eVoltage, bool bPermanent)
        {
            return false;
        }

        public bool SetTriggerPortAssociation(string sName)
        {
            return false;
        }

        #endregion Interface Implementation
        #pragma warning restore

        #region Invisible interface properties
        //  Properties are required, but should never be externally visible so should be defined EditorBrowsable.Never

        /// <summary>
        /// Modbus Reference: Gets or sets the reference count.
        /// </summary>
        /// <value>The integer <see cref="ReferenceCount"/> value of the reference count.</value>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public int ReferenceCount
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        ///		Gets or sets the serial port baud rate.
        /// </summary>
        /// <value>
        ///		The integer <see cref="BaudRate"/> value of the serial port.
        ///		<para>The value is preferably one of the standard speeds (1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200)</para>
        /// </value>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public int BaudRate
        {
            get
            {
                return -1;
            }
            set
            {
            }
        }

        /// <summary>
        ///		Gets or sets the serial port data bits.
        /// </summary>
        /// <value>
        ///		The integer <see cref="Databits"/> value of the serial port.
        /// </value>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public int Databits
        {
            get
            {
                return -1;
            }
            set
            {
            }
        }

        /// <summary>
        ///		Gets or sets the serial port Parity.
        /// </summary>
        /// <value>
        ///       The <see cref="Parity"/> value of the serial port.
        ///		<para>The value is governed by the StopBits enumeration</para>
        /// </value>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public Parity Parity
        {
            get
            {
                return Parity.None;
            }
            set
            {
            }
        }

        /// <summary>
        ///		Gets or sets the serial port Stopbits.
        /// </summary>
        /// <value>
        ///		The <see cref="StopBits"/> value of the serial port.
        ///		<para>The value is governed by the <see cref="StopBits"/> enumeration</para>
        /// </value>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public StopBits Stopbits
        {
            get
            {
                return StopBits.None;
            }
            set
            {
            }
        }
        #endregion
    
        /// <summary>
        /// Sends REQUEST_SESSION using a fresh sequence ID and returns whether the tag write
        /// succeeded.
        /// </summary>
        public bool CreateSession()
        {
            string sCommandText;
            return SendRfidCommand(eRFIDCommand.REQUEST_SESSION, GetNewSequenceId(), out sCommandText);
        }
    }
}
