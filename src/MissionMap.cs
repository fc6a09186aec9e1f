using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the scrolling mission map: one level section per progression level, mission blips at each
/// location, and an overlay hiding levels not yet reached.
/// </summary>
public class MissionMap : MonoBehaviour
{
	public Material m_flashingOverlayMaterial = null;
	
	private GameObject m_map;
	private GameObject m_rescueBlipPrefab;
	private GameObject m_escortBlipPrefab;
	private GameObject m_repairBlipPrefab;
	private GameObject m_exterminateBlipPrefab;
	private GameObject m_reinforcementBlipPrefab;
	private GameObject m_selectedMissionBlipPrefab;
	
	private MeshRenderer[] m_mapMeshes;
	
	/// <summary>
	/// Indexed by zero-based xp level; the size must match the 20 levels set up in Awake.
	/// </summary>
	private GameObject[] m_perLevelOverlay = new GameObject[20];
	
	void Awake()
	{
		// Load the map asset from the resources folder.  We don't use real assets like the rest of the game so we can arrange
		// them in the editor without burdening the player with having loaded the entire map artwork.
		GameObject asset = Resources.Load("FrontEnd/Prefabs/MissionMapAsset", typeof(GameObject)) as GameObject;		
		// Returns null if the asset is missing, so every later access to m_map assumes the
		// Resources path is valid.
		m_map = UnityEngine.Object.Instantiate(asset) as GameObject;
		
		// Put it in a nice spot relative to the navigator.
		m_map.transform.parent = this.transform;
		m_map.transform.localPosition = new Vector3(-0.42f, 0.0f, 0.1f);
		m_mapMeshes = m_map.GetComponentsInChildren<MeshRenderer>(true);
		
		// Load the blip prefabs that will indicate the location and type of each mission.
		m_rescueBlipPrefab = (Resources.Load("FrontEnd/Prefabs/RadarBlob_Rescue", typeof(GameObject)) as GameObject);
		m_escortBlipPrefab = (Resources.Load("FrontEnd/Prefabs/RadarBlob_Escort", typeof(GameObject)) as GameObject);
		m_repairBlipPrefab = (Resources.Load("FrontEnd/Prefabs/RadarBlob_Repair", typeof(GameObject)) as GameObject);
		m_exterminateBlipPrefab = (Resources.Load("FrontEnd/Prefabs/RadarBlob_Exterminate", typeof(GameObject)) as GameObject);
		m_reinforcementBlipPrefab = (Resources.Load("FrontEnd/Prefabs/RadarBlob_Reinforcement", typeof(GameObject)) as GameObject);
		m_selectedMissionBlipPrefab = (Resources.Load("FrontEnd/Prefabs/Map_Radar", typeof(GameObject)) as GameObject);
		
		// Work out which levels to show based on the player progression.
		for (int xpLevel = 0; xpLevel < 20; ++xpLevel)
		{
			SetupLevel(xpLevel);
		}
		
		// Add the mechanism controlling touch input on the map, selection and confirmation of missions.
		this.gameObject.AddComponent<MissionMapNodeController>();
	}
	
	private void SetupLevel(int xpLevel)
	{
		string levelIndex = (xpLevel+1).ToString();
		string levelName = "Level" + levelIndex;
		
		// Find the map asset for this level.
		Transform levelTransform = m_map.transform.FindChild(levelName);
		// A missing level leaves its overlay slot null, and UpdateOverlays skips it.
		if (levelTransform == null)
		{
			Debug.LogWarning("Cant find " + levelName + " in the mission map");
			return;
		}
		
		// Find the overlay that indictaes the progression of the player.
		Transform overlayTransform = levelTransform.FindChild("Overlay"+levelIndex);
		// A level without a matching overlay child fails here with a null reference.
		m_perLevelOverlay[xpLevel] = overlayTransform.gameObject;
		Vector3 overlayPosition = overlayTransform.localPosition;
		// Lifted slightly above the map so it draws over the level art; UpdateOverlays then sets a
		// lower height.
		overlayPosition.y = 0.05f;
		overlayTransform.localPosition = overlayPosition;
		
		// Find the group of locations within the map for this level and locale, and add the blip prefabs.
		SetupLocations(levelTransform, "FavelaLocations"+levelIndex, eLocaleOld.FAVELA, xpLevel);
		SetupLocations(levelTransform, "SwampLocations"+levelIndex, eLocaleOld.SWAMP, xpLevel);
		SetupLocations(levelTransform, "PrisonLocations"+levelIndex, eLocaleOld.PRISON, xpLevel);
	}
	
	void OnEnable()
	{
		m_map.SetActive(true);
		foreach (MeshRenderer mesh in m_mapMeshes)
		{
			mesh.gameObject.SetActive(true);
		}
		
		// Both run on every enable, so an overlay component is added again each time the screen is
		// shown.
		StartCoroutine(UpdateOverlays());
		StartCoroutine(SetupNavigator());
	}

	void OnDisable()
	{
		// Reset the navigator to avoid rubber-banding when the screen is re-activated.
		ChildDragNavigator nav = this.gameObject.GetComponent<ChildDragNavigator>();
		// Assumes a ChildDragNavigator sits on this object; none is added here.
		nav.Reset();
	}
	
	private IEnumerator SetupNavigator()
	{
		// Wait for the mission nodes to be finished.
		while (MissionMapNodeController.Instance() == null || !MissionMapNodeController.Instance().IsReady())
		{
			yield return 0;
		}
		
		// Find the left-most and right-most nodes.
		ChildDragNavigator nav = this.gameObject.GetComponent<ChildDragNavigator>();
		nav.Reset();
		// Positions are multiplied by their own scale before the offset is taken, so node x is
		// relative to the navigator.
		float navigatorX = nav.transform.position.x * nav.transform.lossyScale.x;
		MissionMapNode[] nodes = this.gameObject.GetComponentsInChildren<MissionMapNode>();
		// Sentinels that assume all nodes are within ±1000; with no nodes, the target comes to
		// zero before clamping.
		float minX = +1000.0f;
		float maxX = -1000.0f;
		foreach (MissionMapNode node in nodes)
		{
			float x = node.transform.position.x*node.transform.lossyScale.x - navigatorX;
			maxX = Mathf.Max(maxX, x);
			minX = Mathf.Min(minX, x);
		}
		
		// Centre the map in the display area, clamping such that we don't scroll off the map.
		Vector3 target = Vector3.right * -((minX+maxX)*0.5f);
		target.x = Mathf.Clamp(target.x, nav.m_minTranslation.x, nav.m_maxTranslation.x);
		nav.SetTranslation(target);
	}
	
	private void SetupLocations(Transform levelTransform, string locationNodeName, eLocaleOld locale, int xpLevel)
	{
		// Find the locations to populate with blips.
		Transform locationTransform = levelTransform.Find(locationNodeName);
		// A level may lack a locale; then it gets no blips.
		if (locationTransform != null)
		{
			for (int childIndex = 0; childIndex < locationTransform.childCount; ++childIndex)
			{
				GameObject location = locationTransform.GetChild(childIndex).gameObject;
				
				// Root node for all mission blips (Selected + Unselected)
				GameObject missionNode = new GameObject("Unselected");
				missionNode.transform.parent = location.transform;
				// Raised a little above the map so blips are not hidden by it.
				missionNode.transform.localPosition = Vector3.up*0.01f;
				// Add the component that is responsible for handling touch input for this node.
				MissionMapNode mmn = missionNode.AddComponent<MissionMapNode>();

				// Add the 5 different blips, one for each type.
				GameObject rescue = (GameObject)UnityEngine.Object.Instantiate(m_rescueBlipPrefab);
				rescue.name = "Rescue";
				rescue.transform.parent = missionNode.transform;
				rescue.transform.localPosition = Vector3.zero;
				
				GameObject escort = (GameObject)UnityEngine.Object.Instantiate(m_escortBlipPrefab);
				escort.name = "Escort";
				escort.transform.parent = missionNode.transform;
				escort.transform.localPosition = Vector3.zero;
				
				GameObject repair = (GameObject)UnityEngine.Object.Instantiate(m_repairBlipPrefab);
				repair.name = "Repair";
				repair.transform.parent = missionNode.transform;
				repair.transform.localPosition = Vector3.zero;
				
				GameObject exterminate = (GameObject)UnityEngine.Object.Instantiate(m_exterminateBlipPrefab);
				exterminate.name = "Exterminate";
				exterminate.transform.parent = missionNode.transform;
				exterminate.transform.localPosition = Vector3.zero;
				
				GameObject reinforcement = (GameObject)UnityEngine.Object.Instantiate(m_reinforcementBlipPrefab);
				reinforcement.name = "Reinforcement";
				reinforcement.transform.parent = missionNode.transform;
				reinforcement.transform.localPosition = Vector3.zero;
				
				mmn.m_xpLevel = xpLevel;
				mmn.m_locale = locale;
				
				// Add a blip that will be shown when the node is selected
				GameObject selected = (GameObject)UnityEngine.Object.Instantiate(m_selectedMissionBlipPrefab);
				selected.name = "Selected";
				// Parented to the location beside the "Unselected" node, not under it, and starts
				// inactive.
				selected.transform.parent = location.transform;
				selected.transform.localPosition = Vector3.up*0.01f;
				GameObjectUtils.SetActiveRecursively(selected, false);
			}
		}
	}
	
	private IEnumerator UpdateOverlays()
	{		
		// Wait for the player data to be ready.
		while (GameData.GetPlayerData() == null)
			yield return 0;
		
		for (int i = 0; i < m_perLevelOverlay.Length; ++i)
		{
			if (m_perLevelOverlay[i] != null)
			{
				Vector3 overlayPosition = m_perLevelOverlay[i].transform.localPosition;
				// Equal to 0.003, which is under the 0.05 set in SetupLevel.
				overlayPosition.y = 3000.0f/1000000.0f;
				m_perLevelOverlay[i].transform.localPosition = overlayPosition;
				
				// Initialise the component responsible for the progression of the player.
				MissionMapLevelOverlay overlay = m_perLevelOverlay[i].AddComponent<MissionMapLevelOverlay>();
				overlay.Initialise(i, m_flashingOverlayMaterial);
			}
		}
	}
}
