/*
 * Handles the user-interface events of a terminal form. It builds and sends RAW streaming
 * commands, runs a timer-driven script editor (start, pause, resume, stop, load, save), connects
 * to and disconnects from NSH, and converts log files offline: GGA lines become a CSV with UTM
 * fields plus a KML track, and SXC fields are stripped from a text log. Most handlers read control
 * state, pass it to shared members such as WriteToCurrentCommPort, SendManualCmd, ConnectToPort or
 * the comms factory interface, and then update control text. Script state is shared through
 * m_ScriptingLineIndex, m_sScripitingLoop and m_ScriptingTimer, whose Tick calls
 * RunScriptingState. Tool windows are kept in fields and recreated only when the field is null or
 * the window is hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Bootloader;
using Gios.Pdf;
using Ixmebex_6G_Terminal_System;

public partial class CUserTerminal : Form
{
	/// <summary>
	/// Mutable record of two integers, a line index and a count; both fields are zero when an
	/// instance is created.
	/// </summary>
	private class SScriptingLoop
	{
		public int nLineIndex;

		public int nCount;
	}

	private delegate void SerialRxHPTHandlerDelegate(CUserTerminal terminal, string data, bool bPort2);

	private delegate void SerialRxUpdateDelegate(CUserTerminal terminal, bool bPort2);

	/// <summary>
	/// Static, so a single flag is shared by every instance of the form; it starts false.
	/// </summary>
	private static bool m_bStopProgress = false;

	/// <summary>
	/// Parses an optional "E" with digits (EnableTimeMilliseconds), then a channel type, channel
	/// digits, "P" and a signed decimal range gate. For example "E500CMCR3P1.25" gives 500, CMCR, 3
	/// and 1.25, and "CB2P-0.5" gives no enable time, CB, 2 and -0.5. The longer CM variants are
	/// listed before the bare CM, so they are tried first. ExplicitCapture keeps only the named
	/// groups.
	/// </summary>
	private static Regex regexGDTIRAcousticData = new Regex("(E(?<EnableTimeMilliseconds>\\d+))?(?<ChannelType>CMCR|CMCI|CMII|CM|CB)(?<Channel>\\d+)P(?<RangeGateSeconds>[-+]?[0-9]*\\.?[0-9]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

	/// <summary>
	/// Matches "X…;Y…;Z…", for example "X1.5;Y-2.0;Z3.25". Each value is an optional sign, digits,
	/// one character of any kind and more digits. There is no IgnoreCase, so the X, Y and Z must be
	/// upper case.
	/// </summary>
	private static Regex regexSNAV = new Regex("X(?<XValue>[-+]?\\d*.\\d*);Y(?<YValue>[-+]?\\d*.\\d*);Z(?<ZValue>[-+]?\\d*.\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

	/// <summary>
	/// Start-logging is posted before anything else, so it is sent even when no binary display is
	/// found; in that case no command goes out. With a display, it is shown and reset, and it
	/// receives the element count, sample count, attach point and gain used to read the stream. The
	/// command is then built. For example, element 0, 4 elements, 512 samples, stream 1, a
	/// non-ADC/MIXER1 point with mix frequency 10000, and "Triggered Detect" give
	/// "RAW:SE0,NE4,N512,STM1,F10000,TR_DET".
	/// </summary>
	private void m_StreamStartClick(object sender, System.EventArgs e)
	{
		StringBuilder stringBuilder = new StringBuilder();
		CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_PORT_START_LOGGING, null);
		// A direct cast, so a display of another type throws InvalidCastException; a null result
		// skips the whole block.
		CBinarySocketCommsDisplay cBinarySocketCommsDisplay = (CBinarySocketCommsDisplay)GetCurrentCommsDisplay(GetBinaryPort());
		if (cBinarySocketCommsDisplay != null)
		{
			cBinarySocketCommsDisplay.Show();
			cBinarySocketCommsDisplay.NewLogFiles();
			cBinarySocketCommsDisplay.ResetStats();
			cBinarySocketCommsDisplay.m_NumberElements = Convert.ToInt32(m_StreamNumElements.Value);
			cBinarySocketCommsDisplay.m_AttachmentPoint = m_StreamAttachPoint.Text;
			// The gain is copied only when the settings view exists; otherwise m_Gain keeps
			// whatever value it held before.
			WelvoRia.CBeaconSettingsView mCBeaconSettingsView = m_CBeaconSettingsView;
			if (mCBeaconSettingsView != null)
			{
				cBinarySocketCommsDisplay.m_Gain = mCBeaconSettingsView.GetCurrentGain();
			}
			stringBuilder.Append("RAW");
			stringBuilder.AppendFormat(":SE{0}", m_StreamElement.Value);
			stringBuilder.AppendFormat(",NE{0}", m_StreamNumElements.Value);
			stringBuilder.AppendFormat(",N{0}", m_StreamSamples.Value);
			stringBuilder.AppendFormat(",STM{0}", m_StreamNumber.Value);
			cBinarySocketCommsDisplay.m_NumberSamples = Convert.ToInt32(Convert.ToInt32(m_StreamSamples.Value));
			// ADC maps to F0 and MIXER1 to F1; any other attach point sends the numeric mix
			// frequency instead.
			if (m_StreamAttachPoint.Text == "ADC")
			{
				stringBuilder.Append(",F0");
			}
			else if (m_StreamAttachPoint.Text == "MIXER1")
			{
				stringBuilder.Append(",F1");
			}
			else
			{
				stringBuilder.AppendFormat(",F{0}", m_StreamMixFreq.Value);
			}
			// Only these four trigger texts add a token; any other selection sends the command
			// with no trigger field.
			if (m_StreamTriggerMode.Text == "Triggered Threshold")
			{
				stringBuilder.AppendFormat(",TR");
			}
			else if (m_StreamTriggerMode.Text == "Triggered Threshold Repeat")
			{
				stringBuilder.AppendFormat(",TR_REP");
			}
			else if (m_StreamTriggerMode.Text == "Triggered Detect")
			{
				stringBuilder.AppendFormat(",TR_DET");
			}
			else if (m_StreamTriggerMode.Text == "Triggered Detect Repeat")
			{
				stringBuilder.AppendFormat(",TR_DET_REP");
			}
			WriteToCurrentCommPort(stringBuilder.ToString());
		}
	}

	/// <summary>
	/// The stop command is written before stop-logging is posted, which is the reverse of the start
	/// order, where logging is posted first.
	/// </summary>
	private void m_StreamStopClick(object sender, System.EventArgs e)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("RAW:STOP");
		WriteToCurrentCommPort(stringBuilder.ToString());
		CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_PORT_STOP_LOGGING, null);
	}

	/// <summary>
	/// Rounds the sample count down to a multiple of 256, with 256 as the minimum. For example 700
	/// becomes 512 (700 &amp; ~255) and 100 becomes 0 and then 256. The new value is already a
	/// multiple of 256, so the ValueChanged raised by setting it changes nothing further.
	/// </summary>
	private void m_StreamSamplesValChanged(object sender, System.EventArgs e)
	{
		int samples = Convert.ToInt32(m_StreamSamples.Value);
		if ((samples & 0xFF) != 0)
		{
			samples &= -256;
			if (samples == 0)
			{
				samples = 256;
			}
			m_StreamSamples.Value = Convert.ToDecimal(samples);
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing)
	{
		// DisposeManaged runs first. base.Dispose(true) sits in the finally, so the form's own
		// resources are still released if DisposeManaged throws, and the exception still
		// propagates. The finalizer path skips DisposeManaged entirely.
		if (disposing)
		{
			try
			{
				DisposeManaged();
			}
			finally
			{
				base.Dispose(disposing: true);
			}
			return;
		}
		base.Dispose(disposing: false);
	}

	private void m_ShowAcousticReplayToolClick(object sender, System.EventArgs e)
	{
		WelvoRia.CAcousticDataReplay mCAcousticDataReplay = m_CAcousticDataReplay;
		// An existing visible window is left as it is; a new one is created only when the field is
		// null or the window is hidden.
		if (mCAcousticDataReplay == null || !mCAcousticDataReplay.Visible)
		{
			m_CAcousticDataReplay = new WelvoRia.CAcousticDataReplay();
		}
	}

	private void m_ScriptingStartStopClick(object sender, System.EventArgs e)
	{
		// The button text doubles as the run state. A script must have more than one line to
		// start; with one line or none, the click does nothing.
		if (m_ScriptingRun.Text == "Start Script")
		{
			if (m_ScriptingText.Lines.Length > 1)
			{
				// Clears the loop array and both line indices so that each run starts from the
				// first line with no loops.
				Array.Resize(ref m_sScripitingLoop, 0);
				m_ScriptingTimer.Enabled = false;
				m_ScriptingLineIndex = 0;
				m_LastScriptingLineIndex = 0;
				m_ScriptingRun.Text = "Stop Script";
				m_ScriptingTimer.Interval = 100;
				m_ScriptingTimer.Enabled = true;
				// Read-only text and a disabled Load keep the lines fixed while the runner and the
				// pause handler index into them by m_ScriptingLineIndex.
				m_ScriptingText.ReadOnly = true;
				m_ScriptingLoad.Enabled = false;
				m_ScriptPause.Enabled = true;
			}
		}
		else
		{
			m_ScriptingTimer.Enabled = false;
			m_ScriptingRun.Text = "Start Script";
			m_ScriptingText.ReadOnly = false;
			m_ScriptingLoad.Enabled = true;
			m_ScriptPause.Enabled = false;
			// Stopping also drops the telegram logging subscription and closes any script log
			// file. The null assignment lets a later run tell that no file is open.
			CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallbackScriptingLogging, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
			m_ScriptingLogFile?.Close();
			m_ScriptingLogFile = null;
		}
	}

	private void m_ScriptingTimerTick(object sender, System.EventArgs e)
	{
		// Each tick advances the script by one RunScriptingState call; Start sets the interval to
		// 100 ms.
		RunScriptingState();
	}

	private void m_ScriptingSaveClick(object sender, System.EventArgs e)
	{
		// Any exception from the dialog or the write is swallowed, so a failed save shows no
		// message.
		try
		{
			SaveFileDialog saveFileDialog = null;
			saveFileDialog = new SaveFileDialog();
			saveFileDialog.CheckFileExists = false;
			saveFileDialog.Filter = "txt files (*.txt)|*.txt";
			if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				File.WriteAllText(saveFileDialog.FileName, m_ScriptingText.Text);
			}
		}
		catch (Exception)
		{
		}
	}

	private void m_ScriptingLoadClick(object sender, System.EventArgs e)
	{
		try
		{
			OpenFileDialog openFileDialog = null;
			openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "txt files (*.txt)|*.txt";
			if (openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				// A load replaces the whole editor text. Read errors are swallowed like save
				// errors.
				m_ScriptingText.Text = File.ReadAllText(openFileDialog.FileName);
			}
		}
		catch (Exception)
		{
		}
	}

	private void m_ChangeBaudClick(object sender, System.EventArgs e)
	{
	}

	private void m_NSHConnect(object sender, System.EventArgs e)
	{
		// Connects only when not already connected, using the NSH address from the terminal
		// settings; the connected indicator is not changed here.
		if (!m_CommsFactoryInterface.IsNSHConnected())
		{
			m_CommsFactoryInterface.ConnectToNSH(m_TerminalSettings.szNSHAddress);
		}
	}

	private void m_NSHDisConnect(object sender, System.EventArgs e)
	{
		// After a disconnect the indicator is set red and hidden, so it is not shown again until
		// something else makes it visible.
		if (m_CommsFactoryInterface.IsNSHConnected())
		{
			m_CommsFactoryInterface.DisConnectFromNSH();
			Color backColor = Color.Red;
			m_szNSHConnected.BackColor = backColor;
			m_szNSHConnected.Visible = false;
		}
	}

	private void m_AutoNSHConnect(object sender, System.EventArgs e)
	{
		// Unchecking auto-connect disconnects at once, without the IsNSHConnected check used by
		// m_NSHDisConnect; checking it does not connect here. The setting is stored in both cases.
		if (!AuotNSHConnectionToolStripMenuItem.Checked)
		{
			m_CommsFactoryInterface.DisConnectFromNSH();
			Color backColor = Color.Red;
			m_szNSHConnected.BackColor = backColor;
			m_szNSHConnected.Visible = false;
		}
		m_TerminalSettings.mb_AutoConnectNSH = AuotNSHConnectionToolStripMenuItem.Checked;
	}

	private void m_PTPenabledClick(object sender, System.EventArgs e)
	{
		// Passes the menu item's check state straight to EnablePTP.
		if (PTPEnabledNSHToolStripMenuItem.Checked)
		{
			m_CommsFactoryInterface.EnablePTP(enable: true);
		}
		else
		{
			m_CommsFactoryInterface.EnablePTP(enable: false);
		}
	}

	private void m_convertNMEAGGALogToklmClick(object sender, System.EventArgs e)
	{
		OpenFileDialog openFileDialog = new OpenFileDialog();
		StreamWriter streamWriter = null;
		CGPSDecoder cGPSDecoder = new CGPSDecoder();
		List<WelvoRia.KMLCoordinates> coordinates = new List<WelvoRia.KMLCoordinates>();
		// The file is read twice. The first pass feeds every line to the decoder and ignores the
		// results; the file is then opened again and read from the start.
		if (openFileDialog.ShowDialog(this) == DialogResult.OK)
		{
			StreamReader streamReader = File.OpenText(openFileDialog.FileName);
			if (!streamReader.EndOfStream)
			{
				string message;
				do
				{
					message = streamReader.ReadLine();
					cGPSDecoder.DecodeGGA(message);
				}
				while (!streamReader.EndOfStream);
			}
			int pointCount = 0;
			StreamReader streamReader2 = File.OpenText(openFileDialog.FileName);
			string fileName = openFileDialog.FileName;
			// Splits at the last folder separator into folder and name. For example,
			// "C:\logs\run.txt" gives the output "C:\logs\runUTMGPS Output.csv", which is appended to
			// if it already exists.
			int splitAt = fileName.LastIndexOf(Path.DirectorySeparatorChar);
			if (splitAt > 0)
			{
				string outputName = fileName.Remove(0, splitAt + 1);
				fileName = fileName.Remove(splitAt + 1, fileName.Length - splitAt - 1);
				splitAt = outputName.LastIndexOf(".");
				if (splitAt > 0)
				{
					outputName = outputName.Remove(splitAt, outputName.Length - splitAt);
					outputName = outputName + "UTMGPS Output" + ".csv";
				}
				outputName = fileName + "\\" + outputName;
				if (File.Exists(outputName))
				{
					streamWriter = File.AppendText(outputName);
				}
				else
				{
					streamWriter = File.CreateText(outputName);
				}
			}
			while (!streamReader2.EndOfStream)
			{
				string message;
				message = streamReader2.ReadLine();
				// Each line that DecodeGGA accepts adds a KML point in longitude, latitude,
				// altitude order. The original line is written with the UTM fields appended, for
				// example "…,UTMNorth<northing>,UTMEast<easting>". A failed write is swallowed,
				// but the point is still counted.
				if (cGPSDecoder.DecodeGGA(message))
				{
					coordinates.Add(new WelvoRia.KMLCoordinates(cGPSDecoder.m_fLong, cGPSDecoder.m_fLat, cGPSDecoder.m_fAlt));
					pointCount++;
					try
					{
						message = message + ",UTMNorth" + cGPSDecoder.m_UTMNorthing + ",UTMEast" + cGPSDecoder.m_UTMEasting;
						streamWriter.WriteLine(message);
					}
					catch (Exception)
					{
					}
				}
			}
			streamWriter.Close();
			// The KML goes next to the input with the extension replaced, for example
			// "C:\logs\run.txt" gives "C:\logs\run.kml", and the method returns after the message.
			// If the path has no separator past the start or the name has no dot, the constructor
			// without a path is used, and the message names c:\ as the folder.
			if (pointCount > 0)
			{
				string kmlPath = openFileDialog.FileName;
				int kmlSplitAt = kmlPath.LastIndexOf(Path.DirectorySeparatorChar);
				if (kmlSplitAt > 0)
				{
					string kmlName = kmlPath.Remove(0, kmlSplitAt + 1);
					kmlPath = kmlPath.Remove(kmlSplitAt + 1, kmlPath.Length - kmlSplitAt - 1);
					kmlSplitAt = kmlName.LastIndexOf(".");
					if (kmlSplitAt > 0)
					{
						kmlName = kmlName.Remove(kmlSplitAt, kmlName.Length - kmlSplitAt);
						kmlName = kmlName + ".kml";
						new WelvoRia.KMLLine(coordinates, "TrackOutput", "Track output", kmlPath, kmlName).Save();
						MessageBox.Show(kmlPath + kmlName, "File saved as", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
						return;
					}
				}
				new WelvoRia.KMLLine(coordinates, "TrackOutput", "Track output").Save();
				MessageBox.Show("c:\\", "File saved in", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
			}
			else
			{
				MessageBox.Show("No valid points positions found", "Error", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
			}
		}
	}

	private void m_ReplaceJxJyInCasiuswithAlternateClick(object sender, System.EventArgs e)
	{
		// The replacement work is delegated entirely to CDataManipulator.
		new CDataManipulator().ReplaceCasiusJxJyWithAlternate();
	}

	private void RemoveSXCClick(object sender, System.EventArgs e)
	{
		OpenFileDialog openFileDialog = new OpenFileDialog();
		new CGPSDecoder();
		if (openFileDialog.ShowDialog(this) == DialogResult.OK)
		{
			StreamReader streamReader = File.OpenText(openFileDialog.FileName);
			string fileName = openFileDialog.FileName;
			// The output name is cut at the first dot in the whole path, not the last. For example
			// "C:\logs\run.txt" becomes "C:\logs\runNoSXC.txt", but a dot in a folder name would
			// cut the path at that folder.
			int dotAt = fileName.IndexOf(".");
			fileName = fileName.Remove(dotAt);
			fileName += "NoSXC.txt";
			StreamWriter streamWriter = File.Exists(fileName) ? File.AppendText(fileName) : File.CreateText(fileName);
			while (!streamReader.EndOfStream)
			{
				string line;
				line = streamReader.ReadLine();
				// Repeatedly cuts text starting at an "SXC" match, up to the next comma, or up to
				// the next ']' when there is no comma. The loop ends when no
				// match is found past the start of the line or no delimiter follows it. A match at
				// index 0 is kept.
				while (true)
				{
					int sxcAt = line.IndexOf("SXC");
					if (sxcAt <= 0)
					{
						break;
					}
					int endAt = line.IndexOf(",", sxcAt);
					if (endAt < 0)
					{
						endAt = line.IndexOf("]", sxcAt);
						if (endAt < 0)
						{
							break;
						}
					}
					// Remove stops before the delimiter, so the delimiter is kept. For example
					// "A,SXC12,B" becomes "A,,B", and "[T1,SXC5]", which has no comma after the
					// match, becomes "[T1,]".
					line = line.Remove(sxcAt, endAt - sxcAt);
				}
				try
				{
					streamWriter.WriteLine(line);
				}
				catch (Exception)
				{
				}
			}
			streamWriter.Close();
			streamReader.Close();
		}
	}

	private void FixMarksmanLogFilesClick(object sender, System.EventArgs e)
	{
		OpenFileDialog openFileDialog = new OpenFileDialog();
		new CGPSDecoder();
		if (openFileDialog.ShowDialog(this) == DialogResult.OK)
		{
			// The fix and the new file are produced by CDataManipulator from the chosen path.
			new CDataManipulator().FixLogFileAndCreateNew(openFileDialog.FileName);
		}
	}

	private void m_ShowTelemToolClick(object sender, System.EventArgs e)
	{
		WelvoRia.CTelemDisplay mCTelemTool = m_CTelemTool;
		if (mCTelemTool == null || !mCTelemTool.Visible)
		{
			// Follows the same pattern as the other tools: the window is recreated only when the
			// field is null or the window is hidden.
			m_CTelemTool = new WelvoRia.CTelemDisplay();
		}
	}

	private void m_ShowGenericDisplayClick(object sender, System.EventArgs e)
	{
		// Creates a new view on every click and does not keep the reference.
		_ = new WelvoRia.CGenericDataView();
	}

	private void m_ShowAccuracyToolClick(object sender, System.EventArgs e)
	{
		int portIndex = 0;
		// The length check guards the do-while, so an empty array skips the loop. Each non-null
		// port has GetPortType(bDummy: true) called twice, and both results are discarded.
		if (0 < m_PortConnections.Length)
		{
			do
			{
				CPortConnection cPortConnection = m_PortConnections[portIndex];
				if (cPortConnection != null)
				{
					cPortConnection.GetPortType(bDummy: true);
					m_PortConnections[portIndex].GetPortType(bDummy: true);
				}
				portIndex++;
			}
			while (portIndex < m_PortConnections.Length);
		}

		WelvoRia.CAccuracyTool mAccuracyTool = m_AccuracyTool;
		if (mAccuracyTool == null || !mAccuracyTool.Visible)
		{
			// The accuracy tool is created with the terminal's storage directory, and only when it
			// is missing or hidden.
			m_AccuracyTool = new WelvoRia.CAccuracyTool(m_TerminalSettings.GetStorageDirectory());
		}
	}

	private void m_ClearTextViewClick(object sender, System.EventArgs e)
	{
		m_RichTextComms.Clear();
	}

	private void m_Cal_Click(object sender, System.EventArgs e)
	{
	}

	/// <summary>
	/// Each of the twelve buttons passes its own control and its 1-based number to
	/// TriggerCustomButton. The handlers take MouseEventArgs, so they are wired to a mouse event
	/// rather than Click.
	/// </summary>
	private void m_CustomButton1Click(object sender, MouseEventArgs e)
	{
		TriggerCustomButton(m_CustomButton1, 1);
	}

	private void m_CustomButton2Click(object sender, MouseEventArgs e)
	{
		TriggerCustomButton(m_CustomButton2, 2);
	}

	private void m_CustomButton3Click(object sender, MouseEventArgs e)
	{
		TriggerCustomButton(m_CustomButton3, 3);
	}

	private void m_CustomButton4Click(object sender, MouseEventArgs e)
	{
		TriggerCustomButton(m_CustomButton4, 4);
	}

	private void m_CustomButton5Click(object sender, MouseEventArgs e)
	{
		TriggerCustomButton(m_CustomButton5, 5);
	}

	private void m_CustomButton6Click(object sender, MouseEventArgs e)
	{
		TriggerCustomButton(m_CustomButton6, 6);
	}

	private void m_CustomButton7Click(object sender, MouseEventArgs e)
	{
		TriggerCustomButton(m_CustomButton7, 7);
	}

	private void m_CustomButton8Click(object sender, MouseEventArgs e)
	{
		TriggerCustomButton(m_CustomButton8, 8);
	}

	private void m_CustomButton9Click(object sender, MouseEventArgs e)
	{
		TriggerCustomButton(m_CustomButton9, 9);
	}

	private void m_CustomButton10Click(object sender, MouseEventArgs e)
	{
		TriggerCustomButton(m_CustomButton10, 10);
	}

	private void m_CustomButton11Click(object sender, MouseEventArgs e)
	{
		TriggerCustomButton(m_CustomButton11, 11);
	}

	private void m_CustomButton12Click(object sender, MouseEventArgs e)
	{
		TriggerCustomButton(m_CustomButton12, 12);
	}

	private void m_AddToCustomButtonClick(object sender, System.EventArgs e)
	{
		AddSelectCustomButton();
	}

	private void m_ScriptPauseClick(object sender, System.EventArgs e)
	{
		// Pausing highlights the current script line in red by selecting its character range, then
		// stops the timer. Reading Lines[m_ScriptingLineIndex] requires the index to be below the
		// line count.
		if (m_ScriptPause.Text == "Pause Script")
		{
			string scriptLine = m_ScriptingText.Lines[m_ScriptingLineIndex];
			int firstCharIndexFromLine = m_ScriptingText.GetFirstCharIndexFromLine(m_ScriptingLineIndex);
			m_ScriptingText.Select(firstCharIndexFromLine, scriptLine.Length);
			m_ScriptingText.SelectionBackColor = Color.Red;
			m_ScriptPause.Text = "Resume Script";
			m_ScriptingTimer.Enabled = false;
		}
		else
		{
			// Resuming selects all the text and paints it white, which clears the red highlight,
			// then restarts the timer at its current interval.
			m_ScriptingText.SelectAll();
			m_ScriptingText.SelectionBackColor = Color.White;
			m_ScriptPause.Text = "Pause Script";
			m_ScriptingTimer.Enabled = true;
		}
	}

	private void m_LodestarToolStripMenuItemEnterSaintsClick(object sender, System.EventArgs e)
	{
		// The Lodestar menu items each send one fixed command string, exactly as written, through
		// SendManualCmd.
		SendManualCmd("^OSON");
	}

	private void m_LodestarToolStripMenuItemExitSaintsClick(object sender, System.EventArgs e)
	{
		SendManualCmd("^[");
	}

	private void m_LodestarToolStripMenuItemSaveSystemSettingsClick(object sender, System.EventArgs e)
	{
		SendManualCmd("SYS SAVE FLASH");
	}

	private void m_LodestarToolStripMenuItemSaveFactorySettingsClick(object sender, System.EventArgs e)
	{
		SendManualCmd("SYS SAVE FACTORY");
	}

	private void m_LodestarToolStripMenuItemShutdownClick(object sender, System.EventArgs e)
	{
		SendManualCmd("SYS SHUTDOWN 1");
	}

	private void ShowDockingStationTab()
	{
	}

	private void m_SetUnitTimeClick(object sender, System.EventArgs e)
	{
		// Sends the time immediately, with the SET_TIME_PACKET flag false.
		SetUnitTime(bSET_TIME_PACKET: false);
	}

	private void m_EnableSetUnitTimeChanged(object sender, System.EventArgs e)
	{
		if (m_EnableSetUnitTime.Checked)
		{
			// Asks for an interval in seconds. A parsed integer is raised to at least 10 (3
			// becomes 10, 60 stays 60) and stored as both the interval and its reload value, and
			// the label becomes, for example, "Periodic 60s".
			WelvoRia.CGenericEntry cGenericEntry = new WelvoRia.CGenericEntry("Enter interval in seconds", this);
			int result = 0;
			if (int.TryParse(cGenericEntry.m_TextEntry.Text, out result))
			{
				result = Math.Max(10, result);
				m_SetTimeInterval = result;
				m_SetTimeIntervalReload = result;
				m_EnableSetUnitTime.Text = "Periodic " + result + "s";
			}
			else
			{
				// Text that does not parse as an integer unchecks the box and restores the plain
				// label.
				m_EnableSetUnitTime.Checked = false;
				m_EnableSetUnitTime.Text = "Periodic";
			}
		}
		else
		{
			// Unchecking zeroes both the interval and its reload value.
			m_SetTimeInterval = 0;
			m_SetTimeIntervalReload = 0;
			m_EnableSetUnitTime.Text = "Periodic";
		}
	}

	private void m_SonicsAddSpecialTxClick(object sender, System.EventArgs e)
	{
		// Adds a transmit event on the special channel.
		SonicsAddTxEvent(bSpecialChannel: true);
	}

	private void m_SonicsSpecialTypeChanged(object sender, System.EventArgs e)
	{
		// SST or OBC fills the list with "1" to "410" and selects "1". HPR fills it with the 64
		// codes "B11" to "B88", each digit from 1 to 8, and selects "B45". Any other type leaves
		// the list unchanged.
		if (!(m_SonicsSpecialType.Text == "SST") && !(m_SonicsSpecialType.Text == "OBC"))
		{
			if (m_SonicsSpecialType.Text == "HPR")
			{
				m_SonicsTypeExtendedList.Items.Clear();
				for (int i = 1; i <= 8; i++)
				{
					for (int j = 1; j <= 8; j++)
					{
						m_SonicsTypeExtendedList.Items.Add("B" + i + j);
					}
				}
				m_SonicsTypeExtendedList.Text = "B45";
			}
		}
		else
		{
			m_SonicsTypeExtendedList.Items.Clear();
			for (int k = 1; k <= 410; k++)
			{
				m_SonicsTypeExtendedList.Items.Add(k.ToString());
			}
			m_SonicsTypeExtendedList.Text = "1";
		}
	}

	private void m_StreamConnectClick(object sender, System.EventArgs e)
	{
		// Opens two socket connections to the default IP address: an ASCII link on port 4000 and
		// an acoustic capture link on port 4003. The baud field is filled in for both even though
		// both are sockets.
		CPortConnectionDetails cPortConnectionDetails = new CPortConnectionDetails();
		CPortConnectionDetails cPortConnectionDetails2 = new CPortConnectionDetails();
		cPortConnectionDetails.szBaudRate = "9600";
		cPortConnectionDetails.szCommPortDataType = "ASCII";
		cPortConnectionDetails.szCommPortIPAddress = m_TerminalSettings.szDefaultIPAddress;
		cPortConnectionDetails.szCommPortIPPort = "4000";
		cPortConnectionDetails.szCommPortSUBType = "GENERIC";
		cPortConnectionDetails.szCommPortType = "SOCKET";
		cPortConnectionDetails2.szBaudRate = "9600";
		cPortConnectionDetails2.szCommPortDataType = "ACOUSTIC CAPTURE";
		cPortConnectionDetails2.szCommPortIPAddress = m_TerminalSettings.szDefaultIPAddress;
		cPortConnectionDetails2.szCommPortIPPort = "4003";
		cPortConnectionDetails2.szCommPortSUBType = "GENERIC";
		cPortConnectionDetails2.szCommPortType = "SOCKET";
		ConnectToPort(cPortConnectionDetails, bAutoSettingsRequest: false);
		ConnectToPort(cPortConnectionDetails2, bAutoSettingsRequest: false);
		// The first connection row is selected only when more than one row exists.
		if (m_ConnectionView.Items.Count > 1)
		{
			m_ConnectionView.Items[0].Selected = true;
		}
	}

	private void m_ScriptingDescriptionListChanged(object sender, System.EventArgs e)
	{
		// Maps the selected keyword to its help text, and any entry not listed gets an empty
		// description. "Variable Names" and "Variable Value" share the same text.
		object item = m_ScriptingDescriptionList.Items[m_ScriptingDescriptionList.SelectedIndex];
		if (item.ToString() == "DELAYx.xx")
		{
			m_ScriptTextDescription.Text = "Performs Delay (where x.xx is in seconds, can be integer or double)";
		}
		else if (item.ToString() == "DELAYUNTILMINUTEx")
		{
			m_ScriptTextDescription.Text = "Delays until this minute, i.e. set to 10 means it will wait until the 10th minute and repeat, i.e. 13:03 13:13 13:23 13:33";
		}
		else if (item.ToString() == "BREAK")
		{
			m_ScriptTextDescription.Text = "sends break to current serial port ";
		}
		else if (item.ToString() == "WAITFORREPLYx.xx")
		{
			m_ScriptTextDescription.Text = "Waits for reply from current serial port, x.xx is a time out if no reply received";
		}
		else if (item.ToString() == "WAITFORANYREPLYx.xx")
		{
			m_ScriptTextDescription.Text = "Waits for reply from ANY serial port, x.xx is a time out if no reply received";
		}
		else if (item.ToString() == "LOOPxx")
		{
			m_ScriptTextDescription.Text = "Start of loop, with count to perform";
		}
		else if (item.ToString() == "LOOPEND")
		{
			m_ScriptTextDescription.Text = "end of loop, loops can be nested";
		}
		else if (item.ToString() == "ENDLOOP")
		{
			m_ScriptTextDescription.Text = "alternative end of loop key word, loops can be nested";
		}
		else if (item.ToString() == "%PORTx")
		{
			m_ScriptTextDescription.Text = "change current port number to one provided. port numbers in order of connection adn are 1 based. ";
		}
		else if (item.ToString() == "%STOP")
		{
			m_ScriptTextDescription.Text = "stop the script";
		}
		else if (item.ToString() == "%VOLTAGEx")
		{
			m_ScriptTextDescription.Text = "Change port voltage if a NSH connected port ";
		}
		else if (item.ToString() == "%SEC")
		{
			m_ScriptTextDescription.Text = "Replace text with Seconds prior to sending out of port";
		}
		else if (item.ToString() == "%MIN")
		{
			m_ScriptTextDescription.Text = "Replace text with minutes prior to sending out of port";
		}
		else if (item.ToString() == "%HOUR")
		{
			m_ScriptTextDescription.Text = "Replace text with hours prior to sending out of port";
		}
		else if (item.ToString() == "%DAY")
		{
			m_ScriptTextDescription.Text = "Replace text with days prior to sending out of port";
		}
		else if (item.ToString() == "%MONTH")
		{
			m_ScriptTextDescription.Text = "Replace text with months prior to sending out of port";
		}
		else if (item.ToString() == "%YEAR")
		{
			m_ScriptTextDescription.Text = "Replace text with years prior to sending out of port";
		}
		else if (item.ToString() == "%BAUDxx")
		{
			m_ScriptTextDescription.Text = "Change the baud rate on the current port";
		}
		else if (item.ToString() == "//")
		{
			m_ScriptTextDescription.Text = "Comments, these are ignored";
		}
		else if (item.ToString() == "%SETTCVRTIME")
		{
			m_ScriptTextDescription.Text = "Sets the TCVR time, in seconds on next second boundary. ";
		}
		else if (item.ToString() == "%SETTCVRTIMETRIG")
		{
			m_ScriptTextDescription.Text = "Sets the TCVR time, in seconds just before second boundary. ";
		}
		else if (item.ToString() == "%RTSTRIG")
		{
			m_ScriptTextDescription.Text = "Sets the RTS line for 50ms";
		}
		else if (item.ToString() == "%RTSTRIGSET")
		{
			m_ScriptTextDescription.Text = "Sets the RTS Line";
		}
		else if (item.ToString() == "%RTSTRIGCLR")
		{
			m_ScriptTextDescription.Text = "Clears the RTS Line";
		}
		else if (item.ToString() == "%TESTDATAx")
		{
			m_ScriptTextDescription.Text = "sends x bytes of test data out of port.";
		}
		else if (item.ToString() == "%TESTDATAASCIIx")
		{
			m_ScriptTextDescription.Text = "sends x bytes of ASCII test data (lower case)";
		}
		else if (item.ToString() == "%SENDBINARYDATA")
		{
			m_ScriptTextDescription.Text = "sends bespoke binary data.";
		}
		else if (item.ToString() == "%XMODEMSEND file")
		{
			m_ScriptTextDescription.Text = "sends file via xModem (replace file with actual filen name to include path, i.e. c:\\temp\\ted.txt) ";
		}
		else if (item.ToString() == "%COMMSLOGSTART")
		{
			m_ScriptTextDescription.Text = "re-start comms log logging";
		}
		else if (item.ToString() == "%COMMSLOGSTOP")
		{
			m_ScriptTextDescription.Text = "stop comms log logging";
		}
		else if (item.ToString() == "%LOGSTART")
		{
			m_ScriptTextDescription.Text = "Starts logging logging all communications in a new log file";
		}
		else if (item.ToString() == "%LOGLINE")
		{
			m_ScriptTextDescription.Text = "Starts logging of a line , ensures all logged data is logged on same line (for esay parsing)";
		}
		else if (item.ToString() == "%LOGLINEEND")
		{
			m_ScriptTextDescription.Text = "End logging of a line. ";
		}
		else if (item.ToString() == "%LOGSTOP")
		{
			m_ScriptTextDescription.Text = "Stops logging all communications. ";
		}
		else if (item.ToString() == "%CONNECTTCPx")
		{
			m_ScriptTextDescription.Text = "Connects on a TCP port where x = 192.168.179.200:4000 or similar";
		}
		else if (item.ToString() == "%CONNECTCOMx")
		{
			m_ScriptTextDescription.Text = "Connects on a serial port where x = 1, 2, 3 or similar";
		}
		else if (item.ToString() == "%DISCONNECT")
		{
			m_ScriptTextDescription.Text = "Disconnect the currently selected port. ";
		}
		else if (item.ToString() == "%NANO_DOCK_STATUS")
		{
			m_ScriptTextDescription.Text = "Get nano docking status and publish to current comms port.  ";
		}
		else if (item.ToString() == "Variable Names")
		{
			m_ScriptTextDescription.Text = "Any test with this variable name is replaced with the variable value prior to sending out of the port";
		}
		else if (item.ToString() == "Variable Value")
		{
			m_ScriptTextDescription.Text = "Any test with this variable name is replaced with the variable value prior to sending out of the port";
		}
		else
		{
			m_ScriptTextDescription.Text = "";
		}
	}

	private void m_ScriptingDescriptionListDoubleClick(object sender, System.EventArgs e)
	{
		// Each double-click appends the selected keyword and a CRLF, so every insertion ends a
		// line. Setting Text twice rewrites the whole editor text each time.
		object item = m_ScriptingDescriptionList.Items[m_ScriptingDescriptionList.SelectedIndex];
		m_ScriptingText.Text += item.ToString();
		m_ScriptingText.Text += "\r\n";
	}
}

