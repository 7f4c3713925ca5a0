/*
 * Hosts a waterfall graph on a form and holds pointer-based signal routines. These compute
 * Lagrange fractional-delay filter weights, rotate the phase of complex samples in place, generate
 * four-valued chip codes (0 to 3) by linear recurrence, and build a windowed complex
 * cross-correlation from four real correlations. Each routine reads and writes caller-owned
 * buffers through raw pointers, so callers must size the buffers as each method states.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WelvoRia;

public partial class CWBBeamForm : Form
{
	private CWaterfallGraph m_BeamPlot;

	private double[] m_BeamData;

	private Container components;

	public CWBBeamForm()
	{
		InitializeComponent();
		// The graph rounds the 600-pixel width to 560, so each of the 80 slices is 7 pixels wide;
		// 65535 is its full-scale value.
		m_BeamPlot = new CWaterfallGraph(0, 0, 600, 600, 80, 80, 65535);
		Controls.Add(m_BeamPlot);
		Init();
		Show();
	}

	/// <summary>
	/// Fills coeffs[0..taps-1] with Lagrange interpolation weights for the point D = taps/2 +
	/// f32_delay: weight i is the product over j != i of (D - j) / (i - j). Example: 2 taps with a
	/// delay of 0.5 give D = 1.5 and weights -0.5 and 1.5, which sum to 1.
	/// </summary>
	private unsafe void GetFDF(double* coeffs, int taps, double f32_delay)
	{
		for (int i = 0; i < taps; i++)
		{
			double weight = 1.0;
			for (int j = 0; j < taps; j++)
			{
				if (j != i)
				{
					weight = (taps * 0.5 + f32_delay - j) / ((double)i - j) * weight;
				}
			}
			coeffs[i] = weight;
		}
	}

	/// <summary>
	/// Multiplies each complex sample by cos(Angle) + j sin(Angle) in place; for example, an Angle
	/// of pi/2 turns (1, 0) into (0, 1). Both parts are read before either is written, because each
	/// output needs the old pair.
	/// </summary>
	private unsafe void RotateCodes(double* QReal, double* QImag, double Angle, int len)
	{
		double cosAngle = Math.Cos(Angle);
		double sinAngle = Math.Sin(Angle);
		for (int i = 0; i < len; i++)
		{
			double re = QReal[i];
			double im = QImag[i];
			QReal[i] = re * cosAngle - im * sinAngle;
			QImag[i] = re * sinAngle + im * cosAngle;
		}
	}

	/// <summary>
	/// Copies order seed values, then extends code_data to chips entries using a mod-4 recurrence
	/// chosen by order and family; code_data must hold at least chips ints.
	/// </summary>
	private unsafe void QphaseCode_Type1(int* code_data, int* seed, int order, int family, int chips)
	{
		for (int i = 0; i < order; i++)
		{
			code_data[i] = seed[i];
		}
		if (order >= chips)
		{
			return;
		}
		// Offsetting by order - 5 makes ptr[5] the next entry to fill for every order, and the
		// taps from ptr[-2] up to ptr[4] reach back over the previous order entries. Example:
		// order 3, family 0, seed 1, 2, 3 gives entry 3 = (2*2 + 3 + 1) % 4 = 0. An order or
		// family outside these branches writes nothing for that entry.
		int* ptr = code_data + order - 5;
		for (int remaining = chips - order; remaining != 0; remaining--)
		{
			if (order == 7)
			{
				if (family == 0)
				{
					ptr[5] = (ptr[1] * 2 + ptr[4] + ptr[-2]) % 4;
				}
				else if (family == 1)
				{
					ptr[5] = (*ptr * 2 + ptr[-2] + ptr[2]) % 4;
				}
			}
			else if (order == 6)
			{
				if (family == 0)
				{
					ptr[5] = (ptr[2] * 2 + ptr[-1] * 3 + ptr[4]) % 4;
				}
				else if (family == 1)
				{
					ptr[5] = (*ptr * 2 + (ptr[2] + ptr[-1] + ptr[1]) * 3 + ptr[4]) % 4;
				}
				else if (family == 2)
				{
					ptr[5] = (ptr[2] * 2 + ptr[-1] * 3 + *ptr) % 4;
				}
				else if (family == 3)
				{
					ptr[5] = (ptr[1] * 2 + (ptr[4] + ptr[3] + ptr[-1]) * 3 + *ptr) % 4;
				}
				else if (family == 4)
				{
					ptr[5] = (ptr[4] * 2 + (ptr[3] + ptr[2] + ptr[-1]) * 3 + *ptr) % 4;
				}
				else if (family == 5)
				{
					ptr[5] = (ptr[3] * 2 + (ptr[-1] + ptr[1] + *ptr) * 3 + ptr[4]) % 4;
				}
			}
			else if (order == 5)
			{
				if (family == 0)
				{
					ptr[5] = (ptr[4] * 2 + ptr[3] * 3 + *ptr) % 4;
				}
				else if (family == 1)
				{
					ptr[5] = (ptr[1] * 2 + ptr[2] + *ptr) % 4;
				}
				else if (family == 2)
				{
					ptr[5] = (ptr[1] * 2 + (ptr[4] + ptr[2]) * 3 + ptr[3] + *ptr) % 4;
				}
				else if (family == 3)
				{
					ptr[5] = ((ptr[4] + ptr[1]) * 3 + ptr[3] + *ptr) % 4;
				}
				else if (family == 4)
				{
					ptr[5] = (ptr[2] * 3 + ptr[4] + ptr[1] + *ptr) % 4;
				}
				else if (family == 5)
				{
					ptr[5] = (ptr[4] * 2 + ptr[2] * 3 + ptr[3] + ptr[1] + *ptr) % 4;
				}
			}
			else if (order == 4)
			{
				if (family == 0)
				{
					ptr[5] = (ptr[3] * 2 + ptr[4] + ptr[1]) % 4;
				}
				else if (family == 1)
				{
					ptr[5] = (ptr[3] * 2 + ptr[1] * 3 + ptr[2]) % 4;
				}
			}
			else if (order == 3)
			{
				if (family == 0)
				{
					ptr[5] = (ptr[3] * 2 + ptr[4] + ptr[2]) % 4;
				}
				else if (family == 1)
				{
					ptr[5] = (ptr[4] * 2 + ptr[3] * 3 + ptr[2]) % 4;
				}
			}
			ptr++;
		}
	}

	private unsafe void LinWinCorrProperties(double* Real1, double* Imag1, double* Real2, double* Imag2, int len, int lags, double* IResult, double* QResult)
	{
		// Each buffer is 393224 bytes, which is 49153 doubles, so len + lags / 2 must not exceed
		// 49153.
		double* realReal = (double*)Marshal.AllocHGlobal(393224);
		double* realImag = (double*)Marshal.AllocHGlobal(393224);
		double* imagReal = (double*)Marshal.AllocHGlobal(393224);
		double* imagImag = (double*)Marshal.AllocHGlobal(393224);
		LinCrossCorr(Real1, Real2, realReal, len);
		LinCrossCorr(Imag1, Real2, imagReal, len);
		LinCrossCorr(Real1, Imag2, realImag, len);
		LinCrossCorr(Imag1, Imag2, imagImag, len);
		// Copies lags / 2 * 2 outputs centred on index len; for len 1000 and lags 64, entries
		// 968..1031 land in IResult[0..63]. An odd lags value loses one output, so lags 5 gives 4.
		int halfLags = lags / 2;
		int first = len - halfLags;
		int end = len + halfLags;
		for (int i = first; i < end; i++)
		{
			// The sign pattern RR + II and RI - IR matches the real and imaginary parts of
			// conj(x1) * x2, where x1 = Real1 + j Imag1 and x2 = Real2 + j Imag2.
			IResult[i - first] = imagImag[i] + realReal[i];
			QResult[i - first] = realImag[i] - imagReal[i];
		}
		Marshal.FreeHGlobal((IntPtr)realReal);
		Marshal.FreeHGlobal((IntPtr)realImag);
		Marshal.FreeHGlobal((IntPtr)imagReal);
		Marshal.FreeHGlobal((IntPtr)imagImag);
	}

	private void InitializeComponent()
	{
		SuspendLayout();
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new Size(592, 566);
		Name = "CWBBeamForm";
		base.Text = "CWBBeamForm";
		ResumeLayout(false);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// base.Dispose runs in finally, so the form is released even if disposing components
			// throws.
			try
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			base.Dispose(false);
		}
	}
}
