using System.Windows.Forms;
using System;
using WelvoRia;
using System.Drawing;
using System.Text;
using System.IO;
using System.Runtime.ExceptionServices;

/// <summary>
/// Terminal window for a binary socket port: logs text and binary traffic, totals received bytes,
/// converts them into captured time, and plots each packet when the graph box is ticked.
/// </summary>
public partial class CBinarySocketCommsDisplay : CSerialCommsDisplay
{
	public int m_NumberElements;
	public int m_NumberSamples;
	public string m_AttachmentPoint;
	public int m_Gain;

	public CBinarySocketCommsDisplay(string init_string, CPortConnection port, CommsFactoryInterface timeref, int top, int left, string szDirectory)
		: base(port, timeref, top, left, szDirectory)
	{
		try
		{
			this.m_NumberElements = 5;
			this.m_NumberSamples = 16384;
			this.m_AttachmentPoint = "MIXER1";
			// Room for ten per-channel streams. The split into channels can never use more than
			// this.
			Array.Resize<FileStream>(ref this.m_FileStreamBinaryChannels, 10);

			CMediatorEvent[] _localArray = new[]
			{
				CMediatorEvent.EVENT_RECEIVED_TELEGRAM,
				CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT,
				CMediatorEvent.EVENT_RECEIVED_CHARACTOR,
				CMediatorEvent.EVENT_RECEIVED_BINARY_DATA,
				CMediatorEvent.EVENT_PORT_CLOSED,
				CMediatorEvent.EVENT_SENT_BINARYDATA,
			};
			this.delegatedCallback = new MediatedEventHandler(this.EventHandler);
			// All six events go to the same handler, which checks the event id itself.
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, _localArray[0]);
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, _localArray[1]);
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, _localArray[2]);
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, _localArray[3]);
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, _localArray[4]);
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, _localArray[5]);		
							
			//Adjust for the subclassed size
			this.m_CommsDialog.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
			this.Height = (this.Height + 50);
			this.Height = (this.Height + 200);
			this.m_bDisplayGraph = new CheckBox();
			this.m_TotalDataQuantityBytes = new global::System.Windows.Forms.NumericUpDown();
			this.m_TotalDataQuantityBytes.ReadOnly = true;
			this.m_TotalDataQuantityBytes.Minimum = 0;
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

			// The fixed range covers the signed 16-bit samples plotted by DisplayRawData.
			this.m_Realtimegraph.SetMinMax(-30000, 30000);//16bit conversion
			this.m_Realtimegraph.SetAutoMode(false);

			this.m_bChannelBinaryfilesopen = false;

			this.Text = init_string;
			this.Show();
		}
		catch
		{
			// If setup fails partway, the form is disposed before the exception is rethrown, so a
			// half-built window is not left behind.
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
	/// Starts a new timestamped text log, but only while logging is on and a writer already exists.
	/// The name fields are not zero-padded, so names from different times can collide; File.Exists
	/// then makes the log append.
	/// </summary>
	public void NewLogFiles()
	{
		object[] _local42;

		if (this.m_bLogToFile.Checked &&
			(this.m_StreamWriter != null))
		{

			this.m_CommsDialog.Items.Clear();

			this.m_StreamWriter.Close();
			if (this.m_FileStreamBinary != null)
				this.m_FileStreamBinary.Close();
			{
				// Remove(0) clears the text box before the new name is set.
				this.m_FileName.Text = this.m_FileName.Text.Remove(0);
				this.m_bBinaryfileopen = false;

				DateTime _local10 = DateTime.Now;
				StringBuilder _local87 = new StringBuilder();
				_local87.Append("c:\\temp");
				_local42 = new Object[6];
				_local42[0] = _local10.Year;
				_local42[1] = _local10.Month;
				_local42[2] = _local10.Day;
				_local42[3] = _local10.Hour;
				_local42[4] = _local10.Minute;
				_local42[5] = _local10.Second;
				_local87.AppendFormat(@"\{0}{1}{2}{3}{4}{5}commslog.txt", _local42);
				string _local11 = _local87.ToString();
				this.m_FileName.Text = _local11;
				if (File.Exists(_local11))
					this.m_StreamWriter = File.AppendText(_local11);
				else
					this.m_StreamWriter = File.CreateText(_local11);

				this.m_StreamWriter.WriteLine("File Recording started at {0} on the {1}", _local10.ToLongTimeString(), _local10.ToLongDateString());
			}
		}
		return;
	}

	/// <summary>
	/// Closes the master stream and every per-channel stream. Empty slots in the channel array are
	/// skipped.
	/// </summary>
	private void CloseBinaryStreams()
	{

		if (this.m_FileStreamBinary != null)
		{
			this.m_FileStreamBinary.Close();
		}
		if (this.m_FileStreamBinaryChannels != null)
		{
			System.IO.FileStream[] _local15 = this.m_FileStreamBinaryChannels;
			int _local16 = 0;
			if (_local16 < _local15.Length)
			{
				do
				{
					System.IO.FileStream _local22 = _local15[_local16];
					if (_local22 != null)
					{
						_local22.Close();
					}
					_local16 = (_local16 + 1);
					_local15 = this.m_FileStreamBinaryChannels;

				}
				while (_local16 < _local15.Length);
			}
		}
		return;

	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			// The finally makes sure the base form is still disposed even if closing a stream
			// throws.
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
	/// Splits the last master binary recording into one Channel&lt;n&gt;.dat file per element. It
	/// does nothing for a single element or when no recording has been made.
	/// </summary>
	public void CreateIndividualElementFilesFromMaster()
	{
		if (this.m_NumberElements > 1)
		{
			try
			{
				if (this.m_szLastBinaryFile != null)
				{
					System.Text.StringBuilder _local84;
					System.Text.StringBuilder _local111;
					int _local163;
					System.IO.FileStream _local173;
					_local173 = System.IO.File.Open(this.m_szLastBinaryFile, System.IO.FileMode.Open);

					string _local170 = this.m_szLastBinaryFile;
					_local84 = new StringBuilder();
					byte[] _local187 = null;
					// The base name is cut at the first dot in the whole path, so a dot in a
					// folder name also shortens it. A path with no dot makes IndexOf return -1,
					// Substring throws, and the empty catch below swallows it.
					_local170 = _local170.Substring(0, _local170.IndexOf('.'));
					_local84.Append(_local170);
					{
						int _local113 = 0;
						while (_local113 < this.m_NumberElements)
						{
						_local111 = new StringBuilder();
						_local111.Append(_local84.ToString());
						_local111.AppendFormat("Channel{0}.dat", (Object)_local113);
						// Channel files go into the array created with ten slots, so
						// m_NumberElements above 10 throws and is swallowed silently. A file
						// opened before the throw also stays open.
						this.m_FileStreamBinaryChannels[_local113] = (System.IO.File.Create(_local111.ToString()));
						_local113 = (_local113 + 1);
						}
					}

					// One block per channel is m_NumberSamples 16-bit values. Example: 16384
					// samples give 32768 bytes at ADC, and 65536 bytes at other attachment points,
					// which carry four bytes per sample.
					int _local178 = this.m_NumberSamples * 2;
					if (this.m_AttachmentPoint != "ADC")
					{
						_local178 = _local178 * 2;
					}

					Array.Resize<byte>(ref _local187, _local178);
					{
						_local163 = 1;
						// The read loop stops only after a full pass over every element. Reads
						// keep rotating between channel files, so each file receives one block in
						// turn, and any element after the end of the file gets a zero-length
						// write.
						while (_local163 > 0)
						{
							{
								int _local150 = 0;
								while (_local150 < this.m_NumberElements)
								{
								_local163 = _local173.Read(_local187, 0, _local178);
								this.m_FileStreamBinaryChannels[_local150].Write(_local187, 0, _local163);
								_local150 = (_local150 + 1);
								}
							}
						}
					}
					{
						int _local167 = 0;
						while (_local167 < this.m_NumberElements)
						{
							this.m_FileStreamBinaryChannels[_local167].Close();
							_local167 = (_local167 + 1);
						}
					}
					_local173.Close();
				}
			}
			catch (Exception)
			{


			}
		}
		return;

	}

	/// <summary>
	/// The base handler runs first, so the logging state is updated before a recording that has
	/// just stopped is split into per-channel files.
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

	private void DisplayRawData(byte[] rawdata)
	{
		int _local68;
		int _local69;
		int _local70;
		if (this.m_AttachmentPoint == "ADC")
		{
			// The array is sized to one element's sample count. Example: a 163840-byte packet with
			// 5 elements gives 16384 doubles.
			Array.Resize<double>(ref this.m_data, (rawdata.Length / (this.m_NumberElements * 2)));
			int _local79 = 0;
			_local69 = 0;
			if (_local69 < ((rawdata.Length / this.m_NumberElements) - 1))
			{
				do
				{
					// ADC samples are big-endian 16-bit values, high byte first. Only the first
					// 1/m_NumberElements of the packet is plotted, which is the first element's
					// share.
					this.m_data[_local79] = (short)(rawdata[_local69 + 1] | (rawdata[_local69] << 8));
					_local79 = (_local79 + 1);
					_local69 = (_local69 + 2);

				}
				while (_local69 < ((rawdata.Length / this.m_NumberElements) - 1));
			}
		}
		else
		{
			Array.Resize<double>(ref this.m_data, (rawdata.Length / (this.m_NumberElements * 4)));
			_local70 = 0;
			_local68 = 0;
			if (_local68 < (rawdata.Length / this.m_NumberElements))
			{
				do
				{
					// Other attachment points give 4-byte samples. Only the low two bytes are
					// read, little-endian. The stride of 4 walks the first element's share of the
					// packet.
					this.m_data[_local70] = (short)((rawdata[_local68 + 1] << 8) | rawdata[_local68]);
					_local70 = (_local70 + 1);
					_local68 = (_local68 + 4);

				}
				while (_local68 < (rawdata.Length / this.m_NumberElements));
			}
		}

		this.m_Realtimegraph.SetData(this.m_data);
		return;

	} //DisplayRawData

	private void EventHandler(System.Enum eventId, Object dataObj)
	{

		// This is a direct cast, so a payload that is not a CCommsTelegram throws
		// InvalidCastException. Only a null payload is skipped.
		CCommsTelegram _local52 = ((CCommsTelegram)dataObj);
		if (_local52 != null)
		{
			// Events raised for other ports are ignored, so several terminals can share the one
			// mediator.
			if (this.m_PortConnection == _local52.m_PortConnection)
			{
				if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM))
				{
					DisplayCommsInput(_local52.m_Text, _local52.m_RxTxTime, false, System.Drawing.Color.Aquamarine);
				}

				if (0 == eventId.CompareTo(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT))
				{
					DisplayCommsOutput(_local52.m_Text, _local52.m_RxTxTime);
				}

				if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_CHARACTOR))
				{
					this.UpdateRx();
				}

				if (0 == eventId.CompareTo(CMediatorEvent.EVENT_SENT_BINARYDATA))
				{
					DisplayCommsOutput("Transmitted Binary packet, length " + _local52.m_RawData.Length.ToString(), _local52.m_RxTxTime);
				}

				if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_BINARY_DATA))
				{
					DisplayCommsOutput("Received Binary packet, length " + _local52.m_RawData.Length.ToString() + ",Num Element " + this.m_NumberElements.ToString() + ",Num Samples in packet " + this.m_NumberSamples.ToString() +
					",Attachment Point - " + (m_AttachmentPoint) + ",Variable Gain " + this.m_Gain.ToString(), _local52.m_RxTxTime);
					Int64 _local175;
					// The running total is kept in the read-only counter, whose Maximum is raised
					// once the total passes it.
					_local175 = System.Convert.ToInt64(this.m_TotalDataQuantityBytes.Value);
					_local175 = _local175 + _local52.m_RawData.Length;
					decimal _local176 = System.Convert.ToDecimal(_local175);
					if (_local176 > this.m_TotalDataQuantityBytes.Maximum)
						this.m_TotalDataQuantityBytes.Maximum = _local176;
					this.m_TotalDataQuantityBytes.Value = _local176;

					double _local173;
					// Captured time counts bytes over all elements at two bytes per sample, using
					// integer division. Example: 1,250,000 bytes over 5 elements gives 125,000
					// samples, which is 1 second at ADC or 2 seconds at MIXER1.
					_local173 = _local175 / (this.m_NumberElements * 2);
					if (this.m_AttachmentPoint == "ADC")
					{
						_local173 = _local173 / (125000d);
					} 
					else if (this.m_AttachmentPoint == "MIXER1")
					{
						// Any attachment point other than ADC has twice the bytes per sample, so
						// the sample count is halved before dividing by the rate.
						_local173 = _local173 * (0.5d) / (31250d);
					}
					else
					{
						_local173 = _local173 * (0.5d) / (15625d);
					}

					this.m_TotalTimeAcquired.Text = _local173.ToString();

					if (this.m_bDisplayGraph.Checked)
					{
						this.DisplayRawData(_local52.m_RawData);
					}
					this.LogRawData(_local52.m_RawData);

				}

				if (0 == eventId.CompareTo(CMediatorEvent.EVENT_PORT_CLOSED))
				{
					// Closing the form when its port closes runs Dispose, which closes any binary
					// streams still open.
					this.Close();
				}
			}
		}
		return;
	}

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

	private double[] m_data = null;
	private CheckBox m_bDisplayGraph;
	private CheckBox m_bLogFrameworkDataDisplay;
	private NumericUpDown m_TotalDataQuantityBytes;
	private Label m_TotalDataQuantityBytesLabel;
	private TextBox m_TotalTimeAcquired;
	private Label m_TotalTimeAcquiredLabel;
	private CGraph m_Realtimegraph;
	private bool m_bChannelBinaryfilesopen;
	private FileStream[] m_FileStreamBinaryChannels;
	private string m_szLastBinaryFile;
	public bool m_bLogFrameworkData;


}
