/*
 * Holds per-opponent top speed and torque settings, editable in the inspector; Awake publishes the
 * manager through a static field.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaceManager : MonoBehaviour {
	public static RaceManager instance;

	public enum RaceType { Race, Takedown, MarkedMan }

	[System.Serializable]
	public class RaceAI {
		public float maxspeed;
		public float engineTorque;
	}

	public List<RaceAI> raceAIs = new List<RaceAI>();

	void Awake () {
		instance = this;
	}
}
