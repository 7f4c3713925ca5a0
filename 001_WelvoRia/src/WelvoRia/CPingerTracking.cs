using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Pinger tracking window (Tools menu; the menu refuses serial links under 38400 baud).
    /// The repo gives no sign of its work beyond its name: a plain window with its title and what
    /// its arguments give. It shows itself, as the menu does not.
    /// </summary>
    public class CPingerTracking : Form
    {
        public CPingerTracking()
        {
            Text = "Pinger Tracking";
            ClientSize = new Size(420, 160);
            Show();
        }
    }
}
