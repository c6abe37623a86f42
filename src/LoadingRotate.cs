using UnityEngine;

public class LoadingRotate : MonoBehaviour {


	// Update is called once per frame
	void Update () {
		// Spins about Z at 100 degrees per second, independent of frame rate.
		transform.eulerAngles = new Vector3(transform.eulerAngles.x,transform.eulerAngles.y,transform.eulerAngles.z + (Time.deltaTime * 100));
	}
}
