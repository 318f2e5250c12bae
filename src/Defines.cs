/// <summary>
/// Called when a more-games download or image load ends: null for the list, else the item.
/// </summary>
public delegate void WebDownloadCallback(object arg);

/// <summary>
/// Swipe direction (ThreeCtrlManager).
/// </summary>
public enum MoveDir
{
    Up,
    Down,
    Left,
    Right,
}

/// <summary>
/// Indexes CrazyTimeAudioManager's clips {"crazytime", "crazytime", "timeCnt"}.
/// </summary>
public enum CrazyTimeSound
{
    Start,
    Loop,
    Countdown,
}
