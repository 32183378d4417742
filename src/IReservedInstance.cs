/// <summary>
/// An object kept in an InstancePool: Init when taken out, Dispose when put back.
/// </summary>
public interface IReservedInstance
{
    void Init();

    void Dispose();
}
