/*
 * Limits how often subscribed handlers run: handlers are grouped into EventInfo entries keyed by a
 * minimum firing interval and an async flag, and Fire calls an entry's handlers only when that
 * entry's stopwatch shows the interval has passed. SubscribeTo and UnSubscribeTo build the same
 * key, so removing a handler by interval must match how it was added. Fire copies the due entries
 * while holding the lock on m_FiringTable and calls handlers after releasing it, either inline or
 * on the thread pool. A handler that throws is logged and passed to Unsubscribe.
 */
namespace Ixmebex.Generic.DataTypes.Primitives {
    using System;
    using System.Threading;
    using System.Resources;
    using System.Runtime.Serialization;
    using System.Runtime.CompilerServices;
    using System.Collections.Generic;

    using Ixmebex.Helpers;
    using System.Runtime.Remoting;
    using Ixmebex.Generic.DataTypes.Primitives;

    [Serializable]
    public class DecimatedDelegate {
        /// <summary>
        /// The name is used only in log messages written by the Fire methods.
        /// </summary>
        public string DelegateName {
            get {
                return m_DelegateName;
            }
            set {
                m_DelegateName = value;
            }
        }
        private string m_DelegateName = "<Unknown>";

        /// <summary>
        /// Maps each key from GenerateKey to one EventInfo holding all handlers that share that
        /// interval and firing mode; every access locks on this dictionary itself.
        /// </summary>
        readonly Dictionary<long, EventInfo> m_FiringTable = new Dictionary<long, EventInfo>();

        // Create a DecimatedDelegate for better crash-tracing purposes
        public DecimatedDelegate(string name) {
            m_DelegateName = name;
        }

        // Zero-out m_FiringTable
        public void RemoveAllSubscribers() {
            lock (m_FiringTable) {
                m_FiringTable.Clear();
            }
        }

        // Would ideally been handled by a constructor, but unfortunately, there can be mulitple FiringIntervals
        // for a given DecimatedDelegate
        // Do AFTER FiringIntervalMS is known, as we assign unique keys for separate FireIntervalMSs by incrementing
        // the keys Value
        private long GenerateKey(bool bFireAsync, long nMinFireIntervalMS) {
            // Intervals reach here already made even, so the low bit is free for the async flag:
            // interval 100 gives key 100 for synchronous and 101 for asynchronous entries.
            long key = nMinFireIntervalMS;

            if (bFireAsync)
                key++;

            return key;
        }

        // Would ideally been handled by a constructor, but unfortunately, there can be mulitple FiringIntervals
        // for a given DecimatedDelegate
        // Do AFTER FiringIntervalMS is known, as we assign unique keys for separate FireIntervalMSs by incrementing
        // the keys Value
        private long GenerateKey(BaseDelegate eh, long nMinFireIntervalMS, bool bClientWantsToForceFireAsync, out bool bShouldFireAsynchronously) {
            bShouldFireAsynchronously = false;

            if (bClientWantsToForceFireAsync)
                bShouldFireAsynchronously = true;
            else {
                // Unless the client forces async, a handler whose target implements
                // IForceSynchronizeInvoke is kept synchronous and every other handler is marked
                // asynchronous.
                bool bTargetWantsToBeFiredSynchronously = eh.Target is IForceSynchronizeInvoke;
                if (bTargetWantsToBeFiredSynchronously)
                    bShouldFireAsynchronously = false;
                else
                    bShouldFireAsynchronously = true;
            }

            return GenerateKey(bShouldFireAsynchronously, nMinFireIntervalMS);
        }

        public void SubscribeTo(BaseDelegate eh, long nMinFireIntervalMS, bool bClientWantsToForceFireAsync) {
            // A null handler is ignored without error.
            if (eh == null) {
                return;
            }

            lock (m_FiringTable) {
                // Ensure can do non-zero decimated firing, by ensuring we have one more bit for asynchronous/synchronous firing flag
                if ((nMinFireIntervalMS & 0x01L) != 0)
                    nMinFireIntervalMS--;

                bool bShouldFireAsynchronously = false;
                long key = GenerateKey(eh, nMinFireIntervalMS, bClientWantsToForceFireAsync, out bShouldFireAsynchronously);

                // A handler with the same interval and mode joins the existing entry's delegate
                // and shares its stopwatch, so they become due together.
                if (m_FiringTable.ContainsKey(key)) {
                    var oEventInfo = m_FiringTable[key];
                    oEventInfo.Event_Fire += eh;
                } else {
                    // The entry stores the evened interval, so a request for 101 ms is checked
                    // against 100 ms in Fire.
                    m_FiringTable.Add(key, new EventInfo(eh, nMinFireIntervalMS, bShouldFireAsynchronously));                // New event info for every different eh subscribed
                }
            }
        }

        /// <summary>
        /// Lets GenerateKey pick the mode from the handler's target.
        /// </summary>
        public void SubscribeTo(BaseDelegate eh, long nMinFireIntervalMS) {
            SubscribeTo(eh, nMinFireIntervalMS, false);
        }

        /// <summary>
        /// Removes the handler from every entry whatever its interval; entries are not taken out of
        /// the table here.
        /// </summary>
        public void UnSubscribeTo(BaseDelegate eh) {
            lock (m_FiringTable) {
                var keys = m_FiringTable.Keys;

                foreach (var key in keys) {
                    var oEventInfo = m_FiringTable[key];
                    oEventInfo.Event_Fire -= eh;
                }
            }
        }

        public void UnSubscribeTo(BaseDelegate eh, long nMinFireIntervalMS) {
            lock (m_FiringTable) {
                if ((nMinFireIntervalMS & 0x01L) != 0)
                    nMinFireIntervalMS--;

                bool bShouldFireAsynchronously = false;
                // Forcing is passed as false, so a handler subscribed with forced async whose
                // target implements IForceSynchronizeInvoke maps to a different key and is not
                // found here; the single-argument overload still removes it.
                long key = GenerateKey(eh, nMinFireIntervalMS, false, out bShouldFireAsynchronously);
                if (m_FiringTable.ContainsKey(key)) {
                    var oEventInfo = m_FiringTable[key];
                    oEventInfo.Event_Fire -= eh;
                }
            }
        }

        // Debug Only
        public static Helpers.TopMostNotificationForm m_NotifyForm = null;
        public static Thread m_NotifyThread = null;

        /// <summary>
        /// Shows a topmost notification form with the text passed in o and blocks in ShowDialog
        /// until it closes; the closing handler clears both static fields.
        /// </summary>
        public void UIFormNotifyThread(object o) {
            string sText = (string)o;

            m_NotifyForm = new Helpers.TopMostNotificationForm(sText);
            m_NotifyForm.TopMost = true;
            m_NotifyForm.TopLevel = true;
            m_NotifyForm.FormClosing += new System.Windows.Forms.FormClosingEventHandler(m_NotifyForm_FormClosing);
            m_NotifyForm.ShowDialog();
        }

        static void m_NotifyForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
            m_NotifyThread = null;
            m_NotifyForm = null;
        }

        #region Firing
        public void Fire(object sender, EventArgs eventArgs) {
            Fire(sender, eventArgs, false);
        }

        public void FireAsync(object sender, EventArgs eventArgs) {
            Fire(sender, eventArgs, true);
        }

        private void Fire(object sender, EventArgs eventArgs, bool bFirerWantsToFireAsynchronously) {
            // Holds copies of the due entries so handlers run after the lock is released, and a
            // handler that subscribes or fires again does not do so inside it.
            var table = new Dictionary<long, EventInfo>();

            // Scan thru whole firing dictionary, and find out which ones are due to be fired
            lock (m_FiringTable) {
                var keys = m_FiringTable.Keys;

                foreach (var key in keys) {
                    var oEventInfo = m_FiringTable[key];

                    // An entry is due once more than MinFireIntervalMS has passed since its last
                    // firing: with 100, calls up to 100 ms after a firing are dropped, while 0
                    // fires on every call.
                    if (oEventInfo.StopWatch.ElapsedMilliseconds > oEventInfo.MinFireIntervalMS || oEventInfo.MinFireIntervalMS == 0) {
                        oEventInfo.StopWatch.Reset();
                        oEventInfo.StopWatch.Start();
                        // The stopwatch restarts before any handler runs, so the interval is
                        // measured from the start of dispatch.
                        table.Add(key, oEventInfo.CloneWithoutStopwatch());
                    }
                }
            }

            foreach (var key in table.Keys) {
                var oEventInfo = table[key];

                try {

                    BaseDelegate oDlg = oEventInfo.Event_Fire;
                    if (oDlg != null) {
                        // Each handler is called on its own so a failing one can be unsubscribed
                        // without stopping the rest.
                        var handlers = oDlg.GetInvocationList();
                        const int MaxHandlers = 30;
                        // Check for too many subscriptions to a particular Delegate
                        if (handlers.Length > MaxHandlers) {
                            // This only logs; every handler is still fired.
                            string str = "DecimatedDelegate.Fire \"" + this.DelegateName + "\"" + " has more than 20 subscriptions" + "\n\n" + "Sender = " + sender.ToString() + "\n" + "EventArgs = " + eventArgs.GetType().ToString();
                            WindowsEvent.Log(str, 1);
                        }

                        foreach (var handler in handlers) {
                            BaseDelegate b = (BaseDelegate)handler;
                            FireInfo info = new FireInfo(b, sender, eventArgs, oEventInfo);

                            // The thread pool is used only when the caller chose FireAsync and the
                            // entry was subscribed as asynchronous; otherwise each handler
                            // finishes on the calling thread before the next starts.
                            if (bFirerWantsToFireAsynchronously && oEventInfo.FireAsync)
                                ThreadPool.QueueUserWorkItem(Fire, info);
                            else
                                Fire(info);
                        }
                    }
                } catch (Exception e) {
                    // An exception here skips the remaining handlers of this entry, but later
                    // entries still fire.
                    WindowsEvent.Log(e);
                }
            }
        }

        /// <summary>
        /// Runs one handler, both as the thread-pool callback and on the synchronous path; an
        /// argument that is not a FireInfo is ignored.
        /// </summary>
        private void Fire(object args) {
            FireInfo info = args as FireInfo;

            if (info == null) {
                return;
            }

            BaseDelegate b = info.Delegate;
            EventInfo oInfo = null;
            info.GetEventInfo(ref oInfo);

            string sCallerId = "";

            // Fire it !
            try {
                // The handler receives null as sender; the sender given to Fire appears only in
                // the log text for too many subscriptions.
                b(null, info.Eventargs);
            } catch (SerializationException e) {
                // Every failure passes the handler to Unsubscribe on the EventInfo from
                // GetEventInfo; serialization and remoting failures get their own log texts.
                oInfo.Unsubscribe(b);
                string str = "DecimatedDelegate.Fire \"" + DelegateName + "\"" + " EVENTARGS CONTAINS DATA THAT IS NOT MARKED AS SERIALIZABLE" + "\n\n" + e.ToString() + "\n\nOurStack:" + sCallerId;
                WindowsEvent.Log(str, 2);
            } catch (RemotingException e) {
                oInfo.Unsubscribe(b);
                string str = "DecimatedDelegate.Fire \"" + DelegateName + "\" Could be either:\n \"Cannot call non-public or static methods remotely\"" + "\n         ... or : InitializeLifetimeService not returning null on target of invocation" + "\n\n" + e.ToString() + "\n\nOurStack:" + sCallerId;
                WindowsEvent.Log(str, 3);
            } catch (Exception e) {
                oInfo.Unsubscribe(b);
                WindowsEvent.Log(e);
            }
        }
        #endregion


        // How many individual subs to this particular DecimatedDelgate
        public static long DebugFiringIntervalMS = 500;
        /// <summary>
        /// Sums the invocation-list lengths of every entry, so a handler subscribed under two
        /// intervals is counted twice.
        /// </summary>
        public int SubscriberCount {
            get {
                int nCount = 0;

                lock (m_FiringTable) {
                    if (m_FiringTable.Count > 0) {
                        var keys = m_FiringTable.Keys;

                        foreach (var key in keys) {
                            var oEventInfo = m_FiringTable[key];

                            if (oEventInfo != null) {
                                if (oEventInfo.Event_Fire != null) {
                                    var handlers = oEventInfo.Event_Fire.GetInvocationList();
                                    nCount += handlers.Length;
                                }
                            }
                        }
                    }
                }
                return nCount;
            }
        }
    }
}
