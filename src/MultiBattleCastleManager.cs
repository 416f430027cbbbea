/*
 * Keeps one castle parameter and one controller per battle side, each keyed by the integer value
 * of BattleSide. CreateFixedCastle builds a fresh 1500-HP parameter for a side, sets its grid
 * position, model and level, and stores it next to the given controller. The getters return null
 * for sides that were never registered. Grid point lists for the player and enemy castle areas are
 * stored as given and handed back by side.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiBattleCastleManager
{
    /// <summary>
    /// Filled through Dictionary.Add, so each side can hold at most one entry.
    /// </summary>
    public Dictionary<int, CastleParameter> castleParamDict = new Dictionary<int, CastleParameter>();
    private Dictionary<int, MultiBattleCastleController> castleControllerDict = new Dictionary<int, MultiBattleCastleController>();
    public List<Point> playerCastleGridList = null;
    public List<Point> enemyCastleGridList = null;

    /// <summary>
    /// Builds a new dictionary on each call and leaves out sides whose parameter is null.
    /// </summary>
    public Dictionary<int, Point> GetCastleGirdPosition()
    {
        Dictionary<int, Point> ret = new Dictionary<int, Point>();
        foreach (KeyValuePair<int, CastleParameter> param in this.castleParamDict)
        {
            if (param.Value == null)
                continue;
            ret.Add(param.Key, param.Value.GetGridPosition());
        }
        return ret;
    }

    public CastleParameter initPlayerCastleParameter()
    {
        CastleParameter castleParam = new CastleParameter();
        castleParam.side = BattleSide.Player;
        castleParam.SetMaxHp(1500);
        castleParam.SetCurrentHp(1500);
        // diffCurrentHp starts at the full HP, and targetDiffCurrentHp starts at -1. Damage and
        // recovery later overwrite targetDiffCurrentHp with the new HP.
        castleParam.diffCurrentHp = castleParam.GetCurrentHp();
        castleParam.targetDiffCurrentHp = -1;
        castleParam.destructiveStatus = CastleManager.Status.None;
        return castleParam;
    }

    public CastleParameter initEnemysCastleParameter()
    {
        CastleParameter castleParam = new CastleParameter();
        castleParam.side = BattleSide.Enemys;
        castleParam.SetMaxHp(1500);
        castleParam.SetCurrentHp(1500);
        castleParam.diffCurrentHp = castleParam.GetCurrentHp();
        castleParam.targetDiffCurrentHp = -1;
        castleParam.destructiveStatus = CastleManager.Status.None;
        return castleParam;
    }

    public void CreateFixedCastle(BattleSide side, Point gridPoint, Vector3 position, string modelId, int level, MultiBattleCastleController castleController)
    {
        // Registering the same side a second time throws here, because Add rejects a duplicate
        // key.
        this.castleControllerDict.Add((int)side, castleController);
        CastleParameter param = null;
        switch (side)
        {
            case BattleSide.Player:
                param = initPlayerCastleParameter();
                break;
            case BattleSide.Enemys:
                param = initEnemysCastleParameter();
                break;
        }
        param.SetGridPosition(gridPoint);
        param.ModelId = modelId;
        param.Level = level;
        // The controller's own parameter is not set here, so the caller still has to pass it
        // through SetCastleController.SetCastleParameter.
        this.castleParamDict.Add((int)side, param);
    }

    public CastleParameter GetCastleParameter(BattleSide type)
    {
        if (this.castleParamDict.ContainsKey((int)type) == false) return null;
        return this.castleParamDict[(int)type];
    }

    public MultiBattleCastleController GetCastleController(BattleSide type)
    {
        if (this.castleControllerDict.ContainsKey((int)type) == false) return null;
        return this.castleControllerDict[(int)type];
    }

    public void SetCastleController(BattleSide type, MultiBattleCastleController controller)
    {
        // Unlike CreateFixedCastle, this keeps any controller already registered for the side and
        // ignores the new one.
        if (this.castleControllerDict.ContainsKey((int)type) == false)
        {
            this.castleControllerDict.Add((int)type, controller);
        }
    }

    public void SetPlayerCastleGridList(List<Point> list)
    {
        // The list is stored by reference, so later changes by the caller show up here.
        this.playerCastleGridList = list;
    }

    public void SetEnemyCastleGridList(List<Point> list)
    {
        this.enemyCastleGridList = list;
    }

    public List<Point> GetCharacterCastleGridList(BattleSide battleSide)
    {
        // Any side other than Player gets the enemy list.
        return BattleSide.Player == battleSide ? this.playerCastleGridList : this.enemyCastleGridList;
    }

    public List<Point> GetPlayerCastleGridList()
    {
        return this.playerCastleGridList;
    }

    public List<Point> GetEnemyCastleGridList()
    {
        return this.enemyCastleGridList;
    }
}
