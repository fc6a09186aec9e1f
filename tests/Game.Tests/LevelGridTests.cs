/*
 * Builds levels the way the game does and then checks the resulting WorldGrid. BuildLevel puts
 * room specs and block templates on a LevelCreator, then steps the engine until the
 * ProceduralLevelCreator finishes, and the tests read WorldGrid.Instance() to check joins,
 * blockers and reachability. PlaceRoom skips the creator: it adds blocks to a grid made in the
 * test and writes their indices into its cells, so removal and spawn distance can be checked on a
 * known layout. Every test starts from Engine.Reset, and the generating tests fix Random.seed so
 * the same layout comes out each run.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>The level grid: a level laid out by the level creator, and the grid's rules for taking rooms out.</summary>
public class LevelGridTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test begins with an empty engine and no
    /// grid, blocks or prefabs left over from another.
    /// </summary>
    public LevelGridTests()
    {
        Engine.Reset();
    }

    /// <summary>A room layout of width x depth grid spaces with exits (x, z, width, direction), as a spec object.</summary>
    private static WorldGridBlockSpec MakeSpec(string name, int width, int depth, params (int x, int z, int w, Coords.Direction dir)[] exits)
    {
        WorldGridBlockSpec spec = new GameObject(name + "Spec").AddComponent<WorldGridBlockSpec>();
        // Fills the whole width by depth rectangle; for example, 4 by 2 gives eight spaces, from
        // (0,0) to (3,1).
        for (int x = 0; x < width; x++)
        {
            for (int z = 0; z < depth; z++)
            {
                spec.m_gridSpaceBlocks.Add(new Coords(x, z));
            }
        }
        foreach (var exit in exits)
        {
            // Exits go into two parallel lists, so entry i in each describes exit i, in the order
            // given; the later BlockJoin indices depend on that order (for a Hall: 0 north, 1
            // east, 2 south, 3 west).
            spec.m_exitCoords.Add(new ExitCoords { m_Coords = new Coords(exit.x, exit.z), m_gridWidth = exit.w });
            spec.m_exitDirections.Add(exit.dir);
        }
        return spec;
    }

    /// <summary>A room template as its prefab holds it: the block with its spec, and children the level uses.</summary>
    private static WorldGridBlock MakeBlock(string name, WorldGridBlockSpec spec, bool spawnRoom = false, bool extractionArea = false)
    {
        GameObject go = new GameObject(name);
        // The object stays inactive while its spec and children are attached, so the block's Awake
        // runs only on SetActive(true), once they are in place.
        go.SetActive(false);
        WorldGridBlock block = go.AddComponent<WorldGridBlock>();
        block.m_spec = spec;
        if (spawnRoom)
        {
            GameObject spawn = new GameObject("SpawnPoint");
            spawn.AddComponent<PlayerSpawnPoint>();
            spawn.transform.parent = go.transform;
            spawn.transform.localPosition = new Vector3(4.0f, 0.0f, 4.0f);
        }
        if (extractionArea)
        {
            GameObject area = new GameObject("ExtractionArea");
            area.AddComponent<ExtractionArea>();
            area.transform.parent = go.transform;
        }
        go.SetActive(true);
        return block;
    }

    private static DoorPlacementSpec MakeDoorObject(string name, int span)
    {
        DoorPlacementSpec door = new GameObject(name).AddComponent<DoorPlacementSpec>();
        door.m_gridSpan = span;
        return door;
    }

    /// <summary>
    /// Both the filler and the sliding door carry DoorPlacementSpec, so the name prefix is what
    /// tells an object made from the "Blocker" filler apart from a door.
    /// </summary>
    private static bool IsBlocker(Transform t)
    {
        return t.GetComponent<DoorPlacementSpec>() != null && t.name.StartsWith("Blocker");
    }

    /// <summary>
    /// The level's spec and its creator with these room templates, as the mission scene holds them, then the
    /// procedural creator that drives it, run until it is done (10 frames at most).
    /// </summary>
    private static ProceduralLevelCreator BuildLevel(eMode mode, int numSpawnBlocks, int numObjectsToRepair, WorldGridBlock spawnRoom,
                                                     List<WorldGridBlock> escortEndBlocks, params WorldGridBlock[] blocks)
    {
        GameObject specObject = new GameObject("LevelSpec");
        LevelSpec levelSpec = specObject.AddComponent<LevelSpec>();
        // A 64 by 64 grid with no civilians and no chance of explosive objects, so the creator
        // places only rooms, doors and the listed objectives.
        levelSpec.m_ModeType = mode;
        levelSpec.m_gridColumns = 64;
        levelSpec.m_gridRows = 64;
        levelSpec.m_numSpawnBlocks = numSpawnBlocks;
        levelSpec.m_numCivilians = 0;
        levelSpec.m_numObjectsToRepair = numObjectsToRepair;
        levelSpec.m_objectiveDistance = 40.0f;
        levelSpec.m_oddsOfSpawningExplosiveObject = 0;

        GameObject creatorObject = new GameObject("LevelCreator");
        // The creator is inactive while its lists are filled, so it sees them all when it wakes on
        // SetActive(true).
        creatorObject.SetActive(false);
        LevelCreator creator = creatorObject.AddComponent<LevelCreator>();
        creator.m_spawnBlocks = new List<WorldGridBlock> { spawnRoom };
        creator.m_escortEndBlocks = escortEndBlocks;
        creator.m_blocks = new List<WorldGridBlock>(blocks);
        creator.m_enemySpawnBlocks = new List<WorldGridBlock>();
        creator.m_rescueBlocks = new List<WorldGridBlock>();
        creator.m_sceneryGapBlocks = new List<WorldGridBlock>();
        // The filler and the door each span 2 grid spaces, matching the 2-wide exits every spec
        // here uses.
        creator.m_doorFillerBlocks = new List<DoorPlacementSpec> { MakeDoorObject("Blocker", 2) };
        creator.m_doors = new List<DoorPlacementSpec> { MakeDoorObject("SlidingDoor", 2) };
        creator.m_civilians = new List<Civilian>();
        creator.m_groundPlanes = new List<GameObject>();
        creatorObject.SetActive(true);

        ProceduralLevelCreator procedural = new GameObject("ProceduralLevelCreator").AddComponent<ProceduralLevelCreator>();

        // Runs at most 10 frames; a level still unfinished after that is returned as it is, and
        // callers check IsFinished.
        for (int frame = 0; frame < 10 && !procedural.IsFinished(); frame++)
        {
            Engine.Step();
        }
        return procedural;
    }

    [Fact]
    public void LevelCreatorJoinsEveryRoomFromTheSpawnBlockAndClosesEveryOtherExit()
    {
        // A fixed seed makes the creator's random choices, and so the layout, the same on every
        // run.
        Random.seed = 1234;

        const Coords.Direction N = Coords.Direction.NORTH, E = Coords.Direction.EAST, S = Coords.Direction.SOUTH, W = Coords.Direction.WEST;
        WorldGridBlockSpec hall = MakeSpec("Hall", 4, 4, (1, 3, 2, N), (3, 1, 2, E), (1, 0, 2, S), (0, 1, 2, W));
        WorldGridBlockSpec corridorNS = MakeSpec("CorridorNS", 2, 4, (0, 3, 2, N), (0, 0, 2, S));
        WorldGridBlockSpec corridorEW = MakeSpec("CorridorEW", 4, 2, (3, 0, 2, E), (0, 0, 2, W));
        WorldGridBlockSpec spawnRoom = MakeSpec("SpawnRoom", 4, 4, (1, 3, 2, N), (1, 0, 2, S));
        WorldGridBlockSpec bunker = MakeSpec("Bunker", 4, 4, (1, 3, 2, N), (3, 1, 2, E), (1, 0, 2, S), (0, 1, 2, W));

        // Escort mode with two spawn blocks and no repairables; the spawn room and the bunker at
        // the escort's end both carry an extraction area.
        ProceduralLevelCreator procedural = BuildLevel(eMode.ESCORT, 2, 0,
            MakeBlock("SpawnRoom", spawnRoom, spawnRoom: true, extractionArea: true),
            new List<WorldGridBlock> { MakeBlock("Bunker", bunker, extractionArea: true) },
            MakeBlock("Hall", hall), MakeBlock("CorridorNS", corridorNS), MakeBlock("CorridorEW", corridorEW));

        // the creator's coroutine got to the end; errors in components it adds are only logged
        Assert.True(procedural.IsFinished());
        WorldGrid grid = WorldGrid.Instance();
        Assert.True(grid.IsReady());
        Assert.Equal(2, grid.m_playerSpawnBlocks.Count);
        Assert.Single(grid.m_escortEndBlocks);
        Assert.True(grid.m_blocks.Count > 4);

        // every room is reached through joins from the spawn block the player starts in
        WorldGridBlock start = grid.m_playerSpawnBlocks[0];
        // Breadth-first search from the first spawn block over connected exits; HashSet.Add
        // returns false for a block already reached, so no block is queued twice.
        HashSet<WorldGridBlock> reached = new HashSet<WorldGridBlock> { start };
        Queue<WorldGridBlock> toVisit = new Queue<WorldGridBlock>(reached);
        while (toVisit.Count > 0)
        {
            WorldGridBlock block = toVisit.Dequeue();
            for (int exit = 0; exit < block.GetNumExits(); exit++)
            {
                WorldGridBlock next = block.GetConnectedBlock(exit);
                if (next != null && reached.Add(next))
                {
                    toVisit.Enqueue(next);
                }
            }
        }
        // Every placed block was reached, so no room is cut off from the start.
        Assert.Equal(grid.m_blocks.Count, reached.Count);
        Assert.Contains(grid.m_escortEndBlocks[0], reached);

        // a join links two exits of placed rooms that face each other on one doorway
        foreach (BlockJoin join in grid.m_blockJoins)
        {
            Assert.Contains(join.m_blockA, grid.m_blocks);
            Assert.Contains(join.m_blockB, grid.m_blocks);
            // A join must be recorded on both sides: each block's exit points back to the other
            // block.
            Assert.Same(join.m_blockB, join.m_blockA.GetConnectedBlock(join.m_exitIndexA));
            Assert.Same(join.m_blockA, join.m_blockB.GetConnectedBlock(join.m_exitIndexB));
            // Where A's exit faces must match B's entrance direction, so the two doorways face
            // each other.
            Assert.Equal(join.m_blockA.GetExitDirection(join.m_exitIndexA), join.m_blockB.GetEntranceDirection(join.m_exitIndexB));
            // A squared distance under 0.0001 means the two doorway positions lie within 0.01
            // units of each other.
            Assert.True((join.m_blockA.GetWorldSpaceExitPosition(join.m_exitIndexA) - join.m_blockB.GetWorldSpaceExitPosition(join.m_exitIndexB)).sqrMagnitude < 0.0001f);
        }
        // With every block reached and exactly one join fewer than blocks, the joins form a tree:
        // there is one path between any two rooms and no loops.
        Assert.Equal(grid.m_blocks.Count - 1, grid.m_blockJoins.Count);

        // an exit left unjoined is closed by a blocker in its doorway; a joined one is not
        foreach (WorldGridBlock block in grid.m_blocks)
        {
            // The grid cell under a block's first space holds that block's position in m_blocks.
            Assert.Equal(grid.m_blocks.IndexOf(block), grid.GetRoomIndex(block.GetWorldSpaceGridSpacePosition(0)));
            for (int exit = 0; exit < block.GetNumExits(); exit++)
            {
                Vector3 doorway = block.GetWorldSpaceExitPosition(exit);
                int blockers = 0;
                foreach (Transform child in block.transform)
                {
                    if (IsBlocker(child) && (child.position - doorway).sqrMagnitude < 0.0001f)
                    {
                        blockers++;
                    }
                }
                // An exact count is required: a second blocker on a doorway fails just as a
                // missing one does.
                Assert.Equal(block.IsExitConnected(exit) ? 0 : 1, blockers);
            }
        }

        // the spawn blocks and the escort's end keep their extraction areas
        Assert.NotNull(start.GetComponentInChildren<ExtractionArea>());
        Assert.NotNull(grid.m_escortEndBlocks[0].GetComponentInChildren<ExtractionArea>());
    }

    [Fact]
    public void RepairLevelWithMoreRepairablesThanTheSpawnRoomHasExitsIsBuiltWithTheOnesThatFit()
    {
        Random.seed = 1234;

        // The spawn room has a single north exit, so the chains of rooms for both requested
        // repairables must start from the same doorway.
        WorldGridBlockSpec spawnRoom = MakeSpec("SpawnRoom", 4, 4, (1, 3, 2, Coords.Direction.NORTH));
        WorldGridBlockSpec corridorNS = MakeSpec("CorridorNS", 2, 4, (0, 3, 2, Coords.Direction.NORTH), (0, 0, 2, Coords.Direction.SOUTH));
        WorldGridBlock workshop = MakeBlock("Workshop", corridorNS);
        new GameObject("Marker").AddComponent<RepairableObjectMarker>().transform.parent = workshop.transform;
        GameObject sentry = new GameObject("RepairableSentryGun");
        // The sentry is inactive when registered, so its components do not wake until a copy is
        // made from it under that path.
        sentry.SetActive(false);
        sentry.AddComponent<RepairableObject>().m_effects = new GameObject[] { new GameObject("Sparks") };
        Engine.RegisterPrefab("Gameplay/RepairableSentryGun", sentry);

        // each repairable's chain of rooms starts at the spawn room's one exit, so the second finds it taken
        ProceduralLevelCreator procedural = BuildLevel(eMode.REPAIR, 1, 2, MakeBlock("SpawnRoom", spawnRoom, spawnRoom: true),
                                                       new List<WorldGridBlock>(), workshop);

        Assert.True(procedural.IsFinished());
        Assert.Equal(0, Engine.ExceptionCount);
        // Two repairables were asked for, and only the one whose chain fit was placed.
        Assert.Single(WorldGrid.Instance().m_objectsToRepair);
    }

    /// <summary>Rooms laid on a grid as the level creator lays them: added, their grid spaces marked.</summary>
    private static WorldGridBlock PlaceRoom(WorldGrid grid, WorldGridBlockSpec spec, int column, int row)
    {
        WorldGridBlock block = new GameObject(spec.name).AddComponent<WorldGridBlock>();
        block.m_spec = spec;
        // Grid column and row are scaled by m_unitsPerGrid into world x and z.
        block.transform.position = new Vector3(column * WorldGrid.m_unitsPerGrid, 0.0f, row * WorldGrid.m_unitsPerGrid);
        block.transform.parent = grid.transform;
        // AddBlock gives the block a byte index, and each cell the spec covers is set to it; a
        // corridor at column 4 covers columns 4 to 7 and rows 0 to 1.
        byte index = grid.AddBlock(block);
        foreach (Coords space in spec.m_gridSpaceBlocks)
        {
            grid.m_gridToBlockIndex[column + space.m_x, row + space.m_z] = index;
        }
        return block;
    }

    [Fact]
    public void RemovingARoomFreesItsSpacesAndTheExitItWasJoinedToAndRenumbersTheRoomsAfterIt()
    {
        WorldGrid grid = new GameObject("WorldGrid").AddComponent<WorldGrid>();
        grid.Create(20, 10);
        WorldGridBlockSpec corridor = MakeSpec("Corridor", 4, 2, (3, 0, 2, Coords.Direction.EAST), (0, 0, 2, Coords.Direction.WEST));

        // Three 4-wide corridors end to end: columns 0 to 3, 4 to 7 and 8 to 11.
        WorldGridBlock first = PlaceRoom(grid, corridor, 0, 0);
        WorldGridBlock middle = PlaceRoom(grid, corridor, 4, 0);
        WorldGridBlock last = PlaceRoom(grid, corridor, 8, 0);
        // Each join pairs a block's west exit (index 1) with the east exit (index 0) of the block
        // to its west.
        grid.m_blockJoins.Add(new BlockJoin(middle, 1, first, 0));
        grid.m_blockJoins.Add(new BlockJoin(last, 1, middle, 0));
        grid.m_playerSpawnBlocks.Add(first);
        // Grid space (5, 1) lies in the middle corridor.
        Assert.False(grid.IsGridSpaceFree(5, 1));
        Assert.Equal(2, grid.GetRoomIndex(last.GetWorldSpaceGridSpacePosition(0)));

        grid.RemoveBlock(middle);

        // The middle corridor's spaces are freed, while the last corridor's spaces stay taken.
        Assert.True(grid.IsGridSpaceFree(5, 1));
        Assert.False(grid.IsGridSpaceFree(9, 1));
        Assert.Equal(2, grid.GetNumBlocks());
        // The last block moves down from index 2 to 1, and its cells are renumbered to match.
        Assert.Equal(1, grid.GetRoomIndex(last.GetWorldSpaceGridSpacePosition(0)));
        // x = 5 units-per-grid plus 1 falls inside column 5, which now holds the filler value
        // instead of a room index.
        Assert.Equal((int)WorldGrid.m_fillerValue, grid.GetRoomIndex(new Vector3(5 * WorldGrid.m_unitsPerGrid + 1.0f, 0.0f, 1.0f)));
        Assert.Empty(grid.m_blockJoins);
        Assert.False(first.IsExitConnected(0));
        Assert.False(last.IsExitConnected(1));
        // Once the join chain through the middle room is gone, the last room cannot be reached
        // from the spawn block, and its distance is float.MaxValue.
        Assert.Equal(float.MaxValue, grid.GetDistanceFromSpawnBlock(last));
    }

    [Fact]
    public void DistanceFromTheSpawnBlockRunsThroughTheDoorwaysOfTheShortestWay()
    {
        WorldGrid grid = new GameObject("WorldGrid").AddComponent<WorldGrid>();
        grid.Create(20, 20);
        const Coords.Direction N = Coords.Direction.NORTH, E = Coords.Direction.EAST, S = Coords.Direction.SOUTH, W = Coords.Direction.WEST;
        WorldGridBlockSpec hall = MakeSpec("Hall", 4, 4, (1, 3, 2, N), (3, 1, 2, E), (1, 0, 2, S), (0, 1, 2, W));

        // a ring of four halls: the spawn hall, one east of it, one north of it, and one north-east joined to both
        WorldGridBlock spawn = PlaceRoom(grid, hall, 0, 0);
        WorldGridBlock east = PlaceRoom(grid, hall, 4, 0);
        WorldGridBlock north = PlaceRoom(grid, hall, 0, 4);
        WorldGridBlock northEast = PlaceRoom(grid, hall, 4, 4);
        grid.m_playerSpawnBlocks.Add(spawn);
        // Exit indices follow the Hall spec's order (0 north, 1 east, 2 south, 3 west); for
        // example, east's west exit meets spawn's east exit.
        grid.m_blockJoins.Add(new BlockJoin(east, 3, spawn, 1));
        grid.m_blockJoins.Add(new BlockJoin(north, 2, spawn, 0));
        grid.m_blockJoins.Add(new BlockJoin(northEast, 2, east, 0));
        grid.m_blockJoins.Add(new BlockJoin(northEast, 3, north, 1));

        Vector3 origin = spawn.transform.position;
        // The east doorway sits at the middle of the hall's east side, so an 8-unit hall at the
        // origin puts it at (8, 0, 4).
        Vector3 eastDoor = spawn.GetWorldSpaceExitPosition(1);   // (8, 0, 4)
        Vector3 northDoor = spawn.GetWorldSpaceExitPosition(0);  // (4, 0, 8)
        Assert.Equal(new Vector3(8.0f, 0.0f, 4.0f), eastDoor);
        Assert.Equal(new Vector3(4.0f, 0.0f, 8.0f), northDoor);

        Assert.Equal(0.0f, grid.GetDistanceFromSpawnBlock(spawn));
        // A room one join away is as far as the straight line from the spawn origin to the shared
        // doorway: sqrt(8² + 4²) ≈ 8.944.
        Assert.Equal((eastDoor - origin).magnitude, grid.GetDistanceFromSpawnBlock(east), 3);
        // two doorways in from the spawn hall's origin, not the straight line to it
        float viaEast = (eastDoor - origin).magnitude + (east.GetWorldSpaceExitPosition(0) - eastDoor).magnitude;
        Assert.Equal(viaEast, grid.GetDistanceFromSpawnBlock(northEast), 3);
    }
}
