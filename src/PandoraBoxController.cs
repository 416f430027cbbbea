/*
 * Drives one pandora box in battle: its animation, visual effects, shadow and visibility under
 * sight rules, and its destruction at the end. All gameplay state (index, opener, state, timers,
 * grade, effect list, callbacks) is stored on MultiBattlePandoraBoxController through forwarding
 * properties. This class keeps only the Animation, the shadow flag and the visibility flag.
 * RunOpen or RunFakeOpen moves the box out of Idle, and DoUpdate then steps it through opening,
 * opened, effect wait and Finish. At Finish the destroy callback fires and the GameObject is
 * destroyed. CancelOpen returns the box to Idle, and the grade timer runs in every state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PandoraBoxController : BaseController
{
	public MultiBattlePandoraBoxController multiBattlePandoraBoxController {
		// The cast requires multiBattleBaseController to be a MultiBattlePandoraBoxController; any
		// other type throws on every property below, since they all go through this getter.
		get { return (MultiBattlePandoraBoxController) multiBattleBaseController; }
		set { multiBattleBaseController = value; }
	}
	/// <summary>
	/// Reads and writes go straight to the shared controller, so no local copy can drift out of
	/// step with it.
	/// </summary>
	private int myIndex {
		get { return multiBattlePandoraBoxController.myIndex; }
		set { multiBattlePandoraBoxController.myIndex = value; }
	}
	private int openerNo {
		get { return multiBattlePandoraBoxController.openerNo; }
		set { multiBattlePandoraBoxController.openerNo = value; }
	}
	private PandoraBoxState currentState {
		get { return multiBattlePandoraBoxController.currentState; }
		set { multiBattlePandoraBoxController.currentState = value; }
	}

	private float openTimer {
		get { return multiBattlePandoraBoxController.openTimer; }
		set { multiBattlePandoraBoxController.openTimer = value; }
	}
	private float openedEffectWaitTime {
		get { return multiBattlePandoraBoxController.openedEffectWaitTime; }
		set { multiBattlePandoraBoxController.openedEffectWaitTime = value; }
	}
	private float openedEffectTimer {
		get { return multiBattlePandoraBoxController.openedEffectTimer; }
		set { multiBattlePandoraBoxController.openedEffectTimer = value; }
	}
	private float gradeUpTimer {
		get { return multiBattlePandoraBoxController.gradeUpTimer; }
		set { multiBattlePandoraBoxController.gradeUpTimer = value; }
	}

	private int grade {
		set { multiBattlePandoraBoxController.grade = value; }
		get { return multiBattlePandoraBoxController.grade; }
	}

	private int assignedGrade {
		set { multiBattlePandoraBoxController.assignedGrade = value; }
		get { return multiBattlePandoraBoxController.assignedGrade; }
	}

	private List<PandoraBoxManager.PandoraBoxEffect> effectList {
		get { return multiBattlePandoraBoxController.effectList; }
		set { multiBattlePandoraBoxController.effectList = value; }
	}
	public Action<BattleSide, int, PandoraBoxManager.PandoraBoxEffect> PandoraEffectCallback {
		get { return multiBattlePandoraBoxController.PandoraEffectCallback; }
		set { multiBattlePandoraBoxController.PandoraEffectCallback = value; }
	}
	public Action<BattleSide, int, PandoraBoxManager.PandoraBoxEffect> FakePandoraEffectCallback {
		get { return multiBattlePandoraBoxController.FakePandoraEffectCallback; }
		set { multiBattlePandoraBoxController.FakePandoraEffectCallback = value; }
	}
	public Action<int> PandoraDestroyCallback {
		get { return multiBattlePandoraBoxController.PandoraDestroyCallback; }
		set { multiBattlePandoraBoxController.PandoraDestroyCallback = value; }
	}

	/// <summary>
	/// The Fake states follow the same timing as the real ones but finish through
	/// FakePandoraEffectCallback instead of PandoraEffectCallback.
	/// </summary>
	public enum PandoraBoxState {
		Idle,//待機
		Opening,//開け中
		Opened,//開けた
		EffectWait,//演出待ち
		Finish,//終わり  
		FakeOpening,//開け中
		FakeOpened, //開けた
		FakeEffectWait,//演出待ち
	}

	// 開けるまでにかかる時間
	private const float openWaitTime = 5.0f;
	// ランクが上がる時間、間隔
	private const float gradeUpSpanTime = 60.0f;
	// 最大ランク
	private const int maxGrade = 3;

	private Animation boxAnimation;

	/// <summary>
	/// Set once HideShadow has run, so the shadow is removed only once per box.
	/// </summary>
	private bool isShadowRemoved;

	private const string animNameOpen = "gatagata_loop";
	private const string animNameOpenGood = "open_good";
	private const string animNameOpenBad = "open_bad";
	private const string animNameTap = "tap_reaction";
	private const string animNameIdle = "box_idle";

	/// <summary>
	/// Seconds, measured against openedEffectTimer, after which the shadow is hidden during effect
	/// wait.
	/// </summary>
	private float hideShadowTime = 1.85f;

	/// <summary>
	/// True only while the box started hidden under sight rules, so the idle effect is started once
	/// when the box comes into view.
	/// </summary>
	bool isInvisible = false;

	void Start()
	{
		// Start needs an Animation component on the same GameObject, because every animation call
		// in this class uses it.
		boxAnimation = gameObject.GetComponent<Animation>();
		boxAnimation.Play(animNameIdle);
		// Under sight rules the box starts hidden and its idle effect waits until DoUpdate finds
		// it in sight; otherwise the effect starts at once.
		if (sceneBattle != null && sceneBattle.isSight) {
			isInvisible = true;
			SetVisible(false);
		} else {
			effectManager.StartEffect("eff_1206_0_l", gameObject.transform, false);
		}
	}

	PandoraBoxManager.PandoraBoxEffect GetCurrentPandoraEffect()
	{
		return multiBattlePandoraBoxController.GetCurrentPandoraEffect();
	}

	void PlayOpenAnim()
	{
		// Only Good and Bad types play a clip; any other type plays nothing, so IsPlayingOpenAnim
		// stays false and the Opened state never advances.
		PandoraBoxManager.PandoraBoxEffect pandora = GetCurrentPandoraEffect();
		switch (pandora.PandoraBoxType) {
			case PandoraBoxManager.PandoraBoxType.Good:
				boxAnimation.Play(animNameOpenGood);
				break;
			case PandoraBoxManager.PandoraBoxType.Bad:
				boxAnimation.Play(animNameOpenBad);
				break;
		}
	}

	bool IsPlayingOpenAnim()
	{
		PandoraBoxManager.PandoraBoxEffect pandora = GetCurrentPandoraEffect();
		switch (pandora.PandoraBoxType) {
			case PandoraBoxManager.PandoraBoxType.Good:
				return boxAnimation.IsPlaying(animNameOpenGood);
			case PandoraBoxManager.PandoraBoxType.Bad:
				return boxAnimation.IsPlaying(animNameOpenBad);
		}
		return false;
	}

	string GetOpenedEffect()
	{
		PandoraBoxManager.PandoraBoxEffect pandora = GetCurrentPandoraEffect();
		switch (pandora.PandoraBoxType) {
			case PandoraBoxManager.PandoraBoxType.Good:
				return "eff_1204_0";
			case PandoraBoxManager.PandoraBoxType.Bad:
				return "eff_1205_0";
		}
		// Any type other than Bad falls back to the Good effect.
		return "eff_1204_0";
	}

	void PlayOpenSE()
	{
		PandoraBoxManager.PandoraBoxEffect pandora = GetCurrentPandoraEffect();
		switch (pandora.PandoraBoxType) {
			case PandoraBoxManager.PandoraBoxType.Good:
				PlaySe("Play_se_0727");
				break;
			case PandoraBoxManager.PandoraBoxType.Bad:
				PlaySe("Play_se_0728");
				break;
		}
	}

	/// <summary>
	/// The sight check runs first, then the state switch, then the grade timer, which counts in
	/// every state.
	/// </summary>
	protected override void DoUpdate(float deltaTime)
	{
		if (sceneBattle != null && sceneBattle.isSight) {
			// stageManager and gridConverter are fetched lazily the first time they are needed and
			// reused after that.
			if (stageManager == null) {
				stageManager = sceneBattle.Get<StageManager>();
			}
			if (gridConverter == null) {
				gridConverter = stageManager.GetGridConverter();
			}
			// Recomputed every frame from the box's grid position.
			isHidden = !sceneBattle.IsInSight(gridConverter.GetGridPosition(transform.position));
			if (!isHidden && isInvisible) {
				SetVisible(true);
				isInvisible = false;
				effectManager.StartEffect("eff_1206_0_l", gameObject.transform, false);
			}
		}
		
		switch (currentState) {
			case PandoraBoxState.Idle:
				// Returns to the idle loop only after the tap reaction has finished, fading over
				// 0.3 seconds.
				if (!boxAnimation.IsPlaying(animNameTap) && !boxAnimation.IsPlaying(animNameIdle)) {
					boxAnimation.CrossFade(animNameIdle, 0.3f);
				}
				break;
			case PandoraBoxState.Opening:
				if (!boxAnimation.IsPlaying(animNameTap) && !boxAnimation.IsPlaying(animNameOpen)) {
					boxAnimation.CrossFade(animNameOpen,1.0f);
				}
				// The timer counts up to openWaitTime; at 60 frames per second this takes about
				// 300 frames before the state moves to Opened.
				openTimer += deltaTime;
				if (openTimer >= openWaitTime) {
					currentState = PandoraBoxState.Opened;
					PlayOpenAnim();
					// The opener's controller must exist, because the call below dereferences it
					// without a check.
					PlayerController controller = sceneBattle.Get<PlayerManager>().GetPlayerController(openerNo);
					// 奇妙な箱が開いた時に全ユニット停止しているのを解除する。
					controller.ProcStopOpenPandora();
				}
				break;
			case PandoraBoxState.FakeOpening:
				if (!boxAnimation.IsPlaying(animNameTap) && !boxAnimation.IsPlaying(animNameOpen)) {
					boxAnimation.CrossFade(animNameOpen,1.0f);
				}
				openTimer += deltaTime;
				if (openTimer >= openWaitTime) {
					currentState = PandoraBoxState.FakeOpened;
					PlayOpenAnim();
					PlayerController controller = sceneBattle.Get<PlayerManager>().GetPlayerController(openerNo);
					// 奇妙な箱が開いた時に全ユニット停止しているのを解除する。
					controller.ProcStopOpenPandora();
				}
				break;
			case PandoraBoxState.Opened:
				// Waits until the open clip started by PlayOpenAnim is actually playing before the
				// switch to effect wait and the change of effects.
				if (IsPlayingOpenAnim()) {
					currentState = PandoraBoxState.EffectWait;
					// This looks up the bone under this box, so each box uses its own bone.
					GameObject bone = gameObject.transform.Find("reference/root/open").gameObject;
					effectManager.StopEffect("eff_1206_0_l");
					effectManager.StartEffect(GetOpenedEffect(),
											  bone.transform,
											  true);
					PlayOpenSE();
				}
				break;
			case PandoraBoxState.FakeOpened:
				if (IsPlayingOpenAnim()) {
					currentState = PandoraBoxState.FakeEffectWait;
					GameObject bone = gameObject.transform.Find("reference/root/open").gameObject;
					effectManager.StopEffect("eff_1206_0_l");
					effectManager.StartEffect(GetOpenedEffect(),
						bone.transform,
						true);
					PlayOpenSE();
				}
				break;
			case PandoraBoxState.EffectWait:
				// 箱が開いて、エフェクトが表示されてから、有効・無効のエフェクトや、コールバックなどの時間調整。
				
				openedEffectTimer += deltaTime;

				if (!isShadowRemoved && openedEffectTimer > hideShadowTime) {
					isShadowRemoved = true;
					// 陰を消す
					HideShadow();
				}

				// openedEffectWaitTime is not set in this class; it comes from the shared
				// controller.
				if (openedEffectTimer > openedEffectWaitTime) {
					if (PandoraEffectCallback != null) {
						// The side, the opener and the current effect are passed to the listener,
						// and the state then moves to Finish even when no callback is set.
						PandoraEffectCallback(multiBattlePandoraBoxController.openerBattleSide, openerNo, GetCurrentPandoraEffect());
					}
					currentState = PandoraBoxState.Finish;
				}
				break;
			case PandoraBoxState.FakeEffectWait:
				if (!isShadowRemoved && openedEffectTimer > hideShadowTime) {
					isShadowRemoved = true;
					// 陰を消す
					HideShadow();
				}

				openedEffectTimer += deltaTime;
				if (openedEffectTimer > openedEffectWaitTime) {
					if (FakePandoraEffectCallback != null) {
						FakePandoraEffectCallback(multiBattlePandoraBoxController.openerBattleSide, openerNo, GetCurrentPandoraEffect());
					}
					currentState = PandoraBoxState.Finish;
				}
				break;
			case PandoraBoxState.Finish:
				// 破棄をマネージャに通知
				if (PandoraDestroyCallback != null) {
					// The manager is told this box's index before the object is destroyed; Unity's
					// Destroy takes effect at the end of the frame, so the grade timer below still
					// runs this frame.
					PandoraDestroyCallback(myIndex);
				}
				GameObject.Destroy(gameObject);
				break;
		}

		gradeUpTimer += deltaTime;
		// The timer is reset to zero rather than reduced by 60, so any overshoot is dropped; for
		// example 60.02 seconds becomes 0, not 0.02.
		if (gradeUpTimer >= gradeUpSpanTime) {
			UpGrade();
			gradeUpTimer = 0.0f;
		}
	}

	void HideShadow()
	{
		// shadowのコンポーネント（スクリプト）削除
		Transform tm = gameObject.transform.FindChild("shadow");

		if (tm != null) {
			// The shadow's controller script is removed and its scale shrunk to 0.01, so the child
			// object itself stays in the scene.
			GameObject.Destroy(tm.gameObject.GetComponent<ShadowController>());
			tm.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		}
	}

	public void SetPandoraEffectList(List<PandoraBoxManager.PandoraBoxEffect> list)
	{
		// Stored on the shared controller, which GetCurrentPandoraEffect reads from later.
		effectList = list;
	}

	void UpGrade()
	{
		multiBattlePandoraBoxController.UpGrade();
	}

	void ResetRootRotation()
	{
		Transform Root = gameObject.transform.Find("reference/root");
		// Resets the world rotation of the reference/root child, not its local rotation.
		Root.rotation = Quaternion.identity;
	}

	/// <summary>
	/// キャンセル時処理
	/// </summary>
	public void CancelOpen()
	{
		// The state is reset without checking the current state; openerNo and assignedGrade keep
		// their values until the next open.
		currentState = PandoraBoxState.Idle;
		openTimer = 0;
		if (boxAnimation.IsPlaying(animNameTap)) {
			boxAnimation.Stop(animNameTap);
			// Stopping and then playing again restarts the tap reaction from its first frame.
			boxAnimation.Play(animNameTap);
		} else if(boxAnimation.IsPlaying(animNameOpen)) {
			boxAnimation.Stop(animNameOpen);
			boxAnimation.Play(animNameTap);
		}
	}

	/// <summary>
	/// 開け開始
	/// </summary>
	/// <param name="opener"></param>
	/// <param name="grade"></param>
	public void RunOpen(int opener, int grade)
	{
		// Calls in any state other than Idle are ignored, so a second opener cannot take over a
		// box that is already opening.
		if (currentState == PandoraBoxState.Idle) {
			currentState = PandoraBoxState.Opening;
			openerNo = opener;
			assignedGrade = grade;
			boxAnimation.Play(animNameTap);
		}
	}

	/// <summary>
	/// ニセ開け開始
	/// </summary>
	/// <param name="opener"></param>
	/// <param name="grade"></param>
	public void RunFakeOpen(int opener, int grade)
	{
		if (currentState == PandoraBoxState.Idle) {
			currentState = PandoraBoxState.FakeOpening;
			openerNo = opener;
			assignedGrade = grade;
			// Unlike RunOpen, the tap reaction is cross-faded in rather than started at once.
			boxAnimation.CrossFade(animNameTap);
		}
	}

	/// <summary>
	/// 現在の状態を返す
	/// </summary>
	/// <returns></returns>
	public PandoraBoxState GetCurrentState()
	{
		// Read through the shared controller's method rather than through the currentState
		// property.
		return multiBattlePandoraBoxController.GetCurrentState();
	}

	/// <summary>
	/// 自分の番号を返す
	/// </summary>
	/// <returns></returns>
	public int GetMyIndex()
	{
		return myIndex;
	}

	public void SetMyIndex(int index)
	{
		myIndex = index;
	}

	/// <summary>
	/// グレードを返す
	/// </summary>
	/// <returns></returns>
	public int GetGrade()
	{
		return multiBattlePandoraBoxController.GetGrade();
	}
	
	/// <summary>
	/// 予想されるグレードを返す
	/// </summary>
	/// <returns></returns>
	public int GetExpectedGrade()
	{
		return multiBattlePandoraBoxController.GetExpectedGrade();
	}

	/// <summary>
	/// Animationを返す
	/// </summary>
	/// <returns></returns>
	public Animation GetAnimation()
	{
		return boxAnimation;
	}

	//****************************************************************
	// abstract関数
	//****************************************************************
	protected override void Attack()
	{}

	/// <summary>
	/// A box never attacks or shows damage, so these required overrides stay empty.
	/// </summary>
	protected override void ShowDamageEffect(int current, int total)
	{}

	protected override void ShowAttackEffect(string e)
	{}

	protected override void StartAttackProc()
	{}
}
