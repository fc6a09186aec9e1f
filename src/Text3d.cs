using UnityEngine;

/// <summary>
/// One slot of MessageManager3d's pool: a label that fades out at fadeSpeed (alpha per second)
/// while drifting at velocity, or stays over the world point pos.
/// </summary>
public struct Text3d
{
	public GameObject textGO;
	public UILabel textComp;
	public bool active;
	public Vector3 pos;
	public Vector3 velocity;
	public Color color;
	public float fadeSpeed;
}
