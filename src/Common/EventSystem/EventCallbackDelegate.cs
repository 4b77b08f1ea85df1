namespace Common.EventSystem
{
    /// <summary>
    /// Delegate for events
    /// </summary>
    public delegate void EventCallback(BaseEvent e);
}
