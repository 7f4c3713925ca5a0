using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Accuracy tool window (Tools menu), given the storage directory.
    /// The repo gives no sign of its work beyond its name: a plain window with its title and what
    /// its arguments give. It shows itself, as the menu does not.
    /// </summary>
    public class CAccuracyTool : Form
    {
        public CAccuracyTool(string szStorageDirectory)
        {
            Text = "Accuracy Tool";
            ClientSize = new Size(420, 160);
            Controls.Add(new Label() { Text = "Storage directory: " + szStorageDirectory, Location = new Point(10, 10), Size = new Size(400, 40) });
            Show();
        }
    }
}
