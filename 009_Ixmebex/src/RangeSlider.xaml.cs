/*
 * Wraps two inner sliders as one range control whose lower and upper thumbs stay at least 3 apart
 * and inside Minimum and Maximum. Change handlers are attached once the control has loaded. Each
 * handler corrects the other slider, or both at an edge, and then raises its own event with its
 * slider's resulting value.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixmebex
{
    /// <summary>
    /// Interaction logic for RangeSlider.xaml
    /// </summary>
    public partial class RangeSlider : UserControl
    {
        /// <summary>
        /// Defaults are 0 for Minimum, LowerValue and UpperValue and 1 for Maximum. The handlers
        /// below read Minimum and Maximum but never write LowerValue or UpperValue.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeSlider), new UIPropertyMetadata(0.0));
       
        public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register("LowerValue", typeof(double), typeof(RangeSlider), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty UpperValueProperty = DependencyProperty.Register("UpperValue", typeof(double), typeof(RangeSlider), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeSlider), new UIPropertyMetadata(1.0));

        public delegate void SliderChangeDelegate(object sender, double value);

        public event SliderChangeDelegate LowerSliderChangeEvent;

        public event SliderChangeDelegate UpperSliderChangeEvent;

        public RangeSlider()
        {
            InitializeComponent();
            // Attaching in Loaded means slider values set during InitializeComponent raise neither
            // handler.
            this.Loaded += Slider_Loaded;
        }

        /// <summary>
        /// Hooks up the value change handlers of both sliders after the range slider
        /// has been loaded
        /// </summary>
        void Slider_Loaded(object sender, RoutedEventArgs e)
        {
            LowerSlider.ValueChanged +=  LowerSlider_ValueChanged;
            UpperSlider.ValueChanged += UpperSlider_ValueChanged;
        }

        /// <summary>
        /// Handles a change in LowSlider Value
        /// </summary>
        void LowerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Pushes the upper thumb up to at least lower + 3. Assigning UpperSlider.Value to a
            // new value runs UpperSlider_ValueChanged, and its event, before this handler
            // finishes.
            UpperSlider.Value = Math.Max(UpperSlider.Value, LowerSlider.Value + 3);
            // Example with Maximum 150: moving lower to 149 gives upper 152, which is clamped to
            // 150, and lower is pulled back to 147.
            if (UpperSlider.Value > Maximum)
            {
                UpperSlider.Value = Maximum;
                LowerSlider.Value = UpperSlider.Value - 3;
            }
            if (LowerSliderChangeEvent != null)
                LowerSliderChangeEvent(this, LowerSlider.Value);
        }

        /// <summary>
        /// Handles a change in HighSlider Value
        /// </summary>
        void UpperSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Mirrors the lower handler: lower is pulled down to at most upper - 3, and if that
            // falls below Minimum, lower is set to Minimum and upper to Minimum + 3.
            LowerSlider.Value = Math.Min(UpperSlider.Value - 3, LowerSlider.Value);
            if (LowerSlider.Value < Minimum)
            {
                LowerSlider.Value = Minimum;
                UpperSlider.Value = LowerSlider.Value + 3;
            }
            if (UpperSliderChangeEvent != null)
                UpperSliderChangeEvent(this, UpperSlider.Value);
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        public double UpperValue
        {
            get { return (double)GetValue(UpperValueProperty); }
            set { SetValue(UpperValueProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

    }

}
