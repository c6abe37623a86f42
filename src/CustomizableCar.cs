/*
 * Holds a car model's part slots and the customization currently applied to it. SetCar stores the
 * given values and shows the chosen wheel, spoiler and neon. For each of those three slot lists,
 * it activates in every part only the variation at the chosen index.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A car's garage model with its customizable and upgradable parts. Each part lists its
/// variations; only the chosen wheel, spoiler and neon variation is shown.
/// </summary>
public class CustomizableCar : MonoBehaviour {

	[System.Serializable]
	public class CarPart {
		public GameObject Item;
		public Transform CamPosition;
		public List<GameObject> Variations = new List<GameObject>();
	}

	[System.Serializable]
	public class CustomizeValues {
		public int Wheel;
		public int Spoiler;
		public int Neon;
	}

	public List<CarPart> Wheels = new List<CarPart>();
	public List<CarPart> Spoilers = new List<CarPart>();
	public List<CarPart> Neon = new List<CarPart>();
	public List<CarPart> Engine = new List<CarPart>();
	public List<CarPart> Intake = new List<CarPart>();
	public List<CarPart> Brake = new List<CarPart>();
	public List<CarPart> Nitro = new List<CarPart>();
	public List<CarPart> Body = new List<CarPart>();

	public CarPart currentWheel, currentSpoiler, currentNeon, currentEngine, currentIntake, currentBrake, currentNitro, currentBody;

	public CustomizeValues customizeValues = new CustomizeValues();

	public void SetCar(CustomizeValues values) {
		// The values object is kept by reference, so later changes made through the account's
		// CustomizeValues are seen here too.
		customizeValues = values;
		ShowVariation(Wheels, values.Wheel);
		ShowVariation(Spoilers, values.Spoiler);
		ShowVariation(Neon, values.Neon);
	}

	void ShowVariation(List<CarPart> parts, int index) {
		foreach (CarPart part in parts) {
			for (int i = 0; i < part.Variations.Count; i++) {
				// An index past the last variation deactivates all of them. For example, Wheel 1
				// shows variation 1 on all four wheels.
				part.Variations[i].SetActive(i == index);
			}
		}
	}
}
