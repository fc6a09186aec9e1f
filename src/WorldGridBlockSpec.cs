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
    /// <summary>
    /// The way out of the room through each exit, one entry for each of m_exitCoords.
    /// </summary>
    public List<Coords.Direction> m_exitDirections = new List<Coords.Direction>( 4 );
    public List<Transform>      m_civilianSpawnPoints = new List<Transform>( 4 );
    public bool                 m_canBeUsedAsCivilianHideout = false;
    public bool                 m_isSmallRoom = false;
    public int                  m_maxNumEnemies = 8;
    public int                  m_maxNumZomPodsInRoom = 2;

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
}
