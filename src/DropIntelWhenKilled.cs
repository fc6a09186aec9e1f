/*
 * Prepares a hidden intel pickup and a pickup icon for its object, then reveals the pickup at the
 * object's position when OnKilled arrives. The icon's visibility follows the first skinned mesh in
 * the children, or else the first plain mesh. A RelayVisibilityMessages component on that renderer
 * holds the icon's handlers, added in Start and removed in OnDisable.
 */
using UnityEngine;

internal class DropIntelWhenKilled : MonoBehaviour
{
	private GameObject m_pickup;

	private PickupIcon m_icon;

	private RelayVisibilityMessages m_visibilityRelay;

	private void Start()
	{
		GameObject iconOffset = new GameObject("IconOffset");
		iconOffset.transform.parent = base.transform;
		// The icon sits two units above the object's origin as a child, so it moves with the
		// object.
		iconOffset.transform.localPosition = new Vector3(0f, 2f);
		GameObject pickupPrefab = Resources.Load("Extraction15/PickUps/ResearchPickup", typeof(GameObject)) as GameObject;
		m_pickup = UnityEngine.Object.Instantiate(pickupPrefab) as GameObject;
		// The pickup is unparented so it stays put once dropped, and it is kept inactive until the
		// kill.
		m_pickup.transform.parent = null;
		m_pickup.transform.localPosition = Vector3.zero;
		m_pickup.transform.localRotation = Quaternion.identity;
		m_pickup.name = "IntelDrop " + base.gameObject.name;
		GameObjectUtils.SetActiveRecursively(m_pickup, false);
		m_icon = iconOffset.AddComponent<PickupIcon>();
		m_icon.m_bottomLeftUV = new Vector2(0.5f, 0f);
		m_icon.m_topRightUV = new Vector2(1f, 0.5f);
		m_icon.m_lineBottomLeftUV = new Vector2(0.7f, 0.4f);
		m_icon.m_lineTopRightUV = new Vector2(0.7f, 0.4f);
		m_icon.m_size = 0.035f;
		m_icon.m_iconOffset = new Vector2(5f, 10f);
		m_icon.m_lineTopOffset = new Vector2(8f, 14f);
		GameObject rendererObject = null;
		SkinnedMeshRenderer skinnedMeshRenderer = base.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		if (skinnedMeshRenderer != null)
		{
			rendererObject = skinnedMeshRenderer.gameObject;
		}
		else
		{
			MeshRenderer meshRenderer = base.gameObject.GetComponentInChildren<MeshRenderer>();
			rendererObject = meshRenderer.gameObject;
		}
		m_visibilityRelay = rendererObject.AddComponent<RelayVisibilityMessages>();
		m_visibilityRelay.m_visibleCallbacks.Add(m_icon.OnBecameVisible);
		m_visibilityRelay.m_invisibleCallbacks.Add(m_icon.OnBecameInvisible);
	}

	private void OnDisable()
	{
		m_visibilityRelay.m_visibleCallbacks.Remove(m_icon.OnBecameVisible);
		m_visibilityRelay.m_invisibleCallbacks.Remove(m_icon.OnBecameInvisible);
		// Disabling ends this component for good: it destroys itself and the icon object after
		// unhooking the relay.
		Object.Destroy(this);
		Object.Destroy(m_icon.gameObject);
	}

	private void OnKilled(bool killedByPlayer)
	{
		GameObjectUtils.SetActiveRecursively(m_pickup, true);
		m_pickup.transform.position = base.transform.position;
		// The icon is hidden once the pickup itself is out.
		m_icon.gameObject.SetActive(false);
	}
}
