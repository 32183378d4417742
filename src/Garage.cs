/// <summary>
/// A player's equipped gear plus the id lists of everything owned. Each use id is expected to
/// appear in the matching owned array.
/// </summary>
[System.Serializable]
public class Garage {
    /// <summary>
    /// ユーザーID
    /// </summary>
    public int userId;

    /// <summary>
    /// 使用アバター ID
    /// </summary>
    public int useAvatarId;

    /// <summary>
    /// 使用バイクID
    /// </summary>
    public int useBicycleId;

    /// <summary>
    /// 使用グローブID
    /// </summary>
    public int useGloveId;

    /// <summary>
    /// 使用ヘルメットID
    /// </summary>
    public int useHelmetId;

    /// <summary>
    /// 保有アイテム
    /// </summary>
    public UserItem[] items;

    /// <summary>
    /// 保有アバター
    /// </summary>
    public int[] avatarId;

    /// <summary>
    /// 保有バイク
    /// </summary>
    public int[] bicycleId;

    /// <summary>
    /// 保有ヘルメット
    /// </summary>
    public int[] helmetId;

    /// <summary>
    /// 保有グローブ
    /// </summary>
    public int[] gloveId;

    /// <summary>
    /// 0:MTB, 1:RB
    /// </summary>
    public int bicycleFrameChangeState;

    /// <summary>
    /// 4E8BB8
    /// </summary>
    public string bicycleFrameColor;
}
