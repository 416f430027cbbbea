/*
 * Holds the settings of one stage as plain fields, each reached through a Get/Set pair: ids and
 * name, grid size and cell list, heart-machine and castle figures, start points, player and enemy
 * character rosters, and enemy summon and respawn values. Nothing is computed or checked here.
 * Every setter stores its argument as given, and every getter hands it back. Reference members
 * (the grid list, the dictionaries and the summon array) are null until their setter runs. They
 * are kept and returned as the same objects, so a caller that edits a returned collection edits
 * the stage's own data. Value members start at zero or false.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageInfo {
	private int stageId;
	private string stageName;
	private Vector3 mapPosition;
	private int gridHeight;
	private int gridWidth;
	private int mapId;
	private bool hasPond;

	private AgeType ageType;

	private string heartMachineModelName;
	private int heartMachineBuildCost;
	private int heartMachineBuildTime;
	private int heartMachineMaxHp;
	private int incrementHeartNumPerSec;
	private int heartMachineDefense;

	private string playerCastleModelName;
	private string enemyCastleModelName;

	/// <summary>
	/// Stored exactly as passed to SetMapGridList. Its length is not checked against gridWidth
	/// times gridHeight.
	/// </summary>
	private List<Grid> mapGridList;

	/// <summary>
	/// Both start-grid maps are keyed by an int and yield a Point. Both are null until their
	/// setters run, so a lookup before that throws NullReferenceException.
	/// </summary>
	private Dictionary<int, Point> playerStartGridDictionary;
	private Dictionary<int, Point> enemyStartGridDictionary;

	/// <summary>
	/// Rosters of StageCharacter entries keyed by int. The key is held apart from each entry's own
	/// GetId value, and nothing here keeps the two equal.
	/// </summary>
	private Dictionary<int, StageCharacter> enemyDictionary;
	private Dictionary<int, StageCharacter> playerDictionary;

	private int playerStartHeartNum;
	private int enemyStartHeartNum;

	private int playerCastleHp;
	private int enemyCastleHp;
	private int playerCastleDef;
	private int enemyCastleDef;

	private int playerNum;
	private int enemyNum;

	/// <summary>
	/// The enemy summon settings are three independent fields. The array and the dictionary are
	/// held by reference, so the caller's objects are not copied.
	/// </summary>
	private int enemySummonSpanFrame;
	private int[] enemySummonTurn;
	private Dictionary<int, int> enemySummonMaxNumDictionary;

	private bool respawn;
	private int pandoraSpawnRate;
	private int pandoraSpawnNum;

	private int enemyRespawnCost;
	private int enemyRespawnSpanFrame;

	/// <summary>
	/// Pairs a grid Point with an int level. Both can be changed after construction through the
	/// setters.
	/// </summary>
	public class HeartPoint {
		private Point grid;
		private int level;

		public HeartPoint(Point grid, int level) {
			this.grid = grid;
			this.level = level;
		}

		public Point GetGrid() {
			return this.grid;
		}

		public void SetGrid(Point grid) {
			this.grid = grid;
		}

		public int GetLevel() {
			return this.level;
		}

		public void SetLevel(int level) {
			this.level = level;
		}
	}

	/// <summary>
	/// Describes one character placed in the stage. Only the parameterless constructor exists, so
	/// every field keeps its default until the matching setter is called: null references, zero id
	/// and armorId, and default enum values.
	/// </summary>
	public class StageCharacter {
		private int id;
		private BaseParameter.AIType aiType;
	    private BaseParameter parameter;
		private WeaponParameter weapon;
		private UnitData.SIZE unitSize;
		private CharacterSkill skill;
		private CharacterAbility ability;
		private int armorId;

		public StageCharacter() {}

		public int GetId() {
			return id;
		}
		public void SetId(int id) {
			this.id = id;
		}
		public CharacterSkill GetCharacterSkill() {
			return skill;
		}
		public void SetCharacterSkill(CharacterSkill skill) {
			this.skill = skill;
		}
	    public BaseParameter.AIType GetAiType() {
			return aiType;
		}
		public void SetAiType(BaseParameter.AIType aiType) {
			this.aiType = aiType;
		}
		public WeaponParameter GetWeaponParameter() {
			return weapon;
		}
		public void SetWeaponParameter(WeaponParameter weapon) {
			this.weapon = weapon;
		}
		public UnitData.SIZE GetUnitSize() {
			return unitSize;
		}
		public void SetUnitSize(UnitData.SIZE size) {
			unitSize = size;
		}
		public BaseParameter GetParameter() {
			return parameter;
		}
		public void SetParameter(BaseParameter parameter) {
			this.parameter = parameter;
		}

		public int GetArmorId() {
			return armorId;
		}
		public void SetArmorId(int id) {
			this.armorId = id;
		}
	}

	#region getter/setter

	/// <summary>
	/// Replaces the stored reference. The previous list is neither cleared nor copied.
	/// </summary>
	public void SetMapGridList(List<Grid> gridList) {
		this.mapGridList = gridList;
	}
	/// <summary>
	/// Returns the live list, so adding or removing cells through it changes this stage.
	/// </summary>
	public List<Grid> GetMapGridList() {
		return this.mapGridList;
	}
	public void SetPandoraSpawnRate(int rate) {
        pandoraSpawnRate = rate;
    }
    public int GetPandoraSpawnRate() {
        return pandoraSpawnRate;
    }
    public void SetPandoraSpawnNum(int num) {
        pandoraSpawnNum = num;
    }

    public int GetPandoraSpawnNum() {
        return pandoraSpawnNum;
    }

    public void SetEnemyRespawnCost(int cost) {
        enemyRespawnCost = cost;
    }

    public int GetEnemyRespawnCost() {
        return enemyRespawnCost;
    }

    public void SetEnemyRespawnSpanFrame(int frame) {
        enemyRespawnSpanFrame = frame;
    }
    
    public int GetEnemyRespawnSpanFrame() {
        return enemyRespawnSpanFrame;
    }
	
	public void SetStageName(string stageName) {
		this.stageName = stageName;
	}
	public string GetStageName() {
		return this.stageName;
	}
	public void SetMapPosition(Vector3 position) {
		this.mapPosition = position;
	}
	public Vector3 GetMapPosition() {
		return this.mapPosition;
	}
	/// <summary>
	/// Stays false until SetRespawn is called.
	/// </summary>
	public bool GetRespawn() {
		return this.respawn;
	}
	public void SetRespawn(bool respawn) {
		this.respawn = respawn;
	}

	public string GetPlayerCastleModelName() {
		return this.playerCastleModelName;
	}
	public void SetPlayerCastleModelName(string name) {
		this.playerCastleModelName = name;
	}

	public string GetEnemyCastleModelName() {
		return this.enemyCastleModelName;
	}
	public void SetEnemyCastleModelName(string name) {
		this.enemyCastleModelName = name;
	}

	public string GetHeartMachineModelName() {
		return this.heartMachineModelName;
	}
	public void SetHeartMachineModelName(string name) {
		this.heartMachineModelName = name;
	}

	public int GetHeartMachineBuildCost() {
		return this.heartMachineBuildCost;
	}
	public void SetHeartMachineBuildCost(int cost) {
		this.heartMachineBuildCost = cost;
	}

	public int GetHeartMachineBuildTime() {
		return this.heartMachineBuildTime;
	}
	public void SetHeartMachineBuildTime(int time) {
		this.heartMachineBuildTime = time;
	}

	public int GetHeartMachineMaxHp() {
		return this.heartMachineMaxHp;
	}
	public void SetHeartMachineMaxHp(int hp) {
		this.heartMachineMaxHp = hp;
	}

	public int GetHeartMachineDefense() {
		return this.heartMachineDefense;
	}
	public void SetHeartMachineDefense(int defense) {
		this.heartMachineDefense = defense;
	}

	public int GetPlayerStartHeartNum() {
		return playerStartHeartNum;
	}
	public void SetPlayerStartHeartNum(int num) {
		this.playerStartHeartNum = num;
	}

	public int GetEnemyStartHeartNum() {
		return this.enemyStartHeartNum;
	}
	public void SetEnemyStartHeartNum(int num) {
		this.enemyStartHeartNum = num;
	}

	public int GetIncrementHeartNumPerSec() {
		return this.incrementHeartNumPerSec;
	}
	public void SetIncrementHeartNumPerSec(int num) {
		this.incrementHeartNumPerSec = num;
	}

	public int GetPlayerCastleHp() {
		return playerCastleHp;
	}
	public void SetPlayerCastleHp(int hp) {
		this.playerCastleHp = hp;
	}

	public int GetPlayerCastleDef() {
		return playerCastleDef;
	}
	public void SetPlayerCastleDef(int def) {
		this.playerCastleDef = def;
	}

	public int GetEnemyCastleHp() {
		return this.enemyCastleHp;
	}
	public void SetEnemyCastleHp(int hp) {
		this.enemyCastleHp = hp;
	}

	public int GetEnemyCastleDef() {
		return enemyCastleDef;
	}
	public void SetEnemyCastleDef(int def) {
		this.enemyCastleDef = def;
	}

	public int GetGridHeight() {
		return this.gridHeight;
	}

	public void SetGridHeight(int height) {
		this.gridHeight = height;
	}

	public int GetGridWidth() {
		return this.gridWidth;
	}

	public void SetGridWidth(int width) {
		this.gridWidth = width;
	}

	public AgeType GetAgeType() {
		return this.ageType;
	}

	public void SetAgeType(AgeType ageType) {
		this.ageType = ageType;
	}

	public int GetStageId() {
		return this.stageId;
	}

	public void SetStageId(int stageId) {
		this.stageId = stageId;
	}
	public int GetMapId() {
		return this.mapId;
	}

	public void SetMapId(int mapId) {
		this.mapId = mapId;
	}

	/// <summary>
	/// Returns the stored dictionary itself, or null if SetPlayerStartGridDictionary has not run.
	/// </summary>
	public Dictionary<int, Point> GetPlayerStartGridDictionary() {
		return this.playerStartGridDictionary;
	}
	public void SetPlayerStartGridDictionary(Dictionary<int, Point> dict) {
		playerStartGridDictionary = dict;
	}

	public Dictionary<int, Point> GetEnemyStartGridDictionary() {
		return this.enemyStartGridDictionary;
	}
	public void SetEnemyStartGridDictionary(Dictionary<int, Point> dict) {
		this.enemyStartGridDictionary = dict;
	}

	/// <summary>
	/// Returns the live enemy roster, or null before SetStageEnemyDictionary has been called.
	/// </summary>
	public Dictionary<int, StageCharacter> GetStageEnemyDictionary() {
		return enemyDictionary;
	}
	public void SetStageEnemyDictionary(Dictionary<int, StageCharacter> dict) {
		this.enemyDictionary = dict;
	}

	public Dictionary<int, StageCharacter> GetStagePlayerDictionary() {
		return this.playerDictionary;
	}
	public void SetStagePlayerDictionary(Dictionary<int, StageCharacter> dict) {
		this.playerDictionary = dict;
	}

	/// <summary>
	/// playerNum and enemyNum are stored apart from the roster dictionaries. Nothing here keeps
	/// them equal to the dictionaries' Count.
	/// </summary>
	public int GetPlayerNum() {
		return this.playerNum;
	}
	public void SetPlayerNum(int num) {
		this.playerNum = num;
	}

	public int GetEnemyNum() {
		return this.enemyNum;
	}
	public void SetEnemyNum(int num) {
		this.enemyNum = num;
	}

	public int GetEnemySummonSpanFrame() {
		return this.enemySummonSpanFrame;
	}
	public void SetEnemySummonSpanFrame(int frame) {
		this.enemySummonSpanFrame = frame;
	}
	/// <summary>
	/// Hands back the same array that was set, so writing to its elements changes the stage's
	/// summon data.
	/// </summary>
	public int[] GetEnemySummonTurn() {
		return this.enemySummonTurn;
	}
	public void SetEnemySummonTurn(int[] turn) {
		this.enemySummonTurn = turn;
	}

	/// <summary>
	/// Returns null until set. A caller looking up a key must handle both a null dictionary and a
	/// missing key.
	/// </summary>
	public Dictionary<int, int> GetEnemySummonMaxNumDictionary() {
		return this.enemySummonMaxNumDictionary;
	}
	public void SetEnemySummonMaxNumDictionary(Dictionary<int, int> dict) {
		this.enemySummonMaxNumDictionary = dict;
	}
	#endregion
}
