/*
 * Shows the ranking screen. Each time it is enabled it loads the ranking score list and the user's
 * own rank level in parallel. It then fills the user's own row and subscribes that row to
 * rank-icon and avatar updates. Players are listed ordered by position and padded with blank
 * items. A filled row is drawn from its PlayerScore, and a blank one gets null data. Clicking a
 * filled row swaps the main panel for the player info panel and requests that player's details by
 * id.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx.Async;
using static Networking.Api;
using UnityEngine;
using Zenject;

public class RankingScreen : MonoBehaviour
{
    [SerializeField] private UIScrollBase _scroll;
    [SerializeField] private RankingItem  _myRankInfo;
    [SerializeField] private GameObject   mainPanel;
    [SerializeField] private PlayerInforSR _playerInfo;
    [SerializeField] private GameObject                loading;

    [Inject] private readonly UserRankLevelResolver    userRankLevelResolver;
    [Inject] private readonly RemoteResourceResolver   remoteResourceResolver;
    /// <summary>
    /// Filled by Load, and read only after the WhenAll in OnEnable has finished.
    /// </summary>
    private                   PlayerScore[]            players;

    private async void OnEnable()
    {
        loading.SetActive(true);
        // Both loads must complete before anything below runs, because the code reads players and
        // PlayerRankLevel.
        await UniTask.WhenAll(Load(),userRankLevelResolver.Load());

        if (userRankLevelResolver.PlayerRankLevel != null)
        {
            _myRankInfo.Load(RuntimeData.user.info.nickname, 
                userRankLevelResolver.PlayerRankLevel, null, null);
            // Only positions 1 to 3 get a rank-index sprite; any other position clears it.
            if (userRankLevelResolver.PlayerRankLevel.Position >= 1 &&
                userRankLevelResolver.PlayerRankLevel.Position <= 3)
            {
                _myRankInfo.SetRankIndex(userRankLevelResolver.GetRankIndexSprite(
                    userRankLevelResolver.PlayerRankLevel.Position));
            }
            else
            {
                _myRankInfo.SetRankIndex(null);
            }
            userRankLevelResolver.RankReactiveProperty.Subscribe(icon =>
            {
              _myRankInfo.SetRankImage(icon);  
            });
            remoteResourceResolver.AvatarIconProperty.Subscribe((icon) =>
            {
                if (icon != null)
                {
                    _myRankInfo.SetAvatar(icon);
                }
            });
        }
        else
        {
            // With no rank level, the user's row shows only the nickname and avatar, and the rank
            // visuals are cleared.
            _myRankInfo.Load(RuntimeData.user.info.nickname, null, null, null);
            _myRankInfo.SetRankIndex(null);
            _myRankInfo.SetRankImage(null);
            remoteResourceResolver.AvatarIconProperty.Subscribe((icon) =>
            {
                if (icon != null)
                {
                    _myRankInfo.SetAvatar(icon);
                }
            });
        }

        _scroll.OnCreateOneItem = OnCreatItem;
        _scroll.OnClickOneItem  = OnClickRecordItem;

        // Rows are ordered by position.Value, so the scroll index follows rank order.
        List<RankingDataItem> ranks = players.Select(x => new RankingDataItem(x)).OrderBy(o=>o.data.position.Value)
            .ToList();
        // Filler count depends on the last row's Position. For example, 10 players ending at
        // position 10 add 40 blank items, for 50 rows in total. If there are no players, 50 blanks
        // are added.
        var maxPosition = ranks.Count > 0 ? ranks.LastOrDefault().data.Position : 0;
        for (int i = maxPosition; i <50; i++) ranks.Add(new RankingDataItem());
        _scroll.Initialize(ranks.ToList<ItemDataBase>());
        loading.SetActive(false);
    }

    private void OnCreatItem(UIScrollItemBase item)
    {
        var rankingItem = item as RankingItem;
        // Blank filler items carry null data, and they take the else branch below.
        PlayerScore data = (item.CurrentData as RankingDataItem).data;
        if (data != null)
        {
            rankingItem.Load(data, userRankLevelResolver.GetRankSprite(data.RankId));
            if (data.position.Value >= 1 && data.position.Value <= 3)
            {
                rankingItem.SetRankIndex(userRankLevelResolver.GetRankIndexSprite(data.position.Value));
            }
            else
            {
                rankingItem.SetRankIndex(null);
            }
        }
        else
        {
            // Passes null data with no rank sprite so a padding row is drawn empty.
            rankingItem.Load(data, null);
        }
    }

    private void OnClickRecordItem(int index)
    {
        Debug.Log($"Click Item {index}");
        // Clicks on blank filler rows are ignored because their data is null.
        PlayerScore data = (_scroll.ListItems[index].CurrentData as RankingDataItem).data;
        if (data != null)
        {
            mainPanel.SetActive(false);
            _playerInfo.gameObject.SetActive(true);
            // Old listeners are removed first so repeated clicks do not stack extra back handlers.
            _playerInfo.btnBack.onClick.RemoveAllListeners();
            _playerInfo.btnBack.onClick.AddListener(() =>
            {
                _playerInfo.gameObject.SetActive(false);
                mainPanel.SetActive(true);
            });
            // The request is not awaited, so the panel opens and gets its avatar before the player
            // details arrive.
            GetPlayerInfor(data.playerId).Forget();
            _playerInfo.SetImageAvatar((_scroll.ListItems[index] as RankingItem).AvatarSprite);
        }
    }
    
    
    private async UniTask GetPlayerInfor(int hostId)
    {
        loading.SetActive(true);
        // Loading is hidden whether or not the search returns a result. A null response leaves the
        // panel's previous contents in place.
        var respose = await User.SearchPlayerById(hostId);
        loading.SetActive(false);
        if (respose != null)
        {
            _playerInfo.SetInforPlayer(respose);
        }
    }

   private async UniTask Load()
   {
       var response = await RankLevel.GetPlayerRankingScoreList();
       players = response;
   }
}
