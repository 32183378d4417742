/*
 * Applies a timed speed change to the local player when the item is used: it announces the use,
 * sets the item's percent speed by value and item type, and resets that type once both the effect
 * and the one-second countdown loop finish.
 */
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using System;
using System.Threading;
using UnityEngine;

public class BoostItem : ItemSkill
{
    public async override UniTask Execute(ItemSkillResolver itemSkillResolver, Action<int> onUpdate, Action onComplete, System.Threading.CancellationTokenSource cts)
    {
        Debug.Log("BoostItem Execute");
        if (m_cts != null)
            m_cts.Cancel();
        await base.Execute(itemSkillResolver, onUpdate, onComplete, cts);
        Send();
        var player = PlayerManager.Instance.GetPlayerController(ListPlayerPanel.Instance.localPlayer.player.sessionId);
        player.SetItemPercentSpeed(m_masterItem.Value, m_masterItem.ItemType);
        m_countdown += m_masterItem.Time;
        await UniTask.WhenAll(itemSkillResolver.PlayEffect(m_masterItemSkill.EffectPath, 0.75f, cts.Token), CountdownTimer());
        player.ResetItemPercentSpeed(m_masterItem.ItemType);
        m_onComplete?.Invoke();
    }
}
