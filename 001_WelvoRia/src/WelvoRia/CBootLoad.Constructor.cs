using Ixmebex.Communication;
using Bootloader;

namespace WelvoRia
{
    public partial class CBootLoad
    {
        /// <summary>
        /// The downloader for the unit on commsdevice: the legacy (C55) bootloader when bLegacy, else
        /// the CHPT bootloader, which sends the break (and UNLK) itself when its flags say so. The
        /// baud rate box starts at nBaudRate; the unit's bootloader and applications are read at once.
        /// </summary>
        public CBootLoad(ICommunicationDevice commsdevice, bool bEnableBreak, bool bLegacy, bool biWand, int nBreakLength, bool bEnableUNLKBreak, int nBaudRate)
        {
            InitializeComponent();

            m_CommsDevice = commsdevice;
            m_bEnableBreak = bEnableBreak;
            m_bEnableUNLKBreak = bEnableUNLKBreak;
            m_bLegacy = bLegacy;
            m_biWand = biWand;

            if (m_bLegacy == true)
            {
                m_iBootLoader = new LegacyBootloader();
            }
            else
            {
                m_iBootLoader = new CHPTBootLoader(bEnableBreak, commsdevice, biWand, nBreakLength, bEnableUNLKBreak);
            }

            m_ReceiveStatus = ProgressStatusEvents;
            m_ReceiveProgress = ProgressCompleteEvents;
            m_iBootLoader.SubscribeForStatus(m_ReceiveStatus);
            m_iBootLoader.SubscribeForProgress(m_ReceiveProgress);

            if (nBaudRate > 0)
            {
                m_baudRate.Text = nBaudRate.ToString();
                m_iBootLoader.SetDownloadBaudRate(nBaudRate);
            }

            SetProgrammingState(false, false);
            PopulateBootloaderDetails();
        }
    }
}
