/*
 * Tracks one castle per battle side, keyed by the integer value of BattleSide, across several
 * stores. Castle GameObjects and CastleControllers are kept here, while parameters and grid lists
 * live in an owned MultiBattleCastleManager that the private properties forward to.
 * CreateFixedCastle builds the castle object with one child model per damage stage and registers
 * it. Controllers arrive separately through SetCastleController, after which
 * InitPlayerCastleParameter fills the player parameter from the stage grid map.
 * ChangeFixedCastleStatus swaps the visible model, and RevivePlayerCastle chains recovery,
 * parameter reset, model reset and effect swap. Start creates the dictionaries and looks up the
 * StageManager, so the other calls need it to have run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CastleManager : MonoBehaviour
{
	public const	string			NormalEffectPlayer	= "eff_1106_0_l";
	public const	string			NormalEffectEnemy	= "eff_1108_0_l";

	private Dictionary<int, GameObject>		castleObjectDict;
	private Dictionary<int, CastleController>	castleControllerDict;

	private	EffectManager			effectManager	{ get { return EffectManager.instance; } }

	// StageManager
	private	StageManager	stageManager;

	/// <summary>
	/// Created along with the component; the castle parameter and grid-list properties of this
	/// class read and write its fields directly.
	/// </summary>
	private MultiBattleCastleManager	multiBattleCastleManager = new MultiBattleCastleManager();

	private List<Point>		playerCastleGridList
	{
		get { return multiBattleCastleManager.playerCastleGridList; }
		set { multiBattleCastleManager.playerCastleGridList = value; }
	}
	
	private List<Point>		enemyCastleGridList
	{
		get { return multiBattleCastleManager.enemyCastleGridList; }
		set { multiBattleCastleManager.enemyCastleGridList = value; }
	}

	public MultiBattleCastleManager		GetMultiBattleCastleManager()
	{
		return multiBattleCastleManager;
	}

	private Dictionary<int, CastleParameter>	castleParamDict
	{
		get { return multiBattleCastleManager.castleParamDict; }
		set { multiBattleCastleManager.castleParamDict = value; }
	}

	private void Start()
	{
		castleObjectDict			= new Dictionary<int, GameObject>();
		// Assigning through the property replaces the dictionary held by multiBattleCastleManager.
		castleParamDict				= new Dictionary<int, CastleParameter>();
		castleControllerDict		= new Dictionary<int, CastleController>();

		stageManager				= Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>();
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);
	}

	private CastleParameter	initPlayerCastleParameter()
	{
		return multiBattleCastleManager.initPlayerCastleParameter();
	}

	private CastleParameter	initEnemysCastleParameter()
	{
		return multiBattleCastleManager.initEnemysCastleParameter();
	}

	private void RemoveCastle(BattleSide side)
	{
		// The keyed lookup throws if no castle object is stored for the side; after it, the side
		// is removed from all three stores.
		Destroy(castleObjectDict[(int)side]);
		castleObjectDict.Remove((int)side);
		castleParamDict.Remove((int)side);
		castleControllerDict.Remove((int)side);
	}

	public void RemoveParamCastle(BattleSide side)
	{
		// Only the parameter entry is removed; the castle object and controller stay registered.
		castleParamDict.Remove((int)side);
	}

	public void RemoveCastleAll()
	{
		int num = castleObjectDict.Count;
		for (int i = 0; i < num; i++)
		{
			Destroy(castleObjectDict[i]);
			castleObjectDict.Remove(i);
			castleParamDict.Remove(i);
			castleControllerDict.Remove(i);
		}
	}

	public void AttachNormalEffect(BattleSide side)
	{
		// The Player side gets one effect and any other side gets the other; GetCastle returns
		// null for an unregistered side, so the castle must exist first.
		if (side == BattleSide.Player)
		{
			GameObject	playerCastle	= GetCastle(BattleSide.Player);
			effectManager.StartEffect(NormalEffectPlayer, playerCastle.transform, false);
		}
		else
		{
			GameObject	enemyCastle		= GetCastle(BattleSide.Enemys);
			effectManager.StartEffect(NormalEffectEnemy, enemyCastle.transform, false);
		}
	}

	public void DetachNormalEffect(BattleSide side)
	{
		if (side == BattleSide.Player)
		{
			effectManager.StopEffect(NormalEffectPlayer);
		}
		else
		{
			effectManager.StopEffect(NormalEffectEnemy);
		}
	}

	public GameObject CreateFixedCastle(BattleSide side, Point GridPoint, Vector3 position, string modelId, int level)
	{
		GameObject castleObject = new GameObject();
		castleObject.name = string.Format("{0}Castle_Lv{1}",side.ToString(),level);
		castleObject.transform.parent = Toolbox.Get<SceneManager>().CurrentSceneObject.transform;
		castleObject.transform.position = position;

		// Builds a model for each status 0 to 2 (None, Partially, Full) under the new object and
		// leaves only the None model active; Finish gets no model.
		for (int i = 0; i < 3; i++)
		{
            GameObject castleModel = Toolbox.Get<ModelCreator>().CreateCastleModel(side, (CastleManager.Status)i, modelId, level);
			castleModel.transform.parent		= castleObject.transform;
			castleModel.transform.localPosition	= new Vector3(0, 0, 0);
			if (i != (int) CastleManager.Status.None)
			{
				castleModel.SetActive(false);
			}
		}
		// Adds a CastleController only when none exists, so the calls below that read it always
		// find one.
		if (!castleObject.GetComponent<CastleController>())
		{
			castleObject.AddComponent<CastleController>();
		}

		// Registered with the multi-battle manager before GetCastleParameter, which reads from
		// that same manager.
		multiBattleCastleManager.CreateFixedCastle(side, GridPoint, position, modelId, level, castleObject.GetComponent<CastleController>().multiBattleCastleController);
		
		CastleParameter castleParameter = GetCastleParameter(side);
		castleObject.GetComponent<CastleController>().InitCastleModel(castleParameter);

		// Dictionary.Add throws if this side already has a castle, so each side can be created
		// only once unless it is removed first.
		castleObjectDict.Add((int)side, castleObject);

        return castleObject;
	}

	public void InitPlayerCastleParameter()
	{
		CastleParameter parameter = initPlayerCastleParameter();

		BaseGridMap gridmap = stageManager.GetGridMap();
		Point point = gridmap.ConvertToPoint(gridmap.PlayerCastleCenterGrid);

		parameter.SetGridPosition(point);

		string modelId = gridmap.GetStageInfo().GetPlayerCastleModelName();
		// Level is always 1 here, and HP comes from stage info while the parameter's existing
		// defense is passed through unchanged.
		int level = 1;
		int hp = gridmap.GetStageInfo().GetPlayerCastleHp();
		parameter.SetInitHp(hp, parameter.Defense);
		parameter.ModelId = modelId;
		parameter.Level = level;

		// Requires the player controller to be registered through SetCastleController, since
		// GetCastleController returns null otherwise.
		CastleController castleController = GetCastleController(BattleSide.Player);
		castleController.SetCastleParameter(parameter);

		castleParamDict[(int)BattleSide.Player] = parameter;
	}

	public void ChangeFixedCastleStatus(BattleSide side, Status destroyStatus)
	{
		GameObject castle = GetCastle(side);
		CastleParameter	castleParameter = GetCastleParameter(side);

		// Stops early when the side has no parameter; the castle object itself is not checked.
		if( castleParameter == null )
		{
			return;
		}

		string id = castleParameter.ModelId;

		{
			GameObject objectTemp;
			// Shows only the child whose status index equals destroyStatus. Partially (1)
			// activates the second model and hides the other two, while Finish (3) matches none of
			// them and hides all three.
			for (int i = 0; i < 3; i++)
			{
				objectTemp = castle.transform.FindChild(Toolbox.Get<ModelCreator>().GetCastleModelName(id, (Status)i)).gameObject;
				if (i == (int) destroyStatus)
				{
					objectTemp.SetActive(true);
				}
				else
				{
					objectTemp.SetActive(false);
				}
			}
		}
		// The status is stored before InitCastleModel so that the controller is initialised with
		// the new stage.
		castleParameter.destructiveStatus = destroyStatus;
		castle.GetComponent<CastleController>().InitCastleModel(castleParameter);
	}

	public GameObject GetCastle(BattleSide type)
	{
		if(!castleObjectDict.ContainsKey((int)type))
		{
			return null;
		}

		return castleObjectDict[(int)type];
	}

	public Dictionary<int, Point>		GetCastleGirdPosition()
	{
		return multiBattleCastleManager.GetCastleGirdPosition();
	}

	public Dictionary<int, Point>		GetEnemysCastleGirdPosition()
	{
		Dictionary<int, Point>	dictionary	= new Dictionary<int, Point>();
		// Collects grid positions for every side except Player into a new dictionary, so changes
		// to the result do not affect the stored parameters.
		foreach (KeyValuePair<int, CastleParameter> pair in castleParamDict)
		{
			if (pair.Key == (int) BattleSide.Player)	// プレイヤーは除く
			{
				continue;
			}
			dictionary.Add( pair.Key, pair.Value.GetGridPosition() );
		}
		return dictionary;
	}

	public Vector3 GetCastlePosition(BattleSide type)
	{
		if(castleObjectDict == null || !castleObjectDict.ContainsKey((int)type))
		{
			return Vector3.zero;
		}

		Vector3 position = castleObjectDict[(int)type].transform.position;

		// Height is flattened to 0; a missing dictionary or an unknown side yields Vector3.zero.
		return new Vector3(position.x, 0, position.z);
	}

	public CastleParameter GetCastleParameter(BattleSide type)
	{
		return multiBattleCastleManager.GetCastleParameter(type);
	}

	public CastleController GetCastleController(BattleSide type)
	{
		if(!castleControllerDict.ContainsKey((int)type))
		{
			return null;
		}

		return castleControllerDict[(int)type];
	}

	public void SetCastleController(BattleSide type, CastleController controller)
	{
		// An existing entry is kept here, but the multi-battle manager is passed the new
		// controller in every case.
		if(!castleControllerDict.ContainsKey((int)type))
		{
			castleControllerDict.Add((int)type, controller);
		}

		multiBattleCastleManager.SetCastleController(type, controller.multiBattleCastleController);
	}

	public void SetPlayerCastleGridList( List<Point> list )
	{
		multiBattleCastleManager.SetPlayerCastleGridList( list );
	}

	public void SetEnemyCastleGridList(List<Point> list)
	{
		multiBattleCastleManager.SetEnemyCastleGridList( list );
	}

	public List<Point>	GetPlayerCastleGridList()
	{
		return multiBattleCastleManager.GetPlayerCastleGridList();
	}

	public List<Point>	GetEnemyCastleGridList()
	{
		return multiBattleCastleManager.GetEnemyCastleGridList();
	}

	public bool IsInPlayerCastleGrid(Point current)
	{
		// Linear scan using Point equality, so the cost grows with the length of the list.
		foreach(Point p in playerCastleGridList)
		{
			if (p == current)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsInEnemyCastleGrid(Point current)
	{
		foreach(Point p in enemyCastleGridList)
		{
			if (p == current)
			{
				return true;
			}
		}

		return false;
	}

	public void RevivePlayerCastle(int plusHp)
	{
		// Order: HP recovery and the end-event flag reset on the controller come first, then the
		// player parameter is rebuilt from stage info and the intact model is shown, and last the
		// two stopped effects are replaced by the normal player effect.
		CastleController castleController = GetCastleController(BattleSide.Player);
		castleController.Recovery(plusHp);
		castleController.InitSendGameEndEventFlag();

		InitPlayerCastleParameter();
		ChangeFixedCastleStatus(BattleSide.Player, Status.None);

		effectManager.StopEffect("eff_1105_0_l");
		effectManager.StopEffect("eff_1104_0");
		AttachNormalEffect(BattleSide.Player);
		castleController.PlayMoveAnimation();
	}

	public void PauseAnimation()
	{
		CastleController playerCastleController	= GetCastleController(BattleSide.Player);
		Animation playerAnimation		= playerCastleController.GetAnimation();

		CastleController enemyCastleController	= GetCastleController(BattleSide.Enemys);
		Animation enemyAnimation		= enemyCastleController.GetAnimation();

		// Only enabled states with a positive speed are set to 0, and their earlier speed is not
		// saved.
		foreach (AnimationState state in playerAnimation)
		{
			if (state.enabled && state.speed > 0.0f)
			{
				state.speed = 0.0f;
			}
		}

		foreach (AnimationState state in enemyAnimation)
		{
			if (state.enabled && state.speed > 0.0f)
			{
				state.speed = 0.0f;
			}
		}
	}

	public void ResumeAnimation()
	{
		CastleController playerCastleController	= GetCastleController(BattleSide.Player);
		Animation playerAnimation		= playerCastleController.GetAnimation();

		CastleController enemyCastleController	= GetCastleController(BattleSide.Enemys);
		Animation enemyAnimation		= enemyCastleController.GetAnimation();

		// Every state at speed 0 is set to 1, so a state that ran at 0.5 before the pause resumes
		// at 1, and one that was already at 0 starts playing.
		foreach (AnimationState state in playerAnimation)
		{
			if (state.speed == 0.0f)
			{
				state.speed = 1.0f;
			}
		}

		foreach (AnimationState state in enemyAnimation)
		{
			if (state.speed == 0.0f)
			{
				state.speed = 1.0f;
			}
		}
	}

	public Vector3 GetPlayerCastleCenterPosition()
	{
		return GetCenterPosition(playerCastleGridList);
	}

	public Vector3 GetEnemyCastleCenterPosition()
	{
		return GetCenterPosition(enemyCastleGridList);
	}

	private Vector3 GetCenterPosition(IEnumerable<Point> a_list)
	{
		Vector3	result = Vector3.zero;
		int		count = 0;
		foreach (Point grid in a_list)
		{
			++count;
			result.x += stageManager.GetGridMap().GetGridCenterPositionX(grid.x);
			result.z += stageManager.GetGridMap().GetGridCenterPositionY(grid.y);
		}

		// Averages the grid centre positions, so grids centred at x 1 and x 3 give x 2. Grid y
		// maps to world z, and an empty list returns Vector3.zero rather than dividing by zero.
		return (count == 0) ? Vector3.zero : result / count;
	}

	/// <summary>
	/// The first three values index the child models built in CreateFixedCastle; Finish has no
	/// model of its own.
	/// </summary>
	public enum Status
	{
		None,
		Partially,
		Full,
		Finish
	}
}
