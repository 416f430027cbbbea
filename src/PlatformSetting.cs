/*
 * Maps a PlatformType to a one-letter code and reports a fixed platform.
 */
using UnityEngine;

public static class PlatformTypeExtension
{
    // 短縮名取得
    public static string ToStringShort(this PlatformType type)
    {
        string[] str = {
            "i",    // AppStore
            "a",    // Android
            "p",    // Amazon
        };

        // Indexes by the enum's numeric value, so any value outside 0 to 2 throws
        // IndexOutOfRangeException.
        return str[(int)type];
    }
}

public class GarbezaPlatformSetting {

    public static PlatformType GetPlatform()
    { 
        return PlatformType.android;
    }
}
