/*
 * Relays two parameterless calls, such as animation events, to two inspector-assigned UnityEvents;
 * an unset event is skipped.
 */
using UnityEngine;
using UnityEngine.Events;

public class DoAnimationEvent : MonoBehaviour
{
    public UnityEvent animEvent;
    public UnityEvent animEvent2;

    public void DoEvent()
    {
        animEvent?.Invoke();
    }

    public void DoEvent2()
    {
        animEvent2?.Invoke();
    }
}
