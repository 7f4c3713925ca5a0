/*
 * Runs a Windows Forms window where the user builds a beacon list, sends SNAV start and stop
 * telegrams through the event mediator, and plots the vessel and beacon positions on a nav chart.
 * The constructor subscribes EventHandler to received telegrams and adds the vessel as chart
 * object 1. StartSNAV gives beacon list entry i the chart ID 170+i, and EventHandler uses the same
 * mapping. The list must therefore keep its order between Start and the replies. Each POS record
 * moves the vessel, and beacon X/Y values are drawn as offsets from the last vessel position.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Globalization;
using System.Timers;
using System.Text.RegularExpressions;
using System.Diagnostics;

using Ixmebex.UIControls;

using System.Runtime.ExceptionServices;

public class CSNAVRadar : System.Windows.Forms.Form
{
    private Ixmebex.UIControls.NavChartControl navChartControl1;
    private System.Windows.Forms.ListView m_BeaconList;
    private System.Windows.Forms.Button m_AddCompatt;
    private System.Windows.Forms.Button m_AddLPT;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.Button m_Start;
    private System.Windows.Forms.Button m_Stop;
    private System.Windows.Forms.NumericUpDown m_SpeedOfSound;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label m_Easting;
    private System.Windows.Forms.Label m_Northing;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    /// <summary>
    /// Kept so the same delegate instance given to SubscribeToEvent is passed back in
    /// UnSubscribeToEvents.
    /// </summary>
    MediatedEventHandler delegatedCallback;

    /// <summary>
    /// Last vessel position from a POS record, in the chart's metres; it starts at 0 so beacon
    /// offsets that arrive before any POS record are plotted from the origin.
    /// </summary>
    private double m_easting;
    private double m_northing;
    private System.ComponentModel.IContainer components;

    public CSNAVRadar()
    {
        //
        // Required for Windows Form Designer support
        //
        this.InitializeComponent();

        imageList1 = new System.Windows.Forms.ImageList();
        imageList1.ImageSize = new System.Drawing.Size(255, 255);
        // Image.FromFile throws if a bitmap is missing under the startup folder's images
        // directory, so the form then fails to construct.
        imageList1.Images.Add("0", Image.FromFile(Application.StartupPath + "/" + "images/C5Omni.bmp"));
        imageList1.Images.Add("1", Image.FromFile(Application.StartupPath + "/" + "images/LPT.bmp"));
        m_AddCompatt.BackgroundImage = imageList1.Images[0];
        m_AddLPT.BackgroundImage = imageList1.Images[1];

        // The keys "C5Omni" and "LPT" are the image keys passed to Items.Add by the two add-beacon
        // handlers.
        m_BeaconList.LargeImageList = new ImageList();
        m_BeaconList.LargeImageList.Images.Add("C5Omni", Image.FromFile(Application.StartupPath + "/" + "images/C5Omni.bmp"));
        m_BeaconList.LargeImageList.Images.Add("LPT", Image.FromFile(Application.StartupPath + "/" + "images/LPT.bmp"));

        delegatedCallback = new MediatedEventHandler(this.EventHandler);
        CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
        // The vessel is chart object 1 labelled "HPT"; beacon objects start at ID 170 so the two
        // ranges do not collide.
        navChartControl1.AddObject(1, 0, 2, "HPT", 0.0, 0.0);
        navChartControl1.SetObjectPositionHistoryLength(1, 50);
        m_easting = 0.0;
        m_northing = 0.0;
        this.Show();
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
        // Unsubscribing sits in try so base.Dispose still runs in finally if it throws.
        if (disposing)
        {
            try
            {
                UnSubscribeToEvents();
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
    /// Also disposes the designer container, which stays null here because InitializeComponent
    /// never creates it.
    /// </summary>
    private void UnSubscribeToEvents()
    {
        CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
        if (components != null)
        {
            components.Dispose();
        }
    }

    private void StartSNAV()
    {
        int index;

        StringBuilder ostringbuilder = new StringBuilder();
        // With an empty list nothing is sent and no chart objects are added.
        if (m_BeaconList.Items.Count != 0)
        {
            Decimal sound = m_SpeedOfSound.Value;
            // Example: sound speed 1481.0 with list entries "C5" and "7" builds
            // "SNAV:GPS,SV1481.0,C5,7"; the invariant culture keeps a dot as the decimal point.
            ostringbuilder.AppendFormat(CultureInfo.InvariantCulture, "SNAV:GPS,SV{0},", sound);
            for (index = 0; index < m_BeaconList.Items.Count; index++)
            {
                ostringbuilder.AppendFormat("{0}", m_BeaconList.Items[index].Text);
                if (index != (m_BeaconList.Items.Count - 1))
                {
                    ostringbuilder.Append(",");
                }
                // EventHandler computes the same ID as beaconIndex + 170 when it plots a reply.
                int ID = index + 170;
                navChartControl1.AddObject(ID, 0, 1, (m_BeaconList.Items[index].Text.ToString()), 0, 0);
                navChartControl1.SetObjectPositionHistoryLength((ID), 50);
                navChartControl1.SetObjectShape(ID, "COMPATT");
            }
            CCommsTelegram oCommsTelegram = new CCommsTelegram(ostringbuilder.ToString());
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, oCommsTelegram);
        }
    }

    /// <summary>
    /// Sends only the stop telegram; the chart objects and beacon list are left as they are.
    /// </summary>
    private void StopSNAV()
    {
        StringBuilder ostringbuilder = new StringBuilder();
        ostringbuilder.Append("SNAV:STOP");
        CCommsTelegram oCommsTelegram = new CCommsTelegram(ostringbuilder.ToString());
        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, oCommsTelegram);
    }


    private void EventHandler(System.Enum eventId, System.Object dataObj)
    {
        // Never changes; the flags below are compared against it, so those tests mean "is true".
        bool status = true;

        if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM))
        {
            int beaconIndex;
            CCommsTelegram oCommsTelegram = (CCommsTelegram)dataObj;
            // The marker ">SNAV:" is 6 characters, so stRpt begins just after the colon.
            int snavStart = oCommsTelegram.m_Text.IndexOf(">SNAV:");
            if (snavStart >= 0)
            {
                bool Vert = false;
                double Range = 0.00;
                double East = 0.00;
                double Nth = 0.00;
                string stRpt = oCommsTelegram.m_Text.Substring(snavStart + 6);
                //Message that fix has failed.
                if (oCommsTelegram.m_Text.IndexOf("FAILED") >= 0)
                {
                    MessageBox.Show("SNAV failed", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
                }
                // Each comma-separated record is handled on its own, e.g.
                // "POS;E100.0;N200.0;AG1.0" or "5;R100.0;X12.0;Y-4.0;Z30.0".
                string[] szSNAVStrings = stRpt.Split(',');
                //Process the multiple SNAV rports.
                for (int report = 0; report < szSNAVStrings.Length; report++)
                {
                    // Everything from the first '[' to the end of the record is dropped before
                    // parsing.
                    int chBracket = szSNAVStrings[report].IndexOf('[');
                    if (chBracket >= 0)
                    {
                        //Get rid of the GeoAt:xxxx block.
                        szSNAVStrings[report] = szSNAVStrings[report].Remove(chBracket);
                    }

                    // Captures the signed numbers after E, N and AG in a POS record; a record that
                    // does not match leaves the vessel position unchanged.
                    Regex regex = new Regex("POS;E(?<Easting>[-+]?\\d*.\\d*);N(?<Northing>[-+]?\\d*.\\d*);AG(?<Age>[-+]?\\d*.\\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

                    if (regex.IsMatch(szSNAVStrings[report]))
                    {
                        Match match = regex.Match(szSNAVStrings[report]);
                        // The values are parsed with the invariant culture, so a dot is always
                        // the decimal point.
                        m_easting = double.Parse(match.Groups["Easting"].Value, CultureInfo.InvariantCulture);
                        m_northing = double.Parse(match.Groups["Northing"].Value, CultureInfo.InvariantCulture);
                        double age = double.Parse(match.Groups["Age"].Value, CultureInfo.InvariantCulture);
                        m_Easting.Text = m_easting.ToString() + "m";
                        m_Northing.Text = m_northing.ToString() + "m";

                        navChartControl1.SetObjectPosition(1, m_easting, m_northing);
                    }

                    //Now process USBL Data
                    //Split the report into fields
                    string[] szNavCompattStrings = szSNAVStrings[report].Split(';');

                    bool LinkFound = false;
                    Range = 0.00;
                    East = 0.00;
                    Nth = 0.00;
                    //Find the beacon in the list.
                    for (beaconIndex = 0; beaconIndex < m_BeaconList.Items.Count; beaconIndex++)
                    {
                        //Strip out anything that may be a 'C' ID/
                        string beaconID = m_BeaconList.Items[beaconIndex].Text;
                        // Trim strips 'C' from both ends, so the Compatt entry "C5" matches a
                        // reply field "5", while LPT entries are compared as added.
                        beaconID = beaconID.Trim('C');
                        if (beaconID == szNavCompattStrings[0])
                        {
                            LinkFound = true;
                            break;
                        }
                    }
                    //Search through the replies...
                    int Field;
                    Vert = false;
                    // Only fields starting with R, X, Y or Z are read, and the rest are ignored,
                    // so a POS record's E/N/AG fields are skipped here; a value that double.Parse
                    // cannot read throws FormatException out of the handler.
                    for (Field = 1; Field < szNavCompattStrings.Length; Field++)
                    {
                        if (szNavCompattStrings[Field].StartsWith("R"))
                        {
                            szNavCompattStrings[Field] = szNavCompattStrings[Field].Substring(1);
                            Range = double.Parse(szNavCompattStrings[Field], CultureInfo.InvariantCulture);
                        }
                        else if (szNavCompattStrings[Field].StartsWith("X"))
                        {
                            szNavCompattStrings[Field] = szNavCompattStrings[Field].Substring(1);
                            East = double.Parse(szNavCompattStrings[Field], CultureInfo.InvariantCulture);
                        }
                        else if (szNavCompattStrings[Field].StartsWith("Y"))
                        {
                            szNavCompattStrings[Field] = szNavCompattStrings[Field].Substring(1);
                            Nth = double.Parse(szNavCompattStrings[Field], CultureInfo.InvariantCulture);
                        }
                        else if (szNavCompattStrings[Field].StartsWith("Z"))
                        {
                            szNavCompattStrings[Field] = szNavCompattStrings[Field].Substring(1);
                            double Depth = double.Parse(szNavCompattStrings[Field], CultureInfo.InvariantCulture);
                            // A Z field marks a good USBL fix; without one the beacon is not moved
                            // and its label is marked as failed.
                            Vert = true;
                        }
                    }
                    if (LinkFound == status)
                    {
                        // Offsets are added to the vessel position, e.g. vessel (100, 200) with
                        // X12 and Y-4 plots the beacon at (112, 196).
                        East = m_easting + East;
                        Nth = m_northing + Nth;

                        StringBuilder RangeString = new StringBuilder();
                        if (Vert == status)
                        {
                            // Uses the same ID that StartSNAV gave this list entry.
                            navChartControl1.SetObjectPosition(beaconIndex + 170, East, Nth);
                        }
                        else
                        {
                            RangeString.Append("USBL Fix Failed ");
                        }

                        // Only the first two list entries get info text, in the top-left and
                        // top-right corners; later beacons are only plotted.
                        if (beaconIndex == 0)
                        {
                            if (Vert == status)
                            {
                                navChartControl1.InfoTextTopLeftColour = Color.Green;
                            }
                            else
                            {
                                navChartControl1.InfoTextTopLeftColour = Color.Red;
                            }
                            RangeString.AppendFormat("Unit {0}", m_BeaconList.Items[0].Text);
                            navChartControl1.InfoTextTopLeftLabel = RangeString.ToString();
                            // The builder is emptied so it can be reused for the value text; Range
                            // stays 0 when the record had no R field, because it is reset for each
                            // record.
                            RangeString.Remove(0, RangeString.Length);
                            RangeString.AppendFormat("Range {0}m", Range);
                            navChartControl1.InfoTextTopLeftValue = RangeString.ToString();
                        }
                        else if (beaconIndex == 1)
                        {
                            if (Vert == status)
                            {
                                navChartControl1.InfoTextTopRightColour = Color.Green;
                            }
                            else
                            {
                                navChartControl1.InfoTextTopRightColour = Color.Red;
                            }
                            RangeString.AppendFormat("Unit {0}", m_BeaconList.Items[1].Text);
                            navChartControl1.InfoTextTopRightLabel = RangeString.ToString();
                            RangeString.Remove(0, RangeString.Length);
                            RangeString.AppendFormat("Range {0}m", Range);
                            navChartControl1.InfoTextTopRightValue = RangeString.ToString();
                        }
                    }
                    else
                    {
                        // Runs when no list entry matched, so beaconIndex equals the item count here,
                        // which is one past the last chart ID added.
                        navChartControl1.SetObjectCourseMadeGoodVisible(beaconIndex + 170, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Designer layout. The sound speed box allows 300 to 2000 and starts at 1481.0 (decimal 14810
    /// with scale 1), shown with two decimal places.
    /// </summary>
    private void InitializeComponent()
    {
        this.navChartControl1 = new Ixmebex.UIControls.NavChartControl();
        this.m_Start = new System.Windows.Forms.Button();
        this.m_BeaconList = new System.Windows.Forms.ListView();
        this.m_AddCompatt = new System.Windows.Forms.Button();
        this.m_AddLPT = new System.Windows.Forms.Button();
        this.m_Stop = new System.Windows.Forms.Button();
        this.m_SpeedOfSound = new System.Windows.Forms.NumericUpDown();
        this.label2 = new System.Windows.Forms.Label();
        this.label1 = new System.Windows.Forms.Label();
        this.m_Easting = new System.Windows.Forms.Label();
        this.m_Northing = new System.Windows.Forms.Label();
        this.label3 = new System.Windows.Forms.Label();
        this.label4 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)(this.m_SpeedOfSound)).BeginInit();
        this.SuspendLayout();
        // 
        // navChartControl1
        // 
        this.navChartControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.navChartControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
        this.navChartControl1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
        this.navChartControl1.DiagnosticMode = false;
        this.navChartControl1.DisplayUnits = Ixmebex.UIControls.eDisplayUnits.Metres;
        this.navChartControl1.ErrorEllipseScaleFactor = 1;
        this.navChartControl1.ErrorEllipsesVisible = false;
        this.navChartControl1.FixPointsVisible = false;
        this.navChartControl1.GridType = Ixmebex.UIControls.eGridType.Crossed;
        this.navChartControl1.InfoTextBottomLeftColour = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(165)))), ((int)(((byte)(0)))));
        this.navChartControl1.InfoTextBottomLeftLabel = "";
        this.navChartControl1.InfoTextBottomLeftValue = "";
        this.navChartControl1.InfoTextBottomLeftVisible = true;
        this.navChartControl1.InfoTextBottomRightColour = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(165)))), ((int)(((byte)(0)))));
        this.navChartControl1.InfoTextBottomRightLabel = "";
        this.navChartControl1.InfoTextBottomRightValue = "";
        this.navChartControl1.InfoTextBottomRightVisible = true;
        this.navChartControl1.InfoTextTopLeftColour = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(165)))), ((int)(((byte)(0)))));
        this.navChartControl1.InfoTextTopLeftLabel = "";
        this.navChartControl1.InfoTextTopLeftValue = "";
        this.navChartControl1.InfoTextTopLeftVisible = true;
        this.navChartControl1.InfoTextTopRightColour = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(165)))), ((int)(((byte)(0)))));
        this.navChartControl1.InfoTextTopRightLabel = "";
        this.navChartControl1.InfoTextTopRightValue = "";
        this.navChartControl1.InfoTextTopRightVisible = true;
        this.navChartControl1.InfoTextTransparency = 1;
        this.navChartControl1.Location = new System.Drawing.Point(125, 12);
        this.navChartControl1.Margin = new System.Windows.Forms.Padding(0);
        this.navChartControl1.Name = "navChartControl1";
        this.navChartControl1.OffsetsVisible = false;
        this.navChartControl1.RadarRange = 0.5D;
        this.navChartControl1.RadarShapesColour = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(0)))));
        this.navChartControl1.RangeLinesVisible = false;
        this.navChartControl1.Size = new System.Drawing.Size(658, 545);
        this.navChartControl1.TabIndex = 0;
        this.navChartControl1.UseSingleShapeColour = false;
        this.navChartControl1.WatchCirclesVisible = true;
        this.navChartControl1.WayLinesVisible = false;
        this.navChartControl1.WayPointsVisible = false;
        // 
        // m_Start
        // 
        this.m_Start.BackColor = System.Drawing.Color.LightGray;
        this.m_Start.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_Start.Location = new System.Drawing.Point(12, 12);
        this.m_Start.Name = "m_Start";
        this.m_Start.Size = new System.Drawing.Size(110, 34);
        this.m_Start.TabIndex = 1;
        this.m_Start.Text = "Start";
        this.m_Start.UseVisualStyleBackColor = false;
        this.m_Start.Click += new System.EventHandler(this.m_StartClick);
        // 
        // m_BeaconList
        // 
        this.m_BeaconList.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
        this.m_BeaconList.Location = new System.Drawing.Point(12, 199);
        this.m_BeaconList.Name = "m_BeaconList";
        this.m_BeaconList.Size = new System.Drawing.Size(110, 141);
        this.m_BeaconList.TabIndex = 2;
        this.m_BeaconList.TileSize = new System.Drawing.Size(100, 20);
        this.m_BeaconList.UseCompatibleStateImageBehavior = false;
        this.m_BeaconList.View = System.Windows.Forms.View.Tile;
        // 
        // m_AddCompatt
        // 
        this.m_AddCompatt.BackColor = System.Drawing.Color.LightGray;
        this.m_AddCompatt.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
        this.m_AddCompatt.Location = new System.Drawing.Point(12, 86);
        this.m_AddCompatt.Name = "m_AddCompatt";
        this.m_AddCompatt.Size = new System.Drawing.Size(110, 30);
        this.m_AddCompatt.TabIndex = 3;
        this.m_AddCompatt.UseMnemonic = false;
        this.m_AddCompatt.UseVisualStyleBackColor = false;
        this.m_AddCompatt.Click += new System.EventHandler(this.m_AddCompattClick);
        // 
        // m_AddLPT
        // 
        this.m_AddLPT.BackColor = System.Drawing.Color.LightGray;
        this.m_AddLPT.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
        this.m_AddLPT.Location = new System.Drawing.Point(12, 122);
        this.m_AddLPT.Name = "m_AddLPT";
        this.m_AddLPT.Size = new System.Drawing.Size(110, 33);
        this.m_AddLPT.TabIndex = 4;
        this.m_AddLPT.UseMnemonic = false;
        this.m_AddLPT.UseVisualStyleBackColor = false;
        this.m_AddLPT.Click += new System.EventHandler(this.m_AddLPTClick);
        // 
        // m_Stop
        // 
        this.m_Stop.BackColor = System.Drawing.Color.LightGray;
        this.m_Stop.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_Stop.Location = new System.Drawing.Point(12, 46);
        this.m_Stop.Name = "m_Stop";
        this.m_Stop.Size = new System.Drawing.Size(110, 34);
        this.m_Stop.TabIndex = 5;
        this.m_Stop.Text = "Stop";
        this.m_Stop.UseVisualStyleBackColor = false;
        this.m_Stop.Click += new System.EventHandler(this.m_StopClick);
        // 
        // m_SpeedOfSound
        // 
        this.m_SpeedOfSound.DecimalPlaces = 2;
        this.m_SpeedOfSound.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_SpeedOfSound.ImeMode = System.Windows.Forms.ImeMode.Off;
        this.m_SpeedOfSound.Location = new System.Drawing.Point(17, 380);
        this.m_SpeedOfSound.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
        this.m_SpeedOfSound.Minimum = new decimal(new int[] {
            300,
            0,
            0,
            0});
        this.m_SpeedOfSound.Name = "m_SpeedOfSound";
        this.m_SpeedOfSound.Size = new System.Drawing.Size(105, 29);
        this.m_SpeedOfSound.TabIndex = 6;
        this.m_SpeedOfSound.Value = new decimal(new int[] {
            14810,
            0,
            0,
            65536});
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label2.ForeColor = System.Drawing.Color.White;
        this.label2.Location = new System.Drawing.Point(15, 357);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(107, 20);
        this.label2.TabIndex = 22;
        this.label2.Text = "Sound Speed";
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label1.ForeColor = System.Drawing.Color.White;
        this.label1.Location = new System.Drawing.Point(15, 176);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(93, 20);
        this.label1.TabIndex = 23;
        this.label1.Text = "Beacon List";
        // 
        // m_Easting
        // 
        this.m_Easting.AutoSize = true;
        this.m_Easting.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_Easting.ForeColor = System.Drawing.Color.Lime;
        this.m_Easting.Location = new System.Drawing.Point(59, 444);
        this.m_Easting.Name = "m_Easting";
        this.m_Easting.Size = new System.Drawing.Size(76, 19);
        this.m_Easting.TabIndex = 24;
        this.m_Easting.Text = "00000.00";
        // 
        // m_Northing
        // 
        this.m_Northing.AutoSize = true;
        this.m_Northing.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_Northing.ForeColor = System.Drawing.Color.Lime;
        this.m_Northing.Location = new System.Drawing.Point(59, 463);
        this.m_Northing.Name = "m_Northing";
        this.m_Northing.Size = new System.Drawing.Size(76, 19);
        this.m_Northing.TabIndex = 25;
        this.m_Northing.Text = "00000.00";
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label3.ForeColor = System.Drawing.Color.Red;
        this.label3.Location = new System.Drawing.Point(8, 444);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(20, 19);
        this.label3.TabIndex = 26;
        this.label3.Text = "E";
        // 
        // label4
        // 
        this.label4.AutoSize = true;
        this.label4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label4.ForeColor = System.Drawing.Color.Red;
        this.label4.Location = new System.Drawing.Point(8, 463);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(21, 19);
        this.label4.TabIndex = 27;
        this.label4.Text = "N";
        // 
        // label5
        // 
        this.label5.AutoSize = true;
        this.label5.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label5.ForeColor = System.Drawing.Color.Red;
        this.label5.Location = new System.Drawing.Point(8, 425);
        this.label5.Name = "label5";
        this.label5.Size = new System.Drawing.Size(127, 19);
        this.label5.TabIndex = 28;
        this.label5.Text = "Vessel Position";
        // 
        // CSNAVRadar
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.Black;
        this.ClientSize = new System.Drawing.Size(792, 566);
        this.Controls.Add(this.label5);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.m_Northing);
        this.Controls.Add(this.m_Easting);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.m_SpeedOfSound);
        this.Controls.Add(this.m_Stop);
        this.Controls.Add(this.m_AddLPT);
        this.Controls.Add(this.m_AddCompatt);
        this.Controls.Add(this.m_BeaconList);
        this.Controls.Add(this.m_Start);
        this.Controls.Add(this.navChartControl1);
        this.Name = "CSNAVRadar";
        this.Text = "CSNAVRadar";
        this.Load += new System.EventHandler(this.CSNAVRadar_Load);
        ((System.ComponentModel.ISupportInitialize)(this.m_SpeedOfSound)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    private void CSNAVRadar_Load(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Sends the start telegram for the current beacon list.
    /// </summary>
    private void m_StartClick(object sender, System.EventArgs e)
    {
        this.StartSNAV();
    }

    /// <summary>
    /// Shows the beacon selection dialog and adds each chosen ID with a "C" prefix and the C5Omni
    /// image; nothing is added when the dialog's selection is null.
    /// </summary>
    private void m_AddCompattClick(object sender, System.EventArgs e)
    {
        int index;
        StringBuilder ostringbuilder = new StringBuilder();

        CBeaconSelect cbeaconselect = new CBeaconSelect();
        cbeaconselect.ShowDialog(this);
        string[] szBeaconsSelected;
        // A single font instance is shared by every item added in this call.
        Font font = new Font("Arial", 12.0f);

        szBeaconsSelected = cbeaconselect.szBeaconsSelected;


        if (szBeaconsSelected != null)
        {
            for (index = 0; index < cbeaconselect.szBeaconsSelected.Length; index++)
            {
                ostringbuilder.Remove(0, ostringbuilder.Length);
                ostringbuilder.AppendFormat("C{0}", cbeaconselect.szBeaconsSelected[index]);
                m_BeaconList.Items.Add(ostringbuilder.ToString(), "C5Omni");
                m_BeaconList.Items[m_BeaconList.Items.Count - 1].Font = font;
            }
        }
    }

    /// <summary>
    /// Same as the Compatt handler, but IDs are added as chosen, without a prefix, and use the LPT
    /// image.
    /// </summary>
    private void m_AddLPTClick(object sender, System.EventArgs e)
    {
        CBeaconSelect cbeaconselect = new CBeaconSelect();
        string[] szBeaconsSelected;
        int index;

        cbeaconselect.ShowDialog(this);

        Font font = new Font("Arial", 12.0f);
        szBeaconsSelected = cbeaconselect.szBeaconsSelected;

        if (szBeaconsSelected != null)
        {
            for (index = 0; index < cbeaconselect.szBeaconsSelected.Length; index++)
            {
                m_BeaconList.Items.Add(szBeaconsSelected[index], "LPT");
                m_BeaconList.Items[m_BeaconList.Items.Count - 1].Font = font;
                szBeaconsSelected = cbeaconselect.szBeaconsSelected;
            }
        }
    }

    /// <summary>
    /// Sends the stop telegram.
    /// </summary>
    private void m_StopClick(object sender, System.EventArgs e)
    {
        this.StopSNAV();
    }
}
