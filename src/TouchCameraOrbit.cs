/*
 * Orbits the object with one-finger drags and keeps spinning it when no drag is active. It stops
 * entirely while the customize menu is open. Touches in the bottom fifth or top eleventh of the
 * screen are ignored. Drags elsewhere yaw around world up and pitch around the local axis, and
 * pitch is then held between 20 and 88 degrees.
 */
using UnityEngine;

public class TouchCameraOrbit : MonoBehaviour {
	float h;
	float v;
	public float horizontalSpeed = 1.0f;
	public float verticalSpeed = 1.0f;

	private Vector3 delta = Vector3.zero;
	private Vector3 lastPos = Vector3.zero;
	private float lastHorizontal = -1;


	public int MaxSMoveSpeed = 4;

	void Update() {
		if( CustomizeMenu.instance != null && CustomizeMenu.instance.inCustomize){
			return;
		}


		float tapZone = Screen.height/5f;
		if( Input.touchCount == 1 ) 
		{
			Touch touch = Input.GetTouch(0);
			if(touch.position.y < tapZone)//TOOLBAR
			{
			}
			else if(touch.position.y > Screen.height - Screen.height/11)//Change Camera Right Zone
			{
			}
			else if( touch.phase == TouchPhase.Moved ) {
				
				delta = touch.deltaPosition;
				
				// Each axis is clamped separately: with the default 4, a 10-pixel drag turns only
				// 4 units.
				if(delta.y > MaxSMoveSpeed)
					delta.y = MaxSMoveSpeed;
				if(delta.y < -MaxSMoveSpeed)
					delta.y = -MaxSMoveSpeed;
				if(delta.x > MaxSMoveSpeed)
					delta.x = MaxSMoveSpeed;
				if(delta.x < -MaxSMoveSpeed)
					delta.x = -MaxSMoveSpeed;
				
				h = horizontalSpeed * delta.x;
				transform.Rotate( 0,h , 0, Space.World);
				
				v = verticalSpeed * delta.y;
				transform.Rotate( -v , 0, 0, Space.Self);
				
				// Idle spin direction follows the sign of the horizontal drag.
				lastHorizontal = Mathf.Sign(delta.x);
			}
		} else {	
			
			// Runs whenever the touch count is not exactly one: 3 degrees a second times
			// horizontalSpeed, in the last drag direction (starts at -1).
			h = horizontalSpeed * (3 * Time.deltaTime) * lastHorizontal;
			transform.Rotate( 0,h , 0, Space.World);
		}
		
		if(transform.eulerAngles.x < 20) {
			transform.eulerAngles = new Vector3(20, transform.rotation.eulerAngles.y,0);
		}

		if(transform.eulerAngles.x > 88 ) {
			transform.eulerAngles = new Vector3(88, transform.rotation.eulerAngles.y,0);
		}


	}
	
}
