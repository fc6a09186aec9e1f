using UnityEngine;
using System.Collections.Generic;
using SimpleAI.Navigation;

/// <summary>
/// The grid the level's blocks are laid on, from the world origin: column x covers world x from
/// x * m_unitsPerGrid to (x + 1) * m_unitsPerGrid, row z likewise along world z. Each grid space
/// holds the index in m_blocks of the room on it, m_fillerValue for scenery that is not a room, or
/// FREE_VALUE. The level creator makes it, places the blocks under it and fills its lists; the game
/// modes wait for IsReady.
/// </summary>
public class WorldGrid : MonoBehaviour
{
    /// <summary>
    /// World units along one side of a grid space.
    /// </summary>
    public const float              m_unitsPerGrid = LevelSpec.BLOCK_SIZE;
    /// <summary>
    /// Grid value of a space taken by scenery that is not a room; also what GetRoomIndex gives
    /// outside any room.
    /// </summary>
    public const byte               m_fillerValue = 0xFE;
    /// <summary>
    /// Grid value of a space nothing takes.
    /// </summary>
    private const byte              FREE_VALUE = 0xFF;

    private static WorldGrid g_instance = null;

    public static WorldGrid Instance()
    {
        return g_instance;
    }

    /// <summary>
    /// Indexed [column, row].
    /// </summary>
    public byte[,]                  m_gridToBlockIndex = null;
    public List<WorldGridBlock>     m_blocks = new List<WorldGridBlock>( 32 );
    public List<BlockJoin>          m_blockJoins = new List<BlockJoin>( 64 );
    public List<WorldGridBlock>     m_playerSpawnBlocks = new List<WorldGridBlock>( 4 );
    public List<WorldGridBlock>     m_enemySpawnBlocks = new List<WorldGridBlock>( 8 );
    public List<WorldGridBlock>     m_civilianHideouts = new List<WorldGridBlock>( 8 );
    public List<WorldGridBlock>     m_escortEndBlocks = new List<WorldGridBlock>( 2 );
    public List<RepairableObject>   m_objectsToRepair = new List<RepairableObject>( 4 );
    public int                      m_numIntelSpawned = 0;

    private bool                    m_isReady = false;

    void Awake()
    {
        g_instance = this;
    }

    /// <summary>
    /// Makes an empty grid of the given size.
    /// </summary>
    public void Create( int columns, int rows )
    {
        m_gridToBlockIndex = new byte[ columns, rows ];
        for( int column = 0; column < columns; column++ )
        {
            for( int row = 0; row < rows; row++ )
            {
                m_gridToBlockIndex[ column, row ] = FREE_VALUE;
            }
        }
    }

    public int GetNumColumns()
    {
        return m_gridToBlockIndex.GetLength( 0 );
    }

    public int GetNumRows()
    {
        return m_gridToBlockIndex.GetLength( 1 );
    }

    public int GetNumBlocks()
    {
        return m_blocks.Count;
    }

    /// <summary>
    /// Adds a room and gives the index its grid spaces are to hold. The caller marks the spaces.
    /// </summary>
    public byte AddBlock( WorldGridBlock block )
    {
        m_blocks.Add( block );
        return (byte)( m_blocks.Count - 1 );
    }

    /// <summary>
    /// Takes a room out of the level: out of every list, its joins undone (so the exits it was joined
    /// to are free again), its grid spaces freed, and the grid spaces of the rooms after it
    /// renumbered to their new indices.
    /// </summary>
    public void RemoveBlock( WorldGridBlock block )
    {
        int index = m_blocks.IndexOf( block );
        if( index < 0 )
        {
            return;
        }

        m_blocks.RemoveAt( index );
        m_playerSpawnBlocks.Remove( block );
        m_enemySpawnBlocks.Remove( block );
        m_civilianHideouts.Remove( block );
        m_escortEndBlocks.Remove( block );

        for( int i = m_blockJoins.Count - 1; i >= 0; i-- )
        {
            BlockJoin join = m_blockJoins[ i ];
            if( join.IsConntectedTo( block ) )
            {
                join.DeleteLinks();
                m_blockJoins.RemoveAt( i );
            }
        }

        for( int column = 0; column < GetNumColumns(); column++ )
        {
            for( int row = 0; row < GetNumRows(); row++ )
            {
                byte value = m_gridToBlockIndex[ column, row ];
                if( value == index )
                {
                    m_gridToBlockIndex[ column, row ] = FREE_VALUE;
                }
                else if( value > index && value < m_fillerValue )
                {
                    m_gridToBlockIndex[ column, row ] = (byte)( value - 1 );
                }
            }
        }
    }

    /// <summary>
    /// True for a space on the grid that nothing takes; false off the grid.
    /// </summary>
    public bool IsGridSpaceFree( int column, int row )
    {
        if( column < 0 || row < 0 || column >= GetNumColumns() || row >= GetNumRows() )
        {
            return false;
        }

        return m_gridToBlockIndex[ column, row ] == FREE_VALUE;
    }

    /// <summary>
    /// The index in m_blocks of the room at a world position, or m_fillerValue (0xFE) when the
    /// position is in no room.
    /// </summary>
    public int GetRoomIndex( Vector3 position )
    {
        int column = Mathf.FloorToInt( position.x / m_unitsPerGrid );
        int row = Mathf.FloorToInt( position.z / m_unitsPerGrid );
        if( column < 0 || row < 0 || column >= GetNumColumns() || row >= GetNumRows() )
        {
            return m_fillerValue;
        }

        byte value = m_gridToBlockIndex[ column, row ];
        if( value >= m_blocks.Count )
        {
            return m_fillerValue;
        }

        return value;
    }

    public bool IsPositionInARoom( Vector3 position )
    {
        return GetRoomIndex( position ) != m_fillerValue;
    }

    public bool IsPlayerSpawnBlock( WorldGridBlock block )
    {
        return m_playerSpawnBlocks.Contains( block );
    }

    public bool IsEnemySpawnBlock( WorldGridBlock block )
    {
        return m_enemySpawnBlocks.Contains( block );
    }

    public bool IsCivilianHideout( WorldGridBlock block )
    {
        return m_civilianHideouts.Contains( block );
    }

    /// <summary>
    /// True for a block the level ends at (the escort's end), which keeps its extraction area.
    /// </summary>
    public bool IsExtractionEndBlock( WorldGridBlock block )
    {
        return m_escortEndBlocks.Contains( block );
    }

    /// <summary>
    /// How far one walks from the nearest player spawn block to reach this block: from the spawn
    /// block's origin through the doorways on the shortest way, to the doorway into this block. 0 for
    /// a spawn block; float.MaxValue when no joins lead there.
    /// </summary>
    public float GetDistanceFromSpawnBlock( WorldGridBlock block )
    {
        if( IsPlayerSpawnBlock( block ) )
        {
            return 0.0f;
        }

        // shortest paths over the joins, each join reached at its doorway
        Dictionary<BlockJoin, float> distances = new Dictionary<BlockJoin, float>( m_blockJoins.Count );
        List<BlockJoin> open = new List<BlockJoin>( m_blockJoins.Count );
        foreach( BlockJoin join in m_blockJoins )
        {
            float start = float.MaxValue;
            foreach( WorldGridBlock spawn in m_playerSpawnBlocks )
            {
                if( join.IsConntectedTo( spawn ) )
                {
                    start = Mathf.Min( start, ( join.GetCentrePosition() - spawn.transform.position ).magnitude );
                }
            }

            distances[ join ] = start;
            open.Add( join );
        }

        while( open.Count > 0 )
        {
            BlockJoin nearest = open[ 0 ];
            foreach( BlockJoin join in open )
            {
                if( distances[ join ] < distances[ nearest ] )
                {
                    nearest = join;
                }
            }

            float distance = distances[ nearest ];
            if( distance == float.MaxValue )
            {
                break;
            }

            if( nearest.IsConntectedTo( block ) )
            {
                return distance;
            }

            open.Remove( nearest );
            foreach( BlockJoin next in open )
            {
                // joins sharing a block are a walk across that block apart
                if( next.IsConntectedTo( nearest.m_blockA ) || next.IsConntectedTo( nearest.m_blockB ) )
                {
                    float throughBlock = distance + ( next.GetCentrePosition() - nearest.GetCentrePosition() ).magnitude;
                    if( throughBlock < distances[ next ] )
                    {
                        distances[ next ] = throughBlock;
                    }
                }
            }
        }

        return float.MaxValue;
    }

    /// <summary>
    /// Lays the path planner's grid over the level: one node a grid space, open where a room's
    /// space holds no scenery, blocked everywhere else.
    /// </summary>
    public void CreateSimplePath()
    {
        int columns = GetNumColumns();
        int rows = GetNumRows();

        bool[] open = new bool[ columns * rows ];
        foreach( WorldGridBlock block in m_blocks )
        {
            Coords origin = block.GetWorldCoords();
            for( int i = 0; i < block.m_spec.m_gridSpaceBlocks.Count; i++ )
            {
                Coords space = block.m_spec.m_gridSpaceBlocks[ i ];
                int column = origin.m_x + space.m_x;
                int row = origin.m_z + space.m_z;
                if( column >= 0 && row >= 0 && column < columns && row < rows && block.m_spec.IsBlockEmpty( i ) )
                {
                    open[ row * columns + column ] = true;
                }
            }
        }

        List<int> blockedNodes = new List<int>( open.Length );
        for( int node = 0; node < open.Length; node++ )
        {
            if( !open[ node ] )
            {
                blockedNodes.Add( node );
            }
        }

        GameObject pathObject = new GameObject( "SimplePath" );
        pathObject.transform.parent = transform;
        pathObject.transform.position = Vector3.zero;

        PathGridComponent pathGrid = pathObject.AddComponent<PathGridComponent>();
        pathGrid.m_numberOfColumns = columns;
        pathGrid.m_numberOfRows = rows;
        pathGrid.m_cellSize = m_unitsPerGrid;
        pathGrid.m_blockedNodes = blockedNodes.ToArray();

        PathManagerComponent pathManager = pathObject.AddComponent<PathManagerComponent>();
        pathManager.m_pathTerrainComponent = pathGrid;
    }

    /// <summary>
    /// Marks the level finished; called once every block, join and path is in place.
    /// </summary>
    public void SetReady()
    {
        m_isReady = true;
    }

    public bool IsReady()
    {
        return m_isReady;
    }
}
