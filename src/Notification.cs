using System;

/// <summary>
/// Notification data
/// </summary>
[Serializable]
public class Notification
{
    /// <summary>
    /// 通知の種類
    /// </summary>
    public string type;

    /// <summary>
    /// 通知の内容
    /// </summary>
    public string body;
}
