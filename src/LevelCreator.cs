/*
 * Builds a procedural level at runtime: it places room-block prefabs on a new WorldGrid, joins
 * their exits, caps the exits left open, pads empty space with scenery, and then fills the rooms
 * with doors, civilians, enemies and pickups. Start fills per-width lookup tables of door and
 * filler prefabs that CreateProceduralLevel later draws from, and sets the flag that IsReady
 * reports. CreateProceduralLevel runs a fixed pipeline: a mode-specific room layout from
 * PopulateRoomBlocks, explosive props, exit matching, hole filling, scenery, and then gameplay
 * objects; Finalise is a separate public step. Many layout helpers clear and refill the shared
 * scratch list m_availableExits, so a caller cannot rely on its contents after calling another
 * helper. Per-level prefab limits live in m_blocks, m_removedBlocks and m_blocksToNumRemaining,
 * and each placement writes the grid cells it covers so that later CanFit checks see them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelCreator : MonoBehaviour
{
    /// <summary>
    /// Upper bound on spawners per repairable object; CreateSpawnsForRepairable stops adding
    /// spawners once GetNumSpawners reaches 4.
    /// </summary>
    private const int DESIRED_NUM_SPAWNERS_PER_REPAIRABLE = 4;
    /// <summary>
    /// Used both as the 40-degree window that thins out nearby ZomPod spawn candidates and as the
    /// 40-unit ground margin around the player spawn block in FillSceneryGaps.
    /// </summary>
    private const float ZOMPOD_AS_SPAWN_EXCLUSION_ANGLE = 40.0f;
    /// <summary>
    /// Squared form (1225) so it compares directly with sqrMagnitude; ZomPod markers closer than 35
    /// units to a repairable are not used as spawn locations.
    /// </summary>
    private const float MIN_DISTANCE_USE_ZOMPOD_AS_SPAWN_SQ = 35.0f * 35.0f;
    /// <summary>
    /// Squared 55-unit limit: ZomPod markers and open exits farther than this from the repairable
    /// are not considered as spawn locations.
    /// </summary>
    private const float MAX_DISTANCE_SPAWN_FROM_REPAIRABLE_SQ = 55.0f * 55.0f;
    /// <summary>
    /// Squared 50-unit limit on how far an unused exit may be from the repairable before a normal
    /// room is built on it to look for more spawn markers.
    /// </summary>
    private const float MAX_DISTANCE_CREATE_ROOM_ON_EXIT_FOR_MORE_SPAWNS_SQ = 50.0f * 50.0f;

    public bool m_overrideAmbientLight = false;
    public Color m_ambientLightColour = Color.black;
    /// <summary>
    /// Lower bound of the preferred distance band in ScoreZomPodMarker; a marker nearer than this
    /// to an existing pod or the spawn block scores low.
    /// </summary>
    public float m_minDistanceBetweenPods = 60.0f;
    /// <summary>
    /// Upper bound of the preferred band; past this the score climbs from 0 back towards 1 at twice
    /// this distance.
    /// </summary>
    public float m_maxDistanceBetweenPods = 120.0f;
    /// <summary>
    /// Prefab pools. m_blocks is the general room pool and loses entries while a level is built
    /// once a prefab hits its per-level limit.
    /// </summary>
    public List<WorldGridBlock> m_spawnBlocks = null;
    public List<WorldGridBlock> m_escortEndBlocks = null;
    public List<WorldGridBlock> m_enemySpawnBlocks = null;
    public List<WorldGridBlock> m_rescueBlocks = null;
    public List<WorldGridBlock> m_blocks = null;
    /// <summary>
    /// Prefabs tried by FillSceneryGapsWithFillerBlocks to plug free grid cells near rooms; they
    /// are placed as non-playable filler.
    /// </summary>
    public List<WorldGridBlock> m_sceneryGapBlocks = null;
    public List<DoorPlacementSpec> m_doorFillerBlocks = null;
    public List<DoorPlacementSpec> m_doors = null;
    public List<Civilian> m_civilians = null;
    public List<GameObject> m_groundPlanes = null;
    /// <summary>
    /// Indexed by exit width in grid cells (0 to 9). Start fills these; a null entry means no
    /// prefab of that width exists, and callers check for null before picking one.
    /// </summary>
    private List<GameObject>[] m_exitWidthToFillerList = new List<GameObject>[10];
    private List<GameObject>[] m_exitWidthToSlidingDoorList = new List<GameObject>[10];
    /// <summary>
    /// Remaining placements allowed per prefab this level, seeded from m_maxNumToAllowPerLevel at
    /// the start of each build and decremented by InstantiateBlock.
    /// </summary>
    private Dictionary<WorldGridBlock, int> m_blocksToNumRemaining = null;
    /// <summary>
    /// Prefabs taken out of m_blocks after reaching their limit; the next CreateProceduralLevel
    /// call adds them back first, and DestroyBlock can restore one early.
    /// </summary>
    private List<WorldGridBlock> m_removedBlocks = null;
    /// <summary>
    /// Set only at the end of Start, after the width tables exist.
    /// </summary>
    private bool m_isReady = false;

    // WIP List of available exit ID's
    private List<ExitID> m_availableExits;

    private WorldGrid m_worldGrid = null;
    private LevelSpec m_levelSpec = null;
    /// <summary>
    /// Links each repairable created by CreateObjectToRepair to the block it sits in, so spawners
    /// can be set up after every repairable exists and the exits are matched.
    /// </summary>
    private Dictionary< RepairableObject, WorldGridBlock > m_blockForRepairable = new Dictionary< RepairableObject, WorldGridBlock>();

    // Class used for wirting down information about an exit
    private class ExitID
    {
        /// <summary>
        /// One exit of a placed block, identified by its owning block and exit index; all positions
        /// and directions are read from the block on demand.
        /// </summary>
        public WorldGridBlock m_owningBlock;
        public int m_exitIndex;

        public ExitID(WorldGridBlock block, int exitIndex)
        {
            m_owningBlock = block;
            m_exitIndex = exitIndex;
        }

        /// <summary>
        /// True when this exit's direction equals the other's entrance direction and the grid cell
        /// one step beyond this exit is the other exit's cell, meaning the two openings face each
        /// other across a shared edge.
        /// </summary>
        public bool AreMatching( ExitID other )
        {
            Coords.Direction dir = m_owningBlock.GetExitDirection( m_exitIndex );
            Coords.Direction otherDir = other.m_owningBlock.GetEntranceDirection( other.m_exitIndex );
            if (dir == otherDir)
            {
                // Step one cell out of this block through the exit; the two exits only meet if
                // that neighbour cell is the other exit's own cell.
                Coords worldCoordsNext = m_owningBlock.GetWorldExitGridCoords( m_exitIndex );
                worldCoordsNext.Move( dir );

                Coords otherWorldCoords = other.m_owningBlock.GetWorldExitGridCoords( other.m_exitIndex );

                if (worldCoordsNext.m_x == otherWorldCoords.m_x && worldCoordsNext.m_z == otherWorldCoords.m_z)
                {
                    return true;
                }
            }

            return false;
        }

        public Vector3 GetWorldPosition()
        {
            return m_owningBlock.GetWorldSpaceExitPosition( m_exitIndex );
        }

        public Vector3 GetWorldExitDirection()
        {
            return m_owningBlock.GetExitDirectionVector( m_exitIndex );
        }

        /// <summary>
        /// Reads the per-exit flag from the owning block's spec that marks whether an enemy spawner
        /// may sit on this exit.
        /// </summary>
        public bool CanEnemySpawnerBeAttached()
        {
            return m_owningBlock.m_spec.m_exitCoords[ m_exitIndex ].m_allowEnemySpawner;
        }
    }

    /// <summary>
    /// Candidate enemy-spawner location for a repairable: either an open exit (m_exitId set) or a
    /// ZomPod marker (m_parent set), with the scoring and line-of-sight data used to choose among
    /// them.
    /// </summary>
    private class PotentialSpawnLocation
    {
        public Vector3 m_position;
        public Vector3 m_direction;
        public ExitID m_exitId;
        /// <summary>
        /// Score from CalculateRepairableMakerSpawnerScore; candidates are tried highest first.
        /// </summary>
        public float m_value;
        public Transform m_parent;
        /// <summary>
        /// Squared distance and XZ-plane angle from the repairable; these are filled only for
        /// marker candidates and drive the angular thinning in GetPotentialSpawnLocations.
        /// </summary>
        public float m_distSq;
        public float m_angle;
        /// <summary>
        /// Lazy cache for HasLOS so each candidate raycasts at most once, however many comparisons
        /// ask.
        /// </summary>
        public bool m_losCalculated;
        public bool m_los;
        public Collider m_repairObjectCollider;
        /// <summary>
        /// Exit-based candidate; m_parent stays null, which is how CreateSpawnsForRepairable tells
        /// the two kinds apart.
        /// </summary>
        public PotentialSpawnLocation(Vector3 pos, Vector3 dir, ExitID exitId)
        {
            m_position = pos;
            m_direction = dir;
            m_exitId = exitId;
        }

        /// <summary>
        /// Marker-based candidate; the spawner object is later created as a child of this parent
        /// transform.
        /// </summary>
        public PotentialSpawnLocation( Vector3 pos, Vector3 dir, Transform parent)
        {
            m_position = pos;
            m_direction = dir;
            m_parent = parent;
        }

        /// <summary>
        /// Requires m_repairObjectCollider, which only GetPotentialSpawnLocations sets, so call it
        /// only on marker candidates built there.
        /// </summary>
        public bool HasLOS()
        {
            if (!m_losCalculated)
            {
                RaycastHit hitInfo;
            
                Vector3 ray = m_position - m_repairObjectCollider.transform.position;
                Ray r = new Ray(m_repairObjectCollider.transform.position, ray);
            
                // Sweeps a 0.25-radius sphere from the repairable's collider to this location;
                // there is line of sight if nothing on the sight layers is hit within the full
                // distance, or if the first hit is the repairable's own collider.
                m_los = !Physics.SphereCast(r, 0.25f, out hitInfo, ray.magnitude, LayerManager.m_aiWayPointSightLayers) || 
                    hitInfo.collider == m_repairObjectCollider;
                m_losCalculated = true;
            }

            return m_los;

        }
    }

    /// <summary>
    /// Pairs an exit with its score so SortExitsForEnemySpawnBlocks can sort them together.
    /// </summary>
    private class ExitIndexToScore
    {
        public ExitID m_exitID;
        public float m_score;
    }

    /// <summary>
    /// Must run before CreateProceduralLevel: FillExitHoles and CreateDoors pick prefabs from the
    /// tables built here.
    /// </summary>
    void Start()
    {   
        // cache the game object sceen settings, XML load is too late
        if( m_overrideAmbientLight == true )
        {
            RenderSettings.ambientLight = m_ambientLightColour;
        }

        AddDoorObjectsToWidthList(m_doorFillerBlocks, m_exitWidthToFillerList);
        AddDoorObjectsToWidthList(m_doors, m_exitWidthToSlidingDoorList);

        m_isReady = true;
    }

    /// <summary>
    /// Groups prefabs by m_gridSpan, creating each bucket on first use; a span of 10 or more would
    /// fall outside the 10-entry arrays, so spans must stay below 10.
    /// </summary>
    private void AddDoorObjectsToWidthList(List<DoorPlacementSpec> objectList, List<GameObject>[] exitWidthToObjectList)
    {
        foreach (DoorPlacementSpec dp in objectList)
        {
            if (exitWidthToObjectList[dp.m_gridSpan] == null)
            {
                exitWidthToObjectList[dp.m_gridSpan] = new List<GameObject>(8);
            }

            // get all the fillers for exit spanning m_gridSpan squares
            exitWidthToObjectList[dp.m_gridSpan].Add(dp.gameObject);
        }
    }

    /// <summary>
    /// Rebuilds the whole level; the order matters because exits must be joined before holes are
    /// capped, and scenery must fill grid cells before gameplay objects are placed.
    /// </summary>
    public void CreateProceduralLevel()
    {
        // Fresh shared scratch list of exits for this build; the layout helpers clear and reuse
        // it.
        m_availableExits = new List<ExitID>(1024);

        // Puts back prefabs a previous build removed for reaching their limit, so each build
        // starts from the full pool.
        if ((m_removedBlocks != null) && (m_removedBlocks.Count > 0))
        {
            foreach( WorldGridBlock block in m_removedBlocks )
            {
                m_blocks.Add(block);
            }
        }
        m_removedBlocks = new List<WorldGridBlock>(16);
        // Limits are reset from each prefab's m_maxNumToAllowPerLevel; InstantiateBlock counts
        // these down as blocks are placed.
        m_blocksToNumRemaining = new Dictionary<WorldGridBlock,int>(m_blocks.Count);
        foreach (WorldGridBlock block in m_blocks)
        {
            m_blocksToNumRemaining.Add(block, block.m_maxNumToAllowPerLevel);
        }

        // A LevelSpec must exist in the scene; its mode, grid size and counts drive every later
        // step.
        m_levelSpec = FindObjectOfType( typeof(LevelSpec) ) as LevelSpec;

        InitiateGrid(m_levelSpec.m_gridColumns, m_levelSpec.m_gridRows);

        PopulateRoomBlocks();

        CreateExplosiveObjects();
        
        // Pairs facing exits into block joins first, so FillExitHoles only caps exits that
        // IsExitConnected still reports open afterwards.
        MatchUpExits();
        FillExitHoles();

        // Block prefabs may carry extraction areas and player spawn points; only the player spawn
        // and extraction end blocks keep them. Each is deactivated before Destroy because Destroy
        // only takes effect at the end of the frame.
        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            // clean up any remaining extraction areas and spawn belonging tot he spawn/end block
            if( m_worldGrid.IsPlayerSpawnBlock(block) == false && m_worldGrid.IsExtractionEndBlock(block) == false )
            {
                ExtractionArea extractionArea = block.GetComponentInChildren<ExtractionArea>();
                if (extractionArea != null)
                {
                    GameObjectUtils.SetActiveRecursively(extractionArea.gameObject, false);
                    Destroy(extractionArea.gameObject);
                }

                PlayerSpawnPoint[] spawns = block.GetComponentsInChildren<PlayerSpawnPoint>();
                for( int i = 0; i < spawns.Length; i++ )
                {
                    GameObjectUtils.SetActiveRecursively( spawns[i].gameObject, false );
                    Destroy( spawns[i].gameObject );
                }
            }
        }

        // Runs after the rooms are final so that fillers and ground planes only go into cells
        // still free.
        FillSceneryGaps();

        CreateDoors();
        CreateEnemiesAndCivilians();
        CreatePickups();
    }

    /// <summary>
    /// Replaces any existing grid with an empty one of the given size; the seed is read, reassigned
    /// and logged so a layout can be reproduced from the log.
    /// </summary>
    public void InitiateGrid(int columns, int rows)
    { 
        int seed = UnityEngine.Random.seed;

        UnityEngine.Random.seed = seed;
        Debug.Log("LCS: " + UnityEngine.Random.seed);
        // The old grid is removed with DestroyImmediate so its objects are gone before the new
        // grid is built in the same frame.
        m_worldGrid = WorldGrid.Instance();
        if (m_worldGrid != null)
        {
            DestroyImmediate(m_worldGrid.gameObject);
        }

        GameObject gridObject = new GameObject("WorldGrid");
        m_worldGrid = gridObject.AddComponent<WorldGrid>();
        m_worldGrid.Create(columns, rows);
    }

    /// <summary>
    /// Tells every InstantiatePrefabOnLevelBuilt under the grid that the level is done;
    /// CreateProceduralLevel does not call this.
    /// </summary>
    public void Finalise()
    {
        InstantiatePrefabOnLevelBuilt[] objectsToInstantiate =
            m_worldGrid.GetComponentsInChildren<InstantiatePrefabOnLevelBuilt>();

        foreach( InstantiatePrefabOnLevelBuilt instantiater in objectsToInstantiate )
        {
            instantiater.OnLevelBuilt();
        }
    }

    /// <summary>
    /// Appends an ExitID for each exit of the block not yet connected; it adds to the list without
    /// clearing it, so callers clear first when they need a fresh set.
    /// </summary>
    private void AddAvailableExits( WorldGridBlock block, List<ExitID> list )
    {
        for( int i = 0; i < block.GetNumExits(); i++ )
        {
            if( ! block.IsExitConnected( i ) )
            {
                list.Add( new ExitID( block, i ) );
            } 
        }
    }

    /// <summary>
    /// Links every pair of open exits that face each other, including exits of blocks that were
    /// placed next to each other without being joined during layout.
    /// </summary>
    private void MatchUpExits( )
    {
        List<ExitID> availableExits = new List< ExitID >(128);

        // Gathers every WorldGridBlock under the grid object, not only those in
        // m_worldGrid.m_blocks.
        WorldGridBlock[] allBlocks = m_worldGrid.GetComponentsInChildren<WorldGridBlock>();
        foreach( WorldGridBlock block in allBlocks )
        {
            AddAvailableExits( block, availableExits );
        }

        // we need to connect up escort maps to the final exit block
        if( m_levelSpec.m_ModeType != eMode.ESCORT )
        {
            // Walks backwards, pairing each exit with an earlier one. Example: if exits 5 and 2
            // match, index 5 is removed first so index 2 still points at the right entry; the list
            // then shrinks by two, so the next i (4) may be past the end, which the guard below
            // skips.
            for( int i = availableExits.Count - 1; i >= 0; i-- )
            {
                if( i >= availableExits.Count )
                {
                    continue;
                }
                for( int j = i - 1; j >= 0; j-- )
                {
                    if( availableExits[i].AreMatching( availableExits[j] ) )
                    {
                        // link up
                        BlockJoin bj = new BlockJoin( availableExits[i].m_owningBlock, availableExits[i].m_exitIndex,
                                                      availableExits[j].m_owningBlock, availableExits[j].m_exitIndex );
                        m_worldGrid.m_blockJoins.Add( bj );

                        // remove exits 
                        availableExits.RemoveAt(i);
                        // j is always below i, so removing i first leaves j valid.
                        availableExits.RemoveAt(j);

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Caps every exit still unconnected, either with the block's own custom blocker or with a
    /// random filler prefab of matching width.
    /// </summary>
    private void FillExitHoles()
    {
        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            for (int idx = 0; idx < block.GetNumExits(); idx++)
            {
                if (!block.IsExitConnected(idx))
                {
                    // A custom blocker comes from the block's spec; without one, a generic filler
                    // is chosen by width.
                    GameObject customBlocker = block.GetCustomExitBlocker(idx);
                    if (customBlocker == null)
                    {
                        int width = block.GetExitWidth(idx);
                        // Fillers face back into the block, opposite to the exit direction.
                        Vector3 orientation = block.GetExitDirectionVector(idx) * -1.0f;

                        // pick a random block to position
                        if (width < m_exitWidthToFillerList.Length && m_exitWidthToFillerList[width]!=null)
                        {
                            // Picks one of the fillers registered for this width; if the width has
                            // no bucket or is 10 or more, the exit stays uncapped.
                            GameObject blocker = m_exitWidthToFillerList[width][UnityEngine.Random.Range(0, m_exitWidthToFillerList[width].Count)];

                            GameObject hole = Instantiate(blocker, block.GetWorldSpaceExitPosition(idx),
                                                          Quaternion.LookRotation(orientation)) as GameObject;
                            hole.transform.parent = block.transform;
                            GameObjectUtils.SetDefaultLayersRecursive( hole.transform, LayerMask.NameToLayer("World") );
                        }
                    }
                    else
                    {
                        // instantiate and worl relative based on parent
                        Vector3 extraPos = customBlocker.transform.position - block.m_spec.transform.position;
                        // The blocker's offset from the spec's origin is added to the placed
                        // block's position, so it lands at the same spot relative to this
                        // instance.
                        extraPos = extraPos + block.transform.position;

                        GameObject newBlocker = Instantiate(customBlocker, extraPos, customBlocker.transform.rotation)
                                                    as GameObject;
                        newBlocker.transform.parent = block.transform;
                        GameObjectUtils.SetDefaultLayersRecursive( newBlocker.transform, LayerMask.NameToLayer("World") );
                    }
                }
            }
        }
    }

    /// <summary>
    /// True once Start has built the door and filler width tables.
    /// </summary>
    public bool IsReady()
    {
        return m_isReady;
    }

    /// <summary>
    /// Pads around each room: first with filler blocks in a 5-unit band, then with ground planes in
    /// a wider band of 40 units around player spawn blocks and 30 units elsewhere.
    /// </summary>
    private void FillSceneryGaps()
    {
        // The constant is reused here as a 40-unit distance, not an angle.
        Vector3 playerSpawnMargin = new Vector3(ZOMPOD_AS_SPAWN_EXCLUSION_ANGLE, 0.0f, ZOMPOD_AS_SPAWN_EXCLUSION_ANGLE);
        Vector3 extractionAreaMargin = new Vector3(ZOMPOD_AS_SPAWN_EXCLUSION_ANGLE, 0.0f, ZOMPOD_AS_SPAWN_EXCLUSION_ANGLE);
        Vector3 defaultMargin = new Vector3(30.0f, 0.0f, 30.0f);
        Vector3 smallMargin = new Vector3(5.0f, 0.0f, 5.0f);

        // Each block's mesh bounds are split at the centre into four quarters, each grown outward
        // by the margin. Example: bounds min (100,100) and max (160,140) with the 5-unit margin
        // give a first quarter from (95,95) to (130,120). Each quarter gets its own filler group.
        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            Bounds b = block.gameObject.GetMeshBounds();

            Vector3 minExt = b.min - smallMargin;
            Vector3 maxExt = b.max + smallMargin;

            FillSceneryGapsWithFillerBlocks(minExt, b.center);
            FillSceneryGapsWithFillerBlocks(b.center, maxExt);
            FillSceneryGapsWithFillerBlocks(new Vector3(minExt.x, 0.0f, b.center.z), new Vector3(b.center.x, 0.0f, maxExt.z));
            FillSceneryGapsWithFillerBlocks(new Vector3(b.center.x, 0.0f, minExt.z), new Vector3(maxExt.x, 0.0f, b.center.z));
        }

        // separate loops for debug clarity
        foreach( WorldGridBlock block in m_worldGrid.m_blocks )
        {
            Bounds b = block.gameObject.GetMeshBounds();

            // Ground runs in a second pass, after all filler blocks exist, so ground only goes
            // where fillers left cells free.
            if( m_worldGrid.IsPlayerSpawnBlock( block ) )
            {
                Vector3 minExt = b.min - playerSpawnMargin;
                Vector3 maxExt = b.max + extractionAreaMargin;

                FillSceneryGapsWithGround(minExt, b.center);
                FillSceneryGapsWithGround(b.center, maxExt);
                FillSceneryGapsWithGround(new Vector3(minExt.x, 0.0f, b.center.z), new Vector3(b.center.x, 0.0f, maxExt.z));
                FillSceneryGapsWithGround(new Vector3(b.center.x, 0.0f, minExt.z), new Vector3(maxExt.x, 0.0f, b.center.z)); 

            }
            else
            {
                Vector3 minExt = b.min - defaultMargin;
                Vector3 maxExt = b.max + defaultMargin;

                FillSceneryGapsWithGround(minExt, b.center);
                FillSceneryGapsWithGround(b.center, maxExt);
                FillSceneryGapsWithGround(new Vector3(minExt.x, 0.0f, b.center.z), new Vector3(b.center.x, 0.0f, maxExt.z));
                FillSceneryGapsWithGround(new Vector3(b.center.x, 0.0f, minExt.z), new Vector3(maxExt.x, 0.0f, b.center.z)); 
            }            
        }
    }

    // extend the extents of a room to try to place filler blocks
    private void FillSceneryGapsWithFillerBlocks(Vector3 minExtent, Vector3 maxExtents)
    {
        // Working copy of the filler pool; failed candidates are struck from it for the current
        // cell only.
        List<WorldGridBlock> availableFillers = new List<WorldGridBlock>(m_sceneryGapBlocks);

        // The start is rounded up and the end rounded down, so only cells lying wholly inside the
        // range are tried, clamped to the grid. Example with 10-unit cells: x from 25 to 58 gives
        // columns 3 to 4.
        int startColumn = Mathf.Max(0, Mathf.CeilToInt(minExtent.x / WorldGrid.m_unitsPerGrid));
        int endColumn = Mathf.Min(m_levelSpec.m_gridColumns, Mathf.FloorToInt(maxExtents.x / WorldGrid.m_unitsPerGrid));
        
        int startRow = Mathf.Max(0, Mathf.CeilToInt(minExtent.z / WorldGrid.m_unitsPerGrid));
        int endRow = Mathf.Min(m_levelSpec.m_gridRows, Mathf.FloorToInt(maxExtents.z / WorldGrid.m_unitsPerGrid));

        // All fillers placed by this call are parented here so their meshes can be combined into
        // one.
        GameObject fillerGroup = new GameObject("Filler");
        fillerGroup.transform.parent = m_worldGrid.transform;

        for (int column = startColumn; column < endColumn; column++)
        {
            for (int row = startRow; row < endRow; row++)
            {
                // For each free cell, random fillers are tried until one fits; a filler that does
                // not fit is dropped so it is not tried again for this cell.
                if (m_worldGrid.IsGridSpaceFree(column, row))
                {
                    while( availableFillers.Count > 0 )
                    {
                        int index = UnityEngine.Random.Range(0, availableFillers.Count);
                        WorldGridBlock filler = availableFillers[ index ];

                        if (CanFit(column, row, filler))
                        {
                            // Non-playable placement: the cells are marked with the filler value
                            // rather than a block index, and the next cells in this loop see them
                            // as taken.
                            GameObject newFiller = InstantiateBlock(filler, new Coords(column, row), false);
                            newFiller.layer = LayerManager.m_sceneryLayerBit;
                            newFiller.transform.parent = fillerGroup.transform;
                            break;
                        }

                        availableFillers.RemoveAt(index);
                    }

                    // Refilled so every cell gets the full pool again.
                    availableFillers = new List<WorldGridBlock>(m_sceneryGapBlocks);
                }
            }
        }

        // A group with placed children gets CombineChildren to merge their meshes; an empty group
        // is destroyed.
        if (fillerGroup.transform.childCount > 0)
        {
            CombineChildren combiner = fillerGroup.AddComponent<CombineChildren>();
            combiner.generateTriangleStrips = false;
            combiner.destroyWhenCombined = true;
        }
        else
        {
            Destroy(fillerGroup);
        }
    }

    // extend the extents of a room to try to place filler scenery i.e. ground planes
    private void FillSceneryGapsWithGround(Vector3 minExtent, Vector3 maxExtents)
    {
        // With no ground plane prefabs nothing is placed.
        if (m_groundPlanes.Count > 0)
        {
            // The opposite rounding from filler blocks: start rounded down and end rounded up, so
            // partly covered cells are included.
            int startColumn = Mathf.Max(0, Mathf.FloorToInt(minExtent.x / WorldGrid.m_unitsPerGrid));
            int endColumn = Mathf.Min(m_levelSpec.m_gridColumns, Mathf.CeilToInt(maxExtents.x / WorldGrid.m_unitsPerGrid));

            int startRow = Mathf.Max(0, Mathf.FloorToInt(minExtent.z / WorldGrid.m_unitsPerGrid));
            int endRow = Mathf.Min(m_levelSpec.m_gridRows, Mathf.CeilToInt(maxExtents.z / WorldGrid.m_unitsPerGrid));

            GameObject groundPlaneGroup = new GameObject("GroundPlanes");
            groundPlaneGroup.transform.parent = m_worldGrid.transform;

            // Width and length of the covered area in world units.
            float width = (endColumn - startColumn) * WorldGrid.m_unitsPerGrid;
            float length = (endRow - startRow) * WorldGrid.m_unitsPerGrid;

            // The first ground prefab's rendered size sets the tile step for every prefab, so all
            // ground planes are assumed to share that size.
            Vector3 unit = (m_groundPlanes[0].renderer.bounds.extents * 2.0f);
            // round to multpile of 2 for grid dims
            unit.x = Mathf.Round(unit.x);
            unit.z = Mathf.Round(unit.z);

            // total planes required to cover the area
            int planesPerColumn = Mathf.CeilToInt(width / unit.x);
            // Tiles needed per axis, rounded up. Example: a 60-unit area with 25-unit tiles needs
            // 3 tiles.
            int planesPerRow = Mathf.CeilToInt(length / unit.z);
            // How many grid cells one tile spans per axis, rounded up; used to test and mark the
            // tile's footprint.
            int unitsPerGridSpaceColumn = Mathf.CeilToInt(unit.x / WorldGrid.m_unitsPerGrid);
            int unitsPerGridSpaceRow = Mathf.CeilToInt(unit.z / WorldGrid.m_unitsPerGrid);

            for (int xIter = 0; xIter < planesPerColumn; xIter++)
            {
                // Tiles are laid from the area's lower corner at whole tile steps.
                Vector3 position = new Vector3(startColumn * WorldGrid.m_unitsPerGrid + (unit.x * xIter), 0.0f, 0.0f );

                for (int zIter = 0; zIter < planesPerRow; zIter++)
                {
                    position.z = (startRow * WorldGrid.m_unitsPerGrid + (unit.z * zIter));

                    // Cell under the tile's origin; truncation works because positions here are
                    // not negative.
                    int gridSpaceColumn = (int)( position.x / WorldGrid.m_unitsPerGrid );
                    int gridSpaceRow = (int)( position.z / WorldGrid.m_unitsPerGrid );

                    // if there is any free space then draw the ground tile too
                    if( IsASpaceFreeInRange( gridSpaceColumn, gridSpaceRow, unitsPerGridSpaceColumn, unitsPerGridSpaceRow ) )
                    {
                        int index = UnityEngine.Random.Range(0, m_groundPlanes.Count);
                        GameObject plane = Instantiate( m_groundPlanes[index], position, Quaternion.identity ) as GameObject;
                        plane.transform.parent = groundPlaneGroup.transform;
                        plane.layer = LayerManager.m_sceneryLayerBit;
                        // Marks the tile's whole footprint as filler, so a later call over an
                        // overlapping quarter finds no free cell there and does not stack another
                        // tile.
                        FillGrid( gridSpaceColumn, gridSpaceRow, unitsPerGridSpaceColumn, unitsPerGridSpaceRow, WorldGrid.m_fillerValue );
                    }
                }
            }

            // Same combine-or-destroy step as for filler blocks.
            if( groundPlaneGroup.transform.childCount > 0 )
            {
                CombineChildren combiner = groundPlaneGroup.AddComponent<CombineChildren>();
                combiner.generateTriangleStrips = false;
                combiner.destroyWhenCombined = true;
            }
            else
            {
                Destroy( groundPlaneGroup );
            }
        }
    }   

    private void CreatePeekAreas()
    {
    
    }

    /// <summary>
    /// For each block join, it may place a sliding door, then places AI waypoints on both sides and
    /// at the centre, plus a gap helper for single-cell exits.
    /// </summary>
    private void CreateDoors()
    {
        // Loaded once for the whole loop; it is only used at joins of width 1.
        GameObject gapHelper = Resources.Load("Gameplay/GapNavigationHelper", typeof(GameObject)) as GameObject;
        int doorCount = 0;

        foreach (BlockJoin blockJoin in m_worldGrid.m_blockJoins)
        {
            int width = blockJoin.m_blockA.GetExitWidth(blockJoin.m_exitIndexA);

            // Doors and waypoints are placed at the join's centre and turned to face along block
            // A's exit direction.
            Vector3 center = blockJoin.GetCentrePosition();
            Vector3 normalDir = blockJoin.m_blockA.GetExitDirectionVector(blockJoin.m_exitIndexA);
            Quaternion rotation = Quaternion.LookRotation(normalDir);

            // Were a civilian hideout or a player start block then add a door
            if ((m_worldGrid.IsCivilianHideout(blockJoin.m_blockA) || m_worldGrid.IsCivilianHideout(blockJoin.m_blockB) ||
                m_worldGrid.IsPlayerSpawnBlock(blockJoin.m_blockA) || m_worldGrid.IsPlayerSpawnBlock(blockJoin.m_blockB) ||
                blockJoin.ForceDoor() ) &&  
                !m_worldGrid.IsEnemySpawnBlock(blockJoin.m_blockA) && !m_worldGrid.IsEnemySpawnBlock(blockJoin.m_blockB) && 
                blockJoin.ForceNoDoor() == false &&
                m_exitWidthToSlidingDoorList[width] != null)
            {
                // A door goes in when either side is a civilian hideout or player spawn block, or
                // the join forces one; a join next to an enemy spawn block, a join that forbids
                // doors, or a width with no door prefabs gets none.
                GameObject door = m_exitWidthToSlidingDoorList[width][UnityEngine.Random.Range(0, m_exitWidthToSlidingDoorList[width].Count)];

                GameObject newDoor = Instantiate(door, center, rotation) as GameObject;
                newDoor.name = "SlidingDoor" + doorCount;
                newDoor.transform.parent = m_worldGrid.transform;
                doorCount++;
            }

            // Block A's exit direction points out of A, so the waypoint 3 units back along it lies
            // on A's side and the one 3 units forward lies on B's side; a side that is an enemy
            // spawn block gets no waypoint.
            if (!m_worldGrid.IsEnemySpawnBlock(blockJoin.m_blockA))
            {
                GameObject waypoint = new GameObject("AIDoorWayPoint");
                waypoint.transform.position = center - normalDir * 3.0f;
                waypoint.transform.parent = m_worldGrid.transform;
                waypoint.AddComponent<AIWayPoint>();
            }

            if (!m_worldGrid.IsEnemySpawnBlock(blockJoin.m_blockB))
            {
                GameObject waypoint = new GameObject("AIDoorWayPoint");
                waypoint.transform.position = center + normalDir * 3.0f;
                waypoint.transform.parent = m_worldGrid.transform;
                waypoint.AddComponent<AIWayPoint>();
            }

            // The centre waypoint is placed for every join.
            GameObject smallWaypoint = new GameObject("AIDoorWayPoint");
            smallWaypoint.transform.position = center;
            smallWaypoint.transform.parent = m_worldGrid.transform;
            smallWaypoint.AddComponent<AIWayPoint>();

            // A single-cell gap gets a navigation helper prefab with the same orientation as the
            // door.
            if( width == 1 )
            {
                GameObject guard = Instantiate( gapHelper, center, rotation ) as GameObject;
                guard.transform.parent = m_worldGrid.transform;
            }
        }
    }

    /// <summary>
    /// Places a random player spawn prefab at the grid centre as a playable block.
    /// </summary>
    private GameObject CreateSpawnBlock()
    {
        int blockIndex = UnityEngine.Random.Range(0, m_spawnBlocks.Count);

        GameObject block = InstantiateBlock(m_spawnBlocks[blockIndex], new Coords(m_levelSpec.m_gridColumns / 2, m_levelSpec.m_gridRows / 2), true);
        return block;
    }

    /// <summary>
    /// Places civilians in hideouts first, because hideout-capable rooms used for civilians are
    /// removed from the enemy room list, then records enemy spawn points per room, builds spawn
    /// pools for some modes and creates the controllers.
    /// </summary>
    private void CreateEnemiesAndCivilians()
    {
        // Copy of the placed rooms that enemies may use; hideouts are removed from it below.
        List<WorldGridBlock> blocksAvailableToSpawnIn = new List<WorldGridBlock>(m_worldGrid.m_blocks);
        List<Vector3> unusedSpawnPoints = new List<Vector3>(1024);

        // Deal with civilians first since they expect certain blocks
        GameObject civilianController = new GameObject("CivilianController");
        civilianController.transform.parent = m_worldGrid.transform;
        // Every hideout is visited in order; i also drives the count of hideouts still to fill.
        if (m_levelSpec.m_numCivilians > 0)
        {
            int numCivsSpawned = 0;
            for (int i = 0; i < m_worldGrid.m_civilianHideouts.Count; ++i)
            {
                unusedSpawnPoints.Clear();
                WorldGridBlock block = m_worldGrid.m_civilianHideouts[i];

                // A room built as a hideout offers all of its empty grid spaces as civilian
                // positions; other rooms offer only the civilian spawn points in their spec.
                if (block.m_spec.m_canBeUsedAsCivilianHideout)
                {
                    // Note - this code relies on being done before the init typically random enemy spawns
                    for (int blockIndex = 0; blockIndex < block.m_spec.m_gridSpaceBlocks.Count; blockIndex++)
                    {
                        // Note if this line changes also need to update EnemyUpdateController.CreateIntelDroppers

                        // Used a hideout block so add to list of possible positions
                        if (block.m_spec.IsBlockEmpty(blockIndex))
                        {
                            // Position of an empty grid space, in world space.
                            unusedSpawnPoints.Add(block.GetWorldSpaceGridSpacePosition(blockIndex));
                        }
                    }

                    // This block has had its null space used for civilians so don't use it for enemies
                    blocksAvailableToSpawnIn.Remove(block);
                }
                else
                {
                    for( int sp = 0; sp < block.m_spec.m_civilianSpawnPoints.Count; ++sp )
                    {
                        unusedSpawnPoints.Add( block.GetWorldSpaceCivilanSpawnPoint(sp) );
                    }
                }

                // A room with no positions gets one spot 2 units from exit 0, against its exit
                // direction.
                if (unusedSpawnPoints.Count == 0)
                {
                    // Fallback is to put the civilian in the exit 
                    unusedSpawnPoints.Add( block.GetWorldSpaceExitPosition(0) - block.GetExitDirectionVector(0) * 2.0f );
                }

                

                // This is quite an odd bit of code - need to do it to:
                // ensure at least 1 person gets spawned in the hideout - we might want to guarantee less than the hideout
                // c / d gives the average number of civilians we want in this hideout
                // C and D are normalised by their total so no matter how many cives are left and how many hideouts left
                // we should get a suitable number i.e. if 10 left and 5 hideouts left then a = 2 averge c/d = 2
                // if the civ are less than the hideouts then a = 0 so min boob is set to 1 to guarantee an entry

                // to deal with numbers fliping over numContainsCivs - numHideouts can become < 0
                // hence the Math.Max clamp * by 2 to stop the most possible * by two e.g. 2 civ 1 hideout = 1
                // if we then minus hide - civs getting negative so max to 0.

                // lastly - the actual spawn has to be less than number of civs to spawn as well
                int c = m_worldGrid.m_civilianHideouts.Count - i;
                // c is the number of hideouts left including this one and d the civilians still to
                // place; numUsable keeps at least c civilians in reserve. Example: c=3, d=7 gives
                // numUsable 4, so 1 to 4 civilians go here and at least 3 remain for the last 2
                // hideouts.
                int d = m_levelSpec.m_numCivilians - numCivsSpawned;

                int numUsable = d - c;
                numUsable = Mathf.Min(numUsable, unusedSpawnPoints.Count);

                int numCivsToSpawn;
                // The last hideout takes every remaining civilian, regardless of how many
                // positions it has.
                if (c == 1)
                {
                    // dump em all in
                    numCivsToSpawn = d;
                }
                else
                {
                    // The int Range excludes its maximum, hence the +1; at least 1 civilian is
                    // requested.
                    numCivsToSpawn = UnityEngine.Random.Range(1, numUsable + 1);
                }

                GameObject civilianTemplate;
                // Specific civilians are chosen by how many are already placed, falling back to
                // entry 0 once that runs past the list. Example: 3 specific civilians and 4 placed
                // gives entry 0.
                if (m_levelSpec.m_specificCivilians != null && m_levelSpec.m_specificCivilians.Count > 0)
                {
                    int idx = numCivsSpawned;
                    if( idx >= m_levelSpec.m_specificCivilians.Count )
                    {
                        idx = 0;
                    }

                    civilianTemplate = m_levelSpec.m_specificCivilians[idx];
                }
                else
                {
                    int index = UnityEngine.Random.Range(0, m_civilians.Count);
                    civilianTemplate = m_civilians[index].gameObject;
                }

                // Names continue from numCivsSpawned, so civilians in different hideouts get
                // distinct numbered names.
                RandomlyPlaceObjects( unusedSpawnPoints,
                                    0.25f,
                                    civilianController.transform,
                                    civilianTemplate,
                                    numCivsToSpawn,
                                    numCivsSpawned);

                numCivsSpawned += numCivsToSpawn;
            }
        }
        // Added after every civilian exists.
        civilianController.AddComponent<CivilianController>();

        // Create the enemies
        GameObject enemyController = new GameObject("EnemyUpdateController");
        enemyController.transform.parent = m_worldGrid.transform;
        // Initialised with respawn timing and difficulty; spawn points recorded below go to this
        // controller.
        EnemyUpdateController euc = enemyController.AddComponent<EnemyUpdateController>();
        euc.Init(m_levelSpec.m_timeBetweenRespawns, m_levelSpec.m_maxNumRespawns, m_levelSpec.m_difficultyScale);

        GameObject aiGameObject = new GameObject("AIController");
        aiGameObject.transform.parent = m_worldGrid.transform;
        aiGameObject.AddComponent(typeof(AIController));

        List<LevelSpec.EnemyCreationSpec> enemySpecs = m_levelSpec.m_enemies;

        // numToSpawn holds per-type budgets for the room being processed; specialEnemyIndices is
        // reused per phase to list the types still eligible.
        int[] numToSpawn = new int[enemySpecs.Count];
        List<int> specialEnemyIndices = new List<int>(enemySpecs.Count);

        // Spawn position tweaks - not spawning in spawn point or complete LOS from start spot

        PlayerSpawnPoint playerSpawn = m_worldGrid.m_playerSpawnBlocks[0].GetComponentInChildren<PlayerSpawnPoint>();
        // The first player spawn block must contain a PlayerSpawnPoint; enemy spots within 30
        // units of it are rejected.
        Vector3 playerSpawnPosition = playerSpawn.transform.position;

        // Enemy placement runs room by room; escort end rooms get no enemies.
        for (int i = 0; i < blocksAvailableToSpawnIn.Count; ++i)
        {
            unusedSpawnPoints.Clear();
            
            WorldGridBlock block = blocksAvailableToSpawnIn[i];
            if (m_worldGrid.m_escortEndBlocks.Contains(block))
            {
                continue;
            }

            // Only empty grid spaces in a room's spec become enemy spawn candidates.
            for (int blockIndex = 0; blockIndex < block.m_spec.m_gridSpaceBlocks.Count; blockIndex++)
            {
                if (block.m_spec.IsBlockEmpty(blockIndex))
                {
                    unusedSpawnPoints.Add(block.GetWorldSpaceGridSpacePosition(blockIndex));
                }
            }

            // Room budget is its spec maximum scaled by level coverage, then capped by any
            // override. Example: maximum 8 and coverage 0.5 give 4, and an override of 0 gives
            // none.
            int numEnemiesToSpawnInRoom = Mathf.RoundToInt(block.m_spec.m_maxNumEnemies * m_levelSpec.m_enemyCoverage);
            numEnemiesToSpawnInRoom = Mathf.Min(numEnemiesToSpawnInRoom, block.GetOverridenMaxNumEnemies());

            Debug.Log(block.name + " creating " + numEnemiesToSpawnInRoom + " enemies");

            // Some enemy types are special and have a max number and don't appear on every level
            // We need to reduce the enemy count per level and then add them from the special list
            specialEnemyIndices.Clear();
            for (int enemy = 0; enemy < enemySpecs.Count; enemy++ )
            {
                // Types not allowed in small rooms get a budget of 0 in small rooms.
                if (block.m_spec.m_isSmallRoom && !enemySpecs[enemy].m_enemySpec.m_allowInSmallRooms)
                {
                    numToSpawn[enemy] = 0;
                    continue;
                }

                // We don't flood spawn delayed respawn enemies as they can't spawn so are unecessary
                numToSpawn[enemy] = Mathf.RoundToInt(numEnemiesToSpawnInRoom * enemySpecs[enemy].m_maxCoverage);
                // Types with coverage strictly between 0 and 1 are listed for the first phase.
                // Example: room budget 4 and coverage 0.25 give a budget of 1 for that type.
                if ( enemySpecs[enemy].m_maxCoverage < 1.0f && enemySpecs[enemy].m_maxCoverage > 0.0f )
                {
                    specialEnemyIndices.Add(enemy);
                }
            }

            // Create enemies capping in the spawns limit for a single room - others will be filled in with special enemies
            while (numEnemiesToSpawnInRoom > 0 && unusedSpawnPoints.Count > 0 && specialEnemyIndices.Count > 0 )
            {
                // Find the spawn position and create the enemy at the position
                int posIdx = UnityEngine.Random.Range(0, unusedSpawnPoints.Count);
                // Each tried position is removed whether or not it passes, so the loop always
                // ends.
                Vector3 spawnPosition = unusedSpawnPoints[posIdx];
                unusedSpawnPoints.RemoveAt(posIdx);

                // First-phase positions must be clear of collision, at least 30 units from the
                // player spawn and at least 10 units from every repairable.
                if (IsValidEnemySpawnPosition(spawnPosition, playerSpawnPosition))
                {
                    // A type whose budget reaches 0 leaves the list; the phase ends when the room
                    // budget, the positions or the listed types run out.
                    int idx = specialEnemyIndices[ UnityEngine.Random.Range( 0, specialEnemyIndices.Count ) ];
                    EnemySpec spawnedSpec = enemySpecs[idx].m_enemySpec;

                    euc.AddSpawnPoint(spawnedSpec.gameObject, spawnPosition);

                    numToSpawn[ idx ]--;

                    if( numToSpawn[ idx ] <= 0 )
                    {
                        specialEnemyIndices.Remove( idx );
                    }
                    numEnemiesToSpawnInRoom--;
                }
            }

            specialEnemyIndices.Clear();
            // Second phase: types with coverage of 1 or more fill what remains of the room budget
            // with no per-type cap.
            for( int enemy = 0; enemy < enemySpecs.Count; enemy++ )
            {
                if( enemySpecs[enemy].m_maxCoverage >= 1.0f )
                {
                    specialEnemyIndices.Add( enemy );
                }
            }

            // Fill the room with special enemies
            while( numEnemiesToSpawnInRoom > 0 && unusedSpawnPoints.Count > 0 && specialEnemyIndices.Count > 0 )
            {
                // Find the spawn position and create the enemy at the position
                int posIdx = UnityEngine.Random.Range( 0, unusedSpawnPoints.Count );
                Vector3 spawnPosition = unusedSpawnPoints[ posIdx ];
                unusedSpawnPoints.RemoveAt( posIdx );

                // Only the collision check applies here, not the distance rules of
                // IsValidEnemySpawnPosition.
                if ( !DoesBlockHaveCollision( spawnPosition ) )
                {
                    int specialEnemyIndex = specialEnemyIndices[UnityEngine.Random.Range( 0, specialEnemyIndices.Count )];
                    EnemySpec spawnedSpec = enemySpecs[specialEnemyIndex].m_enemySpec;

                    euc.AddSpawnPoint( spawnedSpec.gameObject, spawnPosition );

                    numEnemiesToSpawnInRoom--;
                }
            }
        }

        // Runs after every room has its spawn points, so intel droppers can be chosen from them.
        m_worldGrid.m_numIntelSpawned = euc.CreateIntelDroppers(m_levelSpec.m_numIntelDroppers);


        // Only these three modes get a pool of extra enemies for spawning at runtime.
        if( m_levelSpec.m_ModeType == eMode.BOSS || m_levelSpec.m_ModeType == eMode.REINFORCEMENT || m_levelSpec.m_ModeType == eMode.REPAIR )
        {
            EnemySpawnPool pool = new GameObject( "EnemySpawnPool" ).AddComponent<EnemySpawnPool>();
            pool.transform.parent = m_worldGrid.transform;

            // Only specs whose enemy allows spawning go into the pool.
            List<LevelSpec.EnemyCreationSpec> spawnedSpecs = new List<LevelSpec.EnemyCreationSpec>( 8 );
            foreach( LevelSpec.EnemyCreationSpec spec in m_levelSpec.m_spawnEnemies )
            {
                if( spec.m_enemySpec.m_allowSpawning )
                {
                    spawnedSpecs.Add( spec );
                }
            }

            // Instantiate more copies of each spawnable enemies
            if( spawnedSpecs.Count > 0 )
            {
                foreach( LevelSpec.EnemyCreationSpec spec in spawnedSpecs )
                {
                    // Fifteen copies per spawnable type, named with a suffix and set not to
                    // respawn.
                    for( int i = 0; i < 15; i++ )
                    {
                        GameObject enemy = Instantiate( spec.m_enemySpec.gameObject ) as GameObject;
                        enemy.name = enemy.name + "Spawned" + i;
                        pool.AddEnemy( enemy );
                        Enemy en = enemy.GetComponent<Enemy>();
                        en.m_allowRespawning = false;
                    }
                }

                // Randomise is only called when the pool has enemies.
                pool.Randomise();
            }
        }

        // Set up enemy controllers
        new GameObject( "EnemyController" ){ transform = { parent = m_worldGrid.transform } }.AddComponent( typeof( ZombieEnemyController ) );
        // One controller object per enemy family, each parented to the grid; CreatePools runs
        // afterwards.
        new GameObject( "BullEnemyController" ){ transform = { parent = m_worldGrid.transform } }.AddComponent( typeof( BullEnemyController ) );
        new GameObject( "SoldierEnemyController" ){ transform = { parent = m_worldGrid.transform } }.AddComponent( typeof( SoldierEnemyController ) );
        new GameObject( "BombEnemyController" ){ transform = { parent = m_worldGrid.transform } }.AddComponent( typeof( BombEnemyController ) );
        new GameObject( "BlenderEnemyController" ){ transform = { parent = m_worldGrid.transform } }.AddComponent( typeof( BlenderEnemyController ) );

        // Specifies the pooled count of each enemy
        euc.CreatePools();
    }

    /// <summary>
    /// Rejects positions that collide, lie within 30 units of the player spawn, or lie within 10
    /// units of any repairable; squared lengths avoid square roots.
    /// </summary>
    private bool IsValidEnemySpawnPosition( Vector3 spawnPosition, Vector3 playerSpawnPosition )
    {
        if( DoesBlockHaveCollision( spawnPosition ) )
        {
            return false;
        }

        Vector3 spawnDif = (playerSpawnPosition - spawnPosition);
        if( spawnDif.sqrMagnitude < 30 * 30  )
        {
            return false;
        }

        foreach( RepairableObject repairableObject in m_worldGrid.m_objectsToRepair )
        {
            Vector3 dif = repairableObject.transform.position - spawnPosition;
            if( dif.sqrMagnitude < 10 * 10 )
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A 1-unit sphere test against the spawn layers; true means something is in the way.
    /// </summary>
    private bool DoesBlockHaveCollision( Vector3 position )
    {
        return Physics.CheckSphere( position, 1.0f, LayerManager.m_spawnLayers );
    }

    /// <summary>
    /// Same test as DoesBlockHaveCollision, with the radius passed in.
    /// </summary>
    private bool IsCollisionInSphere(Vector3 position, float radius)
    {
        return Physics.CheckSphere(position, radius, LayerManager.m_spawnLayers);
    }

    /// <summary>
    /// Places each pickup type in turn. Each type first goes on random markers that are far enough
    /// from every pickup already placed, and then, if markers run short, on whichever markers are
    /// farthest from that type's own placements.
    /// </summary>
    private void CreatePickups()
    {
        // Markers are removed as they are used, so no two pickups share a marker across all types.
        List<PickupMarker> spawnPositions = new List<PickupMarker>(m_worldGrid.GetComponentsInChildren<PickupMarker>());
        List<Vector3> startPositions = new List<Vector3>(32);
        List<Vector3> usedSpawnPositions = new List<Vector3>(32);
        List<Vector3> intermediatePositions = new List<Vector3>();


        // The player spawn point, when present, counts as a used position, so pickups keep their
        // distance from the start.
        if (m_worldGrid.m_playerSpawnBlocks.Count > 0)
        {
            PlayerSpawnPoint spawn = m_worldGrid.m_playerSpawnBlocks[0].GetComponentInChildren<PlayerSpawnPoint>();
            if (spawn != null)
            {
                startPositions.Add(spawn.transform.position);
            }
        }

        // add the player start as a position
        usedSpawnPositions.AddRange(startPositions);

        // Pickups are parented under this controller object.
        GameObject controller = new GameObject("PickupController");
        controller.transform.parent = m_worldGrid.transform;
        controller.AddComponent<PickupController>();

        GameObject pickupIconController = new GameObject( "PickupIconController" );
        pickupIconController.transform.parent = m_worldGrid.transform;
        pickupIconController.AddComponent< PickupIconController >();


        // for each type of pickup
        foreach (LevelSpec.PickupCreationSpec pp in m_levelSpec.m_pickups)
        {
            // intermediatePositions holds the start plus this type's placements only;
            // usedSpawnPositions builds up across all types.
            int numLeftToSpawn = pp.m_numToCreate;
            intermediatePositions.AddRange(startPositions);

            // add start and end extraction points
            int availableSpawn = SortSpawnPointsForPickups(ref spawnPositions, usedSpawnPositions, pp.m_minDistanceToOtherPickup);

            // availableSpawn is how many of the sorted markers at the front are beyond the type's
            // minimum distance; picks are random within that front group.
            while (spawnPositions.Count > 0 && numLeftToSpawn > 0 && availableSpawn > 0 )
            {
                // A marker's removal shifts the rest down, so the front group simply shrinks by
                // one.
                int index = UnityEngine.Random.Range(0, availableSpawn);
                Vector3 position = spawnPositions[index].transform.position;
                spawnPositions.RemoveAt(index);

                // A free marker takes the pickup and the list is re-sorted, since the new pickup
                // changes every marker's nearest distance.
                if (DoesBlockHaveCollision( position ) == false)
                {
                    GameObject pickup = controller.transform.InstanitateUnderParent(pp.m_pickupPrefab);
                    pickup.transform.position = position;

                    usedSpawnPositions.Add(position);
                    intermediatePositions.Add(position);
                    numLeftToSpawn--;

                    availableSpawn = SortSpawnPointsForPickups(ref spawnPositions, usedSpawnPositions, pp.m_minDistanceToOtherPickup);
                }
                else
                {
                    // A blocked marker is dropped without re-sorting.
                    availableSpawn--;
                }
            }

            // Fallback once no marker meets the minimum distance: markers are re-sorted by
            // distance from this type's own placements and the front one is used, without a
            // collision check.
            while (spawnPositions.Count > 0 && numLeftToSpawn > 0)
            {
                // stops items being bunched up next to already used items
                SortSpawnPointsForPickups(ref spawnPositions, intermediatePositions, 0.0f);
                // After the sort the front marker is the one farthest from this type's pickups.
                PickupMarker spawnPosition = spawnPositions.PopFront();
                Vector3 position = spawnPosition.transform.position;

                GameObject pickup = controller.transform.InstanitateUnderParent(pp.m_pickupPrefab);
                pickup.transform.position = position;

                usedSpawnPositions.Add(position);
                intermediatePositions.Add(position);
                numLeftToSpawn--;
            }

            // Cleared so the next type starts from the start positions only.
            intermediatePositions.Clear();
        }
    }

    /// <summary>
    /// Writes each marker's squared distance to its nearest used position, orders the list with
    /// SortDescending on that value, and returns how many markers at the front exceed
    /// desiredMinRange.
    /// </summary>
    private int SortSpawnPointsForPickups(ref List<PickupMarker> potentialMarkers, List<Vector3> usedPositions, 
        float desiredMinRange)
    {
        // With nothing used yet, each marker gets a random value between 1000 and 4000 (squared),
        // so the first picks are in random order; any minimum range below about 31 units then lets
        // every marker count.
        if (usedPositions.Count == 0)
        {
            // Randomise the closest Pickup distances so all the pickups go out in a random direction
            foreach (PickupMarker marker in potentialMarkers)
            {
                marker.m_closestPickupDistanceSq = UnityEngine.Random.Range(1000.0f, 4000.0f); 
            }
        }
        else
        {
            foreach (PickupMarker marker in potentialMarkers)
            {
                // calculate how close all the other pickups are to this spawn point
                marker.m_closestPickupDistanceSq = float.MaxValue;
                Vector3 position = marker.transform.position;

                foreach (Vector3 pickedPosition in usedPositions)
                {
                    // Minimum over all used positions, in squared units to match the squared range
                    // below.
                    marker.m_closestPickupDistanceSq = Mathf.Min((pickedPosition - position).sqrMagnitude, marker.m_closestPickupDistanceSq);
                }
            }
        }

        // sort the list so the furthest spawn points are first
        potentialMarkers.SortDescending(marker => marker.m_closestPickupDistanceSq);

        // now go over the list and find the spawn points that can be used as they are above minimum distance
        desiredMinRange *= desiredMinRange;
        // Counting stops at the first marker at or below the range, which relies on the larger
        // distances coming first.
        int count = 0;
        foreach( PickupMarker marker in potentialMarkers )
        {
            if( marker.m_closestPickupDistanceSq > desiredMinRange  )
            {
                count++;
            }
            else
            {
                return count;
            }
        }

        return count;
    }

    /// <summary>
    /// Each explosive marker in the level either becomes an explosive object or is removed.
    /// Example: with odds 4, Range(0,4) yields 0 to 3 and only 0 keeps the marker, a 1-in-4 chance;
    /// odds of 0 or less remove every marker.
    /// </summary>
    private void CreateExplosiveObjects()
    {
        ExplosiveObjectMarker[] objectMarkers = m_worldGrid.GetComponentsInChildren<ExplosiveObjectMarker>();
        for (int i = objectMarkers.Length - 1; i >= 0; i--)
        {
            // chance to add

            if (m_levelSpec.m_oddsOfSpawningExplosiveObject <= 0 || UnityEngine.Random.Range(0, m_levelSpec.m_oddsOfSpawningExplosiveObject) > 0)
            {
                // destroy it!
                objectMarkers[i].transform.parent = m_worldGrid.transform;
                // Deactivated and destroyed at once, so later searches under the grid no longer
                // find it.
                GameObjectUtils.SetActiveRecursively(objectMarkers[i].gameObject, false);
                DestroyImmediate(objectMarkers[i].gameObject);
            }
            else
            {
                // keep it!

                GameObject explosiveObject = Instantiate(objectMarkers[i].m_prefab, objectMarkers[i].transform.position, objectMarkers[i].transform.rotation) as GameObject;
                // Kept markers spawn their prefab at the marker's pose under the grid; the marker
                // object itself stays.
                explosiveObject.transform.parent = m_worldGrid.transform;
            }

        }
    }

    /// <summary>
    /// Instantiates up to numToCreate enemies at random points, using up each point, appends them
    /// to createdEnemies and returns how many were made.
    /// </summary>
    private int SpawnEnemies(List<Vector3> spawnPoints, GameObject enemyPrefab, int numToCreate,
        ref List<GameObject> createdEnemies )
    {
        int count = 0;
        for (; spawnPoints.Count > 0 && count < numToCreate; count++)
        {
            int index = UnityEngine.Random.Range(0, spawnPoints.Count);
            GameObject newEnemy = Instantiate(enemyPrefab, spawnPoints[index], Quaternion.identity) as GameObject;
            newEnemy.name += count;
            createdEnemies.Add(newEnemy);

            // Each used point is removed, so no two enemies share one and the loop ends when
            // points run out.
            spawnPoints.RemoveAt(index);
        }
        Debug.Log("Created " + count + " " + enemyPrefab.name);
        return count;
    }

    /// <summary>
    /// Tries random points until numObjects are placed or the points run out; every tried point is
    /// removed, even one that was blocked.
    /// </summary>
    private void RandomlyPlaceObjects( List<Vector3> spawnPoints, float collisionRadius, Transform parentTransform,
                                        GameObject objectPrefab, int numObjects, int startIndex )
    {   
        int count = 0;
        while (spawnPoints.Count > 0 && count < numObjects )
        {
            int index = UnityEngine.Random.Range(0, spawnPoints.Count);

            // A point that collides within collisionRadius is skipped.
            if (!IsCollisionInSphere(spawnPoints[index], collisionRadius))
            {
                GameObject newObject = Instantiate(objectPrefab, spawnPoints[index], Quaternion.identity) as GameObject;
                newObject.transform.parent = parentTransform;
                // startIndex offsets the name suffix so separate calls produce distinct names.
                newObject.name += (startIndex + count);
                count++;                
            }

            spawnPoints.RemoveAt(index);
        }
    }

    /// <summary>
    /// Instantiates a block prefab with its origin at a grid cell, writes it into the grid, adds a
    /// random room dressing and counts it against the prefab's per-level limit.
    /// </summary>
    private GameObject InstantiateBlock(WorldGridBlock blockPrefab, Coords gridCoords, bool playableArea)
    {
        // Grid cell to world position: each cell is m_unitsPerGrid units wide and y is 0.
        Vector3 position = new Vector3(gridCoords.m_x * WorldGrid.m_unitsPerGrid, 0.0f,
                                       gridCoords.m_z * WorldGrid.m_unitsPerGrid);

        GameObject blockGameObj = Instantiate(blockPrefab.gameObject, position, Quaternion.identity) as GameObject;
        blockGameObj.transform.parent = m_worldGrid.transform;

        WorldGridBlock block = blockGameObj.GetComponent<WorldGridBlock>();

        // Playable blocks get an index from WorldGrid.AddBlock; scenery fillers mark their cells
        // with the filler value and are not added to the block list.
        byte blockIndex = WorldGrid.m_fillerValue;
        if (playableArea)
        {
            blockIndex = m_worldGrid.AddBlock(block);
        }
        AddBlockToGrid(blockGameObj, blockIndex);

        // Create the room dressing for each block

        WorldGridBlockSpec spec = blockPrefab.m_spec;

        // Dressing variants are the spec's direct children that carry RoomDressingSetup; one is
        // picked at random and placed at the block origin.
        List<GameObject> roomDressings = new List< GameObject >(16);
        for (int i = 0; i < spec.transform.childCount; i++)
        {
            Transform child = spec.transform.GetChild(i); 
            if (child.GetComponent<RoomDressingSetup>() != null)
            {
                roomDressings.Add(child.gameObject);
            }
        }

        if (roomDressings.Count > 0)
        {
            int dressingIndex = UnityEngine.Random.Range(0, roomDressings.Count);
            GameObject dressing = Instantiate(roomDressings[dressingIndex], position, Quaternion.identity) as GameObject;
            dressing.transform.parent = blockGameObj.transform;
        }

        // Limits of 50 or more count as unlimited and are not tracked. Example: a limit of 2
        // reaches 0 on the second placement, and the prefab then moves from m_blocks to
        // m_removedBlocks, so lists built from m_blocks afterwards no longer offer it.
        if (blockPrefab.m_maxNumToAllowPerLevel < 50 && m_blocksToNumRemaining.ContainsKey(blockPrefab))
        {
            int numRemaining = m_blocksToNumRemaining[blockPrefab];
            numRemaining = numRemaining - 1;
            m_blocksToNumRemaining[blockPrefab] = numRemaining;

            if (numRemaining == 0)
            {
                m_removedBlocks.Add(blockPrefab);
                m_blocks.Remove(blockPrefab);
            }
        }

        return blockGameObj;
    }

    /// <summary>
    /// Reverses a placement: it rewrites the block's grid cells, removes it from the world grid's
    /// block list, gives one use back to its prefab's limit and destroys the object.
    /// </summary>
    private void DestroyBlock(WorldGridBlock block)
    {
        RemoveBlockFromGrid(block.gameObject);
        // remove block id from the list
        m_worldGrid.RemoveBlock(block);
        // remove from the removedblocks and put back in the main block list
        WorldGridBlock found = null;
        // The prefab is found by name, because Unity names an instance as its prefab's name
        // followed by "(Clone)".
        foreach (WorldGridBlock prefab in m_blocks)
        {
            if (block.name == (prefab.name + "(Clone)"))
            {
                found = prefab;
                break;
            }
        }

        // A prefab already at its limit lives in m_removedBlocks, so that list is searched next.
        if (found == null)
            foreach (WorldGridBlock prefab in m_removedBlocks)
            {
                if (block.name == (prefab.name + "(Clone)"))
                {
                        found = prefab;
                        break;
                }
            }

        // With no matching prefab, both lists are logged and no count changes.
        if (found == null)
        {
            foreach (WorldGridBlock prefab in m_removedBlocks)
            {
                Debug.Log("Removed =  " + prefab.name);
            }
            foreach (WorldGridBlock prefab in m_blocks)
            {
                Debug.Log("Available =  " + prefab.name);
            }
        }
        else
        {
            // A prefab at 0 goes back into m_blocks before its count is raised, so it can be
            // placed again.
            int numRemaining = m_blocksToNumRemaining[found];

            if (numRemaining == 0)
            {
                //put it back in
                m_blocks.Add(found);
                m_removedBlocks.Remove(found);
            }

            m_blocksToNumRemaining[found] = numRemaining + 1;
        }

        // Destroyed immediately so the grid and later searches no longer see it.
        DestroyImmediate(block.gameObject);
    }

    /// <summary>
    /// Writes blockIndex into every grid cell the block's spec covers, offset by the block's world
    /// grid coordinates; layers are first set to World throughout.
    /// </summary>
    private void AddBlockToGrid(GameObject blockGameObj, byte blockIndex)
    {
        GameObjectUtils.SetDefaultLayersRecursive(blockGameObj.transform, LayerMask.NameToLayer("World"));
        WorldGridBlock block = blockGameObj.GetComponent<WorldGridBlock>();

        WorldGridBlockSpec spec = block.m_spec;
        Coords baseCoords = block.GetWorldCoords();

        Coords runningCoords = new Coords(0, 0);

        foreach (Coords blockCoords in spec.m_gridSpaceBlocks)
        {
            runningCoords.m_x = baseCoords.m_x + blockCoords.m_x;
            runningCoords.m_z = baseCoords.m_z + blockCoords.m_z;

            // No bounds check here; callers place blocks only where CanFit has passed.
            m_worldGrid.m_gridToBlockIndex[runningCoords.m_x, runningCoords.m_z] = blockIndex;
        }
    }

    /// <summary>
    /// Writes 255 into every cell the block covered, undoing AddBlockToGrid.
    /// </summary>
    private void RemoveBlockFromGrid(GameObject blockGameObj)
    {
        WorldGridBlock block = blockGameObj.GetComponent<WorldGridBlock>();

        WorldGridBlockSpec spec = block.m_spec;
        Coords baseCoords = block.GetWorldCoords();

        Coords runningCoords = new Coords(0, 0);

        foreach (Coords blockCoords in spec.m_gridSpaceBlocks)
        {
            runningCoords.m_x = baseCoords.m_x + blockCoords.m_x;
            runningCoords.m_z = baseCoords.m_z + blockCoords.m_z;

            m_worldGrid.m_gridToBlockIndex[runningCoords.m_x, runningCoords.m_z] = 255;
        }

    }

    /// <summary>
    /// True if any cell in the width by height rectangle starting at the base cell is free; no
    /// bounds check is made.
    /// </summary>
    private bool IsASpaceFreeInRange(int baseColumn, int baseRow, int width, int height)
    {
        for (int column = baseColumn; column < baseColumn + width; column++)
        {
            for (int row = baseRow; row < baseRow + height; row++)
            {
                if( m_worldGrid.IsGridSpaceFree( column, row ) )
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Writes value into every cell of the rectangle; used to mark ground plane footprints.
    /// </summary>
    private void FillGrid(int baseColumn, int baseRow, int width, int height, byte value)
    {
        for (int column = baseColumn; column < baseColumn + width; column++)
        {
            for (int row = baseRow; row < baseRow + height; row++)
            {
                m_worldGrid.m_gridToBlockIndex[column, row] = value;
            }
        }
    }

    /// <summary>
    /// A block fits when each cell its spec covers, offset by the base cell, lies inside the grid
    /// and is free; the first failing cell returns false.
    /// </summary>
    private bool CanFit(int baseColumn, int baseRow, WorldGridBlock block)
    {
        // need to check each grid space block of the type
        WorldGridBlockSpec spec = block.m_spec;
        foreach (Coords queryBlock in spec.m_gridSpaceBlocks)
        {
            int row = queryBlock.m_z + baseRow;
            if (row >= m_levelSpec.m_gridRows || row < 0)
            {
                return false;
            }

            int column = queryBlock.m_x + baseColumn;
            if (column >= m_levelSpec.m_gridColumns || column < 0)
            {
                return false;
            }

            if (!m_worldGrid.IsGridSpaceFree(column, row))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Since the first block created is only ever added to the block list it needs to be seeded
    /// since it cant be one with access to the whole grid
    /// </summary>
    public void CreateStartingBlock(bool useSpawnBlocks)
    {
        // With spawn blocks, a random spawn prefab is placed at the grid centre, given a
        // PlayerSpawnBlock component if it lacks one, and registered as a player spawn block.
        if (useSpawnBlocks)
        {
            int blockIndex = UnityEngine.Random.Range(0, m_spawnBlocks.Count);

            // Spawn-block placement reads the grid size from the WorldGrid; the other branch reads
            // it from the LevelSpec.
            GameObject blockGameObj = InstantiateBlock(m_spawnBlocks[blockIndex], new Coords(m_worldGrid.GetNumColumns() / 2, m_worldGrid.GetNumRows() / 2), true);
            if (blockGameObj.GetComponent<PlayerSpawnBlock>() == null)
            {
                blockGameObj.AddComponent<PlayerSpawnBlock>();
            }

            // player spawn block now needs to be seeded!!
            m_worldGrid.m_playerSpawnBlocks.Add(blockGameObj.GetComponent<WorldGridBlock>());
        }
        else
        {
            // Otherwise a random general room is placed at the centre and not registered as a
            // spawn.
            int blockIndex = UnityEngine.Random.Range(0, m_blocks.Count);
            InstantiateBlock(m_blocks[blockIndex], new Coords(m_levelSpec.m_gridColumns / 2, m_levelSpec.m_gridRows / 2), true);
        }
    }

    #region Logic for generating modes

    /// <summary>
    /// Grows the level by building on random open exits until the room count is reached or no exits
    /// remain.
    /// </summary>
    private void SpawnRoomsRandomly()
    {
        m_availableExits.Clear();

        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            AddAvailableExits(block, m_availableExits);
        }

        // Each tried exit is removed whether or not a room fitted, so the loop ends.
        while (m_worldGrid.GetNumBlocks() < m_levelSpec.m_numRooms && m_availableExits.Count > 0)
        {
            // rand a block
            int blockToBuildOn = UnityEngine.Random.Range(0, m_availableExits.Count);
            WorldGridBlock newBlock = CreateBlockOnExit(m_blocks, m_availableExits[blockToBuildOn]);
            // A new room's open exits join the pool, which is how the layout spreads outward.
            m_availableExits.RemoveAt(blockToBuildOn);

            if (newBlock != null)
            {
                AddAvailableExits(newBlock, m_availableExits);
            }
        }
    }

    /// <summary>
    /// Grows rooms from random exits, as SpawnRoomsRandomly does, but stops once enough ZomPods are
    /// placed, putting pods on markers in each new room.
    /// </summary>
    private void SpawnRoomsForExterminate()
    {
        m_availableExits.Clear();

        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            AddAvailableExits(block, m_availableExits);
        }

        GameObject controllerGameObject = new GameObject("ZomPodController");
        // Pods are parented to this controller, which is attached to the grid and given a
        // ZomPodController after placement.
        GameObject zompodPrefab = Resources.Load("ZomPod/ZomPod", typeof(GameObject)) as GameObject;

        // spawn simple rooms until we have enough
        int numPods = m_levelSpec.m_numPodsToSpawn;
        int createdPods = 0;

        // Setup the bias
        List< Vector3 > zomPodBiasPoints = new List< Vector3>(64);
        // Bias points start with the first player spawn block's position; each pod adds its own,
        // so markers are scored against the nearest existing pod or the spawn.
        zomPodBiasPoints.Add( m_worldGrid.m_playerSpawnBlocks[0].transform.position );

        while (createdPods < numPods && m_availableExits.Count > 0)
        {
            int blockToBuildOn = UnityEngine.Random.Range(0, m_availableExits.Count);
            WorldGridBlock newBlock = CreateBlockOnExit( m_blocks, m_availableExits[blockToBuildOn] );
            m_availableExits.RemoveAt(blockToBuildOn);

            if (newBlock != null)
            {
                AddAvailableExits(newBlock, m_availableExits);

                // create points in each block
                List<ZomPodMarker> zpMarker = new List<ZomPodMarker>( newBlock.GetComponentsInChildren<ZomPodMarker>( true ) );
                // Per-room cap: the spec's maximum divided by pod spread (floored at 0.1), rounded
                // up and capped by the marker count. Example: maximum 2 and spread 0.5 give 4,
                // then 3 if the room has 3 markers; a spread of 0 divides by 0.1.
                int maxAllowed = Mathf.CeilToInt( newBlock.m_spec.m_maxNumZomPodsInRoom / Mathf.Max( m_levelSpec.m_podSpread, 0.1f ) );
                maxAllowed = Mathf.Min( zpMarker.Count, maxAllowed );

                while (createdPods < numPods && maxAllowed > 0 && zpMarker.Count > 0 )
                {
                    // Markers are re-scored before each pick because the pod just placed moved the
                    // bias points.
                    SortZompodMarkers( ref zpMarker, ref zomPodBiasPoints );

                    // pick the first item then remove it
                    Transform markerTransform = zpMarker[0].transform;
                    zpMarker.RemoveAt( 0 );

                    // confirm for despawning
                    GameObject pod = Instantiate(zompodPrefab, markerTransform.position, markerTransform.rotation) as GameObject;
                    // The pod takes the marker's world scale.
                    pod.transform.localScale = markerTransform.lossyScale;

                    pod.transform.parent = controllerGameObject.transform;
                    pod.name = pod.name + createdPods;
                    createdPods++;
                    maxAllowed--;
                    zomPodBiasPoints.Add( markerTransform.position );
                }
            }
        }

        controllerGameObject.transform.parent = m_worldGrid.transform;
        controllerGameObject.AddComponent(typeof(ZomPodController));
    }

    /// <summary>
    /// Scores every marker against the bias points, then sorts with ZomPodMarker.Sort; the caller
    /// takes the first entry.
    /// </summary>
    private void SortZompodMarkers( ref List< ZomPodMarker > zompodMarkers, ref List< Vector3 > zomPodBiasPoints )
    {
        foreach (ZomPodMarker zompodMarker in zompodMarkers)
        {
            zompodMarker.m_sortScore = ScoreZomPodMarker( zompodMarker.transform.position, ref zomPodBiasPoints);
        }

        zompodMarkers.Sort(ZomPodMarker.Sort);
    }

    /// <summary>
    /// Scores a marker by its distance to the nearest bias point. Example with a band of 60 to 120:
    /// at 90 it scores a random 2 to 10; at 35 it scores InverseLerp(10,60,35) × 0.5 = 0.25; at 180
    /// it scores InverseLerp(120,240,180) = 0.5. A distance exactly at 60 or 120 falls to the last
    /// formula.
    /// </summary>
    private float ScoreZomPodMarker( Vector3 markerPosition, ref List< Vector3 > zomPodBiasPoints )
    {
        // Find the closest bias point and clamp the squared distance to a small minimum
        float shortestDistSq = float.MaxValue;
        for( int i = 0; i < zomPodBiasPoints.Count; ++i )
        {
            float sqrdDist = (markerPosition - zomPodBiasPoints[i]).sqrMagnitude;
            if( sqrdDist < shortestDistSq )
            {
                shortestDistSq = sqrdDist;
            }
        }
        // The 0.1 floor keeps the square root away from zero.
        shortestDistSq = Mathf.Max( shortestDistSq, 0.1f );

        float realDist = Mathf.Sqrt(shortestDistSq);

        // just to make things readable pull these out locally
        float minDist = m_minDistanceBetweenPods;
        float maxDist = m_maxDistanceBetweenPods;

        // We are within max dist and above min dist
        if( realDist < maxDist && realDist > minDist )
        {
            return UnityEngine.Random.Range( 2.0f, 10.0f );
        }
        
        // Too close
        if( realDist < minDist )
        {
            // inverse lerp from min to 0 	
            return Mathf.InverseLerp( 10, minDist, realDist ) * 0.5f;
        }

        // Too far
        return Mathf.InverseLerp( maxDist, maxDist * 2, realDist );
    }

    /// <summary>
    /// Builds a chain of up to 16 rooms from the first block towards the objective distance, using
    /// only prefabs with more than one exit so the chain can continue, and returns the exit where
    /// the objective should go.
    /// </summary>
    private ExitID SpawnRoomsForLinearMap()
    {
        WorldGridBlock startBlock = m_worldGrid.m_blocks[0];

        List<WorldGridBlock> blocks = new List<WorldGridBlock>(m_blocks.Count);
        foreach (WorldGridBlock block in m_blocks)
        {
            if (block.GetNumExits() > 1)
                blocks.Add(block);
        }

        ExitID exitIdAtObjectiveDistance;
        SpawnLinearRoomsForDistance( startBlock, blocks, m_levelSpec.m_objectiveDistance, 16, out exitIdAtObjectiveDistance );

        return exitIdAtObjectiveDistance;
    }

    /// <summary>
    /// Exact name lookup in m_blocks, then in m_spawnBlocks; a prefab that has hit its limit is in
    /// neither, so it is not found and null is returned.
    /// </summary>
    private WorldGridBlock FindBlockWithName( string blockName )
    {   
        foreach( WorldGridBlock block in m_blocks )
        {
            if( block.name == blockName )
            {
                return block;
            }
        }

        foreach( WorldGridBlock block in m_spawnBlocks )
        {
            if( block.name == blockName )
            {
                return block;
            }
        }

        Debug.LogError( "Failed to find room - " + blockName );
        return null;
    }

    /// <summary>
    /// Places the named prefab with a chosen entrance on a given parent exit; placement depends
    /// only on CanFit.
    /// </summary>
    private WorldGridBlock AddBlockToExit( string blockNameToAdd, int entraceIndex, WorldGridBlock parentBlock, int parentExitIndex )
    {
        return CreateBlockOnExit( FindBlockWithName( blockNameToAdd ), entraceIndex, parentBlock, parentExitIndex );
    }

    /// <summary>
    /// Places the named prefab on one given parent exit, choosing any entrance that matches.
    /// </summary>
    private WorldGridBlock AddBlockToExit(string blockNameToAdd,  WorldGridBlock parentBlock, int parentExitIndex)
    {
        List < WorldGridBlock > blockToAdd = new List< WorldGridBlock >(1);
        blockToAdd.Add( FindBlockWithName( blockNameToAdd ) );
        return CreateBlockOnExit( blockToAdd, new ExitID( parentBlock, parentExitIndex ) );
    }

    /// <summary>
    /// Places the named prefab on any open exit of the parent; this clears and refills the shared
    /// m_availableExits.
    /// </summary>
    private WorldGridBlock AddBlockToAnyExit( string blockNameToAdd, WorldGridBlock parentBlock )
    {
        List<WorldGridBlock> blockToAdd = new List<WorldGridBlock>(1);
        blockToAdd.Add(FindBlockWithName(blockNameToAdd));

        m_availableExits.Clear();
        AddAvailableExits(parentBlock, m_availableExits);

        int usedIndex;
        return CreateBlockOnRandomExit(blockToAdd, m_availableExits, out usedIndex);
    }

    /// <summary>
    /// Builds a fixed chain of named rooms for the tutorial, each attached to any open exit of the
    /// room before it, with enemy spawn blocks on the open exits of the spawning room.
    /// </summary>
    private void SpawnRoomsForTutorial()
    {
        WorldGridBlock blockPrefab = FindBlockWithName( "Prison_Room_06" );
        GameObject blockGameObj = InstantiateBlock(blockPrefab, new Coords(m_levelSpec.m_gridColumns / 2, m_levelSpec.m_gridRows / 2), true);

        // The player spawn point is created by hand at a fixed local offset inside the first room.
        GameObject playerSpawn = new GameObject( "SpawnPoint" );
        playerSpawn.AddComponent< PlayerSpawnPoint >();
        playerSpawn.transform.parent = blockGameObj.transform;
        playerSpawn.transform.localPosition = new Vector3( 31, 0.0f, 23);


        // player spawn block now needs to be seeded!!
        WorldGridBlock startBlock = blockGameObj.GetComponent<WorldGridBlock>();
        m_worldGrid.m_playerSpawnBlocks.Add(startBlock);

        // Each AddBlockToAnyExit result feeds the next call, so if any named room fails to fit,
        // the next call receives null.
        WorldGridBlock firstBlock = AddBlockToAnyExit("Prison_Room_10", startBlock);
        firstBlock.OverrideMaxNumEnemies(0);

        // The spawning room is kept in activeBlock so spawners can be added to its exits after the
        // chain is complete.
        WorldGridBlock activeBlock = firstBlock = AddBlockToAnyExit("Tutorial_SpawningRoom", firstBlock);
        firstBlock.OverrideMaxNumEnemies(4);
        // end of first block

        firstBlock = AddBlockToAnyExit("Prison_Room_11", firstBlock);
        firstBlock.OverrideMaxNumEnemies(4);

        // second block
        firstBlock = AddBlockToAnyExit("Prison_Room_09", firstBlock);
        firstBlock.OverrideMaxNumEnemies(0);

        // third block
        firstBlock = AddBlockToAnyExit("Prison_Room_05", firstBlock);
        firstBlock = AddBlockToAnyExit("Prison_Room_02", firstBlock);

        // last block
        firstBlock = AddBlockToAnyExit("Prison_StartRoom", firstBlock);

        // remove the start block so you dont spawn in the extraction block
        m_worldGrid.m_playerSpawnBlocks.Remove(firstBlock);

        // spawn enemies at the exits of the spawning room
        m_availableExits.Clear();
        // Exits of the spawning room still open after the chain was built get enemy spawn blocks.
        AddAvailableExits(activeBlock, m_availableExits);

        for (int i = 0; i < m_availableExits.Count; i++)
        {
            WorldGridBlock spawnBlock = CreateBlockOnExit(m_enemySpawnBlocks, m_availableExits[i]);
            if (spawnBlock != null)
            {
                m_worldGrid.m_enemySpawnBlocks.Add(spawnBlock);
                EnemySpawner spawner = spawnBlock.GetComponentInChildren<EnemySpawner>();
                // Spawners face back into the room, opposite to the exit direction.
                spawner.SetDirection(m_availableExits[i].GetWorldExitDirection() * -1.0f);
            }
        }
    }

    /// <summary>
    /// Places a fixed start room at the centre and an office room with no enemies on one exit, then
    /// puts enemy spawn blocks on every other open exit of the start room.
    /// </summary>
    private void SpawnRoomsForBoss()
    {
        WorldGridBlock blockPrefab = FindBlockWithName("Prison_Room_02");
        GameObject blockGameObj = InstantiateBlock(blockPrefab,
                new Coords(m_levelSpec.m_gridColumns / 2, m_levelSpec.m_gridRows / 2), true);

        WorldGridBlock startBlock = blockGameObj.GetComponent<WorldGridBlock>();

        WorldGridBlock activeBlock = AddBlockToAnyExit("Prison_Office", startBlock);
        activeBlock.OverrideMaxNumEnemies(0);
        // The list is rebuilt after the office is attached, so its exit is no longer open.
        m_availableExits.Clear();
        AddAvailableExits(startBlock, m_availableExits);

        for (int i = 0; i < m_availableExits.Count; i++)
        {
            WorldGridBlock spawnBlock = CreateBlockOnExit(m_enemySpawnBlocks, m_availableExits[i]);
            if (spawnBlock != null)
            {
                m_worldGrid.m_enemySpawnBlocks.Add(spawnBlock);
                EnemySpawner spawner = spawnBlock.GetComponentInChildren<EnemySpawner>();
                spawner.SetDirection(m_availableExits[i].GetWorldExitDirection() * -1.0f);
            }
        }
    }

    /// <summary>
    /// Attaches 1 to 3 enemy spawn blocks to random exits of the first block, depending on
    /// progression, and builds normal rooms on the rest. Example: progression 0.5 gives 2 spawners
    /// and 0.8 gives 3.
    /// </summary>
    private void SpawnRoomsForReinforcement()
    {
        WorldGridBlock startBlock = m_worldGrid.m_blocks[0];
        m_availableExits.Clear();
        AddAvailableExits(startBlock, m_availableExits);

        int numToSpawnerToCreate = 1;

        if (m_levelSpec.m_progressionLevel > 0.7f)
        {
            numToSpawnerToCreate = 3;
        }
        else if (m_levelSpec.m_progressionLevel > 0.3f)
        {
            numToSpawnerToCreate = 2;
        }

        // Each attempt uses up one exit and one spawner count, even if no spawn block fitted.
        while (numToSpawnerToCreate > 0 && m_availableExits.Count > 0)
        {
            int exitIndex = UnityEngine.Random.Range(0, m_availableExits.Count);
            WorldGridBlock spawnerBlock = CreateBlockOnExit(m_enemySpawnBlocks, m_availableExits[exitIndex]);
            if (spawnerBlock != null)
            {
                m_worldGrid.m_enemySpawnBlocks.Add( spawnerBlock );

                EnemySpawner spawner = spawnerBlock.GetComponentInChildren<EnemySpawner>();

                spawner.SetDirection( m_availableExits[exitIndex].GetWorldExitDirection() * -1.0f );
            }
            m_availableExits.RemoveAt( exitIndex );

            numToSpawnerToCreate--;
        }

        // fill remainin slots with blocks
        for (int i = 0; i < m_availableExits.Count; i++)
        {
            // Every remaining exit of the start block gets a general room where one fits.
            WorldGridBlock block = CreateBlockOnExit( m_blocks, m_availableExits[i] );
        }
    }

    /// <summary>
    /// Grows linear chains from random existing rooms and ends each with a civilian hideout near
    /// the objective distance, until there are enough hideouts, the room budget is used up, or 50
    /// attempts have failed.
    /// </summary>
    private void SpawnRoomsForSearchAndRescue()
    {       
        // calcualte end point first
        List< WorldGridBlock > potentialHideouts = new List< WorldGridBlock >(32);
        // Hideout candidates are rooms able to act as hideouts plus the dedicated rescue rooms.
        foreach (WorldGridBlock roomPrefab in m_blocks)
        {
            if (roomPrefab.m_spec.m_canBeUsedAsCivilianHideout)
            {
                potentialHideouts.Add(roomPrefab);
            }
        }

        // add in rescue blocks
        foreach (WorldGridBlock roomPrefab in m_rescueBlocks)
        {
            potentialHideouts.Add(roomPrefab);
        }

        List<WorldGridBlock> allowableEndBlocks = new List<WorldGridBlock>(32);
        List<WorldGridBlock> potentialLinearBlocks = new List<WorldGridBlock>(m_blocks.Count);

        // Room budget left for chains; it is recalculated after every attempt from the rooms
        // actually placed.
        int numEnddBlocksToSpawn = m_levelSpec.m_numRooms;
        int numFailedAttempts = 0;
        while (m_worldGrid.m_civilianHideouts.Count < m_levelSpec.m_numCivilians && numEnddBlocksToSpawn > 0 && numFailedAttempts < 50)
        {   
            // The chain starts from a random room that is not already a hideout.
            WorldGridBlock startBlock = m_worldGrid.m_blocks[UnityEngine.Random.Range(0, m_worldGrid.m_blocks.Count)];
            while (m_worldGrid.m_civilianHideouts.Contains(startBlock) )
            {
                startBlock = m_worldGrid.m_blocks[UnityEngine.Random.Range(0, m_worldGrid.m_blocks.Count)];
            }

            potentialLinearBlocks.Clear();
            foreach (WorldGridBlock roomPrefab in m_blocks)
            {
                if (roomPrefab.GetNumExits() > 1)
                    potentialLinearBlocks.Add(roomPrefab);
            }

            allowableEndBlocks.Clear();

            // The chain only has to cover what is left of the objective distance after the start
            // room's own distance from the spawn block.
            float distToTravelFromEnd = m_levelSpec.m_objectiveDistance - m_worldGrid.GetDistanceFromSpawnBlock(startBlock);

            ExitID objectDistanceExitID;
            WorldGridBlock lastBlock = null;

            // allowableEndBlocks collects every room this chain creates, so a failed attempt can
            // remove them.
            WorldGridBlock lastTemplateBlock = SpawnLinearRoomsForDistance( startBlock, potentialLinearBlocks, ref allowableEndBlocks, distToTravelFromEnd, numEnddBlocksToSpawn, out objectDistanceExitID );         
            
            // there is a valid block at the object distance so try to create an object there
            if( lastTemplateBlock != null )            
            {
                // The hideout is tried first on the exit chosen at the objective distance.
                lastBlock = CreateBlockOnExit( potentialHideouts, objectDistanceExitID );

                if (lastBlock == null)
                {
                    // Try to create a block on all the other exits
                    m_availableExits.Clear();
                    AddAvailableExits(lastTemplateBlock, m_availableExits);

                    // With hideouts already placed, the last room's exits are tried in order of
                    // how far their nearest-hideout value strays from the objective distance,
                    // largest difference first; otherwise a random exit is used.
                    if( m_worldGrid.m_civilianHideouts.Count > 0 )
                    {
                        // sort exits based upon how far the clostest civilian is to the game distance it should be
                        m_availableExits.Sort(delegate(ExitID exitA, ExitID exitB)
                        {
                            float distA = GetClostestDistanceSqToCivilianHideOut(exitA.GetWorldPosition());
                            float distB = GetClostestDistanceSqToCivilianHideOut(exitB.GetWorldPosition());

                            float distAhalf = Mathf.Abs(distA - m_levelSpec.m_objectiveDistance);
                            float distBhalf = Mathf.Abs(distB - m_levelSpec.m_objectiveDistance);

                            if (distAhalf > distBhalf)
                            {
                                return -1;
                            }
                            if (distAhalf < distBhalf)
                            {
                                return 1;
                            }

                            return 0;
                        });
                        // Each exit is tried in turn and removed once tried.
                        while( lastBlock == null && m_availableExits.Count > 0 )
                        {
                            lastBlock = CreateBlockOnExit(potentialHideouts, m_availableExits[0]);
                            m_availableExits.RemoveAt(0);
                        }
                    }
                    else
                    {
                        int usedExitIndex;
                        lastBlock = CreateBlockOnRandomExit( potentialHideouts, m_availableExits, out usedExitIndex );
                    }
                }
            }

            // On failure every room from this attempt is destroyed, giving back its limit use and
            // grid cells before the failure count rises.
            if( lastBlock != null )
            {
                m_worldGrid.m_civilianHideouts.Add( lastBlock );
            }
            else
            {
                // clean up any created blocks
                foreach( WorldGridBlock block in allowableEndBlocks )
                {
                    DestroyBlock( block );
                }
                numFailedAttempts++;
            }

            numEnddBlocksToSpawn = m_levelSpec.m_numRooms - m_worldGrid.m_blocks.Count;

        }
    }

    /// <summary>
    /// Squared distance from the position to the nearest hideout's origin; with no hideouts it
    /// returns float.MaxValue.
    /// </summary>
    private float GetClostestDistanceSqToCivilianHideOut( Vector3 position )
    {
        float shortestDistSq = float.MaxValue;

        foreach (WorldGridBlock civHideout in m_worldGrid.m_civilianHideouts)
        {
            float sqrdDist = (civHideout.transform.position - position).sqrMagnitude;
            if (sqrdDist < shortestDistSq)
            {
                shortestDistSq = sqrdDist;
            }
        }

        return shortestDistSq;
    }

    /// <summary>
    /// Builds chains from the spawn block and puts a repairable in a room with a marker at each
    /// chain's end until enough repairables exist, then matches exits and sets up enemy spawners
    /// for each repairable.
    /// </summary>
    private void SpawnRoomsForSearchAndRepair()
    {
        m_blockForRepairable.Clear();

        #region list of rooms with sentry markers
        // Prefabs with a repairable marker; only these can host the repairable.
        List< WorldGridBlock > blocksWithSentryMarker = new List<WorldGridBlock>(16);
        foreach( WorldGridBlock block in m_blocks )
        {
            if( block.GetComponentInChildren<RepairableObjectMarker>() != null )
            {
                blocksWithSentryMarker.Add( block );
            }
        }

        #endregion list of rooms with sentry markers

        #region list of room templates for building on a number of exits

        // Chain prefabs with 2 or 3 exits, so the chain keeps going without branching widely.
        List<WorldGridBlock> linearBlocks = new List<WorldGridBlock>(16);
        foreach( WorldGridBlock block in m_blocks )
        {
            if( block.GetNumExits() < 4 && block.GetNumExits() > 1 )
            {
                linearBlocks.Add( block );
            }
        }
        #endregion list of room templates for building on a number of exits

        // build things
        while (m_worldGrid.m_objectsToRepair.Count < m_levelSpec.m_numObjectsToRepair)
        {
            ExitID objectDistanceExitID;
            // Chains of up to 4 rooms from the first player spawn block; a null result means no
            // exit was left at the end, and generation stops early.
            WorldGridBlock objectDistanceBlock = SpawnLinearRoomsForDistance( m_worldGrid.m_playerSpawnBlocks[0], linearBlocks, 
                                                                              m_levelSpec.m_objectiveDistance, 4, out objectDistanceExitID );
            if( objectDistanceBlock == null )
            {
                Debug.LogWarning( "Failed to create a repair block" );
                return;
            }
            WorldGridBlock objectSpawnBlock = null;

            // make object
            if( objectDistanceBlock.GetComponentInChildren< RepairableObjectMarker >() != null && m_worldGrid.IsPlayerSpawnBlock( objectDistanceBlock ) == false )
            {
                // The end room is used directly when it has a marker and is not the player spawn
                // block.
                objectSpawnBlock = objectDistanceBlock;
            }
            else
            {
                // Otherwise a marker room is built on any open exit of the end room; if none fits,
                // generation stops.
                m_availableExits.Clear();
                AddAvailableExits(objectDistanceBlock, m_availableExits);

                // try other exits on the object block else move on for another type bite of the cherry
                int irrelevantTracker;
                objectSpawnBlock = CreateBlockOnRandomExit(blocksWithSentryMarker, m_availableExits, out irrelevantTracker);

                if( objectSpawnBlock == null )
                {
                    Debug.LogWarning( "Failed to create a repair block" );
                    return;
                }
            }

            // Records the repairable and its room in m_blockForRepairable for the spawner pass
            // below.
            CreateObjectToRepair( objectSpawnBlock );
        }

        // Exits are matched before spawners are set up, so rooms placed side by side count as
        // connected when CreateSpawnsForRepairable walks them.
        MatchUpExits( );
        foreach( KeyValuePair< RepairableObject, WorldGridBlock > repairGroup in m_blockForRepairable )
        {
            CreateSpawnsForRepairable( repairGroup.Key, repairGroup.Value );
        }
    }

    /// <summary>
    /// Overload for callers that do not need the list of created rooms.
    /// </summary>
    private WorldGridBlock SpawnLinearRoomsForDistance( WorldGridBlock startBlock, List< WorldGridBlock >templateBlocks, 
                                                             float distance, int maxNumBlocks, out ExitID exitIDAtDistance )
    {
        List< WorldGridBlock > ignored = new List<WorldGridBlock>(32);
        return SpawnLinearRoomsForDistance( startBlock, templateBlocks, ref ignored, distance, maxNumBlocks, out exitIDAtDistance );
    }

    private WorldGridBlock SpawnLinearRoomsForDistance(WorldGridBlock startBlock, List<WorldGridBlock> templateBlocks,
                                                             ref List< WorldGridBlock > createdBlocks, float totalDistanceRequired, 
                                                             int maxNumBlocks, out ExitID exitIDAtDistance)
    {
        // With no templates nothing is built: the start block is returned with a null exit.
        if (templateBlocks.Count == 0)
        {
            exitIDAtDistance = null;
            return startBlock;
        }

        WorldGridBlock activeBlock = startBlock;
        float distanceSoFar = 0.0f;

        Vector3 currentPosition = startBlock.transform.position;
        // ok spawn new blocks for us to travel down
        for( int blocksTried = 0; ( distanceSoFar < totalDistanceRequired ) && (blocksTried < maxNumBlocks ); blocksTried++ )
        {
            // Each step works on the active room's open exits, kept in the shared
            // m_availableExits.
            m_availableExits.Clear();
            AddAvailableExits(activeBlock, m_availableExits);

            // override the gap creation for the start
            if ( !m_worldGrid.IsPlayerSpawnBlock( activeBlock ) )
            {
                // check emdblock exits for closest exit distance and then force the creation of this block hence min range being < 1
                exitIDAtDistance = null;
                // Exits of width 1 are compared by straight-line distance from the last used exit.
                // Once one exit lies beyond the distance still needed, closestDistanceSoFar
                // becomes the needed distance minus its distance, a negative number, so no later
                // exit can pass the test and the first such exit in list order is returned.
                float closestDistanceSoFar = float.MaxValue;
                // Distance still to cover before the objective point.
                float dstToCompleteDist = totalDistanceRequired - distanceSoFar;

                foreach (ExitID exitID in m_availableExits)
                {
                    if (exitID.m_owningBlock.GetExitWidth(exitID.m_exitIndex) != 1)
                        continue;
                    Vector3 exitPosition = exitID.GetWorldPosition();
                    float dist = (exitPosition - currentPosition).magnitude;
            
                    if (dist > dstToCompleteDist && dist < closestDistanceSoFar)
                    {
                        exitIDAtDistance = exitID;
                        closestDistanceSoFar = dstToCompleteDist - dist;
                    }
                }

                if (exitIDAtDistance != null)
                {
                    // were done
                    return activeBlock;
                }
            }

            int exitUsed;
            // Otherwise the chain grows by a random template on a random open exit; a dead end
            // stops the loop.
            WorldGridBlock newBlock = CreateBlockOnRandomExit(templateBlocks, m_availableExits, out exitUsed);
            if (newBlock == null)
            {
                // Break out - hit a dead end or too many nulls
                break;
            }

            // Every room created is reported back so the caller can remove the chain.
            createdBlocks.Add( newBlock );

            // add the distance betwee current point and last to the distance travelled
            Vector3 exitPos = m_availableExits[exitUsed].GetWorldPosition();

            // The first hop is not counted, since currentPosition starts at the start room's
            // origin rather than at an exit. Example: used exits at 20 and 50 along a line give 30
            // after the second room.
            if( blocksTried > 0 )
            {
                distanceSoFar += (exitPos - currentPosition).magnitude;
            }

            // The exit just used becomes the point to measure from for the next room.
            currentPosition = exitPos;
            activeBlock = newBlock;
        }

        // Reached when the loop ends by distance, by the block cap or at a dead end; a random open
        // exit of the last room is then returned, or null when it has none.
        Debug.LogWarning("Failed to create rooms for distance " + distanceSoFar + "m out of the " + totalDistanceRequired + "m desired");

        // cant no spawn one at the distance so pick a random bit
        m_availableExits.Clear();
        AddAvailableExits(activeBlock, m_availableExits);

        if (m_availableExits.Count == 0)
        {
            exitIDAtDistance = null;
            return null;
        }

        int usedExit = UnityEngine.Random.Range(0, m_availableExits.Count);
        exitIDAtDistance = m_availableExits[usedExit];

        return activeBlock;
    }

    /// <summary>
    /// Puts an escort end room on the chosen exit, or failing that on any open exit of the same
    /// room, and registers it; a null exit only logs a warning.
    /// </summary>
    private void CreateEscortBlock(ExitID bestExit)
    {
        if (bestExit == null || bestExit.m_owningBlock == null)
        {
            Debug.LogWarning("Failed to create escort block");
            return;
        }

        WorldGridBlock optimumBlock = bestExit.m_owningBlock;

        WorldGridBlock endBlock = CreateBlockOnExit(m_escortEndBlocks, bestExit);
        if (endBlock == null)
        {
            m_availableExits.Clear();
            AddAvailableExits(optimumBlock, m_availableExits);
            int exitUsed;
            endBlock = CreateBlockOnRandomExit(m_escortEndBlocks, m_availableExits, out exitUsed);
        }

        if (endBlock != null)
        {
            m_worldGrid.m_escortEndBlocks.Add(endBlock);
        }
    }

    private void CreateCivilianHideouts()
    {
        // With no civilians, no hideouts are built.
        if (m_levelSpec.m_numCivilians == 0)
        {
            return;
        }

        // Hideout candidates are rooms able to act as hideouts plus the rescue rooms.
        List<WorldGridBlock> hideoutBlocks = new List<WorldGridBlock>(32);

        // add possible civilian hiding blocks
        foreach (WorldGridBlock prefabBlocks in m_blocks)
        {
            if (prefabBlocks.m_spec.m_canBeUsedAsCivilianHideout)
            {
                hideoutBlocks.Add(prefabBlocks);
            }
        }

        // add in rescue blocks
        foreach (WorldGridBlock roomPrefab in m_rescueBlocks)
        {
            hideoutBlocks.Add(roomPrefab);
        }

        m_availableExits.Clear();
        // Exits of player spawn blocks are left out so that no hideout opens straight onto the
        // start.
        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            // make sure can't connect to player start
            if (!m_worldGrid.m_playerSpawnBlocks.Contains(block) )
            {
                AddAvailableExits(block, m_availableExits);
            }
        }

        // Exits are ordered so the ones farthest in total from the spawn blocks and from existing
        // hideouts come first.
        SortAvailableExitsForCivilianGeneration();
        while (m_worldGrid.m_civilianHideouts.Count < m_levelSpec.m_numCivilians && m_availableExits.Count > 0)
        {
            // One of the first two exits is picked at random; after a success the list is
            // re-sorted, since the new hideout changes every score.
            int index = UnityEngine.Random.Range( 0, Mathf.Min( m_availableExits.Count, 2 ) );
            WorldGridBlock newBlock = CreateBlockOnExit(hideoutBlocks, m_availableExits[index]);

            if (newBlock != null)
            {
                m_worldGrid.m_civilianHideouts.Add(newBlock);
                SortAvailableExitsForCivilianGeneration();
            }

            m_availableExits.RemoveAt(index);
        }

        // Not able to place enough civilians so use available space
        if (m_worldGrid.m_civilianHideouts.Count < m_levelSpec.m_numCivilians)
        {
            // Fallback when too few hideouts were built: existing rooms with civilian spawn points
            // or hideout capability are used, as long as no exit connects them to a player spawn
            // block.
            for (int i = 0; i < m_worldGrid.m_blocks.Count; i++)
            {
                WorldGridBlock block = m_worldGrid.m_blocks[i];
                if (block.m_spec.m_civilianSpawnPoints.Count > 0 || block.m_spec.m_canBeUsedAsCivilianHideout)
                {
                    if (!block.IsExitConnectedTo(m_worldGrid.m_playerSpawnBlocks))
                    {
                        m_worldGrid.m_civilianHideouts.Add(block);

                        if (m_worldGrid.m_civilianHideouts.Count == m_levelSpec.m_numCivilians)
                        {
                            return;
                        }
                    }
                }
            }
        }

        // Excess hideouts are removed at random until the count equals the civilian count.
        while( m_worldGrid.m_civilianHideouts.Count > m_levelSpec.m_numCivilians )
        {
            int indexToRemove = UnityEngine.Random.Range(0, m_worldGrid.m_civilianHideouts.Count);
            m_worldGrid.m_civilianHideouts.RemoveAt(indexToRemove);
        }
    }

    /// <summary>
    /// Sorts m_availableExits by CalculateExitScore against spawn block and hideout positions; the
    /// comparator returns -1 when A scores higher, so the highest totals come first.
    /// </summary>
    private void SortAvailableExitsForCivilianGeneration()
    {
        // Gather buildings we don't want civilians to be in - spawn, escort stop are important ones
        List<Vector3> points = new List<Vector3>(16);
        foreach (WorldGridBlock playerSpawn in m_worldGrid.m_playerSpawnBlocks)
        {
            points.Add(playerSpawn.transform.position);
        }

        foreach (WorldGridBlock civhideout in m_worldGrid.m_civilianHideouts)
        {
            points.Add(civhideout.transform.position);
        }

        // Sort so the exits furthest from the gathered points come first
        m_availableExits.Sort(
            delegate(ExitID a, ExitID b)
            {
                float difA = CalculateExitScore( a, points );
                float difB = CalculateExitScore( b, points );
                if ( difA < difB )
                {
                    return 1;
                }

                else if ( difB < difA )
                {
                    return -1;
                }

                return 0;
            });
    }

    /// <summary>
    /// Sum of straight-line distances from the exit's world position to each point; a larger sum
    /// means farther from all of them.
    /// </summary>
    private float CalculateExitScore( ExitID exit, List< Vector3 > points )
    {
        float score = 0.0f;
        Vector3 exitPosition = exit.m_owningBlock.GetWorldSpaceExitPosition(exit.m_exitIndex);
        foreach( Vector3 position in points )
        {
            score += (exitPosition - position ).magnitude;
        }

        return score;
    }

    /// <summary>
    /// Puts the sentry repairable on the block's best-scoring marker, parents it to the block, and
    /// registers it in the grid's repair list and in m_blockForRepairable.
    /// </summary>
    private void CreateObjectToRepair( WorldGridBlock parentBlock ) 
    {
        GameObject repairableSpec = Resources.Load("Gameplay/RepairableSentryGun", typeof(GameObject)) as GameObject;

        // The block must contain at least one marker, since the first entry is used without a
        // check.
        List< RepairableObjectMarker > markers = new List< RepairableObjectMarker >( parentBlock.GetComponentsInChildren<RepairableObjectMarker>() );
        // prioritise based on the exit positions
        SortPotentialRepairObjectMarkersForGeneration( markers, parentBlock );

        // Markers are ordered by CalculateRepairableMakerSpawnerScore summed over all the block's
        // exits, and the first is used.
        RepairableObjectMarker marker = markers[0];
        markers.RemoveAt( 0 );

        Vector3 position = marker.transform.position;

        GameObject repairableGameObj = Instantiate( repairableSpec, position, marker.transform.rotation ) as GameObject;
        repairableGameObj.transform.parent = parentBlock.transform;

        RepairableObject repairable = repairableGameObj.GetComponent<RepairableObject>();

        m_worldGrid.m_objectsToRepair.Add( repairable );
        m_blockForRepairable[ repairable ] = parentBlock;
    }

    /// <summary>
    /// Turns ZomPod markers between 35 and 55 units from the target into spawn candidates, then
    /// thins them so that nearby directions keep only one candidate.
    /// </summary>
    private List< PotentialSpawnLocation > GetPotentialSpawnLocations( Vector3 targetPosition, Collider targetCollider, ZomPodMarker[] zomPodMarkers )
    {
        List< PotentialSpawnLocation > potentialSpawns = new List< PotentialSpawnLocation >();

        foreach( ZomPodMarker marker in zomPodMarkers )
        {
            Vector3 dif = marker.transform.position - targetPosition;
            // Squared lengths are compared with the squared constants.
            if( dif.sqrMagnitude < MIN_DISTANCE_USE_ZOMPOD_AS_SPAWN_SQ )
            {
                continue;
            }

            if( dif.sqrMagnitude > MAX_DISTANCE_SPAWN_FROM_REPAIRABLE_SQ )
            {
                continue;
            }

            // Direction is the unit vector from target to marker; its candidates later always pass
            // the facing test in CanExitWorkForSpawner, since the dot product equals the distance.
            PotentialSpawnLocation loc = new PotentialSpawnLocation( marker.transform.position, dif.normalized, marker.transform );
            potentialSpawns.Add( loc );
            // Angle in the XZ plane, in degrees, used to compare directions around the target.
            loc.m_angle = Mathf.Atan2( dif.z, dif.x ) * Mathf.Rad2Deg;
            loc.m_distSq = dif.sqrMagnitude;
            loc.m_repairObjectCollider = targetCollider;
        }

        // sort the locations by distance so we can remove ones close together
        potentialSpawns.SortAscending( a => a.m_distSq );

        // Process the angles - if points are too close we only allow one spawn point from the close spawns
        potentialSpawns.RemoveAll( a => potentialSpawns.Find( b => b != a && 
                                                                   b.m_distSq < a.m_distSq &&
                                                                   Mathf.Abs( Mathf.DeltaAngle( a.m_angle, b.m_angle ) ) < ZOMPOD_AS_SPAWN_EXCLUSION_ANGLE &&
                                                                   ( b.HasLOS() || !a.HasLOS() ) ) != null );

        // A candidate is dropped when a nearer candidate lies within 40 degrees of it and either
        // that nearer one has line of sight or this one lacks it. Example: one at 50 units and 10
        // degrees and another at 40 units and 30 degrees differ by 20 degrees, so if the nearer
        // one has line of sight the farther one is dropped.
        return potentialSpawns;
    }

    /// <summary>
    /// Gathers spawners for one repairable: existing enemy spawn blocks on its room's exits first,
    /// then the best-scoring markers and open exits, and finally new rooms on unused exits when
    /// candidates run out.
    /// </summary>
    private void CreateSpawnsForRepairable( RepairableObject repairableObj, WorldGridBlock parentBlock )
    {
        // Every distance and score here is measured from the repairable's position.
        Vector3 humanPosition = repairableObj.transform.position;

        // The 1st step is always to find exits and clock with an array
        // we use the first non null hit as the built in spawn 

        // Get the information about the repairable we are interested in
        m_availableExits.Clear();
        AddAvailableExits(parentBlock, m_availableExits);

        // Connected exits leading into enemy spawn blocks are reused when they face away from the
        // repairable and lie within 400 units; the spawner faces back along the exit.
        for (int i = 0; i < parentBlock.GetNumExits(); i++)
        {
            if( parentBlock.IsExitConnected(i) )
            {
                WorldGridBlock connectedBlock = parentBlock.GetConnectedBlock(i);

                if (m_worldGrid.IsEnemySpawnBlock(connectedBlock))
                {
                    Vector3 exitDirection = parentBlock.GetExitDirectionVector(i);
                    if( CanExitWorkForSpawner( humanPosition, parentBlock.GetWorldSpaceExitPosition(i), exitDirection ) )
                    {
                        repairableObj.AddSpawner(connectedBlock.gameObject.GetComponentInChildren<EnemySpawner>(), exitDirection * -1.0f );
                    }
                }
            }
        }

        List< PotentialSpawnLocation > potentialSpawns = new List< PotentialSpawnLocation >();
        // The repairable's collider is handed to candidates for line-of-sight checks that ignore
        // the repairable itself.
        Collider repairObjectCollider = repairableObj.GetComponentInChildren< Collider >();

        // Gather up all the ZomPod Markers We have so can ensure we have distance created
        potentialSpawns.AddRange( GetPotentialSpawnLocations( humanPosition, repairObjectCollider, parentBlock.GetComponentsInChildren<ZomPodMarker>() ) );

        // Markers in the room and in every room connected to it are considered.
        for (int i = 0; i < parentBlock.GetNumExits(); i++)
        {
            if( parentBlock.IsExitConnected(i) )
            {
                WorldGridBlock connectedBlock = parentBlock.GetConnectedBlock(i);
                potentialSpawns.AddRange( GetPotentialSpawnLocations( humanPosition, repairObjectCollider, connectedBlock.GetComponentsInChildren<ZomPodMarker>() ) );
            }
        }

        m_availableExits.Clear();
        // Open exits within 55 units become exit candidates; a spawn block would be built on them.
        AddAvailableExits(parentBlock, m_availableExits);

        foreach (ExitID exit in m_availableExits)
        {
            Vector3 exitPosition = exit.GetWorldPosition();
            Vector3 exitPositionDif = exitPosition - humanPosition;
            if( exitPositionDif.sqrMagnitude > MAX_DISTANCE_SPAWN_FROM_REPAIRABLE_SQ )
            {
                continue;
            }

            PotentialSpawnLocation loc = new PotentialSpawnLocation( exitPosition, exit.GetWorldExitDirection(), exit );
            potentialSpawns.Add( loc );
        }

        // The farthest candidate distance becomes the scoring scale, so a clear line of sight is
        // worth as much as the greatest distance bonus. Example: farthest 50, a clear candidate 30
        // units away facing away scores 50 + 20 = 70.
        float farthestDstSq = 0.0f;
        foreach( PotentialSpawnLocation loc in potentialSpawns )
        {
            farthestDstSq = Mathf.Max( farthestDstSq, ( humanPosition - loc.m_position ).sqrMagnitude );
        }
        float farthesDst = Mathf.Sqrt( farthestDstSq );

        foreach( PotentialSpawnLocation loc in potentialSpawns )
        {
            loc.m_value = CalculateRepairableMakerSpawnerScore( humanPosition, loc.m_position, loc.m_direction, farthesDst );
        }

        // sort the list by value from highest to lowest
        potentialSpawns.SortDescending( a => a.m_value );

        // Store exits that couldnt be used - might try creating a block there later
        List < PotentialSpawnLocation > unusedExits = new List< PotentialSpawnLocation >();
        // Candidates are taken best first until 4 spawners exist or none are left.
        while (repairableObj.GetNumSpawners() < DESIRED_NUM_SPAWNERS_PER_REPAIRABLE && potentialSpawns.Count != 0 )
        {
            PotentialSpawnLocation spawnLoc = potentialSpawns.PopFront();

            if( spawnLoc.m_exitId != null )
            {
                // An exit candidate needs an enemy spawn block to fit there; if none fits, the
                // exit is kept for building a normal room later.
                WorldGridBlock spawnerBlock = CreateBlockOnExit( m_enemySpawnBlocks, spawnLoc.m_exitId );
                if( spawnerBlock != null )
                {
                    m_worldGrid.m_enemySpawnBlocks.Add( spawnerBlock );
                    repairableObj.AddSpawner( spawnerBlock.GetComponentInChildren<EnemySpawner>(), spawnLoc.m_direction * -1.0f );
                }
                else
                {
                    unusedExits.Add( spawnLoc );
                }
            }
            else
            {   
                // A marker candidate gets a new EnemySpawner child at the marker itself, flagged
                // as in open space.
                GameObject spawner = new GameObject( "EnemySpawner_ZompodMarker" );
                spawner.transform.parent = spawnLoc.m_parent;
                spawner.transform.localPosition = Vector3.zero;
                EnemySpawner enemySpawner = spawner.AddComponent< EnemySpawner >();
                enemySpawner.m_inOpenSpace = true;

                repairableObj.AddSpawner( enemySpawner, spawnLoc.m_direction * -1.0f );
            }

            // Only when no candidates remain: random unused exits within 50 units get a normal
            // room, whose nearest valid marker becomes a new candidate; the outer loop then tries
            // it.
            while (repairableObj.GetNumSpawners() < DESIRED_NUM_SPAWNERS_PER_REPAIRABLE && potentialSpawns.Count == 0 && unusedExits.Count > 0 )
            {
                PotentialSpawnLocation exitIdea = unusedExits.PopRandomElement();
                // An exit that is too far is dropped for good, since PopRandomElement has already
                // removed it.
                if( ( exitIdea.m_position - humanPosition ).sqrMagnitude > MAX_DISTANCE_CREATE_ROOM_ON_EXIT_FOR_MORE_SPAWNS_SQ )
                {
                    // skip too far away exit points
                    continue;
                }
                WorldGridBlock newBlock = CreateBlockOnExit( m_blocks,  exitIdea.m_exitId );
                if( newBlock != null )
                {
                    // Exits are matched again so the new room's other exits join neighbouring
                    // rooms.
                    MatchUpExits();
                    List< PotentialSpawnLocation > spawns = GetPotentialSpawnLocations( humanPosition, repairObjectCollider, 
                                                                                       newBlock.GetComponentsInChildren<ZomPodMarker>() );
                    if( spawns.Count > 0 )
                    {
                        potentialSpawns.Add( spawns[0] );
                    }
                }
            }
        }

    }

    /// <summary>
    /// Within 400 units and with the exit direction pointing away from the protected point,
    /// measured by a positive dot product with the vector from that point to the exit.
    /// </summary>
    private bool CanExitWorkForSpawner( Vector3 protectPosition, Vector3 exitPosition, Vector3 exitDirection )
    {
        Vector3 dif = exitPosition - protectPosition;
        return dif.sqrMagnitude < 400 * 400 && Vector3.Dot( exitDirection, dif ) > 0;
    }

    /// <summary>
    /// Scores a spawn spot for a protected point: maxDistance for a clear line, plus maxDistance
    /// minus the distance when the spot faces away and is within range. Example with 40: clear,
    /// facing away and 30 away gives 40 + 10 = 50.
    /// </summary>
    private float CalculateRepairableMakerSpawnerScore( Vector3 protectPosition, Vector3 exitPosition, Vector3 exitDirection, float maxDistance = 40 )
    {
        float score = 0.0f;

        Vector3 humanDif = protectPosition - exitPosition;
        float dif = humanDif.magnitude;

        // The sweep starts one unit back from the spot against its direction and runs the full
        // distance to the protected point with a 1-unit sphere.
        ray.origin = exitPosition - exitDirection;
        ray.direction = humanDif;

        if( ! Physics.SphereCast( ray, 1.0f, dif, LayerManager.m_aiWayPointSightLayers ))
        {
            score += maxDistance;
        }

        if( CanExitWorkForSpawner( protectPosition, exitPosition, exitDirection ) )
        {
            score += Mathf.Max( 0.0f, maxDistance - dif );
        }

        return score;
    }

    /// <summary>
    /// Shared by CalculateRepairableMakerSpawnerScore, which overwrites its origin and direction on
    /// every call.
    /// </summary>
    private Ray ray = new Ray();

    /// <summary>
    /// Reorders the exits in place by CalculateRepairableMakerSpawnerScore, highest first, with
    /// 1225 as the scale, so a clear line of sight outweighs any distance bonus.
    /// </summary>
    private void SortExitsForEnemySpawnBlocks( List< ExitID > availableExits, WorldGridBlock parentBlock, Vector3 proctectPosition )
    {
        List< ExitIndexToScore > storeScores = new List< ExitIndexToScore >( availableExits.Count );
        for( int spawnBlockIter = 0; spawnBlockIter < availableExits.Count; ++spawnBlockIter )
        {
            ExitIndexToScore exitScore = new ExitIndexToScore();
            exitScore.m_exitID = availableExits[ spawnBlockIter ];
            exitScore.m_score = CalculateRepairableMakerSpawnerScore( proctectPosition, exitScore.m_exitID.GetWorldPosition(),
                                                                exitScore.m_exitID.GetWorldExitDirection(), MIN_DISTANCE_USE_ZOMPOD_AS_SPAWN_SQ );
            storeScores.Add( exitScore );
        }

        // sort the exits by highest score first so we can use them in the calling function
        storeScores.SortDescending( a => a.m_score );

        // store the order into the list
        availableExits.Clear();
        // The caller's list is rewritten in the sorted order.
        foreach( ExitIndexToScore exitScore in storeScores )
        {
            availableExits.Add( exitScore.m_exitID );
        }
    }

    /// <summary>
    /// Each marker's score is the sum over all of the block's exits, connected or not, using the
    /// 1225 scale, so markers visible from more exits rank higher.
    /// </summary>
    private void SortPotentialRepairObjectMarkersForGeneration(List< RepairableObjectMarker > potentialMarkers, WorldGridBlock parentBlock)
    {
        foreach (RepairableObjectMarker marker in potentialMarkers)
        {
            marker.m_creationScore = 0.0f;

            for (int i = 0; i < parentBlock.GetNumExits(); i++)
            {
                Vector3 exitPosition = parentBlock.GetWorldSpaceExitPosition(i);
                Vector3 exitDirection = parentBlock.GetExitDirectionVector(i);

                marker.m_creationScore += CalculateRepairableMakerSpawnerScore( marker.transform.position, exitPosition,
                                                                               exitDirection, MIN_DISTANCE_USE_ZOMPOD_AS_SPAWN_SQ );
            }
        }

        // sort the list by max distance
        potentialMarkers.SortDescending(a => a.m_creationScore);
    }

    /// <summary>
    /// Sum of straight-line distances from position to each point.
    /// </summary>
    private float CalculatePositionScore(Vector3 position, List< Vector3 > points)
    {
        float score = 0.0f;
        foreach (Vector3 point in points)
        {
            score += (position - point).magnitude;
        }

        return score;
    }

    /// <summary>
    /// Adds player spawn blocks on random exits, skipping exits of hideouts, until the level spec's
    /// count is reached or the exits run out.
    /// </summary>
    private void CreateSpawnBlocks()
    {
        // seed the player spawn exits
        m_availableExits.Clear();
        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            // skip hideouts
            if (m_worldGrid.IsCivilianHideout(block))
            {
                continue;
            }

            AddAvailableExits(block, m_availableExits);
        }

        while (m_worldGrid.m_playerSpawnBlocks.Count < m_levelSpec.m_numSpawnBlocks && m_availableExits.Count > 0)
        {
            int blockToBuildOn = UnityEngine.Random.Range(0, m_availableExits.Count);
            WorldGridBlock newBlock = CreateBlockOnExit( m_spawnBlocks, m_availableExits[blockToBuildOn] );

            // Every new spawn block gets a PlayerSpawnBlock component if it lacks one, then is
            // registered.
            if( newBlock != null && newBlock.gameObject.GetComponent<PlayerSpawnBlock>() == null )
            {
                newBlock.gameObject.AddComponent<PlayerSpawnBlock>();
            }

            if( newBlock != null )
            {
                m_worldGrid.m_playerSpawnBlocks.Add( newBlock );
            }

            // The tried exit is removed whether or not a block fitted, so the loop ends.
            m_availableExits.RemoveAt(blockToBuildOn);
        }
    }

    /// <summary>
    /// Chooses the room layout by game mode; every mode except tutorial and boss first seeds a
    /// spawn block at the centre. Modes not listed place nothing here, and CreateSpawnBlocks always
    /// runs afterwards.
    /// </summary>
    private void PopulateRoomBlocks()
    {
        // spawn central block
        if (m_levelSpec.m_ModeType == eMode.ESCORT)
        {
            CreateStartingBlock(true);
            ExitID lastExitId = SpawnRoomsForLinearMap();
            CreateEscortBlock(lastExitId);
        }
        else if (m_levelSpec.m_ModeType == eMode.RESCUE )
        {
            CreateStartingBlock(true);
            SpawnRoomsForSearchAndRescue();
            CreateCivilianHideouts();
        }
        else if( m_levelSpec.m_ModeType == eMode.REPAIR )
        {
            CreateStartingBlock(true);
            SpawnRoomsForSearchAndRepair();
        }
        else if( m_levelSpec.m_ModeType == eMode.EXTERMINATE )
        {
            CreateStartingBlock(true);
            SpawnRoomsForExterminate();
        }
        else if ( m_levelSpec.m_ModeType == eMode.REINFORCEMENT )
        {
            CreateStartingBlock(true);
            SpawnRoomsForReinforcement();
        }
        else if( m_levelSpec.m_ModeType == eMode.TUTORIAL )
        {
            SpawnRoomsForTutorial();
        }
        else if( m_levelSpec.m_ModeType == eMode.BOSS )
        {
            SpawnRoomsForBoss();
        }

        CreateSpawnBlocks();
    }

    /// <summary>
    /// Return null if no block was created
    /// </summary>
    private WorldGridBlock CreateBlockOnRandomExit(List<WorldGridBlock> blockTemplates, List<ExitID> availableExits, out int exitUsed)
    {
        // The search runs on a copy, from which exits that take no room are dropped, so exitUsed is
        // looked up in the caller's list as it was passed in.
        List<ExitID> potentialExits = new List<ExitID>(availableExits);

        // Random exits are tried until one takes a room from the templates; each failing exit is
        // removed from the copy.
        while (potentialExits.Count > 0)
        {
            // rand a block
            int blockToBuildOn = UnityEngine.Random.Range(0, potentialExits.Count);
            ExitID exitID = potentialExits[blockToBuildOn];

            WorldGridBlock newBlock = CreateBlockOnExit(blockTemplates, exitID);

            if (newBlock != null)
            {
                // Index in the caller's list, which the callers use to read the used exit's
                // position.
                exitUsed = availableExits.IndexOf(exitID);
                return newBlock;
            }

            potentialExits.RemoveAt(blockToBuildOn);
        }

        // -1 together with null means no exit could take any template.
        exitUsed = -1;
        return null;
    }

    /// <summary>
    /// Return null if a block couldnt be made. Checks which blockPrefabs can be fit on a exit
    /// </summary>
    private WorldGridBlock CreateBlockOnExit(List<WorldGridBlock> blockTemplates, ExitID exitID)
    {
        // Tries random templates, and for each random matching entrance, until one fits on the
        // grid at the exit; the first fit is placed and joined.
        List<int> validEntranceIndices = new List<int>(8);

        WorldGridBlock blockToExpand = exitID.m_owningBlock;
        int blockExitIndex = exitID.m_exitIndex;

        // An entrance must match the exit's width in grid cells.
        int requiredEntranceWidth = blockToExpand.GetExitWidth(blockExitIndex);

        // Lets get the exit grid pos and calculate the movement differences
        Coords baseCoords = blockToExpand.GetWorldExitGridCoords(blockExitIndex);
        Coords.Direction direction = blockToExpand.GetExitDirection(blockExitIndex);

        // The target cell is the one just past the exit, where the new room's entrance cell must
        // land.
        baseCoords.Move( direction );
        
        // Templates are tried from a copy, so InstantiateBlock removing a prefab from m_blocks
        // mid-call does not disturb this loop.
        List< WorldGridBlock > tempList = new List<WorldGridBlock>( blockTemplates );
        while (tempList.Count > 0)
        {
            // pick a random template, each is removed once tried
            int templateIndex = UnityEngine.Random.Range(0, tempList.Count);
            // A template with the same spec as the room being expanded is never used.
            WorldGridBlock template = tempList[templateIndex];
            
            // can't make rooms out of the same room
            if( template.m_spec != blockToExpand.m_spec )
            {
                validEntranceIndices.Clear();

                // valid block => do any of the entrances match the rotation of the exit and the expected width?
                for (int templateExitIndex = 0; templateExitIndex < template.GetNumExits(); templateExitIndex++)
                {
                    // An entrance qualifies when its entrance direction equals this exit's
                    // direction and its width is equal.
                    if (template.GetEntranceDirection(templateExitIndex) == direction &&
                        template.GetExitWidth(templateExitIndex) == requiredEntranceWidth)
                    {
                        validEntranceIndices.Add(templateExitIndex);
                    }
                }

                // go through valid exit and see if our block will fit
                while (validEntranceIndices.Count > 0)
                {
                    int exitTableIndex = UnityEngine.Random.Range(0, validEntranceIndices.Count);
                    int exitIndex = validEntranceIndices[exitTableIndex];

                    // get the distance between template entrance and our exit
                    Coords requiredCoords = template.GetLocalExitGridCoords(exitIndex);
                    // Template origin equals target cell minus the entrance's local cell. Example:
                    // target (11,5) and entrance at local (0,2) put the origin at (11,3).
                    requiredCoords.m_x = baseCoords.m_x - requiredCoords.m_x;
                    requiredCoords.m_z = baseCoords.m_z - requiredCoords.m_z;

                    // use that movement to calculate if the block will fit on the grid
                    if (CanFit(requiredCoords.m_x, requiredCoords.m_z, template))
                    {
                        // looks like it does fit, add it at the desired position
                        GameObject newBlockGameObj = InstantiateBlock(template, requiredCoords, true);

                        WorldGridBlock newBlock = newBlockGameObj.GetComponent<WorldGridBlock>();

                        // The join records the new room's entrance with the parent's exit, which
                        // CreateDoors and IsExitConnected rely on later.
                        BlockJoin blockJoin = new BlockJoin(newBlock, exitIndex, blockToExpand, blockExitIndex);
                        m_worldGrid.m_blockJoins.Add(blockJoin);

                        return newBlock;
                    }

                    // A failed entrance is dropped before the next random one is tried.
                    validEntranceIndices.RemoveAt(exitTableIndex);
                }
            }

            // Each template is removed once tried, so the loop ends when none fits.
            tempList.RemoveAt(templateIndex);
        }

        return null;
    }

    /// <summary>
    /// Places a given prefab with a given entrance on a parent exit; it returns null when CanFit
    /// fails.
    /// </summary>
    private WorldGridBlock CreateBlockOnExit(WorldGridBlock desiredBlockPrefab, int desiredEntranceIndex, WorldGridBlock parentBlock, int parentExitIndex)
    {
        Coords baseCoords = parentBlock.GetWorldExitGridCoords(parentExitIndex);
        Coords.Direction direction = parentBlock.GetExitDirection(parentExitIndex);

        baseCoords.Move( direction );

        // The origin is computed as in the list overload: the cell past the exit minus the
        // entrance's local cell.
        Coords requiredCoords = desiredBlockPrefab.GetLocalExitGridCoords(desiredEntranceIndex);
        requiredCoords.m_x = baseCoords.m_x - requiredCoords.m_x;
        requiredCoords.m_z = baseCoords.m_z - requiredCoords.m_z;

        if (CanFit(requiredCoords.m_x, requiredCoords.m_z, desiredBlockPrefab))
        {
            // looks like it does fit, add it at the desired position
            GameObject newBlockGameObj = InstantiateBlock(desiredBlockPrefab, requiredCoords, true);

            WorldGridBlock newBlock = newBlockGameObj.GetComponent<WorldGridBlock>();

            // Joined the same way as in the list overload.
            BlockJoin blockJoin = new BlockJoin(newBlock, desiredEntranceIndex, parentBlock, parentExitIndex);
            m_worldGrid.m_blockJoins.Add(blockJoin);

            return newBlock;
        }

        return null;
    }

#endregion Logic for generating modes
}
