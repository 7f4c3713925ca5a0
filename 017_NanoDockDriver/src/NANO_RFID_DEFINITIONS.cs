namespace NanoDockDriver
{
    // Has all the definitions for the RFID tag
    public static class NANO_RFID_DEFINITIONS
    {
        // Important Storage Locations and sizes
        public static ushort STATUS_SECTOR = 0x0000;                                                            // 32 Bits (4 bytes) of Nano Status, Always present (taken from initial 32x4 Bytes of User Mem)
        /// <summary>
        /// Block offsets within a sector, so an absolute block address is sector ×
        /// NUMBER_BLOCKS_IN_SECTOR plus the block offset.
        /// </summary>
        public static ushort STATUS_BLOCK = 0x0000;                                                             // Access directly to read without address
        // Up until this point (Sector 000) has to be the same in each EEPROM 
        // Hardware Information
        public static ushort HARDWARE_INFO_SECTOR = 0x0001;                                                     // Sector 1 onwards is not in the first 32x4K of the EEPROM
        public static ushort DIAGNOSTICS_SECTOR = 0x0006;
        // Master -Slave Communications Sector
        public static ushort COMMAND_REPLY_SECTOR = 0x0007;
        public static ushort COMMAND_BLOCK = 0x0000;
        public static ushort REPLY_BLOCK = 0x0001;
        // Payload
        public static ushort COMMAND_PAYLOAD_SECTOR_START = 0x0008;
        /// <summary>
        /// 16 sectors × 32 blocks × 4 bytes gives 2048 bytes per payload area, which matches the
        /// 11-bit length field (0..2047).
        /// </summary>
        public static ushort COMMAND_PAYLOAD_LENGTH_SECTORS = 16;
        public static ushort REPLY_PAYLOAD_SECTOR_START = 0x0018;
        public static ushort REPLY_PAYLOAD_LENGTH_SECTORS = 16;        
        /// <summary>
        /// Address arithmetic in the driver assumes 32 blocks of 4 bytes per sector. These are
        /// static fields, not constants, so changing them at runtime moves every tag address.
        /// </summary>
        public static ushort NUMBER_BLOCKS_IN_SECTOR = 0x0020;
        public static ushort NUMBER_SECTORS = 0x0040;
        public static ushort NUMBER_BITS_IN_BLOCK = 0x0020;
        public static ushort NUMBER_BYTES_IN_BLOCK = 0x0004;

        public static byte CIS_DISABLED = 0x0f;
        public static byte NANO_DISABLED = 0xdd;

        public static ushort PPR_ENABLED_BIT = 0;                       // Low when PPR enabled
        public static ushort ZERO_PRESSURE_BIT = 1;                     // High at start of message
        public static byte PPR_ENABLED_MASK = 0x01;
        public static byte ZERO_PRESSURE_MASK = 0x02;
        public static byte COMMAND_DIRECTION = 0;
        public static byte REPLY_DIRECTION = 1;
    }
}
