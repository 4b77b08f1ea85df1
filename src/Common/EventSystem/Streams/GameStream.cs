/*
 * Gives the whole game one shared static EventDispatcher, so any code can listen for or raise
 * GameStreamEvent values without holding a dispatcher reference. Listener keys are typed as
 * GameStreamEvent here, and each dispatch reaches the global listeners as well as those of the
 * matching type.
 */
using Common.EventSystem;
using Common.Utils;

namespace Common.EventSystem.Streams
{
    public static class GameStream
    {
        private static readonly EventDispatcher Dispatcher = new EventDispatcher();

        public static void AddGlobalListener(EventCallback listener)
        {
            Dispatcher.AddGlobalListener(listener);
        }

        public static void RemoveGlobalListener(EventCallback listener)
        {
            Dispatcher.RemoveGlobalListener(listener);
        }

        public static void AddEventListener(GameStreamEvent eventType, EventCallback listener)
        {
            Dispatcher.AddEventListener(eventType, listener);
        }

        public static void RemoveEventListener(GameStreamEvent eventType, EventCallback listener)
        {
            Dispatcher.RemoveEventListener(eventType, listener);
        }

        public static void DispatchEvent(StreamEvent e)
        {
            Dispatcher.DispatchEvent(e);
        }

        public static void DispatchEvent(GameStreamEvent eventType, object data = null)
        {
            // Omitting data builds the StreamEvent with a null payload, for events that carry only
            // their type.
            Dispatcher.DispatchEvent(new StreamEvent(eventType, data));
        }

        public static bool HasEventListener(GameStreamEvent eventType)
        {
            return Dispatcher.HasEventListener(eventType);
        }
    }
}
