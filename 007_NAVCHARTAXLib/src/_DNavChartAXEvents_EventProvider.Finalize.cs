namespace NAVCHARTAXLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    internal sealed partial class _DNavChartAXEvents_EventProvider
    {
        /// <summary>
        /// Called by Dispose: unadvises every sink helper still connected and releases the
        /// connection point. Failures are ignored, as the control may already be gone.
        /// </summary>
        void Finalize()
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint is object)
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    for (int helperIndex = 0; helperIndex < helperCount; helperIndex++)
                    {
                        _DNavChartAXEvents_SinkHelper helper = (_DNavChartAXEvents_SinkHelper)m_aEventSinkHelpers[helperIndex];
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
