using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One room of the level, placed on the world grid at a whole grid space (blocks are never
/// rotated). Its layout comes from its spec; what it holds itself is which of its exits are joined
/// to other blocks and any limit set on its enemies.
/// </summary>
public class WorldGridBlock : MonoBehaviour
{
    public WorldGridBlockSpec   m_spec = null;
    /// <summary>
    /// How many copies of this template a level may hold; 50 or more is unlimited.
    /// </summary>
    public int                  m_maxNumToAllowPerLevel = 100;

    [System.NonSerialized]
    private BlockJoin[]         m_exitJoins = null;
    private int                 m_overridenMaxNumEnemies = int.MaxValue;

    public int GetNumExits()
    {
        return m_spec.m_exitCoords.Count;
    }

    /// <summary>
    /// The grid space of the block's origin.
    /// </summary>
    public Coords GetWorldCoords()
    {
        Vector3 position = transform.position;
        return new Coords( Mathf.RoundToInt( position.x / WorldGrid.m_unitsPerGrid ),
                           Mathf.RoundToInt( position.z / WorldGrid.m_unitsPerGrid ) );
    }

    /// <summary>
    /// The exit's grid space relative to the block's origin; a new Coords the caller may change.
    /// </summary>
    public Coords GetLocalExitGridCoords( int exitIndex )
    {
        return new Coords( m_spec.m_exitCoords[ exitIndex ].m_Coords );
    }

    /// <summary>
    /// The exit's grid space on the world grid; a new Coords the caller may change.
    /// </summary>
    public Coords GetWorldExitGridCoords( int exitIndex )
    {
        Coords coords = GetWorldCoords();
        Coords local = m_spec.m_exitCoords[ exitIndex ].m_Coords;
        coords.m_x += local.m_x;
        coords.m_z += local.m_z;
        return coords;
    }

    /// <summary>
    /// The way out of the block through this exit.
    /// </summary>
    public Coords.Direction GetExitDirection( int exitIndex )
    {
        return m_spec.m_exitDirections[ exitIndex ];
    }

    /// <summary>
    /// The way into the block through this exit: the opposite of its exit direction.
    /// </summary>
    public Coords.Direction GetEntranceDirection( int exitIndex )
    {
        return (Coords.Direction)( ( (int)GetExitDirection( exitIndex ) + 2 ) % 4 );
    }

    /// <summary>
    /// The exit direction as a unit vector: north is +z, east is +x.
    /// </summary>
    public Vector3 GetExitDirectionVector( int exitIndex )
    {
        switch( GetExitDirection( exitIndex ) )
        {
            case Coords.Direction.NORTH: return Vector3.forward;
            case Coords.Direction.EAST: return Vector3.right;
            case Coords.Direction.SOUTH: return Vector3.back;
            default: return -Vector3.right;
        }
    }

    /// <summary>
    /// The exit's width in grid spaces.
    /// </summary>
    public int GetExitWidth( int exitIndex )
    {
        return m_spec.m_exitCoords[ exitIndex ].m_gridWidth;
    }

    public eDoorRequirements GetExitDoorRequirements( int exitIndex )
    {
        return m_spec.m_exitCoords[ exitIndex ].m_doorRequirements;
    }

    /// <summary>
    /// The object that closes this exit when it is left unjoined, or null to use a filler of the
    /// exit's width.
    /// </summary>
    public GameObject GetCustomExitBlocker( int exitIndex )
    {
        return m_spec.m_exitCoords[ exitIndex ].m_customBlocker;
    }

    /// <summary>
    /// The middle of the exit's opening, on the edge of the block. Two joined exits share it.
    /// </summary>
    public Vector3 GetWorldSpaceExitPosition( int exitIndex )
    {
        ExitCoords exit = m_spec.m_exitCoords[ exitIndex ];
        Coords.Direction direction = GetExitDirection( exitIndex );
        float unit = WorldGrid.m_unitsPerGrid;
        float width = Mathf.Max( exit.m_gridWidth, 1 );

        // corner of the exit's grid space, then along the opening and out to the edge
        Vector3 position = transform.position + new Vector3( exit.m_Coords.m_x * unit, 0.0f, exit.m_Coords.m_z * unit );
        switch( direction )
        {
            case Coords.Direction.NORTH: position += new Vector3( width * 0.5f * unit, 0.0f, unit ); break;
            case Coords.Direction.SOUTH: position += new Vector3( width * 0.5f * unit, 0.0f, 0.0f ); break;
            case Coords.Direction.EAST: position += new Vector3( unit, 0.0f, width * 0.5f * unit ); break;
            default: position += new Vector3( 0.0f, 0.0f, width * 0.5f * unit ); break;
        }

        return position;
    }

    /// <summary>
    /// The centre of the grid space at this index of the spec's m_gridSpaceBlocks.
    /// </summary>
    public Vector3 GetWorldSpaceGridSpacePosition( int gridSpaceIndex )
    {
        Coords space = m_spec.m_gridSpaceBlocks[ gridSpaceIndex ];
        float unit = WorldGrid.m_unitsPerGrid;
        return transform.position + new Vector3( ( space.m_x + 0.5f ) * unit, 0.0f, ( space.m_z + 0.5f ) * unit );
    }

    /// <summary>
    /// A civilian spawn point of the spec, moved from the spec's place to this block's.
    /// </summary>
    public Vector3 GetWorldSpaceCivilanSpawnPoint( int spawnPointIndex )
    {
        Transform spawnPoint = m_spec.m_civilianSpawnPoints[ spawnPointIndex ];
        return spawnPoint.position - m_spec.transform.position + transform.position;
    }

    public void SetExitJoin( int exitIndex, BlockJoin join )
    {
        GetExitJoins()[ exitIndex ] = join;
    }

    public void RemoveExitJoin( int exitIndex )
    {
        GetExitJoins()[ exitIndex ] = null;
    }

    public bool IsExitConnected( int exitIndex )
    {
        return GetExitJoins()[ exitIndex ] != null;
    }

    /// <summary>
    /// The block on the other side of a joined exit, or null if the exit is not joined.
    /// </summary>
    public WorldGridBlock GetConnectedBlock( int exitIndex )
    {
        BlockJoin join = GetExitJoins()[ exitIndex ];
        if( join == null )
        {
            return null;
        }

        return ( join.m_blockA == this ) ? join.m_blockB : join.m_blockA;
    }

    /// <summary>
    /// True if any exit of this block is joined to one of the given blocks.
    /// </summary>
    public bool IsExitConnectedTo( List<WorldGridBlock> blocks )
    {
        for( int i = 0; i < GetNumExits(); i++ )
        {
            WorldGridBlock connected = GetConnectedBlock( i );
            if( connected != null && blocks.Contains( connected ) )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Caps the enemies placed in this block, below what its spec allows.
    /// </summary>
    public void OverrideMaxNumEnemies( int maxNumEnemies )
    {
        m_overridenMaxNumEnemies = maxNumEnemies;
    }

    /// <summary>
    /// The cap set by OverrideMaxNumEnemies; no cap (int.MaxValue) until one is set.
    /// </summary>
    public int GetOverridenMaxNumEnemies()
    {
        return m_overridenMaxNumEnemies;
    }

    private BlockJoin[] GetExitJoins()
    {
        if( m_exitJoins == null || m_exitJoins.Length != GetNumExits() )
        {
            m_exitJoins = new BlockJoin[ GetNumExits() ];
        }

        return m_exitJoins;
    }
}
