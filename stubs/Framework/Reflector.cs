// Stand-in for the pendant framework: the message bus between pop-ups (TafReflector and its
// message and handler types) and the debug trace (NetTrace).
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime
{
    public delegate void TafReflectorEventHandler(object sender, TafReflectionMessage msg);

    /// <summary>A message for the subscribers of one category.</summary>
    public class TafReflectionMessage
    {
        public TafReflectionMessage(string category, string message) : this(category, message, null) { }

        public TafReflectionMessage(string category, string message, object data)
        {
            Category = category;
            Message = message;
            Data = data;
        }

        public string Category { get; private set; }
        public string Message { get; private set; }
        public object Data { get; private set; }

        /// <summary>Who sent it; nothing sets it unless the sender does (null by default).</summary>
        public object Sender { get; set; }
    }

    /// <summary>
    /// Process-wide publish/subscribe by category. Messages are delivered at once, on the
    /// sender's thread, to a snapshot of the category's subscribers; a failing handler is
    /// logged and the others still run.
    /// </summary>
    public static class TafReflector
    {
        private sealed class Subscription
        {
            public object Subscriber;
            public TafReflectorEventHandler Handler;
        }

        private static readonly object _lock = new object();
        private static readonly Dictionary<string, List<Subscription>> _subscriptions =
            new Dictionary<string, List<Subscription>>(StringComparer.Ordinal);

        public static void SubscribeCategory(object subscriber, TafReflectorEventHandler handler, string[] categories)
        {
            if (handler == null || categories == null)
                return;
            lock (_lock)
            {
                foreach (string category in categories)
                {
                    if (category == null)
                        continue;
                    List<Subscription> list;
                    if (!_subscriptions.TryGetValue(category, out list))
                    {
                        list = new List<Subscription>();
                        _subscriptions.Add(category, list);
                    }
                    list.Add(new Subscription { Subscriber = subscriber, Handler = handler });
                }
            }
        }

        /// <summary>Removes the last subscription with an equal delegate (same target and method).</summary>
        public static void UnsubscribeCategory(object subscriber, TafReflectorEventHandler handler, string[] categories)
        {
            if (handler == null || categories == null)
                return;
            lock (_lock)
            {
                foreach (string category in categories)
                {
                    List<Subscription> list;
                    if (category == null || !_subscriptions.TryGetValue(category, out list))
                        continue;
                    for (int i = list.Count - 1; i >= 0; i--)
                    {
                        if (list[i].Handler.Equals(handler))
                        {
                            list.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        public static void SendTafReflectorMessage(TafReflectionMessage msg)
        {
            if (msg == null || msg.Category == null)
                return;
            Subscription[] snapshot;
            lock (_lock)
            {
                List<Subscription> list;
                if (!_subscriptions.TryGetValue(msg.Category, out list))
                    return;
                snapshot = list.ToArray();
            }
            foreach (Subscription s in snapshot)
            {
                try
                {
                    s.Handler(msg.Sender, msg);
                }
                catch (Exception e)
                {
                    DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException("TafReflector", "SendTafReflectorMessage", e);
                }
            }
        }
    }

    /// <summary>Debug trace.</summary>
    public static class NetTrace
    {
        public static void Write(string text)
        {
            System.Diagnostics.Debug.Write(text);
        }
    }
}
