using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Repeatability test window (Tools menu), given the unit TAT table and the speed of sound.
    /// It shows the speed of sound and the unit TAT table, one unit a line. It shows itself, as the
    /// menu does not.
    /// </summary>
    public class CRepeatabilityTest : Form
    {
        public CRepeatabilityTest(CUnitSettings unitSettings, int nSpeedOfSound)
        {
            Text = "Repeatability Test";
            ClientSize = new Size(420, 160);
            string szText = "Speed of sound: " + nSpeedOfSound + " m/s";
            for (int i = 0; i < unitSettings.m_NumberUnitSettings; i++)
                szText += "\nUnit " + unitSettings.m_UnitNumbers[i] + ": TAT " + unitSettings.m_UnitTATs[i];
            Controls.Add(new Label() { Text = szText, Location = new Point(10, 10), AutoSize = true });
            AutoScroll = true;
            Show();
        }
    }
}
