/*
 * Reports how much space Unity's asset-bundle cache occupies, either as a raw byte count or as a
 * colored text block scaled to GB, MB or KB with three decimals.
 */
using UnityEngine;

/// <summary>
/// 表示情報(Caching)
/// </summary>
public class DebugCachingInfo : MonoBehaviour
{
	public DebugCachingInfo(){}

    /// <summary>
    /// キャッシュの容量取得.
    /// </summary>
	/// <returns></returns>
	public long GetSize()
    {
        return Caching.spaceOccupied;
    }

    /// <summary>
    /// キャッシュ情報取得.
    /// </summary>
    /// <returns></returns>
    public string GetString()
	{
        string str = "[FFFF00]Caching[FFFFFF]\n";
	
        // In the macOS editor only the header line is returned, with no size.
        if (Application.platform != RuntimePlatform.OSXEditor)
        {
            // The unit is chosen by byte thresholds: for example, 1,572,864 bytes is below 1024³
            // but at least 1024², so it prints 1.500MB.
            if (Caching.spaceOccupied >= (1024 * 1024 * 1024))
            {
                str += string.Format("{0:F3}GB\n", (( (float)Caching.spaceOccupied / 1024.0f) / 1024.0f / 1024.0f));
            }
            else if (Caching.spaceOccupied >= (1024 * 1024))
            {
                str += string.Format("{0:F3}MB\n", (((float)Caching.spaceOccupied / 1024.0f)/1024.0f));
            }
            else
            {
                str += string.Format("{0:F3}KB\n", ((float)Caching.spaceOccupied / 1024.0f));
            }
        }

        return str;
    }
}
