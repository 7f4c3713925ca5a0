/*
 * Shows a window that listens on the event mediator for received telegrams and rotator positions,
 * and turns each bracketed telegram into per-unit SUnitUSBLData records that are then passed one
 * by one to ComputeAndDisplay. EventHandler does the parsing, optionally overwrites chosen
 * elements' spatial cross-correlation data, renames duplicate unit names and keeps the user's unit
 * selection across the rebuild. The form also declares native firmware entry points and holds
 * managed helpers for array geometry, least-squares kx/ky fitting, fine time estimation, weighted
 * averaging, small matrix operations and log files. USBL_InitDistance must run before BestFit or
 * SingleBestFitAdjust, because those read the element tables it fills. Dispose unsubscribes the
 * handler and closes the log writers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using WelvoRia;
using System.IO;

public partial class CUSBLSignalAnalyser : System.Windows.Forms.Form
{

	//PInvoke to import USBLv2_InitDistance: initialises constants for the USBLv2 Position Computation
	[DllImport("FirmwareImport.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "USBLv2_InitDistance", CharSet = CharSet.Ansi)]
	private unsafe static extern void USBLv2_InitDistance(Single* pArrayGeometry, Single f32_ArrayRadius, UInt16 u16_NumberElements, UInt16* pu16_DoNotUseElement);

	//PInvoke to import USBLv2_ComputePosition: Computes the USBL position and AZ/EL using the computational loop in the firmware
	[DllImport("FirmwareImport.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "USBLv2_ComputePosition", CharSet = CharSet.Ansi)]
	[return : MarshalAs(UnmanagedType.U2)]
	private unsafe static extern UInt16 USBLv2_ComputePosition(Single* pf32_ElementPhase, Single* pf32_ElementCalibration, Single* pf32_ArrayGeometry, Single* pf32_kx, Single* pf32_ky, Single* pf32_qbsum, UInt16 u16_NumberElements,
		Single f32_SpecSNRdB, Single* pf32_So2, Single f32_Frequency, Single f32_ArrayRadius, Single* pf32_VarCovMatrix);

	//PInvoke to import USBL At The Edge (CALROTIA) USBLv2_ComputePositionCALROTIA: Computes the extended ATE (CALROTIA) USBL position and AZ/EL using the computational loop in the firmware
	[DllImport("FirmwareImport.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "USBLv2_ComputePositionCALROTIA", CharSet = CharSet.Ansi)]
	[return : MarshalAs(UnmanagedType.U2)]
	private unsafe static extern UInt16 USBLv2_ComputePositionCALROTIA(Single* pf32_ElementPhase, Single* pf32_ElementTOA, Single* pf32_ElementCalibration, Single* pf32_ArrayGeometry, Single* pf32_kx, Single* pf32_ky, Single* pf32_qbsum,
		UInt16 u16_NumberElements, Single f32_SpecSNRdB, Single* pf32_So2, Single f32_Frequency, Single f32_ArrayRadius, Single* pf32_VarCovMatrix, UInt16* pu16_DoNotUseElement);

	//PInvoke to import USBLv2_SNRLimitsForGivenAccuracy: Computes the SNR limits for a given accuracy (based on array geometry behaviour in noise)
	[DllImport("FirmwareImport.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "USBLv2_SNRLimitsForGivenAccuracy", CharSet = CharSet.Ansi)]
	[return : MarshalAs(UnmanagedType.R4)]
	private unsafe static extern Single USBLv2_SNRLimitsForGivenAccuracy(Single f32_AccuracyMilliRadians, Single f32_Frequency, Single f32_ArrayRadius, UInt16 u16_NumberElements);

	//PInvoke to import USBLv3_InitDistance: initialises constants for the USBLv3 Position Computation
	[DllImport("FirmwareImport.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "USBLv3_InitDistance", CharSet = CharSet.Ansi)]
	private unsafe static extern void USBLv3_InitDistance(Single* pf32_ArrayGeometry, Single f32_ArrayRadius, UInt16 u16_NumberElements, UInt16* pu16_DoNotUseElement);

	//PInvoke to import USBLv3_ComputePosition: Computes the USBL position and AZ/EL using the computational loop in the firmware
	[DllImport("FirmwareImport.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "USBLv3_ComputePosition", CharSet = CharSet.Ansi)]
	[return : MarshalAs(UnmanagedType.U2)]
	private unsafe static extern UInt16 USBLv3_ComputePosition(Single* pf32_ElementPhase, Single* pf32_ElementCalibration, Single* pf32_ArrayGeometry, Single* pf32_kx, Single* pf32_ky,
		Single* pf32_qbsum, UInt16 u16_NumberElements, Single f32_SpecSNRdB, Single f32_Frequency, Single f32_ArrayRadius, Single* pf32_VarCovMatrix, UInt16* pu16_DoNotUseElement,
		Int16* pn16_AmbiguityChosen, Int16* pn16_Iterations, Single f32_SofS, Single f32_lmSquaredLimit);

	//PInvoke to import USBLV3_ComputeExhuastiveAmbiguityList: Computes the full list of exhaustive ambiguities, used mostly in testing
	[DllImport("FirmwareImport.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "USBLV3_ComputeExhuastiveAmbiguityList", CharSet = CharSet.Ansi)]
	[return : MarshalAs(UnmanagedType.U2)]
	private unsafe static extern UInt16 USBLV3_ComputeExhuastiveAmbiguityList(Single radius, Single freq, Single sofs, Single elements, UInt16* pDoNotUse);

	/// <summary>
	/// Spatial cross-correlation graphs; only the magnitude graph is created and placed in the
	/// constructor.
	/// </summary>
	CGraph m_RealSpatialXC;
	CGraph m_ImagSpatialXC;
	CGraph m_MagSpatialXC;

	/// <summary>
	/// These three graphs and the magnitude graph are stacked down the left side, and m_EventResize
	/// restacks them.
	/// </summary>
	CGraph m_DeltaPhaseGraph;
	CGraph m_DeltaTimeGraph;
	CGraph m_ElementPhaseGraph;

	/// <summary>
	/// Gates m_UnitSelectTextChanged. It starts false, so selection changes before the first
	/// telegram do nothing. EventHandler clears it while it switches the combo text to each unit,
	/// so those programmatic changes do not start extra recomputes.
	/// </summary>
	private bool bUpdate;
	/// <summary>
	/// Set to true each time logging is switched on.
	/// </summary>
	private bool m_bLogFirstTime;
	/// <summary>
	/// Written as the last column of each numeric LogToMatLabFile line and reset to 0 when logging
	/// starts.
	/// </summary>
	private int m_MatlabFileIndex;
	/// <summary>
	/// Four-entry coordinate tables, filled with fixed values in the constructor.
	/// </summary>
	private double[] m_MRTXCoordinate;
	private double[] m_MRTYCoordinate;
	private double[] m_MRTZCoordinate;
	/// <summary>
	/// Element X/Y positions on a circle, filled by USBL_InitDistance; the Inv tables hold the same
	/// positions times 2/(N·r²) and are used to fit kx and ky.
	/// </summary>
	private double[] m_pPDFX;
	private double[] m_pPDFY;
	private double[] m_pPDFInvX;
	private double[] m_pPDFInvY;
	/// <summary>
	/// Phase calibration table, replaced by reference through the constructor or SetPhaseCals.
	/// </summary>
	private double[,] m_PhaseCals;
	/// <summary>
	/// Most recent rotator telegram, overwritten by every EVENT_ROTATOR_POSITION event.
	/// </summary>
	private CRotatorTelegram m_RotLastTelegram;
	/// <summary>
	/// Unit records from the latest telegram with valid data; EventHandler shrinks it to one entry
	/// for the first valid unit and adds one entry for each further unit.
	/// </summary>
	private CUSBLSignalAnalyser.SUnitUSBLData[] m_sUnitUSBLData;

	/// <summary>
	/// Checkboxes A to G map to element rows 0 to 6 in the corrupt-element step of EventHandler.
	/// </summary>
	private CheckBox mCorruptElementA;
	private Label label8;
	private CheckBox mCorruptElementB;
	private CheckBox mCorruptElementC;
	private CheckBox mCorruptElementD;
	private CheckBox mCorruptElementE;
	private CheckBox mCorruptElementF;
	private CheckBox mCorruptElementG;
	private CheckBox mInformCorruptElementG;
	private CheckBox mInformCorruptElementF;
	private CheckBox mInformCorruptElementE;
	private CheckBox mInformCorruptElementD;
	private CheckBox mInformCorruptElementC;
	private CheckBox mInformCorruptElementB;
	private Label label10;
	private CheckBox mInformCorruptElementA;
	/// <summary>
	/// Offers USBLv2 or USBLv3, with USBLv3 as the default text.
	/// </summary>
	public ComboBox m_ProcessingType;
	private Label label7;
	/// <summary>
	/// Its TextChanged event runs m_TypeChanged, which sets m_ArrayDiameter.
	/// </summary>
	public ComboBox m_ArrayType;
	private ColumnHeader columnHeader4;
	private CheckBox m_bAlternateSXC;
	/// <summary>
	/// Its text is passed to CBeacon when each token is tested as a unit address.
	/// </summary>
	public ComboBox m_BandCombo;
	private CUnitSettings m_UnitSettings;
	private ListView m_DebugList;
	private ColumnHeader columnHeader1;
	private ColumnHeader columnHeader2;
	/// <summary>
	/// Number of lag columns overwritten per corrupted element; disabled, default 24, step 2,
	/// maximum 512.
	/// </summary>
	private NumericUpDown m_Lags;
	private Label label3;
	private CheckBox m_bLogToFile;
	public ComboBox m_UnitSelect;
	private ListView m_PositionList;
	private ColumnHeader columnHeader3;
	private ColumnHeader columnHeader5;
	private ColumnHeader columnHeader7;
	/// <summary>
	/// Decimal with three places; the designer sets it to 0.05 with a step of 0.01.
	/// </summary>
	private NumericUpDown m_QBSumLimit;
	private Label label4;
	public ComboBox m_GraphTypeSelect;
	private CheckBox m_bPosPCV2;
	private Label label6;
	private CheckBox bUseSINR;
	/// <summary>
	/// Speed of sound; the constructor sets it to 1500, and its whole-number value is passed to
	/// each telegram parse.
	/// </summary>
	private NumericUpDown m_SpeedOfSoundDisplay;
	private Label label5;
	/// <summary>
	/// Kept in a field so Dispose can unsubscribe the same delegate instance that was subscribed.
	/// </summary>
	private MediatedEventHandler delegatedCallback;
	/// <summary>
	/// Address of the unit whose bracket data was parsed last, set through LogToFileSetUnitId.
	/// </summary>
	private string m_LogFileUnitID;
	private StreamWriter m_StreamWriter;
	private StreamWriter m_StreamWriterMatlab;
	/// <summary>
	/// Array diameter chosen from m_ArrayType; it defaults to 0.111 and is written to the signal
	/// log when logging starts.
	/// </summary>
	private double m_ArrayDiameter;
	private System.ComponentModel.Container components;

	/// <summary>
	/// The phase calibration table and settings are stored before InitializeComponent runs; the
	/// form shows itself before the constructor returns.
	/// </summary>
	public CUSBLSignalAnalyser(double[,] phasecals, CUnitSettings settings, int nSofS) : base()
	{
		double[] paX;
		this.m_UnitSettings = settings;
		this.m_PhaseCals = phasecals;

		// Must run before any control is used below, since it creates m_SpeedOfSoundDisplay and
		// the other controls.
		this.InitializeComponent();

		CGraph graph;
		CGraph graph2;   
		CGraph graph3;
		CGraph graph4;

		// The designer leaves this control at its default value, so 1500 is set here; it is within
		// the 5000 maximum.
		this.m_SpeedOfSoundDisplay.Value = 1500;

		// Set directly because m_TypeChanged is attached after the designer assigns the initial
		// array-type text, so it never runs for the default selection.
		this.m_ArrayDiameter = 0.111;

		// Four 300×130 graphs at y = 10, 140, 270 and 400; later resizes move them through
		// m_EventResize.
		graph4 = new CGraph("", "", 10, 10, 300, 130);
		this.m_MagSpatialXC = graph4;
		this.Controls.Add(graph4);
		this.m_MagSpatialXC.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
		this.m_MagSpatialXC.SetPointsVisable(true);

		graph3 = new CGraph("", "", 10, 140, 300, 130);
		this.m_ElementPhaseGraph = graph3;
		this.Controls.Add(graph3);
		this.m_ElementPhaseGraph.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
		this.m_ElementPhaseGraph.SetPointsVisable(true);

		graph2 = new CGraph("", "", 10, 270, 300, 130);
		this.m_DeltaPhaseGraph = graph2;
		this.Controls.Add(graph2);
		this.m_DeltaPhaseGraph.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
		this.m_DeltaPhaseGraph.SetPointsVisable(true);

		graph = new CGraph("", "", 10, 400, 300, 130);
		this.m_DeltaTimeGraph = graph;
		this.Controls.Add(graph);

		this.m_DeltaTimeGraph.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
		this.m_DeltaTimeGraph.SetPointsVisable(true);

		this.m_DeltaTimeGraph.Anchor = (AnchorStyles.Left | AnchorStyles.Right);

		// Both events go to the same EventHandler, which tells them apart by eventId.
		delegatedCallback = new MediatedEventHandler(EventHandler);
		CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
		CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_ROTATOR_POSITION);
					
		// paX is the same array as m_MRTXCoordinate, so writing paX[0] sets its first entry.
		paX = new double[4];
		this.m_MRTXCoordinate = paX;
		this.m_MRTYCoordinate = new double[4];
		this.m_MRTZCoordinate = new double[4];

		// Entries alternate between ±0.0125 in Y and in X, with Z alternating between −0.0088 and
		// +0.0088.
		paX[0] = -0.0;
		this.m_MRTYCoordinate[0] = 0.012500000186264515;
		this.m_MRTZCoordinate[0] = -0.008799999952316284;

		this.m_MRTXCoordinate[1] = -0.012500000186264515;
		this.m_MRTYCoordinate[1] = 0.0;
		this.m_MRTZCoordinate[1] = 0.008799999952316284;

		this.m_MRTXCoordinate[2] = 0.0;
		this.m_MRTYCoordinate[2] = -0.012500000186264515;
		this.m_MRTZCoordinate[2] = -0.008799999952316284;

		this.m_MRTXCoordinate[3] = 0.012500000186264515;
		this.m_MRTYCoordinate[3] = 0.0;
		this.m_MRTZCoordinate[3] = 0.008799999952316284;

		this.Show();
	}

	/// <summary>
	/// Disposes the designer container when one exists; it is called from Dispose.
	/// </summary>
	private void DisposeComponents()
	{
		IContainer container = this.components;
		if (container != null)
		{
			container.Dispose();
		}
	}

	/// <summary>
	/// On a managed dispose, it unsubscribes from both events, closes the log files and disposes
	/// components. The finally block makes sure base.Dispose(true) still runs if any of these steps
	/// throws.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
				CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_ROTATOR_POSITION);
				CloseLogWriters();
				DisposeComponents();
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

	/// <summary>
	/// Replaces the calibration table by reference; the caller's array is not copied.
	/// </summary>
	public void SetPhaseCals(double[,] phasecals)
	{
		this.m_PhaseCals = phasecals;
	}

	/// <summary>
	/// Adds a description/value row only when update is true. The row text uses the magnitude
	/// graph's trace colour for index val, so the list entry matches its trace.
	/// </summary>
	private void AddDebugListItem(string szDescription, string szValue, int val, bool update)
	{
		if (update)
		{
			ListViewItem item = new ListViewItem(szDescription, 0);
			Color traceColour = this.m_MagSpatialXC.GetTraceColour(val);
			item.ForeColor = traceColour;
			item.SubItems.Add(szValue);
			this.m_DebugList.Items.Add(item);
		}
	}

	/// <summary>
	/// Same as the coloured overload but keeps the list's default text colour.
	/// </summary>
	private void AddDebugListItem(string szDescription, string szValue, bool update)
	{
		if (update)
		{
			ListViewItem item = new ListViewItem(szDescription, 0);
			item.SubItems.Add(szValue);
			this.m_DebugList.Items.Add(item);
		}
	}

	/// <summary>
	/// Forms a weighted sum of the three inputs and recentres it with x − floor(x + 0.5) into
	/// [−0.5, 0.5). It scales that result, rounds it to the nearest integer and adds it to Rotn.
	/// Example: Rotn=0, Rotn2=0.3, Rotn3=0 gives 0.3, which scales to about 0.785 and rounds to 1,
	/// so the method returns 1.
	/// </summary>
	private double dfCalcPhase(double Rotn, double Rotn2, double Rotn3)
	{
		double fraction = ((Rotn * 1.61803400516510) + Rotn2) + Rotn3;
		fraction = (fraction - Math.Floor((fraction + 0.5))) * 2.6180338859558105;
		int step = (int)Math.Floor((fraction + 0.5));
		return (step + Rotn);
	}

	/// <summary>
	/// Weighted mean of kx and ky over samples with a non-zero fix quality and a QB sum below
	/// 0.025, each weighted by 1/sqrt(qb). The first accepted sample sets a reference point, and
	/// later samples count only when they lie within distance 2 of it. The method returns the
	/// number of samples used and writes the means through the output pointers.
	/// </summary>
	private unsafe int CalcVectWgt(int* pnFixQuality, Single* pfkx, Single* pfky, Single* pfQbSum, Single* pf32_MeanKx, Single* pf32_MeanKy, Single* pf32_MeanQBsum, int u16_NumberOfSamples)
	{
		int valid = 0;
		float kxsum = 0;
		float kysum = 0;
		float qbsum = 0;
		float weightsqdsum = 0;

		float qbweight;
		float qbweightsqd;
		float mskx = 0;
		float msky = 0;
	
		int First = 0;
		int isample;
		int res2;

		if (0 < u16_NumberOfSamples)
		{
			for (isample = 0; isample < u16_NumberOfSamples; isample++)
			{
				if (pnFixQuality[isample] != 0)
				{
					qbweight = pfQbSum[isample];
					// Samples with qb of 0.025 or more are ignored, whatever their fix quality.
					if (qbweight < 0.025)
					{
						// A qb near zero would make 1/sqrt blow up, so those samples get a fixed
						// weight of 100000.
						if (qbweight < 1e-10)
						{
							qbweightsqd = 100000.0f;
						}
						else
						{
							qbweightsqd = (float)(1.0 / (float)Math.Sqrt((double)qbweight));
						}

						if (First != 0)
						{
							float kydiff = pfky[isample];
							double kydiff2 = ((double)kydiff - (double)msky);
							float kxdiff = pfkx[isample];
							double kxdiff2 = (double)kxdiff - (double)mskx;
							// Squared-distance test, so a later sample is kept only if its (kx,
							// ky) is less than 2 away from the first accepted sample.
							if ((kydiff2 * kydiff2) + (kxdiff2 * kxdiff2) < 4)
							{
								kxsum = (float)((double)kxdiff * (double)qbweightsqd + kxsum);
								kysum = (float)((double)kydiff * (double)qbweightsqd + kysum);
								qbsum = (float)((double)qbsum + (double)qbweightsqd);
								weightsqdsum = (float)((double)qbweightsqd * (double)qbweightsqd + weightsqdsum);
								valid = valid + 1;
							}
						}
						else
						{
							// The first accepted sample always counts; it starts the sums and
							// becomes the reference point for the distance test.
							mskx = pfkx[isample];
							msky = pfky[isample];
							kxsum = (float)((double)qbweightsqd * (double)mskx);
							kysum = (float)((double)qbweightsqd * (double)msky);
							qbsum = qbweightsqd;
							weightsqdsum = (float)((double)qbweightsqd * (double)qbweightsqd);
							valid = 1;
							First = 1;
						}
					}
				}
			}

			if (valid > 0)
			{
				*pf32_MeanKx = (float)((double)kxsum / (double)qbsum);
				*pf32_MeanKy = (float)((double)kysum / (double)qbsum);
				float weightRatio;

				// (Σw / Σw²)² gives back the input qb when all weights are equal. Example: two
				// samples with qb=0.01 each have w=10, so 20/200 = 0.1, and 0.1² = 0.01.
				weightRatio = (float)((double)qbsum / (double)weightsqdsum);
				*pf32_MeanQBsum = (float)((double)weightRatio * weightRatio);
				return valid;
			}
		}

		*pf32_MeanKx = 0;
		*pf32_MeanKy = 0;
		*pf32_MeanQBsum = 0;
		// When no sample qualifies, both means are 0 and MeanQBsum becomes the plain average of
		// all QB sums. With zero samples this is 0/0, which gives NaN.
		res2 = 0;
		if (0 < u16_NumberOfSamples)
		{
			do
			{
				*pf32_MeanQBsum = (float)((double)pfQbSum[res2] + (double)(*pf32_MeanQBsum));
				res2 = res2 + 1;
			} while (res2 < u16_NumberOfSamples);
		}
		*pf32_MeanQBsum = (float)((double)(*pf32_MeanQBsum) / (double)(float)u16_NumberOfSamples);

		return valid;
	}

	/// <summary>
	/// Rotator events only store the telegram. A received telegram is split into per-unit entries,
	/// and each entry yields an address and parsed detail data; entries with valid data become
	/// SUnitUSBLData records, and ComputeAndDisplay then runs once for each record.
	/// </summary>
	private void EventHandler(Enum eventId, object dataObj)
	{
		// Local flag, so every telegram starts a fresh unit list on its first valid unit.
		bool bFirstUnit = true;
		int nEvent = 0;
		
		CParsedDetails parsedDetail;

		string[] tok;
		int loop2;
		int loop3;
		string[] strtok2;
		int loop4;
		int loop5;
		int loop6;
		int loop7;
		int loop8;
		string[] tokform;
		string tokString;
		int startBracket;
		int endBracket;
		int temp;

		double[] nXCs = null;
		double[] nDBVs = null;
		double[] nSNRs = null;
		double[] nDOPs = null;

		int unitIndex;
		char[] separators;
		int tfStart;

		if (0 == eventId.CompareTo(CMediatorEvent.EVENT_ROTATOR_POSITION))
		{
			CRotatorTelegram rot = (CRotatorTelegram)dataObj;
			this.m_RotLastTelegram = rot;
		}
		else if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM))
		{
			CCommsTelegram commsTelegram = (CCommsTelegram)dataObj;
			// The telegram is only processed when it contains both '[' and ']' somewhere.
			if (((commsTelegram.m_Text.LastIndexOf("[") >= 0) && (commsTelegram.m_Text.LastIndexOf("]") >= 0)))
			{
				String szSelectedUnitName = m_UnitSelect.Text; // remember unit selected at telegram start
				string telegramText = commsTelegram.m_Text;
				startBracket = 0;
				endBracket = 0;
			
				// Replaces each comma inside a [...] pair with '|', so the later split on ','
				// separates units and leaves bracket fields together. Example: "A:[1,2],B" becomes
				// "A:[1|2],B". endBracket++ moves the next search past the current ']'.
				do
				{
					startBracket = telegramText.IndexOf("[", startBracket);
					endBracket = telegramText.IndexOf("]", endBracket);
					if ((startBracket < 0))
						break;
					if (endBracket >= 0 )
					{
						temp = (endBracket - startBracket);
						if ((temp > 0))
						{
							do
							{
								temp = telegramText.IndexOf(",", startBracket, temp);
								if ((temp >= 0))
								{
									telegramText = telegramText.Remove(temp, 1);
									telegramText = telegramText.Insert(temp, "|");
								}
								else
								{
									temp = endBracket;
								}
							
								startBracket = temp + 1;
								temp = endBracket - startBracket;
							} while (temp > 0);
						}
						endBracket++;
					}
				
				}			
				while (((startBracket >= 0) && (endBracket >= 0)));
				// Each comma-separated piece is treated as one unit's text.
				separators = new char[] {','};
				
				strtok2 = telegramText.Split(separators);
				
				unitIndex = 0;
				if (0 < strtok2.Length)
				{
					// Moves any ";TF..." tail of a piece into a new piece at the end. The loop
					// re-reads Length, so the appended pieces are also scanned. Example: "X;TF5"
					// becomes "X" and "TF5". A piece that starts with ";TF" is left as it is.
					do
					{
						tfStart = strtok2[unitIndex].IndexOf(";TF");
						if (tfStart > 0)
						{
							string tfPart = strtok2[unitIndex].Substring(tfStart + 1);
							strtok2[unitIndex] = strtok2[unitIndex].Remove(tfStart, strtok2[unitIndex].Length - tfStart);
							Array.Resize<string>(ref strtok2, strtok2.Length + 1);
							strtok2[strtok2.Length - 1] = tfPart;
						}
						unitIndex++;
					}
					while (unitIndex < strtok2.Length);
				}
				
				loop2 = 0;
				if (0 < strtok2.Length)
				{
					do
					{
						// Pieces that report NO_REPLY or FAILED produce no record.
						if ((!strtok2[loop2].Contains("NO_REPLY")) && (!strtok2[loop2].Contains("FAILED")))
						{
							// "CI0" is kept as the address only when no token is a valid address
							// and the piece contains no ':'.
							string szAddress = "CI0";
							separators = new char[] {'|', ';', ':'};
						
							// The first token, split on '|', ';' or ':', that CBeacon accepts for
							// the current band becomes the address.
							tokform = strtok2[loop2].Split(separators);
							bool bAddressFound = false;
							loop3 = 0;
							if (0 < tokform.Length)
							{
								do
								{
									string token = tokform[loop3];
									CBeacon beacon = new CBeacon(token, this.m_BandCombo.Text);
									if (beacon.IsValidAddress())
									{
										szAddress = token;
										bAddressFound = true;
										break;
									}
									loop3++;
								}
								while (loop3 < tokform.Length);
							}

							if (!bAddressFound)
							{
								//we have a previous CRI and or CR0 could fail a valid check - handle this.
								startBracket = strtok2[loop2].IndexOf(":");
								if (startBracket >= 0 )
								{
									szAddress = strtok2[loop2].Substring(startBracket+1);
									if (szAddress.IndexOf(";") > 0)
									{
										szAddress = szAddress.Substring(0,4);
										int nRouteNum = Convert.ToInt32(szAddress)/100;
										szAddress = "CR"+nRouteNum.ToString()+"00";
									}
								}
							}

							// Reset for each piece so values from an earlier unit are not carried
							// into this record.
							bool bValidDataRead = false;
							double ELValue = 0;
							double ValueAKX = 0;
							double ValueAKY = 0;
							double ValueAQB = 0;

							nXCs = null;
							nDBVs = null;
							nSNRs = null;
							nDOPs = null;

							parsedDetail = new CParsedDetails();
						
							// The decimal value is cut to an int before it is passed to the
							// parser.
							int nsofsval = (int)m_SpeedOfSoundDisplay.Value;

							//Now we only want event from transceiver, extract correct value
							if (strtok2[loop2].StartsWith("EVT"))
							{
								Int32.TryParse(strtok2[loop2].Substring(3,1), out nEvent);
							}

							// Parse the detail telegram
							parsedDetail.Parse(strtok2[loop2], nsofsval);

							// AKX, AKY and AQB stay 0 when the piece has no match.
							System.Text.RegularExpressions.Regex altRegex = new System.Text.RegularExpressions.Regex(@"AKX(?<AKXValue>[-+]?\d*.\d*);AKY(?<AKYValue>[-+]?\d*.\d*);AQB(?<AQBValue>[-+]?\d*.\d*)",
							System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.CultureInvariant);

							if (altRegex.IsMatch(strtok2[loop2]))
							{
								System.Text.RegularExpressions.Match altMatch = altRegex.Match(strtok2[loop2]);

								ValueAKX = double.Parse(altMatch.Groups["AKXValue"].Value);
								ValueAKY = double.Parse(altMatch.Groups["AKYValue"].Value);
								ValueAQB = double.Parse(altMatch.Groups["AQBValue"].Value);
							}
						
							// Only the first [...] pair in the piece is used. Its inner text, with
							// the trailing ']' trimmed, is split on the '|' marks put in place of
							// commas above.
							startBracket = strtok2[loop2].IndexOf("[");
							endBracket = strtok2[loop2].IndexOf("]");
							if (startBracket >= 0 && endBracket >= 0)
							{
								tokString = strtok2[loop2].Substring(startBracket + 1, endBracket - startBracket);
								separators = new char[] { ']' };
								tokString = tokString.Trim(separators);
								separators = new char[] { '|' };
								tok = tokString.Split(separators);
								LogToFileSetUnitId(szAddress);
							
								//cant have a valid unit telegram without a XC array, DBV array and SNR array so looking
								//for them now in Detail parse if they exist
								double[] ppvArr = parsedDetail.nXCArray;	
							
								if (ppvArr!= null)
								{
									// The resized array is replaced at once by the parser's array,
									// so nXCs refers to parsedDetail's data. Each array found
									// marks the unit as having valid data.
									Array.Resize<double>(ref nXCs, ppvArr.Length);
									nXCs = parsedDetail.nXCArray;
									bValidDataRead = true;
								}	
								// DBV
								ppvArr = parsedDetail.nDBVArray;
							
								if (ppvArr != null)
								{
									Array.Resize<double>(ref nDBVs, ppvArr.Length);
									nDBVs = parsedDetail.nDBVArray;
									bValidDataRead = true;
								}
							
								//SNR
								ppvArr = parsedDetail.nSNRArray;
								if (ppvArr!= null)
								{
									Array.Resize<double>(ref nSNRs, ppvArr.Length);
									nSNRs = parsedDetail.nSNRArray;
									bValidDataRead = true;
								}

								#region Corrupt Element
								// sxcWin
								if (parsedDetail.pfSXCMag != null)
								{ 
									loop4 = 0;
									if (0 < parsedDetail.sxcElements)
									{
										do
										{
											bool RowSelection = false;
											switch (loop4)
											{
												case 0:
													RowSelection = mCorruptElementA.Checked;
													break;
												case 1:
													RowSelection = mCorruptElementB.Checked;
													break;
												case 2:
													RowSelection = mCorruptElementC.Checked;
													break;
												case 3:
													RowSelection = mCorruptElementD.Checked;
													break;
												case 4:
													RowSelection = mCorruptElementE.Checked;
													break;
												case 5:
													RowSelection = mCorruptElementF.Checked;
													break;
												case 6:
													RowSelection = mCorruptElementG.Checked;
													break;
											}
													
											loop5 = 0;
											if (0 < Convert.ToInt32(this.m_Lags.Value))
											{
												do
												{
													//Corrupt all elements
													if ( RowSelection)
													{
														parsedDetail.pfSXCReal[loop4, loop5] = 5.0f;
														parsedDetail.pfSXCImag[loop4, loop5] = 10.0f;
														double cx = parsedDetail.pfSXCImag[loop4, loop5] * parsedDetail.pfSXCImag[loop4, loop5];
														parsedDetail.pfSXCMag[loop4, loop5] = Math.Pow(parsedDetail.pfSXCReal[loop4, loop5] * parsedDetail.pfSXCReal[loop4, loop5] + cx , 0.5);
													}
													loop5++;
												}
												while (loop5 < Convert.ToInt32(this.m_Lags.Value));
											}
											loop4++;

										}
										while (loop4 < parsedDetail.sxcElements);
									}
								}
								#endregion
							
								loop6 = 0;
								if (0 < tok.Length)
								{
									do
									{
										// Drops anything up to and including a leading '[' left on
										// the first token.
										temp = tok[loop6].IndexOf("[");
										if (temp >= 0)
										{
											tok[loop6] = tok[loop6].Substring(temp + 1);
										}

										//load AZ value?
										if (tok[loop6].StartsWith("AZ"))
										{
											tok[loop6] = tok[loop6].Remove(0, 2);
											double AZValue = 0;
											if (double.TryParse(tok[loop6], out AZValue))
											{
												bValidDataRead = true;
											}
										}
										//load El value?
										else if (tok[loop6].StartsWith("EL"))
										{
											tok[loop6] = tok[loop6].Remove(0, 2);
											if (double.TryParse(tok[loop6], out ELValue))
											{
												bValidDataRead = true;
											}
										}
										else if (tok[loop6].StartsWith("E"))
										{
											tok[loop6] = tok[loop6].Remove(0, 1);
											int EValue = 0;
											if (int.TryParse(tok[loop6], out EValue))
											{
												bValidDataRead = true;
											}
										}
										//load DOP value?
										else if (tok[loop6].StartsWith("DOP"))
										{
											char[] dopSeparators = new char[] {';'};
											string[] dopParts = tok[loop6].Split(dopSeparators);
											Array.Resize<double>(ref nDOPs, dopParts.Length);
											loop7 = 0;
											if (0 < dopParts.Length)
											{
												do
												{
													char[] ch = new char[] {'D'};
													dopParts[loop7] = dopParts[loop7].Trim(ch);
													ch = new char[] {'O'};
													dopParts[loop7] = dopParts[loop7].Trim(ch);
													ch = new char[] {'P'};
													dopParts[loop7] = dopParts[loop7].Trim(ch);
													double DOPValue = 0;
													double.TryParse(dopParts[loop7], out DOPValue);
													nDOPs[loop7] = DOPValue;
													loop7++;
												}
												while (loop7 < dopParts.Length);
											}
											bValidDataRead = true;
										}
									
										loop6 = loop6 + 1;
									}
									while (loop6 < tok.Length);
								}

								if (bValidDataRead)
								{
									// The first valid unit clears the combo and the previous
									// telegram's records; each later unit adds one slot at the
									// end.
									if (bFirstUnit)
									{
										this.m_UnitSelect.Items.Clear();
										bFirstUnit = false;
										Array.Resize<CUSBLSignalAnalyser.SUnitUSBLData>(ref this.m_sUnitUSBLData, 1);
										loop8 = 0;
									}
									else
									{
										Array.Resize<CUSBLSignalAnalyser.SUnitUSBLData>(ref this.m_sUnitUSBLData, this.m_sUnitUSBLData.Length + 1);
										loop8 = this.m_sUnitUSBLData.Length - 1;
									}
									this.m_sUnitUSBLData[loop8] = new CUSBLSignalAnalyser.SUnitUSBLData();
									this.m_sUnitUSBLData[loop8].bTone = false;
									this.m_sUnitUSBLData[loop8].szUnitName = szAddress;
									// The XC, DBV, SNR and DOP arrays are copied element by
									// element into new arrays. The SXC matrices below are stored
									// by reference.
									if (nXCs != null)
									{
										Array.Resize<double>(ref this.m_sUnitUSBLData[loop8].nXc, nXCs.Length);
										loop3 = 0;
										if (0 < nXCs.Length)
										{
											do
											{
												this.m_sUnitUSBLData[loop8].nXc[loop3] = nXCs[loop3];
												loop3++;
											}
											while (loop3 < nXCs.Length);
										}
									}
								
									if (nDBVs != null)
									{
										Array.Resize<double>(ref this.m_sUnitUSBLData[loop8].nDBV, nDBVs.Length);
										loop3 = 0;
										if (0 < nDBVs.Length)
										{
											do
											{
												this.m_sUnitUSBLData[loop8].nDBV[loop3] = nDBVs[loop3];
												loop3++;
											}
											while (loop3 < nDBVs.Length);
										}
									}
								
									if (nSNRs != null)
									{
										Array.Resize<double>(ref this.m_sUnitUSBLData[loop8].nSNR, nSNRs.Length);
										loop3 = 0;
										if (0 < nSNRs.Length)
										{
											do
											{
												this.m_sUnitUSBLData[loop8].nSNR[loop3] = nSNRs[loop3];
												loop3++;
											}
											while (loop3 < nSNRs.Length);
										}
									}
								
									if (nDOPs != null)
									{
										Array.Resize<double>(ref this.m_sUnitUSBLData[loop8].nDOP, nDOPs.Length);
										loop3 = 0;
										if (0 < nDOPs.Length)
										{
											do
											{
												this.m_sUnitUSBLData[loop8].nDOP[loop3] = nDOPs[loop3];
												loop3++;
											}
											while (loop3 < nDOPs.Length);
										}
									}
								 
									this.m_sUnitUSBLData[loop8].nEvent = nEvent;
									this.m_sUnitUSBLData[loop8].nAz = 0;
									this.m_sUnitUSBLData[loop8].nQB = parsedDetail.QBSum;
									this.m_sUnitUSBLData[loop8].nRTValue = parsedDetail.RTValue;
									this.m_sUnitUSBLData[loop8].nRange = parsedDetail.Range;
									this.m_sUnitUSBLData[loop8].nKX = parsedDetail.KXValue;
									this.m_sUnitUSBLData[loop8].nKY = parsedDetail.KYValue;
									this.m_sUnitUSBLData[loop8].nJX = parsedDetail.JXValue;
									this.m_sUnitUSBLData[loop8].nJY = parsedDetail.JYValue;
									this.m_sUnitUSBLData[loop8].nJZ = parsedDetail.JZValue;
									this.m_sUnitUSBLData[loop8].sxcLags = parsedDetail.sxcLags;
									this.m_sUnitUSBLData[loop8].nQJ = parsedDetail.QJSum;
									this.m_sUnitUSBLData[loop8].nAJX = parsedDetail.AJXValue;
									this.m_sUnitUSBLData[loop8].nAJY = parsedDetail.AJYValue;
									this.m_sUnitUSBLData[loop8].nAQJ = parsedDetail.AQJSum;
									this.m_sUnitUSBLData[loop8].nARTValue = parsedDetail.ARTValue;
									this.m_sUnitUSBLData[loop8].nAQB = ValueAQB;
									this.m_sUnitUSBLData[loop8].nAKX = ValueAKX;
									this.m_sUnitUSBLData[loop8].nAKY = ValueAKY;
									this.m_sUnitUSBLData[loop8].nEl = ELValue;
									// −1 is used as the initial detection element index.
									this.m_sUnitUSBLData[loop8].nDetectionElement = -1;

									// kx/ky are treated as valid only when the QB sum is strictly
									// positive and kx is non-zero.
									if (( this.m_sUnitUSBLData[loop8].nQB > 0) && (this.m_sUnitUSBLData[loop8].nKX != 0))
									{
										m_sUnitUSBLData[loop8].bkxkyvalid = true;
									}
									else
									{
										m_sUnitUSBLData[loop8].bkxkyvalid = false;
									}

									// These are the same matrix objects the parser produced,
									// including any overwritten rows from the corrupt-element
									// step.
									this.m_sUnitUSBLData[loop8].pDataReal = parsedDetail.pfSXCReal;
									this.m_sUnitUSBLData[loop8].pDataImag = parsedDetail.pfSXCImag;
									this.m_sUnitUSBLData[loop8].pDataMag = parsedDetail.pfSXCMag;
								
									this.m_sUnitUSBLData[loop8].pDataAReal = parsedDetail.pfASXCReal;
									this.m_sUnitUSBLData[loop8].pDataAImag = parsedDetail.pfASXCImag; 
									this.m_sUnitUSBLData[loop8].pDataAMag = parsedDetail.pfASXCMag;

									this.m_sUnitUSBLData[loop8].elements = parsedDetail.sxcElements;

									this.m_sUnitUSBLData[loop8].TelegramTime = commsTelegram.m_RxTxTime;
								}
							}
						}
						loop2++;
					}
					while (loop2 < strtok2.Length);
				}
				// Runs only when at least one unit in this telegram produced a record.
				if ((this.m_sUnitUSBLData != null) && !bFirstUnit)
				{
					bUpdate = false;
					//The following tests ensure no duplicate true addresses are added 
					loop5 = 0;
					if (0 < this.m_sUnitUSBLData.Length)
					{
						// Each later duplicate of a name gets a "b" added, and further passes add
						// another. Example: three "CI1" records become "CI1", "CI1b" and "CI1bb".
						do
						{
							loop4 = 0;
							if (0 < this.m_sUnitUSBLData.Length)
							{
								do
								{
									if (loop5 != loop4 && this.m_sUnitUSBLData[loop5].szUnitName == this.m_sUnitUSBLData[loop4].szUnitName)
									{
										this.m_sUnitUSBLData[loop4].szUnitName = this.m_sUnitUSBLData[loop4].szUnitName + "b";
									}
									loop4 = loop4 + 1;
								}
								while (loop4 < this.m_sUnitUSBLData.Length);
							}
							loop5 = loop5 + 1;
						}
						while (loop5 < this.m_sUnitUSBLData.Length);
					}
									
					// The combo is refilled in record order, and its text ends on the last unit's
					// name, which serves as the fallback selection.
					loop4 = 0;
					if (0 < this.m_sUnitUSBLData.Length)
					{
						do
						{
							m_UnitSelect.Items.Add(this.m_sUnitUSBLData[loop4].szUnitName);
							m_UnitSelect.Text = this.m_sUnitUSBLData[loop4].szUnitName;
							loop4++;
						}
						while (loop4 < this.m_sUnitUSBLData.Length);
					}

					String szSelectedUnitNameTole = this.m_UnitSelect.Text; // remember unit selected at telegram end
				
					// reinforce the fact that in the situation where multiple 
					// units exists that the original selection is maintained
					for (loop4 = 0;loop4< this.m_sUnitUSBLData.Length; loop4++)
					{
						if (szSelectedUnitName == this.m_sUnitUSBLData[loop4].szUnitName)
						{
							szSelectedUnitNameTole = szSelectedUnitName;
							break;
						}
					}

					// Each unit's name is put in the combo before its ComputeAndDisplay call. The
					// flag passed is true only for the unit matching the kept selection, and
					// bUpdate stays false so these text changes start no extra recompute.
					bUpdate = false;
					loop4 = 0;
					if (0 < this.m_sUnitUSBLData.Length)
					{
						do
						{
							bool bSelectedUnit;
							if (szSelectedUnitNameTole == this.m_sUnitUSBLData[loop4].szUnitName)
							{   
								bSelectedUnit = true;
							}
							else
							{
								bSelectedUnit = false;
							}

							m_UnitSelect.Text = this.m_sUnitUSBLData[loop4].szUnitName; 
						
							ComputeAndDisplay(bSelectedUnit);

							loop4++;
						}
						while (loop4 < this.m_sUnitUSBLData.Length);
					}

					// Restores the kept selection and re-enables user-driven recomputes.
					m_UnitSelect.Text = szSelectedUnitNameTole;
					bUpdate = true;
					
				} // if m_sUnitUSBLData != null
			} // text telegram check - starts with unitID text
			
		} // if telegram received
	}

	/// <summary>
	/// Stores the unit address for the log files; it is called before each unit's bracket data is
	/// processed.
	/// </summary>
	private void LogToFileSetUnitId(string text)
	{
		m_LogFileUnitID = text;
	}

	/// <summary>
	/// Places nNumElements points evenly on a circle and fills the position tables and their scaled
	/// copies. Example: diameter 0.111 with 5 elements gives radius 0.111·sin(36°) ≈ 0.0652.
	/// </summary>
	private void USBL_InitDistance(double nDiameter, int nNumElements)
	{
		// Angular offset in element steps: ceil(N/2), plus half a step when N is even. With N=5
		// the angles are 216°, 288°, 0°, 72° and 144°; with N=4 they are 225°, 315°, 45° and 135°.
		double stepOffset = Math.Ceiling((nNumElements * 0.5));
		if ((nNumElements & 1) == 0)
		{
			stepOffset += 0.5;
		}
		Array.Resize<double>(ref this.m_pPDFX, nNumElements);
		Array.Resize<double>(ref this.m_pPDFY, nNumElements);
		Array.Resize<double>(ref this.m_pPDFInvX, nNumElements);
		Array.Resize<double>(ref this.m_pPDFInvY, nNumElements);
		// radius is half the chord between neighbouring elements; inverseScale = 2/(N*radius^2) scales
		// positions into the least-squares inverse used to fit kx and ky.
		double radius = Math.Sin((3.1415926535897931 / nNumElements)) * nDiameter;
		double inverseScale = 2.0 / ((nNumElements * radius) * radius);
		int index = 0;
		if (0 < nNumElements)
		{
			do
			{
				double angle = (((index + stepOffset) * 6.2831853071795862) / nNumElements);
				this.m_pPDFX[index] = Math.Cos(angle) * radius;
				this.m_pPDFY[index] = Math.Sin(angle) * radius;
				index++;
			}
			while (index < nNumElements);
		}
		int element = 0;
		if (0 < nNumElements)
		{
			do
			{
				// For three or more evenly spaced points, Σx² = Σy² = N·r²/2. Multiplying by
				// 2/(N·r²) therefore gives x/Σx², and a dot product with the element phases then
				// gives the least-squares slope.
				this.m_pPDFInvX[element] = this.m_pPDFX[element] * inverseScale;
				this.m_pPDFInvY[element] = this.m_pPDFY[element] * inverseScale;
				element++;
			}
			while (element < nNumElements);
		}
	}

	/// <summary>
	/// Writes pPeakPhase and pTime for every element whose correlation peak has a neighbour on both
	/// sides. Elements without one keep whatever their output entries held before.
	/// </summary>
	private void EstimateFineTimeLINEAR(double[,] pXCWinReal, double[,] pXCWinImag, double[] pPeakPhase, double[] pTime, int nLags, int nElements)
	{
		//Estimates phase and time at centre of correlation window using fine time estimation algorithm
		//1) find peak in [((nLags / 2) - 4), ((nLags / 2) + 4)]
		//2) using adjacent peak, estimat phase by looking at differential phase
		// Calculated in this way becuase simply taking the real and imaginary part will not predict the value when the phase is near the PI region

		int nIndex;
		int nMaxIndex;
		double dValue;
		int nCentre;
		double dMagnitude1;
		double dMagnitude2;
		double dMagnitude3;
		double dPhase1;
		double dPhase2;
		double dPhaseDiff;
		double dPhase = 0;
		double dAlpha = 0;

		nIndex = 0;
		if (0 < nElements)
		{
			nCentre = nLags / 2;
			do
			{
				dValue = 0;
				nMaxIndex = 0;

				// Searches the eight lags from nCentre−4 to nCentre+3, so nLags must be at least 8
				// to keep the indices in range.
				for (int z = nCentre - 4; z < nCentre + 4; z++)
				{
					double dRe = pXCWinReal[nIndex, z];
					double dIm = pXCWinImag[nIndex, z];

					double dMagnitude = dIm * dIm + dRe * dRe;
					if (dMagnitude > dValue)
					{
						dValue = dMagnitude;
						nMaxIndex = z;
					}
				}

				// nMaxIndex stays 0 when every magnitude in the window is 0, and such elements are
				// skipped. A peak at the last lag is skipped as well, because it has no right
				// neighbour.
				if ((nMaxIndex != 0) && (nMaxIndex < (nLags - 1)))
				{
					dMagnitude1 = Math.Sqrt(pXCWinImag[nIndex, nMaxIndex - 1] * pXCWinImag[nIndex, nMaxIndex - 1] + pXCWinReal[nIndex, nMaxIndex - 1] * pXCWinReal[nIndex, nMaxIndex - 1]);
					dMagnitude2 = Math.Sqrt(pXCWinImag[nIndex, nMaxIndex] * pXCWinImag[nIndex, nMaxIndex] + pXCWinReal[nIndex, nMaxIndex] * pXCWinReal[nIndex, nMaxIndex]);
					dMagnitude3 = Math.Sqrt(pXCWinImag[nIndex, nMaxIndex + 1] * pXCWinImag[nIndex, nMaxIndex + 1] + pXCWinReal[nIndex, nMaxIndex + 1] * pXCWinReal[nIndex, nMaxIndex + 1]);

					// Peak interpolation from the three magnitudes. Left 4, peak 10, right 2 gives
					// dAlpha = nMax − 0.125. Left 2, peak 10, right 4 gives the mirror result,
					// nMax + 0.125.
					if (dMagnitude1 >= dMagnitude3)
						dAlpha = 1.0 - ((dMagnitude1 - dMagnitude3) / (2.0 * (dMagnitude2 - dMagnitude3))) + nMaxIndex - 1;
					else if (dMagnitude1 < dMagnitude3)
						dAlpha = 1.0 - ((dMagnitude3 - dMagnitude1) / (2.0 * (dMagnitude1 - dMagnitude2))) + nMaxIndex - 1;

					// Past the peak, the phase is interpolated toward the next lag; before it,
					// toward the previous lag. When dAlpha equals nMax both branches run, and each
					// gives the phase at the peak. Phase differences are wrapped into [−π, π] so
					// the interpolation does not jump across the ±π seam.
					if (dAlpha >= nMaxIndex)
					{
						dPhase1 = Math.Atan2(pXCWinImag[nIndex, nMaxIndex], pXCWinReal[nIndex, nMaxIndex]);
						dPhase2 = Math.Atan2(pXCWinImag[nIndex, nMaxIndex + 1], pXCWinReal[nIndex, nMaxIndex + 1]);

						dPhaseDiff = dPhase2 - dPhase1;

						if (dPhaseDiff > Math.PI)
							dPhaseDiff -= (2.0 * Math.PI);
						if (dPhaseDiff < -Math.PI)
							dPhaseDiff += (2.0 * Math.PI);

						dPhase = ((dAlpha - nMaxIndex) * dPhaseDiff) + dPhase1;

						if (dPhase> Math.PI)
							dPhase = dPhase - (2.0 * Math.PI);
						if (dPhase < -Math.PI)
							dPhase = dPhase + (2.0 * Math.PI);
					}

					if (dAlpha <= nMaxIndex)
					{
						dPhase1 = Math.Atan2(pXCWinImag[nIndex, nMaxIndex - 1], pXCWinReal[nIndex, nMaxIndex - 1]);
						dPhase2 = Math.Atan2(pXCWinImag[nIndex, nMaxIndex], pXCWinReal[nIndex, nMaxIndex]);

						dPhaseDiff = dPhase2 - dPhase1;

                        if (dPhaseDiff > Math.PI)
							dPhaseDiff -= (2.0 * Math.PI);
						if (dPhaseDiff < -Math.PI)
							dPhaseDiff += (2.0 * Math.PI);

						dPhase = ((dAlpha - nMaxIndex) * dPhaseDiff) + dPhase2;

                        if (dPhase > Math.PI)
							dPhase = dPhase - (2.0 * Math.PI);
						if (dPhase < -Math.PI)
							dPhase = dPhase + (2.0 * Math.PI);
					}

					pPeakPhase[nIndex] = dPhase;
					// Time is the centre lag minus the interpolated peak. Example: nLags=24 and
					// dAlpha=12.125 give −0.125.
					pTime[nIndex] = -(dAlpha - (nLags * 0.5));
				}
				nIndex++;
			}
			while (nIndex < nElements);
		}
	}

	/// <summary>
	/// Fits kx and ky by projecting pQ onto the inverse position tables and puts the residual sum
	/// of squares in Qbsum. It then overwrites the caller's pQ with the fitted values x·kx + y·ky.
	/// The position tables must already hold at least nElements entries from USBL_InitDistance.
	/// </summary>
	unsafe private void SingleBestFitAdjust(double[] pQ, double* pKx, double* pKy, double* Qbsum, int nElements)
	{
		//Qbsum has to be in double format for this particuar calculation

		*pKx = 0.0;
		*pKy = 0.0;
		*Qbsum = 0.0;

		int nIndex1;
		double dValue;

		double[] PPDFInvX;
		double[] PPDFInvY;

		double[] PPDFX;
		double[] PPDFY;

		double[] ppArr = null;

		Array.Resize<double>(ref ppArr, nElements);

		nIndex1 = 0;
		if (0 < nElements)
		{
            PPDFInvX = m_pPDFInvX;
            PPDFInvY = m_pPDFInvY;
           
			do
			{
				*pKx = PPDFInvX[nIndex1] * pQ[nIndex1] + *pKx;
				*pKy = PPDFInvY[nIndex1] *pQ[nIndex1] + *pKy;
				nIndex1 = nIndex1 + 1;
			}while (nIndex1< nElements);

		}

		int nIndex2 = 0;
		if (0 < nElements)
		{
            PPDFX = m_pPDFX;
			PPDFY = m_pPDFY;

			do
			{
				// Residual of each element from the fitted plane; if the phases lie exactly on a
				// plane, the residual is 0 and pQ comes back unchanged.
				dValue = pQ[nIndex2] - PPDFX[nIndex2] * (*pKx) - PPDFY[nIndex2]*(*pKy);

				ppArr[nIndex2] = dValue;

				*Qbsum = dValue * dValue + *Qbsum;

				nIndex2 = nIndex2 + 1;
			}
			while (nIndex2 <  nElements);
		}

		int Index_3 = 0;
		if (0 < nElements)
		{
            PPDFX = m_pPDFX;
			PPDFY = m_pPDFY;

			do
			{
				pQ[Index_3] = PPDFX[Index_3] * (*pKx) + PPDFY[Index_3] * (*pKy);
				Index_3 = Index_3 + 1;
			}
			while (Index_3 < nElements);
		}
	}

	/// <summary>
	/// Same kx, ky and residual-sum fit as SingleBestFitAdjust, but pQ is left unchanged. It
	/// depends on the tables from USBL_InitDistance in the same way.
	/// </summary>
	unsafe private void BestFit(double[] pQ, double* pKx, double* pKy, double* pQbsum, int nElements)
	{ 
		double[] ppInvY;
		double[] ppInvX;
		double[] ppY;
		double[] ppX;
		double qbsum;
		int loop2;
		int loop3;

		double[] pBlank = null;
		
		Array.Resize<double>(ref pBlank, nElements);

		*pKx = 0.0;
		*pKy = 0.0;
		*pQbsum = 0.0;

		//inverse x,y magnitude phase
		loop2 = 0;
		if (0 < nElements)
		{
			ppInvX = m_pPDFInvX;
			ppInvY = m_pPDFInvY;
		
			do
			{
				*pKx = ppInvX[loop2] * pQ[loop2] + *pKx;
				*pKy = ppInvY[loop2] * pQ[loop2] + *pKy;
				
				loop2++;
			}
			while (loop2 < nElements);
		}

		//estimate phase diff of each sensor from expected sensor responding to target in particlar direction
		loop3 = 0;
		if (0 < nElements)
		{
			ppX = m_pPDFX;
			ppY = m_pPDFY;
			do
			{
				qbsum = pQ[loop3] - ppX[loop3] * (*pKx) - ppY[loop3] * (*pKy);
				
				pBlank[loop3] =  qbsum;
				*pQbsum = qbsum * qbsum + *pQbsum;
				
				loop3++;
			}
			while (loop3 < nElements);
		}
	}

	/// <summary>
	/// Writes each value followed by a comma, then m_MatlabFileIndex, only while logging is on.
	/// Example: {1.5, 2} with index 0 gives "1.5,2,0". The writer must already have been opened by
	/// m_bLogToFileClick.
	/// </summary>
	private void LogToMatLabFile(double[] logdata)
	{ //write to file from a float or char

		if (m_bLogToFile.Checked)
		{
			string szLogLine = null;
            double szLogdatatemp;
			int xidx;
			for (xidx = 0 ; xidx < logdata.Length;)
			{
	            szLogdatatemp = logdata[xidx];
				szLogLine += szLogdatatemp.ToString();
				szLogLine += ",";
				xidx++;
			}

			xidx = m_MatlabFileIndex;
			szLogLine += xidx.ToString("f0");

			m_StreamWriterMatlab.WriteLine(szLogLine);
		}

	}
	/// <summary>
	/// Writes the text as one line to the phase log, but only while logging is on.
	/// </summary>
	private void LogToMatLabFile(string text)
	{ //write to file from a string

		if (m_bLogToFile.Checked)
		{

			m_StreamWriterMatlab.WriteLine(text);
		}
	}

	/// <summary>
	/// Atan2 takes jx first, so the angle is measured from the y axis and converted to degrees.
	/// Example: (1, 0) gives 90° and (0, 1) gives 0°.
	/// </summary>
	double ComputeAzimuth(double jx, double jy)
	{
		return (Math.Atan2(jx,jy) * 57.295779513082323);
	}

	/// <summary>
	/// Scales jx and jy by sofs into l and m, then returns asin(sqrt(1−l²−m²)) in degrees. If |l|
	/// exceeds 1, both are scaled so that |l| becomes 0.99; m is checked only when l is within
	/// range. Example: l=0.6, m=0 gives 53.13°. If l²+m² is still above 1, Math.Pow returns NaN.
	/// </summary>
	double ComputeElevation(double sofs, double freq, double jx, double jy)
	{
		double tl, tm;

		tl = sofs*jx;
		tm = sofs*jy;

		double tmax = 1.0;
		if (Math.Abs(tl) > 1)  
			tmax = 0.99/Math.Abs(tl);
		else if (Math.Abs(tm) > 1)  
			tmax = 0.99/Math.Abs(tm);
	
		tl = tmax * tl;
		tm = tmax * tm;
		
		double tw2 = Math.Pow((1 - tl*tl - tm*tm),0.5);

		return Math.Asin(tw2)  * 57.295779513082323; ;
	}

	/// <summary>
	/// Writes l and m as sofs times jx and jy, and n as sqrt(1−l²−m²). When l²+m² is above 1,
	/// Math.Pow returns NaN for n.
	/// </summary>
	unsafe void Computelmn(double sofs, double freq, double jx, double jy, double * l, double * m, double * n)
	{
		*l = sofs*jx;
		*m = sofs*jy;
		try
		{
			*n = Math.Pow((1 - *l**l-*m**m),0.5);	
		}
		catch (Exception)
		{

		}	
	}


	/// <summary>
	/// Multiplies row-major matrices A (rA×cA) and B (rB×cB) into AB (rA×cB). It returns false
	/// without writing anything when cA ≠ rB. Each sum walks along a row of A with step 1 and down
	/// a column of B with step cB. Example: 2×3 times 3×1 fills two values.
	/// </summary>
	unsafe private bool Multnxn(double * pA, int rA, int cA, double * pB, int rB, int cB, double * pAB)
	{
		bool res = false;
		if (cA == rB)
		{
			res = true;
			if (0 < rA)
			{
				double* pDouble3 = pA;
				double* pDouble4 = pAB;
				int rowsLeft = rA;
				do
				{
					if (0 < cB)
					{
						double* pDouble1 = pB;
						double* pDouble2 = pDouble4;
						int columnsLeft = cB;
						do
						{
							double sum = 0;
							if (0 < rB)
							{
								double* pDouble5 = pDouble3;
								double* pDouble6 = pDouble1;
								int termsLeft = rB;
								do
								{
									sum = ((*pDouble5) * (*pDouble6)) + sum;
									pDouble5 = pDouble5 + 1;
									pDouble6 = pDouble6 + cB;
									termsLeft--;
								}
								while (termsLeft > 0);
							}
							*pDouble2 = sum;
							pDouble1 = pDouble1 + 1;
							pDouble2 = pDouble2 + 1;
							columnsLeft--;
						}
						while (columnsLeft > 0);
					}
					pDouble4 = pDouble4 + cB;
					pDouble3 = pDouble3 + cA;
					rowsLeft--;
				}
				while (rowsLeft > 0);
			}
		}
		return res;
	}

	/// <summary>
	/// Writes the transpose of row-major A (rA×cA) into At (cA×rA). Each column of A, read with
	/// stride cA, becomes one row of At. Example: [1,2,3;4,5,6] becomes [1,4;2,5;3,6]. The two
	/// buffers must not overlap.
	/// </summary>
	unsafe private void Trpose(double* pA, int rA, int cA, double * pAt)
	{
		double *pwwl = pA;
		double* pDouble1;
		double* pDouble2;
		double* pRowAt = pAt;
		for (int i = cA; i > 0; i--)
		{
			if (0 < rA)
			{
				pDouble2 = pRowAt; 
				pDouble1 = pwwl;
				for (int j = rA; j > 0; j--)
				{
					*pDouble2 = *pDouble1;
					pDouble2 = pDouble2 + 1;
					pDouble1 = pDouble1 + cA;
				}
			}
			pRowAt = pRowAt + rA;
			pwwl = pwwl + 1;
		}
	}

	/// <summary>
	/// Creates and lays out the controls, and wires the log checkbox click, the unit combo's
	/// SelectedIndexChanged, the array type's TextChanged, Load and SizeChanged handlers. The
	/// numeric controls are wrapped in BeginInit/EndInit so their limits and values are applied
	/// together.
	/// </summary>
	private void InitializeComponent()
	{
		this.m_DebugList = new ListView();
		this.columnHeader1 = new ColumnHeader();
		this.columnHeader2 = new ColumnHeader();
		this.m_Lags = new NumericUpDown();
		this.label3 = new Label();
		this.m_bLogToFile = new CheckBox();
		this.m_UnitSelect = new ComboBox();
		this.m_PositionList = new ListView();
		this.columnHeader3 = new ColumnHeader();
		this.columnHeader5 = new ColumnHeader();
		this.columnHeader7 = new ColumnHeader();
		this.columnHeader4 = new ColumnHeader();
		this.m_QBSumLimit = new NumericUpDown();
		this.label4 = new Label();
		this.m_GraphTypeSelect = new ComboBox();
		this.m_bPosPCV2 = new CheckBox();
		this.label6 = new Label();
		this.bUseSINR = new CheckBox();
		this.m_SpeedOfSoundDisplay = new NumericUpDown();
		this.label5 = new Label();
		this.mCorruptElementA = new CheckBox();
		this.label8 = new Label();
		this.mCorruptElementB = new CheckBox();
		this.mCorruptElementC = new CheckBox();
		this.mCorruptElementD = new CheckBox();
		this.mCorruptElementE = new CheckBox();
		this.mCorruptElementF = new CheckBox();
		this.mCorruptElementG = new CheckBox();
		this.mInformCorruptElementG = new CheckBox();
		this.mInformCorruptElementF = new CheckBox();
		this.mInformCorruptElementE = new CheckBox();
		this.mInformCorruptElementD = new CheckBox();
		this.mInformCorruptElementC = new CheckBox();
		this.mInformCorruptElementB = new CheckBox();
		this.label10 = new Label();
		this.mInformCorruptElementA = new CheckBox();
		this.m_ProcessingType = new ComboBox();
		this.label7 = new Label();
		this.m_ArrayType = new ComboBox();
		this.m_bAlternateSXC = new CheckBox();
		this.m_BandCombo = new ComboBox();
		((ISupportInitialize)(this.m_Lags)).BeginInit();
		((ISupportInitialize)(this.m_QBSumLimit)).BeginInit();
		((ISupportInitialize)(this.m_SpeedOfSoundDisplay)).BeginInit();
		this.SuspendLayout();

		this.m_DebugList.Alignment = ListViewAlignment.Default;
		this.m_DebugList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
		this.m_DebugList.AutoArrange = false;
		this.m_DebugList.BackColor = SystemColors.Window;
		this.m_DebugList.Columns.AddRange(new ColumnHeader[] { this.columnHeader1, this.columnHeader2 });
		this.m_DebugList.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
		this.m_DebugList.FullRowSelect = true;
		this.m_DebugList.GridLines = true;
		this.m_DebugList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
		this.m_DebugList.HideSelection = false;
		this.m_DebugList.Location = new Point(324, 35);
		this.m_DebugList.Name = "m_DebugList";
		this.m_DebugList.ShowGroups = false;
		this.m_DebugList.Size = new Size(456, 268);
		this.m_DebugList.TabIndex = 46;
		this.m_DebugList.TileSize = new Size(10, 35);
		this.m_DebugList.UseCompatibleStateImageBehavior = false;
		this.m_DebugList.View = View.Details;

		this.columnHeader1.Text = "Description";
		this.columnHeader1.Width = 187;

		this.columnHeader2.Text = "Value";
		this.columnHeader2.Width = 243;

		this.m_Lags.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.m_Lags.Enabled = false;
		this.m_Lags.Increment = new decimal(new int[] { 2, 0, 0, 0 });
		this.m_Lags.Location = new Point(555, 7);
		this.m_Lags.Maximum = new decimal(new int[] { 512, 0, 0, 0 });
		this.m_Lags.Name = "m_Lags";
		this.m_Lags.Size = new Size(43, 20);
		this.m_Lags.TabIndex = 50;
		this.m_Lags.Value = new decimal(new int[] { 24, 0, 0, 0 });

		this.label3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.label3.AutoSize = true;
		this.label3.Location = new Point(519, 10);
		this.label3.Name = "label3";
		this.label3.Size = new Size(30, 13);
		this.label3.TabIndex = 51;
		this.label3.Text = "Lags";

		this.m_bLogToFile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.m_bLogToFile.AutoSize = true;
		this.m_bLogToFile.Location = new Point(441, 8);
		this.m_bLogToFile.Name = "m_bLogToFile";
		this.m_bLogToFile.Size = new Size(72, 17);
		this.m_bLogToFile.TabIndex = 52;
		this.m_bLogToFile.Text = "Log to file";
		this.m_bLogToFile.UseVisualStyleBackColor = true;
		this.m_bLogToFile.Click += new System.EventHandler(this.m_bLogToFileClick);

		this.m_UnitSelect.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.m_UnitSelect.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
		this.m_UnitSelect.FormattingEnabled = true;
		this.m_UnitSelect.Location = new Point(324, 1);
		this.m_UnitSelect.Name = "m_UnitSelect";
		this.m_UnitSelect.Size = new Size(108, 28);
		this.m_UnitSelect.TabIndex = 53;
		this.m_UnitSelect.Text = " ";
		this.m_UnitSelect.SelectedIndexChanged += new System.EventHandler(this.m_UnitSelectTextChanged);

		this.m_PositionList.Alignment = ListViewAlignment.Default;
		this.m_PositionList.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.m_PositionList.AutoArrange = false;
		this.m_PositionList.BackColor = SystemColors.Window;
		this.m_PositionList.Columns.AddRange(new ColumnHeader[] { this.columnHeader3, this.columnHeader5, this.columnHeader7, this.columnHeader4 });
		this.m_PositionList.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
		this.m_PositionList.FullRowSelect = true;
		this.m_PositionList.GridLines = true;
		this.m_PositionList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
		this.m_PositionList.HideSelection = false;
		this.m_PositionList.Location = new Point(324, 381);
		this.m_PositionList.Name = "m_PositionList";
		this.m_PositionList.Scrollable = false;
		this.m_PositionList.ShowGroups = false;
		this.m_PositionList.Size = new Size(456, 173);
		this.m_PositionList.TabIndex = 54;
		this.m_PositionList.TileSize = new Size(10, 35);
		this.m_PositionList.UseCompatibleStateImageBehavior = false;
		this.m_PositionList.View = View.Details;

		this.columnHeader3.Text = " ";
		this.columnHeader3.Width = 107;

		this.columnHeader5.Text = "HPT";
		this.columnHeader5.Width = 110;

		this.columnHeader7.Text = "HPT2";
		this.columnHeader7.Width = 125;

		this.columnHeader4.Text = "PC";
		this.columnHeader4.Width = 109;

		this.m_QBSumLimit.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.m_QBSumLimit.DecimalPlaces = 3;
		this.m_QBSumLimit.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
		this.m_QBSumLimit.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
		this.m_QBSumLimit.Location = new Point(462, 346);
		this.m_QBSumLimit.Maximum = new decimal(new int[] { 1, 0, 0, 0 });
		this.m_QBSumLimit.Name = "m_QBSumLimit";
		this.m_QBSumLimit.Size = new Size(48, 20);
		this.m_QBSumLimit.TabIndex = 55;
		this.m_QBSumLimit.Value = new decimal(new int[] { 5, 0, 0, 131072 });

		this.label4.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.label4.AutoSize = true;
		this.label4.BackColor = SystemColors.Control;
		this.label4.Location = new Point(400, 347);
		this.label4.Name = "label4";
		this.label4.Size = new Size(61, 13);
		this.label4.TabIndex = 56;
		this.label4.Text = "QBsum limit";

		this.m_GraphTypeSelect.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.m_GraphTypeSelect.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
		this.m_GraphTypeSelect.FormattingEnabled = true;
		this.m_GraphTypeSelect.Items.AddRange(new object[] { "TIME", "XC", "SNR", "DBV" });
		this.m_GraphTypeSelect.Location = new Point(324, 345);
		this.m_GraphTypeSelect.Name = "m_GraphTypeSelect";
		this.m_GraphTypeSelect.Size = new Size(70, 21);
		this.m_GraphTypeSelect.TabIndex = 59;
		this.m_GraphTypeSelect.Text = "TIME";

		this.m_bPosPCV2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.m_bPosPCV2.AutoSize = true;
		this.m_bPosPCV2.Checked = true;
		this.m_bPosPCV2.CheckState = CheckState.Checked;
		this.m_bPosPCV2.Location = new Point(765, 358);
		this.m_bPosPCV2.Name = "m_bPosPCV2";
		this.m_bPosPCV2.Size = new Size(15, 14);
		this.m_bPosPCV2.TabIndex = 61;
		this.m_bPosPCV2.UseVisualStyleBackColor = true;

		this.label6.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.label6.AutoSize = true;
		this.label6.Location = new Point(665, 358);
		this.label6.Name = "label6";
		this.label6.Size = new Size(94, 13);
		this.label6.TabIndex = 62;
		this.label6.Text = "Broadcast position";

		this.bUseSINR.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.bUseSINR.AutoSize = true;
		this.bUseSINR.Checked = true;
		this.bUseSINR.CheckState = CheckState.Checked;
		this.bUseSINR.Location = new Point(519, 347);
		this.bUseSINR.Name = "bUseSINR";
		this.bUseSINR.Size = new Size(114, 17);
		this.bUseSINR.TabIndex = 64;
		this.bUseSINR.Text = "Use SINR in Calcs";
		this.bUseSINR.UseVisualStyleBackColor = true;

		this.m_SpeedOfSoundDisplay.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.m_SpeedOfSoundDisplay.Location = new Point(720, 333);
		this.m_SpeedOfSoundDisplay.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
		this.m_SpeedOfSoundDisplay.Name = "m_SpeedOfSoundDisplay";
		this.m_SpeedOfSoundDisplay.Size = new Size(60, 20);
		this.m_SpeedOfSoundDisplay.TabIndex = 65;

		this.label5.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.label5.AutoSize = true;
		this.label5.Location = new Point(665, 335);
		this.label5.Name = "label5";
		this.label5.Size = new Size(39, 13);
		this.label5.TabIndex = 66;
		this.label5.Text = "S of S ";

		this.mCorruptElementA.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mCorruptElementA.AutoSize = true;
		this.mCorruptElementA.Location = new Point(478, 309);
		this.mCorruptElementA.Name = "mCorruptElementA";
		this.mCorruptElementA.Size = new Size(15, 14);
		this.mCorruptElementA.TabIndex = 67;
		this.mCorruptElementA.UseVisualStyleBackColor = true;

		this.label8.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.label8.AutoSize = true;
		this.label8.Location = new Point(321, 309);
		this.label8.Name = "label8";
		this.label8.Size = new Size(108, 13);
		this.label8.TabIndex = 68;
		this.label8.Text = "Corrupt Element Data";

		this.mCorruptElementB.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mCorruptElementB.AutoSize = true;
		this.mCorruptElementB.Location = new Point(498, 309);
		this.mCorruptElementB.Name = "mCorruptElementB";
		this.mCorruptElementB.Size = new Size(15, 14);
		this.mCorruptElementB.TabIndex = 69;
		this.mCorruptElementB.UseVisualStyleBackColor = true;

		this.mCorruptElementC.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mCorruptElementC.AutoSize = true;
		this.mCorruptElementC.Location = new Point(518, 309);
		this.mCorruptElementC.Name = "mCorruptElementC";
		this.mCorruptElementC.Size = new Size(15, 14);
		this.mCorruptElementC.TabIndex = 70;
		this.mCorruptElementC.UseVisualStyleBackColor = true;

		this.mCorruptElementD.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mCorruptElementD.AutoSize = true;
		this.mCorruptElementD.Location = new Point(538, 309);
		this.mCorruptElementD.Name = "mCorruptElementD";
		this.mCorruptElementD.Size = new Size(15, 14);
		this.mCorruptElementD.TabIndex = 71;
		this.mCorruptElementD.UseVisualStyleBackColor = true;

		this.mCorruptElementE.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mCorruptElementE.AutoSize = true;
		this.mCorruptElementE.Location = new Point(558, 309);
		this.mCorruptElementE.Name = "mCorruptElementE";
		this.mCorruptElementE.Size = new Size(15, 14);
		this.mCorruptElementE.TabIndex = 72;
		this.mCorruptElementE.UseVisualStyleBackColor = true;

		this.mCorruptElementF.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mCorruptElementF.AutoSize = true;
		this.mCorruptElementF.Location = new Point(578, 309);
		this.mCorruptElementF.Name = "mCorruptElementF";
		this.mCorruptElementF.Size = new Size(15, 14);
		this.mCorruptElementF.TabIndex = 73;
		this.mCorruptElementF.UseVisualStyleBackColor = true;

		this.mCorruptElementG.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mCorruptElementG.AutoSize = true;
		this.mCorruptElementG.Location = new Point(598, 309);
		this.mCorruptElementG.Name = "mCorruptElementG";
		this.mCorruptElementG.Size = new Size(15, 14);
		this.mCorruptElementG.TabIndex = 74;
		this.mCorruptElementG.UseVisualStyleBackColor = true;

		this.mInformCorruptElementG.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mInformCorruptElementG.AutoSize = true;
		this.mInformCorruptElementG.Location = new Point(598, 326);
		this.mInformCorruptElementG.Name = "mInformCorruptElementG";
		this.mInformCorruptElementG.Size = new Size(15, 14);
		this.mInformCorruptElementG.TabIndex = 84;
		this.mInformCorruptElementG.UseVisualStyleBackColor = true;

		this.mInformCorruptElementF.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mInformCorruptElementF.AutoSize = true;
		this.mInformCorruptElementF.Location = new Point(578, 326);
		this.mInformCorruptElementF.Name = "mInformCorruptElementF";
		this.mInformCorruptElementF.Size = new Size(15, 14);
		this.mInformCorruptElementF.TabIndex = 83;
		this.mInformCorruptElementF.UseVisualStyleBackColor = true;

		this.mInformCorruptElementE.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mInformCorruptElementE.AutoSize = true;
		this.mInformCorruptElementE.Location = new Point(558, 326);
		this.mInformCorruptElementE.Name = "mInformCorruptElementE";
		this.mInformCorruptElementE.Size = new Size(15, 14);
		this.mInformCorruptElementE.TabIndex = 82;
		this.mInformCorruptElementE.UseVisualStyleBackColor = true;

		this.mInformCorruptElementD.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mInformCorruptElementD.AutoSize = true;
		this.mInformCorruptElementD.Location = new Point(538, 326);
		this.mInformCorruptElementD.Name = "mInformCorruptElementD";
		this.mInformCorruptElementD.Size = new Size(15, 14);
		this.mInformCorruptElementD.TabIndex = 81;
		this.mInformCorruptElementD.UseVisualStyleBackColor = true;

		this.mInformCorruptElementC.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mInformCorruptElementC.AutoSize = true;
		this.mInformCorruptElementC.Location = new Point(518, 326);
		this.mInformCorruptElementC.Name = "mInformCorruptElementC";
		this.mInformCorruptElementC.Size = new Size(15, 14);
		this.mInformCorruptElementC.TabIndex = 80;
		this.mInformCorruptElementC.UseVisualStyleBackColor = true;

		this.mInformCorruptElementB.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mInformCorruptElementB.AutoSize = true;
		this.mInformCorruptElementB.Location = new Point(498, 326);
		this.mInformCorruptElementB.Name = "mInformCorruptElementB";
		this.mInformCorruptElementB.Size = new Size(15, 14);
		this.mInformCorruptElementB.TabIndex = 79;
		this.mInformCorruptElementB.UseVisualStyleBackColor = true;

		this.label10.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.label10.AutoSize = true;
		this.label10.Location = new Point(321, 326);
		this.label10.Name = "label10";
		this.label10.Size = new Size(151, 13);
		this.label10.TabIndex = 78;
		this.label10.Text = "Tell Processing Element Failed";

		this.mInformCorruptElementA.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.mInformCorruptElementA.AutoSize = true;
		this.mInformCorruptElementA.Location = new Point(478, 326);
		this.mInformCorruptElementA.Name = "mInformCorruptElementA";
		this.mInformCorruptElementA.Size = new Size(15, 14);
		this.mInformCorruptElementA.TabIndex = 77;
		this.mInformCorruptElementA.UseVisualStyleBackColor = true;

		this.m_ProcessingType.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.m_ProcessingType.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
		this.m_ProcessingType.FormattingEnabled = true;
		this.m_ProcessingType.Items.AddRange(new object[] { "USBLv2", "USBLv3" });
		this.m_ProcessingType.Location = new Point(702, 306);
		this.m_ProcessingType.Name = "m_ProcessingType";
		this.m_ProcessingType.Size = new Size(78, 21);
		this.m_ProcessingType.TabIndex = 85;
		this.m_ProcessingType.Text = "USBLv3";

		this.label7.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.label7.AutoSize = true;
		this.label7.Location = new Point(618, 309);
		this.label7.Name = "label7";
		this.label7.Size = new Size(86, 13);
		this.label7.TabIndex = 86;
		this.label7.Text = "Processing Type";
		this.label7.Click += new System.EventHandler(this.label7_Click);

		this.m_ArrayType.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.m_ArrayType.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
		this.m_ArrayType.FormattingEnabled = true;
		this.m_ArrayType.Items.AddRange(new object[] {
			"HPT5000",
			"HPT7000",
			"HPT7000s",
			"HPT13000",
			"HPT2000",
			"HPT3000",
			"miniUSBL",
			"miniUSBL_V2",
			"RovHomer",
			"miniIUSBL",
			"HFScout"});
		this.m_ArrayType.Location = new Point(702, 8);
		this.m_ArrayType.Name = "m_ArrayType";
		this.m_ArrayType.Size = new Size(78, 21);
		this.m_ArrayType.TabIndex = 87;
		this.m_ArrayType.Text = "HPT5000";
		this.m_ArrayType.TextChanged += new System.EventHandler(this.m_TypeChanged);

		this.m_bAlternateSXC.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.m_bAlternateSXC.AutoSize = true;
		this.m_bAlternateSXC.Location = new Point(204, 6);
		this.m_bAlternateSXC.Name = "m_bAlternateSXC";
		this.m_bAlternateSXC.Size = new Size(114, 17);
		this.m_bAlternateSXC.TabIndex = 90;
		this.m_bAlternateSXC.Text = "Use Alternate SXC";
		this.m_bAlternateSXC.UseVisualStyleBackColor = true;

		this.m_BandCombo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.m_BandCombo.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
		this.m_BandCombo.FormattingEnabled = true;
		this.m_BandCombo.Items.AddRange(new object[] { "AUTO", "LMF", "HF", "MF" });
		this.m_BandCombo.Location = new Point(618, 8);
		this.m_BandCombo.Name = "m_BandCombo";
		this.m_BandCombo.Size = new Size(66, 21);
		this.m_BandCombo.TabIndex = 91;
		this.m_BandCombo.Text = "AUTO";

		this.AutoScaleDimensions = new SizeF(6f, 13f);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.ClientSize = new Size(792, 566);
		this.Controls.Add(this.m_BandCombo);
		this.Controls.Add(this.m_bAlternateSXC);
		this.Controls.Add(this.m_ArrayType);
		this.Controls.Add(this.label7);
		this.Controls.Add(this.m_ProcessingType);
		this.Controls.Add(this.mInformCorruptElementG);
		this.Controls.Add(this.mInformCorruptElementF);
		this.Controls.Add(this.mInformCorruptElementE);
		this.Controls.Add(this.mInformCorruptElementD);
		this.Controls.Add(this.mInformCorruptElementC);
		this.Controls.Add(this.mInformCorruptElementB);
		this.Controls.Add(this.label10);
		this.Controls.Add(this.mInformCorruptElementA);
		this.Controls.Add(this.mCorruptElementG);
		this.Controls.Add(this.mCorruptElementF);
		this.Controls.Add(this.mCorruptElementE);
		this.Controls.Add(this.mCorruptElementD);
		this.Controls.Add(this.mCorruptElementC);
		this.Controls.Add(this.mCorruptElementB);
		this.Controls.Add(this.label8);
		this.Controls.Add(this.mCorruptElementA);
		this.Controls.Add(this.label5);
		this.Controls.Add(this.m_SpeedOfSoundDisplay);
		this.Controls.Add(this.bUseSINR);
		this.Controls.Add(this.label6);
		this.Controls.Add(this.m_bPosPCV2);
		this.Controls.Add(this.m_GraphTypeSelect);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.m_QBSumLimit);
		this.Controls.Add(this.m_PositionList);
		this.Controls.Add(this.m_UnitSelect);
		this.Controls.Add(this.m_bLogToFile);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.m_Lags);
		this.Controls.Add(this.m_DebugList);
		this.Name = "CUSBLSignalAnalyser";
		this.Text = "CUSBLSignalAnalyser";
		this.Load += new System.EventHandler(this.CUSBLSignalAnalyser_Load);
		this.SizeChanged += new System.EventHandler(this.m_EventResize);
		((ISupportInitialize)(this.m_Lags)).EndInit();
		((ISupportInitialize)(this.m_QBSumLimit)).EndInit();
		((ISupportInitialize)(this.m_SpeedOfSoundDisplay)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private void CUSBLSignalAnalyser_Load(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Turning logging on opens a signal CSV and a phase .dat file in the temp folder. Both names
	/// are built from the current time fields without zero padding, and an existing file is
	/// appended to rather than replaced. Turning it off closes both files.
	/// </summary>
	private void m_bLogToFileClick(object sender, EventArgs e)
	{
		if (m_bLogToFile.Checked)
		{
			DateTime now = DateTime.Now;
			System.Text.StringBuilder szFileName = new System.Text.StringBuilder();
			szFileName.Append(Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar));
			szFileName.AppendFormat(Path.DirectorySeparatorChar + "{0}{1}{2}{3}{4}{5}usblsignallog.csv", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
			string szSignalLog = szFileName.ToString();
			if (File.Exists(szSignalLog))
			{
				m_StreamWriter = File.AppendText(szSignalLog);
			}
			else
			{
				m_StreamWriter = File.CreateText(szSignalLog);
			}
			m_StreamWriter.WriteLine("File Recording started at {0} on the {1}", now.ToLongTimeString(), now.ToLongDateString());
			// The array diameter is logged at the moment logging starts; a later change of array
			// type is not written here.
			LogToFile("Array diameter = " + Convert.ToDouble(m_ArrayDiameter), now);
			m_bLogFirstTime = true;

			szFileName.Remove(0, szFileName.Length);
			szFileName.Append(Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar));
			szFileName.AppendFormat(Path.DirectorySeparatorChar + "{0}{1}{2}{3}{4}{5}usblphaselog.dat", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
			string szPhaseLog = szFileName.ToString();
			if (File.Exists(szPhaseLog))
			{
				m_StreamWriterMatlab = File.AppendText(szPhaseLog);
			}
			else
			{
				m_StreamWriterMatlab = File.CreateText(szPhaseLog);
			}
			m_MatlabFileIndex = 0;
		}
		else
		{
			CloseLogWriters();
		}
	}

	/// <summary>
	/// Closes whichever writers exist; it is used both when logging is unchecked and from Dispose.
	/// </summary>
	private void CloseLogWriters()
	{
		if (m_StreamWriter != null)
		{
			m_StreamWriter.Close();
		}
		if (m_StreamWriterMatlab != null)
		{
			m_StreamWriterMatlab.Close();
		}
	}

	/// <summary>
	/// Wired to SelectedIndexChanged. It recomputes for the selected unit only when bUpdate allows
	/// it, which keeps EventHandler's own combo changes from starting a recompute.
	/// </summary>
	private void m_UnitSelectTextChanged(object sender, EventArgs e)
	{
		if (bUpdate)
		{
			ComputeAndDisplay(true);
		}
	}

	private void m_EventResize(object sender, EventArgs e)
	{
		// Auto-scaling can resize the form inside InitializeComponent, before the graphs exist.
		if (m_DeltaTimeGraph == null)
			return;
		// Splits the form height into four graph slots. Example: height 600 gives 135-pixel graphs
		// at tops 10, 145, 280 and 415.
		int nHeight = this.Height / 4 - 15;
		m_MagSpatialXC.Height = nHeight;
		m_MagSpatialXC.Top = 10;
		int nTop = nHeight + 10;
		m_ElementPhaseGraph.Height = nHeight;
		m_ElementPhaseGraph.Top = nTop;
		nTop = nHeight + nTop;
		m_DeltaPhaseGraph.Height = nHeight;
		m_DeltaPhaseGraph.Top = nTop;
		m_DeltaTimeGraph.Height = nHeight;
		m_DeltaTimeGraph.Top = nHeight + nTop;
	}

	private void label7_Click(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Maps the array-type text to an array diameter. Any type not listed here, including the
	/// designer's default selection, gets 0.111, the same value the constructor sets.
	/// </summary>
	private void m_TypeChanged(object sender, EventArgs e)
	{
		if (m_ArrayType.Text == "HPT13000")
		{
			m_ArrayDiameter = 0.326;
		}
		else if (m_ArrayType.Text == "HPT7000s")
		{
			m_ArrayDiameter = 0.164;
		}
		else if (m_ArrayType.Text == "HPT7000")
		{
			m_ArrayDiameter = 0.184;
		}
		else if (m_ArrayType.Text == "HPT2000")
		{
			m_ArrayDiameter = 0.096;
		}
		else if (m_ArrayType.Text == "HPT3000")
		{
			m_ArrayDiameter = 0.096;
		}
		else if (m_ArrayType.Text == "miniIUSBL")
		{
			m_ArrayDiameter = 0.065;
		}
		else if (m_ArrayType.Text == "HFScout")
		{
			m_ArrayDiameter = 0.074;
		}
		else
		{
			m_ArrayDiameter = 0.111;
		}
	}

	/// <summary>
	/// One unit's data from a single telegram, built by EventHandler. The XC, DBV, SNR and DOP
	/// arrays are copies, while the SXC matrices are shared with the parser's output.
	/// </summary>
	class SUnitUSBLData
	{
		/// <summary>
		/// Number of SXC element rows reported by the parser.
		/// </summary>
		public int elements;
		public int nEvent;
		public double[,] pDataReal;
		public double[,] pDataImag;
		public double[,] pDataMag;

		public double[,] pDataAReal;
		public double[,] pDataAImag;
		public double[,] pDataAMag;

		public string szUnitName;
		public double[] nXc;
		public double nQB;
		public double nRTValue;
		public double nRange;
		public double nKX;
		public double nKY;
		public double nJX;
		public double nJY;
		public double nJZ;
		public double nQJ;
		public double nAJX;
		public double nAJY;
		public double nAJZ;
		public int sxcLags;
		public double nAQJ;
		
		public double nAKX;
		public double nAKY;
		public double nAQB;
		
		public double nARTValue;    
		/// <summary>
		/// True only when the QB sum is above zero and kx is non-zero.
		/// </summary>
		public bool bkxkyvalid;

		public double nAz;
		public double nEl;
		/// <summary>
		/// Set to −1 for each new record.
		/// </summary>
		public int nDetectionElement;
		public double[] nDBV;
		public double[] nSNR;
		public double[] nDOP;
		
		public ValueType TelegramTime;
		public bool bTone;
	}
}
