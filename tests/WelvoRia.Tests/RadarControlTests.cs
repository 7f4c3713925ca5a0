using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AxNAVCHARTAXLib;
using Ixmebex.UIControls;
using Xunit;

namespace WelvoRia.Tests
{
    public class RadarControlTests
    {
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>
        /// The radar window's use of the chart: the HPT and a beacon with a trail are added, the beacon
        /// moves, the depth goes in an info text and the chart is redrawn; the beacon reaches the chart
        /// at its new position and RemoveAllObjects clears it.
        /// </summary>
        [Fact]
        public void NavChart_PlacesBeaconWhereTheRadarSaysAndClearsIt()
        {
            using (NavChartControl nav = new NavChartControl { DisplayUnits = 2, RadarRange = 2D, InfoTextBottomLeftVisible = true })
            {
                AxNavChartAX chart = Field<AxNavChartAX>(nav, "m_NavChartAX");
                Assert.True(nav.AddObject(0, 0, 2, "HPT", 0.0, 0.0));
                Assert.True(nav.AddObject(7, 0, 1, "B7", 1.2, 3.1));
                Assert.True(nav.SetObjectPositionHistoryLength(7, 100));
                Assert.True(nav.SetObjectPosition(7, 12.5, -4.0));
                nav.InfoTextBottomLeftValue = (-30.0).ToString("f2") + "m";
                nav.Redraw();

                double x = 0, y = 0;
                Assert.True(chart.GetObjectPosition(7, ref x, ref y));
                Assert.Equal((12.5, -4.0), (x, y));
                Assert.Equal("-30.00m", chart.InfoTextBottomLeftValue);

                Assert.True(nav.RemoveAllObjects());
                Assert.False(chart.GetObjectPosition(7, ref x, ref y));
                Assert.False(nav.SetObjectPosition(7, 1.0, 1.0));
            }
        }

        /// <summary>
        /// Auto Scale (its "on" image from the Extras resources) makes each new position rescale the
        /// chart and carry the range to the slider; a second click stops it.
        /// </summary>
        [Fact]
        public void NavChart_AutoScaleFollowsPositionsUntilToggledOff()
        {
            using (Form form = new Form())
            using (NavChartControl nav = new NavChartControl())
            {
                form.Controls.Add(nav);
                form.Show();
                ToolStripItem autoScale = nav.Controls.OfType<ToolStrip>().Single().Items["AutoScale"];
                SliderPadControl pad = Field<SliderPadControl>(nav, "m_SliderPad");
                nav.AddObject(0, 0, 2, "HPT", 0.0, 0.0);
                nav.AddObject(1, 0, 1, "B1", 0.0, 0.0);

                autoScale.PerformClick();
                Assert.NotNull(autoScale.Image);
                nav.SetObjectPosition(1, 300.0, 400.0);
                Assert.Equal(600.0, nav.RadarRange, 6);
                Assert.Equal(600.0, pad.SliderRange, 6);

                autoScale.PerformClick();
                Assert.NotNull(autoScale.Image);
                nav.SetObjectPosition(1, 30.0, 40.0);
                Assert.Equal(600.0, nav.RadarRange, 6);
            }
        }

        /// <summary>
        /// Measure, then a drag on the chart from the HPT to a beacon: the line ends the pick mode and
        /// its help, and the Measure button becomes the remove button, whose click takes the line away.
        /// </summary>
        [Fact]
        public void NavChart_MeasureLineTurnsMeasureIntoRemove()
        {
            using (Form form = new Form())
            using (NavChartControl nav = new NavChartControl())
            {
                form.Controls.Add(nav);
                form.Show();
                ToolStripItem measure = nav.Controls.OfType<ToolStrip>().Single().Items["Measure"];
                AxNavChartAX chart = Field<AxNavChartAX>(nav, "m_NavChartAX");
                nav.AddObject(0, 0, 2, "HPT", 0.0, 0.0);
                nav.AddObject(1, 0, 1, "B1", nav.RadarRange / 2, 0.0);
                measure.PerformClick();

                // The HPT is drawn at the chart's centre, B1 half the range to its right.
                int x = chart.ClientSize.Width / 2, y = chart.ClientSize.Height / 2, d = Math.Min(x, y) / 2;
                MethodInfo down = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
                MethodInfo up = typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic);
                down.Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
                up.Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x + d, y, 0) });
                Assert.True(chart.MeasurementLineVisible);
                Assert.Equal(NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE, chart.InteractionMode);
                Assert.Equal("Remove Measurement Line", measure.ToolTipText);

                measure.PerformClick();
                Assert.False(chart.MeasurementLineVisible);
                Assert.Equal("Measure between Objects", measure.ToolTipText);
            }
        }

        /// <summary>
        /// The slider's range text: rounded up to two significant figures, metric switching to km at
        /// 1000, feet / nm / miles units shown in feet and switching to nm at one nautical mile.
        /// </summary>
        [Theory]
        [InlineData(2, 20.0, "20", "m")]
        [InlineData(2, 123.4, "130", "m")]
        [InlineData(2, 999.5, "1", "km")]
        [InlineData(0, 20.0, "66", "ft")]
        [InlineData(3, 1000.0, "3300", "ft")]
        [InlineData(3, 3704.0, "2", "nm")]
        public void SliderPad_RangeTextFollowsUnits(int units, double metres, string range, string unitText)
        {
            using (SliderPadControl pad = new SliderPadControl { SliderRangeUnits = units, SliderRange = metres })
            {
                Assert.Equal((double.Parse(range).ToString(), unitText),
                    (Field<string>(pad, "m_SliderRange"), Field<string>(pad, "m_sDisplayedUnitsString")));
            }
        }

        /// <summary>
        /// The designer's slider position is 20 m with floating noise; the text still reads 20 m.
        /// </summary>
        [Fact]
        public void SliderPad_PositionNoiseDoesNotRoundUpAStep()
        {
            using (SliderPadControl pad = new SliderPadControl { SliderPosition = 0.7831616673893365 })
            {
                Assert.Equal("20", Field<string>(pad, "m_SliderRange"));
            }
        }
    }
}
