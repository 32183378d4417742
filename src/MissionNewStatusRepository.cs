using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

/// <summary>
/// Keeps in PlayerPrefs the daily mission ids the player has already seen, plus per-user copies of
/// that list for switching users.
/// </summary>
public class MissionNewStatusRepository : PlayerPrefsRepository, IReadOnlyMissionStatusRepository
{
    private const string MissionContainerKey = "MissionContainer";
    private const string MissionDictionaryKey = "MissionContainerList";

    [Inject]
    public MissionNewStatusRepository()
    {
    }

    private int[] MissionContainer => ((IReadOnlyPlayerPrefsRepository)this).Get<int[]>(MissionContainerKey, "[]") ?? new int[0];

    private Dictionary<int, int[]> MissionDictionary =>
        ((IReadOnlyPlayerPrefsRepository)this).Get<Dictionary<int, int[]>>(MissionDictionaryKey, "{}") ?? new Dictionary<int, int[]>();

    public bool IsSeen(int missionId) => MissionContainer.Contains(missionId);

    /// <summary>
    /// Stores the given ids as the seen list.
    /// </summary>
    public void Set(int[] missionIds)
    {
        ((IPlayerPrefsRepository)this).Set<int[]>(MissionContainerKey, missionIds ?? new int[0]);
    }

    /// <summary>
    /// Restores the user's list only when no active list is stored (after DeleteData).
    /// </summary>
    public void Load(int userId)
    {
        if (!PlayerPrefs.HasKey(MissionContainerKey) && MissionDictionary.TryGetValue(userId, out var ids))
        {
            Set(ids);
        }
    }

    public void Save(int userId, int[] missionIds)
    {
        var dictionary = MissionDictionary;
        dictionary[userId] = missionIds ?? new int[0];
        ((IPlayerPrefsRepository)this).Set<Dictionary<int, int[]>>(MissionDictionaryKey, dictionary);
    }

    public void DeleteData()
    {
        PlayerPrefs.DeleteKey(MissionContainerKey);
    }
}
