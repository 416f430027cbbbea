/*
 * Shows one map slot of the map select screen: number sprite, map name, size text, map texture,
 * and either two difficulty buttons or a single center button, each with a lock icon. Create
 * instantiates the MapDataAll prefab under a parent and attaches this component. Awake resolves
 * the children and wires each button to report a MapData from m_mapList through ClickCallback.
 * Initialize fills everything from a map list and starts an asynchronous texture load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PvP;

/// <summary>
/// 地名選択画面のマップ部分の箇所(地形画像含む)
/// </summary>
public class PvPMapSelectMapUI : MonoBehaviour
{
    /// <summary>Numのスプライト名</summary>
    private static readonly string[] NumSpriteNames = {"other_0028", "other_0029", "other_0030"};

    /// <summary>解除マップの画像の色</summary>
    private static readonly Color UnlockMapColor = new Color32(0x60, 0x60, 0x60, 0xFF);

    /// <summary>クリックした時のコールバック</summary>
    public Action<MapData> ClickCallback { private get; set; }
    
    #region クラス内変数
    /// <summary>Num</summary>
    private UISprite m_numSprite;

    /// <summary>地形画像</summary>
    private UITexture m_mapTexture;

    /// <summary>ローディングインジゲータ</summary>
    private GameObject m_goLoadingIndicator;

    /// <summary>マップ名</summary>
    private GarbezaUIText m_mapNameText;

    /// <summary>規模</summary>
    private GarbezaUIText m_mapSizeText;

    /// <summary>左ボタン</summary>
    private GarbezaUIButton m_leftButton;

    /// <summary>左ボタンのロックアイコン</summary>
    private GameObject m_goLeftLock;

    /// <summary>右ボタン</summary>
    private GarbezaUIButton m_rightButton;

    /// <summary>右ボタンのロックアイコン</summary>
    private GameObject m_goRightLock;

    /// <summary>中央ボタン</summary>
    private GarbezaUIButton m_centerButton;

    /// <summary>中央ボタンのロックアイコン</summary>
    private GameObject m_goCenterLock;

    /// <summary>マップリスト</summary>
    private List<MapData> m_mapList;

    /// <summary>Initilaize出来るか</summary>
    private bool m_isCanInitialize = false;

    /// <summary>シーン管理</summary>
    private GarbezaScreenManager ScreenManager { get { return Toolbox.Get<GarbezaScreenManager>(); } }
    
    /// <summary>システムテキスト管理</summary>
    private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }
    #endregion

    #region メソッド
    /// <summary>アタッチ時呼び出される</summary>
    private void Awake()
    {
        // Every child is required; the first one missing stops Awake and leaves the component
        // uninitialized.
        if(!Utility.FindChildAndComponentNullCheck(gameObject, "UPPartsAll/NumberAll/Num", out m_numSprite)) return;
        if(!Utility.FindChildAndComponentNullCheck(gameObject, "MapPartsAll/MapPosition", out m_mapTexture)) return;
        if(!Utility.FindChildNullCheck(transform, "MapPartsAll/IndicatorSprite", out m_goLoadingIndicator)) return;
        if(!Utility.FindChildAndComponentNullCheck(gameObject, "UPPartsAll/InfoAll/MapName", out m_mapNameText)) return;
        if(!Utility.FindChildAndComponentNullCheck(gameObject, "UPPartsAll/InfoAll/MapSize", out m_mapSizeText)) return;
        if(!Utility.FindChildAndComponentNullCheck(gameObject, "DownParts/LeftButton", out m_leftButton)) return;
        if(!Utility.FindChildNullCheck(transform, "DownParts/LeftLockAll", out m_goLeftLock)) return;
        if(!Utility.FindChildAndComponentNullCheck(gameObject, "DownParts/RightButton", out m_rightButton)) return;
        if(!Utility.FindChildNullCheck(transform, "DownParts/RightLockAll", out m_goRightLock)) return;
        if(!Utility.FindChildAndComponentNullCheck(gameObject, "DownParts/CenterButton", out m_centerButton)) return;
        if(!Utility.FindChildNullCheck(transform, "DownParts/CenterLockAll", out m_goCenterLock)) return;

        // Input is switched off on click and back on in the button's finish callback, so no other
        // touch is taken in between.
        m_leftButton.ClickCallback = (button) =>
                                     { ScreenManager.SetEventReceiver(false); };
        m_leftButton.FinishCallback = (button) =>
                                      {
                                        ScreenManager.SetEventReceiver(true);

                                        // The left button reports the first map of the list.
                                        if(ClickCallback != null && m_mapList != null)
                                            ClickCallback(m_mapList[0]);
                                      };

        m_rightButton.ClickCallback = (button) =>
                                      { ScreenManager.SetEventReceiver(false); };
        m_rightButton.FinishCallback = (button) =>
                                       {
                                        ScreenManager.SetEventReceiver(true);

                                        // The right button reports the second map, so it needs a
                                        // list of at least two entries, which is exactly when
                                        // Initialize shows it.
                                        if(ClickCallback != null && m_mapList != null)
                                            ClickCallback(m_mapList[1]);
                                       };

        m_centerButton.ClickCallback = (button) =>
                                       { ScreenManager.SetEventReceiver(false); };
        m_centerButton.FinishCallback = (button) =>
                                       {
                                        ScreenManager.SetEventReceiver(true);

                                        // The center button, shown for single-map lists, also
                                        // reports the first map.
                                        if(ClickCallback != null && m_mapList != null)
                                            ClickCallback(m_mapList[0]);
                                       };

        m_isCanInitialize = true;
    }

    /// <summary>破棄の時呼び出される</summary>
    private void OnDestroy()
    {
        // Cleared so that a texture load finishing after destruction returns early in its
        // callback.
        m_goLoadingIndicator = null;
        m_mapList = null;
    }

    /// <summary>生成</summary>
    /// <param name="parent">親</param>
    /// <param name="objName">オブジェクト名</param>
    public static PvPMapSelectMapUI Create(GameObject parent, string objName = "MapDataAll")
    {
        // Logs and returns null when the prefab object cannot be created.
        GameObject createObj = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/PvP/MapDataAll");

        if(createObj == null)
        {
            Console.LogError("Miss PvPMapSelectMapUI Create");
            return null;
        }

        PvPMapSelectMapUI mapUI = Utility.SetComponent<PvPMapSelectMapUI>(createObj);

        return mapUI;
    }

    /// <summary>初期化</summary>
    /// <param name="mapList">マップリスト</param>
    /// <param name="shapeIndex">形状インデックス</param>
    public void Initialize(List<MapData> mapList, int shapeIndex)
    {
        // mapList must contain at least one entry; the first entry supplies the name, size and
        // texture.
        if(!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }
        
        m_mapList = mapList;
        // shapeIndex is clamped to 0..2, so 5 selects other_0030 and -1 selects other_0028.
        shapeIndex = Mathf.Clamp (shapeIndex, 0, NumSpriteNames.Length-1);
        m_numSprite.spriteName = NumSpriteNames[shapeIndex];
        m_mapNameText.Text = mapList[0].Name;
        m_mapSizeText.Text = string.Format(SystemText.GetText("pvp_map_size_0001"), mapList[0].SizeText);
        // The indicator shows, and the old texture stays cleared, until the load callback arrives.
        m_goLoadingIndicator.SetActive(true);
        m_mapTexture.mainTexture = null;

        string bundleName = MapTextureCacheManager.ConvertMapIdToBundleName(mapList[0].ModelId);

        // The callback applies the texture only if its name still equals the bundle name of the
        // current first map. This stops a slower load from an earlier Initialize call from
        // overwriting a newer map's texture.
        MapTextureCacheManager.LoadMapTexture(bundleName, (texture) =>
                                                          {
                                                            if(m_goLoadingIndicator == null) return;

                                                            m_goLoadingIndicator.SetActive(false);
                                                            
                                                                if(m_mapList != null && MapTextureCacheManager.ConvertMapIdToBundleName(m_mapList[0].ModelId) == texture.name)
                                                                    m_mapTexture.mainTexture = texture;
                                                          });

        // With two or more maps, the left and right buttons show the first two, and any later
        // entries are not shown. A locked map gets an empty label, a disabled button and a visible
        // lock icon.
        if(mapList.Count > 1)
        {
            m_leftButton.gameObject.SetActive(true);
            m_leftButton.Text = (mapList[0].UnlockState) ? mapList[0].DiffName : string.Empty;
            m_leftButton.SetEnable(mapList[0].UnlockState, true);
            m_goLeftLock.SetActive(!mapList[0].UnlockState);
            m_rightButton.gameObject.SetActive(true);
            m_rightButton.Text = (mapList[1].UnlockState) ? mapList[1].DiffName : string.Empty;
            m_rightButton.SetEnable(mapList[1].UnlockState, true);
            m_goRightLock.SetActive(!mapList[1].UnlockState);
            m_centerButton.gameObject.SetActive(false);
            m_goCenterLock.SetActive(false);

            // The texture stays white if either map is unlocked and is tinted with UnlockMapColor
            // only when both are locked.
            if(mapList[0].UnlockState || mapList[1].UnlockState)
                m_mapTexture.color = Color.white;
            else
                m_mapTexture.color = UnlockMapColor;
        }
        else
        {
            // A single map uses the center button alone, with the same lock handling and tint
            // rule.
            m_leftButton.gameObject.SetActive(false);
            m_goLeftLock.SetActive(false);
            m_rightButton.gameObject.SetActive(false);
            m_goRightLock.SetActive(false);
            m_centerButton.gameObject.SetActive(true);
            m_centerButton.Text = (mapList[0].UnlockState) ? mapList[0].DiffName : string.Empty;
            m_centerButton.SetEnable(mapList[0].UnlockState, true);
            m_goCenterLock.SetActive(!mapList[0].UnlockState);

            if(mapList[0].UnlockState)
                m_mapTexture.color = Color.white;
            else
                m_mapTexture.color = UnlockMapColor;
        }
    }
        #endregion  // メソッド
}
