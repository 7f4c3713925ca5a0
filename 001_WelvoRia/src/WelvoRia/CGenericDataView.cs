/*
 * Plots numbers taken from received telegram text. The constructor subscribes the form to the
 * mediator's received-telegram event, Dispose unsubscribes it, and EventHandler parses each
 * telegram according to the mode combo box. In "Individual Values" mode, up to three search
 * strings each feed a rolling buffer capped by the Points control; the buffers go to the graph
 * together and each one's mean is shown. In "Large Fields" mode, every delimited field that holds
 * the prefix is split into values, parsed as hex or decimal, and plotted as one series. The
 * designer event handlers only switch the visible settings group and the enabled field boxes, and
 * those Enabled flags decide which fields get parsed. The three classes at the end are plain
 * holders for test results and port parsing settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Globalization;
using System.Text.RegularExpressions;



namespace WelvoRia
{
	/// <summary>
	/// The constructor calls Show itself, so creating an instance is enough to open the window.
	/// </summary>
	public class CGenericDataView : System.Windows.Forms.Form
	{
		CGraph m_Graph;
		/// <summary>
		/// Rolling buffer for field 1; it is null until its first value arrives, and the Clear
		/// Graph button sets it back to null.
		/// </summary>
		private double[] m_pData1;
		/// <summary>
		/// Buffers for fields 2 and 3; before plotting they are resized to field 1's length, so
		/// they can be cut short or padded with zeros.
		/// </summary>
		private double[] m_pData2;
		private double[] m_pData3 ;
		private System.Windows.Forms.CheckBox m_Hex ;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ComboBox m_Mode;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.NumericUpDown m_NumberValues;
		private System.Windows.Forms.TextBox m_Field3;
		private System.Windows.Forms.TextBox m_Field2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox m_Field1;
		private System.Windows.Forms.Button m_ClearGraph;
		private System.Windows.Forms.ComboBox m_NumberFields;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox m_Field3Average;
		private System.Windows.Forms.TextBox m_Field2Average;
		private System.Windows.Forms.TextBox m_Field1Average;
		private System.Windows.Forms.Label label8;
		/// <summary>
		/// Kept in a field so that Dispose unsubscribes the same delegate instance that was
		/// subscribed.
		/// </summary>
		MediatedEventHandler delegatedCallback;
		private System.Windows.Forms.TextBox m_PrefixText;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox m_ValueSeperator;
		private System.Windows.Forms.TextBox m_FieldSeperator;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown m_SplitNumber;
		private System.Windows.Forms.Label label4;
		private System.ComponentModel.Container components = null;

		// Constructor
		public CGenericDataView()
		{
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

				// The graph is sized from the form's Width and Height, which are only final after
				// InitializeComponent has set ClientSize.
				m_Graph = new CGraph("","",5,70,Width-30, Height-110 );
				Controls.Add(m_Graph);
				m_Graph.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                m_Graph.SetPointsVisable(true);

				//Subscribe to Received Telegram messages
				delegatedCallback = EventHandler;
				CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback,CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
				Show();
			}
			catch
			{
				// Dispose(true) also unsubscribes, so a failure after subscribing does not leave
				// the mediator holding this form; the exception is then passed on.
				Dispose();
				throw;
			}
		}

		private void EventHandler(Enum eventId, Object dataObj)
		{
			string classname;
			// Only the received-telegram event is handled, and the payload is cast to
			// CCommsTelegram, which throws if it is any other type.
			if(eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM)==0)
			{
				classname = ((CCommsTelegram)dataObj).m_Text;
			
				if(m_Mode.Text == "Individual Values")
				{
					
					int v;
					bool bField1Found = false;
					bool bField2Found = false;
					bool bField3Found = false;
					// Field 1's text must appear in the telegram; the field 2 and 3 checks, the
					// plotting and the averages are all nested inside this block.
					if(classname.Contains(m_Field1.Text))
					{
						// The field text goes into the pattern as-is, followed by one non-letter
						// character, an optional sign, digits, any one character, then digits; the
						// group keeps that first non-letter. With ";R" and "x;R-12.5" the group is
						// "-12.5", which parses to -12.5; with ";R 12.5" the leading space is
						// allowed by NumberStyles.Float.
						Regex r1 = new Regex(m_Field1.Text+@"(?<GenericValue>[^a-zA-Z][-+]?\d*.\d*)", RegexOptions.Compiled|RegexOptions.CultureInvariant);
						if (r1.IsMatch(classname))
						{
							Match m = r1.Match(classname);
							double Value = 0.0;
							
							// If the first capture fails to parse, a second pattern without the
							// any-character-plus-digits tail is tried: for ";R 7;" the capture "
							// 7;" fails and the fallback " 7" gives 7.
							if((double.TryParse(m.Groups["GenericValue"].Value,NumberStyles.Float|NumberStyles.AllowThousands,CultureInfo.InvariantCulture,out Value ))||					//Grab up to 3 Fields
								(double.TryParse((new Regex(m_Field1.Text+@"(?<GenericValue>[^a-zA-Z][-+]?\d*)", RegexOptions.Compiled|RegexOptions.CultureInvariant)).Match(classname).Groups["GenericValue"].Value,NumberStyles.Float|NumberStyles.AllowThousands,CultureInfo.InvariantCulture,out Value )))
							{
								if(m_pData1==null) m_pData1 = new double[1]; //Create buffers
								else				//Shuffle buffer data along
								{
									// Once the buffer holds the Points count, entries shift down
									// one place, index 0 (the oldest) is dropped, and the new
									// value fills the last slot; below that count the array grows
									// by one. With Points 3, [1,2,3] plus 4 gives [2,3,4].
									// Lowering Points later does not shrink a longer buffer.
									if(m_pData1.Length>=(double)m_NumberValues.Value)  //Buffer full
									{
										for(v=0;v<m_pData1.Length-1;v++)			//Knock off the value at the end of the buffer
											m_pData1[v]=m_pData1[v+1];
									}
									else
									{
										System.Array.Resize( ref m_pData1, m_pData1.Length + 1);//Increase buffer size by one
									}
								}
								m_pData1[m_pData1.Length-1] = Value;
								bField1Found = true;
							}
						}
						// Field 2 is searched only while its box is enabled, which
						// m_NumberFieldsChanged controls.
						if(m_Field2.Enabled == true && classname.Contains(m_Field2.Text))
						{
							Regex r2 = new Regex(m_Field2.Text+@"(?<GenericValue>[^a-zA-Z][-+]?\d*.\d*)", RegexOptions.Compiled|RegexOptions.CultureInvariant);
							if (r2.IsMatch(classname))
							{
								Match m = r2.Match(classname);
								double Value = 0.0;
								
								if((double.TryParse(m.Groups["GenericValue"].Value,NumberStyles.Float|NumberStyles.AllowThousands,CultureInfo.InvariantCulture,out Value ))||					//Grab up to 3 Fields
									(double.TryParse((new Regex(m_Field2.Text+@"(?<GenericValue>[^a-zA-Z][-+]?\d*)", RegexOptions.Compiled|RegexOptions.CultureInvariant)).Match(classname).Groups["GenericValue"].Value,NumberStyles.Float|NumberStyles.AllowThousands,CultureInfo.InvariantCulture,out Value )))
								{
									if(m_pData2==null) m_pData2 = new double[1]; //Create buffers
									else				//Shuffle buffer data along
									{
										if(m_pData2.Length>=(double)m_NumberValues.Value)  //Buffer full
										{
											for(v=0;v<m_pData2.Length-1;v++)			//Knock off the value at the end of the buffer
												m_pData2[v]=m_pData2[v+1];
										}
										else
										{
											System.Array.Resize( ref m_pData2, m_pData2.Length + 1);//Increase buffer size by one
										}
									}
									m_pData2[m_pData2.Length-1] = Value;
									bField2Found = true;
								}
							}
						}

						if(m_Field3.Enabled == true && classname.Contains(m_Field3.Text))
						{
							Regex r3 = new Regex(m_Field3.Text+@"(?<GenericValue>[^a-zA-Z][-+]?\d*.\d*)", RegexOptions.Compiled|RegexOptions.CultureInvariant);
							if (r3.IsMatch(classname))
							{
								Match m = r3.Match(classname);
								double Value = 0.0;
								
								if((double.TryParse(m.Groups["GenericValue"].Value,NumberStyles.Float|NumberStyles.AllowThousands,CultureInfo.InvariantCulture,out Value ))||					//Grab up to 3 Fields
									(double.TryParse((new Regex(m_Field3.Text+@"(?<GenericValue>[^a-zA-Z][-+]?\d*)", RegexOptions.Compiled|RegexOptions.CultureInvariant)).Match(classname).Groups["GenericValue"].Value,NumberStyles.Float|NumberStyles.AllowThousands,CultureInfo.InvariantCulture,out Value )))
								{
									if(m_pData3==null) m_pData3 = new double[1]; //Create buffers
									else				//Shuffle buffer data along
									{
										if(m_pData3.Length>=(double)m_NumberValues.Value)  //Buffer full
										{
											for(v=0;v<m_pData3.Length-1;v++)			//Knock off the value at the end of the buffer
												m_pData3[v]=m_pData3[v+1];
										}
										else
										{
											System.Array.Resize( ref m_pData3, m_pData3.Length + 1);//Increase buffer size by one
										}
									}
									m_pData3[m_pData3.Length-1] = Value;
									bField3Found = true;
								}
							}
						}

						// The graph is fed only when field 1 gave a value in this telegram; field
						// 2 is plotted only alongside it, and field 3 only when fields 1 and 2
						// were both found.
						if(bField1Found==true)
						{
							if(bField2Found==true)
							{
								if(bField3Found==true)
								{
									int l = m_pData1.Length;
									// Array.Resize keeps leading entries and pads with zeros, so
									// if field 1 has 5 points and field 2 has 3, field 2 gains two
									// trailing zeros, and those zeros also enter its average
									// below.
									if(m_pData2.Length != l)
										System.Array.Resize( ref m_pData2, l );
									int k = m_pData1.Length;
									if(m_pData3.Length != k )
										System.Array.Resize( ref m_pData3, k);
									m_Graph.SetData(m_pData1, m_pData2,m_pData3);
								}
								else
								{
									int j = m_pData1.Length;
									if(m_pData2.Length != j)
										System.Array.Resize( ref m_pData2, j );
									m_Graph.SetData(m_pData1, m_pData2);
								}
							}
							else
							{
								m_Graph.SetData(m_pData1);
							}
							//Compute Averages
							double Total = 0.0;
							int i;
							int len = m_pData1.Length;
							for(i=0;i<len;i++)
								Total = m_pData1[i] + Total;
							// The buffer holds at least one entry here, so len is never zero; the
							// mean is shown with two decimals.
							double d1 = Total/len;
							m_Field1Average.Text=d1.ToString("f2");
						}

						if(bField2Found == true)
						{
							//Compute Averages
							double Total2 = 0.0;
							int i;
							int len = m_pData2.Length;
							for(i=0;i<len;i++)
								Total2 = m_pData2[i] + Total2;
							double d2 = Total2/len;
							m_Field2Average.Text=d2.ToString("f2");

						}
						if(bField3Found == true)
						{
							//Compute Averages
							double Total3 = 0.0;
							int i;
							int len = m_pData3.Length;
							for(i=0;i<len;i++)
								Total3 = m_pData3[i] + Total3;
							double d3 = Total3/len;
							m_Field3Average.Text=d3.ToString("f2");
						}
					}
				}
				else if((m_Mode.Text == "Large Fields")&&(classname.Contains(m_PrefixText.Text)))		//Large Number Entry Field
				{
					int  i,j;
					int v;
					string[] Values;
					double[] Data = null;
					int GO;
					double d;
					// Each character in the separator box is its own delimiter; an empty box makes
					// String.Split split on white space.
					string[] FieldValues = classname.Split(m_FieldSeperator.Text.ToCharArray());
					for(j=0;j<FieldValues.Length;j++)
					{
						
						// An empty prefix makes IndexOf return 0, so every field matches; Replace
						// is skipped in that case because it throws on an empty search string.
						if(FieldValues[j].IndexOf(m_PrefixText.Text)>=0)		//Field Found!
						{
							if(m_PrefixText.Text.Length>0)
								FieldValues[j]=FieldValues[j].Replace(m_PrefixText.Text,"");
							Values=FieldValues[j].Split(m_ValueSeperator.Text.ToCharArray());
							GO = 0;
							// GO counts the values already collected from earlier matching fields,
							// so the values of several fields are appended into one series.
							if(Data!=null)
								GO = Data.Length;
							System.Array.Resize( ref Data, Values.Length + GO );
							
							for(i=0;i<Values.Length;i++)
							{
								if(m_Hex.Checked == true)
								{	
									// With the default prefix and separators, "DBGA1A;FF,X" yields
									// the field "1A;FF" and the values 26 and 255; text that fails
									// to parse is stored as 0, not skipped, so positions stay
									// aligned.
									if((int.TryParse(Values[i],NumberStyles.HexNumber,null,out v)))
									{
										Data[i+GO] = v;
									}
									else Data[i+GO] = 0;
								}
								else
								{
									if((double.TryParse(Values[i],NumberStyles.Float|NumberStyles.AllowThousands,CultureInfo.InvariantCulture,out d)))
										Data[i+GO] = d;
									else Data[i+GO] = 0;
								}
							}
						}
					}
					// A lone value is not plotted; at least two are needed.
					if((Data!=null)&&(Data.Length>1))
						m_Graph.SetData(Data);
				}
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
		
			if( disposing )
			{
				try
				{
					// The finally block makes sure the base form still releases its resources even
					// if unsubscribing throws.
					CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
					if (components != null) 
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
				
			}
			else
			{
				base.Dispose( disposing );
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_PrefixText = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.m_ValueSeperator = new System.Windows.Forms.TextBox();
			this.m_FieldSeperator = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.m_SplitNumber = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.m_Hex = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.m_Mode = new System.Windows.Forms.ComboBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.m_Field3Average = new System.Windows.Forms.TextBox();
			this.m_Field2Average = new System.Windows.Forms.TextBox();
			this.m_Field1Average = new System.Windows.Forms.TextBox();
			this.m_NumberFields = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.m_ClearGraph = new System.Windows.Forms.Button();
			this.m_NumberValues = new System.Windows.Forms.NumericUpDown();
			this.m_Field3 = new System.Windows.Forms.TextBox();
			this.m_Field2 = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.m_Field1 = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.m_SplitNumber)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_NumberValues)).BeginInit();
			this.SuspendLayout();
			// 
			// m_PrefixText
			// 
			this.m_PrefixText.Location = new System.Drawing.Point(65, 13);
			this.m_PrefixText.Name = "m_PrefixText";
			this.m_PrefixText.Size = new System.Drawing.Size(72, 20);
			this.m_PrefixText.TabIndex = 0;
			this.m_PrefixText.Text = "DBGA";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(2, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(57, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Prefix Text";
			// 
			// m_ValueSeperator
			// 
			this.m_ValueSeperator.Location = new System.Drawing.Point(232, 13);
			this.m_ValueSeperator.Name = "m_ValueSeperator";
			this.m_ValueSeperator.Size = new System.Drawing.Size(25, 20);
			this.m_ValueSeperator.TabIndex = 2;
			this.m_ValueSeperator.Text = ";";
			// 
			// m_FieldSeperator
			// 
			this.m_FieldSeperator.Location = new System.Drawing.Point(352, 13);
			this.m_FieldSeperator.Name = "m_FieldSeperator";
			this.m_FieldSeperator.Size = new System.Drawing.Size(26, 20);
			this.m_FieldSeperator.TabIndex = 3;
			this.m_FieldSeperator.Text = ",";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(143, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(83, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Value Seperator";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(268, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(78, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "Field Seperator";
			// 
			// m_SplitNumber
			// 
			this.m_SplitNumber.Location = new System.Drawing.Point(498, 14);
			this.m_SplitNumber.Name = "m_SplitNumber";
			this.m_SplitNumber.Size = new System.Drawing.Size(53, 20);
			this.m_SplitNumber.TabIndex = 6;
			this.m_SplitNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(384, 16);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(108, 13);
			this.label4.TabIndex = 7;
			this.label4.Text = "No. times to split data";
			// 
			// m_Hex
			// 
			this.m_Hex.AutoSize = true;
			this.m_Hex.Checked = true;
			this.m_Hex.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_Hex.Location = new System.Drawing.Point(557, 17);
			this.m_Hex.Name = "m_Hex";
			this.m_Hex.Size = new System.Drawing.Size(71, 17);
			this.m_Hex.TabIndex = 8;
			this.m_Hex.Text = "Hex Data";
			this.m_Hex.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.m_PrefixText);
			this.groupBox1.Controls.Add(this.m_Hex);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.m_ValueSeperator);
			this.groupBox1.Controls.Add(this.m_SplitNumber);
			this.groupBox1.Controls.Add(this.m_FieldSeperator);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Location = new System.Drawing.Point(100, 2);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(627, 39);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			// 
			// m_Mode
			// 
			this.m_Mode.FormattingEnabled = true;
			this.m_Mode.Items.AddRange(new object[] {
            "Large Fields",
            "Individual Values"});
			this.m_Mode.Location = new System.Drawing.Point(3, 14);
			this.m_Mode.Name = "m_Mode";
			this.m_Mode.Size = new System.Drawing.Size(93, 21);
			this.m_Mode.TabIndex = 10;
			this.m_Mode.Text = "Individual Values";
			this.m_Mode.TextChanged += new System.EventHandler(this.m_ModeChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.m_Field3Average);
			this.groupBox2.Controls.Add(this.m_Field2Average);
			this.groupBox2.Controls.Add(this.m_Field1Average);
			this.groupBox2.Controls.Add(this.m_NumberFields);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.m_ClearGraph);
			this.groupBox2.Controls.Add(this.m_NumberValues);
			this.groupBox2.Controls.Add(this.m_Field3);
			this.groupBox2.Controls.Add(this.m_Field2);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.m_Field1);
			this.groupBox2.Location = new System.Drawing.Point(100, 2);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(621, 65);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(134, 43);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(50, 13);
			this.label7.TabIndex = 19;
			this.label7.Text = "Average ";
			this.label7.Click += new System.EventHandler(this.label7_Click);
			// 
			// m_Field3Average
			// 
			this.m_Field3Average.Location = new System.Drawing.Point(336, 40);
			this.m_Field3Average.Name = "m_Field3Average";
			this.m_Field3Average.ReadOnly = true;
			this.m_Field3Average.Size = new System.Drawing.Size(72, 20);
			this.m_Field3Average.TabIndex = 18;
			this.m_Field3Average.Text = "0.00";
			// 
			// m_Field2Average
			// 
			this.m_Field2Average.Location = new System.Drawing.Point(263, 40);
			this.m_Field2Average.Name = "m_Field2Average";
			this.m_Field2Average.ReadOnly = true;
			this.m_Field2Average.Size = new System.Drawing.Size(72, 20);
			this.m_Field2Average.TabIndex = 17;
			this.m_Field2Average.Text = "0.00";
			// 
			// m_Field1Average
			// 
			this.m_Field1Average.Location = new System.Drawing.Point(190, 40);
			this.m_Field1Average.Name = "m_Field1Average";
			this.m_Field1Average.ReadOnly = true;
			this.m_Field1Average.Size = new System.Drawing.Size(72, 20);
			this.m_Field1Average.TabIndex = 16;
			this.m_Field1Average.Text = "0.00";
			// 
			// m_NumberFields
			// 
			this.m_NumberFields.FormattingEnabled = true;
			this.m_NumberFields.Items.AddRange(new object[] {
            "1 Field",
            "2 Fields",
            "3 Fields"});
			this.m_NumberFields.Location = new System.Drawing.Point(46, 13);
			this.m_NumberFields.Name = "m_NumberFields";
			this.m_NumberFields.Size = new System.Drawing.Size(78, 21);
			this.m_NumberFields.TabIndex = 15;
			this.m_NumberFields.Text = "1 Field";
			this.m_NumberFields.TextChanged += new System.EventHandler(this.m_NumberFieldsChanged);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(412, 19);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(36, 13);
			this.label6.TabIndex = 13;
			this.label6.Text = "Points";
			// 
			// m_ClearGraph
			// 
			this.m_ClearGraph.Location = new System.Drawing.Point(525, 15);
			this.m_ClearGraph.Name = "m_ClearGraph";
			this.m_ClearGraph.Size = new System.Drawing.Size(90, 21);
			this.m_ClearGraph.TabIndex = 14;
			this.m_ClearGraph.Text = "Clear Graph";
			this.m_ClearGraph.UseVisualStyleBackColor = true;
			this.m_ClearGraph.Click += new System.EventHandler(this.m_ClearGraphClick);
			// 
			// m_NumberValues
			// 
			this.m_NumberValues.Location = new System.Drawing.Point(454, 15);
			this.m_NumberValues.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
			this.m_NumberValues.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.m_NumberValues.Name = "m_NumberValues";
			this.m_NumberValues.Size = new System.Drawing.Size(53, 20);
			this.m_NumberValues.TabIndex = 12;
			this.m_NumberValues.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			// 
			// m_Field3
			// 
			this.m_Field3.Enabled = false;
			this.m_Field3.Location = new System.Drawing.Point(336, 14);
			this.m_Field3.Name = "m_Field3";
			this.m_Field3.Size = new System.Drawing.Size(72, 20);
			this.m_Field3.TabIndex = 13;
			this.m_Field3.Text = ";R";
			// 
			// m_Field2
			// 
			this.m_Field2.Enabled = false;
			this.m_Field2.Location = new System.Drawing.Point(263, 14);
			this.m_Field2.Name = "m_Field2";
			this.m_Field2.Size = new System.Drawing.Size(72, 20);
			this.m_Field2.TabIndex = 13;
			this.m_Field2.Text = ";R";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(6, 16);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(34, 13);
			this.label5.TabIndex = 12;
			this.label5.Text = "Fields";
			// 
			// m_Field1
			// 
			this.m_Field1.Location = new System.Drawing.Point(190, 14);
			this.m_Field1.Name = "m_Field1";
			this.m_Field1.Size = new System.Drawing.Size(72, 20);
			this.m_Field1.TabIndex = 12;
			this.m_Field1.Text = ";R";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(134, 18);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(33, 13);
			this.label8.TabIndex = 20;
			this.label8.Text = "Prefix";
			// 
			// CGenericDataView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(729, 450);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.m_Mode);
			this.Controls.Add(this.groupBox1);
			this.Name = "CGenericDataView";
			this.Text = "CGenericDataView";
			((System.ComponentModel.ISupportInitialize)(this.m_SplitNumber)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_NumberValues)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Both group boxes sit at the same location, so this swaps which settings strip is
		/// visible. The designer sets the starting text before wiring this handler, so it first
		/// runs on a user change.
		/// </summary>
		private void m_ModeChanged(object sender, System.EventArgs e)
		{
			if(m_Mode.Text == "Individual Values")
			{
				groupBox2.Visible=true;
				groupBox1.Visible=false;
			}
			else
			{
				groupBox2.Visible=false;
				groupBox1.Visible=true;
			}
		}

		/// <summary>
		/// Only field 1's buffer is reset; the other two are cut to field 1's new length at the
		/// next plot.
		/// </summary>
		private void m_ClearGraphClick(object sender, System.EventArgs e)
		{
			m_pData1 = null;
		}

		/// <summary>
		/// Enabling a box is what makes EventHandler parse that field; text matching none of the
		/// three choices leaves the boxes unchanged.
		/// </summary>
		private void m_NumberFieldsChanged(object sender, System.EventArgs e)
		{
			if(m_NumberFields.Text == "1 Field")
			{
				m_Field1.Enabled = true;
				m_Field2.Enabled = false;
				m_Field3.Enabled = false;
			}
			else if(m_NumberFields.Text == "2 Fields")
			{
				m_Field1.Enabled = true;
				m_Field2.Enabled = true;
				m_Field3.Enabled = false;
			}
			else if(m_NumberFields.Text == "3 Fields")
			{
				m_Field1.Enabled = true;
				m_Field2.Enabled = true;
				m_Field3.Enabled = true;
			}
		}

		private void label7_Click(object sender, System.EventArgs e)
		{
		
		}
	}



	class CGenericTestResult
	{
		public string szDescription;
		public bool bTotalPassed;
		public int nTimesPassed;
		public int nTimesFailed;
		public int nTestNumber;
		public bool bCurrentPassFail;
		public string szReason;
		/// <summary>
		/// Counters start at zero; the other fields stay at their defaults (null or false) until
		/// assigned.
		/// </summary>
		public CGenericTestResult(int testnum)
		{
			nTestNumber = testnum;
			nTimesPassed = 0;
			nTimesFailed = 0;
		}
	}

	class CGenericTestConditionalParsing
	{
		public string szParameter;
		public string szCondition;
		public double dValue;
		public CGenericTestConditionalParsing()
		{}
	}

	class CGenericPortParsingParamaters
	{
		public string[] m_PortTextNotAllowed ;
		public string[] m_PortTextRequired ;
		public CGenericTestConditionalParsing[] m_ConditionalParsingPort;
		public bool m_bPortRxedText;
		public int m_PortError;
		public bool m_bExpectingTextOnPort;
		public string m_szTxPort;	
		public int m_RxPortWait;// When a port test is exspected the test script will wait untill the end of the timeout has elapsed
		public bool m_bParseDiagnostics;
		public bool m_bMustWaitUntilTimeout;
		public string m_szReceviedText;
		public ComboBox m_PortCombo;// This is the comobox that dresses this port

		
	
		/// <summary>
		/// Array.Resize on a null array reference creates a one-element array, so both text arrays,
		/// like the conditional-parsing array, start with one null entry rather than being empty.
		/// </summary>
		public CGenericPortParsingParamaters(ComboBox ted)
		{
			m_PortCombo = ted;
			Array.Resize(ref m_PortTextNotAllowed,1);
			Array.Resize(ref m_PortTextRequired,1);
			m_szReceviedText="";
			m_ConditionalParsingPort = new CGenericTestConditionalParsing[1];
		}
		/// <summary>
		/// Resets only the receive flags, the diagnostics flag and the error code (to 1); the text
		/// arrays, received text, transmit text and wait time keep their values.
		/// </summary>
		public void Clear()
		{
			m_bExpectingTextOnPort=false;
			m_bPortRxedText=false;
			m_PortError = 1;
			m_bParseDiagnostics = false;
		}
	}			






}
