/*
 * Sends one file over an ICommunicationDevice in an XModem-1k style exchange, started from the
 * form's buttons or from ScriptedSendFile. Both entry points open the file, reset the shared
 * transfer fields, subscribe EventHandler to the device and queue SendFileThread on the thread
 * pool. From then on EventHandler advances m_State on each received reply: a single 'C' starts the
 * first 1024-byte packet, a single 6 moves to the next packet or to EOT, and other replies trigger
 * resends until m_Retry runs out. SendFileThread waits for m_bCancelFileSend, and then, unless the
 * form was disposed, FinishFileSend reports the outcome on the UI thread and posts a completion
 * event.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using Ixmebex.Communication;

namespace xmodem
{
    public class CXModem : Form
    {
        #region Member Variables
        private ICommunicationDevice m_CommsInterface;
        private ReceiveData m_ReceiveData;
        /// <summary>
        /// Volatile because the pool thread in SendFileThread polls it while EventHandler, the
        /// Cancel button and InternalDispose set it; setting it true is what ends a transfer.
        /// </summary>
        private volatile bool m_bCancelFileSend = false;
        /// <summary>
        /// Set in InternalDispose before the cancel flag, so a worker released by disposal returns
        /// without touching the form.
        /// </summary>
        private volatile bool m_bDisposed = false;
        /// <summary>
        /// Read and written by EventHandler: 0 waits for the receiver's 'C', 2 waits for replies to
        /// data packets, 3 waits for the reply to EOT; no state 1 is used.
        /// </summary>
        private int m_State;
        private BinaryReader m_BinaryReader;
        /// <summary>
        /// Starts at 0 and is incremented before each fresh packet, so the first packet carries 1
        /// and the value wraps from 255 back to 0.
        /// </summary>
        byte m_PacketNumber;
        /// <summary>
        /// Kept between replies so a resend transmits exactly the same 1024 bytes.
        /// </summary>
        byte[] m_LastPacketData;
        /// <summary>
        /// One budget for the whole transfer, shared by packet resends and EOT resends, not reset
        /// per packet.
        /// </summary>
        private int m_Retry;
        ushort[] crc16tab;
        /// <summary>
        /// Read by FinishFileSend; true when retries ran out or the user cancelled.
        /// </summary>
        bool m_bError = false;
        /// <summary>
        /// Set by GetNextDataPacket once a packet needed padding; the next single 6 then sends EOT
        /// instead of another packet.
        /// </summary>
        bool m_bEndOfFile;
        /// <summary>
        /// True only for ScriptedSendFile, which suppresses the message boxes and the form close in
        /// FinishFileSend.
        /// </summary>
        bool m_bScriptedSend;
        /// <summary>
        /// Compared with m_SizeOfFile to decide when to start padding and to compute progress.
        /// </summary>
        int m_BytesSent;
        int m_SizeOfFile;
        private System.Windows.Forms.Button m_SelectFile;
        private System.Windows.Forms.TextBox m_FileName;
        private System.Windows.Forms.Button m_SendFile;
        private System.Windows.Forms.ProgressBar m_ProgressBar;
        private System.ComponentModel.Container components = null;
        #endregion

        #region Constructor
        /// <summary>
        /// The send button stays disabled until a file is chosen in the dialog or ScriptedSendFile
        /// runs; the lookup table built here is used only by CRC16_ccitt.
        /// </summary>
        public CXModem(ICommunicationDevice iCommsDevice)
        {
            // Officially required member variable initialisation.
            m_CommsInterface = iCommsDevice;
            // Required for Windows Form Designer support.
            InitializeComponent();
            // Can't send until we've got a file name!
            m_SendFile.Enabled = false;
            // Not cancelling.
            m_bCancelFileSend = false;
            // Create the crc16 table.
            crc16tab = new ushort[256] {0x0000,0x1021,0x2042,0x3063,0x4084,0x50a5,0x60c6,0x70e7,
                                     0x8108,0x9129,0xa14a,0xb16b,0xc18c,0xd1ad,0xe1ce,0xf1ef,
                                     0x1231,0x0210,0x3273,0x2252,0x52b5,0x4294,0x72f7,0x62d6,
                                     0x9339,0x8318,0xb37b,0xa35a,0xd3bd,0xc39c,0xf3ff,0xe3de,
                                     0x2462,0x3443,0x0420,0x1401,0x64e6,0x74c7,0x44a4,0x5485,
                                     0xa56a,0xb54b,0x8528,0x9509,0xe5ee,0xf5cf,0xc5ac,0xd58d,
                                     0x3653,0x2672,0x1611,0x0630,0x76d7,0x66f6,0x5695,0x46b4,
                                     0xb75b,0xa77a,0x9719,0x8738,0xf7df,0xe7fe,0xd79d,0xc7bc,
                                     0x48c4,0x58e5,0x6886,0x78a7,0x0840,0x1861,0x2802,0x3823,
                                     0xc9cc,0xd9ed,0xe98e,0xf9af,0x8948,0x9969,0xa90a,0xb92b,
                                     0x5af5,0x4ad4,0x7ab7,0x6a96,0x1a71,0x0a50,0x3a33,0x2a12,
                                     0xdbfd,0xcbdc,0xfbbf,0xeb9e,0x9b79,0x8b58,0xbb3b,0xab1a,
                                     0x6ca6,0x7c87,0x4ce4,0x5cc5,0x2c22,0x3c03,0x0c60,0x1c41,
                                     0xedae,0xfd8f,0xcdec,0xddcd,0xad2a,0xbd0b,0x8d68,0x9d49,
                                     0x7e97,0x6eb6,0x5ed5,0x4ef4,0x3e13,0x2e32,0x1e51,0x0e70,
                                     0xff9f,0xefbe,0xdfdd,0xcffc,0xbf1b,0xaf3a,0x9f59,0x8f78,
                                     0x9188,0x81a9,0xb1ca,0xa1eb,0xd10c,0xc12d,0xf14e,0xe16f,
                                     0x1080,0x00a1,0x30c2,0x20e3,0x5004,0x4025,0x7046,0x6067,
                                     0x83b9,0x9398,0xa3fb,0xb3da,0xc33d,0xd31c,0xe37f,0xf35e,
                                     0x02b1,0x1290,0x22f3,0x32d2,0x4235,0x5214,0x6277,0x7256,
                                     0xb5ea,0xa5cb,0x95a8,0x8589,0xf56e,0xe54f,0xd52c,0xc50d,
                                     0x34e2,0x24c3,0x14a0,0x0481,0x7466,0x6447,0x5424,0x4405,
                                     0xa7db,0xb7fa,0x8799,0x97b8,0xe75f,0xf77e,0xc71d,0xd73c,
                                     0x26d3,0x36f2,0x0691,0x16b0,0x6657,0x7676,0x4615,0x5634,
                                     0xd94c,0xc96d,0xf90e,0xe92f,0x99c8,0x89e9,0xb98a,0xa9ab,
                                     0x5844,0x4865,0x7806,0x6827,0x18c0,0x08e1,0x3882,0x28a3,
                                     0xcb7d,0xdb5c,0xeb3f,0xfb1e,0x8bf9,0x9bd8,0xabbb,0xbb9a,
                                     0x4a75,0x5a54,0x6a37,0x7a16,0x0af1,0x1ad0,0x2ab3,0x3a92,
                                     0xfd2e,0xed0f,0xdd6c,0xcd4d,0xbdaa,0xad8b,0x9de8,0x8dc9,
                                     0x7c26,0x6c07,0x5c64,0x4c45,0x3ca2,0x2c83,0x1ce0,0x0cc1,
                                     0xef1f,0xff3e,0xcf5d,0xdf7c,0xaf9b,0xbfba,0x8fd9,0x9ff8,
                                     0x6e17,0x7e36,0x4e55,0x5e74,0x2e93,0x3eb2,0x0ed1,0x1ef0,
                                    };
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets up the same state as m_SendFileClick but marks the send as scripted, so the result
        /// is reported only through the mediator event.
        /// </summary>
        public void ScriptedSendFile(string szFilename)
        {
            FileStream fileStream;
            FileInfo fileInfo;

            // FileMode.Open throws if the file does not exist, so a missing file reaches the
            // caller as an exception.
            fileStream = new FileStream(szFilename, System.IO.FileMode.Open);
            m_BinaryReader = new BinaryReader(fileStream);
            fileInfo = new FileInfo(szFilename);
            // GetNextDataPacket reads exactly this many bytes before it starts padding.
            m_SizeOfFile = (int)fileInfo.Length;
            m_BytesSent = 0;

            m_State = 0;
            m_PacketNumber = 0;
            // With post-decrement checks in EventHandler, 15 allows 15 resends before the transfer
            // is marked as failed.
            m_Retry = 15;
            m_bEndOfFile = false;

            m_SelectFile.Enabled = false;
            m_bCancelFileSend = false;
            m_bError = false;
            m_bScriptedSend = true;
            m_FileName.Text = szFilename;
            m_SendFile.Text = "Cancel";
            m_SendFile.Enabled = true;

            SubscribeForReceptionOnDevice();

            // The worker only waits for the cancel flag, so this returns at once and the UI stays
            // responsive while EventHandler drives the transfer.
            ThreadPool.QueueUserWorkItem(new WaitCallback(SendFileThread));
        }
        #endregion
        
        /// <summary>
        /// Registers EventHandler, then calls Flush and pauses 200 ms on the calling thread before
        /// the worker is queued.
        /// </summary>
        private void SubscribeForReceptionOnDevice()
        {
            this.m_ReceiveData = new ReceiveData(EventHandler);
            this.m_CommsInterface.SubscribeForReception(this.m_ReceiveData);
            this.m_CommsInterface.Flush();
            Thread.Sleep(200);
        }

        /// <summary>
        /// Clearing m_ReceiveData after unsubscribing makes later calls from state 3,
        /// FinishFileSend or InternalDispose do nothing.
        /// </summary>
        private void UnSubscribeForReceptionOnDevice()
        {
            if (m_ReceiveData != null)
            {
                this.m_CommsInterface.UnSubscribeForReception(m_ReceiveData);
                m_ReceiveData = null;
            }
        }
        
        #region XModem
        /// <summary>
        /// Every reply, including those that trigger retries and the final acknowledgement, passes
        /// through here and is dispatched on m_State.
        /// </summary>
        private void EventHandler(object dataObj, EventArgs e)
        {
            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
            byte[] receivedBytes;

            DataPacket dataPkt;
            dataPkt = new DataPacket(((ReceivedDataEventArgs)e).DataPkt.RawData);
            receivedBytes = dataPkt.GetBytes();

            switch (m_State)
            {
                // Only a reply of exactly one byte 'C' starts the transfer; anything else is
                // ignored while waiting.
                case 0:     // Create state.

                    // Check for 'C'.
                    if ((receivedBytes.Length == 1) && (receivedBytes[0] == 'C'))
                    {
                        // Yep, so get a packet of data.
                        GetNextDataPacket();
                        // Send it.
                        SendPacket(m_LastPacketData, false);

                        // Update the state.
                        m_State = 2;
                    }
                    break;

                case 2:     // First ACK/NACK received state.
                    // A single 6 sends the next packet or EOT; any other single byte, or a longer
                    // reply starting with 0x15, falls through to the resend below; longer replies
                    // starting with anything else are ignored.
                    if (receivedBytes.Length == 1)
                    {
                        if (receivedBytes[0] == 6)
                        {
                            // Tested only after an acknowledgement, so the padded final packet is
                            // confirmed before EOT goes out.
                            if (m_bEndOfFile)
                            {
                                byte[] abyCommand = null;

                                Array.Resize(ref abyCommand, 1);
                                abyCommand[0] = 4;

                                // Send EOT.
                                m_CommsInterface.Transmit(abyCommand);
                                // Next state.
                                m_State = 3;
                                break;
                            }

                            // Get a packet of data.
                            GetNextDataPacket();
                            // Send it.
                            SendPacket(m_LastPacketData, false);
                            break;
                        }
                    }
                    else if (receivedBytes[0] != 0x15)
                    {
                        break;
                    }

                    // With m_Retry at 15 the test passes 15 times, counting down to 1; at 0 the
                    // transfer is failed and the cancel flag releases the worker.
                    if (m_Retry-- > 0)
                    {
                        // Passing true keeps the packet number unchanged, so the receiver gets the
                        // same block again.
                        SendPacket(m_LastPacketData, true);
                    }
                    else
                    {
                        m_bError = true;
                        m_bCancelFileSend = true;
                    }
                    break;

                case 3:     // All going well ACK state.
                    // Only the first byte is tested, so a reply that begins with 6 finishes the
                    // transfer even if text follows it.
                    if (receivedBytes[0] == 0x06)
                    {
                        int nLength;

                        // Stop scripted send.
                        UnSubscribeForReceptionOnDevice();
                        // With m_bError false this releases SendFileThread, which then reports
                        // success through FinishFileSend.
                        m_bCancelFileSend = true;
                        m_bError = false;

                        nLength = receivedBytes.Length;

                        // Bytes after the leading 6s are treated as a telegram. Example: 3 bytes
                        // of 6 followed by 4 text bytes gives nStart 3, nLength 7, nOffset 4, and
                        // only the 4 text bytes are decoded.
                        if (nLength > 1)
                        {
                            int nStart;
                            int nOffset;
                            byte[] abyStart;

                            nStart = 0;

                            // Find End Of Septuple.
                            for (int i = 0; i < nLength; ++i)
                            {
                                if (receivedBytes[i] == 6)
                                {
                                    ++nStart;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            // If every byte is 6, nothing is stripped and the whole reply becomes
                            // the telegram text.
                            if (nStart < nLength)
                            {
                                nOffset = nLength - nStart;

                                abyStart = new byte[nOffset];
                                Array.Copy(receivedBytes, nStart, abyStart, 0, nOffset);
                                receivedBytes = abyStart;
                            }

                            // %ACKACKACKACKACKACKACKXR\r\n
                            CCommsTelegram telegram = new CCommsTelegram(ascii.GetString(receivedBytes));
                            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_TELEGRAM, telegram);
                        }
                    }
                    else
                    {
                        // Any reply to EOT not starting with 6 resends EOT, drawing on the same
                        // retry budget as data packets.
                        byte[] abyCommand = null;

                        if (m_Retry-- > 0)
                        {
                            Array.Resize(ref abyCommand, 1);
                            abyCommand[0] = 4;

                            // Send EOT.
                            m_CommsInterface.Transmit(abyCommand);
                        }
                        else
                        {
                            m_bError = true;
                            m_bCancelFileSend = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on a pool thread and loops until the cancel flag is set; after disposal it returns
        /// so FinishFileSend never touches the disposed form.
        /// </summary>
        private void SendFileThread(object o)
        {
            while (m_bCancelFileSend == false)
            {
            }

            if (m_bDisposed)
            {
                return;
            }

            FinishFileSend();
        }

        private delegate void FinishFileSendUI();
        /// <summary>
        /// Called from the worker, it re-queues itself on the UI thread with BeginInvoke and
        /// returns, so the body runs on the UI thread.
        /// </summary>
        private void FinishFileSend()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new FinishFileSendUI(FinishFileSend));
                return;
            }

            // Interactive sends show the result and close the form; the steps below still run
            // afterwards for both kinds of send.
            if (m_bScriptedSend == false)
            {
                if (m_bError)
                {
                    MessageBox.Show("Send File Failed", "Error");
                    this.Close();
                }
                else
                {
                    MessageBox.Show("File send complete", "Message");
                    this.Close();
                }
            }

            // Post event to inform file send completed.
            CXModemTelegram telegram = new CXModemTelegram(!m_bError);
            // Success is the inverse of m_bError, so Cancel and exhausted retries are both
            // reported as failure.
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_XMODEM_SEND_FILE_COMPLETE, telegram); 

            // Covers the failure paths; after a successful final acknowledgement state 3 has
            // already unsubscribed and this does nothing.
            UnSubscribeForReceptionOnDevice();
            m_SelectFile.Enabled = true;
            // Resetting the state and closing the reader leave the form ready for another send.
            m_State = 0;
            m_BinaryReader.Close();
            m_SendFile.Text = "Send File";
        }

        /// <summary>
        /// Builds a 1029-byte frame: byte 2, block number, its ones' complement, 1024 data bytes,
        /// then the CRC high and low bytes. Example: the first packet starts 2, 1, 254.
        /// </summary>
        private void SendPacket(byte[] data, bool bRetry)
        {
            byte[] outputData = null;
            ushort checksum;

            // Only fresh packets advance the number; resends reuse it.
            if (bRetry == false)
            {
                m_PacketNumber++;
            }

            Array.Resize(ref outputData, 1029);
            outputData[0] = 2;
            outputData[1] = m_PacketNumber;
            outputData[2] = (byte)~m_PacketNumber;
            Array.Copy(data, 0, outputData, 3, 1024);

            // Yeah, so append the CRC.
            checksum = CRC16_ccitt(data, 0, 1024);
            // The CRC covers only the 1024 data bytes, not the three header bytes, and is stored
            // most significant byte first.
            outputData[1027] = (byte)(checksum >> 8);
            outputData[1028] = (byte)(checksum);

            m_CommsInterface.Transmit(outputData);
        }

        // Calculate CRC the way XModem-1k wants it.
        private ushort CRC16_ccitt(byte[] buf, int index, int len)
        {
            // Starting from 0, each byte is XORed with the high byte of the running value to pick
            // a table entry, which is XORed with the value shifted left 8; the ushort cast drops
            // the bits shifted out.
            ushort crc = 0;
            for (int i = 0; i < len; i++)
                crc = (ushort)(crc16tab[(uint)(buf[i + index] ^ (crc >> 8)) & 0xff] ^ (uint)(crc << 8));
            return crc;
        }

        /// <summary>
        /// Pads with byte 26 once the file is used up. End of file is seen only when padding is
        /// needed, so a 2048-byte file sends two full packets, a third of padding only, then EOT;
        /// an empty file sends one padding packet.
        /// </summary>
        private void GetNextDataPacket()
        {
            m_LastPacketData = new byte[1024];

            for (int nLoop = 0; nLoop < 1024; nLoop++)
            {
                if (m_BytesSent < m_SizeOfFile)
                {
                    byte data;
                    data = m_BinaryReader.ReadByte();
                    m_LastPacketData[nLoop] = data;
                    m_BytesSent++;
                }
                else
                {
                    m_LastPacketData[nLoop] = 26;
                    m_bEndOfFile = true;
                }
            }

            // Runs on whatever thread called it, including EventHandler's; UpdateProgress marshals
            // to the UI thread itself.
            UpdateProgress();
        }

        private delegate void UpdateProgressUI();
        private void UpdateProgress()
        {
            if (InvokeRequired == true)
            {
                BeginInvoke(new UpdateProgressUI(UpdateProgress));
                return;
            }
            
            // Truncated percentage: 1024 of 3000 bytes gives 34.13, shown as 34; a fully read file
            // gives 100.
            m_ProgressBar.Value = (int)(((double)m_BytesSent / m_SizeOfFile) * 100.0);
        }
        #endregion

        #region GUI
        private void InitializeComponent()
        {
            this.m_SelectFile = new System.Windows.Forms.Button();
            this.m_FileName = new System.Windows.Forms.TextBox();
            this.m_SendFile = new System.Windows.Forms.Button();
            this.m_ProgressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // m_SelectFile
            // 
            this.m_SelectFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_SelectFile.Location = new System.Drawing.Point(12, 26);
            this.m_SelectFile.Name = "m_SelectFile";
            this.m_SelectFile.Size = new System.Drawing.Size(128, 34);
            this.m_SelectFile.TabIndex = 0;
            this.m_SelectFile.Text = "Select File";
            this.m_SelectFile.UseVisualStyleBackColor = true;
            this.m_SelectFile.Click += new System.EventHandler(this.m_SelectFileClick);
            // 
            // m_FileName
            // 
            this.m_FileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_FileName.Location = new System.Drawing.Point(12, 66);
            this.m_FileName.Name = "m_FileName";
            this.m_FileName.Size = new System.Drawing.Size(273, 26);
            this.m_FileName.TabIndex = 1;
            this.m_FileName.Text = "c:\\ted.hex";
            // 
            // m_SendFile
            // 
            this.m_SendFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_SendFile.Location = new System.Drawing.Point(157, 26);
            this.m_SendFile.Name = "m_SendFile";
            this.m_SendFile.Size = new System.Drawing.Size(128, 33);
            this.m_SendFile.TabIndex = 2;
            this.m_SendFile.Text = "Send File";
            this.m_SendFile.UseVisualStyleBackColor = true;
            this.m_SendFile.Click += new System.EventHandler(this.m_SendFileClick);
            // 
            // m_ProgressBar
            // 
            this.m_ProgressBar.Location = new System.Drawing.Point(13, 109);
            this.m_ProgressBar.Name = "m_ProgressBar";
            this.m_ProgressBar.Size = new System.Drawing.Size(272, 17);
            this.m_ProgressBar.Step = 1;
            this.m_ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.m_ProgressBar.TabIndex = 3;
            // 
            // CXModem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 147);
            this.Controls.Add(this.m_ProgressBar);
            this.Controls.Add(this.m_SendFile);
            this.Controls.Add(this.m_FileName);
            this.Controls.Add(this.m_SelectFile);
            this.Name = "CXModem";
            this.Text = "XModem 1k File Send";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Choosing a file is the only way to enable the send button for an interactive transfer.
        /// </summary>
        private void m_SelectFileClick(object sender, EventArgs e)
        {
            OpenFileDialog OpenFile = new OpenFileDialog();

            if (OpenFile.ShowDialog(this) == DialogResult.OK)
            {
                m_FileName.Text = OpenFile.FileName;
                m_SendFile.Enabled = true;
            }
        }

        /// <summary>
        /// The same button starts and cancels a transfer, told apart by its caption.
        /// </summary>
        private void m_SendFileClick(object sender, EventArgs e)
        {
            FileStream fileStream;
            FileInfo fileInfo;

            // Cancelling also sets the error flag, so the worker's FinishFileSend reports failure.
            if (m_SendFile.Text == "Cancel")
            {
                m_SendFile.Text = "Send File";
                m_bCancelFileSend = true;
                m_bError = true;
                return;
            }

            // If the path does not exist the click does nothing and no state changes.
            if (File.Exists(m_FileName.Text))
            {
                fileStream = new FileStream(m_FileName.Text, System.IO.FileMode.Open);
                m_BinaryReader = new BinaryReader(fileStream);
                fileInfo = new FileInfo(m_FileName.Text);
                m_SizeOfFile = (int)fileInfo.Length;
                m_BytesSent = 0;

                m_State = 0;
                m_PacketNumber = 0;
                m_Retry = 15;
                m_bEndOfFile = false;

                m_SelectFile.Enabled = false;
                m_bCancelFileSend = false;
                m_bError = false;
                // Marks the send as interactive so FinishFileSend shows a message box and closes
                // the form.
                m_bScriptedSend = false;
                m_SendFile.Text = "Cancel";

                SubscribeForReceptionOnDevice();

                ThreadPool.QueueUserWorkItem(new WaitCallback(SendFileThread));
            }
        }

        /// <summary>
        /// Managed cleanup goes through InternalDispose, and base.Dispose runs even if it throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    InternalDispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Unsubscribes first so no more replies reach EventHandler, then sets m_bDisposed before
        /// the cancel flag so the released worker returns without calling FinishFileSend.
        /// </summary>
        private void InternalDispose()
        {
            UnSubscribeForReceptionOnDevice();
            m_bDisposed = true;
            m_bCancelFileSend = true;
            if (m_BinaryReader != null)
            {
                // Closing the BinaryReader also closes the FileStream it wraps.
                m_BinaryReader.Close();
            }
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }
        #endregion
    }
}
