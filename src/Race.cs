/*
 * Keeps only a window of track blocks active around the player's current block. SetRace starts
 * with blocks 0 and 1 active, and each later SwitchActiveBlock call rebuilds surroundingBlocks
 * from the new center, toggles every block's GameObject to match, despawns the NPCs of blocks that
 * left the window and reports track progress. surroundingBlocks carries the previous window from
 * one call to the next, which is how dropped blocks are found.
 */
using UnityEngine;
using System.Collections.Generic;

public class Race: MonoBehaviour
{
    /// <summary>
    /// Per-block data. SwitchActiveBlock uses index as a position in Race.Blocks, so it must equal
    /// the block's place in that list.
    /// </summary>
    [System.Serializable]
    public class Block
    {
        public int index;
        public bool canBeStart;
        public Transform playerSpawn;
        public Transform itemsLocation;
        public List<Transform> TrafficWaypoints = new List<Transform>();
        public List<Transform> AIWaypoints = new List<Transform>();
        public int AIWaypointsStartIndex;
        public List<Vector3> Entrances = new List<Vector3>();
        public List<BrakeZone> RoadZones = new List<BrakeZone>();
        public List<WaypointManager.Line> lines = new List<WaypointManager.Line>();
        public List<NPC> NPCs = new List<NPC>();
        public List<Transform> floorCollision;
        /// <summary>
        /// The 3 is only the list's starting capacity, not a limit.
        /// </summary>
        public List<Transform> SpawnPoints = new List<Transform>(3);
    }

    public Transform playerSpawn;
    public GameObject startBlock;
    public WaypointManager waypointManager;
    public RaceManager.RaceType raceType;
    public float timeToComplete;
    public int takedownCondition;
    public float timePerTakedown;
    public GameObject FinishBlock;
    public int finishBlockIndex;
    public List<Transform> Waypoints = new List<Transform>();
    public List<Transform> SpawnPoints = new List<Transform>();
    public List<BlockObject> Blocks = new List<BlockObject>();
    public List<int> surroundingBlocks = new List<int>();

    public BlockObject startPoint;
    public BlockObject CurrentBlock;
    public BlockObject edgeBlock;

    public Transform StartItemsTransform;
    public Transform collisionContainer;

	/// <summary>
	/// Needs at least two entries in Blocks. It leaves the window as [0, 1] with Blocks[1] as
	/// edgeBlock, the state the first SwitchActiveBlock compares against.
	/// </summary>
	public void SetRace()
	{
		for (int i = 0; i < Blocks.Count; i++)
		{
			Blocks[i].gameObject.SetActive(false);
		}
		Blocks[0].gameObject.SetActive(true);
		Blocks[1].gameObject.SetActive(true);

		surroundingBlocks.Clear();
		surroundingBlocks.Add(0);
		surroundingBlocks.Add(1);

		edgeBlock = Blocks[1];
	}

    public void SwitchActiveBlock(BlockObject center)
    {
        CurrentBlock = center;

        //find out place of current blockobject

        List<int> previousBlocks = new List<int>(surroundingBlocks);

        surroundingBlocks.Clear();
        surroundingBlocks.Add(CurrentBlock.thisBlock.index);

        // The window runs from center-2 to center+2, clipped to the list: with 10 blocks and
        // center 1 it becomes [1, 0, 2, 3].
        if (CurrentBlock.thisBlock.index - 1 >= 0)
        {
            surroundingBlocks.Add(CurrentBlock.thisBlock.index - 1);
        }
        if (CurrentBlock.thisBlock.index - 2 >= 0)
        {
            surroundingBlocks.Add(CurrentBlock.thisBlock.index - 2);
        }
        if (CurrentBlock.thisBlock.index + 1 <= Blocks.Count - 1)
        {
            surroundingBlocks.Add(CurrentBlock.thisBlock.index + 1);
        }
        // edgeBlock moves only when two blocks exist ahead; near the end, as with center 8 of 10
        // blocks, it keeps its last value.
        if (CurrentBlock.thisBlock.index + 2 <= Blocks.Count - 1)
        {
            surroundingBlocks.Add(CurrentBlock.thisBlock.index + 2);
            edgeBlock = Blocks[CurrentBlock.thisBlock.index + 2];
        }

        for (int i = 0; i < Blocks.Count; i++)
        {
            if (!surroundingBlocks.Contains(i))
            {
                Blocks[i].gameObject.SetActive(false);
            }
            else
            {
                Blocks[i].gameObject.SetActive(true);
            }
        }

        // Blocks that were in the old window but not the new one return their NPCs to the pool,
        // and the list is cleared so they are not despawned again.
        List<int> droppedBlocks = new List<int>();
        for (int i = 0; i < previousBlocks.Count; i++)
        {
            if (!surroundingBlocks.Contains(previousBlocks[i]))
            {
                droppedBlocks.Add(previousBlocks[i]);
            }
        }

        foreach (int index in droppedBlocks)
        {
            foreach (var n in Blocks[index].thisBlock.NPCs)
            {
                PrefabPoolManager.instance.DespawnNPC(n);
            }
            Blocks[index].thisBlock.NPCs.Clear();
        }

        // Progress is 1-based on both sides: center index 4 with finishBlockIndex 9 reports 5 of
        // 10.
        InterfaceManager.instance.UpdatePercentageTrack(CurrentBlock.thisBlock.index+1, finishBlockIndex+1);

    }
}
