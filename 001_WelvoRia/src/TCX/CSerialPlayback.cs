/*
 * Drives a form that replays up to three recorded serial-comms logs, each shown as a list of rows
 * whose second column holds the data text, by moving a red-highlighted cursor through the rows of
 * whichever file the FILE1/FILE2/FILE3 selector names. The Play timer and the step and repeat
 * buttons all call PlayNextStep with a mode constant. The small lookup helpers turn the selector's
 * text into that file's list view, cursor field, index spinner and type combo, so every step acts
 * on one file at a time. For a STANDARD file only rows whose data contains '>' count as stops; any
 * other type stops on every row. Loading file 2 or 3 reveals that file's group box and makes the
 * window taller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace TCX
{
    public partial class CSerialPlayback : Form
    {        
        private CheckBox m_OnTop;
        private TextBox m_FileName1;
        /// <summary>
        /// List for file 1; SubItems[1] of each row is the data text that the stepping logic
        /// searches for '&gt;'.
        /// </summary>
        private ListView m_CommsDialog1;
        private ColumnHeader m_ColTimeStamp;
        private ColumnHeader m_ColData;
        private Button m_Load1;
        private Button m_Load2;
        private Button m_Load3;
        private Button m_Play;
        #region generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_OnTop = new System.Windows.Forms.CheckBox();
            this.m_FileName1 = new System.Windows.Forms.TextBox();
            this.m_CommsDialog1 = new System.Windows.Forms.ListView();
            this.m_ColTimeStamp = new System.Windows.Forms.ColumnHeader();
            this.m_ColData = new System.Windows.Forms.ColumnHeader();
            this.m_Load1 = new System.Windows.Forms.Button();
            this.m_Play = new System.Windows.Forms.Button();
            this.m_OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.m_PlayTimer = new System.Windows.Forms.Timer(this.components);
            this.m_Speed = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.m_FwdStep = new System.Windows.Forms.Button();
            this.m_BackwardsStep = new System.Windows.Forms.Button();
            this.m_Repeat = new System.Windows.Forms.Button();
            this.m_CommsDialog3 = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.m_FileName3 = new System.Windows.Forms.TextBox();
            this.m_Load2 = new System.Windows.Forms.Button();
            this.m_Load3 = new System.Windows.Forms.Button();
            this.m_Type1 = new System.Windows.Forms.ComboBox();
            this.m_Type3 = new System.Windows.Forms.ComboBox();
            this.m_EnabledFile = new System.Windows.Forms.ComboBox();
            this.m_FileIndex1Display = new System.Windows.Forms.NumericUpDown();
            this.m_FileIndex3Display = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_bAllFilesDisplay = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_FileName2 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_Type2 = new System.Windows.Forms.ComboBox();
            this.m_FileIndex2Display = new System.Windows.Forms.NumericUpDown();
            this.m_CommsDialog2 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            ((System.ComponentModel.ISupportInitialize)(this.m_Speed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FileIndex1Display)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FileIndex3Display)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_FileIndex2Display)).BeginInit();
            this.SuspendLayout();
            // 
            // m_OnTop
            // 
            this.m_OnTop.AutoSize = true;
            this.m_OnTop.Location = new System.Drawing.Point(16, 10);
            this.m_OnTop.Name = "m_OnTop";
            this.m_OnTop.Size = new System.Drawing.Size(62, 17);
            this.m_OnTop.TabIndex = 23;
            this.m_OnTop.Text = "On Top";
            this.m_OnTop.UseVisualStyleBackColor = true;
            // 
            // m_FileName1
            // 
            this.m_FileName1.Location = new System.Drawing.Point(408, 62);
            this.m_FileName1.Name = "m_FileName1";
            this.m_FileName1.Size = new System.Drawing.Size(186, 20);
            this.m_FileName1.TabIndex = 21;
            // 
            // m_CommsDialog1
            // 
            this.m_CommsDialog1.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.m_CommsDialog1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_CommsDialog1.AutoArrange = false;
            this.m_CommsDialog1.BackColor = System.Drawing.SystemColors.Info;
            this.m_CommsDialog1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_ColTimeStamp,
            this.m_ColData});
            this.m_CommsDialog1.FullRowSelect = true;
            this.m_CommsDialog1.GridLines = true;
            this.m_CommsDialog1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_CommsDialog1.Location = new System.Drawing.Point(14, 60);
            this.m_CommsDialog1.Name = "m_CommsDialog1";
            this.m_CommsDialog1.ShowGroups = false;
            this.m_CommsDialog1.Size = new System.Drawing.Size(606, 120);
            this.m_CommsDialog1.TabIndex = 18;
            this.m_CommsDialog1.TileSize = new System.Drawing.Size(10, 35);
            this.m_CommsDialog1.UseCompatibleStateImageBehavior = false;
            this.m_CommsDialog1.View = System.Windows.Forms.View.Details;
            // 
            // m_ColTimeStamp
            // 
            this.m_ColTimeStamp.Text = "Comms View";
            this.m_ColTimeStamp.Width = 80;
            // 
            // m_ColData
            // 
            this.m_ColData.Text = "Data";
            this.m_ColData.Width = 508;
            // 
            // m_Load1
            // 
            this.m_Load1.Location = new System.Drawing.Point(107, 6);
            this.m_Load1.Name = "m_Load1";
            this.m_Load1.Size = new System.Drawing.Size(70, 23);
            this.m_Load1.TabIndex = 24;
            this.m_Load1.Text = "Load File 1";
            this.m_Load1.UseVisualStyleBackColor = true;
            this.m_Load1.Click += new System.EventHandler(this.m_Load1Click);
            // 
            // m_Play
            // 
            this.m_Play.Location = new System.Drawing.Point(353, 6);
            this.m_Play.Name = "m_Play";
            this.m_Play.Size = new System.Drawing.Size(49, 23);
            this.m_Play.TabIndex = 25;
            this.m_Play.Text = "Play";
            this.m_Play.UseVisualStyleBackColor = true;
            this.m_Play.Click += new System.EventHandler(this.m_PlayClick);
            // 
            // m_OpenFileDialog
            // 
            this.m_OpenFileDialog.FileName = "m_OpenFileDialog";
            // 
            // m_PlayTimer
            // 
            this.m_PlayTimer.Interval = 1000;
            this.m_PlayTimer.Tick += new System.EventHandler(this.m_PlayTimerClick);
            // 
            // m_Speed
            // 
            this.m_Speed.Location = new System.Drawing.Point(564, 36);
            this.m_Speed.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.m_Speed.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.m_Speed.Name = "m_Speed";
            this.m_Speed.Size = new System.Drawing.Size(49, 20);
            this.m_Speed.TabIndex = 26;
            this.m_Speed.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(460, 38);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(83, 13);
            this.label1.TabIndex = 27;
            this.label1.Text = "Playback speed";
            // 
            // m_FwdStep
            // 
            this.m_FwdStep.Location = new System.Drawing.Point(408, 6);
            this.m_FwdStep.Name = "m_FwdStep";
            this.m_FwdStep.Size = new System.Drawing.Size(67, 23);
            this.m_FwdStep.TabIndex = 28;
            this.m_FwdStep.Text = "Fwd Step";
            this.m_FwdStep.UseVisualStyleBackColor = true;
            this.m_FwdStep.Click += new System.EventHandler(this.m_FwdStepClick);
            // 
            // m_BackwardsStep
            // 
            this.m_BackwardsStep.Location = new System.Drawing.Point(481, 6);
            this.m_BackwardsStep.Name = "m_BackwardsStep";
            this.m_BackwardsStep.Size = new System.Drawing.Size(67, 23);
            this.m_BackwardsStep.TabIndex = 29;
            this.m_BackwardsStep.Text = "bwd Step";
            this.m_BackwardsStep.UseVisualStyleBackColor = true;
            this.m_BackwardsStep.Click += new System.EventHandler(this.m_BackwardsStepClick);
            // 
            // m_Repeat
            // 
            this.m_Repeat.Location = new System.Drawing.Point(561, 6);
            this.m_Repeat.Name = "m_Repeat";
            this.m_Repeat.Size = new System.Drawing.Size(52, 23);
            this.m_Repeat.TabIndex = 30;
            this.m_Repeat.Text = "Repeat";
            this.m_Repeat.UseVisualStyleBackColor = true;
            this.m_Repeat.Click += new System.EventHandler(this.m_RepeatClick);
            // 
            // m_CommsDialog3
            // 
            this.m_CommsDialog3.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.m_CommsDialog3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_CommsDialog3.AutoArrange = false;
            this.m_CommsDialog3.BackColor = System.Drawing.SystemColors.Info;
            this.m_CommsDialog3.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4});
            this.m_CommsDialog3.FullRowSelect = true;
            this.m_CommsDialog3.GridLines = true;
            this.m_CommsDialog3.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_CommsDialog3.Location = new System.Drawing.Point(4, 10);
            this.m_CommsDialog3.Name = "m_CommsDialog3";
            this.m_CommsDialog3.ShowGroups = false;
            this.m_CommsDialog3.Size = new System.Drawing.Size(603, 120);
            this.m_CommsDialog3.TabIndex = 33;
            this.m_CommsDialog3.TileSize = new System.Drawing.Size(10, 35);
            this.m_CommsDialog3.UseCompatibleStateImageBehavior = false;
            this.m_CommsDialog3.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Comms View";
            this.columnHeader3.Width = 80;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Data";
            this.columnHeader4.Width = 512;
            // 
            // m_FileName3
            // 
            this.m_FileName3.Location = new System.Drawing.Point(394, 10);
            this.m_FileName3.Name = "m_FileName3";
            this.m_FileName3.Size = new System.Drawing.Size(186, 20);
            this.m_FileName3.TabIndex = 35;
            // 
            // m_Load2
            // 
            this.m_Load2.Location = new System.Drawing.Point(183, 6);
            this.m_Load2.Name = "m_Load2";
            this.m_Load2.Size = new System.Drawing.Size(68, 23);
            this.m_Load2.TabIndex = 36;
            this.m_Load2.Text = "Load File 2";
            this.m_Load2.UseVisualStyleBackColor = true;
            this.m_Load2.Click += new System.EventHandler(this.m_Load2Click);
            // 
            // m_Load3
            // 
            this.m_Load3.Location = new System.Drawing.Point(257, 6);
            this.m_Load3.Name = "m_Load3";
            this.m_Load3.Size = new System.Drawing.Size(69, 23);
            this.m_Load3.TabIndex = 37;
            this.m_Load3.Text = "Load File 3";
            this.m_Load3.UseVisualStyleBackColor = true;
            this.m_Load3.Click += new System.EventHandler(this.m_Load3Click);
            // 
            // m_Type1
            // 
            this.m_Type1.FormattingEnabled = true;
            this.m_Type1.Items.AddRange(new object[] {
            "STANDARD",
            "GPS",
            "ATTITUDE"});
            this.m_Type1.Location = new System.Drawing.Point(314, 60);
            this.m_Type1.Name = "m_Type1";
            this.m_Type1.Size = new System.Drawing.Size(90, 21);
            this.m_Type1.TabIndex = 39;
            this.m_Type1.Text = "STANDARD";
            // 
            // m_Type3
            // 
            this.m_Type3.FormattingEnabled = true;
            this.m_Type3.Items.AddRange(new object[] {
            "STANDARD",
            "GPS",
            "ATTITUDE"});
            this.m_Type3.Location = new System.Drawing.Point(300, 10);
            this.m_Type3.Name = "m_Type3";
            this.m_Type3.Size = new System.Drawing.Size(90, 21);
            this.m_Type3.TabIndex = 41;
            this.m_Type3.Text = "STANDARD";
            // 
            // m_EnabledFile
            // 
            this.m_EnabledFile.FormattingEnabled = true;
            this.m_EnabledFile.Items.AddRange(new object[] {
            "FILE1",
            "FILE2",
            "FILE3"});
            this.m_EnabledFile.Location = new System.Drawing.Point(353, 35);
            this.m_EnabledFile.Name = "m_EnabledFile";
            this.m_EnabledFile.Size = new System.Drawing.Size(58, 21);
            this.m_EnabledFile.TabIndex = 42;
            this.m_EnabledFile.Text = "FILE1";
            // 
            // m_FileIndex1Display
            // 
            this.m_FileIndex1Display.Location = new System.Drawing.Point(257, 60);
            this.m_FileIndex1Display.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.m_FileIndex1Display.Name = "m_FileIndex1Display";
            this.m_FileIndex1Display.Size = new System.Drawing.Size(58, 20);
            this.m_FileIndex1Display.TabIndex = 43;
            // 
            // m_FileIndex3Display
            // 
            this.m_FileIndex3Display.Location = new System.Drawing.Point(243, 10);
            this.m_FileIndex3Display.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.m_FileIndex3Display.Name = "m_FileIndex3Display";
            this.m_FileIndex3Display.Size = new System.Drawing.Size(58, 20);
            this.m_FileIndex3Display.TabIndex = 46;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(208, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(33, 13);
            this.label2.TabIndex = 44;
            this.label2.Text = "Index";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(194, 13);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(33, 13);
            this.label4.TabIndex = 48;
            this.label4.Text = "Index";
            // 
            // m_bAllFilesDisplay
            // 
            this.m_bAllFilesDisplay.AutoSize = true;
            this.m_bAllFilesDisplay.Location = new System.Drawing.Point(211, 37);
            this.m_bAllFilesDisplay.Name = "m_bAllFilesDisplay";
            this.m_bAllFilesDisplay.Size = new System.Drawing.Size(125, 17);
            this.m_bAllFilesDisplay.TabIndex = 49;
            this.m_bAllFilesDisplay.Text = "All files Time Sync\'ed";
            this.m_bAllFilesDisplay.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.groupBox1.Controls.Add(this.m_FileName3);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.m_Type3);
            this.groupBox1.Controls.Add(this.m_FileIndex3Display);
            this.groupBox1.Controls.Add(this.m_CommsDialog3);
            this.groupBox1.Location = new System.Drawing.Point(7, 331);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(613, 139);
            this.groupBox1.TabIndex = 50;
            this.groupBox1.TabStop = false;
            this.groupBox1.Visible = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.groupBox2.Controls.Add(this.m_FileName2);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.m_Type2);
            this.groupBox2.Controls.Add(this.m_FileIndex2Display);
            this.groupBox2.Controls.Add(this.m_CommsDialog2);
            this.groupBox2.Location = new System.Drawing.Point(7, 186);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(613, 139);
            this.groupBox2.TabIndex = 51;
            this.groupBox2.TabStop = false;
            this.groupBox2.Visible = false;
            // 
            // m_FileName2
            // 
            this.m_FileName2.Location = new System.Drawing.Point(394, 10);
            this.m_FileName2.Name = "m_FileName2";
            this.m_FileName2.Size = new System.Drawing.Size(186, 20);
            this.m_FileName2.TabIndex = 35;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(194, 13);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(33, 13);
            this.label3.TabIndex = 48;
            this.label3.Text = "Index";
            // 
            // m_Type2
            // 
            this.m_Type2.FormattingEnabled = true;
            this.m_Type2.Items.AddRange(new object[] {
            "STANDARD",
            "GPS",
            "ATTITUDE"});
            this.m_Type2.Location = new System.Drawing.Point(300, 10);
            this.m_Type2.Name = "m_Type2";
            this.m_Type2.Size = new System.Drawing.Size(90, 21);
            this.m_Type2.TabIndex = 41;
            this.m_Type2.Text = "STANDARD";
            // 
            // m_FileIndex2Display
            // 
            this.m_FileIndex2Display.Location = new System.Drawing.Point(243, 10);
            this.m_FileIndex2Display.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.m_FileIndex2Display.Name = "m_FileIndex2Display";
            this.m_FileIndex2Display.Size = new System.Drawing.Size(58, 20);
            this.m_FileIndex2Display.TabIndex = 46;
            // 
            // m_CommsDialog2
            // 
            this.m_CommsDialog2.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.m_CommsDialog2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_CommsDialog2.AutoArrange = false;
            this.m_CommsDialog2.BackColor = System.Drawing.SystemColors.Info;
            this.m_CommsDialog2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.m_CommsDialog2.FullRowSelect = true;
            this.m_CommsDialog2.GridLines = true;
            this.m_CommsDialog2.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_CommsDialog2.Location = new System.Drawing.Point(4, 10);
            this.m_CommsDialog2.Name = "m_CommsDialog2";
            this.m_CommsDialog2.ShowGroups = false;
            this.m_CommsDialog2.Size = new System.Drawing.Size(603, 120);
            this.m_CommsDialog2.TabIndex = 33;
            this.m_CommsDialog2.TileSize = new System.Drawing.Size(10, 35);
            this.m_CommsDialog2.UseCompatibleStateImageBehavior = false;
            this.m_CommsDialog2.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Comms View";
            this.columnHeader1.Width = 80;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Data";
            this.columnHeader2.Width = 512;
            // 
            // CSerialPlayback
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(623, 188);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_bAllFilesDisplay);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_FileIndex1Display);
            this.Controls.Add(this.m_EnabledFile);
            this.Controls.Add(this.m_Type1);
            this.Controls.Add(this.m_Load3);
            this.Controls.Add(this.m_Load2);
            this.Controls.Add(this.m_Repeat);
            this.Controls.Add(this.m_BackwardsStep);
            this.Controls.Add(this.m_FwdStep);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_Speed);
            this.Controls.Add(this.m_Play);
            this.Controls.Add(this.m_Load1);
            this.Controls.Add(this.m_OnTop);
            this.Controls.Add(this.m_FileName1);
            this.Controls.Add(this.m_CommsDialog1);
            this.Name = "CSerialPlayback";
            this.Text = "CSerialPlayback";
            this.Load += new System.EventHandler(this.CSerialPlayback_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_Speed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FileIndex1Display)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FileIndex3Display)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_FileIndex2Display)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion

        public CSerialPlayback()
        {
            // If building the controls or the first load throws, the form is disposed before the
            // exception is rethrown.
            try
            {
                InitializeComponent();

                m_CurrentIndex1 = 0;
                m_CurrentIndex2 = 0;
                m_CurrentIndex3 = 0;
                // 1 means only file 1's panel is in use; the Load2 and Load3 handlers raise it as
                // more panels are shown.
                nMaxFileInUse = 1;
                m_bFile1Loaded = false;
                m_bFile2Loaded = false;
                m_bFile3Loaded = false;

                LoadFile(1);

                // Creating the form also displays it.
                Show();
            }
            catch
            {
                Dispose();
                throw;
            }
        }


        /// <summary>
        /// Searches forward from index for the first stop row at or after it, recolours and scrolls
        /// the list, stores the new cursor and returns it. It returns -1 if no list is selected,
        /// index is past the end or no stop remains. Example: '&gt;' rows at 1 and 3 and index 2
        /// give i=2 (skipped), then i=3, so 3 is returned.
        /// </summary>
        private int GetNextOutputItem(int index)
        {
            // With time sync on, the caller's index is replaced by SetFileWithNextTimeStamp's
            // result, and that result is used on whichever list the selector names afterwards.
            if (m_bAllFilesDisplay.Checked == true)
            {
                index = SetFileWithNextTimeStamp();
            }
            ListView CommsDialog = GetEnabledCommsDiaglog();
            if (CommsDialog == null) return -1;

            int i = index;
            if (index < CommsDialog.Items.Count)
            {
                do
                {
                    string sCommand = CommsDialog.Items[i].SubItems[1].Text;
                    if ((IsFileTypeStandard() == false) || (sCommand.IndexOf('>') >= 0))
                        break;
                    i++;
                } while (i < CommsDialog.Items.Count);

                if (i >= CommsDialog.Items.Count) return -1;

                // GetCurrentIndex still returns the old cursor here because SetCurrentIndex runs
                // afterwards, so the old row turns light green before the new row turns red.
                CommsDialog.Items[GetCurrentIndex()].ForeColor = System.Drawing.Color.LightGreen;
                CommsDialog.Items[i].ForeColor = System.Drawing.Color.Red;
                CommsDialog.Items[i].EnsureVisible();
                SetCurrentIndex(i);

                return i;
            }
            return -1;
        }

        /// <summary>
        /// Backward counterpart of GetNextOutputItem, searching from index down for a stop row. The
        /// loop ends when i reaches 0 and the check below then returns -1, so row 0 is never
        /// returned. Example: '&gt;' rows at 1 and 3 and index 2 give i=2 (skipped), then i=1,
        /// which is returned. Index 1 with no '&gt;' there gives -1.
        /// </summary>
        private int GetPreviousOutputItem(int index)
        {
            if (m_bAllFilesDisplay.Checked == true)
            {
                index = SetFileWithNextTimeStamp();
            }
            ListView CommsDialog = GetEnabledCommsDiaglog();
            if (CommsDialog == null) return -1;

            int i = index;
            if (index > 0)
            {
                do
                {
                    string sCommand = CommsDialog.Items[i].SubItems[1].Text;
                    if ((IsFileTypeStandard() == false) || (sCommand.IndexOf('>') >= 0))
                        break;
                    i--;
                } while (i > 0);

                if (i <= 0) return -1;

                CommsDialog.Items[GetCurrentIndex()].ForeColor = System.Drawing.Color.LightGreen;
                CommsDialog.Items[i].ForeColor = System.Drawing.Color.Red;
                CommsDialog.Items[i].EnsureVisible();
                SetCurrentIndex(i);
                return i;
            }
            return -1;
        }

        /// <summary>
        /// Any selector text other than the three names gives null, which both step methods turn
        /// into -1.
        /// </summary>
        ListView GetEnabledCommsDiaglog()
        {
            ListView CommsDialog;
            if (m_EnabledFile.Text == "FILE1")
            {
                CommsDialog = m_CommsDialog1;
            }
            else if (m_EnabledFile.Text == "FILE2")
            {
                CommsDialog = m_CommsDialog2;
            }
            else if (m_EnabledFile.Text == "FILE3")
            {
                CommsDialog = m_CommsDialog3;
            }
            else
            {
                CommsDialog = null;
            }

            return CommsDialog;
        }

        /// <summary>
        /// Returns -1 when the selector text is not one of the three names.
        /// </summary>
        int GetCurrentIndex()
        {
            Int32 index = -1;

            if (m_EnabledFile.Text == "FILE1")
            {
                index = m_CurrentIndex1;
            }
            else if (m_EnabledFile.Text == "FILE2")
            {
                index = m_CurrentIndex2;
            }
            else if (m_EnabledFile.Text == "FILE3")
            {
                index = m_CurrentIndex3;
            }
            return index;
        }

        /// <summary>
        /// Keeps the cursor field and its spinner equal. NumericUpDown.Value throws if index falls
        /// outside 0..10,000,000, so callers must pass a valid row index.
        /// </summary>
        private void SetCurrentIndex(Int32 index)
        {
            if (m_EnabledFile.Text == "FILE1")
            {
                m_CurrentIndex1 = index;
                m_FileIndex1Display.Value = index;
            }
            else if (m_EnabledFile.Text == "FILE2")
            {
                m_CurrentIndex2 = index;
                m_FileIndex2Display.Value = index;
            }
            else if (m_EnabledFile.Text == "FILE3")
            {
                m_CurrentIndex3 = index;
                m_FileIndex3Display.Value = index;
            }
        }

        /// <summary>
        /// True only when the selected file's type combo reads exactly STANDARD. An unrecognised
        /// selector gives false, which makes the step methods stop on every row.
        /// </summary>
        bool IsFileTypeStandard()
        {
            if (m_EnabledFile.Text == "FILE1")
            {
                if (m_Type1.Text == "STANDARD")
                    return true;
            }
            else if (m_EnabledFile.Text == "FILE2")
            {
                if (m_Type2.Text == "STANDARD")
                    return true;
            }
            else if (m_EnabledFile.Text == "FILE3")
            {
                if (m_Type3.Text == "STANDARD")
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns an empty string when the selector is unrecognised.
        /// </summary>
        string GetFileType()
        {
            if (m_EnabledFile.Text == "FILE1")
            {
                return m_Type1.Text;
            }
            else if (m_EnabledFile.Text == "FILE2")
            {
                return m_Type2.Text;
            }
            else if (m_EnabledFile.Text == "FILE3")
            {
                return m_Type3.Text;
            }

            return "";
        }


        /// <summary>
        /// For STANDARD, writes the Time of the first entry at or after index whose data contains
        /// '&gt;' into the boxed date and returns true. For any other type it returns the Time at
        /// index immediately. It returns false, leaving date untouched, for a null or empty array,
        /// an index at or past the end, or no '&gt;' entry. index is not changed even though it is
        /// passed by ref. Example: data "a", "b&gt;c" with index 0 writes entries[1].Time.
        /// </summary>
        bool GetNextOutputItemDate(CPlaybackEntry[] cEntries, string Type, ref int index, ref ValueType date)
        {
            if (cEntries != null)
            {
                int total = cEntries.Length;
                if (total > 0)
                {
                    int i = index;
                    if (i < total)
                    {
                        do
                        {
                            if (Type == "STANDARD")
                            {
                                if (cEntries[i].data.IndexOf('>') >= 0)
                                {
                                    date = cEntries[i].Time;
                                    return true;
                                }
                            }
                            else
                            {
                                date = cEntries[index].Time;
                                return true;
                            }
                            i++;
                        } while (i < cEntries.Length);
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Per-file loaded flags; the constructor clears them before the first load.
        /// </summary>
        private bool m_bFile1Loaded;
        private bool m_bFile2Loaded;
        private bool m_bFile3Loaded;
        /// <summary>
        /// Per-file entry arrays of the kind GetNextOutputItemDate scans (data text plus Time).
        /// </summary>
        private CPlaybackEntry[] m_File1Entries;
        private CPlaybackEntry[] m_File2Entries;
        private CPlaybackEntry[] m_File3Entries;

        private System.Windows.Forms.OpenFileDialog m_OpenFileDialog;
        private System.Windows.Forms.Timer m_PlayTimer;
        private System.Windows.Forms.NumericUpDown m_Speed;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button m_FwdStep;
        private System.Windows.Forms.Button m_BackwardsStep;
        private System.Windows.Forms.Button m_Repeat;
        private System.Windows.Forms.ListView m_CommsDialog3;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;

        /// <summary>
        /// Row index of the highlighted entry in each file's list, read and written only through
        /// GetCurrentIndex and SetCurrentIndex according to the selector.
        /// </summary>
        private Int32 m_CurrentIndex1;
        private Int32 m_CurrentIndex2;
        private Int32 m_CurrentIndex3;
        /// <summary>
        /// Highest file number whose panel has been shown.
        /// </summary>
        Int32 nMaxFileInUse;

        /// <summary>
        /// Mode codes passed to PlayNextStep by the timer and the three step buttons.
        /// </summary>
        private const int PLAY_TIMER = 0;
        private const int FWD_STEP = 1;
        private const int BACKWARDS_STEP = -1;
        private const int REPEAT = 2;


        private System.Windows.Forms.TextBox m_FileName3;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.ComboBox m_Type1;
        private System.Windows.Forms.ComboBox m_Type3;
        private System.Windows.Forms.ComboBox m_EnabledFile;
        private System.Windows.Forms.NumericUpDown m_FileIndex1Display;
        private System.Windows.Forms.NumericUpDown m_FileIndex3Display;
        private Label label2;
        private Label label4;
        private CheckBox m_bAllFilesDisplay;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private TextBox m_FileName2;
        private Label label3;
        private ComboBox m_Type2;
        private NumericUpDown m_FileIndex2Display;
        private ListView m_CommsDialog2;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;

        /// <summary>
        /// Toggles the timer, which ticks every 1000 ms as set in InitializeComponent. The caption
        /// names the action the next click will take.
        /// </summary>
        private void m_PlayClick(object sender, EventArgs e)
        {
            if(m_PlayTimer.Enabled == false)
            {                
                m_Play.Text = "Pause";
                m_PlayTimer.Start();
            }
            else
            {
               
                m_Play.Text = "Play";
                m_PlayTimer.Stop();
            }
        }

        /// <summary>
        /// Each timer tick advances playback by one step.
        /// </summary>
        private void m_PlayTimerClick(object sender, EventArgs e)
        {
            PlayNextStep(PLAY_TIMER);
        }

        private void m_FwdStepClick(object sender, EventArgs e)
        {
            PlayNextStep(FWD_STEP);
        }

        private void m_BackwardsStepClick(object sender, EventArgs e)
        {
            PlayNextStep(BACKWARDS_STEP);
        }
        private void m_RepeatClick(object sender, EventArgs e)
        {
            PlayNextStep(REPEAT);
        }

        private void m_Load1Click(object sender, EventArgs e)
        {
            LoadFile(1);
        }

        /// <summary>
        /// A non-zero LoadFile result counts as a loaded file. The height only drops to 344 while
        /// no more than two panels are in use. Example: after file 3 is loaded (nMaxFileInUse 3),
        /// loading file 2 keeps the 474 height so file 3's panel stays visible.
        /// </summary>
        private void m_Load2Click(object sender, EventArgs e)
        {
            Int32 ret = LoadFile(2);
            if (ret != 0)
            {
                if (nMaxFileInUse <= 2)
                {
                    Height = 344;
                    nMaxFileInUse = 2;
                }
                groupBox2.Visible = true;
                // Dropping the Bottom anchor and fixing the height at 120 stops file 1's list from
                // stretching over the newly shown panel when the window grows.
                m_CommsDialog1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                | System.Windows.Forms.AnchorStyles.Right);
                m_CommsDialog1.Height = 120;
            }
        }

        /// <summary>
        /// Unlike file 2, this always sets the tallest layout, because the file-3 panel sits lowest
        /// on the form at y=331.
        /// </summary>
        private void m_Load3Click(object sender, EventArgs e)
        {
            Int32 ret = LoadFile(3);

            if (ret != 0)
            {
                Height = 474;
                nMaxFileInUse = 3;
                groupBox1.Visible = true;
                m_CommsDialog1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                | System.Windows.Forms.AnchorStyles.Right);
                m_CommsDialog1.Height = 120;
            }
        }

        /// <summary>
        /// Handler attached to the form's Load event; it does no work.
        /// </summary>
        private void CSerialPlayback_Load(object sender, EventArgs e)
        {

        }

    }


}
