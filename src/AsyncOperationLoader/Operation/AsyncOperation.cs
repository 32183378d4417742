namespace AsyncOperationLoader.Operation
{
    /// <summary>
    /// A running load as the loaders report it (named by files that alias it over Unity's).
    /// </summary>
    public abstract class AsyncOperation
    {
    }
}
