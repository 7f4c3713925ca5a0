/// <summary>
/// Helpers shared by the terminal.
/// </summary>
public static class Module1
{
    /// <summary>Tank test tab shown before the last change (CHPTBenchTest, an eTankTests value).</summary>
    public static int ni;
    /// <summary>Rx sensitivity reply count at the previous timer tick (CHPTBenchTest).</summary>
    public static int nh;

    /// <summary>
    /// Adds one character to the command checksum "{XXXX}". Assumed polynomial: CRC-16/CCITT
    /// 0x1021, MSB first, no final XOR (the caller seeds 0x0000, which makes it the XModem CRC);
    /// the unit checks a command's "{XXXX}" with the same CRC.
    /// </summary>
    public static ushort CRC16_SingleByte(ushort crc, char c)
    {
        crc ^= (ushort)(((byte)c) << 8);
        for (int i = 0; i < 8; i++)
            crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
        return crc;
    }
}
