using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers over the scene hierarchy: finding children by name at any depth, switching whole
/// branches on and off, layers, messages to children and the animations and renderers under an
/// object. Searches include inactive children.
/// </summary>
public static class GameObjectUtils
{
	/// <summary>
	/// Sets the active state of the object and of every object under it. When switching on,
	/// the children go first and the object last, so each OnEnable below sees the whole branch
	/// already active and may switch parts of it off again. A null object is ignored.
	/// </summary>
	public static void SetActiveRecursively(GameObject go, bool active)
	{
		if (go == null)
		{
			return;
		}

		if (active)
		{
			SetChildrenActive(go.transform, true, true);
			go.SetActive(true);
		}
		else
		{
			go.SetActive(false);
			SetChildrenActive(go.transform, false, true);
		}
	}

	/// <summary>
	/// Same as SetActiveRecursively, for the object of a transform.
	/// </summary>
	public static void EnableRecursive(Transform root, bool enable)
	{
		if (root == null)
		{
			return;
		}
		SetActiveRecursively(root.gameObject, enable);
	}

	/// <summary>
	/// Sets the active state of the children of an object but not of the object itself; with
	/// recursive set, of every object below it.
	/// </summary>
	public static void EnableChildren(Transform root, bool enable, bool recursive)
	{
		if (root == null)
		{
			return;
		}
		SetChildrenActive(root, enable, recursive);
	}

	private static void SetChildrenActive(Transform root, bool active, bool recursive)
	{
		foreach (Transform child in GetChildren(root))
		{
			if (recursive)
			{
				SetActiveRecursively(child.gameObject, active);
			}
			else
			{
				child.gameObject.SetActive(active);
			}
		}
	}

	/// <summary>
	/// The first object below root (depth first, inactive ones included, root itself excluded)
	/// with the given name, or null.
	/// </summary>
	public static Transform FindChildTransform(Transform root, string name)
	{
		if (root == null)
		{
			return null;
		}

		for (int i = 0; i < root.childCount; ++i)
		{
			Transform child = root.GetChild(i);
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindChildTransform(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static GameObject FindChildGameObject(Transform root, string name)
	{
		Transform child = FindChildTransform(root, name);
		return (child != null) ? child.gameObject : null;
	}

	/// <summary>
	/// The T on the child with the given name (see FindChildTransform), or null if there is no
	/// such child or it has no T.
	/// </summary>
	public static T GetChildComponent<T>(this Transform root, string name) where T : Component
	{
		Transform child = FindChildTransform(root, name);
		return (child != null) ? child.GetComponent<T>() : null;
	}

	/// <summary>
	/// The first T on root or below it, looking through inactive objects too.
	/// </summary>
	public static T GetComponentInChildrenInactive<T>(Transform root) where T : Component
	{
		if (root == null)
		{
			return null;
		}
		T[] found = root.gameObject.GetComponentsInChildren<T>(true);
		return (found.Length > 0) ? found[0] : null;
	}

	/// <summary>
	/// The first component of the type on the transform or on one of its parents, nearest first.
	/// </summary>
	public static Component FindComponentInParents(Transform start, Type type)
	{
		for (Transform t = start; t != null; t = t.parent)
		{
			foreach (Component component in t.gameObject.GetComponents<Component>())
			{
				if (component != null && type.IsInstanceOfType(component))
				{
					return component;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Sends the message to every child (to every object below root if recursive), not to root
	/// itself. Children that do not handle it are skipped.
	/// </summary>
	public static void SendMessageToChildren(Transform root, string message, bool recursive)
	{
		foreach (Transform child in GetChildren(root))
		{
			if (child == null)
			{
				continue;
			}
			child.gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			if (recursive)
			{
				SendMessageToChildren(child, message, true);
			}
		}
	}

	/// <summary>
	/// As above, passing the value with the message.
	/// </summary>
	public static void SendMessageToChildren(Transform root, string message, object value, bool recursive = true)
	{
		foreach (Transform child in GetChildren(root))
		{
			if (child == null)
			{
				continue;
			}
			child.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
			if (recursive)
			{
				SendMessageToChildren(child, message, value, true);
			}
		}
	}

	/// <summary>
	/// As above, sending an object to every object below root; without it, an object passed with
	/// no recursive flag would bind to the bool form through its conversion to bool.
	/// </summary>
	public static void SendMessageToChildren(Transform root, string message, UnityEngine.Object value)
	{
		SendMessageToChildren(root, message, (object)value, true);
	}

	/// <summary>
	/// Puts root and everything below it on the layer.
	/// </summary>
	public static void SetLayersRecursive(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		for (int i = 0; i < root.childCount; ++i)
		{
			SetLayersRecursive(root.GetChild(i), layer);
		}
	}

	/// <summary>
	/// Moves only the objects still on the Default layer (0) to the layer, so objects given a
	/// layer of their own keep it.
	/// </summary>
	public static void SetDefaultLayersRecursive(Transform root, int layer)
	{
		if (root.gameObject.layer == 0)
		{
			root.gameObject.layer = layer;
		}
		for (int i = 0; i < root.childCount; ++i)
		{
			SetDefaultLayersRecursive(root.GetChild(i), layer);
		}
	}

	/// <summary>
	/// A copy of the prefab under parent, keeping the prefab's local position, rotation and scale.
	/// </summary>
	public static GameObject InstanitateUnderParent(this Transform parent, GameObject prefab)
	{
		GameObject copy = UnityEngine.Object.Instantiate(prefab) as GameObject;
		Transform t = copy.transform;
		t.parent = parent;
		t.localPosition = prefab.transform.localPosition;
		t.localRotation = prefab.transform.localRotation;
		t.localScale = prefab.transform.localScale;
		return copy;
	}

	/// <summary>
	/// Plays the default clip of every active Animation on or below the object.
	/// </summary>
	public static void PlayAnimations(GameObject go)
	{
		foreach (Animation anim in go.GetComponentsInChildren<Animation>())
		{
			anim.Play();
		}
	}

	/// <summary>
	/// The state of the named clip in the first Animation on or below the object that has it, or
	/// null.
	/// </summary>
	public static AnimationState FindAnimationStateInChildren(GameObject go, string clipName)
	{
		foreach (Animation anim in go.GetComponentsInChildren<Animation>(true))
		{
			AnimationState state = anim[clipName];
			if (state != null)
			{
				return state;
			}
		}
		return null;
	}

	/// <summary>
	/// Switches every renderer on or below root on or off, leaving the objects active.
	/// </summary>
	public static void ToggleRendering(Transform root, bool enable)
	{
		foreach (Renderer r in root.gameObject.GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = enable;
		}
	}

	/// <summary>
	/// Gives every renderer on or below root its own material instance now, so the copy is not
	/// made on the frame the object first shows.
	/// </summary>
	public static void ForceMaterialsToLoad(Transform root)
	{
		foreach (Renderer r in root.gameObject.GetComponentsInChildren<Renderer>(true))
		{
			// Reading renderer.material is what makes the engine copy the shared material.
			Material instance = r.material;
		}
	}

	/// <summary>
	/// World space bounds around every renderer on or below the object; an empty box at its
	/// position when it has none.
	/// </summary>
	public static Bounds GetMeshBounds(this GameObject go)
	{
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>(true);
		if (renderers.Length == 0)
		{
			return new Bounds(go.transform.position, Vector3.zero);
		}

		Bounds bounds = renderers[0].bounds;
		for (int i = 1; i < renderers.Length; ++i)
		{
			bounds.Encapsulate(renderers[i].bounds);
		}
		return bounds;
	}

	/// <summary>
	/// The children as they are now, so that handlers may reparent or destroy them meanwhile.
	/// </summary>
	private static List<Transform> GetChildren(Transform root)
	{
		List<Transform> children = new List<Transform>(root.childCount);
		for (int i = 0; i < root.childCount; ++i)
		{
			children.Add(root.GetChild(i));
		}
		return children;
	}
}
