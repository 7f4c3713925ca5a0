using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AdmittanceTestRegs;

namespace WelvoRia
{
    public class CAdmittanceClient : CAdmittanceTestRegs
    {
        private string m_szInbound;
        private Int32 m_nStartFreq;
        private Int32 m_nStepFreq;
        private Int32 m_nSteps;
        private Boolean m_bCalApplied;
        private Int32 m_nI2CAddress;
        private Boolean m_bI2CWriteFailure;
        private Boolean m_bI2CReadFailure;

        private Boolean b8021_AdmTestBox;
        private Boolean b_HPTAdmTestBox;
        private Boolean b_HPTPreampIssueDandAbove;

        private Boolean m_bPacketReady;
        
        // Events
        MediatedEventHandler delegatedCallback;
        // Event synchronisation
        System.Threading.EventWaitHandle m_ewh;

        /// <summary>
        /// "Public constructor"
        /// </summary>
        public CAdmittanceClient(Int32 start_freq, Int32 stepfreq, Int32 steps, String szType)
        {
            try
            {
                b8021_AdmTestBox = false;
                b_HPTAdmTestBox = false;
                b_HPTPreampIssueDandAbove = false;

                SetParamaters(start_freq, stepfreq, steps, szType);

                m_bPacketReady = false;

                m_nI2CAddress = 0;

                m_ewh = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);

                delegatedCallback = new MediatedEventHandler(EventHandler);

                SetTestCriteria(8021, 0, (sbyte)'C', 0);
            }
            catch
            {
                // Releases the base class before the exception is rethrown, since the caller
                // receives no object to dispose.
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Picks the box type from the first matching text, and only sets flags, never clears them.
        /// Out-of-range sweep values fall back to defaults: a start of 80000 or more becomes 30000,
        /// a step above 1000 becomes 60, and steps outside 64 to 512 become 512.
        /// </summary>
        public void SetParamaters(Int32 start_freq, Int32 stepfreq, Int32 steps, String szType)
        {
            if (szType != null)
            {
                if (szType.Contains("8021"))
                {
                    b8021_AdmTestBox = true;
                }
                else if (szType.Contains("8209-149"))
                {
                    b_HPTAdmTestBox = true;
                }
                else if (szType.Contains("Iss D"))
                {
                    b_HPTPreampIssueDandAbove = true;
                }
            }

            if (start_freq < 80000)
            {
                m_nStartFreq = start_freq;
            }
            else
            {
                m_nStartFreq = 30000;
            }

            if (stepfreq <= 1000)
            {
                m_nStepFreq = stepfreq;
            }
            else
            {
                m_nStepFreq = 60;
            }

            if ((64 <= steps) && (512>=steps))
            {
                m_nSteps = steps;
            }
            else
            {
                m_nSteps = 512;
            }
        }


        public void ResetI2CAddress()
        {
            m_nI2CAddress = 0;
        }

        // The admittance test box (8209-149). Assumed, as the code does not give them: its controller
        // answers at I2C address 0x1A; a write starts with a register number and reads go on from the
        // register last written; numbers are big-endian, values IEEE-754 singles.
        private const Int32 nBoxAddress = 0x1A;
        private const Int32 nBoxControl = 0x00;      // write 1: sweep the selected element, 2: calibrate
        private const Int32 nBoxStatus = 0x01;       // 0 busy, 1 done, 2 refused
        private const Int32 nBoxSweep = 0x02;        // start Hz (3 bytes), step Hz (2), steps (2)
        private const Int32 nBoxElement = 0x03;      // element, from 1
        private const Int32 nBoxCalibration = 0x10;  // 7 singles, see bReadBoxCalibration
        private const Int32 nBoxResults = 0x11;      // 6 singles, see bMeasureBoxElement
        private const Int32 nBoxData = 0x20;         // the steps' conductance (S), then their susceptance (S)

        /// <summary>
        /// Has the test box calibrate against its reference over the sweep set by SetParamaters and
        /// reads the calibration it stores: gain
        /// factor, frequency gain factor, gain factor error (ppm), timing factor (us), phase factor,
        /// loss factor error and temperature (C). False when the box does not answer or refuses.
        /// </summary>
        public Boolean bReadBoxCalibration(out Double[] pdCalibration)
        {
            pdCalibration = null;
            return bBoxCommand(2) && bReadBoxSingles(nBoxCalibration, 7, out pdCalibration);
        }

        /// <summary>
        /// Sweeps one element (from 1) over the sweep set by SetParamaters and reads its results (loss
        /// factor, capacitance in pF, resonance in Hz, conductance there, Q, conductance at the sweep
        /// end) and its conductance and susceptance at each frequency. False when the box does not
        /// answer or refuses.
        /// </summary>
        unsafe public Boolean bMeasureBoxElement(Int32 nElement, out Double[] pdResults, out Double[] pdFrequency, out Double[] pdG, out Double[] pdB)
        {
            Int32* pnElement = stackalloc Int32[2];
            Double[] pdData = null;
            pnElement[0] = nBoxElement;
            pnElement[1] = nElement;
            pdResults = null;
            pdFrequency = Enumerable.Range(0, m_nSteps).Select(i => (Double)(m_nStartFreq + i * m_nStepFreq)).ToArray();
            pdG = null;
            pdB = null;
            if (!Write(nBoxAddress, pnElement, 2) || !bBoxCommand(1)
                || !bReadBoxSingles(nBoxResults, 6, out pdResults) || !bReadBoxSingles(nBoxData, 2 * m_nSteps, out pdData))
            {
                return false;
            }
            pdG = pdData.Take(m_nSteps).ToArray();
            pdB = pdData.Skip(m_nSteps).ToArray();
            return true;
        }

        /// <summary>
        /// Sets the box's sweep, writes a command to its control register and polls its status every
        /// 100 ms, for up to 10 s, until the command is done (true) or refused (false).
        /// </summary>
        unsafe private Boolean bBoxCommand(Int32 nCommand)
        {
            Int32[] pnSweep = { nBoxSweep, m_nStartFreq >> 16, (m_nStartFreq >> 8) & 0xFF, m_nStartFreq & 0xFF, m_nStepFreq >> 8, m_nStepFreq & 0xFF, m_nSteps >> 8, m_nSteps & 0xFF };
            Int32* pnCommand = stackalloc Int32[2];
            Int32 nRegister = nBoxStatus;
            Int32 nStatus = 0;
            pnCommand[0] = nBoxControl;
            pnCommand[1] = nCommand;
            fixed (Int32* pSweep = pnSweep)
            {
                if (!Write(nBoxAddress, pSweep, pnSweep.Length) || !Write(nBoxAddress, pnCommand, 2))
                {
                    return false;
                }
            }
            for (Int32 nPoll = 0; nPoll < 100; nPoll++)
            {
                if (!WriteRead(nBoxAddress, &nRegister, 1, &nStatus, 1))
                {
                    return false;
                }
                if (nStatus != 0)
                {
                    return nStatus == 1;
                }
                System.Threading.Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>
        /// Reads nCount singles from a register: with one write-then-read while they fit one reply,
        /// else by setting the register and reading on in chunks.
        /// </summary>
        unsafe private Boolean bReadBoxSingles(Int32 nRegister, Int32 nCount, out Double[] pdValues)
        {
            Int32[] pnBytes = new Int32[4 * nCount];
            pdValues = null;
            fixed (Int32* pBytes = pnBytes)
            {
                if (!((pnBytes.Length <= 64) ? WriteRead(nBoxAddress, &nRegister, 1, pBytes, pnBytes.Length)
                    : (Write(nBoxAddress, &nRegister, 1) && Read(nBoxAddress, pBytes, pnBytes.Length))))
                {
                    return false;
                }
            }
            pdValues = Enumerable.Range(0, nCount).Select(i => (Double)BitConverter.ToSingle(BitConverter.GetBytes(
                (pnBytes[4 * i] << 24) | (pnBytes[4 * i + 1] << 16) | (pnBytes[4 * i + 2] << 8) | pnBytes[4 * i + 3]), 0)).ToArray();
            return true;
        }

        /// <summary>
        /// EventHandler
        /// Called when CMediatorEvent.EVENT_RECEIVED_TELEGRAM is posted to the CEventMediator
        /// NOTE: This is NOT called on the GUI thread
        /// </summary>
        private void EventHandler(Enum eventId, Object dataObj)
        {
            CCommsTelegram telegram = (CCommsTelegram)dataObj;

            // Only the first telegram after a request is kept; later ones are dropped until
            // SendAndReceiveString clears the flag again.
            if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM))
            {
                // Extract telegram
                if (false == m_bPacketReady)
                {
                    m_szInbound = telegram.m_Text;
                    // Trailing carriage return and line feed are removed so the reply prefix and
                    // hex digits can be read directly.
                    m_szInbound = m_szInbound.Trim(new Char[] { '\r' });
                    m_szInbound = m_szInbound.Trim(new Char[] { '\n' });

                    m_bPacketReady= true;

                    // Set the event to cause SendAndReceiveString to continue
                    m_ewh.Set();
                }
            }
        }

        /// <summary>
        /// Sends one combined write-then-read command "B" + write length + read length + write
        /// bytes, each as two hex digits. Up to three attempts; returns true only when a reply
        /// starting with 'B' was parsed. pReadData must have room for nReadLength values.
        /// </summary>
        unsafe private Boolean WriteRead(Int32 nAddress, Int32* pWriteData, Int32 nWriteLength, Int32* pReadData, Int32 nReadLength)
        {
            SetI2CAddress(nAddress);

            Int32 i;
            StringBuilder szBuilder;
            Int32 nData;
            Boolean bSuccess;
            Int32 nTries;
            Int32* pWriteStart;
            nTries = 3;
            bSuccess = false;
            // The write pointer is advanced while building the command, so the start is kept to
            // rebuild the same bytes on each retry.
            pWriteStart = pWriteData;

            while (bSuccess == false)
            {
                szBuilder = new StringBuilder();
                pWriteData = pWriteStart;
                // For example 2 bytes written and 3 read give "B0203" before the data; lengths
                // above 255 would no longer fit two digits.
                szBuilder.AppendFormat("B{0:X2}{1:X2}", nWriteLength, nReadLength);

                for (i = 0; i < nWriteLength; i++)
                {
                    nData = *pWriteData++;
                    szBuilder.AppendFormat("{0:X2}", nData);
                }
                szBuilder.Append("\r\n");

                // A timeout leaves bSuccess false and only uses up one try, with no failure flag
                // set.
                if (SendAndReceiveString(szBuilder.ToString(), 5000))
                {
                    // Check the start of a successful read ('B')
                    if (!(m_szInbound.StartsWith("B")))
                    {
                        // Record I2C Write error
                        m_bI2CWriteFailure = true;

                        // Record I2C Read error as - dependent on Write
                        m_bI2CReadFailure = true;
                    }
                    else
                    {
                        // Process the bytes we've read back
                        String szByte;
                        String szData;
                        szData = m_szInbound.Substring(1);
                        // Assumes the reply holds at least nReadLength hex pairs after the 'B'; a
                        // shorter reply makes Substring throw, and a non-hex pair makes Parse
                        // throw, neither caught here.
                        for (i = 0; i < (nReadLength * 2); i += 2)
                        {
                            szByte = szData.Substring(i, 2);
                            nData = Int32.Parse(szByte, System.Globalization.NumberStyles.HexNumber);

                            // Write to buffer
                            *pReadData = nData;
                            pReadData++;
                        }
                        bSuccess = true;
                    }
                }

                // The count is decremented after the attempt, so the loop runs at most three times
                // whatever the outcome.
                nTries--;
                if (0 >= nTries)
                {
                    break;
                }
            } // while

            return bSuccess;
        }

        /// <summary>
        /// Reads nLength values in chunks of at most 64 bytes with "R" commands, writing them
        /// consecutively into pData. Any bad chunk marks the whole pass failed and it is repeated
        /// from the start, up to three passes.
        /// </summary>
        unsafe private Boolean Read(Int32 nAddress, Int32* pData, Int32 nLength)
        {
            SetI2CAddress(nAddress);

            Int32 i;
            Int32 nData;
            Int32 j;
            String szByte;
            String szData;
            Boolean bSuccess;
            Int32 nTries;

            nTries = 3;
            bSuccess = false;
            while (bSuccess == false)
            {
                StringBuilder szBuilder;
                Int32 nLeft;
                Int32 nSize;

                // j restarts at zero so a retried pass overwrites the buffer from the beginning.
                j = 0;
                bSuccess = true;

                nLeft = nLength;
                while (nLeft != 0)
                {
                    // Chunks are capped at 64, e.g. 150 bytes go as 64, 64 and 22.
                    if (64 < nLeft)
                    {
                        nSize = 64;
                    }
                    else
                    {
                        nSize = nLeft;
                    }

                    szBuilder = new StringBuilder();
                    szBuilder.AppendFormat("R{0:X2}\r\n", nSize);

                    if (SendAndReceiveString(szBuilder.ToString(), 5000))
                    {
                        // Check the start of a successful read ('R')
                        if (!(m_szInbound.StartsWith("R")))
                        {
                            // Record I2C Read error
                            m_bI2CReadFailure = true;
                            bSuccess = false;
                        }
                        else
                        {
                            // Process the bytes we've read back
                            szData = m_szInbound.Substring(1);
                            for (i = 0; i < (nSize * 2); i += 2)
                            {
                                szByte = szData.Substring(i, 2);
                                nData = 0;
                                // A non-hex pair is skipped without advancing j, so later values
                                // shift down and the pass is flagged as failed.
                                if (Int32.TryParse(szByte, System.Globalization.NumberStyles.HexNumber, null, out nData))
                                {
                                    *(pData + j) = nData;
                                    j++;
                                }
                                else
                                {
                                    // Read back number failed, although HEX wasn't supplied
                                    // Set error
                                    m_bI2CReadFailure = true;
                                    bSuccess = false;
                                }
                            } // for
                        } // else
                    }
                    else
                    {
                        // No response from admittance
                        bSuccess = false;
                    }

                    // The remaining count drops even when a chunk fails, so a pass always walks
                    // through every chunk before retrying.
                    nLeft -= nSize;
                } // while

                nTries--;
                if (0 >= nTries)
                {
                    break;
                }
            } // while

            return bSuccess;
        }

        /// <summary>
        /// Sends "W" + length + data bytes as hex and treats a reply starting with 'W' as success.
        /// Uses a shorter 2 second wait than the reads, with up to three attempts.
        /// </summary>
        unsafe private Boolean Write(Int32 nAddress, Int32* pData, Int32 nLength)
        {
            SetI2CAddress(nAddress);

            Int32 i;
            StringBuilder szBuilder;
            Boolean bSuccess;
            Int32 nTries;
            Int32 nData;
            Int32* localPointer;

            bSuccess = false;
            nTries = 3;
            localPointer = pData;

            while (bSuccess == false)
            {
                szBuilder = new StringBuilder();
                // The data pointer is reset so each retry resends the same bytes from the start.
                pData = localPointer;
                szBuilder.AppendFormat("W{0:X2}", nLength);

                for (i = 0; i < nLength; i++)
                {
                    nData = *pData++;
                    szBuilder.AppendFormat("{0:X2}", nData);
                }
                szBuilder.Append("\r\n");

                if (SendAndReceiveString(szBuilder.ToString(), 2000))
                {
                    // Check the start of a successful write ('W')
                    if (m_szInbound.StartsWith("W"))
                    {
                        bSuccess = true;
                    }
                }

                nTries--;
                if (0 >= nTries)
                {
                    break;
                }
            } // while

            return bSuccess;
        }

        /// <summary>
        /// The address command is sent only when the address changes, so callers that reuse an
        /// address skip the round trip. The cached value is updated before the reply arrives, so a
        /// lost reply is not resent; ResetI2CAddress clears the cache to force the next send.
        /// </summary>
        private void SetI2CAddress(Int32 nAddress)
        {
            if (m_nI2CAddress != nAddress)
            {
                m_nI2CAddress = nAddress;

                StringBuilder szBuilder;
                szBuilder = new StringBuilder();
                // The value is shifted right one bit before sending, e.g. 0xA0 is sent as "A50".
                szBuilder.AppendFormat("A{0:X2}\r\n", (m_nI2CAddress >> 1));
                SendAndReceiveString(szBuilder.ToString(), 5000);
            }
        }

        /// <summary>
        /// Posts a text command to the current port and blocks the calling thread for up to wait
        /// milliseconds. Returns true only if a reply arrived, in which case it is in m_szInbound.
        /// </summary>
        private Boolean SendAndReceiveString(String szString, Int32 wait)
        {
            // The flag is cleared before subscribing, so EventHandler accepts exactly one reply
            // for this request.
            m_bPacketReady = false;

            // reset the event, and wait
            m_ewh.Reset();

            // Set up CEventMediator
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);

            // Create telegram and post
            CCommsTelegram telegram = new CCommsTelegram(szString, true);
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);

            // Wait for event
            m_ewh.WaitOne( wait);

            // Finished with CEventMediator
            CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);

            return m_bPacketReady;
        }


        #region Dispose


        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(Boolean A_0)
        {
            if (A_0)
            {
                try
                {

                    #region Clean up
                    #endregion

                }
                finally
                {
                    // Clean up base class
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }


        #endregion Dispose

    }
}
