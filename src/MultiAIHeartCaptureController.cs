/*
 * Sets up an AI character that waits for a SinglePlayerInput on its object, then runs Init, takes
 * the PhotonManager instance and enters Wait.
 */
using System.Collections;

/// <summary>
/// ハート拾得拠点争奪のAIコントローラー。
/// </summary>
public class MultiAIHeartCaptureController : MultiEnemyController {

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
