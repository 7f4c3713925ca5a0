/*
 * Draws a heat-map in which each slice of sample values is one pixel column of a bitmap, with the
 * oldest slice on the left, sample 0 on the bottom row and colours taken from the HeatColorMapper
 * table. Initialize must run first; it sizes the bitmap as slices by samples-per-slice, empties
 * the history and paints it black. AddSlice appends to the lock-guarded slice list, optionally
 * recomputes the colour range from all retained samples, and redraws every column. Otherwise the
 * colour limits come from the RangeSlider, whose edits switch auto mode off and redraw.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixmebex
{
    /// <summary>
    /// Interaction logic for Waterfall.xaml
    /// </summary>
    public partial class Waterfall : UserControl
    {
        private System.Windows.Media.Imaging.WriteableBitmap m_KeyWritableBitmap;
        private System.Windows.Media.Imaging.WriteableBitmap m_WaterFallWritableBitmap;
        /// <summary>
        /// Geometry of the waterfall bitmap, set only by Initialize: width is the slice count and
        /// height is the samples per slice. The byte array mirrors the whole back buffer (stride
        /// times height), so each redraw rewrites it and copies it in one WritePixels call.
        /// </summary>
        private System.Windows.Int32Rect m_WaterFallInt32Rect;
        private int m_nWaterFallSamplesPerSlice;
        private int m_nWaterFallSlices;
        private int m_nWaterFallStride;
        private int m_nWaterFallBytesPerPixel;
        private byte[] m_WaterFallColorArray;
        /// <summary>
        /// Set by the first successful Initialize. Until then slider events are ignored, and the
        /// public drawing methods throw NotSupportedException.
        /// </summary>
        private bool m_bInitialized = false;
        private double m_dLowerValue;
        private bool bSimpleMode = false;


        public Waterfall()
        {
            InitializeComponent();
            // The range 0..150 matches the initial m_dUpperValue of 150 and m_dLowerValue of 0, so
            // the slider and the colour limits start in agreement.
            m_SliderRange.Maximum = 150;
            m_SliderRange.Minimum = 0;
            m_SliderRange.UpperValue = 150;
            m_SliderRange.LowerValue = 0;
            m_SliderRange.LowerSliderChangeEvent += new RangeSlider.SliderChangeDelegate(m_SliderRange_LowerSliderChangeEvent);
            m_SliderRange.UpperSliderChangeEvent += new RangeSlider.SliderChangeDelegate(m_SliderRange_UpperSliderChangeEvent);
        }

        /// <summary>
        /// Simple mode hides the auto checkbox, range slider, colour key and limit labels, gives
        /// the image the full height, and turns auto ranging off. Leaving it restores them,
        /// reserves a 92-pixel bottom margin for the key and slider, and turns auto ranging back
        /// on.
        /// </summary>
        public bool SimpleMode
        {
            get { return bSimpleMode; }
            set
            {
                bSimpleMode = value;
                if (bSimpleMode == true)
                {
                    m_AutoCheckBox.Visibility = System.Windows.Visibility.Hidden;
                    m_SliderRange.Visibility = System.Windows.Visibility.Hidden;
                    m_Key.Visibility = System.Windows.Visibility.Hidden;
                    m_LowerValue.Visibility = System.Windows.Visibility.Hidden;
                    m_UpperValue.Visibility = System.Windows.Visibility.Hidden;
                    m_Image.Margin = new Thickness(0, 0, 0, 0);
                    m_bAutoMinMax = false;
                    m_YAxisMin.Margin = new Thickness(0, 0, 10, 00);
                    m_ClearButton.Margin = new Thickness(0, 0, 80, 0);
                }
                else
                {
                    m_AutoCheckBox.Visibility = System.Windows.Visibility.Visible;
                    m_SliderRange.Visibility = System.Windows.Visibility.Visible;
                    m_Key.Visibility = System.Windows.Visibility.Visible;
                    m_LowerValue.Visibility = System.Windows.Visibility.Visible;
                    m_UpperValue.Visibility = System.Windows.Visibility.Visible;
                    m_Image.Margin = new Thickness(0, 0, 0, 92);
                    m_bAutoMinMax = true;
                    m_YAxisMin.Margin = new Thickness(0, 0, 10, 92);
                    m_ClearButton.Margin = new Thickness(0, 0, 12, 56);
                }
            }
        }

        /// <summary>
        /// Guards m_WaterFallSliceData and the colour array. Monitor locks are re-entrant, so
        /// AddSlice can hold the lock while calling methods that take it again without deadlocking.
        /// </summary>
        private object m_WaterfallLockObject = new object();
        private List<double[]> m_WaterFallSliceData = new List<double[]>();
        private double m_dUpperValue = 150;
        /// <summary>
        /// Smallest allowed gap between the lower and upper colour limits, the same 3 that
        /// RangeSlider keeps between its thumbs.
        /// </summary>
        private double m_dMinDelta = 3;
        private bool m_bAutoMinMax = true;

        /// <summary>
        /// Any manual thumb move unchecks Auto and clears m_bAutoMinMax, so the next AddSlice keeps
        /// the user's limits instead of recomputing them.
        /// </summary>
        private void m_SliderRange_UpperSliderChangeEvent(object sender, double value)
        {
            if (m_bInitialized == true)
            {
                m_AutoCheckBox.IsChecked = false;
                m_bAutoMinMax = false;
                SetUpperValueFromSlider(value);
            }
        }

        private void m_SliderRange_LowerSliderChangeEvent(object sender, double value)
        {
            if (m_bInitialized == true)
            {
                m_AutoCheckBox.IsChecked = false;
                m_bAutoMinMax = false;
                SetLowerValueFromSlider(value);
            }
        }

        public double LowerValue
        {
            get
            {
                return m_dLowerValue;
            }
        }

        public double UppderValue
        {
            get
            {
                return m_dUpperValue;
            }
        }

        public void YAxisMin(string szText)
        {
            m_YAxisMin.Text = szText;
        }

        public void YAxisMax(string szText)
        {
            m_YAxisMax.Text = szText;
        }

        /// <summary>
        /// Applies a requested lower limit and keeps upper at least m_dMinDelta above it but not
        /// above the slider's Maximum. It writes back to the slider only the corrected values, then
        /// redraws.
        /// </summary>
        private void SetLowerValueFromSlider(double newLowerValue)
        {
            if (newLowerValue != m_dLowerValue)
            {
                double origLowerValue = m_dLowerValue;
                double origUpperValue = m_dUpperValue;
                m_dLowerValue = newLowerValue;
                if (m_dLowerValue > m_dUpperValue - m_dMinDelta)
                {
                    m_dUpperValue = m_dLowerValue + m_dMinDelta;
                }
                // Example with Maximum 150 and upper 150: a request of 149 raises upper to 152,
                // which is clamped to 150, leaving lower at 147.
                if (m_dUpperValue > m_SliderRange.Maximum)
                {
                    m_dUpperValue = m_SliderRange.Maximum;
                    m_dLowerValue = m_dUpperValue - m_dMinDelta;
                }
                if (origUpperValue != m_dUpperValue)
                {
                    m_SliderRange.UpperValue = m_dUpperValue;
                }
                // In that example 147 differs from the requested 149, so the slider's LowerValue
                // is set to 147. Upper stayed 150 and is not written.
                if (newLowerValue != m_dLowerValue)
                {
                    m_SliderRange.LowerValue = m_dLowerValue;
                }
                m_LowerValue.Text = m_dLowerValue.ToString("F1");

                if (m_bInitialized == true)
                {
                    UpdateFromSliceDataList();
                }
            }
        }

        /// <summary>
        /// Mirrors SetLowerValueFromSlider: keeps lower at least m_dMinDelta below the new upper
        /// and not under the slider's Minimum. With Minimum 0 and lower 0, a request of 1 drops
        /// lower to -2, which is raised to 0, and upper becomes 3.
        /// </summary>
        private void SetUpperValueFromSlider(double newUpperValue)
        {
            if (newUpperValue != m_dUpperValue)
            {
                double origLowerValue = m_dLowerValue;
                double origUpperValue = m_dUpperValue;
                m_dUpperValue = newUpperValue;

                if (m_dUpperValue < m_dLowerValue + m_dMinDelta)
                {
                    m_dLowerValue = m_dUpperValue - m_dMinDelta;
                }

                if (m_dLowerValue < m_SliderRange.Minimum)
                {
                    m_dLowerValue = m_SliderRange.Minimum;
                    m_dUpperValue = m_dLowerValue + m_dMinDelta;
                }
                if (newUpperValue != m_dUpperValue)
                {
                    m_SliderRange.UpperValue = m_dUpperValue;
                }
                if (origLowerValue != m_dLowerValue)
                {
                    m_SliderRange.LowerValue = m_dLowerValue;
                }
                m_UpperValue.Text = m_dUpperValue.ToString("F1");

                if (m_bInitialized == true)
                {
                    UpdateFromSliceDataList();
                }
            }
        }

        private System.Windows.Shapes.Line m_KeyLine = new System.Windows.Shapes.Line();

        /// <summary>
        /// Paints the colour key as a 1024x10 bitmap stretched to fill m_Key, where each column
        /// shows the heat colour for its share of the table. It is rebuilt on every Initialize.
        /// </summary>
        private void CreateKey()
        {
            System.Windows.Media.RenderOptions.SetBitmapScalingMode(m_Key, System.Windows.Media.BitmapScalingMode.LowQuality);
            System.Windows.Media.RenderOptions.SetEdgeMode(m_Key, System.Windows.Media.EdgeMode.Aliased);
            m_KeyWritableBitmap = new System.Windows.Media.Imaging.WriteableBitmap(1024, 10, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
            System.Windows.Int32Rect int32Rect = new System.Windows.Int32Rect(0, 0, m_KeyWritableBitmap.PixelWidth, m_KeyWritableBitmap.PixelHeight);
            int bytesPerPixel = (m_KeyWritableBitmap.Format.BitsPerPixel + 7) / 8;
            int stride = m_KeyWritableBitmap.BackBufferStride;
            byte[] colorArray = new byte[stride * m_KeyWritableBitmap.PixelHeight];

            m_Key.Source = m_KeyWritableBitmap;
            m_Key.Stretch = System.Windows.Media.Stretch.Fill;
            for (int y = 0; y < m_KeyWritableBitmap.PixelHeight; y++)
            {
                for (int x = 0; x < m_KeyWritableBitmap.PixelWidth; x++)
                {
                    // Spreads 1024 columns over table indices 0..65535: column 0 maps to 0, column
                    // 1023 to 65535, and column 512 to 512 * 65535 / 1023 = 32799. Reading
                    // HeatColorMapper.MapSize runs the mapper's static initialisers first, so the
                    // value here is 65536, not -1.
                    Color c = HeatColorMapper.Lookup((UInt16)((x * (HeatColorMapper.MapSize - 1)) / (m_KeyWritableBitmap.PixelWidth - 1)));
                    int index = (y * stride) + (x * bytesPerPixel);
                    colorArray[index + 0] = c.B;  // B=blue
                    colorArray[index + 1] = c.G;  // G=Green
                    colorArray[index + 2] = c.R;   // R=Red
                    colorArray[index + 3] = c.A;  // Alpha
                }
            }
            m_KeyWritableBitmap.WritePixels(int32Rect, colorArray, stride, 0);
        }

        /// <summary>
        /// Rejects non-positive sizes and rebuilds the key. Then, under the lock, it discards all
        /// stored slices and creates a new bitmap and colour buffer. Clear and AddSlice also call
        /// it, so every call wipes the history.
        /// </summary>
        public void Initialize(int nSamplesPerSlice, int nSlices)
        {
            if (nSamplesPerSlice <= 0)
                throw new ArgumentOutOfRangeException("nSamplesPerSlice", nSamplesPerSlice, "Must be greater than zero");
            if (nSlices <= 0)
                throw new ArgumentOutOfRangeException("nSlices", nSlices, "Must be greater than zero");

            CreateKey();
            lock (m_WaterfallLockObject)
            {
                m_WaterFallSliceData.Clear();
                m_nWaterFallSamplesPerSlice = nSamplesPerSlice;
                m_nWaterFallSlices = nSlices;
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(m_Image, System.Windows.Media.BitmapScalingMode.HighQuality);
                System.Windows.Media.RenderOptions.SetEdgeMode(m_Image, System.Windows.Media.EdgeMode.Aliased);
                // The bitmap is nSlices wide by nSamplesPerSlice high, and Stretch.Fill scales it
                // to the image's size.
                m_WaterFallWritableBitmap = new System.Windows.Media.Imaging.WriteableBitmap(m_nWaterFallSlices, m_nWaterFallSamplesPerSlice, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
                m_WaterFallInt32Rect = new System.Windows.Int32Rect(0, 0, m_WaterFallWritableBitmap.PixelWidth, m_WaterFallWritableBitmap.PixelHeight);
                m_nWaterFallBytesPerPixel = (m_WaterFallWritableBitmap.Format.BitsPerPixel + 7) / 8;
                m_nWaterFallStride = m_WaterFallWritableBitmap.BackBufferStride;
                int arrayLength = m_nWaterFallStride * m_WaterFallWritableBitmap.PixelHeight;
                m_WaterFallColorArray = new byte[arrayLength];

                m_Image.Source = m_WaterFallWritableBitmap;
                m_Image.Stretch = System.Windows.Media.Stretch.Fill;
                m_Image.HorizontalAlignment = HorizontalAlignment.Left;
                m_Image.VerticalAlignment = VerticalAlignment.Top;

                // Fills every pixel with opaque black, so columns not yet covered by a slice show
                // black.
                for (int boundedY = 0; boundedY < m_WaterFallWritableBitmap.PixelHeight; boundedY++)
                {
                    for (int x = 0; x < m_WaterFallWritableBitmap.PixelWidth; x++)
                    {
                        int index = (boundedY * m_nWaterFallStride) + (x * m_nWaterFallBytesPerPixel);
                        m_WaterFallColorArray[index + 0] = 0;  // B=blue
                        m_WaterFallColorArray[index + 1] = 0;  // G=Green
                        m_WaterFallColorArray[index + 2] = 0;   // R=Red
                        m_WaterFallColorArray[index + 3] = 255;  // Alpha
                    }
                }
                m_WaterFallWritableBitmap.WritePixels(m_WaterFallInt32Rect, m_WaterFallColorArray, m_nWaterFallStride, 0);
                m_bInitialized = true;
            }
        }

        /// <summary>
        /// Re-initialises with the current sizes, which empties the history; before the first
        /// Initialize it does nothing.
        /// </summary>
        public void Clear()
        {
            if (m_bInitialized == true)
                Initialize(m_nWaterFallSamplesPerSlice, m_nWaterFallSlices);
        }
        
        /// <summary>
        /// A null array fails on values.Length. The array reference itself is stored in the list,
        /// so later changes by the caller appear on the next redraw.
        /// </summary>
        public void AddSlice(double[] values)
        {
            if (m_bInitialized == false)
                throw new NotSupportedException("You must call Initialize() before invoking AddSlice()");
            // A slice of a different length re-initialises with that length and discards every
            // earlier slice. For example, after Initialize(512, 200), a 1024-value slice starts a
            // fresh 1024-row bitmap.
            if (values.Length != m_nWaterFallSamplesPerSlice || values.Length != m_WaterFallWritableBitmap.PixelHeight)
                Initialize(values.Length, m_nWaterFallSlices);

            lock (m_WaterfallLockObject)
            {
                m_WaterFallSliceData.Add(values);
                // Any exception from trimming, ranging or redrawing is caught and discarded, after
                // the slice has already been added.
                try
                {
                    // Trimming runs after the add and triggers once Count reaches nSlices, so at
                    // most nSlices - 1 slices are kept, for example 199 for 200.
                    if (m_WaterFallSliceData.Count >= m_nWaterFallSlices)
                        m_WaterFallSliceData.RemoveAt(0);

                    // Auto ranging sets the colour limits from the retained data but does not move
                    // the slider or update the limit labels.
                    if (m_bAutoMinMax == true)
                    {
                        CalculateAutoMinMaxPoints();
                    }
                    UpdateFromSliceDataList();
                }
                catch (Exception)
                {}
            }
        }

        public void PerformAutoMinMax()
        {
            if (m_bInitialized == false)
                throw new NotSupportedException("You must call Initialize() before invoking PerformAutoMinMax()");
            CalculateAutoMinMaxPoints();
            UpdateFromSliceDataList();
        }

        private void CalculateAutoMinMaxPoints()
        {
            if (m_bInitialized == false)
                throw new NotSupportedException("You must call Initialize() before invoking CalculateAutoMinMaxPoints()");

            // Starts at the extreme doubles so the first sample sets both. With no slices stored,
            // they stay at MaxValue and MinValue.
            double dMinSampleValue = double.MaxValue;
            double dMaxSampleValue = double.MinValue;

            lock (m_WaterfallLockObject)
            {
                for (int i = 0; i < m_WaterFallSliceData.Count; i++)
                {
                    double[] sliceValues = m_WaterFallSliceData[i];
                    // Reads PixelHeight samples per slice. Every retained slice has that length,
                    // because AddSlice re-initialises on a length mismatch.
                    for (int boundedY = 0; boundedY < m_WaterFallWritableBitmap.PixelHeight; boundedY++)
                    {
                        double dSampleValue = sliceValues[boundedY];
                        if (dSampleValue < dMinSampleValue)
                            dMinSampleValue = dSampleValue;
                        if (dSampleValue > dMaxSampleValue)
                            dMaxSampleValue = dSampleValue;
                    }
                }
            }
            // Writes the fields directly rather than through SetLowerValueFromSlider, so the
            // limits can end up closer than m_dMinDelta.
            m_dLowerValue = dMinSampleValue;
            m_dUpperValue = dMaxSampleValue;
        }

        /// <summary>
        /// Rewrites the colour buffer for every stored slice and copies the whole buffer to the
        /// bitmap. Columns beyond the stored count keep whatever they already held.
        /// </summary>
        private void UpdateFromSliceDataList()
        {
            if (m_bInitialized == false)
                throw new NotSupportedException("You must call Initialize() before invoking UpdateFromSliceDataList()");

            lock (m_WaterfallLockObject)
            {
                for (int i = 0; i < m_WaterFallSliceData.Count; i++)
                {
                    double[] sliceValues = m_WaterFallSliceData[i];
                    // Reads the slice from its last sample downward while y runs from the top row,
                    // so sample 0 lands on the bottom row. With 4 samples, row 0 shows sample 3
                    // and row 3 shows sample 0.
                    int boundedY = m_WaterFallWritableBitmap.PixelHeight - 1;
                    for (int y = 0; y < m_WaterFallWritableBitmap.PixelHeight; y++)
                    {
                        double dSampleValue = sliceValues[boundedY--];
                        Color cColor = GetNormalizedColourForSampleValue(dSampleValue);
                        // The column is the slice's list index, so after a trim every slice shifts
                        // one column left on the next redraw.
                        int index = (y * m_nWaterFallStride) + (i * m_nWaterFallBytesPerPixel);
                        m_WaterFallColorArray[index + 0] = cColor.B;  // B=blue
                        m_WaterFallColorArray[index + 1] = cColor.G;  // G=Green
                        m_WaterFallColorArray[index + 2] = cColor.R;   // R=Red
                        m_WaterFallColorArray[index + 3] = cColor.A;  // Alpha
                    }
                }
                m_WaterFallWritableBitmap.WritePixels(m_WaterFallInt32Rect, m_WaterFallColorArray, m_nWaterFallStride, 0);
            }
        }

        /// <summary>
        /// Maps a sample linearly from [LowerValue, UpperValue] onto table indices, clamping
        /// out-of-range samples to the first or last colour.
        /// </summary>
        private Color GetNormalizedColourForSampleValue(double value)
        {
            // Example with limits 0 and 150: a sample of 75 gives 65536 * 75 / 150 = 32768. A
            // sample of 150 gives 65536, clamped to 65535. A sample of -10 gives -4369, clamped to
            // 0.
            int level = (int)((HeatColorMapper.MapSize * (value - LowerValue)) / (UppderValue - LowerValue));
            if (level > HeatColorMapper.MapSize - 1)
            {
                level = HeatColorMapper.MapSize - 1;
            }
            else if (level < 0)
            {
                level = 0;
            }
            return HeatColorMapper.Lookup((UInt16)(level));
        }

        private void m_ClearButton_Click(object sender, RoutedEventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// Only sets the flag; the range is recomputed on the next AddSlice, not at once.
        /// </summary>
        private void m_AutoCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            m_bAutoMinMax = true;
        }

        /// <summary>
        /// Leaving auto mode reapplies the slider's limits through the setters, which redraw. Each
        /// setter does nothing if its value equals the current limit.
        /// </summary>
        private void m_AutoCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            m_bAutoMinMax = false;
            SetUpperValueFromSlider(m_SliderRange.UpperValue);
            SetLowerValueFromSlider(m_SliderRange.LowerValue);
        }
    }

    /// <summary>
    /// Holds a 65536-entry colour table built once, when the class is first used. Each entry is a
    /// linear blend between six set points, running from black through dark blue, lime, gold and
    /// orange-red to red.
    /// </summary>
    public class HeatColorMapper
    {
        /// <summary>
        /// Static initialisers run in declaration order, so this -1 is assigned before m_HCM's
        /// constructor sets 65536. If m_HCM were declared above these fields, their initialisers
        /// would overwrite what the constructor built.
        /// </summary>
        public static int MapSize = -1;
        private static List<SetPoint> m_SetPoints = null;
        private static Color[] m_DiscreteColorMap = null;

        private static HeatColorMapper m_HCM = new HeatColorMapper();

        private HeatColorMapper()
        {
            MapSize = 65536;
            m_SetPoints = new List<SetPoint>();
            m_DiscreteColorMap = new Color[MapSize];

            m_SetPoints.Add(new SetPoint(Colors.Black, 0.0));
            m_SetPoints.Add(new SetPoint(Colors.DarkBlue, 0.2));
            m_SetPoints.Add(new SetPoint(Colors.Lime, 0.4));
            m_SetPoints.Add(new SetPoint(Colors.Gold, 0.6));
            m_SetPoints.Add(new SetPoint(Colors.OrangeRed, 0.8));
            m_SetPoints.Add(new SetPoint(Colors.Red, 1.0));

            // Entry i is the colour at i / 65536, so inputs cover [0, 1) and the last entry sits
            // just below pure red.
            for (int i = 0; i < MapSize; i++)
            {
                m_DiscreteColorMap[i] = Lookup((double)i / MapSize);
            }

        }

        /// <summary>
        /// Finds the first pair of neighbouring set points that brackets the value. A location
        /// shared by two pairs, such as 0.2, goes to the lower pair and yields its end colour.
        /// Values outside 0..1 leave both points null, but the table only passes values in [0, 1).
        /// </summary>
        private static Color Lookup(double value)
        {
            Color cBorder = Colors.Black;
            SetPoint p1 = null;
            SetPoint p2 = null;

            for (int i = 0; i < m_SetPoints.Count - 1; i++)
            {
                if (value >= m_SetPoints[i].Location && value <= m_SetPoints[i + 1].Location)
                {
                    p1 = m_SetPoints[i];
                    p2 = m_SetPoints[i + 1];
                    break;
                }
            }
            return Interpolate(value, p1, p2);
        }

        private static Color Interpolate(double value, SetPoint p1, SetPoint p2)
        {
            // Magenta marks a value outside the pair or a reversed pair. Otherwise the value
            // becomes a 0..1 ratio within the pair; for example, 0.3 between 0.2 and 0.4 gives
            // 0.5.
            if (value < p1.Location || value > p2.Location || p1.Location > p2.Location)
                return Colors.Magenta;
            return Interpolate((value - p1.Location) / (p2.Location - p1.Location), p1.Color, p2.Color);
        }

        private static Color Interpolate(double ratio, Color c1, Color c2)
        {
            Color result = Colors.Black;
            result.A = Interpolate(ratio, c1.A, c2.A);
            result.R = Interpolate(ratio, c1.R, c2.R);
            result.G = Interpolate(ratio, c1.G, c2.G);
            result.B = Interpolate(ratio, c1.B, c2.B);
            return result;
        }

        private static byte Interpolate(double ratio, byte b1, byte b2)
        {
            double fresult = (b2 - b1) * ratio;
            // Math.Round rounds half to even, so going from 0 to 139 at ratio 0.5 gives 69.5,
            // which rounds to 70. The clamp keeps the result a valid byte.
            int result = (int)(b1 + Math.Round(fresult));
            if (result > 255)
            {
                result = 255;
            }
            else if (result < 0)
            {
                result = 0;
            }
            return (byte)result;
        }

        public static Color Lookup(UInt16 index)
        {
            return m_DiscreteColorMap[index];
        }

        private class SetPoint
        {
            public Color Color;
            public double Location;
            public SetPoint(Color c, double l)
            {
                Color = c;
                Location = l;
            }
        }
    }
}
