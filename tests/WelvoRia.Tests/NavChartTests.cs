/*
 * Checks that the chart's event provider, built by reflection over an AxNavChartAX, calls each
 * handler once per time it was added, and that a remove or Dispose stops the calls.
 */
using System;
using AxNAVCHARTAXLib;
using NAVCHARTAXLib;
using Xunit;

namespace WelvoRia.Tests
{
    public class NavChartTests
    {
        /// <summary>
        /// 007's event provider advises one sink helper per added handler on the chart's connection
        /// point; a remove drops one matching helper, and Dispose unadvises the rest.
        /// </summary>
        [Fact]
        public void EventProvider_DeliversChartEventsUntilRemovedOrDisposed()
        {
            using (AxNavChartAX chart = new AxNavChartAX())
            {
                // The true argument makes GetType throw if the type cannot be found, so the test
                // fails at once instead of on a null.
                Type providerType = Type.GetType("NAVCHARTAXLib._DNavChartAXEvents_EventProvider, 007_NAVCHARTAXLib", true);
                _DNavChartAXEvents_Event provider = (_DNavChartAXEvents_Event)Activator.CreateInstance(providerType, chart);
                int a = 0, b = 0, clicks = 0;
                _DNavChartAXEvents_ChartRangeChangedEventHandler ha = () => a++, hb = () => b++;
                provider.add_ChartRangeChanged(ha);
                // ha is added twice, so one range change counts a twice; this is where the 2 in
                // the first assertion comes from.
                provider.add_ChartRangeChanged(ha);
                provider.add_ChartRangeChanged(hb);
                provider.add_LeftButtonDown((x, y) => clicks++);

                chart.RadarRange = 50;
                // clicks stays 0 because only the range changes and no mouse input is sent.
                Assert.Equal((2, 1, 0), (a, b, clicks));

                // The remove drops one of ha's two sinks, so the next change moves a from 2 to 3
                // and b from 1 to 2.
                provider.remove_ChartRangeChanged(ha);
                chart.RadarRange = 20;
                Assert.Equal((3, 2), (a, b));

                ((IDisposable)provider).Dispose();
                // After Dispose, neither counter may move on a further range change.
                chart.RadarRange = 10;
                Assert.Equal((3, 2), (a, b));
            }
        }
    }
}
