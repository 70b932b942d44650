/*
 * Routes events to handlers by the type argument given at subscribe and notify time, not by the
 * event object's runtime type. Each type maps to one multicast delegate. Subscribing appends to
 * it, unsubscribing removes from it and drops the entry once it is empty, and notifying calls each
 * handler in the order it was added.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Lang;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using UnityEngine;

namespace Zaltanix.Messaging
{
    public class MessageBus : IMessageBus, IDisposable
    {
        private Dictionary<Type, Action<IMessageBusEvent>> handlers;

        public MessageBus()
        {
            this.handlers = new Dictionary<Type, Action<IMessageBusEvent>>();
        }

        public void ClearAll()
        {
            this.handlers.Clear();
        }

        public void Subscribe<T>(Action<IMessageBusEvent> handlerToAdd)
        {
            Type type = typeof(T);

            if (this.handlers.TryGetValue(type, out var handlerInDict))
            {
                // A handler added twice stays in twice and runs twice per Notify, and each
                // UnSubscribe removes one occurrence.
                this.handlers[type] += handlerToAdd;
            }
            else
            {
                this.handlers.Add(type, handlerToAdd);
            }
        }
        
        public void UnSubscribe<T>(Action<IMessageBusEvent> handlerToRemove)
        {
            Type type = typeof(T);

            if (this.handlers.TryGetValue(type, out var handlerInDict))
            {
                this.handlers[type] -= handlerToRemove;
                
                // Removing the emptied entry keeps Contains and Count limited to types with at
                // least one handler.
                if(this.handlers[type] == null)
                    this.handlers.Remove(type);
            }
        }

        public bool Contains<T>()
        {
            return this.handlers.ContainsKey(typeof(T));
        }
        
        public void Notify<T>(IMessageBusEvent data)
        {
            Type type = typeof(T);
            
            if (this.handlers.TryGetValue(type, out var handlerInDict))
            {
                // The list is a snapshot, so unsubscribing inside the loop does not disturb this
                // pass.
                Delegate[] actionToNotifyList = handlerInDict.GetInvocationList();
                
                for (int i = 0; i < actionToNotifyList.Length; i++)
                {
                    try
                    {
                        // DynamicInvoke wraps handler exceptions in TargetInvocationException,
                        // hence the InnerException unwrap below.
                        actionToNotifyList[i].DynamicInvoke(data);
                    }
                    catch (Exception e)
                    {
                        // A handler that throws is logged and unsubscribed, and the remaining
                        // handlers still run.
                        Debug.LogException(e.InnerException ?? e);
                        this.UnSubscribe<T>((Action<IMessageBusEvent>)actionToNotifyList[i]);
                    }
                }
            }
        }

        public int Count()
        {
            // Counts event types, not handlers.
            return this.handlers.Count;
        }

        public void Clear()
        {
            this.handlers.Clear();
        }

        public void Dispose()
        {
            this.handlers.Clear();
            // After disposal every other member throws NullReferenceException.
            this.handlers = null;
        }
    }
}
