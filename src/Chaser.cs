/*
 * Moves the battle camera toward a target point on the stage, keeps the view within the stage's
 * bounds, and eases the orthographic size toward a target zoom. Start waits for the player
 * manager, the camera, the stage and player 1, builds the stage's view rectangle and snaps to the
 * player. After that, every assignment to TargetPos clamps the point against that rectangle for
 * the current zoom and turns chasing on. LateUpdate then moves the camera and also places the
 * sound listener and a listener marker object from the camera position.
 */
using UnityEngine;
using System.Collections;


public class Chaser : MonoBehaviour {
	public const float CHASE_SPEED = 3f;
	private const float ZOOM_SPEED = 4f;
	/// <summary>視点の高さ</summary>
	private const float CAMERA_POS_Y = 500.5f;
	private const float ListenerFromtX = 0f;
	private const float ListenerFromtY = 0f;
	private const float ListenerFromtZ = 1f;
	private const float ListenerTopX = 0f;
	private const float ListenerTopY = 1f;
	private const float ListenerTopZ = 0f;
	private SceneManager	m_sceneManager		= null;
	private GarbezaScreenManager m_screenManager	= null;
	private TimeManager 	m_timeManager		= null;
	private PlayerManager	m_playerManager 	= null;
	private ScreenBattle	m_screenBattle		= null;
	private Camera			m_Cam;

	private GameObject m_listenerPoint;
	private Vector3 m_offset = Vector3.zero;
	/// <summary>
	/// Starts far off the map; it only becomes meaningful once TargetPos is first assigned.
	/// </summary>
	private Vector3 m_targetPos = new Vector3(-1000, -1000, -1000);
	private Vector3 m_originTargetPos = Vector3.zero;
	private float m_chaseSpeed = CHASE_SPEED;
	private float m_zoomSpeed = ZOOM_SPEED;
	private bool m_isZoomAnimChase = false;
	private float m_targetsize;
	private Rect m_mapRect = new Rect();
	private bool m_smoothChase = true;
	private bool m_isActiveOrthographicSize = true;
	private bool m_activeCompletion = false;

//------------------
	#region property & accessor

	private SceneManager SceneManager{
		// The manager accessors fetch from Toolbox once and keep the result, repeating the lookup
		// only while it is still null.
		get {
			if ( m_sceneManager	== null) {
				m_sceneManager = Toolbox.Get<SceneManager>();
			}
			return m_sceneManager;
		}
	}
	private GarbezaScreenManager ScreenManager{
		get {
			if ( m_screenManager == null) {
				m_screenManager = Toolbox.Get<GarbezaScreenManager>();
			}
			return m_screenManager;
		}
	}

	private TimeManager TiManager {
		get {
			if ( m_timeManager == null) {
				m_timeManager = Toolbox.Get<TimeManager>();
			}
			return m_timeManager;
		}
	}

	/// <summary>
	/// Returns null until a scene manager exists, which Start's first wait loop relies on.
	/// </summary>
	private PlayerManager playerManager {
		get {
			if ( SceneManager == null) {
				return null;
			}
			if ( m_playerManager == null) {
				m_playerManager = SceneManager.CurrentScene.Get<PlayerManager>();
			}
			return m_playerManager;
		}
	}

	private ScreenBattle screenBattle {
		get {
			if ( SceneManager == null) {
				return null;
			}
			if ( m_screenBattle == null) {
				m_screenBattle = ScreenManager.CurrentScreen as ScreenBattle;
			}
			return m_screenBattle;
		}
	}

	public GameObject ListenerPoint {
		get { return m_listenerPoint; }
	}
	public bool ZoomAnimChase {
		set { m_isZoomAnimChase = value; }
	}
	public bool ActiveOrthographicSize {
		set { m_isActiveOrthographicSize = value; }
	}

	private Vector3 TargetPos {
		get { return m_targetPos; }
		set {
			// The unclamped point is kept so CameraViewUpdate can clamp it again when the zoom
			// changes; its height is always forced to CAMERA_POS_Y.
			m_originTargetPos = value;
			m_originTargetPos.y = CAMERA_POS_Y;
			if (m_Cam==null) {
				m_targetPos = m_originTargetPos;
			} else {
				m_targetPos = CenterPredictionOfZoom(m_originTargetPos,m_Cam.orthographicSize);
			}
			// Any assignment turns chasing on; only StopChase turns it off.
			m_activeCompletion = true;
		}
	}

	#endregion
//----------------------------
	/// <summary>
	/// プレイヤーが出現し次第、追従を開始します。
	/// </summary>
	private IEnumerator Start() {
		// プレイヤー生成待ち
		while( playerManager==null) yield return 0;
		while( !Utility.ComponentNullCheck(gameObject,out m_Cam)) yield return 0;
		// The target zoom begins at the camera's current size, so no zoom happens until
		// SetTargetSize is called.
		m_targetsize = m_Cam.orthographicSize;

		StageManager stageManeger = null;
		while (SceneManager.CurrentScene.Get<StageManager>()==null) { yield return 0; }
		stageManeger = SceneManager.CurrentScene.Get<StageManager>();
		GameObject Stage = stageManeger.GetStage();
		if( Stage==null || Stage.name==null || Stage.transform==null) { yield break; }
		Transform StageView = Stage.transform.FindChild(Stage.name+"_view");
		Vector3 ViewPos = Stage.transform.position;
		// Without a view child, a 31 by 17 area centered on the stage position is used.
		Vector3 ViewScl = StageView!=null ? StageView.localScale : new Vector3(31f,17f,1f);
		// The rectangle's height is negative, so yMin is the top edge in z and yMax the bottom;
		// e.g. stage z 0 and scale y 17 give yMin 8.5 and yMax -8.5.
		float Left = ViewPos.x - ViewScl.x*0.5f;
		float Right = ViewScl.x;
		float Top = ViewPos.z + ViewScl.y*0.5f;
		float Under = -ViewScl.y;
		m_mapRect = new Rect( Left, // Left
							 Top, // Top
							 Right, // Right
		                     Under  // Under
        );

		// プレイヤーが生成しきるまでループします
		while (true) {
			// Waits until player 1 exists, then snaps the camera onto it.
			GameObject player = playerManager.GetPlayer (1);
			if (player != null) {
				SetPosition (player.transform.position);
				break;
			}
			yield return 0;
		}

		m_listenerPoint = new GameObject("ListenerPoint");
		m_listenerPoint.transform.parent = SceneManager.CurrentSceneObject.transform;
		ZoomAnimChase = false;
	}

	private void LateUpdate() {
		if (m_activeCompletion) {
			CameraViewUpdate();

			// The zoom offset is taken off so the chase runs on the raw position, and it is added
			// back after clamping.
			var position = transform.position - m_offset;

			// 追従処理.
			float dt = TiManager.Dt();
			if(m_smoothChase) {
				// Lerp closes a fraction of the gap (speed × dt) each frame, while MoveTowards
				// moves at most that many units.
				position = Vector3.Lerp(position, TargetPos, m_chaseSpeed*dt);
			} else {
				position = Vector3.MoveTowards(position, TargetPos, m_chaseSpeed*dt);
			}

			if (m_isActiveOrthographicSize) {
				// The offset becomes the gap between the clamped and raw position, so the camera
				// stays in bounds while the raw position keeps chasing.
				HitOrthographicSize(position);
			}

			transform.position = position+m_offset;

			if (screenBattle != null) {
				screenBattle.UpdateHPGuages();
			}
			UpdateListener();
		}
	}

	private void HitOrthographicSize(Vector3 a_position) {
		m_offset = CenterPredictionOfZoom(a_position,m_Cam.orthographicSize) - a_position;
	}

	private void UpdateListener() {
		// 0.017453292 is π/180, which turns the X rotation in degrees into radians.
		float Rx = 0.017453292f * GameConst.ROTATE_EULER.x;
		Vector3 posL = transform.position;
		// The listener's height is derived from its z and the tangent of the camera tilt, less 5.
		posL.y = -5 + -posL.z * Mathf.Sin(Rx)/Mathf.Cos(Rx);
	   	AkSoundEngine.SetListenerPosition(ListenerFromtX, ListenerFromtY, ListenerFromtZ,
			                              ListenerTopX,   ListenerTopY,   ListenerTopZ,
			                              posL.x, posL.y, posL.z,
		    0 );
		m_listenerPoint.transform.position = posL;
	}

	private void CameraViewUpdate() {
		float oldsize = m_Cam.orthographicSize;
		m_Cam.orthographicSize = Utility.Lerp( m_Cam.orthographicSize, m_targetsize, m_zoomSpeed*Toolbox.Get<TimeManager>().Dt());
		if (!Utility.IsFloatEqual(m_Cam.orthographicSize,oldsize,0.0001f)) {
			// A change in size alters the clamping, so the stored original target is clamped
			// again.
			TargetPos = m_originTargetPos;
		}

		if (m_isZoomAnimChase) {
			// Sizes are compared in hundredths, so 5.004 and 5.0 both become 500 and end the zoom
			// chase.
			int current = (int)(m_Cam.orthographicSize * 100.0f);
			int target = (int)(m_targetsize * 100.0f);
			if (current == target) {
				ZoomAnimChase = false;
			} else if (m_isActiveOrthographicSize) {
				// While zoom chasing, the target follows the current player every frame until the
				// zoom settles.
				GameObject player = playerManager.GetPlayer(
					playerManager.GetCurrentPlayerNo());
				TargetPos = player.transform.position;
			}
		}
	}

	/// <summary>
	/// プレイヤーを追従します。
	/// </summary>
	/// <param name="difference">位置の変動分.</param>
	/// <param name="Speed">追いかける速度.</param>
	public void ChasePlayer(Vector3 difference, float Speed = CHASE_SPEED) {
		m_chaseSpeed = Speed;
		TargetPos = difference;
	}

	public void SetPosition(Vector3 a_position) {
		TargetPos = a_position;
		// Snaps the camera to the clamped target and clears the offset, so there is no easing on
		// the next frame.
		transform.position = TargetPos;
		m_offset = Vector3.zero;
	}

	public Vector3 GetOrthographicSize3D() {
		if (m_Cam==null) {
			return Vector3.zero;
		}
		Vector2 size = GetOrthographicSizeHalf(m_Cam.orthographicSize);
		// The half height is negative, so the z value comes out positive: twice the half size in
		// each axis.
		Vector3 size3D = new Vector3(size.x*2.0f,0.0f,-size.y*2.0f);

		return size3D;
	}

	public Vector3 CenterPredictionOfZoom(float a_orthographicSize) {
		return CenterPredictionOfZoom(TargetPos,a_orthographicSize);
	}

	public Rect GetViewMapRect() {
		return m_mapRect;
	}

	public void SetChaseSpeed(float speed)	{ m_chaseSpeed = speed; }
	public void ResetChaseSpeed() { m_chaseSpeed = CHASE_SPEED; }
	public void StopChase() { m_activeCompletion = false; }
	public void SetSmoothChase(bool active) { m_smoothChase = active; }
	public void SetTargetSize(float a_size) { m_targetsize = a_size; }



	private Vector3 CenterPredictionOfZoom(Vector3 a_center,float a_orthographicSize) {
		Vector2 size = GetOrthographicSizeHalf(a_orthographicSize);
		Rect rect = new Rect(a_center.x - size.x, a_center.z -size.y, size.x*2f,size.y*2f);

		Vector3 center = a_center;
		// Example: map xMin -15.5 and half width 10 with center x -10 gives rect xMin -20, so
		// center.x becomes -5.5.
		if (rect.xMin < m_mapRect.xMin) {
			center.x = m_mapRect.xMin + size.x;
		} else if(rect.xMax > m_mapRect.xMax) {
			center.x = m_mapRect.xMax - size.x;
		}
		// Here the larger y is the top because the heights are negative, so "greater than yMin"
		// means the view reaches above the map's top.
		if( rect.yMin > m_mapRect.yMin ) {
			center.z = m_mapRect.yMin + size.y;
		} else if(rect.yMax < m_mapRect.yMax) {
			center.z = m_mapRect.yMax - size.y;
		}
		return center;
	}

	/// <summary>
	/// 指定した OrthographicSize の半分のサイズを取得します。
	/// </summary>
	/// <returns>The orthographic size half.</returns>
	/// <param name="a_orthographicSize">A_orthographic size.</param>
	private Vector2 GetOrthographicSizeHalf(float a_orthographicSize) {
		// On screens narrower than the base aspect, the width comes from the screen aspect and the
		// height from that width; otherwise the height is the size itself. The height is returned
		// negative either way.
		if(GarbezaUIResolution.ScreenAspectX < GarbezaUIResolution.BaseAspectX) {
			float width = a_orthographicSize * GarbezaUIResolution.ScreenAspectX;
			float height = -width * GarbezaUIResolution.BaseAspectY;
			return new Vector2(width,height);
		}

		float width2 = a_orthographicSize * GarbezaUIResolution.BaseAspectX;
		float height2 = -a_orthographicSize;
		return new Vector2(width2,height2);
	}
}
