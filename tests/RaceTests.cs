/*
 * Moves the active track block in the World scene and checks which blocks stay active, which block
 * is the edge block, the TrackProgress bar, and that NPCs belonging to dropped blocks end up
 * inactive in the pool.
 */
using System.Linq;
using Xunit;

public class RaceTests : GameTest
{
    /// <summary>
    /// Returns the block indexes of the active blocks, in Blocks order.
    /// </summary>
    static int[] Active(Race race)
    {
        return race.Blocks.Where(b => b.gameObject.activeSelf).Select(b => b.thisBlock.index).ToArray();
    }

    [Fact]
    public void EnteringABlockKeepsTwoEachSideAndDespawnsTheNPCsOfDroppedBlocks()
    {
        Load("World");
        Race race = Find<Race>();
        Assert.Equal(new[] { 0, 1 }, Active(race));
        Assert.Same(race.Blocks[1], race.edgeBlock);

        // Entering block 2 activates two blocks on each side. The window 0 to 4 starts at 0
        // because there is no block before it.
        race.SwitchActiveBlock(race.Blocks[2]);
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, Active(race));
        race.SwitchActiveBlock(race.Blocks[4]);
        Assert.Equal(new[] { 2, 3, 4, 5, 6 }, Active(race));
        Assert.Same(race.Blocks[6], race.edgeBlock);
        // The progress bar shows entered index plus one over eight: block 4 gives 5/8 = 0.625.
        Assert.Equal(0.625f, InterfaceManager.instance.TrackProgress.Value);
        Assert.Empty(race.Blocks[0].thisBlock.NPCs);
        Assert.Empty(race.Blocks[1].thisBlock.NPCs);
        Assert.Equal(2, race.Blocks[2].thisBlock.NPCs.Count);
        // Blocks 0 and 1 leave the window and lose their NPCs, leaving four inactive NPCs in the
        // pool.
        Assert.Equal(4, PrefabPoolManager.instance.pooledNPCs.Count);
        Assert.All(PrefabPoolManager.instance.pooledNPCs, n => Assert.False(n.gameObject.activeSelf));
    }

    [Fact]
    public void AtTheTrackEndsTheWindowIsCutAndTheEdgeMovesOnlyWhenTwoBlocksLieAhead()
    {
        Load("World");
        Race race = Find<Race>();
        race.SwitchActiveBlock(race.Blocks[6]);
        // From block 6 the window is cut at the last block, 7. The edge block stays at Blocks[1]
        // because fewer than two blocks lie ahead.
        Assert.Equal(new[] { 4, 5, 6, 7 }, Active(race));
        Assert.Same(race.Blocks[1], race.edgeBlock);
        race.SwitchActiveBlock(race.Blocks[7]);
        Assert.Equal(1f, InterfaceManager.instance.TrackProgress.Value);

        // Returning to block 0 gives the window 0 to 2, moves the edge to block 2 and sets
        // progress to 1/8 = 0.125.
        race.SwitchActiveBlock(race.Blocks[0]);
        Assert.Equal(new[] { 0, 1, 2 }, Active(race));
        Assert.Same(race.Blocks[2], race.edgeBlock);
        Assert.Equal(0.125f, InterfaceManager.instance.TrackProgress.Value);
    }
}
