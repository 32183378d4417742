using System;

/// <summary>
/// Base of the data records the server returns (ResultGame).
/// </summary>
[Serializable]
public class BaseData
{
}
