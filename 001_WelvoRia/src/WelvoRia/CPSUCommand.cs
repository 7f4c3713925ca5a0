/*
 * Holds three supply voltages and two Good/Trip flag pairs. It starts with both Good flags false,
 * both Trip flags true and bValid false.
 */
namespace WelvoRia
{
    public class CPSUCommand
    {
        public double n3V3;
        public double n5V;
        public double nMinus5V;
        public bool bVB1Good;
        public bool bVB1Trip;
        public bool bVB2Good;
        public bool bVB2Trip;
        public bool bValid;

        public CPSUCommand()
        {
            this.bValid = false;
            this.bVB1Good = false;
            this.bVB2Good = false;
            this.bVB1Trip = true;
            this.bVB2Trip = true;
        }
    }
}
