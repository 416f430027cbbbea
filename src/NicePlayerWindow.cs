/*
 * Shows up to four player slots in which the local player taps other players to give a "nice", and
 * taps again to take it back. Awake finds each slot's child objects under "CharaAll/Chara_1" to
 * "Chara_4" and routes every slot button to NiceAllButtonAction, which reads the slot number from
 * the button's name. InitializeStatus must run before any tap, because it stores the status list
 * and player count that NiceAction indexes. It also sets the icons and enables only the slots of
 * other players. A tap toggles that user's ID in NiceUserIds, which callers read next to
 * ConfirmButton. It also flips the flash, balloon and tap-icon visuals of every slot showing that
 * ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤー一覧表示ウインドウ.
/// </summary>
public class NicePlayerWindow : MonoBehaviour
{
	#region PRIVATE MEMBER

	/// <summary>
	/// {0} takes the 1-based slot number, so index 0 maps to Chara_1; NiceAllButtonAction depends
	/// on the digit after the underscore in that object name.
	/// </summary>
	private static readonly string CharaFilePath = "CharaAll/Chara_{0}";

	// プレイヤーのキャラ状態クラスリスト.
	private List<CharaStatusData> m_PlayersCharaStatusList;
	// プレイヤー人数.
	private int m_PlayerNum;

	/// <summary>
	/// Awake reassigns each element of these arrays whenever the matching child is found.
	/// </summary>
	[SerializeField]
	private GarbezaUIButton[] m_NicePlayerButton = new GarbezaUIButton[CHARACTER_MAX];
	[SerializeField]
	private UITexture[] m_NicePlayerCharaIcons = new UITexture[CHARACTER_MAX];
	[SerializeField]
	private TweenScale[] m_FlashTween = new TweenScale[CHARACTER_MAX];
	[SerializeField]
	private GameObject[] m_NicePlayerEmpty = new GameObject[CHARACTER_MAX];
	[SerializeField]
	private UILabel[] m_HelperLabel = new UILabel[CHARACTER_MAX];
	[SerializeField]
	private GameObject[] m_HelperNiceIcon = new GameObject[CHARACTER_MAX];
	[SerializeField]
	private GameObject[] m_NiceBalloon = new GameObject[CHARACTER_MAX];

    private CommonOpenClose m_TwOpneClose;
    // 確定ボタン
	private GarbezaUIButton m_ConfirmButton;
	// いいねしたプレイヤーのUserIdのリスト
	private HashSet<string> m_NiceUserIds = new HashSet<string>();

	#endregion

	#region INSPECTOR

	/// <summary>
	/// Bounds every slot loop and every per-slot array.
	/// </summary>
	private const int CHARACTER_MAX = 4;
	#endregion

	#region PUBLIC METHOD

	/// システムコールプロパティ
	private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }
	public GarbezaUIButton ConfirmButton { get { return m_ConfirmButton; } }
	public HashSet<string> NiceUserIds { get { return m_NiceUserIds; } }
	#endregion

	#region PRIVATE METHOD
	/// <summary>
	/// 最初の起動時
	/// </summary>
	protected virtual void Awake()
	{
		string path = null;

		if (!Utility.ComponentNullCheck(gameObject, out m_TwOpneClose)) { return; }

		// いいねボタンの格納
		for (int i = 0; i < CHARACTER_MAX; i++)
        {
			// Slot objects are numbered from 1 while the arrays are indexed from 0.
			int j = i + 1;

			path = string.Format(CharaFilePath, j);
			// プレイヤーのいいね用ButtonTween
			
			GameObject NiceObj;
			if (Utility.FindChildNullCheck(transform, path, out NiceObj))
			{
				if (!Utility.ComponentNullCheck(NiceObj, out m_NicePlayerButton[i])) { return; }
				m_NicePlayerButton[i].FinishCallback = NiceAllButtonAction;
			}

			path = "Root/Icon";
			GameObject IconObj;
			// This lookup and the ones after it in the loop are relative to the slot button's
			// transform, not the window.
			if (Utility.FindChildNullCheck(m_NicePlayerButton[i].transform, path, out IconObj))
			{
				if (!Utility.ComponentNullCheck(IconObj, out m_NicePlayerCharaIcons[i])) { return; }
				m_NicePlayerCharaIcons[i].gameObject.SetActive(true);
			}

			path = "Root/HelperName";
			GameObject hperLab;
			if (Utility.FindChildNullCheck(m_NicePlayerButton[i].transform, path, out hperLab))
			{
				if (!Utility.ComponentNullCheck(hperLab, out m_HelperLabel[i])) { return; }
			}

			path = "Root/Flash";
			// プレイヤーのキャラFlash用ButtonTween
			GameObject tweenObj;
			if (Utility.FindChildNullCheck(m_NicePlayerButton[i].transform, path, out tweenObj))
			{
				if (!Utility.ComponentNullCheck(tweenObj, out m_FlashTween[i])) { return; }
				// The flash starts hidden; its active state is the on/off flag that
				// UpdateNiceButtonState flips.
				m_FlashTween[i].gameObject.SetActive(false);
			}

			path = "Root/EmptyAll";
			// 空人数画像のないいいね画像、もしくは位置が同じ
			if (Utility.FindChildNullCheck(m_NicePlayerButton[i].transform, path, out m_NicePlayerEmpty[i]))
			{
				m_NicePlayerEmpty[i].gameObject.SetActive(true);
			}

			path = "Root/NiceAll";
			// 空人数画像のないいいね画像、もしくは位置が同じ
			if (Utility.FindChildNullCheck(m_NicePlayerButton[i].transform, path, out m_NiceBalloon[i]))
            {
				// A zero-duration tween to alpha 0 also sets scale 2, the same faded, enlarged
				// state the balloon reaches when toggled off.
				TweenAlphaChildrenAll(m_NiceBalloon[i], 0f, 0f);
				m_NiceBalloon[i].SetActive(false);
			}

			path = "TapIcon";
			// 空人数画像のないいいね画像、もしくは位置が同じ
			if (Utility.FindChildNullCheck(m_NicePlayerButton[i].transform, path, out m_HelperNiceIcon[i]))
			{
				m_HelperNiceIcon[i].SetActive(false);
			}
		}

		path = "ConfirmButton";
		GameObject confBtnObj;
		if (Utility.FindChildNullCheck(transform, path, out confBtnObj))
		{
			if (!Utility.ComponentNullCheck(confBtnObj, out m_ConfirmButton)) { return; }
		}
	}

	/// <summary>
	/// 開く.
	/// </summary>
	public void Open(Action finishCallback = null)
	{
		m_TwOpneClose.Open(finishCallback);
	}
	/// <summary>
	/// 閉じる.
	/// </summary>
	public void Close(Action finishCallback = null)
	{
		m_TwOpneClose.Close(() =>
		{
			if (finishCallback != null) { finishCallback(); }
		});
	}

	/// <summary>
	/// いいねの有効プレイヤー番号を取得
	/// </summary>
	private void NiceAllButtonAction(GarbezaUIButton btn)
    {
		// For example, "Chara_3" splits into "Chara" and "3", giving index 2. A name without an
		// underscore logs an error. A non-numeric second part does nothing.
		string[] nameList = btn.name.Split('_');

		if (nameList.Length >= 2)
        {
			int position_0 = 0;
			if (int.TryParse(nameList[1], out position_0))
			{
				NiceAction(position_0 - 1);
			}
        }
        else
        {
			Console.LogError("The ButtonName has been changed : " + btn);
        }
	}

	/// <summary>
	/// いいねボタン呼び出し
	/// </summary>
	/// <param name="index"></param>
	private void NiceAction(int index)
    {
		string setUserIdStr = null;
		int setPlayerIdx = 0;

		for (int i = 0; i < CHARACTER_MAX; ++i)
		{

			// Slots that ScreenBattle marks as empty for this player count are skipped, and each
			// remaining slot index is mapped to an index in the status list.
			if (ScreenBattle.IsLoopSkipWithEmpty(m_PlayerNum, i)) { continue; }
			int playerNum = ScreenBattle.GetPlayerNoWithEmpty(m_PlayerNum, i);


			if (i == index)
            {
				string userId = m_PlayersCharaStatusList[playerNum].User.UserID;
				// The set acts as a toggle: the first tap adds the ID, and the next tap on that
				// player removes it.
				if (!m_NiceUserIds.Contains(userId))
				{
					m_NiceUserIds.Add(userId);
				}
				else
				{
					m_NiceUserIds.Remove(userId);
				}

				setUserIdStr = userId;
				setPlayerIdx = index;

				UpdateNiceButtonState(i);
			}
		}

		for (int i = 0; i < CHARACTER_MAX; ++i)
		{

			if (ScreenBattle.IsLoopSkipWithEmpty(m_PlayerNum, i)) { continue; }
			int playerNum = ScreenBattle.GetPlayerNoWithEmpty(m_PlayerNum, i);

			string userId = m_PlayersCharaStatusList[playerNum].User.UserID;

			// もし同じIDでタップしたCharaと違うとタップしたとみなす
			if (userId == setUserIdStr && i != setPlayerIdx)
			{
				UpdateNiceButtonState(i);
			}
		}
	}

	/// <summary>
	/// いいね状態を切り替える
	/// </summary>
	/// <param name="index"></param>
	private void UpdateNiceButtonState(int index)
	{
		// Both branches play the same tween; only the active state is inverted.
		if (m_FlashTween[index].gameObject.activeSelf)
		{
			m_FlashTween[index].gameObject.SetActive(false);
			m_FlashTween[index].PlayForward();
		}
		else
		{
			m_FlashTween[index].gameObject.SetActive(true);
			m_FlashTween[index].PlayForward();
		}
		
		// Hiding fades to 0 instantly before deactivating, and showing activates first, then fades
		// in over 0.3 s. This order matters because TweenAlphaChildrenAll finds only active
		// children.
		if (m_NiceBalloon[index].activeSelf)
        {
			TweenAlphaChildrenAll(m_NiceBalloon[index], 0f, 0f);
			m_NiceBalloon[index].SetActive(false);
		}
		else
        {
			m_NiceBalloon[index].SetActive(true);
			TweenAlphaChildrenAll(m_NiceBalloon[index], 0.3f, 1f);
		}

		// Hides the tap hint once a nice is given and shows it again when the nice is removed.
		if (m_HelperNiceIcon[index].activeSelf) { m_HelperNiceIcon[index].SetActive(false); }
		else { m_HelperNiceIcon[index].SetActive(true);}
	}

	/// <summary>
	/// 子要素を含めた透明度の変更
	/// </summary>
	/// <param name="parent"></param>
	/// <param name="duration"></param>
	/// <param name="alpha"></param>
	private void TweenAlphaChildrenAll(GameObject parent,float duration,float alpha)
    {
		TweenAlpha tweenAlpha = null;

		// GetComponentsInChildren without an argument skips inactive objects and includes the
		// parent itself.
		UISprite[] spriteArr = parent.GetComponentsInChildren<UISprite>();
        for (int i = 0;i < spriteArr.Length;i ++)
        {
			tweenAlpha = TweenAlpha.Begin(spriteArr[i].gameObject,duration,alpha);
			tweenAlpha.method = UITweener.Method.EaseOut;

			// An alpha below 1 scales to 2 and an alpha of 1 scales back to 1. A (0, 0) call
			// therefore jumps to 2x, and a (0.3, 1) call shrinks to 1x over 0.3 s.
			if (alpha < 1f) { TweenScale.Begin(spriteArr[i].gameObject, duration, new Vector3(2f, 2f, 2f)); }
			else { TweenScale.Begin(spriteArr[i].gameObject, duration, Vector3.one); }
		}

		UILabel[] labelArr = parent.GetComponentsInChildren<UILabel>();
		for (int i = 0; i < labelArr.Length; i++)
		{
			tweenAlpha = TweenAlpha.Begin(labelArr[i].gameObject, duration, alpha);
			tweenAlpha.method = UITweener.Method.EaseOut;

			if (alpha < 1f) { TweenScale.Begin(labelArr[i].gameObject, duration, new Vector3(2f,2f,2f)); }
			else { TweenScale.Begin(labelArr[i].gameObject, duration, Vector3.one); }
		}
	}

	/// <summary>
	/// ステータス描画更新.
	/// </summary>
	/// <param name="charaStsList">キャラステータスリスト.</param>
	/// <param name="playerNum">人数.</param>
	/// <param name="playerManager">プレイヤー管理.</param>
	public void InitializeStatus(List<CharaStatusData> charaStsList, int playerNum, PlayerManager playerManager)
	{
		// The list is kept by reference and read again on each tap.
		m_PlayersCharaStatusList = charaStsList;
		m_PlayerNum = playerNum;

		for (int i = 0; i < CHARACTER_MAX; ++i)
		{

			// The first argument always evaluates to false, so every slot starts disabled; only
			// the branch below re-enables slots that belong to other players.
			m_NicePlayerButton[i].SetEnable(false && !(ScreenBattle.IsOpenMode), false);

			if (ScreenBattle.IsLoopSkipWithEmpty(m_PlayerNum, i)) { continue; }
			int playerNo = ScreenBattle.GetPlayerNoWithEmpty(playerNum, i);


			// PlayerManager takes 1-based player numbers. If either lookup is missing, the whole
			// method returns, so later slots keep their disabled state.
			if (playerManager.GetPlayerParameter(playerNo + 1) == null || playerManager.GetPlayerController(playerNo + 1) == null)
			{
				return;
			}

			if (charaStsList != null)
			{
				string charaStsId = charaStsList[playerNo].User.UserID;

				if (!string.IsNullOrEmpty(charaStsId))
				{
					CharacterParameter param = playerManager.GetPlayerParameter(playerNo + 1);
					string texId = param.GetIconTextureId();
					// An icon id missing from the cache also ends the method for this and all
					// later slots.
					if (!StaticGameVarbs.CharaIconTexCache.ContainsKey(texId))
					{
						Console.LogError("Not IconTexId = "+ texId);
						return;
					}
					m_NicePlayerCharaIcons[i].mainTexture = StaticGameVarbs.CharaIconTexCache[texId];

					// Only other players' slots become tappable; the local player's slot stays
					// disabled with its icon dimmed to half grey.
					if (PlayerPreference.UserId != charaStsId)
					{
						// 自分ではないボタンだけが表示される
						m_NicePlayerButton[i].SetEnable(true, false);
						m_HelperNiceIcon[i].SetActive(true);

						m_HelperLabel[i].text = charaStsList[playerNo].User.Name;

                        // いいね機能がオンかどうか
                        int niceEnable = StaticGameVarbs.BattleInObjects.Player.Characters[playerNo].User.NiceEnable;
                        // This flag is read from the battle's character list at the same player
                        // number, not from charaStsList. A value below 1 replaces the name with
                        // system text and disables the slot again.
                        if (niceEnable < 1)
                        {
                            m_HelperLabel[i].text = string.Format(SystemText.GetText("txt_result_002"));
							m_NicePlayerButton[i].SetEnable(false, false);
							m_HelperNiceIcon[i].SetActive(false);
						}
					}
					else
					{
						// 色を暗くする
						m_NicePlayerCharaIcons[i].color = new Color(0.5f,0.5f,0.5f);
					}
				}
			}
		}
	}
	#endregion

	#region PUBLIC STATIC MEMBER
	/// <summary>
	/// 指定したオブジェクトからコンポーネントを参照する
	/// </summary>
	/// <param name="parent"></param>
	/// <param name="objName"></param>
	/// <returns></returns>
	public static NicePlayerWindow OutReferenceComponent(Transform parent, string objName)
	{
		GameObject obj = null;
		NicePlayerWindow component = null;

		// Returns null when the child is missing or lacks the component.
		if (Utility.FindChildNullCheck(parent, objName, out obj))
		{
			if (!Utility.ComponentNullCheck(obj, out component)) { return null; }
			return component;
		}

		return null;
	}
	#endregion
}
