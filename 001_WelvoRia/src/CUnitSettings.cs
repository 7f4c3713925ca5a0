/*
 * A settings form that holds a per-unit TAT table and a one-way-ranging option for other code to
 * query. Unit numbers and TAT values sit in parallel arrays, and only the first
 * m_NumberUnitSettings entries are read. The Load Settings button passes the chosen file to
 * LoadSettings. Close only hides the form, so its values stay readable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Microsoft.Win32;

public partial class CUnitSettings : System.Windows.Forms.Form
{
	private System.Windows.Forms.Button m_LoadSettings;
	private System.Windows.Forms.OpenFileDialog m_OpenFileDialog;
	private System.Windows.Forms.Button m_Done;
	private System.Windows.Forms.ListView m_UnitDetails;
	private System.Windows.Forms.ColumnHeader m_UnitNumber;
	private System.Windows.Forms.CheckBox m_UseOneWayRanging;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.ColumnHeader m_TAT;
	/// <summary>
	/// Entry i of m_UnitNumbers pairs with entry i of m_UnitTATs.
	/// </summary>
	public String[] m_UnitNumbers;

	public double[] m_UnitTATs;

     public double[] m_UnitFreq;

	public int m_NumberUnitSettings;

	private System.ComponentModel.Container components;


	public CUnitSettings()
	{
		// With a count of zero, both lookups scan nothing until settings are loaded.
		m_NumberUnitSettings = 0;

		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}


	private string GetRegistryValue(string RegValueName)
	{
		RegistryKey		regKey = null;
		string			retrunval;

		// CreateSubKey opens the key or creates it, so a first run does not fail. GetValue gives
		// null for an absent name.
		regKey = Registry.CurrentUser.CreateSubKey("Software\\Ixmebex International Ltd\\6G Terminal\\Settings");

		retrunval = (string)regKey.GetValue(RegValueName);
		regKey.Close();

		return retrunval;
	}

	private void SetRegistryValue(string RegValueName, string sVal)
	{
		RegistryKey		regKey = null;

		regKey = Registry.CurrentUser.CreateSubKey("Software\\Ixmebex International Ltd\\6G Terminal\\Settings");
		regKey.SetValue(RegValueName, sVal);
		regKey.Close();
	}

	/// <summary>
	/// The first exact match with a nonzero TAT is returned. A zero or missing entry falls back to
	/// substring defaults: "HR3-12" with no entry gives 30.
	/// </summary>
	public double GetUnitTAT(string szUnitNumber)
	{
		int i;
		double tat = 0.0;

		for(i = 0; i < m_NumberUnitSettings; i++)
		{
			if (m_UnitNumbers[i] == szUnitNumber)
			{
				tat = m_UnitTATs[i];
				if (tat != 0.0)
					return tat;
				break;
			}
		}

		if ( (szUnitNumber.Contains("HRE")) || 
			 (szUnitNumber.Contains("HRO")) ||
			 (szUnitNumber.Contains("HPR")))
		{
			tat = 60.0;
		}
		else if (szUnitNumber.Contains("HR3"))
		{
			tat = 30.0;
		}

		return tat;
	}

	/// <summary>
	/// This overload has no substring fallback and gives 0 when nothing matches. An entry of "0042"
	/// parses to 42 and matches 42.
	/// </summary>
	public double GetUnitTAT(int nUnitNumber)
	{
		int i;
		double tat = 0.0;

		for(i = 0; i < m_NumberUnitSettings; i++)
		{
			short nEntry;
			// Entries that do not parse as a 16-bit integer (non-numeric or out of range) are
			// skipped.
			if (short.TryParse(m_UnitNumbers[i], out nEntry) && nEntry == nUnitNumber)
			{
				tat = m_UnitTATs[i];
				break;
			}
		}

		return tat;
	}


	public bool UseOneWayRanging()
	{
		return m_UseOneWayRanging.Checked;
	}

	private void InitializeComponent()
	{
		this.m_LoadSettings = new System.Windows.Forms.Button();
		this.m_OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
		this.m_Done = new System.Windows.Forms.Button();
		this.m_UnitDetails = new System.Windows.Forms.ListView();
		this.m_UnitNumber = new System.Windows.Forms.ColumnHeader();
		this.m_TAT = new System.Windows.Forms.ColumnHeader();
		this.m_UseOneWayRanging = new System.Windows.Forms.CheckBox();
		this.label1 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.SuspendLayout();
		// 
		// m_LoadSettings
		// 
		this.m_LoadSettings.Location = new System.Drawing.Point(12, 250);
		this.m_LoadSettings.Name = "m_LoadSettings";
		this.m_LoadSettings.Size = new System.Drawing.Size(91, 23);
		this.m_LoadSettings.TabIndex = 0;
		this.m_LoadSettings.Text = "Load Settings";
		this.m_LoadSettings.UseVisualStyleBackColor = true;
		this.m_LoadSettings.Click += new System.EventHandler(this.m_LoadSettingsClick);
		// 
		// m_OpenFileDialog
		// 
		this.m_OpenFileDialog.FileName = "UnitSettings.txt";
		// 
		// m_Done
		// 
		this.m_Done.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.m_Done.Location = new System.Drawing.Point(111, 250);
		this.m_Done.Name = "m_Done";
		this.m_Done.Size = new System.Drawing.Size(123, 23);
		this.m_Done.TabIndex = 2;
		this.m_Done.Text = "Close";
		this.m_Done.UseVisualStyleBackColor = true;
		this.m_Done.Click += new System.EventHandler(this.m_DoneClick);
		// 
		// m_UnitDetails
		// 
		this.m_UnitDetails.Alignment = System.Windows.Forms.ListViewAlignment.Default;
		this.m_UnitDetails.AutoArrange = false;
		this.m_UnitDetails.BackColor = System.Drawing.SystemColors.Info;
		this.m_UnitDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_UnitNumber,
            this.m_TAT});
		this.m_UnitDetails.GridLines = true;
		this.m_UnitDetails.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
		this.m_UnitDetails.HideSelection = false;
		this.m_UnitDetails.LabelEdit = true;
		this.m_UnitDetails.LabelWrap = false;
		this.m_UnitDetails.Location = new System.Drawing.Point(12, 12);
		this.m_UnitDetails.Name = "m_UnitDetails";
		this.m_UnitDetails.ShowGroups = false;
		this.m_UnitDetails.Size = new System.Drawing.Size(222, 186);
		this.m_UnitDetails.TabIndex = 11;
		this.m_UnitDetails.TileSize = new System.Drawing.Size(10, 35);
		this.m_UnitDetails.UseCompatibleStateImageBehavior = false;
		this.m_UnitDetails.View = System.Windows.Forms.View.Details;
		// 
		// m_UnitNumber
		// 
		this.m_UnitNumber.Text = "Unit Number";
		this.m_UnitNumber.Width = 121;
		// 
		// m_TAT
		// 
		this.m_TAT.Text = "TAT";
		this.m_TAT.Width = 80;
		// 
		// m_UseOneWayRanging
		// 
		this.m_UseOneWayRanging.AutoSize = true;
		this.m_UseOneWayRanging.Location = new System.Drawing.Point(12, 204);
		this.m_UseOneWayRanging.Name = "m_UseOneWayRanging";
		this.m_UseOneWayRanging.Size = new System.Drawing.Size(222, 17);
		this.m_UseOneWayRanging.TabIndex = 12;
		this.m_UseOneWayRanging.Text = "Use one way ranging for display purposes";
		this.m_UseOneWayRanging.UseVisualStyleBackColor = true;
		// 
		// label1
		// 
		this.label1.AutoSize = true;
		this.label1.Location = new System.Drawing.Point(12, 226);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(84, 13);
		this.label1.TabIndex = 14;
		this.label1.Text = "Speed of Sound";
		// 
		// label2
		// 
		this.label2.AutoSize = true;
		this.label2.Location = new System.Drawing.Point(209, 226);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(25, 13);
		this.label2.TabIndex = 15;
		this.label2.Text = "m/s";
		// 
		// CUnitSettings
		// 
		this.AcceptButton = this.m_Done;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this.m_Done;
		this.ClientSize = new System.Drawing.Size(247, 285);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.m_UseOneWayRanging);
		this.Controls.Add(this.m_UnitDetails);
		this.Controls.Add(this.m_Done);
		this.Controls.Add(this.m_LoadSettings);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "CUnitSettings";
		this.ShowIcon = false;
		this.Text = "Settings";
		this.ResumeLayout(false);
		this.PerformLayout();

	}

	private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
	{

	}

	private void m_LoadSettingsClick(object sender, EventArgs e)
	{
		if(m_OpenFileDialog.ShowDialog(this) == DialogResult.OK)
		{
			LoadSettings(m_OpenFileDialog.FileName);
		}
	}

	private void m_DoneClick(object sender, EventArgs e)
	{
		Visible = false;
	}
}
