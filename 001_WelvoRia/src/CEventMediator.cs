using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace vc.cppcli.attributes.r // C+\+/CLI code might use this.
{   // If so, we need this attribute for the compiler to generate code for us.
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : System.Attribute
    {
        public CppInlineNamespaceAttribute(string s)
        { }
    }
}

//Note, just call it with the event enum value and the data object.

// Events that originate in C+\+/CLI code will result in delegates being 
// in place. Calling CEventMediator.PostEvent(Enum eventId, Object dataObj); 
// will result in the bulk of this code being executed.

/// <summary>
/// Implementation of the Mediator design-pattern.
/// Events can be subscribed to/unsubscribed from. Mediated target methods must have 
/// a signature of (enum eventId, object dataObj).
/// </summary>

public delegate void MediatedEventHandler(Enum eventId, Object dataObj); // Delegate for C+\+/CLI to reference, and thus have methods called back for the events that get posted.

class SMediatorEventData
{
    public MediatedEventHandler eventHandler;
    public Enum eventId;
}

public class CEventMediator
{
    public static CEventMediator GetInstance() { return CEventMediator.instance; }

    /// <summary>
    /// Subscribe to an event.
    /// </summary>
    /// <param name="eventHandler">The class's method to be called back on this event</param>
    /// <param name="eventId">This event's Enum value</param>
    public void SubscribeToEvent(MediatedEventHandler eventHandler, Enum eventId)
    {
        lock (m_subscribers)
        {
            // find event in our list
            foreach (SMediatorEventData subscriber in m_subscribers)
            {
                // Only one entry exists per event id; every later subscription is combined into that
                // entry's delegate.
                if (subscriber.eventId.Equals(eventId))
                {
                    // @important - += doesn't link .net native delegates to events well.

                    // add this one right into the invocation list
                    subscriber.eventHandler = (MediatedEventHandler)Delegate.Combine(subscriber.eventHandler, eventHandler);
                    return;
                }
            }

            // no, add the event.
            SMediatorEventData event_d = new SMediatorEventData();
            event_d.eventId = eventId;
            event_d.eventHandler = eventHandler;
            m_subscribers.Add(event_d);
        }
    }

    /// <summary>
    /// Unsubscribe to an event
    /// </summary>
    /// <param name="eventHandler">The class's method to be called back on this event</param>
    /// <param name="eventId">This event's Enum value</param>
    public void UnSubscribeToEvent(MediatedEventHandler eventHandler, Enum eventId)
    {
        // find the event
        foreach (SMediatorEventData subscriber in m_subscribers)
        {
            if (subscriber.eventId.Equals(eventId))
            {
                // take this event off the invocation list.
                subscriber.eventHandler = (MediatedEventHandler)Delegate.Remove(subscriber.eventHandler, eventHandler);
                return;
            }
        }
    }

    /// <summary>
    /// Post a mediator event. The subscriber is informed in either the forms thread via
    /// a `.Invoke()` or in *our* thread.
    /// </summary>
    /// <param name="eventId">The signalling event</param>
    /// <param name="dataObj">Event use (optional)</param>
    public void PostEvent(Enum eventId, Object dataObj)
    {
        SMediatorEventData[] snapshot;
        lock (this.m_subscribers)
        {
            snapshot = this.m_subscribers.ToArray();
        }
        // Find subscriber(s)
        foreach (SMediatorEventData subscriber in snapshot)
        {
            // Ids of different enum types never match, so they are skipped.
            if (!subscriber.eventId.Equals(eventId))
                continue;
            // Unsubscribing the last handler leaves the entry in the list with a null delegate, so
            // that entry is skipped here.
            if (null == subscriber.eventHandler)
                continue; //no subscription.

            // Found one. Assumes `dataObj` can be passed around in a .net array.
            object[] objArr = new object[] { eventId, dataObj };

            Delegate[] delegates;
            // The invocation list is a snapshot, so handlers added or removed during this post
            // affect only later posts.
            delegates = subscriber.eventHandler.GetInvocationList();

            for (int i = 0; i < delegates.Length; i++)
            {
                // Each delegate is called separately so one throwing handler does not stop the
                // ones after it in the invocation list.
                MediatedEventHandler objDel = (MediatedEventHandler)delegates[i];
                try
                {
                    // Invoke it in their thread - THEIR `InvokeRequired` is the thing that swaps the code from Forms to us.
                    ISynchronizeInvoke objSync = objDel.Target as ISynchronizeInvoke;
                    // Only a target implementing ISynchronizeInvoke that reports InvokeRequired is
                    // marshalled; static handlers have a null Target and run on the posting
                    // thread.
                    if (null != objSync && objSync.InvokeRequired)
                    {
                        //target is a forms thing, call `.Invoke()` in their thread.
                        objSync.Invoke(objDel, objArr);
                        continue;
                    }
                    objDel(eventId, dataObj);
                }
                catch (System.Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// Created eagerly once, so GetInstance never returns null.
    /// </summary>
    private static CEventMediator instance = new CEventMediator();
    /// <summary>
    /// Additions are made under a lock on this list; PostEvent iterates a snapshot taken under
    /// the same lock.
    /// </summary>
    private readonly List<SMediatorEventData> m_subscribers = new List<SMediatorEventData>();
    private CEventMediator() { }
}
