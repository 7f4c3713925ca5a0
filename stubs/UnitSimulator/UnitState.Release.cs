// Stand-in for the acoustic unit: the state of its release (REL), if one is fitted (ReleasePresent).
namespace UnitSimulator
{
    internal partial class UnitState
    {
        public bool ReleaseArmed = false;
        public bool ReleaseOpen = false;
    }
}
