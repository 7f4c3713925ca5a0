using System;

namespace WelvoRia
{
    public class CUSBLrotation
    {
        public CUSBLrotation()
        {
        }
        /// <summary>
        /// Rotates the point in place, angles in degrees, so the z axis (0,0,1) lands on (sin roll,
        /// -sin pitch, dCosRoll); roll = pitch = 0 gives the identity.
        /// </summary>
        public void Rpt(double dRoll, double dPitch, ref double pd_X, ref double pd_Y, ref double pd_Z)
        {
            double dCosRoll, dSinPitch;

            double dSinRoll = -Math.Sin(dRoll / 180 * 3.1415926);
            dSinPitch = Math.Sin(dPitch / 180 * 3.1415926);

            double dTemp, dTemp1, dTemp2;
            double dWork = dSinPitch * dSinPitch + dSinRoll * dSinRoll;
            // Sines whose squares sum past 1 have no real cosine, so it is clamped to 0, and the
            // result is then no pure rotation.
            if (dWork > 1)
                dCosRoll = 0;
            else
                dCosRoll = Math.Sqrt(1 - dWork);

            dTemp2 = pd_X;
            dTemp1 = pd_Y * dSinPitch + dTemp2 * dSinRoll;
            // dCosRoll is never negative, so this divisor is at least 1.
            dTemp = dTemp1 / (dCosRoll + 1) + pd_Z;
            pd_X = dTemp2 - dTemp * dSinRoll;
            pd_Y = pd_Y - dTemp * dSinPitch;
            pd_Z = pd_Z * dCosRoll + dTemp1;
        }
        /// <summary>
        /// Applies the transpose of Rpt's matrix through pointers, undoing Rpt when the squared
        /// sines sum to at most 1.
        /// </summary>
        public unsafe void Tpr(double dRoll, double dPitch, double* pd_X, double* pd_Y, double* pd_Z)
        {
            double dCosRoll, dSinPitch;

            double dSinRoll = -Math.Sin(dRoll / 180 * 3.1415926);
            dSinPitch = Math.Sin(dPitch / 180 * 3.1415926);

            double dTemp, dTemp1, dTemp2;
            double dWork = dSinPitch * dSinPitch + dSinRoll * dSinRoll;
            if (dWork > 1)
                dCosRoll = 0;
            else
                dCosRoll = Math.Sqrt(1 - dWork);

            dTemp2 = *pd_X;
            dTemp1 = *pd_Y * dSinPitch + dTemp2 * dSinRoll;
            dTemp = dTemp1 / (dCosRoll + 1) - *pd_Z;
            *pd_X = dTemp2 - dTemp * dSinRoll;
            *pd_Y = *pd_Y - dTemp * dSinPitch;
            *pd_Z = *pd_Z * dCosRoll - dTemp1;
        }

        /// <summary>
        /// Turns the point counterclockwise by dTheta degrees; 90 maps (1, 0) to about (0, 1).
        /// </summary>
        public void TrigRotate2D(double dTheta, ref double pd_X, ref double pd_Y)
        {
            double dCosTheta, dSinTheta;
            // Copies both inputs because pd_X is overwritten before pd_Y is computed.
            double dReg1 = pd_X;
            double dReg2 = pd_Y;

            dTheta = dTheta / 180 * 3.1415926;
            dCosTheta = Math.Cos(dTheta);
            dSinTheta = Math.Sin(dTheta);
            pd_X = dCosTheta * dReg1 - dSinTheta * dReg2;
            pd_Y = dCosTheta * dReg2 + dSinTheta * dReg1;
        }
    }
}
