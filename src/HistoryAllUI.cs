/*
 * Drives a bar of age buttons plus one event button. Awake pairs each button with its
 * selection-frame alpha tween and badge scale tween, and stores them in per-age dictionaries or in
 * the Event fields. UpdateActiveHistoryBtn and UpdateActiveEventBtn run the same pass, which
 * shows, hides, enables or disables each age button from StageMaster and the player's age. Each
 * then highlights the chosen button, records it in SelectAgeFlag or EventSelectFlag and toggles
 * the shield collider. The badge methods play tweens forward to show and in reverse to hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HistoryAllUI : MonoBehaviour
{
	/// <summary>
	/// 上部時代遷移ボタン
	/// </summary>
	public Dictionary<AgeType, GarbezaUIButton> HistoryBtnDict { get; private set; }

	/// <summary>
	/// 上部時代遷移ボタン(Select)
	/// </summary>
	public Dictionary<AgeType, TweenAlpha> HistorySelectFrameDict { get; private set; }

	/// <summary>
	/// 上部時代遷移ボタン(Badge)
	/// </summary>
	public Dictionary<AgeType, TweenScale> HistoryBadgeDict { get; private set; }

	/// <summary>
	/// 上部イベント遷移ボタン
	/// </summary>
	public GarbezaUIButton EventBtn { get; private set; }

	/// <summary>
	/// 上部イベント遷移ボタン(Select)
	/// </summary>
	public TweenAlpha EventSelectFrame { get; private set; }

	/// <summary>
	/// 上部イベント遷移ボタン(Badge)
	/// </summary>
	public TweenScale EventBadge { get; private set; }

	/// <summary>
	/// 演出用シールド
	/// </summary>
	private Collider m_shield;

	/// <summary>
	/// イベント選択フラグ
	/// </summary>
	public bool EventSelectFlag { get; private set; }

	/// <summary>
	/// 時代選択フラグ(TimeTravel等の演出に使用)
	/// </summary>
	public AgeType SelectAgeFlag { get; private set; }

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// 時代変更ボタンの数
		var ageNum = 5;

		// 子GameObject内のボタンを取得
		GameObject AgeBtnAll;
		// When the Shield collider or AgeBtnAll is missing, Awake ends with every dictionary and
		// event field still null.
		if (!Utility.FindChildAndComponentNullCheck(gameObject, "Shield", out m_shield)
				|| !Utility.FindChildNullCheck(gameObject.transform, "AgeBtnAll", out AgeBtnAll))
		{
			return;
		}

		// The loop pairs the i-th button found with (AgeType)i, so child order under AgeBtnAll
		// decides which buttons are registered.
		GarbezaUIButton[] AgeBtns = AgeBtnAll.GetComponentsInChildren<GarbezaUIButton>();
		if (AgeBtns == null)
		{
			Console.LogError("GarbezaUIButton null Error");
		}

		if (AgeBtns.Length != ageNum)
		{
			Console.LogError("時代変更ボタンの数があっていません。");
		}

		HistoryBtnDict = new Dictionary<AgeType, GarbezaUIButton>();
		HistorySelectFrameDict = new Dictionary<AgeType, TweenAlpha>();
		HistoryBadgeDict = new Dictionary<AgeType, TweenScale>();
		for (var i = 0; i < ageNum; i++)
		{
			var EnumString = (AgeType)i;
			TweenAlpha SelectFrame = null;
			TweenScale Badge = null;
			// A failed lookup ends Awake here, leaving later buttons unregistered and skipping the
			// flag setup at the end.
			if (!Utility.FindChildAndComponentNullCheck(AgeBtns[i].gameObject
					, "Root/Frame", out SelectFrame))
			{
				return;
			}

			// Badges are looked up under AgeBtnAll by the button name plus "_CautionAll", e.g.
			// Past needs a child Past_CautionAll.
			if (!Utility.FindChildAndComponentNullCheck(AgeBtnAll
					, AgeBtns[i].name + "_CautionAll", out Badge))
			{
				return;
			}

			// Age時代ボタン登録
			if (AgeBtns[i].name == EnumString.ToString())
			{
				// A button is registered only when its name equals the enum name of its index; a
				// mismatch is skipped without any error.
				HistorySelectFrameDict[EnumString] = SelectFrame;
				HistoryBtnDict[EnumString] = AgeBtns[i];
				HistoryBadgeDict[EnumString] = Badge;
			}

			// イベント時代ボタン
			if (AgeBtns[i].name == "Event")
			{
				EventSelectFrame = SelectFrame;
				EventBtn = AgeBtns[i];
				EventBadge = Badge;
			}
		}

		//初期化
		EventSelectFlag = false;
		// AgeType.Length marks that no age has been selected yet.
		SelectAgeFlag = AgeType.Length;
	}

	/// <summary>
	/// タイムトラベル発動時、時代遷移ボタンをアクティブにする
	/// </summary>
	public void UpdateEnabledTimeTravelActiveHistoryBtn(bool tf = true)
	{
		// 更新処理
		var HistoryBtnArray = HistoryBtnDict.Keys.ToArray();
		for (var i = 0; i < HistoryBtnArray.Length; i++)
		{
			HistoryBtnDict[HistoryBtnArray[i]].SetEnable(tf, true);
		}
	}

	/// <summary>
	/// 時代遷移ボタンの状態を更新
	/// </summary>
	/// <param name="age">次に行う時代遷移演出の時代</param>
	public void UpdateActiveHistoryBtn(AgeType age)
	{
		// 選択状態をいない時代でもうけておく
		SelectAgeFlag = age;
		// Selecting an age clears the event selection and disables the shield that
		// UpdateActiveEventBtn enables.
		EventSelectFlag = false;
		m_shield.enabled = false;

		// イベントボタンを非選択状態にする
		EventSelectFrame.gameObject.SetActive(false);
		EventBtn.SetEnable(true);
		TweenScale.Begin(EventBtn.gameObject, 0.2f, Vector3.one);

		// 更新処理
		var HistoryBtnArray = HistoryBtnDict.Keys.ToArray();
		for (var i = 0; i < HistoryBtnArray.Length; i++)
		{
			// 非表示なら表示する
			if (!HistoryBtnDict[HistoryBtnArray[i]].gameObject.activeInHierarchy)
			{
				HistoryBtnDict[HistoryBtnArray[i]].gameObject.SetActive(true);
			}
			HistorySelectFrameDict[HistoryBtnArray[i]].gameObject.SetActive(false);
			// Each button is first reset to shown, unframed and scale 1, so no earlier highlight
			// survives the branches below.
			TweenScale.Begin(HistoryBtnDict[HistoryBtnArray[i]].gameObject, 0.2f, Vector3.one);

			// 時代解放ストーリーの表示状態からボタンを表示するかどうか決定する
			// 新都市だけは開放状況が条件に入らない
			if (StageMaster.EnabledLastAge == 0 && HistoryBtnArray[i] == AgeType.Another)
			{
				// 非表示
				HistoryBtnDict[HistoryBtnArray[i]].gameObject.SetActive(false);
			}
			// タイムトラベル状態か特定の時代にいる場合は表示する
			else if (StageMaster.EnabledTimeTravel != 0
					|| StaticGameVarbs.PlayerUserStatus.MyAge == HistoryBtnArray[i])
			{
				HistoryBtnDict[HistoryBtnArray[i]].SetEnable(true);
			}
			// その他の場合
			else
			{
				// 無効化して、後で見る
				HistoryBtnDict[HistoryBtnArray[i]].SetEnable(false);
				// その時代のステージリストをもらう
				var stagelist = StageMaster.GetStageList(HistoryBtnArray[i]);
				// 有効化
				for (var j = 0; j < stagelist.Count; j++)
				{
					// The first stage not in Lock enables the button and ends the scan; if all
					// stages are locked or the list is empty, the button stays disabled.
					if (stagelist[j].State != StageMaster.State.Lock)
					{
						HistoryBtnDict[HistoryBtnArray[i]].SetEnable(true);
						break;
					}
				}
			}
		}

		// When the button was hidden above (e.g. Another while EnabledLastAge is 0) or is
		// disabled, no highlight is drawn, though SelectAgeFlag already holds age; an age missing
		// from HistoryBtnDict makes the indexer throw.
		if (!HistoryBtnDict[age].isActiveAndEnabled)
		{
			return;
		}

		// ボタン選択中の表現
		HistoryBtnDict[age].SetEnable(false, false);
		HistorySelectFrameDict[age].gameObject.SetActive(true);
		// Setting tweenFactor to 0 and value to 1 restarts the frame fade from its start, even if
		// it was mid-play.
		HistorySelectFrameDict[age].tweenFactor = 0.0f;
		HistorySelectFrameDict[age].value = 1.0f;
		HistorySelectFrameDict[age].PlayForward();
		TweenScale.Begin(HistoryBtnDict[age].gameObject, 0.2f, new Vector3(1.2f, 1.2f, 1.2f));
	}

	/// <summary>
	/// イベント遷移ボタンの状態を更新
	/// </summary>
	public void UpdateActiveEventBtn()
	{
		// エフェクト用
		EventSelectFlag = true;
		// Runs the same visibility pass as UpdateActiveHistoryBtn, but sets the event flag and
		// enables the shield; SelectAgeFlag keeps its last value.
		m_shield.enabled = true;

		// 更新処理
		var HistoryBtnArray = HistoryBtnDict.Keys.ToArray();
		for (var i = 0; i < HistoryBtnArray.Length; i++)
		{
			// 非表示なら表示する
			if (!HistoryBtnDict[HistoryBtnArray[i]].gameObject.activeInHierarchy)
			{
				HistoryBtnDict[HistoryBtnArray[i]].gameObject.SetActive(true);
			}
			HistorySelectFrameDict[HistoryBtnArray[i]].gameObject.SetActive(false);
			TweenScale.Begin(HistoryBtnDict[HistoryBtnArray[i]].gameObject, 0.2f, Vector3.one);

			// 時代解放ストーリーの表示状態からボタンを表示するかどうか決定する
			// 新都市だけは開放状況が条件に入らない
			if (StageMaster.EnabledLastAge == 0 && HistoryBtnArray[i] == AgeType.Another)
			{
				// 非表示
				HistoryBtnDict[HistoryBtnArray[i]].gameObject.SetActive(false);
			}
			// タイムトラベル状態か特定の時代にいる場合は表示する
			else if (StageMaster.EnabledTimeTravel != 0
					|| StaticGameVarbs.PlayerUserStatus.MyAge == HistoryBtnArray[i])
			{
				HistoryBtnDict[HistoryBtnArray[i]].SetEnable(true);
			}
			// その他の場合
			else
			{
				// 無効化して、後で見る
				HistoryBtnDict[HistoryBtnArray[i]].SetEnable(false);
				// その時代のステージリストをもらう
				var stagelist = StageMaster.GetStageList(HistoryBtnArray[i]);
				// 有効化
				for (var j = 0; j < stagelist.Count; j++)
				{
					if (stagelist[j].State != StageMaster.State.Lock)
					{
						HistoryBtnDict[HistoryBtnArray[i]].SetEnable(true);
						break;
					}
				}
			}
		}

		// A hidden or disabled event button still gets the pass above but no highlight.
		if (!EventBtn.isActiveAndEnabled)
		{
			return;
		}

		// ボタン選択中の表現
		EventBtn.SetEnable(false, false);
		EventSelectFrame.gameObject.SetActive(true);
		EventSelectFrame.tweenFactor = 0.0f;
		EventSelectFrame.value = 1.0f;
		EventSelectFrame.PlayForward();
		TweenScale.Begin(EventBtn.gameObject, 0.2f, new Vector3(1.2f, 1.2f, 1.2f));
	}

	/// <summary>
	/// 上部時代遷移ボタンのバッジを更新
	/// </summary>
	/// <param name="tf">表示v非表示</param>
	public void UpdateBadgeAll(bool tf)
	{
		// Covers age badges only, regardless of button state; the event badge is left as it is.
		var HistoryBtnArray = HistoryBadgeDict.Keys.ToArray();
		for (var i = 0; i < HistoryBtnArray.Length; i++)
		{
			if (tf)
			{
				HistoryBadgeDict[HistoryBtnArray[i]].PlayForward();
			}
			else
			{
				HistoryBadgeDict[HistoryBtnArray[i]].PlayReverse();
			}
		}
	}

	/// <summary>
	/// 上部時代遷移ボタンのバッジを更新
	/// </summary>
	/// <param name="ages">時代リスト</param>
	public void UpdateBadgeAll(List<AgeType> ages, bool eventFlag)
	{
		// 一旦全部非表示にする
		UpdateBadgeAll(false);

		// All age badges are hidden first so that only listed ages end up shown; the event badge
		// is set before the null check, so it updates even when ages is null.
		UpdateEventBadge(eventFlag);

		// 時代リストがnullだったら処理をしない
		if (ages == null)
		{
			return;
		}

		// そのあとリストの中のオブジェクトのみ表示にする
		for (var i = 0; i < ages.Count; i++)
		{
			// 辞書に持っていないキーが来たらスルー
			if (!HistoryBadgeDict.ContainsKey(ages[i]))
			{
				continue;
			}
			UpdateBadge(ages[i], true);
		}
	}

	/// <summary>
	/// 上部時代遷移ボタンのバッジを更新
	/// </summary>
	/// <param name="age">時代</param>
	/// <param name="tf">表示v非表示</param>
	public void UpdateBadge(AgeType age, bool tf)
	{
		// ロック中の時代ならボタンが存在しない場合はスルー
		if (HistoryBtnDict[age].Sprite.color == HistoryBtnDict[age].DisableColor
				|| !HistoryBtnDict[age].gameObject.activeInHierarchy)
		{
			// Buttons tinted with their DisableColor, or inactive in the hierarchy, keep their
			// badge as it is, for hiding as well as for showing.
			return;
		}

		if (tf)
		{
			HistoryBadgeDict[age].PlayForward();
		}
		else
		{
			HistoryBadgeDict[age].PlayReverse();
		}
	}

	/// <summary>
	/// 上部イベント遷移ボタンのバッジを更新
	/// </summary>
	/// <param name="tf">表示v非表示</param>
	public void UpdateEventBadge(bool tf)
	{
		if (tf)
		{
			EventBadge.PlayForward();
		}
		else
		{
			EventBadge.PlayReverse();
		}
	}
}
