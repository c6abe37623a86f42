/*
 * A component with no fields or methods, used as a type elsewhere.
 */
using UnityEngine;

public class NPC : MonoBehaviour {
}
