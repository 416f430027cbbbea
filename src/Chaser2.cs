/*
 * Moves this object toward a camera position that is set by ChasePlayer as an offset from where it
 * stands now. Start waits for the player manager and player 1, then keeps player 1's
 * BaseController, whose run speed scales how fast LateUpdate follows. LateUpdate does nothing
 * while isActiveChase is false or before any position has been set.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// オブジェクトを追いかけます。
/// </summary>
public class Chaser2 : MonoBehaviour {

	/// <summary>
	/// プレイヤー.
	/// </summary>
	private GameObject				player;
	/// <summary>
	/// コントローラー.
	/// </summary>
	private BaseController			controller;
	/// <summary>
	/// 初期値用.
	/// </summary>
	private Vector3 defaultPosition = new Vector3(-1000, -1000, -1000);

	/// <summary>
	/// カメラの位置.
	/// </summary>
	private Vector3 cameraPosition  = new Vector3(-1000, -1000, -1000);

	/// <summary>
	/// 追いかける速度の調整値.
	/// </summary>
	private float chaseSpeed = 6f;

	/// <summary>
	/// カメラ移動をスムーズにするかどうか.
	/// </summary>
	private bool smoothChase = true;

	/// <summary>
	/// プレイヤーの追従を開始するかどうか.
	/// </summary>
	public bool isActiveChase = true; 

	/// <summary>
	/// プレイヤーが出現し次第、追従を開始します。
	/// </summary>
	private IEnumerator Start() {

		// プレイヤー生成待ち
		while( Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>()==null ) yield return 0;
		// The player is read once right away, and the loop below keeps polling only if it was
		// still missing.
		player = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(1);
		    
        while (player == null) {
		    // プレイヤーが生成しきるまでループします
			player = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(1);
		    yield return 0;
		}
		
		// プレイヤーコントローラーコンポーネント
		controller = player.GetComponent<BaseController>();

	}

	/// <summary>
	/// プレイヤーを追従します。
	/// </summary>
	/// <param name='difference'>
	/// 位置の変動分.
	/// </param>
	public void ChasePlayer (Vector3 difference) {
		// Only x and z of the difference are added; y keeps the current height.
		Vector3 transPos = transform.position;
		transPos.z += difference.z;
		transPos.x += difference.x;
		cameraPosition = transPos;
	}

	private void LateUpdate () {
		if (!isActiveChase) {
			return;
		}

		// 追従処理.
		if (cameraPosition != defaultPosition && cameraPosition != transform.position) {
			float dt = Toolbox.Get<TimeManager>().Dt();
			// Lerp uses run speed × chaseSpeed × dt as a fraction, while MoveTowards moves run
			// speed × dt units without chaseSpeed.
			float speed = controller.GetRunSpeed();
			if(smoothChase) {
				transform.position = Vector3.Lerp(transform.position, cameraPosition, speed*chaseSpeed*dt);
			}
			else {
				transform.position = Vector3.MoveTowards(transform.position, cameraPosition, speed*dt);
			}
		}
	}
}
