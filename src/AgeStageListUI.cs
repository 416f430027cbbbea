/*
 * Lays out one age's stage map, a row of stage point buttons joined by line sprites, and plays the
 * unlock animation for a newly released stage. Awake reads the age from the object name and
 * measures each line in sprite-sized points. PointInit must then build the point buttons and their
 * tweens before SetVisibleMapList binds a StageShowData list to them. For a release,
 * SetStageReleaseAnimInit records the target index and collapses its incoming line, and
 * SetWidthStageLine regrows that line. PlayFlash then runs flash-in, the scale pulse and flash-out
 * on the point at that index.
 */
using UnityEngine;
using JsonFx.Json;
using System;
using System.Collections.Generic;

#region AgeStageListUI Summary
/// <summary>
/// AgeStageListUI
/// Age毎のステージ一覧
/// ステージポイントとポイント間のラインの表示、解放アニメーションを扱う
/// </summary>
#endregion
public class AgeStageListUI : MonoBehaviour
{
	#region Constant 
	public const string ACTIVE_SPRITE_NAME = "qs_plate2";
	public const string PASSIVE_SPRITE_NAME = "qs_plate1";
	#endregion

	#region Property
	/// <summary>
	/// ステージ番号のポイントのオブジェクト
	/// </summary>
	public GameObject StagePointListObj { get; private set; }
	/// <summary>
	/// ステージ間のラインのオブジェクト
	/// </summary>
	public GameObject StageLineListObj { get; private set; }
	/// <summary>
	/// ステージ番号のポイントリスト
	/// </summary>
	public GarbezaUIButton[] StagePointList { get; private set; }
	/// <summary>
	/// ステージ番号のポイントがピカピカするアニメーション(イン)
	/// </summary>
	public TweenAlpha[] StageTwFlashIn { get; private set; }
	/// <summary>
	/// ステージ番号のポイントがピカピカするアニメーション(アウト)
	/// </summary>
	public TweenAlpha[] StageTwFlashOut { get; private set; }
	/// <summary>
	/// ステージ番号のポイントがピカピカするアニメーションスケール
	/// </summary>
	public TweenScale[] StageTwScl { get; private set; }
	/// <summary>
	/// ステージ間のライン
	/// </summary>
	public UISprite[] StageLineList { get; private set; }
	/// <summary>
	/// ステージのラインがのびていく全体が何々ポイントなのか記憶
	/// </summary>
	public int[] StageLineListPointNum { get; private set; }
	/// <summary>
	/// 今のステージのラインでのポイント数
	/// </summary>
	public int NowStageLineListPointNum { get; private set; }
	/// <summary>
	/// 今の段階
	/// </summary>
	public AgeType MyAgeType { get; private set; }
	/// <summary>
	/// ステージがピカピカ光るアニメーション中ならTrue
	/// </summary>
	public bool IsFlashAnim { get; private set; }
	/// <summary>
	/// スケールアニメーション中ならTrue
	/// </summary>
	public bool IsScaleAnim { get; private set; }
	#endregion


	#region Fields

	/// <summary>
	/// 現在のポイントのインデックスを記録
	/// SetStageReleaseAnimInit でセット
	/// </summary>
	private int m_NowIndex;

	/// <summary>
	/// 表示中のステージデータ
	/// </summary>
	private List<StageShowData> m_StageShowDataList;

	/// <summary>
	/// ステージラインの起点となっているペイントのスプライトのサイズ
	/// </summary>
	public int LineSpirteSize = 16;

	#endregion


	void Awake()
	{
		GameObject retObj = null;

		MyAgeType = MapAllUI.StringToAge(gameObject.name);

		// If "StageAll" or "LineAll" is missing, Awake stops here and the line arrays stay null,
		// so later calls that index them fail.
		var retResult = Utility.FindChildNullCheck(gameObject.transform, "StageAll", out retObj);
		if (!retResult)
			return;
		StagePointListObj = retObj;

		retResult = Utility.FindChildNullCheck(gameObject.transform, "LineAll", out retObj);
		if (!retResult)
			return;
		StageLineListObj = retObj;

		StageLineList = StageLineListObj.GetComponentsInChildren<UISprite>();
		if (StageLineList == null)
			Console.LogError("StageLineList null Error");

		//ライン
		int maxLength = StageLineList.Length;
		StageLineListPointNum = new int[maxLength];

		for (int i = 0; i < maxLength; ++i)
		{
			// A line's full length in points is its designed width divided by the sprite size; for
			// example, an 80-wide line with LineSpirteSize 16 holds 5 points. SetWidthStageLine
			// later caps growth at this value.
			StageLineListPointNum[i] = StageLineList[i].width / LineSpirteSize;
		}

		IsFlashAnim = false;
	}
	public void PointInit()
	{
		GameObject retObj = null;

		// One point button is created under each child of StagePointListObj, so the child count
		// sets the length of every per-point array, and index i follows child order.
		int retPointMaxLength = StagePointListObj.transform.childCount;
		StagePointList = new GarbezaUIButton[retPointMaxLength];

		StageTwFlashIn = new TweenAlpha[retPointMaxLength];
		StageTwFlashOut = new TweenAlpha[retPointMaxLength];

		StageTwScl = new TweenScale[retPointMaxLength];

		for (int i = 0; i < retPointMaxLength; ++i)
		{
			Transform retPointParentTrans = StagePointListObj.transform.GetChild(i);
			if (retPointParentTrans == null)
				return;

			// ステージポイントの生成
			GameObject retStage = GarbezaUIUtility.CreateGameObject("Stage_" + (i + 1), retPointParentTrans.gameObject, GameConst.SELECTSTAGE_RESOURCE_PATH + "Stage_Point");

			GarbezaUIButton retPointBtn;
			var retResult = Utility.ComponentNullCheck(retStage, out retPointBtn);
			if (!retResult)
				return;
			StagePointList[i] = retPointBtn;

			TweenScale retPointScl;
			retResult = Utility.ComponentNullCheck<TweenScale>(StagePointList[i].gameObject, out retPointScl);
			if (!retResult)
				return;
			StageTwScl[i] = retPointScl;

			retResult = Utility.FindChildNullCheck(StagePointList[i].gameObject.transform, "Root/Flash", out retObj);
			if (!retResult)
				return;


			// Each point's "Root/Flash" is expected to hold exactly two TweenAlpha components. The
			// one whose from is 0 becomes the fade-in and the other the fade-out, whatever their
			// order among the children.
			TweenAlpha[] retPointAlphaList = retObj.GetComponentsInChildren<TweenAlpha>();

			if (retPointAlphaList.Length != 2)
				Console.LogError("AgeStageListUI TweenAlpha Not InOut 2Tween!");

			if (retPointAlphaList[0].from == 0.0f)
			{
				StageTwFlashIn[i] = retPointAlphaList[0];
				StageTwFlashOut[i] = retPointAlphaList[1];
			}
			else
			{
				StageTwFlashIn[i] = retPointAlphaList[1];
				StageTwFlashOut[i] = retPointAlphaList[0];
			}

		}


		// ステージ ポイント
		StagePointList = StagePointListObj.GetComponentsInChildren<GarbezaUIButton>();

		if (StagePointList == null)
			Console.LogError("StagePointList null Error");

	}


	/// <summary>
	/// ステージ一覧表示
	/// </summary>
	/// <param name="stageShowDataList"></param>
	/// <param name="finishcallback"></param>
	public void SetVisibleMapList(List<StageShowData> stageShowDataList, QuestDifficulty difficulty, Action<StageShowData> finishcallback)
	{
		m_StageShowDataList = stageShowDataList;

		// Points beyond the data count are hidden and skip all setup; for example, with 8 points
		// and 5 entries, indices 5 to 7 are deactivated.
		int retPointSize = stageShowDataList.Count;
		int destroyIndex = 0;
		for (int i = 0; i < StagePointList.Length; ++i)
		{
			if (i < retPointSize)
			{
				StagePointList[i].gameObject.SetActive(true);
			}
			else
			{
				StagePointList[i].gameObject.SetActive(false);
				continue;
			}

			var showData = stageShowDataList[i];

			// A locked stage shows no name and gets the passive, disabled look; any other stage
			// shows its name and stays tappable.
			if (showData.State == StageMaster.State.Lock)
			{
				SetStageBtnEnable(false, i, string.Empty);
			}
			else
			{
				SetStageBtnEnable(true, i, showData.Name);
			}

			// クリックされた
			StagePointList[i].ClickCallback = (callbtn) =>
			{
				Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
			};

			// ボタンのアニメーションが終わった
			StagePointList[i].FinishCallback = (callbtn) =>
			{
				// If no stage is selected, input is re-enabled and nothing else is done.
				if (StaticGameVarbs.SelectStageData == null)
				{
					Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
					return;
				}

				// ボタンを拡大させる処置が不許可の場合は
				// 何もせずにアニメーションを終了させる
				if (!callbtn.IsEnableAnimation)
				{
					Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
					return;
				}

				// The tapped point becomes the only active one, and finishcallback receives the
				// data captured for this loop index.
				SetVisibleStagePoint(callbtn);
				if (finishcallback != null)
					finishcallback(showData);
			};

			// ポイントの間の線
			if (i < retPointSize && i != 0)
			{
				// Line k joins point k to point k+1, so point i's incoming line is i-1. That line
				// is shown only when this stage is Unlock, and point 0 has no line.
				destroyIndex = i - 1;//ステージＬINEはひとつ前にある

				if (showData.State == StageMaster.State.Unlock)
					StageLineList[destroyIndex].gameObject.SetActive(true);
				else
					StageLineList[destroyIndex].gameObject.SetActive(false);

			}


		}
	}

	/// <summary>
	/// ステージのヘッダーを解放していく
	/// </summary>
	public void SetVisibleStagePoint(GarbezaUIButton btn)
	{
		// Every point is reset to passive with animation allowed, then the given button is made
		// active with its tap animation off. Tapping it again therefore takes the branch of
		// FinishCallback that only re-enables input.
		for (int i = 0; i < StagePointList.Length; ++i)
		{
			StagePointList[i].SpriteName = PASSIVE_SPRITE_NAME;
			StagePointList[i].IsEnableAnimation = true;
		}

		btn.SpriteName = ACTIVE_SPRITE_NAME;
		btn.IsEnableAnimation = false;
	}

	/// <summary>
	/// ステージ間のラインを伸ばす
	/// </summary>
	/// <param name="stageId">ステージ番号</param>
	/// <param name="point">ポイント数</param>
	public void SetWidthStageLine(int stageId, int point)
	{
		int stageIdx = 0;

		// Finds the position of stageId in the shown list; the first stage or an unknown id leaves
		// every line unchanged.
		for (int i = 0; i < m_StageShowDataList.Count; ++i)
		{
			stageIdx = m_StageShowDataList[i].Id;

			if (stageIdx == stageId)
			{
				int destroyIndex = i - 1;

				//初めの0番目
				if (destroyIndex < 0)
					return;

				// point is clamped to the line's full length and then converted back to width; for
				// example, point 7 on a 5-point line gives a width of 5 × 16 = 80.
				if (point >= StageLineListPointNum[destroyIndex])
				{
					point = StageLineListPointNum[destroyIndex];
				}

				StageLineList[destroyIndex].width = point * LineSpirteSize;

				return;
			}
		}
	}

	/// <summary>
	/// StageIDからステージを探してステージを解放
	/// </summary>
	/// <param name="stageId">ステージ番号</param>
	public void SetStageReleaseAnimInit(int stageId)
	{
		for (int i = 0; i < m_StageShowDataList.Count; ++i)
		{
			int stageIdx = m_StageShowDataList[i].Id;

			if (stageIdx == stageId)
			{
				// PlayFlash and PlayScl animate the point at m_NowIndex, so this must run before
				// them.
				m_NowIndex = i;

				int destroyIndex = i - 1;

				//初めの0番目
				if (destroyIndex < 0)
					return;

				NowStageLineListPointNum = StageLineListPointNum[destroyIndex];

				//一つ前のステージを有効にする
				SetStageBtnEnable(true, destroyIndex, m_StageShowDataList[destroyIndex].Name);
				//解放するステージは一旦無効にする
				SetStageBtnEnable(false, i, string.Empty);

				break;
			}
		}

		// 解放ステージを伸ばすので、一旦戻す
		SetWidthStageLine(stageId, 0);
	}

	/// <summary>
	/// ステージがピカピカ光る
	/// </summary>
	public void PlayFlash(Action FinishCallback = null)
	{
		// IsFlashAnim blocks a second run until the flash-out has ended.
		if (IsFlashAnim)
			return;

		//フラッシュインが終わったら解放したステージを有効にする
		EventDelegate retDelegate = new EventDelegate(() =>
			{
				SetStageBtnEnable(true, m_NowIndex, m_StageShowDataList[m_NowIndex].Name, AgeStageListUI.ACTIVE_SPRITE_NAME);


				//スケールも一緒にしておきます
				PlayScl();

				StageTwFlashOut[m_NowIndex].SetOnFinished(() =>
					{
						if (FinishCallback != null)
							FinishCallback();
						else
							Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);

						IsFlashAnim = false;

						m_NowIndex = 0;
					});

				StageTwFlashOut[m_NowIndex].ResetToBeginning();
				StageTwFlashOut[m_NowIndex].PlayForward();
			});

		// oneShot removes the delegate after it fires, so a later replay of the flash-in does not
		// rerun this sequence.
		retDelegate.oneShot = true;

		StageTwFlashIn[m_NowIndex].SetOnFinished(retDelegate);

		StageTwFlashIn[m_NowIndex].ResetToBeginning();
		StageTwFlashIn[m_NowIndex].PlayForward();
		IsFlashAnim = true;
	}

	public void PlayScl(Action FinishCallback = null)
	{
		if (IsScaleAnim)
			return;

		//拡大が終わったら元に戻す
		EventDelegate retDelegate = new EventDelegate(() =>
			{
				StageTwScl[m_NowIndex].SetOnFinished(() =>
				{
					if (FinishCallback != null)
						FinishCallback();
					else
						Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);

					IsScaleAnim = false;
				});

				StageTwScl[m_NowIndex].PlayReverse();

			});

		retDelegate.oneShot = true;

		StageTwScl[m_NowIndex].SetOnFinished(retDelegate);

		StageTwScl[m_NowIndex].PlayForward();
		IsScaleAnim = true;
	}


	public void SetStageBtnEnable(bool tf, int index, string Name, string SpriteName = PASSIVE_SPRITE_NAME)
	{
		// An index past the end is logged and ignored.
		if (index >= StagePointList.Length)
		{
			Console.LogError("StagePointList.Length Index Error");
			return;
		}

		// Enabled points get the tap sound "Play_se_0001" and the tap animation; disabled points
		// get neither. The sprite is the passive plate unless the caller passes
		// ACTIVE_SPRITE_NAME.
		if (tf)
		{
			StagePointList[index].SpriteName = SpriteName;
			StagePointList[index].SetEnable(tf, false);
			StagePointList[index].Label.Text = Name;
			StagePointList[index].IsEnableAnimation = true;
			StagePointList[index].TapSE = "Play_se_0001";
		}
		else
		{
			StagePointList[index].SpriteName = SpriteName;
			StagePointList[index].SetEnable(tf, true);
			StagePointList[index].Label.Text = Name;
			StagePointList[index].IsEnableAnimation = false;
			StagePointList[index].TapSE = string.Empty;
		}
	}


}
