/*
 * Data holder whose constructor clears bValid and bTimeOut; its string fields stay null until set.
 */
namespace WelvoRia
{
    public class CPFLCommand
    {
        public int nAddress;
        public bool bTimeOut;
        public string szUID;
        public int nFL;
        public string szFV;
        public string szFL;
        public string szPV;
        public bool bValid;

        public CPFLCommand()
        {
            bValid = false;
            bTimeOut = false;
        }
    }
}
