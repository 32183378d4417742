using System;
using UnityEngine;

/// <summary>
/// Raised once when this component first becomes active; listeners added after that never see it.
/// </summary>
public class OnStartListenerComponent : MonoBehaviour
{
    public event Action OnStartEvent;
    
    // Start is called before the first frame update
    void Start()
    {
        OnStartEvent?.Invoke();
    }
}
