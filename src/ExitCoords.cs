/*
 * Serializable data for a block exit: door requirement, grid coordinates, width, enemy-spawner
 * permission and an optional custom blocker. Coords is a small mutable integer x/z pair. Because
 * Coords changes in place, holders of the same instance see each other's moves; the copy
 * constructor gives an independent one.
 */
using UnityEngine;

[System.Serializable]
public class ExitCoords
{
    public eDoorRequirements    m_doorRequirements;
    public Coords               m_Coords = new Coords( 0, 0 );
	public int                  m_gridWidth = 1;
    public bool                 m_allowEnemySpawner = true; // set to false to prevent enemies getting placed down on this exit
    public GameObject           m_customBlocker = null;    
}

[System.Serializable]
public class Coords
{
    public int m_x;
    public int m_z;

    public Coords( Coords copy )
    {
        m_x = copy.m_x;
        m_z = copy.m_z;
    }

    public Coords( int x, int z )
    {
        m_x = x;
        m_z = z;
    }

    public enum Direction
    {
        NORTH = 0,
        EAST,
        SOUTH,
        WEST
    };

    /// <summary>
    /// North and south change z, east and west change x; for example, (2,3) moved SOUTH by 2
    /// becomes (2,1). Any value outside the enum falls into the WEST case.
    /// </summary>
    public void Move( Direction dir, int spaces )
    {
        switch( dir )
        {
            case Direction.NORTH: m_z += spaces; break;
            case Direction.SOUTH: m_z -= spaces; break;
            case Direction.EAST: m_x += spaces; break;
            case Direction.WEST: default: m_x -= spaces; break;
        }
    }

    public void Move( Direction dir )
    {
        Move( dir, 1 );
    }

    public void Sub( Coords right )
    {
        m_x -= right.m_x;
        m_z -= right.m_z;
    }

    /// <summary>
    /// Compares fields only; this is an overload, not an override of object.Equals, so code using
    /// default equality still compares references.
    /// </summary>
    public bool Equals( Coords other )
    {
        return m_x == other.m_x && m_z == other.m_z;
    }
}
