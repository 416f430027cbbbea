/*
 * Creates and tracks the pandora boxes of a multiplayer battle, and turns each opened box's effect
 * into calls on delegates assigned from outside. MakePandoraBox reads the box position and effect
 * list from BattleData. It builds a MultiBattlePandoraBoxController and stores it, with its grid
 * point, in two dictionaries under one shared index from Increment. Callers then use that index to
 * query state, open or cancel a box. The controller calls back into RunPandoraEffect to apply an
 * effect and into Remove to drop both dictionary entries. stageManager must be set before
 * MakePandoraBox, and playerNum before any CharacterHeal effect runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MultiBattlePandoraBoxManager
{
    /// <summary>
    /// Last index handed out. Increment adds one before returning, so keys start at 1 and 0 is
    /// never a live key, which lets MakePandoraBox use 0 as its out value when no box is made.
    /// </summary>
    private int boxIndex = 0;

    /// <summary>
    /// Controllers keyed by box index. Every method that reads this uses the indexer, so it throws
    /// KeyNotFoundException for an index that was never created or has already been passed to
    /// Remove.
    /// </summary>
    private Dictionary<int, MultiBattlePandoraBoxController> pandoraBoxControllerDictionary = new Dictionary<int, MultiBattlePandoraBoxController>();
    /// <summary>
    /// Grid point of each box, under the same key as its controller. MakePandoraBox adds to both
    /// dictionaries and Remove deletes from both, so the two stay in step as long as no outside
    /// code edits this public dictionary.
    /// </summary>
    public Dictionary<int, Point> pandoraBoxGridDictionary = new Dictionary<int, Point>();
    /// <summary>
    /// Upper bound for GetTargetNoList, which draws target numbers from 1 through playerNum.
    /// </summary>
    public int playerNum;
    /// <summary>
    /// Supplies the grid map in MakePandoraBox and must be assigned before that call.
    /// </summary>
    public MultiBattleStageManager stageManager;

    //MEMO 遺物系 Action(ここから)
    public Action<BattleSide, int, int[], int, Vector3, string, string> PlayerHpRecoveryToTarget;
    public Action<BattleSide, int, int[], float, float, Vector3, string, string> PlayerPowerUpToTarget;
    public Action<BattleSide, int, int[], float, float, Vector3, string, string> PlayerRunSpeedUpToTarget;
    public Action<BattleSide, int, int[], float, float, Vector3, string, string> PlayerDefenseUpToTarget;
    public Action<BattleSide, int, int[], float, float, Vector3, string, string> PlayerSummonSpeedUpToTarget;
    public Action<BattleSide, int, int[], float, float, Vector3, string, string> PlayerInvincibleToTarget;
    public Action<BattleSide, int, int[], float, float, Vector3, string, string> PlayerRemoveDebuffToTarget;
    public Action<BattleSide, int, int[], float, float, Vector3, string, string> EnemyPowerDownToTarget;
    public Action<BattleSide, int, int[], float, float, Vector3, string, string> EnemyRunSpeedDownToTarget;
    public Action<BattleSide, int, int[], float, float, Vector3, string, string> EnemyDefenseDownToTarget;
    public Action<BattleSide, int, int[], float, float, Vector3, string, string> EnemySummonSpeedDownToTarget;
    public Action<BattleSide, int, int[], float, float, Vector3, string, string> EnemyRemoveBuffToTarget;
    public Action<BattleSide, int, int[], int, float, Vector3, string, string> EnemyPoisonToTarget;
    //MEMO 遺物系 Action(ここまで)

    public Action<string> ShowBoxEffectMessage;

    /// <summary>
    /// Paired Player and Enemy stat delegates for defense, attack and run speed. RunPandoraEffect
    /// passes the opener side and number, EffectPower, EffectTime, EffectNum, Vector3.zero,
    /// EffectName and EffectSeId, in that order. Up and Down effect types both reach the same
    /// delegate.
    /// </summary>
    public Action<BattleSide, int, float, float, int, Vector3, string, string> ChangePlayerPandoraDefense;
    public Action<BattleSide, int, float, float, int, Vector3, string, string> ChangeEnemyPandoraDefense;

    public Action<BattleSide, int, float, float, int, Vector3, string, string> ChangePlayerPandoraAttack;
    public Action<BattleSide, int, float, float, int, Vector3, string, string> ChangeEnemyPandoraAttack;

    public Action<BattleSide, int, float, float, int, Vector3, string, string> ChangePlayerPandoraRunSpeed;
    public Action<BattleSide, int, float, float, int, Vector3, string, string> ChangeEnemyPandoraRunSpeed;

    //危険物系ここから
    public Action<BattleSide, int, int[], int, Vector3, string, string> EnemyHpRecoveryToTarget;
    /// <summary>
    /// Direct damage and heart changes receive EffectNum as a plain count followed by EffectPower,
    /// whereas CharacterHeal receives an array of target numbers.
    /// </summary>
    public Action<BattleSide, int, int, float, Vector3, string, string> PlayerDirectDamageToTarget;
    public Action<BattleSide, int, int, float, Vector3, string, string> EnemyDirectDamageToTarget;
    public Action<BattleSide, int, int, float, Vector3, string, string> ChangePlayerHeart;
    public Action<BattleSide, int, int, float, Vector3, string, string> ChangeEnemyHeart;
    /// <summary>
    /// Summon speed and heart increase add EffectTime after EffectPower, so their order is count,
    /// power, time.
    /// </summary>
    public Action<BattleSide, int, int, float, float, Vector3, string, string> ChangePlayerSummonSpeed;
    public Action<BattleSide, int, int, float, float, Vector3, string, string> ChangeEnemySummonSpeed;
    public Action<BattleSide, int, int, float, float, Vector3, string, string> ChangePlayerHeartIncrease;
    public Action<BattleSide, int, int, float, float, Vector3, string, string> ChangeEnemyHeartIncrease;
    //MEMO 危険物系ここまで

    public Action<BattleSide, int, int, int, float, Vector3, string, string> PlayerUnitSDamageToTarget;
	/// <summary>
	/// Unit damage and heal delegates exist for each S, M and L variant and each side, and each
	/// receives EffectNum, then EffectUnitNum, then EffectPower.
	/// </summary>
	public Action<BattleSide, int, int, int, float, Vector3, string, string> EnemyUnitSDamageToTarget;
	public Action<BattleSide, int, int, int, float, Vector3, string, string> PlayerUnitMDamageToTarget;
	public Action<BattleSide, int, int, int, float, Vector3, string, string> EnemyUnitMDamageToTarget;
	public Action<BattleSide, int, int, int, float, Vector3, string, string> PlayerUnitLDamageToTarget;
	public Action<BattleSide, int, int, int, float, Vector3, string, string> EnemyUnitLDamageToTarget;
	public Action<BattleSide, int, int, int, float, Vector3, string, string> PlayerUnitSHealToTarget;
	public Action<BattleSide, int, int, int, float, Vector3, string, string> EnemyUnitSHealToTarget;
	public Action<BattleSide, int, int, int, float, Vector3, string, string> PlayerUnitMHealToTarget;
	public Action<BattleSide, int, int, int, float, Vector3, string, string> EnemyUnitMHealToTarget;
	public Action<BattleSide, int, int, int, float, Vector3, string, string> PlayerUnitLHealToTarget;
	public Action<BattleSide, int, int, int, float, Vector3, string, string> EnemyUnitLHealToTarget;
	/// <summary>
	/// Castle delegates take only EffectPower; EffectNum, EffectUnitNum and EffectTime are not
	/// passed to them.
	/// </summary>
	public Action<BattleSide, int, float, Vector3, string, string> PlayerCastleDamage;
	public Action<BattleSide, int, float, Vector3, string, string> EnemyCastleDamage;
	public Action<BattleSide, int, float, Vector3, string, string> PlayerCastleHeal;
	public Action<BattleSide, int, float, Vector3, string, string> EnemyCastleHeal;

	/// <summary>
	/// Creates one box if the battle data describes one. It returns false, with current left at 0,
	/// when Pandora is null or its grid x is -1. Otherwise it returns true, and current holds the
	/// new box's index, which is the key for every later call on that box.
	/// </summary>
	public bool MakePandoraBox(BattleData battleData, out int current)
    {
        var gridMap = stageManager.GetGridMap();

        StageInfo stageInfo = gridMap.GetStageInfo();

        // Assigned before any branch so the out parameter is set on the false paths too.
        current = 0;

        if(battleData.Pandora != null)
        {
            // An x of -1 marks that no box is placed.
            if(battleData.Pandora.PandoraBoxGrid.x != -1)
            {
                // The stored position is three-dimensional; its x and z become the grid's X and Y.
                // The int cast truncates, so x 3.7 and z 5.2 give grid (3, 5).
                Grid pandoraBoxGrid = new Grid((int)battleData.Pandora.PandoraBoxGrid.x, (int)battleData.Pandora.PandoraBoxGrid.z);
                Point pandoraBoxPoint = new Point(pandoraBoxGrid.X, pandoraBoxGrid.Y);

                // Overwritten on every successful call. With several boxes the grid map holds only
                // the latest position, while pandoraBoxGridDictionary keeps each one.
                gridMap.PandoraGrid = pandoraBoxGrid;

                // Taken only after the position checks pass, so a call that returns false leaves
                // boxIndex unchanged.
                current = Increment();

				var mpbc = new MultiBattlePandoraBoxController();

				// The index given to the controller is the same key used in both dictionaries.
				mpbc.SetMyIndex(current);
                mpbc.SetPandoraEffectList(GetPandoraBoxEffectList(battleData));
				// The controller reaches this manager only through these two callbacks:
				// RunPandoraEffect applies an effect, and Remove deletes this box's entries from
				// both dictionaries.
				mpbc.PandoraEffectCallback = RunPandoraEffect;
				mpbc.PandoraDestroyCallback = Remove;

				// Add throws on an existing key. Increment only counts up, so a duplicate would
				// need boxIndex to wrap past int.MaxValue.
				pandoraBoxControllerDictionary.Add(current, mpbc);
                pandoraBoxGridDictionary.Add(current, pandoraBoxPoint);

				return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Adds one before returning, so the first call returns 1, the second 2, and so on.
    /// </summary>
    private int Increment()
    {
        boxIndex++;

        return boxIndex;
    }

    /// <summary>
    /// Copies each entry of battleData.Pandora.PandoraBoxes into a PandoraBoxEffect, keeping their
    /// order. CharaCount becomes EffectNum and UnitCount becomes EffectUnitNum. This is called only
    /// after MakePandoraBox has checked that Pandora is not null. An empty PandoraBoxes list gives
    /// an empty effect list.
    /// </summary>
    private List<PandoraBoxManager.PandoraBoxEffect> GetPandoraBoxEffectList(BattleData battleData)
    {
        var ret = new List<PandoraBoxManager.PandoraBoxEffect>();

        var effectList = battleData.Pandora.PandoraBoxes;

        for(int i = 0; i < effectList.Count; i++)
        {
            var data = effectList[i];
            var pandoraBoxEffect = new PandoraBoxManager.PandoraBoxEffect();
			pandoraBoxEffect.EffectName = data.EffectName;
			pandoraBoxEffect.EffectNum = data.CharaCount;
			pandoraBoxEffect.EffectPower = data.Power;
			pandoraBoxEffect.EffectTime = data.Duration;
			pandoraBoxEffect.EffectUnitNum = data.UnitCount;
			// Target, Result and GoodBad are cast to enums by numeric value, so their numbers must
			// match those enums' values. The casts do not check range: a number with no matching
			// member still yields a value, and RunPandoraEffect then matches it against no case.
			pandoraBoxEffect.PandoraBoxEffectRange = (PandoraBoxManager.PandoraBoxEffectRange)data.Target;
			pandoraBoxEffect.PandoraBoxEffectType = (PandoraBoxManager.PandoraBoxEffectType)data.Result;
			pandoraBoxEffect.PandoraBoxType = (PandoraBoxManager.PandoraBoxType)data.GoodBad;
			pandoraBoxEffect.EffectSeId = data.SoundId;
			pandoraBoxEffect.EffectMessage = data.Message;

			ret.Add(pandoraBoxEffect);
        }

        return ret;
    }

    /// <summary>
    /// Direct indexer lookup; throws KeyNotFoundException for an unknown or removed index.
    /// </summary>
    public MultiBattlePandoraBoxController GetPandoraBoxController(int index)
    {
        return pandoraBoxControllerDictionary[index];
    }

    /// <summary>
    /// Set as each controller's PandoraDestroyCallback. Dictionary.Remove returns false instead of
    /// throwing for a missing key, so a second call for the same box does nothing.
    /// </summary>
    public void Remove(int no)
    {
        pandoraBoxControllerDictionary.Remove(no);
        pandoraBoxGridDictionary.Remove(no);
    }

    /// <summary>
    /// Cancels only while the box is in Opening or FakeOpening; in any other state the call does
    /// nothing. The key must exist, or the indexer throws.
    /// </summary>
    public void CancelOpen(int no)
    {
        if(pandoraBoxControllerDictionary[no].GetCurrentState() == PandoraBoxController.PandoraBoxState.Opening ||
            pandoraBoxControllerDictionary[no].GetCurrentState() == PandoraBoxController.PandoraBoxState.FakeOpening)
        {
            pandoraBoxControllerDictionary[no].CancelOpen();
        }
    }

    /// <summary>
    /// Counts Opened, Finish and EffectWait as finished. Every other state, such as Idle, Opening
    /// or FakeOpening, returns false.
    /// </summary>
    public bool IsFinishedOpen(int no)
    {
        var state = pandoraBoxControllerDictionary[no].GetCurrentState();

        return state == PandoraBoxController.PandoraBoxState.Opened ||
            state == PandoraBoxController.PandoraBoxState.Finish ||
            state == PandoraBoxController.PandoraBoxState.EffectWait;
    }

    /// <summary>
    /// Joins the target numbers with commas and no spaces; {3, 1} gives "3,1".
    /// </summary>
    public string GetNoJoinString(int[] target)
    {
        return string.Join(",", (target.Select(x => x.ToString()).ToArray()));
    }

    /// <summary>
    /// Turns a percentage into a fraction: 25 gives 0.25 and 150 gives 1.5.
    /// </summary>
    public float ConvertSkillRate(float rate)
    {
        return rate / 100f;
    }

    /// <summary>
    /// Only a box in the Idle state can be opened.
    /// </summary>
    public bool IsCanOpen(int no)
    {
        return pandoraBoxControllerDictionary[no].GetCurrentState() == PandoraBoxController.PandoraBoxState.Idle;
    }

    /// <summary>
    /// Opens box no for opener on battleSide at the given grade. Because of the IsCanOpen guard, a
    /// call on a box that is already opening, opened or finished does nothing.
    /// </summary>
    public void Open_(int opener, int no, int grade, BattleSide battleSide)
    {
        if (!IsCanOpen(no)) { return; }
       
        pandoraBoxControllerDictionary[no].RunOpen_(opener, grade, battleSide);
    }

    /// <summary>
    /// Returns the controller's expected grade and, like the other lookups, throws for an unknown
    /// index.
    /// </summary>
    public int GetPandoraBoxExpectedGrade(int no)
    {
        return pandoraBoxControllerDictionary[no].GetExpectedGrade();
    }

    //MEMO 結果を処理する
    public void RunPandoraEffect(BattleSide openerBattleSide, int openerNo, PandoraBoxManager.PandoraBoxEffect effect)
    {
        //扉開きの発動時のメッセージ
        ShowBoxEffectMessage(effect.EffectMessage);

        // The effect message is shown before this switch, even when no case below matches. Each
        // effect type selects a delegate pair, and the range then picks Player, Enemy or Both.
        // Both calls the Player delegate before the Enemy one, with identical arguments. Types or
        // ranges not listed only show the message. The position argument is always Vector3.zero.
        // ShowBoxEffectMessage and every delegate reached must be assigned, because they are
        // invoked without a null check and an unassigned one throws NullReferenceException.
        switch (effect.PandoraBoxEffectType)
        {
            // Up and Down share one case and one delegate, so this switch does not tell them
            // apart; the handler receives only the effect's own values.
            case PandoraBoxManager.PandoraBoxEffectType.DefenseUp:
            case PandoraBoxManager.PandoraBoxEffectType.DefenseDown:

                switch(effect.PandoraBoxEffectRange)
                {
                    case PandoraBoxManager.PandoraBoxEffectRange.Player:
                        ChangePlayerPandoraDefense(openerBattleSide, openerNo, effect.EffectPower, effect.EffectTime, effect.EffectNum, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                        ChangeEnemyPandoraDefense(openerBattleSide, openerNo, effect.EffectPower, effect.EffectTime, effect.EffectNum, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Both:
                        ChangePlayerPandoraDefense(openerBattleSide, openerNo, effect.EffectPower, effect.EffectTime, effect.EffectNum, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        ChangeEnemyPandoraDefense(openerBattleSide, openerNo, effect.EffectPower, effect.EffectTime, effect.EffectNum, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;

                }
                break;

            case PandoraBoxManager.PandoraBoxEffectType.AttackUp:
            case PandoraBoxManager.PandoraBoxEffectType.AttackDown:

                switch (effect.PandoraBoxEffectRange)
                {
                    case PandoraBoxManager.PandoraBoxEffectRange.Player:
                        ChangePlayerPandoraAttack(openerBattleSide, openerNo, effect.EffectPower, effect.EffectTime, effect.EffectNum, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                        ChangeEnemyPandoraAttack(openerBattleSide, openerNo, effect.EffectPower, effect.EffectTime, effect.EffectNum, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Both:
                        ChangePlayerPandoraAttack(openerBattleSide, openerNo, effect.EffectPower, effect.EffectTime, effect.EffectNum, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        ChangeEnemyPandoraAttack(openerBattleSide, openerNo, effect.EffectPower, effect.EffectTime, effect.EffectNum, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;

                }
                break;
            // Speed effects go to the run-speed delegates; summon speed has its own case further
            // down.
            case PandoraBoxManager.PandoraBoxEffectType.SpeedUp:
            case PandoraBoxManager.PandoraBoxEffectType.SpeedDown:

                switch (effect.PandoraBoxEffectRange)
                {
                    case PandoraBoxManager.PandoraBoxEffectRange.Player:
                        ChangePlayerPandoraRunSpeed(openerBattleSide, openerNo, effect.EffectPower, effect.EffectTime, effect.EffectNum, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                        ChangeEnemyPandoraRunSpeed(openerBattleSide, openerNo, effect.EffectPower, effect.EffectTime, effect.EffectNum, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Both:
                        ChangePlayerPandoraRunSpeed(openerBattleSide, openerNo, effect.EffectPower, effect.EffectTime, effect.EffectNum, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        ChangeEnemyPandoraRunSpeed(openerBattleSide, openerNo, effect.EffectPower, effect.EffectTime, effect.EffectNum, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;

                }
                break;

            case PandoraBoxManager.PandoraBoxEffectType.CharacterHeal:
                // Targets are picked once, so with Both the Player and Enemy handlers receive the
                // very same array of numbers.
                var numHeal = GetTargetNoList(effect.EffectNum);
                switch (effect.PandoraBoxEffectRange)
                {
                    case PandoraBoxManager.PandoraBoxEffectRange.Player:
                        // EffectPower is cast to int, which truncates toward zero: 12.9 becomes
                        // 12.
                        PlayerHpRecoveryToTarget(openerBattleSide, openerNo, numHeal, (int)effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                        EnemyHpRecoveryToTarget(openerBattleSide, openerNo, numHeal, (int)effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Both:
                        PlayerHpRecoveryToTarget(openerBattleSide, openerNo, numHeal, (int)effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        EnemyHpRecoveryToTarget(openerBattleSide, openerNo, numHeal, (int)effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                }
                break;
            // No target array is built here; EffectNum is passed straight through as a count.
            case PandoraBoxManager.PandoraBoxEffectType.CharacterDamage:              
                switch (effect.PandoraBoxEffectRange)
                {
                    case PandoraBoxManager.PandoraBoxEffectRange.Player:
                        PlayerDirectDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                        EnemyDirectDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Both:
                        PlayerDirectDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        EnemyDirectDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                }
                break;
            // Heart changes take no duration; EffectTime is not passed.
            case PandoraBoxManager.PandoraBoxEffectType.HeartUp:
            case PandoraBoxManager.PandoraBoxEffectType.HeartDown:

                switch (effect.PandoraBoxEffectRange)
                {
                    case PandoraBoxManager.PandoraBoxEffectRange.Player:
                        ChangePlayerHeart(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                        ChangeEnemyHeart(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Both:
                        ChangePlayerHeart(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        ChangeEnemyHeart(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                }
                break;
            // Summon speed and heart increase pass EffectTime after EffectPower, unlike the heart
            // case above.
            case PandoraBoxManager.PandoraBoxEffectType.SummonSpeedUp:
            case PandoraBoxManager.PandoraBoxEffectType.SummonSpeedDown:
                switch (effect.PandoraBoxEffectRange)
                {
                    case PandoraBoxManager.PandoraBoxEffectRange.Player:
                        ChangePlayerSummonSpeed(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, effect.EffectTime, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                        ChangeEnemySummonSpeed(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, effect.EffectTime, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Both:
                        ChangePlayerSummonSpeed(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, effect.EffectTime, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        ChangeEnemySummonSpeed(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, effect.EffectTime, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                }
                break;
            case PandoraBoxManager.PandoraBoxEffectType.HeartIncreaseUp:
            case PandoraBoxManager.PandoraBoxEffectType.HeartIncreaseDown:
                switch (effect.PandoraBoxEffectRange)
                {
                    case PandoraBoxManager.PandoraBoxEffectRange.Player:
                        ChangePlayerHeartIncrease(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, effect.EffectTime, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                        ChangeEnemyHeartIncrease(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, effect.EffectTime, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                    case PandoraBoxManager.PandoraBoxEffectRange.Both:
                        ChangePlayerHeartIncrease(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, effect.EffectTime, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        ChangeEnemyHeartIncrease(openerBattleSide, openerNo, effect.EffectNum, effect.EffectPower, effect.EffectTime, Vector3.zero, effect.EffectName, effect.EffectSeId);
                        break;
                }
                break;
		// The S, M and L size variants each have their own delegate pair, and each gets EffectNum,
		// EffectUnitNum and EffectPower, in that order.
		case PandoraBoxManager.PandoraBoxEffectType.UnitSDamage:
			switch (effect.PandoraBoxEffectRange)
			{
				case PandoraBoxManager.PandoraBoxEffectRange.Player:
					PlayerUnitSDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
				case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
					EnemyUnitSDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
				case PandoraBoxManager.PandoraBoxEffectRange.Both:
					PlayerUnitSDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					EnemyUnitSDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
			}
			break;
		case PandoraBoxManager.PandoraBoxEffectType.UnitMDamage:
			switch (effect.PandoraBoxEffectRange)
			{
				case PandoraBoxManager.PandoraBoxEffectRange.Player:
					PlayerUnitMDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
				case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
					EnemyUnitMDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
				case PandoraBoxManager.PandoraBoxEffectRange.Both:
					PlayerUnitMDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					EnemyUnitMDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
			}
			break;
		case PandoraBoxManager.PandoraBoxEffectType.UnitLDamage:
			switch (effect.PandoraBoxEffectRange)
			{
				case PandoraBoxManager.PandoraBoxEffectRange.Player:
					PlayerUnitLDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
				case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
					EnemyUnitLDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
				case PandoraBoxManager.PandoraBoxEffectRange.Both:
					PlayerUnitLDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					EnemyUnitLDamageToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
			}
			break;
		// The heal cases mirror the damage cases above and use the same argument order.
		case PandoraBoxManager.PandoraBoxEffectType.UnitSHeal:
			switch (effect.PandoraBoxEffectRange)
			{
				case PandoraBoxManager.PandoraBoxEffectRange.Player:
					PlayerUnitSHealToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
				case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                    EnemyUnitSHealToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    break;
				case PandoraBoxManager.PandoraBoxEffectRange.Both:
					PlayerUnitSHealToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    EnemyUnitSHealToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    break;
			}
			break;
		case PandoraBoxManager.PandoraBoxEffectType.UnitMHeal:
			switch (effect.PandoraBoxEffectRange)
			{
				case PandoraBoxManager.PandoraBoxEffectRange.Player:
					PlayerUnitMHealToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
				case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                    EnemyUnitMHealToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    break;
				case PandoraBoxManager.PandoraBoxEffectRange.Both:
					PlayerUnitMHealToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    EnemyUnitMHealToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    break;
			}
			break;
		case PandoraBoxManager.PandoraBoxEffectType.UnitLHeal:
			switch (effect.PandoraBoxEffectRange)
			{
				case PandoraBoxManager.PandoraBoxEffectRange.Player:
					PlayerUnitLHealToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
				case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                    EnemyUnitLHealToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    break;
				case PandoraBoxManager.PandoraBoxEffectRange.Both:
					PlayerUnitLHealToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    EnemyUnitLHealToTarget(openerBattleSide, openerNo, effect.EffectNum, effect.EffectUnitNum, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    break;
			}
			break;
		// Castle effects pass only EffectPower; counts and duration are not used.
		case PandoraBoxManager.PandoraBoxEffectType.CastleDamage:
			switch (effect.PandoraBoxEffectRange)
			{
				case PandoraBoxManager.PandoraBoxEffectRange.Player:
					PlayerCastleDamage(openerBattleSide, openerNo, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
				case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                    EnemyCastleDamage(openerBattleSide, openerNo, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    break;
				case PandoraBoxManager.PandoraBoxEffectRange.Both:
					PlayerCastleDamage(openerBattleSide, openerNo, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    EnemyCastleDamage(openerBattleSide, openerNo, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    break;
			}
			break;
		case PandoraBoxManager.PandoraBoxEffectType.CastleHeal:
			switch (effect.PandoraBoxEffectRange)
			{
				case PandoraBoxManager.PandoraBoxEffectRange.Player:
					PlayerCastleHeal(openerBattleSide, openerNo, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
					break;
				case PandoraBoxManager.PandoraBoxEffectRange.Enemy:
                    EnemyCastleHeal(openerBattleSide, openerNo, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    break;
				case PandoraBoxManager.PandoraBoxEffectRange.Both:
					PlayerCastleHeal(openerBattleSide, openerNo, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    EnemyCastleHeal(openerBattleSide, openerNo, effect.EffectPower, Vector3.zero, effect.EffectName, effect.EffectSeId);
                    break;
			}
			break;
		}
    }

    //ターゲット番号を配列で返す
    public int[] GetTargetNoList(int num)
    {
        // Picks up to num player numbers from 1 through playerNum. The only random input is start,
        // drawn from 0 to playerNum - 1, because the int overload of Random.Range excludes its
        // maximum. Every step after this is deterministic, so each start value leads to one fixed
        // order and there are only playerNum possible results.
        int start = UnityEngine.Random.Range(0, playerNum);
        int[] arr = new int[playerNum];

        // A num larger than playerNum is clamped, so asking for 10 of 4 players returns all 4. A
        // negative num is not clamped and makes the allocation of ret throw OverflowException.
        if (num > playerNum)
        {
            num = playerNum;
        }

        // Fills arr with 1-based numbers: playerNum 4 gives [1, 2, 3, 4].
        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = (i + 1);
        }

        // Swaps each slot with slot start in turn. With playerNum 4 and start 2: i 0 gives [3, 2,
        // 1, 4], i 1 gives [3, 1, 2, 4], i 2 swaps the slot with itself, and i 3 gives [3, 1, 4,
        // 2]. With start 0 the same steps end at [4, 1, 2, 3].
        for (int i = 0; i < arr.Length; i++)
        {
            int temp = arr[i];
            arr[i] = arr[start];
            arr[start] = temp;
        }

		// Takes the first num entries, so the start 2 trace with num 2 returns [3, 1]. A num of 0
		// returns an empty array, and a playerNum of 0 leaves every loop without a pass.
		int[] ret = new int[num];

        for (int i = 0; i < num; i++)
        {
            ret[i] = arr[i];
        }
        return ret;
    }
}
