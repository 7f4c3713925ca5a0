/*
 * Builds the cells of the address grid. Each AddressCell turns a row and column position, a band
 * type and an optional beacon type name into a display address string and a starting Status,
 * marking as Invalid the positions that the band's rules exclude. AddressAsNumber maps those
 * strings back to one integer key, which CellComparer uses to order cells. Numeric addresses keep
 * their own value, and lettered ones are offset by the static base constants so that each letter
 * group gets its own range. BeaconAddressInfo is a separate holder that pairs an address with its
 * channels, band and state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixmebex.UI
{
    public class AddressCell
    {
        public string Address { get; set; }
        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
        public bool AllowHPR300 { get; set; }
        public int RowCount { get; set; }
        public int ColumnCount { get; set; }
        /// <summary>
        /// Returns the shared static list itself, so a caller that changes it changes which
        /// HPR300_400 addresses every cell built afterwards treats as HPR300-specific.
        /// </summary>
        public static List<int> HPRSpecificAddressList
        {
            get
            {
                return m_HPR300SpecificAddressList;
            }
        }

        /// <summary>
        /// Starts as Unused. The constructor may move it to Invalid, and after that the setter
        /// stores any value without checks.
        /// </summary>
        public Status State
        {
            get { return m_State; }
            set
            {
                m_State = value;
            }
        }

        public BandType BandType { get; set; }
        public string TooltipText { get; set; }
        public string BeaconTypeName { get; set; }
        /// <summary>
        /// Offsets that AddressAsNumber adds to the digit part of lettered addresses. A, B, C and W
        /// to Z are 16 apart, so a digit suffix below 16 keeps each group inside its own range.
        /// HPR_BASE and AODC_BASE sit above all of them.
        /// </summary>
        public static readonly int QSA_BASE = 16;
        public static readonly int QSB_BASE = 32;
        public static readonly int QSC_BASE = 48;
        public static readonly int QSM_BASE = 64;
        public static readonly int QSW_BASE = 80;
        public static readonly int QSX_BASE = 96;
        public static readonly int QSY_BASE = 112;
        public static readonly int QSZ_BASE = 128;
        public static readonly int HPR_BASE = 256;
        public static readonly int AODC_BASE = 512;
        private static readonly string[] m_AODCAddresses = new string[] { "AODC A", "AODC B" };
        private static readonly string[] m_QuicksetWB1Prefix = new string[] { "A", "B", "C" };
        private static readonly string[] m_QuicksetWB2Prefix = new string[] { "W", "X", "Y", "Z" };
        private static readonly string m_DptiPrefix = "M";
        /// <summary>
        /// HPR300_400 addresses that are marked Invalid whatever AllowHPR300 says; they are
        /// compared with the computed integer, not with the "B" string.
        /// </summary>
        private static readonly List<int> m_CompletelyInvalidHPRAddressList = new List<int> { 19, 29, 39, 49, 59, 69, 79, 89, 66, 77, 88 };
        /// <summary>
        /// Compared with the computed SST integer (ColumnCount * rowIndex + columnIndex + 1).
        /// </summary>
        private static readonly List<int> m_CompletelyInvalidSSTAddressList = new List<int> { 411, 412, 413, 414, 415, 416, 417, 418, 419, 420 };
        private static readonly List<int> m_CompletelyInvalidOBCAddressList = new List<int> { 402, 403, 404, 405, 406, 407, 408, 409, 410, 411, 412, 413, 414, 415, 416, 417, 418, 419, 420 };
        /// <summary>
        /// Quickset WB1 addresses that only some beacon type names may use; the QuickSetWB1 case
        /// applies them. Unlike the lists above, these and the WB2 list below are instance fields,
        /// so each cell holds its own copy.
        /// </summary>
        private readonly List<string> m_Extra_DPT_QS1AddressList = new List<string> { "A4", "B4", "C4" };
        private readonly List<string> m_Extra_DPTi_QS1AddressList = new List<string> { "A4", "B4", "C4", "MA", "MB", "MC" };
        private readonly List<string> m_OptionalQSAddressListWB2 = new List<string> { "W4", "X4", "Y4", "Z4" };
        /// <summary>
        /// HPR300_400 addresses that become Invalid unless AllowHPR300 is true.
        /// </summary>
        private static readonly List<int> m_HPR300SpecificAddressList = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 11, 22, 33, 44, 55 };
        private Status m_State = Status.Unused;

        /// <summary>
        /// Cell event for selection changing, returns the selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="selection"></param>
        public delegate void SelectionChangedDelegate(object sender, List<AddressCell> selection);

        /// <summary>
        /// Cell for main address grid. Partially implemented as will majority of the time use AddressCell(int rowIndex, int columnId, string toolTipText, BeaconType bType)
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="beaconTypeName"></param>
        /// <param name="bandType"></param>
        /// <param name="rowCount"></param>
        /// <param name="columnCount"></param>
        /// <param name="bAllowHPR300"></param>
        public AddressCell(int rowIndex, int columnIndex, string sBeaconTypeName, BandType bandType, int rowCount, int columnCount, bool bAllowHPR300 = false)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
            BandType = bandType;
            BeaconTypeName = sBeaconTypeName;
            AllowHPR300 = bAllowHPR300;
            RowCount = rowCount;
            ColumnCount = columnCount;
            m_State = Status.Unused;

            // Each case sets Address and may set Invalid. A band with no case here leaves Address
            // null, and AddressAsNumber then throws at its first StartsWith call.
            switch (BandType)
            {
                case BandType.WB1:
                    {
                        // Rows count up in hundreds and columns count down from 14. Row 0, column
                        // 0 gives 100 + 14 = 114, written "0114"; row 2, column 3 gives 300 + 11 =
                        // "0311".
                        int iRow = rowIndex + 1;

                        int iCol = 14 - columnIndex;
                        iRow *= 100;
                        int iAddress = iRow + iCol;
                        Address = iAddress.ToString("0000");
                    }
                    break;
                case BandType.WB2:
                case BandType.WB2_Plus:
                    {
                        // Here the column supplies the hundreds and the row the units. For WB2,
                        // row 0, column 0 gives (1 + 16) * 100 + 1 = "1701". For WB2_Plus the same
                        // cell gives (1 - 1 + 50) * 100 + 1 = "5001".
                        int iCol = columnIndex + 1;
                        int iRow = rowIndex + 1;
                        switch (BandType)
                        {
                            case BandType.WB2:
                                iCol += 16;
                                break;
                            case BandType.WB2_Plus:
                                iCol--;
                                iCol += 50;
                                break;
                        }
                        iCol *= 100;
                        int iAddress = iCol + iRow;
                        Address = iAddress.ToString("0000");
                    }
                    break;
                case BandType.HPR300_400:
                    {
                        // The row gives the tens and the column plus one gives the units. Row 1,
                        // column 2 gives 13, shown as "B13"; row 0, column 0 gives "B01". Both
                        // checks below can only move the state to Invalid, never back.
                        int iColumn = columnIndex + 1;
                        int iColBase = rowIndex;
                        iColBase *= 10;
                        int iAddress = iColumn + iColBase;
                        Address = "B" + iAddress.ToString("00");
                        if (m_CompletelyInvalidHPRAddressList.Contains(iAddress))
                        {
                            m_State = Status.Invalid;
                        }
                        if (!AllowHPR300 && m_HPR300SpecificAddressList.Contains(iAddress))
                        {
                            m_State = Status.Invalid;
                        }
                    }
                    break;
                case BandType.AODC:
                    // columnIndex must be 0 or 1; any other value throws IndexOutOfRangeException.
                    Address = m_AODCAddresses[columnIndex];
                    break;
                case BandType.QuickSetWB1:
                    {
                        // columnIndex must be 0 to 2. Rows 0 to 3 get a letter plus the row
                        // number, e.g. row 3, column 0 gives "A4". Rows from 4 up get "M" plus the
                        // letter and no digit, e.g. "MB".
                        if (rowIndex < 4)
                        {
                            Address = m_QuicksetWB1Prefix[columnIndex];
                        }
                        else
                        {
                            Address = m_DptiPrefix + m_QuicksetWB1Prefix[columnIndex];
                        }

                        int iRow = rowIndex + 1;
                        if (rowIndex < 4)
                        {
                            Address += iRow.ToString();
                        }

                        // With no beacon type name, all six extra addresses (A4, B4, C4, MA, MB,
                        // MC) start Invalid.
                        if (String.IsNullOrEmpty(BeaconTypeName))
                        {
                            if (m_Extra_DPT_QS1AddressList.Contains(Address) || m_Extra_DPTi_QS1AddressList.Contains(Address))
                            {
                                m_State = Status.Invalid;
                            }
                            else
                                m_State = Status.Unused;
                        }
                        else
                        {
                            // "DPT" may use A4 to C4 but not MA to MC. The first list is tested
                            // first because A4 to C4 appear in both lists.
                            if (BeaconTypeName == "DPT")
                            {
                                if (m_Extra_DPT_QS1AddressList.Contains(Address))
                                {
                                    m_State = Status.Unused;
                                }
                                else if (m_Extra_DPTi_QS1AddressList.Contains(Address))
                                {
                                    m_State = Status.Invalid;
                                }
                                else
                                    m_State = Status.Unused;
                            }
                            else if (BeaconTypeName == "DPTi")
                            {
                                // "DPTi" may use every cell.
                                m_State = Status.Unused;
                            }
                            else
                            {
                                // Any other name is treated like no name: all extra addresses are
                                // Invalid.
                                if (m_Extra_DPT_QS1AddressList.Contains(Address) || m_Extra_DPTi_QS1AddressList.Contains(Address))
                                {
                                    m_State = Status.Invalid;
                                }
                                else
                                    m_State = Status.Unused;
                            }
                        }
                    }
                    break;
                case BandType.QuickSetWB2:
                    {
                        // columnIndex must be 0 to 3. Rows from 4 up give a bare letter such as
                        // "W" with no digit, and W4 to Z4 start Invalid.
                        Address = m_QuicksetWB2Prefix[columnIndex];

                        int iRow = rowIndex + 1;
                        if (rowIndex < 4)
                        {
                            Address += iRow.ToString();
                        }
                        if (m_OptionalQSAddressListWB2.Contains(Address))
                        {
                            m_State = Status.Invalid;
                        }
                        else
                            m_State = Status.Unused;
                    }
                    break;
                case BandType.SST:
                    {
                        // Addresses run row by row with no padding. With ColumnCount 20, row 20,
                        // column 10 gives 400 + 11 = 411, which the list marks Invalid.
                        int iColumnBase = ColumnCount * rowIndex;
                        int iColumn = columnIndex + 1;
                        int iAddress = iColumnBase + iColumn;
                        Address = iAddress.ToString();
                        if (m_CompletelyInvalidSSTAddressList.Contains(iAddress))
                        {
                            m_State = Status.Invalid;
                        }
                    }
                    break;
                case BandType.OBC:
                    {
                        // Same numbering as SST, checked against the OBC list. With ColumnCount
                        // 20, row 20, column 1 gives 402.
                        int iColumnBase = ColumnCount * rowIndex;
                        int iColumn = columnIndex + 1;
                        int iAddress = iColumnBase + iColumn;
                        Address = iAddress.ToString();
                        if (m_CompletelyInvalidOBCAddressList.Contains(iAddress))
                        {
                            m_State = Status.Invalid;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="toolTipText"></param>
        /// <param name="bType"></param>
        /// <param name="rowCount"></param>
        /// <param name="columnCount"></param>
        public AddressCell(int rowIndex, int columnIndex, string sBeaconTypeName, BandType bandType, string toolTipText, int rowCount, int columnCount, bool bAllowHPR300 = false)
            : this(rowIndex, columnIndex, sBeaconTypeName, bandType, rowCount, columnCount, bAllowHPR300)
        {
            // Set after the chained constructor has already computed Address and State.
            TooltipText = toolTipText;
        }


        /// <summary>
        /// Create an address string that can be converted to an int
        /// </summary>
        /// <returns></returns>
        public int AddressAsNumber()
        {
            // Returns the sort key worked out below, or -1 when Address fits none of the known
            // forms.
            int iAddress = -1;
            // Numeric band addresses sort by their own value, e.g. "0114" gives 114 and "411"
            // gives 411.
            if (int.TryParse(Address, out iAddress))
            {
                return iAddress;
            }

            bool bResult = false;
            // "AODC A" and "AODC B" give 512 and 513, above every quickset and HPR key.
            if (Address == m_AODCAddresses[0])
            {
                iAddress = AODC_BASE;
                bResult = true;
            }
            else if (Address == m_AODCAddresses[1])
            {
                iAddress = AODC_BASE + 1;
                bResult = true;
            }
            else if (Address.StartsWith("A"))
            {
                // e.g. "A2" gives 2 + 16 = 18.
                bResult = int.TryParse(Address.Substring(1), out iAddress);
                if (bResult)
                {
                    iAddress += QSA_BASE;
                }
            }
            else if (Address.StartsWith("B"))
            {
                // "B" is shared. A two-character suffix, as the HPR300_400 case always writes for
                // values under 100, goes to HPR_BASE ("B13" gives 269, "B01" gives 257). A
                // one-digit suffix is a quickset address ("B2" gives 34).
                string sTemp = Address.Substring(1);
                bResult = int.TryParse(Address.Substring(1), out iAddress);
                if (bResult)
                {
                    if (sTemp.Length == 2)
                    {
                        iAddress += HPR_BASE;
                    }
                    else
                        iAddress += QSB_BASE;
                }
            }
            else if (Address.StartsWith("C"))
            {
                bResult = int.TryParse(Address.Substring(1), out iAddress);
                if (bResult)
                {
                    iAddress += QSC_BASE;
                }
            }
            else if (Address.StartsWith("M"))
            {
                // DPTi cells carry no digit, so they take slot 5 of their letter's group, directly
                // after row 4: "A4" gives 20 and "MA" gives 21. Any second letter other than B or
                // C falls to the A group.
                string sChar = Address.Substring(1, 1);
                int iBase = 0;
                switch (sChar[0])
                {
                    case 'B':
                        iBase = QSB_BASE;
                        break;
                    case 'C':
                        iBase = QSC_BASE;
                        break;
                    case 'A':
                    default:
                        iBase = QSA_BASE;
                        break;
                }
                iAddress = iBase + 5;
                bResult = true;
            }
            else if (Address.StartsWith("W"))
            {
                // W, X, Y and Z follow the same pattern, e.g. "W1" gives 81 and "Z4" gives 132.
                bResult = int.TryParse(Address.Substring(1), out iAddress);
                if (bResult)
                {
                    iAddress += QSW_BASE;
                }
            }
            else if (Address.StartsWith("X"))
            {
                bResult = int.TryParse(Address.Substring(1), out iAddress);
                if (bResult)
                {
                    iAddress += QSX_BASE;
                }
            }
            else if (Address.StartsWith("Y"))
            {
                bResult = int.TryParse(Address.Substring(1), out iAddress);
                if (bResult)
                {
                    iAddress += QSY_BASE;
                }
            }
            else if (Address.StartsWith("Z"))
            {
                bResult = int.TryParse(Address.Substring(1), out iAddress);
                if (bResult)
                {
                    iAddress += QSZ_BASE;
                }
            }
            else
            {
                iAddress = -1;
            }

            // A failed TryParse sets its output to 0, not -1, so this reset is what returns -1 for
            // unparsable suffixes such as a bare "W".
            if (!bResult)
            {
                iAddress = -1;
            }

            return iAddress;
        }
    }
    /// <summary>
    /// Plain data holder. The constructor sets the first five properties, and the responder
    /// settings are left to be assigned afterwards.
    /// </summary>
    public class BeaconAddressInfo
    {
        public BeaconAddressInfo(string addr, string sInterrogateChannel, string sReplyChannel, BandType bt, Status st)
        {
            Address = addr;
            InterrogateChannel = sInterrogateChannel;
            ReplyChannel = sReplyChannel;
            BandType = bt;
            State = st;
        }

        public string Address { get; set; }
        public string InterrogateChannel { get; set; }
        public string ReplyChannel { get; set; }
        public BandType BandType { get; set; }
        public Status State { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays false and ResponderPort stays null until
        /// assigned.
        /// </summary>
        public bool ResponderMode { get; set; }
        public string ResponderPort {  get; set; }
    }
}
