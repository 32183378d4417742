/// <summary>
/// The item categories that carry "new" badges in the store and the garage.
/// </summary>
public enum StoreItemType
{
    Bicycle,
    Avatar,
    Helmet
}
