using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The grade (luck) bonus of the result screen: one slot per player with the character's name and
/// luck, and a treasure chest for each slot whose character won luck rewards. Frames are counted at
/// 30 per second of game time.
/// </summary>
public class ResultGradeBonusUI : MonoBehaviour
{
	#region 定数
	/// <summary>プレイヤー枠の数 (マルチの最大人数)</summary>
	public const int PlayersMax = 4;
	private const string PlayerPattern = "PlayerAll/PlayerAll_{0:00}";
	private const string NamePath = "Name";
	private const string LuckPath = "LuckNum";
	private const string TresurePattern = "GradeItemAll_{0:00}";
	#endregion

	#region アニメーションデータ
	public float EndFrame = 40f;
	/// <summary>
	/// Frame at which each slot's chest appears; a slot past the end of the array uses the last entry.
	/// </summary>
	public float[] TreasureEffectStartFrame = { 4f, 10f, 16f, 22f };
	public float TreasureMoveFrame = 6f;
	#endregion

	private GameObject[] m_playerObjs = new GameObject[PlayersMax];
	private UILabel[] m_nameLabels = new UILabel[PlayersMax];
	private UILabel[] m_luckLabels = new UILabel[PlayersMax];
	private ResultCharaData[] m_charaData = new ResultCharaData[PlayersMax];
	private Dictionary<int, ResultTresureUI> m_tresureUIList = null;

	private float m_counter = 0f;
	private bool m_active = false;

	#region プロパティ
	public ResultStateEvaluationDropItem resultState { private get; set; }

	/// <summary>プレイヤー枠の数</summary>
	public int playersCount { get { return PlayersMax; } }

	public bool isEnd { get { return nowFrame >= EndFrame; } }

	/// <summary>
	/// The chests that fly to the item list: those of this player's characters that won luck
	/// rewards (the other players' rewards are not in this player's item list).
	/// </summary>
	public IEnumerable<ResultTresureUI> tresures
	{
		get
		{
			if (m_tresureUIList == null)
			{
				yield break;
			}

			foreach (KeyValuePair<int, ResultTresureUI> pair in m_tresureUIList)
			{
				ResultCharaData data = m_charaData[pair.Key];
				if (GetRank(data) == 0 || data.User == null || data.User.UserID != PlayerPreference.UserId)
				{
					continue;
				}
				yield return pair.Value;
			}
		}
	}

	private float nowFrame { get { return m_counter * 30f; } }
	#endregion

	void Awake()
	{
		for (int i = 0; i < PlayersMax; ++i)
		{
			GameObject obj;
			if (!Utility.FindChildNullCheck(transform, string.Format(PlayerPattern, i + 1), out obj))
			{
				continue;
			}
			m_playerObjs[i] = obj;
			Utility.FindChildAndComponentNullCheck(obj, NamePath, out m_nameLabels[i]);
			Utility.FindChildAndComponentNullCheck(obj, LuckPath, out m_luckLabels[i]);
		}
	}

	void Update()
	{
		// 準備中は動かさない
		if (!m_active)
		{
			return;
		}

		if (m_tresureUIList != null)
		{
			foreach (KeyValuePair<int, ResultTresureUI> pair in m_tresureUIList)
			{
				if (nowFrame >= GetStartFrame(pair.Key))
				{
					pair.Value.PlayEffectAnimation();
				}
			}
		}

		m_counter += resultState.timeManager.Dt();
	}

	/// <summary>
	/// 宝箱の親 (Screen-Front 側) をセット
	/// </summary>
	public void SetFront(Transform a_parent)
	{
		m_tresureUIList = new Dictionary<int, ResultTresureUI>();
		for (int i = 0; i < PlayersMax; ++i)
		{
			ResultTresureUI component;
			if (!Utility.FindChildAndComponentNullCheck(a_parent.gameObject, string.Format(TresurePattern, i + 1), out component))
			{
				continue;
			}
			m_tresureUIList.Add(i, component);
			component.resultState = resultState;
		}
	}

	/// <summary>
	/// 枠 a_index のキャラをセット (null なら空欄)
	/// </summary>
	public void SetParameter(int a_index, ResultCharaData a_data)
	{
		if (a_index < 0 || a_index >= PlayersMax)
		{
			return;
		}
		m_charaData[a_index] = a_data;

		if (m_playerObjs[a_index] != null)
		{
			m_playerObjs[a_index].SetActive(a_data != null);
		}
		if (a_data == null)
		{
			return;
		}
		if (m_nameLabels[a_index] != null)
		{
			m_nameLabels[a_index].text = a_data.Name;
		}
		if (m_luckLabels[a_index] != null)
		{
			m_luckLabels[a_index].text = a_data.Luck.ToString();
		}
	}

	public void Reset()
	{
		m_counter = 0f;
		m_active = false;

		if (m_tresureUIList == null)
		{
			return;
		}
		foreach (KeyValuePair<int, ResultTresureUI> pair in m_tresureUIList)
		{
			pair.Value.resultState = resultState;
			pair.Value.Reset(GetRank(m_charaData[pair.Key]), TreasureMoveFrame);
		}
	}

	public void Play()
	{
		m_active = true;
	}

	/// <summary>
	/// 最後の状態へ: 宝箱はすべて出たまま
	/// </summary>
	public void Skip()
	{
		if (m_tresureUIList != null)
		{
			foreach (KeyValuePair<int, ResultTresureUI> pair in m_tresureUIList)
			{
				pair.Value.SkipEffectAnimation();
			}
		}
		m_active = false;
	}

	/// <summary>宝箱のランク: 運の報酬の数 (0 なら宝箱なし)</summary>
	private static int GetRank(ResultCharaData a_data)
	{
		if (a_data == null || a_data.LuckRewards == null)
		{
			return 0;
		}
		return a_data.LuckRewards.Length;
	}

	private float GetStartFrame(int a_index)
	{
		if (TreasureEffectStartFrame == null || TreasureEffectStartFrame.Length == 0)
		{
			return 0f;
		}
		return TreasureEffectStartFrame[Mathf.Min(a_index, TreasureEffectStartFrame.Length - 1)];
	}
}
