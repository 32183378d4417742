namespace MasterConverter
{
    /// <summary>
    /// A master sheet converted to an asset (WELVOVEX.Master*Container).
    /// </summary>
    public interface IMasterContainer
    {
    }
}
