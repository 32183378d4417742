namespace AsyncOperationLoader.Operation
{
    /// <summary>
    /// A running load as the loaders report it.
    /// </summary>
    public abstract class AsyncOperation
    {
        public abstract bool isDone { get; }
        public abstract float progress { get; }
    }
}
