using UnityEngine;

//------------------------------------------------------------------
// ●BaseStageMenuUIのビューのアサインで必要な処理
//.prefabが置いてあるフォルダは
// Assets/ResourcesData/Prefabs/UI/Stage/DetailList
// MainStoryDetailUI.prefab　     メインチャプター全体
//      ↓ChallengeBtnUIから
// ChallengeListUI.prefab　       リストを展開し
//  ↓したの３つが
// AddQuestUI.prefab			 クエスト（戦闘、ストーリー問わず）
// MainListUI.prefab             メインストーリー
// SubListUI.prefab              サブストーリー

// ●スクロールのハンドリング
//　リストビュー全体を移動させて、枠を画面で切り抜いてて、その枠より外にあるものは表示させない（切り抜き）
//　利用してるシーン==ModelViewのBaseStageListUIというクラスを見て　
#region 全メニュー(メインなのかイベントなのかそれ以外）Summary
/// <summary>
/// 基を生成してから、派生させるという処理になってるので
/// Awakeは基、
/// Startは派生で動く
/// </summary>
#endregion
public class BaseStageMenuUI : MonoBehaviour
{
	
	#region Constant
	/// <summary>
	/// クリア状態のスプライト
	/// </summary>
	public const string CLEAR_SHOW_SPRITENAME = "other_010";
	/// <summary>
	/// 全クリア状態のスプライト
	/// </summary>
	public const string GESTCLEAR_SHOW_SPRITENAME = "other_0035";
	/// <summary>
	/// NEW状態のスプライト
	/// </summary>
	public const string NEW_SHOW_SPRITENAME = "other_009";

	/// <summary>
	/// クリック有効状態のスプライト
	/// </summary>
	public const string BG_ACTIVE_SPRITE_NAME = "qs_prep_02";
	/// <summary>
	/// クリック無効状態のスプライト
	/// </summary>
	public const string BG_PASSIVE_SPRITE_NAME = "qs_prep_01";
	#endregion



	#region EventPlayView
	/// <summary>
	/// m_timer is stopped by UpdateCountDownLabel when the time runs out, so a derived class must
	/// assign it before that method can reach zero.
	/// </summary>
	protected CountDownTimer m_timer;
	protected string m_EventStr = string.Empty;
	#endregion

	private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

	#region Property

	/// <summary>
	/// クエストの状態(is戦闘クエストなのか ストーリークエストなのか)
	/// </summary>
	public QuestType Type { get; set; }

	/// <summary>
	/// ステージのクエストリストUI
	/// </summary>
	public GarbezaUIButton MenuBtn { get; private set; }

	/// <summary>
	/// new||clear
	/// </summary>
	public UISprite NewClear { get; private set; }

	/// <summary>
	/// プレイ不可能な時オブジェクトを隠す
	/// </summary>
	public GameObject LockObj { get; private set; }

	/// <summary>
	/// プレイ不可能な時の条件表示
	/// </summary>
	public GarbezaUIText NecessaryCondition { get; private set; }

	/// <summary>
	/// CPを表示！
	/// </summary>
	public GarbezaUIText CpText{ get; protected set; }
	#endregion



	//基のAwake
	protected virtual void Awake()
	{
		//---------------------- Btn Created ---------------------------//
		
		// new||clear UI
		GameObject retObj = null;
		UISprite retSprite=null;
		GarbezaUIButton retBtn=null;
		GarbezaUIText retText = null;
		
		// MenuBtn, Root/NewClear, Root/LockAll and LockAll/NecessaryCondition are looked up in
		// that order. Each later lookup uses an earlier result, so a missing MenuBtn or LockAll
		// throws.
		if (Utility.FindChildNullCheck(transform, "MenuBtn", out retObj))
		{
			if (!Utility.ComponentNullCheck(retObj, out retBtn))
				return;
			
			MenuBtn = retBtn;
		}
		
		if(Utility.FindChildNullCheck(MenuBtn.transform,"Root/NewClear",out retObj))
		{
			if (!Utility.ComponentNullCheck(retObj, out retSprite))
				return;
			
			NewClear = retSprite;
		}
		
		// プレイ不可能なクリック防止画像
		GameObject lockPictureObj = null; 
		if (Utility.FindChildNullCheck(MenuBtn.transform, "Root/LockAll", out lockPictureObj))
		{
			LockObj = lockPictureObj;
		}
		
		// 開放条件時のテキスト
		if (Utility.FindChildNullCheck(LockObj.transform, "NecessaryCondition", out retObj))
		{
			if (!Utility.ComponentNullCheck(retObj, out retText))
				return;
			NecessaryCondition = retText;
		}
		
	}

	// 派生で動くやつは空白でOK
	protected virtual void Start()
	{
		
	}
	// 派生で動くやつは空白でOK
	protected virtual void Update()
	{
		
	}

	/// <summary>
	///メニューごとのステータス（ストーリーなのか戦闘なのか）
	/// 戦闘は戦闘クエストなので、クエストデータが流れてくる
	/// </summary>
	/// <param name="qData"></param>
	public virtual void SetQuestData(QuestData qData)
	{
		// Enabling first resets the lock and badge state. Only the Hidden case turns them back
		// off.
		SetBtnActive(true);

		switch (qData.State)
		{
			case QuestState.ClearShow:	
				NewClear.gameObject.SetActive(true);
				if (qData.IsGestClear)
					NewClear.spriteName = GESTCLEAR_SHOW_SPRITENAME;
				else
					NewClear.spriteName = CLEAR_SHOW_SPRITENAME;
				break;
				
			case QuestState.NewShow:
				NewClear.gameObject.SetActive(true);
				NewClear.spriteName = NEW_SHOW_SPRITENAME;
				break;

			case QuestState.Show:
				NewClear.gameObject.SetActive(false);
				break;

			case QuestState.Hidden:
				SetBtnActive(false);
				LockObj.SetActive(true);
				NewClear.gameObject.SetActive(false);
				break;
		}

			
		// The lock condition text is always written, even when the quest is playable and the lock
		// object is hidden.
		NecessaryCondition.Text = qData.LockTitle;
		NecessaryCondition.UpdateParam(false);
	}

	/// <summary>
	/// CP 戦闘で使う
	/// </summary>
	/// <param name="cpText"></param>
	public virtual void SetCampaignData(string cpText,int CountDownTime)
	{
	}
	
	/// <summary>
	/// ボタンの有効無効
	/// </summary>
	/// <param name="tf"></param>
	public virtual void SetBtnActive(bool tf)
	{
		MenuBtn.SetEnable(tf, false);
		MenuBtn.IsEnableAnimation = tf;
		MenuBtn.IsEnableSE = tf;
		
		LockObj.SetActive(!tf);
		NewClear.gameObject.SetActive(tf);
	}

	/// <summary>
	/// ここでカウントダウンラベルを整形
	/// </summary>
	/// <param name="label">カウントダウンラベル</param>
	/// <param name="countSec">ラベルに表示させる時間(秒)</param>
	protected virtual void UpdateCountDownLabel(GarbezaUIText label,int countSec)
	{
		label.Text = m_EventStr + " ";

		if( countSec > 0 ) {
			// Days are found with float division and then rounded up, so anything of one day or
			// more shows as whole days. For example, 90000 s (25 h) shows as 2 days.
			float day = countSec / (24f * 60f * 60f) ;
			// hour is not reduced modulo 24. That is fine here, because this branch only runs for
			// less than a day.
			int hour = countSec / 3600 ;
			int minute = (countSec - hour * 3600) / 60 ;
			int second = countSec % 60  ;
			if( day >= 1f ) {
				label.Text += "(" + SystemText.GetText("StageSelect_14") + " " + Mathf.CeilToInt(day) + SystemText.GetText( "StageSelect_15" ) + ")" ;
			} else {
				string countStr = string.Format(SystemText.GetText("StageSelect_17"), hour , minute , second );
				label.Text += "(" + SystemText.GetText("StageSelect_14") + " " + countStr + ")" ;
			}
		} else {
			// When the time is zero or negative, the event-prefix text is replaced by a fixed text
			// and the timer stops.
			label.Text = SystemText.GetText("txt_gacha_0005");
			m_timer.StopCount();
		}
	}



	/// <summary>
	/// <para>ステージリストを生成</para>
	/// </summary>
	/// <returns>The go quest view.</returns>
	/// <param name="parentObj">ステージの一覧を表示するプレハブ（スクロールならMask直下のグリット</param>
	/// <param name="type">クエストタイプ　（戦闘、ストーリー、イベント）</param>
	/// <param name="name">ステージ名</param>
	public static BaseStageMenuUI QuestCreateUI(GameObject parentObj, QuestType type, string name = null)
	{
		// Normal and event quest types go to different factories. Other gives null, and any
		// unlisted type logs an error and gives null.
		switch (type)
		{
			case QuestType.Battle:			 // バトル
			case QuestType.StoryPrologue:	 // 本編ストーリー　前編
			case QuestType.StoryEpilogue:	 // 本編ストーリー　後編
				return StageNormalMenuUI.NormalQuestCreateUI(parentObj, type, name);

			case QuestType.Other:            // なし
				return null;

			case QuestType.EventBattle:			 // バトル
			case QuestType.EventStoryPrologue:	 // イベントストーリー　前編
			case QuestType.EventStoryEpilogue:	 // イベントストーリー　後編
				return StageEventMenuUI.EventQuestCreateUI(parentObj, type, name);
				
			default:
				Console.LogError( "Not itemType" );
				return null;
		}
	}
	
	/// <summary>
	/// 戦闘とストーリー
	/// </summary>
	/// <returns>The stage menu path.</returns>
	/// <param name="questType">ステージに在るクエストのタイプ</param>
	public static string GetStageMenuPath(QuestType questType)
	{
		// Chooses the prefab for each type. Battle and story use separate prefabs, and prologue
		// and epilogue share one. Unknown types give an empty path.
		switch (questType)
		{
			case QuestType.Battle:      // バトル
				return GameConst.SELECTSTAGE_QUESTLIST_RESOURCE_PATH + "Quest_Org";
				
			case QuestType.StoryPrologue:   // ストーリー　前編
			case QuestType.StoryEpilogue:   // ストーリー　後編
				return GameConst.SELECTSTAGE_QUESTLIST_RESOURCE_PATH + "Story_Org";

			//＝＝＝＝＝　イベント　＝＝＝＝＝＝＝＝＝//
			case QuestType.EventBattle:				// バトル
				return GameConst.SELECTSTAGE_QUESTLIST_RESOURCE_PATH + "EventDetail_Org";
			
			case QuestType.EventStoryPrologue:		// ストーリー　前編
			case QuestType.EventStoryEpilogue:		// ストーリー　後編
				return GameConst.SELECTSTAGE_QUESTLIST_RESOURCE_PATH + "EventStory_Org";

			default:
				Console.LogError( "Not itemType" );
				return string.Empty;
		}
	}
}
