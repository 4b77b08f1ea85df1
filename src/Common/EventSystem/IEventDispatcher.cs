namespace Common.EventSystem
{
    /// <summary>
    /// An interface for basic event dispatching
    /// </summary>
    public interface IEventDispatcher
    {
        /// <summary>
        /// Add a callback for all events
        /// </summary>
        /// <param name="listener">Event callback</param>
        void AddGlobalListener(EventCallback listener);

        /// <summary>
        /// Remove a callback for all events
        /// </summary>
        /// <param name="listener">Event callback</param>
        void RemoveGlobalListener(EventCallback listener);

        /// <summary>
        /// Add a listener callback for a certain event type
        /// </summary>
        /// <param name="eventType">Event type</param>
        /// <param name="listener">Callback</param>
        void AddEventListener(System.Object eventType, EventCallback listener);

        /// <summary>
        /// Remove an event listener for an event type
        /// </summary>
        /// <param name="eventType">Event type</param>
        /// <param name="listener">Callback</param>
        void RemoveEventListener(System.Object eventType, EventCallback listener);

        /// <summary>
        /// Dispatch an event
        /// </summary>
        /// <param name="e">Event to dispatch</param>
        void DispatchEvent(BaseEvent e);

        /// <summary>
        /// Check if a certain event type has any event listeners
        /// </summary>
        /// <param name="eventType">Event type</param>
        /// <returns>Event type has any listeners</returns>
        bool HasEventListener(System.Object eventType);
    }
}
