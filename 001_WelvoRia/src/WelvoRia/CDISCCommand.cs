/*
 * Holds a discovery result; both flags start false and szDiscoveredAddress stays null until it is
 * set.
 */
namespace WelvoRia
{
    public class CDISCCommand
    {
        public int nAddress;
        public string szDiscoveredAddress;
        public bool bUnitDiscovered;
        public bool bValid;

        public CDISCCommand()
        {
            bValid = false;
            bUnitDiscovered = false;
        }
    }
}
