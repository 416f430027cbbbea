/// <summary>
/// Castle state on top of BaseParameter, adding level, side, HP-difference and destruction fields.
/// </summary>
public class CastleParameter : BaseParameter {
	public string ModelId {
		get;
		set;
	}

    public int Level {
        get;
		set;
	}
    public BattleSide side {
        get;
        set;
	}
    public int diffCurrentHp {
        get;
        set;
	}
    public int targetDiffCurrentHp {
        get;
        set;
	}
    public CastleManager.Status destructiveStatus {
        get;
        set;
	}
    public int Defense {
        get;
        set;
	}

	public void SetInitHp(int initHp, int defense) {
		SetMaxHp(initHp);
		SetCurrentHp(initHp);
		diffCurrentHp = initHp;
		// Writes the Defense property, not the base defense field that GetDefense reads.
		Defense = defense;
	}
}
