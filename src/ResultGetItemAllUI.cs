/*
 * Runs the all-at-once treasure reward sequence as a state machine driven by Update.
 * CreateDropItemAll copies the rewards from StaticGameVarbs.ResultsInfo.RewardItemList, builds an
 * icon per item in the grid and a cloned effect per icon, and counts drop entries (RewardType 0).
 * StartMoveTresures sends each movable treasure to the effect just past the drop entries and shows
 * the box when it arrives; once all have arrived and a pause ends, the state becomes WaitShow.
 * StartShowItemIcons then opens the effects one by one, pausing on the ResultDataAllUI detail
 * panel for items whose State is not negative, until End. Frame values are divided by 30 and
 * counted down with the result state's time manager. SetFront, SetDataUI, tresures and resultState
 * must be set before the sequence runs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一括表示の獲得アイテム演出
/// </summary>
public class ResultGetItemAllUI : MonoBehaviour
{
    //------------------------------
    // 定数
    //------------------------------
    /// <summary>ヘディングアニメーションのパス</summary>
    private const string HeadingAnimationPath = "HeadingAnim";
    /// <summary>アイテムのノード</summary>
    private const string ItemAllPath = "ItemAll";
    /// <summary> アイテムのノード名 </summary>
    private const string ItemNameFormat = "Item{0:00}";

    /// <summary>ステート</summary>
    private enum State
    {
        /// <summary>
        /// The order matters: isReady and the Start guards compare states with &lt; and &lt;=, so
        /// new states must keep this sequence.
        /// </summary>
        Wait, MoveTresures, WaitMove, WaitShow, ShowItems, ShowDetail, WaitDetail, End
    }

    //------------------------------
    // メンバ
    //------------------------------
    public float m_spanFrame = 5.0f;
    /// <summary>
    /// Like m_spanFrame, these frame values become countdown times when divided by 30.
    /// </summary>
    public float m_waitShowFrame = 30.0f;
    public float m_showDetailFrame = 60.0f;
    public float TreasureStartMoveFrame = 6.0f;
    public float TreasureShowFrame = 5.0f;
    public float TreasureChangeFrame = 5.0f;

    /// <summary>ステート</summary>
    private State m_state = State.Wait;
    /// <summary>待ち時間</summary>
    private float m_counter = 0.0f;
    /// <summary>ヘッディングが再生済み</summary>
    private bool m_isHeadPlayed = false;
    /// <summary> 現在参照中の配列 </summary>
    private int m_currentIndex = 0;
    /// <summary> 宝箱が出現した数 </summary>
    private int m_showCount = 0;
    /// <summary> ドロップが入っていた数 </summary>
    private int m_dropCount = 0;

    /// <summary> エフェクトのノード </summary>
    private Transform m_effectRoot = null;
    /// <summary> 表示する元のエフェクト </summary>
    private ResultGetItemEffectUI m_originEffect = null;
    /// <summary>宝箱演出のデータ</summary>
    private UIGrid m_itemGrid = null;
    /// <summary> 取得したリザルトアイテムデータ </summary>
    private List<ResultItemData> m_itemList = null;
    /// <summary> ステータス情報 </summary>
    private ResultDataAllUI m_dataUI = null;
    /// <summary>ヘディングアニメーション</summary>
    private GarbezaSsSpritePlayer m_headingAnimation = null;
    /// <summary>演出用エフェクト</summary>
    private List<ResultGetItemEffectUI> m_tresureEffects = null;


    //------------------------------
    // メソッド
    //------------------------------
    /// <summary> データのプロパティ </summary>
    public ResultDataAllUI dataUI { get { return m_dataUI; } }
    /// <summary>移動用宝箱</summary>
    public List<ResultTresureUI> tresures { private get; set; }
    /// <summary>準備ができているか</summary>
    public bool isReady { get { return m_state > State.WaitMove; } }
    /// <summary>終了しているか</summary>
    public bool isEnd { get { return m_state == State.End; } }
    /// <summary>戦闘終了ステート</summary>
    public ResultStateEvaluationDropItem resultState { private get; set; }

    /// <summary>
    /// This ItemAll grid is under this object; SetFront finds a separate ItemAll under the front
    /// parent to use as the effect root.
    /// </summary>
    private void Awake()
    {
        // パスからスクリプト取得
        Utility.FindChildAndComponentNullCheck(gameObject, ItemAllPath,     out m_itemGrid);
    }

    /// <summary>
    /// 付ける親(カメラ)とデータ格納UIのセット
    /// </summary>
    public void SetFront(GameObject a_parent)
    {
        // The heading animation and the effect root come from a_parent, not from this object's
        // children.
        Utility.FindChildAndComponentNullCheck(a_parent, HeadingAnimationPath,  out m_headingAnimation);
        
        if (Utility.FindChildAndComponentNullCheck(a_parent, ItemAllPath, out m_effectRoot))
        {
            // The template effect is the child "Item00". CreateDropItemAll clones and then
            // destroys it, so icons can be built once per SetFront.
            Utility.FindChildAndComponentNullCheck(m_effectRoot.gameObject, string.Format(ItemNameFormat, 0), out m_originEffect);
        }
    }

    /// <summary>
    /// 取得アイテムデータのUIを折りたたんだものをセットする
    /// </summary>
    public void SetDataUI(ResultDataAllUI a_dataUI)
    {
        m_dataUI = a_dataUI;
    }

    /// <summary>
    /// ドロップアイテム一覧を作成する
    /// </summary>
    public void CreateDropItemAll()
    {
        // The item list and drop count are rebuilt even when the checks below stop the icons from
        // being built.
        MakeItemList();

        if (m_itemList == null || m_itemList.Count == 0)
        {
            return;
        }

        if (m_originEffect == null)
        {
            return;
        }
        // A grid that already has children is treated as built, and the method returns without
        // adding more.
        if (m_itemGrid == null || m_itemGrid.transform.childCount != 0)
        {
            return;
        }

        m_tresureEffects = new List<ResultGetItemEffectUI>();

        // アイテムの個数分アイテムを作成する
        // ドロップアイテムは前に持ってくるので0から
        for (int i = 0; i < m_itemList.Count; i++)
        {
            ResultItemData tResultData = m_itemList[i];
            // アイテムのアイコンを作成してグリッドで並べる
            BaseIconUI tIcon = BaseIconUI.CreateUI(m_itemGrid.gameObject, BaseIconUI.ICON_TYPE.S, tResultData.Type, string.Format(ItemNameFormat, i + 1));
            if (tIcon == null)
            {
                continue;
            }

            // 背景用画像格納
            tIcon.Blank.spriteName = "re_006_0" + tResultData.BoxType;

            switch (tResultData.Type)
            {
            case ItemType.Costume:
                // The icon is cast with as, on the assumption that CreateUI returned the class
                // that matches the item type.
                CostumeIconUI tCosUi = tIcon as CostumeIconUI;
                tCosUi.SetIconTex(tResultData.ModelId + "_icn");
                break;
            case ItemType.Weapon:
                WeaponIconUI tWeaponUi = tIcon as WeaponIconUI;
                tWeaponUi.SetMainIconTex(tResultData.ModelId + "_icn");
                tWeaponUi.SetSubIconTex(tResultData.SubModelId + "_icn");
                tWeaponUi.SetSizeIcon(tResultData.UnitSize);
                break;
            // Gold and ruby share one icon class and differ only in which count they display.
            case ItemType.Gold:
                GoldRubyIconUI tGoldUi = tIcon as GoldRubyIconUI;
                tGoldUi.SetIconTex(tResultData.ModelId);
                tGoldUi.SetNum(tResultData.GoldNum);
                break;
            case ItemType.Ruby:
                GoldRubyIconUI tRubyUi = tIcon as GoldRubyIconUI;
                tRubyUi.SetIconTex(tResultData.ModelId);
                tRubyUi.SetNum(tResultData.RubyNum);
                break;
            case ItemType.EvoMaterial:
                EvolutionItemIconUI tMaterialUi = tIcon as EvolutionItemIconUI;
                tMaterialUi.SetIconTex(tResultData.ModelId);
                break;
            default: break;
            }

            // 効果保存用ノード
            ResultGetItemEffectUI tTresureEffect = Instantiate(m_originEffect);
            tTresureEffect.name = tIcon.name;
            tTresureEffect.transform.parent = m_effectRoot;
            tTresureEffect.transform.localPosition = Vector3.zero;
            tTresureEffect.transform.localRotation = Quaternion.identity;
            tTresureEffect.transform.localScale = Vector3.one;
            tTresureEffect.SetIcon(tIcon);
            tTresureEffect.resultState = resultState;
            // This is the same RewardType 0 test MakeItemList uses to count drops.
            tTresureEffect.isDrop = tResultData.RewardType == 0;

            m_tresureEffects.Add(tTresureEffect);
        }

        // 作成し終わったので並び替え
        m_itemGrid.Reposition();

        // 元のオブジェクト削除
        Destroy(m_originEffect.gameObject);
        // With the template gone, later calls stop at the m_originEffect check.
        m_originEffect = null;
    }

    /// <summary>
    /// アイテムリストを作成
    /// </summary>
    private void MakeItemList()
    {
        // For example, reward types [0, 0, 1, 2] give m_dropCount 2; the list keeps the source
        // order.
        m_dropCount = 0;
        m_itemList = new List<ResultItemData>();
        for (int i = 0; i < StaticGameVarbs.ResultsInfo.RewardItemList.Count; i++)
        {
            m_itemList.Add(StaticGameVarbs.ResultsInfo.RewardItemList[i]);

            if (StaticGameVarbs.ResultsInfo.RewardItemList[i].RewardType == 0)
            {
                m_dropCount++;
            }
        }
    }

    /// <summary>
    /// Wait, WaitShow, WaitDetail and End do nothing here. StartShowItemIcons leaves WaitShow, and
    /// the Hide callback leaves WaitDetail.
    /// </summary>
    private void Update()
    {
        switch (m_state)
        {
        case State.MoveTresures:    // 移動中
            UpdateMoveTresures();
            break;
        case State.WaitMove:        // 移動終了待ち
            UpdateMoveWait();
            break;
        case State.ShowItems:       // アイテム表示
            UpdateShowItems();
            break;
        case State.ShowDetail:      // アイテム詳細表示
            UpdateShowDetail();
            break;
        }
    }

    /// <summary>
    /// 移動中
    /// </summary>
    private void UpdateMoveTresures()
    {
        // A positive counter means the pause before the next launch is still running.
        if (UpdateCounter())
        {
            return;
        }

        // 移動終了
        if( tresures.Count <= m_currentIndex)
        {
            // After the last launch, the state waits m_waitShowFrame/30; the default of 30 gives
            // 1.0.
            m_counter = m_waitShowFrame / 30.0f;
            m_state = State.WaitMove;
            return;
        }

        // The next launch comes m_spanFrame/30 later; the default of 5 gives about 0.167.
        m_counter += m_spanFrame / 30.0f;

        // Treasures map to the effects after the drop entries: with 2 drops, tresures[0] goes to
        // effect 2 and tresures[1] to effect 3.
        int tIndex = m_currentIndex + m_dropCount;
        // リスト調整(必ず存在はしてるのでここでチェック)
        if (m_tresureEffects.Count <= tIndex)
        {
            return;
        }

        // 表示する宝箱を移動開始させる
        tresures[m_currentIndex].StartMove(m_tresureEffects[tIndex].transform.position, () =>
        {
            // 宝箱出現
            ShowTresure(tIndex);
        }, TreasureStartMoveFrame);
        m_currentIndex += 1;
    }

    /// <summary>
    /// 移動終了
    /// </summary>
    private void UpdateMoveWait()
    {
        // 表示した数が予定数になっていない
        // リセット時に 0 == 0になるので注意
        if (m_showCount < m_currentIndex)
        {
            return;
        }

        // 待機
        if (UpdateCounter())
        {
            return;
        }

        m_counter = 0.0f;
        m_state = State.WaitShow;
    }
    
    /// <summary>
    /// アイテム表示
    /// </summary>
    private void UpdateShowItems()
    {
        if (UpdateCounter())
        {
            return;
        }

        // Every item has been opened, so the sequence ends.
        if (m_itemList.Count <= m_currentIndex)
        {
            m_counter = 0.0f;
            m_state = State.End;
            return;
        }

        // ChangeIcon may switch to ShowDetail, which overwrites this counter with the detail time.
        m_counter += m_spanFrame / 30.0f;

        ChangeIcon(m_currentIndex);

        m_currentIndex += 1;
    }

    /// <summary>
    /// アイテム詳細表示
    /// </summary>
    private void UpdateShowDetail()
    {
        if (UpdateCounter())
        {
            return;
        }
        // When the detail time runs out, HideDataUI moves to WaitDetail until the panel's
        // out-animation completes.
        HideDataUI();
    }

    /// <summary>
    /// カウンター
    /// </summary>
    /// <returns> 待機中かどうか </returns>
    private bool UpdateCounter()
    {
        // The counter can overshoot below zero by up to one step; for example, 0.01 minus 0.016
        // leaves -0.006, and a following += of 0.167 gives 0.161.
        if (m_counter <= 0.0f)
        {
            return false;
        }

        // Time is taken from resultState's time manager, so resultState must be set before any
        // countdown.
        m_counter -= resultState.timeManager.Dt();
        return true;
    }

    /// <summary> リセット </summary>
    public void Reset()
    {
        // Reset leaves m_itemList and m_dropCount alone, since MakeItemList rebuilds those.
        m_state = State.Wait;
        m_counter = 0.0f;
        m_isHeadPlayed = false;
        m_currentIndex = 0;
        m_showCount = 0;

        if (m_headingAnimation != null)
        {
            m_headingAnimation.Stop();
            m_headingAnimation.gameObject.SetActive(false);
        }

        if (m_dataUI != null)
        {
            // resultState is passed down before the data UI rebuilds its panels.
            m_dataUI.resultState = resultState;
            m_dataUI.Reset();
        }

        // m_tresureEffects is null until CreateDropItemAll builds it, so the effects are reset
        // only once it exists.
        if (m_tresureEffects != null)
        {
            foreach(var effect in m_tresureEffects)
            {
                effect.Reset();
            }
        }
    }

    /// <summary> 演出スタート </summary>
    public void StartMoveTresures()
    {
        // Starts only from Wait; a running or finished sequence is not restarted.
        if (State.MoveTresures <= m_state)
        {
            return;
        }

        m_currentIndex = 0;
        m_showCount = 0;
        m_counter = 0.0f;
        m_state = State.MoveTresures;
    }

    /// <summary> 演出スキップ </summary>
    public void SkipMoveTresures()
    {
        // Skipping jumps straight to WaitShow whatever the progress, with no m_showCount
        // bookkeeping.
        foreach (ResultTresureUI tTresure in tresures)
        {
            tTresure.SkipMove();
        }
        if (m_tresureEffects != null)
        {
            foreach (ResultGetItemEffectUI tEffect in m_tresureEffects)
            {
                tEffect.SkipShowTresure();
            }
        }

        m_counter = 0.0f;
        m_state = State.WaitShow;
    }
    /// <summary> 演出スタート </summary>
    public void StartShowItemIcons()
    {
        // Starts from any state before ShowItems, including Wait, so the move phase does not have
        // to run first.
        if (State.ShowItems <= m_state)
        {
            return;
        }

        m_currentIndex = 0;
        m_showCount = 0;
        m_counter = 0.0f;
        m_state = State.ShowItems;
    }

    /// <summary> タップ時のイベント(ここは自動スキップのみ対応) </summary>
    public void OnTapShowItemIcons()
    {
        // Taps in any other state are ignored.
        switch (m_state)
        {
        case State.ShowItems:  // アイテム表示(スキップ)
            SkipChangeIcon();
            break;
        case State.ShowDetail:  // アイテム詳細表示(スキップ)
            HideDataUI();
            break;
        }
    }

    /// <summary> アイテムのデータを返す </summary>
    public ResultItemData GetItemData(int a_index)
    {
        if (m_itemList == null)
        {
            return null;
        }
        // An index at or past the end returns null instead of throwing.
        if (m_itemList.Count <= a_index)
        {
            return null;
        }
        
        return m_itemList[a_index];
    }

    /// <summary>
    /// ヘディングアニメーション再生
    /// </summary>
    private void PlayHeadAnimation()
    {
        // The heading plays once per Reset, when the first box is shown.
        if (m_isHeadPlayed)
        {
            return;
        }

        m_headingAnimation.gameObject.SetActive(true);
        m_headingAnimation.Play(false, null);

        m_isHeadPlayed = true;
    }

    /// <summary>
    /// 宝箱の表示
    /// </summary>
    private void ShowTresure(int a_index)
    {
        // リスト調整
        if (m_tresureEffects.Count <= a_index)
        {
            return;
        }

        PlayHeadAnimation();
        // The box appears over TreasureShowFrame, and the count lets UpdateMoveWait know that this
        // treasure has arrived.
        m_tresureEffects[a_index].ShowTresure(TreasureShowFrame);

        m_showCount++;
    }

    /// <summary>
    /// 開けた演出＆アイコン変更
    /// </summary>
    private void ChangeIcon(int a_index)
    {
        // リスト調整
        if (m_tresureEffects.Count <= a_index)
        {
            return;
        }

        m_tresureEffects[a_index].ChangeIcon(TreasureChangeFrame);
        // The return value is ignored; the state changes to ShowDetail only when a panel is
        // actually shown.
        ShowDataUI(a_index);
    }

    /// <summary>
    /// 開けた演出＆アイコン変更スキップ
    /// </summary>
    private void SkipChangeIcon()
    {
        // 表示終了
        for (int i = 0; i < m_currentIndex; i++)
        {
            // リスト調整
            if (m_tresureEffects.Count <= i)
            {
                break;
            }

            m_tresureEffects[i].SkipChangeIcon();
        }

        // 直接ShowDataUIを呼ぶので進める
        while (m_currentIndex < m_itemList.Count)
        {
            if (SkipChangeIcon(m_currentIndex))
            {
                m_currentIndex += 1;
                return;
            }
            else
            {
                m_currentIndex += 1;
            }
        }

        // The skip reached the end without opening any panel, so the sequence ends.
        if (m_itemList.Count <= m_currentIndex)
        {
            m_counter = 0.0f;
            m_state = State.End;
            return;
        }
    }

    /// <summary>
    /// アイテム詳細の表示
    /// </summary>
    /// <param name="a_index"> index番号 </param>
    /// <returns> 詳細を出したかどうか </returns>
    private bool ShowDataUI(int a_index)
    {
        // リスト調整
        if (m_itemList == null)
        {
            return false;
        }
        if (m_itemList.Count <= a_index)
        {
            return false;
        }

        // 演出なしかどうか
        if (m_itemList[a_index].State < 0)
        {
            return false;
        }

        // リスト調整
        if (m_dataUI == null)
        {
            return false;
        }
        
        // The panel gets both the result entry and its NewGetItemList entry, which is looked up by
        // the entry's State.
        m_dataUI.ActiveGetNewItemData(m_itemList[a_index], GetNewItemData(m_itemList[a_index]));

        m_state = State.ShowDetail;
        // The detail stays up for m_showDetailFrame/30; the default of 60 gives 2.0.
        m_counter = m_showDetailFrame / 30.0f;

        return true;
    }
    
    /// <summary>
    /// 開けた演出＆アイコン変更スキップ
    /// </summary>
    /// <param name="a_index"> index番号 </param>
    /// <returns> 詳細を出したかどうか </returns>
    private bool SkipChangeIcon(int a_index)
    {
        // リスト調整
        if (m_tresureEffects.Count <= a_index)
        {
            return false;
        }

        // 演出スキップ
        m_tresureEffects[a_index].SkipChangeIcon();

        return ShowDataUI(a_index);
    }

    /// <summary>
    /// アイテムデータの表示終了
    /// </summary>
    private void HideDataUI()
    {
        if (m_dataUI == null)
        {
            return;
        }

        // WaitDetail blocks Update and taps until Hide's callback runs.
        m_state = State.WaitDetail;

        m_dataUI.Hide(() =>
        {
            // After the panel is hidden, the next icon opens m_spanFrame/30 later.
            m_counter = m_spanFrame / 30.0f;
            m_state = State.ShowItems;
        });
    }
    
    /// <summary>
    /// データを取得
    /// </summary>
    private NewItemData GetNewItemData(ResultItemData a_data)
    {
        // State is used directly as the index; this is reached only through ShowDataUI, after its
        // State check.
        return StaticGameVarbs.ResultsInfo.NewGetItemList[a_data.State];
    }
}
