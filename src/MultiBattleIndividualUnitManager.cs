/*
 * Keeps the summoned units of one parent character on one battle side: a queue of reserved
 * summons, unit controllers keyed by unit index, their lane groups and their grid positions.
 * MultiReserve pays the heart cost and queues a summon, SummonStart begins it when none is
 * running, and SummonComplete_ activates a controller at the index chosen by MakeUnitId and then
 * starts the next reserved summon. The add and remove paths keep unitNum, m_unitIndexMax and each
 * controller's activeSelf in step, and the other methods read that shared state. Damage and heal
 * methods walk indices from m_unitIndexMax down to 0, so the highest active indices are picked
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiBattleIndividualUnitManager
{
	/// <summary>
	/// Constant true, so the checks on isUnitGroup and m_isUnitGroup below always go on to the
	/// lane-group logic.
	/// </summary>
	public const bool m_isUnitGroup = true ;
	public const bool m_isEnableDieMotion = true ;
	/// <summary>
	/// Elapsed time of the summon in progress; SummonStart, SummonComplete_ and CancelAllReserve
	/// reset it to 0.
	/// </summary>
	public	float						m_timer;

	/// <summary>
	/// True while one unit is mid-summon; it counts as one extra unit in allUnitNum and makes
	/// SummonStart return without starting another.
	/// </summary>
	public 	bool						m_isSummoning;

	/// <summary>
	/// Lane groups indexed by GetUnitGroupIndex; AddUnitToGroup grows the list on demand, and
	/// ClearGroup empties the groups without taking them out of the list.
	/// </summary>
	public	List<MultiBattleUnitGroupManager>	m_unitGroup;
	/// <summary>
	/// Controllers keyed by unit index. Removing or killing a unit only clears activeSelf and
	/// leaves the entry here, so liveness must be checked with IsUnitValid rather than ContainsKey.
	/// </summary>
	public	Dictionary< int, MultiBattleUnitController >	unitControllerDict = new Dictionary<int, MultiBattleUnitController>();
	/// <summary>
	/// Unit index to grid index, rebuilt by MakeUnitPositionsRun and cleared when the last unit is
	/// removed.
	/// </summary>
	public	Dictionary< int, int > 		m_unitPositions = new Dictionary<int, int>();
	/// <summary>
	/// Highest index of an active unit, or 0 when there are none; damage and heal loops start here
	/// and walk down, and MakeUnitId scans up to it for a free slot.
	/// </summary>
	public	int							m_unitIndexMax;
    public  Dictionary<int, int>    m_reserveDamage;
    public  bool m_isInvincible   = false;
    /// <summary>
    /// Set to false while MakeUnitPositionsRun rebuilds m_unitPositions, so GetNowGrid reports -1
    /// instead of a half-built mapping.
    /// </summary>
    public  bool m_isUnitPositionFix = true;

	public static bool isUnitGroup
	{
		get{
			return m_isUnitGroup;
		}
	}
	public BattleSide battleSide	{ get; set; }
	public BattleSide simulatedBattleSide
	{
		get{
			return this.battleSide;
		}
	}
	public BattleSide targetBattleSide
	{
		get{
			// Any side other than Player maps to Player, so only Player targets Enemys.
			int result = (this.battleSide == BattleSide.Player) ? (int)BattleSide.Enemys : (int)BattleSide.Player;
			return (BattleSide)result;
		}
	}
	public int parentId		{ get; set; }
	public int parentGridIndex		{ get; set; }
	public UnitData unitData	{ get; set; }
	public int unitNum 			{ get; set; }
	public int reserveNum		{ get; set; }
	/// <summary>
	/// Counts active, reserved and in-progress units: 2 active, 3 reserved and one summoning give
	/// 6. totalSize uses this, so queued summons already take up size.
	/// </summary>
	public int allUnitNum		{ get{ return this.unitNum + this.reserveNum + (this.m_isSummoning ? 1 : 0); }	}


	public bool isInvincible
	{
		get{ return this.m_isInvincible;}
		set{ this.m_isInvincible = value; }
	}

	MultiBattleUnitManager unitManager
	{
		get{
			// Looked up from the current scene on each access, so cost and heart calls go to the
			// unit manager of this side.
			return (this.battleSide == BattleSide.Player) ? Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerUnitManager>().GetMultiBattleUnitManager() : Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyUnitManager>().GetMultiBattleUnitManager();
		}
	}

	//----------------------------------------------------------------------
	// 召喚時間スキル補正
	//----------------------------------------------------------------------
	public float summonTimeSkillRate
	{
		get{
			// Falls back to a rate of 1.0 when the side's character manager or the parent
			// character cannot be found.
			if(this.battleSide == BattleSide.Enemys) {
				MultiBattleCharacterManager charaManager   = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetMultiBattleCharacterManager();
				MultiBattleCharacterController chara       = null;
				
				if(charaManager != null) {
	                chara       = charaManager.GetCharacterController(this.parentId);
				}
				if(chara == null) {
					return 1.0f;
				}
	            return chara.GetSkillSummonSpeedRate();
			}
			MultiBattleCharacterManager charaManager2   = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetMultiBattleCharacterManager();
			MultiBattleCharacterController chara2       = null;
			if(charaManager2 != null) {
                chara2 = charaManager2.GetCharacterController(this.parentId);
			}
			if(chara2 == null) {
				return 1.0f;
			}
            return chara2.GetSkillSummonSpeedRate();
		}
	}
	//----------------------------------------------------------------------
	// 召喚時間パンドラ補正
	//----------------------------------------------------------------------
	public float summonTimePandoraRate
	{
		get{
			if(this.battleSide == BattleSide.Enemys) {
				MultiBattleCharacterController chara   = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetMultiBattleCharacterManager().GetCharacterController(this.parentId);
				return chara.PandoraSummonSpeedRate;
			}
			MultiBattleCharacterController chara2      = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetMultiBattleCharacterManager().GetCharacterController(this.parentId);
			
            return chara2.PandoraSummonSpeedRate;
		}
	}
	//----------------------------------------------------------------------
	// 召喚時間崩し補正とスナップ補正取得
	//	※スナップは一人目で代表としているので
	//	　二人目以降が崩しされていても影響を受けない
	//----------------------------------------------------------------------
	public float summonTimeSummonRate
	{
		get{
			// Requires a controller at key 0; otherwise the dictionary indexer throws
			// KeyNotFoundException.
			return this.unitControllerDict[0].AbilitySummonSpeedRate;
		}
	}

	/// <summary>
	/// A unit counts as valid only if its index has a controller and that controller is active.
	/// </summary>
	public bool IsUnitValid(int a_index)
	{
		if(!unitControllerDict.ContainsKey(a_index))
			return false;

		return unitControllerDict[a_index].activeSelf;
	}
	public List<int> positions 
	{
		get
		{
			// The parent's grid comes first, then the unit grids in the dictionary's enumeration
			// order.
			List<int> result = new List<int>( this.m_unitPositions.Values);
			result.Insert(0, this.parentGridIndex);
			return result;
		}
	}
	//----------------------------------------------------------------------
	//■ユニットのサイズから、格納できる最大数を取得
	//----------------------------------------------------------------------
	public static int MaxUnitNum( UnitData.SIZE a_size )
	{
		// Capacity by size class: small 40, middle 20, large 10; any other value yields 0.
		switch( a_size )
		{
			case UnitData.SIZE.SMALL:return 40;
			case UnitData.SIZE.MIDDLE:return 20;
			case UnitData.SIZE.LAEGE:return 10;
			default: return 0;
		}
	}



	//----------------------------------------------------------------------
	//■初期化
	//----------------------------------------------------------------------
	public void Initialize()
	{
		// Resets the counts and recreates the position, group and reserve-damage containers;
		// unitControllerDict, m_unitIndexMax and m_timer keep their values.
		this.reserveNum = 0;
		this.unitNum = 0;
		this.m_isSummoning = false;

		this.m_reserveDamage = new Dictionary<int, int>();
		this.m_unitPositions = new Dictionary<int, int>();
		this.m_unitGroup = new List<MultiBattleUnitGroupManager>();
	}

	//----------------------------------------------------------------------
	//■個人用ユニットコントローラーを作成
	//----------------------------------------------------------------------
	private MultiBattleUnitController CreateUnitController( int a_unitId )
	{
		// Builds a controller whose stats are copied from unitData. It starts inactive and becomes
		// a live unit only when SummonComplete_ sets activeSelf.
		MultiBattleUnitController individualUnitController = new MultiBattleUnitController();

		UnitData.SIZE size = MultiBattleSharedLogic.GetUnitSize(this.unitData.ModelId);
		UnitParameter unitParam = new UnitParameter();

		unitParam.SetRunSpeed( unitData.RunSpeed);
		unitParam.SetMaxHp( unitData.Hp);
		unitParam.SetAttackSpeedRate( this.unitData.AttackSpeedRate);
		unitParam.SetAttack( this.unitData.Attack);
		unitParam.unitManager = this;

		// Units head for the opposing castle; a side other than Player or Enemys gets no target
		// castle set here.
		switch (this.battleSide) 
		{
		case BattleSide.Player:
			unitParam.SetTargetCastleSide(BattleSide.Enemys);
			break;
		case BattleSide.Enemys:
			unitParam.SetTargetCastleSide(BattleSide.Player);
			break;
		}
		
		individualUnitController.SetUnitParameter(unitParam);

		individualUnitController.unitManager = this;
		individualUnitController.SetMyNo( a_unitId );
		individualUnitController.activeSelf = false;

		return individualUnitController;
	}
	//----------------------------------------------------------------------
	public void UpdataCharacterPositionGrid( int a_position)
	{
		// Moves only the parent's grid; m_unitPositions is not recomputed until
		// MakeUnitPositionsRun runs.
		this.parentGridIndex = a_position;
	}
	//----------------------------------------------------------------------
	//■ユニットのコストを取得
	//----------------------------------------------------------------------
	public int reserveCost
	{
		get
		{
			if(unitData == null){ return 0;}

			// Cost still owed by queued summons: 3 reserved at a summon cost of 5 gives 15. The
			// summon in progress is not included.
			return (this.reserveNum * unitData.SummonCost);
		}
	}
	//----------------------------------------------------------------------
	//■全てのユニットのサイズを取得
	//----------------------------------------------------------------------
	public int totalSize
	{
		get
		{
			if(unitData == null){ return 0;}

			// Integer value of the size enum times allUnitNum, so reserved and in-progress units
			// are included.
			return (this.allUnitNum * (int)unitData.Size); 
		}
	}

	//----------------------------------------------------------------------
	public int totalCompleteSize
	{
		get
		{
			if(unitData == null){ return 0;}

			// Only active units count here, unlike totalSize.
			return (this.unitNum * (int)unitData.Size); 
		}
	}

	//----------------------------------------------------------------------
	//■存在している個人用ユニットのインデックスリストを作成
	//----------------------------------------------------------------------
	public List<int> GetActiveIndexList()
	{
		List<int> result = new List<int>();
		// The order follows dictionary enumeration, and MakeUnitPositionsRun pairs grids with
		// indices in this order.
		foreach( KeyValuePair< int, MultiBattleUnitController > item in unitControllerDict)
		{
			if(!item.Value.activeSelf){ continue;}
			result.Add( item.Key);
		}
		return result;
	}
	//----------------------------------------------------------------------
	//■個人用ユニットを取得
	//----------------------------------------------------------------------
	public MultiBattleUnitController GetUnitController(int index)
	{
		if(!unitControllerDict.ContainsKey(index)){ return null;}
		
		return this.unitControllerDict[index];
	}
	//----------------------------------------------------------------------
	//■コストが足りるかを取得
	//----------------------------------------------------------------------
	public bool IsEnoughCost()
	{
		return this.unitManager.CostMet( this.unitData.SummonCost);
	}
	//----------------------------------------------------------------------
	//■コストが足りるかを取得
	//----------------------------------------------------------------------
	public bool IsEnoughCost(int heart)
	{
		// Same check as above, with the given heart value also passed to CostMet.
		return this.unitManager.CostMet( heart,this.unitData.SummonCost);
	}
	//----------------------------------------------------------------------
	//■サイズが足りるかを取得
	//----------------------------------------------------------------------
	public bool IsEnoughSize()
	{
		// Asks the side's unit manager about room for one more unit of this size.
		return this.unitManager.TotalSizeMet( (int)this.unitData.Size);
	}
	//----------------------------------------------------------------------
	public void SummonStart()
	{
		//召喚時は何もしない
		if( m_isSummoning){ return;}
		//予約されていない
		if( reserveNum == 0){ return;}
				
		// Takes one reserved unit off the queue and starts its summon timer from zero; the guards
		// above return first when a summon is already running or nothing is reserved.
		m_timer = 0;
		--reserveNum;
		m_isSummoning = true;
		
	}

	//----------------------------------------------------------------------
	//■予約追加
	//----------------------------------------------------------------------
	public bool MultiReserve()
	{
		if( unitData == null) { return false;}

		// The heart cost is paid when the unit is queued, not when its summon finishes.
		unitManager.ConsumeHeart.Invoke( this.unitData.SummonCost);
		
		++reserveNum;
		
		// Starts this summon at once if none is running; otherwise it waits in reserveNum until
		// SummonComplete_ calls SummonStart again.
		SummonStart();
		
		return true;
	}
	//----------------------------------------------------------------------
	//■現在のハートを取得
	//----------------------------------------------------------------------
	public int GetCurrentHeart()
	{
		return unitManager.GetHeart.Invoke();	
	}


	//----------------------------------------------------------------------
	//■ユニットの配置を作成
	//----------------------------------------------------------------------
	public void MakeUnitPosition( int a_startIndex , int a_direction, nsRouteSearch.SearchMap a_searchMap, List<int> a_invalidGrids )
	{
		// Same steps as the ShortTableSearch overload below, but the search runs on an
		// nsRouteSearch.SearchMap.
		MakeUnitPositionsRun( a_startIndex, a_direction, a_searchMap, a_invalidGrids);
	}
	//----------------------------------------------------------------------
	public void MakeUnitPositionsRun( int a_startIndex , int a_direction, nsRouteSearch.SearchMap a_searchMap, List<int> a_invalidGrids )
	{
		m_isUnitPositionFix = false;
		// Adding the start grid to the caller's invalid list keeps units off the parent's own
		// grid; the caller's list is changed in place.
		a_invalidGrids.Add( a_startIndex);
		this.parentGridIndex = a_startIndex;
		// Requests one grid per valid lane group, searched in the side-specific direction order.
		List<int> 	nearInvalid = a_searchMap.SearchValidNearGrids( a_startIndex, NeedPositionCount(), GetDirectionEnum(a_direction),	a_invalidGrids);
		int 				checkedIndex = 0;
		
		m_unitPositions.Clear();
		
		List<int>   iList = GetActiveIndexList();
		
		foreach( short item in nearInvalid)
		{
			// The k-th active unit index receives the k-th grid found.
			m_unitPositions.Add( iList[checkedIndex], item);
			++checkedIndex;
			if(checkedIndex >= nearInvalid.Count){break;}
		}
		m_isUnitPositionFix = true;
	}
	//----------------------------------------------------------------------
	//■ユニットの配置を作成
	//----------------------------------------------------------------------
	public void MakeUnitPosition( int a_startIndex , int a_direction, nsRouteSearch.ShortTableSearch a_search, List<int> a_invalidGrids )
	{
		MakeUnitPositionsRun( a_startIndex, a_direction, a_search, a_invalidGrids);
	}
	//----------------------------------------------------------------------
	public void MakeUnitPositionsRun( int a_startIndex , int a_direction, nsRouteSearch.ShortTableSearch a_search, List<int> a_invalidGrids )
	{
		m_isUnitPositionFix = false;
		a_invalidGrids.Add( a_startIndex);
		this.parentGridIndex = a_startIndex;
		List<int> nearInvalid       = a_search.SearchValidNearGrids( a_startIndex, NeedPositionCount(), GetDirectionEnum(a_direction),	a_invalidGrids);
		int checkedIndex            = 0;
		
		m_unitPositions.Clear();
		List<int>     iList         = GetActiveIndexList();		
		// Unlike the SearchMap overload, no positions are assigned when there are no active units.
		if(iList.Count > 0) {
			foreach( short item in nearInvalid)
			{
				m_unitPositions.Add( iList[checkedIndex], item);
				++checkedIndex;
				if(checkedIndex >= nearInvalid.Count){break;}
			}	
		}
		m_isUnitPositionFix = true;
	}
	//----------------------------------------------------------------------
	//■方向の配列を取得する
	//----------------------------------------------------------------------
	public IEnumerable<nsRouteSearch.Direction> GetDirectionEnum( int a_direction )
	{
		// Order in which nearby grids are tried: Player tries Up first, Enemys tries Down first
		// with left and right mirrored, and any other side uses a third order. The values are
		// produced lazily as the search enumerates them.
		switch( this.battleSide)
		{
			case BattleSide.Player:
				yield return nsRouteSearch.Direction.Up;
				yield return nsRouteSearch.Direction.Down;
				yield return nsRouteSearch.Direction.Right;
				yield return nsRouteSearch.Direction.Left;
				yield return nsRouteSearch.Direction.UpperRight;
				yield return nsRouteSearch.Direction.LowerRight;
				yield return nsRouteSearch.Direction.UpperLeft;
				yield return nsRouteSearch.Direction.LowerLeft;
				break;
			case BattleSide.Enemys:
				yield return nsRouteSearch.Direction.Down;
				yield return nsRouteSearch.Direction.Up;
				yield return nsRouteSearch.Direction.Left;
				yield return nsRouteSearch.Direction.Right;
				yield return nsRouteSearch.Direction.LowerLeft;
				yield return nsRouteSearch.Direction.UpperLeft;
				yield return nsRouteSearch.Direction.LowerRight;
				yield return nsRouteSearch.Direction.UpperRight;
				break;
			default:
				yield return nsRouteSearch.Direction.Down;
				yield return nsRouteSearch.Direction.Left;
				yield return nsRouteSearch.Direction.Right;
				yield return nsRouteSearch.Direction.Up;
				yield return nsRouteSearch.Direction.LowerLeft;
				yield return nsRouteSearch.Direction.LowerRight;
				yield return nsRouteSearch.Direction.UpperLeft;
				yield return nsRouteSearch.Direction.UpperRight;
				break;
		}
	}
	//----------------------------------------------------------------------
	//■必要な配置数を取得する
	//----------------------------------------------------------------------
	public int NeedPositionCount()
	{
		if (!MultiBattleIndividualUnitManager.isUnitGroup)
		{
			return this.unitNum;
		}
		
		// Each valid lane group needs one grid, so this counts groups, not units.
		int result = 0;
		foreach(MultiBattleUnitGroupManager item in m_unitGroup)
		{
			if(item.IsValid()){ ++result;}
		}
		
		return result;
	}
	//----------------------------------------------------------------------
	//■グループ用インデックスを取得
	//----------------------------------------------------------------------
	public int GetUnitGroupIndex( int a_unitIndex)
	{
		if (!m_isUnitGroup)
		{
			return a_unitIndex;
		}
		
		// Indices are split into blocks of 4 times the group capacity, and each block adds 4 to
		// the group number. In block 0, index 6 goes to group 2, and in block 1, index i goes to
		// group 4 + i % 4. Block 2 uses only two groups, so its indices alternate between groups 8
		// and 9.
		int div	= a_unitIndex / ( 4 * MultiBattleUnitGroupManager.MaxUnitNum(this.unitData.Size ) );
		//3レーンの場合は、2組あるので1マスあたり2人まで
		int mod	= (div == 2) ? a_unitIndex % 2 : a_unitIndex % 4;

		return mod + div * 4;
	}
	//----------------------------------------------------------------------
	//■現在のマスを取得
	//----------------------------------------------------------------------
	public int GetNowGrid( int a_unitIndex)
	{
		// Returns -1 while positions are being rebuilt or when the unit has no assigned grid.
		if(!m_isUnitPositionFix){return -1;}
		if(!this.m_unitPositions.ContainsKey(a_unitIndex)){ return -1;}
		return this.m_unitPositions[a_unitIndex];
	}
	//----------------------------------------------------------------------
	//■ユニットにダメージを適応
	//----------------------------------------------------------------------
	public IndividualUnitManager.UnitDamageBean BaseProcessDamage( WeaponParameter.AttackType attackType,
	                                                              	int attack,
	                                                              	float attackLevelBonusRate,
	                                                              	float attackSkillRate,
	                                                              	float attackAbilityRate,
	                                                              	float specialAttackRate,
	                                                              	float attackUnitCompRate,
                                                                    float attackPandoraRate,
	                                                              	params UnitData.SIZE[] attackFromSize)
	{
		// attackNum is how many targets the attack takes; slots that no unit fills are reported as
		// character damage.
		int 	attackNum = WeaponData.GetAttackNum(attackType);

		IndividualUnitManager.UnitDamageBean returnBean = new IndividualUnitManager.UnitDamageBean();

		Dictionary<int,int> unitDamageDict = new Dictionary<int, int>();
		
		// Invincible units take nothing. isCharacterDamage is set false and characterOrder is set
		// to attackNum, so no slot is left for the character either.
		if(this.isInvincible)
		{
			returnBean.SetUnitDamageDict(unitDamageDict);
			returnBean.isCharacterDamage = false;
			returnBean.characterOrder = attackNum;
			return returnBean;	
		}

		int order = 0;
		// Targets the highest indices first; order counts the hits so far and is passed to the
		// damage calculation as the target's place in the sequence.
		for(int unitIdx = this.m_unitIndexMax; unitIdx >= 0; --unitIdx)
		{
			if (!IsUnitValid(unitIdx))
			{
                continue;
			}
            MultiBattleUnitController unit = GetUnitController(unitIdx);
			
			if(unit == null) 
			{
                continue;
			}

            UnitParameter param = unit.GetUnitParameter();
			if(param == null) 
			{
                continue;
			}

            float attackUnitCompFromSize = 1.0f;
            if (attackFromSize.Length > 0)
            {
                // Only the first attacker size sets the size compatibility rate; with no size
                // given the rate stays 1.0.
                attackUnitCompFromSize = unit.GetUnitDefenseCompatibilityRate(unitData, attackFromSize[0]);
            }
            
            int damage = DamageCalculator.CalculateAttackDamage(attackType,
                                                                attack,
                                                                order,
                                                                unitData.Defense,
                                                                attackLevelBonusRate,
                                                                attackSkillRate,
                                                                1.0f,
                                                                attackAbilityRate,
                                                                unit.AbilityDefenseRate,
                                                                specialAttackRate,
                                                                attackUnitCompRate,
                                                                attackUnitCompFromSize,
                                                                attackPandoraRate,
                                                                1.0f);
            unitDamageDict.Add(unitIdx,damage);

			++order;
			
			// The limit is checked after a hit, so when any unit is valid at least one is hit,
			// even if attackNum is 0 or less.
			if(order >= attackNum)
			{
				break;
			}
		}

        returnBean.SetUnitDamageDict(unitDamageDict);
        // With attackNum 3 and two valid units, the dictionary gets two entries, isCharacterDamage
        // is true and characterOrder is 2, the number of units hit.
        returnBean.isCharacterDamage = (attackNum - order) > 0;
        returnBean.characterOrder = order;

        return returnBean;
	}
	//----------------------------------------------------------------------
	//■ダメージを与える
	//----------------------------------------------------------------------
	public void ApplyDamage( IEnumerable<KeyValuePair<int,int> > damageDict )
	{
        // Subtracts each listed amount from current HP with no clamping and no death handling;
        // indices that are no longer valid are skipped.
        foreach( KeyValuePair<int,int> item in damageDict)
        {
            if(!IsUnitValid(item.Key)) { continue;}
			
            MultiBattleUnitController unit = GetUnitController(item.Key);
			
            if(unit == null) { continue;}
			
            UnitParameter param = unit.GetUnitParameter();
            if(param == null) { continue;}

            int damage 		= item.Value;

            param.SetCurrentHp( param.GetCurrentHp() - damage);
        }
	}
	//----------------------------------------------------------------------
	public IndividualUnitManager.UnitDamageBean ProcessDamage( WeaponParameter.AttackType attackType,
	                                                          int attack,
	                                                          float attackLevelBonusRate,
	                                                          float attackSkillRate,
	                                                          float attackAbilityRate,
	                                                          float specialAttackRate,
	                                                          float attackUnitCompRate,
                                                              float attackPandoraRate,
	                                                          params UnitData.SIZE[] attackFromSize)
	{
		// Computes the damage, applies it, then runs HpCheck so units at 0 HP or below move to the
		// dead state.
		IndividualUnitManager.UnitDamageBean returnValue = BaseProcessDamage( attackType,
		                                              attack,
		                                              attackLevelBonusRate,
		                                              attackSkillRate,
		                                              attackAbilityRate,
		                                              specialAttackRate,
		                                              attackUnitCompRate,
		                                              attackPandoraRate,
			                                          attackFromSize);

		ApplyDamage(returnValue.unitDamageDict);

        HpCheck();
        
        return returnValue;
	}
	//----------------------------------------------------------------------
	public IndividualUnitManager.UnitDamageBean ImmortalProcessDamage( WeaponParameter.AttackType attackType,
	                                                                  int attack,
	                                                                  float attackLevelBonusRate,
	                                                                  float attackSkillRate,
	                                                                  float attackAbilityRate,
	                                                                  float specialAttackRate,
	                                                                  float attackUnitCompRate,
	                                                                  float attackPandoraRate,
	                                                                  params UnitData.SIZE[] attackFromSize)
	{
		// Same as ProcessDamage but without HpCheck, so HP can fall to 0 or below here without any
		// unit changing to the dead state.
		IndividualUnitManager.UnitDamageBean returnValue = BaseProcessDamage( attackType,
		                                              attack,
		                                              attackLevelBonusRate,
		                                              attackSkillRate,
		                                              attackAbilityRate,
		                                              specialAttackRate,
		                                              attackUnitCompRate,
		                                              attackPandoraRate,
		                                              attackFromSize);
		
		ApplyDamage(returnValue.unitDamageDict);

        return returnValue;
	}
	//----------------------------------------------------------------------
	public IndividualUnitManager.UnitDamageBean CalcUnitDamage( WeaponParameter.AttackType attackType,
	                                                          int attack,
	                                                          float attackLevelBonusRate,
	                                                          float attackSkillRate,
	                                                          float attackAbilityRate,
	                                                          float specialAttackRate,
	                                                          float attackUnitCompRate,
	                                                          float attackPandoraRate,
	                                                          params UnitData.SIZE[] attackFromSize)
	{
		// Only computes the damage; no HP changes.
		IndividualUnitManager.UnitDamageBean returnValue = BaseProcessDamage( attackType,
		                                              attack,
		                                              attackLevelBonusRate,
		                                              attackSkillRate,
		                                              attackAbilityRate,
		                                              specialAttackRate,
		                                              attackUnitCompRate,
		                                              attackPandoraRate,
		                                              attackFromSize);

        return returnValue;
	}
    //----------------------------------------------------------------------
    public IndividualUnitManager.UnitDamageBean ProcessDamage(int targetNum,int damage)
    {
        // Applies a flat amount to up to targetNum valid units, highest index first, then runs
        // HpCheck; the result never reports character damage. As in BaseProcessDamage, one unit is
        // hit even when targetNum is 0 or less.
        Dictionary<int,int> unitDamageDict = new Dictionary<int, int>();

        int order = 0;
		for(int unitIdx = this.m_unitIndexMax; unitIdx >= 0; --unitIdx)
		{
			if (!IsUnitValid(unitIdx))
			{
                continue;
			}
            MultiBattleUnitController unit = GetUnitController(unitIdx);
			
			if(unit == null) 
			{
                continue;
			}

            UnitParameter param = unit.GetUnitParameter();
			if(param == null) 
			{
                continue;
			}

            param.SetCurrentHp( param.GetCurrentHp() - damage);
            unitDamageDict.Add(unitIdx,damage);

            ++order;
			
			if(order >= targetNum)
			{
				break;
			}
		}

        HpCheck();
        
		IndividualUnitManager.UnitDamageBean returnBean = new IndividualUnitManager.UnitDamageBean();
        returnBean.SetUnitDamageDict(unitDamageDict);
        returnBean.isCharacterDamage = false;
        returnBean.characterOrder = 0;
        return returnBean;
    }
	//----------------------------------------------------------------------
	//■回復
	//----------------------------------------------------------------------
	public IndividualUnitManager.UnitHealBean HealHp(int targetNum, int plusHp)
	{
		Dictionary< int, int > unitHealDict = new Dictionary<int, int>();
		
		int order = 0;
		for(int unitIdx = this.m_unitIndexMax; unitIdx >= 0; --unitIdx)
		{
			if (!IsUnitValid(unitIdx))
			{
				continue;
			}
			MultiBattleUnitController unit = GetUnitController(unitIdx);
			
			if(unit == null) 
			{
				continue;
			}
			
			UnitParameter param = unit.GetUnitParameter();
			
			if(param == null) 
			{
				continue;
			}

			// HP is capped at max, but the dictionary records the requested plusHp: at 90 of 100
			// HP with plusHp 30, HP becomes 100 and 30 is recorded.
			int healed = param.GetCurrentHp() + plusHp;
			if( healed > param.GetMaxHp())
				healed = param.GetMaxHp();
			
			param.SetCurrentHp( healed );
			unitHealDict.Add(unitIdx,plusHp);
			
			++order;
			
			if(order >= targetNum)
			{
				break;
			}
		}
		
		IndividualUnitManager.UnitHealBean returnBean = new IndividualUnitManager.UnitHealBean();
		returnBean.SetUnitHealDict(unitHealDict);
		return returnBean;
	}
	//----------------------------------------------------------------------
	public bool HpCheck()
	{
		// A unit is counted only when its HP is 0 or less, it is still active and
		// ChangeStateToDead accepts the change. The list serves only the count, and no unit is
		// deactivated or removed here.
		List<int> deadList    = new List<int>();
		foreach( KeyValuePair< int, MultiBattleUnitController > item in unitControllerDict)
		{
			MultiBattleUnitController main = item.Value;
			if(main == null)
			{
				continue;
			}
			
			UnitParameter   param = main.GetUnitParameter();
			if(param == null)
			{
				continue;
			}
			
			if( param.GetCurrentHp() <= 0 && IsUnitValid(item.Key) && main.ChangeStateToDead() ){
				deadList.Add( item.Key);
			}
		}
		return deadList.Count > 0;
	}
	//----------------------------------------------------------------------
	//■個人用ユニットを削除
	//----------------------------------------------------------------------
	private bool RemoveUnitIndex( int a_index )
	{
		if( !IsUnitValid(a_index) ) {return false;}
		
		// Deactivates the controller but keeps it in unitControllerDict, where MakeUnitId can hand
		// its index out again.
		MultiBattleUnitController unit = unitControllerDict[ a_index ];
		unit.activeSelf = false;
		
		this.RemoveUnitFromGroup(a_index);
		
		--this.unitNum;
		
		// With no units left, the max index and positions reset. If the top index was removed, a
		// scan from the old max downward finds the new highest active index: with 0, 2 and 5
		// active, removing 5 gives 2.
		if(this.unitNum == 0)
		{
			this.m_unitIndexMax = 0;
			this.m_unitPositions.Clear();
		}
		else if( a_index >= this.m_unitIndexMax)
		{
			for(int i = this.m_unitIndexMax;i >= 0; --i)
			{ 
				if( !IsUnitValid(i)){continue;}
				this.m_unitIndexMax = i;
				break;
			}
		}			                                           
		return true;
	}

	//----------------------------------------------------------------------
	//■ユニットレーンからユニットを削除
	//----------------------------------------------------------------------
	public bool RemoveUnitFromGroup( int a_unitIndex)
	{
		if (!MultiBattleIndividualUnitManager.isUnitGroup) 
		{
			return false;
		}

		//所属しているユニットレーンのグループインデックス
		int unitGroupIndex = GetUnitGroupIndex(a_unitIndex);
		
		// Returns false if the unit's group was never created.
		if(m_unitGroup.Count <= unitGroupIndex)
		{
			return false;
		}
		return m_unitGroup[unitGroupIndex].RemoveUnit( a_unitIndex);
	}
	//----------------------------------------------------------------------
	//■全てのユニットの予約をキャンセル
	//----------------------------------------------------------------------
	public void CancelAllReserve()
	{
		// Drops the queue and any summon in progress; hearts already paid in MultiReserve are not
		// returned here.
		m_timer = 0.0f;
		reserveNum = 0;
		m_isSummoning = false;
	}
	//----------------------------------------------------------------------
	//■ユニットマネージャーが持つ全てのユニットコントローラーを削除
	//----------------------------------------------------------------------
	public void RemoveAllUnit()
	{
		// Controllers are deactivated but kept, and ClearGroup empties the groups while they stay
		// in m_unitGroup.
		foreach(KeyValuePair<int,MultiBattleUnitController> item in unitControllerDict)
		{
			if (!item.Value.activeSelf)
			{
				continue;
			}

			MultiBattleUnitController unit = item.Value;
			unit.activeSelf = false;
		}
		this.unitNum = 0;
		this.m_unitIndexMax = 0;
		
		this.m_unitPositions.Clear();
		
		ClearGroup();
	}
	//----------------------------------------------------------------------
	//■グループを初期化
	//----------------------------------------------------------------------
	public void ClearGroup()
	{
		if (!MultiBattleIndividualUnitManager.isUnitGroup) 
		{
			return;
		}
		foreach(MultiBattleUnitGroupManager item in m_unitGroup)
		{
			item.Clear();
		}
	}	
	//----------------------------------------------------------------------
	//■指定したユニットを削除
	//----------------------------------------------------------------------
	public void MultiDieUnit_( string ids )
	{
		// ids is a comma-separated list of unit indices. int.Parse throws on a non-numeric entry,
		// and the dictionary indexer throws on an index with no controller.
		string[] idList    = ids.Split( ',');
		for(int idIndex = 0; idIndex < idList.Length; ++idIndex)
		{
			int unitId	= int.Parse(idList[idIndex]);
			
			MultiBattleUnitController main = unitControllerDict[unitId];
			if(main == null)
			{
				continue;
			}
			
			UnitParameter   param = main.GetUnitParameter();
			if(param == null)
			{
				continue;
			}
			
			// Only units at 0 HP or below that are still active are moved to the dead state;
			// nothing is counted or removed.
			if( param.GetCurrentHp() <= 0 && IsUnitValid(unitId) && main.ChangeStateToDead() ){
			}
		}	
	}
	//----------------------------------------------------------------------
	//■ユニットレーン考慮済みのポジションオフセットを取得
	//----------------------------------------------------------------------
	public Vector3 GetPositionOffset( int a_unitIndex)
	{
		if (!MultiBattleIndividualUnitManager.isUnitGroup) 
		{
			return Vector3.zero;
		}
		
		// Returns Vector3.zero when the unit's group does not exist yet.
		int unitGroupIndex = GetUnitGroupIndex(a_unitIndex);
		
		if(unitGroupIndex >= m_unitGroup.Count)
		{
			return Vector3.zero;
		}
		
		return m_unitGroup[unitGroupIndex].GetPositionOffset(a_unitIndex);
	}

	//----------------------------------------------------------------------
	//■ユニットレーンにユニットを配置
	//----------------------------------------------------------------------
	public bool AddUnitToGroup( int a_unitIndex)
	{
		if (!MultiBattleIndividualUnitManager.isUnitGroup) 
		{
			return false;
		}
		//所属するユニットレーンのグループインデックス
		int unitGroupIndex = GetUnitGroupIndex(a_unitIndex);
		
		//存在しない場合にフィールドと同期
		while( unitGroupIndex >= m_unitGroup.Count )
		{
			m_unitGroup.Add(new MultiBattleUnitGroupManager(m_unitGroup.Count,this));
		}
		
		return m_unitGroup[unitGroupIndex].AddUnit( a_unitIndex,unitData.Size );    
	}
	//----------------------------------------------------------------------
	//■ユニットの位置補正を更新
	//----------------------------------------------------------------------
	private void UpdateUnitPositionOffset_()
	{
		if (!MultiBattleIndividualUnitManager.isUnitGroup) 
		{
			return;
		}
		
		foreach( KeyValuePair<int,MultiBattleUnitController> item in unitControllerDict)
		{
		}
	}
	//----------------------------------------------------------------------
	//■指定したユニットが、攻撃対象になるキーユニットであるか
	//----------------------------------------------------------------------
	public bool IsAttackKeyUnit( int a_index)
	{
		//一番小さいインデックスのキーユニットは偶数
		for(int i = 0; i <= m_unitIndexMax;++i)
		{
			// Returns at the first active index, so only the lowest active index is the key unit:
			// with 2 and 3 active, only 2 is.
			if (IsUnitValid(i))
			{
				return ( i == a_index);
			}
		}
		return false;
	}
	//----------------------------------------------------------------------
	//■個人用ユニットを削除
	//----------------------------------------------------------------------
	private bool RemoveUnitIndex_( int a_index )
	{
		// Same steps as RemoveUnitIndex. An inactive or missing unit returns false, so removing
		// one unit twice decrements unitNum only once.
		if( !IsUnitValid(a_index) ) {return false;}
		
		MultiBattleUnitController unit = GetUnitController( a_index);
		unit.activeSelf = false;
		
		//ユニットレーン削除
		RemoveUnitFromGroup(a_index);
		
		--this.unitNum;
		if(this.unitNum == 0)
		{
			this.m_unitIndexMax = 0;
			this.m_unitPositions.Clear();
		}
		else if( a_index >= this.m_unitIndexMax)
		{
			//最大インデックスを更新
			for(int i = this.m_unitIndexMax;i >= 0; --i)
			{ 
				if( !IsUnitValid(i)){continue;}
				this.m_unitIndexMax = i;
				break;
			}
		}
		return true;
	}
	


	//----------------------------------------------------------------------
	//■リストからユニットを破棄
	//----------------------------------------------------------------------
	public bool DieUnit_( int a_index )
	{
		return RemoveUnitIndex_(a_index);
	}
	//----------------------------------------------------------------------
	//■ユニットIDを作成する
	//【重要】NetworkID, NetworkKeyとして使用するため同期を考慮する。
	//----------------------------------------------------------------------
	public int MakeUnitId()
	{
		// Picks the index for a new unit. If the max index is below the count, unitNum is
		// returned; otherwise the first inactive index up to the max is reused, or max + 1 if
		// there is none. Active 0 and 1 (count 2, max 1) gives 2; active 0, 1 and 3 (count 3, max
		// 3) gives 2; no units (count 0, max 0) gives 0.
		if(this.m_unitIndexMax < this.unitNum)
		{
			return this.unitNum;
		}
		for(int i = 0; i <= this.m_unitIndexMax; ++i)
		{
			if(!IsUnitValid(i)){ return i;}
		}
		return this.m_unitIndexMax + 1;
	}
	//----------------------------------------------------------------------
	//■ユニットが召喚され終わった時の処理
	//----------------------------------------------------------------------
	private int SummonComplete_()
	{
		
		int unitId               = MakeUnitId();
		
		// A controller must already exist at the chosen index; if none does, -1 is returned and
		// m_isSummoning stays true.
		if(!unitControllerDict.ContainsKey(unitId)) 
		{		
			return -1;
		}
		
		m_timer                  = 0.0f;

		m_isSummoning            = false;
		MultiBattleUnitController unit   = GetUnitController( unitId);
		// The activeSelf check keeps an already active controller from being counted or
		// initialized a second time.
		if(!unit.activeSelf){
			
			unitNum += 1;
			
			if(unitId > m_unitIndexMax)	{
				m_unitIndexMax = unitId;
			}
			
			unit.activeSelf = true;
			
			//ユニットレーンに配置
			AddUnitToGroup( unitId);
			
			//ユニットレーン補正を更新
			UpdateUnitPositionOffset_();
			
			
			unit.Initialize_( unitId);
		}
		
		
		// Starts the next reserved summon, if there is one.
		SummonStart();
		return unitId;
		
	}
}
