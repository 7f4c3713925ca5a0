/*
 * Hosts a Windows Forms window that drives a device bootloader through an IBootloader over an
 * ICommunicationDevice. It reads the bootloader version and the application slot list, downloads a
 * hex file into a chosen slot, erases a slot, selects the running slot and replaces the bootloader
 * itself. Button handlers run on the UI thread, and the two downloads are queued to the thread
 * pool. The helpers that touch controls re-post themselves with BeginInvoke when called from
 * another thread. SetProgrammingState disables the buttons before a download is queued and
 * re-enables them when the worker ends. The slot actions depend on m_AppsTree having been filled
 * by PopulateBootloaderDetails, because the index of the selected top-level node is the slot
 * number sent to the bootloader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;
using System.Security;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Drawing;
using System.Text;
using Ixmebex.Communication;
using Bootloader;

namespace WelvoRia
{
    public partial class CBootLoad : Form
    {
        private bool                    m_biWand;               // used for headerless packets..
        private bool                    m_bLegacy;              // used for headerless packets..
        /// <summary>
        /// Status handler that CloseDown unsubscribes from the bootloader.
        /// </summary>
        private ReceiveData             m_ReceiveStatus;
        /// <summary>
        /// Progress handler that CloseDown unsubscribes in the same way as m_ReceiveStatus.
        /// </summary>
        private ReceiveData             m_ReceiveProgress;
        /// <summary>
        /// Index of the selected top-level tree node, which is also the slot number; it is -1 while
        /// no top-level node is selected.
        /// </summary>
        private int                     m_nSelectedApp;
        /// <summary>
        /// Hex file path picked in the last file dialog; the download workers read it after the
        /// dialog closes.
        /// </summary>
        private string                  m_szDownloadfile;
        /// <summary>
        /// Slot names kept between PopulateBootloaderDetails calls and passed by ref, so outside
        /// legacy mode the previous array is what goes into the next query.
        /// </summary>
        private string[]                szAppDetails;

        private ICommunicationDevice    m_CommsDevice          = null;
        private bool                    m_bEnableBreak         = false;
        private bool                    m_bEnableUNLKBreak     = false;
        private IBootloader             m_iBootLoader       = null;
        private string                  m_BootLoaderVersion = "";

        /// <summary>
        /// Locks or unlocks the controls around a download. Pass true before queuing work and false
        /// when it ends. bBootLoadUpdate true keeps the Cancel button hidden, so only an
        /// application download can be cancelled.
        /// </summary>
        private void SetProgrammingState(bool bEnabled, bool bBootLoadUpdate )
        {
            // Worker threads call this, so it re-posts itself to the UI thread and returns without
            // waiting for it to run.
            if( this.InvokeRequired == true )
            {
                this.BeginInvoke( new SetProgrammingStateUI( SetProgrammingState ), new object[] { bEnabled, bBootLoadUpdate});
                return;
            }

            m_baudRate.Enabled = !bEnabled;
            m_GetAppDetails.Enabled = !bEnabled;
            m_ProgramSystem.Enabled = !bEnabled;
            // In legacy mode these three buttons are left as they are, so whatever state they
            // already have survives a download.
            if( m_bLegacy == false )
            {
                m_ChangeApplication.Enabled = !bEnabled;
                m_EraseApp.Enabled = !bEnabled;
                m_UpdateBootloader.Enabled = !bEnabled;
            }

            if( bEnabled == true )
            {
                if( bBootLoadUpdate == false )
                {
                    m_Cancel.Visible = bEnabled;
                }
            }
            else
            {
                m_Cancel.Visible = false;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the event arguments are not
        /// BootloaderStatusEventArgs.
        /// </summary>
        void ProgressStatusEvents( Object dataObj, EventArgs e )
        {
            var stat = (BootloaderStatusEventArgs)e;
            UpdateProgStatus( stat.status );
        }

        /// <summary>
        /// An error result shows the failure box and leaves the progress bar at its last value;
        /// otherwise the reported progress is written to the bar.
        /// </summary>
        void ProgressCompleteEvents( Object dataObj, EventArgs e )
        {
            var term = (BootloaderProgressEventArgs)e;
            if( term.error == true )
            {
                UpdateFailed();
            }
            else
            { 
              UpdateProgressComplete( term.progress );
            }
        }

        /// <summary>
        /// Runs on a pool thread. Any exception from the download lands in the catch, which unlocks
        /// the controls and logs a port error instead of letting the exception end the process.
        /// </summary>
        private void m_ProgramSystem_ClickThread(Object o)
        {
            bool         bDownloaded;

            try
            {
                bDownloaded = m_iBootLoader.DownloadApplication(m_nSelectedApp, m_szDownloadfile, m_CommsDevice);
                // Unlocking here, after DownloadApplication returns, means the buttons stay
                // disabled for the whole transfer whether it succeeded or not.
                SetProgrammingState(false, false);

                Thread.Sleep(200);
                // The refresh is posted to the UI thread, so this worker finishes before the tree
                // is rebuilt.
                PopulateBootloaderDetails();
            }
            catch (Exception)
            {
                SetProgrammingState( false, false );
                BootloaderStatusEventArgs e = new BootloaderStatusEventArgs("Port Error - close bootloader and reconnect port");
                UpdateProgStatus(e.status);
            }
        }


        private void UpdateBootloader_ClickThread(Object o)
        {
            // As with the application download, an exception here is caught on this pool
            // thread.
            try
            {
                // The bootloader update goes through the same locking and refresh steps as an
                // application download, with bBootLoadUpdate true.
                m_iBootLoader.UpdateBootloader("BOOTLOADER_UPDATE_KEY", m_szDownloadfile, m_CommsDevice);
                SetProgrammingState(false, true);

                Thread.Sleep(200);
                PopulateBootloaderDetails();
            }
            catch (Exception)
            {
                SetProgrammingState( false, true );
                UpdateProgStatus("Port Error - close bootloader and reconnect port");
            }
        }


        private void UpdateProgressComplete( int nProgress )
        {
            if(this.InvokeRequired == true) 
            {
                this.BeginInvoke(new UpdateProgressCompleteUI(UpdateProgressComplete ), new object[] { nProgress });
                return; 
            }
            // The value must lie within the bar's Minimum to Maximum range, which is 0 to 100
            // unless set elsewhere, or the setter throws.
            m_progprogress.Value = nProgress;
        }

        /// <summary>
        /// Queries the version and slot list and rebuilds m_AppsTree with one top-level node per
        /// slot. Each node has children for length, active or dormant state, and CRC. If
        /// GetApplicationDetails returns false, the old tree is kept.
        /// </summary>
        private void PopulateBootloaderDetails( )
        {
            if (this.InvokeRequired == true)
            {
                this.BeginInvoke(new PopulateBootloaderDetailsUI(PopulateBootloaderDetails));
                return;
            }

            m_BootLoaderVersion = m_iBootLoader.GetBootLoaderVersion(m_CommsDevice);
            m_Version.Text = m_BootLoaderVersion;

            int[] nLength = null;
            int[] nCRC = null;

            // Outside legacy mode the length and CRC arrays go in as null, so the loop below
            // relies on GetApplicationDetails writing back arrays at least as long as
            // szAppDetails.
            if( m_bLegacy == true )
            {
                szAppDetails = new string[3];
                nLength = new int[3];
                nCRC = new int[3];
            }
            // go and get the application details
            int nActiveApp = 0;
            if (m_iBootLoader.GetApplicationDetails(ref szAppDetails, ref nLength, ref nCRC, ref nActiveApp, m_CommsDevice))
            {
                if (m_bLegacy == true)
                {
                    // need to set empty entries to "Application Slot Empty"
                    for (int i = 0; i < szAppDetails.Length; i++)
                    {
                        // Any slot left null by the query is given a placeholder name so that tree
                        // nodes never get a null label.
                        if (szAppDetails[i] == null)
                            szAppDetails[i] = "Application Slot Empty";
                    }
                    // resize so it doesn't contain the bootload string
                    System.Array.Resize<string>(ref szAppDetails, 2);
                }
                // The builder is reused for each child label and cleared with Remove before each
                // one.
                StringBuilder  str = new StringBuilder();

                // populate the applications treeview
                m_AppsTree.Nodes.Clear();
                // In legacy mode szAppDetails now has 2 entries while nLength and nCRC still have
                // 3, so only indexes 0 and 1 are read.
                for (int i = 0; i < szAppDetails.Length; i++)
                {
                    TreeNode node = m_AppsTree.Nodes.Add("i", szAppDetails[i]);
                    str.Remove(0, str.Length);

                    str.AppendFormat("Program Length in bytes = {0}", nLength[i]);
                    node.Nodes.Add(str.ToString());

                    // The node whose index equals nActiveApp is drawn green. For example, with
                    // nActiveApp 1 the second slot reads "Application Active" and the others read
                    // "Application Dormant".
                    if (nActiveApp == i)
                    {
                        node.Nodes.Add("Application Active");
                        Color col = Color.Green;
                        node.ForeColor = col;
                    }
                    else
                    {
                        node.Nodes.Add("Application Dormant");
                    }   

                    str.Remove(0, str.Length);
                    str.AppendFormat("CRC of program = {0}", nCRC[i]);
                    node.Nodes.Add(str.ToString());
                }
            }
        }

        public int   GetBuadRate()
        {
            int   nBaud = 0;
            // TryParse leaves nBaud at 0 for empty or non-numeric text, so callers get 0 rather
            // than an exception.
            Int32.TryParse( m_baudRate.Text, out nBaud );
            return( nBaud);
        }
        /// <summary>
        /// Appends one line to the status list in blue, redraws it and scrolls the new line into
        /// view. Worker threads may call it because it re-posts itself to the UI thread.
        /// </summary>
        private void UpdateProgStatus( string data)
        {
            if (this.InvokeRequired == true)
            {
                this.BeginInvoke(new UpdateProgStatusUI(UpdateProgStatus), new object[] { data});
                return;
            }
            m_progstatus.Items.Add(data);
            Color burgundy = Color.Blue;
            m_progstatus.Items[m_progstatus.Items.Count - 1].ForeColor = burgundy;

            m_progstatus.RedrawItems(0, m_progstatus.Items.Count - 1, false);
            m_progstatus.Items[m_progstatus.Items.Count - 1].EnsureVisible();
        }

        private void UpdateFailed()
        {
            if (this.InvokeRequired == true)
            {
                this.BeginInvoke(new UpdateFailedUI(UpdateFailed));
                return;
            }
            MessageBox.Show("Download Failed");
        }

        private void UpdateProgProgress( int nProg, int nTotal )
        {
        }

        /// <summary>
        /// Wired to both SelectedIndexChanged and TextUpdate, so each typed character pushes a
        /// rate. Text that is not a number sends 0.
        /// </summary>
        private void m_baud_Click( object sender, EventArgs e )
        {
            int nBaud = 0;
            Int32.TryParse( m_baudRate.Text, out nBaud );
            IBootloader  bl = m_iBootLoader;
            // The bootloader can still be null when the first text event fires, so the rate is
            // only forwarded once one exists.
            if (bl != null)
            {
                bl.SetDownloadBaudRate(nBaud);
            }
        }


        private void m_HexFileDetails_Click(object sender, EventArgs e)
        {
            OpenFileDialog m_openFileDialog1 = new OpenFileDialog();
            m_openFileDialog1.Filter = "Hex files (*.hex) | *.hex";
            if (m_openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                string      szFile = m_openFileDialog1.FileName;
                // Viewing details also sets the download file, although the download handlers
                // replace it with their own dialog result.
                m_szDownloadfile = szFile;
                MessageBox.Show(m_iBootLoader.GetFileVersion(szFile), "File Version");
            }
        }

        /// <summary>
        /// Needs a tree from "get application details". The selected node must be top-level,
        /// because a selected child leaves m_nSelectedApp at -1. After the user confirms and picks
        /// a file, the controls are locked and the download runs on a pool thread.
        /// </summary>
        private void m_ProgramSystem_Click(object sender, EventArgs e)
        {
            if (m_AppsTree.Nodes.Count < 1)
            {
                UpdateProgStatus("Select application location, using 'get application details'");
                return;
            }
            // work out the selected application..
            m_nSelectedApp = -1;
            for (int i = 0; i < m_AppsTree.Nodes.Count; i++)
            {
                if (m_AppsTree.Nodes[i].IsSelected)
                    m_nSelectedApp = i;
            }
            if (m_nSelectedApp == -1)
            {
                UpdateProgStatus("Select top level application location, use 'get application details' first");
                return;
            }
            StringBuilder message = new StringBuilder();
            message.Append("Are you sure you want to replace '");
            message.Append(m_AppsTree.Nodes[m_nSelectedApp].Text);
            message.Append("'");
            if (MessageBox.Show(message.ToString(), "Confirm",
                  MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                  MessageBoxOptions.DefaultDesktopOnly, false) == System.Windows.Forms.DialogResult.Cancel)
            {
                UpdateProgStatus("User Canceled");
                return;
            }
            OpenFileDialog m_openFileDialog1 = new OpenFileDialog();
            m_openFileDialog1.Filter = "Hex files (*.hex) | *.hex";

            if (m_openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                m_szDownloadfile = m_openFileDialog1.FileName;
                // Locking happens before the work is queued, so the buttons cannot be clicked
                // again before the worker starts.
                SetProgrammingState( true, false );
                ThreadPool.QueueUserWorkItem(new WaitCallback(m_ProgramSystem_ClickThread));
            }	
        }


        /// <summary>
        /// Gates the bootloader update behind a numeric key. The key is worked out from the current
        /// date as Month multiplied by (Year minus Day), using the locals nDay and nMonth as they
        /// are named.
        /// </summary>
        private void m_UpdateBootloader_Click(object sender, EventArgs e)
        {
            StringBuilder   str = new StringBuilder();
            DateTime dateTime = DateTime.Now;

            var nDay = dateTime.Year - dateTime.Day;
            var nMonth = dateTime.Month * nDay;
            int   n;
            try
            {
                // The masked box allows up to five digits. Empty or partial text makes
                // Convert.ToInt32 throw, and that is reported as an incorrect key.
                n = Convert.ToInt32(m_Password.Text);
            }
            catch( Exception )
            {
                str.Remove(0, str.Length);
                str.AppendFormat("Update of bootload failed - incorrect key entered");
                UpdateProgStatus(str.ToString());
                return;
            }
            if (n != nMonth)
            {
                str.Remove(0, str.Length);
                str.AppendFormat("Update of bootload failed - incorrect key entered");
                UpdateProgStatus(str.ToString());
                return;
            }
            str.Remove(0, str.Length);
            str.AppendFormat("Update of bootload commencing - key entered correctly");
            UpdateProgStatus(str.ToString());

            OpenFileDialog m_openFileDialog1 = new OpenFileDialog();
            m_openFileDialog1.Filter = "Hex files (*.hex) | *.hex";

            if (m_openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                m_szDownloadfile = m_openFileDialog1.FileName;
                SetProgrammingState(true, true);
                ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateBootloader_ClickThread));
            }      
        }


        /// <summary>
        /// Runs on the UI thread, so the bootloader queries block the window until they return.
        /// </summary>
        private void m_GetAppDetails_Click(object sender, EventArgs e)
        {
            PopulateBootloaderDetails();
        }


        /// <summary>
        /// Uses the same top-level selection rule as a download. The erase runs on the UI thread,
        /// and the tree is refreshed only when EraseApplication returns true.
        /// </summary>
        private void m_EraseApp_Click(object sender, EventArgs e)
        {
            if (m_AppsTree.Nodes.Count < 1)
            {
                UpdateProgStatus("Select application location, using 'get application details'");
                return;
            }
            // work out the selected application..
            m_nSelectedApp = -1;
            for (int i = 0; i < m_AppsTree.Nodes.Count; i++)
            {
                if (m_AppsTree.Nodes[i].IsSelected)
                    m_nSelectedApp = i;
            }
            if (m_nSelectedApp == -1)
            {
                UpdateProgStatus("Select top level application location, use 'get application details' first");
                return;
            }
            int nAdjust = m_nSelectedApp;

            if (m_iBootLoader.EraseApplication(nAdjust, m_CommsDevice) == true)
            {
                PopulateBootloaderDetails();
            }
        }

        /// <summary>
        /// Makes the selected top-level slot the running application. A false return leaves the
        /// tree unchanged and writes no status line.
        /// </summary>
        private void m_ChangeApplication_Click(object sender, EventArgs e)
        {
            if (m_AppsTree.Nodes.Count < 1)
            {
                UpdateProgStatus("Select application location, using 'get application details'");
                return; 
            }
            // work out the selected application..
            m_nSelectedApp = -1;
            for (int i = 0; i < m_AppsTree.Nodes.Count; i++)
            {
                if (m_AppsTree.Nodes[i].IsSelected)
                    m_nSelectedApp = i;
            }
            if (m_nSelectedApp == -1)
            {
                UpdateProgStatus("Select top level application location, use 'get application details' first");
                return;
            }
            int nAdjust = m_nSelectedApp;

            if (m_iBootLoader.SetRunningApplication(nAdjust, m_CommsDevice) == true)
            {
                PopulateBootloaderDetails();
            }
        }

#region "CloseDownCode"

        /// <summary>
        /// Detaches both bootloader handlers and then releases the designer components. Dispose
        /// calls this only when disposing is true.
        /// </summary>
        private void CloseDown()
        {
            m_iBootLoader.UnSubscribeForStatus(m_ReceiveStatus);
            m_iBootLoader.UnSubscribeForStatus(m_ReceiveProgress);
            if (components != null)
            {
                components.Dispose();
            }
        }
#endregion
        #region Windows Form Designer generated code


        private delegate void SendMonitorStringHandler(string data, bool b_outgoing);
        private ToolStrip m_commToolStrip;
        private ToolStripComboBox m_baudRate;
        private ContextMenuStrip m_progstatusMenu;
        private ToolStripMenuItem m_copyMenuItem;
        private string m_rxBuffer;
        private Button m_ProgramSystem;
        /// <summary>
        /// The click handlers declare a local of the same name, so the InitialDirectory set on this
        /// instance does not apply to their dialogs.
        /// </summary>
        private OpenFileDialog m_openFileDialog1;
        private ListView m_progstatus;
        private ProgressBar m_progprogress;
        private Button m_GetAppDetails;
        private ColumnHeader columnHeader1;
        private TreeView m_AppsTree;
        private Button m_ChangeApplication;
        private TextBox m_Version;
        private Button m_EraseApp;
        private IContainer components;
        private ToolTip toolTip1;
        private Button m_HexFileDetails;
        private Button m_UpdateBootloader;
        private MaskedTextBox m_Password;
        private ToolStripTextBox m_commPort;
        private Button m_Cancel;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_commToolStrip = new System.Windows.Forms.ToolStrip();
            this.m_baudRate = new System.Windows.Forms.ToolStripComboBox();
            this.m_Cancel = new System.Windows.Forms.Button();
            this.m_Password = new System.Windows.Forms.MaskedTextBox();
            this.m_UpdateBootloader = new System.Windows.Forms.Button();
            this.m_HexFileDetails = new System.Windows.Forms.Button();
            this.m_EraseApp = new System.Windows.Forms.Button();
            this.m_Version = new System.Windows.Forms.TextBox();
            this.m_ChangeApplication = new System.Windows.Forms.Button();
            this.m_AppsTree = new System.Windows.Forms.TreeView();
            this.m_GetAppDetails = new System.Windows.Forms.Button();
            this.m_progprogress = new System.Windows.Forms.ProgressBar();
            this.m_progstatus = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.m_progstatusMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_copyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ProgramSystem = new System.Windows.Forms.Button();
            this.m_openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.m_commToolStrip.SuspendLayout();
            this.m_progstatusMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_commToolStrip
            // 
            this.m_commToolStrip.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.m_commToolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_commToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_baudRate});
            this.m_commToolStrip.Location = new System.Drawing.Point(0, 421);
            this.m_commToolStrip.Name = "m_commToolStrip";
            this.m_commToolStrip.Size = new System.Drawing.Size(632, 25);
            this.m_commToolStrip.TabIndex = 6;
            this.m_commToolStrip.Text = "CommTools";
            // 
            // m_baudRate
            // 
            this.m_baudRate.Items.AddRange(new object[] {
            "19200",
            "38400",
            "57600",
            "115200"});
            this.m_baudRate.Name = "m_baudRate";
            this.m_baudRate.Size = new System.Drawing.Size(75, 25);
            this.m_baudRate.Text = "57600";
            this.m_baudRate.ToolTipText = "BaudRate";
            this.m_baudRate.SelectedIndexChanged += new System.EventHandler(this.m_baud_Click);
            this.m_baudRate.TextUpdate += new System.EventHandler(this.m_baud_Click);
            // 
            // m_Cancel
            // 
            this.m_Cancel.Location = new System.Drawing.Point(20, 85);
            this.m_Cancel.Name = "m_Cancel";
            this.m_Cancel.Size = new System.Drawing.Size(155, 23);
            this.m_Cancel.TabIndex = 20;
            this.m_Cancel.Text = "Cancel Download";
            this.m_Cancel.UseVisualStyleBackColor = true;
            this.m_Cancel.Visible = false;
            this.m_Cancel.Click += new System.EventHandler(this.m_CancelClick);
            // 
            // m_Password
            // 
            this.m_Password.Location = new System.Drawing.Point(138, 172);
            this.m_Password.Mask = "00000";
            this.m_Password.Name = "m_Password";
            this.m_Password.Size = new System.Drawing.Size(37, 20);
            this.m_Password.TabIndex = 19;
            this.m_Password.ValidatingType = typeof(int);
            // 
            // m_UpdateBootloader
            // 
            this.m_UpdateBootloader.Location = new System.Drawing.Point(20, 172);
            this.m_UpdateBootloader.Name = "m_UpdateBootloader";
            this.m_UpdateBootloader.Size = new System.Drawing.Size(109, 23);
            this.m_UpdateBootloader.TabIndex = 17;
            this.m_UpdateBootloader.Text = "Update Bootloader ";
            this.m_UpdateBootloader.UseVisualStyleBackColor = true;
            this.m_UpdateBootloader.Click += new System.EventHandler(this.m_UpdateBootloader_Click);
            // 
            // m_HexFileDetails
            // 
            this.m_HexFileDetails.Location = new System.Drawing.Point(20, 143);
            this.m_HexFileDetails.Name = "m_HexFileDetails";
            this.m_HexFileDetails.Size = new System.Drawing.Size(155, 23);
            this.m_HexFileDetails.TabIndex = 16;
            this.m_HexFileDetails.Text = "View File Details";
            this.m_HexFileDetails.UseVisualStyleBackColor = true;
            this.m_HexFileDetails.Click += new System.EventHandler(this.m_HexFileDetails_Click);
            // 
            // m_EraseApp
            // 
            this.m_EraseApp.Enabled = false;
            this.m_EraseApp.Location = new System.Drawing.Point(20, 114);
            this.m_EraseApp.Name = "m_EraseApp";
            this.m_EraseApp.Size = new System.Drawing.Size(155, 23);
            this.m_EraseApp.TabIndex = 9;
            this.m_EraseApp.Text = "Erase Application";
            this.m_EraseApp.UseVisualStyleBackColor = true;
            this.m_EraseApp.Click += new System.EventHandler(this.m_EraseApp_Click);
            // 
            // m_Version
            // 
            this.m_Version.Location = new System.Drawing.Point(213, 30);
            this.m_Version.Name = "m_Version";
            this.m_Version.ReadOnly = true;
            this.m_Version.Size = new System.Drawing.Size(407, 20);
            this.m_Version.TabIndex = 15;
            // 
            // m_ChangeApplication
            // 
            this.m_ChangeApplication.Enabled = false;
            this.m_ChangeApplication.Location = new System.Drawing.Point(20, 56);
            this.m_ChangeApplication.Name = "m_ChangeApplication";
            this.m_ChangeApplication.Size = new System.Drawing.Size(155, 23);
            this.m_ChangeApplication.TabIndex = 14;
            this.m_ChangeApplication.Text = "Change Running Application";
            this.m_ChangeApplication.UseVisualStyleBackColor = true;
            this.m_ChangeApplication.Click += new System.EventHandler(this.m_ChangeApplication_Click);
            // 
            // m_AppsTree
            // 
            this.m_AppsTree.HideSelection = false;
            this.m_AppsTree.Location = new System.Drawing.Point(213, 56);
            this.m_AppsTree.Name = "m_AppsTree";
            this.m_AppsTree.Size = new System.Drawing.Size(407, 139);
            this.m_AppsTree.TabIndex = 13;
            // 
            // m_GetAppDetails
            // 
            this.m_GetAppDetails.Enabled = false;
            this.m_GetAppDetails.Location = new System.Drawing.Point(20, 27);
            this.m_GetAppDetails.Name = "m_GetAppDetails";
            this.m_GetAppDetails.Size = new System.Drawing.Size(155, 23);
            this.m_GetAppDetails.TabIndex = 11;
            this.m_GetAppDetails.Text = "Get Application Details";
            this.m_GetAppDetails.UseVisualStyleBackColor = true;
            this.m_GetAppDetails.Click += new System.EventHandler(this.m_GetAppDetails_Click);
            // 
            // m_progprogress
            // 
            this.m_progprogress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_progprogress.Location = new System.Drawing.Point(20, 392);
            this.m_progprogress.Name = "m_progprogress";
            this.m_progprogress.Size = new System.Drawing.Size(600, 10);
            this.m_progprogress.TabIndex = 10;
            // 
            // m_progstatus
            // 
            this.m_progstatus.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.m_progstatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_progstatus.AutoArrange = false;
            this.m_progstatus.BackColor = System.Drawing.SystemColors.Info;
            this.m_progstatus.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.m_progstatus.ContextMenuStrip = this.m_progstatusMenu;
            this.m_progstatus.GridLines = true;
            this.m_progstatus.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_progstatus.Location = new System.Drawing.Point(20, 209);
            this.m_progstatus.Name = "m_progstatus";
            this.m_progstatus.ShowGroups = false;
            this.m_progstatus.Size = new System.Drawing.Size(600, 177);
            this.m_progstatus.TabIndex = 9;
            this.m_progstatus.TileSize = new System.Drawing.Size(10, 35);
            this.m_progstatus.UseCompatibleStateImageBehavior = false;
            this.m_progstatus.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Program Status";
            this.columnHeader1.Width = 591;
            // 
            // m_progstatusMenu
            // 
            this.m_progstatusMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_copyMenuItem});
            this.m_progstatusMenu.Name = "m_commViewMenu";
            this.m_progstatusMenu.Size = new System.Drawing.Size(103, 26);
            // 
            // m_copyMenuItem
            // 
            this.m_copyMenuItem.Name = "m_copyMenuItem";
            this.m_copyMenuItem.Size = new System.Drawing.Size(102, 22);
            this.m_copyMenuItem.Text = "Copy";
            // 
            // m_ProgramSystem
            // 
            this.m_ProgramSystem.Enabled = false;
            this.m_ProgramSystem.Location = new System.Drawing.Point(20, 85);
            this.m_ProgramSystem.Name = "m_ProgramSystem";
            this.m_ProgramSystem.Size = new System.Drawing.Size(155, 23);
            this.m_ProgramSystem.TabIndex = 0;
            this.m_ProgramSystem.Text = "Download Application";
            this.m_ProgramSystem.UseVisualStyleBackColor = true;
            this.m_ProgramSystem.Click += new System.EventHandler(this.m_ProgramSystem_Click);
            // 
            // m_openFileDialog1
            // 
            this.m_openFileDialog1.InitialDirectory = "c:\\projects\\hpt\\firmware";
            // 
            // toolTip1
            // 
            this.toolTip1.IsBalloon = true;
            // 
            // CBootLoad
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(632, 446);
            this.Controls.Add(this.m_commToolStrip);
            this.Controls.Add(this.m_Version);
            this.Controls.Add(this.m_progstatus);
            this.Controls.Add(this.m_Cancel);
            this.Controls.Add(this.m_Password);
            this.Controls.Add(this.m_UpdateBootloader);
            this.Controls.Add(this.m_HexFileDetails);
            this.Controls.Add(this.m_EraseApp);
            this.Controls.Add(this.m_ProgramSystem);
            this.Controls.Add(this.m_ChangeApplication);
            this.Controls.Add(this.m_AppsTree);
            this.Controls.Add(this.m_GetAppDetails);
            this.Controls.Add(this.m_progprogress);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(648, 800);
            this.MinimumSize = new System.Drawing.Size(648, 484);
            this.Name = "CBootLoad";
            this.Text = "6G Application Downloader";
            this.m_commToolStrip.ResumeLayout(false);
            this.m_commToolStrip.PerformLayout();
            this.m_progstatusMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Only reachable while m_Cancel is visible, which SetProgrammingState allows during
        /// application downloads alone.
        /// </summary>
        private void m_CancelClick(object sender, EventArgs e)
        {
            m_iBootLoader.CancelDownloadOperations();
        }
        #endregion
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The finally block makes sure the base form is disposed even when CloseDown throws.
            if (disposing)
            {
                try
                {
                    CloseDown();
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

    }
}
