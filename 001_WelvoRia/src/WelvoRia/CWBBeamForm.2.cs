namespace WelvoRia;

public partial class CWBBeamForm
{
	private void Init()
	{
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
