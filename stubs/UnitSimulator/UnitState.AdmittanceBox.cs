// Stand-in for the admittance test box (8209-149): what the box's controller holds (its I2C
// registers, stored calibration and last sweep) and the make-up of its measuring chain. The array
// it measures is the unit's element model (UnitState.Bench.cs).
namespace UnitSimulator
{
    internal partial class UnitState
    {
        public int BoxI2CAddress = -1;              // 7-bit address of the last A command
        public int BoxRegister, BoxOffset;          // register pointer and the byte reached in it
        public int BoxStatus = 1;                   // 0 busy, 1 done, 2 refused
        public int BoxStart = 30000, BoxStep = 60, BoxSteps = 512, BoxElement = 1;
        public double[] BoxCalibration;             // stored by the calibrate command; none at start
        public double[] BoxResults = new double[6], BoxData = new double[0];

        // Measuring chain: codes per siemens at 25 C and its change per degree; its gain falls with
        // the frequency above the sweep start (per Hz and per Hz squared); delay (us), phase offset
        // (rad) and phase curvature (rad per Hz squared); the calibration resistor and the box's
        // temperature.
        public double BoxCodesPerSiemens = 4.5e7, BoxTempCo = 0.0005;
        public double BoxGainSlope = 4.5e-7, BoxGainCurvature = 2.0e-12;
        public double BoxDelay = 2.35, BoxPhase = 0.004, BoxPhaseCurvature = 1.0e-12;
        public double BoxReference = 200000.0, BoxTemperature = 24.5;
    }
}
