/*
 * Drives the result screen's level-up sequence as a state machine held in m_Mode. OnInit binds the
 * UI once: six character slots, the castle stat labels, the rotating 3D castle, the rank-up popup
 * and the first-contact bonus window. OnStateInit fills these from StaticGameVarbs.ResultsInfo and
 * installs a tap handler. OnUpdate then calls the LevelUp delegate each frame, first for the
 * character experience gauges and then for the castle gauge. CastleChange, tween callbacks and
 * taps then move the mode through an optional model swap, the rank-up popup, the first-contact
 * bonus and the new-gacha message to ANIM_END, where a tap notifies stage select.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// レベルアップシーンのクラス
/// </summary>
public class ResultStateLevelUp : ResultStateBase
{
    /// <summary>
    /// Number of character slots. OnInit binds StatusAll_01 to StatusAll_06 under keys 1 to 6,
    /// which matches the three ages times two genders used to pick a slot.
    /// </summary>
    public const int CHARACTER_MAX = 6;

    /// <summary>
    /// Looked up from Toolbox on every access rather than cached. It supplies the format text shown
    /// once the castle reaches its level cap.
    /// </summary>
    protected GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

    /// <summary>
    /// レベルアップシーンの初期化(ロード後１度だけ)
    /// </summary>
    public override void OnInit()
    {
        // Each lookup below returns from OnInit on failure, so a missing node leaves every field
        // bound after it unset.
        GameObject fileObj = null;
        if (!Utility.FindChildNullCheck(AnchorObject.transform, GameConst.FILE_DEF_PATH, out fileObj))
        {
            return;
        }

        // With m_Mode at NONE, OnUpdate runs no LevelUp step until OnStateInit switches to
        // PLAYER_LEVELUP.
        m_Mode = ANIM_MODE.NONE;

        m_GageAnimSeStart = false;

        // Cache holds the castle models that are not on display. GetCacheModel searches its
        // children by name, and Reverse3DDisplayParent moves the shown model back here.
        if (!Utility.FindChildNullCheck(fileObj.transform, "Cache", out m_CacheAllObj))
        {
            return;
        }

        GameObject tmpObj;
        bool isFindGameObject;
        bool isFindComponent;

        // キャラ数の表示領域を設定->ジャグリ分け登録
        GameObject charaTrans = null;
        if (!Utility.FindChildNullCheck(fileObj.transform, "PlayStatusAll/CharAll", out charaTrans))
        {
            return;
        }
        // Slots are keyed from 1, not 0, so the age and gender index computed below can be used as
        // the key directly.
        m_characterUI = new Dictionary<int, ResultCharacterLevelUpUI>();
        for (int i = 1; i <= CHARACTER_MAX; ++i)
        {
            ResultCharacterLevelUpUI charData = null;
            // D2 pads the index to two digits, so 3 becomes StatusAll_03.
            string charaName = string.Format("StatusAll_{0:D2}", i);
            if (!Utility.FindChildAndComponentNullCheck<ResultCharacterLevelUpUI>(charaTrans, charaName, out charData))
            {
                return;
            }
            m_characterUI.Add(i, charData);
        }

        // プレイヤー並び順分具体に読み込み
        foreach (ResultCharaData resultChara in StaticGameVarbs.ResultsInfo.Characters)
        {
            // 自分以外のデータは表示しない
            if (PlayerPreference.UserId != resultChara.User.UserID)
                continue;
            
            // The slot index is an odd base per age (Past 1, Present 3, Future 5) plus one for
            // female, so a Present female goes to slot 4. Characters whose user ID differs from
            // the local player were skipped above, and an unknown age is logged and skipped.
            int priorityNumberIndex = 0;
            switch (resultChara.Age)
            {
                case AgeType.Past:
                    priorityNumberIndex = 1;
                    break;

                case AgeType.Present:
                    priorityNumberIndex = 3;
                    break;

                case AgeType.Future:
                    priorityNumberIndex = 5;
                    break;

                default:
                    Console.LogError("Illegal AgeType = " + resultChara.Age);
                    continue;
            }
            priorityNumberIndex += ((GenderType.Female == resultChara.Gender) ? 1 : 0);
            // An index with no slot is ignored. A later character that maps to the same slot
            // overwrites the earlier one's data.
            if (m_characterUI.ContainsKey(priorityNumberIndex))
            {
                m_characterUI[priorityNumberIndex].resultCharacterData = resultChara;
            }
        }

        // キャッスル領域設定
        if (!Utility.FindChildNullCheck(fileObj.transform, "CastleAll", out tmpObj))
        {
            return;
        }
        // CastleAll holds the stat labels. Castle3DInit is given its parent because the 3DCastle
        // node is looked up as a sibling of CastleAll.
        CastleStatusInit(tmpObj.transform);
        Castle3DInit(tmpObj.transform.parent);
        // Both popups live under AnchorFrontObject rather than the file object found above, so
        // each method finds its own root.
        CastlePopUpInit();
        FirstContactBonusPopupInit();

        isFindGameObject = Utility.FindChildNullCheck(fileObj.transform, "TapToScreen", out tmpObj);
        isFindComponent = Utility.ComponentNullCheck<UILabel>(tmpObj, out m_TapScreen);
        if (!isFindGameObject || !isFindComponent)
        {
            return;
        }
        // The tap prompt stays hidden until FinishAnimMode shows it at ANIM_END.
        m_TapScreen.gameObject.SetActive(false);
        // Read once at load. CheckNewGacha opens a message box only when this name is non-empty.
        m_NewGachaDetail = StaticGameVarbs.ResultsInfo.GachaUnlockName;
    }

    /// <summary>
    /// ステート開始時の初期化
    /// </summary>
    public override void OnStateInit()
    {
        // The anchors are activated before the updates below fill their labels and attach the
        // castle model.
        AnchorObject.SetActive(true);
        AnchorFrontObject.SetActive(true);

        // CastleStatusUpdate also swaps in the castle model and builds m_CastleExpData, so the
        // castle step has its data before the mode can reach CASTLE_LEVELUP.
        PlayerStatusUpdate();
        CastleStatusUpdate();
        CastlePopUpPrmUpdate();

        // タップ処理確保
        currentScreen.ScreenInput.FinishCallback = (GarbezaUIButton button) =>
        {
            // The current mode decides what a tap does. During the player gauges it swaps LevelUp
            // to a skip step that OnUpdate runs on the next frame. In the rank-up popup it closes
            // the popup, and at ANIM_END it finishes the screen. Other modes ignore taps.
            switch (m_Mode)
            {
                case ANIM_MODE.PLAYER_LEVELUP:
                    // OnUpdate still calls LevelUp in PLAYER_LEVELUP, so this skip runs once and
                    // itself moves the mode to CASTLE_LEVELUP with the castle step installed.
                    LevelUp = AllPlayerLevelUpSkipAnim;
                    screenManager.SetEventReceiver(true);
                    break;
                case ANIM_MODE.PLAYER_ANIM_END:
                    break;
                case ANIM_MODE.CASTLE_LEVELUP:
                    //UI終点: 選択で次のステップ
                    if (LevelUp != null)
                    {
                        // LevelUp is null once the castle gauge has been skipped or the castle
                        // step found no data, so a second tap does not skip again.
                        LevelUp = CastleLevelUpSkipAnim;
                        screenManager.SetEventReceiver(true);
                    }
                    break;
                case ANIM_MODE.CASTLE_RANKUP:
                    // A finished UITweener is disabled, so this branch acts only after the popup
                    // has fully opened. Taps during the opening tween are ignored.
                    if (!m_CastleRankUpDisplayData.SclRankPopUpTw.enabled)
                    {
                        // Input is turned off while the popup scales back down.
                        // ReverseRankUpFinished turns it on again and continues to the
                        // first-contact check.
                        screenManager.SetEventReceiver(false);
                        m_CastleRankUpDisplayData.SclRankPopUpTw = Utility.TweenNullCheckAndSetCallBack<TweenScale>(m_CastleRankUpDisplayData.SclRankPopUpTw, ReverseRankUpFinished);
                        m_CastleRankUpDisplayData.SclRankPopUpTw.PlayReverse();
                        PlaySe("PLAY_SE_0007");
                    }
                    break;
                case ANIM_MODE.FIRST_CONTACT_BONUS:
                    break;
                case ANIM_MODE.GACHA_NEW_UNLOCK:
                    break;
                case ANIM_MODE.ANIM_END:
                    //ステージセレクトに更新を通知
                    currentScene.UpdateStageSelect();
                    m_TapScreen.gameObject.SetActive(false);
                    screenManager.SetEventReceiver(false);
                    break;
            }
        };

        // The mode and the first step are set last, after the labels and the tap handler above are
        // in place.
        m_Mode = ANIM_MODE.PLAYER_LEVELUP;
        LevelUp = AllPlayerLevelUpAnim;
    }

    /// <summary>
    /// レベルアップシーンの更新
    /// </summary>
    public override void OnUpdate()
    {
        // Obj3D is set only when Castle3DInit found 3DCastle. The castle spins about Y by m_Angle
        // scaled by the frame delta, which is 10 per unit of Dt.
        if (m_CastleDisplayData.Obj3D != null)
        {
            m_CastleDisplayData.Obj3D.transform.Rotate(m_Angle * timeManager.Dt());
        }

        // LevelUp runs only in the two gauge modes. Once CastleChange moves the mode on, any
        // delegate still assigned is no longer called.
        if (m_Mode == ANIM_MODE.PLAYER_LEVELUP || m_Mode == ANIM_MODE.CASTLE_LEVELUP)
        {
            if (LevelUp != null)
            {
                LevelUp();
            }
        }

        if (m_Mode == ANIM_MODE.CASTLE_CHANGE)
        {
            // While the castle model tween plays, the effect attached to the model is updated
            // every frame.
            currentScene.effectManager.UpdateEffectChild("eff_1106_0_l", 0);
        }
    }

    /// <summary>
    /// レベルアップシーンの終了
    /// </summary>
    public override void OnTerminate()
    {
        // Clearing the callback stops taps from driving this state after it ends.
        currentScreen.ScreenInput.FinishCallback = null;
        currentScene.effectManager.StopEffect();

        AnchorObject.SetActive(false);
        Console.Log(AnchorObject.name + "OnTerminate");
    }

    /// <summary>
    /// Nguiで扱うリソースを更新
    /// </summary>
    public override void OnResourceUpdate()
    {
        // Icons are reapplied per slot through SetCharaIcon.
        SetCharaIcon();
    }

	/// <summary>
	/// キャラクターのアイコンのスプライトを再設定します。
	/// </summary>
	public void SetCharaIcon()
	{
		// Delegates to each slot's own SetCharaIcon, in dictionary order.
		foreach (ResultCharacterLevelUpUI resultCharacterLevelUpUI in m_characterUI.Values)
		{
			resultCharacterLevelUpUI.SetCharaIcon();
		}
	}

    /// <summary>
    /// キャッスル昇格ポップアップ時の処理登録
    /// </summary>
    public void CastlePopUpInit()
    {
        GameObject fileObj = AnchorFrontObject;
        // Created only on the first call, so a repeated call reuses the same holder and rebinds
        // its fields.
        if (m_CastleRankUpDisplayData == null)
        {
            m_CastleRankUpDisplayData = new CastleRankUpData();
        }

        GameObject tmpObj;
        bool isFindGameObject = false;
        bool isFindComponent = false;

        isFindGameObject = Utility.FindChildNullCheck(fileObj.transform, GameConst.FILE_DEF_PATH + "/CastleRankUpAll", out m_CastleRankUpDisplayData.Obj);
        isFindComponent = Utility.ComponentNullCheck<TweenScale>(m_CastleRankUpDisplayData.Obj, out m_CastleRankUpDisplayData.SclRankPopUpTw);

        if (!isFindGameObject || !isFindComponent)
        {
            return;
        }

        // A tween factor of 0 and a zero scale keep the popup invisible until CastleChange or
        // ReverseFinished plays it forward.
        m_CastleRankUpDisplayData.SclRankPopUpTw.tweenFactor = 0;
        m_CastleRankUpDisplayData.SclRankPopUpTw.gameObject.transform.localScale = Vector3.zero;

        // Children are matched by name and other names are skipped. A missing label inside a known
        // group returns at once, leaving the groups not yet visited unbound.
        for(int ci = 0, nCi = m_CastleRankUpDisplayData.Obj.transform.childCount ; ci < nCi ; ci++)
        {
            Transform child = m_CastleRankUpDisplayData.Obj.transform.GetChild(ci);
            switch(child.name)
            {
                case "BasicAll":
                    isFindGameObject = Utility.FindChildNullCheck(child, "Message1", out tmpObj);
                    isFindComponent = Utility.ComponentNullCheck<UILabel>(tmpObj, out m_CastleRankUpDisplayData.RankMsg);
                    if (!isFindGameObject || !isFindComponent)
                    {
                        return;
                    }
                    isFindGameObject = Utility.FindChildNullCheck(child, "Message2", out tmpObj);
                    isFindComponent = Utility.ComponentNullCheck<UILabel>(tmpObj, out m_CastleRankUpDisplayData.StaminaMsg);
                    if (!isFindGameObject || !isFindComponent)
                    {
                        return;
                    }

                    // Message3 becomes CastleVarMsg, which CastleChange hides when the castle
                    // model does not change.
                    isFindGameObject = Utility.FindChildNullCheck(child, "Message3", out tmpObj);
                    isFindComponent = Utility.ComponentNullCheck<UILabel>(tmpObj, out m_CastleRankUpDisplayData.CastleVarMsg);
                    if (!isFindGameObject || !isFindComponent)
                    {
                        return;
                    }
                    break;

                case "RankAll":
                    // NowNum and NewNum receive the old and new rank from CastlePopUpPrmUpdate.
                    isFindGameObject = Utility.FindChildNullCheck(child, "NowNum", out tmpObj);
                    isFindComponent = Utility.ComponentNullCheck<UILabel>(tmpObj, out m_CastleRankUpDisplayData.Rank);
                    if (!isFindGameObject || !isFindComponent)
                    {
                        return;
                    }
                    isFindGameObject = Utility.FindChildNullCheck(child, "NewNum", out tmpObj);
                    isFindComponent = Utility.ComponentNullCheck<UILabel>(tmpObj, out m_CastleRankUpDisplayData.ResultRank);
                    if (!isFindGameObject || !isFindComponent)
                    {
                        return;
                    }
                    break;

                case "StaminaAll":
                    // NowNum and NewNum receive BaseStamina and NewStamina from
                    // CastlePopUpPrmUpdate.
                    isFindGameObject = Utility.FindChildNullCheck(child, "NowNum", out tmpObj);
                    isFindComponent = Utility.ComponentNullCheck<UILabel>(tmpObj, out m_CastleRankUpDisplayData.Stamina);
                    if (!isFindGameObject || !isFindComponent)
                    {
                        return;
                    }
                    isFindGameObject = Utility.FindChildNullCheck(child, "NewNum", out tmpObj);
                    isFindComponent = Utility.ComponentNullCheck<UILabel>(tmpObj, out m_CastleRankUpDisplayData.ResultStamina);
                    if (!isFindGameObject || !isFindComponent)
                    {
                        return;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// 初回ボーナス付与情報の表示インスタンスの初期化
    /// </summary>
    public void FirstContactBonusPopupInit()
    {
        GameObject parentTransform;
        if(!Utility.FindChildNullCheck(AnchorFrontObject.transform, GameConst.FILE_DEF_PATH + "/FirstContactPosition", out parentTransform))
        {
            return;
        }
		// The window is created under FirstContactPosition on the first call and reused on later
		// calls.
		if (null == m_firstContactWindow)
		{
			m_firstContactWindow = FirstContactBonusWindow.Create(parentTransform, "FirstContactBonusWindow");
		}
		m_firstContactWindow.SetShields(false, false);
		// The window is filled with FirstMemberBonusList at load, although CheckFirstContact
		// decides later whether to open it.
		m_firstContactWindow.DisplayInfo(StaticGameVarbs.FirstMemberBonusList);
		// The OK button continues to CheckNewGacha, and that is how the sequence leaves
		// FIRST_CONTACT_BONUS.
		m_firstContactWindow.SetOKButonAction(null, CheckNewGacha);
    }

    /// <summary>
    /// ポップアップ時の数値更新
    /// </summary>
    public void CastlePopUpPrmUpdate()
    {
        ResultCastleData resultCastleData = StaticGameVarbs.ResultsInfo.Castle;
        int nowCastleRank = resultCastleData.BaseLevel;
        // TargetExpList holds a lower and an upper threshold for each level passed through, so
        // Length - 2 is the number of levels gained. BaseLevel 5 with four entries gives rank 7.
        int resultCastleRank = resultCastleData.BaseLevel + resultCastleData.TargetExpList.Length - 2;
        
        // With no gain the popup labels keep whatever text they already had.
        if(nowCastleRank == resultCastleRank)
        {
            return;
        }

        m_CastleRankUpDisplayData.Stamina.text = resultCastleData.BaseStamina.ToString();
        m_CastleRankUpDisplayData.ResultStamina.text = resultCastleData.NewStamina.ToString();
        m_CastleRankUpDisplayData.Rank.text = nowCastleRank.ToString();
        m_CastleRankUpDisplayData.ResultRank.text = resultCastleRank.ToString();
    }

    /// <summary>
    /// キャラステータス以降
    /// </summary>
    public void PlayerStatusUpdate()
    {
        // Each slot refreshes its status and is then Reset before AllPlayerLevelUpAnim starts
        // driving its gauge.
        foreach (KeyValuePair<int, ResultCharacterLevelUpUI> data in m_characterUI)
        {
            data.Value.PlayerStatusUpdate();
            data.Value.Reset();
        }
    }

    /// <summary>
    /// キャッスルパラメータ領域設定
    /// </summary>
    /// <param name="parent"></param>
    public void CastleStatusInit(Transform parent)
    {
        GameObject tmpObj;
        bool isFindGameObject;
        bool isFindComponent;

        // parent is CastleAll. Only its PrmAll child is bound, and Obj is set to CastleAll on
        // every pass of the loop.
        for (int ci = 0, nCi = parent.childCount ; ci < nCi ; ci++)
        {
            Transform child = parent.GetChild(ci);
            m_CastleDisplayData.Obj = parent.gameObject;
            switch (child.name)
            {
                case "PrmAll":

                    // レベル設定
                    isFindGameObject = Utility.FindChildNullCheck(child, "LevelAll/LvNum", out tmpObj);
                    isFindComponent = Utility.ComponentNullCheck<UILabel>(tmpObj, out m_CastleDisplayData.Level);
                    if (!isFindGameObject || !isFindComponent)
                    {
                        return;
                    }

                    isFindGameObject = Utility.FindChildNullCheck(child, "LevelAll/LvUPNum", out tmpObj);
                    isFindComponent = Utility.ComponentNullCheck<UILabel>(tmpObj, out m_CastleDisplayData.ResultLevel);
                    if (!isFindGameObject || !isFindComponent)
                    {
                        return;
                    }

                    // The arrow is optional, so a missing sprite does not end the method. It stays
                    // hidden until a castle level gain is shown.
                    if (Utility.FindChildAndComponentNullCheck<UISprite>(child.gameObject, "LevelAll/UISprite", out m_castleArrow))
                    {
                        m_castleArrow.gameObject.SetActive(false);
                    }
                    isFindGameObject = Utility.FindChildNullCheck(child, "LevelAll/LvUPAnimation", out tmpObj);
                    isFindComponent = Utility.ComponentNullCheck<GarbezaSsSpritePlayer>(tmpObj, out m_CastleDisplayData.LvAnimetion);
                    if (!isFindGameObject || !isFindComponent)
                    {
                        return;
                    }
                    // The level-up sprite animation is hidden, its finish handler is cleared and
                    // it is stopped. CastleLevelUpSkipAnim then sees IsPlaying false unless
                    // LevelUpCallback has started it.
                    m_CastleDisplayData.LvAnimetion.gameObject.SetActive(false);
                    m_CastleDisplayData.LvAnimetion.Sprite.AnimationFinished = null;
                    if(m_CastleDisplayData.LvAnimetion.IsPlaying)
                    {
                        m_CastleDisplayData.LvAnimetion.Stop();
                    }

                    isFindGameObject = Utility.FindChildNullCheck(child, "EXPAll/EXPNum", out tmpObj);
                    isFindComponent = Utility.ComponentNullCheck<UILabel>(tmpObj, out m_CastleDisplayData.Exp);
                    if (!isFindGameObject || !isFindComponent)
                    {
                        return;
                    }

                    isFindGameObject = Utility.FindChildNullCheck(child, "EXPAll/Gage", out tmpObj);
                    isFindComponent = Utility.ComponentNullCheck<UISprite>(tmpObj, out m_CastleDisplayData.ExpGage);
                    if (!isFindGameObject || !isFindComponent)
                    {
                        return;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// キャッスル表示初期化
    /// </summary>
    /// <param name="parent"></param>
    public void Castle3DInit(Transform parent)
    {
        GameObject fileObj;
        // parent is the parent of CastleAll, so 3DCastle is found as its sibling.
        bool isFindGameObject = Utility.FindChildNullCheck(parent, "3DCastle", out fileObj);
        bool isFindComponent = Utility.ComponentNullCheck<TweenScale>(fileObj, out m_CastleTw);

        if (!isFindGameObject || !isFindComponent)
        {
            return;
        }

        m_CastleDisplayData.Obj3D = fileObj;
        // CastleChange treats a non-empty onFinished list as a model tween already under way, so
        // the list must start out empty.
        if (m_CastleTw.onFinished.Count != 0)
        {
            m_CastleTw.onFinished.Clear();
        }
    }

    /// <summary>
    /// キャッスル獲得経験値パラメータ表示登録
    /// </summary>
    public void CastleStatusUpdate()
    {
        ResultCastleData resultCastleData = StaticGameVarbs.ResultsInfo.Castle;

        // キャッスルモデル情報登録
        string Model = resultCastleData.ModelId;
        // Moves the cached model named ModelId under Obj3D and sends any model already shown back
        // to the cache.
        GameObject model3DObj = Forward3DDisplayParent(Model);
        currentScene.effectManager.StartEffectChild("eff_1106_0_l", model3DObj.transform);

        // Only Animation components that define a clip named move are played. All others are left
        // as they are.
        Animation[] anims = model3DObj.GetComponentsInChildren<Animation>();
        foreach (Animation anim in anims)
        {
            // nullならモーション登録されていないため流す
            if(anim["move"] == null)
            {
                continue;
            }
            anim.Play("move");
        }

        int castleLevel = resultCastleData.BaseLevel;
        // TargetExpList brackets each level passed through, so the final level is BaseLevel +
        // Length - 2. BaseLevel 5 with [100, 200, 350, 500] ends at level 7.
        int castleResultLevel = resultCastleData.BaseLevel + resultCastleData.TargetExpList.Length - 2;

        m_CastleDisplayData.Level.text = castleLevel.ToString();
        m_CastleDisplayData.ResultLevel.text = castleResultLevel.ToString();
        // The new-level label stays hidden until LevelUpCallback or FinishCallback shows a gain.
        m_CastleDisplayData.ResultLevel.gameObject.SetActive(false);

        int castleExp = resultCastleData.BaseExp;               //baseexp < AnimExp < Lastexp
        int castleEndExp = resultCastleData.LastExp;            //Lastexp< LastNext
        int castleExpNextBase = resultCastleData.TargetExpList[0];
        int castleExpNext = resultCastleData.TargetExpList[1];
        // The first two entries bracket the starting level and the last two bracket the final
        // level.
        int castleExpLastNextBase = resultCastleData.TargetExpList[resultCastleData.TargetExpList.Length - 2];
        int castleExpLastNext = resultCastleData.TargetExpList[resultCastleData.TargetExpList.Length-1];

        if (resultCastleData.TargetExpList.Length < 2)
        {
            Console.LogWarning("Castle data.TargetExpList.Length Errer !!");
            return;
        }

        // The range checks are skipped when the final level equals CapMaxLv. A failed check logs a
        // warning and returns before m_CastleExpData is built.
        if (resultCastleData.CapMaxLv != resultCastleData.BaseLevel + resultCastleData.TargetExpList.Length - 2)
        {
            if(castleExp < castleExpNextBase || castleExp > castleExpNext)
            {
                Console.LogWarning("Castle ExpBase < ExpNextBase || ExpBase > BaseExp Out of Range !!");
                return;
            }
            if(castleEndExp < castleExpLastNextBase || castleEndExp > castleExpLastNext)
            {
                Console.LogWarning("Castle ExpLast < ExpLastNextBase || ExpLast > ExpLastNext Out of Range !!!!");
                return;
            }
        }

        m_CastleExpData = new LevelUpNumAnimation();
        m_CastleExpData.NowLevel = castleLevel;
        m_CastleExpData.OldLevel = castleLevel;
        m_CastleExpData.MaxLevel = castleResultLevel;

        // These are gauge fractions within a level. With the list above, LastExp 400 gives
        // EndExpPrm (400-350)/(500-350) ≈ 0.33, and BaseExp 150 gives NowExpPrm
        // (150-100)/(200-100) = 0.5.
        m_CastleExpData.EndExpPrm = (float)(castleEndExp - castleExpLastNextBase) / (castleExpLastNext - castleExpLastNextBase);
        m_CastleExpData.TargetExpList = resultCastleData.TargetExpList;
        m_CastleExpData.NowExpPrm = (float)(castleExp - castleExpNextBase) / (castleExpNext - castleExpNextBase);
        m_CastleExpData.LastExp = castleEndExp;
        m_CastleExpData.CapMaxLevel = resultCastleData.CapMaxLv;

        // MaxLvの時は、演出スキップ
        if (resultCastleData.BaseLevel == resultCastleData.CapMaxLv)
        {
            m_CastleDisplayData.Level.text = castleLevel.ToString();
            m_CastleDisplayData.Exp.text = string.Format(SystemText.GetText("txt_sys_0012"), castleExp);
            m_CastleDisplayData.ExpGage.fillAmount = 1;

            m_CastleExpData = null;
            return;
        }

        // Invoked by LevelUpNumAnimation for a level gain. The gauge restarts from empty, the
        // new-level label and the arrow appear, and the level-up sprite animation plays with no
        // finish action.
        m_CastleExpData.LevelUpCallback = (LevelUpNumAnimation expdata) =>
        {
            m_CastleDisplayData.ExpGage.fillAmount = 0;
            m_CastleDisplayData.ResultLevel.text = expdata.NowLevel.ToString();
            m_CastleDisplayData.ResultLevel.gameObject.SetActive(true);
            m_CastleDisplayData.LvAnimetion.gameObject.SetActive(true);
            m_CastleDisplayData.LvAnimetion.Play(m_CastleDisplayData.LvAnimetion.InFrame,
                                                    m_CastleDisplayData.LvAnimetion.LoopFrame,
                                                    false,
                                                    null);
            PlaySe("Play_se_0103");
            m_castleArrow.gameObject.SetActive(true);
        };

        // 獲得経験値ゲージ増加演出終了時の処理
        m_CastleExpData.FinishCallback = (LevelUpNumAnimation expdata) =>
        {
            // Sets the final gauge and text, overriding them with a full gauge at the cap. It then
            // stops the gauge sound and hands over to CastleChange.
            m_CastleDisplayData.ExpGage.fillAmount = expdata.EndExpPrm;
            m_CastleDisplayData.Exp.text = expdata.LastExp.ToString() + "/" + expdata.NextExp.ToString();

            if (expdata.NowLevel >= StaticGameVarbs.ResultsInfo.Castle.CapMaxLv)
            {
                m_CastleDisplayData.Exp.text = string.Format(SystemText.GetText("txt_sys_0012"), expdata.LastExp);
                m_CastleDisplayData.ExpGage.fillAmount = 1;
            }
            // OldLevel was set to the starting level, so a difference here means at least one
            // level was gained.
            if (expdata.NowLevel != expdata.OldLevel)
            {
                m_CastleDisplayData.ResultLevel.gameObject.SetActive(true);
                m_CastleDisplayData.ResultLevel.text = expdata.NowLevel.ToString();
                m_castleArrow.gameObject.SetActive(true);
            }

            StopGageSe();
            CastleChange();
        };

        // The labels below show the starting values. PrmUpdate calls from CastleLevelUpAnim begin
        // only once the mode reaches CASTLE_LEVELUP.
        m_CastleExpData.Play();

        m_CastleDisplayData.Level.text = castleLevel.ToString();
        m_CastleDisplayData.Exp.text = castleExp.ToString() + "/" + castleExpNext.ToString();
        m_CastleDisplayData.ExpGage.fillAmount = m_CastleExpData.NowExpPrm;
    }

    // -----------------------------------------------------------------
    // Private Methods
    // -----------------------------------------------------------------
    /// <summary>
    /// 3Dモデル表示
    /// </summary>
    /// <param name="Name"></param>
    GameObject Forward3DDisplayParent(string Name)
    {
        // Returns null when no cached model has that name, and the current model stays shown.
        GameObject obj = GetCacheModel(Name);
        if (obj == null)
        {
            return null;
        }

        obj.SetActive(true);
        // The new model is found first. The shown model then goes back to the cache, and the new
        // one is attached with its local transform kept, because worldPositionStays is false.
        Reverse3DDisplayParent();
        obj.transform.SetParent(m_CastleDisplayData.Obj3D.transform, false);

        return obj;
    }

    /// <summary>
    /// 3Dモデル非表示
    /// </summary>
    void Reverse3DDisplayParent()
    {
        // Forward3DDisplayParent swaps models one at a time, so only the first child is moved back
        // to the cache.
        if (m_CastleDisplayData.Obj3D.transform.childCount == 0)
        {
            return;
        }

        Transform childTrans = m_CastleDisplayData.Obj3D.transform.GetChild(0);
        if (childTrans != null)
        {
            childTrans.SetParent(m_CacheAllObj.transform, false);
        }
    }

    GameObject GetCacheModel(string Name)
    {
        // A linear search by name in which the first matching child wins. Null means the model is
        // not cached.
        int childCount = m_CacheAllObj.transform.childCount;
        GameObject obj = null;

        for (int count = 0; count < childCount; ++count)
        {
            var trans = m_CacheAllObj.transform.GetChild(count);
            if (trans.name == Name) { obj = trans.gameObject; return obj; }
        }
        return null;
    }
    public GameObject AddCacheModel(GameObject Obj)
    {
        // The model is given identity rotation and moved to the GUI layer recursively before it is
        // parented to the cache.
        Obj.transform.rotation = Quaternion.identity;
        GarbezaUIUtility.SetLayerRecursively(Obj, "GUI");
        Obj.transform.SetParent(m_CacheAllObj.transform, false);
        return null;
    }
	
	/// <summary>
	/// With the window open, its OK button later calls CheckNewGacha. Otherwise the code goes
	/// straight to CheckNewGacha.
	/// </summary>
	private void CheckFirstContact()
	{
		// ２人以上の協力プレイで初回ボーナスがあれば、表示する
		if (PlayType.MultiCoop == StaticGameVarbs.NowPlayType && null != StaticGameVarbs.FirstMemberBonusList)
		{
			m_firstContactWindow.Open(() =>
            {
                // 注: 表示完了で、そのまま押下が行えるように、受付状態だけ先走る
                screenManager.SetEventReceiver(true);
            });
            // The tap handler ignores this mode, so only the window's own button moves the
            // sequence on.
            m_Mode = ANIM_MODE.FIRST_CONTACT_BONUS;
		}
		else
		{
			CheckNewGacha();
		}
	}

	/// <summary>
	/// 新規限定ガチャ解放判定
	/// </summary>
	private void CheckNewGacha()
	{
        // An empty name skips the message box and ends the sequence at once.
        if (!string.IsNullOrEmpty(m_NewGachaDetail))
        {
            var title = Toolbox.Get<GarbezaSystemText>().GetText("txt_gacha_0020");

            // FinishAnimMode is passed as the box's callback, so dismissing the box moves to
            // ANIM_END.
            Toolbox.Get<MessageBoxManager>()
                .SetActive(title, m_NewGachaDetail, 22, null, null, true, FinishAnimMode, MessageBoxManager.MsBtnActionType.Always);

            m_Mode = ANIM_MODE.GACHA_NEW_UNLOCK;
        }
        else // なし
        {
            FinishAnimMode();
        }
	}
	
	private void FinishAnimMode()
	{
		// Shows the tap prompt. The tap handler's ANIM_END branch then notifies stage select.
		m_TapScreen.gameObject.SetActive(true);
		m_Mode = ANIM_MODE.ANIM_END;
	}




	private void PlayGageSe()
	{
		// The flag stops the sound from being started again on every frame that the gauge steps
		// call this.
		if(!m_GageAnimSeStart)
		{
			PlaySe("Play_se_0008");
			m_GageAnimSeStart = true;
		}	
	}

	private void StopGageSe()
	{
		// Sends the stop unconditionally and clears the flag, so the next PlayGageSe starts the
		// sound again.
		PlaySe("Stop_se_0008");
		m_GageAnimSeStart = false;
	}
	
    private void AllPlayerLevelUpAnim()
    {
        PlayGageSe();

        bool isFinished = true;
        bool isEndLevelUpAnim = true;

        // &= on bool does not short-circuit, so every slot's UpdateExpAnimation and
        // IsEndLevelUpAnimation run each frame, even after one slot reports that it is unfinished.
        foreach (ResultCharacterLevelUpUI isLevelUpAnim in m_characterUI.Values)
        {
            isFinished &= isLevelUpAnim.UpdateExpAnimation();
            isEndLevelUpAnim &= isLevelUpAnim.IsEndLevelUpAnimation();
        }

        // When the gauges are done but the level-up animations are still running, the sound is
        // stopped and this step keeps running until those animations end too.
        if (isFinished)
        {
            StopGageSe();

            // アニメーション終了判定
            if (isEndLevelUpAnim)
            {
                // The castle step takes over from the next OnUpdate.
                LevelUp = CastleLevelUpAnim;
                m_Mode = ANIM_MODE.CASTLE_LEVELUP;
                //音声終了しない場合
                m_GageAnimSeStart = false;
            }
        }
    }

        /// <summary>
    /// プレイヤーレベルアップアニメーションのスキップ設定(リザルトアニメの初期を読み込み)
    /// </summary>
    private void AllPlayerLevelUpSkipAnim()
    {
        // Every slot jumps to its final state in one frame before the castle step takes over. The
        // castle gauge has not moved yet, so it still animates.
        foreach (ResultCharacterLevelUpUI isLevelUpAnim in m_characterUI.Values)
        {
            isLevelUpAnim.PlayerLevelUpSkipAnim();
        }
        LevelUp = CastleLevelUpAnim;
        m_Mode = ANIM_MODE.CASTLE_LEVELUP;
        StopGageSe();
    }

    /// <summary>
    /// キャッスルレベルアップアニメーションの処理
    /// </summary>
    private void CastleLevelUpAnim()
    {
        //何らかの問題でnullなら終了
        LevelUpNumAnimation expdata = m_CastleExpData;
        // A null m_CastleExpData, as at the cap, ends the castle phase here without CastleChange
        // and goes straight to the bonus and gacha checks.
        if (expdata == null)
        {
            LevelUp = null;
            StopGageSe();
            CheckFirstContact();
            return;
        }
        PlayGageSe();
        // PrmUpdate advances the values read below. The callbacks set in CastleStatusUpdate carry
        // the level-up and finish effects.
        expdata.PrmUpdate();

        m_CastleDisplayData.ExpGage.fillAmount = expdata.NowExpPrm;

        // MaxLvの時は、表示変更
        if (expdata.NowLevel >= StaticGameVarbs.ResultsInfo.Castle.CapMaxLv)
        {
            // At or above the cap, the gauge shows full with the cap format text instead of
            // current/next.
            m_CastleDisplayData.Exp.text = string.Format(SystemText.GetText("txt_sys_0012"), expdata.LastExp);
            m_CastleDisplayData.ExpGage.fillAmount = 1;
        }
        else
        {
            m_CastleDisplayData.Exp.text = expdata.NowExp.ToString() + "/" + expdata.NextExp;
        }
    }

    /// <summary>
    /// キャッスルレベルアップアニメーションの処理(スキップ時処理)
    /// </summary>
    private void CastleLevelUpSkipAnim()
    {
        LevelUpNumAnimation expdata = m_CastleExpData;
        //何らかの問題でnullなら終了
        if (expdata == null)
        {
            LevelUp = null;
            StopGageSe();
            CheckFirstContact();
            return;
        }
        // Expアニメーション終了宣言
        expdata.PrmSkipUpdate();
        
        // Clearing LevelUp stops the per-frame castle step and makes further taps in
        // CASTLE_LEVELUP do nothing.
        LevelUp = null;
        if (expdata.OldLevel == expdata.NowLevel)
        {
            // レベルアップがない場合、処理を切ってResultへ
            return;
        }

        // Three cases lead to CastleChange. If the level-up animation is idle, it starts with
        // CastleChange as its finish action. If a non-looping one is running, its finish is
        // hooked. If it loops, CastleChange is called now. CastleChange's mode guard ignores any
        // later call.
        if (!m_CastleDisplayData.LvAnimetion.IsPlaying)
        {
            m_CastleDisplayData.LvAnimetion.gameObject.SetActive(true);
            m_CastleDisplayData.LvAnimetion.Play(m_CastleDisplayData.LvAnimetion.InFrame,
                                                        m_CastleDisplayData.LvAnimetion.LoopFrame,
                                                        false,
                                                        () =>
                                                        {
                                                            
                                                            CastleChange();
                                                        });
        }
        else if (!m_CastleDisplayData.LvAnimetion.IsLoop)
        {
            m_CastleDisplayData.LvAnimetion.Sprite.AnimationFinished = (SsSprite sprite) =>
            {
                CastleChange();
            };
        }
        else
        {
            
            CastleChange();
        }
    }

    /// <summary>
    /// キャッスルレベルアップ終了時処理
    /// </summary>
    private void CastleChange()
    {
        // モード移行済みならリターン
        if (m_Mode >= ANIM_MODE.CASTLE_CHANGE)
        {
            return;
        }

        // 城のモデルが変わらない場合
        ResultCastleData resultCastleData = StaticGameVarbs.ResultsInfo.Castle;
        // Without a new model, the rank popup opens only when TargetExpList has more than two
        // entries, meaning at least one level was gained. Its Message3 label is hidden on this
        // path.
        if (resultCastleData.NewModelId == string.Empty)
        {
            LevelUp = null;
            if (resultCastleData.TargetExpList.Length > 2)
            {
                m_Mode = ANIM_MODE.CASTLE_RANKUP;
                m_CastleRankUpDisplayData.CastleVarMsg.gameObject.SetActive(false);
                // Input is off while the popup grows. ForwardRankUpFinished turns it back on so
                // that a tap can close the popup.
                screenManager.SetEventReceiver(false);
                m_CastleRankUpDisplayData.SclRankPopUpTw = Utility.TweenNullCheckAndSetCallBack<TweenScale>(m_CastleRankUpDisplayData.SclRankPopUpTw, ForwardRankUpFinished);
                m_CastleRankUpDisplayData.SclRankPopUpTw.PlayForward();
                PlaySe("PLAY_SE_0006");
            }
            else
            {
                CheckFirstContact();
            }
            return;
        }

        // 3Dで動いていたらリターン
        if (m_CastleTw.onFinished.Count != 0)
        {
            return;
        }

        // 必要数値を注入
        int castleLevel = resultCastleData.BaseLevel + resultCastleData.TargetExpList.Length - 2;
        m_CastleDisplayData.ResultLevel.text = castleLevel.ToString();

        // 終了時コールバックに登録
        EventDelegate eventDelegate = new EventDelegate(ForwardFinished);
        // oneShot removes the delegate after it fires, which empties onFinished again for the
        // guard above.
        eventDelegate.oneShot = true;
        m_CastleTw.SetOnFinished(eventDelegate);
        // At the end of this forward tween, ForwardFinished swaps in the new model and plays the
        // tween in reverse.
        m_CastleTw.PlayForward();

        // In CASTLE_CHANGE, OnUpdate updates the model effect each frame.
        m_Mode = ANIM_MODE.CASTLE_CHANGE;

    }

    /// <summary>
    /// 終了時の処理
    /// </summary>
    private void ReverseFinished()
    {
        // After the model tween reverses, the rank popup opens as in the path without a model
        // change, except that Message3 stays visible.
        m_Mode = ANIM_MODE.CASTLE_RANKUP;

        // ポップアップ処理
        m_CastleRankUpDisplayData.SclRankPopUpTw = Utility.TweenNullCheckAndSetCallBack<TweenScale>(m_CastleRankUpDisplayData.SclRankPopUpTw, ForwardRankUpFinished);
        m_CastleRankUpDisplayData.SclRankPopUpTw.PlayForward();
    }

    private void ForwardFinished()
    {
        // 必要数値を注入
        string model = ("New" + StaticGameVarbs.ResultsInfo.Castle.NewModelId);
        var model3DObj = Forward3DDisplayParent(model);
        currentScene.effectManager.StartEffectChild("eff_1106_0_l", Vector3.one, model3DObj.transform);

        Animation[] anims = model3DObj.GetComponentsInChildren<Animation>();
        foreach (Animation anim in anims)
        {
            // nullならモーション登録されていないため流す
            if(anim["move"] == null)
            {
                continue;
            }
            anim.Play("move");
        }

        // The reverse tween brings the new model back, and ReverseFinished then opens the rank
        // popup.
        EventDelegate eventDelegate = new EventDelegate(ReverseFinished);
        eventDelegate.oneShot = true;
        m_CastleTw.SetOnFinished(eventDelegate);
        m_CastleTw.PlayReverse();
    }

    /// <summary>
    /// リバース時のコールバック
    /// </summary>
    private void ReverseRankUpFinished()
    {
        // Runs once the popup has closed. Input returns and the sequence moves on to the
        // first-contact check.
        screenManager.SetEventReceiver(true);

        CheckFirstContact();
    }

    /// <summary>
    /// フォワード時のコールバック
    /// </summary>
    private void ForwardRankUpFinished()
    {
        // Input comes back once the popup is fully open, so the CASTLE_RANKUP tap branch can close
        // it.
        screenManager.SetEventReceiver(true);
    }



    /// <summary>
    /// Order matters because CastleChange compares modes with &gt;=, so every mode after the castle
    /// gauge must stay at or after CASTLE_CHANGE.
    /// </summary>
    private enum ANIM_MODE
    {
        NONE,
        PLAYER_LEVELUP,
        PLAYER_SKILL_GET,
        PLAYER_ANIM_END,
        CASTLE_LEVELUP,
        CASTLE_CHANGE,
        CASTLE_RANKUP,
        FIRST_CONTACT_BONUS,
        GACHA_NEW_UNLOCK,
        ANIM_END,
    }

    // -----------------------------------------------------------------
    // Private Variables
    // -----------------------------------------------------------------

    // プレイヤーステータス情報
    private Dictionary<int, ResultCharacterLevelUpUI> m_characterUI;

    // キャッスルステータス情報
    private CastleLevelUpData m_CastleDisplayData = new CastleLevelUpData();
    /// <summary>
    /// Null at the castle cap. Both castle steps treat null as the castle phase being done.
    /// </summary>
    private LevelUpNumAnimation m_CastleExpData;

    private delegate void LevelUpAnimation();
    /// <summary>
    /// The per-frame step called by OnUpdate in the gauge modes. Taps and the steps themselves
    /// replace it, and null means no step.
    /// </summary>
    private LevelUpAnimation LevelUp;
    /// <summary>
    /// Rotation about Y per unit of Dt, applied to Obj3D every frame.
    /// </summary>
    private Vector3 m_Angle = new Vector3(0, 10, 0);

    // キャッシュモデルなど
    private GameObject m_CacheAllObj;
    private UILabel m_TapScreen;
    /// <summary>
    /// The current phase. CastleChange compares it with &gt;=, so the order of ANIM_MODE values is
    /// significant.
    /// </summary>
    private ANIM_MODE m_Mode;
    private TweenScale m_CastleTw;

    private CastleRankUpData m_CastleRankUpDisplayData;
    /// <summary>
    /// Stays empty unless OnInit reads a gacha name, and empty means no message box.
    /// </summary>
    private string m_NewGachaDetail = string.Empty;
	private FirstContactBonusWindow m_firstContactWindow = null;
    
    private UISprite m_castleArrow;

	/// <summary>
	/// True between PlayGageSe starting the gauge sound and StopGageSe stopping it.
	/// </summary>
	private bool m_GageAnimSeStart;
}
