using System;
using UnityEngine;

namespace Game.Tests;

/// <summary>What the tests share to build objects as a scene holds them, and to boot as the host does.</summary>
internal static class TestScene
{
	public static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	public static T AddChild<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	/// <summary>
	/// The soldier's rifle as its prefab has it (spec, sound, bullet effect, muzzle), built inactive under the
	/// soldier so that its spec can be set before the gun wakes.
	/// </summary>
	public static GameObject AddRifle(GameObject soldier)
	{
		GameObject rifle = Child(soldier, "Rifle");
		rifle.SetActive(false);
		rifle.AddComponent<AutomaticGunSpec>();
		rifle.AddComponent<AudioSource>();
		GameObject bullet = new GameObject("Bullet");
		bullet.SetActive(false);
		bullet.AddComponent<LineRenderer>();
		bullet.AddComponent<Bullet>();
		AddChild<BulletManager>(rifle, "BulletEffect").m_bulletPrefab = bullet;
		AddChild<Muzzle>(rifle, "Muzzle");
		rifle.AddComponent<LocalAutomaticGun>();
		return rifle;
	}

	/// <summary>
	/// The scenes of the boot flow as the host registers them, against a server stand-in, BootFrontEnd loaded
	/// and frames run until the title screen offers tap-to-start (about 6 seconds: the splash shows for 3
	/// seconds of real time, then the loading screen fades; 20 seconds at most); then the title screen is
	/// handed on, the server still up.
	/// </summary>
	public static void BootToTitle(Action<TitleScreen15> then)
	{
		R2Server server = new R2Server();
		server.Start(0);
		try
		{
			Scenes.Register(server.Url);
			Application.LoadLevel("BootFrontEnd");
			TitleScreen15 title = null;
			Frames.Run(600, () =>
			{
				title = UnityEngine.Object.FindObjectOfType(typeof(TitleScreen15)) as TitleScreen15;
				return title != null && title.m_tapToStart.activeInHierarchy;
			});
			then(title);
		}
		finally
		{
			server.Stop();
		}
	}
}
