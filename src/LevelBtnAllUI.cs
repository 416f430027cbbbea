/*
 * Manages difficulty buttons named like Hard_ON or Hard_OFF, plus a badge tween for each ON
 * button. Awake finds them by name, and SetBtnActionAll makes a finished press parse its button
 * name into NowDifficulty. CreateOpenDifficultyList must run before CheckOpenDifficulty, and
 * before SetQuestDifficultyBtn if closed difficulties should be disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelBtnAllUI : MonoBehaviour
{
	/// <summary>
	/// 開いている難易度リスト
	/// </summary>
	private List<QuestDifficulty> m_openDifficultyList;

	/// <summary>
	/// ベースレベルボタン
	/// </summary>
	public GarbezaUIButton[] LvBtns { get; private set; }

	/// <summary>
	/// ベースレベルボタンバッジ
	/// </summary>
	public TweenScale[] Badges { get; private set; }

	/// <summary>
	/// 現在選択中の難易度
	/// </summary>
	public QuestDifficulty NowDifficulty { get; private set; }

	/// <summary>
	/// ベースレベルボタンの初期化
	/// </summary>
	private void Awake()
	{
		// 難易度を活かしたボタン取得に変更
		LvBtns = GetComponentsInChildren<GarbezaUIButton>();
		if (LvBtns == null)
		{
			Console.LogError("GarbezaUIButton null Error");
		}

		// バッジ
		Badges = new TweenScale[3];
		var j = 0;
		for (var i = 0; i < LvBtns.Length; i++)
		{
			if (!LvBtns[i].name.Contains("ON"))
			{
				continue;
			}
			// An ON button named Hard_ON looks for a child named Hard_CautionAll under this
			// object.
			string searchString = LvBtns[i].name.Replace("ON", "CautionAll");
			GameObject Badge;
			var b = Utility.FindChildNullCheck(gameObject.transform, searchString, out Badge);
			// Badges fill in the order ON buttons are found; the first missing badge stops the
			// loop, and unfilled slots stay null, which the badge methods skip.
			var b2 = Utility.ComponentNullCheck(Badge, out Badges[j]);
			if (!b || !b2)
			{
				break;
			}
			j++;
		}
	}

	/// <summary>
	/// ベースレベルボタン作成
	/// </summary>
	public void SetBtnActionAll(Action<QuestDifficulty> FinishCallback)
	{
		for (var i = 0; i < LvBtns.Length; i++)
		{
			LvBtns[i].ClickCallback = (button) =>
			{
				// Input goes off when the press starts and comes back on only after the callback
				// passed to SetBtnActionAll has run.
				Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
			};

			LvBtns[i].FinishCallback = (button) =>
			{
				// The difficulty comes from the pressed button's name, so its ON and OFF forms map
				// to the same value.
				NowDifficulty = LevelBtnAllUI.StringToQuestDifficulty(button.name);
				FinishCallback(NowDifficulty);
				Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
			};
		}
	}

	/// <summary>
	/// ベースレベルボタンバッジアクション
	/// </summary>
	public void SetBadgeActionAll(bool tf)
	{
		for (var i = 0; i < Badges.Length; i++)
		{
			// エラーで落ちないようにnullだったら処理しない
			if (Badges[i] == null)
			{
				continue;
			}

			if (tf)
			{
				Badges[i].PlayForward();
			}
			else
			{
				Badges[i].PlayReverse();
			}
		}
	}

	/// <summary>
	/// ベースレベルボタンバッジアクション
	/// </summary>
	public void SetBadgeAction(QuestDifficulty questDifficulty, bool tf)
	{
		for (var i = 0; i < Badges.Length; i++)
		{
			// エラーで落ちないようにnullだったら処理しない
			if (Badges[i] == null)
			{
				continue;
			}

			// Badge object names are parsed like button names, e.g. Extreme_CautionAll gives
			// Extreme.
			if (questDifficulty == StringToQuestDifficulty(Badges[i].name))
			{
				if (tf)
				{
					Badges[i].PlayForward();
				}
				else
				{
					Badges[i].PlayReverse();
				}
			}
		}
	}

	/// <summary>
	/// ソート済み難易度リストを作成
	/// </summary>
	/// <param name="Quest">クエストリスト</param>
	public void CreateOpenDifficultyList(Dictionary<QuestDifficulty, List<QuestData>> Quest)
	{
		m_openDifficultyList = new List<QuestDifficulty>();

		// Scanning 0 to 2 in order keeps the list sorted by enum value.
		for (var i = 0; i < 3; i++)
		{
			var qd = (QuestDifficulty)i;
			if (Quest.ContainsKey(qd))
			{
				m_openDifficultyList.Add(qd);
			}
		}
	}

	/// <summary>
	/// 開いている難易度かどうか確認する
	/// </summary>
	/// <returns>開いている難易度</returns>
	/// <param name="NowQuestDifficulty">開いている難易度か確認したい難易度</param>
	public QuestDifficulty CheckOpenDifficulty(QuestDifficulty NowQuestDifficulty)
	{
		// キーが存在していればそのまま返す
		if (m_openDifficultyList.Contains(NowQuestDifficulty))
		{
			return NowQuestDifficulty;
		}

		// 存在していなかった場合は一番近いものを返す
		var max = 3;
		// If the requested difficulty is closed, the open one with the smallest enum value from 0
		// to 2 is returned instead.
		for (var i = 0; i < max; i++)
		{
			var compareDifficulty = (QuestDifficulty)i;
			if (m_openDifficultyList.Contains(compareDifficulty))
			{
				return compareDifficulty;
			}
		}

		// 開いている難易度がそもそも０個
		Console.LogError("CheckOpenDifficulty AllQuestDifficulty = null!!");
		return QuestDifficulty.Length;
	}

	/// <summary>
	/// 難易度をボタン名に変換
	/// </summary>
	/// <returns>変換後の文字列</returns>
	/// <param name="questDifficulty">難易度</param>
	public static string QuestDifficultyToString(QuestDifficulty questDifficulty)
	{
		switch (questDifficulty)
		{
			case QuestDifficulty.Normal:
				return "Normal_OFF";
			case QuestDifficulty.Hard:
				return "Hard_OFF";
			case QuestDifficulty.Extreme:
				return "Extreme_OFF";
			default:
				return null;
		}
	}

	/// <summary>
	/// ボタン名を難易度に変換
	/// </summary>
	/// <returns>変換後の難易度</returns>
	/// <param name="questDifficultyString">難易度文字列</param>
	public static QuestDifficulty StringToQuestDifficulty(string questDifficultyString)
	{
		// 文字列分解
		string[] stringSplitArray = questDifficultyString.Split('_');
		// Only the text before the first underscore counts: "Hard_ON" and "Hard_OFF" both give
		// Hard, and unknown text gives Length.
		string stringStr = stringSplitArray[0];
		switch (stringStr)
		{
			case "Normal":
				return QuestDifficulty.Normal;
			case "Hard":
				return QuestDifficulty.Hard;
			case "Extreme":
				return QuestDifficulty.Extreme;
			default:
				return QuestDifficulty.Length;
		}
	}

	/// <summary>
	/// レベルボタンの表示を切り替える
	/// </summary>
	/// <param name="questDifficulty">難易度</param>
	public void SetQuestDifficultyBtn(QuestDifficulty questDifficulty)
	{
		var offString = QuestDifficultyToString(questDifficulty);
		// questDifficulty must be Normal, Hard or Extreme, since the converter returns null for
		// other values.
		var onString = offString.Replace("OFF", "ON");
		for (var i = 0; i < LvBtns.Length; i++)
		{
			LvBtns[i].SetEnable(true, false);
			LvBtns[i].gameObject.SetActive(false);

			// The chosen difficulty shows only its ON button and every other difficulty only its
			// OFF button, all enabled at first.
			if (LvBtns[i].name != offString)
			{
				if(LvBtns[i].name == onString || LvBtns[i].name.Contains("OFF"))
				{
					LvBtns[i].gameObject.SetActive(true);
				}
			}
		}

		// 無効化している難易度ボタンに対する処理
		if (m_openDifficultyList == null)
		{
			// Without an open list, no button is disabled.
			return;
		}

		var max = 3;
		for (var i = 0; i <max; i++)
		{
			var difficulty = (QuestDifficulty)i;
			if (m_openDifficultyList.Contains(difficulty))
			{
				continue;
			}

			offString = QuestDifficultyToString(difficulty);
			onString = offString.Replace("OFF", "ON");
			for (var j = 0; j < LvBtns.Length; j++)
			{
				if (LvBtns[j].name == offString || LvBtns[j].name == onString)
				{
					// Both the OFF and ON buttons of a closed difficulty are disabled, whichever
					// of them is shown.
					LvBtns[j].SetEnable(false, false);
				}
			}
		}
	}
}
