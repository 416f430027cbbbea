/*
 * Builds and drives the detail panel for an event-battle quest: it shows the title, stamina cost,
 * description, a campaign countdown and a remote banner image, and it cycles through one panel per
 * dropped item. Awake finds the child widgets by path, then SetQuestData rebuilds the item panels
 * and sets the text. Update fades between item panels on a timer, and that timer runs only while
 * both IsPickupAnim and IsPickupAnimStart are true. AnimInit picks the starting panel and lets a
 * tap skip the wait. InitBanner swaps in a fresh image loader and shows a spinning arrow until the
 * image loads or fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageBaseDetailEventMenuUI : StageEventMenuUI
{
	#region public property

	/// <summary>
	/// Looked up through Toolbox on every read rather than cached in a field.
	/// </summary>
	public GarbezaSystemText SystemText
	{
		get { return Toolbox.Get<GarbezaSystemText>(); }
	}

	/// <summary> 見た目情報を切り替えるかどうか </summary>
	public bool IsPickupAnim { get; set; }

	/// <summary> 切り替え開始 </summary>
	public bool IsPickupAnimStart { get; set; }

	/// <summary> 切り替え開始時間 </summary>
	[SerializeField]
	private float m_ChangeDelayTime = 3f;

	/// <summary> 表示物をまとめているオブジェクト取得 </summary>
	public GameObject DropInfoAllObj { get; private set; }

	/// <summary> 表示物の情報 </summary>
	public List<EventDropInfoUI> DorpInfoUIList { get; private set; }

	/// <summary> 右向き矢印 </summary>
	public TweenRotation TwIndicatorItem { get; private set; }

	/// <summary> 右向き矢印 </summary>
	public TweenRotation TwIndicatorBanner { get; private set; }

	#endregion

	#region private property

	/// <summary> 現在（切り替え中を含む）見た目情報番号 </summary>
	private int m_NowAnimCount;

	/// <summary> 切り替えカウント </summary>
	private float m_TimeCount;

	//バナー部分関連.
	private UITexture m_banner;
	/// <summary>
	/// Replaced by a new component on each InitBanner call, and the old one is stopped and
	/// destroyed first, so callbacks from an earlier banner request do not outlive it.
	/// </summary>
	private WWWImageLoader m_imgLoader;
	//TxT１次情報.
	private GarbezaUIText m_title;
	private GarbezaUIText m_detail;
	//スタミナ.
	private GarbezaUIText m_staminaNum;
	//見た目切り替え
	private InputPartsUI m_inputUI;

	#endregion

	/// <summary>
	/// Each lookup that fails returns at once, so every field after the failing path stays unset.
	/// For example, a missing "DetailCol" leaves WindowCol, DropInfoAllObj, m_imgLoader and CpText
	/// null. The base Awake must run first because MenuBtn is used for several of the paths.
	/// </summary>
	protected override void Awake()
	{
		TweenRotation _arrawCenter = null;
		GameObject _obj = null;
		BoxCollider _col = null;
		GarbezaUIText _textObj = null;

		base.Awake();

		//背景用.
		if (!Utility.FindChildAndComponentNullCheck<UITexture>(this.MenuBtn.gameObject, "Root/EventInfoAll/Banner", out m_banner))
		{
			return;
		}
		//見た目切り替え.
		if (!Utility.FindChildAndComponentNullCheck<InputPartsUI>(this.gameObject, "TapChangePickup", out m_inputUI))
		{
			return;
		}
		//スタミナ.
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(MenuBtn.gameObject, "Root/EventInfoAll/StaminaAll/StaminaNum", out m_staminaNum))
		{
			return;
		}
		//タイトル.
		if(!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(this.MenuBtn.gameObject, "Root/EventInfoAll/EventNameAll/Name", out m_title))
		{
			return;
		}
		//フレイバーテキスト.
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(this.gameObject, "Detail", out m_detail))
		{
			return;
		}
		//右向き矢印.
		if (!Utility.FindChildAndComponentNullCheck<TweenRotation>(this.gameObject, "IndicatorSpriteItem", out _arrawCenter))
		{
			return;
		}
		TwIndicatorItem = _arrawCenter;
		//右向き矢印.
		if(!Utility.FindChildAndComponentNullCheck<TweenRotation>(gameObject, "IndicatorSpriteBanner", out _arrawCenter))
		{
			return;
		}
		TwIndicatorBanner = _arrawCenter;
		//BoxCollider.
		if(!Utility.FindChildAndComponentNullCheck<BoxCollider>(this.gameObject, "DetailCol", out _col))
		{
			return;
		}
		WindowCol = _col;
		//表示物の親オブジェクト.
		if(!Utility.FindChildNullCheck(this.gameObject.transform, "DropInfoAll", out _obj))
		{
			return;
		}
		DropInfoAllObj = _obj;

		// A loader already on the banner object is destroyed before the new one is added, so this
		// class only drives the component it created itself.
		if( Utility.ComponentNullCheck<WWWImageLoader>( m_banner.gameObject, out m_imgLoader ) )
		{
			GameObject.Destroy( m_imgLoader );
		}

		//WWWImageLoaderのAdd.
		m_imgLoader = m_banner.gameObject.AddComponent<WWWImageLoader>();

		//カウント
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(MenuBtn.gameObject, "Root/EventTextAll/Text", out _textObj))
		{
			return;
		}
		// CpText is only assigned when every earlier lookup succeeded; SetQuestData and
		// SetBtnActive dereference it.
		CpText = _textObj;
	}

	protected override void Update()
	{
		// Both flags must be set: IsPickupAnim says there is more than one panel to cycle, and
		// IsPickupAnimStart is cleared while a fade runs and set again by the forward fade's
		// finish callback, so the timer does not advance mid-transition. The next index wraps with
		// modulo; with 3 panels and the current one at 2, the next is (2+1)%3 = 0. The outgoing
		// panel is deactivated only in its reverse-fade callback, so for a moment both panels are
		// active and crossfade.
		if (IsPickupAnimStart && IsPickupAnim)
		{
			// カウント計算
			m_TimeCount += Toolbox.Get<TimeManager>().Dt();

			// カウントが指定時間を超えていたら演出開始
			if (m_TimeCount >= m_ChangeDelayTime)
			{
				// カウント初期化
				m_TimeCount = 0;

				// 切り替え判定に移行
				IsPickupAnimStart = false;

				// 前回の見た目情報番号を格納
				int _reverseIndex = m_NowAnimCount;

				// 今回の見た目情報番号を計算
				int _playIndex = (m_NowAnimCount + 1) % DorpInfoUIList.Count;

				//切り替え中の終わってる方から
				DorpInfoUIList[_reverseIndex].AlphaListAllPlayReverse(
					true,
					() =>
					{
						// UI非表示終了後に「前回の見た目情報」を非表示
						DorpInfoUIList[_reverseIndex].gameObject.SetActive(false);
					}
				);

				// 切り替え始める方を表示
				DorpInfoUIList[_playIndex].gameObject.SetActive(true);

				//切り替え中の始めてる方から
				DorpInfoUIList[_playIndex].AlphaListAllPlayReverse(false, null);

				//切り替える終わってる方
				DorpInfoUIList[_playIndex].AlphaListAllPlayForward(
					true,
					() =>
					{
						//次の演出待機状態に移行
						IsPickupAnimStart = true;
					});

				// 見た目情報番号更新
				m_NowAnimCount = _playIndex;
			}
		}
	}

	/// <summary> ステージメニュー用 <summary>
	public override void SetQuestData(QuestData qData)
	{
		// The base call enables the button through SetBtnActive and fills the shared state first.
		// The panel list is then rebuilt from scratch. Height becomes half the window collider's
		// height for the easing animation; a collider 300 high gives 150.
		base.SetQuestData(qData);
		
		// Hidden hides the campaign text, the three visible states show it, and any other state
		// leaves it as it was.
		switch (qData.State)
		{
			case QuestState.Show:
			case QuestState.NewShow:
			case QuestState.ClearShow:
				//やるべきこと.
				CpText.gameObject.SetActive(true);
				break;
			case QuestState.Hidden:
				//やっちゃいけないこと.
				CpText.gameObject.SetActive(false);
				break;
			default:
				break;
		}
		//設定.
		m_title.Text = qData.Title;
		int _num = qData.StaminaCost;
		m_staminaNum.Text = _num.ToString();
		m_detail.Text = qData.Description;

		TwIndicatorItem.gameObject.SetActive(true);
		//さきにさくじょ
		if (DorpInfoUIList != null && DorpInfoUIList.Count > 0)
		{
			// Old item panels are destroyed before the list is replaced, so item objects from a
			// previous quest do not pile up under DropInfoAllObj.
			DestroyDorpInfoUIListAll();
		}

		//つくる.
		DorpInfoUIList = new List<EventDropInfoUI>();

		// Both flags are cleared so no crossfade can run against the new list until AnimInit and
		// the flags are set again.
		IsPickupAnimStart = false;
		IsPickupAnim = false;

		// Cycling is only enabled with two or more items. With zero or one, Update never reaches
		// the modulo by Count, so an empty list is never divided by.
		if (qData.ItemList.Count > 1)
		{
			IsPickupAnim = true;
		}

		for (int _i = 0; _i < qData.ItemList.Count; _i++)
		{
			//つくる.
			EventDropInfoUI _eventDropInfoUI = EventDropInfoUI.CreateUI(DropInfoAllObj, "EventDropInfoUI_" + _i);
			//情報が,それぞれの.
			_eventDropInfoUI.SetParameter(qData.ItemList[_i]);
			//追加.
			DorpInfoUIList.Add(_eventDropInfoUI);
			// Every panel starts inactive. In this class only Update's crossfade activates one.
			_eventDropInfoUI.gameObject.SetActive(false);
		}
		//イージング用の高さ設定(高さはBoxColliderの半分).
		Height = (int)(WindowCol.size.y * 0.5f);
	}

	/// <summary>
	/// Stores the text in m_EventStr. An empty or null text is written to CpText as it is, and any
	/// running timer is destroyed. Otherwise a CountDownTimer is added to the button object, the
	/// label is filled once right away, and it is then refreshed on each tick with the remaining
	/// seconds.
	/// </summary>
	public override void SetCampaignData(string cpText, int CountDownTime)
	{
		m_EventStr = cpText;
		//テキストが設定されてなかったら終了
		if (string.IsNullOrEmpty(cpText))
		{
			CpText.Text = m_EventStr;
			Destroy(m_timer);
			return;
		}

		// カウントダウンコンポーネントを追加
		m_timer = Utility.SetComponent<CountDownTimer>(MenuBtn.gameObject);

		// 最初の表示
		UpdateCountDownLabel(CpText, CountDownTime);

		// カウントダウンを開始
		m_timer.StartSecCountDown(CountDownTime,
				(countSec) => { UpdateCountDownLabel(CpText, countSec); }
			);
	}

	public override void SetEventData(EventBaseData eData) {}

	public override void SetBtnActive(bool tf)
	{
		// The base toggles the button itself; this adds the title and the campaign text.
		base.SetBtnActive(tf);

		m_title.gameObject.SetActive(tf);
		CpText.gameObject.SetActive(tf);
	}

	/// <summary>
	/// The arrow is shown and the texture is cleared before loading, so the old image does not stay
	/// visible while the new one downloads. Any previous loader's download is stopped and the
	/// component destroyed before a new loader is created and initialized.
	/// </summary>
	public void InitBanner(string banner, Action finishCallback = null, Action errorCallback = null)
	{
		//バナーが指定されていない.
		if(m_banner == null)
		{
			Console.LogError("ReSetWWWImageLoaderComponent m_banner = null",true);
			// With no banner texture nothing is loaded and neither callback is invoked.
			return;
		}

		//バナー画像を取得するため矢印出す.
		TwIndicatorBanner.gameObject.SetActive(true);
		//いったんnull挿入.
		m_banner.mainTexture = null;
		//もしWWWImageLoaderが存在していたら消しておく.
		if(m_imgLoader != null)
		{
			//ダウンロード途中だったら途中で止める.
			m_imgLoader.StopDownloadCoroutine();
			//WWWImageLoaderを廃棄.
			Destroy(m_imgLoader);
		}

		//WWWImageLoaderのAddとInitilalize.
		m_imgLoader = m_banner.gameObject.AddComponent<WWWImageLoader>();
		// Both the success and the error path hide the arrow before running the optional caller
		// callback, so the arrow goes away whichever way the load ends.
		m_imgLoader.Initialize(	banner,
			() =>
			{
				//正常に読み込めたので矢印消す.
				TwIndicatorBanner.gameObject.SetActive(false);

				// 終了コールバックが指定されている場合実行
				if (finishCallback != null)
				{
					finishCallback();
				}
			},
			() =>
			{
				//エラーが起きているので矢印消す.
				TwIndicatorBanner.gameObject.SetActive(false);

				// エラーコールバックが指定されている場合実行
				if (errorCallback != null)
				{
					errorCallback();
				}
			});
	}

	/// <summary>
	/// The start index is clamped into the list range; with 3 panels, startIndex 5 becomes 2 and -1
	/// becomes 0. The timer restarts from zero. Tapping sets the elapsed time to the full delay, so
	/// the next Update that has both flags set switches panels at once instead of waiting the
	/// remaining seconds.
	/// </summary>
	public void AnimInit(int startIndex = 0)
	{
		// 開始インデックスを初期化（「表示する項目の数」越えていた場合0に初期化）
		m_NowAnimCount = Mathf.Clamp (startIndex, 0, DorpInfoUIList.Count - 1);

		// 開始カウントを初期化
		m_TimeCount = 0;

		// 見た目切り替え
		m_inputUI.ClickCallback = (InputPartsUI inp) =>
		{
			// Event reception is turned off and back on around the timer change.
			Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
			m_TimeCount = m_ChangeDelayTime;
			Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
		};
	}

	/// <summary> 表示物を全破棄 </summary>
	public void DestroyDorpInfoUIListAll()
	{
		//情報全部.
		for (int _i = 0; _i < DorpInfoUIList.Count; _i++)
		{
			// Destroy takes effect later in the frame, while Clear empties the list at once, so
			// the list no longer refers to these objects even before they are gone.
			Destroy(DorpInfoUIList[_i].gameObject);
		}
		DorpInfoUIList.Clear();	// UI情報をリストから削除
	}

	/// <summary> 外部生成用 </summary>
	public static StageBaseDetailEventMenuUI CreateUI(GameObject parentObj, string name = null)
	{
		//生成する.
		StageBaseDetailEventMenuUI _stageMenuUI = null;
		//渡されてなかったら適当に.
		if (string.IsNullOrEmpty(name))
		{
			// A null or empty name falls back to a fixed object name.
			name = "EventDetailUI";
		}
		//プレハブを作る.
		GameObject _stageMenuObj = GarbezaUIUtility.CreateGameObject(name, parentObj, GetStageMenuPath(QuestType.EventBattle));
		// The prefab path comes from the event-battle quest type; if the object cannot be created,
		// an error is logged and null is returned.
		if (_stageMenuObj == null)
		{
			Console.LogError("Miss EventUIObj Create", true);
			return null;
		}
		//コンポーネント追加
		_stageMenuUI = Utility.SetComponent<StageBaseDetailEventMenuUI>(_stageMenuObj);
		//タイプ設定.
		_stageMenuUI.Type = QuestType.EventBattle;
		// Type is set after the component is attached, so Awake has already run before the type is
		// known.
		return _stageMenuUI;
	}
}
