/*
 * Runs a timed view-block item. Execute is the user's side: it announces the use and runs the
 * effect alongside a countdown of the item's time. Recevie is the receiving side: it applies the
 * same reach test as IsHit to the local player and, on a hit, reports Hit, sets GameController's
 * IsBlockView for the effect and countdown, then clears it and reports Finish. Active, Deactive
 * and the parameterless SyncItem let other code set the flag or announce it directly.
 */
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using System;
using System.Linq;

public class BlockViewItem : ItemSkill, IItemSyncable
{
    public async override UniTask Execute(ItemSkillResolver itemSkillResolver, Action<int> onUpdate, Action onComplete, System.Threading.CancellationTokenSource cts)
    {
        Debug.Log("BlockViewItem Execute");
        // Cancelling the previous token stops a countdown still running from an earlier use,
        // before base.Execute replaces m_cts with the new source.
        if (m_cts != null)
            m_cts.Cancel();
        await base.Execute(itemSkillResolver, onUpdate, onComplete, cts);
        Send();
        // The item's time is added, not assigned, so any seconds still left in m_countdown are
        // kept.
        m_countdown += m_masterItem.Time;
        await UniTask.WhenAll(itemSkillResolver.PlayEffect(m_masterItemSkill.EffectPath, 0.75f, cts.Token), CountdownTimer());

        m_onComplete?.Invoke();
    }

    public bool IsHit(ItemSkillData itemSkillData, Player targetPlayer)
    {
        if (targetPlayer == null)
            return false;
        // Keeps players whose rank value is below the sender's, closest rank value first; the
        // target is hit only if found while condition is still positive. Example: sender rank 5,
        // Condition 2, ranks 4,3,2,1: rank 3 is reached with condition 1 and is hit, while rank 2
        // is reached with condition 0 and is not.
        var playerItems = ListPlayerPanel.Instance.playerItems.Where(x => x.player.rank < itemSkillData.rank).OrderByDescending(x => x.player.rank).ToArray();

        int condition = m_masterItem.Condition;
        bool isHit = false;
        foreach (var i in playerItems)
        {
            if (i.player.sessionId == targetPlayer.sessionId && condition > 0)
            {
                isHit = true;
                break;
            }
            condition--;
        }

        return isHit;
    }

    public async override UniTask Recevie(ItemSkillResolver itemSkillResolver, ItemSkillData itemUsedData, Action<int> onUpdate, Action onComplete, System.Threading.CancellationTokenSource cts)
    {
        var playerItems = ListPlayerPanel.Instance.playerItems.Where(x => x.player.rank < itemUsedData.rank).OrderByDescending(x => x.player.rank).ToArray();

        int condition = m_masterItem.Condition;
        bool isHit = false;
        foreach (var i in playerItems)
        {
            if (i.player.sessionId == ListPlayerPanel.Instance.localPlayer.player.sessionId && condition > 0)
            {
                isHit = true;
                break;
            }
            condition--;
        }

        if (isHit)
        {
            if (m_cts != null)
                m_cts.Cancel();

            SyncItem(ItemAction.Hit);
            await base.Recevie(itemSkillResolver, itemUsedData, onUpdate, onComplete, cts);
            var player = PlayerManager.Instance.GetPlayerController(ListPlayerPanel.Instance.localPlayer.player.sessionId);
            // The flag is raised only after the Hit report and base.Recevie, and lowered once both
            // the effect and the countdown end.
            GameController.Instance.IsBlockView = true;
            m_countdown += m_masterItem.Time;
            await UniTask.WhenAll(itemSkillResolver.PlayEffect(m_masterItemSkill.EffectPath, 0.75f, cts.Token), CountdownTimer());
            GameController.Instance.IsBlockView = false;
            SyncItem(ItemAction.Finish);
            m_onComplete?.Invoke();
        }
    }

    public void SyncItem()
    {
        
        SyncItem(ItemAction.Active);
    }
    public void Active()
    {
        GameController.Instance.IsBlockView = true;
    }

    public void Deactive()
    {
        GameController.Instance.IsBlockView = false;
    }
}
