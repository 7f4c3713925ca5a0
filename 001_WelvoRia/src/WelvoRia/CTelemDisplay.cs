/*
 * Shows telemetry diagnostics per type in a form, fed by telegrams that the event mediator
 * delivers once the constructor subscribes. Each telegram containing "TEL;" is split into
 * comma-separated words. Their values are parsed into one reused scratch reading, which is then
 * copied into the diagnostics entry for its type string; a new type gets a new entry and a new
 * combo box item. The entry array and the combo items stay index-aligned. The display shows the
 * entry whose type matches the combo text, or entry 0 when none matches. Reset empties both, and
 * disposal unsubscribes from the mediator.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using WelvoRia;

namespace WelvoRia
{
    public class CTelemDisplay : Form
    {
        /// <summary>
        /// Readings and counters for one telemetry type. nFEC[0] holds the header result and later
        /// elements hold the data blocks, with a negative value counting as a failure. goodpackets
        /// and badpackets describe only the latest telegram, while nTotalPacketsOk,
        /// TotalBadPackets, nTotalDataBlocksOk and goodheaders accumulate until reset.
        /// </summary>
        private class STelemDiagnostics
        {
            public int nXC;
            public int nSNR;
            public int nDBV;
            /// <summary>
            /// Number of FEC values taken from the latest FEC word, clamped to 17 by EventHandler.
            /// </summary>
            public int nNumFEC;
            public int[] nFEC;
            public Double nDop;
            public String nTypeString;
            public int nTotalPacketsOk;
            public int nTotalDataBlocksOk;
            public int goodpackets;
            public int badpackets;
            public int TotalBadPackets;
            public int goodheaders;
        }
        /// <summary>
        /// Scratch reading reused for every telegram and never cleared, so a field that is absent
        /// from a telegram, or fails to parse, keeps the value from an earlier telegram.
        /// </summary>
        readonly STelemDiagnostics m_CurrentReading = new STelemDiagnostics();
        private Button m_ResetButton;
        private TextBox m_TotalPackets;
        private TextBox m_TotalCompletePackets;
        private TextBox m_GoodHeaders;
        private TextBox m_TotalBytes;
        private TextBox m_IncorrectPackets;

        Regex m_regexxc;
        Regex m_regexsnr;
        Regex m_regexdbv;
        Regex m_regexTel;
        Regex m_regexDop;
        string m_telType;
        /// <summary>
        /// Held so that Clean_up unsubscribes the same delegate instance the constructor
        /// subscribed.
        /// </summary>
        private MediatedEventHandler delegatedCallback;
        

        public CTelemDisplay()
        {
            // Set only after every setup step succeeds; if any step throws, the finally block
            // disposes the base form before the exception propagates.
            bool fDisposing = false;
            try
            {
                InitializeComponent();
                delegatedCallback = EventHandler;
                // From here on EventHandler runs for each telegram the mediator publishes, until
                // Clean_up unsubscribes it.
                CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
                // Each pattern captures what follows its tag. \d* can capture an empty string,
                // which int.Parse rejects, so such a word leaves the previous value in place.
                m_regexxc = new Regex(@"XC(?<xc>\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
                m_regexsnr = new Regex(@"SNR(?<snr>[-+]?\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
                m_regexdbv = new Regex(@"DBV(?<dbv>[-+]?\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
                m_regexTel = new Regex(@"TEL;(?<tel>.*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
                // Example: the word DOP-1.25 gives the capture -1.25, which EventHandler parses
                // with the invariant culture.
                m_regexDop = new Regex(@"DOP(?<dop>[-+]?\d*.\d*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
                // nFEC starts as null, so this allocates a 20-element array; the FEC parsing loop
                // in EventHandler stops at this length.
                Array.Resize(ref m_CurrentReading.nFEC, 20);
                this.Show();
                fDisposing = true;
            }
            finally
            {
                if (!fDisposing)
                {
                    base.Dispose(true);
                }
            }
        }

        #region Cleanup

        /// <remarks>
        /// Clean up any resources being used.
        /// </remarks>
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            // On explicit disposal the mediator subscription is removed first, and the finally
            // block still disposes the base form if unsubscribing throws.
            if (disposing)
            {
                try
                {
                    Clean_up();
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

        private void Clean_up()
        {
            // Removes the handler from the mediator so that no further telegrams reach this form.
            CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
            if (components != null)
            {
                components.Dispose();
            }
        }
        #endregion

        private void EventHandler(Enum eventId, Object dataObj)
        {
            // Only telegram events are handled; the cast below relies on the mediator passing a
            // CCommsTelegram for this event.
            if (eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM) == 0)
            {
                CCommsTelegram telegram = (CCommsTelegram)dataObj;

                if (telegram.m_Text.Contains("TEL;")==true)
                {
                    // Only the text from the first '[' onward is parsed. Each comma-separated word
                    // is then tested against every pattern, so one word can set several fields.
                    int textPoint = telegram.m_Text.IndexOf("[");
                    String substringText = telegram.m_Text.Substring(textPoint);
                    string[] words = substringText.Split(',');

                    foreach (var word in words)
                    {
                        if (m_regexxc.IsMatch(word) == true)
                        {
                            Match results = m_regexxc.Match(word);
                            // A failed parse is ignored and the earlier value stays; example: the
                            // word XC12 sets nXC to 12.
                            try
                            {
                                int xc = int.Parse(results.Groups["xc"].Value);
                                m_CurrentReading.nXC = xc;
                               }
                            catch (Exception)
                            {
                            }
                        }
                        if (m_regexsnr.IsMatch(word) == true)
                        {
                            Match res = m_regexsnr.Match(word);
                            try
                            {
                                // Example: SNR-5 sets nSNR to -5; DBV below follows the same rule.
                                int snr=int.Parse(res.Groups["snr"].Value);
                                m_CurrentReading.nSNR = snr;

                            }
                            catch(Exception)
                            { 
                            }
                        }
                        if (m_regexdbv.IsMatch(word) == true)
                        {
                            Match m = m_regexdbv.Match(word);
                            try 
                            {
                                
                                int dbv = int.Parse(m.Groups["dbv"].Value);
                                m_CurrentReading.nDBV = dbv;

                            }
                            catch(Exception)
                            {
                            }
                        }

                        if (m_regexDop.IsMatch(word)==true)
                        {
                            Match m = m_regexDop.Match(word);
                            try
                            {
                                Double dop = Double.Parse(m.Groups["dop"].Value, CultureInfo.InvariantCulture);
                                m_CurrentReading.nDop = dop;

                            }
                            catch (Exception)
                            {
                            }
                        }
                        // The FEC word is split on ';', and each part loses FEC and ']' before
                        // parsing. Example: FEC3;-1;5] gives nFEC[0..2] = 3, -1, 5 and nNumFEC =
                        // 3. A part that fails to parse leaves its slot holding an earlier
                        // telegram's value, and a telegram with no FEC word reuses the previous
                        // values and count.
                        if (word.Contains("FEC") == true)
                        {
                            string[] fecWords;
                            fecWords = word.Split(';');
                            int x = 0;
                            if (0 < fecWords.Length)
                            {
                                do
                                {
                                    fecWords[x] = fecWords[x].Replace("FEC", "");
                                    fecWords[x] = fecWords[x].Replace("]", "");
                                    ref int fec=ref m_CurrentReading.nFEC[x];
                                    if (int.TryParse(fecWords[x], out int fecValue))
                                    {
                                        fec = fecValue;
                                    }
                                    x++;
                                } while (x < fecWords.Length && x < m_CurrentReading.nFEC.Length);
                            }
                            // nNumFEC counts every part, even those past the 20 slots written.
                            // temp is the same object as m_CurrentReading, so the clamp below caps
                            // it at 17, and the later copy and counting loops never go past
                            // element 16.
                            m_CurrentReading.nNumFEC = fecWords.Length;
                            STelemDiagnostics temp = m_CurrentReading;
                            if (temp.nNumFEC > 17)
                            {
                                temp.nNumFEC = 17;
                            }
                            
                        }
                        if (m_regexTel.IsMatch(word) == true)
                        {
                            Match m = m_regexTel.Match(word);
                            // The type string is everything after TEL; up to the end of the word,
                            // that is, up to the next comma.
                            m_CurrentReading.nTypeString = m.Groups["tel"].Value;
                        }

                    }
                    // Linear search of the combo items for the type; typeIndex ends equal to the
                    // item count when the type is not there.
                    int typeIndex = 0;
                    if (0 < m_TelemType.Items.Count)
                    {
                        while (!m_TelemType.Items[typeIndex].Equals(m_CurrentReading.nTypeString))
                        {
                            typeIndex++;
                            if (typeIndex >= m_TelemType.Items.Count)
                            {
                                break;
                            }
                        }
                    }
                    int nMatch;
                    if (typeIndex < m_TelemType.Items.Count)
                    {
                        nMatch = typeIndex;
                    }
                    else
                    {
                        // A new type appends a combo item and grows m_TelemDiagnostics by one,
                        // keeping entry i paired with item i. On the first telegram Array.Resize
                        // also creates the array from null.
                        m_TelemType.Items.Add(m_CurrentReading.nTypeString);
                        nMatch = m_TelemType.Items.Count - 1;
                        Array.Resize(ref m_TelemDiagnostics, m_TelemType.Items.Count);
                        m_TelemDiagnostics[nMatch] = new STelemDiagnostics();
                        Array.Resize(ref m_TelemDiagnostics[nMatch].nFEC, 16);
                        m_TelemDiagnostics[nMatch].badpackets = 0;
                        m_TelemDiagnostics[nMatch].TotalBadPackets = 0;
                        m_TelemDiagnostics[nMatch].nTotalDataBlocksOk = 0;
                        m_TelemDiagnostics[nMatch].nTotalPacketsOk = 0;
                    }
                    
                    m_TelemDiagnostics[nMatch].nDBV= m_CurrentReading.nDBV;
                    m_TelemDiagnostics[nMatch].nDop = m_CurrentReading.nDop;
                    // After this the entry holds its own copy of the current reading's array
                    // instead of its 16-element one, so the copy loop below writes into that copy.
                    m_TelemDiagnostics[nMatch].nFEC = (int[])m_CurrentReading.nFEC.Clone();
                    m_TelemDiagnostics[nMatch].nSNR = m_CurrentReading.nSNR;
                    m_TelemDiagnostics[nMatch].nXC = m_CurrentReading.nXC;
                    m_TelemDiagnostics[nMatch].nTypeString = m_CurrentReading.nTypeString;
                    // Copies the first nNumFEC values again into the cloned array, which already
                    // holds them.
                    int fecIndex = 0;
                    STelemDiagnostics temp2 = m_CurrentReading;
                    if (0 < temp2.nNumFEC)
                    {
                        do
                        {
                            ref int t = ref m_TelemDiagnostics[nMatch].nFEC[fecIndex];
                            t = temp2.nFEC[fecIndex];
                            fecIndex++;
                            temp2 = m_CurrentReading;

                        } while (fecIndex < temp2.nNumFEC);
                    }
                    m_TelemDiagnostics[nMatch].nNumFEC = m_CurrentReading.nNumFEC;
                    // goodpackets and badpackets restart at zero for each telegram, so they count
                    // only this telegram's data blocks.
                    m_TelemDiagnostics[nMatch].goodpackets = 0;
                    m_TelemDiagnostics[nMatch].badpackets = 0;
                    // Index 0 is the header, so data blocks are counted from index 1. Each
                    // non-negative value is a good block and also adds to the running
                    // nTotalDataBlocksOk. Example: FEC 3;-1;5 gives one bad block and one good
                    // block. Every temp3 assignment refers to the same entry object.
                    int fecDescIndex = 1;
                    STelemDiagnostics temp3 = m_TelemDiagnostics[nMatch];
                    if (1 < temp3.nNumFEC)
                    {
                        do
                        {
                            if (temp3.nFEC[fecDescIndex] >= 0)
                            {
                                temp3.goodpackets++;
                                temp3 = m_TelemDiagnostics[nMatch];
                                temp3.nTotalDataBlocksOk++;
                            }
                            else
                            {
                                temp3.badpackets++;
                            }
                            fecDescIndex++;
                            temp3 = m_TelemDiagnostics[nMatch];
                        } while (fecDescIndex < temp3.nNumFEC);
                    }
                    // A telegram counts as a correct packet only when none of its data blocks
                    // failed; the example above adds one to TotalBadPackets instead.
                    STelemDiagnostics temp4 = m_TelemDiagnostics[nMatch];
                    if (temp4.badpackets == 0)
                    {
                        temp4.nTotalPacketsOk++;
                    }
                    else
                    {
                        temp4.TotalBadPackets++;
                    }
                    // The header counts as good when FEC value 0 exists and is non-negative.
                    STelemDiagnostics temp5 = m_TelemDiagnostics[nMatch];
                    if (temp5.nNumFEC > 0 && temp5.nFEC[0] >= 0)
                    {
                        temp5.goodheaders++;
                    }
                    // Setting the combo text to this type makes UpdateDisplay show the entry just
                    // updated.
                    m_TelemType.Text = m_TelemDiagnostics[nMatch].nTypeString;
                    UpdateDisplay();
                }
            }
        }
        /// <summary>
        /// Rebuilds the list and the text boxes from one diagnostics entry, chosen by matching the
        /// combo text against the entries' type strings; when none matches, entry 0 is shown.
        /// </summary>
        private void UpdateDisplay()
        {
            int index = 0;
            m_DebugList.Items.Clear();

            int i = 0;
            if (0 < m_TelemType.Items.Count)
            {
                do
                {
                    if (m_TelemType.Text == m_TelemDiagnostics[i].nTypeString)
                    {
                        index = i;
                        break;
                    }
                    i++;
                }while (i < m_TelemType.Items.Count);
            }

            int temp = m_TelemDiagnostics[index].nXC;
            AddDebugListItem("XC", temp.ToString());
            temp = m_TelemDiagnostics[index].nDBV;
            AddDebugListItem("dBV", temp.ToString());
            temp = m_TelemDiagnostics[index].nSNR;
            AddDebugListItem("SNR", temp.ToString());
            // Formatted with two decimals, so for example 0.4 shows as 0.40.
            double doppler = m_TelemDiagnostics[index].nDop;
            AddDebugListItem("Doppler", doppler.ToString("F2"));
            STelemDiagnostics temp2 = m_TelemDiagnostics[index];
            // The header row appears only once FEC values have been received: green when value 0
            // is non-negative, red otherwise.
            if (temp2.nNumFEC > 0)
            {
                if (temp2.nFEC[0] >=0)
                {
                    AddDebugListItem("Header", "GOOD", true);
                }
                else
                {
                     AddDebugListItem("Header", "BAD", false);
                }
            }
            // These rows use the latest telegram's counts, and each row appears only when its
            // count is above zero.
            if (temp2.goodpackets > 0)
            {
                temp = temp2.goodpackets;
                AddDebugListItem("Data Packets", temp.ToString() + "GOOD", true);
            }
            if (temp2.badpackets > 0)
            {
                temp = temp2.badpackets;
                AddDebugListItem("Data Packets", temp.ToString() + "BAD", false);
            }
            m_TotalPackets.Text = "Total Data Frames OK =" + m_TelemDiagnostics[index].nTotalDataBlocksOk;
            // Bytes shown are the running good-block total times a block length chosen by type;
            // example: RPSKv2_200 with 10 good blocks shows 60. For a type not listed,
            // m_TotalBytes keeps whatever text it had before.
            int packet_length;
            if (m_TelemDiagnostics[index].nTypeString == "RPSKv2_100")
            {
                packet_length = 3;
                m_TotalBytes.Text = "Total Bytes Received =" + (m_TelemDiagnostics[index].nTotalDataBlocksOk* packet_length);
            }
            else if (m_TelemDiagnostics[index].nTypeString == "RPSKv2_200")
            {
                packet_length = 6;
                m_TotalBytes.Text = "Total Bytes Received =" + (m_TelemDiagnostics[index].nTotalDataBlocksOk * packet_length);
            }
            else if (m_TelemDiagnostics[index].nTypeString == "RPSKv2_500")
            {
                packet_length = 12;
                m_TotalBytes.Text = "Total Bytes Received =" + (m_TelemDiagnostics[index].nTotalDataBlocksOk * packet_length);
            }
            else if (m_TelemDiagnostics[index].nTypeString == "RPSKv2_900")
            {
                packet_length = 27;
                m_TotalBytes.Text = "Total Bytes Received =" + (m_TelemDiagnostics[index].nTotalDataBlocksOk* packet_length);
            }
            else if (m_TelemDiagnostics[index].nTypeString == "RPSKv2_6000")
            {
                packet_length = 216;
                m_TotalBytes.Text = "Total Bytes Received =" + (m_TelemDiagnostics[index].nTotalDataBlocksOk * packet_length);
            }
            else if (m_TelemDiagnostics[index].nTypeString == "RPSKv2_9000")
            {
                packet_length = 290;
                m_TotalBytes.Text = "Total Bytes Received =" + (m_TelemDiagnostics[index].nTotalDataBlocksOk * packet_length);
            }
            else if (m_TelemDiagnostics[index].nTypeString == "RPSKv2_1000")
            {
                packet_length = 330;
                m_TotalBytes.Text = "Total Bytes Received =" + (m_TelemDiagnostics[index].nTotalDataBlocksOk* packet_length);
            }
            m_TotalCompletePackets.Text = "Total Correct Packets =" + m_TelemDiagnostics[index].nTotalPacketsOk;
            m_GoodHeaders.Text = "Total Headers OK =" + m_TelemDiagnostics[index].goodheaders;
            m_IncorrectPackets.Text = "Incorrect Packets = " + m_TelemDiagnostics[index].TotalBadPackets;
        }
        /// <summary>
        /// Colored variant: UseItemStyleForSubItems must be false for the value cell's own
        /// BackColor to show. Good values get light green and bad ones red.
        /// </summary>
        private void AddDebugListItem(String szDescription, String szValue,[MarshalAs(UnmanagedType.U1)] bool bGood)
        {
            var item = new ListViewItem(szDescription, 0);

            item.UseItemStyleForSubItems = false;
            var subitem = item.SubItems.Add(szValue);
            if (bGood)
            {
                var color = System.Drawing.Color.LightGreen;
                subitem.BackColor = color;
            }
            else
            {
                var color=Color.Red;
                subitem.BackColor = color;
            }

            m_DebugList.Items.Add(item);
        }
        /// <summary>
        /// Plain variant for measurement rows, with no coloring.
        /// </summary>
        private void AddDebugListItem(String szDescription, String szValue)
        {
            var item = new ListViewItem(szDescription, 0);
            item.SubItems.Add(szValue);
            m_DebugList.Items.Add(item);
        }
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        private ListView m_DebugList;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ComboBox m_TelemType;

        /// <summary>
        /// Builds the controls, wiring SelectedIndexChanged to m_TelemTypeClick and the button's
        /// Click to m_ResetButtonClick.
        /// </summary>
        private void InitializeComponent()
        {
            m_DebugList = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            m_TelemType = new ComboBox();
            m_ResetButton = new Button();
            m_TotalPackets = new TextBox();
            m_TotalCompletePackets = new TextBox();
            m_GoodHeaders = new TextBox();
            m_IncorrectPackets = new TextBox();
            m_TotalBytes = new TextBox();
            SuspendLayout();
            // 
            // m_DebugList
            // 
            m_DebugList.Alignment = ListViewAlignment.Default;
            m_DebugList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            m_DebugList.AutoArrange = false;
            m_DebugList.BackColor = SystemColors.Window;
            m_DebugList.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            m_DebugList.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_DebugList.FullRowSelect = true;
            m_DebugList.GridLines = true;
            m_DebugList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            m_DebugList.Location = new Point(297, 12);
            m_DebugList.Name = "m_DebugList";
            m_DebugList.ShowGroups = false;
            m_DebugList.Size = new Size(414, 315);
            m_DebugList.TabIndex = 46;
            m_DebugList.TileSize = new Size(10, 35);
            m_DebugList.UseCompatibleStateImageBehavior = false;
            m_DebugList.View = View.Details;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Description";
            columnHeader1.Width = 187;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Value";
            columnHeader2.Width = 243;
            // 
            // m_TelemType
            // 
            m_TelemType.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_TelemType.FormattingEnabled = true;
            m_TelemType.Location = new Point(12, 12);
            m_TelemType.Name = "m_TelemType";
            m_TelemType.Size = new Size(279, 28);
            m_TelemType.TabIndex = 47;
            m_TelemType.SelectedIndexChanged += m_TelemTypeClick;
            // 
            // m_ResetButton
            // 
            m_ResetButton.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_ResetButton.Location = new Point(12, 298);
            m_ResetButton.Name = "m_ResetButton";
            m_ResetButton.Size = new Size(152, 29);
            m_ResetButton.TabIndex = 48;
            m_ResetButton.Text = "Reset Stats";
            m_ResetButton.UseVisualStyleBackColor = true;
            m_ResetButton.Click += m_ResetButtonClick;
            // 
            // m_TotalPackets
            // 
            m_TotalPackets.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_TotalPackets.Location = new Point(12, 144);
            m_TotalPackets.Name = "m_TotalPackets";
            m_TotalPackets.Size = new Size(279, 26);
            m_TotalPackets.TabIndex = 49;
            // 
            // m_TotalCompletePackets
            // 
            m_TotalCompletePackets.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_TotalCompletePackets.Location = new Point(12, 98);
            m_TotalCompletePackets.Name = "m_TotalCompletePackets";
            m_TotalCompletePackets.Size = new Size(279, 26);
            m_TotalCompletePackets.TabIndex = 51;
            // 
            // m_GoodHeaders
            // 
            m_GoodHeaders.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_GoodHeaders.Location = new Point(12, 57);
            m_GoodHeaders.Name = "m_GoodHeaders";
            m_GoodHeaders.Size = new Size(279, 26);
            m_GoodHeaders.TabIndex = 53;
            // 
            // m_IncorrectPackets
            // 
            m_IncorrectPackets.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_IncorrectPackets.Location = new Point(12, 229);
            m_IncorrectPackets.Name = "m_IncorrectPackets";
            m_IncorrectPackets.Size = new Size(279, 26);
            m_IncorrectPackets.TabIndex = 54;
            // 
            // m_TotalBytes
            // 
            m_TotalBytes.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_TotalBytes.Location = new Point(12, 188);
            m_TotalBytes.Name = "m_TotalBytes";
            m_TotalBytes.Size = new Size(279, 26);
            m_TotalBytes.TabIndex = 55;
            // 
            // CTelemDisplay
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(723, 331);
            Controls.Add(m_TotalBytes);
            Controls.Add(m_IncorrectPackets);
            Controls.Add(m_GoodHeaders);
            Controls.Add(m_TotalCompletePackets);
            Controls.Add(m_TotalPackets);
            Controls.Add(m_ResetButton);
            Controls.Add(m_TelemType);
            Controls.Add(m_DebugList);
            Name = "CTelemDisplay";
            Text = "CTelemDisplay";
            ResumeLayout(false);
            PerformLayout();
        }
        /// <summary>
        /// One entry per telemetry type, at the same index as its item in m_TelemType; EventHandler
        /// creates and grows it, and reset empties it.
        /// </summary>
        private STelemDiagnostics[] m_TelemDiagnostics;
        
        /// <summary>
        /// Choosing another type in the combo box redisplays that type's entry, found through the
        /// text match in UpdateDisplay.
        /// </summary>
        private void m_TelemTypeClick(object sender, EventArgs e)
        {
            UpdateDisplay();
        }

        /// <summary>
        /// Drops every entry and combo item, so the next telegram of any type starts with zero
        /// counters. m_CurrentReading is not cleared, and the text boxes keep their text until the
        /// next UpdateDisplay.
        /// </summary>
        private void m_ResetButtonClick(object sender, EventArgs e)
        {
            Array.Resize(ref m_TelemDiagnostics, 0);
            m_DebugList.Items.Clear();
            m_TelemType.Items.Clear();
        }
    }
}
