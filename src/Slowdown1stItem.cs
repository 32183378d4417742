/*
 * Targets only the player with the lowest rank value in the player list. Execute is the user's
 * side: it announces the use and runs the effect with the item's countdown. Recevie is the
 * receiving side: if the local player is that player, it reports Hit, applies the item's percent
 * speed change, waits for the effect and countdown, then resets the speed and reports Finish.
 */
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using System;
using UnityEngine;
using System.Linq;

public class Slowdown1stItem : ItemSkill, IAttackable
{
    public async override UniTask Execute(ItemSkillResolver itemSkillResolver, Action<int> onUpdate, Action onComplete, System.Threading.CancellationTokenSource cts)
    {
        Debug.Log("Slowdown1stItem Execute");
        if (m_cts != null)
            m_cts.Cancel();
        await base.Execute(itemSkillResolver, onUpdate, onComplete, cts);
        Send();

        m_countdown += m_masterItem.Time;
        await UniTask.WhenAll(itemSkillResolver.PlayEffect(m_masterItemSkill.EffectPath, 0.75f, cts.Token), CountdownTimer());
        m_onComplete?.Invoke();
    }

    public bool IsHit(ItemSkillData itemSkillData, Player targetPlayer)
    {
        if (targetPlayer == null)
            return false;

        // Sorting ascending by rank puts the lowest rank value at index 0, and only that session
        // counts as hit; the sender data in itemSkillData is not used.
        var playerItems = ListPlayerPanel.Instance.playerItems.OrderBy(x => x.player.rank).ToArray();

        return playerItems[0].player.sessionId == targetPlayer.sessionId;
    }

    public async override UniTask Recevie(ItemSkillResolver itemSkillResolver, ItemSkillData itemUsedData, Action<int> onUpdate, Action onComplete, System.Threading.CancellationTokenSource cts)
    {

        var playerItems = ListPlayerPanel.Instance.playerItems.OrderBy(x => x.player.rank).ToArray();

        if (playerItems[0].player.sessionId == ListPlayerPanel.Instance.localPlayer.player.sessionId)
        {
            // Cancels a countdown left from an earlier hit before base.Recevie stores the new
            // source, so the added time stacks on what remains.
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
