namespace Ixmebex.Helpers {
    using System.Windows.Forms;

    /// <summary>
    /// A small top-most window that shows one debug notification text.
    /// </summary>
    public class TopMostNotificationForm : Form {
        public TopMostNotificationForm(string sText) {
            Text = "Notification";
            Controls.Add(new Label { Text = sText, Dock = DockStyle.Fill });
        }
    }
}
