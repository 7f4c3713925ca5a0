/*
 * Runs a script of test lines against up to six port connections and shows a pass or fail result
 * for each line. Each checked line is parsed into text to send and text to expect per port. The
 * text is posted through the event mediator, and received telegrams are checked against forbidden,
 * required and conditional text. RunScript is the step engine: it grades the current step, moves
 * to the next row, parses it and arms a one-shot timer. A step ends either when EventHandler sees
 * every expected reply or when the timer fires, and both paths pass through the m_nAdvancePending
 * gate so each step is graded once. The six CGenericPortParsingParamaters objects carry per-port
 * state shared by parsing, sending, receiving and grading.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows.Forms;

namespace WelvoRia
{
	public partial class CGenericTest : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set when RunScript arms a step; RunScript starts the timer at its end only if this is
		/// still true, and both advance handlers clear it before calling RunScript.
		/// </summary>
		bool m_bReEnableTimer = false;
		/// <summary>
		/// Gate for advancing a step: 0 means open. EventHandler and m_TimerTick each claim it by
		/// swapping in 1, and RunScript swaps it back to 0 once the next row is loaded.
		/// </summary>
		int m_nAdvancePending = 0;
		/// <summary>
		/// Set when the current row is unchecked, so the next RunScript call moves past that row
		/// without grading it.
		/// </summary>
		bool m_bSkipState = false;
		bool bTed = false;
		
		/// <summary>
		/// Matches a token such as "RETRY3", which yields 3.
		/// </summary>
		static Regex regexRetryCnt = new Regex(@"RETRY(?<RetryCount>\d+)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
		/// <summary>
		/// Matches a token such as "REPEAT2"; RunScript then reruns the same line twice more before
		/// moving on.
		/// </summary>
		static Regex regexRepeatCnt = new Regex(@"REPEAT(?<RepeatCount>\d+)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
		/// <summary>
		/// Every part after WAIT is optional, so any text containing WAIT matches, including
		/// WAITATLEAST with an empty group. For TEST lines the value goes through int.TryParse, so
		/// "WAIT2.5" gives 0. DELAY lines parse it as a double.
		/// </summary>
		static Regex regexWait = new Regex(@"WAIT(?<WaitCount>[-+]?[0-9]*\.?[0-9]*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
		/// <summary>
		/// Checked before regexWait wherever both could apply, because regexWait would also match
		/// this token.
		/// </summary>
		static Regex regexWaitAtLeast = new Regex(@"WAITATLEAST(?<WaitCount>[-+]?[0-9]*\.?[0-9]*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
		/// <summary>
		/// m_bInDelayState is true while a DELAY row is timing out, and EventHandler ignores
		/// telegrams during that time. m_bLogFileOpen records whether m_StreamWriter holds an open
		/// log.
		/// </summary>
		private bool m_bInDelayState, m_bLogFileOpen;
		private StreamWriter m_StreamWriter;
		private string m_LogDirectory;

		/// <summary>
		/// One delegate instance is kept so that SubscribeToEvent and UnSubscribeToEvent always
		/// refer to the same handler.
		/// </summary>
		private MediatedEventHandler delegatedCallback;

			#region Scripting Variables
		/// <summary>
		/// Result counters indexed by m_CurrentTestNoDelays, not by row number.
		/// </summary>
		CGenericTestResult[] m_cTestResults;
		string m_CurrentTestDescription;
		CPortConnection[] m_PortConnections;
		/// <summary>
		/// One entry per port slot 1 to 6, at index slot minus 1, each bound to its combo box.
		/// </summary>
		CGenericPortParsingParamaters[] m_GenericPortParsingParamaters;
		bool m_bMultipleFiles;
		int m_NumberPorts;
		string[] m_ScriptLines;
		bool m_bRunning;
		/// <summary>
		/// m_NumberOfTests is the row count of m_ScriptList, and m_CurrentTest indexes those rows.
		/// </summary>
		int m_NumberOfTests, m_TotalSeperateTests, m_CurrentTest;
		int m_CurrentTestNoDelays; //Used to allow me to continue to show all the scripts tests but only log actual tests performed (not delays etc)
		/// <summary>
		/// Set from the RETRY and REPEAT tokens of the current line; RunScript counts m_Repeats
		/// down to rerun the line.
		/// </summary>
		int m_Retries, m_Repeats;
		private Button m_btnPause;
		/// <summary>
		/// Set by ReadCurrentTestLine for a DELAY row and cleared by RunScript before each new row
		/// is loaded.
		/// </summary>
		bool m_bDelayState;
		/// <summary>
		/// Delay length in seconds; RunScript multiplies it by 1000 to get the timer interval.
		/// </summary>
		double m_DelayDouble;
		/// <summary>
		/// Cleared by the first failed step of a pass and set again only by RunScript(true).
		/// </summary>
		bool m_bTotalPass;
		string m_szCurrentFileName;
		System.Timers.Timer m_Timer;
		#endregion Scripting Variables

		private System.Windows.Forms.TextBox m_CurrentTestDialog;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.CheckBox m_LogResults;
		private System.Windows.Forms.TextBox m_LastError;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox m_Port3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ComboBox m_Port4;
		private System.Windows.Forms.Button m_DeselectAll;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.ComboBox m_Port6;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox m_Port5;
		private System.Windows.Forms.ListView m_FileListView;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox m_TotalPassFailText;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button m_RunScript;
		private System.Windows.Forms.CheckBox m_RepeatScript;
		private System.Windows.Forms.ProgressBar m_Progress;
		private System.Windows.Forms.ComboBox m_Port1;
		private System.Windows.Forms.ComboBox m_Port2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button m_LoadScript;
		private System.Windows.Forms.ListView m_ScriptList;
		private System.Windows.Forms.ColumnHeader m_ColumnText;
		private System.Windows.Forms.ColumnHeader m_ColumnFileListNo;
		private System.Windows.Forms.ColumnHeader m_ColumnFileLisText;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ColumnHeader m_ColumnResult;
		private System.Windows.Forms.ColumnHeader m_ColumnTestNo;

		/// <summary>
		/// Lists every non-null connection in all six combos and presets slot N to connection N-1
		/// when that connection exists. It then creates the per-port parse state, the timer and the
		/// mediator callback. If anything throws before bDispose is cleared, the finally block
		/// disposes the form.
		/// </summary>
		public CGenericTest(CPortConnection[] portConnections, string logDirectory)
		{
			// The InitializeComponent() call is required for Windows Forms designer support.

			m_LogDirectory = logDirectory;
			bool bDispose = true;
			try
			{
				m_PortConnections = portConnections;

				InitializeComponent();

				m_NumberPorts = 0;
				int i;
				string text;
				string szRxPort1Text = null, szRxPort2Text = null, szRxPort3Text = null, szRxPort4Text = null, szRxPort5Text = null, szRxPort6Text = null;
				
				// Connections that are null are left out of the combos and are not counted in
				// m_NumberPorts.
				for (i = 0; i < m_PortConnections.Length; i++)
				{
					CPortConnection port;

					port = m_PortConnections[i];
					if (port != null)
					{
						text = "Connected on " + m_PortConnections[i].GetPortName() + " at " + port.GetPortBaudRate();
						m_Port1.Items.Add(text);
						m_Port2.Items.Add(text);
						m_Port3.Items.Add(text);
						m_Port4.Items.Add(text);
						m_Port5.Items.Add(text);
						m_Port6.Items.Add(text);

						switch(i)
						{
							case 0: szRxPort1Text = text; break;
							case 1: szRxPort2Text = text; break;
							case 2: szRxPort3Text = text; break;
							case 3: szRxPort4Text = text; break;
							case 4: szRxPort5Text = text; break;
							case 5: szRxPort6Text = text; break;
						}

						m_NumberPorts++;
					}
				}

				// A slot whose connection is missing keeps a null text, so its combo starts empty.
				m_Port1.Text = szRxPort1Text;
				m_Port2.Text = szRxPort2Text;
				m_Port3.Text = szRxPort3Text;
				m_Port4.Text = szRxPort4Text;
				m_Port5.Text = szRxPort5Text;
				m_Port6.Text = szRxPort6Text;

				m_CurrentTest = 0;
				m_NumberOfTests = 0;
				m_TotalSeperateTests = 0;
				m_bInDelayState = false;
				m_bLogFileOpen = false;

				// Each parse-params object keeps its combo so that sending and receiving can find
				// the connection selected for that slot.
				m_GenericPortParsingParamaters = new CGenericPortParsingParamaters[6];
				m_GenericPortParsingParamaters[0] = new CGenericPortParsingParamaters(m_Port1);
				m_GenericPortParsingParamaters[1] = new CGenericPortParsingParamaters(m_Port2);
				m_GenericPortParsingParamaters[2] = new CGenericPortParsingParamaters(m_Port3);
				m_GenericPortParsingParamaters[3] = new CGenericPortParsingParamaters(m_Port4);
				m_GenericPortParsingParamaters[4] = new CGenericPortParsingParamaters(m_Port5);
				m_GenericPortParsingParamaters[5] = new CGenericPortParsingParamaters(m_Port6);
				
				m_Timer = new System.Timers.Timer();
				// Elapsed runs on a thread-pool thread; m_TimerTick reaches the UI through
				// RunScript's BeginInvoke.
				this.m_Timer.Elapsed += new System.Timers.ElapsedEventHandler(this.m_TimerTick);

				this.m_Timer.AutoReset = true;

				delegatedCallback = new MediatedEventHandler(this.EventHandler);
				
				m_bRunning = false;
				bTed = false;
				m_bSkipState = false;
				m_bMultipleFiles = false;

				// Reaching this line means construction succeeded, so the finally block does not
				// dispose the form.
				bDispose = false;
			}
			finally
			{
				if (bDispose)	base.Dispose(bDispose);
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (m_StreamWriter != null) m_StreamWriter.Close();
				
					if (components != null) components.Dispose();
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
		/// With true, clears the per-test counters and the port parse state, locks the load, log
		/// and repeat controls and stops the timer. With false, it restores the controls, closes
		/// the log and stops listening for telegrams. It does not start a run; m_RunScriptClick
		/// calls RunScript(true) afterwards. m_cTestResults must already be filled before it is
		/// called with true.
		/// </summary>
		private void SetScriptRunning(bool btrue)
		{		
			if (btrue)
			{
				for (int i = 0; i < m_cTestResults.Length; i++)
				{
					m_cTestResults[i].bTotalPassed = false;
					m_cTestResults[i].nTimesFailed = 0;
					m_cTestResults[i].nTimesPassed = 0;
				}

				foreach ( CGenericPortParsingParamaters parseParams in m_GenericPortParsingParamaters)
					parseParams.Clear();

				m_Retries = 0;
				m_Repeats = 0;
				bTed = false;
				m_RunScript.Text = "Stop Script";
				m_btnPause.Enabled = true;
				m_btnPause.Text = "Pause Script";
				m_LoadScript.Enabled = false;
				m_LogResults.Enabled = false;
				m_RepeatScript.Enabled = false;
				// The timer is made one-shot, so each step arms it explicitly through RunScript's
				// Start call.
				m_Timer.Enabled = false;
				m_Timer.AutoReset = false;
				m_bInDelayState = false;
				m_DeselectAll.Enabled = false;
				m_bRunning = true;
			}
			else
			{
				m_LoadScript.Enabled = true;
				m_LogResults.Enabled = true;
				m_RepeatScript.Enabled = true;
				m_RunScript.Text = "Run Script";
				m_btnPause.Enabled = false;
				m_btnPause.Text = "Pause Script";
				m_bRunning = false;
				m_Timer.Enabled = false;
				m_bInDelayState = false;
				m_DeselectAll.Enabled = true;

				// Closing here means the next LogResult opens a new file with a fresh timestamp in
				// its name.
				if (m_bLogFileOpen)
				{
					m_StreamWriter.Close();
					m_bLogFileOpen = false;
				}
				// Without this, replies arriving after a stop would still reach EventHandler.
				CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
			}
		}
		
		/// <summary>
		/// Appends one CSV line for the current graded step when Log Results is checked. The file
		/// is opened on the first write. Its name is the log directory, the current script name and
		/// the year, month, day, hour, minute and second joined without separators or padding,
		/// followed by "Results.txt".
		/// </summary>
		private void LogResult()
		{
			if(m_LogResults.Checked)
			{
				DateTime dt = DateTime.Now;
				if (!m_bLogFileOpen)
				{
					StringBuilder pathBuilder = new StringBuilder();
					pathBuilder.Append(m_LogDirectory);
					pathBuilder.AppendFormat(Path.DirectorySeparatorChar + "{0}{1}{2}{3}{4}{5}{6}Results.txt", m_szCurrentFileName, dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
					string logPath = pathBuilder.ToString();

					// An existing file of the same name is appended to rather than overwritten.
					if(File.Exists(logPath))
					{
						// Append to the existing file
						m_StreamWriter = File.AppendText(logPath);
					}
					else
					{
						// Create a file to write to
						m_StreamWriter = File.CreateText(logPath);
					}
					
					m_bLogFileOpen = true;
				}

				string szTime = dt.ToLongTimeString();
				StringBuilder millisecondsBuilder = new StringBuilder();
				millisecondsBuilder.Append(szTime);
				// Milliseconds are added without zero padding.
				millisecondsBuilder.AppendFormat(".{0}", dt.Millisecond);
				
				string szPassFail;
				// Reads the entry at m_CurrentTestNoDelays, so RunScript must call this before it
				// advances that index.
				if(m_cTestResults[m_CurrentTestNoDelays].bCurrentPassFail)
					szPassFail = "Passed";
				else
					szPassFail = "Failed";

				// Each line holds the date and time, the test number, the description, Passed or
				// Failed, and the reason.
				m_StreamWriter.WriteLine("{0} {1},{2},{3},{4},{5}", dt.ToShortDateString(), 
				                         millisecondsBuilder.ToString(),
				                         m_cTestResults[m_CurrentTestNoDelays].nTestNumber.ToString(),
				                         m_cTestResults[m_CurrentTestNoDelays].szDescription,
				                         szPassFail,
				                         m_cTestResults[m_CurrentTestNoDelays].szReason);
			}
		}

		/// <summary>
		/// Mediator callback for received telegrams. It strips CR and LF by writing the cleaned
		/// text back into the telegram object it was handed. Empty telegrams and telegrams that
		/// arrive during a delay are ignored. For each port expecting text it records receipt and
		/// error codes, and it advances the step once no expecting port is still waiting.
		/// </summary>
		void	EventHandler(Enum eventId, object dataObj)
		{
			// Always true, so the comparison below selects ports whose m_bParseDiagnostics flag is
			// false.
			bool bSkip = true;

			CCommsTelegram commsTelegram = (CCommsTelegram) dataObj;

			//Get rid of carriage return and line feed.
			string szModifiedText = commsTelegram.m_Text.Replace("\r", "");
			commsTelegram.m_Text = szModifiedText;
			commsTelegram.m_Text = szModifiedText.Replace("\n", "");

			if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM) && (commsTelegram.m_Text.Length != 0) && (false == m_bInDelayState))
			{
				bool bAllPortTextReceived = true;
				CGenericPortParsingParamaters parseParams;
				
				foreach (CGenericPortParsingParamaters parseParams1 in m_GenericPortParsingParamaters)
				{
					parseParams = parseParams1;
					// For ports without the DBG flag, a telegram containing ">[" or starting with
					// "[" is passed over. If such a port is expecting text, that telegram can
					// never complete the step.
					if (bSkip != parseParams.m_bParseDiagnostics && (true == commsTelegram.m_Text.Contains(@">[") || commsTelegram.m_Text.StartsWith(@"[")))
					{
						if(parseParams.m_bExpectingTextOnPort)
							bAllPortTextReceived = false;

						continue;
					}
					
					// A WAITATLEAST port only collects text from its own connection, joined with
					// commas, for example "OK,READY,". It is graded when the timer fires, and its
					// m_bPortRxedText stays false, so it also keeps the completion check below
					// from passing early.
					if (true == parseParams.m_bMustWaitUntilTimeout)
					{
						if (m_PortConnections[parseParams.m_PortCombo.SelectedIndex] == commsTelegram.m_PortConnection)
	                        parseParams.m_szReceviedText += commsTelegram.m_Text + ",";
						continue;
					}
					
					if (true == parseParams.m_bExpectingTextOnPort)
					{
						if (parseParams.m_PortCombo.SelectedIndex >= 0)
						{
							if ( m_PortConnections[parseParams.m_PortCombo.SelectedIndex] == commsTelegram.m_PortConnection)
							{
								// Any telegram from this port's connection counts as its reply;
								// the checks that follow can only set a negative error code, which
								// stays until SendTestOutput resets it to 1.
								parseParams.m_bPortRxedText = true;
								for (int i = 0; i < parseParams.m_PortTextNotAllowed.Length; i++)
								{
									// Empty forbidden entries, which fill the five forbidden slots
									// of a line, are ignored.
									if(string.Empty != parseParams.m_PortTextNotAllowed[i])
									{
										if (true == commsTelegram.m_Text.Contains(parseParams.m_PortTextNotAllowed[i]))
										{
											parseParams.m_PortError = -2;
										}
									}
								}

								// Every required string must appear in this single telegram; one
								// missing string marks the port -3.
								for (int i = 0; i < parseParams.m_PortTextRequired.Length; i++)
								{
									if (false == commsTelegram.m_Text.Contains(parseParams.m_PortTextRequired[i]))
									{
										parseParams.m_PortError = -3;
									}
								}
								
								if(true == IsConditionalFail(commsTelegram.m_Text, parseParams.m_ConditionalParsingPort))
								    parseParams.m_PortError = -4;
							}
						}
					}
				}
				
				// This stays true unless a passed-over diagnostic telegram hit a port that is
				// expecting text.
				if (true == bAllPortTextReceived)
				{	
					bool bError = false;
					foreach (CGenericPortParsingParamaters parseParams1 in m_GenericPortParsingParamaters)
					{
						parseParams = parseParams1;
						if (true == parseParams.m_bExpectingTextOnPort)
						{
							// A port that is expecting text, has no reply yet and has no error is
							// still waiting, so the step is not finished. A port with an error is
							// finished even though it will fail.
							if ( (false == parseParams.m_bPortRxedText)  && (parseParams.m_PortError >= 0))
							{
								bError = true;
								break;
							}
						}
					}
					
					if (false == bError && 0 == System.Threading.Interlocked.Exchange(ref m_nAdvancePending, 1))
					{
						// m_nAdvancePending lets only one of this telegram, a later one or the
						// timer's Elapsed event advance the same step.
						m_Timer.Stop();
						m_bReEnableTimer = false;
						// RunScript returns false only when no row is left at the point where it
						// tries to load one; in that case it is called once more.
						if (!RunScript(false)) RunScript(false);
					}
				}
			}
		}

		/// <summary>
		/// Clears each port's send text, wait time and expected texts, then parses szTestText. It
		/// returns true for a TEST line, a DELAY line with WAIT, or a LABEL line, and false for
		/// null text or anything else. A LABEL line sets nothing, so RunScript treats it as a step
		/// with nothing to send or expect, and the 10 ms timer grades it as passed.
		/// </summary>
		private bool ReadCurrentTestLine(string szTestText)
		{
			if (szTestText == null)
				return (false);

			m_Retries = 0;
			m_Repeats = 0;

			foreach (CGenericPortParsingParamaters parseParams1 in m_GenericPortParsingParamaters)
			{
				CGenericPortParsingParamaters parseParams = parseParams1;
				// Cut to length zero rather than set to null, because the parsing and grading code
				// reads Length and appends with Array.Resize.
				if (parseParams.m_PortTextNotAllowed != null)	Array.Resize(ref parseParams.m_PortTextNotAllowed, 0);
				if (parseParams.m_PortTextRequired != null)		Array.Resize(ref parseParams.m_PortTextRequired, 0);
				if (parseParams.m_ConditionalParsingPort != null) Array.Resize(ref parseParams.m_ConditionalParsingPort, 0);

				parseParams.m_szTxPort = "";
				parseParams.m_RxPortWait = 0;
				parseParams.m_bExpectingTextOnPort = false;
			}

			// A TEST line is a list of comma-separated tokens; token 0 is "TEST" and is skipped.
			if (szTestText.StartsWith("TEST"))
			{
				int nParseMode = 0, nRxPort = 0;
				CGenericPortParsingParamaters cParams;
				
				//Need to get rid of commas inside quotes as these upset the split routine.  We replace any that are there with a unique crazy
				//set of chars $%* so we do not get confused.  Later we restore
				//the commas.
				int index = 0;
				int endQuoteIndex;
				// Removes each pair of quotes and replaces the commas between them with "$%*". For
				// TEST,"a,b",X the quote at 5 and the end quote at 9 give "a,b". That becomes
				// a$%*b, the loop continues from 10, and Split later sees a single token.
				do
				{
					index = szTestText.IndexOf('"', index);
					// The loop stops when no quote is found or when the quote is the first
					// character.
					if(index <= 0) break;
					endQuoteIndex = szTestText.IndexOf('"', index+1);

					if(endQuoteIndex > 0 && endQuoteIndex > index)
					{
						int count = endQuoteIndex - index;
						string szInQuotes = szTestText.Substring(index+1, count-1);
						szInQuotes = szInQuotes.Replace(",", "$%*");
						szTestText = szTestText.Remove(index, count+1);
						szTestText = szTestText.Insert(index, szInQuotes);
						endQuoteIndex = index + szInQuotes.Length - 1;
						
					}
					else if(endQuoteIndex < 0)
					{
						// After this, index becomes 0 at the loop end, which stops the loop with
						// the text left as it is.
						MessageBox.Show("Missing end quote on Line: " + szTestText);
						index = -1;
					}
					
					index = endQuoteIndex + 1;
				}while(index > 0);
				
				string[] szWordsMod = szTestText.Split(new char[] {','});
				m_CurrentTestDescription = "";
				int cntDescription = 0;
				// nParseMode 0 reads keywords; mode 1 sends every token to the expected-text lists
				// of port nRxPort.
				for (int i = 1 ; i < szWordsMod.Length ; i++)
				{
					switch (nParseMode)
					{
						// Keywords are matched with Contains, and each TXPORTn takes the token
						// after it as the text to send, with quoted commas restored.
						case 0:
							if (regexRepeatCnt.IsMatch(szWordsMod[i]))
							{
                                int.TryParse(regexRepeatCnt.Match(szWordsMod[i]).Groups["RepeatCount"].Value, out m_Repeats);
							}
							else if (regexRetryCnt.IsMatch(szWordsMod[i]))
							{
                                int.TryParse(regexRetryCnt.Match(szWordsMod[i]).Groups["RetryCount"].Value, out m_Retries);
							}
							else if (true == szWordsMod[i].Contains("TXPORT1"))
							{
								i++;
								m_GenericPortParsingParamaters[0].m_szTxPort = szWordsMod[i];
								m_GenericPortParsingParamaters[0].m_szTxPort = m_GenericPortParsingParamaters[0].m_szTxPort.Replace("$%*", ",");
							}
							else if (true == szWordsMod[i].Contains("TXPORT2"))
							{
								i++;
								m_GenericPortParsingParamaters[1].m_szTxPort = szWordsMod[i];
								m_GenericPortParsingParamaters[1].m_szTxPort = m_GenericPortParsingParamaters[1].m_szTxPort.Replace("$%*", ",");
							}
							else if (true == szWordsMod[i].Contains("TXPORT3"))
							{
								i++;
								m_GenericPortParsingParamaters[2].m_szTxPort = szWordsMod[i];
								m_GenericPortParsingParamaters[2].m_szTxPort = m_GenericPortParsingParamaters[2].m_szTxPort.Replace("$%*", ",");
							}
							else if (true == szWordsMod[i].Contains("TXPORT4"))
							{
								i++;
								m_GenericPortParsingParamaters[3].m_szTxPort = szWordsMod[i];
								m_GenericPortParsingParamaters[3].m_szTxPort = m_GenericPortParsingParamaters[3].m_szTxPort.Replace("$%*", ",");
							}
							else if (true == szWordsMod[i].Contains("TXPORT5"))
							{
								i++;
								m_GenericPortParsingParamaters[4].m_szTxPort = szWordsMod[i];
								m_GenericPortParsingParamaters[4].m_szTxPort = m_GenericPortParsingParamaters[4].m_szTxPort.Replace("$%*", ",");
							}
							else if (true == szWordsMod[i].Contains("TXPORT6"))
							{
								i++;
								m_GenericPortParsingParamaters[5].m_szTxPort = szWordsMod[i];
								m_GenericPortParsingParamaters[5].m_szTxPort = m_GenericPortParsingParamaters[5].m_szTxPort.Replace("$%*", ",");
							}
							else if (true == szWordsMod[i].Contains("RXPORT1"))
							{
								nParseMode = 1;
								nRxPort = 0;
							}
							else if (true == szWordsMod[i].Contains("RXPORT2"))
							{
								nParseMode = 1;
								nRxPort = 1;
							}
							else if (true == szWordsMod[i].Contains("RXPORT3"))
							{
								nParseMode = 1;
								nRxPort = 2;
							}
							else if (true == szWordsMod[i].Contains("RXPORT4"))
							{
								nParseMode = 1;
								nRxPort = 3;
							}
							else if (true == szWordsMod[i].Contains("RXPORT5"))
							{
								nParseMode = 1;
								nRxPort = 4;
							}
							else if (true == szWordsMod[i].Contains("RXPORT6"))
							{
								nParseMode = 1;
								nRxPort = 5;
							}
							else
							{
								// Any other token before index 5 becomes the description, and a
								// later one replaces an earlier one. In TEST,Ping
								// test,TXPORT1,PING,RXPORT1 the description is "Ping test".
								if(i < 5)
									m_CurrentTestDescription = szWordsMod[i];
							}
							
							// A DBG suffix, as in RXPORT2DBG, lets that port handle diagnostic
							// telegrams instead of passing over them.
							if (true == szWordsMod[i].Contains("RXPORT") && true == szWordsMod[i].Contains("DBG"))
							{
								cParams = m_GenericPortParsingParamaters[nRxPort];
								cParams.m_bParseDiagnostics = true;
							}
							
							break;

						case 1:
							CGenericPortParsingParamaters thisPortParams = m_GenericPortParsingParamaters[nRxPort];

							thisPortParams.m_bExpectingTextOnPort = true;
							// WAITATLEAST must be tested first, since regexWait also matches it.
							// The port then waits out the whole interval and is judged on
							// everything it received.
							if (true == regexWaitAtLeast.IsMatch(szWordsMod[i]))
							{
                                int.TryParse(regexWaitAtLeast.Match(szWordsMod[i]).Groups["WaitCount"].Value, out thisPortParams.m_RxPortWait);
								thisPortParams.m_bMustWaitUntilTimeout = true;
                                // Null means nothing has arrived yet. RunScript fails a
                                // WAITATLEAST port with -3 if the value is still null when the
                                // timer fires.
                                thisPortParams.m_szReceviedText = null;   // Will require ALL requested texts to be received 			 
								continue;
							}
							if (true == regexWait.IsMatch(szWordsMod[i]))
							{
                                int.TryParse(regexWait.Match(szWordsMod[i]).Groups["WaitCount"].Value, out thisPortParams.m_RxPortWait);
								// With plain WAIT, EventHandler can end the step as soon as the
								// replies arrive, and the wait is only the timeout.
								thisPortParams.m_bMustWaitUntilTimeout = false; // default behaviour, message handler will stop wait and continue test
								continue;
							}
								                           
							
							
							// Counted over the whole line and not reset when the port changes. The
							// first five mode-1 tokens after the optional WAIT are forbidden
							// texts, and later ones are required or conditional. In
							// RXPORT1,WAIT2,,,,,,OK the five empty tokens fill the forbidden slots
							// and "OK" is required. A later RXPORT is only recognised after those
							// five tokens, and every entry for that later port counts as required.
							if (cntDescription >= 5)
							{
								if (IsKeyWord(szWordsMod[i]))
								{
									nParseMode = 0;
									// Stepping back one lets the for loop's increment revisit this
									// token in keyword mode.
									i = i - 1;
									break;
								}
								
								string szParse = szWordsMod[i];
								szParse = szParse.Replace("$%*", ",");	// Restore the commas if they were changed
								
								// Allow these conditional parsing commands using "=,<,>"
								int cnt = 0;
								// A token with exactly one of <, > or = after its first character
								// becomes a condition. For TEMP>20 the parameter is "TEMP", the
								// test is MORETHAN and the value is 20. A token such as A<=5 has
								// two operators and stays plain required text.
								int indexLessThan = szParse.IndexOf('<');
								int indexMoreThan = szParse.IndexOf('>');
								int indexEquals = szParse.IndexOf('=');
								if(indexLessThan > 0) cnt++;
								if(indexMoreThan > 0) cnt++;
								if(indexEquals > 0) cnt++;
								

								if(cnt == 1)
								{
									int indexCondition;
									string condition;
									if(indexLessThan > 0)
									{
										indexCondition = indexLessThan;
										condition = @"LESSTHAN";
									}
									else if(indexMoreThan > 0)
									{
										indexCondition = indexMoreThan;
										condition = @"MORETHAN";
									}
									else
									{
										indexCondition = indexEquals;
										condition = @"EQUALS";
									}

									string param = szParse.Substring(0, indexCondition);
									szParse = szParse.Substring(indexCondition+1);
									double doubleValue = 0.0;	
									
									// If the text after the operator is not a number, the whole
									// token falls through and is added as plain required text.
									if(double.TryParse(szParse, out doubleValue))
									{
										cParams = m_GenericPortParsingParamaters[nRxPort];     
										Array.Resize(ref cParams.m_ConditionalParsingPort, cParams.m_ConditionalParsingPort.Length + 1);
										thisPortParams.m_ConditionalParsingPort[thisPortParams.m_ConditionalParsingPort.Length - 1] = new CGenericTestConditionalParsing();
										thisPortParams.m_ConditionalParsingPort[thisPortParams.m_ConditionalParsingPort.Length - 1].dValue = doubleValue;
										thisPortParams.m_ConditionalParsingPort[thisPortParams.m_ConditionalParsingPort.Length - 1].szParameter = param;
										thisPortParams.m_ConditionalParsingPort[thisPortParams.m_ConditionalParsingPort.Length - 1].szCondition = condition;
							
										// Will require ALL requested texts to be received   
										cParams = m_GenericPortParsingParamaters[nRxPort];      
										// The parameter is also required text, so a reply that
										// lacks it fails with -3 even though IsConditionalFail
										// passes it over.
										Array.Resize(ref cParams.m_PortTextRequired, cParams.m_PortTextRequired.Length + 1);
										thisPortParams.m_PortTextRequired[thisPortParams.m_PortTextRequired.Length - 1] = param;
										
										cntDescription++;
										break;										
									}
								}
						
								cParams = m_GenericPortParsingParamaters[nRxPort];      
								Array.Resize(ref cParams.m_PortTextRequired, cParams.m_PortTextRequired.Length + 1);
								thisPortParams.m_PortTextRequired[thisPortParams.m_PortTextRequired.Length - 1] = szParse;
								
								// Will require ALL requested texts to be received 
							}
							else
							{
								cParams = m_GenericPortParsingParamaters[nRxPort];
								Array.Resize(ref cParams.m_PortTextNotAllowed, cParams.m_PortTextNotAllowed.Length + 1);
								cParams.m_PortTextNotAllowed[cParams.m_PortTextNotAllowed.Length - 1] = szWordsMod[i];
								cParams.m_PortTextNotAllowed[cParams.m_PortTextNotAllowed.Length - 1] = cParams.m_PortTextNotAllowed[cParams.m_PortTextNotAllowed.Length - 1].Replace("$%*", ",");    // Restore the commas if they were changed
							}
							cntDescription++;
							break;
					}
				}

				return (true);
			}
			else if (szTestText.StartsWith("DELAY"))
			{
				if (regexWait.IsMatch(szTestText))
				{
				
					// For DELAY,WAIT1.5 the delay is 1.5 seconds. A DELAY line without WAIT
					// returns false.
					double.TryParse(regexWait.Match(szTestText).Groups["WaitCount"].Value, out m_DelayDouble);
					m_bDelayState = true;
					return (true);
				}
			}
			else if (szTestText.StartsWith("LABEL"))
			{
				return (true);
			}

			return (false);
		}

		/// <summary>
		/// Only the TXPORT and RXPORT tokens count as keywords, matched as substrings, so
		/// RXPORT2DBG is also a keyword.
		/// </summary>
		bool IsKeyWord(string text)
		{
			if ((text.Contains("TXPORT1")) || (text.Contains("TXPORT2")) || (text.Contains("TXPORT3")) || (text.Contains("TXPORT4")) || (text.Contains("TXPORT5")) || (text.Contains("TXPORT6"))
			 || (text.Contains("RXPORT1")) || (text.Contains("RXPORT2")) || (text.Contains("RXPORT3")) || (text.Contains("RXPORT4")) || (text.Contains("RXPORT5")) || (text.Contains("RXPORT6")) )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Called from a non-UI thread, it posts itself through BeginInvoke and returns true at
		/// once. With binitialise true it resets the rows and loads row 0. Otherwise it grades the
		/// finished step, or just steps past a delay or skipped row, and then loads and arms the
		/// next row. At the end of the script it either reloads or restarts for Repeat, or stops.
		/// </summary>
		bool RunScript(bool binitialise)
		{
			// Always true, so comparing m_bMultipleFiles with it tests whether that flag is true.
			bool bSkip = true;

			if(this.InvokeRequired)
			{
				this.BeginInvoke(new RunScriptUI(RunScript), binitialise);
			}
			else
			{
				int i;
				bool bRepeat = false;

				if (true == binitialise)
				{
					m_bTotalPass = true;
					m_CurrentTest = 0;
					m_CurrentTestNoDelays = 0;
					m_Progress.Value = 0;

					for (i=0;i<m_ScriptList.Items.Count;i++)
					{
						ListViewItem l = m_ScriptList.Items[i];
						// Sub-items 2, 3 and 4 are the Current Result, Passes and Failures
						// columns; DELAY rows show no result.
						l.SubItems[2].BackColor = Color.White;
						if(l.ToolTipText.StartsWith("DELAY"))
							l.SubItems[2].Text = "";
						else
							l.SubItems[2].Text = "Untested";
							
						l.SubItems[3].BackColor = Color.White;
						l.SubItems[4].BackColor = Color.White;
						if (m_ScriptList.Items[i] != l) m_ScriptList.Items[i] = l;
					}
				}
				else
				{
					// While paused or stopped, a call does nothing, and m_nAdvancePending stays
					// claimed until m_btnPauseClick resumes the run.
					if (false == m_bRunning)
						return true;

					if ((false == m_bDelayState) && (false == m_bSkipState))
					{
						int n;

						// If the row index is already past the end, the end-of-script rule is
						// applied without grading.
						if (m_CurrentTest >= m_NumberOfTests)
						{
							if (true == m_RepeatScript.Checked)
							{
								if (bSkip == m_bMultipleFiles)
								{
									if(m_bLogFileOpen)
									{
										m_StreamWriter.Close();
										m_bLogFileOpen = false;
									}
									if (!LoadScriptFile(-1)) SetScriptRunning(false);
								}
								RunScript(true);
							}
							else
								SetScriptRunning(false);
							
							return true;
						}

						ListViewItem l = m_ScriptList.Items[m_CurrentTest];
						bool bFail = false;

						// A WAITATLEAST port is judged on its collected text. Any other port fails
						// on a negative error code, or when it still expects a reply that never
						// came before the timer fired.
						foreach (CGenericPortParsingParamaters parseParams1 in m_GenericPortParsingParamaters)
						{
							CGenericPortParsingParamaters parseParams = parseParams1;
							if (parseParams.m_bMustWaitUntilTimeout ==true)
							{
								if (parseParams.m_bExpectingTextOnPort == true)
								{
									// Empty collected text fails the port only if it has a
									// non-empty required entry.
									if (parseParams.m_szReceviedText == "")
									{
										for (i = 0; i < parseParams.m_PortTextRequired.Length; i++)
										{
											if (parseParams.m_PortTextRequired[i] != "")
											{
												bFail = true;
											}
										}
									}
									else if(parseParams.m_szReceviedText != null)
									{
										//Check That the data received did not have undesirable text in it
										for (n = 0; n < parseParams.m_PortTextNotAllowed.Length; n++)
										{
											if (string.Empty != parseParams.m_PortTextNotAllowed[n] && parseParams.m_szReceviedText.Contains(parseParams.m_PortTextNotAllowed[n]))
											{
												parseParams.m_PortError = -2;
												bFail = true;
											}
										}
										
										for (n = 0; n < parseParams.m_PortTextRequired.Length; n++)
										{
											if (!parseParams.m_szReceviedText.Contains(parseParams.m_PortTextRequired[n]))
											{
												parseParams.m_PortError = -3;
												bFail = true;
											}
										}

										if(IsConditionalFail(parseParams.m_szReceviedText, parseParams.m_ConditionalParsingPort))
										{
										    parseParams.m_PortError = -4;
										    bFail = true;
										}
									}
									else
									{
										parseParams.m_PortError = -3;
										bFail = true;
									}
								}
							}
							else if (parseParams.m_PortError < 0 || (parseParams.m_bExpectingTextOnPort == true && parseParams.m_bPortRxedText == false))
							{
								bFail = true;
							}
						}

						if (true == m_bSkipState)
						{
							m_bSkipState = false;
							l.SubItems[2].BackColor = Color.White;
							l.SubItems[2].Text = "Skipped";
						}
						else if (true == bFail)
						{
						    l.SubItems[2].BackColor = Color.Red;
						    l.SubItems[2].Text = "Failed"; 
				            m_bTotalPass = false;
				            m_cTestResults[m_CurrentTestNoDelays].bCurrentPassFail = false;
				            m_cTestResults[m_CurrentTestNoDelays].nTimesFailed++;
				            // The reason shown and logged comes from the last port with a negative
				            // code, and DisplayLastError also updates the Last error box.
				            foreach (CGenericPortParsingParamaters parseParams1 in m_GenericPortParsingParamaters)
							{
								CGenericPortParsingParamaters parseParams = parseParams1;
								if(parseParams.m_PortError < 0)
									m_cTestResults[m_CurrentTestNoDelays].szReason = DisplayLastError(parseParams.m_PortError);
							}
						}
						else
						{
							l.SubItems[2].BackColor = Color.LightGreen;
							l.SubItems[2].Text = "Passed";
				            m_cTestResults[m_CurrentTestNoDelays].bCurrentPassFail = true;
				            m_cTestResults[m_CurrentTestNoDelays].nTimesPassed++;
						}

						// The Passes cell is green only while this row has no recorded failure.
						if (m_cTestResults[m_CurrentTestNoDelays].nTimesFailed != 0)
						{
							l.SubItems[4].BackColor = Color.Red;
							l.SubItems[3].BackColor = Color.White;
						}
						else
						{
							l.SubItems[4].BackColor = Color.White;
							l.SubItems[3].BackColor = Color.LightGreen;
						}

                        l.SubItems[4].Text = m_cTestResults[m_CurrentTestNoDelays].nTimesFailed.ToString();
                        l.SubItems[3].Text = m_cTestResults[m_CurrentTestNoDelays].nTimesPassed.ToString();

						if (true == m_bTotalPass)
						{
							m_TotalPassFailText.Text = "Passed";
							m_TotalPassFailText.BackColor = Color.LightGreen;
						}
						else
						{
							m_TotalPassFailText.Text = "Failed";
							m_TotalPassFailText.BackColor = Color.Red;
						}

						if (m_ScriptList.Items[m_CurrentTest] != l) m_ScriptList.Items[m_CurrentTest] = l;

						// Logged here, before the indices move, so LogResult reads this step's
						// entry.
						LogResult();
						
						// Replies that arrive late cannot count toward the next step;
						// SendTestOutput subscribes again when the next step expects text.
						CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback,
						                                                CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
					
						// With REPEAT2 the same row and result entry run three times in all, and
						// the stored parse is reused because bRepeat bypasses ReadCurrentTestLine.
						if (m_Repeats > 0)
						{
							//Repeating last test
							m_Repeats--;
							bRepeat = true;
						}
						else
						{
							// m_CurrentTestNoDelays advances only after a graded step, never after
							// a delay or skipped row.
							m_CurrentTest++;
							m_CurrentTestNoDelays++;
						}                              
						if (m_CurrentTest >= m_NumberOfTests)
						{
							if (true == m_RepeatScript.Checked)
							{
								if (true == m_bMultipleFiles)
								{
									if(m_bLogFileOpen)
									{
										m_StreamWriter.Close();
										m_bLogFileOpen = false;
									}
									// With Repeat and several files, the log closes and the next
									// script loads before the restart, and the run stops if that
									// load fails.
									if (!LoadScriptFile(-1)) SetScriptRunning(false);
								}
								RunScript(true);
							}
							else
								SetScriptRunning(false);
							
							return true;
						}
					}
					else
					{
						// A delay or skipped row only moves the row index forward.
						m_bSkipState = false;

						m_CurrentTest++;
						if (m_CurrentTest >= m_NumberOfTests)
						{
							if (true == m_RepeatScript.Checked)
							{
								if (true == m_bMultipleFiles)
								{
									if(m_bLogFileOpen)
									{
										m_StreamWriter.Close();
										m_bLogFileOpen = false;
									}
									if (!LoadScriptFile(-1)) SetScriptRunning(false);
								}
								RunScript(true);
							}
							else
								SetScriptRunning(false);

							return true;
						}
					}
				}

				// A whole-number percentage: row 3 of 12 gives 25.
				m_Progress.Value = (m_CurrentTest*100)/m_NumberOfTests;
				m_bDelayState = false;
				// The gate is reopened before the new step is armed, so that its reply or its
				// timer can be accepted.
				System.Threading.Interlocked.Exchange(ref m_nAdvancePending, 0);

				if (m_CurrentTest < m_NumberOfTests)
				{
					ListViewItem l = m_ScriptList.Items[m_CurrentTest];
					string szTestText = l.ToolTipText;
					bool bChecked = l.Checked;

					if (true == bChecked)
					{
						bool bLineRead = true;
						if(!bRepeat)
						{
							bLineRead = ReadCurrentTestLine(szTestText);
						}
						else if (true == bRepeat)
							bTed = true;

						if (true == bLineRead)
						{
							m_CurrentTestDialog.Text = m_CurrentTestDescription;
							if (true == m_bDelayState)
							{
								m_bInDelayState = true;
								// DELAY,WAIT1.5 gives 1500 ms, and telegrams are ignored until
								// m_TimerTick clears m_bInDelayState.
								m_Timer.Interval = m_DelayDouble*1000;
								m_bReEnableTimer = true;
							}
							else
							{
								m_cTestResults[m_CurrentTestNoDelays].szDescription = m_CurrentTestDescription;
								i = 0;
								// The longest WAIT among the ports decides the timeout: WAIT2 on
								// port 1 and WAIT5 on port 3 give 5000 ms.
								foreach (CGenericPortParsingParamaters parseParams1 in m_GenericPortParsingParamaters)
								{
									CGenericPortParsingParamaters parseParams = parseParams1;
									if (parseParams.m_RxPortWait > i)
									{
										i = parseParams.m_RxPortWait;
									}
								}
								if (i != 0)
	                            {
									m_Timer.Interval = i*1000;
								}
								else
								    m_Timer.Interval = 10;

								m_bReEnableTimer = true;
	                            // Sent after the interval is set but before Start below, so the
	                            // timer counts from the send.
	                            SendTestOutput();

							}
						}
					}
					else
					{
						// An unchecked row gets a 100 ms timer, and the next call goes through the
						// skip branch without grading.
						m_bSkipState = true;
						foreach (CGenericPortParsingParamaters parseParams1 in m_GenericPortParsingParamaters)
						{
							CGenericPortParsingParamaters parseParams = parseParams1;
							parseParams.m_bPortRxedText = false;
							parseParams.m_PortError = 1;
						}
						m_cTestResults[m_CurrentTestNoDelays].szDescription = m_CurrentTestDescription;
				        m_Timer.Interval = 100;
						m_bReEnableTimer = true;
					}
				}
				else
					return (false);
				
				if (true == m_bReEnableTimer)
				{
					// This is the only place where the one-shot timer is started for a step.
					m_Timer.Start();
				}
				
				return true;
			}
			return (true);
		}
		
		/// <summary>
		/// Marks every port as having no reply and error code 1, and subscribes to telegrams if any
		/// port expects text. It then handles the send text of each port whose combo is set and
		/// which has text to send. %VOLTAGE and %BAUD become control actions. %TESTDATA is replaced
		/// by generated characters, and any remaining text is posted as a send telegram for that
		/// port's connection.
		/// </summary>
		void SendTestOutput()
		{
			const string testData = @"%TESTDATA";
		
			int i;
			bool bSendTelegram = true;
			CGenericPortParsingParamaters parseParams;
			bool bGotTextToReceive = false;

			// Set these here as a reponse command can take a while to return will interfere with previous responses.
			foreach (CGenericPortParsingParamaters parseParams1 in m_GenericPortParsingParamaters)
			{
				parseParams = parseParams1;
				parseParams.m_bPortRxedText = false;
				// Code 1 means "no error yet"; EventHandler and RunScript only ever lower it to a
				// negative value.
				parseParams.m_PortError = 1;
				if (true == parseParams.m_bExpectingTextOnPort)
				{
					bGotTextToReceive = true;
				}
			}

			if (bGotTextToReceive == true)
			{
				CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
			}	
			
			foreach (CGenericPortParsingParamaters parseParams2 in m_GenericPortParsingParamaters)
			{
				parseParams = parseParams2;
				bSendTelegram = true;
				string szText = "";
				CPortConnection portCon = null;
				
				// A port with an empty combo or no send text leaves szText empty, so nothing is
				// sent for it.
				if ((parseParams.m_PortCombo.Text != szText) && (parseParams.m_szTxPort != ""))
				{
					szText = parseParams.m_szTxPort;
					portCon = m_PortConnections[parseParams.m_PortCombo.SelectedIndex];
				}

					// %VOLTAGE5.0 calls SetPortVoltage(5). The fraction is dropped by the int
					// cast, and a value that cannot be converted gives 0.
					if (szText.StartsWith("%VOLTAGE"))
					{
						Regex regexVoltage = new Regex(@"%VOLTAGE(?<voltage>\d*.\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

						// Preset output
						if (true == regexVoltage.IsMatch(szText))
						{
							Match regexMatch = regexVoltage.Match(szText);
							double dblVoltage = 0.0;
		
							try
				            {
				               dblVoltage = Convert.ToDouble(regexMatch.Groups["voltage"].Value);
				            }
				            catch (Exception)
				            {
				            }

							portCon.SetPortVoltage((int)dblVoltage);

							bSendTelegram = false;
						}
					}
					else if (szText.StartsWith("%BAUD"))
					{
						Regex regexBaud = new Regex(@"%BAUD(?<baud>\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

						// Preset output
						if (true == regexBaud.IsMatch(szText))
						{
							Match regexMatch = regexBaud.Match(szText);
							int newBaud = 0;
		
							try
				            {
				               newBaud = Convert.ToInt32(regexMatch.Groups["baud"].Value);
				            }
				            catch (Exception)
				            {
				            }
							
                            if (newBaud != 0)
							{
								CCommsBaudRateTelegram cBaudRateCommsTelegram = new CCommsBaudRateTelegram(portCon, newBaud);
                                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_CHANGE_BAUD_RATE, cBaudRateCommsTelegram);
							}
						}

						bSendTelegram = false;
					}
                    else if(szText.Contains("%TESTDATA"))
                    {
                        Regex regexContinuousChar = new Regex(@"%TESTDATA(?<Bytes>\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
                        Regex regexContinuousCharASCII = new Regex(@"%TESTDATAASCII(?<Bytes>\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
                        
                        // The ASCII form is tested first because the plain pattern would also
                        // match its prefix.
                        if (true == regexContinuousCharASCII.IsMatch(szText))
                        {
                            Match regexMatch = regexContinuousCharASCII.Match(szText);
                            int numOfChars = 1;

                            try
                            {
                               numOfChars = Convert.ToInt32(regexMatch.Groups["Bytes"].Value);
                            }
                            catch (Exception)
                            {
                            }

                            // Fills the count with letters a to j in a cycle: 12 gives
                            // abcdefghijab. If the count cannot be parsed, it stays 1.
                            byte[] continuousData = new byte[numOfChars];
                            
                            sbyte ch = (sbyte) 'a';
                            
                            for(int n = 0; n < numOfChars; n++)
                            {
                                continuousData[n] = (byte)ch;
                                ch = (sbyte) (ch + 1);
                                if (ch > 'j')
                                    ch = (sbyte) 'a';
                            }

                            szText = szText.Replace(testData + "ASCII" + numOfChars, Encoding.ASCII.GetString(continuousData));
                        }
                        else if (true == regexContinuousChar.IsMatch(szText))
                        {
                            Match regexMatch = regexContinuousChar.Match(szText);
                            int numOfChars = 1;

                            try
                            {
                               numOfChars = Convert.ToInt32(regexMatch.Groups["Bytes"].Value);
                            }
                            catch (Exception)
                            {
                            }

                            StringBuilder testDataBuilder = new StringBuilder();
                            int n;
                            int seqNum = 0;
                            // Fills the count with digits 0 to 9 in a cycle: 12 gives
                            // 012345678901.
                            for(n = 0; n < numOfChars; n++)
                            {
                                testDataBuilder.AppendFormat("{0}", seqNum.ToString());
                                ++seqNum;
                                if (seqNum > 9)
                                    seqNum = 0;
                            }

                            // Only a token written exactly as %TESTDATA followed by the parsed
                            // count is replaced.
                            szText = szText.Replace(testData + numOfChars, testDataBuilder.ToString());
                        }
                    }

					if (true == bSendTelegram && szText != "")
					{
						CCommsTelegram c_CommsTelegram = new CCommsTelegram(portCon, szText);
	                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM, c_CommsTelegram);
					}
			}
		}

		/// <summary>
		/// Returns true at the first condition that fails. Each parameter must be followed directly
		/// by a number: for TEMP&gt;20, the text "TEMP25" passes and "TEMP18" fails. If the
		/// parameter is absent or no number follows, as in "TEMP=25", that condition does not fail.
		/// Only [ is escaped before the parameter is used as a pattern. EQUALS compares the two
		/// doubles exactly.
		/// </summary>
		bool IsConditionalFail(string szTextToMatch, CGenericTestConditionalParsing[] cConditions)
		{
		    for(int i=0; i < cConditions.Length; i++)
		    { 
      			 string szParameter = cConditions[i].szParameter;
      			 
      			 szParameter = szParameter.Replace(@"[", @"\[");
      			 szParameter = szParameter + @"(?<Value>[-+]?\d*\.?\d*)";
                  Regex regexConditionalParsing = new Regex(szParameter, RegexOptions.ExplicitCapture|RegexOptions.Compiled|RegexOptions.CultureInvariant);

                  double dValue;
                  
                  if(true == regexConditionalParsing.IsMatch(szTextToMatch))
                  {
                  	Match retunValue = regexConditionalParsing.Match(szTextToMatch);
                  	 dValue = 0;
                     if(double.TryParse(retunValue.Groups["Value"].Value , out dValue))
                     {
            
                   	 	if(cConditions[i].szCondition == "MORETHAN")
                   	 	{
                   	 	  if(dValue <=  cConditions[i].dValue)
                   	 	  {
   							return true;
                   	 	  }
                   	 	}
                   	 	else if(cConditions[i].szCondition == "LESSTHAN")
                   	 	{
                   	 	  if(dValue >=  cConditions[i].dValue)
                   	 	  {
   							return true;
                   	 	  }
                   	 	}
                   	 	else
                   	 	{
                   	 	  if(dValue !=  cConditions[i].dValue)
                   	 	  {
   							return true;
                   	 	  }
                   	 	}
                   	 	 
                     }
                   }
		    }
  		 
		    return false;
		}

		/// <summary>
		/// Maps an error code to the text used as the logged reason and shows it in the Last error
		/// box. Code 0 and unknown codes give an empty string, and code 1 gives NONE.
		/// </summary>
		string DisplayLastError(int error)
		{
			string szError = "";
			switch (error)
			{
				case -4:
					szError = "CONDITION NOT MET";
					break;
				case -3:
					szError = "TXT NOT PRESENT";
					break;
				case -2:
					szError = "TXT NOT ALLOWED";
					break;
				case -1:
					szError = "NO REPLY";
					break;
				case 0:
					break;
				case 1:
					szError = "NONE";
					break;
			}
			
			m_LastError.Text = szError;
			return (szError);
		}

		#region Generic UI
		/// <summary>
		/// Builds the form's controls and connects the Click, SelectedIndexChanged and SizeChanged
		/// handlers that drive loading, running, pausing and file selection.
		/// </summary>
		void InitializeComponent()
		{
			this.m_Port1 = new System.Windows.Forms.ComboBox();
			this.m_Port2 = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.m_LoadScript = new System.Windows.Forms.Button();
			this.m_ScriptList = new System.Windows.Forms.ListView();
			this.m_ColumnTestNo = new System.Windows.Forms.ColumnHeader();
			this.m_ColumnText = new System.Windows.Forms.ColumnHeader();
			this.m_ColumnResult = new System.Windows.Forms.ColumnHeader();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.m_ColumnFileListNo = new System.Windows.Forms.ColumnHeader();
			this.m_ColumnFileLisText = new System.Windows.Forms.ColumnHeader();
			this.m_RunScript = new System.Windows.Forms.Button();
			this.m_RepeatScript = new System.Windows.Forms.CheckBox();
			this.m_Progress = new System.Windows.Forms.ProgressBar();
			this.m_TotalPassFailText = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.m_CurrentTestDialog = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.m_LogResults = new System.Windows.Forms.CheckBox();
			this.m_LastError = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.m_Port3 = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.m_Port6 = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.m_Port5 = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.m_Port4 = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.m_DeselectAll = new System.Windows.Forms.Button();
			this.m_FileListView = new System.Windows.Forms.ListView();
			this.m_btnPause = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_Port1
			// 
			this.m_Port1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_Port1.FormattingEnabled = true;
			this.m_Port1.Location = new System.Drawing.Point(29, 18);
			this.m_Port1.Name = "m_Port1";
			this.m_Port1.Size = new System.Drawing.Size(292, 21);
			this.m_Port1.TabIndex = 0;
			// 
			// m_Port2
			// 
			this.m_Port2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_Port2.FormattingEnabled = true;
			this.m_Port2.Location = new System.Drawing.Point(29, 40);
			this.m_Port2.Name = "m_Port2";
			this.m_Port2.Size = new System.Drawing.Size(292, 21);
			this.m_Port2.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(5, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(18, 20);
			this.label1.TabIndex = 2;
			this.label1.Text = "1";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(5, 44);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(18, 20);
			this.label2.TabIndex = 3;
			this.label2.Text = "2";
			// 
			// m_LoadScript
			// 
			this.m_LoadScript.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_LoadScript.Location = new System.Drawing.Point(7, 5);
			this.m_LoadScript.Name = "m_LoadScript";
			this.m_LoadScript.Size = new System.Drawing.Size(108, 28);
			this.m_LoadScript.TabIndex = 4;
			this.m_LoadScript.Text = "Load Script";
			this.m_LoadScript.UseVisualStyleBackColor = true;
			this.m_LoadScript.Click += new System.EventHandler(this.m_LoadScriptClick);
			// 
			// m_ScriptList
			// 
			this.m_ScriptList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			            | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.m_ScriptList.CheckBoxes = true;
			this.m_ScriptList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			            this.m_ColumnTestNo,
			            this.m_ColumnText,
			            this.m_ColumnResult,
			            this.columnHeader1,
			            this.columnHeader2});
			this.m_ScriptList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_ScriptList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.m_ScriptList.Location = new System.Drawing.Point(5, 163);
			this.m_ScriptList.MultiSelect = false;
			this.m_ScriptList.Name = "m_ScriptList";
			this.m_ScriptList.Size = new System.Drawing.Size(767, 412);
			this.m_ScriptList.TabIndex = 7;
			this.m_ScriptList.UseCompatibleStateImageBehavior = false;
			this.m_ScriptList.View = System.Windows.Forms.View.Details;
			// 
			// m_ColumnTestNo
			// 
			this.m_ColumnTestNo.Text = "Test No";
			this.m_ColumnTestNo.Width = 64;
			// 
			// m_ColumnText
			// 
			this.m_ColumnText.Text = "Script Text";
			this.m_ColumnText.Width = 402;
			// 
			// m_ColumnResult
			// 
			this.m_ColumnResult.Text = "Current Result";
			this.m_ColumnResult.Width = 99;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Passes";
			this.columnHeader1.Width = 64;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Failures";
			this.columnHeader2.Width = 67;
			// 
			// m_ColumnFileListNo
			// 
			this.m_ColumnFileListNo.Text = "No.";
			this.m_ColumnFileListNo.Width = 48;
			// 
			// m_ColumnFileLisText
			// 
			this.m_ColumnFileLisText.Text = "File Name";
			this.m_ColumnFileLisText.Width = 700;
			// 
			// m_RunScript
			// 
			this.m_RunScript.Enabled = false;
			this.m_RunScript.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_RunScript.Location = new System.Drawing.Point(7, 32);
			this.m_RunScript.Name = "m_RunScript";
			this.m_RunScript.Size = new System.Drawing.Size(108, 28);
			this.m_RunScript.TabIndex = 8;
			this.m_RunScript.Text = "Run Scripts";
			this.m_RunScript.UseVisualStyleBackColor = true;
			this.m_RunScript.Click += new System.EventHandler(this.m_RunScriptClick);
			// 
			// m_RepeatScript
			// 
			this.m_RepeatScript.AutoSize = true;
			this.m_RepeatScript.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_RepeatScript.Location = new System.Drawing.Point(7, 134);
			this.m_RepeatScript.Name = "m_RepeatScript";
			this.m_RepeatScript.Size = new System.Drawing.Size(81, 24);
			this.m_RepeatScript.TabIndex = 9;
			this.m_RepeatScript.Text = "Repeat";
			this.m_RepeatScript.UseVisualStyleBackColor = true;
			// 
			// m_Progress
			// 
			this.m_Progress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.m_Progress.Location = new System.Drawing.Point(5, 616);
			this.m_Progress.Name = "m_Progress";
			this.m_Progress.Size = new System.Drawing.Size(767, 10);
			this.m_Progress.TabIndex = 10;
			// 
			// m_TotalPassFailText
			// 
			this.m_TotalPassFailText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_TotalPassFailText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_TotalPassFailText.Location = new System.Drawing.Point(685, 584);
			this.m_TotalPassFailText.Name = "m_TotalPassFailText";
			this.m_TotalPassFailText.Size = new System.Drawing.Size(87, 26);
			this.m_TotalPassFailText.TabIndex = 11;
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(598, 587);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(81, 20);
			this.label3.TabIndex = 12;
			this.label3.Text = "Pass / Fail";
			// 
			// m_CurrentTestDialog
			// 
			this.m_CurrentTestDialog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.m_CurrentTestDialog.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_CurrentTestDialog.Location = new System.Drawing.Point(58, 584);
			this.m_CurrentTestDialog.Name = "m_CurrentTestDialog";
			this.m_CurrentTestDialog.ReadOnly = true;
			this.m_CurrentTestDialog.Size = new System.Drawing.Size(298, 26);
			this.m_CurrentTestDialog.TabIndex = 13;
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new System.Drawing.Point(12, 587);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(40, 20);
			this.label4.TabIndex = 14;
			this.label4.Text = "Test";
			// 
			// m_LogResults
			// 
			this.m_LogResults.AutoSize = true;
			this.m_LogResults.Checked = true;
			this.m_LogResults.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_LogResults.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_LogResults.Location = new System.Drawing.Point(7, 114);
			this.m_LogResults.Name = "m_LogResults";
			this.m_LogResults.Size = new System.Drawing.Size(113, 24);
			this.m_LogResults.TabIndex = 15;
			this.m_LogResults.Text = "Log Results";
			this.m_LogResults.UseVisualStyleBackColor = true;
			// 
			// m_LastError
			// 
			this.m_LastError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_LastError.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_LastError.Location = new System.Drawing.Point(445, 584);
			this.m_LastError.Name = "m_LastError";
			this.m_LastError.ReadOnly = true;
			this.m_LastError.Size = new System.Drawing.Size(147, 26);
			this.m_LastError.TabIndex = 16;
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label5.Location = new System.Drawing.Point(362, 587);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(77, 20);
			this.label5.TabIndex = 17;
			this.label5.Text = "Last error";
			// 
			// m_Port3
			// 
			this.m_Port3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_Port3.FormattingEnabled = true;
			this.m_Port3.Location = new System.Drawing.Point(29, 62);
			this.m_Port3.Name = "m_Port3";
			this.m_Port3.Size = new System.Drawing.Size(292, 21);
			this.m_Port3.TabIndex = 18;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.m_Port6);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.m_Port5);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.m_Port4);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.m_Port1);
			this.groupBox1.Controls.Add(this.m_Port2);
			this.groupBox1.Controls.Add(this.m_Port3);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.groupBox1.Location = new System.Drawing.Point(445, 1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(327, 156);
			this.groupBox1.TabIndex = 20;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Ports";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label9.Location = new System.Drawing.Point(5, 132);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(18, 20);
			this.label9.TabIndex = 25;
			this.label9.Text = "6";
			// 
			// m_Port6
			// 
			this.m_Port6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_Port6.FormattingEnabled = true;
			this.m_Port6.Location = new System.Drawing.Point(29, 128);
			this.m_Port6.Name = "m_Port6";
			this.m_Port6.Size = new System.Drawing.Size(292, 21);
			this.m_Port6.TabIndex = 24;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label6.Location = new System.Drawing.Point(5, 110);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(18, 20);
			this.label6.TabIndex = 23;
			this.label6.Text = "5";
			// 
			// m_Port5
			// 
			this.m_Port5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_Port5.FormattingEnabled = true;
			this.m_Port5.Location = new System.Drawing.Point(29, 106);
			this.m_Port5.Name = "m_Port5";
			this.m_Port5.Size = new System.Drawing.Size(292, 21);
			this.m_Port5.TabIndex = 22;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label8.Location = new System.Drawing.Point(5, 88);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(18, 20);
			this.label8.TabIndex = 21;
			this.label8.Text = "4";
			// 
			// m_Port4
			// 
			this.m_Port4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_Port4.FormattingEnabled = true;
			this.m_Port4.Location = new System.Drawing.Point(29, 84);
			this.m_Port4.Name = "m_Port4";
			this.m_Port4.Size = new System.Drawing.Size(292, 21);
			this.m_Port4.TabIndex = 20;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label7.Location = new System.Drawing.Point(5, 66);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(18, 20);
			this.label7.TabIndex = 19;
			this.label7.Text = "3";
			// 
			// m_DeselectAll
			// 
			this.m_DeselectAll.Enabled = false;
			this.m_DeselectAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_DeselectAll.Location = new System.Drawing.Point(7, 86);
			this.m_DeselectAll.Name = "m_DeselectAll";
			this.m_DeselectAll.Size = new System.Drawing.Size(108, 28);
			this.m_DeselectAll.TabIndex = 21;
			this.m_DeselectAll.Text = "Deselect all";
			this.m_DeselectAll.UseVisualStyleBackColor = true;
			this.m_DeselectAll.Click += new System.EventHandler(this.m_DeselectAllClick);
			// 
			// m_FileListView
			// 
			this.m_FileListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.m_FileListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			            this.m_ColumnFileListNo,
			            this.m_ColumnFileLisText});
			this.m_FileListView.FullRowSelect = true;
			this.m_FileListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.m_FileListView.Location = new System.Drawing.Point(121, 5);
			this.m_FileListView.MultiSelect = false;
			this.m_FileListView.Name = "m_FileListView";
			this.m_FileListView.Size = new System.Drawing.Size(318, 145);
			this.m_FileListView.TabIndex = 22;
			this.m_FileListView.UseCompatibleStateImageBehavior = false;
			this.m_FileListView.View = System.Windows.Forms.View.Details;
			this.m_FileListView.SelectedIndexChanged += new System.EventHandler(this.m_FileListViewIndexChanged);
			// 
			// m_btnPause
			// 
			this.m_btnPause.Enabled = false;
			this.m_btnPause.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_btnPause.Location = new System.Drawing.Point(7, 59);
			this.m_btnPause.Name = "m_btnPause";
			this.m_btnPause.Size = new System.Drawing.Size(108, 28);
			this.m_btnPause.TabIndex = 23;
			this.m_btnPause.Text = "Pause Scripts";
			this.m_btnPause.UseVisualStyleBackColor = true;
			this.m_btnPause.Click += new System.EventHandler(this.m_btnPauseClick);
			// 
			// CGenericTest
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(784, 638);
			this.Controls.Add(this.m_btnPause);
			this.Controls.Add(this.m_FileListView);
			this.Controls.Add(this.m_DeselectAll);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.m_LastError);
			this.Controls.Add(this.m_LogResults);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.m_CurrentTestDialog);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.m_TotalPassFailText);
			this.Controls.Add(this.m_Progress);
			this.Controls.Add(this.m_RepeatScript);
			this.Controls.Add(this.m_RunScript);
			this.Controls.Add(this.m_ScriptList);
			this.Controls.Add(this.m_LoadScript);
			this.Name = "CGenericTest";
			this.Text = "Scripting Tool ";
			this.SizeChanged += new System.EventHandler(this.GenericTestSizeChanged);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		
		/// <summary>
		/// Stops a running script, or starts one. SetScriptRunning(true) must come before
		/// RunScript(true), because it resets the result counters and port state that the first
		/// step relies on.
		/// </summary>
		private void m_RunScriptClick(object sender, EventArgs e)
		{
			if (true == m_bRunning)
				SetScriptRunning(false);
			else
			{
				SetScriptRunning(true);
				m_bReEnableTimer = false;
				RunScript(true);
			}
		}

		void GenericTestSizeChanged(object sender, EventArgs e)
		{
			// The other four columns and the margins take a fixed 304 pixels, and the text column
			// gets the rest.
			this.m_ColumnText.Width = this.m_ScriptList.Width - 304;
		}
		
		/// <summary>
		/// Runs on a thread-pool thread. If EventHandler has already claimed the gate for this
		/// step, the tick does nothing. Otherwise it ends any delay so telegrams are handled again,
		/// and then grades and advances the step through RunScript.
		/// </summary>
		void m_TimerTick(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (0 != System.Threading.Interlocked.Exchange(ref m_nAdvancePending, 1)) return;
			m_bInDelayState = false;
			m_Timer.Stop();
			m_bReEnableTimer = false;
			RunScript(false);
		}

		void m_FileListViewIndexChanged(object sender, System.EventArgs e)
		{
			int nLoadThisFile = 0;
			if (m_FileListView.SelectedItems.Count > 0)
			{
                // The first column holds a 1-based file number, which is converted to a 0-based
                // index; an unparsable number gives 0.
                int.TryParse(m_FileListView.SelectedItems[0].SubItems[0].Text, out nLoadThisFile);
				if (nLoadThisFile != 0) nLoadThisFile--;
				LoadScriptFile(nLoadThisFile);
			}
		}
		
	    /// <summary>
	    /// Unchecking every row makes a run skip all of them. The button is enabled only while no
	    /// script is running.
	    /// </summary>
	    void m_DeselectAllClick(object sender, EventArgs e)
	    {
			for (int i = 0; i < m_ScriptList.Items.Count; i++)
			{
				m_ScriptList.Items[i].Checked = false;
			}
		}
	    
		/// <summary>
		/// The state comes from the button text. Pausing clears m_bRunning, so a pending reply or
		/// tick grades nothing and no new timer is armed, and Run is disabled. Resuming sets
		/// m_bRunning and calls RunScript(false), which grades whatever the current step holds at
		/// that moment and carries on.
		/// </summary>
		void m_btnPauseClick(object sender, EventArgs e)
		{
			if ("Pause Script" == m_btnPause.Text)
			{
				if (true == m_bRunning)
				{
					m_bRunning = false;
				}
				m_RunScript.Enabled = false;
				m_btnPause.Text = "Start Script";
			}
			else
			{
				if (false == m_bRunning)
				{
					m_bRunning = true;
					RunScript(false);
				}
				m_RunScript.Enabled = true;
				m_btnPause.Text = "Pause Script";
			}
		}
		#endregion Generic UI
	}
}
