/*
 * Wraps a pooled effect object: clones start inactive, Init and Dispose show and hide it, and Play
 * stores a callback that OnComplete later invokes with this instance, which ItemSkillResolver uses
 * to return it to its pool.
 */
using System;
using UnityEngine;

//Gắn vào tất cả các Item Effect Object. 
public class EffectBase : MonoBehaviour, IReservedInstance
{
    private Action<EffectBase> m_onFinished;

    public static EffectBase Instantiate(EffectBase origin)
    {
        var newItem = UnityEngine.Object.Instantiate(origin);
        newItem.gameObject.SetActive(false);
        return newItem;
    }

    public void Init()
    {
        gameObject.SetActive(true);
    }

    public void Dispose()
    {
        gameObject.SetActive(false);
    }

    public void OnComplete()
    {
        m_onFinished?.Invoke(this);
    }

    public void Play(Action<EffectBase> onFinished)
    {
        m_onFinished = onFinished;
    }
}
