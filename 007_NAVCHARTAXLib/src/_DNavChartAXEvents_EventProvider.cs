/*
 * Wraps a COM connection point so that .NET code can subscribe delegates to the events of the
 * object it is built with. The constructor stores that object as an IConnectionPointContainer. The
 * first add_ call runs Init, which looks up one connection point by a fixed interface GUID and
 * creates the helper list. Each add_ call creates a new sink helper, registers it with Advise,
 * stores the returned cookie and one delegate in it, and records it in the list. Each remove_ call
 * unadvises the first helper holding an equal delegate, and releases the connection point once the
 * last helper is gone, so a later add_ repeats Init.
 */
namespace NAVCHARTAXLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Runtime.InteropServices.ComTypes;
    
    internal sealed partial class _DNavChartAXEvents_EventProvider : _DNavChartAXEvents_Event, IDisposable
    {
        #region IConnectionPoint and IConnectionPointContainer Member Variables
        /// <summary>
        /// Set only by the constructor and never cleared, so Init can query the same container
        /// again after a teardown has released the connection point.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per successful add_ call, in subscription order. It is null before
        /// the first add_ and again after the last helper is removed, and every remove_ method
        /// treats null as "nothing subscribed".
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Serves as the "initialized" flag: each add_ method calls Init while this is null. Init
        /// sets it together with m_aEventSinkHelpers, and a full teardown clears both together.
        /// </summary>
        System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint = default(System.Runtime.InteropServices.ComTypes.IConnectionPoint);
        
        /// <summary>
        /// Must run under the lock taken by the add_ methods, because it replaces both shared
        /// fields. If FindConnectionPoint throws, neither field is assigned, so the next add_ call
        /// tries Init again.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP;
            System.Runtime.InteropServices.ComTypes.IConnectionPointContainer pCPC;
            // Reads the container stored by the constructor. The container is not released here,
            // so the same one is reused on every re-initialization.
            pCPC = m_ConnectionPointContainer;
            // Identifies the outgoing interface whose connection point is requested. The Guid
            // constructor needs exactly 16 bytes here and throws ArgumentException for any other
            // length.
            System.Guid _uuid = new System.Guid(new byte[] {
                    209, 253, 
                    108, 156, 
                    67, 76, 
                    209, 
                    77, 157, 
                    3, 227, 
                    88, 88, 
                    243, 
                    64, 230});
            // The ComTypes declaration returns void, so a failing HRESULT from the container is
            // raised as an exception and leaves the provider uninitialized.
            pCPC.FindConnectionPoint(ref _uuid, out pCP);
            // Assigned only after the lookup succeeded. A failed lookup therefore cannot leave a
            // half-set connection point behind.
            m_ConnectionPoint = pCP;
            // A fresh list on every Init: helpers from before a teardown were already unadvised
            // and are not carried over.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        #endregion
        
        #region Event _DNavChartAXEvents_OpenObjectPropertiesEventHandler
        /// <summary>
        /// Subscribes one OpenObjectProperties handler. Each call gets its own helper and its own
        /// Advise cookie, even for a delegate already subscribed, so adding the same delegate twice
        /// needs two remove_ calls to undo.
        /// </summary>
        public void add_OpenObjectProperties(_DNavChartAXEvents_OpenObjectPropertiesEventHandler NewDelegate)
        {

            // Locks on this instance, so add_ and remove_ calls for every event of this provider
            // run one at a time and see both shared fields in a consistent state.
            Monitor.Enter(this);
            try
            {
                // Lazy start: nothing touches the connection point until the first subscription of
                // any event, or the first one after a full teardown.
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                // A new helper per subscription lets each one be unadvised on its own through its
                // cookie, without affecting other handlers.
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // IConnectionPoint.Advise registers the helper as a sink and returns a cookie. If
                // it throws, the helper is never listed, the lock is still released by the finally
                // block, and the connection point stays initialized.
                m_ConnectionPoint.Advise(helper, out cookie);
                // The cookie must be kept on the helper, because remove_ has only the helper to
                // pass to Unadvise.
                helper.m_dwCookie = cookie;
                // Only this one delegate field is filled. The remove_ methods for other events
                // skip the helper because their own field on it stays null.
                helper.m_OpenObjectPropertiesDelegate = NewDelegate;
                // Listed only after Advise succeeded, so every entry in the list has a valid
                // cookie.
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                // The lock is released even when Init or Advise throws.
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unsubscribes the first helper whose OpenObjectProperties delegate equals
        /// RemovedDelegate. Only one helper is removed per call, and an unknown delegate or a null
        /// list leaves everything unchanged.
        /// </summary>
        public void remove_OpenObjectProperties(_DNavChartAXEvents_OpenObjectPropertiesEventHandler RemovedDelegate)
        {

            // Takes the same lock as the add_ methods, so the list cannot change while it is
            // scanned.
            Monitor.Enter(this);
            try
            {
                // Null means nothing was ever subscribed, or the last helper was already removed,
                // so there is nothing to unadvise.
                if ((m_aEventSinkHelpers is object))
                {
                    // The count is taken before any removal. It decides whether this removal
                    // empties the list and so triggers teardown.
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Delegate.Equals compares target and method, so a new delegate built from
                        // the same instance method matches an earlier subscription. Helpers for
                        // other events have a null field here and are skipped.
                        if ((!(helper.m_OpenObjectPropertiesDelegate is null) && Convert.ToBoolean(helper.m_OpenObjectPropertiesDelegate.Equals(RemovedDelegate))))
                        {
                            // The list is changed first and then Unadvise is called with the
                            // cookie kept on the helper.
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Example: with 3 helpers and a match at index 1, RemoveAt(1) and
                            // Unadvise run, then the loop breaks, leaving 2 helpers and the
                            // connection point intact. With 1 helper and a match at index 0, the
                            // code falls through to the teardown.
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Reached only when the list held exactly one helper, which has just
                            // been unadvised. The connection point is released, and the container
                            // is kept for the next Init.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            // Clearing both fields restores the uninitialized state, so the next
                            // add_ call runs Init again. After this, the loop ends because index 1
                            // is not below a count of 1.
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                // Always releases the lock, including when Unadvise or ReleaseComObject throws.
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_OpenRadarPropertiesEventHandler
        /// <summary>
        /// Subscribes one OpenRadarProperties handler in the same way as every add_ method:
        /// initialize on demand, create a helper, Advise, then store the cookie and delegate and
        /// append the helper.
        /// </summary>
        public void add_OpenRadarProperties(_DNavChartAXEvents_OpenRadarPropertiesEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                // Shared with every event: the first subscription of any kind creates the
                // connection point, so this may run Init even when other events already had
                // subscriptions that were all removed.
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only the OpenRadarProperties field is set, so this helper is found only by
                // remove_OpenRadarProperties.
                helper.m_OpenRadarPropertiesDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes one OpenRadarProperties subscription whose delegate equals RemovedDelegate.
        /// Helpers subscribed for other events count toward helperCount, so teardown happens only
        /// when this helper was the only one left of any kind.
        /// </summary>
        public void remove_OpenRadarProperties(_DNavChartAXEvents_OpenRadarPropertiesEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Matching skips helpers whose OpenRadarProperties field is null, which is
                        // every helper created by another event's add_ method.
                        if ((!(helper.m_OpenRadarPropertiesDelegate is null) && Convert.ToBoolean(helper.m_OpenRadarPropertiesDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Example: one OpenRadarProperties helper plus one MouseMoved helper
                            // gives helperCount 2, so after the removal the loop breaks and the
                            // connection point stays for the MouseMoved subscriber.
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_OpenTextPropertiesEventHandler
        /// <summary>
        /// Subscribes one OpenTextProperties handler. Two subscriptions of the same delegate create
        /// two helpers with two cookies, and each one needs its own remove_ call.
        /// </summary>
        public void add_OpenTextProperties(_DNavChartAXEvents_OpenTextPropertiesEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // The connection point is non-null here, either from an earlier add_ or from the
                // Init just above. Advise failures surface as exceptions and leave the list
                // unchanged.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OpenTextPropertiesDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unsubscribes the first matching OpenTextProperties helper in list order, and unadvises
        /// it with its stored cookie.
        /// </summary>
        public void remove_OpenTextProperties(_DNavChartAXEvents_OpenTextPropertiesEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // With duplicates, the earliest-added equal delegate is the one removed,
                        // because the scan starts at index 0.
                        if ((!(helper.m_OpenTextPropertiesDelegate is null) && Convert.ToBoolean(helper.m_OpenTextPropertiesDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Breaking right after RemoveAt is needed: indices after the removed
                            // item shift down by one while helperCount keeps the old size.
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_ChartRangeChangedEventHandler
        /// <summary>
        /// Subscribes one ChartRangeChanged handler. The lock and the lazy Init give the same
        /// ordering rules as every other add_ method.
        /// </summary>
        public void add_ChartRangeChanged(_DNavChartAXEvents_ChartRangeChangedEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // Each Advise gives a separate cookie, so one event can have several independent
                // sinks on the same connection point.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_ChartRangeChangedDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes one ChartRangeChanged subscription. Passing a delegate that was never added does
        /// nothing, and no exception is raised for it.
        /// </summary>
        public void remove_ChartRangeChanged(_DNavChartAXEvents_ChartRangeChangedEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // A null field means this helper belongs to a different event and is
                        // passed over.
                        if ((!(helper.m_ChartRangeChangedDelegate is null) && Convert.ToBoolean(helper.m_ChartRangeChangedDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Teardown releases the connection point only when the removed helper
                            // was the last of all events.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_ObjectPositionChangedEventHandler
        /// <summary>
        /// Subscribes one ObjectPositionChanged handler. If Init throws because the connection
        /// point cannot be found, no helper is created and the exception reaches the caller.
        /// </summary>
        public void add_ObjectPositionChanged(_DNavChartAXEvents_ObjectPositionChangedEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // The helper is handed to the connection point before it is recorded. A failure
                // here means the list never holds an unregistered helper.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_ObjectPositionChangedDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unsubscribes the first ObjectPositionChanged helper with an equal delegate, then decides
        /// between keeping the connection point and a full teardown.
        /// </summary>
        public void remove_ObjectPositionChanged(_DNavChartAXEvents_ObjectPositionChangedEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Equality is checked with Delegate.Equals on the stored delegate, so a
                        // null RemovedDelegate never matches a stored non-null delegate.
                        if ((!(helper.m_ObjectPositionChangedDelegate is null) && Convert.ToBoolean(helper.m_ObjectPositionChangedDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // After this release, m_ConnectionPoint must not be used until Init
                            // assigns a new one, which is why the field is cleared on the next
                            // line.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_MouseWheelMovedEventHandler
        /// <summary>
        /// Subscribes one MouseWheelMoved handler. The list grows by one entry per call with no
        /// duplicate check.
        /// </summary>
        public void add_MouseWheelMoved(_DNavChartAXEvents_MouseWheelMovedEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // Advise is called while the lock is held, so a second thread subscribing at the
                // same time waits until this helper is listed.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_MouseWheelMovedDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unsubscribes one MouseWheelMoved handler. If the list is null the method returns without
        /// touching the connection point.
        /// </summary>
        public void remove_MouseWheelMoved(_DNavChartAXEvents_MouseWheelMovedEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Checks only the MouseWheelMoved field, so a delegate equal to one
                        // subscribed under another event is not removed here.
                        if ((!(helper.m_MouseWheelMovedDelegate is null) && Convert.ToBoolean(helper.m_MouseWheelMovedDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Reached only with a starting count of 1. Any larger count took the
                            // break above.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_LeftButtonDownEventHandler
        /// <summary>
        /// Subscribes one LeftButtonDown handler with its own helper and cookie, creating the
        /// connection point first if none is held.
        /// </summary>
        public void add_LeftButtonDown(_DNavChartAXEvents_LeftButtonDownEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // The out cookie comes from the connection point and is the only key Unadvise
                // accepts later.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_LeftButtonDownDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes the first LeftButtonDown helper whose delegate equals RemovedDelegate, unadvises
        /// it, and clears all state if it was the sole helper.
        /// </summary>
        public void remove_LeftButtonDown(_DNavChartAXEvents_LeftButtonDownEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Helpers are checked in subscription order, from the oldest to the
                        // newest.
                        if ((!(helper.m_LeftButtonDownDelegate is null) && Convert.ToBoolean(helper.m_LeftButtonDownDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Example: after adding A and then removing A with no other
                            // subscriptions, the count was 1, so the connection point is released
                            // and both fields end up null.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_LeftButtonUpEventHandler
        /// <summary>
        /// Subscribes one LeftButtonUp handler following the shared add_ sequence under the
        /// instance lock.
        /// </summary>
        public void add_LeftButtonUp(_DNavChartAXEvents_LeftButtonUpEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // Advise on the current connection point. Any helper added later goes to this same
                // connection point until a teardown.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_LeftButtonUpDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unsubscribes one LeftButtonUp handler. Further equal subscriptions, if any, stay
        /// registered.
        /// </summary>
        public void remove_LeftButtonUp(_DNavChartAXEvents_LeftButtonUpEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Only a helper created by add_LeftButtonUp has a non-null LeftButtonUp
                        // field.
                        if ((!(helper.m_LeftButtonUpDelegate is null) && Convert.ToBoolean(helper.m_LeftButtonUpDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Releasing the connection point here ends this provider's hold on it.
                            // The container reference is kept for later use.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_RightClickOnRadarEventHandler
        /// <summary>
        /// Subscribes one RightClickOnRadar handler. The new helper always goes to the end of the
        /// shared list.
        /// </summary>
        public void add_RightClickOnRadar(_DNavChartAXEvents_RightClickOnRadarEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // If Advise throws, the connection point set up by Init in this same call stays
                // assigned, and later add_ calls skip Init.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RightClickOnRadarDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes one RightClickOnRadar subscription, matched by Delegate.Equals, and unadvises it
        /// with the cookie saved when it was added.
        /// </summary>
        public void remove_RightClickOnRadar(_DNavChartAXEvents_RightClickOnRadarEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Example: helpers [X for MouseMoved, Y for RightClickOnRadar]; index 0 is
                        // skipped because its field here is null, and index 1 matches.
                        if ((!(helper.m_RightClickOnRadarDelegate is null) && Convert.ToBoolean(helper.m_RightClickOnRadarDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Example continued: there the count was 2, so the break ran and this
                            // release did not happen.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_RightClickOnInfoTextEventHandler
        /// <summary>
        /// Subscribes one RightClickOnInfoText handler on the shared connection point, creating it
        /// first when needed.
        /// </summary>
        public void add_RightClickOnInfoText(_DNavChartAXEvents_RightClickOnInfoTextEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // One Advise per add_ call: the number of sinks registered on the connection point
                // equals the list length.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RightClickOnInfoTextDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unsubscribes one RightClickOnInfoText handler. A null list or no match leaves the
        /// provider as it was.
        /// </summary>
        public void remove_RightClickOnInfoText(_DNavChartAXEvents_RightClickOnInfoTextEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // A null stored delegate is skipped before Equals is called on it.
                        if ((!(helper.m_RightClickOnInfoTextDelegate is null) && Convert.ToBoolean(helper.m_RightClickOnInfoTextDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Teardown path: the released connection point is not reused, and Init
                            // creates a new one on the next add_.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_RightClickOnCentreObjectEventHandler
        /// <summary>
        /// Subscribes one RightClickOnCentreObject handler. The lock is held from the Init check
        /// through the list append.
        /// </summary>
        public void add_RightClickOnCentreObject(_DNavChartAXEvents_RightClickOnCentreObjectEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // The connection point returns a fresh cookie for this helper, which is saved on
                // the next line.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RightClickOnCentreObjectDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes the first RightClickOnCentreObject subscription equal to RemovedDelegate, and
        /// unadvises it under the lock.
        /// </summary>
        public void remove_RightClickOnCentreObject(_DNavChartAXEvents_RightClickOnCentreObjectEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Matching is per event field: the same helper never serves two events,
                        // because each add_ sets only one field.
                        if ((!(helper.m_RightClickOnCentreObjectDelegate is null) && Convert.ToBoolean(helper.m_RightClickOnCentreObjectDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Runs only when this removal emptied the list, keeping the rule that
                            // a non-null connection point always has a non-null list.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_RightClickOnNonCentreObjectEventHandler
        /// <summary>
        /// Subscribes one RightClickOnNonCentreObject handler through the common initialize, Advise
        /// and record sequence.
        /// </summary>
        public void add_RightClickOnNonCentreObject(_DNavChartAXEvents_RightClickOnNonCentreObjectEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // Registration happens before the delegate is stored on the helper. Both steps
                // finish before the lock is released.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RightClickOnNonCentreObjectDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unsubscribes one RightClickOnNonCentreObject handler, and keeps the connection point
        /// while other helpers remain.
        /// </summary>
        public void remove_RightClickOnNonCentreObject(_DNavChartAXEvents_RightClickOnNonCentreObjectEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // The null check guards helpers created for other events, whose field for
                        // this event stays unset.
                        if ((!(helper.m_RightClickOnNonCentreObjectDelegate is null) && Convert.ToBoolean(helper.m_RightClickOnNonCentreObjectDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // After this release the provider holds no connection point until the
                            // next subscription of any event.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_MouseMovedEventHandler
        /// <summary>
        /// Subscribes one MouseMoved handler, creating a helper whose only delegate is NewDelegate.
        /// </summary>
        public void add_MouseMoved(_DNavChartAXEvents_MouseMovedEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // Advise stores the cookie through an out parameter. The helper gets it on the
                // following line, before the lock is released.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_MouseMovedDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes the first MouseMoved subscription with an equal delegate. Repeated calls remove
        /// the duplicates one by one, from the oldest.
        /// </summary>
        public void remove_MouseMoved(_DNavChartAXEvents_MouseMovedEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Equal delegates on different helpers are told apart only by list
                        // position. The earliest one wins.
                        if ((!(helper.m_MouseMovedDelegate is null) && Convert.ToBoolean(helper.m_MouseMovedDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Only the single-helper case gets here. The released connection point
                            // is then cleared along with the list.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_ChartRecentredEventHandler
        /// <summary>
        /// Subscribes one ChartRecentred handler. On a provider that was torn down, this call runs
        /// Init again on the same container.
        /// </summary>
        public void add_ChartRecentred(_DNavChartAXEvents_ChartRecentredEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // Each helper owns one cookie, matching the one Advise registration done for it.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_ChartRecentredDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unsubscribes one ChartRecentred handler, using the cookie saved on the matching helper.
        /// </summary>
        public void remove_ChartRecentred(_DNavChartAXEvents_ChartRecentredEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Only the ChartRecentred field is compared, so helpers for other events
                        // are never removed by this method.
                        if ((!(helper.m_ChartRecentredDelegate is null) && Convert.ToBoolean(helper.m_ChartRecentredDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Example: with two ChartRecentred subscriptions, the first removal
                            // breaks early, and only the second one, now alone in the list,
                            // reaches this release.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_AddWayPointEventHandler
        /// <summary>
        /// Subscribes one AddWayPoint handler and records it so that remove_AddWayPoint can find it
        /// by delegate equality.
        /// </summary>
        public void add_AddWayPoint(_DNavChartAXEvents_AddWayPointEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // The connection point may raise an exception here. In that case the helper is
                // dropped and the list keeps its previous contents.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_AddWayPointDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes one AddWayPoint subscription. Other event subscriptions and further equal
        /// AddWayPoint subscriptions are left registered.
        /// </summary>
        public void remove_AddWayPoint(_DNavChartAXEvents_AddWayPointEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // The stored delegate is compared with RemovedDelegate through Equals,
                        // which matches by target and method.
                        if ((!(helper.m_AddWayPointDelegate is null) && Convert.ToBoolean(helper.m_AddWayPointDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Clears the COM reference only after the last helper has been
                            // unadvised on the line above.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_FailedCreatingDirectDrawObjectEventHandler
        /// <summary>
        /// Subscribes one FailedCreatingDirectDrawObject handler in the same way as the other add_
        /// methods.
        /// </summary>
        public void add_FailedCreatingDirectDrawObject(_DNavChartAXEvents_FailedCreatingDirectDrawObjectEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // Advise registers this helper with the connection point, and the cookie it
                // returns is kept for removal.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_FailedCreatingDirectDrawObjectDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unsubscribes the first FailedCreatingDirectDrawObject helper whose delegate equals
        /// RemovedDelegate.
        /// </summary>
        public void remove_FailedCreatingDirectDrawObject(_DNavChartAXEvents_FailedCreatingDirectDrawObjectEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Helpers from other events fail the null check and are left in place.
                        if ((!(helper.m_FailedCreatingDirectDrawObjectDelegate is null) && Convert.ToBoolean(helper.m_FailedCreatingDirectDrawObjectDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Teardown step: after the release, the connection point and the list
                            // are cleared so the next add_ starts clean.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_FailedSettingCooperativeLevelEventHandler
        /// <summary>
        /// Subscribes one FailedSettingCooperativeLevel handler, using lazy Init and a new helper
        /// per call.
        /// </summary>
        public void add_FailedSettingCooperativeLevel(_DNavChartAXEvents_FailedSettingCooperativeLevelEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // Each registration is independent: unadvising another helper later does not
                // affect this cookie.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_FailedSettingCooperativeLevelDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes one FailedSettingCooperativeLevel subscription, and tears down only if the list
        /// held just that helper.
        /// </summary>
        public void remove_FailedSettingCooperativeLevel(_DNavChartAXEvents_FailedSettingCooperativeLevelEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // The earliest equal delegate is matched first, so removal order follows
                        // subscription order.
                        if ((!(helper.m_FailedSettingCooperativeLevelDelegate is null) && Convert.ToBoolean(helper.m_FailedSettingCooperativeLevelDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Reached only when helperCount was 1. Otherwise the break above kept
                            // the connection point.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_FailedCreatingClipperEventHandler
        /// <summary>
        /// Subscribes one FailedCreatingClipper handler on the shared connection point.
        /// </summary>
        public void add_FailedCreatingClipper(_DNavChartAXEvents_FailedCreatingClipperEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // Advise runs while the lock is held, so list order matches registration order
                // across threads.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_FailedCreatingClipperDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unsubscribes one FailedCreatingClipper handler, matched on that event's delegate field
        /// only.
        /// </summary>
        public void remove_FailedCreatingClipper(_DNavChartAXEvents_FailedCreatingClipperEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // A helper whose FailedCreatingClipper field is null was added for another
                        // event and is skipped.
                        if ((!(helper.m_FailedCreatingClipperDelegate is null) && Convert.ToBoolean(helper.m_FailedCreatingClipperDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Both fields end up null after this block, so later remove_ calls
                            // return early until another add_ runs.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_FailedSettingHWndEventHandler
        /// <summary>
        /// Subscribes one FailedSettingHWnd handler. Its helper carries the cookie needed to
        /// unadvise it later.
        /// </summary>
        public void add_FailedSettingHWnd(_DNavChartAXEvents_FailedSettingHWndEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // Cookie values come from the connection point. This code only stores them and
                // passes them back to Unadvise.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_FailedSettingHWndDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes the first FailedSettingHWnd subscription equal to RemovedDelegate.
        /// </summary>
        public void remove_FailedSettingHWnd(_DNavChartAXEvents_FailedSettingHWndEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Comparison uses the delegate stored at add time, so only an equal
                        // delegate value removes it.
                        if ((!(helper.m_FailedSettingHWndDelegate is null) && Convert.ToBoolean(helper.m_FailedSettingHWndDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // The release happens after RemoveAt and Unadvise, so the connection
                            // point is still valid for the Unadvise call.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_FailedCreatingPrimarySurfaceEventHandler
        /// <summary>
        /// Subscribes one FailedCreatingPrimarySurface handler by creating, advising and recording
        /// a helper.
        /// </summary>
        public void add_FailedCreatingPrimarySurface(_DNavChartAXEvents_FailedCreatingPrimarySurfaceEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // If this Advise fails after a fresh Init, the connection point is kept while the
                // list stays empty, and remove_ then finds no match.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_FailedCreatingPrimarySurfaceDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unsubscribes one FailedCreatingPrimarySurface handler and releases the connection point
        /// if no helpers remain.
        /// </summary>
        public void remove_FailedCreatingPrimarySurface(_DNavChartAXEvents_FailedCreatingPrimarySurfaceEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Only this event's field is read, so a single call cannot remove
                        // subscriptions of two events.
                        if ((!(helper.m_FailedCreatingPrimarySurfaceDelegate is null) && Convert.ToBoolean(helper.m_FailedCreatingPrimarySurfaceDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Single-helper case only. With more helpers present, the break above
                            // kept the connection point.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_FailedToSetClipperEventHandler
        /// <summary>
        /// Subscribes one FailedToSetClipper handler, appending its helper to the shared list after
        /// a successful Advise.
        /// </summary>
        public void add_FailedToSetClipper(_DNavChartAXEvents_FailedToSetClipperEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // Advise failure leaves the lock released by the finally block, and no helper is
                // stored.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_FailedToSetClipperDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes one FailedToSetClipper subscription by delegate equality, then unadvises it with
        /// its cookie.
        /// </summary>
        public void remove_FailedToSetClipper(_DNavChartAXEvents_FailedToSetClipperEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // A null field on a helper means it belongs to another event, and Equals
                        // is not evaluated for it.
                        if ((!(helper.m_FailedToSetClipperDelegate is null) && Convert.ToBoolean(helper.m_FailedToSetClipperDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // After the release, m_ConnectionPoint is cleared before the lock is
                            // dropped, so no other call sees the released reference.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_FailedCreatingSecondarySurfaceEventHandler
        /// <summary>
        /// Subscribes one FailedCreatingSecondarySurface handler with its own helper and cookie.
        /// </summary>
        public void add_FailedCreatingSecondarySurface(_DNavChartAXEvents_FailedCreatingSecondarySurfaceEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // The cookie is unique to this registration and is saved on the helper right
                // after.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_FailedCreatingSecondarySurfaceDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unsubscribes the first FailedCreatingSecondarySurface helper whose delegate equals
        /// RemovedDelegate.
        /// </summary>
        public void remove_FailedCreatingSecondarySurface(_DNavChartAXEvents_FailedCreatingSecondarySurfaceEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // Only helpers created by add_FailedCreatingSecondarySurface can match
                        // here.
                        if ((!(helper.m_FailedCreatingSecondarySurfaceDelegate is null) && Convert.ToBoolean(helper.m_FailedCreatingSecondarySurfaceDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Teardown when the list held just this helper. The container stays,
                            // ready for Init.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region Event _DNavChartAXEvents_LineAddedEventHandler
        /// <summary>
        /// Subscribes one LineAdded handler. Like every add_ method, it may run Init first and then
        /// appends exactly one helper.
        /// </summary>
        public void add_LineAdded(_DNavChartAXEvents_LineAddedEventHandler NewDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint is null))
                {
                    Init();
                }
                _DNavChartAXEvents_SinkHelper helper = new _DNavChartAXEvents_SinkHelper();
                int cookie;
                // Registers the helper as a sink on the current connection point and receives its
                // cookie.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_LineAddedDelegate = NewDelegate;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes one LineAdded subscription. Calling it with no LineAdded subscribers leaves all
        /// state unchanged.
        /// </summary>
        public void remove_LineAdded(_DNavChartAXEvents_LineAddedEventHandler RemovedDelegate)
        {

            Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers is object))
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    
                    for (int helperIndex = 0; (helperIndex < helperCount); helperIndex = (helperIndex + 1))
                    {
                        _DNavChartAXEvents_SinkHelper helper = ((_DNavChartAXEvents_SinkHelper)(m_aEventSinkHelpers[helperIndex]));
                        // The first helper in list order with an equal LineAdded delegate is the
                        // one removed.
                        if ((!(helper.m_LineAddedDelegate is null) && Convert.ToBoolean(helper.m_LineAddedDelegate.Equals(RemovedDelegate))))
                        {
                            m_aEventSinkHelpers.RemoveAt(helperIndex);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((helperCount > 1))
                            {
                                break;
                            }
                            // Last-helper case: the connection point is released and, with the
                            // list, reset to null for a later Init.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        /// <summary>
        /// Stores the event source as a connection point container without contacting the
        /// connection point. The explicit cast throws InvalidCastException if the object does not
        /// implement IConnectionPointContainer.
        /// </summary>
        public _DNavChartAXEvents_EventProvider(object ConnectionPointContainer)
        {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(ConnectionPointContainer));
        }
        
        /// <summary>
        /// Calls this instance's Finalize and then GC.SuppressFinalize, so the garbage collector
        /// does not run the finalizer again for an object already disposed.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
