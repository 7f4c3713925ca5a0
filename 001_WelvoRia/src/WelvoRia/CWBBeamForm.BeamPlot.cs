namespace WelvoRia;

public partial class CWBBeamForm
{
	/// <summary>
	/// Fills the beam plot: a 127-chip quadrature phase code (order 7, family 0) is delayed by a
	/// fractional delay of -1 to +1 chip across the 80 slices (8-tap delay filter), turned by the
	/// matching carrier phase, and correlated with the undelayed code; each slice shows the
	/// magnitude of the 80 lags around zero.
	/// </summary>
	private unsafe void Init()
	{
		const int chips = 127, taps = 8, slices = 80;
		int* code = stackalloc int[chips];
		int* seed = stackalloc int[7];
		seed[0] = 1;
		for (int i = 1; i < 7; i++)
		{
			seed[i] = 0;
		}
		QphaseCode_Type1(code, seed, 7, 0, chips);
		double* refReal = stackalloc double[chips];
		double* refImag = stackalloc double[chips];
		double* real = stackalloc double[chips];
		double* imag = stackalloc double[chips];
		double* coeffs = stackalloc double[taps];
		double* IResult = stackalloc double[slices];
		double* QResult = stackalloc double[slices];
		for (int i = 0; i < chips; i++)
		{
			refReal[i] = System.Math.Cos(code[i] * System.Math.PI / 2.0);
			refImag[i] = System.Math.Sin(code[i] * System.Math.PI / 2.0);
		}
		m_BeamData = new double[slices];
		for (int s = 0; s < slices; s++)
		{
			double delay = (s - slices / 2) / (double)(slices / 2);
			GetFDF(coeffs, taps, delay);
			for (int i = 0; i < chips; i++)
			{
				real[i] = 0.0;
				imag[i] = 0.0;
				for (int t = 0; t < taps; t++)
				{
					int j = i - t + taps / 2;
					if (j >= 0 && j < chips)
					{
						real[i] += coeffs[t] * refReal[j];
						imag[i] += coeffs[t] * refImag[j];
					}
				}
			}
			RotateCodes(real, imag, System.Math.PI * delay, chips);
			LinWinCorrProperties(refReal, refImag, real, imag, chips, slices, IResult, QResult);
			for (int k = 0; k < slices; k++)
			{
				m_BeamData[k] = System.Math.Sqrt(IResult[k] * IResult[k] + QResult[k] * QResult[k]);
			}
			m_BeamPlot.SetData(m_BeamData, chips * 2.0, false);
		}
		m_BeamPlot.Invalidate();
	}

	/// <summary>
	/// Linear cross-correlation of two real sequences of len samples: result[len + k] is the sum
	/// over i of a[i] * b[i + k], for lags k from -len to len - 1, so index len is zero lag and the
	/// output holds 2 * len values.
	/// </summary>
	private unsafe void LinCrossCorr(double* a, double* b, double* result, int len)
	{
		for (int k = -len; k < len; k++)
		{
			double sum = 0.0;
			for (int i = System.Math.Max(0, -k); i < len && i + k < len; i++)
			{
				sum += a[i] * b[i + k];
			}
			result[len + k] = sum;
		}
	}
}
