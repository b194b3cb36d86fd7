// Stand-in for PlayMaker's PlayMakerFSM (a third-party visual state machine): it only remembers the
// events it was sent, in order.
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    public List<string> ReceivedEvents { get; } = new List<string>();

    public void SendEvent(string eventName)
    {
        ReceivedEvents.Add(eventName);
    }
}
