/*
 * Links an exit of one WorldGridBlock to an exit of another and answers questions about the shared
 * opening. The constructor registers the join with both blocks through SetExitJoin, and
 * DeleteLinks removes it from both blocks and clears the references. After DeleteLinks, the other
 * methods would dereference null blocks. Door queries combine the two exits' eDoorRequirements,
 * while position, direction and width are read from the blocks' exit data.
 */
using UnityEngine;

public class BlockJoin
{
    public WorldGridBlock   m_blockA = null;
    public WorldGridBlock   m_blockB = null;
    public int              m_exitIndexA = -1;
    public int              m_exitIndexB = -1;

    public BlockJoin( WorldGridBlock blockA, int exitIndexA, WorldGridBlock blockB, int exitIndexB )
    {
        m_blockA = blockA;
        m_blockB = blockB;
        m_exitIndexA = exitIndexA;
        m_exitIndexB = exitIndexB;

        m_blockA.SetExitJoin( m_exitIndexA, this );
        m_blockB.SetExitJoin( m_exitIndexB, this );
    }

    public void DeleteLinks()
    {
        if( m_blockA != null )
        {
            m_blockA.RemoveExitJoin( m_exitIndexA );
        }

        if( m_blockB != null )
        {
            m_blockB.RemoveExitJoin( m_exitIndexB );
        }

        m_blockA = null;
        m_blockB = null;
    }

    /// <summary>
    /// A door is forced when either exit asks for FORCE.
    /// </summary>
    public bool ForceDoor()
    {
        eDoorRequirements doorRequirementsA = m_blockA.GetExitDoorRequirements( m_exitIndexA );
        eDoorRequirements doorRequirementsB = m_blockB.GetExitDoorRequirements( m_exitIndexB );

        return ( doorRequirementsA == eDoorRequirements.FORCE ) || ( doorRequirementsB == eDoorRequirements.FORCE );
    }

    /// <summary>
    /// FORCE on either side wins over NO_DOOR. FORCE with NO_DOOR returns false, and NO_DOOR with
    /// any non-FORCE value returns true.
    /// </summary>
    public bool ForceNoDoor()
    {
        eDoorRequirements doorRequirementsA = m_blockA.GetExitDoorRequirements( m_exitIndexA );
        eDoorRequirements doorRequirementsB = m_blockB.GetExitDoorRequirements( m_exitIndexB );

        return ( ( doorRequirementsA != eDoorRequirements.FORCE ) &&
                 ( doorRequirementsB != eDoorRequirements.FORCE ) &&
                 ( ( doorRequirementsA == eDoorRequirements.NO_DOOR ) || ( doorRequirementsB == eDoorRequirements.NO_DOOR ) ) );
    }

    public bool IsConntectedTo( WorldGridBlock block )
    {
        return m_blockA == block || m_blockB == block;
    }

    /// <summary>
    /// Midpoint of the two exits' world-space positions.
    /// </summary>
    public Vector3 GetCentrePosition()
    {
        return ( m_blockA.GetWorldSpaceExitPosition( m_exitIndexA ) + m_blockB.GetWorldSpaceExitPosition( m_exitIndexB ) ) * 0.5f;
    }

    /// <summary>
    /// Direction comes from block A's exit alone, so it depends on which block was passed first to
    /// the constructor.
    /// </summary>
    public Vector3 GetDirection()
    {
        return m_blockA.GetExitDirectionVector( m_exitIndexA );
    }

    /// <summary>
    /// For example, an exit width of 1.5 gives 3.
    /// </summary>
    public float GetMetreWidth()
    {
        // width gets measured in one direction
        return m_blockA.GetExitWidth( m_exitIndexA ) * 2.0f;
    }
}
