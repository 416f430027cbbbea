/*
 * Tracks one side's castle hit points in a multiplayer battle and reports when the castle falls.
 * SetCastleParameter binds the shared parameter object and re-arms the end event. Damage and
 * _Recovery then keep HP within 0 to max and write it both as current HP and as
 * targetDiffCurrentHp.
 */
using UnityEngine;



public class MultiBattleCastleController : MultiBattleBaseController {

	public CastleParameter myParameter;
	
	private System.Action<BattleSide, PvpLoseType> onEndBattle;
	
	private bool								   isSendGameEndEvent;
	
	public void SetCastleParameter(CastleParameter param){
		baseParam = param;
		myParameter = param;
		
		isSendGameEndEvent = false;
	}
	
	public void SetOnEndBattle(System.Action<BattleSide,PvpLoseType> onEndBattle)
	{
		this.onEndBattle = onEndBattle;
	}
	
	public void Damage(int damage){
		
		int currentHp = myParameter.GetCurrentHp();
		int afterHp = currentHp;
		
		// A castle already at zero HP ignores further damage.
		if(afterHp<=0){
			return;
		}

		afterHp -= damage;
		
		if(afterHp<=0){

			afterHp = 0;
			
		}
		
		myParameter.SetCurrentHp(afterHp);
		myParameter.targetDiffCurrentHp = afterHp;	
		
		if(afterHp == 0  && isSendGameEndEvent == false)
		{
			// The flag is set before the callback runs, so a repeat or re-entrant Damage cannot
			// report the loss twice. Only SetCastleParameter clears it.
			isSendGameEndEvent = true;
			onEndBattle(myParameter.side, PvpLoseType.CastleDestroy);
		}
		
	}
	
	public bool _Recovery(int recovery)
	{
		int currentHp = myParameter.GetCurrentHp();
		int maxHp = myParameter.GetMaxHp();
		
		// Returns false for a destroyed or full castle. For example, HP 1400, max 1500 and
		// recovery 300 clamp to 1500 and return true.
		if(currentHp <=0 || currentHp >= maxHp)	return false;
			
		int afterHp = currentHp;
		afterHp += recovery;	
		
		if(afterHp>maxHp){
			afterHp = maxHp;
		}
			
		myParameter.SetCurrentHp(afterHp);	
		myParameter.targetDiffCurrentHp = afterHp;	
	
		return true;
	}
}
