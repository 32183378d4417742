/// <summary>
/// One owned item stack. The id refers to the player's item list entry, and quantity is the count
/// held.
/// </summary>
[System.Serializable]
public class UserItem {
    /// <summary>
    /// ユーザーアイテムリストのID
    /// </summary>
    public int id;

    /// <summary>
    /// ユーザーが持つアイテムの数
    /// </summary>
    public int quantity;
}
