/*
 * Works out a USBL position for the unit named in the unit selector and shows or logs it.
 * ComputeAndDisplay looks up that unit's record and turns its cross-correlation data into element
 * phases and times. It takes off the phase calibrations, runs the local kx/ky fit and then the
 * USBLv2 or USBLv3 routine on the same phases. It fills the graphs and the debug and position
 * lists only when bSelectedUnit is true, and writes a CSV line and a MATLAB phase record when
 * logging is on. AddPositionRow and LogToFile are its output helpers.
 */
using System;
using System.Linq;
using System.Windows.Forms;

public partial class CUSBLSignalAnalyser
{
	/// <summary>
	/// Works out the unit named in the unit selector from its spatial cross-correlation (SXC)
	/// window: element phases and times by fine time estimation, less the phase calibrations,
	/// a kx/ky best fit over the array ring and the firmware's USBLv2/v3 position. The selected
	/// unit is shown (debug list, graphs, position list); every unit is logged when logging.
	/// </summary>
	private unsafe void ComputeAndDisplay(bool bSelectedUnit)
	{
		if (m_sUnitUSBLData == null)
			return;
		SUnitUSBLData d = m_sUnitUSBLData.FirstOrDefault(u => u.szUnitName == m_UnitSelect.Text);
		// Returns quietly when there is no data or no record with the selected unit's name.
		if (d == null)
			return;

		// The alternate SXC arrays are used only when the box is ticked and alternate data exists;
		// otherwise the primary arrays are used.
		bool bAlternate = m_bAlternateSXC.Checked && (d.pDataAReal != null);
		double[,] pReal = bAlternate ? d.pDataAReal : d.pDataReal;
		double[,] pImag = bAlternate ? d.pDataAImag : d.pDataImag;
		double[,] pMag = bAlternate ? d.pDataAMag : d.pDataMag;
		int nElements = d.elements;
		// The lag count is capped by both the data and the Lags control, e.g. 32 data lags with
		// the control at 16 gives 16.
		int nLags = Math.Min(d.sxcLags, Convert.ToInt32(m_Lags.Value));

		if (bSelectedUnit)
		{
			// The lists are cleared only for the selected unit.
			m_DebugList.Items.Clear();
			m_PositionList.Items.Clear();
		}
		AddDebugListItem("Unit", d.szUnitName, bSelectedUnit);
		AddDebugListItem("Range", d.nRange.ToString("f2"), bSelectedUnit);
		AddDebugListItem("RT", d.nRTValue.ToString("f3"), bSelectedUnit);
		// Any other graph type leaves pValues null, so the element graph shows the phases in
		// degrees instead.
		double[] pValues = m_GraphTypeSelect.Text == "XC" ? d.nXc : m_GraphTypeSelect.Text == "SNR" ? d.nSNR : m_GraphTypeSelect.Text == "DBV" ? d.nDBV : null;
		for (int i = 0; (d.nXc != null) && (i < d.nXc.Length); i++)
			AddDebugListItem("XC " + (char)('A' + i), d.nXc[i].ToString("f2"), i, bSelectedUnit);
		for (int i = 0; (d.nSNR != null) && (i < d.nSNR.Length); i++)
			AddDebugListItem("SNR " + (char)('A' + i), d.nSNR[i].ToString("f1"), i, bSelectedUnit);
		for (int i = 0; (d.nDBV != null) && (i < d.nDBV.Length); i++)
			AddDebugListItem("DBV " + (char)('A' + i), d.nDBV[i].ToString("f1"), i, bSelectedUnit);

		// With fewer than 3 elements or 9 lags the fit is skipped, but the debug rows above stay.
		if ((pReal == null) || (pImag == null) || (nElements < 3) || (nLags < 9))
			return;

		double[] pLags = Enumerable.Range(0, nLags).Select(i => (double)i).ToArray();
		double[] pPhase = new double[nElements];
		double[] pTime = new double[nElements];
		EstimateFineTimeLINEAR(pReal, pImag, pPhase, pTime, nLags, nElements);
		for (int i = 0; i < nElements; i++)
		{
			// Only row 0 of the calibration table is used, and the result is wrapped into ±π. For
			// example, 3.0 − (−1.0) = 4.0 wraps to 4.0 − 2π ≈ −2.283. Elements beyond the table
			// keep their raw phase.
			if ((m_PhaseCals != null) && (i < m_PhaseCals.GetLength(1)))
				pPhase[i] = Math.IEEERemainder(pPhase[i] - m_PhaseCals[0, i], 2.0 * Math.PI);
		}

		// Phase and time of each element against element A.
		double[] pDeltaPhase = pPhase.Select(p => Math.IEEERemainder(p - pPhase[0], 2.0 * Math.PI) * 57.295779513082323).ToArray();
		double[] pDeltaTime = pTime.Select(t => t - pTime[0]).ToArray();

		double dKx, dKy, dQb;
		// Runs with the current diameter and element count before BestFit uses them.
		USBL_InitDistance(m_ArrayDiameter, nElements);
		BestFit(pPhase, &dKx, &dKy, &dQb, nElements);

		// The firmware's own position from the same phases.
		CBeacon beacon = new CBeacon(d.szUnitName, m_BandCombo.Text);
		float fFrequency = (float)beacon.GetFrequency();
		// Falls back to 26 kHz when the beacon gives no positive frequency.
		if (fFrequency <= 0)
			fFrequency = 26000.0f;
		float[] pf32Phase = pPhase.Select(p => (float)p).ToArray();
		// Left at zero, since the calibrations were already taken off pPhase above.
		float[] pf32Cal = new float[nElements];
		float[] pf32Geometry = new float[2 * nElements];
		float[] pf32Cov = new float[4];
		ushort[] pu16DoNotUse = new ushort[nElements];
		// Only the first seven elements have a corrupt-element box; any others stay at 0.
		for (int i = 0; i < nElements && i < 7; i++)
		{
			CheckBox informed = new CheckBox[] { mInformCorruptElementA, mInformCorruptElementB, mInformCorruptElementC, mInformCorruptElementD, mInformCorruptElementE, mInformCorruptElementF, mInformCorruptElementG }[i];
			pu16DoNotUse[i] = (ushort)(informed.Checked ? 1 : 0);
		}
		float fKx = 0, fKy = 0, fQb = 0, fSo2 = 0;
		short nAmbiguity = 0, nIterations = 0;
		ushort nUsed;
		float fRadius = (float)(m_ArrayDiameter / 2.0);
		// Pins the managed arrays so that the pointers passed to the native-style routines stay
		// valid.
		fixed (float* pPh = pf32Phase, pCal = pf32Cal, pGeo = pf32Geometry, pCov = pf32Cov)
		fixed (ushort* pSkip = pu16DoNotUse)
		{
			// Any processing type other than "USBLv2" goes to USBLv3.
			if (m_ProcessingType.Text == "USBLv2")
			{
				USBLv2_InitDistance(null, fRadius, (ushort)nElements, pSkip);
				nUsed = USBLv2_ComputePosition(pPh, pCal, null, &fKx, &fKy, &fQb, (ushort)nElements, 20.0f, &fSo2, fFrequency, fRadius, pCov);
			}
			else
			{
				USBLv3_InitDistance(null, fRadius, (ushort)nElements, pSkip);
				nUsed = USBLv3_ComputePosition(pPh, pCal, null, &fKx, &fKy, &fQb, (ushort)nElements, 20.0f, fFrequency, fRadius, pCov, pSkip,
					&nAmbiguity, &nIterations, Convert.ToSingle(m_SpeedOfSoundDisplay.Value), 1.0f);
			}
		}

		double dSofS = Convert.ToDouble(m_SpeedOfSoundDisplay.Value);
		double dAz = ComputeAzimuth(fKx, fKy);
		// Wavelength is speed over frequency, e.g. 1500 / 26000 ≈ 0.0577 m.
		double dEl = ComputeElevation(dSofS / fFrequency, fFrequency, fKx, fKy);

		if (bSelectedUnit)
		{
			if (pMag != null)
				m_MagSpatialXC.SetData(pMag, pLags, nLags, nElements, true, 0, 0);
			if (pValues != null)
				m_ElementPhaseGraph.SetData(pValues);
			else
				m_ElementPhaseGraph.SetData(pPhase.Select(p => p * 57.295779513082323).ToArray());
			m_DeltaPhaseGraph.SetData(pDeltaPhase);
			m_DeltaTimeGraph.SetData(pDeltaTime);

			AddDebugListItem("QB (fit)", dQb.ToString("f4"), true);
			AddPositionRow("KX", d.nKX, d.nAKX, fKx);
			AddPositionRow("KY", d.nKY, d.nAKY, fKy);
			AddPositionRow("QB", d.nQB, d.nAQB, fQb);
			AddPositionRow("Elements used", nElements, nElements, nUsed);
			AddPositionRow("AZ", ComputeAzimuth(d.nJX, d.nJY), ComputeAzimuth(d.nAJX, d.nAJY), dAz);
			AddPositionRow("EL", d.nEl, d.nEl, dEl);
			// Items[2] is the QB row, the third one added; it turns green below the QB limit and
			// orange otherwise.
			m_PositionList.Items[2].BackColor = fQb < (double)m_QBSumLimit.Value ? System.Drawing.Color.LightGreen : System.Drawing.Color.Orange;
		}

		if (m_bLogToFile.Checked)
		{
			// Uses the telegram time only when it holds a DateTime, and the current time
			// otherwise.
			DateTime dtTime = d.TelegramTime is DateTime ? (DateTime)d.TelegramTime : DateTime.Now;
			LogToFileSetUnitId(d.szUnitName);
			// The header is written once, then the flag is cleared.
			if (m_bLogFirstTime)
			{
				LogToFile("Range,RT,KX,KY,QB,PC KX,PC KY,PC QB,AZ,EL,Phases", dtTime);
				m_bLogFirstTime = false;
			}
			// Firmware KX, KY and QB come before the computed values, followed by one column per
			// element phase, all to four decimals.
			LogToFile(string.Join(",", new double[] { d.nRange, d.nRTValue, d.nKX, d.nKY, d.nQB, fKx, fKy, fQb, dAz, dEl }
				.Concat(pPhase).Select(v => v.ToString("f4"))), dtTime);
			LogToMatLabFile(pPhase);
			m_MatlabFileIndex++;
		}
	}

	/// <summary>
	/// Adds a row of name, the two firmware values and the computed value.
	/// </summary>
	private void AddPositionRow(string szName, double dHPT, double dHPT2, double dPC)
	{
		ListViewItem item = new ListViewItem(szName);
		item.SubItems.Add(dHPT.ToString("f4"));
		item.SubItems.Add(dHPT2.ToString("f4"));
		item.SubItems.Add(dPC.ToString("f4"));
		m_PositionList.Items.Add(item);
	}

	/// <summary>
	/// One line of the signal log: time, unit and text. Nothing is written unless logging is on.
	/// </summary>
	private void LogToFile(string text, DateTime time)
	{
		if (m_bLogToFile.Checked && (m_StreamWriter != null))
		{
			m_StreamWriter.WriteLine("{0},{1},{2}", time.ToString("HH:mm:ss.fff"), m_LogFileUnitID, text);
			// Flushed after every line, so the log stays current.
			m_StreamWriter.Flush();
		}
	}
}
