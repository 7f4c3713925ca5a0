// Part of the stand-in unit: its binary transfers and the command checksum, one object per
// connection, hooked into Program.Serve.
// - Command checksum: a trailing "{XXXX}" must be the CRC-16/CCITT (poly 0x1021, init 0, MSB first;
//   assumed, the same as Module1.CRC16_SingleByte) of the text before it, else the reply is ">CRC:ERR".
// - XModem-1K/CRC receive: the line command "XMODEM" (assumed) makes the unit send 'C' once a second
//   until the first block (CR and LF before it are the command's line ending), for 60 s at most before it
//   takes commands again; each 1029-byte STX block is ACKed (0x06) or NAKed (0x15); EOT is answered
//   with ACK and "XR:<bytes>,<CRC>\r\n" (assumed): the length and CRC-16/CCITT of the data received,
//   trailing 0x1A padding removed.
// - Acoustic replay sink: a connection whose data starts with a byte that is not text is taken as an
//   acoustic replay stream (assumed); every full 4096 bytes is answered with 0xBB 0x00, so is a short
//   (last) packet once the link has been quiet for 200 ms after it, and the end marker AA 55 AA 55 AA 55 with ">REPLAY:<bytes>,<CRC>\r\n" over the data before the marker.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace UnitSimulator
{
    internal class BinaryTransfers
    {
        private enum Mode { Text, XModem, Replay }

        private static readonly Regex Checksum = new Regex(@"^(.*)\{([0-9A-Fa-f]{4})\}$");
        private readonly Stream m_Stream;
        private Mode m_Mode = Mode.Text;
        private readonly List<byte> m_Block = new List<byte>();
        private readonly List<byte> m_Data = new List<byte>();
        private Timer m_Quiet;
        private volatile bool m_bWaitingFirstBlock;

        public BinaryTransfers(Stream stream)
        {
            m_Stream = stream;
        }

        public static ushort Crc16(ushort crc, byte b)
        {
            crc ^= (ushort)(b << 8);
            for (int i = 0; i < 8; i++)
                crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            return crc;
        }

        private static ushort Crc16(IList<byte> data, int start, int count)
        {
            ushort crc = 0;
            for (int i = start; i < start + count; i++)
                crc = Crc16(crc, data[i]);
            return crc;
        }

        /// <summary>Reply for a command line whose checksum is wrong or that starts a transfer; null otherwise.</summary>
        public string Command(string szLine)
        {
            Match m = Checksum.Match(szLine.Trim());
            if (m.Success && Crc16(Encoding.ASCII.GetBytes(m.Groups[1].Value), 0, m.Groups[1].Value.Length) != Convert.ToUInt16(m.Groups[2].Value, 16))
                return ">CRC:ERR";
            if (szLine.Trim().TrimStart('<') != "XMODEM")
                return null;
            m_Mode = Mode.XModem;
            m_Block.Clear();
            m_Data.Clear();
            m_bWaitingFirstBlock = true;
            new Thread(() =>
            {
                for (int i = 0; i < 60 && m_bWaitingFirstBlock; i++)
                {
                    Send(new byte[] { (byte)'C' });
                    Thread.Sleep(1000);
                }
                if (m_bWaitingFirstBlock)
                    m_Mode = Mode.Text;
            }) { IsBackground = true }.Start();
            return "";
        }

        /// <summary>True when the byte belongs to a binary transfer (and has been handled).</summary>
        public bool Active { get { return m_Mode != Mode.Text; } }

        public bool Take(byte b, int nLineLength)
        {
            if (m_Mode == Mode.Text)
            {
                if (nLineLength > 0 || b == '\r' || b == '\n' || (b >= 0x20 && b < 0x7F))
                    return false;
                m_Mode = Mode.Replay;
                m_Data.Clear();
            }
            if (m_Mode == Mode.Replay)
                Replay(b);
            else
                XModem(b);
            return true;
        }

        private void Replay(byte b)
        {
            m_Data.Add(b);
            int n = m_Data.Count;
            if (n >= 6 && m_Data[n - 6] == 0xAA && m_Data[n - 5] == 0x55 && m_Data[n - 4] == 0xAA && m_Data[n - 3] == 0x55 && m_Data[n - 2] == 0xAA && m_Data[n - 1] == 0x55)
            {
                string szReply = string.Format(">REPLAY:{0},{1:X4}", n - 6, Crc16(m_Data, 0, n - 6));
                Console.WriteLine("replay -> " + szReply);
                Send(Encoding.ASCII.GetBytes(szReply + "\r\n"));
                m_Mode = Mode.Text;
            }
            else if (n % 4096 == 0)
            {
                m_Quiet?.Change(Timeout.Infinite, Timeout.Infinite);
                Send(new byte[] { 0xBB, 0x00 });
            }
            else
            {
                if (m_Quiet == null)
                    m_Quiet = new Timer(o => { if (m_Mode == Mode.Replay) Send(new byte[] { 0xBB, 0x00 }); });
                m_Quiet.Change(200, Timeout.Infinite);
            }
        }

        private void XModem(byte b)
        {
            // The line ending that came with the XMODEM command is not block data.
            if (m_bWaitingFirstBlock && (b == '\r' || b == '\n'))
                return;
            m_bWaitingFirstBlock = false;
            if (m_Block.Count == 0 && b == 0x04)
            {
                int n = m_Data.Count;
                while (n > 0 && m_Data[n - 1] == 0x1A)
                    n--;
                string szReply = string.Format("XR:{0},{1:X4}", n, Crc16(m_Data, 0, n));
                Console.WriteLine("XModem EOT -> " + szReply);
                byte[] reply = Encoding.ASCII.GetBytes("_" + szReply + "\r\n");
                reply[0] = 0x06;
                Send(reply);
                m_Mode = Mode.Text;
                return;
            }
            m_Block.Add(b);
            if (m_Block.Count < 1029)
                return;
            bool bGood = m_Block[0] == 0x02 && (byte)(m_Block[1] ^ m_Block[2]) == 0xFF && Crc16(m_Block, 3, 1024) == (ushort)((m_Block[1027] << 8) | m_Block[1028]);
            if (bGood)
                m_Data.AddRange(m_Block.GetRange(3, 1024));
            m_Block.Clear();
            Send(new byte[] { (byte)(bGood ? 0x06 : 0x15) });
        }

        private void Send(byte[] data)
        {
            lock (m_Stream)
            {
                try { m_Stream.Write(data, 0, data.Length); } catch (IOException) { } catch (ObjectDisposedException) { }
            }
        }
    }
}
