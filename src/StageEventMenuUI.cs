/*
 * Shared base for event quest menu buttons: it keeps the window collider, the easing heights and a
 * pair of flash tweens found under "Root/Flash". PlayFlash chains the two tweens, flashing in and
 * then out, and re-enables the button between them. EventQuestCreateUI picks the concrete panel
 * class from the quest type.
 */
using System;
using UnityEngine;

public class StageEventMenuUI : BaseStageMenuUI
{
	#region Public Property

	/// <summary>
	/// ウィンドウのコリジョンを保持.
	/// </summary>
	public BoxCollider WindowCol { get;  protected set; }

	/// <summary> アニメ用の高さ </summary>
	public int Height { get; protected set; }

	/// <summary> アニメ用の高さ </summary>
	public int OffsetHeight { get; protected set; }
	
	/// <summary>
	/// 左からフラッシュ.
	/// </summary>
	public TweenAlpha TwFlashIn { get; private set; }

	/// <summary>
	/// 右へフラッシュ.
	/// </summary>
	public TweenAlpha TwFlashOut { get; private set; }

	/// <summary>
	/// フラッシュアニメ中かどうか.
	/// </summary>
	public bool IsFlashAnim { get; private set; }

	#endregion

	/// <summary>
	/// The flash tweens are set only when "Root/Flash" exists and holds exactly two TweenAlpha
	/// components; otherwise they stay null.
	/// </summary>
	protected override void Awake()
	{
		TweenAlpha[] _scripts = null;
		GameObject _nextObj = null;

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
		// The tween whose start alpha is 0 is treated as the flash-in. For example, if the first
		// one found fades from 1, the second becomes TwFlashIn.
		if (_scripts [0].from == 0.0f) {
			TwFlashIn = _scripts [0];
			TwFlashOut = _scripts [1];
		} else {
			TwFlashIn = _scripts [1];
			TwFlashOut = _scripts [0];
		}

		IsFlashAnim = false;
	}

	/// <summary>
	/// Overridden with empty bodies, so nothing runs at Start or each frame unless a subclass
	/// overrides them again.
	/// </summary>
	protected override void	Start() {}

	protected override void	Update() {}

	/// <summary> ステージメニュー用 <summary>
	public override void SetQuestData(QuestData qData)
	{
		// The button is re-enabled before the base fills in the quest data.
		SetBtnActive(true);
		base.SetQuestData(qData);
	}

	public virtual void SetEventData(EventBaseData eData) {}

	public override void SetBtnActive(bool tf)
	{
		base.SetBtnActive(tf);
		// Enable state, press animation and sound effect all follow the same flag.
		MenuBtn.SetEnable(tf, false);
		MenuBtn.IsEnableAnimation = tf;
		MenuBtn.IsEnableSE = tf;
	}

	/// <summary>
	/// 左からフラッシュ再生.
	/// </summary>
	/// <param name="FinishCallback"></param>
	public void	PlayFlash(Action FinishCallback = null)
	{
		// A second call while a flash is still playing is ignored, so the tweens are not restarted
		// mid-flash.
		if (IsFlashAnim)
		{
			return;
		}
		// When the flash-in finishes, the button is re-enabled and the flash-out plays. When that
		// finishes, the caller's callback runs, or, if there is none, screen event reception is
		// switched back on; the busy flag is then cleared.
		EventDelegate eventDelegate = new EventDelegate(() =>
		{
			SetBtnActive(true);

			TwFlashOut.SetOnFinished(()=>
			{
				if (FinishCallback != null) {
					FinishCallback ();
				} else {
					Toolbox.Get<GarbezaScreenManager>().SetEventReceiver (true);
				}
				IsFlashAnim = false;
			});
	
			TwFlashOut.PlayForward ();
		});
		// oneShot removes the handler from the flash-in tween after it fires, so repeated flashes
		// do not stack handlers.
		eventDelegate.oneShot = true;
		TwFlashIn.SetOnFinished(eventDelegate);
		TwFlashIn.PlayForward();	
		IsFlashAnim = true;
	}

	/// <summary>
	/// EventBattle maps to the detail panel, both event story types map to the story panel, and
	/// Other returns null without an error; any other type logs an error and returns null.
	/// </summary>
	public static StageEventMenuUI EventQuestCreateUI(GameObject parentObj, QuestType type, string name = null)
	{
		switch (type)
		{
			case QuestType.EventBattle:			return StageBaseDetailEventMenuUI.CreateUI( parentObj, name);

			case QuestType.EventStoryPrologue:
			case QuestType.EventStoryEpilogue:	return StageStoryEventMenuUI.CreateUI(parentObj, type, name);

			case QuestType.Other:				return null;

			default:
				Console.LogError("Not itemType", true);
				return null;
		}
	}
}
