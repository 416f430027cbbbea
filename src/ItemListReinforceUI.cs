/*
 * Binds an enhancement panel's buttons and its gold, experience and level labels in Awake, then
 * shows a shared enhancement simulation kept in static game state. SetPrmInit creates that
 * simulation if it is missing and seeds it from the chosen item's total experience, level and
 * grade, with added experience and gold at zero. It then redraws all three labels through
 * UpdatePrmAll. The gold label runs a color tween when the player cannot afford the cost, and the
 * level label is capped at the selected item's maximum and scales up when the simulated level
 * rises.
 */
using UnityEngine;

public class ItemListReinforceUI : MonoBehaviour
{
    public GarbezaUIButton ReinforceBtn { get; private set; }
    public GarbezaUIButton ResetBtn { get; private set; }
	
	public TweenColor TwGoldColor { get; private set; }
	
	public UILabel GoldNum { get; private set; }
	public UILabel ExpNum { get; private set; }
	public UILabel LevelNum { get; private set; }

	
	private void Awake()
	{
        GarbezaUIButton _garbezaBtn;
        UILabel _numLabel;
        TweenColor _twColor;
        GameObject _getObj;
        
        if (!Utility.FindChildNullCheck(gameObject.transform,
            "ReinforceMaterialReinforce", out _getObj)) return;
        if (!Utility.ComponentNullCheck<GarbezaUIButton>(_getObj,
            out _garbezaBtn)) return;
        ReinforceBtn = _garbezaBtn;


        if (!Utility.FindChildNullCheck(gameObject.transform,
            "ReinforceMaterialReset", out _getObj)) return;
        if (!Utility.ComponentNullCheck<GarbezaUIButton>(_getObj,
            out _garbezaBtn)) return;
        ResetBtn = _garbezaBtn;


        // The gold label and its color tween sit on one object and are assigned together only
        // after both are found, so a non-null GoldNum implies TwGoldColor is set.
        if (!Utility.FindChildNullCheck(gameObject.transform,
            "ReinforceMaterialListTextAll/NecessarryGoldAll/Gold",
            out _getObj)) return;
            
        if (!Utility.ComponentNullCheck<UILabel>(_getObj,
            out _numLabel)) return;
        if (!Utility.ComponentNullCheck<TweenColor>(_getObj,
            out _twColor)) return;
        GoldNum = _numLabel;
        TwGoldColor = _twColor;


        if (!Utility.FindChildNullCheck(gameObject.transform,
            "ReinforceMaterialListTextAll/GetEXPAll/EXP", out _getObj))
                return;
        if (!Utility.ComponentNullCheck<UILabel>(_getObj,
            out _numLabel)) return;
        ExpNum = _numLabel;


        if (!Utility.FindChildNullCheck(gameObject.transform,
            "ReinforceMaterialListTextAll/LevelAll/LevelNum",
            out _getObj)) return;
            
        if (!Utility.ComponentNullCheck<UILabel>(_getObj,
            out _numLabel)) return;
        LevelNum = _numLabel;
	}
	
	
	//起動時処理.
	private void Start()
	{
		
	}
	
	
	private void Update()
	{
		
	}

	public void SetPrmInit(ItemData selectItem)
    {
		// The simulation is created once and then reused; later calls overwrite its fields instead
		// of replacing the object.
		if (StaticGameVarbs.EnhancementSimulation == null)
		{
			StaticGameVarbs.EnhancementSimulation = 
				new EnhancementSimulationParam();
		}
    	
    	// BaseExp holds the item's current total, and AddExp starts at zero, so the experience
    	// label shows only what the chosen materials would add.
    	StaticGameVarbs.EnhancementSimulation.BaseExp = 
   			selectItem.NowTotalExp;
    	StaticGameVarbs.EnhancementSimulation.AddExp = 0;
    	StaticGameVarbs.EnhancementSimulation.Gold = 0;
    	StaticGameVarbs.EnhancementSimulation.Level = selectItem.Level;
    	StaticGameVarbs.EnhancementSimulation.Grade = selectItem.Grade;
    	
    	UpdatePrmAll();
    }
    
    
    public void UpdatePrmAll()
    {
    	UpdateExp();
  		UpdateGold();
    	UpdateLevel();
    }
     
    public void UpdateExp()
    {
		if (ExpNum == null) return;
		ExpNum.text = StaticGameVarbs.EnhancementSimulation.AddExp.ToString();
    }
  
    public void UpdateGold()
    {
		if (GoldNum == null) return;
		GoldNum.text = StaticGameVarbs.EnhancementSimulation.Gold.ToString("N0");
		
		// If the player's gold is below the simulated cost, the tween restarts and plays;
		// otherwise it stops and the label returns to the tween's from color, so no tinted color
		// is left behind.
		if (StaticGameVarbs.PlayerUserStatus.Gold < 
			StaticGameVarbs.EnhancementSimulation.Gold)
		{
			TwGoldColor.ResetToBeginning();
			TwGoldColor.enabled = true;
		}
		else
		{
			TwGoldColor.enabled = false;
			GoldNum.color = TwGoldColor.from;
		}
    }
  
    public void UpdateLevel()
    {
    	
		if (LevelNum == null) return;
		
		
		// The shown level is clamped to MaxLevel, so a simulated level of 55 against a maximum of
		// 50 shows "50". The comparison reads StaticGameVarbs.SelectItem, not the item passed to
		// SetPrmInit.
		if (StaticGameVarbs.EnhancementSimulation.Level <=
			StaticGameVarbs.SelectItem.MaxLevel)
		{
			LevelNum.text = 
				StaticGameVarbs.EnhancementSimulation.Level.ToString();
		}
		else
		{
			LevelNum.text = 
				StaticGameVarbs.SelectItem.MaxLevel.ToString();
		}
		
		
		// A rise above the item's current level uses the max-level color once the simulated level
		// reaches MaxLevel, and the status-up color below that.
		if (StaticGameVarbs.EnhancementSimulation.Level >
			StaticGameVarbs.SelectItem.Level)
		{
			if (StaticGameVarbs.EnhancementSimulation.Level >=
				StaticGameVarbs.SelectItem.MaxLevel)
			{
				LevelNum.color = GameConst.LEVEL_MAX_COLOR;
			}
			else
			{
				LevelNum.color = GameConst.STATUS_UP_COLOR;
			}
			
			// The fields set after Begin make this a single 0.21-second bounce from normal size to
			// 1.4 times, and the label stays enlarged until the else branch scales it back.
			Vector3 _scaleVec = new Vector3(1.4f, 1.4f, 1.4f);
			TweenScale _tweenScale = 
				TweenScale.Begin(LevelNum.gameObject, 0.21f, _scaleVec);
			_tweenScale.duration = 0.21f;
			_tweenScale.from = Vector3.one;
			_tweenScale.to = _scaleVec;
			_tweenScale.style = UITweener.Style.Once;
			_tweenScale.method = UITweener.Method.BounceOut;
		}
		else
		{
			// With no rise, the label turns white and returns to normal size over 0.15 seconds,
			// undoing any earlier enlargement.
			LevelNum.color = Color.white;
			
			TweenScale.Begin(LevelNum.gameObject, 0.15f,
				Vector3.one);
		}
    }
}
