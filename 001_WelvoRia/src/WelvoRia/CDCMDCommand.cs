/*
 * Holds a serial-number string and bValid; they start as an empty string and false.
 */
namespace WelvoRia
{
    public class CDCMDCommand
    {
        public string szSerialNumber;
        public bool bValid;
        public CDCMDCommand()
        {
            bValid = false;
            szSerialNumber = "";
        }
    }
}
