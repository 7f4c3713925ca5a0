using System;
using System.Drawing;
using System.Windows.Forms;
using Mpdb;

namespace WelvoRia
{
	public partial class CiWandBenchTest
	{
		/// <summary>
		/// Judges the two currents typed by the operator (screen on in mA, powered down in uA)
		/// against the limits of tests 8.01 and 8.02 in the loaded procedure and stores them.
		/// </summary>
		private void m_CurrentTestsUpdateClick(object sender, System.EventArgs e)
		{
			UpdateCurrentResult("8.01", m_CurrentScreenOn, m_CurrentScreenOnPassFail, "mA");
			UpdateCurrentResult("8.02", m_CurrentPoweredDown, m_CurrentPoweredDownPassFail, "uA");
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
