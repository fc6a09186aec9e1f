/*
 * Holds the counts and flags that the end-of-mission screen reads, and judges them two ways.
 * IsSuccess needs only extraction and the goal flag. IsCompleteSuccess also needs every civilian
 * saved, every object repaired and danger at or below its target. Both constructors hand their
 * arguments to Init; the shorter one first finds a LevelSpec in the loaded scene.
 */
using UnityEngine;

// source of information that the end game screen needs to display
public class MissionResults  
{
	public int m_civiliansSaved = 0;
	public int m_totalNumCivilians = 0;
	public int m_objectsRepaired = 0;
	public int m_totalNumObjectsToRepair = 0;
	public float m_dangerPercentage=0;
	public float m_targetDangerPercentage=0;
	public int m_numEnemiesToKill = 0;
	public bool m_playerExtracted = false;
	/// <summary>
	/// Defaults to true, so a result that never changes it counts the goal as met.
	/// </summary>
	public bool m_goalAchieved = true;
	public int m_moneyEarnt = 0;
	public int m_reputationBonus = 0;

	public MissionResults(
		int civiliansSaved, 
		int totalNumCivilians, 
		int objectsRepaired, 
		int totalNumObjectsToRepair,
		float dangerPercentage,
		float targetDangerPercentage,
		bool playerExtracted,
        bool goalAchieved,
		LevelSpec levelSpec
		)
	{
		Init(	civiliansSaved,  	
				 totalNumCivilians,  
				 objectsRepaired,  
				 totalNumObjectsToRepair,
				 dangerPercentage,
				 targetDangerPercentage,
				playerExtracted,
                goalAchieved,
				levelSpec				
				 );
	}
	
	/// <summary>
	/// Looks up the LevelSpec with FindObjectOfType instead of taking it as an argument, so the
	/// result depends on which scene is loaded when it is built.
	/// </summary>
	public MissionResults(
	int civiliansSaved, 
	int totalNumCivilians, 
	int objectsRepaired, 
	int totalNumObjectsToRepair,
	float dangerPercentage,
	float targetDangerPercentage,
	bool playerExtracted,
    bool goalAchieved
	)
	{
		LevelSpec levelSpec = Object.FindObjectOfType( typeof(LevelSpec)) as LevelSpec;

		Init(	civiliansSaved,  	
				 totalNumCivilians,  
				 objectsRepaired,  
				 totalNumObjectsToRepair,
				 dangerPercentage,
				 targetDangerPercentage,
				playerExtracted,
                goalAchieved,
				levelSpec				
				 );
	}
	
    private void Init(	
		int civiliansSaved, 
	    int totalNumCivilians, 
		int objectsRepaired, 
		int totalNumObjectsToRepair,
		float dangerPercentage,
		float targetDangerPercentage,
		bool playerExtracted,
        bool goalAchieved,
		LevelSpec levelSpec)
	{
		
	}

	public bool IsCompleteSuccess()
	{
		// Totals of zero pass their checks, since 0 == 0. Example: 10 of 10 civilians, 3 of 3
		// repairs, danger 0.4 against a target of 0.5, extracted and goal met gives true; 9 of 10
		// civilians gives false.
		return ( 	m_civiliansSaved 		== 	m_totalNumCivilians &&
					m_objectsRepaired 		==	m_totalNumObjectsToRepair &&
					m_dangerPercentage 		<= 	m_targetDangerPercentage &&
					m_playerExtracted &&
                    m_goalAchieved
				);
    }

    public bool IsSuccess()
    {
        return (m_playerExtracted && m_goalAchieved);
    }
}
