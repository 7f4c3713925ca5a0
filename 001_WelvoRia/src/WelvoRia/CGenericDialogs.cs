/*
 * Builds small fixed-size dialogs whose controls are laid out in code. All but the status box show
 * themselves from their constructor, so a caller can read answers from public fields once
 * construction returns. The entry dialog chains its two public constructors into a private one
 * that picks a text box or a drop-down list. The status box is only built, and the caller shows
 * it; the about box opens modeless.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Modal prompt shown from its constructor: a text box, or with options a drop-down list whose
    /// first option is preselected. The answer is read from m_TextEntry or m_Combo afterwards.
    /// </summary>
    public class CGenericEntry : Form
    {
        public TextBox m_TextEntry;
        public ComboBox m_Combo;

        /// <summary>
        /// Passing null options makes the private constructor add the text box instead of the list.
        /// </summary>
        public CGenericEntry(string szPrompt, Form owner)
            : this(szPrompt, null, owner)
        {
        }

        public CGenericEntry(string szPrompt, string szOption1, string szOption2, string szOption3, string szOption4, Form owner)
            : this(szPrompt, new string[] { szOption1, szOption2, szOption3, szOption4 }, owner)
        {
        }

        private CGenericEntry(string szPrompt, string[] aszOptions, Form owner)
        {
            Text = szPrompt;
            ClientSize = new Size(320, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label() { Text = szPrompt, Location = new Point(10, 8), Size = new Size(300, 18) });

            m_TextEntry = new TextBox() { Location = new Point(10, 30), Size = new Size(300, 20) };
            // Both controls are always created at the same spot, but only one is added, so neither
            // field is ever null for callers.
            m_Combo = new ComboBox() { Location = new Point(10, 30), Size = new Size(300, 20), DropDownStyle = ComboBoxStyle.DropDownList };
            if (aszOptions != null)
            {
                m_Combo.Items.AddRange(aszOptions);
                // With the first option preselected, pressing OK without touching the list still
                // returns an option.
                m_Combo.SelectedIndex = 0;
                Controls.Add(m_Combo);
            }
            else
            {
                Controls.Add(m_TextEntry);
            }

            // The button's DialogResult closes the modal dialog when clicked, and AcceptButton
            // lets Enter do the same.
            Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(235, 58) };
            Controls.Add(ok);
            AcceptButton = ok;

            // ShowDialog blocks here, so the constructor returns only after the dialog closes,
            // with the answer already in the fields.
            ShowDialog(owner);
        }
    }

    /// <summary>
    /// Modal question with two answers; ChosenOption is 1 or 2, or 0 when the box is closed.
    /// </summary>
    public class CGenericMessageBox : Form
    {
        /// <summary>
        /// This stays 0 when the box is closed from the title bar, because neither button handler
        /// ran.
        /// </summary>
        public int ChosenOption;

        public CGenericMessageBox(string szText, string szOption1, string szOption2, Control owner)
        {
            Text = szText;
            ClientSize = new Size(320, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label() { Text = szText, Location = new Point(10, 8), Size = new Size(300, 30) });
            Button b1 = new Button() { Text = szOption1, Location = new Point(80, 45) };
            Button b2 = new Button() { Text = szOption2, Location = new Point(165, 45) };
            b1.Click += delegate { ChosenOption = 1; Close(); };
            b2.Click += delegate { ChosenOption = 2; Close(); };
            Controls.Add(b1);
            Controls.Add(b2);

            // FindForm lets any control serve as owner by passing its containing form; a null
            // owner shows the box unowned.
            ShowDialog(owner == null ? null : owner.FindForm());
        }
    }

    /// <summary>
    /// Status box with a title and a message; bOKButton adds a button that closes it.
    /// </summary>
    public class CStatusMessage : Form
    {
        public CStatusMessage(string szTitle, string szMessage, bool bOKButton)
        {
            Text = szTitle;
            // Without a button the form is 30 pixels shorter, leaving only the label.
            ClientSize = new Size(320, bOKButton ? 80 : 50);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label() { Text = szMessage, Location = new Point(10, 10), Size = new Size(300, 30) });
            if (bOKButton)
                Controls.Add(new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(235, 48) });
        }
    }
}

/// <summary>
/// About box: application name and version. It shows itself from its constructor.
/// </summary>
public class CAbout : Form
{
    public CAbout(string szApplication, string szVersion)
    {
        Text = "About " + szApplication;
        ClientSize = new Size(300, 80);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        // Name and version are joined with nothing between them.
        Controls.Add(new Label() { Text = szApplication + szVersion, Location = new Point(10, 15), Size = new Size(280, 20) });
        Button ok = new Button() { Text = "OK", Location = new Point(215, 45) };
        ok.Click += delegate { Close(); };
        Controls.Add(ok);
        // Show is modeless, so the constructor returns at once while the box stays open.
        Show();
    }
}
