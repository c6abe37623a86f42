/*
 * Deactivates each despawned NPC's object and keeps the NPC in a list; Awake publishes the manager
 * through a static field.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>Keeps despawned NPCs inactive for reuse.</summary>
public class PrefabPoolManager : MonoBehaviour {
	public static PrefabPoolManager instance;
	public List<NPC> pooledNPCs = new List<NPC>();

	void Awake () {
		instance = this;
	}

	public void DespawnNPC(NPC npc) {
		npc.gameObject.SetActive(false);
		pooledNPCs.Add(npc);
	}
}
