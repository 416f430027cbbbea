/*
 * Shows a strategy command as a balloon over the sender and, in Multi or GvG mode when isSender is
 * true, also sends it to other players through PhotonManager.
 */
using UnityEngine;

public class MultiBattleMessageManager : BattleMessageManager {

	private const string SystemTextFormat = "txt_command_multi_{0:000}";

	// constructor
	public MultiBattleMessageManager() {
	}

	public string GetStrategyMessage(int a_index) {
		// Index 0 yields txt_command_multi_001.
		return string.Format(SystemTextFormat, a_index+1);
	}

	public bool AddStrategyMessage(int a_index, int a_senderIndex, bool isSender = true) {
		BattleMessageManager.scene.SetBaloonMessage(a_senderIndex, GetStrategyMessage(a_index) );
		if(StaticGameVarbs.BattleMode == BattleMode.Multi || StaticGameVarbs.BattleMode == BattleMode.GvG){
			if(isSender){
				PhotonManager.Instance.SendStrategyMessageToOthers(a_index,a_senderIndex);
			}
		}
		return true;
	}
}
