/*
 * Builds the level once a LevelCreator and a LevelSpec exist. A coroutine polls each frame until
 * both are found and the creator reports ready. It then regenerates the level until the WorldGrid
 * counts match the spec or the try limit is reached. Finally it finalises the level, builds the
 * grid's simple path and sets the grid ready; IsFinished reports false until after that last step.
 */
using UnityEngine;
using System.Collections;

public class ProceduralLevelCreator : MonoBehaviour 
{
	private LevelCreator 	m_levelSetup;
	private LevelSpec		m_levelSpec;

	/*------------------------------------------------*\
	 					Private Variables
	\*------------------------------------------------*/

	private WorldGrid 	m_worldGrid;

	private bool		m_isFinished = false;
	
	/*------------------------------------------------*\
	 					Public Functions
	\*------------------------------------------------*/

	public bool IsFinished() { return m_isFinished; }

	/*------------------------------------------------*\
	 					Mono Callbacks
	\*------------------------------------------------*/

	IEnumerator Start()
	{
		m_levelSetup = (LevelCreator) FindObjectOfType(typeof(LevelCreator));

		while (m_levelSetup == null) 
		{
			yield return 0;
			m_levelSetup = (LevelCreator) FindObjectOfType(typeof(LevelCreator));
		}

        while (!m_levelSetup.IsReady())
        {
            yield return 0;
        }

        m_levelSpec = (LevelSpec)FindObjectOfType(typeof(LevelSpec));

        while (m_levelSpec == null)
        {
            yield return 0;
            m_levelSpec = (LevelSpec)FindObjectOfType(typeof(LevelSpec));
        }

		int numTries = 0;
		int maxNumRetries = 500;

		// The do/while loop runs at least once. After the 500th failed attempt the loop ends, and
		// the last generated level is finalised anyway.
		do
		{
			m_levelSetup.CreateProceduralLevel();

            m_worldGrid = WorldGrid.Instance();

			bool createdEnoughSpawnBlocks = m_worldGrid.m_playerSpawnBlocks.Count == m_levelSpec.m_numSpawnBlocks;
			bool createdEnoughCivilianHideouts = m_worldGrid.m_civilianHideouts.Count == m_levelSpec.m_numCivilians;
			bool createdEnoughCivilians = FindObjectsOfType(typeof(Civilian)).Length == m_levelSpec.m_numCivilians;
			bool createdEscortBlock = m_levelSpec.m_ModeType != eMode.ESCORT || m_worldGrid.m_escortEndBlocks.Count > 0;
			bool createdEnoughRepairableObjects = m_worldGrid.m_objectsToRepair.Count == m_levelSpec.m_numObjectsToRepair;

			numTries++;

			// Success needs exact counts: for example, a spec asking for 4 spawn blocks rejects a
			// grid with 3 or with 5. The escort block is required only in ESCORT mode.
			if (createdEnoughSpawnBlocks && createdEnoughCivilians && createdEscortBlock && createdEnoughRepairableObjects)
			{
				break;
			}
		} while (numTries < maxNumRetries);

        m_levelSetup.Finalise();

        float startTime = Time.realtimeSinceStartup;
        m_worldGrid.CreateSimplePath();

        m_worldGrid.SetReady();

        Debug.Log("Time to create simple path " + (Time.realtimeSinceStartup - startTime));

        m_isFinished = true;
	}
}
