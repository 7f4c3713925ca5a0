using System;
using System.Drawing;
using System.Windows.Forms;
using Mpdb;

namespace WelvoRia
{
	public partial class CuCOMMBenchTest
	{
		/// <summary>
		/// Judges the two currents typed by the operator (16 V and 24 V inputs, both in mA)
		/// against the limits of tests 1.01 and 1.02 in the loaded procedure and stores them.
		/// </summary>
		private void m_CurrentTestsUpdateClick(object sender, System.EventArgs e)
		{
			UpdateCurrentResult("1.01", m_Current16V, m_CurrentScreenOnPassFail, "mA");
			UpdateCurrentResult("1.02", m_Current24V, m_CurrentPoweredDownPassFail, "mA");
		}

		private void UpdateCurrentResult(string szTest, NumericUpDown current, Label passFail, string szUnit)
		{
			double dLow, dHigh;
			double dValue = Decimal.ToDouble(current.Value);
			bool bPass = MpdbHelpers.GetTestProcThresholds(m_LocalResultsHolder, szTest, out dLow, out dHigh)
				&& dValue >= dLow && dValue <= dHigh;

			passFail.Text = bPass ? "PASS" : "FAIL";
			passFail.ForeColor = bPass ? Color.Green : Color.Red;
			StoreTestResult(szTest, bPass, dValue, dValue.ToString("f1") + " " + szUnit);
		}
	}
}
