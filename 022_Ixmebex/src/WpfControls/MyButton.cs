/*
 * Implements a button as a user control: a border around a stack panel that holds an optional
 * leading image and a text label, with Click raised from raw mouse events. Text, Image, SetImage
 * and PresetStyle change the label and image. Every image passes through AddImage, which keeps at
 * most one image, at index 0, and reapplies Greyed so that a new image follows the current greyed
 * state. The four mouse handlers share the pressed and pointer-over flags, and ShowPressState
 * turns them into a smaller margin and font while the button is held with the pointer over it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Ixmebex.WpfControls
{
    public partial class MyButton : System.Windows.Controls.UserControl
    {
        public MyButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Standard styles available
        /// </summary>
        public enum Style
        {
            /// <summary>
            /// None leaves the current text and image as they are. Print shares the tick image and
            /// the "OK" label with OK.
            /// </summary>
            None,
            OK,
            Apply,
            Cancel,
            Close,
            Print,
            Clear
        };

        /// <summary>
        /// Raised from the left-button-up handler, and only when the press ends with the pointer
        /// still over the control.
        /// </summary>
        public event EventHandler Click;

        /// <summary>
        /// Greying the button, false by default
        /// </summary>
        public bool Greyed
        {
            get { return m_bGreyed; }
            set
            {
                m_bGreyed = value;
                // Disabling also stops input. The image is hidden rather than removed, so it keeps
                // its space in the layout; the index-0 test works because AddImage always inserts
                // there.
                IsEnabled = !m_bGreyed;
                m_Border.BorderBrush = m_bGreyed ? Brushes.DimGray : Brushes.SteelBlue;
                m_Label.Foreground = m_bGreyed ? Brushes.DimGray : Brushes.SteelBlue;
                if (m_StackPanel.Children.Count > 0 && m_StackPanel.Children[0] is Image)
                {
                    m_StackPanel.Children[0].Visibility = m_bGreyed ? Visibility.Hidden : Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Image associated if uses one
        /// </summary>
        public Image Image
        {
            get
            {
                // Returns the first Image among the panel's children, or null when none has been
                // set.
                Image image = null;
                foreach (UIElement control in m_StackPanel.Children)
                {
                    if (control is Image)
                    {
                        image = control as Image;
                        break;
                    }
                }
                return image;
            }

            set
            {
                Image image = value;
                // value must not be null, because its properties are set before AddImage runs.
                image.Stretch = System.Windows.Media.Stretch.None;
                image.HorizontalAlignment = HorizontalAlignment.Center;
                image.VerticalAlignment = VerticalAlignment.Center;
                AddImage(image);
            }
        }

        /// <summary>
        /// Displayed text for user button, null if using a standard button
        /// </summary>
        public string Text
        {
            get { return m_Label.Content as string; }
            set
            {
                m_Label.Content = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// If setting this there is no need to use set Text or Image separately, set this to none first and use the others.
        /// </summary>
        public Style PresetStyle
        {
            get { return m_Style; }
            set
            {
                // A non-None style replaces both the label text and the image. The style is still
                // recorded below for None.
                if (value != Style.None)
                {
                    BitmapImage myBitmapImage = new BitmapImage();
                    Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    string sName = System.IO.Path.GetFileNameWithoutExtension(assembly.Location);
                    string sFolder = "pack://application:,,,/" + sName + ";component/Images/";
                    myBitmapImage.BeginInit();
                    Image image;

                    switch (value)
                    {
                        case Style.Cancel:
                            myBitmapImage.UriSource = new Uri(sFolder + "Cancel20x20.png");
                            m_Label.Content = "Cancel";
                            break;
                        case Style.Close:
                            myBitmapImage.UriSource = new Uri(sFolder + "Close20x20.png");
                            m_Label.Content = "Close";
                            break;
                        case Style.Clear:
                            myBitmapImage.UriSource = new Uri(sFolder + "Clear20x20.png");
                            m_Label.Content = "Clear";
                            break;
                        case Style.OK:
                        case Style.Apply:
                        case Style.Print:
                        default:
                            // OK, Apply, Print and any other value share the tick image; only
                            // Apply changes the label away from "OK".
                            myBitmapImage.UriSource = new Uri(sFolder + "Tick20x20.png");
                            {
                                if (value == Style.Apply)
                                    m_Label.Content = "Apply";
                                else
                                    m_Label.Content = "OK";
                            }
                            break;

                    }
                    myBitmapImage.EndInit();
                    image = new Image();
                    image.Source = myBitmapImage;
                    image.Stretch = System.Windows.Media.Stretch.None;
                    image.HorizontalAlignment = HorizontalAlignment.Center;
                    image.VerticalAlignment = VerticalAlignment.Center;
                    AddImage(image);
                }
                // Stored even for None, which changes nothing visible and leaves any earlier
                // preset image and text in place.
                m_Style = value;
            }
        }

        /// <summary>
        /// Set image using its filename relative to the application namespace
        /// </summary>
        /// <remarks>
        /// This will be immediately assigned as the image and will override the preset style image. However the text will still remain as the preset text if a preset style was asigned.
        /// To access the image as you want it, example scale etc, use get Image and edit its properties
        /// </remarks>
        /// <param name="clientResourceName"></param>
        public void SetImage(string clientResourceName)
        {
            BitmapImage myBitmapImage = new BitmapImage();
            Assembly assembly = System.Reflection.Assembly.GetCallingAssembly();
            string sName = System.IO.Path.GetFileNameWithoutExtension(assembly.Location);
            string sFolder = "pack://application:,,,/" + sName + ";component/" + clientResourceName;
            myBitmapImage.BeginInit();
            myBitmapImage.UriSource = new Uri(sFolder);
            myBitmapImage.EndInit();
            Image image = new Image();
            image.Source = myBitmapImage;
            image.Stretch = System.Windows.Media.Stretch.None;
            image.HorizontalAlignment = HorizontalAlignment.Center;
            image.VerticalAlignment = VerticalAlignment.Center;
            AddImage(image);
        }

        #region Internal methods

        private void AddImage(System.Windows.Controls.Image image)
        {
            // Images are collected first and removed afterwards, because removing from Children
            // while enumerating it would throw InvalidOperationException.
            List<UIElement> remove = new List<UIElement>();
            foreach (UIElement control in m_StackPanel.Children)
            {
                if (control is Image)
                {
                    remove.Add(control);
                }
            }
            foreach (UIElement control in remove)
            {
                m_StackPanel.Children.Remove(control);
            }

            // Index 0 puts the image before the label, and Greyed and the Image getter rely on
            // that position.
            m_StackPanel.Children.Insert(0, image);
            InvalidateVisual();

            // Reapplies the current greyed state so that a new image is hidden when the button is
            // already greyed.
            Greyed = m_bGreyed;
        }

        private void UserControl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The press starts the pressed look at once; the pointer is over the control by
            // definition.
            m_bPressed = true;
            m_bMouseOver = true;
            ShowPressState();
        }

        private void UserControl_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Click fires only if the pointer was still over the control, so dragging off before
            // release cancels it. Both flags are cleared afterwards to restore the normal look.
            if (m_bMouseOver)
            {
                if (Click != null)
                {
                    Click(this, EventArgs.Empty);
                }
                m_bMouseOver = false;
            }
            m_bPressed = false;
            ShowPressState();
        }

        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Enter and leave only matter during a press: leaving shows the released look, and
            // coming back shows the pressed look again.
            if (m_bPressed)
            {
                m_bMouseOver = true;
                ShowPressState();
            }
        }

        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_bPressed)
            {
                m_bMouseOver = false;
                ShowPressState();
            }
        }

        private void ShowPressState()
        {
            // The pressed look needs both flags. The 2-unit margin shrinks the border inward, and
            // the font drops from 12 to 11.
            if (m_bPressed && m_bMouseOver)
            {
                m_Border.Margin = new Thickness(2);
                m_Label.FontSize = 11;
            }
            else
            {
                m_Border.Margin = new Thickness(0);
                m_Label.FontSize = 12;
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Backs PresetStyle.
        /// </summary>
        Style m_Style = Style.None;


        /// <summary>
        /// Set by the mouse handlers and read only by ShowPressState and the button-up handler.
        /// </summary>
        bool m_bPressed = false;
        bool m_bMouseOver = false;
        bool m_bGreyed = false;

        #endregion
    }
}
