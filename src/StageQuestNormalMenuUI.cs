/*
 * Menu button for a normal battle quest: it shows a title background, a stamina cost, campaign
 * text with a countdown, and one slot per child of "Root/ItemAll". Awake collects the widgets and
 * builds a QuestIconAllData entry for each item slot. SetQuestData and SetBtnActive then switch
 * these widgets on or off depending on the quest state and whether the button is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageQuestNormalMenuUI : StageNormalMenuUI
{
	#region プロパティー

	/// <summary>
	/// ステージクエストの情報.
	/// </summary>
	public List<QuestIconAllData> qIcnAllData { get; private set; }

	/// <summary>
	/// ステージクエストの情報の親情報.
	/// </summary>
	public GameObject ItemAllObj { get; private set; }

	/// <summary>
	/// 矢印
	/// </summary>
	public TweenRotation TwIndicator { get; private set; }

	#endregion

	#region プライベート変数

	//タイトルの背景用.
	private UISprite	m_titleBase;
	//スタミナを表示するText.
	private GarbezaUIText	m_staminaNum;
	//スタミナをまとめてるオブジェクト.
	private GameObject	m_staminaAllObj;

	//デフォルトのカラー.
	private Color m_defColor;

	#endregion

	/// <summary>
	/// Any missing path ends Awake early, leaving the later fields null.
	/// </summary>
	protected override void Awake()
	{
		GameObject _nextObj = null;
		GarbezaUIText _textObj = null;
		UISprite _spriteObj = null;
		TweenRotation _arrawCenter = null;

		base.Awake();

		#region ステージ系共通項目の取得
		//矢印
		if (!Utility.FindChildAndComponentNullCheck<TweenRotation>(MenuBtn.gameObject, "Root/IndicatorSprite", out _arrawCenter))
		{
			return;

		}
		TwIndicator = _arrawCenter;


		//タイトル.
		if (!Utility.FindChildAndComponentNullCheck<UISprite>(MenuBtn.gameObject, "Root/TitleBase", out m_titleBase))
		{
			return;
		}

		//スタミナ.
		if (false == Utility.FindChildNullCheck(MenuBtn.transform, "Root/StaminaAll", out m_staminaAllObj))
		{
			return;
		}
		if(!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_staminaAllObj, "Stamina", out m_staminaNum))
		{
			return;
		}
		// The stamina text's starting color is saved so SetQuestData can restore it before
		// deciding on the highlight color.
		m_defColor = m_staminaNum.TextColor;

		//キャンペーン情報.
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(MenuBtn.gameObject, "Root/EventTextAll/Text", out _textObj))
		{
			return;
		}
		CpText = _textObj;
		#endregion

		//アイテム情報.
		if (false == Utility.FindChildNullCheck(MenuBtn.transform, "Root/ItemAll", out _nextObj))
		{
			return;
		}
		ItemAllObj = _nextObj;


		//子オブジェクトの数を取得.
		int _num = ItemAllObj.transform.childCount;

		// One entry is built per child of ItemAllObj, in child order.
		qIcnAllData = new List<QuestIconAllData>();
		//保存するオブジェクト.
		for(int _i = 0; _i < _num; _i++)
		{
			//Item_[_i]を取得.
			var _childObj = ItemAllObj.transform.GetChild(_i);
			//なかったら飛ばす.
			if(_childObj == null)
			{
				Console.LogError("Item_All Child Error", true);
				// A null child is logged and skipped, so the list can end up shorter than the
				// child count.
				continue;
			}
			//クラス作る.
			QuestIconAllData _wk = new QuestIconAllData();

			//疑問符.
			if (!Utility.FindChildAndComponentNullCheck<UISprite>(_childObj.gameObject, "Question", out _spriteObj))
			{
				// A child missing "Question" or "IconPosition" ends Awake, leaving only the
				// entries built before it.
				return;
			}
			_wk.QuestionIcon = _spriteObj;


			//アイコン表示位置.
			if (false == Utility.FindChildNullCheck(_childObj, "IconPosition", out _nextObj))
			{
				return;
			}
			_wk.IconPos = _nextObj;

			//これ登録できた.
			qIcnAllData.Add(_wk);
		}
	}

	/// <summary>
	/// ステージクエストメニューのデータを設定.
	/// </summary>
	/// <param name="qData"> クエスト情報 </param>
	public override void SetQuestData(QuestData qData)
	{
		//情報を設定する.
		base.SetQuestData(qData);

		//アイコンをけします.
		ItemAllObj.SetActive(false);

		//矢印出す.
		TwIndicator.gameObject.SetActive(true);

		// Hidden quests also lose the arrow shown just above; the visible states keep it.
		switch (qData.State)
		{
			case QuestState.Show:
			case QuestState.NewShow:
			case QuestState.ClearShow:
				//やるべきこと.
				m_titleBase.gameObject.SetActive(true);
				m_staminaAllObj.SetActive(true);
				CpText.gameObject.SetActive(true);
				break;

			case QuestState.Hidden:
				//やっちゃいけないこと.
				m_titleBase.gameObject.SetActive(false);
				m_staminaAllObj.SetActive(false);
				TwIndicator.gameObject.SetActive(false);
				CpText.gameObject.SetActive(false);
				break;

			default:
				break;
		}

		//スタミナ設定.
		if (m_staminaNum != null)
		{
			int _num = qData.StaminaCost;

			// The saved default color is restored first, so a highlight from a previous quest does
			// not carry over. The highlight is used when the quest's Age differs from the player's
			// and is not Another. A quest with Age Past for a player whose age is Present is
			// highlighted; a quest with Age Another never is.
			m_staminaNum.TextColor = m_defColor;            

			if ( qData.Age != StaticGameVarbs.PlayerUserStatus.MyAge && qData.Age != AgeType.Another )
			{
				m_staminaNum.TextColor = GameConst.STAMINA_UP_COLOR;
			}

			m_staminaNum.Text = _num.ToString();
		}
	}

	/// <summary>
	/// キャンペーン状況設定用.
	/// </summary>
	/// <param name="cpText"> 条件のテキスト </param>
	/// <param name="CountDownTime"> 終了するまでの秒数 </param>
	public override void SetCampaignData(string cpText, int CountDownTime)
	{
		//Campaign用のテキストを保持する
		m_EventStr = cpText;
		//テキストが設定されてなかったら
		if (string.IsNullOrEmpty(cpText))
		{
			// Empty or null text is written to the label as it is, and the timer is destroyed.
			// Otherwise a countdown component is added, the label is filled at once, and then
			// refreshed on every tick.
			CpText.Text = m_EventStr;
			Destroy(m_timer);
			return;
		}

		// カウントダウンコンポーネントを追加
		m_timer = Utility.SetComponent<CountDownTimer> (MenuBtn.gameObject);
		
		// 最初の表示	
		UpdateCountDownLabel (CpText, CountDownTime);
		
		// カウントダウンを開始
		m_timer.StartSecCountDown (CountDownTime,
				(countSec) => { UpdateCountDownLabel(CpText, countSec); }
			);
	}

	/// <summary>
	/// The arrow is hidden whether the button is turned on or off; SetQuestData shows it again.
	/// </summary>
	public override void SetBtnActive(bool tf)
	{
		base.SetBtnActive(tf);
		//アイコンの表示切り替え.
		ItemAllObj.SetActive(tf);

		m_titleBase.gameObject.SetActive(tf);
		m_staminaAllObj.SetActive(tf);
		CpText.gameObject.SetActive(tf);

		//矢印消します.
		TwIndicator.gameObject.SetActive(false);

		if (tf == true)
		{
			// The condition text is cleared only when the button is turned on.
			NecessaryCondition.Text = string.Empty;
		}
	}

	/// <summary>
	/// ステージメニューの生成.
	/// </summary>
	public static StageQuestNormalMenuUI CreateUI(GameObject parentObj,  string name = null)
	{
		//生成する.
		StageQuestNormalMenuUI _stageMenuUI = null;
		//渡されてなかったら適当に.
		if(string.IsNullOrEmpty(name))
		{
			// A null or empty name falls back to a fixed name. The prefab path comes from the
			// Battle type, and Type is set after the component is attached.
			name = "QuestUI";
		}
		//プレハブを作る.
		GameObject _stageMenuObj = GarbezaUIUtility.CreateGameObject(name, parentObj, GetStageMenuPath(QuestType.Battle));
		if(_stageMenuObj == null)
		{
			Console.LogError("Miss StageQuestMenuUIObj Create", true);
			return null;
		}

		//コンポーネント追加
		_stageMenuUI = Utility.SetComponent<StageQuestNormalMenuUI>(_stageMenuObj);

		//タイプ設定.
		_stageMenuUI.Type = QuestType.Battle;

		return _stageMenuUI;
	}

	//ステージクエストの情報格納用.
	public class QuestIconAllData
	{
		#region プロパティー

		/// <summary>
		/// アイコンの位置.
		/// </summary>
		public GameObject IconPos { get; set; }

		/// <summary>
		/// アイコン.
		/// </summary>
		public BaseIconUI Icon { get; set; }

        /// <summary>
        /// はてな
        /// </summary>
        public UISprite QuestionIcon { get; set; }

		#endregion

	}
}
