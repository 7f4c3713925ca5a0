using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixmebex.UI
{
    /// <summary>
    /// One line of advice above an address grid, shown while a range rule limits the addresses.
    /// </summary>
    public class FrequencyAdvice : UserControl
    {
        bool m_bWarnRestrictAddressRanges = false;
        bool m_bLmfAddressRanges = false;
        TextBlock m_Text = new TextBlock();

        public FrequencyAdvice()
        {
            m_Text.Foreground = Brushes.DarkOrange;
            m_Text.IsHitTestVisible = false;
            IsHitTestVisible = false;
            Content = m_Text;
            UpdateAdvice();
        }

        public bool WarnRestrictAddressRanges
        {
            get { return m_bWarnRestrictAddressRanges; }
            set { m_bWarnRestrictAddressRanges = value; UpdateAdvice(); }
        }

        public bool LMFAddressRanges
        {
            get { return m_bLmfAddressRanges; }
            set { m_bLmfAddressRanges = value; UpdateAdvice(); }
        }

        void UpdateAdvice()
        {
            if (m_bLmfAddressRanges)
            {
                m_Text.Text = "LMF address ranges apply: other addresses are not available";
            }
            else if (m_bWarnRestrictAddressRanges)
            {
                m_Text.Text = "Addresses outside the recommended range are marked";
            }
            else
            {
                m_Text.Text = string.Empty;
            }
            Visibility = m_Text.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
