/*
 * Drives the main camera. Start waits frame by frame until the object named Main Camera exists,
 * caches its Camera and Chaser, scales the starting orthographic size by SizeRate and subscribes
 * to pinch gestures. Position, chase and zoom requests are forwarded to the Chaser, and zoom
 * targets are first clamped around defaultViewSize. Pinch and wheel zoom act only after
 * SetActivePinchEvent(true). SetCameraViewForward records the current size so that
 * SetCameraViewReverse can return to it.
 */
using UnityEngine;
using System.Collections;

// メインカメラのコントロール
public class CameraManager : MonoBehaviour
{
	private static float	SizeRate
	{
		// Is 1 unless ScreenAspectX is below BaseAspectX, in which case it is ScreenAspectY times
		// BaseAspectX; every zoom size and limit below is multiplied by it.
		get { return (GarbezaUIResolution.ScreenAspectX < GarbezaUIResolution.BaseAspectX)
					? GarbezaUIResolution.ScreenAspectY * GarbezaUIResolution.BaseAspectX : 1.0f;
		}
	}

	private static float	VIEW_MINMAX
	{
		// Half width of the allowed zoom band around the default size; with SizeRate 1 it is 2.5.
		get { return 2.5f * SizeRate; }
	}

	public static float	skillZoomOut	{ get { return 5.0f * SizeRate; } }	// ズームアウト
	public static float	skillZoomIn	{ get { return 1.5f * SizeRate; } }	// ズームイン

	public static float dragSpeed { get { return 120.0f; } } // ドラッグ時の移動量に足す数値

	public bool MapViewFlag { get; set; }

    GameObject mainCameraObject;
	Camera mainCamera;
	Chaser mainCameraChaser;
    float oldTargetSize;
	float defaultViewSize;
    bool isActivePinch = false;
   
    public float setShakeTime;

    private ShakeGameObject m_cameraShaker;

	private IEnumerator Start()
	{
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);

		// Yields one frame per failed search, so the camera fields stay null until the object
		// appears, and calls made before then will fail.
		while (mainCameraObject == null)
		{
			mainCameraObject = GameObject.Find( "Main Camera" );
			if(mainCameraObject == null)
			{
				yield return 0;
			}
		}

		Utility.ComponentNullCheck(	mainCameraObject, out mainCamera		);
		Utility.ComponentNullCheck(	mainCameraObject, out mainCameraChaser	);

		// Scaled only here, once; the later clamps are all relative to this value.
		defaultViewSize = mainCamera.orthographicSize * SizeRate;
		mainCamera.orthographicSize	= defaultViewSize;

        IT_Gesture.onPinchE += CameraViewControl;

        // When the lookup reports false, a ShakeGameObject is added, so Shake and FixedShake have
        // a target.
        if( Utility.ComponentNullCheckThrough( mainCameraObject, out m_cameraShaker ) == false )
        {
            m_cameraShaker = mainCamera.gameObject.AddComponent<ShakeGameObject>();
        }
	}

	private void OnDestroy()
	{
		// Removes the handler added in Start so that the gesture event no longer calls into a
		// destroyed component.
		IT_Gesture.onPinchE -= CameraViewControl;
	}

	public Vector3 GetCameraPosition()
	{
		return mainCameraObject.transform.position;
	}

	public Camera GetCamera()
	{
		return mainCamera;
	}

	public void ChasePlayer(Vector3 difference, float Speed = 3.0f)
	{
		ZoomAnimClear();
		mainCameraChaser.ChasePlayer(difference, Speed);
	}

    public void ChasePosition(Vector3 difference, float Speed = 3.0f)
    {

        ZoomAnimClear();
        mainCameraChaser.ChasePlayer(difference, Speed);
    }

	public void SetPosition(Vector3 a_position)
	{
		ZoomAnimClear();
		mainCameraChaser.SetPosition( a_position );
	}

    public void SetActivePinchEvent(bool active)
    {
        isActivePinch = active;
    }

	public Vector3 GetOrthographicSize3D()
	{
		return mainCameraChaser.GetOrthographicSize3D();
	}

    /// <summary>
    /// Vector2をVector3に変換(水平面が一致する前提)
    /// </summary>
	public Vector3 ConvertVector2ToVector3(Vector2 position, Vector3 basePosition)
	{
		return ConvertVector2ToVector3( mainCamera, position, basePosition );
	}

	public Vector3 ConvertVector2ToVector3(Camera cam, Vector2 position, Vector3 basePosition)
	{
		Vector3 convertPosition = Vector3.zero;

		// Casts a ray from the screen point onto the horizontal plane through basePosition; if the
		// ray runs parallel to the plane or away from it, Raycast fails and Vector3.zero is
		// returned.
		Ray ray = cam.ScreenPointToRay(position);
		Plane plane = new Plane(Vector3.up, basePosition);

		float enter = 0.0f;

		if(plane.Raycast(ray, out enter))
		{
            convertPosition = ray.GetPoint(enter);
		}

		return convertPosition;
	}

	public Rect GetViewMapRect()
	{
		return mainCameraChaser.GetViewMapRect();
	}

    public void CameraViewControl(PinchInfo info)
    {
        if ( !isActivePinch)
            return;

		// Manual zoom can only widen from the default. With defaultViewSize 5 and SizeRate 1, a
		// pinch magnitude of 20 adds 1, giving 6, and the result is clamped to 5..7.5.
		SetCameraViewSize( ClampViewSizeManual(mainCamera.orthographicSize + info.magnitude * 0.05f * SizeRate) );
    }

	public void CameraViewControl ( float ScrollWheel )
	{
		if ( !isActivePinch )
			return;

		// The wheel step is 2 per unit, so a value of 0.5 adds 1 before the same clamp.
		SetCameraViewSize( ClampViewSizeManual(mainCamera.orthographicSize + ScrollWheel * 2.0f * SizeRate) );
	}

	// 対象のサイズにズーム
	public void SetCameraViewSize(float TargetSize)
	{
		mainCameraChaser.SetTargetSize( ClampViewSize(TargetSize) );
	}

	// ズーム前に呼べば自動でunzoomしてくれる
	public void SetCameraViewForward(float TargetSize)
	{
		ZoomAnimClear();
		mainCameraChaser.ZoomAnimChase = true;
        // Must run before SetCameraViewReverse; if it never ran, oldTargetSize is 0 and the
        // reverse zoom clamps to defaultViewSize minus VIEW_MINMAX.
        oldTargetSize = mainCamera.orthographicSize;

		SetCameraViewSize(TargetSize);
	}

	// ズームを戻す
	public void SetCameraViewReverse()
	{
		SetCameraViewSize(oldTargetSize);
		mainCameraChaser.ZoomAnimChase = true;
	}

	private float ClampViewSize(float a_size)
	{
		// Automatic zooms may go both ways; with a default of 5 and SizeRate 1 the band is
		// 2.5..7.5.
		return Mathf.Clamp( a_size, defaultViewSize - VIEW_MINMAX, defaultViewSize + VIEW_MINMAX );
	}

	private float ClampViewSizeManual(float a_size)
	{
		return Mathf.Clamp( a_size, defaultViewSize, defaultViewSize + VIEW_MINMAX );
	}

	// ズーム系の動きを止める。
	public void ZoomAnimClear()
	{
		mainCameraChaser.ZoomAnimChase = false;
	}

	// チェイス速度の変更
	public void SetChaseSpeed(float speed)
	{
		mainCameraChaser.SetChaseSpeed(speed);
	}

	// チェイス速度のリセット
	public void ResetChaseSpeed()
	{
		mainCameraChaser.ResetChaseSpeed();
	}

	// チェイス停止
	public void StopChase()
	{
		mainCameraChaser.StopChase();
	}

	public void SetSmoothChase(bool active)
	{
		mainCameraChaser.SetSmoothChase(active);
	}

	public void SetActiveOrthographicSize(bool active)
	{
		mainCameraChaser.ActiveOrthographicSize = active;
	}

    public void Shake(ShakeGameObject.ShakeType type, float intensity, float attenuation, bool isAutoDelete)
    {
        if (m_cameraShaker != null)
        {
            m_cameraShaker.Shake(type, intensity, attenuation, isAutoDelete);
        }
    }

    /// <summary>
    /// カメラを引数で指定した時間(秒)だけシェイクするメソッド
    /// </summary>
    /// <param name="time"></param>
    public void FixedShake(ShakeGameObject.ShakeType type, float intensity, float time, bool isAutoDelete)
    {
        if (m_cameraShaker != null)
        {
            m_cameraShaker.FixedShake(type, intensity, time, isAutoDelete);
        }
    }

    public GameObject ListenerPoint {
        get { return mainCameraChaser.ListenerPoint; }
    }

	public Vector3 CenterPredictionOfZoom(float a_orthographicSize)
	{
		return mainCameraChaser.CenterPredictionOfZoom(a_orthographicSize);
	}

	public Vector3 WorldToScreenPoint(Vector3 a_position)
	{
		return mainCamera.WorldToScreenPoint( a_position );
	}

	public Vector3 ScreenToWorldPoint(Vector3 a_position)
	{
		return mainCamera.ScreenToWorldPoint( a_position );
	}

	public Vector3	WorldToScreen(Vector3 a_position)
	{
		return GarbezaUIResolution.WorldToScreen( a_position, mainCamera );
	}

    public float GetDragSpeedRateByViewSize()
    {
        // The rate is 1 at size 3.4 and falls steeply as the view widens; at 6.8 it is 0.5 to the
        // power 3.5, about 0.088.
        return Mathf.Pow(3.4f / GetCamera().orthographicSize, 3.5f);
    }
}
