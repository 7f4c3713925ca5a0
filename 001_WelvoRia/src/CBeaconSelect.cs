using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Dialog choosing the beacon IDs (1 to 255) that the SNAV radar adds to its list; after OK,
/// szBeaconsSelected holds the chosen IDs, otherwise null.
/// </summary>
public class CBeaconSelect : Form
{
    public string[] szBeaconsSelected;
    private ListBox m_Beacons;
    private Button m_OK;
    private Button m_Cancel;

    public CBeaconSelect()
    {
        m_Beacons = new ListBox { Location = new System.Drawing.Point(8, 8), Size = new System.Drawing.Size(120, 200), SelectionMode = SelectionMode.MultiExtended };
        for (int id = 1; id <= 255; id++)
        {
            m_Beacons.Items.Add(id.ToString());
        }
        m_OK = new Button { Text = "OK", Location = new System.Drawing.Point(136, 8), DialogResult = DialogResult.OK };
        m_Cancel = new Button { Text = "Cancel", Location = new System.Drawing.Point(136, 40), DialogResult = DialogResult.Cancel };
        m_OK.Click += (s, e) => szBeaconsSelected = m_Beacons.SelectedItems.Count == 0 ? null : m_Beacons.SelectedItems.Cast<string>().ToArray();
        AcceptButton = m_OK;
        CancelButton = m_Cancel;
        ClientSize = new System.Drawing.Size(220, 216);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Text = "Select Beacons";
        Controls.AddRange(new Control[] { m_Beacons, m_OK, m_Cancel });
    }
}
