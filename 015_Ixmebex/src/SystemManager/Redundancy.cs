using System;

namespace Ixmebex.SystemManager
{
    /// <summary>
    /// Stores the redundancy state for the system
    /// PRE:  None
    /// POST: None
    /// </summary>
    public class Redundancy
    {
        /// <summary>
        /// Private so the class is used only through its static members.
        /// </summary>
        private Redundancy()
        {
        }

        /// <summary>
        /// The redundancy state of this system
        /// </summary>
        public static DualRedundantState State
        {
            get
            {
                return m_RedundancyState;
            }

            set
            {
                // Assigning the current state again raises no event and leaves OldState untouched.
                if (m_RedundancyState != value)
                {
                    // OldState must be saved before overwriting, so handlers can compare old and
                    // new.
                    m_OldRedundancyState = m_RedundancyState;
                    m_RedundancyState = value;
                    if (ChangedEvent != null)
                    {
                        // Sender is null because the state is static; handlers run before the
                        // setter returns.
                        ChangedEvent(null, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the old redundancy state for the system
        /// </summary>
        public static DualRedundantState OldState
        {
            get
            {
                return m_OldRedundancyState;
            }
        }

        /// <summary>
        /// True when this system is the Master 
        /// True also when it is dual independent
        /// </summary>
        public static bool IsMaster
        {
            get
            {
                // Any other state, including Unknown, counts as not master.
                return m_RedundancyState == DualRedundantState.NotDualRedundant
                    || m_RedundancyState == DualRedundantState.Master
                    || m_RedundancyState == DualRedundantState.DualIndependent;
            }
        }

        public static event EventHandler ChangedEvent = null;

        public static string NotMasterWarningMessage = "Request Denied: You are not the Master.\r\n\r\n"
                                                     + "To become the Master use: \"System/Become Master\"";
        public static string NoLongerMasterWarningMessage = "You cannot continue editing this form\r\n"
                                                          + "because the system has switched to slave mode.";

        private static DualRedundantState m_RedundancyState = DualRedundantState.Unknown;
        /// <summary>
        /// Both start Unknown, so OldState stays Unknown until the first real change.
        /// </summary>
        private static DualRedundantState m_OldRedundancyState = DualRedundantState.Unknown;
    }
}

namespace Ixmebex.SystemManager
{
    /// <summary>
    /// The redundancy states a system can be in.
    /// </summary>
    public enum DualRedundantState
    {
        Unknown,
        NotDualRedundant,
        Master,
        Slave,
        DualIndependent
    }
}
