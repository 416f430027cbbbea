/*
 * Sets up this AI character by waiting until a SinglePlayerInput is present, then running Init,
 * storing PhotonManager.Instance and switching to Wait.
 */
using System.Collections;

/// <summary>
/// 味方プレイヤーを攻めるキャラコントローラー。
/// </summary>
public class MultiAIAttackPlayerController : MultiEnemyController {

	
	/// <summary>
	/// 初期化メソッド。
	/// </summary>
	private IEnumerator Start() {
		this.playerInput = base.GetComponent< SinglePlayerInput >();
		while(this.playerInput == null) {
			this.playerInput = base.GetComponent< SinglePlayerInput >();
			
			yield return (0);	
		}
		
		Init ();
		
		this.photonManager = PhotonManager.Instance;
		this.ChangeStatus(Status.Wait);
		
		yield return null;
	}	
}
