/*
 * Plain data holder: an int address, a double and a string.
 */
namespace WelvoRia
{
    internal class CBRCommand
    {
        public int nAddress;
        public double nSoundVelocity;
        public string szChannelString;
    }
}
