/*
 * Drives the character selection scene for solo, cooperative and PvP play. It decides how many
 * party slots there are, restores the saved party, and loads every character's models one per
 * frame through asset bundles. It then moves the models of slotted characters into the slots of
 * the selection screen. OnCreate builds the slot count, the saved ID list and the character data,
 * then requests a screen whose ready callback fixes the load order in m_LoadArray. OnInitialize
 * and OnStart return false until that callback and the loading state let them continue, and
 * OnUpdate keeps calling ABAsyncCharaDownloads until m_LoadListProgress reaches m_LoadListMax.
 * Button handlers branch on the play type to send requests, save the party through SceneTerminal
 * and change scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// キャラクター選択画面クラス
/// </summary>
public class SceneSelectCharacter : SceneBase
{
    /// <summary>
    /// Parents that hold each character's built models while they are not shown in a slot; filled
    /// by CreateCharaCacheObj and indexed with the same index as CharaDataList.
    /// </summary>
    private List<GameObject> m_CacheObjAll = null;				// キャラクター毎キャッシュオブジェクト
    /// <summary>
    /// Slot objects, one per selectable position (SelectMax), that receive the models moved out of
    /// the cache parents.
    /// </summary>
    private GameObject[] m_SelectObjAll = null;                         // キャラクターアタッチ用オブジェクト
    /// <summary>
    /// Particle controller found on each slot's unit child; restarted when a large unit is attached
    /// and restored in OnTerminate.
    /// </summary>
    private UnitParticleController[] m_UnitParticleControllerAll = null;
    /// <summary>
    /// Number of characters to load, the whole character list; loading is finished when
    /// m_LoadListProgress reaches it.
    /// </summary>
    private int m_LoadListMax = 0;
    /// <summary>
    /// Position within m_LoadArray of the next character to load; advanced only after that
    /// character's models are built.
    /// </summary>
    private int m_LoadListProgress = 0;

    private bool m_fLoadComplete = false;                               // ロードが全て完了したか
    private bool m_fScreenInitComplete = false;                         // スクリーンのアニメーションが完了したか
    /// <summary>
    /// Set when the saved party has no non-zero ID, so OnStart can fade in without waiting for any
    /// loading.
    /// </summary>
    private bool m_fSelectZero = false;
    /// <summary>
    /// Load order as indexes into CharaDataList: characters in slots first, in slot order, then the
    /// rest.
    /// </summary>
    private int[] m_LoadArray = null;
    /// <summary>
    /// Bundle names of the character being loaded, kept in a field so the download callback
    /// releases the same set.
    /// </summary>
    private string[] m_BundleNames = null;
    /// <summary>
    /// Set by OnUpdate one frame before it runs the fade-in itself, for the case where OnStart
    /// handed that job over.
    /// </summary>
    private bool m_fFrameWait = false;

    /// <summary>
    /// Set only in the screen ready callback; OnInitialize waits on it, and the attach and remove
    /// methods return early while it is null.
    /// </summary>
    private ScreenSingleSelectCharacter m_currentScreen = null;
    /// <summary>
    /// Chosen in OnCreate from the play type; CreateCharacters compares it with the current screen
    /// name so it skips building once another screen is shown.
    /// </summary>
    private string m_screenName = string.Empty;

    /// <summary>
    /// Picks the entry of GameConst.SELECT_CHARA_LIST_MAX that caps SelectMax; set by
    /// SetSelectCharaMax.
    /// </summary>
    private GameConst.SELECT_CHARA_MAX_TYPE m_selectType = GameConst.SELECT_CHARA_MAX_TYPE.DEF_NORMAL_SELECT_MAX;	// 編成最大値

    /// <summary>
    /// キャラクター最大値
    /// </summary>
    public int SelectCharacterMax
    {
        // Counts every character in the global list, which makes it the slot count before
        // SetSelectCharaMax caps it.
        get { return StaticGameVarbs.CharacterList.Count; }
    }

    /// <summary>
    /// ユニーク・キャラクター最大値
    /// </summary>
    public int UniqueCharacterMax
    {
        // Sizes the set of cache parents looked up in CreateCharaCacheObj.
        get { return StaticGameVarbs.UniqueCharacterList.Count; }
    }

    /// <summary>
    /// 編成キャラクター一覧
    /// </summary>
    public List<int> SelectCharaIds { get; set; }

    /// <summary>
    /// キャラクターデータ一覧
    /// </summary>
    public List<CharaDataSet> CharaDataList { get; set; }

    /// <summary>演出POP名</summary>
    private static string PartsName { get { return "AnchorSelectCharacter"; } }

    /// <summary>
    /// SelectMax
    /// </summary>
    public int SelectMax { get; private set; }

    /// <summary>
    /// 編成最大値タイプ
    /// </summary>
    public GameConst.SELECT_CHARA_MAX_TYPE SelectType { get { return m_selectType; } }

    /// <summary>
    /// False only when the extreme limit applies and the character count did not exceed it; see
    /// SetSelectCharaMax.
    /// </summary>
    public bool IsNowSelectCharaOver { get; private set; }

    /// <summary>
    /// true:キャラクター情報をキャッシュする
    /// </summary>
    public bool fCacheResources { get; set; }


    /// <summary>
    /// OnCreate
    /// </summary>
    protected override void OnCreate()
    {
        switch (StaticGameVarbs.NowPlayType)
        {
            case PlayType.Solo:
                // Page-view counters are raised per play type and host role; PvP raises none.
                PvCountSetter.SetIncrement(PvCountTypes.QuestSoloSelect);
                m_screenName = "ScreenSingleSelectCharacter";
                break;

            case PlayType.MultiCoop:
                if (StaticGameVarbs.IsMultiPlayerHost == true)
                {
                    PvCountSetter.SetIncrement(PvCountTypes.QuestCoopHostSelect);
                }
                else
                {
                    PvCountSetter.SetIncrement(PvCountTypes.QuestCoopGestSelect);
                }
                m_screenName = "ScreenMultiSelectCharacter";
                break;

            case PlayType.MultiPvp:
                // Only these three play types pick a screen; any other leaves m_screenName empty.
                m_screenName = "ScreenPvPSelectCharacter";
                break;
        }

        // フレームレートを60に変更
        Application.targetFrameRate = 60;
        StaticGameVarbs.SelectCharaId = 0;

        // SelectMax初期化
        SelectMax = SelectCharacterMax;
        // Must run before InitSelectCharacterIdList, which sizes the ID list from the capped
        // SelectMax.
        SetSelectCharaMax();            // プレイタイプにより編成数を変更

        // 編成最大値変更まで初期化できない
        InitSelectCharacterIdList();    // 編成キャラクター一覧作成
        // キャラクター情報設定
        SetCharacterParameter();

        // 読み込むScreenを指定
        ScreenManager.SetScreen(m_screenName, null, () =>
        {
            // The screen is used through the ScreenSingleSelectCharacter type whatever name was
            // loaded; a screen of any other type makes this null.
            var screen = ScreenManager.CurrentScreen as ScreenSingleSelectCharacter;
            // キャッシュアタッチキャラクター作成
            CreateCharaCacheObj();

            //ロード完了が
            if (m_fLoadComplete == true)
                return;
            // One entry per character; every entry starts at 0, which is also a valid
            // CharaDataList index.
            m_LoadArray = new int[StaticGameVarbs.CharacterList.Count];

            //編成データがち
            if (!CheckSelectIds(false)) 
            {
                // With no character in any slot, the load order is simply 0, 1, 2 and so on over
                // the character list.
                for (int i = 0; i < m_LoadArray.Length;i++ )
                    m_LoadArray[i] = i;

                // The screen is marked ready even with an empty party, so OnInitialize can go on
                // to start loading.
                m_currentScreen = screen;
                m_fScreenInitComplete = true;

                // A missing saved party produced an empty list; it is padded to SelectMax zeros so
                // that every slot exists as empty.
                if(SelectCharaIds.Count == 0)
                {
                    for (int i = 0; i < SelectMax; i++)
                        SelectCharaIds.Add(0);
                }

                m_fSelectZero = true;
                
                return;
            }

            // First pass: slot i gets -1 when it is empty, otherwise the CharaDataList index of
            // its character, and the screen shows that character's parameters at once.
            for(int i = 0;i < SelectCharaIds.Count;i++)
            {
                if(SelectCharaIds[i] == 0)
                {
                    m_LoadArray[i] = -1;

                    continue;
                }

                for(int j = 0; j < CharaDataList.Count;j ++)
                {
                    if (CharaDataList[j].Status.Chara.Id != SelectCharaIds[i])
                        continue;

                    screen.SetPrmUpdate(CharaDataList[j], i);
                    
                    m_LoadArray[i] = j;
                }
            }

            // Second pass builds the final order: slots that found a character keep its index, and
            // every other entry takes the lowest CharaDataList index not used yet. Example with
            // three characters and SelectCharaIds [ID at index 2, 0]: the first pass gives [2, -1,
            // 0], and this pass turns it into [2, 0, 1].
            List<int> LoadIndex = new List<int>();
            for(int i = 0; i < m_LoadArray.Length;i++)
            {
                // Entries past the slot count are always reassigned, even though they still hold
                // their initial 0.
                if(i < SelectCharaIds.Count && m_LoadArray[i] != -1)
                {
                    LoadIndex.Add(m_LoadArray[i]);

                    continue;
                }

                for(int j = 0; j < CharaDataList.Count;j ++)
                {
                    if (LoadIndex.Contains(j))
                        continue;

                    m_LoadArray[i] = j;
                    LoadIndex.Add(j);

                    break;
                }
            }
            LoadIndex = null;

            // Set last, so OnInitialize only begins loading once the order is complete.
            m_currentScreen = screen;
            m_fScreenInitComplete = true;
        });

        // サウンドパラメータの更新
        Sound.SetStateParameter("menu", "sally");
        // Sets the time-of-day sound state from the home background; an unknown background type is
        // only logged.
        switch (StaticGameVarbs.ServiceStatus.HomeBgType)
        {
            case BGType.DEF_MORNING:
                Sound.SetStateParameter("time", "morning");
                break;

            case BGType.DEF_DAYTIME:
                Sound.SetStateParameter("time", "day");
                break;

            case BGType.DEF_NIGHTTIME:
                Sound.SetStateParameter("time", "night");
                break;

            default:
                Console.LogError("StaticGameVarbs.ServiceStatus.HomeBgType == Not Id!");
                break;
        }
    }

    /// <summary>
    /// 「initialize」　Startの前
    /// </summary>
    /// <returns>falseの場合処理がここでとまる</returns>
    protected override bool OnInitialize()
    {
        // Returning false holds the scene here until the screen ready callback in OnCreate has set
        // m_currentScreen.
        if (m_currentScreen == null)
            return false;

        Console.Log("SceneSingleSelectCharacter OnInitialize");

        // Reset so that the resource check below decides it afresh.
        m_fLoadComplete = false;

        // リソースチェック
        if (CharaResourceData.CharacterListAllModelResourceCheck(AnimationType.Idle) == true)
        {
            // 全リソースロード済み
            m_fLoadComplete = true;
            // キャッシュアタッチキャラクター作成
            for (int i = CharaDataList.Count, j = 0; j < i; ++j)
            {
                // Everything is already in memory, so every character is built at once instead of
                // one per frame.
                CreateCharacters(j);
            }

            // Attaches each slotted character to its slot; an empty slot holds ID 0 and is not
            // attached.
            for (int i = 0; i < SelectCharaIds.Count; ++i)
            {
                for (int j = 0; j < CharaDataList.Count; ++j)
                {
                    if (CharaDataList[j].Status.Chara.Id != SelectCharaIds[i])
                        continue;

                    SetAttachModelAndPrm(SelectCharaIds[i], i);
                }
            }

            m_currentScreen.DecisionBtnUpdate();
            // OnStart will find both flags set and fade in directly.
            m_fScreenInitComplete = true;

            return true;
        }

        // 読み込み数取得
        m_LoadListMax = StaticGameVarbs.CharacterList.Count;
        // Loading starts from the first entry of the order built in the screen ready callback.
        m_LoadListProgress = 0;

        // Higher frame rate while models load; it returns to 30 when loading ends or the scene is
        // left.
        Application.targetFrameRate = 60;

        // In this branch only the bundle name list is built and no download starts here; OnUpdate
        // makes the first call on the following frames.
        if (CharaResourceData.AllModelResourceCheck() == true)
        {
            StaticGameVarbs.AsyncCharaDetailsBundleNames = StaticGameVarbs.CreateAsyncAttachWeaponBundleNames();
            return true;
        }

        // 最初のキャラクターのロード開始
        ABAsyncCharaDownloads(m_LoadArray[m_LoadListProgress], StaticGameVarbs.AsyncCharaDetailsBundleNames);

        return true;
    }

    /// <summary>
    /// 「Start」　Initializeの後に呼ばれる
    /// </summary>
    /// <returns>falseの場合processを止める</returns>
    protected override bool OnStart()
    {
        // Returning false waits for the screen ready callback, or for the all-loaded path of
        // OnInitialize.
        if (m_fScreenInitComplete == false)
            return false;

        // With an empty party, or with the screen ready and everything loaded, the fade-in runs
        // now; && binds tighter than ||, so the last two flags are tested together.
        if (m_fSelectZero == true || m_fScreenInitComplete == true && m_fLoadComplete == true)
        {
            // The fade resumes only after the tutorial check reports, first opening the tips view
            // when one was loaded; the frame rate drops to 30 at that point.
            CheckTutorial((isTipsOpen) =>
            {
                if (isTipsOpen == true)
                {
                    ScreenMaskFade.FadeResume(FadeType.NoneSelected, () =>
                    {
                        Toolbox.Get<DescriptionViewManager>().ShowOpen();
                    });
                }
                else
                {
                    ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
                }
                Application.targetFrameRate = 30;
            });
        }
        else
        {
            // Clearing the flag hands the fade-in over to OnUpdate, which runs it once loading
            // allows.
            m_fScreenInitComplete = false;
        }

        return true;
    }

    /// <summary>
    /// Runs each frame: it advances loading and runs the deferred fade-in. m_fFrameWait is set
    /// after the fade check, so the fade it triggers happens on the next update. It is set once
    /// loading is complete, or once progress is one past the party size (count == progress - 1),
    /// for example with two slots after three characters are built.
    /// </summary>
    protected override void OnUpdate()
    {
        // One step per frame; the call returns at once while a bundle is downloading, so the same
        // index is requested again until its character is built.
        if (m_fLoadComplete == false)
        {
            // 引数はインデックス
            ABAsyncCharaDownloads(m_LoadArray[m_LoadListProgress], StaticGameVarbs.AsyncCharaDetailsBundleNames);
        }

        // ロードが全て完了したらタイマーに入る
        if(m_fFrameWait == true && m_fScreenInitComplete == false)
        {
            // Same fade-in as in OnStart; setting m_fScreenInitComplete right after keeps it from
            // running on later frames.
            CheckTutorial((isTipsOpen) =>
            {
                if (isTipsOpen == true)
                {
                    ScreenMaskFade.FadeResume(FadeType.NoneSelected, () =>
                    {
                        Toolbox.Get<DescriptionViewManager>().ShowOpen();
                    });
                }
                else
                {
                    ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
                }
                Application.targetFrameRate = 30;
            });
            m_fScreenInitComplete = true;
        }

        // キャラクターの片方のタイミング次第でロックが掛かるのでそれの対策
        if( (m_fScreenInitComplete == false && m_fLoadComplete == true) ||
            SelectCharaIds.Count == m_LoadListProgress - 1)
            m_fFrameWait = true;
    }

    protected override bool OnTerminate()
    {
        // Restores the scale of each slot's unit particles before the models and screen are
        // released.
        for(int i = 0; i < m_UnitParticleControllerAll.Length;i++)
            m_UnitParticleControllerAll[i].DetachReinstateScale();

        // キャッシュは残しつつ、その他は解放して終了
        CharaResourceData.NowModelSeveCache(CharaDataList);
        // モデル以外を開放して終了
        CharaResourceData.SceneReleaseAllCharaResource();

        // スクリーンを解放
        ScreenManager.ClearScreen(null);

        return (true);
    }

    /// <summary>
    /// AssetBundle
    /// </summary>
    /// <param name="index">キャラクターインデックス</param>
    /// <param name="AsyncBundleNames"></param>
    /// <returns></returns>
    bool ABAsyncCharaDownloads(int index, List<Dictionary<string, int>> AsyncBundleNames)
    {
        // While another download runs, or after the last character, the current completion state
        // is returned and nothing else happens.
        if (AssetBundleManager.IsDownloading || m_LoadListProgress >= m_LoadListMax)
            return m_fLoadComplete;

        // index is a CharaDataList index taken from m_LoadArray; the same index picks its bundle
        // set and its cache parent.
        m_BundleNames = AsyncBundleNames[index].Keys.ToArray();

        // 既にダウンロード完了している場合、すぐにコールバックを呼ぶ
        if (CharaDataList[index].Resource != null &&
            CharaDataList[index].Resource.Model != null &&
            CharaDataList[index].Resource.Model.WeaponR != null)
        {
            // A model that already has a right-hand weapon needs no download and is built straight
            // away.
            CreateCharacters(index);

            // If the character is in a slot, only its first matching slot receives the models,
            // because of the break.
            if(SelectCharaIds != null)
            {
                for (int i = 0; i < SelectCharaIds.Count; i++)
                {
                    if (SelectCharaIds[i] == CharaDataList[index].Status.Chara.Id)
                    {
                        SetAttachModelAndPrm(SelectCharaIds[i], i);
                        m_currentScreen.DecisionBtnUpdate();
                        break;
                    }
                }
            }

            // Moving on only after a character is built is what makes OnUpdate request the next
            // entry of m_LoadArray.
            m_LoadListProgress++;

            // On the last character, loading ends and the frame rate returns to 30.
            if (m_LoadListProgress == m_LoadListMax)
            {
                m_fLoadComplete = true;
                Application.targetFrameRate = 30;
            }
        }
        // まだの場合、ダウンロードしてからコールバックを呼ぶ
        else
        {
            // Building waits until DownloadCount reaches DownloadCountMax, that is, until the
            // whole set has arrived. On failure nothing changes, so m_LoadListProgress stays where
            // it is and a later call from OnUpdate asks for the same index again.
            AssetBundleManager.Download(m_BundleNames,
                (bundle) =>
                {
                    // AssetBundleが同時にダウンロード出来る数は1つなので、AssetBundleが全てダウンロード完了したか確認
                    if (AssetBundleManager.DownloadCount == AssetBundleManager.DownloadCountMax)
                    {
                        CreateCharacters(index);

                        // オブジェクト化したので、AssetBundleはすぐに開放する
                        AssetBundleManager.Release(m_BundleNames);

                        if(SelectCharaIds != null)
                        {
                            for (int i = 0; i < SelectCharaIds.Count; i++)
                            {
                                if(SelectCharaIds[i] == CharaDataList[index].Status.Chara.Id)
                                {
                                    SetAttachModelAndPrm(SelectCharaIds[i], i);
                                    m_currentScreen.DecisionBtnUpdate();
                                    break;
                                }
                            }
                        }

                        m_LoadListProgress++;

                        if (m_LoadListProgress == m_LoadListMax)
                        {
                            m_fLoadComplete = true;
                            Application.targetFrameRate = 30;
                        }
                    }
                },
                // ダウンロード失敗時は何もしない
                () =>
                {

                },
                // AB化したファイルの拡張子は.bndlに決め打ちする。
                ".bndl");
        }

        // Both OnInitialize and OnUpdate ignore this value; progress is tracked through the
        // fields.
        return m_fLoadComplete;
    }
    /// <summary>
    /// 編成キャラクターIDリスト
    /// </summary>
    public void InitSelectCharacterIdList()
    {
        // ユーザー編成キャラクター
        List<int> selectCharacter = UserSelectCharaData.LoadSelectChara();

        // With no saved party the list stays empty; the screen ready callback pads it with zeros
        // later.
        if (selectCharacter == null)
        {
            SelectCharaIds = new List<int>();
            return;
        }

        // 編成キャラクター一覧作成
        SelectCharaIds = new List<int>();
        // The list always ends up with exactly SelectMax entries: extra saved IDs are dropped and
        // missing ones become 0. Example with SelectMax 3: saved [5, 0] becomes [5, 0, 0], and
        // saved [5, 7, 9, 4] becomes [5, 7, 9].
        for (int i = 0; i < SelectMax; i++)
        {
            if (selectCharacter.Count > i && selectCharacter[i] != 0)
                SelectCharaIds.Add(selectCharacter[i]);
            else
                SelectCharaIds.Add(0);
        }
        return;
    }

    /// <summary>
    /// キャラクターの各種パラメータセット
    /// </summary>
    /// <returns></returns>
    private bool SetCharacterParameter()
    {
        // Builds the list only when none exists, so a list assigned before OnCreate is kept.
        if (CharaDataList == null)
        {
            // キャラクター情報設定
            CharaDataList = new List<CharaDataSet>();
            SetShowCharacterData();
        }

        return true;
    }

    /// <summary>
    /// キャラクター毎キャッシュオブジェクト作成
    /// </summary>
    /// <returns></returns>
    private bool CreateCharaCacheObj()
    {
        // 親アタッチオブジェクト取得
        GameObject rootObj = ScreenManager.GetGameObject(PartsName);
        // Any lookup failure returns false at once and leaves the arrays partly filled.
        if (rootObj == null)
            return false;

        // サイズ分確保
        m_SelectObjAll = new GameObject[SelectMax];
        m_UnitParticleControllerAll = new UnitParticleController[SelectMax];
        m_CacheObjAll = new List<GameObject>();

        // サイズ分キャッシュを確保
        for (int i = 0; i < SelectMax; i++)
        {
            // Slot objects are found by a numbered path starting at 01; for example, slot index 0
            // uses PU_All_01 and its unit child 3DUnit_l_01.
            bool b = Utility.FindChildNullCheck(rootObj.transform, GameConst.FILE_DEF_PATH + string.Format("/PlayerAll/PU_All_{0,0:D2}", i + 1), out m_SelectObjAll[i]);
            if (!b)
                return false;

            GameObject obj;

            b = Utility.FindChildNullCheck(m_SelectObjAll[i].transform, string.Format("3DUnit_l_{0,0:D2}", i + 1), out obj);
            // Both checks run before the combined test, and the slot is accepted only if the unit
            // child and its particle controller were both found.
            bool c = Utility.ComponentNullCheck<UnitParticleController>(obj, out m_UnitParticleControllerAll[i]);
            if (!b || !c)
                return false;
        }

        {
            GameObject obj = null;

            // キャラクター最大 - ユニークキャラID
            for (int i = 0; i < UniqueCharacterMax; i++)
            {
                // Cache parents use a separate numbered path, one per unique character, and each
                // is added to the list only once.
                bool b = Utility.FindChildNullCheck(rootObj.transform, GameConst.FILE_DEF_PATH + string.Format("/PlayerAll/Cache/PU_All_{0,0:D2}", i + 1), out obj);
                if (!b)
                    return false;
                if (!m_CacheObjAll.Contains(obj))
                    m_CacheObjAll.Add(obj);
            }
        }

        return true;
    }

    /// <summary>
    /// キャラクター達を生成
    /// </summary>
    /// <param name="index">キャラクターインデックス</param>
    /// <returns></returns>
    bool CreateCharacters(int index)
    {
        // 親アタッチオブジェクト取得
        GameObject rootObj = ScreenManager.GetGameObject(PartsName);
        // Skips building when the UI root is missing or another screen has replaced this scene's
        // screen, for example when a download finishes after the player has left.
        if (rootObj == null || m_screenName != ScreenManager.CurrentScreenName)
            return false;

        // The cache parent is activated so that the models created under it are live.
        m_CacheObjAll[index].SetActive(true);

        if (CharaDataList.Count <= index)
            return false;
        CharaResourceData resData = CharaDataList[index].Resource;


        // モデル作成
        CharaStatusData statusData = CharaDataList[index].Status;

        int charaId = statusData.Chara.Id;

        // Builds the body, costume and weapon under the cache parent, replacing the resource read
        // from CharaDataList just above.
        resData = modelCreator.CreateCharacterCacheModelNoneAdd2D(
                                                                statusData.Chara.Id,
                                                                m_CacheObjAll[index].transform,
                                                                statusData.Chara.ModelId,
                                                                statusData.Costume.ModelId,
                                                                statusData.Weapon.ModelId,
                                                            AnimationType.Idle, IdleAnimType.None);

        // ユニットモデル
        resData.UnitModel = modelCreator.CreateCacheUnitAdd2D(m_CacheObjAll[index].transform, statusData.Chara.Id, BattleSide.Player, statusData.Unit.ModelId);

        // 影付キャラモデル
        resData.ShadowModel = modelCreator.CreateShadowAdd2D(m_CacheObjAll[index].transform, statusData.Chara.Id);

        // キャラクターアニメーション
        resData.CharaAnim = StaticGameVarbs.CharacterResourceDict[charaId].CharaAnim;

        // ユニットアニメーション
        resData.UnitAnim = StaticGameVarbs.CharacterResourceDict[charaId].UnitAnim;


        // Body and weapon start visible, while unit and shadow stay hidden until
        // SetAttachModelAndPrm moves them into a slot and activates them.
        resData.Model.Body.SetActive(true);
        resData.Model.SetWeaponActive(true);

        resData.UnitModel.SetActive(false);

        // 影は初期非表示
        resData.ShadowModel.SetActive(false);

        // レイヤー設定
        Utility.SetLayerRecursively(m_CacheObjAll[index], "GUI");

        // Stored back so that later checks, such as the weapon test in ABAsyncCharaDownloads, see
        // the built model.
        CharaDataList[index].Resource = resData;

        return true;
    }

    /// <summary>
    /// キャラクターのデータ設定
    /// </summary>
    private void SetShowCharacterData()
    {
        // Always starts a fresh list in the order of StaticGameVarbs.CharacterList, so list
        // indexes match character list indexes.
        CharaDataList = new List<CharaDataSet>();

        for (int i = 0; i < StaticGameVarbs.CharacterList.Count; ++i)
        {
            // Each entry pairs a character's status with a resource: the shared one from
            // CharacterResourceDict when present, otherwise a new empty one with no model yet.
            CharaDataSet copy = new CharaDataSet();

            // キャラクター情報read
            copy.Status = StaticGameVarbs.CharacterList[i];

            // キャラクターリソースReadが完了しているか
            if (StaticGameVarbs.CharacterResourceDict == null || StaticGameVarbs.CharacterResourceDict.ContainsKey(copy.Status.Chara.Id) == false)
            {
                // キャラクターリソースインスタンス初期化
                copy.Resource = new CharaResourceData();
            }
            else
            {
                // キャラクターリソース取得
                copy.Resource = StaticGameVarbs.CharacterResourceDict[copy.Status.Chara.Id];
            }

            // 各キャラクター情報更新
            CharaDataList.Add(copy);
        }
    }

    /// <summary>
    /// 選んだキャラをアタッチする。
    /// </summary>
    /// <param name="CharaId">選んだキャラIndex</param>
    /// <param name="SelectId">選んだキャラ描画位置Index</param>
    public void SetAttachModelAndPrm(int CharaId, int SelectId)
    {
        // Does nothing until the screen is ready.
        if (m_currentScreen == null)
            return;

        // CharaId is a character ID looked up with GetCharaIdData; dataIndex is its position in
        // CharaDataList and picks the cache parent.
        CharaDataSet data = GetCharaIdData(CharaId);
        int dataIndex = CharaDataList.IndexOf(data);

        if (data == null)
            Console.LogError("CharaDictionary Index Error");

        // パラメーターの追加
        m_currentScreen.SetPrmUpdate(data, SelectId);
        m_currentScreen.SetIndicatorActive(SelectId, false);

        // Modelのアタッチはupdateのタイミングじゃないと出来ないので回りくどいけどこの実装でお願い
        for (int cacheloop = 0; cacheloop < m_CacheObjAll[dataIndex].transform.childCount; cacheloop++)
        {
            // Each cache child is matched against each slot child by name. A slot child containing
            // 3DPlayer takes a child containing cos_; one containing 3DUnit_ plus the second
            // underscore-separated part takes the child with uni_ plus that part; one containing
            // 3DShadow takes a child containing shadow.
            Transform CacheObjPrm = m_CacheObjAll[dataIndex].transform.GetChild(cacheloop);

            for (int selectloop = 0; selectloop < m_SelectObjAll[SelectId].transform.childCount; selectloop++)
            {
                Transform SelectObjPrm = m_SelectObjAll[SelectId].transform.GetChild(selectloop);
                // A slot child whose name has no underscore splits into fewer than two parts and
                // is skipped.
                var tempString = SelectObjPrm.name.Split('_');
                if (tempString.Length < 2)
                    continue;

                // 下記文字列が一緒の場合親の子に持たせる。
                if ((SelectObjPrm.name.Contains("3DPlayer") && CacheObjPrm.name.Contains("cos_")) ||
                    (SelectObjPrm.name.Contains("3DUnit_" + tempString[1]) && CacheObjPrm.name.Contains("uni_" + tempString[1])) ||
                    (SelectObjPrm.name.Contains("3DShadow") && CacheObjPrm.name.Contains("shadow")))
                {
                    // With false as the second argument, the child keeps its local position,
                    // rotation and scale relative to the new slot parent.
                    CacheObjPrm.SetParent(SelectObjPrm, false);
                    CacheObjPrm.gameObject.SetActive(true);

                    // The unit's particles are restarted only when the size part of the slot name
                    // equals the large size string.
                    if (tempString[1] == UnitData.GetSizeStringLower(UnitData.SIZE.LAEGE))
                    {
                        m_UnitParticleControllerAll[SelectId].ReInitialize();
                        m_UnitParticleControllerAll[SelectId].Play(0);
                    }

                    // The moved child leaves the cache parent, so the next child shifts down into
                    // this index; the decrement cancels the loop's increment so that no child is
                    // skipped.
                    cacheloop--;
                }
            }
        }

        // 再生処理
        data.Resource.CharaAnim.Play(AnimationType.Idle);
        // Both animations restart in Idle once the models are in place.
        data.Resource.UnitAnim.Play(AnimationType.Idle);
    }

    /// <summary>
    /// 選んだキャラのアタッチを外す。
    /// </summary>
    /// <param name="CharaId">選んだキャラIndex</param>
    /// <param name="SelectId">選んだキャラ描画位置Index</param>
    public void RemoveAttachModelAndPrm(int CharaId, int SelectId)
    {
        if (m_currentScreen == null)
            return;

        CharaDataSet data = GetCharaIdData(CharaId);
        // Same lookup as in SetAttachModelAndPrm; the cache parent at dataIndex receives the
        // models back.
        int dataIndex = CharaDataList.IndexOf(data);

        if (data == null)
            Console.LogError("CharaDictionary Index Error");

        // 描画位置のModelをキャッシュへ戻す
        for (int scrollloop = 0; scrollloop < m_SelectObjAll[SelectId].transform.childCount; scrollloop++)
        {
            Transform childScroll = m_SelectObjAll[SelectId].transform.GetChild(scrollloop);

            // Slot children with nothing attached, and the HitRect child, are left alone.
            if (childScroll == null || childScroll.childCount == 0 || childScroll.name == "HitRect")
                continue;
            // Only the first child of each slot child is moved back and hidden.
            Transform childsparent = childScroll.GetChild(0);
            Transform parent = m_CacheObjAll[dataIndex].transform;
            childsparent.SetParent(parent, false);
            childsparent.gameObject.SetActive(false);
        }

        // The screen clears the slot's shown parameters after the models have left it.
        m_currentScreen.SetPrmReset(data, SelectId);

        return;
    }

    /// <summary>
    /// 通常シーン移動
    /// </summary>
    ///
    public virtual void DefaultPopSceneButton()
    {
        // The party is saved and the scene left only inside the fade's completion callback.
        ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 0.3f, 0.3f, true, () =>
        {
            SceneTerminal();
            SceneManager.PopScene();
        });
    }

    /// <summary>
    /// 「決定」ボタンが押された場合
    /// </summary>
    public void SendCharaHelperDoneButton()
    {
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.SendCharaHelper, string.Empty);
    }

    /// <summary>
    /// キャラクター情報詳細ボタンが押された場合
    /// </summary>
    public void SendCharacterDetailButton()
    {
        ScreenMaskFade.Run(FadeType.Normal, Color.black, 0.0f, 0.3f, 1.0f, 0.3f, true, () =>
        {
            // アイテムのダウンロードをしておく
            var dict = new Dictionary<string, int>();
            // Collects every costume, weapon and unit icon ID missing from the icon cache; using
            // them as dictionary keys removes duplicates, and every key is stored with 1.
            for (int idx = 0; idx < StaticGameVarbs.CharacterList.Count; idx++)
            {
                var CharacterList = StaticGameVarbs.CharacterList[idx];
                if (!IconCacheLoader.AllCacheDict.ContainsKey(CharacterList.Costume.IconId))
                {
                    dict[CharacterList.Costume.IconId] = 1;
                }

                if (!IconCacheLoader.AllCacheDict.ContainsKey(CharacterList.Weapon.IconId))
                {
                    dict[CharacterList.Weapon.IconId] = 1;
                }

                if (!IconCacheLoader.AllCacheDict.ContainsKey(CharacterList.Unit.IconId))
                {
                    dict[CharacterList.Unit.IconId] = 1;
                }
            }

            SceneTerminal();

            // The global list is replaced only when something is missing; an empty dictionary
            // leaves the previous list untouched.
            if (dict.Count != 0)
                StaticGameVarbs.ItemBundleNameList = dict;

            SceneManager.PushScene("SceneCharacterStatus", null);
        });
    }

    /// <summary>
    /// 編成した分の配列が揃っているかをチェック
    /// </summary>
    /// <param name="isNothing">true:"0"のチェック false:"0"以外のチェック</param>
    /// <returns>true:揃っている</returns>
    public bool CheckSelectIds(bool isNothing = true)
    {
        // With isNothing true, the result is true only when no slot is 0, which includes an empty
        // list. With isNothing false, it is true when at least one slot is non-zero and false for
        // an empty list. Example [3, 0]: the first mode gives false and the second gives true.
        if (isNothing == true)
        {
            for (int i = 0; i < SelectCharaIds.Count; i++)
            {
                if (SelectCharaIds[i] == 0)
                    return false;
            }

            return true;
        }

        for (int i = 0; i < SelectCharaIds.Count; i++)
        {
            if (SelectCharaIds[i] != 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// 友達編成最終確認シーンに移動
    /// </summary>
    public void SceneChangeSelectFriendLastConf()
    {
        ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 0.7f, 0.3f, true, () =>
        {
            // The friend confirmation scene is pushed at the end of the fade.
            SceneManager.PushScene("SceneSelectFriendLastConf", null);
        });
    }

    /// <summary>
    /// キャラクターidからキャラクターデータ取得
    /// </summary>
    /// <param name="charaId">キャラクターID</param>
    public CharaDataSet GetCharaIdData(int charaId)
    {
        // キャラクター情報取得
        for (int i = 0; i < CharaDataList.Count; ++i)
        {
            // Linear search that returns the first match, or null when the ID is not in the list.
            if (CharaDataList[i].Status.Chara.Id == charaId)
                return CharaDataList[i];
        }

        return null;
    }

    /// <summary>
    /// マルチ編成完了
    /// </summary>
    public void MultiSendDoneButton()
    {
        if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop)
        {
            // Only a cooperative host with an empty passcode for the current play type sends
            // LobbyName; guests and hosts with a passcode send LobbyNames. Other play types send
            // nothing.
            if (StaticGameVarbs.IsMultiPlayerHost == true && StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType] == string.Empty)
                Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.LobbyName, string.Empty);

            else
                Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.LobbyNames, string.Empty);
        }
    }

    /// <summary>
    /// マルチシーン移行前スクリーン初期化(terminate系統一用)
    /// </summary>
    public void MultiSceneTerminal()
    {
        // Reached for both cooperative and PvP play through SceneTerminal; an error is logged when
        // the current screen is not of the multi screen type.
        ScreenMultiSelectCharacter multiScreen = m_currentScreen as ScreenMultiSelectCharacter;
        if (multiScreen == null)
            Console.LogError("currentScreen as ScreenMultiSelectCharacter null");
        multiScreen.CloseKeyboard();
    }

    /// <summary>
	/// マルチシーン移動
    /// </summary>
    public void MultiSceneChange()
    {
        // Host and guest go to different scenes with different fade timings; both turn the
        // screen's event receiver back on before pushing.
        if (StaticGameVarbs.IsMultiPlayerHost == true)
        {
            ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 0.7f, 0.3f, true, () =>
            {
                ScreenManager.SetEventReceiver(true);
                SceneManager.PushScene("SceneMultiRoomLastConfirmation", null);
            });
        }
        else
        {
            ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 0.3f, 0.3f, true, () =>
            {
                ScreenManager.SetEventReceiver(true);
                SceneManager.PushScene("SceneMultiParticipation", null);
            });
        }
    }

    /// <summary>
    /// PvPシーンで使用
    /// </summary>
    public void PopScenePvpButton()
    {
        // PvP leaves by setting the home scene instead of popping back.
        ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 0.3f, 0.3f, true, () =>
        {
            SceneTerminal();

            SceneManager.SetScene("SceneHome");
        });
    }

    /// <summary>
    /// チュートリアルチェック
    /// </summary>
    /// <param name="finishCallback">チュートリアルタイトル表示後実行</param>
    private void CheckTutorial(System.Action<bool> finishCallback)
    {
        // A view can be shown only in cooperative play with the multi tutorial due, or in solo
        // play on Extreme with the camera tips due.
        if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop)
        {
            var descriptionViewManager = Toolbox.Get<DescriptionViewManager>();
            if (descriptionViewManager.IsShow(DescriptionViewManager.DescriptionViewType.MultiTutorial))
            {
                string url = BannerInfo.ImgUrlIndex(BannerType.MultiCoopBattleTips, 0);
                // When the tips view starts loading, finishCallback is handed to the view manager
                // and is not called here.
                if (descriptionViewManager.ShowLoad(url, DescriptionViewManager.DescriptionViewType.MultiTutorial, finishCallback))
                {
                    return;
                }
            }
        }
        else if (StaticGameVarbs.NowPlayType == PlayType.Solo)
        {
            // Event stages are judged by their event difficulty.
            QuestDifficulty difficulty = StaticGameVarbs.SelectStageData.fEvent ? StaticGameVarbs.SelectStageData.EventDifficulty : StaticGameVarbs.SelectStageData.Difficulty;
            if (difficulty == QuestDifficulty.Extreme)
            {
                var tips = Toolbox.Get<DescriptionViewManager>();
                if(tips.IsShow(DescriptionViewManager.DescriptionViewType.CameraTips))
                {
                    string url = BannerInfo.ImgUrlIndex(BannerType.BattleCameraTips, 0);
                    if (tips.ShowLoad(url, DescriptionViewManager.DescriptionViewType.CameraTips, finishCallback))
                    {
                        return;
                    }
                }
            }
        }
        // Every other case reports false at once, so callers resume the fade without opening a
        // view.
        if (finishCallback != null)
        {
            finishCallback(false);
        }
    }

    /// <summary>
    /// 選択可能なキャラクター編成数の取得
    /// </summary>
    private void SetSelectCharaMax()
    {
        // Starts true; only the extreme case below clears it.
        this.IsNowSelectCharaOver = true;

        // プレイタイプにより編成数を変更
        switch (StaticGameVarbs.NowPlayType)
        {
            // シングル
            case PlayType.Solo:
                m_selectType = this.GetSoroSelectCharaMax();
                break;
            // マルチ協力
            case PlayType.MultiCoop:
                m_selectType = GameConst.SELECT_CHARA_MAX_TYPE.DEF_MULTICOOP_SELECT_MAX;
                break;
            // マルチPvP
            case PlayType.MultiPvp:
                m_selectType = GameConst.SELECT_CHARA_MAX_TYPE.DEF_MULTIPVP_SELECT_MAX;
                break;

            // An unknown play type keeps the previous m_selectType, which starts as the normal
            // type.
            default:
                Console.LogError("NowPlayType Error = " + StaticGameVarbs.NowPlayType);
                break;
        }

        // 最大値チェック
        if (SelectMax > GameConst.SELECT_CHARA_LIST_MAX[m_selectType])
            SelectMax = GameConst.SELECT_CHARA_LIST_MAX[m_selectType];

        // エクストリームはもっと編成したい時あるよね
        else if (m_selectType == GameConst.SELECT_CHARA_MAX_TYPE.DEF_EXTREME_SELECT_MAX)
            IsNowSelectCharaOver = false;

        // By this point SelectMax is capped at the table value for the chosen type. Example with a
        // limit of 4: 12 characters give SelectMax 4 and leave the flag true, while 2 characters
        // under the extreme limit keep SelectMax 2 and clear the flag.
        return;
    }

    /// <summary>
    /// シングル難易度により編成数を決める
    /// </summary>
    /// <returns>編成数</returns>
    private GameConst.SELECT_CHARA_MAX_TYPE GetSoroSelectCharaMax()
    {
        // 難易度取得
        QuestDifficulty difficulty = QuestDifficulty.Length;
        // Event stages take their own difficulty.
        if (StaticGameVarbs.SelectStageData.fEvent == true)
            difficulty = StaticGameVarbs.SelectStageData.EventDifficulty;
        else
            difficulty = StaticGameVarbs.SelectStageData.Difficulty;

        switch (difficulty)
        {
            case QuestDifficulty.Normal:
                return GameConst.SELECT_CHARA_MAX_TYPE.DEF_NORMAL_SELECT_MAX;

            case QuestDifficulty.Hard:
                return GameConst.SELECT_CHARA_MAX_TYPE.DEF_HARD_SELECT_MAX;

            case QuestDifficulty.Extreme:
                return GameConst.SELECT_CHARA_MAX_TYPE.DEF_EXTREME_SELECT_MAX;

            // Any other difficulty is logged and treated as normal.
            default:
                Console.LogError("Not difficulty = " + difficulty);
                return GameConst.SELECT_CHARA_MAX_TYPE.DEF_NORMAL_SELECT_MAX;
        }
    }

    /// <summary>
    /// popscene
    /// </summary>
    public void PopSceneButton()
    {
        // Solo and cooperative play pop back to the previous scene; PvP goes home.
        switch (StaticGameVarbs.NowPlayType)
        {
            case PlayType.Solo:
                this.DefaultPopSceneButton();
                break;
            case PlayType.MultiCoop:
                this.DefaultPopSceneButton();
                break;
            case PlayType.MultiPvp:
                this.PopScenePvpButton();
                break;

            default:
                Console.LogError("Not PlayType = " + StaticGameVarbs.NowPlayType.ToString());
                break;

        }
    }

    /// <summary>
    /// シーン解放をまとめる
    /// </summary>
    public void SceneTerminal()
    {
        // 編成キャラクターセーブ
        m_currentScreen.SeveCharaSelectIds();

        // fpsもとに戻しておく
        Application.targetFrameRate = 30;

        // 「NowPlayType」によって処理が変わる
        switch (StaticGameVarbs.NowPlayType)
        {
            // Solo needs no extra step; cooperative and PvP both close the multi screen's
            // keyboard.
            case PlayType.Solo:
                break;

            case PlayType.MultiCoop:
                MultiSceneTerminal();
                break;

            case PlayType.MultiPvp:
                MultiSceneTerminal();
                break;

            default:
                Console.LogError("Not PlayType = " + StaticGameVarbs.NowPlayType.ToString());
                break;
        }
    }

    /// <summary>
    /// DoneButton
    /// </summary>
    public void SendDoneButton()
    {
        // Solo and PvP send the helper request; cooperative play goes through the lobby requests.
        switch (StaticGameVarbs.NowPlayType)
        {
            case PlayType.Solo:
                this.SendCharaHelperDoneButton();
                break;

            case PlayType.MultiCoop:
                this.MultiSendDoneButton();
                break;

            case PlayType.MultiPvp:
                this.SendCharaHelperDoneButton();
                break;

            default:
                Console.LogError("Not PlayType = " + StaticGameVarbs.NowPlayType.ToString());
                break;

        }
    }

    /// <summary>
    /// SceneChange
    /// </summary>
    /// <param name="isSuccess">isSuccess</param>
    public void SceneChange(bool isSuccess = true)
    {
        // On success the next scene depends on the play type, and solo and PvP share the friend
        // confirmation scene.
        if (isSuccess == true)
        {
            // 「NowPlayType」によって処理が変わる
            switch (StaticGameVarbs.NowPlayType)
            {
                case PlayType.Solo:
                    SceneChangeSelectFriendLastConf();
                    break;

                case PlayType.MultiCoop:
                    MultiSceneChange();
                    break;

                case PlayType.MultiPvp:
                    SceneChangeSelectFriendLastConf();
                    break;

                default:
                    Console.LogError("Not PlayType = " + StaticGameVarbs.NowPlayType.ToString());
                    break;
            }
        }
        else
        {
            // On failure the screen's shield is turned off and event receiving is restored, so the
            // player can act again.
            m_currentScreen.SetSceneChangeShildEnabled(false);
            ScreenManager.SetEventReceiver(true);
        }
    }
}
