/*
 * Shows a win or lose sprite animation on a PvP result screen, with an input-blocking shield
 * raised while it plays. Awake finds the two sprite players and the shield by child path, and Init
 * hides all three. PlayResultAnimation shows one sprite and hands finishcallback to its player.
 * CreateResultUI builds the object from a resource prefab.
 */
using UnityEngine;

public class PvPBaseResultUI : MonoBehaviour
{
	public InputPartsUI InputUI { get; private set; }

	protected GarbezaSsSpritePlayer m_LoseSsSprite;
	protected GarbezaSsSpritePlayer m_WinSsSprite;

	protected virtual void Awake()
	{
		InputPartsUI inputUI = null;
		// The || chain stops at the first missing child, so later lookups are skipped and InputUI
		// is set only when all three are found.
		if (!Utility.FindChildAndComponentNullCheck<GarbezaSsSpritePlayer>(gameObject, "Win_Lose/WinAnimation", out m_WinSsSprite) ||
				!Utility.FindChildAndComponentNullCheck<GarbezaSsSpritePlayer>(gameObject, "Win_Lose/LoseAnimation", out m_LoseSsSprite) ||
				!Utility.FindChildAndComponentNullCheck<InputPartsUI>(gameObject, "InputShield", out inputUI))
			return;

		InputUI = inputUI;
	}

	// Update is called once per frame
	protected virtual void Update()
	{

	}

	/// <summary>
	/// シーン、及び画面毎に1回呼びます。
	/// </summary>
	public virtual void Init()
	{
		//アニメーションのフラグ切る
		SetAnimationActive(false);
		// 入力停止を無効化
		InputUI.gameObject.SetActive(false);
	}

	/// <summary>
	/// リザルト演出
	/// </summary>
	/// <param name="judge">ジャッジの種類</param>
	/// <param name="finishcallback">演出終了時のコールバック</param>
	public void PlayResultAnimation(BattleJudge judge,System.Action finishcallback = null)
	{
		GarbezaSsSpritePlayer animation = null;
		switch (judge)
		{
			case BattleJudge.Win:
				animation = m_WinSsSprite;
				break;

			case BattleJudge.Lose:
				animation = m_LoseSsSprite;
				break;

			// Any judge other than Win or Lose logs and returns before the shield is raised.
			default:
				Console.LogError("Not judge judgeType = " + judge.ToString(), true);
				return;
		}

		//アニメーションのフラグたてる
		InputUI.gameObject.SetActive(true);
		// The shield is raised first and only the chosen sprite is activated; the other keeps the
		// state Init or SetAnimationActive left it in.
		animation.gameObject.SetActive(true);
		animation.In(finishcallback);
	}
	
	/// <summary>
	/// アニメーションの開始時か終了時に必ず呼んでください
	/// </summary>
	/// <param name="tf">フラグの切り分け</param>
	public void SetAnimationActive(bool tf)
	{
		m_LoseSsSprite.gameObject.SetActive(tf);
		m_WinSsSprite.gameObject.SetActive(tf);
	}

	#region 初期化

	/// <summary>
	/// PvPResultUIの生成
	/// </summary>
	/// <param name="parentObj">親にするオブジェクト</param>
	/// <param name="name">オブジェクト名</param>
	public static PvPBaseResultUI CreateResultUI(GameObject parentObj, string name = "PrivateResultUI")
	{
		// マルチ用
		PvPBaseResultUI privateResultUI = null;
		// Loads the PvPPrivateResultUI prefab under GameConst.PVPRESULT_RESOURCE_PATH as a child
		// of parentObj; a null result logs and returns null.
		GameObject go = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.PVPRESULT_RESOURCE_PATH + "PvPPrivateResultUI");

		if (go == null)
		{
			Console.LogError("Miss privateResultUI Create", true);
			return null;
		}

		privateResultUI = Utility.SetComponent<PvPBaseResultUI>(go);
		return privateResultUI;
	}
	#endregion
}
