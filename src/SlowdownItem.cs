/*
 * Slows players whose rank value is just below the sender's. Execute announces the use and runs
 * the effect with a fixed 60-second countdown. IsHit and Recevie share one reach test over players
 * whose rank value is below the sender's, closest first, limited to the first Condition of them;
 * on a hit, Recevie reports Hit, applies the item's percent speed for its time, then resets it and
 * reports Finish.
 */
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using System;
using UnityEngine;
using System.Linq;

public class SlowdownItem : ItemSkill, IAttackable
{
    public async override UniTask Execute(ItemSkillResolver itemSkillResolver, Action<int> onUpdate, Action onComplete, System.Threading.CancellationTokenSource cts)
    {
        Debug.Log("SlowdownItem Execute");
        if (m_cts != null)
            m_cts.Cancel();
        await base.Execute(itemSkillResolver, onUpdate, onComplete, cts);
        Send();

        // This countdown is a fixed 60 seconds, unlike the master item time used when receiving.
        m_countdown += 60;
        await UniTask.WhenAll(itemSkillResolver.PlayEffect(m_masterItemSkill.EffectPath, 0.75f, cts.Token), CountdownTimer());
        m_onComplete?.Invoke();
    }

    public bool IsHit(ItemSkillData itemSkillData, Player targetPlayer)
    {
        if (targetPlayer == null)
            return false;
        var playerItems = ListPlayerPanel.Instance.playerItems.Where(x => x.player.rank < itemSkillData.rank).OrderByDescending(x => x.player.rank).ToArray();

        // condition drops by one for each player passed. Example: with Condition 3 and ranks 6, 5,
        // 4 and 3 below a rank-7 sender, ranks 6, 5 and 4 are hit and rank 3 is not.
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
        // The receiving side tests the local player against the rank carried in the message, so
        // only the sender's rank sets the range.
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
            player.SetItemPercentSpeed(m_masterItem.Value, m_masterItem.ItemType);
            m_countdown += m_masterItem.Time;
            await UniTask.WhenAll(itemSkillResolver.PlayEffect(m_masterItemSkill.EffectPath, 0.75f, cts.Token), CountdownTimer());
            player.ResetItemPercentSpeed(m_masterItem.ItemType);
            SyncItem(ItemAction.Finish);
            m_onComplete?.Invoke();
        }
    }
}
