using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Reads of the PlayerPrefs-backed repositories: values are stored as strings, objects as JSON.
/// </summary>
public interface IReadOnlyPlayerPrefsRepository
{
    bool GetBool(string key, bool defaultValue);
    T Get<T>(string key, string defaultJson);
}

/// <summary>
/// Writes of the PlayerPrefs-backed repositories.
/// </summary>
public interface IPlayerPrefsRepository
{
    void SetBool(string key, bool value);
    void Set<T>(string key, T value);
}

/// <summary>
/// A repository that can copy its per-user data aside and put it back.
/// </summary>
public interface IRestorable
{
    void Backup();
    void Restore();
}

/// <summary>
/// Base of the repositories that keep their state in PlayerPrefs. The accessors are explicit, so
/// subclasses call them through the interfaces.
/// </summary>
public abstract class PlayerPrefsRepository : IReadOnlyPlayerPrefsRepository, IPlayerPrefsRepository
{
    bool IReadOnlyPlayerPrefsRepository.GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    /// <summary>
    /// A missing key reads as defaultJson.
    /// </summary>
    T IReadOnlyPlayerPrefsRepository.Get<T>(string key, string defaultJson)
    {
        return JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(key, defaultJson));
    }

    void IPlayerPrefsRepository.SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    void IPlayerPrefsRepository.Set<T>(string key, T value)
    {
        PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value));
        PlayerPrefs.Save();
    }
}
