using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// パンドラの箱マネージャー
/// </summary>
public class PandoraBoxManager : MonoBehaviour {

	public class PandoraBoxEffect {
		public PandoraBoxType PandoraBoxType { get; set; }
		public PandoraBoxEffectType PandoraBoxEffectType { get; set; }
		public PandoraBoxEffectRange PandoraBoxEffectRange { get; set; }
		public float EffectPower { get; set; }
		public int EffectNum { get; set; }
		public float EffectTime { get; set; }
		public string EffectName { get; set; }
		public int EffectUnitNum { get; set; }
		/// <summary>
		/// 効果発動のSEです.
		/// </summary>
		public string EffectSeId { get; set; }
		/// <summary>
		/// 偽物なら表示するメッセージです.
		/// </summary>
		public string EffectMessage { get; set; }
		/// <summary>
		/// 魔法カテゴリーです.
		/// </summary>
		public int EffectCategory { get; set; }
	}
	
	/// <summary>
	/// パンドラの箱の種類です.(分かりやすくするため)
	/// </summary>
	public enum PandoraBoxType {Good, Bad};
	/// <summary>
	/// パンドラの箱の効果の種類です.
	/// </summary>
	public enum PandoraBoxEffectType{
		/// <summary>
		/// ハートアップ
		/// </summary>
		HeartUp = 1,
		/// <summary>
		/// 足の速さアップ
		/// </summary>
		SpeedUp = 2,
		/// <summary>
		/// 攻撃力アップ
		/// </summary>
		AttackUp = 3,
		/// <summary>
		/// 防御力アップ
		/// </summary>
		DefenseUp = 4,
		/// <summary>
		/// キャラクター回復
		/// </summary>
		CharacterHeal = 5,
		/// <summary>
		/// 城回復
		/// </summary>
		CastleHeal = 6,
		/// <summary>
		/// 兵回復(小)
		/// </summary>
		UnitSHeal = 7,
		/// <summary>
		/// 兵回復(中)
		/// </summary>
		UnitMHeal = 8,
		/// <summary>
		/// 兵回復(大)
		/// </summary>
		UnitLHeal = 9,
		/// <summary>
		/// ハートダウン
		/// </summary>
		HeartDown = 10,
		/// <summary>
		/// 足の速さダウン
		/// </summary>
		SpeedDown = 11,
		/// <summary>
		/// 攻撃力ダウン
		/// </summary>
		AttackDown = 12,
		/// <summary>
		/// 防御力ダウン
		/// </summary>
		DefenseDown = 13,
		/// <summary>
		/// キャラクターにインスタント型ダメージ
		/// </summary>
		CharacterDamage = 14,
		/// <summary>
		/// 城にインスタント型ダメージ
		/// </summary>
		CastleDamage = 15,
		/// <summary>
		/// 兵(小)にインスタント型ダメージ
		/// </summary>
		UnitSDamage = 16,
		/// <summary>
		/// 兵(中)にインスタント型ダメージ
		/// </summary>
		UnitMDamage = 17,
		/// <summary>
		/// 兵(大)にインスタント型ダメージ
		/// </summary>
		UnitLDamage = 18,
		/// <summary>
		/// ハート生産量アップ
		/// </summary>
		HeartIncreaseUp = 19,
		/// <summary>
		/// ハート生産量ダウン
		/// </summary>
		HeartIncreaseDown = 20,
		/// <summary>
		/// 出現間隔アップ
		/// </summary>
		SummonSpeedUp = 21,
		/// <summary>
		/// 出現間隔ダウン
		/// </summary>
		SummonSpeedDown = 22,
		/// <summary>
		/// 全キャラクター回復
		/// </summary>
		AllCharacterHeal = 23,
	};
	
	/// <summary>
	/// パンドラの箱の効果の対象範囲です.
	/// </summary>
	public enum PandoraBoxEffectRange {
		/// <summary>
		/// プレイヤー側
		/// </summary>
		Player,
		/// <summary>
		/// プレイヤー側ユニット
		/// </summary>
		PlayerUnit,
		/// <summary>
		/// 敵側
		/// </summary>
		Enemy,
		/// <summary>
		/// 敵側ユニット
		/// </summary>
		EnemyUnit,
		/// <summary>
		/// 両方
		/// </summary>
		Both,
		/// <summary>
		/// 両方ユニット
		/// </summary>
		BothUnit
	};

	/// <summary>
	/// 時間が経つと.グレードが上がる間隔です.
	/// </summary>
	private const float ChangeGradeSec = 60.0f;
	
	/// <summary>
	/// ターゲットへの回復エフェクト名です.
	/// これはシステム決まっています.
	/// </summary>
	private const string targetHealEffect = "eff_5001_0";
	
	/// <summary>
	/// PandoraBoxのGameObjectsです.
	/// </summary>
	private Dictionary<int, GameObject> pandoraBoxObjectDictionary;
	/// <summary>
	/// PandoraBoxのControllerです.
	/// </summary>
	private Dictionary<int, PandoraBoxController> pandoraBoxControllerDictionary;

	/// <summary>
	/// パンドラの箱が置かれている図形の位置です.
	/// </summary>
	private Dictionary<int, Point> pandoraBoxGridDictionary {
		// The grid map lives in the shared manager, so Init replacing it also resets the map that
		// manager reads.
		get { return multiBattlePandoraBoxManager.pandoraBoxGridDictionary; }
		set { multiBattlePandoraBoxManager.pandoraBoxGridDictionary = value; }
	}

	/// <summary>
	/// このステージのマジシャンの人数です.
	/// </summary>
	int playerNum {
		// Stored in the shared manager; Start sets it from the player's character count.
		get { return multiBattlePandoraBoxManager.playerNum; }
		set { multiBattlePandoraBoxManager.playerNum = value; }
	}
	
	private StageManager stageManager;

	/// <summary>
	/// EffectManager.
	/// </summary>
	private EffectManager effectManager {
		get {
			return EffectManager.instance;
		}
	}

	/// <summary>
	/// フォトンマネージャです.
	/// </summary>
	private PhotonManager photonManager;

	/// <summary>
	/// パンドラの箱の効果を格納したリストです.
	/// </summary>
	private List<PandoraBoxEffect> pandoraList;

	/// <summary>
	/// このメソッド単体で使用するストップウォッチです.
	/// プレイヤーの回復と敵の攻撃の箱は全部回復と同じで、時間が経つとグレードが上がります.
	/// </summary>
	private int boxGradeIndex;
	/// <summary>
	/// このメソッド単体で使用するストップウォッチです.
	/// 開始したら時間が経つとグレードが上がるようにします.
	/// </summary>
	private float changeGradeTimer;
	
	/// <summary>
	/// Created with the field, so it exists before Start fills in its delegates.
	/// </summary>
	private MultiBattlePandoraBoxManager multiBattlePandoraBoxManager = new MultiBattlePandoraBoxManager();
	
	public MultiBattlePandoraBoxManager GetMultiBattlePandoraBoxManager()
	{
		return multiBattlePandoraBoxManager;
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		// Init runs before the scene lookups so the dictionaries exist even if a later lookup
		// throws.
		Init();
		photonManager = PhotonManager.Instance;
		stageManager = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>();
		// Must be set before any box is made, since the shared manager reads playerNum through the
		// same property.
		playerNum = StaticGameVarbs.BattleInObjects.Player.Characters.Count;
		
		// Every effect delegate must be assigned before a box opens, because the shared
		// RunPandoraEffect calls back through these.
		multiBattlePandoraBoxManager.stageManager = stageManager.GetMultiBattleStageManager();
		multiBattlePandoraBoxManager.PlayerHpRecoveryToTarget = PlayerHpRecoveryToTarget;
		multiBattlePandoraBoxManager.PlayerPowerUpToTarget = PlayerPowerUpToTarget;
		multiBattlePandoraBoxManager.PlayerRunSpeedUpToTarget = PlayerRunSpeedUpToTarget;
		multiBattlePandoraBoxManager.PlayerDefenseUpToTarget = PlayerDefenseUpToTarget;
		multiBattlePandoraBoxManager.PlayerSummonSpeedUpToTarget = PlayerSummonSpeedUpToTarget;
		multiBattlePandoraBoxManager.PlayerInvincibleToTarget = PlayerInvincibleToTarget;
		multiBattlePandoraBoxManager.PlayerRemoveDebuffToTarget = PlayerRemoveDebuffToTarget;

		multiBattlePandoraBoxManager.EnemyPowerDownToTarget = EnemyPowerDownToTarget;
		multiBattlePandoraBoxManager.EnemyRunSpeedDownToTarget = EnemyRunSpeedDownToTarget;
		multiBattlePandoraBoxManager.EnemyDefenseDownToTarget = EnemyDefenseDownToTarget;
		multiBattlePandoraBoxManager.EnemySummonSpeedDownToTarget = EnemySummonSpeedDownToTarget;
		multiBattlePandoraBoxManager.EnemyRemoveBuffToTarget = EnemyRemoveBuffToTarget;
		multiBattlePandoraBoxManager.EnemyPoisonToTarget = EnemyPoisonToTarget;

		multiBattlePandoraBoxManager.ShowBoxEffectMessage = ShowBoxEffectMessage;

		multiBattlePandoraBoxManager.ChangePlayerPandoraDefense = ChangePlayerPandoraDefense;
		multiBattlePandoraBoxManager.ChangeEnemyPandoraDefense = ChangeEnemyPandoraDefense;
		multiBattlePandoraBoxManager.ChangePlayerPandoraAttack = ChangePlayerPandoraAttack;
		multiBattlePandoraBoxManager.ChangeEnemyPandoraAttack = ChangeEnemyPandoraAttack;
		multiBattlePandoraBoxManager.ChangePlayerPandoraRunSpeed = ChangePlayerPandoraRunSpeed;
		multiBattlePandoraBoxManager.ChangeEnemyPandoraRunSpeed = ChangeEnemyPandoraRunSpeed;

		multiBattlePandoraBoxManager.EnemyHpRecoveryToTarget = EnemyHpRecoveryToTarget;
		multiBattlePandoraBoxManager.PlayerDirectDamageToTarget = PlayerDirectDamageToTarget;
		multiBattlePandoraBoxManager.EnemyDirectDamageToTarget = EnemyDirectDamageToTarget;

		multiBattlePandoraBoxManager.ChangePlayerHeart = ChangePlayerHeart;
		multiBattlePandoraBoxManager.ChangeEnemyHeart = ChangeEnemyHeart;
		multiBattlePandoraBoxManager.ChangePlayerSummonSpeed = ChangePlayerSummonSpeed;
		multiBattlePandoraBoxManager.ChangeEnemySummonSpeed = ChangeEnemySummonSpeed;
		multiBattlePandoraBoxManager.ChangePlayerHeartIncrease = ChangePlayerHeartIncrease;
		multiBattlePandoraBoxManager.ChangeEnemyHeartIncrease = ChangeEnemyHeartIncrease;
		multiBattlePandoraBoxManager.PlayerUnitSDamageToTarget = PlayerUnitSDamageToTarget;
		multiBattlePandoraBoxManager.EnemyUnitSDamageToTarget = EnemyUnitSDamageToTarget;
		multiBattlePandoraBoxManager.PlayerUnitMDamageToTarget = PlayerUnitMDamageToTarget;
		multiBattlePandoraBoxManager.EnemyUnitMDamageToTarget = EnemyUnitMDamageToTarget;
		multiBattlePandoraBoxManager.PlayerUnitLDamageToTarget = PlayerUnitLDamageToTarget;
		multiBattlePandoraBoxManager.EnemyUnitLDamageToTarget = EnemyUnitLDamageToTarget;
		multiBattlePandoraBoxManager.PlayerUnitSHealToTarget = PlayerUnitSHealToTarget;
		multiBattlePandoraBoxManager.EnemyUnitSHealToTarget = EnemyUnitSHealToTarget;
		multiBattlePandoraBoxManager.PlayerUnitMHealToTarget = PlayerUnitMHealToTarget;
		multiBattlePandoraBoxManager.EnemyUnitMHealToTarget = EnemyUnitMHealToTarget;
		multiBattlePandoraBoxManager.PlayerUnitLHealToTarget = PlayerUnitLHealToTarget;
		multiBattlePandoraBoxManager.EnemyUnitLHealToTarget = EnemyUnitLHealToTarget;
		multiBattlePandoraBoxManager.PlayerCastleDamage = PlayerCastleDamage;
		multiBattlePandoraBoxManager.EnemyCastleDamage = EnemyCastleDamage;
		multiBattlePandoraBoxManager.PlayerCastleHeal = PlayerCastleHeal;
		multiBattlePandoraBoxManager.EnemyCastleHeal = EnemyCastleHeal;
		// Registers this instance last, so other scene code that fetches it sees a fully wired
		// manager.
		Toolbox.Get<SceneManager>().CurrentScene.Set<PandoraBoxManager>(this);
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	private void Init(){
		pandoraBoxObjectDictionary = new Dictionary<int, GameObject>();
		pandoraBoxControllerDictionary = new Dictionary<int, PandoraBoxController>();
		
		// Goes through the property, so it replaces the shared manager's grid map too.
		pandoraBoxGridDictionary = new Dictionary<int, Point>();
	}

	/// <summary>
	/// 存在しているかどうかチェックメソッド
	/// </summary>
	/// <returns><c>true</c>, if exists was ised, <c>false</c> otherwise.</returns>
	/// <param name="no">No.</param>
	public bool IsExists (int no)
	{
		// Checks the view controller map only; a number can exist in the shared manager but not
		// here if creation stopped partway.
		return this.pandoraBoxControllerDictionary.ContainsKey (no);
	}


	/// <summary>
	/// パンドラのアニメーションを開始するメソッド
	/// </summary>
	/// <param name="opener">Opener.</param>
	/// <param name="no">No.</param>
	/// <param name="grade">Grade.</param>
	public void Open (int opener, int no, int grade)
	{
		// Opening only starts from Idle; a second open during Opening is ignored.
		if (this.IsCanOpen (no)) {
			this.pandoraBoxControllerDictionary [no].RunOpen (opener, grade);
		}
	}
	
	/// <summary>
	/// Same Idle rule as Open, but runs the fake path, which only shows a message.
	/// </summary>
	public void FakeOpen(int opener, int no, int grade)
	{
		if (this.IsCanOpen (no)) {
			this.pandoraBoxControllerDictionary [no].RunFakeOpen (opener, grade);
		}
	}

	/// <summary>
	/// Cancels the open.
	/// </summary>
	/// <param name="no">No.</param>
	public void CancelOpen(int no)
	{
		// Cancel only applies while a real or fake open is running; in any other state it does
		// nothing. An unknown number throws.
		if (this.pandoraBoxControllerDictionary[no].GetCurrentState() == PandoraBoxController.PandoraBoxState.Opening || this.pandoraBoxControllerDictionary[no].GetCurrentState() == PandoraBoxController.PandoraBoxState.FakeOpening) {
			this.pandoraBoxControllerDictionary[no].CancelOpen();
		}
	}

	/// <summary>
	/// パンドラのアニメーションが開店できるかどうか
	/// </summary>
	/// <returns><c>true</c>, if can open was ised, <c>false</c> otherwise.</returns>
	/// <param name="no">No.</param>
	public bool IsCanOpen (int no)
	{
		// Indexes directly, so a removed or unknown number throws rather than returning false.
		return this.pandoraBoxControllerDictionary [no].GetCurrentState () == PandoraBoxController.PandoraBoxState.Idle;
	}
	
	/// <summary>
	/// パンドラの箱のindexを取り出します
	/// </summary>
	/// <returns>The pandora box index.</returns>
	/// <param name="grid">Position.</param>
	public int GetPandoraBoxIndex(Point grid)
	{
		// A linear scan that returns the first match; if two boxes shared a grid, the lower one
		// found first wins.
		foreach (KeyValuePair<int, Point> keyValue in pandoraBoxGridDictionary) {
			if( grid == keyValue.Value)
			{
				return keyValue.Key;
			}
		}
		// -1 means no box is on that grid.
		return -1;
	}
	
	/// <summary>
	/// 何かにより割れていたら使われます
	/// </summary>
	/// <returns><c>true</c>, if finished open was ised, <c>false</c> otherwise.</returns>
	/// <param name="no">No.</param>
	public bool IsFinishedOpen (int no)
	{
		return this.multiBattlePandoraBoxManager.IsFinishedOpen(no);
	}
	
	/// <summary>
	/// パンドラの箱の座標を返し
	/// </summary>
	/// <returns>The pandora box position.</returns>
	/// <param name="no">No.</param>
	public Vector3 GetPandoraBoxPosition (int no)
	{
		// Reads the live transform, so it follows the object if it has moved.
		return this.pandoraBoxObjectDictionary [no].transform.position;
	}
	
	/// <summary>
	/// パンドラの箱のグリットを返すメソッド
	/// </summary>
	/// <returns>The pandora box grid.</returns>
	/// <param name="no">No.</param>
	public Point GetPandoraBoxGrid (int no)
	{
		Vector3 position = GetPandoraBoxPosition (no);
		// Converts the world position back to a grid point rather than reading the stored grid.
		return stageManager.GetGridConverter ().ConvertGridPosition (position);
	}

	/// <summary>
	/// 指定されたパンドラの箱を削除する.
	/// </summary>
	/// <param name="no">削除するパンドラの箱の番号.</param>
	public void Remove (int no) {
		// All three maps must be cleared together; leaving one behind makes IsExists and
		// GetPandoraBoxIndex disagree.
		pandoraBoxObjectDictionary.Remove (no);
		pandoraBoxControllerDictionary.Remove (no);
		pandoraBoxGridDictionary.Remove (no);
	}

	/// <summary>
	/// Gets the pandora box grade.
	/// </summary>
	/// <returns>The pandora box grade.</returns>
	/// <param name="no">No.</param>
	public int GetPandoraBoxGrade (int no)
	{
		return this.pandoraBoxControllerDictionary [no].GetGrade ();
	}

	/// <summary>
	/// パンドラの箱の予想出現Gradeを返します
	/// </summary>
	/// <returns>The pandora box expected grade.</returns>
	/// <param name="no">No.</param>
	public int GetPandoraBoxExpectedGrade (int no)
	{
		return this.multiBattlePandoraBoxManager.GetPandoraBoxExpectedGrade(no);
	}
	
	/// <summary>
	/// 偽物だった場合表示するメッセージだけです
	/// </summary>
	/// <param name="message">Message.</param>
	public void ShowBoxEffectMessage(string message)
	{
		// The cast assumes the current scene is a battle scene; any other scene throws
		// InvalidCastException.
		BaseSceneBattle scene = (BaseSceneBattle)Toolbox.Get<SceneManager>().CurrentScene;
		// The second argument is 0 as passed to AddFreeMessage; its meaning is set there.
		scene.messageManager.AddFreeMessage(message, 0);
	}
	
	/// <summary>
	/// 偽ものだった場合は表示だけ実行する
	/// </summary>
	/// <param name="openerBattleSide">Opener battle side.</param>
	/// <param name="effect">Effect.</param>
	public void FakeRunPandoraEffect(BattleSide openerBattleSide, int openerNo, PandoraBoxEffect effect)
	{
		// A fake box only shows its message: no stats change, no network event is sent, and the
		// sound id is not played.
		ShowBoxEffectMessage(effect.EffectMessage);
	}

	/// <summary>
	/// 開いた箱の効果を実行するメソッド
	/// </summary>
	/// <param name="openerBattleSide">Opener battle side.</param>
	/// <param name="effect">Effect.</param>
	public void RunPandoraEffect (BattleSide openerBattleSide, int openerNo, PandoraBoxEffect effect)
	{
		//多人数系
		multiBattlePandoraBoxManager.RunPandoraEffect (openerBattleSide, openerNo, effect);
	}

	/// <summary>
	/// Gets the target no list.
	/// </summary>
	/// <returns>The target no list.</returns>
	/// <param name="num">Number.</param>
	private int[] GetTargetNoList(int num)
	{
		return multiBattlePandoraBoxManager.GetTargetNoList(num);
	}
	
	/// <summary>
	/// mm
	/// 開けた人チームの城へ回復
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void PlayerCastleHeal(BattleSide battleSide, int fromNo, float power, Vector3 position, string effectName, string seId)
	{
		// Solo play applies the change at once; multiplayer only sends an event, and the change
		// happens when it is received.
		if(StaticGameVarbs.IsMultiPlay){
			MultiPlayerCastleHeal(fromNo, power, position, effectName, seId);
		}else{
			SinglePlayerCastleHeal(fromNo, power, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// 城回復（シングル）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void SinglePlayerCastleHeal(int fromNo, float power, Vector3 position, string effectName, string seId)
	{
		CastleController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>().GetCastleController (BattleSide.Player);
		CastleParameter castleParameter = Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>().GetCastleParameter(BattleSide.Player);
		
		// A castle at 0 HP is not healed or damaged, and no sound plays.
		if (controller != null && castleParameter != null && castleParameter.GetCurrentHp() > 0)
		{
			// Power is cut to int; for example, 99.9 heals 99.
			controller.Recovery((int)power);
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// 城回復（マルチ）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void MultiPlayerCastleHeal(int fromNo, float power, Vector3 position, string effectName, string seId)
	{
			// The master broadcasts to everyone; others send to the master, which is expected to
			// rebroadcast.
			if (this.photonManager.IsMeMasterClient ()) {
				this.photonManager.SendPlayerCastleDirectRecoveryEventToAll (fromNo, power, position.x, position.z, effectName, seId);
			} else {
				this.photonManager.SendPlayerCastleDirectRecoveryEventToMaster (fromNo, power, position.x, position.z, effectName, seId);
			}
	}
	
	/// <summary>
	/// mm
	/// 開けた人と違うチームの城へ回復
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void EnemyCastleHeal(BattleSide battleSide, int fromNo, float power, Vector3 position, string effectName, string seId)
	{
		if(StaticGameVarbs.IsMultiPlay){
			MultiEnemyCastleHeal(fromNo, power, position, effectName, seId);
		}else{
			SingleEnemyCastleHeal(fromNo, power, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// 城回復（シングル）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void SingleEnemyCastleHeal(int fromNo, float power, Vector3 position, string effectName, string seId)
	{
		CastleController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>().GetCastleController (BattleSide.Enemys);
		CastleParameter castleParameter = Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>().GetCastleParameter(BattleSide.Enemys);
		
		if (controller != null && castleParameter != null && castleParameter.GetCurrentHp() > 0)
		{
			controller.Recovery((int)power);
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// 城回復（マルチ）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void MultiEnemyCastleHeal(int fromNo, float power, Vector3 position, string effectName, string seId)
	{
			if (this.photonManager.IsMeMasterClient ()) {
				this.photonManager.SendEnemyCastleDirectRecoveryEventToAll (fromNo, power, position.x, position.z, effectName, seId);
			} else {
				this.photonManager.SendEnemyCastleDirectRecoveryEventToMaster (fromNo, power, position.x, position.z, effectName, seId);
			}
	}
	
	private void EnemyCastleDamage(BattleSide battleSide, int fromNo, float power, Vector3 position, string effectName, string seId)
	{
		if(StaticGameVarbs.IsMultiPlay){
			MultiEnemyCastleDamage(fromNo, power, position, effectName, seId);
		}else{
			SingleEnemyCastleDamage(fromNo, power, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// 城攻撃（シングル）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void SingleEnemyCastleDamage(int fromNo, float power, Vector3 position, string effectName, string seId)
	{
		CastleController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>().GetCastleController (BattleSide.Enemys);
		CastleParameter castleParameter = Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>().GetCastleParameter(BattleSide.Enemys);
		
		if (controller != null && castleParameter != null && castleParameter.GetCurrentHp() > 0)
		{
			controller.Damage((int)power);
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// 城攻撃（マルチ）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void MultiEnemyCastleDamage(int fromNo, float power, Vector3 position, string effectName, string seId)
	{
			if (this.photonManager.IsMeMasterClient ()) {
				this.photonManager.SendEnemyCastleDirectDamageEventToAll (fromNo, power, position.x, position.z, effectName, seId);
			} else {
				this.photonManager.SendEnemyCastleDirectDamageEventToMaster (fromNo, power, position.x, position.z, effectName, seId);
			}
	}

	/// <summary>
	/// 城攻撃
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void PlayerCastleDamage(BattleSide battleSide, int fromNo, float power, Vector3 position, string effectName, string seId)
	{
		if(StaticGameVarbs.IsMultiPlay){
			MultiPlayerCastleDamage(fromNo, power, position, effectName, seId);
		}else{
			SinglePlayerCastleDamage(fromNo, power, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 城攻撃（シングル）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void SinglePlayerCastleDamage(int fromNo, float power, Vector3 position, string effectName, string seId)
	{
		CastleController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>().GetCastleController (BattleSide.Player);
		CastleParameter castleParameter = Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>().GetCastleParameter(BattleSide.Player);
		
		if (controller != null && castleParameter != null && castleParameter.GetCurrentHp() > 0)
		{
			controller.Damage((int)power);
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 城攻撃（マルチ）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void MultiPlayerCastleDamage(int fromNo, float power, Vector3 position, string effectName, string seId)
	{
			if (this.photonManager.IsMeMasterClient ()) {
				this.photonManager.SendPlayerCastleDirectDamageEventToAll (fromNo, power, position.x, position.z, effectName, seId);
			} else {
				this.photonManager.SendPlayerCastleDirectDamageEventToMaster (fromNo, power, position.x, position.z, effectName, seId);
			}
	}

	/// <summary>
	/// pp
	/// 兵回復(小)
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void PlayerUnitSHealToTarget (BattleSide battleSide, int fromNo, int playerNum, int unitNum, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiHealPlayerUnitToTarget (fromNo, playerNum, unitNum, power, UnitData.SIZE.SMALL, position, effectName, seId);
		} else {
			this.SingleHealPlayerUnitToTarget (fromNo, playerNum, unitNum, power, UnitData.SIZE.SMALL, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// pp
	/// 兵回復(中)
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void PlayerUnitMHealToTarget (BattleSide battleSide, int fromNo, int playerNum, int unitNum, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiHealPlayerUnitToTarget (fromNo, playerNum, unitNum, power, UnitData.SIZE.MIDDLE, position, effectName, seId);
		} else {
			this.SingleHealPlayerUnitToTarget (fromNo, playerNum, unitNum, power, UnitData.SIZE.MIDDLE, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// pp
	/// 兵回復(大)
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	void PlayerUnitLHealToTarget (BattleSide battleSide, int fromNo, int playerNum, int unitNum, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiHealPlayerUnitToTarget (fromNo, playerNum, unitNum, power, UnitData.SIZE.LAEGE, position, effectName, seId);
		} else {
			this.SingleHealPlayerUnitToTarget (fromNo, playerNum, unitNum, power, UnitData.SIZE.LAEGE, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 兵回復(小)
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	void EnemyUnitSHealToTarget (BattleSide battleSide, int fromNo, int enemyNum, int unitNum, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiHealEnemyUnitToTarget (fromNo, enemyNum, unitNum, power, UnitData.SIZE.SMALL, position, effectName, seId);
		} else {
			this.SingleHealEnemyUnitToTarget (fromNo, enemyNum, unitNum, power, UnitData.SIZE.SMALL, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 兵回復(中)
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	void EnemyUnitMHealToTarget (BattleSide battleSide, int fromNo, int enemyNum, int unitNum, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiHealEnemyUnitToTarget (fromNo, enemyNum, unitNum, power, UnitData.SIZE.MIDDLE, position, effectName, seId);
		} else {
			this.SingleHealEnemyUnitToTarget (fromNo, enemyNum, unitNum, power, UnitData.SIZE.MIDDLE, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 兵回復(大)
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	void EnemyUnitLHealToTarget (BattleSide battleSide, int fromNo, int enemyNum, int unitNum, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiHealEnemyUnitToTarget (fromNo, enemyNum, unitNum, power, UnitData.SIZE.LAEGE, position, effectName, seId);
		} else {
			this.SingleHealEnemyUnitToTarget (fromNo, enemyNum, unitNum, power, UnitData.SIZE.LAEGE, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// pp
	/// 兵回復メソッド（シングル）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="playerNum">Player number.</param>
	/// <param name="unitNum">Unit number.</param>
	/// <param name="power">Power.</param>
	/// <param name="targetSize">Target size.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void SingleHealPlayerUnitToTarget (int fromNo, int playerNum, int unitNum, float power, UnitData.SIZE targetSize, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (playerNum);
		foreach(int i in targetArray){
			PlayerController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(i);
			if(controller != null && !controller.isDead()){
				IndividualUnitManager manager = controller.GetIndividualUnitManager();		
				// The size filter means a heal tagged small only touches controllers whose own
				// unit data is small.
				if(manager.unitData.Size == targetSize){
					manager.HealHp(unitNum, (int)power);
					isPlayEffect = true;
				}
			}
		}
		
		// The sound plays once for the whole batch, and only if at least one target was changed.
		if (isPlayEffect) {
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 兵回復メソッド（シングル）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="enemyNum">Enemy number.</param>
	/// <param name="unitNum">Unit number.</param>
	/// <param name="power">Power.</param>
	/// <param name="targetSize">Target size.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void SingleHealEnemyUnitToTarget (int fromNo, int enemyNum, int unitNum, float power, UnitData.SIZE targetSize, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (enemyNum);
		foreach(int i in targetArray){
			EnemyController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(i);
			if(controller != null && !controller.isDead()){
				IndividualUnitManager manager = controller.GetIndividualUnitManager();		
				if(manager.unitData.Size == targetSize){
					manager.HealHp(unitNum, (int)power);
					isPlayEffect = true;
				}
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// pp
	/// 兵回復メソッド（マルチ）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="playerNum">Player number.</param>
	/// <param name="unitNum">Unit number.</param>
	/// <param name="power">Power.</param>
	/// <param name="targetSize">Target size.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void MultiHealPlayerUnitToTarget (int fromNo, int playerNum, int unitNum, float power, UnitData.SIZE targetSize, Vector3 position, string effectName, string seId)
	{
		// Player unit heals go straight to each owning client, one event per Photon id, not
		// through the master.
		int [] targetArray = this.GetTargetNoList (playerNum);
		Dictionary<int, string> sizeTargetDictionary = this.GetTargetSizePlayerDict (targetArray, targetSize);
		if (sizeTargetDictionary.Count > 0) {
			foreach (KeyValuePair<int, string> keyValue in sizeTargetDictionary) {
				this.photonManager.SendPlayerUnitHealEventToTarget (fromNo, keyValue.Key, keyValue.Value, unitNum, power, position.x, position.z, effectName, seId);
			}
		}
	}
	
	/// <summary>
	/// mm
	/// 兵回復メソッド（マルチ）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="enemyNum">Enemy number.</param>
	/// <param name="unitNum">Unit number.</param>
	/// <param name="power">Power.</param>
	/// <param name="targetSize">Target size.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void MultiHealEnemyUnitToTarget (int fromNo, int enemyNum, int unitNum, float power, UnitData.SIZE targetSize, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (enemyNum);
		// Enemy units are sent as a single list to the master; there is no owner lookup.
		List<int> sizeTargetList = new List<int> ();
		for (int i = 0; i < targetArray.Length; i++) {
			int target = targetArray [i];
			EnemyController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController (target);
			if (controller != null && !controller.isDead ()) {
				IndividualUnitManager manager = controller.GetIndividualUnitManager();		
				if(manager.unitData.Size == targetSize){
					sizeTargetList.Add (target);
				}
			}
		}
		
		// Nothing is sent when no live enemy matches the size.
		if (sizeTargetList.Count > 0) {
			string targetString = this.GetNoJoinString (sizeTargetList.ToArray ());
			this.photonManager.SendEnemyUnitHealEventToMaster (fromNo, targetString, unitNum, power, position.x, position.z, effectName, seId);
		}
	}

	/// <summary>
	/// pp
	/// 兵攻撃（小）
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void PlayerUnitSDamageToTarget (BattleSide battleSide, int fromNo, int playerNum, int unitNum, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiDamagePlayerUnitToTarget (fromNo, playerNum, unitNum, power, UnitData.SIZE.SMALL, position, effectName, seId);
		} else {
			this.SingleDamagePlayerUnitToTarget (fromNo, playerNum, unitNum, power, UnitData.SIZE.SMALL, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// pp
	/// 兵攻撃（中）
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void PlayerUnitMDamageToTarget (BattleSide battleSide, int fromNo, int playerNum, int unitNum, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiDamagePlayerUnitToTarget (fromNo, playerNum, unitNum, power, UnitData.SIZE.MIDDLE, position, effectName, seId);
		} else {
			this.SingleDamagePlayerUnitToTarget (fromNo, playerNum, unitNum, power, UnitData.SIZE.MIDDLE, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// pp
	/// 兵攻撃（大）
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void PlayerUnitLDamageToTarget (BattleSide battleSide, int fromNo, int playerNum, int unitNum, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiDamagePlayerUnitToTarget (fromNo, playerNum, unitNum, power, UnitData.SIZE.LAEGE, position, effectName, seId);
		} else {
			this.SingleDamagePlayerUnitToTarget (fromNo, playerNum, unitNum, power, UnitData.SIZE.LAEGE, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 兵攻撃（小）
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void EnemyUnitSDamageToTarget (BattleSide battleSide, int fromNo, int enemyNum, int unitNum, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiDamageEnemyUnitToTarget (fromNo, enemyNum, unitNum, power, UnitData.SIZE.SMALL, position, effectName, seId);
		} else {
			this.SingleDamageEnemyUnitToTarget (fromNo, enemyNum, unitNum, power, UnitData.SIZE.SMALL, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 兵攻撃（中）
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void EnemyUnitMDamageToTarget (BattleSide battleSide, int fromNo, int enemyNum, int unitNum, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiDamageEnemyUnitToTarget (fromNo, enemyNum, unitNum, power, UnitData.SIZE.MIDDLE, position, effectName, seId);
		} else {
			this.SingleDamageEnemyUnitToTarget (fromNo, enemyNum, unitNum, power, UnitData.SIZE.MIDDLE, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 兵攻撃（大）
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void EnemyUnitLDamageToTarget (BattleSide battleSide, int fromNo, int enemyNum, int unitNum, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiDamageEnemyUnitToTarget (fromNo, enemyNum, unitNum, power, UnitData.SIZE.LAEGE, position, effectName, seId);
		} else {
			this.SingleDamageEnemyUnitToTarget (fromNo, enemyNum, unitNum, power, UnitData.SIZE.LAEGE, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// pp
	/// 兵攻撃（シングル）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="playerNum">Player number.</param>
	/// <param name="unitNum">Unit number.</param>
	/// <param name="power">Power.</param>
	/// <param name="targetSize">Target size.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void SingleDamagePlayerUnitToTarget (int fromNo, int playerNum, int unitNum, float power, UnitData.SIZE targetSize, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (playerNum);
		foreach(int i in targetArray){
			PlayerController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(i);
			if(controller != null && !controller.isDead()){
				IndividualUnitManager manager = controller.GetIndividualUnitManager();		
				if(manager.unitData.Size == targetSize){
					// ProcessDamage gets the unit count and the power cut to int; for example,
					// 150.9 becomes 150.
					manager.ProcessDamage(unitNum, (int)power);
					isPlayEffect = true;
				}
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}

	/// <summary>
	/// mm
	/// 兵攻撃（シングル）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="enemyNum">Enemy number.</param>
	/// <param name="unitNum">Unit number.</param>
	/// <param name="power">Power.</param>
	/// <param name="targetSize">Target size.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void SingleDamageEnemyUnitToTarget (int fromNo, int enemyNum, int unitNum, float power, UnitData.SIZE targetSize, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (enemyNum);
		foreach(int i in targetArray){
			EnemyController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(i);
			if(controller != null && !controller.isDead()){
				IndividualUnitManager manager = controller.GetIndividualUnitManager();		
				if(manager.unitData.Size == targetSize){
					manager.ProcessDamage(unitNum, (int)power);
					isPlayEffect = true;
				}
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// pp
	/// 兵攻撃（マルチ）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="playerNum">Player number.</param>
	/// <param name="unitNum">Unit number.</param>
	/// <param name="power">Power.</param>
	/// <param name="targetSize">Target size.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void MultiDamagePlayerUnitToTarget (int fromNo, int playerNum, int unitNum, float power, UnitData.SIZE targetSize, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (playerNum);
		Dictionary<int, string> sizeTargetDictionary = this.GetTargetSizePlayerDict (targetArray, targetSize);
		if (sizeTargetDictionary.Count > 0) {
			foreach (KeyValuePair<int, string> keyValue in sizeTargetDictionary) {
				this.photonManager.SendPlayerUnitDirectDamageEventToTarget (fromNo, keyValue.Key, keyValue.Value, unitNum, power, position.x, position.z, effectName, seId);
			}
		}
	}

	/// <summary>
	/// mm
	/// 兵攻撃（マルチ）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="enemyNum">Enemy number.</param>
	/// <param name="unitNum">Unit number.</param>
	/// <param name="power">Power.</param>
	/// <param name="targetSize">Target size.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void MultiDamageEnemyUnitToTarget (int fromNo, int enemyNum, int unitNum, float power, UnitData.SIZE targetSize, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (enemyNum);
		List<int> sizeTargetList = new List<int> ();
		for (int i = 0; i < targetArray.Length; i++) {
			int target = targetArray [i];
			EnemyController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController (target);
			if (controller != null && !controller.isDead ()) {
				IndividualUnitManager manager = controller.GetIndividualUnitManager();		
				if(manager.unitData.Size == targetSize){
					sizeTargetList.Add (target);
				}
			}
		}
		
		if (sizeTargetList.Count > 0) {
			string targetString = this.GetNoJoinString (sizeTargetList.ToArray ());
			this.photonManager.SendEnemyUnitDirectDamageEventToMaster (fromNo, targetString, unitNum, power, position.x, position.z, effectName, seId);
		}
	}

	/// <summary>
	/// pp
	/// ターゲットチームの指定サイズのPlayerIDを取りタプルにして返します
	/// </summary>
	/// <returns>The target size player dict.</returns>
	/// <param name="targetNo">Target no.</param>
	/// <param name="targetSize">Target size.</param>
	private Dictionary<int, string> GetTargetSizePlayerDict(int[] targetNo, UnitData.SIZE targetSize)
	{
		// Dead or missing players and those whose unit size differs are skipped, so the result can
		// be empty, and callers then send nothing.
		List<int> sizeTargetList = new List<int> ();
		for (int i = 0; i < targetNo.Length; i++) {
			int target = targetNo [i];
			PlayerController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController (target);
			if (controller != null && !controller.isDead ()) {
				IndividualUnitManager manager = controller.GetIndividualUnitManager();		
				if(manager.unitData.Size == targetSize){
					sizeTargetList.Add (target);
				}
			}
		}
		
		Dictionary<int, string> idTargetStringDictionary = new Dictionary<int, string> ();
		for (int i = 0; i < sizeTargetList.Count; i++) {
			int no = sizeTargetList [i];
			// Box and target numbers are 1-based while Photon player slots are 0-based; for
			// example, target 3 is looked up at index 2.
			int index = no - 1;
			int playerId = this.photonManager.GetPlayerPhotonId (index);
			// Targets owned by the same Photon player are merged into one comma-separated string,
			// so each player gets one event; for example, targets 1 and 2 owned by id 7 become 7 →
			// "1,2".
			if (!idTargetStringDictionary.ContainsKey (playerId)) {
				idTargetStringDictionary.Add (playerId, no.ToString ());
			} else {
				idTargetStringDictionary [playerId] += "," + no.ToString ();
			}
		}
		
		return idTargetStringDictionary;
	}


	/// <summary>
	/// pp
	///味方チームのハート生産量アップ
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void ChangePlayerHeartIncrease (BattleSide battleSide, int fromNo, int num, float power, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.ChangeMultiPlayerHeartIncrease (fromNo, num, power, time, position, effectName, seId);
		} else {
			this.ChangeSinglePlayerHeartIncrease (fromNo, num, power, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// pp
	///味方チームのハート生産量アップ（シングル）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void ChangeSinglePlayerHeartIncrease (int fromNo, int num, float power, float time, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		
		Dictionary<int, HeartMachineController> dictionary = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartMachineManager>().GetHeartMachineChontrollers();
		foreach (KeyValuePair<int, HeartMachineController> keyValue in dictionary) {
			// The timer is reset to 0 so a new box restarts the full duration instead of adding to
			// the time left.
			keyValue.Value.PandoraHeartIncreaseRate = power;
			keyValue.Value.PandoraHeartIncreaseTime = time;
			keyValue.Value.PandoraHeartIncreaseTimer = 0;
		}
		
		Dictionary<int, GameObject> players = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerObjectDictionary();
		foreach (KeyValuePair<int, GameObject> keyValue in players) {
			// The effect plays on every player object, alive or not, unlike the targeted methods.
			this.effectManager.StartEffect (effectName, keyValue.Value.transform, false);
			isPlayEffect = true;
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// pp
	///味方チームのハート生産量アップ（マルチ）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void ChangeMultiPlayerHeartIncrease (int fromNo, int num, float power, float time, Vector3 position, string effectName, string seId)
	{
		// Always sent to the master, even when this client is the master; the master's own
		// handling of that event decides what follows.
		this.photonManager.SendChangePlayerHeartIncreaseEventToMaster (fromNo, power, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵チームのハート生産量アップ
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void ChangeEnemyHeartIncrease (BattleSide battleSide, int fromNo, int num, float power, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.ChangeMultiEnemyHeartIncrease (fromNo, num, power, time, position, effectName, seId);
		} else {
			this.ChangeSingleEnemyHeartIncrease (fromNo, num, power, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵チームのハート生産量アップ（シングル）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void ChangeSingleEnemyHeartIncrease (int fromNo, int num, float power, float time, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;

		Dictionary<int, HeartMachineController> dictionary = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemysHeartMachineManager>().GetHeartMachineChontrollers();
		foreach (KeyValuePair<int, HeartMachineController> keyValue in dictionary) {
			keyValue.Value.PandoraHeartIncreaseRate = power;
			keyValue.Value.PandoraHeartIncreaseTime = time;
			keyValue.Value.PandoraHeartIncreaseTimer = 0;
		}
		
		Dictionary<int, EnemyController> enemys = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyControllerDictionary();
		foreach (KeyValuePair<int, EnemyController> keyValue in enemys) {
			keyValue.Value.StartEffectSkillTarget (effectName);
			isPlayEffect = true;
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵チームのハート生産量アップ（マルチ）
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void ChangeMultiEnemyHeartIncrease (int fromNo, int num, float power, float time, Vector3 position, string effectName, string seId)
	{
		// Like the player version, this goes only to the master, whatever this client's role.
		this.photonManager.SendChangeEnemyHeartIncreaseEventToMaster (fromNo, power, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットのRunSpeedを変化させる。
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void ChangePlayerPandoraRunSpeed (BattleSide battleSide, int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.ChangeMultiPlayerPandoraRunSpeed (fromNo, power, time, num, position, effectName, seId);
		} else {
			this.ChangeSinglePlayerPandoraRunSpeed (fromNo, power, time, num, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身にRunSpeedの影響があるシングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	public void ChangeSinglePlayerPandoraRunSpeed (int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		// The target list comes from the shared manager based on num; those numbers are then
		// looked up as player numbers.
		int [] targetArray = this.GetTargetNoList (num);
		foreach(int i in targetArray){
			PlayerController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(i);
			if(controller != null && !controller.isDead()){
				controller.PandoraRunSpeedRate = power;
				// Setting the timer to 0 restarts the buff when one is already running.
				controller.PandoraRunSpeedTimer = 0;
				controller.PandoraRunSpeedTime = time;
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(i);
				if(targetObj != null){
					this.effectManager.StartEffect(effectName, targetObj.transform, false);
				}
				isPlayEffect = true;
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身にRunSpeedの影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	public void ChangeMultiPlayerPandoraRunSpeed (int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (num);
		// Targets are chosen on the sender's side and sent as one joined string, so every receiver
		// applies the same set.
		string target = this.GetNoJoinString (targetArray);
		this.SendPandoraPlayerRunSpeed (fromNo, target, power, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵にRunSpeedの影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendPandoraPlayerRunSpeed (int fromNo, string target, float power, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.photonManager.SendPandoraPlayerRunSpeedEventToAll (fromNo, target, power, time, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendPandoraPlayerRunSpeedEventToMaster (fromNo, target, power, time, position.x, position.z, effectName, seId);
		}
	}

	/// <summary>
	/// mm
	/// 敵のターゲットのRunSpeedを変化させる。
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void ChangeEnemyPandoraRunSpeed (BattleSide battleSide, int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		if(StaticGameVarbs.IsMultiPlay){
			this.ChangeMultiEnemyPandoraRunSpeed (fromNo, power, time, num, position, effectName, seId);
		}else{
			this.ChangeSingleEnemyPandoraRunSpeed (fromNo, power, time, num, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身にRunSpeedの影響があるシングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	public void ChangeSingleEnemyPandoraRunSpeed (int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (num);
		foreach(int i in targetArray){
			EnemyController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(i);
			if(controller != null && !controller.isDead()){
				controller.PandoraRunSpeedRate = power;
				controller.PandoraRunSpeedTimer = 0;
				controller.PandoraRunSpeedTime = time;
				controller.StartEffectSkillTarget (effectName);
				isPlayEffect = true;
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身にRunSpeedの影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	public void ChangeMultiEnemyPandoraRunSpeed (int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (num);
		string target = this.GetNoJoinString (targetArray);
		this.SendPandoraEnemyRunSpeed (fromNo, target, power, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵にRunSpeedの影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendPandoraEnemyRunSpeed (int fromNo, string target, float power, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.photonManager.SendPandoraEnemyRunSpeedEventToAll (fromNo, target, power, time, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendPandoraEnemyRunSpeedEventToMaster (fromNo, target, power, time, position.x, position.z, effectName, seId);
		}
	}

	/// <summary>
	/// mm
	/// プレイヤーのターゲットのAttackを変化させる
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void ChangePlayerPandoraAttack (BattleSide battleSide, int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.ChangeMultiPlayerPandoraAttack (fromNo, power, time, num, position, effectName, seId);
		} else {
			this.ChangeSinglePlayerPandoraAttack (fromNo, power, time, num, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に攻撃の影響があるシングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	public void ChangeSinglePlayerPandoraAttack (int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (num);
		foreach(int i in targetArray){
			PlayerController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(i);
			if(controller != null && !controller.isDead()){
				controller.PandoraAttackRate = power;
				controller.PandoraAttackTimer = 0;
				controller.PandoraAttackTime = time;
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(i);
				// There is no null check on targetObj here, unlike the run speed version, so a
				// live controller without a scene object throws.
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に攻撃の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	public void ChangeMultiPlayerPandoraAttack (int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (num);
		string target = this.GetNoJoinString (targetArray);
		this.SendPandoraPlayerAttack (fromNo, target, power, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵に攻撃の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendPandoraPlayerAttack (int fromNo, string target, float power, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.photonManager.SendPandoraPlayerAttackEventToAll (fromNo, target, power, time, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendPandoraPlayerAttackEventToMaster (fromNo, target, power, time, position.x, position.z, effectName, seId);
		}
	}

	/// <summary>
	/// mm
	/// 敵のターゲットのAttackを変化させる
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void ChangeEnemyPandoraAttack (BattleSide battleSide, int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		if(StaticGameVarbs.IsMultiPlay){
			this.ChangeMultiEnemyPandoraAttack (fromNo, power, time, num, position, effectName, seId);
		}else{
			this.ChangeSingleEnemyPandoraAttack (fromNo, power, time, num, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に攻撃の影響があるシングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	public void ChangeSingleEnemyPandoraAttack (int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (num);
		foreach(int i in targetArray){
			EnemyController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(i);
			if(controller != null && !controller.isDead()){
				controller.PandoraAttackRate = power;
				controller.PandoraAttackTimer = 0;
				controller.PandoraAttackTime = time;
				controller.StartEffectSkillTarget (effectName);
				isPlayEffect = true;
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に攻撃の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	public void ChangeMultiEnemyPandoraAttack (int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (num);
		string target = this.GetNoJoinString (targetArray);
		this.SendPandoraEnemyAttack (fromNo, target, power, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵に攻撃の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendPandoraEnemyAttack (int fromNo, string target, float power, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.photonManager.SendPandoraEnemyAttackEventToAll (fromNo, target, power, time, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendPandoraEnemyAttackEventToMaster (fromNo, target, power, time, position.x, position.z, effectName, seId);
		}
	}

	/// <summary>
	/// mm
	/// プレイヤーのターゲットのDefenseを変化させる
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void ChangePlayerPandoraDefense (BattleSide battleSide, int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.ChangeMultiPlayerPandoraDefense (fromNo, power, time, num, position, effectName, seId);
		} else {
			this.ChangeSinglePlayerPandoraDefense (fromNo, power, time, num, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に防御の影響があるシングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	public void ChangeSinglePlayerPandoraDefense (int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (num);
		foreach(int i in targetArray){
			PlayerController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(i);
			if(controller != null && !controller.isDead()){
				controller.PandoraDefenseRate = power;
				controller.PandoraDefenseTimer = 0;
				controller.PandoraDefenseTime = time;
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(i);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に防御の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	public void ChangeMultiPlayerPandoraDefense (int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (num);
		string target = this.GetNoJoinString (targetArray);
		this.SendPandoraPlayerDefense (fromNo, target, power, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵に防御の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendPandoraPlayerDefense (int fromNo, string target, float power, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.photonManager.SendPandoraPlayerDefenseEventToAll (fromNo, target, power, time, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendPandoraPlayerDefenseEventToMaster (fromNo, target, power, time, position.x, position.z, effectName, seId);
		}
	}

	/// <summary>
	/// mm
	/// 敵のターゲットのDefenseを変化させる
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void ChangeEnemyPandoraDefense (BattleSide battleSide, int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		if(StaticGameVarbs.IsMultiPlay){
			this.ChangeMultiEnemyPandoraDefense (fromNo, power, time, num, position, effectName, seId);
		}else{
			this.ChangeSingleEnemyPandoraDefense (fromNo, power, time, num, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に防御の影響があるシングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	public void ChangeSingleEnemyPandoraDefense (int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (num);
		foreach(int i in targetArray){
			EnemyController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(i);
			if(controller != null && !controller.isDead()){
				controller.PandoraDefenseRate = power;
				controller.PandoraDefenseTimer = 0;
				controller.PandoraDefenseTime = time;
				controller.StartEffectSkillTarget (effectName);
				isPlayEffect = true;
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に防御の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="num">Number.</param>
	/// <param name="position">Position.</param>
	public void ChangeMultiEnemyPandoraDefense (int fromNo, float power, float time, int num, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (num);
		string target = this.GetNoJoinString (targetArray);
		this.SendPandoraEnemyDefense (fromNo, target, power, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵に防御の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendPandoraEnemyDefense (int fromNo, string target, float power, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.photonManager.SendPandoraEnemyDefenseEventToAll (fromNo, target, power, time, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendPandoraEnemyDefenseEventToMaster (fromNo, target, power, time, position.x, position.z, effectName, seId);
		}
	}

	/// <summary>
	/// mm
	/// プレイヤーの出現間隔を変化させるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void ChangePlayerSummonSpeed (BattleSide battleSide, int fromNo, int num, float power, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.ChangeMultiPlayerSummonSpeed (fromNo, num, power, time, position, effectName, seId);
		} else {
			this.ChangeSinglePlayerSummonSpeed (fromNo, num, power, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に出現間隔の影響があるシングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void ChangeSinglePlayerSummonSpeed (int fromNo, int num, float power, float time, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (num);
		foreach(int i in targetArray){
			PlayerController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(i);
			if(controller != null && !controller.isDead()){
				controller.PandoraSummonSpeedRate = power;
				controller.PandoraSummonSpeedTimer = 0;
				controller.PandoraSummonSpeedTime = time;
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(i);
				if(targetObj != null){
					this.effectManager.StartEffect(effectName, targetObj.transform, false);
				}
				isPlayEffect = true;
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に出現間隔の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void ChangeMultiPlayerSummonSpeed (int fromNo, int num, float power, float time, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (num);
		string target = this.GetNoJoinString (targetArray);
		this.SendPandoraPlayerSummonSpeed (fromNo, target, power, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵に出現間隔の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendPandoraPlayerSummonSpeed (int fromNo, string target, float power, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.photonManager.SendPandoraPlayerSummonSpeedEventToAll (fromNo, target, power, time, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendPandoraPlayerSummonSpeedEventToMaster (fromNo, target, power, time, position.x, position.z, effectName, seId);
		}
	}

	/// <summary>
	/// mm
	/// 敵の出現間隔を変化させるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void ChangeEnemySummonSpeed (BattleSide battleSide, int fromNo, int num, float power, float time, Vector3 position, string effectName, string seId)
	{
		if(StaticGameVarbs.IsMultiPlay){
			this.ChangeMultiEnemySummonSpeed (fromNo, num, power, time, position, effectName, seId);
		}else{
			this.ChangeSingleEnemySummonSpeed (fromNo, num, power, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に出現間隔の影響があるシングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void ChangeSingleEnemySummonSpeed (int fromNo, int num, float power, float time, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (num);
		foreach(int i in targetArray){
			EnemyController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(i);
			if(controller != null && !controller.isDead()){
				controller.PandoraSummonSpeedRate = power;
				controller.PandoraSummonSpeedTimer = 0;
				controller.PandoraSummonSpeedTime = time;
				controller.StartEffectSkillTarget (effectName);
				isPlayEffect = true;
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に出現間隔の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void ChangeMultiEnemySummonSpeed (int fromNo, int num, float power, float time, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (num);
		string target = this.GetNoJoinString (targetArray);
		this.SendPandoraEnemySummonSpeed (fromNo, target, power, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵に出現間隔の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="power">Power.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendPandoraEnemySummonSpeed (int fromNo, string target, float power, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.photonManager.SendPandoraEnemySummonSpeedEventToAll (fromNo, target, power, time, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendPandoraEnemySummonSpeedEventToMaster (fromNo, target, power, time, position.x, position.z, effectName, seId);
		}
	}

	/// <summary>
	/// mm
	/// 敵チームのハートが一定数回復するメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void ChangeEnemyHeart (BattleSide battleSide, int fromNo, int num, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.ChangeMultiEnemyHeart (fromNo, num, power, position, effectName, seId);
		} else {
			this.ChangeSingleEnemyHeart (fromNo, num, power, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に回復の影響があるシングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	private void ChangeSingleEnemyHeart (int fromNo, int num, float power, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		
		// Power is cut to int before being added to the enemy's heart pool.
		Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyHeartManager>().PlusHeart ((int)power);
		Dictionary<int, EnemyController> controllers = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyControllerDictionary();
		foreach (KeyValuePair<int, EnemyController> keyValue in controllers) {
			keyValue.Value.StartEffectSkillTarget (effectName);
			isPlayEffect = true;
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に回復の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	private void ChangeMultiEnemyHeart (int fromNo, int num, float power, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (num);
		string target = this.GetNoJoinString (targetArray);
		// The 0 stands in the event's time slot; a heart change is instant.
		this.photonManager.SendChangeEnemyHeartEventToMaster (fromNo, target, power, 0, position.x, position.z, effectName, seId);
	}

	/// <summary>
	/// mm
	/// プレイヤーのチームのハートが一定数回復するメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void ChangePlayerHeart (BattleSide battleSide, int fromNo, int num, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.ChangeMultiPlayerHeart (fromNo, num, power, position, effectName, seId);
		} else {
			this.ChangeSinglePlayerHeart (fromNo, num, power, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に回復の影響があるシングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	private void ChangeSinglePlayerHeart (int fromNo, int num, float power, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;

		Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().PlusHeart ((int)power);
		Dictionary<int, GameObject> players = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerObjectDictionary();
		foreach (KeyValuePair<int, GameObject> keyValue in players) {
			this.effectManager.StartEffect (effectName, keyValue.Value.transform, false);
			isPlayEffect = true;
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 起動者自身に回復の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	private void ChangeMultiPlayerHeart (int fromNo, int num, float power, Vector3 position, string effectName, string seId)
	{
		int [] targetArray = this.GetTargetNoList (num);
		string target = this.GetNoJoinString (targetArray);
		this.SendChangePlayerHeart (fromNo, target, power, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵に回復の影響があるマルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	private void SendChangePlayerHeart (int fromNo, string target, float power, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			// Heart changes use the same route: the master broadcasts and others relay through the
			// master.
			this.photonManager.SendChangePlayerHeartEventToAll (fromNo, target, power, 0, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendChangePlayerHeartEventToMaster (fromNo, target, power, 0, position.x, position.z, effectName, seId);
		}
	}

	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵にダメージを与えるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="position">Position.</param>
	private void SendDirectDamageEnemyEvent (int fromNo, string target, int damage, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.photonManager.SendDirectDamageEnemyEventToAll (fromNo, target, damage, effectName, seId);
		} else {
			this.photonManager.SendDirectDamageEnemyEventToMaster (fromNo, target, damage, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵にダメージを与えるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void EnemyDirectDamageToTarget (BattleSide battleSide, int fromNo, int num, float power, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiEnemyDirectDamageToTarget (fromNo, num, power, position, effectName, seId);
		} else {
			this.SingleEnemyDirectDamageToTarget (fromNo, num, power, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵にダメージを与えるメソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	private void SingleEnemyDirectDamageToTarget (int fromNo, int num, float power, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (num);
		foreach(int i in targetArray){
			EnemyController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(i);
			if(controller != null && !controller.isDead()){
				// Enemy DirectDamage takes damage then the source number; the player version below
				// takes them in the opposite order.
				controller.DirectDamage((int)power, fromNo);
				GameObject target = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemy(i);
				if(target != null){
					this.effectManager.StartEffect(effectName, target.transform, false);
				}
				isPlayEffect = true;
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe(seId);
		}
	}

	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵にダメージを与えるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	private void MultiEnemyDirectDamageToTarget(int fromNo, int num, float power, Vector3 position, string effectName, string seId)
	{
		int[] targetArray = this.GetTargetNoList (num);
		string target = this.GetNoJoinString (targetArray);
		this.SendDirectDamageEnemyEvent (fromNo, target, (int)power, position, effectName, seId);
		
	}

	/// <summary>
	/// mm
	/// マジシャンへダメージを与えるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	private void PlayerDirectDamageToTarget (BattleSide battleSide, int fromNo, int num, float power, Vector3 position, string effectName, string seId)
	{
		if(StaticGameVarbs.IsMultiPlay){
			this.MultiPlayerDirectDamageToTarget (fromNo, num, power, position, effectName, seId);
		}else{
			SinglePlayerDirectDamageToTarget (fromNo, num, power, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵にダメージを与えるメソッド メソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	private void SinglePlayerDirectDamageToTarget (int fromNo, int num, float power, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		int [] targetArray = this.GetTargetNoList (num);
		foreach(int i in targetArray){
			PlayerController controller = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(i);
			if(controller != null && !controller.isDead()){
				// Player DirectDamage is passed fromNo first and the damage second.
				controller.DirectDamage(fromNo, (int)power);
				GameObject target = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(i);
				if(target != null){
					this.effectManager.StartEffect(effectName, target.transform, false);
				}
				isPlayEffect = true;
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe(seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵にダメージを与えるメソッド メソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="num">Number.</param>
	/// <param name="power">Power.</param>
	/// <param name="position">Position.</param>
	private void MultiPlayerDirectDamageToTarget(int fromNo, int num, float power, Vector3 position, string effectName, string seId)
	{
		int[] targetArray = this.GetTargetNoList (num);
		string target = this.GetNoJoinString (targetArray);
		this.SendDirectDamagePlayerEvent (fromNo, target, (int)power, position, effectName, seId);
		
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの延長線として敵にダメージを与えるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="position">Position.</param>
	private void SendDirectDamagePlayerEvent (int fromNo, string target, int damage, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.photonManager.SendDirectDamagePlayerEventToAll (fromNo, target, damage, effectName, seId);
		} else {
			this.photonManager.SendDirectDamagePlayerEventToMaster (fromNo, target, damage, effectName, seId);
		}
	}

	/// <summary>
	/// mm
	/// 敵のターゲットにHP回復メソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="plusHp">Plus hp.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void EnemyHpRecoveryToTarget(BattleSide battleSide, int fromNo, int[] target, int plusHp, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiEnemyHpRecoveryToTarget (fromNo, target, plusHp, position, effectName, seId);
		} else {
			this.SingleEnemyHpRecoveryToTarget (fromNo, target, plusHp, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵のターゲットにHP回復メソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="plusHp">Plus hp.</param>
	/// <param name="position">Position.</param>
	private void SingleEnemyHpRecoveryToTarget(int fromNo, int[] target, int plusHp, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			EnemyController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(targetNo);
			if (setController != null && !setController.isDead()) {
				Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().PlusHp(targetNo, plusHp);
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemy(targetNo);
				if(targetObj != null){
					this.effectManager.StartEffect(effectName, targetObj.transform, false);
				}
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵のターゲットにHP回復メソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="plusHp">Plus hp.</param>
	/// <param name="position">Position.</param>
	private void MultiEnemyHpRecoveryToTarget(int fromNo, int[] target, int plusHp, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		this.SendEnemyHpRecoveryEvent (fromNo, plusHp, targetString, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵のターゲットにHP回復メソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="plusHp">Plus hp.</param>
	/// <param name="target">Target.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyHpRecoveryEvent(int fromNo, int plusHp, string target, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			// The master sends its own Photon id as the source, not fromNo, so receivers see the
			// master as the sender.
			this.photonManager.SendEnemyHpRecoveryToAll(this.photonManager.GetID(), target, plusHp, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendEnemyHpRecoveryToMaster(fromNo, target, plusHp, position.x, position.z, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットにHP回復メソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="plusHp">Plus hp.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void PlayerHpRecoveryToTarget(BattleSide battleSide, int fromNo, int[] target, int plusHp, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiPlayerHpRecoveryToTarget (fromNo, target, plusHp, position, effectName, seId);
		} else {
			this.SinglePlayerHpRecoveryToTarget (fromNo, target, plusHp, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットにHP回復メソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="plusHp">Plus hp.</param>
	private void SinglePlayerHpRecoveryToTarget(int fromNo, int[] target, int plusHp, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			PlayerController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(targetNo);
			if (setController != null && !setController.isDead()) {
				Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().PlusHp(targetNo, plusHp);
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(targetNo);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットにHP回復メソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="plusHp">Plus hp.</param>
	private void MultiPlayerHpRecoveryToTarget(int fromNo, int[] target, int plusHp, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		this.SendPlayerHpRecoveryEvent (fromNo, plusHp, targetString, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーにHP回復メソッド
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="plusHp">Plus hp.</param>
	/// <param name="target">Target.</param>
	/// <param name="position">Position.</param>
	private void SendPlayerHpRecoveryEvent(int fromNo, int plusHp, string target, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			// Like the enemy heal, the master puts its own id in place of fromNo.
			this.photonManager.SendPlayerHpRecoveryToAll(this.photonManager.GetID(), target, plusHp, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendPlayerHpRecoveryToMaster(fromNo, target, plusHp, position.x, position.z, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットに無敵メソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void PlayerInvincibleToTarget(BattleSide battleSide, int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiPlayerInvincibleToTarget (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SinglePlayerInvincibleToTarget (fromNo, target, rate, time, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットに無敵メソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SinglePlayerInvincibleToTarget(int fromNo, int[] target, float rate, float time, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			PlayerController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(targetNo);
			if (setController != null && !setController.isDead()) {
				// Invincibility is turned on first, then its length is set and the timer is reset
				// to 0, so the full time counts from now.
				setController.SetInvincible(true);
				setController.SetInvincibleTime(time);
				setController.SetInvincibleTimer(0);
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(targetNo);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットに無敵メソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void MultiPlayerInvincibleToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		this.SendPlayerInvincibleEvent (fromNo, targetString, rate, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットに無敵メソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendPlayerInvincibleEvent(int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.SendPlayerInvincibleToAll (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SendPlayerInvincibleToMaster (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットに無敵メソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendPlayerInvincibleToMaster (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendPlayerInvincibleEventToMaster (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットに無敵メソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendPlayerInvincibleToAll (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendPlayerInvincibleEventToAll (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}

	/// <summary>
	/// mm
	/// 敵に継続ダメージを与えるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void EnemyPoisonToTarget(BattleSide battleSide, int fromNo, int[] target, int damage, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiEnemyPoisonToTarget (fromNo, target, damage, time, position, effectName, seId);
		} else {
			this.SingleEnemyPoisonToTarget (fromNo, target, damage, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵に継続ダメージを与えるメソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	public void SingleEnemyPoisonToTarget(int fromNo, int[] target, int damage, float time, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			EnemyController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(targetNo);
			if (setController != null && !setController.isDead()) {
				setController.SetPoisonDamage(damage);
				setController.SetPoisonTime(time);
				// The poison timer starts at 0.01 rather than 0; the reason lies in the
				// controller's own check.
				setController.SetPoisonTimer(0.01f);
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemy(targetNo);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵に継続ダメージを与えるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	public void MultiEnemyPoisonToTarget(int fromNo, int[] target, int damage, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		this.SendEnemyPoisonEvent (fromNo, targetString, damage, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵に継続ダメージを与えるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyPoisonEvent (int fromNo, string target, int damage, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.SendEnemyPoisonEventToAll (fromNo, target, damage, time, position, effectName, seId);
		} else {
			this.SendEnemyPoisonEventToMaster (fromNo, target, damage, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵に継続ダメージを与えるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyPoisonEventToMaster (int fromNo, string target, int damage, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendPoisonEnemyEventToMaster (fromNo, target, damage, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵に継続ダメージを与えるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyPoisonEventToAll (int fromNo, string target, int damage, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendPoisonEnemyEventToAll (fromNo, target, damage, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーに継続ダメージを与えるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void PlayerPoisonToTarget(BattleSide battleSide, int fromNo, int[] target, int damage, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiPlayerPoisonToTarget (fromNo, target, damage, time, position, effectName, seId);
		} else {
			this.SinglePlayerPoisonToTarget (fromNo, target, damage, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーに継続ダメージを与えるメソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	public void SinglePlayerPoisonToTarget(int fromNo, int[] target, int damage, float time, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target[i];
			PlayerController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(targetNo);
			if (setController != null && !setController.isDead()) {
				setController.SetPoisonDamage(damage);
				setController.SetPoisonTime(time);
				setController.SetPoisonTimer(0.01f);
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(targetNo);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}
		
		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーに継続ダメージを与えるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	public void MultiPlayerPoisonToTarget(int fromNo, int[] target, int damage, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		this.SendPlayerPoisonEvent (fromNo, targetString, damage, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーに継続ダメージを与えるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendPlayerPoisonEvent (int fromNo, string target, int damage, float time, Vector3 position, string effectName, string seId)
	{
		// Player poison always goes to everyone with no master check, unlike the other events.
		this.photonManager.SendPlayerPoisonDamageToAll (fromNo, target, damage, time, position.x, position.z, effectName, seId);
	}

	/// <summary>
	/// mm
	/// 敵の出現間隔をダウンさせるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void EnemySummonSpeedDownToTarget(BattleSide battleSide, int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiEnemySummonSpeedDownToTarget (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SingleEnemySummonSpeedDownToTarget (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵の出現間隔をダウンさせるメソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	public void SingleEnemySummonSpeedDownToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			EnemyController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(targetNo);
			if (setController != null && !setController.isDead()) {
				// The rate is converted through the shared manager before use, in both solo and
				// multiplayer, so both paths apply the same value.
				float realRate = ConvertSkillRate (rate);
				setController.SetSkillSummonSpeedRate(realRate);
				setController.SetSkillSummonSpeedTime(time);
				setController.SetSkillSummonSpeedTimer(0);
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemy(targetNo);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵の出現間隔をダウンさせるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	public void MultiEnemySummonSpeedDownToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		// Converted before sending, so receivers get the final rate and must not convert it again.
		float realRate = ConvertSkillRate (rate);
		this.SendEnemySummonSpeedDownEvent (fromNo, targetString, realRate, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵の出現間隔をダウンさせるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemySummonSpeedDownEvent (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.SendEnemySummonSpeedDownEventToAll (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SendEnemySummonSpeedDownEventToMaster (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵の出現間隔をダウンさせるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemySummonSpeedDownEventToMaster (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendDebuffEnemySummonSpeedDownEventToMaster (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵の出現間隔をダウンさせるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemySummonSpeedDownEventToAll (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendDebuffEnemySummonSpeedDownEventToAll (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵の防御を下げるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void EnemyDefenseDownToTarget(BattleSide battleSide, int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiEnemyDefenseDownToTarget (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SingleEnemyDefenseDownToTarget (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵の防御を下げるメソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	public void SingleEnemyDefenseDownToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			EnemyController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(targetNo);
			if (setController != null && !setController.isDead()) {
				float realRate = ConvertSkillRate (rate);
				setController.SetSkillDefenseRate(realRate);
				setController.SetSkillDefenseTime(time);
				setController.SetSkillDefenseTimer(0);
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemy(targetNo);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵の防御を下げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	public void MultiEnemyDefenseDownToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		float realRate = ConvertSkillRate (rate);
		this.SendEnemyDefenseDownEvent (fromNo, targetString, realRate, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵の防御を下げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyDefenseDownEvent (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.SendEnemyDefenseDownEventToAll (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SendEnemyDefenseDownEventToMaster (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵の防御を下げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyDefenseDownEventToMaster (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendDebuffEnemyDefenseDownEventToMaster (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵の防御を下げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyDefenseDownEventToAll (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendDebuffEnemyDefenseDownEventToAll (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵の移動速度を下げるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void EnemyRunSpeedDownToTarget(BattleSide battleSide, int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiEnemyRunSpeedDownToTarget (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SingleEnemyRunSpeedDownToTarget (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵の移動速度を下げるメソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	public void SingleEnemyRunSpeedDownToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			EnemyController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(targetNo);
			if (setController != null && !setController.isDead()) {
				float realRate = ConvertSkillRate (rate);
				setController.SetSkillRunSpeedRate(realRate);
				setController.SetSkillRunSpeedTime(time);
				setController.SetSkillRunSpeedTimer(0);
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemy(targetNo);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}

	/// <summary>
	/// mm
	/// 敵の移動速度を下げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	public void MultiEnemyRunSpeedDownToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		float realRate = ConvertSkillRate (rate);
		this.SendEnemyRunSpeedDownEvent (fromNo, targetString, realRate, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵の移動速度を下げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyRunSpeedDownEvent (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.SendEnemyRunSpeedDownEventToAll (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SendEnemyRunSpeedDownEventToMaster (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵の移動速度を下げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyRunSpeedDownEventToMaster (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendDebuffEnemyRunSpeedDownEventToMaster (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵の移動速度を下げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyRunSpeedDownEventToAll (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendDebuffEnemyRunSpeedDownEventToAll (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵の攻撃を下げるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void EnemyPowerDownToTarget(BattleSide battleSide, int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiEnemyPowerDownToTarget (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SingleEnemyPowerDownToTarget (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵の攻撃を下げるメソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	public void SingleEnemyPowerDownToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			EnemyController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(targetNo);
			if (setController != null && !setController.isDead()) {
				float realRate = ConvertSkillRate (rate);
				// This attack down method writes the attack power fields.
				setController.SetSkillPowerRate(realRate);
				setController.SetSkillPowerTime(time);
				setController.SetSkillPowerTimer(0);
				setController.StartEffectSkillTarget (effectName);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵の攻撃を下げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	public void MultiEnemyPowerDownToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		float realRate = ConvertSkillRate (rate);
		this.SendEnemyPowerDownEvent (fromNo, targetString, realRate, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵の攻撃を下げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyPowerDownEvent (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.SendEnemyPowerDownEventToAll (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SendEnemyPowerDownEventToMaster (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵の攻撃を下げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyPowerDownEventToMaster (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendDebuffEnemyPowerDownToMaster (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵の攻撃を下げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	private void SendEnemyPowerDownEventToAll (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendDebuffEnemyPowerDownToAll (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの出現間隔を上げるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void PlayerSummonSpeedUpToTarget (BattleSide battleSide, int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiSummonSpeedUpToTarget (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SingleSummonSpeedUpToTarget (fromNo, target, rate, time, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの出現間隔を上げるメソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SingleSummonSpeedUpToTarget(int fromNo, int[] target, float rate, float time, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			PlayerController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(targetNo);
			if (setController != null && !setController.isDead()) {
				float realRate = ConvertSkillRate (rate);
				setController.SetSkillSummonSpeedRate(realRate);
				setController.SetSkillSummonSpeedTime(time);
				setController.SetSkillSummonSpeedTimer(0);
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(targetNo);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの出現間隔を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void MultiSummonSpeedUpToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		float realRate = ConvertSkillRate (rate);
		this.SendPlayerSummonSpeedUpEvent (fromNo, targetString, realRate, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの出現間隔を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendPlayerSummonSpeedUpEvent (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.SendPlayerSummonSpeedUpEventToAll (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SendPlayerSummonSpeedUpEventToMaster (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの出現間隔を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendPlayerSummonSpeedUpEventToMaster (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendBuffPlayerSummonSpeedUpToMaster (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーの出現間隔を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendPlayerSummonSpeedUpEventToAll (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendBuffPlayerSummonSpeedUpToAll (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの防御を上げるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void PlayerDefenseUpToTarget (BattleSide battleSide, int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiPlayerDefenseUpToTarget (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SinglePlayerDefenseUpToTarget (fromNo, target, rate, time, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの防御を上げるメソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SinglePlayerDefenseUpToTarget(int fromNo, int[] target, float rate, float time, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			PlayerController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(targetNo);
			if (setController != null && !setController.isDead()) {
				float realRate = ConvertSkillRate (rate);
				setController.SetSkillDefenseRate(realRate);
				setController.SetSkillDefenseTime(time);
				setController.SetSkillDefenseTimer(0);
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(targetNo);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}

	/// <summary>
	/// mm
	/// プレイヤーのターゲットの防御を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void MultiPlayerDefenseUpToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		float realRate = ConvertSkillRate (rate);
		this.SendPlayerDefenseUpEvent (fromNo, targetString, realRate, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの防御を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendPlayerDefenseUpEvent (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.SendPlayerDefenseUpEventToAll (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SendPlayerDefenseUpEventToMaster (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの防御を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendPlayerDefenseUpEventToMaster (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendBuffPlayerDefenseUpToMaster (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの防御を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendPlayerDefenseUpEventToAll (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendBuffPlayerDefenseUpToAll (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの移動速度を上げるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void PlayerRunSpeedUpToTarget(BattleSide battleSide, int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiPlayerRunSpeedUpToTarget (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SinglePlayerRunSpeedUpToTarget (fromNo, target, rate, time, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵のバフを削除する
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void EnemyRemoveBuffToTarget(BattleSide battleSide, int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiRemoveEnemyBuffToTarget (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SingleRemoveEnemyBuffToTarget (fromNo, target, rate, time, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵のターゲットのバフを削除する (シングル)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	public void SingleRemoveEnemyBuffToTarget(int fromNo, int[] target, float rate, float time, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			EnemyController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(targetNo);
			if (setController != null && !setController.isDead()) {
				// Clears good effects on the target; rate and time are not used in solo play.
				setController.DeactivateGoodEffect();
				setController.StartEffectSkillTarget (effectName);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// 敵のバフを削除する (マルチ)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void MultiRemoveEnemyBuffToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		// The converted rate and time are sent along even though removal itself takes no values.
		float realRate = ConvertSkillRate (rate);
		this.SendRemoveEnemyBuffEvent (fromNo, targetString, realRate, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// 敵のターゲットのバフを削除する
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendRemoveEnemyBuffEvent (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.photonManager.SendRemoveEnemyBuffToAll (fromNo, target, rate, time, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendRemoveEnemyBuffToMaster (fromNo, target, rate, time, position.x, position.z, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットのデバフを削除する
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void PlayerRemoveDebuffToTarget(BattleSide battleSide, int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiRemovePlayerDebuffToTarget (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SingleRemovePlayerDebuffToTarget (fromNo, target, rate, time, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットのデバフを削除する (シングル)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	public void SingleRemovePlayerDebuffToTarget(int fromNo, int[] target, float rate, float time, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			PlayerController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(targetNo);
			if (setController != null && !setController.isDead()) {
				// Clears bad effects; as with buff removal, rate and time are not used here.
				setController.DeactivateBadEffect();
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(targetNo);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットのデバフを削除する
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void MultiRemovePlayerDebuffToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		float realRate = ConvertSkillRate (rate);
		this.SendRemovePlayerDebuffEvent (fromNo, targetString, realRate, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットのデバフを削除する
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendRemovePlayerDebuffEvent (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.photonManager.SendRemovePlayerDebuffToAll (fromNo, target, rate, time, position.x, position.z, effectName, seId);
		} else {
			this.photonManager.SendRemovePlayerDebuffToMaster (fromNo, target, rate, time, position.x, position.z, effectName, seId);
		}
	}
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの移動速度を上げるメソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SinglePlayerRunSpeedUpToTarget(int fromNo, int[] target, float rate, float time, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			PlayerController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(targetNo);
			if (setController != null && !setController.isDead()) {
				float realRate = ConvertSkillRate (rate);
				setController.SetSkillRunSpeedRate(realRate);
				setController.SetSkillRunSpeedTime(time);
				setController.SetSkillRunSpeedTimer(0);
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(targetNo);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの移動速度を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void MultiPlayerRunSpeedUpToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		float realRate = ConvertSkillRate (rate);
		this.SendPlayerRunSpeedUpEvent (fromNo, targetString, realRate, time, position, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの攻撃を上げるメソッド
	/// </summary>
	/// <param name="battleSide">Battle side.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	/// <param name="position">Position.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void PlayerPowerUpToTarget (BattleSide battleSide, int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (StaticGameVarbs.IsMultiPlay) {
			this.MultiPlayerPowerUpToTarget (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SinglePlayerPowerUpToTarget (fromNo, target, rate, time, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの攻撃を上げるメソッド シングル版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SinglePlayerPowerUpToTarget(int fromNo, int[] target, float rate, float time, string effectName, string seId)
	{
		bool isPlayEffect = false;
		for (int i = 0; i < target.Length; i++) {
			int targetNo = target [i];
			PlayerController setController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(targetNo);
			if (setController != null && !setController.isDead()) {
				float realRate = ConvertSkillRate (rate);
				setController.SetSkillPowerRate(realRate);
				setController.SetSkillPowerTime(time);
				setController.SetSkillPowerTimer(0);
				GameObject targetObj = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(targetNo);
				this.effectManager.StartEffect(effectName, targetObj.transform, false);
				isPlayEffect = true;
			}
		}

		if (isPlayEffect) {
			this.PlaySkillSe (seId);
		}
	}

	/// <summary>
	/// mm
	/// プレイヤーのターゲットの攻撃を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void MultiPlayerPowerUpToTarget(int fromNo, int[] target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		string targetString = this.GetNoJoinString (target);
		float realRate = ConvertSkillRate (rate);
		this.SendPlayerPowerUpEvent (fromNo, targetString, realRate, time, position, effectName, seId);
	}

	/// <summary>
	/// mm
	/// プレイヤーのターゲットの攻撃を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendPlayerPowerUpEvent (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.SendPlayerPowerUpEventToAll (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SendPlayerPowerUpEventToMaster (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの攻撃を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendPlayerPowerUpEventToMaster (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendBuffPlayerPowerUpToMaster (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの攻撃を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendPlayerPowerUpEventToAll (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendBuffPlayerPowerUpToAll (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの移動速度を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendPlayerRunSpeedUpEvent (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		if (this.photonManager.IsMeMasterClient()) {
			this.SendPlayerRunSpeedUpEventToAll (fromNo, target, rate, time, position, effectName, seId);
		} else {
			this.SendPlayerRunSpeedUpEventToMaster (fromNo, target, rate, time, position, effectName, seId);
		}
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの移動速度を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendPlayerRunSpeedUpEventToMaster (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendBuffPlayerRunSpeedUpToMaster (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// プレイヤーのターゲットの移動速度を上げるメソッド マルチ版
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="target">Target.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="time">Time.</param>
	private void SendPlayerRunSpeedUpEventToAll (int fromNo, string target, float rate, float time, Vector3 position, string effectName, string seId)
	{
		this.photonManager.SendBuffPlayerRunSpeedUpToAll (fromNo, target, rate, time, position.x, position.z, effectName, seId);
	}
	
	/// <summary>
	/// mm
	/// intの配列を連結した文字列へ変換するメソッド。
	/// 変換の向きは`int[]` -> `string`
	/// </summary>
	/// <param name="target">Target.</param>
	/// <returns>The no join string.</returns>
	private string GetNoJoinString (int[] target) {
		// The joined format is defined by the shared manager, and receivers must split it the same
		// way.
		return multiBattlePandoraBoxManager.GetNoJoinString(target);
	}
	
	/// <summary>
	/// Turns a configured rate into the value the controllers use; the formula is in the shared
	/// manager.
	/// </summary>
	private float ConvertSkillRate (float rate) {
		return multiBattlePandoraBoxManager.ConvertSkillRate(rate);
	}
	
	/// <summary>
	/// パンドラの箱を生成するメソッド。
	/// </summary>
	public void MakePandoraBox () {
		int no;
		// The shared manager picks the slot and grid first and returns the box number through
		// "no"; a false result means nothing is created, so both local dictionaries stay
		// unchanged.
		if(multiBattlePandoraBoxManager.MakePandoraBox(StaticGameVarbs.BattleInObjects, out no)){
			// The second argument is passed as a fixed 999; what that value means is decided
			// inside ModelCreator, not here.
			GameObject pandoraBoxObject = Toolbox.Get<ModelCreator>().CreatePandoraBoxModel (StaticGameVarbs.BattleInObjects.Map.PandoraBoxModelId, 999);
			PandoraBoxController pandoraBoxController = pandoraBoxObject.AddComponent<PandoraBoxController>();
			// The view controller wraps the shared controller for the same number, so its state
			// and grade are read from there.
			pandoraBoxController.multiBattlePandoraBoxController = multiBattlePandoraBoxManager.GetPandoraBoxController(no);
			pandoraBoxController.PandoraEffectCallback = RunPandoraEffect;
			pandoraBoxController.FakePandoraEffectCallback = FakeRunPandoraEffect;
			// Remove is the destroy callback, so a box drops out of all three dictionaries when
			// its controller reports destruction; calls after that with the same number will throw
			// in lookups that index directly.
			pandoraBoxController.PandoraDestroyCallback = this.Remove;
			// The grid for this number was written by MakePandoraBox above; reading it before that
			// call would throw KeyNotFoundException.
			Point pandoraBoxGrid = multiBattlePandoraBoxManager.pandoraBoxGridDictionary[no];
			Vector3 position = multiBattlePandoraBoxManager.stageManager.GetGridConverter().ConvertPosition(pandoraBoxGrid.x, pandoraBoxGrid.y);
			pandoraBoxObject.transform.position = position;
			
			//ディクショナリにオブジェクト、コントローラー等を格納する
			this.pandoraBoxObjectDictionary.Add(no, pandoraBoxObject);
			this.pandoraBoxControllerDictionary.Add(no, pandoraBoxController);
		}
	}
	
	/// <summary>
	/// とりあえず作成したパンドラの効果を格納したリストを取得するメソッド。
	/// </summary>
	/// <returns>The pandora box types.</returns>
	private List<PandoraBoxEffect> GetPandoraBoxEffectList () {
		// Builds one effect per configured box, in list order; an empty config gives an empty
		// list.
		List<PandoraBoxEffect> effectList = new List<PandoraBoxEffect> ();
		List<PandoraBoxData> pandoraBoxes = StaticGameVarbs.BattleInObjects.Pandora.PandoraBoxes;
		for(int i = 0; i < pandoraBoxes.Count; i++){
			PandoraBoxData data = pandoraBoxes[i];
			PandoraBoxEffect effect = new PandoraBoxEffect();
			effect.EffectName = data.EffectName;
			effect.EffectNum = data.CharaCount;
			effect.EffectPower = data.Power;
			effect.EffectTime = data.Duration;
			effect.EffectUnitNum = data.UnitCount;
			// Target, Result and GoodBad are cast straight to the enums, so config values must
			// match those numbers; for example, Result 5 is CharacterHeal.
			effect.PandoraBoxEffectRange = (PandoraBoxEffectRange)data.Target;
			effect.PandoraBoxEffectType = (PandoraBoxEffectType)data.Result;
			effect.PandoraBoxType = (PandoraBoxType)data.GoodBad;
			effect.EffectSeId = data.SoundId;
			effect.EffectCategory = data.Category;
			effectList.Add(effect);
		}
		return effectList;
	}

	/// <summary>
	/// サンプルのパンドラの箱の効果を取得するメソッド。
	/// </summary>
	/// <returns>The sample pandora effect list.</returns>
	private List<PandoraBoxEffect> GetSamplePandoraEffectList () {
		// This local list hides the field of the same name; the field is never set here.
		List<PandoraBoxEffect> pandoraList = new List<PandoraBoxEffect>();
		
		PandoraBoxEffect good1 = new PandoraBoxEffect();
		good1.PandoraBoxType = PandoraBoxType.Good;
		good1.PandoraBoxEffectType = PandoraBoxEffectType.CharacterHeal;
		good1.PandoraBoxEffectRange = PandoraBoxEffectRange.Player;
		good1.EffectPower = 200;
		good1.EffectNum = 4;
		good1.EffectName = targetHealEffect;
		
		PandoraBoxEffect good2 = new PandoraBoxEffect();
		good2.PandoraBoxType = PandoraBoxType.Good;
		good2.PandoraBoxEffectType = PandoraBoxEffectType.CharacterHeal;
		good2.PandoraBoxEffectRange = PandoraBoxEffectRange.Player;
		good2.EffectPower = 3000;
		good1.EffectNum = 4;
		good1.EffectName = targetHealEffect;
		
		
		PandoraBoxEffect bad1 = new PandoraBoxEffect();
		bad1.PandoraBoxType = PandoraBoxType.Bad;
		bad1.PandoraBoxEffectType = PandoraBoxEffectType.CharacterHeal;
		bad1.PandoraBoxEffectRange = PandoraBoxEffectRange.Enemy;
		bad1.EffectPower = 500;
		good1.EffectNum = 4;
		good1.EffectName = targetHealEffect;

		pandoraList.Add(bad1);
		pandoraList.Add(good1);
		pandoraList.Add(good2);

		return pandoraList;
	}

	/// <summary>
	/// mm
	/// スキルSE再生...メソッド
	/// </summary>
	/// <param name="soundId">Sound identifier.</param>
	private void PlaySkillSe(string soundId)
	{
		// A null or empty sound id plays nothing.
		if (!string.IsNullOrEmpty (soundId)) {
			// The id is mapped to an event name first; the sound plays at the camera's listener
			// point, not at the target.
			string seName = SoundNames.Instance.GetSkillSEEventName (soundId);
			Toolbox.Get<SoundManager>().PlaySe(seName, Toolbox.Get<SceneManager>().CurrentScene.Get<CameraManager>().ListenerPoint);
		}
	}

	/// <summary>
	/// アニメーションを一時停止
	/// </summary>
	public void PauseAnimation()
	{
		if(pandoraBoxControllerDictionary.Count == 0)	{ return;	}
		
		// Only the box keyed 1 is paused; other boxes keep animating, and if key 1 was removed
		// while others remain, this indexer throws.
		PandoraBoxController playerController = 
			(PandoraBoxController) pandoraBoxControllerDictionary[1];
		
		Animation animation = playerController.GetAnimation();
		
		foreach (AnimationState state in animation)
		{
			// Only enabled states that are moving forward are stopped, so states already stopped
			// or reversed are left as they are.
			if (state.enabled && (0 < state.speed))
			{
				state.speed = 0;
			}
		}
	}
	/// <summary>
	/// アニメーションを再開
	/// </summary>
	public void ResumeAnimation()
	{
		if(pandoraBoxControllerDictionary.Count == 0)	{ return;	}
		
		// Resumes only the box keyed 1, mirroring PauseAnimation, and throws the same way when key
		// 1 is absent but the dictionary is not empty.
		PandoraBoxController playerController = 
			(PandoraBoxController) pandoraBoxControllerDictionary[1];
		
		Animation animation = playerController.GetAnimation();
		
		foreach (AnimationState state in animation)
		{
			// Every state with speed 0 is set to 1, including ones that were at 0 before the
			// pause, and any earlier speed other than 1 is not restored.
			if (state.speed == 0)
			{
				state.speed = 1;
			}
		}
	}
}
