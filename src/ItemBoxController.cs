/*
 * Animates a dropped item box through a chain of steps held in the DropState delegate: a
 * pop-and-grow on spawn, a short random shake, a curved flight into its UI slot on the battle
 * screen, a brief pause, then a count-up of the shared item total. Each DoUpdate runs the current
 * step, and each step swaps DropState to the next one when its timer runs out. The pop and shake
 * timers are scaled by the manager's AnimSpeed, while the flight uses TimeManager's Dt. When the
 * counter reaches TargetTotalNum, the box removes itself from ItemBoxManager and DropState becomes
 * null.
 */
using UnityEngine;

/// <summary>
/// ドロップアイテムボックスのコントローラークラス。
/// </summary>
public class ItemBoxController : BaseController {
	private const float MOVE_TIME = 0.1f;	//アイテムボックスに取得アイテムを入れる時間
	private const float END_TIME = 1.0f;	//アイテムボックスへのアイテムが入った後
											//カウント表示を始めるまでの間
	private ItemBoxManager boxManager;

	#region 初期化開始変数
	private float popTime;		//ボックスが跳ねて着地するまでの基本カウント
	private float popTime2;		//着地した後震える時間のカウント
	private float scaleTime;	//大きさを元に戻すまでのカウント
	private float landTime;		//着地した後、元に戻されるまでのカウント
	private float cntUpTime;	//アイテムボックス入りカウントが始まるまでのカウント
	private float scaleCnt;		//大きさの変化値
	private float popPosY;		//Yポジション
	private Vector3	 defPosition;	//基準となる位置
	private float lowRangeX;	//横移動最小変化値
	private float highRangeX;	//横移動最大変化値
	private float lowRangeY;	//縦移動最小変化値
	private float highRangeY;	//縦移動最大変化値
	private float x_val;		//X表示変化値
	private float y_val;		//Y表示変化値
	private bool m_isInit;
	#endregion

	#region ドロップアイテムアニメーション関係
	/// <summary>
	/// Current animation step, called once per DoUpdate; each step assigns the next one, and null
	/// stops all further work.
	/// </summary>
	private System.Action DropState;		//Update用アラートデリゲート
	private CameraManager m_cameraManager;	//カメラマネージャークラス
	#endregion

	#region 移動関係
	/// <summary>
	/// Flight data for MoveAnime, built on its first call: screen-space start and end points, the
	/// UI slot index and a curve parameter time that runs from 0 to 1.
	/// </summary>
	public class MovePrm
	{
		public GameObject m_obj;
		public Vector3 m_startPos;
		public Vector3 m_endPos;
		public int Id;
		public float time;
	}
	MovePrm m_MovePrm = null;
	Vector3[] m_p = new Vector3[3];
	/// <summary>
	/// Animation speed multiplier; it starts at 1 and is overwritten each DoUpdate with
	/// boxManager.AnimSpeed, so the pop, land and shake timers speed up or slow down with it.
	/// </summary>
	float MOVE_DEF = 1.0f;
	#endregion

	private float deltaTime;

	private bool playSpawnSe = true;

	public bool PlaySpawnSe {
		get { return playSpawnSe; }
		set { playSpawnSe = value; }
	}

	public int ItemBoxId { get; set; }
	public int GetsNum { get; set; }
	public int TargetTotalNum { get; set; }

	/// <summary>
	/// The box never attacks or shows combat effects, so these base overrides are empty.
	/// </summary>
	protected override void Attack() {}

	protected override void StartAttackProc() {}

	protected override void ShowDamageEffect(int current, int total) {}

	protected override void ShowAttackEffect(string e) {}

	/// <summary>
	/// 初期化するやで。
	/// </summary>
	private void Start() {
		this.boxManager = Toolbox.Get< SceneManager >().CurrentScene.Get< ItemBoxManager >();
		this.m_cameraManager = Toolbox.Get< SceneManager >().CurrentScene.Get< CameraManager >();
		this.popTime = 0.3f;
		this.popTime2 = 0.0f;
		this.scaleTime = 0.0f;
		this.landTime = 0.0f;
		this.cntUpTime = 0.0f;
		this.scaleCnt = 0.0f;
		this.popPosY = 0.0f;

		// The shake step takes its random offsets around this spawn position.
		this.defPosition = base.transform.position;

		this.m_p[1] = new Vector3( Screen.width / 2.0f, Screen.height / 2.0f, 50.0f);
		this.m_p[2] = new Vector3( Screen.width / 1.0f, Screen.height / 3.3f, 50.0f );
		this.DropState = PopAnime;

		if (PlaySpawnSe)
		{
			PlaySe("Play_se_0724");
		}
		m_isInit = true;
	}

	/// <summary>
	/// 任意Updateメソッド。
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	protected override void DoUpdate(float deltaTime) {
		// Nothing runs until Start has found the ItemBoxManager and finished setting up.
		if(this.boxManager == null || !m_isInit) {
			return;
		}
		this.deltaTime = deltaTime;

		MOVE_DEF = boxManager.AnimSpeed;

		if(this.DropState != null) {
			this.DropState();
		}
	}

	/// <summary>
	/// ボックスがスポーンして上に跳ねる。
	/// </summary>
	private void PopAnime() {
		// popTime starts at 0.3 and falls at 2 per second at speed 1, so the rise lasts 0.15 s; it
		// keeps falling after landing and is what ends this step.
		this.popTime -= this.deltaTime * 2 * MOVE_DEF;
		this.scaleCnt += this.deltaTime * 5.0f;

		// Growth at 5 per second would overshoot, so once past 1.1 the scale snaps back to 1.
		if(this.scaleCnt > 1.1f) {
			this.scaleCnt = 1.0f;
		}

		this.transform.localScale = new Vector3(this.scaleCnt, this.scaleCnt, this.scaleCnt);

		this.popPosY += this.deltaTime * 4 * MOVE_DEF;
		if(this.popTime <= 0.0f) {
			this.popPosY = 0.0f;
			this.scaleCnt = 1.0f;

			this.transform.localScale = new Vector3(scaleCnt, scaleCnt, scaleCnt);

			// After landing, landTime must reach 1 (0.25 s at speed 1) before the end check below
			// runs.
			this.landTime += this.deltaTime * 4 * MOVE_DEF;
			if(this.landTime < 1.0f) {
				return;
			}

			// popTime reaches -1 after 0.65 s at speed 1 (0.3 down to -1 at 2 per second);
			// scaleTime then becomes positive and the check below hands over to ShakeAnime.
			if(this.popTime < -1.0f) {
				this.popTime = -1.0f;

				this.scaleTime = 0.5f;
			}
		}else {
			this.x_val = transform.localPosition.x;
			this.y_val = transform.localPosition.y + this.popPosY;
		}
		
		if(this.scaleTime > 0.0f) {
			this.DropState = ShakeAnime;
		}
	}

	/// <summary>
	/// ボックスが着地して震える。
	/// </summary>
	private void ShakeAnime() {
		// The shake lasts until popTime2 reaches 1, which is 0.5 s at speed 1.
		this.popTime2 += this.deltaTime * 2 * MOVE_DEF;

		if(this.popTime2 < 1.0f) {
			this.lowRangeY = this.defPosition.y - 0.05f;
			this.highRangeY = this.defPosition.y + 0.05f;
			this.lowRangeX = this.defPosition.x - 0.05f;
			this.highRangeX = this.defPosition.x + 0.05f;

			// Each frame picks a fresh random offset within 0.05 of defPosition in x and y,
			// keeping z.
			this.x_val = Random.Range(this.lowRangeX, this.highRangeX);
			this.y_val = Random.Range (this.lowRangeY, this.highRangeY);

			base.transform.localPosition = new Vector3(this.x_val, this.y_val,
				this.transform.localPosition.z);
		}else {
			this.DropState = MoveAnime;
			this.popTime2 = 0.0f;
		}
	}

	private void MoveAnime() {
		ScreenBattle scr = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;

		// Start and end points are fixed once, on the first frame of the flight, and the item
		// effect plays only then.
		if (m_MovePrm == null)
		{
			m_MovePrm = new MovePrm();
			Vector3 ppos = m_cameraManager.WorldToScreenPoint(transform.position);

			// The slot index is TargetTotalNum minus one, so TargetTotalNum must be at least 1 for
			// GetItemBoxPos and DropPickupIds.
			int id = TargetTotalNum -1;
			m_MovePrm.Id = id;
			Vector3 imgpos = scr.GetItemBoxPos(m_MovePrm.Id);

			// The slot position is shifted by half the UI base size and then multiplied by the
			// resolution rates, turning it into screen pixels comparable to ppos.
			imgpos.x += GarbezaUIResolution.BaseSize.x / 2.0f;
			imgpos.y += GarbezaUIResolution.BaseSize.y / 2.0f;
			imgpos.x *= GarbezaUIResolution.ResolutionRateX;
			imgpos.y *= GarbezaUIResolution.ResolutionRateY;

			m_MovePrm.m_endPos = imgpos;
			m_MovePrm.m_startPos = ppos;
			m_MovePrm.time = 0.0f;
			scr.ItemEffectPlay(transform.position);
		}

		Vector3 sp = m_MovePrm.m_startPos;
		Vector3 ep = m_MovePrm.m_endPos;

		Vector3 pv1 = new Vector3(0, 0, 0);
		Vector3 pv2 = new Vector3(0, 0, 0);

		// Tangents of +10 and -10 in y shape the Hermite path between the box's screen point and
		// the slot.
		pv1.y += 10;
		pv2.y -= 10;

		Vector3 wp = Utility.Hermite(sp, pv1, pv2, ep, m_MovePrm.time);
		transform.position = m_cameraManager.ScreenToWorldPoint(wp);
		// time advances by TimeManager's Dt rather than the scaled deltaTime, so the flight takes
		// about one second regardless of AnimSpeed.
		m_MovePrm.time += Toolbox.Get<TimeManager>().Dt() * 1.0f;

		Vector3 s = transform.localScale;
		// The box shrinks as the flight goes on: at time 0.5 it is half size.
		s.x = 1.0f - m_MovePrm.time;
		s.y = 1.0f - m_MovePrm.time;
		s.z = 1.0f - m_MovePrm.time;
		transform.localScale = s;
		if (m_MovePrm.time >= 1.0f )
		{
			// On arrival the slot sprite name is built from the drop type of that pickup id added
			// to a fixed prefix, and the slot is shown.
			int n = ItemBoxManager.IsDropType( StaticGameVarbs.BattleScore.DropPickupIds[m_MovePrm.Id] );
			string str = "re_006_0" + n;
			scr.SetItemBoxSpriteName(m_MovePrm.Id, str);
			scr.SetItemBoxActive(m_MovePrm.Id, true);
			this.cntUpTime = MOVE_TIME;
			DropState = CountUpTime;
		}
	}

	private void CountUpTime () {
		// Waits MOVE_TIME (0.1 s) of deltaTime, not scaled by AnimSpeed, before counting starts.
		this.cntUpTime -= deltaTime;

		if(this.cntUpTime <= 0.0f) {
			this.cntUpTime = -1.0f;

			this.DropState = UpdateUiStatus;
		}
	}

	private void UpdateUiStatus () {
		// DiffItemTotalNum lives on the manager and is shared by all boxes; it rises by (int)(100
		// * deltaTime) per frame, clamped at the target. With deltaTime 0.02, a counter at 3 and a
		// target of 5, it becomes 5 and the box finishes in the same call.
		if(this.boxManager.DiffItemTotalNum < this.TargetTotalNum) {
			this.boxManager.DiffItemTotalNum += (int)(100 * deltaTime);
			if(this.boxManager.DiffItemTotalNum > this.TargetTotalNum) {
				this.boxManager.DiffItemTotalNum = this.TargetTotalNum;
			}
		}

		// A counter already at or past the target also ends here: it is set to exactly
		// TargetTotalNum, the box is removed by ItemBoxId and DropState stops.
		if(this.boxManager.DiffItemTotalNum >= this.TargetTotalNum) {
			this.boxManager.DiffItemTotalNum = this.TargetTotalNum;

			this.boxManager.RemoveItemBox(this.ItemBoxId);
			this.DropState = null;
		}
	}
}
