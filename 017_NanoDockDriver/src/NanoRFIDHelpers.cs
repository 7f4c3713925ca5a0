namespace NanoDockDriver
{
    /// <summary>
    /// Commands the driver writes to the tag's command block (SendRfidCommand).
    /// </summary>
    public enum eRFIDCommand
    {
        REFRESH_STATUS_BLOCK,
        DATA_TRANSFER_STD,
        OVERWRITE_HARDWARE_INFO,
        REQUEST_SESSION
    }

    /// <summary>
    /// Command type held in bits 6-3 of byte 0 of a command block or reply header, as SendRfidCommand
    /// sets it: no bits for a session request, 0x08 for a status refresh, 0x30 for a data transfer.
    /// </summary>
    public enum eCommand
    {
        REQUEST_SESSION = 0,
        REFRESH_STATUS_BLOCK = 1,
        DATA_TRANSFER_STD = 6
    }

    /// <summary>
    /// Reply status in the low 4 bits of byte 2 of the reply header. 2 and 3 are what
    /// PollForReplyHeader acts on; the value of NOT_IN_SESSION is assumed (the repo does not give it).
    /// </summary>
    public enum eReplyStatus
    {
        NONE = 0,
        IN_PROGRESS = 2,
        COMPLETE = 3,
        NOT_IN_SESSION = 4
    }

    /// <summary>
    /// CRC8 of a tag block: computed over every byte but the last, which holds it.
    /// The polynomial is not in the repo: assumed CRC-8 with polynomial 0x07, initial value 0,
    /// most significant bit first, no final XOR.
    /// </summary>
    public static class NanoRFIDHelpers
    {
        private const byte byCRC8Polynomial = 0x07;

        private static byte CalculateCRC8(byte[] aby_Data, int nLength)
        {
            byte byCRC = 0;
            for (int i = 0; i < nLength; i++)
            {
                byCRC ^= aby_Data[i];
                for (int nBit = 0; nBit < 8; nBit++)
                {
                    byCRC = (byte)(((byCRC & 0x80) != 0) ? ((byCRC << 1) ^ byCRC8Polynomial) : (byCRC << 1));
                }
            }
            return byCRC;
        }

        public static void UpdateDataChecksumCRC8(ref byte[] aby_Data, int nLength)
        {
            aby_Data[nLength - 1] = CalculateCRC8(aby_Data, nLength - 1);
        }

        public static bool VerifyDataChecksumCRC8(ref byte[] aby_Data, int nLength)
        {
            return aby_Data[nLength - 1] == CalculateCRC8(aby_Data, nLength - 1);
        }
    }
}
