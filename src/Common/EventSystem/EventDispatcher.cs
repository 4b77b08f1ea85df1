/*
 * Routes each dispatched event to the global listeners first, then to the listeners registered
 * under its Type key. A listener that throws is skipped without notice, so the remaining listeners
 * still run.
 */
using System;
using System.Collections.Generic;

namespace Common.EventSystem
{
    public class EventDispatcher : IEventDispatcher
    {
        /// <summary>
        /// Per-type lists keyed by the type object's own equality; a key stays only while its list
        /// is non-empty, because removal deletes emptied lists, which is what HasEventListener
        /// reports.
        /// </summary>
        private readonly Dictionary<object, List<EventCallback>> _listeners = new Dictionary<object, List<EventCallback>>();

        private readonly List<EventCallback> _globalListeners = new List<EventCallback>();

        public void AddGlobalListener(EventCallback listener)
        {
            _globalListeners.Add(listener);
        }

        public void RemoveGlobalListener(EventCallback listener)
        {
            _globalListeners.Remove(listener);
        }

        public void AddEventListener(object eventType, EventCallback listener)
        {
            if (!_listeners.ContainsKey(eventType))
            {
                _listeners[eventType] = new List<EventCallback>();
            }
            // There is no duplicate check, so a callback added twice for one type runs twice per
            // dispatch.
            _listeners[eventType].Add(listener);
        }

        public void RemoveEventListener(object eventType, EventCallback listener)
        {
            if (!_listeners.ContainsKey(eventType))
            {
                return;
            }

            // List.Remove drops only the first matching entry, so each Add of the same callback
            // needs its own Remove.
            _listeners[eventType].Remove(listener);
            if (_listeners[eventType].Count == 0)
            {
                _listeners.Remove(eventType);
            }
        }

        public virtual void DispatchEvent(BaseEvent e)
        {
            // Global listeners also receive events whose type has no per-type listeners; the copy
            // lets them add or remove global listeners during dispatch.
            foreach (var listener in _globalListeners.ToArray())
            {
                try
                {
                    listener(e);
                }
                catch (Exception)
                {
                }
            }
            if (!_listeners.ContainsKey(e.Type))
            {
                return;
            }
            var listeners = _listeners[e.Type];
            // Enumerating a copy: a listener adding or removing for the same type during dispatch
            // changes only later dispatches.
            foreach (var listener in listeners.ToArray())
            {
                try
                {
                    listener(e);
                }
                catch (Exception)
                {
                }
            }
        }

        public bool HasEventListener(object eventType)
        {
            return _listeners.ContainsKey(eventType);
        }
    }
}
