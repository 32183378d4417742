/*
 * Raises OnEnableEvent each time this object is enabled, for outside listeners.
 */
using System;
using UnityEngine;

public class OnEnableListenerComponent : MonoBehaviour
{
    public event Action OnEnableEvent;

    private void OnEnable()
    {
        OnEnableEvent?.Invoke();
    }
}
