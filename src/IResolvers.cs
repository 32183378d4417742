/// <summary>
/// Marks the rank resolver (UserRankResolver) among the app-wide bindings.
/// </summary>
public interface IRankingResolver
{
}

/// <summary>
/// Loads the images the server decides (backgrounds, the player's icon) (RemoteResourceResolver).
/// </summary>
public interface IResourceResolver
{
    UniTask Load();
}
