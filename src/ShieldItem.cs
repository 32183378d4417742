/*
 * Announces the item's use and keeps ItemSkillResolver.IsShied true while the effect and a
 * countdown of the item's time run, then clears it and invokes the completion callback; calling it
 * again cancels the running countdown and adds the new time to what remains.
 */
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using System;
using UnityEngine;

public class ShieldItem : ItemSkill
{
    public async override UniTask Execute(ItemSkillResolver itemSkillResolver, Action<int> onUpdate, Action onComplete, System.Threading.CancellationTokenSource cts)
    {
        Debug.Log("ShieldItem Execute");
        if (m_cts != null)
            m_cts.Cancel();
        await base.Execute(itemSkillResolver, onUpdate, onComplete, cts);
        Send();
        m_countdown += m_masterItem.Time;
        itemSkillResolver.IsShied = true;
        await UniTask.WhenAll(itemSkillResolver.PlayEffect(m_masterItemSkill.EffectPath, 0.75f, cts.Token), CountdownTimer());
        itemSkillResolver.IsShied = false;
        m_onComplete?.Invoke();
    }
}
