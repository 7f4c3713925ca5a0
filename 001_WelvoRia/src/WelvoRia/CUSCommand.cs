/*
 * Holds three strings and bValid; the constructor empties two of the strings, leaving
 * szSerialNumber null.
 */
namespace WelvoRia
{
    public class CUSCommand
    {
        public string szSerialNumber;
        public string szDepthRating;
        public string szType;
        public bool bValid;

        public CUSCommand()
        {
            bValid = false;
            szDepthRating = "";
            szType = "";
        }
    }
}
