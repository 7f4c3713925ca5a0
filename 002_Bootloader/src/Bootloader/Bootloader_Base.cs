/*
 * Provides an abstract base for bootloaders. It turns an S-record firmware file into one flat byte
 * image, pulls a version string out of that image, and passes progress and status notices to
 * subscribed delegates. GetFileVersion first calls LoadFileForProgramming and then scans the bytes
 * it returns. Subclasses supply the device operations and share m_abortEvent, which
 * CancelDownloadOperations signals. ReportProgress and ReportStatus wrap their values in the two
 * event-argument classes at the end.
 */
namespace Bootloader
{
    using System;
    using System.Threading;

    public abstract class Bootloader_Base : IBootloader
    {
        /// <summary>
        /// Multicast delegate built up by SubscribeForProgress; it stays null until the first
        /// subscriber is added.
        /// </summary>
        private Ixmebex.Communication.ReceiveData m_ProgressEvent;
        private Ixmebex.Communication.ReceiveData m_StatusEvent;
        /// <summary>
        /// Manual-reset event, so once set it stays signalled for every waiter until reset; this
        /// class never resets it.
        /// </summary>
        protected System.Threading.ManualResetEvent m_abortEvent;

        public Bootloader_Base()
        {
            this.m_abortEvent = new System.Threading.ManualResetEvent(false);
        }

        /// <summary>
        /// Returns an empty string when the file yields no data or no marker is found. Every match
        /// of the first marker is appended, so several markers produce one joined string.
        /// </summary>
        public string GetFileVersion(string szFilename)
        {
            byte[] buffer = new byte[0];
            int index = 0;
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            if (this.LoadFileForProgramming(szFilename, ref buffer))
            {
                // 0x38 is 56, a 4-byte marker plus 52 characters, so a marker is only tried where
                // all 52 bytes after it exist. For a 100-byte image the marker start runs from 0
                // to 43.
                if (0 < (buffer.Length - 0x38))
                {
                    index = 2;
                    do
                    {
                        // Four-byte marker checked at index-2 through index+1; the 52 bytes after
                        // it are copied one character per byte.
                        if ((((buffer[index - 2] == 0x40) && (buffer[index - 1] == 40)) && (buffer[index] == 0x23)) && (buffer[index + 1] == 0x29))
                        {
                            int offset = 0;
                            do
                            {
                                str.AppendFormat("{0}", Convert.ToChar(buffer[(offset + index) + 2]));
                                offset++;
                            }
                            while (offset < 0x34);
                        }
                        index++;
                    }
                    while ((index - 2) < (buffer.Length - 0x38));
                }
                // Fallback used only when the single-byte search found nothing. It looks for the
                // same marker with a zero byte before each marker byte.
                if (str.Length == 0)
                {
                    // 0x70 is 112, twice 56, because each byte of the marker and text takes two
                    // bytes here.
                    int searchLimit = buffer.Length - 0x70;
                    if (0 < searchLimit)
                    {
                        index = 2;
                        do
                        {
                            if ((((((((buffer[index - 2] == 0) && (buffer[index - 1] == 0x40)) && (buffer[index] == 0)) && (buffer[index + 1] == 40)) && (buffer[index + 2] == 0)) && (buffer[index + 3] == 0x23)) && (buffer[index + 4] == 0)) && (buffer[index + 5] == 0x29))
                            {
                                // The first text character sits one byte past the last marker
                                // byte, at index+7. Stepping by 2 then skips the zero byte in
                                // front of each following character, for 52 characters.
                                int charIndex = index + 7;
                                uint remaining = 0x34;
                                do
                                {
                                    str.AppendFormat("{0}", Convert.ToChar(buffer[charIndex]));
                                    charIndex += 2;
                                    remaining--;
                                }
                                while (remaining > 0);
                            }
                            index++;
                        }
                        while ((index - 2) < searchLimit);
                    }
                }
            }
            return str.ToString();
        }

        public abstract string GetIBootloaderVersion();
        public abstract string GetBootLoaderVersion(Ixmebex.Communication.ICommunicationDevice commsdevice);
        public abstract bool GetApplicationDetails(ref string[] szAppDetails, ref int[] nLength, ref int[] nCRC, ref int nActiveSlot, Ixmebex.Communication.ICommunicationDevice commsdevice);
        /// <summary>
        /// Always reports the result of Set. Subclasses read m_abortEvent to stop a download in
        /// progress.
        /// </summary>
        public virtual bool CancelDownloadOperations()
        {
            return m_abortEvent.Set();
        }
        public abstract bool DownloadApplication(int slotnumber, string Filename, Ixmebex.Communication.ICommunicationDevice commsdevice);
        public virtual bool SubscribeForProgress(Ixmebex.Communication.ReceiveData progevent)
        {
            // Combine with a null field just returns progevent, so the first subscription needs no
            // special case.
            this.m_ProgressEvent = (Ixmebex.Communication.ReceiveData)System.Delegate.Combine(this.m_ProgressEvent, progevent);
            return true;
        }
        public virtual bool UnSubscribeForProgress(Ixmebex.Communication.ReceiveData progevent)
        {
            // Remove drops the last matching entry. Removing an unknown delegate leaves the list
            // unchanged, and this method still returns true.
            this.m_ProgressEvent = (Ixmebex.Communication.ReceiveData)System.Delegate.Remove(this.m_ProgressEvent, progevent);
            return true;
        }
        public virtual bool SubscribeForStatus(Ixmebex.Communication.ReceiveData progevent)
        {
            this.m_StatusEvent = (Ixmebex.Communication.ReceiveData)System.Delegate.Combine(this.m_StatusEvent, progevent);
            return true;
        }
        public virtual bool UnSubscribeForStatus(Ixmebex.Communication.ReceiveData progevent)
        {
            this.m_StatusEvent = (Ixmebex.Communication.ReceiveData)System.Delegate.Remove(this.m_StatusEvent, progevent);
            return true;
        }
        public void ReportStatus(String data)
        {
            BootloaderStatusEventArgs evntargs = new BootloaderStatusEventArgs(data);
            // Null when nobody has subscribed, so the status text is dropped without error.
            if (this.m_StatusEvent != null)
            {
                this.m_StatusEvent(this, evntargs);
            }
        }
        public void ReportProgress(int current, int total)
        {
            // Progress is turned into a whole percentage by truncation, for example current 3 and
            // total 8 gives 37.5, reported as 37.
            BootloaderProgressEventArgs evntargs = new BootloaderProgressEventArgs((int)((current * 100.0) / total));
            if (this.m_ProgressEvent != null)
            {
                this.m_ProgressEvent(this, evntargs);
            }
        }

        public abstract bool SetDownloadBaudRate(int nBaudRate);

        public abstract bool EraseApplication(int slotnumber, Ixmebex.Communication.ICommunicationDevice commsdevice);

        public abstract bool SetRunningApplication(int slotnumber, Ixmebex.Communication.ICommunicationDevice commsdevice);

        public abstract bool UpdateBootloader(string key, string Filename, Ixmebex.Communication.ICommunicationDevice commsdevice);


        /// <summary>
        /// Concatenates the data bytes of S2 and S3 records in file order, ignoring their
        /// addresses, so gaps in the address space are not filled. Buffer is only replaced when at
        /// least one byte was decoded, and the return value says whether that happened.
        /// </summary>
        public bool LoadFileForProgramming(string szFilename, ref byte[] buffer)
        {

            byte data = 0;
            sbyte shortAddressNibble;
            sbyte longAddressNibble;
            string s;
            System.Collections.Generic.List<byte> list = new System.Collections.Generic.List<byte>(0);
            System.Text.RegularExpressions.Match match;
            int address;
            System.IO.StreamReader reader = new System.IO.StreamReader(szFilename, System.Text.Encoding.ASCII);
            for (s = reader.ReadLine(); s != null; s = reader.ReadLine())
            {
                // Ten characters is the minimum the regex needs: S, type digit, two count digits
                // and six address digits.
                if (s.Length < 10)
                {
                    continue;
                }
                // The regex captures the record type, the byte count in hex and the first six
                // address digits. It matches anywhere in the line, and IgnoreCase allows lowercase
                // hex.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"S(\d)([0-9A-F]{2})([0-9A-F]{6})", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                match = regex.Match(s);
                if (match.Success != true)
                {
                    continue;
                }
                int recordType = Convert.ToInt32(match.Groups[1].Value);
                int recordLength = Convert.ToInt32(match.Groups[2].Value, 16);
                address = Convert.ToInt32(match.Groups[3].Value, 16);
                switch (recordType)
                {
                    case 3:
                    case 7:
                        {
                            // S3 and S7 carry a four-byte address in the eight digits from
                            // position 4, so data starts at position 12.
                            Convert.ToInt32(s.Substring(4, 8), 16);
                            // The count covers the four address bytes and one checksum byte, which
                            // are 10 hex digits. With a count of 0x15 (21), 42 - 10 gives 32
                            // digits, or 16 data bytes.
                            if (0 < ((recordLength * 2) - 10))
                            {
                                int digitIndex = 0;
                                do
                                {
                                    longAddressNibble = (sbyte)s[digitIndex + 12];
                                    // Digits below 'A' subtract '0'; letters subtract 55 so 'A'
                                    // becomes 10. The following mask by 15 also maps lowercase
                                    // letters, for example 'f' gives 47 and then 15.
                                    if (longAddressNibble < 0x41)
                                    {
                                        longAddressNibble = (sbyte)(longAddressNibble - 48);
                                    }
                                    else
                                    {
                                        longAddressNibble = (sbyte)(longAddressNibble - 55);
                                    }
                                    longAddressNibble = (sbyte)(longAddressNibble & 15);
                                    // Even digits become the high nibble and odd digits complete
                                    // the byte, which is then stored. An odd digit count therefore
                                    // drops the last half-byte.
                                    if ((digitIndex & 1) != 0)
                                    {
                                        data = (byte)(data | ((byte)longAddressNibble));
                                        list.Add(data);
                                    }
                                    else
                                    {
                                        data = (byte)(((byte)longAddressNibble) << 4);
                                    }
                                    digitIndex++;
                                }
                                while (digitIndex < ((recordLength * 2) - 10));
                            }
                            continue;
                        }
                    case 2:
                    case 8:
                        {
                            int digitIndex = 0;
                            // S2 and S8 have a three-byte address, so the count minus address and
                            // checksum is count*2 - 8 digits, read from position 10. A count of
                            // 0x14 (20) gives 32 digits, or 16 bytes.
                            if (0 >= ((recordLength * 2) - 8))
                            {
                                continue;
                            }
                            do
                            {
                                shortAddressNibble = (sbyte)s[digitIndex + 10];
                                if (shortAddressNibble < 0x41)
                                {
                                    shortAddressNibble = (sbyte)(shortAddressNibble - 48);
                                }
                                else
                                {
                                    shortAddressNibble = (sbyte)(shortAddressNibble - 55);
                                }
                                shortAddressNibble = (sbyte)(shortAddressNibble & 15);
                                if ((digitIndex & 1) != 0)
                                {
                                    data = (byte)(data | ((byte)shortAddressNibble));
                                    list.Add(data);
                                }
                                else
                                {
                                    data = (byte)(((byte)shortAddressNibble) << 4);
                                }
                                digitIndex++;
                            }
                            while (digitIndex < ((recordLength * 2) - 8));
                            continue;
                        }
                    // All other record types, such as S0, S1, S5 and S9, contribute no bytes.
                    default:
                        {
                            continue;
                        }
                }
            }
            if (list.Count > 0)
            {
                // Resize discards whatever buffer held before, and the decoded bytes are then
                // copied over it.
                System.Array.Resize<byte>(ref buffer, list.Count);
                System.Array.Copy(list.ToArray(), buffer, list.Count);
            }
            if (reader != null)
            {
                reader.Close();
            }
            return list.Count > 0;

        }

    }

    public class BootloaderProgressEventArgs : System.EventArgs
    {
        /// <summary>
        /// Whole percentage from ReportProgress.
        /// </summary>
        public int progress;
        public bool error;

        /// <summary>
        /// Constructor with no progress value; it marks the event as an error with progress left at
        /// 0.
        /// </summary>
        public BootloaderProgressEventArgs()
        {
            this.error = true;
        }

        public BootloaderProgressEventArgs(int progress)
        {
            this.progress = progress;
            this.error = false;
        }
    }

    public class BootloaderStatusEventArgs : System.EventArgs
    {
        /// <summary>
        /// Free-form text passed through unchanged from ReportStatus.
        /// </summary>
        public string status;

        public BootloaderStatusEventArgs(string status)
        {
            this.status = status;
        }
    }
}
