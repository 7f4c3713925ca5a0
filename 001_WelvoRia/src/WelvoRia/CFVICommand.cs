/*
 * Holds one string and bValid, starting as empty and false.
 */
namespace WelvoRia
{
    public class CFVICommand
    {
        public string szDV;
        public bool bValid;

        public CFVICommand()
        {
            bValid = false;
            szDV = "";
        }
    }


}
