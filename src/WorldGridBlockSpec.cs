using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The layout of one room template, shared by the template and every copy of it (it is not part of
/// the block's own hierarchy, so copies made with Instantiate keep pointing at the same spec). Grid
/// coordinates are relative to the block's origin cell: x runs east, z runs north. Children of the
/// spec carrying a RoomDressingSetup are the room's alternative dressings, and positions under the
/// spec (civilian spawn points, custom exit blockers) are taken relative to the spec's own position.
/// </summary>
public class WorldGridBlockSpec : MonoBehaviour
{
    /// <summary>
    /// Every grid space the room takes up.
    /// </summary>
    public List<Coords>         m_gridSpaceBlocks = new List<Coords>( 32 );
    /// <summary>
    /// Grid spaces of the room that scenery fills; enemies and civilians are never placed on them
    /// and paths do not cross them.
    /// </summary>
    public List<Coords>         m_filledGridSpaces = new List<Coords>( 16 );
    /// <summary>
    /// The room's exits. Each exit names the room's own grid space at the opening; an exit wider
    /// than one space runs from that space towards +x (north and south exits) or +z (east and west
    /// exits).
    /// </summary>
    public List<ExitCoords>     m_exitCoords = new List<ExitCoords>( 4 );
    public List<Transform>      m_civilianSpawnPoints = new List<Transform>( 4 );
    public bool                 m_canBeUsedAsCivilianHideout = false;
    public bool                 m_isSmallRoom = false;
    public int                  m_maxNumEnemies = 8;
    public int                  m_maxNumZomPodsInRoom = 2;

    private Coords.Direction[]  m_exitDirections = null;

    /// <summary>
    /// True when the grid space at this index of m_gridSpaceBlocks holds no scenery.
    /// </summary>
    public bool IsBlockEmpty( int gridSpaceIndex )
    {
        Coords space = m_gridSpaceBlocks[ gridSpaceIndex ];
        foreach( Coords filled in m_filledGridSpaces )
        {
            if( filled.Equals( space ) )
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The side of the room an exit opens onto: the first of north, east, south and west on which
    /// every space of the opening belongs to the room and the space beyond it does not. Worked out
    /// once from the layout and kept.
    /// </summary>
    public Coords.Direction GetExitDirection( int exitIndex )
    {
        if( m_exitDirections == null || m_exitDirections.Length != m_exitCoords.Count )
        {
            m_exitDirections = new Coords.Direction[ m_exitCoords.Count ];
            for( int i = 0; i < m_exitCoords.Count; i++ )
            {
                m_exitDirections[ i ] = FindExitDirection( m_exitCoords[ i ] );
            }
        }

        return m_exitDirections[ exitIndex ];
    }

    private Coords.Direction FindExitDirection( ExitCoords exit )
    {
        for( int dir = (int)Coords.Direction.NORTH; dir <= (int)Coords.Direction.WEST; dir++ )
        {
            Coords.Direction direction = (Coords.Direction)dir;
            // the opening runs along the side, across the direction it faces
            Coords.Direction along = ( direction == Coords.Direction.NORTH || direction == Coords.Direction.SOUTH ) ?
                                     Coords.Direction.EAST : Coords.Direction.NORTH;

            bool opensThisWay = true;
            Coords space = new Coords( exit.m_Coords );
            for( int i = 0; i < Mathf.Max( exit.m_gridWidth, 1 ) && opensThisWay; i++ )
            {
                Coords beyond = new Coords( space );
                beyond.Move( direction );

                opensThisWay = IsRoomSpace( space ) && !IsRoomSpace( beyond );
                space.Move( along );
            }

            if( opensThisWay )
            {
                return direction;
            }
        }

        Debug.LogError( name + ": exit at " + exit.m_Coords.m_x + "," + exit.m_Coords.m_z + " is not on the edge of the room" );
        return Coords.Direction.NORTH;
    }

    private bool IsRoomSpace( Coords coords )
    {
        foreach( Coords space in m_gridSpaceBlocks )
        {
            if( space.Equals( coords ) )
            {
                return true;
            }
        }

        return false;
    }
}
