/*
 * Holds the state shared by every item skill: master data set by Load, callbacks and the
 * cancellation source stored by Execute or Recevie, and a per-second countdown. Subclasses call
 * the base method first, then add the item's time to m_countdown and run CountdownTimer, which
 * reports the remaining seconds through m_onUpdate. Send and SyncItem both post the item id, user,
 * rank and session as JSON on the room's item channel; SyncItem also carries an action.
 */
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using WELVOVEX;
using System;
using System.Threading;
using UnityEngine;

public class ItemSkill : IItemSkill
{
    protected MasterItem m_masterItem;
    protected MasterItemSkill m_masterItemSkill;
    protected Action<int> m_onUpdate;
    protected Action m_onComplete;
    protected CancellationTokenSource m_cts;
    protected int m_countdown = 0;

    public MasterItem MasterItem => m_masterItem;
    /// <summary>
    /// True while seconds remain; CountdownTimer leaves the count at -1 when it runs out.
    /// </summary>
    public virtual bool IsRunning => m_countdown > 0;

    public virtual async UniTask Execute(ItemSkillResolver itemSkillResolver, Action<int> onUpdate, Action onComplete, CancellationTokenSource cts)
    {
        m_onComplete = onComplete;
        m_onUpdate = onUpdate;
        m_cts = cts;
    }

    public virtual async UniTask Recevie(ItemSkillResolver itemSkillResolver, ItemSkillData itemUsedData, Action<int> onUpdate, Action onComplete, CancellationTokenSource cts)
    {
        m_onComplete = onComplete;
        m_onUpdate = onUpdate;
        m_cts = cts;
    }

    public void Load(MasterItem masterItem, MasterItemSkill masterItemSkill)
    {
        m_masterItem = masterItem;
        m_masterItemSkill = masterItemSkill;
    }

    protected void Send()
    {
        var request = new ItemSkillData
        {
            id = m_masterItem.Id,
            userId = RuntimeData.user.info.userId,
            rank = ListPlayerPanel.Instance.localPlayer.player.rank,
            sessionId = ListPlayerPanel.Instance.localPlayer.player.sessionId,            
        };
        RoomManager.Instance.GameRoom.Send("item", JsonUtility.ToJson(request), OnSuccess, OnFail);
    }
    protected void SyncItem(ItemAction action = ItemAction.None)
    {
        var request = new ItemSkillData
        {
            id = m_masterItem.Id,
            userId = RuntimeData.user.info.userId,
            rank = ListPlayerPanel.Instance.localPlayer.player.rank,
            sessionId = ListPlayerPanel.Instance.localPlayer.player.sessionId,
            action = action

        };
        RoomManager.Instance.GameRoom.Send("item", JsonUtility.ToJson(request), OnSuccess, OnFail);
    }

    protected async UniTask CountdownTimer()
    {
        // Pre-decrement means a count of 3 reports 2, 1 and 0, waiting a second after each, so the
        // timer lasts 3 seconds; m_cts must already be set, and cancelling it stops the wait.
        while (--m_countdown >= 0)
        {
            m_onUpdate?.Invoke(m_countdown);
            await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: m_cts.Token);
        }
    }
    protected void OnSuccess()
    {
        Debug.Log("Send use item sucess");
    }

    protected void OnFail(string message)
    {
        Debug.LogError(message);
    }

    
}
