/*
 * Builds one map group panel of the map select screen: a title plus up to three PvPMapSelectMapUI
 * slots at the Left, Center and Right positions. Initialize groups the group's maps by
 * MultiBattleSharedLogic.GetMapDiff, sorts the difficulty values in ascending order and gives the
 * i-th smallest difficulty to position i. Map slots are created on first use, reused after that,
 * and hidden when unused. Clicks from any slot are forwarded through ClickCallback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using PvP;

/// <summary>
/// 地名選択画面のスクロール部分の枠
/// </summary>
public class PvPMapSelectScrollParts : MonoBehaviour
{
    /// <summary>本来ある値ではない、便宜上作る値</summary>
    private enum MapPosition
    {
        /// <summary>左</summary>
        Left,

        /// <summary>中央</summary>
        Center,

        /// <summary>右</summary>
        Right,

        /// <summary>位置数</summary>
        NumOfPosition
    }

    #region クラス内変数
    /// <summary>クリックした時のコールバック</summary>
    public Action<MapData> ClickCallback { private get; set; }

    /// <summary>タイトル</summary>
    private GarbezaUIText m_titleText;

    /// <summary>各位置</summary>
    private GameObject[] m_goMapPositions = new GameObject[(int)MapPosition.NumOfPosition];

    /// <summary>マップUI</summary>
    private PvPMapSelectMapUI[] m_mapUIs = new PvPMapSelectMapUI[(int)MapPosition.NumOfPosition];

    /// <summary>Initilaize出来るか</summary>
    private bool m_isCanInitialize = false;
    #endregion

    #region メソッド
    /// <summary>アタッチ時呼び出される</summary>
    private void Awake()
    {
        // The title and all three position objects are required; if one is missing, the component
        // stays uninitialized.
        if(!Utility.FindChildAndComponentNullCheck(gameObject, "TitleAll/Title", out m_titleText)) return;

        if(!Utility.FindChildNullCheck(transform, "LeftPosition", out m_goMapPositions[(int)MapPosition.Left]))return;
        if(!Utility.FindChildNullCheck(transform, "CenterPosition", out m_goMapPositions[(int)MapPosition.Center])) return;
        if(!Utility.FindChildNullCheck(transform, "RightPosition", out m_goMapPositions[(int)MapPosition.Right])) return;

        m_isCanInitialize = true;
    }

    /// <summary>生成</summary>
    /// <param name="parent">親</param>
    /// <param name="objName">オブジェクト名</param>
    public static PvPMapSelectScrollParts Create(GameObject parent, string objName = "MapBaseAll")
    {
        // Logs and returns null when the MapBaseAll prefab cannot be created.
        GameObject createObj = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/PvP/MapBaseAll");

        if(createObj == null)
        {
            Console.LogError("Miss PvPMapSelectScrollParts Create");
            return null;
        }

        PvPMapSelectScrollParts scrollParts = Utility.SetComponent<PvPMapSelectScrollParts>(createObj);

        return scrollParts;
    }

    /// <summary>初期化</summary>
    /// <param name="mapGroup">マップグループ</param>
    public void Initialize(MapGroupData mapGroup)
    {
        if(!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        if (mapGroup == null)
        {
            Console.LogError("mapGroup null");
            return;
        }

        m_titleText.Text = mapGroup.Name;
        
        // モード分けようがついてないが故、差し当たって難易度でわける
        Dictionary<int, List<MapData>> mapDiffDictionary = new Dictionary<int, List<MapData>>();

        // Maps with the same difficulty value share one list, in the order they appear in
        // mapGroup.Maps.
        for(int i = 0; i < mapGroup.Maps.Count; ++ i)
        {
            int mapDiff = MultiBattleSharedLogic.GetMapDiff(mapGroup.Maps[i].ModelId);

            if(mapDiffDictionary.ContainsKey(mapDiff) == false)
                mapDiffDictionary[mapDiff] = new List<MapData>();

            mapDiffDictionary[mapDiff].Add(mapGroup.Maps[i]);
        }

        // Example: difficulties 2, 0, 2 give the sorted keys [0, 2]. Difficulty 0 goes to Left
        // with shapeIndex 0, difficulty 2 (two maps) goes to Center with shapeIndex 1, and Right
        // is hidden. Difficulty values beyond the third are not shown.
        List<int> sortedMapDiffList = mapDiffDictionary.Keys.ToList();

        sortedMapDiffList.Sort();

        // 何番目か
        for(int i = 0; i < (int)MapPosition.NumOfPosition; ++ i)
        {
            if(i < sortedMapDiffList.Count)
            {
                if(m_mapUIs[i] != null)
                {
                    m_mapUIs[i].gameObject.SetActive(true);
                }
                else
                {
                    // Created lazily under the matching position object. The forwarding lambda
                    // reads ClickCallback at click time, so a later assignment still takes effect.
                    m_mapUIs[i] = PvPMapSelectMapUI.Create(m_goMapPositions[i]);
                    // ClickCallback設定
                    m_mapUIs[i].ClickCallback = (map) =>
                                                {
                                                    if(ClickCallback != null)
                                                        ClickCallback(map);
                                                };
                }

                // The position index is also the shapeIndex that picks the number sprite.
                m_mapUIs[i].Initialize(mapDiffDictionary[sortedMapDiffList[i]], i);
            }
            else
            {
                if(m_mapUIs[i] != null)
                    m_mapUIs[i].gameObject.SetActive(false);
            }
        }
    }
        #endregion  // メソッド
}
