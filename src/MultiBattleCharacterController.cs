/*
 * Drives one battle character in a player-versus-player match: it turns taps on the map, enemies,
 * castles and heart machines into statuses, targets and route searches, and it also runs the
 * enemy-side AI tasks that pick targets and move or attack through the delegate fields. Route
 * requests follow one pattern: UpdateStartAndGoalPosition sets pStart and pGoal, then a
 * Start…RouteSync call queues the touch type and runs a synchronous search that avoids grids held
 * by same-side characters. Attacks build a DamageInfoBean with GetDamageBean and CalculateDamage
 * on the target, then hand it to the target's ApplyDamage delegate. Skills are chosen in
 * SetSkillTarget, which writes the target list into myParameter, and applied later by
 * OpenSkillPower, so that order must hold. AI behaviour is swapped by SwitchMode, which stacks a
 * temporary sub-task over the AI object created in SetAI.
 */
using System;
using UnityEngine;
using static BaseController;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 対人戦 キャラクター移動コントローラー
/// </summary>
public class MultiBattleCharacterController : MultiBattleBaseController
{
	//-------------------------------------------------
	// ! @name メンバ変数
	//-------------------------------------------------
	/// <summary>キャンセルまでの時間</summary>
	public const float CancelTrailTime = 3.0f;
	/// <summary>キャンセルまでの距離</summary>
	public const float CancelTrailDistance = 3.0f;

	/// <summary>
	/// Same object as baseParam once SetCharacterParameter has run; most per-character state
	/// (targets, grid position, HP, skill targets) is read and written through it.
	/// </summary>
	public CharacterParameter myParameter;
	/// <summary>
	/// Invoked by another controller's DoAttack with the bean built against this character; it must
	/// be assigned before any attack reaches this character, since it is called without a null
	/// check.
	/// </summary>
	public Action<DamageInfoBean> ApplyDamage;

	public ActionType currentAction = ActionType.None;		// 自分が今何をしているか
	public bool isTouched = false;							// タッチされた場合

	public TouchType touchType;								// USER入力タイプ

	public bool sendFinishOpenEvent = false;

	//スキルを使ったかフラグ
	public bool usedSkill = false;

	/// <summary>
	/// Called by OpenSkillPower for attack skills: 01 receives the first skill target number, 02
	/// the skill with the whole target list, 03 the skill alone; none is null-checked before the
	/// call.
	/// </summary>
	public Action<int> SkillDamageEvent01 = null;
	public Action<CharacterSkill, List<int>> SkillDamageEvent02 = null;
	public Action<CharacterSkill> SkillDamageEvent03 = null;

	public AIEnemyCharacter m_ai;
	public AIMode m_aiMode;

	/// <summary>強制移動キャンセル用タイマー</summary>
	public float cancelTrailTimer;
	/// <summary>強制移動キャンセル用距離</summary>
	public float cancelTrailDistance;

	//メンバ変数：索敵フレーム数
	public int searchTargetFrame = 60;
	//メンバ変数：索敵フレーム管理カウンタ
	public int searchTargetFrameCounter = 1;

	//溶岩路対策のための追加城径路
	private List<Point> additionalCastleGridList = new List<Point>();

	//メンバ変数：方向転換フレーム数
	public int waitTurnFrame = 20;
	//メンバ変数：方向転換フレーム管理カウンタ
	public int waitTurnFrameCounter = 1;

	//メンバ変数：死亡演出時間フレーム数
	public int waitDestructFrame = 95;
	//メンバ変数：死亡演出時間管理カウンタ
	public int waitDestructCounter = 1;

	/// 強制移動キャンセル用判定開始座標
	public Vector3 trailStartPosition = Vector3.zero;
	/// 強制移動キャンセル用判定条件
	public CancelTrailCondition cancelTrailCondition = CancelTrailCondition.Distance;

#region AI制御用タスク
	/// <summary>プレイヤー心臓機への攻撃タスク内部で呼び出されます</summary>
	public Action<int> RunAttackTargetPlayerHeartMachine;
	/// <summary>プレイヤーキャラクターへの攻撃タスク内部で呼び出されます</summary>
	public Action<int> RunAttackTargetPlayerCharacter;
	/// <summary>プレイヤー城への攻撃タスク内部で呼び出されます</summary>
	public Action RunAttackTargetPlayerCastle;
	/// <summary>立ち往生を回避する</summary>
	public Action RunMoveToCenterForStay;
	/// <summary>プレイヤー心臓機への移動タスク内部で呼び出されます</summary>
	public Action<Point> RunMoveToTargetPlayerHeartMachine;
	/// <summary>プレイヤーキャラクターへの移動タスク内部で呼び出されます</summary>
	public Action<int, Point> RunMoveToTargetPlayerCharacter;
	/// <summary>プレイヤー城への移動タスク内部で呼び出されます</summary>
	public Action<Point> RunMoveToTargetPlayerCastle;
	/// <summary>対象の開始地点への移動タスク内部で呼び出されます</summary>
	public Action<Point> RunMoveToTargetStartGrid;
	/// <summary>パトロール先への移動タスク内部で呼び出されます</summary>
	public Action<Point> RunMoveToTargetPatrolPoint;
	/// <summary>防衛対象への移動タスク内部で呼び出されます</summary>
	public Action<Point> RunMoveToTargetCharacterForDefence;
	/// <summary>建築対象への移動タスク内部で呼び出されます</summary>
	public Action<Point> RunBuildTargetHeart;
	/// <summary>対象心臓機への移動タスク内部で呼び出されます</summary>
	public Action<Point> RunMoveToTargetHeart;

	/// <summary>復活タスク内部で呼び出されます</summary>
	public Action Revive;
	/// <summary>召喚処理内部で呼び出されます</summary>
	public Func<int, bool> RunSummon;
	/// <summary>城へのダメージ処理</summary>
	public Action<int> DamagePlayerCastle;
	/// <summary>心臓機へのダメージ処理</summary>
	public Action<int, int> DamagePlayerHeartMachine;
#endregion

	/// <summary>
	/// Mode stored in m_aiMode; SwitchMode compares against it and chooses which temporary thinking
	/// task to push.
	/// </summary>
	public enum AIMode
	{
		Normal,		///< 通常
		Building,	///< 建築
		Defense,	///< 防衛
		FinalSprint,///< 進軍
		Stay,		///< 待機
	}

	/// <summary>
	/// Stored as the top-priority action by the force-move helpers, for example AttackCastle by
	/// ForceMoveToEnemyCastle_ and AttackEnemy by ForceTrailEnemy_.
	/// </summary>
	public enum ActionType {
		None				= 0,
		AttackCastle		= 1,
		AttackEnemy			= 2,
		AttackHeartMachine	= 3,
		BuildHeartMachine	= 4,
		ResumeBuildHeartMachine	= 5,
	}

	// 強制移動キャンセル判定条件
	public enum CancelTrailCondition {
		Time,	// 時間
		Distance,	// 距離
	}

	//-------------------------------------------------
	// ! @name キャラクターパラメータ系処理
	//-------------------------------------------------
	public void SetCharacterParameter(CharacterParameter param) {
		// Both references point to the same parameter object, so HP or box ids written through
		// baseParam (MultiOpenPandoraBox_, IsCrisis) are seen through myParameter too.
		this.baseParam = param;
		this.myParameter = param;
	}

	public WeaponParameter GetMyWeapon()
	{
		// Looks the weapon up by this character's number in characterManager; GetPlayerWeapon and
		// GetEnemyWeapon do the same against playerManager and enemyManager.
		return this.characterManager.GetCharacterWeapon(myNo);
	}

	/// <summary>
	/// 攻撃処理
	/// </summary>
	public BaseController.DamageInfoBean DoAttack()
	{
		// Builds the damage first and only then looks the target up again to deliver it, so a null
		// bean (no valid target) means nothing is applied and null is returned.
		DamageInfoBean damageBean = GetDamageBean();
		if(damageBean != null) {
			MultiBattleCharacterController targetCharacter = targetCharacterManager.GetCharacterController(myParameter.GetTargetCharacterNo());
			targetCharacter.ApplyDamage(damageBean);
			return damageBean;
		}
		return null;
	}

	/// <summary>
	/// ダメージ情報取得
	/// </summary>
	public DamageInfoBean GetDamageBean()
	{
		// Both the controller and the parameter of the current target are fetched by the same
		// target number; a missing one, a dead target or a target in the skill-opening status
		// yields null.
		MultiBattleCharacterController targetCharacter = targetCharacterManager.GetCharacterController(myParameter.GetTargetCharacterNo());
		CharacterParameter targetCharacterParameter = targetCharacterManager.GetCharacterParameter(myParameter.GetTargetCharacterNo());
		if (null != targetCharacter && null != targetCharacterParameter && !targetCharacter.isDead()) {
			// 開いてるキャラクターは死んでることになっているので、死亡判定で弾かれる
			if (BaseStatus.IsOpeningSkill(targetCharacter.GetStatus()))
				return null;

			// The level bonus depends on both grids and this character's range type, and the
			// special rate on the weapon data against the target's unit size.
			WeaponParameter weapon = GetMyWeapon();
			UnitData.SIZE targetSize = targetCharacter.GetIndividualUnitManager().unitData.Size;
			float attackLevelBonus = GetLevelAttackBonus(myParameter.GetGridPosition(), targetCharacterParameter.GetGridPosition(), GetRangeType());
			float specialAttackRate = GetSpecialAttackRate(weapon.GetData(), targetSize);
			// Fixed arguments: attackNum 1, ability rate 1.0, unit composition rate 1.0, and no
			// attacker sizes in the params array.
			DamageInfoBean damageBean = targetCharacter.CalculateDamage(weapon.GetAttackType(), GetAttack(), 1, myNo,
				attackLevelBonus, skillPowerRate, 1.0f, specialAttackRate, 1.0f, PandoraAttackRate);
			return damageBean;
		}
		return null;
	}

	/// <summary>
	/// ダメージ処理
	/// </summary>
	public DamageInfoBean CalculateDamage(
		WeaponParameter.AttackType attackType, int attack, int attackNum, int fromNo,
		float attackLevelBonusRate, float attackSkillRate, float attackAbilityRate, float specialAttackRate,
		float attackUnitCompRate, float attackPandoraRate, params UnitData.SIZE[] attackFromSize)
	{
		// Runs the per-unit calculation attackNum times and sums the results; with attackNum 0 the
		// result has zero character damage and an empty unit dictionary.
		int characterDamage = 0;
		Dictionary<int, int> unitDamage = new Dictionary<int, int>();	// 個々のユニットへのダメージ

		for(int i=0; i<attackNum; i++) {
            IndividualUnitManager.UnitDamageBean unitDamageBean = this.indivUnitManager.CalcUnitDamage(attackType, attack,
                attackLevelBonusRate, attackSkillRate, attackAbilityRate, specialAttackRate, attackUnitCompRate, attackPandoraRate, attackFromSize);

            // Merges each pass into one total per unit key, e.g. pass one {3:10} and pass two
            // {3:5, 4:7} give {3:15, 4:7}.
            foreach (KeyValuePair<int, int> dic in unitDamageBean.unitDamageDict) {
                if(unitDamage.ContainsKey(dic.Key)) {
                    unitDamage[dic.Key] += dic.Value;
                } else {
                    unitDamage.Add(dic.Key, dic.Value);
                }
            }
            // The character itself only takes damage on passes where the unit calculation flags
            // it, using that pass's characterOrder and this character's defence and skill and
            // pandora defence rates.
            if (unitDamageBean.isCharacterDamage) {
                float weightRate = 1.0f;
                int damage = DamageCalculator.CalculateAttackDamage(attackType, attack, unitDamageBean.characterOrder,
                    GetDefense(), attackLevelBonusRate, attackSkillRate, this.skillDefenseRate, attackAbilityRate,
                    weightRate, 1.0f, 1.0f, 1.0f, attackPandoraRate, this.PandoraDefenseRate);
                characterDamage += damage;
            }
        }
        // FromNo records the attacker's number so the receiver can tell who dealt the damage.
        return new BaseController.DamageInfoBean() { FromNo = fromNo, CharacterDamage = characterDamage, UnitDamage = unitDamage };
    }

	public bool SetAttackTarget(Vector3 currentPosition, Point currentGrid) {
		// A living enemy castle in range wins over characters: status 30 is set and the method
		// returns before any character is searched.
		if(IsCastleAlive(this.targetBattleSide)) {
			if(IsCharacterCastleInAttackRange(currentPosition, currentGrid, (int)GetAttackRange(), this.targetBattleSide)) {
				ChangeStatus(30);
				this.centerGridPosition = this.gridConverter.ConvertPosition(currentGrid);
				return true;
			}
		}

		// Only a positive number counts as a found character; zero or a negative result falls
		// through to false without touching status or target.
		int targetNo = GetNearestCharacterId(currentPosition, currentGrid, (int)GetAttackRange(), GetRangeType(), this.targetBattleSide);
		if(targetNo > 0) {
			ChangeStatus(15);
			// The grid centre is taken from the current grid so the character settles at that spot
			// while attacking.
			this.centerGridPosition = this.gridConverter.ConvertPosition(currentGrid);
			myParameter.SetTargetCharacterNo(targetNo);
			return true;
		}
		return false;
	}

	public void StartSearchPlayerNsRouteSync(Point start, Point goal, TouchType type, bool ignoreEnemy=false) {
		// Unless told to ignore enemies, pGoal is replaced by the grid of the nearest opposing
		// character between start and goal; the search below is still given the goal argument.
		if(ignoreEnemy == false) {
			Point? nearGoal = GetNearestCharacterGrid(start.x, start.y, goal.x, goal.y, targetBattleSide);
			if(nearGoal != null) {
				this.pGoal = nearGoal.Value;
			}
		}

		// The touch type is queued before the search so it lines up with the route produced by
		// this request.
		this.touchQueue.Enqueue(type);

		// Grids held by same-side characters are passed to the search as the shield list for the
		// route.
		List<Point> shieldGridList = GetCharacterPointListFrom(this.battleSide, true);

		SearchNsRouteSync(start, goal, shieldGridList);
		// After the synchronous search the searching flag is cleared and the frame counter
		// restarts at 1.
		this.isSearchingRoot = false;
		this.searchRootFrameCount = 1;

	}

	public void SearchPlayerNsRouteSync(Point start, Point goal, TouchType type)
	{
		// A route is searched only when the goal grid has a direction in the simple map and pGoal
		// differs from the current grid, so callers must set pGoal first through
		// UpdateStartAndGoalPosition.
		nsRouteSearch.Direction direction = this.gridMap.GetSimpleMap().GetDirection(this.gridMap.GetSimpleMap().GetIndex(goal.x, goal.y));
		if (direction != nsRouteSearch.Direction.None && this.pGoal != this.myParameter.GetGridPosition()) {
			this.StartSearchPlayerNsRouteSync(start, goal, type);
		}
	}

	public void MultiMove(TouchType type, Point goal) {
		// Records the touch so other code can see that this move came from a user tap.
		this.touchType = type;
		this.isTouched = true;
		// The world position is turned into a grid to update pStart and pGoal, which the search
		// call then reads.
		UpdateStartAndGoalPosition(gridConverter.ConvertGridPosition(position), goal);
		SearchPlayerNsRouteSync(this.pStart, this.pGoal, this.touchType);
	}

	public Point? GetEmptyTargetGridFromTapGrid(Vector3 position, Point current, Point tapPoint, int range) {
		// If nothing is free within range, one more ring is tried, e.g. range 1 falls back to
		// range 2; null means neither pass found a grid.
		Point? nearGoal = GetNearestEmptyTargetGrid(position, current, tapPoint, range, this.gameSide, false);
		if(nearGoal == null) {
			nearGoal = GetNearestEmptyTargetGrid(position, current, tapPoint, range + 1, this.gameSide, false);
		}
		return nearGoal;
	}

	public Point? GetEmptyTargetHeartMachineGrid(Vector3 position, Point current, Point target, int range, WeaponParameter.RangeType rangeType)
	{
		// Result is null when no free plane grid around the target passes the filters in
		// GetShortestTargetHeartMachineGrid.
		Point? nearGoal = GetShortestTargetHeartMachineGrid(position, current, target, range, rangeType, this.gameSide);
		if (nearGoal == null)
			nearGoal = GetShortestTargetHeartMachineGrid(position, current, target, range, rangeType, this.gameSide);
		return nearGoal;
	}

	public Point OrderMoveToTargetGrid_(Vector3 position, Point current, Point target, TouchType touchType)
	{
		Point? nearGoal = null;
		// 目的地が空なしでない場合は移動先を変更する
		if(!gridMap.Get(target.x, target.y).IsPlane()) {
			// A tapped grid that is not plane is swapped for an empty grid near it; a null result
			// keeps the tapped grid as the goal.
			nearGoal = GetEmptyGridWhenTappedNoneGrid(position, current, target);
		}

		// The same choice is used for the move and for the return value, so callers learn where
		// the character is really heading.
		MoveTo_(position, (nearGoal == null) ? target : nearGoal.Value, touchType);

		return (nearGoal == null) ? target : nearGoal.Value;
	}

	public Point? GetEmptyTargetEnemyCastleGrid(Vector3 position, Point current, Point tapPoint, int range)
	{
		// Tapping the castle itself rarely yields a free grid, so the fallback starts one column
		// lower, e.g. tap (10,5) retries from (9,5).
		Point? nearGoal = GetNearestEmptyTargetGrid(position, current, tapPoint, range, this.gameSide, false);
		if (nearGoal == null) {	//タップされた場合所詮城は空なしなので,もうちょっと外から攻撃させようとする
			Point temp = new Point(tapPoint.x - 1, tapPoint.y);
			nearGoal = GetNearestEmptyTargetGrid(position, current, temp, range, this.gameSide, false);
		}
		return nearGoal;
	}

	public Point? GetShortestTargetCastleGrid(Vector3 position, Point current, int range, BattleSide targetGameSide) {
		// The surrounding grid list is built once and kept in additionalCastleGridList; later
		// calls reuse it whatever range or side they pass.
		if(this.additionalCastleGridList.Count == 0) {
			// Picks the castle grid list of the side under attack.
			List<Grid> castleGridList = (targetGameSide == BattleSide.Enemys) ? this.gridMap.EnemyCastleGridList : this.gridMap.PlayerCastleGridList;

			// 城周辺の範囲を取得する
			int minX = int.MaxValue;
			int minY = int.MaxValue;
			int maxX = int.MinValue;
			int maxY = int.MinValue;
			// Finds the castle grid with the smallest X+Y; minY keeps that sum and minX its index
			// in the list, and a strict comparison keeps the first grid on a tie.
			for(int i=0; i<castleGridList.Count; i++) {
				int sum = castleGridList[i].X + castleGridList[i].Y;
				if(sum < minY) {
					minY = sum;
					minX = i;
				}
			}
			// The same scan for the largest X+Y, with maxY holding the sum and maxX the index.
			for(int i=0; i<castleGridList.Count; i++) {
				int sum = castleGridList[i].X + castleGridList[i].Y;
				if(sum > maxY) {
					maxY = sum;
					maxX = i;
				}
			}

			Grid minGrid = castleGridList[minX];
			Grid maxGrid = castleGridList[maxX];

			// 城周辺判定グリッド取得
			for(int i=0; i<2 + range * 2; i++) {
				// Columns start range grids left of minGrid; the loop covers 2 + 2*range columns,
				// e.g. range 1 and minGrid (10,10) gives X 9 to 12.
				int gridX = minGrid.X - range + i;
				int gridY = minGrid.Y - range;

				// Rows start range grids above minGrid and cover 4 + 2*range rows, so range 1
				// gives Y 9 to 14 and 24 candidate grids in all.
				for(int j=0; j<4 + range * 2; j++) {
					int targetGridX = gridX;
					int targetGridY = gridY + j;

					// Grids off the map come back null and are skipped, as are grids the map marks
					// unreachable.
					Grid grid = this.gridMap.Get(targetGridX, targetGridY);
					if(grid == null) continue;
					if(grid.IsReachable() == false) continue;

					this.additionalCastleGridList.Add(new Point(targetGridX, targetGridY));
				}
			}
		}

		// From the cached grids, the one nearest the current grid according to the search table is
		// returned, or null if none qualifies.
		Point? nearGrid = GetShortestDistanceGridWithSearchTable(current, this.additionalCastleGridList);
		return nearGrid;
	}

	//メンバ関数：ターゲットのグリッドに一番近い空グリッドを取得する
	public Point? GetShortestTargetHeartMachineGrid(Vector3 position, Point current, Point target, int range, WeaponParameter.RangeType rangeType, GameSide side)
	{
		// Fills the shared aroundGridList field with grids within range of the target;
		// GetRespawnGrid reuses the same list, so its contents belong to the latest caller.
		this.gridMap.GetAroundGridPosition(this.aroundGridList, target.x, target.y, range);

		// Positions of the given side's characters; any candidate grid equal to one of them is
		// dropped.
		var characters = GetAllCharacterGridList(side);
		var grids = new List<Point>();

		foreach(Point around in aroundGridList) {
			Grid grid = this.gridMap.Get(around.x, around.y);
			// Only existing plane grids can be a destination.
			if(grid == null || !grid.IsPlane()) {
				continue;
			}

			Grid targetGrid = this.gridMap.Get(target.x, target.y);
			if(targetGrid == null) {
				continue;
			}
			// A near-range weapon may only attack from a grid at the same level as the target
			// grid.
			if(rangeType == WeaponParameter.RangeType.Near && targetGrid.Level != grid.Level) {
				continue;
			}

			bool isHit = true;		//他のキャラクターがいない場合はTrue

			// 他のキャラクターがいるグリッドは除外する
			foreach (Point g in characters) {
				if(around == g) {
					isHit = false;
					break;
				}
			}

			if(isHit) {
				grids.Add(around);
			}
		}

		// Returns the nearest remaining grid by the search table, or null if the filters removed
		// all of them.
		Point? nearGrid = GetShortestDistanceGridWithSearchTable(current, grids);

		return nearGrid;
	}

	/// <summary>
	///  敵城への強制移動
	/// </summary>
	/// <param name="goal">目的地grid</param>
	/// <param name="position">自分(キャラクター)のposition</param>
	/// <param name="current">自分(キャラクター)のgrid</param>
	/// <param name="effectOn">エフェクト表示</param>
	/// <returns>実際に移動が始まったか</returns>
	protected bool ForceMoveToEnemyCastle_(Point? goal, Vector3 position, Point current, bool effectOn = true)
	{
		// No goal means nothing is changed and the caller learns that no move started.
		if (goal == null)
			return false;

		// Already on the goal grid: switch to status 30 right away and centre on this grid instead
		// of searching a route.
		if (current == goal.Value) {
			ChangeStatus(30);
			this.centerGridPosition = new Vector3(this.gridMap.GetGridCenterPositionX(current.x), 0, this.gridMap.GetGridCenterPositionY(current.y));
		} else {
			// Otherwise status 38 with a double-touch route; this variant skips the direction
			// check that SearchPlayerNsRouteSync performs.
			ChangeStatus(38);
			UpdateStartAndGoalPosition(position, goal.Value);
			StartSearchPlayerNsRouteSync(this.pStart, this.pGoal, TouchType.Double);
		}
		// 情報をセットする
		this.myParameter.SetTopPriorityActionType(ActionType.AttackCastle);
		// Top priority is recorded on both branches, so the castle stays the goal while the
		// character is on its way.
		return true;
	}

	/// <summary>
	/// 敵への強制移動
	/// </summary>
	/// <param name="goal">目的地grid</param>
	/// <param name="position">自分(キャラクター)のposition</param>
	/// <param name="current">自分(キャラクター)のgrid</param>
	protected void ForceTrailEnemy_(Point? goal, Vector3 position, Point current, int range, int eneNo)
	{
		// The enemy number is stored as both damaged and target enemy before the goal is checked,
		// so it is kept even when no trail point was found.
		this.myParameter.SetDamagedEnemyNo(eneNo);
		this.myParameter.SetTargetEnemyNo(eneNo);

		// With a goal, the trail point is saved and the character either attacks from here (status
		// 15) or starts moving (status 37).
		if (goal != null) {
			this.myParameter.SetTrailTargetPoint(goal.Value);
			if (current == goal.Value) {
				ChangeStatus(15);
				this.centerGridPosition = new Vector3(this.gridMap.GetGridCenterPositionX(current.x), 0, this.gridMap.GetGridCenterPositionY(current.y));
			} else {
				ChangeStatus(37);
				// Uses the grid overload of UpdateStartAndGoalPosition and the checked search, so
				// the move may not start if the goal grid has no direction.
				UpdateStartAndGoalPosition(current, goal.Value);
				SearchPlayerNsRouteSync(this.pStart, this.pGoal, TouchType.Single);
			}
		}

		// Priority and forced-move enemy are set in every case, even when goal was null.
		this.myParameter.SetTopPriorityActionType(ActionType.AttackEnemy);
		this.myParameter.SetForceMoveToEnemyNo(eneNo);
	}

	/// <summary>
	/// 敵心臓への強制移動
	/// </summary>
	/// <param name="goal">目的地grid</param>
	/// <param name="position">自分(キャラクター)のposition</param>
	/// <param name="current">自分(キャラクター)のgrid</param>
	/// <returns>実際に移動が始まったか</returns>
	protected bool ForceMoveToEnemyHeartMachine_(Point? goal, Vector3 position, Point current, Point tapPoint)
	{
		if (goal == null)
			return false;

		if (current == goal.Value) {
			ChangeStatus(40);
			this.centerGridPosition = new Vector3(this.gridMap.GetGridCenterPositionX(current.x), 0, this.gridMap.GetGridCenterPositionY(current.y));
		} else {
			ChangeStatus(38);
			UpdateStartAndGoalPosition(position, goal.Value);
			StartSearchPlayerNsRouteSync(this.pStart, this.pGoal, TouchType.Double);
		}

		// Heart number 0 is stored when no enemy heart machine sits on the tapped grid.
		int enemyHeartNo = 0;
		Dictionary<int, Point> enemyHeartGrids = targetCharacterHeartMachineManager.GetHeartMachinesGridPositions();
		// Finds the heart machine whose grid matches the tapped grid exactly; the first match ends
		// the loop.
		foreach(KeyValuePair<int, Point> kv in enemyHeartGrids) {
			if(kv.Value == tapPoint) {
				enemyHeartNo = kv.Key;
				break;
			}
		}

		// 情報をセットする
		myParameter.SetTopPriorityActionType(ActionType.AttackHeartMachine);
		myParameter.SetForceMoveToEnemyHeartNo(enemyHeartNo);
		return true;
	}
	/// <summary>
	/// Same arrive-or-route pattern as the other force moves, using status 39 on arrival and 38 on
	/// the way; afterwards the tapped stray-heart grid and the chosen goal are stored, and it
	/// returns false without any change when goal is null.
	/// </summary>
	protected bool ForceMoveToStrayHeart_(Point? goal, Vector3 position, Point current, Point tapPoint)
	{
		if (goal == null)
			return false;

		if (current == goal.Value) {
			ChangeStatus(39);
			this.centerGridPosition = new Vector3(this.gridMap.GetGridCenterPositionX(current.x), 0, this.gridMap.GetGridCenterPositionY(current.y));
		} else {
			ChangeStatus(38);
			UpdateStartAndGoalPosition(position, goal.Value);
			StartSearchPlayerNsRouteSync(this.pStart, this.pGoal, TouchType.Double);
		}

		// 情報をセットする
		myParameter.SetForceMoveToStrayHeartGird(tapPoint);
		myParameter.SetForceMoveToStrayHeartGoal(goal);
		return true;
	}

	/// <summary>
	/// 敵への攻撃をすでにしているユニットのステータスを変える
	/// </summary>
	public void SwapUnitStatusToAttackEnemyHeartMachine(int heartNo) {
		// Only active units are changed; units already attacking this same heart machine keep
		// their state.
		List<int> unitIndexList = indivUnitManager.GetActiveIndexList();
		foreach(int no in unitIndexList) {
			MultiBattleUnitController unitController = indivUnitManager.GetUnitController(no);
			UnitParameter unitParameter = unitController.GetUnitParameter();

			if(BaseStatus.IsAttackingEnemyHeartMachine(unitController.GetStatus()) &&
				unitParameter.GetTargetHeartMachineId() == heartNo) {
				continue;
			}

			// The enemy target is cleared so the unit's only target is the heart machine.
			unitParameter.SetTargetEnemyId(-1);
			unitParameter.SetTargetHeartMachineId(heartNo);

			// The unit's current status is passed in so SwapAttackStatus can move from it to
			// status 21.
			unitController.SwapAttackStatus(unitController.GetStatus(), 21);
		}
	}

	/// <summary>
	/// 敵への攻撃をすでにしているユニットのステータスを変える
	/// </summary>
	public void SwapUnitStatusToAttackEnemy(int eNo) {
		// Units already attacking this same enemy are skipped; the rest get the enemy id and a
		// swap toward status 4.
		List<int> unitIndexList = indivUnitManager.GetActiveIndexList();
		foreach(int no in unitIndexList) {
			MultiBattleUnitController unitController = indivUnitManager.GetUnitController(no);
			UnitParameter unitParameter = unitController.GetUnitParameter();

			if(BaseStatus.IsAttackingEnemy(unitController.GetStatus()) &&
				unitParameter.GetTargetEnemyId() == eNo) {
				continue;
			}
			unitParameter.SetTargetEnemyId(eNo);

			unitController.SwapAttackStatus(unitController.GetStatus(), 4);
		}
	}

	/// <summary>
	/// 敵城への攻撃をユニットにさせる
	/// </summary>
	public void SwapUnitStatusToAttackEnemyCastle() {
		// Any unit already attacking the castle is left alone; the rest lose enemy and heart
		// targets and swap toward status 16.
		List<int> unitIndexList = indivUnitManager.GetActiveIndexList();
		foreach(int no in unitIndexList) {
			MultiBattleUnitController unitController = indivUnitManager.GetUnitController(no);
			UnitParameter unitParameter = unitController.GetUnitParameter();
			if(BaseStatus.IsAttackingEnemyCastle(unitController.GetStatus())) {
				continue;
			}

			unitParameter.SetTargetEnemyId(-1);
			unitParameter.SetTargetHeartMachineId(-1);

			unitController.SwapAttackStatus(unitController.GetStatus(), 16);
		}
	}

	/// <summary>
	/// 敵に関する情報を消す
	/// </summary>
	public void ClearTargetEnemyInfo()
	{
		// Clears only the damaged and target enemy numbers; the forced-move data is cleared
		// separately with ClearAllTargetEnemyInfo.
		this.myParameter.ClearDamagedEnemyNo();
		this.myParameter.ClearTargetEnemyNo();
	}

	/// <summary>
	/// 移動命令
	/// </summary>
	public void MoveTo_(Vector3 position, Point goal, TouchType touchType)
	{
		// Sets pStart and pGoal first, because the search call reads pGoal for its direction
		// check.
		UpdateStartAndGoalPosition(position, goal);

		SearchPlayerNsRouteSync(this.pStart, this.pGoal, touchType);
	}

	/// <summary>
	/// 城・心臓機以外を押したことによるイベント
	/// </summary>
	/// <returns>移動開始グリッド</returns>
	protected System.Nullable<Point> DoTapMapEventBase01_(Vector3 position, Point tapPoint, Point myGrid, TouchType type)
	{
		// タップした場所に対する移動と攻撃を同時に行うとき 1マス目から探し始める
		int rangeSearchMaxNum = 10;
		// Rings grow from 1 to 10 and stop at the first ring with a free grid, e.g. empty rings 1
		// and 2 and a hit in ring 3 stop at 3.
		Point? nearGoal = null;
		for(int i = 1; i <= rangeSearchMaxNum; i++)
		{
			nearGoal = GetShortestDistanceAndEmptyTargetGrid(position, myGrid, tapPoint, i, gameSide);
			if (nearGoal != null)
				break;
		}

		// With no free grid within 10 rings nothing is cleared or moved.
		if (nearGoal == null)
			return null;

		// 立ち止まって待つ時に初期化する
		ClearTargetEnemyInfo();

		// Enemy info is cleared before moving and all forced-move info after, so a plain map tap
		// overrides any earlier forced target.
		MoveTo_(position, nearGoal.Value, type);

		//強制移動は解除する。
		this.myParameter.ClearAllTargetEnemyInfo();

		return nearGoal;
	}

	protected System.Nullable<Point> DoTapMapEventBase02_(Vector3 position, Point tapPoint, Point myGrid, TouchType type)
	{
		//走っている最中に、一回止まって、再度動くために処理
		Point? nearGoal = GetEmptyGridWhenTappedNoneGrid(position, myGrid, tapPoint);
		// Nothing is cleared or moved when no empty grid is found near the tap.
		if (nearGoal.HasValue) {
			// 立ち止まって待つ時に初期化する
			ClearTargetEnemyInfo();

			MoveTo_(position, nearGoal.Value, type);

			//強制移動は解除する。
			this.myParameter.ClearAllTargetEnemyInfo();
		}
		return nearGoal;
	}

	protected void DoTapMapEventBase03_(Vector3 position, Point tapPoint, TouchType type)
	{
		// 立ち止まって待つ時に初期化する
		ClearTargetEnemyInfo();

		// Moves straight to the tapped grid without looking for a free grid.
		MoveTo_(position, tapPoint, type);

		//強制移動は解除する。
		this.myParameter.ClearAllTargetEnemyInfo();
	}

	/// <summary>
	/// 心臓機を押すことによるイベント
	/// </summary>
	public void DoTapHeartMachineEventBase01(Vector3 position, int heartNo)
	{
		// 一回、強制移動できるかどうかを計算する必要がある
		this.myParameter.SetTargetHeartNo(heartNo);
		// Keeps the current status as the starting point and swaps toward status 21 for the
		// character.
		SwapAttackStatus(this.currentStatus, 21);

		// The units are retargeted onto the same heart machine.
		SwapUnitStatusToAttackEnemyHeartMachine(heartNo);
	}


	public Vector3 DoTapHeartMachineEventBase02(Vector3 position, Point myGrid, int heartNo)
	{
		// Used when the heart machine can be attacked from here: status 40, centred on the current
		// grid.
		this.myParameter.SetTargetHeartNo(heartNo);
		ChangeStatus(40);
		this.centerGridPosition = new Vector3(this.gridMap.GetGridCenterPositionX(myGrid.x), 0, this.gridMap.GetGridCenterPositionY(myGrid.y));
		// The heart number is also stored as reserved and the units are set idle; the returned
		// centre is where the character settles.
		this.myParameter.SetReservedAttackHeartMachineNo(heartNo);
		OrderUnitToIdle();
		return this.centerGridPosition;
	}

	protected System.Nullable<Point> DoTapHeartMachineEventBase03_(Vector3 position, Point tapPoint, Point myGrid, int range, WeaponParameter.RangeType rangeType)
	{
		// Finds a free grid within weapon range of the tapped heart machine, then starts the
		// forced move; a null goal makes that call return without changes.
		Point? nearGoal = GetEmptyTargetHeartMachineGrid(position, myGrid, tapPoint, range, rangeType);
		ForceMoveToEnemyHeartMachine_(nearGoal, position, myGrid, tapPoint);
		return nearGoal;
	}

	public void DoTapStrayHeartEventBase01(Vector3 position, Point tapPoint, Point myGrid, TouchType type)
	{
		// The three attack span counters restart at 1 so no earlier attack timing carries over.
		attackEnemySpanFrameCount = 1;
		attackCastleSpanFrameCount = 1;
		attackHeartMachineSpanFrameCount = 1;
		// 一回、強制移動できるかどうかを計算する必要がある
		ChangeStatus(39);
		this.centerGridPosition = new Vector3(this.gridMap.GetGridCenterPositionX(myGrid.x), 0, this.gridMap.GetGridCenterPositionY(myGrid.y));
		myParameter.SetForceMoveToStrayHeartGird(tapPoint);
		// The goal is the character's own grid because it already stands where it can act on the
		// stray heart.
		myParameter.SetForceMoveToStrayHeartGoal(myGrid);
		OrderUnitToIdle();
	}

	protected System.Nullable<Point> DoTapStrayHeartEventBase02_(Vector3 position, Point tapPoint, Point myGrid)
	{
		// Searches range 1 and, through GetEmptyTargetGridFromTapGrid, range 2 as a fallback.
		Point? nearGoal = GetEmptyTargetGridFromTapGrid(position, myGrid, tapPoint, 1);
		ForceMoveToStrayHeart_(nearGoal, position, myGrid, tapPoint);
		return nearGoal;
	}

	/// <summary>
	/// 敵を押すことによるイベント
	/// </summary>
	/// <param name="position">自分のポジション</param>
	public void DoTapEnemyEventBase01(Vector3 position, int enemyNo)
	{
		// 一回、強制移動できるかどうかを計算する必要がある
		this.myParameter.SetTargetEnemyNo(enemyNo);
		// Keeps the current status as the starting point and swaps toward status 4; the units are
		// then retargeted to the same enemy.
		SwapAttackStatus(this.currentStatus, 4);

		SwapUnitStatusToAttackEnemy(enemyNo);
	}

	public void DoTapEnemyEventBase02(Vector3 position, int enemyNo)
	{
		this.myParameter.SetTargetEnemyNo(enemyNo);
		ChangeStatus(15);
		// The grid is derived from the world position, and the character settles at that grid's
		// centre in status 15.
		Point myGrid = this.gridConverter.ConvertGridPosition(position);
		this.centerGridPosition = new Vector3(this.gridMap.GetGridCenterPositionX(myGrid.x), 0, this.gridMap.GetGridCenterPositionY(myGrid.y));
	}

	public void ChangeStateToAttackEnemy(Vector3 position, int enemyNo)
	{
		// ステータス計算
		ChangeStatus(4);
		// Sets status 4 before recording the enemy.
		this.myParameter.SetTargetEnemyNo(enemyNo);
	}

	protected System.Nullable<Point> DoTapEnemyEventBase03_(Vector3 position, Point myGrid, int enemyNo, int range)
	{
		// The trail point is computed with this character's own attack range and range type.
		Point? nearGoal = GetTrailTargetPoint(position, myGrid, enemyNo, GetRangeType(), (int)GetAttackRange(), gameSide);
		ForceTrailEnemy_(nearGoal, position, myGrid, (int)GetAttackRange(), enemyNo);
		return nearGoal;
	}

	public void DoTapEnemyCastleEventBase01(Vector3 position)
	{
		// Heart and enemy targets are cleared first so the castle is the only target left.
		this.myParameter.ClearTargetHeartNo();
		this.myParameter.ClearTargetEnemyNo();
		SwapAttackStatus(this.currentStatus, 16);
		SwapUnitStatusToAttackEnemyCastle();
	}

	public void DoTapEnemyCastleEventBase02(Vector3 position)
	{
		// Same clearing as the first castle handler, then status 30 at the centre of the current
		// grid.
		this.myParameter.ClearTargetHeartNo();
		this.myParameter.ClearTargetEnemyNo();
		ChangeStatus(30);
		Point myGrid = this.gridConverter.ConvertGridPosition(position);
		this.centerGridPosition = new Vector3(this.gridMap.GetGridCenterPositionX(myGrid.x), 0, this.gridMap.GetGridCenterPositionY(myGrid.y));
	}

	// 敵城を押したときの移動先を返す
	protected System.Nullable<Point> DoTapEnemyCastleEventBase03_(Vector3 position, Point tapPoint, Point myGrid)
	{
		// Uses the cached grids around the enemy castle, built with this character's attack range
		// the first time.
		Point? nearGoal = GetShortestTargetCastleGrid(position, myGrid, (int)GetAttackRange(), targetBattleSide);
		ForceMoveToEnemyCastle_(nearGoal, position, myGrid);
		return nearGoal;
	}


	protected bool PauseBuildHeartMachine_()
	{
		// Looks up the heart machine this character is building in characterHeartMachineManager;
		// false when none is found.
		MultiBattleHeartMachineController heartMachineController = this.characterHeartMachineManager.GetHeartMachineController(myParameter.GetBuildingHeartNo());
		if (heartMachineController == null)
			return false;

		heartMachineController.BuildPause();
		// The building effect index is reset to -1 once the build is paused.
		this.myParameter.SetBuildingEffectIndex(-1);
		return true;
	}

	//-------------------------------------------------
	// ! @name スキル系キャラクターパラメータ系処理
	//-------------------------------------------------
#region SKILL

	public WeaponParameter GetPlayerWeapon()
	{
		return this.playerManager.GetCharacterWeapon(myNo);
	}

	public WeaponParameter ForceGetMyWeapon()
	{
		// Falls back to the weapon of a dead character with the same number when no live weapon is
		// found.
		WeaponParameter weaponParameter = playerManager.GetCharacterWeapon(myNo);
		if (weaponParameter != null)
			return weaponParameter;

		return playerManager.GetDeadCharacterWeapon(myNo);
	}


	/// <summary>
	/// スキルのターゲットになるNoを設定する
	/// スキルのRangeを見てから
	/// </summary>
	public void SetSkillTarget()
	{
		// Starts empty; ranges not handled below leave the stored skill target list as it was.
		List<int> targetNoList = new List<int>();
		Point myGrid = this.gridConverter.ConvertGridPosition(position);

		switch (this.mySkill.GetSkillType())
		{
		case SkillType.Attack:
			switch(this.mySkill.GetSkillRange())
			{
			//敵単体
			case SkillRange.TargetedEnemy:
				this.myParameter.SetSkillTargetType(SkillTarget.Enemy);
				// For a single-target attack the nearest enemy in range must also be the current
				// target enemy, or the stored list is not replaced.
				int enemyId = GetNearestEnemyId(position, gridConverter.ConvertGridPosition(position), (int)GetAttackRange(), GetRangeType());
				if(enemyId == this.myParameter.GetTargetEnemyNo()) {	// 目標の敵と比較する
					targetNoList.Add(enemyId);
					this.myParameter.SetSkillTargetNoList(targetNoList);
				}
				break;
			//敵自分を中心とした3x3グリッドの範囲
			case SkillRange.Around1GridEnemy:
				this.myParameter.SetSkillTargetType(SkillTarget.Enemy);
				// Radius 1 around the own grid covers 3x3 grids; radius 2 and 3 below cover 5x5
				// and 7x7.
				targetNoList = GetRangeTargetNoList(myGrid, 1, this.targetGameSide);
				this.myParameter.SetSkillTargetNoList(targetNoList);
				break;
			//敵自分を中心とした5x5グリッドの範囲
			case SkillRange.Around2GridEnemy:
				this.myParameter.SetSkillTargetType(SkillTarget.Enemy);
				targetNoList = GetRangeTargetNoList(myGrid, 2, this.targetGameSide);
				this.myParameter.SetSkillTargetNoList(targetNoList);
				break;
			//敵自分を中心とした7x7グリッドの範囲
			case SkillRange.Around3GridEnemy:
				this.myParameter.SetSkillTargetType(SkillTarget.Enemy);
				targetNoList = GetRangeTargetNoList(myGrid, 3, this.targetGameSide);
				this.myParameter.SetSkillTargetNoList(targetNoList);
				break;
			case SkillRange.AllEnemy:
				this.myParameter.SetSkillTargetType(SkillTarget.Enemy);
				targetNoList = this.enemyManager.GetAliveNoList();
				this.myParameter.SetSkillTargetNoList(targetNoList);
				break;
			}
			break;

		case SkillType.Heal:
		case SkillType.Buff:
			switch(this.mySkill.GetSkillRange()) {
			//味方単体
			case SkillRange.Me:
				// Self-targeted heal or buff uses only this character's own number.
				targetNoList.Add(myNo);
				this.myParameter.SetSkillTargetNoList(targetNoList);
				break;
			//味方自分を中心とした7x7グリッドの範囲
			case SkillRange.Around3GridPlayer:
				// Range 3 around the own grid for the own side, then all living own-side
				// characters for AllPlayer.
				targetNoList = GetRangeTargetNoList(myGrid, 3, this.gameSide);
				this.myParameter.SetSkillTargetNoList(targetNoList);
				break;
			//味方全体
			case SkillRange.AllPlayer:
				targetNoList = this.playerManager.GetAliveNoList();
				this.myParameter.SetSkillTargetNoList(targetNoList);
				break;
			}
			break;
		// Debuff ranges set only the list, not the target type; OpenSkillPower checks the type for
		// attack skills only.
		case SkillType.Debuff:
			switch(this.mySkill.GetSkillRange()) {
			//敵自分を中心とした3x3グリッドの範囲
			case SkillRange.Around1GridEnemy:
				targetNoList = GetRangeTargetNoList(myGrid, 1, this.targetGameSide);
				this.myParameter.SetSkillTargetNoList(targetNoList);
				break;
			case SkillRange.Around3GridEnemy:
				targetNoList = GetRangeTargetNoList(myGrid, 3, this.targetGameSide);
				this.myParameter.SetSkillTargetNoList(targetNoList);
				break;
			case SkillRange.AllEnemy:
				targetNoList = this.enemyManager.GetAliveNoList();
				this.myParameter.SetSkillTargetNoList(targetNoList);
				break;
			}
			break;
		// Other skills target every living character of one side.
		case SkillType.Other:
			switch(this.mySkill.GetSkillRange()) {
			case SkillRange.AllPlayer:
				targetNoList = this.playerManager.GetAliveNoList();
				this.myParameter.SetSkillTargetNoList(targetNoList);
				break;
			case SkillRange.AllEnemy:
				targetNoList = this.enemyManager.GetAliveNoList();
				this.myParameter.SetSkillTargetNoList(targetNoList);
				break;
			}
			break;
		}
	}

	/// <summary>
	/// スキルを使えるか判定
	/// </summary>
	/// <returns></returns>
	protected bool CanOpenSkill_()
	{
		//今使えねぇよ
		if (this.mySkill == null)
			return false;

		//死んどるよ
		if (this.GetCharacterManager(this.battleSide).IsDeadCharacter(myNo))
			return false;

		//いい感じの状態じゃねぇよ
		if (!BaseStatus.CanOpenSkill(this.currentStatus))
			return false;

		//使った後だよ
		if (this.usedSkill)
			return false;

		// Reached only when a skill exists, the character is alive, its status allows opening and
		// the skill has not been used.
		return true;
	}

	/// <summary>
	/// スキルの効果を発動
	/// </summary>
	public void OpenSkillPower()
	{
		// Acts only in status 50.
		if(this.currentStatus != 50) return;
		switch(this.mySkill.GetSkillType())
		{
		case SkillType.Attack:
			SkillTarget targetType = this.myParameter.GetSkillTarget();

			// Attack skills need the target type that SetSkillTarget writes for attack ranges;
			// otherwise nothing happens.
			if(targetType != SkillTarget.Enemy) return;
			switch(this.mySkill.GetSkillRange())
			{
			//敵単体
			case SkillRange.TargetedEnemy:
				// Uses only the first stored target and does nothing when the list is empty.
				if(this.myParameter.GetSkillTargetNoList().Count > 0) {
					SkillDamageEvent01(this.myParameter.GetSkillTargetNoList()[0]);
				}
				break;
			//敵自分を中心とした3x3グリッドの範囲
			case SkillRange.Around1GridEnemy:
			//敵自分を中心とした5x5グリッドの範囲
			case SkillRange.Around2GridEnemy:
			//敵自分を中心とした7x7グリッドの範囲
			case SkillRange.Around3GridEnemy:
				// Area and whole-side attacks fire only while the enemy manager still holds at
				// least one character controller.
				if(this.enemyManager.GetCharacterControllerDictionary_().Count > 0) {
					SkillDamageEvent02(this.mySkill, this.myParameter.GetSkillTargetNoList());
				}
				break;
			//敵全体
			case SkillRange.AllEnemy:
				if(this.enemyManager.GetCharacterControllerDictionary_().Count > 0) {
					SkillDamageEvent03(this.mySkill);
				}
				break;
			}
			break;
		case SkillType.Heal:
			// Heal passes the stored targets, power, own position and effect and sound ids to the
			// pandora box manager.
			this.pandoraBoxManager.PlayerHpRecoveryToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
			break;
		case SkillType.Buff:
			//攻撃力上昇
			switch (this.mySkill.GetSkillId())
			{
			// Buff skills are chosen by skill id: 19–22, 23–26 and 27–30 form groups, 31–33 are
			// single ids, and any other id does nothing.
			case 19:
			case 20:
			case 21:
			case 22:
				this.pandoraBoxManager.PlayerPowerUpToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.mySkill.GetTimer(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
				break;
			case 23:
			case 24:
			case 25:
			case 26:
				this.pandoraBoxManager.PlayerRunSpeedUpToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.mySkill.GetTimer(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
				break;
			case 27:
			case 28:
			case 29:
			case 30:
				this.pandoraBoxManager.PlayerDefenseUpToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.mySkill.GetTimer(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
				break;
			case 31:
				this.pandoraBoxManager.PlayerSummonSpeedUpToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.mySkill.GetTimer(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
				break;
			case 32:
				this.pandoraBoxManager.PlayerRemoveDebuffToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.mySkill.GetTimer(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
				break;
			case 33:
				this.pandoraBoxManager.PlayerInvincibleToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.mySkill.GetTimer(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
				break;
			}
			break;
		case SkillType.Debuff:
			switch (this.mySkill.GetSkillId())
			{
			// Debuffs follow the same scheme with groups 34–37, 38–41, 42–45 and 48–49 and single
			// ids 46 and 47.
			case 34:
			case 35:
			case 36:
			case 37:
				this.pandoraBoxManager.EnemyPowerDownToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.mySkill.GetTimer(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
				break;
			case 38:
			case 39:
			case 40:
			case 41:
				this.pandoraBoxManager.EnemyRunSpeedDownToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.mySkill.GetTimer(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
				break;
			case 42:
			case 43:
			case 44:
			case 45:
				this.pandoraBoxManager.EnemyDefenseDownToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.mySkill.GetTimer(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
				break;
			case 46:
				this.pandoraBoxManager.EnemySummonSpeedDownToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.mySkill.GetTimer(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
				break;
			case 47:
				this.pandoraBoxManager.EnemyRemoveBuffToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.mySkill.GetTimer(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
				break;
			case 48:
			case 49:
				this.pandoraBoxManager.EnemyPoisonToTarget(this.battleSide, this.myNo, this.myParameter.GetSkillTargetNoList().ToArray(), this.mySkill.GetPower(), this.mySkill.GetTimer(), this.position, this.mySkill.GetDamageEffectId(), this.mySkill.GetDamageSeId());
				break;

			}
			break;
		}
	}

#endregion //SKILL

	//-------------------------------------------------
	// ! @name パンドラ系キャラクタパラメータ系処理
	//-------------------------------------------------
	/// <summary>
	/// パンドラを開く
	/// </summary>
	/// <param name="fromNo">発生源(城)</param>
	/// <param name="index">パンドラ番号</param>
	/// <param name="grade">パンドラグレード</param>
	public void MultiOpenPandoraBox_(int fromNo, int index, int grade)
	{
		// The multiplayer box manager is reached through the current scene in the Toolbox.
		MultiBattlePandoraBoxManager boxManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PandoraBoxManager>().GetMultiBattlePandoraBoxManager();
		boxManager.Open_(this.myNo, index, grade, this.battleSide);
		// The opened box index is stored before the status changes to 51.
		this.baseParam.SetOpeningBoxId(index);
		this.ChangeStatus(51);
	}

	public bool IsIdle() {
		// Status 1 counts as idle; IsIdleOrMoving also accepts status 2.
		return (currentStatus == 1);
	}

	public bool IsIdleOrMoving() {
		return (IsIdle() || currentStatus == 2);
	}

	public void SetAI(BaseParameter.AIType a_type, int a_charaId, List<Point> a_grids) {
		// Several AI types reuse the generic AIEnemyCharacter class; Attacker,
		// Crasher/ProtoCrashTimer and Supporter are mapped to CharacterAttacker, CastleAttacker
		// and HeartAttacker.
		switch(a_type) {
		case BaseParameter.AIType.CastleDefender:
		case BaseParameter.AIType.CastleAttacker:
		case BaseParameter.AIType.HeartAttacker:
		case BaseParameter.AIType.CharacterAttacker:
			m_ai = new AIEnemyCharacter(this, a_type);
			break;
		case BaseParameter.AIType.CharacterDefender:
			m_ai = new AIEnemyCharacterDefender(this, a_charaId);
			break;
		case BaseParameter.AIType.HeartDefender:
			// HeartDefender reads a_grids[0], so the list needs at least one point for this type.
			var heartId = heartObjManager.GetHeartId(a_grids[0]);
			// A heart id of -1 means no heart at that grid, and the character patrols with no
			// points instead.
			if(heartId != -1) {
				m_ai = new AIEnemyHeartDefender(this, heartId);
			}
			else {	// パトロールと同等の挙動
				m_ai = new AIEnemyPatrol(this, null);
			}
			break;
		case BaseParameter.AIType.Patrol:
			m_ai = new AIEnemyPatrol(this, a_grids);
			break;
		case BaseParameter.AIType.Attacker:
			m_ai = new AIEnemyCharacter(this, BaseParameter.AIType.CharacterAttacker);
			break;
		case BaseParameter.AIType.Crasher:
		case BaseParameter.AIType.ProtoCrashTimer:
			m_ai = new AIEnemyCharacter(this, BaseParameter.AIType.CastleAttacker);
			break;
		case BaseParameter.AIType.Supporter:
			m_ai = new AIEnemyCharacter(this, BaseParameter.AIType.HeartAttacker);
			break;
		default:	// 基本パトロールで
			m_ai = new AIEnemyPatrol(this, null);
			break;
		}
	}

	public bool ChangeAI(ThinkingEnemyCharacter a_thinking) {
		// Only one sub-task can be pushed; false when one is already active.
		if(m_ai.isSubEnable)	// 既に追加タスクがある場合は実行
			return false;
		// A character in status 2 is put back to status 1 so the pushed task starts from rest.
		if(currentStatus == 2) {	// 移動中の場合は中断
			ChangeStatus(1);
		}
		// The sub-task runs in place of the main task until RestoreAI clears isSubEnable.
		m_ai.SetSub(a_thinking, true);	// 追加タスクのみ
		return true;
	}
	public bool RestoreAI() {
		// Nothing to restore when no sub-task is active.
		if(!m_ai.isSubEnable)	// 元のタスクが実行されている場合は中断
			return false;
		if(currentStatus == 2) {	// 移動中の場合は中断
			ChangeStatus(1);
		}
		// Clearing the flag returns control to the main task; the sub-task object stays in the AI.
		m_ai.isSubEnable = false;	// 元のタスクのみ
		return true;
	}

	public void SwitchMode(AIMode a_mode) {
		// Switching to the current mode does nothing.
		if(m_aiMode == a_mode)
			return;	// 変更なし
		// The mode is stored and the sub-task dropped before the switch, so an early return below
		// still leaves the new mode recorded and the main task running.
		m_aiMode = a_mode;	// 保持してある状態を反映

		RestoreAI();	// 元のタスクを待機状態にする
		// Normal has no case and only restores the main task.
		switch(a_mode) {
		case AIMode.Building:
			ChangeAI(new ThinkingEnemyCharacter(this, BaseParameter.AIType.HeartMachineBuilder));
			break;
		case AIMode.Defense:
			// Attacker and castle-defender AI types keep their own task in Defense mode.
			if(myParameter.GetAIType() == BaseParameter.AIType.CastleAttacker) {
				return;	// 行動変更しない
			}
			if(myParameter.GetAIType() == BaseParameter.AIType.CharacterAttacker) {
				return;	// 行動変更しない
			}
			if(myParameter.GetAIType() == BaseParameter.AIType.HeartAttacker) {
				return;	// 行動変更しない
			}
			if(myParameter.GetAIType() == BaseParameter.AIType.CastleDefender) {
				return;	// 行動変更しない
			}
			// Left-side characters get the _L variant of the character-defender thinking.
			var type = (IsLeftSide()) ? BaseParameter.AIType.CharacterDefender_L : BaseParameter.AIType.CharacterDefender;
			ChangeAI(new ThinkingEnemyCharacter(this, type));
			break;
		case AIMode.FinalSprint:
			// In FinalSprint the attacker types keep their task; any other type switches to
			// castle-attacker thinking.
			if(myParameter.GetAIType() == BaseParameter.AIType.CastleAttacker) {
				return;	// 行動変更しない
			}
			if(myParameter.GetAIType() == BaseParameter.AIType.CharacterAttacker) {
				return;	// 行動変更しない
			}
			if(myParameter.GetAIType() == BaseParameter.AIType.HeartAttacker) {
				return;	// 行動変更しない
			}
			ChangeAI(new ThinkingEnemyCharacter(this, BaseParameter.AIType.CastleAttacker));
			break;
		case AIMode.Stay:
			ChangeAI(new ThinkingEnemyCharacter(this, BaseParameter.AIType.NoAction));
			break;
		}
	}
	public MultiBattleHeartObjController SelectNearestBuildableHeart() {
		// Buildable hearts on the Enemys side; null when the list is empty.
		List<int> list = heartObjManager.GetBuildableHeartIdList(BattleSide.Enemys);
		if(list.Count <= 0) {
			return null;
		}
		// v1 is taken from this character's position before the loop, where a local named position
		// hides the field.
		Vector2 v1 = new Vector2(position.x, position.z);	// 計算を2次元に落とす
		MultiBattleHeartObjController nearest = null;
		float min = float.MaxValue;
		foreach(var heartId in list) {
			// Hearts the enemy manager already has being built are skipped.
			if(enemyManager.IsBuildingHeart(heartObjManager.GetHeartObjController(heartId))) {
				continue;
			}
			// Distance is measured on X and Z only; the strict comparison keeps the first heart on
			// a tie.
			Vector3 position = heartObjManager.GetHeartObjController(heartId).position;
			Vector2 v2 = new Vector2(position.x, position.z);	// 計算を2次元に落とす
			float dist = Vector2.Distance(v1, v2);
			if(dist < min) {
				min = dist;
				nearest = heartObjManager.GetHeartObjController(heartId);
			}
		}
		return nearest;
	}


	/// <summary>
	/// Iterator: nothing runs until the result is enumerated, and an empty manager yields nothing.
	/// </summary>
	public IEnumerable<KeyValuePair<int, Point>> GetHeartPointList(BattleSide a_side) {
		Dictionary<int, MultiBattleHeartMachineController> heartMachines = playerHeartMachineManager.GetHeartMachineChontrollers();
		if(heartMachines.Count == 0) {
			yield break;
		}
		foreach(KeyValuePair<int, MultiBattleHeartMachineController> pair in heartMachines) {
			// Keeps only heart machines whose parameter side matches a_side and yields their
			// number and grid.
			if(pair.Value.GetHeartMachineParameter().side != a_side) {
				continue;
			}
			yield return new KeyValuePair<int, Point>(pair.Key, pair.Value.GetHeartMachineParameter().GetGridPosition());
		}
	}

	public bool MoveToCenterForStay(Point a_current) {
		// Centre of the given grid in world space.
		Vector3 center = gridConverter.ConvertPosition(a_current.x, a_current.y);
		// Exact float comparison of X and Z; false only when the character is exactly on the
		// centre.
		if(position.x == center.x) {	// 判定があめだったら横
			if(position.z == center.z) {
				return false;
			}
		}
		// Any offset starts the centring delegate and returns true.
		RunMoveToCenterForStay();	// 中央に寄っていく
		return true;
	}

	public Point GetRespawnGrid() {
		// The start grid is looked up by this character's number; the dictionary indexer throws if
		// the number is missing.
		Point respawn = stageManager.GetGridMap().GetStageInfo().GetEnemyStartGridDictionary()[myNo];
		if(IsEmptyAndPlaneGrid(respawn)) {
			return respawn;
		}
		// Tries ring 1, then ring 2, returning the first empty plane grid in the order
		// aroundGridList is filled.
		gridMap.GetAroundGridPosition(aroundGridList, respawn.x, respawn.y, 1);
		foreach(var point in aroundGridList) {
			if(IsEmptyAndPlaneGrid(point)) {
				return point;
			}
		}
		gridMap.GetAroundGridPosition(aroundGridList, respawn.x, respawn.y, 2);
		foreach(var point in aroundGridList) {
			if(IsEmptyAndPlaneGrid(point)) {
				return point;
			}
		}
		// With nothing free within two rings, grid (0,0) is returned.
		return new Point(0, 0);
	}

	public void DoRevive(Point a_respawn) {
		// HP is restored to its maximum before the character is placed.
		myParameter.SetCurrentHp(myParameter.GetMaxHp());	// 体力を回復
		// The old grid is saved as the previous position before the new grid overwrites it.
		myParameter.SetPrevGridPosition(myParameter.GetGridPosition());
		myParameter.SetGridPosition(a_respawn);
		SetCharacterGrid(a_respawn);
		// The world position is derived from the grid just stored, then status 1 and active are
		// set.
		position = gridConverter.ConvertPosition(myParameter.GetGridPosition());
		ChangeStatus(1);
		activeSelf = true;
	}

	public void PauseBuildHeartMachine() {
		// Uses the enemy-side heart machine manager and, unlike PauseBuildHeartMachine_, leaves
		// the building effect index unchanged.
		MultiBattleHeartMachineController heartMachineController = enemysHeartMachineManager.GetHeartMachineController(myParameter.GetBuildingHeartNo());
		if(heartMachineController != null) {
			heartMachineController.BuildPause();
		}
	}

	protected void ChangeEnemyStateCommonProc()
	{
		// On any status other than 24 while a build flag is set and the build is unfinished, the
		// flag is cleared and the build paused.
		if (currentStatus != 24 && commonFlagStartBuilding) {
			if(!isCompletedBuildHeartMachine) {
				commonFlagStartBuilding = false;
				PauseBuildHeartMachine();
			}
		}
	}

	//メンバ関数：[ステータス]指定位置ステイング状態に変える
	public void DoMoveToCenterForStay()
	{
		// Status 53 with the centre of the current grid as the spot to settle on.
		ChangeStatus(53);
		Point myGrid = this.gridConverter.ConvertGridPosition(position);
		this.centerGridPosition = new Vector3(this.gridMap.GetGridCenterPositionX(myGrid.x), 0, this.gridMap.GetGridCenterPositionY(myGrid.y));
	}

	public WeaponParameter GetEnemyWeapon()
	{
		return this.enemyManager.GetCharacterWeapon(myNo);
	}

#region NSルート探索処理(敵)

	/// <summary>
	/// Enemy-side version of the route start: the goal may be pulled to the nearest player grid,
	/// and enemy-side characters are the shield list.
	/// </summary>
	public void StartSearchEnemyNsRouteSync(Point start, Point goal, TouchType type, bool ignorePlayer=false) {
		if(ignorePlayer == false) {
			Point? nearGoal = GetNearestEnemyGrid(start.x, start.y, goal.x, goal.y);
			if(nearGoal != null) {
				this.pGoal = nearGoal.Value;
			}
		}

		this.touchQueue.Enqueue(type);

		List<Point> shieldGridList = GetCharacterPointListFromEnemySide(true);

		SearchNsRouteSync(start, goal, shieldGridList);
		this.isSearchingRoot = false;
		this.searchRootFrameCount = 1;
	}
	public void DoMoveToTargetSync(Point a_toPosition) {
		// Moves from the current grid to the given grid with a single-touch route.
		Point myGridPosition = this.gridConverter.ConvertGridPosition(position);
		UpdateStartAndGoalPosition(myGridPosition, a_toPosition);
		StartSearchEnemyNsRouteSync(this.pStart, this.pGoal, TouchType.Single);
	}
#endregion

	/// <summary>
	/// [AI]プレイヤー側で一番距離の近いHMを選択する
	/// </summary>
	public MultiBattleBaseController SelectNearestPlayerHeartMachine() {
		// Null when there are no heart machines; Enemys-side machines in the dictionary are
		// skipped.
		Dictionary<int, MultiBattleHeartMachineController> heartMachines = playerHeartMachineManager.GetHeartMachineChontrollers();
		if(heartMachines.Count <= 0) {
			return null;
		}
		Vector2 v1 = new Vector2(position.x, position.z);	// 計算を2次元に落とす
		MultiBattleBaseController nearest = null;
		float min = float.MaxValue;
		foreach(KeyValuePair<int, MultiBattleHeartMachineController> pair in heartMachines) {
			// Only machines not on the Enemys side are compared by X/Z distance, and the first one
			// wins ties.
			if(pair.Value.battleSide == BattleSide.Enemys) {
				continue;
			}
			Vector3 position = pair.Value.position;
			Vector2 v2 = new Vector2(position.x, position.z);	// 計算を2次元に落とす
			float dist = Vector2.Distance(v1, v2);
			if(dist < min) {
				min = dist;
				nearest = pair.Value;
			}
		}
		return nearest;
	}
	/// <summary>
	/// [AI]プレイヤー心臓機を攻撃する
	/// </summary>
	public bool AttackTargetPlayerHeartMachine(MultiBattleBaseController a_TargetObject) {
		// The target must be a heart machine controller with a non-negative index that is still
		// alive.
		if(a_TargetObject == null) {
			return false;
		}
		var target = a_TargetObject as MultiBattleHeartMachineController;
		if(target == null) {
			return false;
		}
		var heartNo = target.GetHeartMachineParameter().index;
		if(heartNo >= 0 && IsPlayerHeartMachineAlive(heartNo)) {
			Point myGrid = gridConverter.ConvertGridPosition(position);
			Point target_grid = gridConverter.ConvertGridPosition(target.position);
			// The attack task runs only when the target grid is within attack range for the
			// weapon's range type.
			if(CheckAttackToPoint(target_grid, myGrid, (int)GetAttackRange(), baseWeapon.GetRangeType())) {
				RunAttackTargetPlayerHeartMachine(heartNo);
				return true;
			}
		}
		return false;
	}

	/// <summary>プレイヤー心臓機への攻撃タスク内で呼び出されます</summary>
	public void DoAttackTargetPlayerHeartMachine(int a_heartNo) {
		// Status 32, then the heart number is stored and the units are told to attack it.
		ChangeStatus(32);
		myParameter.SetTargetHeartNo(a_heartNo);
		OrderUnitToAttackPlayerHeartMachine(a_heartNo);
	}
	/// <summary>
	/// [AI]プレイヤーキャラクターを選択する
	/// </summary>
	public MultiBattleBaseController SelectNearestPlayerCharacter() {
		// Only a positive id counts as a found player character.
		int targetId = GetNearestPlayerId(position, gridConverter.ConvertGridPosition(position), (int)GetAttackRange(), baseWeapon.GetRangeType());
		if(targetId > 0) {
			return playerManager.GetCharacterController(targetId);
		}
		return null;
	}
	/// <summary>
	/// [AI]プレイヤーキャラクターを攻撃する
	/// </summary>
	public bool AttackTargetPlayerCharacter(MultiBattleBaseController a_TargetObject) {
		if(a_TargetObject == null) {
			return false;
		}
		var target = a_TargetObject as MultiBattleCharacterController;
		if(target == null) {
			return false;
		}
		var playerNo = target.GetMyNo();
		if(playerNo >= 0) {
			Point myGrid = gridConverter.ConvertGridPosition(position);
			Point target_grid = gridConverter.ConvertGridPosition(target.position);
			if(CheckAttackToPoint(target_grid, myGrid, (int)GetAttackRange(), baseWeapon.GetRangeType())) {
				RunAttackTargetPlayerCharacter(playerNo);
				return true;
			}
		}
		return false;
	}

	/// <summary>プレイヤーキャラクターへの攻撃タスク内で呼び出されます</summary>
	public void DoAttackTargetPlayerCharacter(int a_playerNo) {
		ChangeStatus(25);
		myParameter.SetTargetPlayerNo(a_playerNo);
		OrderUnitToAttackPlayer(a_playerNo);
	}

	/// <summary>
	/// プレイヤー城を対象とする
	/// </summary>
	public MultiBattleBaseController SelectPlayerCastle() {
		// Null once the player castle is down.
		if(!IsCastleAlive(BattleSide.Player)) {
			return null;
		}
		return castleManager.GetCastleController(BattleSide.Player);
	}

	/// <summary>
	/// 防衛対象を取得する(プレイヤー)
	/// </summary>
	public MultiBattleBaseController SelectTargetForCastleDefence() {
		// Collects player characters whose grid lies within 4 grids of the enemy castle; null when
		// none do.
		var v1 = new Dictionary<MultiBattleCharacterController, Point>();	// キャラクター・位置
		foreach(var pair in playerManager.GetCharacterControllerDictionary_()) {
			Point myGrid = gridConverter.ConvertGridPosition(pair.Value.position);
			if(IsEnemyCastleInGridRange(myGrid, 4)) {
				v1.Add(pair.Value, myGrid);
			}
		}
		if(v1.Count <= 0) {
			return null;
		}
		Vector2 v2 = new Vector2(position.x, position.z);	// 計算を2次元に落とす
		MultiBattleBaseController nearest = null;
		float min = float.MaxValue;
		// From those, the one with the smallest distance is chosen, the first one on a tie.
		foreach(var pair in v1) {
			Vector2 p = new Vector2(pair.Value.x, pair.Value.y);
			float dist = Vector2.Distance(v2, p);
			if(dist < min) {
				min = dist;
				nearest = pair.Key;
			}
		}
		return nearest;
	}

	/// <summary>
	/// [AI]自分自身を選択する
	/// </summary>
	public MultiBattleBaseController SelectMyself() {
		return this;
	}

	/// <summary>
	/// [AI]開始地点へ移動する
	/// </summary>
	public bool MoveToTargetStartGrid(MultiBattleBaseController a_targetObject) {
		// The target's number selects whose start grid to return to.
		if(a_targetObject == null) {
			return false;
		}
		var target = a_targetObject as MultiBattleCharacterController;
		if(target == null) {
			return false;
		}
		Point myPosition = gridConverter.ConvertGridPosition(position);
		Point startGrid = stageManager.GetGridMap().GetStageInfo().GetEnemyStartGridDictionary()[target.GetMyNo()];
		if(myPosition == startGrid) {	// 既に目的グリッドにいる場合
			// Already on the start grid: the result depends only on whether centring on it is
			// still needed.
			return MoveToCenterForStay(myPosition);	// 立ち往生対処の為、一定位置に揃える
		}
		RunMoveToTargetStartGrid(startGrid);
		// Returns false after starting the move, unlike the other move tasks, which return true.
		return false;
	}

	/// <summary>
	/// [AI]プレイヤー城へ移動する
	/// </summary>
	public bool MoveToTargetPlayerCastle(MultiBattleBaseController a_TargetObject) {
		// The target object is only null-checked; the goal comes from ChoisePlayerCastlePoint.
		if(a_TargetObject == null) {
			return false;
		}
		// 攻撃対象がいない場合
		if(!IsCastleAlive(BattleSide.Player)) {
			return false;
		}

		// 敵の近くまでの目的地を取得する
		Point goal = ChoisePlayerCastlePoint(position, GameSide.Enemy);

		// At the goal the result comes from centring; otherwise the move delegate runs and true is
		// returned.
		Point myPosition = gridConverter.ConvertGridPosition(position);
		if(myPosition == goal) {	// 既に目的グリッドにいる場合
			return MoveToCenterForStay(myPosition);	// 立ち往生対処の為、一定位置に揃える
		}

		RunMoveToTargetPlayerCastle(goal);
		return true;
	}
	/// <summary>
	/// [AI]プレイヤー城を攻撃する
	/// </summary>
	public bool AttackTargetPlayerCastle(MultiBattleBaseController a_TargetObject) {
		// Fails when the target is null, the player castle is down or the castle is out of attack
		// range from the current grid.
		if(a_TargetObject == null) {
			return false;
		}
		// 攻撃対象がいない場合
		if(!IsCastleAlive(BattleSide.Player)) {
			return false;
		}

		if(!IsPlayerCastleInAttackRange(position, gridConverter.ConvertGridPosition(position), (int)GetAttackRange())) {
			return false;
		}
		RunAttackTargetPlayerCastle();
		return true;
	}

	/// <summary>プレイヤー城への攻撃タスク内で呼び出されます</summary>
	public void DoAttackTargetPlayerCastle() {
		// Status 41, then the units are sent against the player castle.
		ChangeStatus(41);
		OrderUnitToAttackCastle(BattleSide.Player);
	}

	/// <summary>
	/// [AI]距離のリストを作成
	/// </summary>
	public Dictionary<int, float> MakeDistanceList(Vector2 a_position, IEnumerable<KeyValuePair<int, Point>> a_pointList, out float o_maxDistance, out float o_distanceRange) {
		// Each key maps to the X/Z distance from a_position to its grid centre.
		Dictionary<int, float> list = new Dictionary<int, float>();
		o_maxDistance = 0f;
		// The range starts at float.MaxValue so the first distance becomes the running minimum.
		o_distanceRange = float.MaxValue;
		foreach(KeyValuePair<int, Point> pair in a_pointList) {
			Vector3 position = gridConverter.ConvertPosition(pair.Value);
			Vector2 v2 = new Vector2(position.x, position.z);	// 計算を2次元に落とす
			float dist = Vector2.Distance(a_position, v2);
			list.Add(pair.Key, dist);
			if(dist < o_distanceRange) {
				o_distanceRange = dist;
			}
			if(dist > o_maxDistance) {
				o_maxDistance = dist;
			}
		}
		// Range becomes max − min, e.g. distances 2, 5 and 8 give max 8 and range 6.
		o_distanceRange = o_maxDistance - o_distanceRange;
		return list;
	}

	/// <summary>
	/// [AI]プレイヤー側で一番優先できそうな心臓機を選択する
	/// </summary>
	public MultiBattleBaseController SelectTargetPlayerHeartMachine() {
		// Null when the player side has no heart machines.
		float maxDistance, distanceRange;
		Dictionary<int, float> distances = MakeDistanceList(new Vector2(position.x, position.z), GetHeartPointList(BattleSide.Player), out maxDistance, out distanceRange);
		if(distances.Count == 0) {
			return null;
		}

		Dictionary<int, MultiBattleHeartMachineController> heartMachines = playerHeartMachineManager.GetHeartMachineChontrollers();
		MultiBattleHeartMachineController target = null;
		int maxPriority = -1;
		foreach(KeyValuePair<int, float> entry in distances) {	// 近さ対象
			// Closeness is mapped to 0..1 with the nearest at 1, e.g. with max 8 and range 6 a
			// distance of 2 gives 1 and 8 gives 0; an almost-zero range gives 0.
			var distanceRate = Utility.IsFloatEqual(distanceRange, 0.0f, 0.0001f) ? 0.0f : (maxDistance - distances[entry.Key]) / distanceRange;
			int priority = ThinkingEnemyData.instance.HeartMachinePriorityDistanceRate(distanceRate);
			MultiBattleHeartMachineController heartMachine = heartMachines[entry.Key];
			float buildProgress = heartMachine.getBuildProgress();
			// Unfinished machines add a score for the remaining build fraction, e.g. progress 0.25
			// passes 0.75; finished ones add a score for current HP over max HP.
			if(buildProgress < 1.0f) {	// 未完成の場合
				priority += ThinkingEnemyData.instance.HeartMachinePriorityTimeRate(1.0f - buildProgress);
			}
			else {
				float hpProgress = (float)heartMachine.GetHeartMachineParameter().GetCurrentHp() / (float)heartMachine.GetHeartMachineParameter().GetMaxHp();
				priority += ThinkingEnemyData.instance.HeartMachinePriorityHpRate(hpProgress);
			}
			// Only a strictly higher priority replaces the choice, so ties keep the earlier entry
			// and scores of −1 or below are never picked.
			if(maxPriority >= priority) {
				continue;
			}
			target = heartMachine;
			maxPriority = priority;
		}

		return target;
	}

	/// <summary>
	/// [AI]プレイヤー心臓機へ移動する
	/// </summary>
	public bool MoveToTargetPlayerHeartMachine(MultiBattleBaseController a_TargetObject) {
		if(a_TargetObject == null) {
			return false;
		}
		var heartMachine = a_TargetObject as MultiBattleHeartMachineController;
		if(heartMachine == null) {
			return false;
		}
		// The heart must have a valid index and be alive; the goal is a free grid within attack
		// range of it.
		var heartNo = heartMachine.GetHeartMachineParameter().index;
		if(heartNo >= 0 && IsPlayerHeartMachineAlive(heartNo)) {
			Point myGrid = gridConverter.ConvertGridPosition(position);
			Point target_grid = gridConverter.ConvertGridPosition(heartMachine.position);
			Point? nearGoal = GetNearestEmptyTargetGrid(position, myGrid, target_grid, (int)GetAttackRange(), GameSide.Enemy, false);
			if(nearGoal == null) {
				return false;
			}
			// On the goal the result comes from centring; otherwise the move delegate gets the
			// goal and true is returned.
			if(myGrid == nearGoal.Value) {	// 既に目的グリッドにいる場合
				return MoveToCenterForStay(myGrid);	// 立ち往生対処の為、一定位置に揃える
			}
			RunMoveToTargetPlayerHeartMachine((Point)nearGoal);
			return true;
		}
		return false;
	}
	/// <summary>
	/// [AI]プレイヤー側で一番優先できそうなキャラクターを選択する
	/// </summary>
	public MultiBattleBaseController SelectTargetPlayerCharacter() {
		// Same scoring as the heart-machine choice, but closeness plus a score for the character's
		// current HP over max HP.
		float maxDistance, distanceRange;
		Dictionary<int, float> distances = MakeDistanceList(new Vector2(position.x, position.z), playerManager.GetCharacterGirdPosition(), out maxDistance, out distanceRange);
		if(distances.Count == 0) {
			return null;
		}
		Dictionary<int, MultiBattleCharacterController> characterMachines = playerManager.GetCharacterControllerDictionary_();
		MultiBattleBaseController target = null;
		int maxPriority = -1;
		foreach(KeyValuePair<int, float> entry in distances) {	// 近さ対象
			float distanceRate = Utility.IsFloatEqual(distanceRange, 0.0f, 0.0001f) ? 0.0f : (maxDistance - distances[entry.Key]) / distanceRange;
			int priority = ThinkingEnemyData.instance.CharacterPriorityDistanceRate(distanceRate);
			MultiBattleCharacterController characterMachine = characterMachines[entry.Key];
			float hpRate = (float)characterMachine.GetBaseParam().GetCurrentHp() / (float)characterMachine.GetBaseParam().GetMaxHp();
			priority += ThinkingEnemyData.instance.CharacterPriorityHpRate(hpRate);
			// A strictly higher priority is needed to replace the current choice.
			if(maxPriority >= priority) {
				continue;
			}
			target = characterMachine;
			maxPriority = priority;
		}
		return target;
	}
	/// <summary>
	/// [AI]プレイヤーキャラクターへ移動する
	/// </summary>
	public bool MoveToTargetPlayerCharacter(MultiBattleBaseController a_TargetObject) {
		if(a_TargetObject == null) {
			return false;
		}
		var character = a_TargetObject as MultiBattleCharacterController;
		if(character == null) {
			return false;
		}
		var playerNo = character.GetMyNo();
		if(playerNo >= 0) {
			Point myGrid = gridConverter.ConvertGridPosition(position);
			// The trail point is computed for the enemy side with this character's attack range
			// and range type.
			Point? target = GetTrailTargetPoint(position, myGrid, playerNo, GetRangeType(), (int)GetAttackRange(), GameSide.Enemy);
			if(target == null) {
				return false;
			}
			if(myGrid == target.Value) {	// 既に目的グリッドにいる場合
				return MoveToCenterForStay(myGrid);	// 立ち往生対処の為、一定位置に揃える
			}
			RunMoveToTargetPlayerCharacter(playerNo, (Point)target);
			return true;
		}
		return false;
	}

	/// <summary>
	/// [AI]プレイヤーキャラクターへ移動する
	/// </summary>
	public bool DoMoveToTargetPlayerCharacterSync(int a_playerNo, Point a_toPosition) {
		// Already on the grid: status 1 and false, with no route started.
		Point myPosition = gridConverter.ConvertGridPosition(position);
		if(myPosition == a_toPosition) {	// 既に目的グリッドにいる場合
			ChangeStatus(1);
			return false;
		}
		// Status 37, then the player number and trail point are stored before the route search.
		ChangeStatus(37);
		myParameter.SetTargetPlayerNo(a_playerNo);
		myParameter.SetTrailTargetPoint(a_toPosition);
		UpdateStartAndGoalPosition(myPosition, a_toPosition);
		StartSearchEnemyNsRouteSync(pStart, pGoal, TouchType.Single);
		return true;
	}

	/// <summary>
	/// [AI]召喚待ち
	/// </summary>
	public MultiBattleBaseController SelectWaitForSummon() {
		// No summon target once the unit count reaches the normal summon count for this AI.
		if(indivUnitManager.unitNum >= SummonNunNormal()) {
			return null;	// 対象なし
		}
		return this;
	}
	/// <summary>
	/// [AI]召喚待ち
	/// </summary>
	public bool WaitForSummon(MultiBattleBaseController a_targetObject) {
		// Ends the task right away; SelectWaitForSummon decides whether it runs at all.
		return true;	// タスク終了
	}

	/// <summary>
	/// ダメージ処理
	/// </summary>
	public bool DirectDamageEnemy(int damage, int fromNo)
	{
		// Subtracts damage straight from HP, with no unit or defence calculation.
		return DirectDamageProcEnemy(damage, fromNo);
	}

	private bool DirectDamageProcEnemy(int damage, int fromNo)
	{
		bool isDead = false;
		// HP is clamped at 0, e.g. 30 HP and 45 damage leave 0 and return true.
		int nextHp = myParameter.GetCurrentHp() - damage;
		if (nextHp <= 0) {
			myParameter.SetCurrentHp(0);
			isDead = true;
		} else {
			myParameter.SetCurrentHp(nextHp);
		}
		return isDead;
	}

	/// <summary>
	/// [AI]防衛対象を取得する(敵)
	/// </summary>
	public MultiBattleBaseController SelectHeartForDefence() {
		// Only a heart-defender AI has a heart to defend.
		var defender = m_ai as AIEnemyHeartDefender;
		if(defender == null) {
			return null;
		}
		// The heart's owner side selects the heart machine controller of that side; a heart owned
		// by neither side is returned as the heart object.
		if(heartObjManager.GetHeartObjParameter(defender.heartId).side == BattleSide.Enemys) {
			return enemysHeartMachineManager.GetHeartMachineController(defender.heartId);
		}
		else if(heartObjManager.GetHeartObjParameter(defender.heartId).side == BattleSide.Player) {
			return playerHeartMachineManager.GetHeartMachineController(defender.heartId);
		}
		return heartObjManager.GetHeartObjController(defender.heartId);
	}

	/// <summary>
	/// [AI]防衛対象を取得する(プレイヤー)
	/// </summary>
	public MultiBattleBaseController SelectTargetForHeartDefence() {
		// Null when no defended heart is found or when no player character is within 4 grids of
		// it.
		MultiBattleBaseController target = SelectHeartForDefence();
		if(target == null) {	// 対象がいなくなった
			return null;
		}
		Point targetGrid = gridConverter.ConvertGridPosition(target.position);
		var v1 = new Dictionary<MultiBattleCharacterController, Point>();	// キャラクター・位置
		foreach(var pair in playerManager.GetCharacterControllerDictionary_()) {
			Point myGrid = gridConverter.ConvertGridPosition(pair.Value.position);
			// Player characters within 4 grids of the defended target are candidates; the nearest
			// one is returned.
			if(IsTargetInGridRange(myGrid, targetGrid, 4)) {
				v1.Add(pair.Value, myGrid);
			}
		}
		if(v1.Count <= 0) {
			return null;
		}
		Vector2 v2 = new Vector2(position.x, position.z);	// 計算を2次元に落とす
		MultiBattleBaseController nearest = null;
		float min = float.MaxValue;
		foreach(var pair in v1) {
			Vector2 p = new Vector2(pair.Value.x, pair.Value.y);
			float dist = Vector2.Distance(v2, p);
			if(dist < min) {
				min = dist;
				nearest = pair.Key;
			}
		}
		return nearest;
	}

	/// <summary>
	/// [AI]次のパトロール先へ移動する
	/// </summary>
	public bool MoveToTargetPatrolPoint(MultiBattleBaseController a_targetObject)
	{
		
		// Without a patrol AI or a current patrol point the character goes back to its start grid.
		var patrol = m_ai as AIEnemyPatrol;

		if(patrol == null) {
			return MoveToTargetStartGrid(a_targetObject);	// 初期地点に戻る
		}

		Point? target = patrol.GetCurrentPoint();
		if(target == null) {
			return MoveToTargetStartGrid(a_targetObject);	// 初期地点に戻る
		}

		Point myGrid = gridConverter.ConvertGridPosition(position);
		Point? nearGoal = null;
		// Rings start at 0, so the patrol point itself is tried first, then up to the attack
		// range.
		for(int i=0; i <= (int)GetAttackRange(); i++) {
			nearGoal = GetNearestEmptyTargetGrid(position, myGrid, (Point)target, i, GameSide.Enemy, true);
			if(nearGoal != null)
				break;
		}
		if(nearGoal == null)
			return false;

		// On the goal the result comes from centring; otherwise the move delegate runs.
		if(myGrid == nearGoal.Value) {	// 既に目的グリッドにいる場合
			return MoveToCenterForStay(myGrid);	// 立ち往生対処の為、一定位置に揃える
		}

		RunMoveToTargetPatrolPoint((Point)nearGoal);
		return true;
	}

	/// <summary>
	/// [AI]パトロール先を変更
	/// </summary>
	public bool UpdatePatrolTarget(MultiBattleBaseController a_targetObject) {
		var patrol = m_ai as AIEnemyPatrol;
		if(patrol == null) {
			return false;
		}
		// Advances to the next point; false only when the AI is not a patrol.
		patrol.NextPoint();
		return true;
	}

	/// <summary>[入力]心臓機の製作依頼</summary>
	public void OrderedBuildHeartMachine(MultiBattleBaseController a_targetObject) {
		// In Stay mode the build reservation is released instead of switching to building.
		if(m_aiMode == AIMode.Stay) {
			enemyManager.RemoveBuildReservedHeart(this);
			return;
		}
		SwitchMode(AIMode.Building);
	}
	/// <summary>[入力]心臓機の製作中断</summary>
	public void ReleaseOrderedBuildHeartMachine() {
		// Only undoes a building order; the mode goes back to what the enemy manager considers
		// suitable.
		if(m_aiMode == AIMode.Building) {
			enemyManager.RemoveBuildReservedHeart(this);
			SwitchMode(enemyManager.GetAppropriateMode(this));
		}
	}
	/// <summary>
	/// [AI]心臓機を製作する
	/// </summary>
	public bool BuildTargetHeart(MultiBattleBaseController a_targetObject) {
		if(a_targetObject == null) {
			return false;
		}
		// The target must be the buildable heart nearest this character, at the same level as its
		// grid.
		Point myGrid = gridConverter.ConvertGridPosition(position);
		Point targetGrid = gridConverter.ConvertGridPosition(a_targetObject.position);
		Point? nearGoal = GetPlayerBuildableHeartGrid(myGrid);
		if(nearGoal == null) {	// 対象がいない場合
			return false;
		}
		if(nearGoal.Value != targetGrid) {
			return false;
		}
		if(!IsSameLevel(myGrid, targetGrid)) {	// 移動範囲
			return false;
		}
		// A buildable grid means a new build, which needs a new sub-manager; otherwise the machine
		// there must be paused for building to resume.
		if(IsBuildableHeart(targetGrid)) {	// 作成なのかを事前に判定しておく
			if(enemysHeartMachineManager.CreateHeartMachineSubManager(BattleSide.Enemys, false) == null) {
				return false;
			}
		}
		else {
			// 再開の場合は製作一時停止状態かを確認しておかねば
			int heartMachineId = enemysHeartMachineManager.GetHeartMachinesIdOnGridPosition(targetGrid);
			// A missing parameter for the machine on the grid fails the task.
			var parameter = enemysHeartMachineManager.GetHeartMachineParameter(heartMachineId);
			if(parameter == null) {
				return false;
			}
			if(parameter.BuildState != HeartMachineController.State.BuildPause) {
			return false;
			}
		}
			// Runs the build delegate only after every check has passed.
			RunBuildTargetHeart(targetGrid);
		return true;
	}

	/// <summary>
	/// 心臓機を製作する
	/// </summary>
	public bool DoBuildTargetHeart(Point a_haertGrid, bool isFree) {
		// On success the build order is released, which returns the AI to its usual mode.
		if(!BuildOrResumeHeartMachineProc(position, gridConverter.ConvertGridPosition(position), a_haertGrid, GameSide.Enemy, isFree)) {
			return false;
		}
		ReleaseOrderedBuildHeartMachine();	// 解除要求
		return true;
	}
	public bool BuildOrResumeHeartMachineProc(Vector3 position, Point grid, Point tapPoint, GameSide side, bool freeBuild = false)
	{
		return BuildHeartMachine(position, grid, tapPoint, side, freeBuild);
	}

	/// <summary>[AI]製作依頼済みの心臓機を取得する</summary>
	public MultiBattleHeartObjController SelectBuildReservedHeart() {
		// The heart that the enemy manager has reserved for this character, if any.
		return enemyManager.GetBuildReservedHeart(this);
	}

	/// <summary>
	/// [AI]防衛対象を取得する(敵)
	/// </summary>
	public MultiBattleBaseController SelectCharacterForDefence() {
		// Only a character-defender AI has a character to defend.
		var defender = m_ai as AIEnemyCharacterDefender;
		if(defender == null) {
			return null;
		}
		return enemyManager.GetCharacterController(defender.characterId);
	}

	/// <summary>
	/// [AI]防衛対象を取得する(プレイヤー)
	/// </summary>
	public MultiBattleBaseController SelectTargetForDefence() {
		MultiBattleBaseController target = SelectCharacterForDefence();
		if(target == null) {	// 対象がいなくなった
			return null;
		}
		var character = target as MultiBattleCharacterController;
		if(character == null) {
			return null;
		}
		var targetNo = character.myParameter.GetTargetPlayerNo();
		// Player number 0 means the defended character has no target, so there is nothing to
		// intercept.
		if(targetNo == 0) {
			return null;
		}
		return playerManager.GetCharacterController(targetNo);
	}

	/// <summary>
	/// [AI]防衛対象キャラクターへ移動する
	/// </summary>
	public bool MoveToTargetCharacterForDefence(MultiBattleBaseController a_targetObject) {
		MultiBattleCharacterController character = a_targetObject as MultiBattleCharacterController;
		if(character == null) {
			return false;	// 型式が違う
		}
		// A dead defended character sends this one back to its start grid.
		if(character.isDead()) {
			return MoveToTargetStartGrid(a_targetObject);	// 開始地点に戻る
		}
		Point myPosition = gridConverter.ConvertGridPosition(position);
		Point playerPosition = gridConverter.ConvertGridPosition(a_targetObject.position);
		// The goal is a free grid within attack range of the defended character.
		Point? nearGoal = GetNearestEmptyTargetGrid(position, myPosition, playerPosition, (int)GetAttackRange(), GameSide.Enemy, false);
		if(nearGoal == null) {
			return false;
		}
		if(myPosition == nearGoal.Value) {	// 既に目的グリッドにいる場合
			return MoveToCenterForStay(myPosition);	// 立ち往生対処の為、一定位置に揃える
		}
		RunMoveToTargetCharacterForDefence((Point)nearGoal);
		return true;
	}

	/// <summary>
	/// [AI]防衛対象へ移動する
	/// </summary>
	public bool MoveToTargetHeart(MultiBattleBaseController a_targetObject) {
		if(a_targetObject == null) {
			return false;
		}
		Point myPosition = gridConverter.ConvertGridPosition(position);
		Point playerPosition = gridConverter.ConvertGridPosition(a_targetObject.position);
		// Range 1 keeps the defender next to the target.
		Point? nearGoal = GetNearestEmptyTargetGrid(position, myPosition, playerPosition, 1, GameSide.Enemy, false);
		if(nearGoal == null) {
			return false;
		}
		if(myPosition == nearGoal.Value) {	// 既に目的グリッドにいる場合
			return MoveToCenterForStay(myPosition);	// 立ち往生対処の為、一定位置に揃える
		}
		RunMoveToTargetHeart((Point)nearGoal);
		return true;
	}

//--------------------------------------------------------------
// ! @name 召喚関連
//--------------------------------------------------------------
	public bool IsLessThanSummonMax() {
		// Compares all units, not just active ones, with the summon limit.
		return indivUnitManager.allUnitNum < myParameter.GetSummonMax();
	}

	/// <summary>
	/// 必殺技が使えるかどうか(true:使える false:使えない)
	/// </summary>
	public bool IsSummonCrunch() {
		// Needs the unit count condition for this unit size and an attacking-player status.
		if(!ThinkingEnemyData.instance.IsCrunchNum(indivUnitManager.unitData.Size, indivUnitManager.allUnitNum)) {
			return false;
		}
		return BaseStatus.IsAttackingPlayer(currentStatus);
	}

	/// <summary>
	/// 特殊技が使えるかどうか(true:使える false:使えない)
	/// </summary>
	public bool IsSummonSpecial() {
		return ThinkingEnemyData.instance.IsSpecialNum(indivUnitManager.unitData.Size, indivUnitManager.allUnitNum);
	}

	/// <summary>
	/// 苦戦状態かどうか(true:苦戦状態、false:苦戦状態ではない)
	/// </summary>
	public bool IsCrisis() {
		// The HP ratio and unit count must meet the crisis condition, and the character must be
		// attacking a player.
		if(!ThinkingEnemyData.instance.IsCrisis((float)baseParam.GetCurrentHp()/(float)baseParam.GetMaxHp(), indivUnitManager.allUnitNum)) {
			return false;
		}
		return BaseStatus.IsAttackingPlayer(currentStatus);
	}

	/// <summary>
	/// [AI]通常召喚
	/// </summary>
	/// <returns>召喚数</returns>
	public int SummonNunNormal() {
		// The count depends on the AI type and the unit size.
		int num = ThinkingEnemyData.instance.SummonNum(m_ai.type, indivUnitManager.unitData.Size);
		return num;
	}

	/// <summary>
	/// [AI]通常召喚
	/// </summary>
	/// <returns>召喚成功</returns>
	public bool SummonNormal() {
		return RunSummon(SummonNunNormal());
	}

	/// <summary>
	/// [AI]苦戦召喚
	/// </summary>
	public bool SummonCrisis() {
		// The crisis count depends only on unit size.
		return RunSummon(ThinkingEnemyData.instance.SummonNumCrisis(indivUnitManager.unitData.Size));
	}

	/// <summary>
	/// チュートリアル用召喚制限
	/// </summary>
	public void RestrictSummonInTutorial() {
		// Nothing changes while below the limit; once reached, the limit is set to 0 so
		// IsLessThanSummonMax stays false.
		if(IsLessThanSummonMax()) {
			return;
		}
		myParameter.SetSummonMax(0);
	}
}
