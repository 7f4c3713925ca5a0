/*
 * Plain data holder with no constructor or logic. Every numeric field starts at 0 and every flag
 * at false, including m_bValid and both error flags, until a caller sets them.
 */
namespace WelvoRia
{
    public class CMSCommand
    {
        public int nAddress;
        public int nModemVersion;
        public int nDataDelay;
        public int nModemDelay;
        public int nUplinkDelay;
        public int nTelemetryScheme;
        public int nPort;
        public int nMasterRetries;
        public int nSubframesMissed;
        public int nThreshold;
        public int nInterCharactorTime;
        public bool bForwardQueue;
        public bool bMultiUser;
        public bool bMasterMode;
        public int nBufferSize;
        public int nPercentUsed;
        public bool bTimeOut;
        public bool bTelemError;
        public bool m_bValid;
    }
}
