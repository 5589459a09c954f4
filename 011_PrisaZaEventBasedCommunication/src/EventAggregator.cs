/*
 * Delivers messages to handlers chosen by the generic type argument T, not by the runtime type of
 * the message. Subscribe adds a Subscription<T> to a list keyed by typeof(T), Publish reads that
 * list and calls each action, and UnSubscribe removes one entry. All three lock the shared
 * dictionary.
 */
namespace PrisaZa.EventBasedCommunication
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class EventAggregator
    {
        #region Singleton

        /// <summary>
        /// Each list holds only Subscription&lt;T&gt; items for its key's T, which is what lets
        /// Publish cast it back.
        /// </summary>
        private Dictionary<Type, IList> subscribers;

        private EventAggregator()
        {
            this.subscribers = new Dictionary<Type, IList>();
        }

        private static object syncRoot = new object();
        private static volatile EventAggregator instance;

        public static EventAggregator Instance
        {
            get
            {
                // The outer check skips locking once the instance exists; the inner one stops two
                // threads that both saw null from each creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new EventAggregator();
                        }
                    }
                }

                return instance;
            }
        }
        #endregion Singleton

        public void Publish<T>(T message) where T : IEventAggregatorItem
        {
            var type = typeof(T);

            List<Subscription<T>> subscribtionsCopy = null;
            lock (this.subscribers)
            {
                if (this.subscribers.ContainsKey(type))
                {
                    // Handlers run outside the lock on this copy, so a handler that subscribes or
                    // unsubscribes does not change the loop.
                    subscribtionsCopy = new List<Subscription<T>>(this.subscribers[type].Cast<Subscription<T>>());
                }
            }

            if (subscribtionsCopy != null)
            {
                foreach (Subscription<T> subscribtions in subscribtionsCopy)
                {
                    subscribtions.Action(message);
                }
            }
        }

        public Subscription<T> Subscribe<T>(Action<T> action) where T : IEventAggregatorItem
        {
            var type = typeof(T);

            var subscribtion = new Subscription<T>(action, this);

            lock (this.subscribers)
            {
                IList subscription;
                if (!this.subscribers.TryGetValue(type, out subscription))
                {
                    // The first subscriber for a type creates its list. The same action subscribed
                    // twice runs twice per publish.
                    subscription = new List<Subscription<T>> { subscribtion };

                    this.subscribers.Add(type, subscription);
                }
                else
                {
                    subscription.Add(subscribtion);
                }
            }
            
            return subscribtion;
        }

        public void UnSubscribe<T>(Subscription<T> subscription) where T : IEventAggregatorItem
        {
            var type = typeof(T);

            lock (this.subscribers)
            {
                if (this.subscribers.ContainsKey(type))
                {
                    // Emptied lists stay in the dictionary.
                    this.subscribers[type].Remove(subscription);
                }
            }
        }
    }
}
