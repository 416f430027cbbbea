/*
 * Menu button for event story quests, covering prologue and epilogue. It finds the collider on the
 * button and a title label, sets the button's background sprite from the quest state, and derives
 * the easing height from the collider.
 */
using System;
using UnityEngine;

public class StageStoryEventMenuUI : StageEventMenuUI
{
	#region プロパティー
	/// <summary>
	/// タイトル.
	/// </summary>
	public UILabel Title { get; private set; }
	#endregion

	/// <summary>
	/// The collider must be on the button object itself. Without it Awake returns before looking
	/// for Title.
	/// </summary>
	protected override void Awake()
	{
		BoxCollider _col = null;

		base.Awake();

		//コリジョン.
		if(false == Utility.ComponentNullCheck<BoxCollider>(MenuBtn.gameObject, out _col))
		{
			return;
		}
		WindowCol = _col;

		//タイトル.
		GameObject _nextObj = null;
		UILabel _lavel = null;

		// Title is set only when both the child and its UILabel exist.
		bool _isFind = Utility.FindChildNullCheck(MenuBtn.transform, "Root/Title", out _nextObj);
		bool _isComponent = Utility.ComponentNullCheck<UILabel>(_nextObj, out _lavel);
		if (false == _isFind || false == _isComponent)
		{
			return;
		}
		Title = _lavel;
	}

	protected override void Start(){}

	protected override void Update(){}

	/// <summary>
	/// ストーリーメニューのデータを設定.
	/// </summary>
	public override void SetQuestData(QuestData qData)
	{
		// The three visible states get the active background and Hidden gets the passive one; any
		// other state keeps the current sprite.
		base.SetQuestData(qData);

		//ステート決定.
		switch (qData.State)
		{
			case QuestState.ClearShow:
				MenuBtn.SpriteName = BG_ACTIVE_SPRITE_NAME;
				break;
			case QuestState.NewShow:
				MenuBtn.SpriteName = BG_ACTIVE_SPRITE_NAME;
				break;
			case QuestState.Show:
				MenuBtn.SpriteName = BG_ACTIVE_SPRITE_NAME;
				break;
			case QuestState.Hidden:
				MenuBtn.SpriteName = BG_PASSIVE_SPRITE_NAME;
				break;
			default:
				break;
		}
		//タイトルを設定.
		if (Title != null && QuestState.Hidden != qData.State)
		{
			Title.text = qData.Title;
		}
		else
		{
			// A hidden quest shows an empty title.
			Title.text = string.Empty;
		}

		//イージング用の高さ設定(高さはBoxColliderの半分).
		Height = (int)(WindowCol.size.y * 0.5f);

		// Height, set just above, is half the collider height, so a collider 120 high gives 60;
		// the extra offset is zeroed.
		OffsetHeight = 0;
	}

	public override void SetEventData(EventBaseData eData){}

	public override void SetBtnActive(bool tf)
	{
		base.SetBtnActive(tf);
		// The new/clear marker and the background follow the active flag.
		NewClear.gameObject.SetActive(tf);

		if (tf == true)
		{
			MenuBtn.SpriteName = BG_ACTIVE_SPRITE_NAME;
		}
		else
		{
			MenuBtn.SpriteName = BG_PASSIVE_SPRITE_NAME;
		}
	}

	//メニュー型、カテゴリ名を渡すと判定して返します.
	public static StageStoryEventMenuUI CreateUI(GameObject parentObj, QuestType type, string name = null)
	{
		//生成する.
		StageStoryEventMenuUI _stageMenuUI = null;
		//渡されてなかったら適当に.
		if(string.IsNullOrEmpty(name))
		{
			// The prefab path and Type both come from the type passed in, so one class serves both
			// prologue and epilogue.
			name = "EventStoryUI";
		}
		//プレハブを作る.
		GameObject _stageMenuObj = GarbezaUIUtility.CreateGameObject(name, parentObj, GetStageMenuPath(type));
		if(_stageMenuObj == null)
		{
			Console.LogError("Miss StageStoryUI Create", true);
			return null;
		}

		//コンポーネント追加
		_stageMenuUI = Utility.SetComponent<StageStoryEventMenuUI>(_stageMenuObj);

		//タイプ設定.
		_stageMenuUI.Type = type;

		return _stageMenuUI;
	}
}
