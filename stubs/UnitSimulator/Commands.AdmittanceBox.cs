// Stand-in for the admittance test box (8209-149) that the admittance tool drives over the I2C link
// of its serial line: A<address> (7-bit), W<len><bytes>, R<len> and B<write len><read len><bytes>,
// all two hex digits each, answered "A", "W", "R<bytes>" and "B<bytes>", or "N" when nothing at the
// address acknowledges. The box's controller answers at 0x0D (0x1A as an 8-bit address). A write
// starts with a register number; reads go on from the register last written, byte after byte.
//   0x00 control (write): 1 sweeps the selected element, 2 calibrates against the reference
//   0x01 status: 0 busy, 1 done, 2 refused (a sweep before any calibration, an unknown element)
//   0x02 sweep: start Hz (3 bytes), step Hz (2), steps (2); 0x03 element (from 1)
//   0x10 stored calibration, 7 singles: gain factor (S per code), frequency gain factor (relative
//        change per Hz), gain factor error (ppm), timing factor (us), phase factor (rad), loss
//        factor error, temperature (C)
//   0x11 results of the last sweep, 6 singles: loss factor, capacitance (pF), resonance (Hz), G at
//        resonance (S), Q, G at the sweep end (S)
//   0x20 data of the last sweep: the steps' G (S), then their B (S)
// Numbers are big-endian, singles IEEE-754. The elements are the unit's element model as it is now.
using System;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;

namespace UnitSimulator
{
    internal static partial class Commands
    {
        private const int BoxAddress = 0x0D;
        private static readonly Regex I2CTransfer = new Regex(@"^[AWRB](?:[0-9A-F]{2})+$");

        // One transfer of the box's I2C link, or null when the line is not one.
        private static string BoxTransfer(UnitState u, string szCmd)
        {
            // S,<...> sets up the box's link (the tool sends S,28,000A,03 around its move to 38400
            // baud). It is not answered: the client takes the first line after each request as its reply.
            if (szCmd.StartsWith("S,"))
                return "";
            if (!I2CTransfer.IsMatch(szCmd))
                return null;
            char c = szCmd[0];
            byte[] b = Enumerable.Range(0, szCmd.Length / 2).Select(i => Convert.ToByte(szCmd.Substring(1 + 2 * i, 2), 16)).ToArray();
            if (c == 'A' || c == 'R' ? b.Length != 1 : b.Length != (c == 'W' ? 1 : 2) + b[0])
                return null;
            if (c == 'A')
            {
                u.BoxI2CAddress = b[0];
                return "A";
            }
            if (u.BoxI2CAddress != BoxAddress)
                return "N";
            if (c != 'R')
                BoxWrite(u, b.Skip(c == 'W' ? 1 : 2).ToArray());
            if (c == 'W')
                return "W";
            return c + string.Concat(Enumerable.Range(0, b[c == 'R' ? 0 : 1]).Select(i => BoxRead(u).ToString("X2")));
        }

        private static void BoxWrite(UnitState u, byte[] b)
        {
            if (b.Length == 0)
                return;
            u.BoxRegister = b[0];
            u.BoxOffset = 0;
            if (b[0] == 0x02 && b.Length == 8)
            {
                u.BoxStart = (b[1] << 16) | (b[2] << 8) | b[3];
                u.BoxStep = (b[4] << 8) | b[5];
                u.BoxSteps = (b[6] << 8) | b[7];
            }
            else if (b[0] == 0x03 && b.Length == 2)
                u.BoxElement = b[1];
            else if (b[0] == 0x00 && b.Length == 2)
                u.BoxStatus = u.BoxSteps < 2 || u.BoxStart < 1 ? 2 : b[1] == 2 ? BoxCalibrate(u) : b[1] == 1 ? BoxSweep(u) : 2;
        }

        // The next byte of the register being read (0 past its end).
        private static byte BoxRead(UnitState u)
        {
            double[] values = u.BoxRegister == 0x10 ? u.BoxCalibration : u.BoxRegister == 0x11 ? u.BoxResults : u.BoxRegister == 0x20 ? u.BoxData : null;
            int n = u.BoxOffset++;
            if (u.BoxRegister == 0x01)
                return (byte)(n == 0 ? u.BoxStatus : 0);
            if (values == null || n >= 4 * values.Length)
                return 0;
            byte[] single = BitConverter.GetBytes((float)values[n / 4]);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(single);
            return single[n % 4];
        }

        // The chain's reading (codes) of one siemens at the sweep start + dOffset Hz.
        private static Complex BoxChain(UnitState u, double dOffset)
        {
            double dGain = u.BoxCodesPerSiemens * (1.0 + u.BoxTempCo * (u.BoxTemperature - 25.0)) / (1.0 + u.BoxGainSlope * dOffset + u.BoxGainCurvature * dOffset * dOffset);
            return Complex.FromPolarCoordinates(dGain, -(u.BoxPhase + 2 * Math.PI * (u.BoxStart + dOffset) * u.BoxDelay * 1e-6 + u.BoxPhaseCurvature * dOffset * dOffset));
        }

        // Sweeps the reference resistor and stores the straight-line calibration that fits the
        // readings: gain factor and its slope, delay and phase at the start, and the largest gain
        // (ppm) and phase (as a loss factor) left off the lines.
        private static int BoxCalibrate(UnitState u)
        {
            double dY = 1.0 / u.BoxReference, dSpan = (u.BoxSteps - 1.0) * u.BoxStep;
            Complex[] reading = Enumerable.Range(0, u.BoxSteps).Select(i => dY * BoxChain(u, i * (double)u.BoxStep)).ToArray();
            double[] gain = reading.Select(r => dY / r.Magnitude).ToArray(), phase = reading.Select(r => -r.Phase).ToArray();
            double dSlope = (gain[u.BoxSteps - 1] - gain[0]) / (gain[0] * dSpan), dDelay = (phase[u.BoxSteps - 1] - phase[0]) / (2 * Math.PI * dSpan);
            double dGainError = Enumerable.Range(0, u.BoxSteps).Max(i => Math.Abs(gain[i] / gain[0] - 1.0 - dSlope * i * u.BoxStep));
            double dPhaseError = Enumerable.Range(0, u.BoxSteps).Max(i => Math.Abs(phase[i] - phase[0] - 2 * Math.PI * dDelay * i * u.BoxStep));
            u.BoxCalibration = new[] { gain[0], dSlope, dGainError * 1e6, dDelay * 1e6, phase[0] - 2 * Math.PI * dDelay * u.BoxStart, Math.Tan(dPhaseError), u.BoxTemperature };
            return 1;
        }

        // Sweeps the selected element: each reading corrected with the stored calibration, then the
        // element's figures as ADMM works them out.
        private static int BoxSweep(UnitState u)
        {
            double[] c = u.BoxCalibration;
            if (c == null || u.BoxElement < 1 || u.BoxElement > u.AdmC0.Length)
                return 2;
            Complex[] y = Enumerable.Range(0, u.BoxSteps).Select(i => i * (double)u.BoxStep).Select(d =>
                Admittance(u, u.BoxElement - 1, u.BoxStart + d, false) * BoxChain(u, d) * c[0] * (1.0 + c[1] * d) *
                Complex.FromPolarCoordinates(1.0, c[4] + 2 * Math.PI * (u.BoxStart + d) * c[3] * 1e-6)).ToArray();
            u.BoxResults = AdmFigures(y, u.BoxStart, u.BoxStep);
            u.BoxData = y.Select(v => v.Real).Concat(y.Select(v => v.Imaginary)).ToArray();
            return 1;
        }
    }
}
