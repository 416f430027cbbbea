/*
 * Spawns a cube under this object and moves it along Utility.BSpline in screen space, from its
 * first screen position through the screen centre toward the right edge. It then destroys this
 * object, and the cube with it. Update calls whichever phase method setPhase stored, and setPhase
 * also resets m_time for that phase.
 */
using UnityEngine;

public class DropItem : MonoBehaviour
{	
	const float WAIT_TIME = 0.0f;
	const float MOVE_TIME = 1.0f;
	const int	LINE_LENGTH = 20;
	const float LINE_WIDTH = 0.1f;
	const float END_TIME = 0.95f;

	private GameObject m_item;

	private delegate void func();
	private func m_func;

	// 移動
	private Vector3[] m_p = new Vector3[3];
	private float m_time;
	
	void setPhase(func fc)
	{
		m_func = fc;
		m_time = 0;
	}

	void createCube()
	{
		m_p[1] = new Vector3(Screen.width/2.0f, Screen.height/2.0f, 50);
		m_p[2] = new Vector3(Screen.width/1.0f, Screen.height/3.3f, 50);
		m_item = GameObject.CreatePrimitive(PrimitiveType.Cube);
		m_item.transform.parent = transform;
		m_item.transform.localPosition = new Vector3(-0.5f, 0.3f, -0.5f);
		m_item.transform.localScale = Vector3.one;
	}
	
	void phaseWaitMove()
	{
		m_time += Toolbox.Get<TimeManager>().Dt();
		if (m_time > WAIT_TIME) {
			// The start point is captured only here, after the cube has been placed.
			Vector3 p = Toolbox.Get<SceneManager>().CurrentScene.Get<CameraManager>().WorldToScreenPoint(m_item.transform.position);
			m_p[0] = p;
			setPhase(phaseMoveToWindow);
		}
	}
	
	void phaseMoveToWindow()
	{
		m_time += Toolbox.Get<TimeManager>().Dt() / MOVE_TIME;
		// m_time gains Dt/MOVE_TIME each frame and is capped at END_TIME, so the path stops at
		// 0.95 instead of reaching m_p[2].
		m_time = Mathf.Min(m_time, END_TIME);
		Vector3 p = Utility.BSpline(m_p[0], m_p[1], m_p[2], m_time);
		Vector3 wp = Toolbox.Get<SceneManager>().CurrentScene.Get<CameraManager>().ScreenToWorldPoint(p);
		wp.y = 3; 
		m_item.transform.position = wp;
		
		if (m_time >= END_TIME) {
			Destroy(this.gameObject);
		}
	}
	
	void Start()
	{
		createCube();
		setPhase(phaseWaitMove);
	}
	
	void Update()
	{
		m_func();
	}
}
