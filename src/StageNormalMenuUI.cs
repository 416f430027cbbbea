/*
 * Base for normal (non-event) quest menu buttons. It finds a title label and a pair of flash
 * tweens under the button, fills the title from quest data unless the quest is hidden, and plays a
 * two-step flash that restarts both tweens from their beginning. NormalQuestCreateUI chooses the
 * concrete class from the quest type.
 */
using System;
using UnityEngine;

public class StageNormalMenuUI : BaseStageMenuUI
{
	#region プロパティー

	/// <summary>
	/// タイトル.
	/// </summary>
	public UILabel Title { get; private set; }
	
	/// <summary>
	/// 左からフラッシュ用.
	/// </summary>
	public TweenAlpha TwFlashIn { get; private set; }

	/// <summary>
	/// 右へフラッシュ用.
	/// </summary>
	public TweenAlpha TwFlashOut { get; private set; }

	/// <summary>
	/// フラッシュアニメ中かどうか.
	/// </summary>
	public bool IsFlashAnim { get; private set; }

	#endregion

	/// <summary>
	/// The tween whose start alpha is 0 becomes the flash-in. If "Root/Flash" is missing or holds
	/// other than two tweens, both the flash tweens and Title stay null.
	/// </summary>
	protected override void Awake()
	{
		GameObject _nextObj = null;
		UILabel _lavel = null;
		TweenAlpha[] _scripts = null;

		base.Awake ();

		if (false == Utility.FindChildNullCheck (MenuBtn.transform, "Root/Flash", out _nextObj)) {
			return;
		}
		//フラッシュの段階で初期化しておく
		_scripts = _nextObj.GetComponentsInChildren<TweenAlpha> ();
		if (_scripts.Length != 2) {
			Console.LogError ("TweenAlpha InOut scriptNum Error", true);
			return;
		}
		if (_scripts [0].from == 0.0f) {
			TwFlashIn = _scripts [0];
			TwFlashOut = _scripts [1];
		} else {
			TwFlashIn = _scripts [1];
			TwFlashOut = _scripts [0];
		}

		IsFlashAnim = false;

		// Title is set only when both the "Root/Title" child and its UILabel are found.
		bool _isFind = Utility.FindChildNullCheck (MenuBtn.transform, "Root/Title", out _nextObj);
		bool _isComponent = Utility.ComponentNullCheck<UILabel> (_nextObj, out _lavel);
		if (false == _isFind || false == _isComponent) {
			return;
		}
		Title = _lavel;
	}

	protected override void	Start() {}


	protected override void	Update() {}

	/// <summary>
	/// A hidden quest gets an empty title, so its name is not shown.
	/// </summary>
	public override void SetQuestData(QuestData qData)
	{
		base.SetQuestData(qData);

		if (Title != null && QuestState.Hidden != qData.State)
		{
			Title.text = qData.Title;
		}
		else
		{
			Title.text = string.Empty;
		}
	}

	public override void SetBtnActive(bool tf)
	{
		base.SetBtnActive(tf);
		MenuBtn.SetEnable(tf, false);
		MenuBtn.IsEnableAnimation = tf;
		MenuBtn.IsEnableSE = tf;
		// Title is hidden or shown along with the button.
		Title.gameObject.SetActive(tf);
	}

	/// <summary>
	/// 左からフラッシュ再生.
	/// </summary>
	/// <param name="FinishCallback"></param>
	public void	PlayFlash(Action FinishCallback = null)
	{
		// Unlike the event version, screen event reception is switched back on after the flash-out
		// even when a callback is given, and the callback runs first. Both tweens are reset before
		// playing, so a second flash starts from the beginning instead of from the finished state.
		if (IsFlashAnim)
		{
			return;
		}
		EventDelegate eventDelegate = new EventDelegate(() =>
			{
				SetBtnActive(true);
				TwFlashOut.SetOnFinished(()=>{
					if(FinishCallback != null) { FinishCallback(); }
					Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
					IsFlashAnim = false;
				});
				TwFlashOut.ResetToBeginning();
				TwFlashOut.PlayForward();
			});
		eventDelegate.oneShot = true;

		TwFlashIn.SetOnFinished(eventDelegate);
		TwFlashIn.ResetToBeginning();
		TwFlashIn.PlayForward();
		IsFlashAnim = true;
	}

	//メニュー型、カテゴリ名を渡すと判定して返します.
	public static StageNormalMenuUI NormalQuestCreateUI(GameObject parentObj, QuestType type, string name = null)
	{
		// Battle maps to the quest panel, both story types map to the story panel, and Other
		// returns null without logging; anything else logs an error.
		switch (type)
		{
			case QuestType.Battle:				return StageQuestNormalMenuUI.CreateUI(parentObj, name);
			case QuestType.StoryEpilogue:		return StageStoryNormalMenuUI.CreateUI(parentObj, type, name);
			case QuestType.StoryPrologue:		return StageStoryNormalMenuUI.CreateUI(parentObj, type, name);
			case QuestType.Other:				return null;

			default:
				Console.LogError("Not itemType", true);
				return null;
		}
	}
}
