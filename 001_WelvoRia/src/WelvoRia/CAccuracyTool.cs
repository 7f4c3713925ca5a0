using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Accuracy tool window (Tools menu), given the storage directory.
    /// It shows the storage directory. It shows itself, as the menu does not.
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
