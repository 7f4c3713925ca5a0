using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Preamp board test window (Bench test menu), given the current port; the menu shows it.
    /// It shows the port's name ("none" without one).
    /// </summary>
    public class CTestPreAmpBoard : Form
    {
        public CTestPreAmpBoard(CPortConnection port)
        {
            Text = "Preamp Board Test";
            ClientSize = new Size(420, 160);
            Controls.Add(new Label() { Text = "Port: " + (port == null ? "none" : port.GetName()), Location = new Point(10, 10), Size = new Size(400, 20) });
        }
    }
}
