using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Modal acoustic-address picker of the settings page. The list holds, for an HPR pick, the
    /// HPR channels "B11".."B99" (no 0 digit, none of the unusable or HPR300-only ones, as the address grid of 022 has them); otherwise
    /// the quick-set groups A1..C3 and, unless bLMF, X1..Z3. A plain address may be typed instead:
    /// 1..6399 with b6000, else 1..3199. SelectedAddress is "" when nothing valid is picked.
    /// </summary>
    public class CAddressSelector : Form
    {
        public string SelectedAddress = "";
        private readonly ComboBox m_Address;
        private readonly int m_nMaxAddress;

        public CAddressSelector(bool bHPR, bool bAllowHPR300, bool bLMF, int nPPR, int nAddress, bool b6000, bool bQuickSet, bool bTyped)
        {
            Text = bHPR ? "Select HPR Address" : "Select Acoustic Address";
            ClientSize = new Size(260, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            m_nMaxAddress = b6000 ? 6399 : 3199;

            m_Address = new ComboBox() { Location = new Point(10, 12), Size = new Size(240, 20), DropDownStyle = bTyped && !bHPR ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList };
            if (bHPR)
            {
                int[] anNotUsable = { 19, 29, 39, 49, 59, 69, 79, 89, 66, 77, 88 };
                int[] anHPR300 = { 11, 22, 33, 44, 55 };
                m_Address.Items.AddRange(Enumerable.Range(11, 89).Where(n => n % 10 != 0 && !anNotUsable.Contains(n) && (bAllowHPR300 || !anHPR300.Contains(n))).Select(n => (object)("B" + n)).ToArray());
            }
            else if (bQuickSet)
            {
                foreach (string g in bLMF ? new[] { "A", "B", "C" } : new[] { "A", "B", "C", "X", "Y", "Z" })
                {
                    m_Address.Items.AddRange(new object[] { g + "1", g + "2", g + "3" });
                }
            }
            if (nAddress > 0 && m_Address.DropDownStyle == ComboBoxStyle.DropDown)
            {
                m_Address.Text = nAddress.ToString();
            }
            Controls.Add(m_Address);

            Button ok = new Button() { Text = "OK", Location = new Point(95, 45) };
            Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(175, 45) };
            ok.Click += m_OKClick;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void m_OKClick(object sender, EventArgs e)
        {
            string szAddress = m_Address.Text.Trim().ToUpperInvariant();
            int n;
            if (m_Address.Items.Contains(szAddress) || (int.TryParse(szAddress, out n) && n >= 1 && n <= m_nMaxAddress))
            {
                SelectedAddress = szAddress;
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show("Not a valid address", "Address");
            }
        }
    }
}
