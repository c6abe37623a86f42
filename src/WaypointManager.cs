/*
 * Declares an empty serializable nested Line type; the component itself does nothing.
 */
using UnityEngine;

public class WaypointManager : MonoBehaviour {
	[System.Serializable]
	public class Line {
	}
}
