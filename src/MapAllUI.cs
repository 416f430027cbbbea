/*
 * Drives the stage map screen. Awake attaches an AgeStageListUI to each child named after an age,
 * links the Dim child's fade to the map animation and reads a FocusPoint position.
 * ShowUpdateStages activates the map of one age and fills it with that age's stages. A stage
 * release runs in two calls: SetStageReleaseAnimInit picks the map and stage, and
 * StageReleaseAnimPlay starts it. Update then steps UpdateAnim every frame until the line is drawn
 * and the flash plays with FinishCallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マップ遷移の管理クラス
/// </summary>
public class MapAllUI : MonoBehaviour
{
	/// <summary>
	/// Dimの状態を見るフラグ
	/// </summary>
	private UISprite m_Dim;

	/// <summary>
	/// ステージ解放の経過時間チェック用
	/// </summary>
	private float m_DurationCount;

	/// <summary>
	/// ステージボタンの状態
	/// </summary>
	private Action m_State;

	/// <summary>
	/// 現在のマーカー更新状態
	/// </summary>
	private int m_NowLineCount;

	/// <summary>
	/// マーカー更新状態の最大数
	/// </summary>
	private int m_MaxLineCount;

	/// <summary>
	/// 解放の必要となるステージID
	/// </summary>
	private int m_StageId;

	/// <summary>
	/// マーカー更新スピード
	/// </summary>
	public float Duration = 0.3f;

	/// <summary>
	/// 地図のアニメーション
	/// </summary>
	public Map2DAnimation MapAnim { get; private set; }

	/// <summary>
	/// 地図と駅のリスト
	/// </summary>
	public List<AgeStageListUI> MapHisList { get; private set; }

	/// <summary>
	/// 現在の地図と駅のリスト
	/// </summary>
	public AgeStageListUI NowMapHisList { get; private set; }

	/// <summary>
	/// 解放演出時に必要なコールバック関数
	/// </summary>
	public Action FinishCallback { get; set; }

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// 地図のアニメーションクラスをセットする
		MapAnim = Utility.SetComponent<Map2DAnimation>(gameObject);
		MapHisList = new List<AgeStageListUI>();

		// マップと駅をまとめたベースの子要素数分回す
		for (var i = 0; i < gameObject.transform.childCount; i++)
		{
			TweenAlpha DimTween = null;
			Transform objChild = gameObject.transform.GetChild(i);

			// 名前で判別してマップメインの時代毎の子要素（Past,Present,Future,Any,Dim）を走査する
			// 時代のみをマップに渡す
			var ageType = StringToAge(objChild.name);
			// Child names must match an age name exactly; anything else, such as Dim, falls to the
			// default branch.
			switch (ageType)
			{
				case AgeType.Past:
				case AgeType.Present:
				case AgeType.Future:
				case AgeType.Another:

					// 時代マップと駅
					AgeStageListUI age = Utility.SetComponent<AgeStageListUI>(objChild.gameObject);

					// 登録
					MapHisList.Add(age);
					break;

				default:

					// Dim
					if (objChild.name == "Dim"
							&& Utility.ComponentNullCheck(objChild.gameObject, out m_Dim))
					{
						// ディムの状態を見るためのフラグ
						if (!Utility.ComponentNullCheck(objChild.gameObject, out DimTween))
						{
							// A Dim child with a UISprite but no TweenAlpha ends Awake here, so
							// later children and FocusPoint are skipped.
							return;
						}
						MapAnim.TwAlpha = DimTween;
					}
					break;
			}
		}
		GameObject obj;
		// FocusPoint is searched under the parent, and its local position is copied only if it is
		// found.
		if (Utility.FindChildNullCheck(gameObject.transform.parent
				, "FocusPoint", out obj))
		{
			MapAnim.FocusPoint = obj.transform.localPosition;
		}
	}

	/// <summary>
	/// アクションの指定
	/// </summary>
	private void Update()
	{
		if (m_State != null)
		{
			// m_State is null except while a release animation runs, so Update does nothing
			// otherwise.
			m_State();
		}
	}

	/// <summary>
	/// 子クラスを初期化する
	/// </summary>
	public void Init()
	{
		if (MapAnim == null)
		{
			return;
		}
		MapAnim.Init();

		// プレハブマップの初期化
		for (var i = 0; i < MapHisList.Count; i++)
		{
			if (MapHisList[i] == null)
			{
				return;
			}

			MapHisList[i].PointInit();

			// 非アクティブ化
			MapHisList[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// マーカーの更新状態
	/// </summary>
	private void UpdateAnim()
	{
		// 時間の経過
		m_DurationCount += Toolbox.Get<TimeManager>().Dt();

		// 一つライン進む度に演出を変える
		if (Duration < m_DurationCount)
		{
			// The counter restarts at 0, dropping any overshoot, so each line takes a little over
			// Duration; three lines at 0.3 take just over 0.9 seconds.
			m_DurationCount = 0.0f;
			m_NowLineCount++;
			NowMapHisList.SetWidthStageLine(m_StageId, m_NowLineCount);

			// ステージに続くライン解放が終了した場合、ステージを解放状態にしてライン状態を解除する
			if (m_NowLineCount >= m_MaxLineCount)
			{
				// PlayFlash gets the callback before the field is cleared, and all counters are
				// then reset. With m_MaxLineCount at 0, the first step already ends here.
				NowMapHisList.PlayFlash(FinishCallback);
				FinishCallback = null;
				m_DurationCount = 0.0f;
				m_NowLineCount = 0;
				m_StageId = 0;
				m_MaxLineCount = 0;
				m_State = null;
			}
		}
	}

	/// <summary>
	/// ボタンのアクティブ更新
	/// </summary>
	/// <param name="age">次の時代</param>
	/// <param name="stageIndex">ステージナンバー</param>
	public void CloseMenuUpdateStages(AgeType age, int stageIndex)
	{
		for (var ageIndex = 0; ageIndex < MapHisList.Count; ageIndex++)
		{
			if (MapHisList[ageIndex].MyAgeType != age)
			{
				continue;
			}

			// ライン解放演出を行っていない時はlocked状態のボタンのイメージを変える
			if (!MapHisList[ageIndex].StagePointList[stageIndex].IsEnableAnimation)
			{
				// stageIndex must be within that map's StagePointList; stage points whose
				// IsEnableAnimation is set are left unchanged.
				MapHisList[ageIndex].SetStageBtnEnable(true, stageIndex, MapHisList[ageIndex].StagePointList[stageIndex].Label.Text, "qs_plate1");
			}
		}
	}

	/// <summary>
	/// ボタンのアクティブ更新
	/// </summary>
	/// <param name="age">次の時代</param>
	/// <param name="stageIndex">ステージナンバー</param>
	public void ChangeAgeShowUpdateStages(AgeType age, int stageIndex)
	{
		for (var ageIndex = 0; ageIndex < MapHisList.Count; ageIndex++)
		{
			// Unlike CloseMenuUpdateStages, an index past the end of StagePointList is skipped
			// here, and only the sprite name is changed.
			if (MapHisList[ageIndex].MyAgeType != age
					|| stageIndex >= MapHisList[ageIndex].StagePointList.Length)
			{
				continue;
			}

			// ライン解放演出を行っていない時はlocked状態のボタンのイメージを変える
			if (!MapHisList[ageIndex].StagePointList[stageIndex].IsEnableAnimation)
			{
				MapHisList[ageIndex].StagePointList[stageIndex].SpriteName = "qs_plate1";
			}
		}
	}

	/// <summary>
	/// 入っている時代の地図を表示する（更新処理）
	/// </summary>
	/// <param name="age">変更したマップの時代</param>
	public void ShowUpdateStages(AgeType age, QuestDifficulty difficulty, Action<StageShowData> finishcallback)
	{
		for (var i = 0; i < MapHisList.Count; i++)
		{
			// 時代でくくる
			if (MapHisList[i].MyAgeType != age)
			{
				MapHisList[i].gameObject.SetActive(false);
			}
			// 引数の時代と継承しているクラスの時代が一致したらマップとステージを表示する
			else
			{
				MapHisList[i].gameObject.SetActive(true);

				// その時代のマップを取得
				MapAnim.SetMapTex(age);

				// その時代のマップに記載されるステージを取得
				MapHisList[i].SetVisibleMapList(StageMaster.GetStageList(age), difficulty, finishcallback);
			}
		}
	}

	/// <summary>
	/// 地図見る画面の解放演出処理初期化
	/// </summary>
	/// <param name="age">変更したマップの時代</param>
	/// <param name="stageId">解放するステージの添字番号</param>
	public void SetStageReleaseAnimInit(AgeType age, int stageId)
	{
		for (var i = 0; i < MapHisList.Count; i++)
		{
			// 時代で判別
			if (MapHisList[i].MyAgeType != age)
			{
				continue;
			}

			// 解放したステージのライン演出が開始する帳のアニメーションのみを更新する
			MapHisList[i].SetStageReleaseAnimInit(stageId);
			// If several maps share the age, the last one wins; if none does, NowMapHisList and
			// the counters keep their earlier values.
			NowMapHisList = MapHisList[i];

			// 演出初期化
			m_DurationCount = 0.0f;
			m_NowLineCount = 0;
			m_StageId = stageId;
			// The target line count is read from the map after its own init, so the init call must
			// come first.
			m_MaxLineCount = NowMapHisList.NowStageLineListPointNum;
		}
	}

	/// <summary>
	/// 解放演出実行
	/// </summary>
	public void StageReleaseAnimPlay(Action finishcallback = null)
	{
		FinishCallback = finishcallback;
		// SetStageReleaseAnimInit must run first, since UpdateAnim uses the map and counts it
		// sets.
		m_State = UpdateAnim;
	}

	/// <summary>
	/// ディムのアルファの状態確認
	/// </summary>
	/// <returns><c>true</c> 画面が暗くなった, <c>false</c> 画面の暗転中 </returns>
	public bool DimAlphaStateComlete()
	{
		if (m_Dim == null)
		{
			return false;
		}

		// Returns true only for an alpha of exactly 1, and false when no Dim sprite was found.
		return m_Dim.alpha == 1.0f;
	}

	/// <summary>
	/// 指定の文字列を時代に
	/// </summary>
	/// <returns>文字列に対応した時代</returns>
	/// <param name="ParentName">親の名前（タブ）</param>
	public static AgeType StringToAge(string ParentName)
	{
		// The match is case-sensitive: "Past" gives Past, but "past" gives Length.
		var TabData = new Dictionary<string, AgeType>()
		{
			{ AgeType.Present.ToString(), AgeType.Present }
			,{ AgeType.Past.ToString(), AgeType.Past }
			,{ AgeType.Future.ToString(), AgeType.Future }
			,{ AgeType.Another.ToString(), AgeType.Another }
		};
		if (!TabData.ContainsKey(ParentName))
		{
			return AgeType.Length;
		}

		return TabData[ParentName];
	}

	/// <summary>
	/// 引数に対して時代に対応した文字列を返す
	/// </summary>
	/// <returns>時代に対応した文字列</returns>
	/// <param name="age">時代</param>
	public static string AgeToString(AgeType age)
	{
		// Returns the enum member name for the four ages, and null for any other value, such as
		// Length.
		switch (age)
		{
			case AgeType.Present:
				return AgeType.Present.ToString();
			case AgeType.Past:
				return AgeType.Past.ToString();
			case AgeType.Future:
				return AgeType.Future.ToString();
			case AgeType.Another:
				return AgeType.Another.ToString();
			default:
				return null;
		}
	}
}
