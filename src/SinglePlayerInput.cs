/*
 * Records the latest single or double tap position for a consumer that polls it. Positions come
 * from raw touches in Update, which runs only when GameConst.DEBUG_OPERATE_ENEMY is set, or from
 * SingleTap and DoubleTap. Their signatures match the InputPartsUI click and double-tap callbacks.
 * IsTouched reports each new position once by copying it into lastTouchPosition.
 */
using UnityEngine;

public class SinglePlayerInput : MonoBehaviour, PlayerInput {
	Vector3 defaultPosition = new Vector3 (-100,-100,-100);
	Vector3 touchPosition;
	Vector3 lastTouchPosition;
	TouchType lastTouchType;
	bool isDoubleTapStart = false;
	float doubleTapTime = 0;
	
	bool isEnableGesture = true;
	// Use this for initialization
	void Start () {
		touchPosition = GetInitTouchPosition ();
		lastTouchPosition = touchPosition;
	}
	
	void OnEnable() {
		if(isEnableGesture) {
		}
	}
	
	void OnDisable() {
		if(isEnableGesture) {
		}
	}
	
	private void Tap(Tap tap) {
	}
		
	// Update is called once per frame
	void Update () {

		if(!GameConst.DEBUG_OPERATE_ENEMY)
			return;

		if( Input.touchCount > 0){
			foreach(Touch touch in Input.touches){
				// When several touches begin in one frame, the last one in the list wins. A tap
				// count of 1 is Single and 2 or more is Double.
				if(touch.phase == TouchPhase.Began && touch.tapCount == 1){
					touchPosition = touch.position;
					lastTouchType = TouchType.Single;
				}else if(touch.phase == TouchPhase.Began && touch.tapCount >= 2){
					touchPosition = touch.position;
					lastTouchType = TouchType.Double;
				}
			}
		}
	}
	
	public void Clear () {
		lastTouchPosition = defaultPosition;
		touchPosition = defaultPosition;
		lastTouchType = TouchType.None;
	}
	
	public TouchType GetTouchType() {
		return lastTouchType;
	}
	
	/// <summary>
	/// Returns true only when the position differs from the last one consumed. A tap at exactly the
	/// same point as the previous one is not reported.
	/// </summary>
	public bool IsTouched() {
		bool isTouched = lastTouchPosition == touchPosition;
		
		if(isTouched)
			return false;
		
		lastTouchPosition = touchPosition;
		return true;
	}
	
	public void DoubleTap(InputPartsUI btn)
	{
		touchPosition = Input.mousePosition;
		lastTouchType = TouchType.Double;
	}
	
	public void SingleTap(InputPartsUI btn)
	{
		touchPosition = Input.mousePosition;
		lastTouchType = TouchType.Single;
	}
	
	public Vector3 GetInitTouchPosition() {
		return new Vector3(-1000,-1000,-1000);
	}
	
	public Vector3 GetInput(){
		return touchPosition;
	}
}
