/*
 * Shows pitch, roll and heading from the mediator's attitude events in a small window. The
 * constructor lists the names of attitude-type ports, builds one name and value label row per
 * quantity through AddValue, subscribes EventHandler to EVENT_ATTITUDE and shows the form, and
 * closing the form unsubscribes. Each event overwrites all three values with two decimals, so only
 * the latest attitude is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Attitude display (Tools menu): names the attitude feed ports among the given ports and shows
    /// pitch, roll and heading of the latest attitude posted on the mediator (EVENT_ATTITUDE). It
    /// shows itself, as the menu does not, and unsubscribes when closed.
    /// </summary>
    public class CAttitudeDisplay : Form
    {
        public Label m_Pitch;
        public Label m_Roll;
        public Label m_Heading;
        /// <summary>
        /// Kept in a field so the unsubscribe on close passes the same delegate instance that was
        /// subscribed.
        /// </summary>
        private MediatedEventHandler delegatedCallback;

        public CAttitudeDisplay(CPortConnection[] ports)
        {
            Text = "Attitude Display";
            ClientSize = new Size(300, 120);
            string szPorts = "";
            // Null entries are skipped, and with no attitude port the label reads "none".
            foreach (CPortConnection port in ports)
            {
                if (port != null && port.GetPortType(true) == CPortConnectionType.PORT_TYPE_ATTITUDE)
                    szPorts += " " + port.GetName();
            }
            Controls.Add(new Label() { Text = "Attitude ports:" + (szPorts == "" ? " none" : szPorts), Location = new Point(10, 10), Size = new Size(280, 18) });
            m_Pitch = AddValue("Pitch", 35);
            m_Roll = AddValue("Roll", 60);
            m_Heading = AddValue("Heading", 85);

            delegatedCallback = EventHandler;
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_ATTITUDE);
            FormClosed += delegate { CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_ATTITUDE); };
            Show();
        }

        /// <summary>
        /// Adds a name label at x 10 and a value label at x 85 on row y, and returns the value
        /// label, which shows "-" until the first attitude arrives.
        /// </summary>
        private Label AddValue(string szName, int y)
        {
            Controls.Add(new Label() { Text = szName, Location = new Point(10, y), Size = new Size(70, 18) });
            Label value = new Label() { Text = "-", Location = new Point(85, y), Size = new Size(100, 18) };
            Controls.Add(value);
            return value;
        }

        private void EventHandler(Enum eventId, object dataObj)
        {
            CInstrumentTelegramAttitude attitude = (CInstrumentTelegramAttitude)dataObj;
            m_Pitch.Text = attitude.m_Pitch.ToString("f2");
            m_Roll.Text = attitude.m_Roll.ToString("f2");
            m_Heading.Text = attitude.m_Heading.ToString("f2");
        }
    }
}
