/// <summary>
/// Challenge ids as the server numbers them.
/// </summary>
public enum ChallengeId
{
}

/// <summary>
/// The state of the rider's subscription; anything but None is a paid member.
/// </summary>
public enum SubscriptionStatus
{
    None,
    Active,
    Cancelled
}

public enum Platforms
{
    None,
    Win,
    Mac,
    Linux,
    WebGL,
    Android,
    iOS
}

/// <summary>
/// What DownloadImageManager does to a downloaded image before it becomes a sprite.
/// </summary>
public enum ImageAction
{
    CROP,
    Resize
}

/// <summary>
/// Where a downloaded image is kept: None keeps it in memory only, Temp also in the temporary folder.
/// </summary>
public enum CacheType
{
    None,
    Temp
}

public enum DownloadStatus
{
    Notyet,
    Downloading,
    Succeeded,
    Failed
}

/// <summary>
/// Validation errors of the share ride form.
/// </summary>
public enum ErrorType
{
    StringLength,
    StringEmpty,
    ThumbnailWarning,
    ThumbnailFileSize,
    StartDateWarning,
    StartTimeWarning,
    MaxParticipant,
    MinParticipant,
    MinOverMax,
    NegativePoint,
    TimeFormat,
    TimeLimitConfig
}

/// <summary>
/// Calendar colours, one per city pair of the event series.
/// </summary>
public enum ExplainColors
{
    LDNYKS,
    RCHLDN,
    MKINYC,
    INSRCH,
    FRAPRS,
    YKSINS
}

/// <summary>
/// Values of UserData.type: 0 rides, 1 watches (ADMIN: the server-side spectator).
/// </summary>
public static class UserType
{
    public const int ADMIN = 1;
}

/// <summary>
/// Sound effects by clip.
/// </summary>
public enum SeClipPath
{
    SE_TAP
}
