namespace Ixmebex.Generic.DataTypes.Primitives {
    using System;
    using System.Diagnostics;

    /// <summary>
    /// The handler type that DecimatedDelegate multicasts.
    /// </summary>
    public delegate void BaseDelegate(object sender, EventArgs e);

    /// <summary>
    /// Marks a handler's target that must be fired synchronously, on the firing thread.
    /// </summary>
    public interface IForceSynchronizeInvoke {
    }

    /// <summary>
    /// One firing group of a DecimatedDelegate: the handlers that share an interval and a mode,
    /// and the stopwatch that times the group's last firing.
    /// </summary>
    [Serializable]
    public class EventInfo {
        public BaseDelegate Event_Fire;
        public Stopwatch StopWatch;
        public long MinFireIntervalMS;
        public bool FireAsync;

        // The group a clone was taken from, so that Unsubscribe on a clone reaches the group.
        private EventInfo m_Group;

        public EventInfo(BaseDelegate eh, long nMinFireIntervalMS, bool bFireAsync) {
            Event_Fire = eh;
            MinFireIntervalMS = nMinFireIntervalMS;
            FireAsync = bFireAsync;
            StopWatch = Stopwatch.StartNew();
        }

        public EventInfo CloneWithoutStopwatch() {
            return new EventInfo(Event_Fire, MinFireIntervalMS, FireAsync) { StopWatch = null, m_Group = m_Group ?? this };
        }

        public void Unsubscribe(BaseDelegate eh) {
            EventInfo group = m_Group ?? this;
            group.Event_Fire -= eh;
        }
    }

    /// <summary>
    /// One handler to fire, with the arguments it gets and the group it belongs to.
    /// </summary>
    public class FireInfo {
        public BaseDelegate Delegate;
        public object Sender;
        public EventArgs Eventargs;
        private readonly EventInfo m_EventInfo;

        public FireInfo(BaseDelegate dlg, object sender, EventArgs eventArgs, EventInfo info) {
            Delegate = dlg;
            Sender = sender;
            Eventargs = eventArgs;
            m_EventInfo = info;
        }

        public void GetEventInfo(ref EventInfo info) {
            info = m_EventInfo;
        }
    }
}
