/*
 * Wraps an event type together with an arbitrary payload, which listeners read back through Data.
 */
using UnityEngine;
using Common.Model;

namespace Common.EventSystem.Streams
{
    public class StreamEvent : BaseEvent {
        private readonly object _data;

        public object Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Passes null as the base's second argument and keeps the payload in this class instead.
        /// </summary>
        public StreamEvent(object eventType, object data) : base(eventType, null) {
            _data = data;
        }
    }
}
