// Stand-in for the PlayMaker plug-in: an FSM whose graph is scene data, so the host sets up what
// each event name runs.
using System;
using System.Collections.Generic;

public class PlayMakerFSM : UnityEngine.MonoBehaviour
{
    public Fsm Fsm { get; } = new Fsm();
}

public class Fsm
{
    /// <summary>What each event name runs, as the scene set it up.</summary>
    public readonly Dictionary<string, Action> Events = new Dictionary<string, Action>();

    /// <summary>An event with nothing set up does nothing.</summary>
    public void Event(string eventName)
    {
        Action action;
        if (Events.TryGetValue(eventName, out action)) action();
    }
}
