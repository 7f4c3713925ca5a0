using System;
using System.IO;
using System.Windows.Forms;

namespace WelvoRia
{
	public partial class CGenericTest
	{
		// Index in m_FileListView of the script now loaded.
		int m_nCurrentFile = -1;

		/// <summary>
		/// Lets the operator pick one or more script files, lists them (number, path) and loads
		/// the first. With several files and Repeat ticked, the runner moves on to the next file
		/// at the end of each one.
		/// </summary>
		private void m_LoadScriptClick(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Title = "Load script";
			dialog.Filter = "Script files (*.txt)|*.txt|All files (*.*)|*.*";
			dialog.Multiselect = true;
			if (dialog.ShowDialog(this) != DialogResult.OK)
				return;

			m_FileListView.Items.Clear();
			for (int i = 0; i < dialog.FileNames.Length; i++)
			{
				ListViewItem item = new ListViewItem((i + 1).ToString());
				item.SubItems.Add(dialog.FileNames[i]);
				m_FileListView.Items.Add(item);
			}
			m_bMultipleFiles = dialog.FileNames.Length > 1;
			LoadScriptFile(0);
		}

		/// <summary>
		/// Loads the listed script file at index (-1: the one after the current, wrapping round)
		/// into the script list: one checked row per TEST, DELAY or LABEL line, the line itself
		/// kept as the row's tool tip for the runner. Other lines (comments) are left out.
		/// </summary>
		bool LoadScriptFile(int index)
		{
			if (m_FileListView.Items.Count == 0)
				return false;
			if (index < 0)
				index = (m_nCurrentFile + 1) % m_FileListView.Items.Count;
			if (index >= m_FileListView.Items.Count)
				return false;

			string szPath = m_FileListView.Items[index].SubItems[1].Text;
			try
			{
				m_ScriptLines = File.ReadAllLines(szPath);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Cannot read script " + szPath + ": " + ex.Message);
				return false;
			}
			m_nCurrentFile = index;
			m_szCurrentFileName = Path.GetFileNameWithoutExtension(szPath);

			m_ScriptList.Items.Clear();
			int nTest = 0;
			foreach (string szRawLine in m_ScriptLines)
			{
				string szLine = szRawLine.Trim();
				if (!szLine.StartsWith("TEST") && !szLine.StartsWith("DELAY") && !szLine.StartsWith("LABEL"))
					continue;
				bool bDelay = szLine.StartsWith("DELAY");
				ListViewItem item = new ListViewItem(bDelay ? "" : (++nTest).ToString());
				item.UseItemStyleForSubItems = false;
				item.SubItems.Add(szLine);
				item.SubItems.Add(bDelay ? "" : "Untested");
				item.SubItems.Add("0");
				item.SubItems.Add("0");
				item.ToolTipText = szLine;
				item.Checked = true;
				m_ScriptList.Items.Add(item);
			}

			m_NumberOfTests = m_ScriptList.Items.Count;
			m_TotalSeperateTests = nTest;
			// One result per row, so the runner's index of judged steps always has an entry.
			m_cTestResults = new CGenericTestResult[m_NumberOfTests];
			for (int i = 0; i < m_NumberOfTests; i++)
				m_cTestResults[i] = new CGenericTestResult(i + 1);

			m_CurrentTest = 0;
			m_Progress.Value = 0;
			m_TotalPassFailText.Text = "";
			m_RunScript.Enabled = m_NumberOfTests > 0;
			m_DeselectAll.Enabled = true;
			return true;
		}
	}
}
