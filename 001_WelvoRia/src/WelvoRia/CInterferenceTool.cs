using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Interference tool window (Tools menu), given the storage directory and the first two ports.
    /// It shows the storage directory and the two ports' names ("none" for a missing one). It shows
    /// itself, as the menu does not.
    /// </summary>
    public class CInterferenceTool : Form
    {
        public CInterferenceTool(string szStorageDirectory, CPortConnection port1, CPortConnection port2)
        {
            Text = "Interference Tool";
            ClientSize = new Size(420, 160);
            Controls.Add(new Label() { Text = "Storage directory: " + szStorageDirectory + "\nPort 1: " + (port1 == null ? "none" : port1.GetName()) + "\nPort 2: " + (port2 == null ? "none" : port2.GetName()), Location = new Point(10, 10), Size = new Size(400, 60) });
            Show();
        }
    }
}
