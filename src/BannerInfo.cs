/*
 * Parses banner entries from a JSON node into a static cache of BannerData lists keyed by banner
 * type, and serves them back by type. Parse maps the key string to a BannerType, replaces that
 * type's list, then reads either a single object (ruby shop) or an array of objects (every other
 * key) found under that same key. BannerDataList and ImgUrlIndex only read the cache, so they
 * return null or an empty string until Parse has stored the requested type. The cache is one
 * static dictionary shared by all callers.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class BannerInfo
{
    /// <summary>
    /// The key both selects the banner type and names the child of bannerParams that is read, so
    /// bannerParams must be the parent object holding that key.
    /// </summary>
    public static void Parse(JsonNode bannerParams, string key)
    {
        if (m_DataDict == null)
        {
            m_DataDict = new Dictionary<BannerType, List<BannerData>>();
        }

        BannerType type = BannerType.Home;
        switch (key)
        {
            case "homeBanners" :
                type = BannerType.Home;
                break;
            case "loadScreenBanner" :
                type = BannerType.LoadingScreen;
                break;
            case "rubyShopBanner" :
                type = BannerType.RubyShop;
                break;
            case "battleCameraTips" :
                type = BannerType.BattleCameraTips;
                break;
            case "coopBattleTips" :
                type = BannerType.MultiCoopBattleTips;
                break;
            case "difficultyTips" :
                type = BannerType.DifficultyTips;
                break;
            // Any unrecognised key is filed as Home, so its entries replace whatever Home banners
            // were stored before.
            default :
                type = BannerType.Home;
                break;
        }

        // Each call starts a fresh list for the type, so parsing the same key again replaces
        // earlier banners instead of appending to them.
        m_DataDict[type] = new List<BannerData>();
        // The ruby shop key holds one banner object rather than an array, so it always yields a
        // list of exactly one entry.
        if (type == BannerType.RubyShop)
        {
            JsonNode bannerDataNode = bannerParams[key];
            BannerData data = new global::BannerData();
            data.ImageUrl = bannerDataNode["imgUrl"].Get<string>();
            // Optional fields are read only when present; absent ones keep BannerData's own
            // defaults, while imgUrl is read unconditionally.
            if (bannerDataNode["description"].Get<object>() != null)
            {
                data.Description = bannerDataNode["description"].Get<string>();
            }

            if (bannerDataNode["actionType"].Get<object>() != null)
            {
                data.LinkAction = (LinkActionType)bannerDataNode["actionType"].Get<long>();
            }

            if (bannerDataNode["actionCode"].Get<object>() != null)
            {
                data.ActionCode = bannerDataNode["actionCode"].Get<string>();
            }

            if (bannerDataNode["actionId"].Get<object>() != null)
            {
                data.ActionId = (int)bannerDataNode["actionId"].Get<long>();
            }

            // EndTime always keeps the raw string, but EndDate is set only when DateTime.TryParse
            // succeeds and stays null for an unparseable value.
            if (bannerDataNode["endDate"].Get<object>() != null)
            {
                data.EndTime = bannerDataNode["endDate"].Get<string>();
                data.EndDate = null;
                DateTime endDate;
                if (DateTime.TryParse(data.EndTime, out endDate))
                {
                    data.EndDate = endDate;
                }
            }

            m_DataDict[type].Add(data);
        }
        else
        {
            JsonNode bannerNodes = bannerParams[key];
            // Count is read once before the loop; each element is then fetched again through
            // bannerParams[key][i].
            for (int i = 0, count = bannerNodes.Count; i < count; i++)
            {
                JsonNode bannerDataNode = bannerParams[key][i];
                BannerData data = new global::BannerData();
                data.ImageUrl = bannerDataNode["imgUrl"].Get<string>();
                if (bannerDataNode["description"].Get<object>() != null)
                {
                    data.Description = bannerDataNode["description"].Get<string>();
                }

                if (bannerDataNode["actionType"].Get<object>() != null)
                {
                    data.LinkAction = (LinkActionType)bannerDataNode["actionType"].Get<long>();
                }

                if (bannerDataNode["actionCode"].Get<object>() != null)
                {
                    data.ActionCode = bannerDataNode["actionCode"].Get<string>();
                }

                if (bannerDataNode["actionId"].Get<object>() != null)
                {
                    data.ActionId = (int)bannerDataNode["actionId"].Get<long>();
                }

                if (bannerDataNode["endDate"].Get<object>() != null)
                {
                    data.EndTime = bannerDataNode["endDate"].Get<string>();
                    data.EndDate = null;
                    DateTime endDate;
                    if (DateTime.TryParse(data.EndTime, out endDate))
                    {
                        data.EndDate = endDate;
                    }
                }

                m_DataDict[type].Add(data);
            }
        }
    }

    public static List<BannerData> BannerDataList(BannerType type)
    {
        // Before any Parse call the dictionary is still null, so this returns null.
        if (m_DataDict != null && m_DataDict.ContainsKey(type))
        {
            List<BannerData> bannerData = m_DataDict[type];
            return bannerData;
        }

        return null;
    }

    /// <summary>
    /// With index defaulting to 0, this returns the first banner's image URL for the type.
    /// </summary>
    public static string ImgUrlIndex(BannerType type, int index = 0)
    {
        List<BannerData> bannerData = BannerDataList(type);
        // Returns an empty string rather than null when nothing is cached or the index is past the
        // end; for example, with two banners, index 2 fails Count > index and gives string.Empty.
        if (bannerData != null && bannerData.Count > 0 && bannerData.Count > index)
        {
            return bannerData[index].ImageUrl;
        }

        return string.Empty;
    }

    /// <summary>
    /// Created lazily by the first Parse call, and null until then.
    /// </summary>
    private static Dictionary<BannerType, List<BannerData>> m_DataDict = null;
}
