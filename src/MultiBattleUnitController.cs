/*
 * Drives one battle unit: it places the unit beside its parent character, takes move orders,
 * switches among idle, move, attack and death states, and randomizes its attack interval.
 * Initialize_ needs myParameter and its unit manager set first, because it reads the group index,
 * the parent's grid and the unit positions of both sides to pick a start cell. The MoveTo
 * overloads turn a goal or a route into nodeList and then hand off to StartMoveProc. An attack
 * order stores a reservation target in myParameter and starts at once only when the unit is idle.
 * Otherwise ArrivedAtDestination_ starts the reserved attack when movement ends. BaseUnitOrderProc
 * gates most orders and rejects them once the status is either DIE_CASTLE value or WIN.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiBattleUnitController : MultiBattleBaseController
{
	public UnitParameter myParameter;		//パラメーターの所持変数

	public bool isTouched;					//タッチ中かどうか
	public TouchType touchType;				//タッチの種類
	public System.Action dieAnimation;			//消滅アニメーションのアクション

	//パラメータ側の取りまとめを持つ
	public MultiBattleIndividualUnitManager unitManager {
		// Both accessors read or write myParameter directly, so a null myParameter throws here;
		// SetUnitParameter has to run before this property is used.
		get { return myParameter.unitManager; }
		set { myParameter.unitManager = value; }
	}

	public void Initialize_(int a_index)
	{
		int l_groupIndex = unitManager.GetUnitGroupIndex(myNo);
		int l_now = unitManager.GetNowGrid(l_groupIndex);

		//情報引き渡し
		gridConverter = stageManager.GetGridConverter();
		gridMap = stageManager.GetGridMap();

		//HPの設定
		myParameter.SetCurrentHp(myParameter.GetMaxHp());

		//独自セットされるスタート地点情報の引き渡し
		bool l_isMoving = false;
		List<int> l_positions;

		// Builds the list of occupied cells to avoid: this side's units under other parents plus
		// the other side's list from the parameterless GetPositions. It then copies the parent's
		// moving flag and world position.
		if (unitManager.battleSide == BattleSide.Player) {
			l_positions = playerUnitManager.GetPositions(unitManager.parentId);
			l_positions.AddRange(enemyUnitManager.GetPositions());

			MultiBattleCharacterController l_parent = playerManager.GetCharacterController(unitManager.parentId);
			l_isMoving = BaseStatus.IsMoving(l_parent.GetStatus());
			position = l_parent.position;
		} else {
			l_positions = enemyUnitManager.GetPositions(unitManager.parentId);
			l_positions.AddRange(playerUnitManager.GetPositions());

			MultiBattleCharacterController l_parent = enemyManager.GetCharacterController(unitManager.parentId);
			l_isMoving = BaseStatus.IsMoving(l_parent.GetStatus());
			position = l_parent.position;
		}
		Point l_parentGrid = gridConverter.ConvertGridPosition(position);
		Point l_newParentGrid = new Point(0, 0);
		nsRouteSearch.ShortTableSearch l_shortSearch = gridMap.GetShortSearch();

		//必要な１分前のグリッドを要求する処理
		if (l_isMoving) {
			unitManager.MakeUnitPosition(unitManager.parentGridIndex, GetDirectionNo(), l_shortSearch, l_positions);
		} else {
			unitManager.MakeUnitPosition(l_shortSearch.GetIndex(l_parentGrid.x, l_parentGrid.y), GetDirectionNo(), l_shortSearch, l_positions);
		}

		// The group's cell is read again because MakeUnitPosition has just recomputed it.
		l_now = unitManager.GetNowGrid(l_groupIndex);
		l_newParentGrid.Set(l_shortSearch.GetX(l_now), l_shortSearch.GetY(l_now));
		// A unit whose parent is moving starts on the parent's cell; otherwise it starts directly
		// on its own assigned cell.
		if (l_isMoving) {
			pStart = l_parentGrid;
			pGoal = l_newParentGrid;
		} else {
			pStart = l_newParentGrid;
		}
		position = gridConverter.ConvertPosition(pStart);

		// pGoal is rebuilt from lastTouchPosition, which equals the start position here, so the
		// unit begins idle with start, goal, arrival point and temp grid all on the same cell.
		currentStatus = MultiBattleTable.IDLE;
		lastTouchPosition = position;
		pGoal = gridConverter.ConvertGridPosition(lastTouchPosition);
		arrivalPosition = gridConverter.ConvertPosition(pGoal.x, pGoal.y);
		tempGridPosition = gridConverter.ConvertGridPosition(position);
	}

	public void SetUnitParameter(UnitParameter param)
	{
		// The same object is kept both as the base class's baseParam and as myParameter, so
		// changes through either reference affect both.
		baseParam = param;
		myParameter = param;
	}

	public UnitParameter GetUnitParameter()
	{
		return myParameter;
	}

	//目的地にたどりつくまでの、マップ移動用の座標リストを作成
	public List<Point> MakeComplianceRoute(Point a_startPoint, List<Point> a_route, Point a_endPoint)
	{
		// Returns waypoints after a_startPoint, which is never added itself. In table mode the
		// list ends at the first point the table reports as directly connected to a_endPoint, with
		// a_endPoint appended after it.
		List<Point> l_list = new List<Point>();

		if (GameConst.IS_ENABLE_SEARCH_TABLE) {
			nsRouteSearch.ShortTableSearch l_search = gridMap.GetShortSearch();

			short l_start = (short)l_search.GetIndex(a_startPoint.x, a_startPoint.y);
			short l_end = (short)l_search.GetIndex(a_endPoint.x, a_endPoint.y);

			//目的地へ直で行けるなら。
			if (l_search.IsDirectly(l_start, l_end)) {
				l_list.Add(a_endPoint);
				return l_list;
			}

			//目的地にいけないなら、取りあえず一番近い通路を起点にする
			if (a_route.Count > 0) {
				short l_first = (short)l_search.GetIndex(a_route[0].x, a_route[0].y);
				//直で行けないなら、目の前までの簡易経路を作る
				if (!l_search.IsDirectly(l_start, l_first)) {
					List<short> l_list1 = l_search.GetObjectiveIndexList(l_start, l_first);
					foreach (short l_index in l_list1) {
						// The loop stops before l_first so that the route loop below adds that
						// point exactly once.
						if (l_index == l_first) {
							break;
						}
						l_list.Add(new Point(l_search.GetX(l_index), l_search.GetY(l_index)));
						if (l_search.IsDirectly(l_index, l_end)) {
							l_list.Add(a_endPoint);
							return l_list;
						}
					}
				}

				//後はルート通りに
				foreach (Point l_point in a_route) {
					l_list.Add(l_point);
					l_start = (short)l_search.GetIndex(l_point.x, l_point.y);
					if (l_search.IsDirectly(l_start, l_end)) {
						l_list.Add(a_endPoint);
						return l_list;
					}
				}
			}

			// Reached when a_route is empty or no point along the way connected directly to the
			// end; the table's index list from l_start is appended as-is.
			List<short> l_list2 = l_search.GetObjectiveIndexList(l_start, l_end);
			foreach (short l_index in l_list2) {
				l_list.Add(new Point(l_search.GetX(l_index), l_search.GetY(l_index)));
			}
		} else {	// ！！！実検証用に。実際はテーブルしない状態もありえるかも。只単純にポイントに突っ込むだけ。
			foreach(Point l_point in a_route) {
				l_list.Add(l_point);
			}
			l_list.Add(a_endPoint);
		}
		return l_list;
	}

	public bool BaseUnitOrderProc()
	{
		// These three statuses block every order method that calls this check.
		if (currentStatus == MultiBattleTable.DIE_CASTLE_E ||
            currentStatus == MultiBattleTable.DIE_CASTLE_P ||
            currentStatus == MultiBattleTable.WIN) {
			return false;
		}
		return true;
	}

    /// <summary>
    /// 親がスキル発動中か調べます。
    /// trueがスキル発動中です。
    /// </summary>
    /// <returns></returns>
    public bool IsParentOpenSkill()
    {
        // Stays -1 when no parent controller is found, and that -1 is what IsOpeningSkill
        // receives.
        int l_status = -1;
        if(unitManager.battleSide == BattleSide.Player)
        {
            MultiBattleCharacterController character = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetMultiBattleCharacterManager().GetCharacterController(unitManager.parentId);
            if (character != null)
            {
                l_status = character.GetStatus();	// 指定ユニットに親が居ない場合はnull
            }
        }
        else
        {
            MultiBattleCharacterController character = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetMultiBattleCharacterManager().GetCharacterController(unitManager.parentId);
            if(character != null)
            {
                l_status = character.GetStatus();
            }
        }
        return BaseStatus.IsOpeningSkill(l_status);
    }

	public void MoveTo(Vector3 position, 				//行き先の座標
			Point grid, 									//グリッド位置
			Point goal, 									//ゴール位置
			TouchType touchType,							//シングルタップかダブルタップか
			System.Action runAnimation = null,				//シングルタップ中の歩くアニメーションのアクション
			System.Action idleAnimation = null)
	{
		// Single-goal overload: nodeList holds only the goal cell.
		if (!BaseUnitOrderProc()) return;

        //スキル発動中か
        if (IsParentOpenSkill())
            return;

        isTouched = true;
		this.touchType = touchType;

		// Start and goal are updated before the touch type is queued; each accepted order enqueues
		// one entry in touchQueue.
		UpdateStartAndGoalPosition(position, goal);
        
        touchQueue.Enqueue(touchType);
		nodeList = new List<Node>();
		nodeList.Add(new Node(goal.x, goal.y));

		StartMoveProc(grid, touchType, runAnimation, idleAnimation);
	}

	public void MoveTo(Vector3 position, 			//行き先の座標
			Point grid, 							//グリッド位置
			List<Point> pointList, 					//移動グリッドリスト（開始と終了位置の間）
                                                    //X軸の右下が正。左上が負を指すｘとｙ軸で構成されます。
            TouchType touchType,                    //シングルタップかダブルタップか
                                                    //ダブルタップの理由が行きと帰りを表すので、セカンドタップの編成を記録する。
			System.Action runAnimation = null,		//シングルタップ中の歩くアニメーションのアクション
			System.Action idleAnimation = null)
	{
		if (!BaseUnitOrderProc()) return;

        //スキル発動中か
        if(IsParentOpenSkill())
            return;

		// An empty route is rejected before any state is touched, so isTouched and touchType keep
		// their previous values.
		if(pointList.Count == 0) {
			return;
		}
		
		isTouched = true;
		this.touchType = touchType;

		// The last route point becomes the goal.
		UpdateStartAndGoalPosition(position, pointList[pointList.Count-1]);
        
        touchQueue.Enqueue(touchType);
        nodeList = new List<Node>();
		foreach(Point l_point in pointList) {
			nodeList.Add(new Node(l_point.x, l_point.y));
		}

		StartMoveProc(grid, touchType, runAnimation, idleAnimation);
	}

    public void MoveTo(Vector3 position, 			//行き先の座標
            Point grid, 							//グリッド位置
            List<int> indexList, 					//移動グリッドリスト（開始と終了位置の間）
													//Ｙ軸の計算が行われてます。
            TouchType touchType,                    //シングルタップかダブルタップか
            System.Action runAnimation = null,		//シングルタップ中の歩くアニメーションのアクション
            System.Action idleAnimation = null)
    {
        if (!BaseUnitOrderProc()) return;

        //スキル発動中か
        if (IsParentOpenSkill())
            return;

        if (indexList.Count == 0)
        {
            return;
        }

        isTouched = true;
        this.touchType = touchType;

        // Map indices are turned into grid x/y through the simple map, both for the goal and for
        // each node.
        int l_index = indexList[indexList.Count - 1];
        int l_tx = gridMap.GetSimpleMap().GetX(l_index);
        int l_ty = gridMap.GetSimpleMap().GetY(l_index);
        UpdateStartAndGoalPosition(position, new Point(l_tx, l_ty));

        touchQueue.Enqueue(touchType);
        nodeList = new List<Node>();
        foreach (int l_index2 in indexList)
        {
            int l_tx2 = gridMap.GetSimpleMap().GetX(l_index2);
            int l_ty2 = gridMap.GetSimpleMap().GetY(l_index2);
            nodeList.Add(new Node(l_tx2, l_ty2));
        }

        StartMoveProc(grid, touchType, runAnimation, idleAnimation);
    }

	public void StartMoveProc(Point grid, 			//グリッド位置
			TouchType type, 						//シングルタップかダブルタップか
			System.Action runAnimation = null,		//シングルタップ中の歩くアニメーションのアクション
			System.Action idleAnimation = null)
	{
		// The arrival position is refreshed before the goal comparison, whichever branch follows.
		UpdateArraivalPosition();

		//もともといる地点から移動する必要がない場合
		if (grid == pGoal) {
			ChangeStatus(MultiBattleTable.IDLE);
			if(idleAnimation != null) {
				idleAnimation();
			}
		} else {	//ゴールに来るまでにルートが必要な時

			//ダブルタップされたときは、その敵と行動を共にする
			if (type == TouchType.Double) {
				myParameter.ClearTargetPlayerId();
				myParameter.ClearTargetEnemyId();

				myParameter.ClearReservationTarget();
			}

			// The attack frame counter is reset to 1 each time a move starts.
			attackEnemySpanFrameCount = 1;
			// The status comes from the touchType field that MoveTo assigned, not from the type
			// argument.
			ChangeStatus(touchType == TouchType.Single ? MultiBattleTable.MOVE_CASTLE : MultiBattleTable.MOVE_ENEMY);

			if (runAnimation != null) {
				runAnimation();
			}
		}
	}

	public void ChangeStateToAttackCharacter(int targetId, BattleSide targetSide)
	{
		if (!BaseUnitOrderProc()) return;

		// When the unit is not idle, only the reservation and target id are recorded;
		// ArrivedAtDestination_ starts the attack later.
		myParameter.SetReservationTarget(targetSide == BattleSide.Player ? UnitParameter.Target.Player : UnitParameter.Target.Enemy);
		myParameter.SetTargetCharacterId(targetId, targetSide);

		if (currentStatus == MultiBattleTable.IDLE)
		{
			ChangeStateToAttackCharacterStart(targetSide);
		}
	}

	public void ChangeStateToAttackCharacterStart(BattleSide battleSide)
	{
		if (!BaseUnitOrderProc()) return;

		// Once the attack status is set, the reservation is cleared so that arrival will not start
		// it a second time.
		ChangeStatus(battleSide == BattleSide.Player ? MultiBattleTable.ATTACK_PLAYER : MultiBattleTable.ATTACK_ENEMY);	
		myParameter.ClearReservationTarget();
	}

	public void ChangeStateToAttackPlayer(int targetId)
	{
		ChangeStateToAttackCharacter(targetId, BattleSide.Player);
	}

	public void ChangeStateToAttackPlayerStart()
	{
		ChangeStateToAttackCharacterStart(BattleSide.Player);
	}

	public void ChangeStateToAttackEnemy(int targetEnemyId)
	{
		ChangeStateToAttackCharacter(targetEnemyId, BattleSide.Enemys);
	}

	public void ChangeStateToAttackEnemyStart()
	{
		ChangeStateToAttackCharacterStart(BattleSide.Enemys);
	}

	public void ChangeStateToAttackCastle(BattleSide targetSide)
	{
		if (!BaseUnitOrderProc()) return;

		//城がやられてるなら攻撃したくない
		if (!IsCastleAlive(targetSide)) {
			return;
		}

		myParameter.SetReservationTarget(UnitParameter.Target.Castle);
		myParameter.SetTargetCastleSide(targetSide);

		if (currentStatus == MultiBattleTable.IDLE)
		{
			ChangeStateToAttackCastleStart();
		}
	}

	public void ChangeStateToAttackCastleStart()
	{
		if (!BaseUnitOrderProc()) return;

		// Any target side other than Enemys selects ATTACK_CASTLE_P.
		if (myParameter.GetTargetCastleSide() == BattleSide.Enemys)
		{
            ChangeStatus(MultiBattleTable.ATTACK_CASTLE_E);
		}
		else
		{
			ChangeStatus(MultiBattleTable.ATTACK_CASTLE_P);
		}
		myParameter.ClearReservationTarget();
	}



	public void ChangeStateToAttackEnemyHeartMachine(int targetId)
	{
		if (!BaseUnitOrderProc()) return;

		myParameter.SetReservationTarget(UnitParameter.Target.EnemyHeartMachine);
		myParameter.SetTargetHeartMachineId(targetId);

		// Unlike character and castle orders, heart machine attacks start immediately, whatever
		// the current status.
		ChangeStateToAttackEnemyHeartMachineStart();
	}

	public void ChangeStateToAttackEnemyHeartMachineStart()
	{
		if (!BaseUnitOrderProc()) return;

		ChangeStatus(MultiBattleTable.ATTACK_HEART_MACHINE_E);
		myParameter.ClearReservationTarget();
	}

	public void ChangeStateToAttackPlayerHeartMachine(int targetId)
	{
		if (!BaseUnitOrderProc()) return;
		
		myParameter.SetReservationTarget(UnitParameter.Target.PlayerHeartMachine);
		myParameter.SetTargetHeartMachineId(targetId);

		ChangeStateToAttackPlayerHeartMachineStart();
	}

	public void ChangeStateToAttackPlayerHeartMachineStart()
	{
		if (!BaseUnitOrderProc()) return;

		ChangeStatus(MultiBattleTable.ATTACK_HEART_MACHINE_P);
		myParameter.ClearReservationTarget();
	}

	public void ChangeStateToIdleProc(System.Action animation = null)
	{
		if (!BaseUnitOrderProc()) return;

		ChangeStatus(MultiBattleTable.IDLE);

		if (animation != null) {
			animation();
		}
	}

	public bool ChangeStateToDead()
	{
		if (!BaseUnitOrderProc()) {
			return false;
		}

		// Every target and the reservation are cleared before the death status is set. Enemy-side
		// units get DIE_CASTLE_P and all others get DIE_CASTLE_E.
		myParameter.ClearReservationTarget();
		myParameter.ClearTargetEnemyId();
		myParameter.ClearTargetHeartMachineId();
		myParameter.ClearTargetPlayerId();

		ChangeStatus((unitManager.battleSide == BattleSide.Enemys) ? MultiBattleTable.DIE_CASTLE_P : MultiBattleTable.DIE_CASTLE_E);
		if (dieAnimation != null) {
			dieAnimation();
		}

		return true;
	}
    //グリッドを移動する処理。
    //更に、スタート地点とゴール地点が決まってるルートなら、ルート通りにグリッドを動かす
    public void ProcUnitArrivedRoutePoint_()
	{
		// Unity's Vector3 equality allows a small tolerance, so this fires once the unit is
		// effectively on the arrival point.
		if (position == arrivalPosition) {
			// With route points remaining, the next arrival point is loaded; otherwise the unit
			// has finished its movement.
			if (ExistsRoot) {	//引数によって行かなきゃいけないグリッドの座標の情報がきたので(ルートの決定で)
				UpdateArraivalPosition();
			} else {			//もし着いたよって時は次のカウンターを読みだしてゴールに行ったかどうかとかを判断して処理して欲しい
				ArrivedAtDestination_();
			}
		}
	}

	//グリッド上で移動しきったね処理
	protected void ArrivedAtDestination_()
	{
        // Starts whichever attack was reserved while moving; with no reservation, the unit goes
        // idle.
        switch (myParameter.GetReservationTarget())
        {
            case UnitParameter.Target.Player:
                ChangeStateToAttackPlayerStart();
                break;
            case UnitParameter.Target.Enemy:
                ChangeStateToAttackEnemyStart();
                break;
            case UnitParameter.Target.Castle:
                ChangeStateToAttackCastleStart();
                break;
            case UnitParameter.Target.EnemyHeartMachine:
                ChangeStateToAttackEnemyHeartMachineStart();
                break;
            case UnitParameter.Target.PlayerHeartMachine:
                ChangeStateToAttackPlayerHeartMachineStart();
                break;
            default:
                ChangeStatus(MultiBattleTable.IDLE);
                break;
        }
    }

	public int GetAttackRandomSpanFrame()
	{
		int spanFrame = myParameter.GetAttackSpanFrame();
        // A unit for which IsAttackKeyUnit is true gets the base span unchanged.
        if (unitManager.IsAttackKeyUnit(myNo)) {
            return spanFrame;	//ユニットマネージャが仕切るから
        }
        // The first call picks a random span and caches it in myParameter. Random.Range with ints
        // excludes the maximum, so a base span of 30 gives 25 to 34. A cached result of 0 or less
        // is picked again on the next call.
        if (myParameter.GetAttackRndSpanFrame() <= 0) {
            int buf = 5;

            int around = spanFrame - buf;
            int end = spanFrame + buf;
            spanFrame = UnityEngine.Random.Range(around, end);

            myParameter.SetAttackRndSpanFrame(spanFrame);
        } else {
            spanFrame = myParameter.GetAttackRndSpanFrame();
        }

		return spanFrame;
    }
}
