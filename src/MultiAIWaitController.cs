/*
 * Sets up an AI character that polls each frame for a SinglePlayerInput, then runs Init, takes the
 * PhotonManager instance and enters Wait.
 */
using System.Collections;

/// <summary>
/// 待機するAIコントローラー。
/// </summary>
public class MultiAIWaitController : MultiEnemyController {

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
