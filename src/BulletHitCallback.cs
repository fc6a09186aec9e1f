using UnityEngine;

/// <summary>
/// Called when a bullet hits something: the object hit and where.
/// </summary>
public delegate void BulletHitCallback(GameObject hitObject, Vector3 hitPoint);
