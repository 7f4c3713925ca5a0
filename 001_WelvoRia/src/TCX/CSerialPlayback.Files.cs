using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace TCX
{
    public partial class CSerialPlayback
    {
        /// <summary>
        /// Asks for a comms log and loads it as file n (1 to 3). Returns the number of lines loaded,
        /// 0 when nothing was loaded.
        /// </summary>
        private int LoadFile(int n)
        {
            if (m_OpenFileDialog.ShowDialog(this) != DialogResult.OK)
                return 0;
            return LoadFile(n, m_OpenFileDialog.FileName);
        }

        /// <summary>
        /// Loads a comms log written by the comms window: each line is "yyyy-MM-dd HH:mm:ss.fff",
        /// a tab and the telegram. A line without a time (the recording header) is kept whole with a
        /// null time and is played as any other line, with no receive time.
        /// </summary>
        public int LoadFile(int n, string szFileName)
        {
            if (!File.Exists(szFileName))
                return 0;

            List<CPlaybackEntry> entries = new List<CPlaybackEntry>();
            foreach (string szLine in File.ReadAllLines(szFileName))
            {
                DateTime time;
                int nTab = szLine.IndexOf('\t');
                if (nTab > 0 && DateTime.TryParseExact(szLine.Substring(0, nTab), WelvoRia.CSerialCommsDisplay.LOG_TIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                    entries.Add(new CPlaybackEntry(time, szLine.Substring(nTab + 1)));
                else
                    entries.Add(new CPlaybackEntry(null, szLine));
            }
            if (entries.Count == 0)
                return 0;

            ListView CommsDialog = n == 1 ? m_CommsDialog1 : (n == 2 ? m_CommsDialog2 : m_CommsDialog3);
            CommsDialog.Items.Clear();
            foreach (CPlaybackEntry entry in entries)
            {
                ListViewItem item = new ListViewItem(entry.Time == null ? "" : ((DateTime)entry.Time).ToString(WelvoRia.CSerialCommsDisplay.LOG_TIME_FORMAT));
                item.SubItems.Add(entry.data);
                item.ForeColor = System.Drawing.Color.LightGreen;
                CommsDialog.Items.Add(item);
            }

            if (n == 1)
            {
                m_File1Entries = entries.ToArray();
                m_bFile1Loaded = true;
                m_CurrentIndex1 = 0;
                m_FileName1.Text = szFileName;
            }
            else if (n == 2)
            {
                m_File2Entries = entries.ToArray();
                m_bFile2Loaded = true;
                m_CurrentIndex2 = 0;
                m_FileName2.Text = szFileName;
            }
            else
            {
                m_File3Entries = entries.ToArray();
                m_bFile3Loaded = true;
                m_CurrentIndex3 = 0;
                m_FileName3.Text = szFileName;
            }
            if (m_EnabledFile.Text == "")
                m_EnabledFile.Text = "FILE" + n;

            return entries.Count;
        }

        /// <summary>
        /// Makes the loaded file whose next line (after its current one) is the earliest the
        /// enabled file, and returns the index to search from in it; past the end when every file is
        /// done.
        /// </summary>
        private int SetFileWithNextTimeStamp()
        {
            CPlaybackEntry[][] files = { m_bFile1Loaded ? m_File1Entries : null, m_bFile2Loaded ? m_File2Entries : null, m_bFile3Loaded ? m_File3Entries : null };
            string[] types = { m_Type1.Text, m_Type2.Text, m_Type3.Text };
            int[] current = { m_CurrentIndex1, m_CurrentIndex2, m_CurrentIndex3 };

            int nBest = -1;
            int nBestIndex = -1;
            DateTime bestTime = DateTime.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                int index = current[i] + 1;
                ValueType date = null;
                if (GetNextOutputItemDate(files[i], types[i], ref index, ref date) && date != null && (DateTime)date < bestTime)
                {
                    bestTime = (DateTime)date;
                    nBest = i;
                    nBestIndex = current[i] + 1;
                }
            }
            if (nBest < 0)
                return int.MaxValue;

            m_EnabledFile.Text = "FILE" + (nBest + 1);
            return nBestIndex;
        }

        /// <summary>
        /// Moves to the next (PLAY_TIMER, FWD_STEP) or previous (BACKWARDS_STEP) line, or stays
        /// (REPEAT), and posts that line as received: STANDARD files as EVENT_RECEIVED_TELEGRAM, GPS
        /// and ATTITUDE files as their feed events. The timer stops at the end of the files.
        /// </summary>
        private void PlayNextStep(int mode)
        {
            int index;
            if (mode == BACKWARDS_STEP)
                index = GetPreviousOutputItem(GetCurrentIndex() - 1);
            else if (mode == REPEAT)
                index = GetCurrentIndex();
            else
                index = GetNextOutputItem(GetCurrentIndex() + 1);

            ListView CommsDialog = GetEnabledCommsDiaglog();
            if (index < 0 || CommsDialog == null || index >= CommsDialog.Items.Count)
            {
                if (mode == PLAY_TIMER)
                {
                    m_PlayTimer.Stop();
                    m_Play.Text = "Play";
                }
                return;
            }

            string szText = CommsDialog.Items[index].SubItems[1].Text;
            DateTime time;
            ValueType rxTime = null;
            if (DateTime.TryParseExact(CommsDialog.Items[index].Text, WelvoRia.CSerialCommsDisplay.LOG_TIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                rxTime = time;

            CCommsTelegram telegram = new CCommsTelegram(szText, rxTime);
            string szType = GetFileType();
            if (szType == "GPS")
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_GPS_TELEGRAM, telegram);
            else if (szType == "ATTITUDE")
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_ATTITUDE_TELEGRAM, telegram);
            else
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_TELEGRAM, telegram);
        }
    }
}
