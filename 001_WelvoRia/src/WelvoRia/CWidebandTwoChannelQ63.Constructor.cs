using System.Windows.Forms;

namespace WelvoRia
{
    public partial class CWidebandTwoChannelQ63
    {
        /// <summary>
        /// A grid at (left, top) of width by height: builds its settings box, tooltips, fade timer and
        /// cells, and shows the settings box on a double click.
        /// </summary>
        public CWidebandTwoChannelQ63(int left, int top, int width, int height)
        {
            m_Left = left;
            m_Top = top;
            m_Width = width;
            m_Height = height;
            SetBounds(left, top, width, height);
            toolTip1 = new ToolTip();
            m_Settings = CWidebandSettings.Create(this, out m_MaxXCValue, out m_MinXCValue, out m_DisplayColor, out m_SettingsDone);
            m_SettingsDone.Click += m_SettingsClick;
            m_DisplayColor.Click += (sender, e) => m_nColorMapType = (m_nColorMapType + 1) % 3;
            m_Timer = CWidebandSettings.CreateTimer(m_TimerTick);
            DoubleClick += m_DoubleClick;
            CreateDiscoveryDisplay();
            m_Settings.BringToFront();
            Resize += ResizePanel;
        }
    }
}
