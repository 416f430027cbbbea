/*
 * Animates the floating heart model on a heart machine's grid cell, choosing its height, spin
 * speed and jitter from the machine's build state. In sight mode each frame recomputes isHidden
 * from the grid position, which HeartMachineController copies, and toggles the under-construction
 * effect when visibility changes during Building. Position and rotation are smoothed every frame
 * toward targets set by the state. SetInitialPlacement must be called before Start to keep a
 * pre-built look, since Start otherwise resets to the grounded state.
 */
using UnityEngine;

public class HeartObjController : BaseController
{
	/// <summary>
	/// Height offset of the grounded heart, also used as the shadow's base height so only the
	/// ground shadow shows.
	/// </summary>
	private const float HeartOnlyPosY = -0.3f;
	private const string UnderConstructionFacility = "eff_1001_0_l";	// ハートを供給してない時の浮遊パーティクル

	GameObject m_heartModel;

	Vector3 	defPosition;
	//揺れのランダムの幅
	float lowRangeX;
	float highRangeX;
	float lowRangeY;
	float highRangeY;
	//浮遊
	float PosY;
	//回転
	float x_val;
	float y_val;
	float z_val;
	Quaternion	defAngle;
	Quaternion 	newAngle;
	/// <summary>
	/// Yaw in degrees added to the target rotation each frame: 0 grounded or paused, 1 while
	/// building, 5 when completed.
	/// </summary>
	float 	degree;

	/// <summary>
	/// -1 means no under-construction effect is running.
	/// </summary>
	int effectConstructionIndex = -1;

	//=======================================================================
	//＊(Wx2)モニュメント(Inspector)で変更されたら、ここの変数も変更します。
	//=======================================================================
	SightController m_sight;
	bool m_isApparentlyConstructionAlready;		// 建設処理を既に行われたと見た目は判断しても良いかどうか(HintObjReplacementManager参考)

	//=========================================================================
	// ＊つけたした(3/4)
	// ・Heartオブジェクトの影が建設中 or 浮いてる時は見えてしまう問題対策用
	// ・そのまま浮いた状態(影含む)でも影部分が変わらないように(scaleMaxY=0)に変更
	// ・地上に設置された後は再度影アニメーションを発動して行く
	//=========================================================================
	ShadowController m_childShadow;

	public MultiBattleHeartObjController multiBattleHeartObjController
	{
		get
		{
			return (MultiBattleHeartObjController)multiBattleBaseController;
		}
		set
		{
			multiBattleBaseController = value;
		}
	}
	HeartObjParameter myParameter
	{
		get { return multiBattleHeartObjController.myParameter; }
		set { multiBattleHeartObjController.myParameter = value; }
	}

	public bool isApparentlyConstructionAlready
	{
		get
		{
			return m_isApparentlyConstructionAlready;
		}
	}

	void Start()
	{
		//＊初期設定
		//・HitObjReplacement保有(m_mdl非表示⇔表示)
		//・m_mdlをChildである child_mdl(Wx2×19のみ)へ変更
		string mdlPath = string.Format("{0}_mdl/{0}_mdl1", GameConst.HEART_MODEL);
		bool result = Utility.FindChildNullCheck(transform, mdlPath, out m_heartModel);
		if (!result) { Console.LogWarning("HeartObj Model Null.", true); }

		//m_heart初期設定
		defPosition = m_heartModel.transform.localPosition;
		defAngle = m_heartModel.transform.rotation;
		newAngle = m_heartModel.transform.rotation;
		//img
		{
			GameObject imgObj = transform.FindChild("shadow").gameObject;
			imgObj.transform.localRotation = Quaternion.identity;
			// The shadow follows the heart model, but with scaleMaxY 0 its size stays fixed while
			// the heart floats.
			if (Utility.ComponentNullCheck<ShadowController>(imgObj, out m_childShadow))
			{
				m_childShadow.target = m_heartModel.transform;	//対象を変更
				m_childShadow.offsetY = 0.125f;					//下に少し加算移動
				m_childShadow.scaleMaxY = 0.0f;					//scale無変更
				m_childShadow.scaleBaseY = HeartOnlyPosY;		//【重要】地上の影のみに変更
				m_childShadow.originScale = 1.0f;
			}
		}
		
		//建設済の場合は下記処理を行なわない
		if (!m_isApparentlyConstructionAlready)
		{
			// Grounded defaults: no spin, PosY at the ground offset.
			SetInitialOther();
		}

		InitManager();
	}

	protected override void DoUpdate(float deltaTime)
	{
		if(myParameter == null)
			return;

		//回転を初期角度に戻すかどうか
		bool resetRotation = false;
		//左右に震えるかどうか
		bool shake = false;

		// 視野外の場合は一切処理行わないようにします。
		//-----------------------------------------------
		if(sceneBattle != null && sceneBattle.isSight)
		{
			bool before = isHidden;
			if(gridConverter == null)
				gridConverter = stageManager.GetGridConverter();

			// isHidden is true when this object's grid cell is outside the player's sight.
			isHidden = !sceneBattle.IsInSight(gridConverter.GetGridPosition(transform.position));

			// エフェクトだけ壊れるために処理
			if(isHidden!=before) {
				// The construction effect is toggled only in Building, the one state in which it
				// plays.
				if(myParameter.MachineBuildState == HeartMachineController.State.Building) {
					if(isHidden) {	StopEffectConstruction(); }
						else { StartEffectConstruction(); }
				}
			}
		}

		if(!isHidden){
			switch(myParameter.MachineBuildState){
				case HeartMachineController.State.None:
					degree = 0.0f;
					resetRotation = true;

					// Grounded: PosY eases back to the ground offset and rotation returns to the
					// initial angle.
					PosY = Utility.Lerp(PosY, HeartOnlyPosY, 2.0f * deltaTime);
					m_isApparentlyConstructionAlready = false;
					break;

				case HeartMachineController.State.Building:
					degree = 1.0f;
					//左右移動
					shake = true;
					m_isApparentlyConstructionAlready = true;
					break;

				case HeartMachineController.State.BuildPause:
					// Rotation stops, but PosY keeps its last value.
					degree=0;
					m_isApparentlyConstructionAlready = true;
					break;

				case HeartMachineController.State.Completed:
					degree = 5.0f;

					// A completed heart eases up to 0.15 while spinning 5 degrees per frame.
					PosY = Utility.Lerp(PosY, 0.15f, 2.0f * deltaTime);

					m_isApparentlyConstructionAlready = true;
					break;
			}
		}

		// With zero deltaTime the model is neither moved nor rotated.
		if(deltaTime > 0){
			HeartMovingAction(shake);
			HeartRotateAction(resetRotation, deltaTime);
		}
	}

	// ハートの移動（揺れ）
	void HeartMovingAction(bool Shake)
	{

		//図案動作
		if(Shake){
			// 震え
			lowRangeX = defPosition.x - 0.02f;
			highRangeX = defPosition.x + 0.02f;
			x_val=UnityEngine.Random.Range(lowRangeX, highRangeX);
		}
		else
			x_val=defPosition.x;

		//浮遊
		//ハートの動き（sin波）PosYが最大でそこからsin波
		y_val = defPosition.y + PosY + Mathf.Sin(Time.frameCount*0.06f)/10;
		// The bob above has amplitude 0.1 and, at 0.06 radians per frame, repeats about every 105
		// frames, so its speed follows frame rate rather than time.
		z_val=defPosition.z;

		m_heartModel.transform.localPosition = new Vector3(x_val,y_val,z_val);
	}

	void HeartRotateAction(bool Def, float deltaTime)
	{
		//図案動作
		if(Def){
			// 初期化
			newAngle = defAngle;
		}
		else{
			// 回転
			newAngle *= Quaternion.Euler(0, degree, 0);
		}

		// The target angle advances by degree each frame and the model slerps toward it at 2 ×
		// deltaTime, so the visible spin lags the target.
		m_heartModel.transform.rotation
			=  Quaternion.Slerp(m_heartModel.transform.rotation, newAngle, deltaTime*2.0f);
	}

	//=======================================================
	//＊共通処理
	//=======================================================
	public HeartObjParameter GetHeartObjParameter()
	{
		return multiBattleHeartObjController.GetHeartObjParameter();
	}

	//=======================================================
	//＊共通クラスの仮想関数往復回避するため、オーバーライドしません
	//=======================================================
	protected override void Attack(){}
	protected override void StartAttackProc(){	}
	protected override void ShowDamageEffect(int current, int total){}
	protected override void ShowAttackEffect(string e){}

	//=======================================================
	//＊独自処理
	//=======================================================
	// 建設開始しているエフェクトを開始
	public void StartEffectConstruction()
	{
		if(isHidden)
			return;

		if(effectConstructionIndex != -1)
			return;

		// Attached to the shadow transform, so it follows the shadow rather than the bobbing
		// model.
		effectConstructionIndex = effectManager.StartEffect(UnderConstructionFacility, m_childShadow.transform, false);
	}

	// 建設開始しないエフェクトを停止
	public void StopEffectConstruction()
	{
		if(effectConstructionIndex != -1){
			effectManager.StopEffect(UnderConstructionFacility, effectConstructionIndex);
			effectConstructionIndex = -1;
		}
	}
	
	public void SetSight(SightController a_sight){
		m_sight = a_sight;
	}
	public override void SetSightVisible(bool a_isVisible){
		
		base.SetSightVisible(a_isVisible);
		
		// With no sight object assigned only the base visibility changes.
		if(m_sight == null) {
			return;
		}
		m_sight.gameObject.SetActive(a_isVisible);
	}

	public void SetInitialPlacement(){
		// Sets the completed look at once; Start then skips SetInitialOther because the flag is
		// already true.
		degree = 5.0f;
		PosY =	0.15f;
		m_isApparentlyConstructionAlready = true;
	}

	private void SetInitialOther(){
		//-----------------------------------------------
		//＊常設
		//-----------------------------------------------
		degree = 0.0f;
		PosY =	HeartOnlyPosY;
		m_isApparentlyConstructionAlready = false;
	}
}
