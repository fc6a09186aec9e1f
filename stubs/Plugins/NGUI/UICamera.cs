// Stand-in for NGUI's UICamera (third-party UI library)
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the mouse and touches into NGUI's messages. Each frame the first active UICamera finds the collider
/// under each pointer through the UI cameras and sends it OnHover(bool), OnPress(bool), OnDrag(delta)
/// and OnClick (press and release on the same object); a press that hits nothing goes to fallThrough.
/// currentTouch and currentTouchID tell the receiver which pointer it is (-1 the mouse, else the
/// finger). With ignoreInput set nothing is sent. This machine has no input, so it sends nothing.
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>What NGUI knows of one pointer.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public GameObject current;
		public GameObject pressed;
	}

	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -1;
	public static GameObject fallThrough;
	public static bool ignoreInput = false;

	public float rangeDistance = 1000f;

	static readonly List<UICamera> g_cameras = new List<UICamera>();
	static readonly MouseOrTouch g_mouse = new MouseOrTouch();
	static readonly Dictionary<int, MouseOrTouch> g_touches = new Dictionary<int, MouseOrTouch>();

	Camera mCam;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			return mCam;
		}
	}

	/// <summary>The UICamera drawing the given layer (the one on that layer), or null.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		foreach (UICamera cam in g_cameras)
		{
			if (cam != null && cam.gameObject.layer == layer) return cam;
		}
		return null;
	}

	void Awake()
	{
		g_cameras.Add(this);
	}

	void OnDestroy()
	{
		g_cameras.Remove(this);
	}

	void Update()
	{
		if (ignoreInput || FirstActive() != this) return;

		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				MouseOrTouch t;
				if (!g_touches.TryGetValue(touch.fingerId, out t))
				{
					t = new MouseOrTouch();
					t.pos = touch.position;
					g_touches[touch.fingerId] = t;
				}
				bool released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
				Process(t, touch.fingerId, touch.position, touch.phase == TouchPhase.Began, released, false);
				if (released) g_touches.Remove(touch.fingerId);
			}
		}
		else
		{
			Vector3 mouse = Input.mousePosition;
			Process(g_mouse, -1, new Vector2(mouse.x, mouse.y), Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0), true);
		}
	}

	static UICamera FirstActive()
	{
		foreach (UICamera cam in g_cameras)
		{
			if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy) return cam;
		}
		return null;
	}

	static void Process(MouseOrTouch t, int id, Vector2 pos, bool pressed, bool released, bool hover)
	{
		currentTouch = t;
		currentTouchID = id;
		t.delta = pos - t.pos;
		t.pos = pos;
		GameObject hit = Raycast(pos);

		if (hover && !pressed && t.pressed == null && hit != t.current)
		{
			Notify(t.current, "OnHover", false);
			Notify(hit, "OnHover", true);
		}
		t.current = hit;

		if (pressed)
		{
			t.pressed = (hit != null) ? hit : fallThrough;
			Notify(t.pressed, "OnPress", true);
		}
		else if (t.pressed != null && t.delta != Vector2.zero)
		{
			Notify(t.pressed, "OnDrag", t.delta);
		}

		if (released && t.pressed != null)
		{
			GameObject go = t.pressed;
			t.pressed = null;
			Notify(go, "OnPress", false);
			if (go == hit) Notify(go, "OnClick", null);
		}

		currentTouch = null;
		currentTouchID = -1;
	}

	/// <summary>The nearest collider under the screen point, through every UI camera.</summary>
	static GameObject Raycast(Vector2 pos)
	{
		foreach (UICamera cam in g_cameras)
		{
			if (cam == null || !cam.enabled || !cam.gameObject.activeInHierarchy || cam.cachedCamera == null) continue;
			Ray ray = cam.cachedCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0f));
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, cam.rangeDistance, 1 << cam.gameObject.layer))
			{
				return hit.collider.gameObject;
			}
		}
		return null;
	}

	static void Notify(GameObject go, string funcName, object arg)
	{
		if (go == null) return;
		if (arg == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, arg, SendMessageOptions.DontRequireReceiver);
	}
}
