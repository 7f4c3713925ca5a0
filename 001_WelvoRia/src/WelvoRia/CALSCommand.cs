/*
 * Plain data holder with no logic; all integer fields start at 0 and both flags at false.
 */
namespace WelvoRia
{
    internal class CALSCommand
    {
        public int nAddress;
        public int nXC;
        public int nSNR;
        public int nDBV;
        public int nCRPa;
        public int nCRPb;
        public int nIFL;
        public int nFEC;
        public bool bTimeOut;
        public bool bTelemError;
    }
}
