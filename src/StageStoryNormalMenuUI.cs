/*
 * Menu button for normal story quests. Its state handling on top of the normal base is only to
 * swap the button background between the active and passive sprites, both from the quest state and
 * from SetBtnActive.
 */
using System;
using UnityEngine;

public class StageStoryNormalMenuUI : StageNormalMenuUI
{
	protected override void Awake()
	{
		base.Awake ();
	}

	protected override void	Start() {}


	protected override void	Update() {}

	/// <summary>
	/// ストーリーメニューのデータを設定.
	/// </summary>
	public override void SetQuestData(QuestData qData)
	{
		// Visible states use the active background and Hidden uses the passive one; other states
		// leave the sprite unchanged.
		base.SetQuestData(qData);

		//ステート決定.
		switch(qData.State)
		{
			case QuestState.Show:
			case QuestState.NewShow:
			case QuestState.ClearShow:
			{
				MenuBtn.SpriteName = BG_ACTIVE_SPRITE_NAME;
				break;
			}
			case QuestState.Hidden:
			{
				MenuBtn.SpriteName = BG_PASSIVE_SPRITE_NAME;
				break;
			}
		}
	}

	public override void SetBtnActive(bool tf)
	{
		base.SetBtnActive(tf);
		// The base already toggles Title, so this repeats the same change.
		Title.gameObject.SetActive(tf);

		if (tf == true)
		{
			MenuBtn.SpriteName = BG_ACTIVE_SPRITE_NAME;
		}
		else
		{
			MenuBtn.SpriteName = BG_PASSIVE_SPRITE_NAME;
		}
	}

	/// <summary>
	/// ストーリーメニューの生成.
	/// </summary>
	public static StageStoryNormalMenuUI CreateUI(GameObject parentObj, QuestType type, string name = null)
	{
		//生成する.
		StageStoryNormalMenuUI _stageMenuUI = null;
		//渡されてなかったら適当に.
		if(string.IsNullOrEmpty(name))
		{
			// A null or empty name falls back to a fixed name; the prefab path and Type come from
			// the type passed in.
			name = "StoryUI";
		}
		//プレハブを作る.
		GameObject _stageMenuObj = GarbezaUIUtility.CreateGameObject(name, parentObj, GetStageMenuPath(type));
		if(_stageMenuObj == null)
		{
			Console.LogError("Miss StageStoryUI Create", true);
			return null;
		}

		//コンポーネント追加
		_stageMenuUI = Utility.SetComponent<StageStoryNormalMenuUI>(_stageMenuObj);

		//タイプ設定.
		_stageMenuUI.Type = type;

		return _stageMenuUI;
	}
}
