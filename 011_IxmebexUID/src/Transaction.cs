using System;
using System.Collections.Generic;
using System.Threading;

namespace Ixmebex.UID
{
    /// <summary>
    /// A Job's in a client require that all modifications to jobs follow a 
    /// strict queue (event driven) approach.  However all calls to Set() are made within
    /// different threads, therefore, you could have two different threads calling
    /// set() on the same element simultaneously. By using a transaction we preserve
    /// the event driven architecture, allowing any caller to mark an element for modification
    /// whilst the thread is locked within Set().
    /// </summary>
    [Serializable]
    public class Transaction
    {
        // Data
        private readonly string m_Name;
        private readonly List<EventArgs> m_TransactionEventList = new List<EventArgs>();
        private readonly TransactionUID m_TransactionUID;
        /// <summary>
        /// Compared against BaseUID.PerProcessUID to tell whether this transaction came from
        /// another process.
        /// </summary>
        private readonly PerProcessUID m_PerProcessUID;        // To tell whether the transaction identifier was created in this process..
        /// <summary>
        /// Wait handles cannot be serialized. After deserialization these are null until
        /// InitialiseEventsIfNecessary is called.
        /// </summary>
        [NonSerialized]
        private AutoResetEvent m_TransactionCompleteEvent;
        [NonSerialized]
        private AutoResetEvent m_CallerThreadBlocker;

        /// <summary>
        /// A shallow copy: the clone shares the event list and both wait handles with the original,
        /// so signalling one signals the other.
        /// </summary>
        public Transaction Clone()
        {
            return this.MemberwiseClone() as Transaction;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public bool ShouldTriggerJobSave
        {
            get { return m_ShouldTriggerJobSave; }
            set { m_ShouldTriggerJobSave = value; }
        }

        public TransactionUID TransactionUID
        {
            get { return m_TransactionUID; }
        }

        public PerProcessUID PerProcessUID
        {
            get { return m_PerProcessUID; }
        }

        public List<EventArgs> EventList
        {
            get { return m_TransactionEventList; }
        }

        /// <summary>
        /// True for a transaction that was deserialized from another process, because its stored
        /// per-process UID differs from this process's UID.
        /// </summary>
        public bool NotInitiatedInSameProcessAsThisProcess
        {
            get { return m_PerProcessUID.Value != BaseUID.PerProcessUID.Value; }
        }

        public AutoResetEvent TransactionCompleteEvent
        {
            get { return m_TransactionCompleteEvent; }
        }

        public AutoResetEvent CallerThreadBlocker
        {
            get { return m_CallerThreadBlocker; }
        }

        // Whether this transaction should trigger a save of the job.
        private bool m_ShouldTriggerJobSave = true;

        /// <summary>
        /// Both events start unsignalled, so the first WaitOne blocks until Set is called. An
        /// AutoResetEvent releases one waiter per Set.
        /// </summary>
        public Transaction(string name)
        {
            // Set all to use the same thread event
            m_TransactionCompleteEvent = new AutoResetEvent(false);
            m_CallerThreadBlocker = new AutoResetEvent(false);

            m_TransactionUID = new TransactionUID();
            m_PerProcessUID = BaseUID.PerProcessUID;
            m_Name = name;
        }

        // The event fields are not serialized, so after de-serialization they are null
        // and have to be created again before use
        public void InitialiseEventsIfNecessary()
        {
            if (m_TransactionCompleteEvent == null)
            {
                m_TransactionCompleteEvent = new AutoResetEvent(false);
            }

            if (m_CallerThreadBlocker == null)
            {
                m_CallerThreadBlocker = new AutoResetEvent(false);
            }
        }

        /// <summary>
        /// Identity is the pair of per-process UID and transaction UID. Name and events are
        /// ignored, so a deserialized copy equals its source.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == this)
            {
                return true;
            }
            if (obj == null)
            {
                return false;
            }

            Transaction rhs = obj as Transaction;

            if (rhs != null)
            {
                if (rhs.PerProcessUID == this.PerProcessUID && rhs.TransactionUID == this.TransactionUID)
                {
                    return true; // rhs is transaction and equals this transaction
                }
                else
                {
                    return false; // rhs is transaction but doesent equal this transaction
                }
            }
            else
            {
                return false; // rhs isnt a transaction
            }
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, so equal transactions hash alike.
            return PerProcessUID.GetHashCode() ^ TransactionUID.GetHashCode();
        }

        public static bool operator ==(Transaction lhs, Transaction rhs)
        {
            bool bEquals = false;

            // The object casts call reference equality; without them the overloaded operator would
            // call itself endlessly.
            if (((object)lhs) == null)
            {
                if (((object)rhs) == null)
                {
                    bEquals = true;
                }
                else
                {
                    bEquals = false;
                }
            }
            else
            {
                bEquals = lhs.Equals(rhs);
            }

            return bEquals;
        }

        public static bool operator !=(Transaction lhs, Transaction rhs)
        {
            bool bEquals = false;

            if (((object)lhs) == null)
            {
                if (((object)rhs) == null)
                {
                    bEquals = false;
                }
                else
                {
                    bEquals = true;
                }
            }
            else
            {
                bEquals = !lhs.Equals(rhs);
            }

            return bEquals;
        }
    }
}
