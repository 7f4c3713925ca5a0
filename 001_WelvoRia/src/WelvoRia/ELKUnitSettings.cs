namespace WelvoRia
{
    /// <summary>
    /// A unit's settings as the establish-link control last read them (CS and FS replies).
    /// </summary>
    public class ELKUnitSettings
    {
        public CCSCommand cCSDetails = new CCSCommand();
        public CFSCommand cFSDetails = new CFSCommand();
    }
}
