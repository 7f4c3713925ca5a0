/*
 * A Windows Forms comms window that shows binary packets from one port connection, adds byte and
 * time counters and a realtime graph, and can split a recorded binary file into one file per
 * element. The constructor subscribes EventHandler to six mediator events, and EventHandler
 * ignores telegrams from other ports. Each received binary packet updates the counters, may be
 * plotted through DisplayRawData, and is passed to LogRawData. When file logging is switched off,
 * the last binary file is split round-robin into per-channel files. The element count, sample
 * count and attachment point set the block sizes and time divisors used throughout.
 */
using System.Windows.Forms;
using System;
using WelvoRia;
using System.Drawing;
using System.Text;
using System.IO;
using System.Runtime.ExceptionServices;

public partial class CBinarySocketCommsDisplay : CSerialCommsDisplay
{
	/// <summary>
	/// Number of interleaved elements per packet; it divides packet lengths and sets how many
	/// channel files the split creates. The constructor sets it to 5.
	/// </summary>
	public int m_NumberElements;
	/// <summary>
	/// Samples per element block; the split uses it to size each block (16384 by default).
	/// </summary>
	public int m_NumberSamples;
	/// <summary>
	/// Selects the sample layout and time divisor: "ADC" means 2-byte samples, and any other value
	/// means 4-byte words. The default is "MIXER1".
	/// </summary>
	public string m_AttachmentPoint;
	public int m_Gain;

	/// <summary>
	/// The constructor builds the extra controls below the base dialog. If any step throws, the
	/// form is disposed before the exception is rethrown, so a half-built window is not left open.
	/// </summary>
	public CBinarySocketCommsDisplay(string init_string, CPortConnection port, CommsFactoryInterface timeref, int top, int left, string szDirectory)
		: base(port, timeref, top, left, szDirectory)
	{
		try
		{
			this.m_NumberElements = 5;
			this.m_NumberSamples = 16384;
			this.m_AttachmentPoint = "MIXER1";
			// Resizing the null field creates a ten-slot array, so the split can index channels 0
			// to 9 only.
			Array.Resize<FileStream>(ref this.m_FileStreamBinaryChannels, 10);

			CMediatorEvent[] subscribedEvents = new[]
			{
				CMediatorEvent.EVENT_RECEIVED_TELEGRAM,
				CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT,
				CMediatorEvent.EVENT_RECEIVED_CHARACTOR,
				CMediatorEvent.EVENT_RECEIVED_BINARY_DATA,
				CMediatorEvent.EVENT_PORT_CLOSED,
				CMediatorEvent.EVENT_SENT_BINARYDATA,
			};
			// One delegate is reused for all six subscriptions, and EventHandler tells the events
			// apart by id.
			this.delegatedCallback = new MediatedEventHandler(this.EventHandler);
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, subscribedEvents[0]);
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, subscribedEvents[1]);
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, subscribedEvents[2]);
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, subscribedEvents[3]);
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, subscribedEvents[4]);
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, subscribedEvents[5]);		
							
			//Adjust for the subclassed size
			this.m_CommsDialog.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
			// These two steps grow the form by 250 pixels in total, which makes room for the
			// counters at y=200–220 and the graph at y=240.
			this.Height = (this.Height + 50);
			this.Height = (this.Height + 200);
			this.m_bDisplayGraph = new CheckBox();
			this.m_TotalDataQuantityBytes = new global::System.Windows.Forms.NumericUpDown();
			this.m_TotalDataQuantityBytes.ReadOnly = true;
			this.m_TotalDataQuantityBytes.Minimum = 0;
			// The starting cap of 1000000000 is raised by EventHandler once the running total
			// passes it.
			this.m_TotalDataQuantityBytes.Maximum = 1000000000;
			this.m_TotalDataQuantityBytes.Value = 0;
			this.m_TotalDataQuantityBytes.Location = new Point(10, 220);
			this.m_TotalDataQuantityBytesLabel = new Label();
			this.m_TotalDataQuantityBytesLabel.Location = new Point(10, 200);
			this.m_TotalDataQuantityBytesLabel.Text = "Number of Bytes Uploaded";
			this.m_TotalDataQuantityBytesLabel.Size = new Size(150, 23);
			this.m_TotalTimeAcquired = new global::System.Windows.Forms.TextBox();
			this.m_TotalTimeAcquired.ReadOnly = true;
			this.m_TotalTimeAcquired.Text = "0";
			this.m_TotalTimeAcquired.Location = new Point(160, 220);
			this.m_TotalTimeAcquiredLabel = new Label();
			this.m_TotalTimeAcquiredLabel.Location = new Point(160, 200);
			this.m_TotalTimeAcquiredLabel.Text = "Amount of time captured";
			this.m_TotalTimeAcquiredLabel.Size = new Size(150, 23);
			this.m_bDisplayGraph.Location = new Point(260, 220);
			this.m_bDisplayGraph.Text = "Display realtime data";
			this.m_bDisplayGraph.Size = new Size(160, 23);
			this.m_bDisplayGraph.Checked = true;
			this.m_bDisplayGraph.Click += new EventHandler(this.m_bDisplayGraphClick);
			this.m_bLogFrameworkDataDisplay = new CheckBox();
			this.m_bLogFrameworkDataDisplay.Location = new Point(420, 220);
			this.m_bLogFrameworkDataDisplay.Text = "Log Framework Data";
			this.m_bLogFrameworkDataDisplay.Size = new Size(160, 23);
			this.m_bLogFrameworkDataDisplay.Checked = false;
			this.m_bLogFrameworkDataDisplay.Click += new EventHandler(this.m_bLogFrameworkDataDisplayClick);
			this.m_bLogFrameworkData = false;
			this.Controls.Add(this.m_bDisplayGraph);
			this.Controls.Add(this.m_bLogFrameworkDataDisplay);
			this.Controls.Add(this.m_TotalDataQuantityBytes);
			this.Controls.Add(this.m_TotalDataQuantityBytesLabel);
			this.Controls.Add(this.m_TotalTimeAcquired);
			this.Controls.Add(this.m_TotalTimeAcquiredLabel);
			this.m_Realtimegraph = new CGraph("", "", 0, 240, this.Width, 200);
			this.Controls.Add(this.m_Realtimegraph);

			// With auto mode off, the axis stays fixed at ±30000, which covers most of the signed
			// 16-bit range produced by DisplayRawData.
			this.m_Realtimegraph.SetMinMax(-30000, 30000);//16bit conversion
			this.m_Realtimegraph.SetAutoMode(false);

			this.m_bChannelBinaryfilesopen = false;

			this.Text = init_string;
			this.Show();
		}
		catch
		{
			base.Dispose(true);
			throw;
		}
		return;
	}

	public void ResetStats()
	{
		this.m_TotalDataQuantityBytes.Value = 0;
		this.m_TotalTimeAcquired.Text = "0";
		return;
	}
	/// <summary>
	/// Runs only when logging to file is on and a writer exists: it closes the current text and
	/// binary streams, then opens a new timestamped text log.
	/// </summary>
	public void NewLogFiles()
	{
		object[] stampFields;

		if (this.m_bLogToFile.Checked &&
			(this.m_StreamWriter != null))
		{

			this.m_CommsDialog.Items.Clear();

			this.m_StreamWriter.Close();
			if (this.m_FileStreamBinary != null)
				this.m_FileStreamBinary.Close();
			{
				// Remove(0) empties the file name before the new name is set.
				this.m_FileName.Text = this.m_FileName.Text.Remove(0);
				this.m_bBinaryfileopen = false;

				DateTime now = DateTime.Now;
				StringBuilder nameBuilder = new StringBuilder();
				nameBuilder.Append("c:\\temp");
				stampFields = new Object[6];
				stampFields[0] = now.Year;
				stampFields[1] = now.Month;
				stampFields[2] = now.Day;
				stampFields[3] = now.Hour;
				stampFields[4] = now.Minute;
				stampFields[5] = now.Second;
				// The stamp fields are not zero-padded. If the name already exists, the file is
				// appended to, not overwritten.
				nameBuilder.AppendFormat(@"\{0}{1}{2}{3}{4}{5}commslog.txt", stampFields);
				string logFileName = nameBuilder.ToString();
				this.m_FileName.Text = logFileName;
				if (File.Exists(logFileName))
					this.m_StreamWriter = File.AppendText(logFileName);
				else
					this.m_StreamWriter = File.CreateText(logFileName);

				this.m_StreamWriter.WriteLine("File Recording started at {0} on the {1}", now.ToLongTimeString(), now.ToLongDateString());
			}
		}
		return;
	}

	/// <summary>
	/// Closes the master binary stream and every non-null channel stream. Empty slots are skipped.
	/// </summary>
	private void CloseBinaryStreams()
	{

		if (this.m_FileStreamBinary != null)
		{
			this.m_FileStreamBinary.Close();
		}
		if (this.m_FileStreamBinaryChannels != null)
		{
			System.IO.FileStream[] channelStreams = this.m_FileStreamBinaryChannels;
			int channelIndex = 0;
			if (channelIndex < channelStreams.Length)
			{
				do
				{
					System.IO.FileStream channelStream = channelStreams[channelIndex];
					if (channelStream != null)
					{
						channelStream.Close();
					}
					channelIndex = (channelIndex + 1);
					channelStreams = this.m_FileStreamBinaryChannels;

				}
				while (channelIndex < channelStreams.Length);
			}
		}
		return;

	}

	/// <summary>
	/// When disposing, the streams are closed first, and the finally block makes sure the base
	/// dispose still runs if a Close throws.
	/// </summary>
	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			try
			{
				CloseBinaryStreams();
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
	/// Splits the master file only when there is more than one element and a last file name is set.
	/// Every exception is caught and dropped, so a failed split leaves no error.
	/// </summary>
	public void CreateIndividualElementFilesFromMaster()
	{
		if (this.m_NumberElements > 1)
		{
			try
			{
				if (this.m_szLastBinaryFile != null)
				{
					System.Text.StringBuilder baseNameBuilder;
					System.Text.StringBuilder channelNameBuilder;
					int bytesRead;
					System.IO.FileStream masterFile;
					masterFile = System.IO.File.Open(this.m_szLastBinaryFile, System.IO.FileMode.Open);

					string baseName = this.m_szLastBinaryFile;
					baseNameBuilder = new StringBuilder();
					byte[] block = null;
					// The base name is cut at the first '.', so "rec.1.bin" gives "rec" and files
					// such as "recChannel0.dat".
					baseName = baseName.Substring(0, baseName.IndexOf('.'));
					baseNameBuilder.Append(baseName);
					{
						int channel = 0;
						while (channel < this.m_NumberElements)
						{
						channelNameBuilder = new StringBuilder();
						channelNameBuilder.Append(baseNameBuilder.ToString());
						channelNameBuilder.AppendFormat("Channel{0}.dat", (Object)channel);
						this.m_FileStreamBinaryChannels[channel] = (System.IO.File.Create(channelNameBuilder.ToString()));
						channel = (channel + 1);
						}
					}

					// Block bytes are samples × 2, doubled for any attachment point other than
					// "ADC". With the defaults, 16384 × 2 × 2 = 65536 bytes.
					int blockSize = this.m_NumberSamples * 2;
					if (this.m_AttachmentPoint != "ADC")
					{
						blockSize = blockSize * 2;
					}

					Array.Resize<byte>(ref block, blockSize);
					{
						bytesRead = 1;
						// Each pass reads one block per channel, so block k goes to channel k mod
						// N. The loop stops after a pass whose last read returned 0, and any reads
						// past the end write zero bytes.
						while (bytesRead > 0)
						{
							{
								int channel = 0;
								while (channel < this.m_NumberElements)
								{
								bytesRead = masterFile.Read(block, 0, blockSize);
								this.m_FileStreamBinaryChannels[channel].Write(block, 0, bytesRead);
								channel = (channel + 1);
								}
							}
						}
					}
					{
						int channel = 0;
						while (channel < this.m_NumberElements)
						{
							this.m_FileStreamBinaryChannels[channel].Close();
							channel = (channel + 1);
						}
					}
					masterFile.Close();
				}
			}
			catch (Exception)
			{


			}
		}
		return;

	}

	/// <summary>
	/// Turning logging off after the base handler has run triggers the per-element split of the
	/// recorded file.
	/// </summary>
	public override void m_bLogToFileClick(Object sender, EventArgs e)
	{
		base.m_bLogToFileClick(sender, e);
		if (!this.m_bLogToFile.Checked)
		{
			CreateIndividualElementFilesFromMaster();
		}
		
		return;
	}

	/// <summary>
	/// Plots only the first 1/N of the packet, taken as the first element's block. m_data is
	/// resized for each packet and passed to the graph.
	/// </summary>
	private void DisplayRawData(byte[] rawdata)
	{
		int wideByteIndex;
		int adcByteIndex;
		int wideSampleIndex;
		if (this.m_AttachmentPoint == "ADC")
		{
			Array.Resize<double>(ref this.m_data, (rawdata.Length / (this.m_NumberElements * 2)));
			int adcSampleIndex = 0;
			adcByteIndex = 0;
			if (adcByteIndex < ((rawdata.Length / this.m_NumberElements) - 1))
			{
				do
				{
					// ADC samples are big-endian 16-bit pairs. With 163840 bytes and N=5, 32768
					// bytes give 16384 values.
					this.m_data[adcSampleIndex] = (short)(rawdata[adcByteIndex + 1] | (rawdata[adcByteIndex] << 8));
					adcSampleIndex = (adcSampleIndex + 1);
					adcByteIndex = (adcByteIndex + 2);

				}
				while (adcByteIndex < ((rawdata.Length / this.m_NumberElements) - 1));
			}
		}
		else
		{
			Array.Resize<double>(ref this.m_data, (rawdata.Length / (this.m_NumberElements * 4)));
			wideSampleIndex = 0;
			wideByteIndex = 0;
			if (wideByteIndex < (rawdata.Length / this.m_NumberElements))
			{
				do
				{
					// In the wider layout, only the low two bytes of each 4-byte word are read,
					// little-endian, and cast to a signed short. With 327680 bytes and N=5, 65536
					// bytes give 16384 values.
					this.m_data[wideSampleIndex] = (short)((rawdata[wideByteIndex + 1] << 8) | rawdata[wideByteIndex]);
					wideSampleIndex = (wideSampleIndex + 1);
					wideByteIndex = (wideByteIndex + 4);

				}
				while (wideByteIndex < (rawdata.Length / this.m_NumberElements));
			}
		}

		this.m_Realtimegraph.SetData(this.m_data);
		return;

	} //DisplayRawData

	/// <summary>
	/// The direct cast throws if dataObj is not a CCommsTelegram. A null object is simply ignored.
	/// </summary>
	private void EventHandler(System.Enum eventId, Object dataObj)
	{

		CCommsTelegram telegram = ((CCommsTelegram)dataObj);
		if (telegram != null)
		{
			// Events from other port connections are ignored, so several windows can share the
			// mediator.
			if (this.m_PortConnection == telegram.m_PortConnection)
			{
				if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM))
				{
					DisplayCommsInput(telegram.m_Text, telegram.m_RxTxTime, false, System.Drawing.Color.Aquamarine);
				}

				if (0 == eventId.CompareTo(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT))
				{
					DisplayCommsOutput(telegram.m_Text, telegram.m_RxTxTime);
				}

				if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_CHARACTOR))
				{
					this.UpdateRx();
				}

				if (0 == eventId.CompareTo(CMediatorEvent.EVENT_SENT_BINARYDATA))
				{
					DisplayCommsOutput("Transmitted Binary packet, length " + telegram.m_RawData.Length.ToString(), telegram.m_RxTxTime);
				}

				if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_BINARY_DATA))
				{
					DisplayCommsOutput("Received Binary packet, length " + telegram.m_RawData.Length.ToString() + ",Num Element " + this.m_NumberElements.ToString() + ",Num Samples in packet " + this.m_NumberSamples.ToString() +
					",Attachment Point - " + (m_AttachmentPoint) + ",Variable Gain " + this.m_Gain.ToString(), telegram.m_RxTxTime);
					Int64 totalBytes;
					// The running total is kept in the read-only counter, whose Maximum is raised
					// once the total passes it.
					totalBytes = System.Convert.ToInt64(this.m_TotalDataQuantityBytes.Value);
					totalBytes = totalBytes + telegram.m_RawData.Length;
					decimal newTotal = System.Convert.ToDecimal(totalBytes);
					// Setting Value above Maximum would throw, so the cap is raised first.
					if (newTotal > this.m_TotalDataQuantityBytes.Maximum)
						this.m_TotalDataQuantityBytes.Maximum = newTotal;
					this.m_TotalDataQuantityBytes.Value = newTotal;

					double secondsCaptured;
					// The division is done on integers before it becomes a double, so any
					// remainder is dropped. With 163840 bytes and N=5, this gives 16384.
					secondsCaptured = totalBytes / (this.m_NumberElements * 2);
					if (this.m_AttachmentPoint == "ADC")
					{
						// ADC: 16384 / 125000 = 0.131072 s; MIXER1: 16384 × 0.5 / 31250 = 0.262144
						// s; any other point divides by 15625.
						secondsCaptured = secondsCaptured / (125000d);
					} 
					else if (this.m_AttachmentPoint == "MIXER1")
					{
						secondsCaptured = secondsCaptured * (0.5d) / (31250d);
					}
					else
					{
						secondsCaptured = secondsCaptured * (0.5d) / (15625d);
					}

					this.m_TotalTimeAcquired.Text = secondsCaptured.ToString();

					if (this.m_bDisplayGraph.Checked)
					{
						this.DisplayRawData(telegram.m_RawData);
					}
					// Logging runs whether or not the graph is shown.
					this.LogRawData(telegram.m_RawData);

				}

				if (0 == eventId.CompareTo(CMediatorEvent.EVENT_PORT_CLOSED))
				{
					// A closed port closes this window as well.
					this.Close();
				}
			}
		}
		return;
	}

	/// <summary>
	/// This only enables or disables the graph control. Whether new data is plotted is checked
	/// again in EventHandler.
	/// </summary>
	private void m_bDisplayGraphClick(Object sender, EventArgs e)
	{
		if (this.m_bDisplayGraph.Checked)
		{
			this.m_Realtimegraph.Enabled = true;
		}
		else
		{
			this.m_Realtimegraph.Enabled = false;
		}

		return;
	}

	/// <summary>
	/// Mirrors the checkbox into the public m_bLogFrameworkData flag.
	/// </summary>
	private void m_bLogFrameworkDataDisplayClick(object sender, EventArgs e)
	{
		if (this.m_bLogFrameworkDataDisplay.Checked)
		{
			this.m_bLogFrameworkData = true;
		}
		else
		{
			this.m_bLogFrameworkData = false;
		}

		return;

	}

	/// <summary>
	/// Holds the plot buffer, which DisplayRawData resizes for each packet.
	/// </summary>
	private double[] m_data = null;
	private CheckBox m_bDisplayGraph;
	private CheckBox m_bLogFrameworkDataDisplay;
	private NumericUpDown m_TotalDataQuantityBytes;
	private Label m_TotalDataQuantityBytesLabel;
	private TextBox m_TotalTimeAcquired;
	private Label m_TotalTimeAcquiredLabel;
	private CGraph m_Realtimegraph;
	private bool m_bChannelBinaryfilesopen;
	/// <summary>
	/// Holds one output stream per element for the split; a slot may be null until the split fills
	/// it.
	/// </summary>
	private FileStream[] m_FileStreamBinaryChannels;
	private string m_szLastBinaryFile;
	public bool m_bLogFrameworkData;


}
