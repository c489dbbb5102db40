using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world with its own saved data folder, as a fresh install would.
/// </summary>
public abstract class Play : IDisposable
{
	protected const float Frame = 1f / 60f;
	protected readonly List<string> Log = new List<string>();

	protected Play()
	{
		Engine.Clear();
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Application.logMessageReceived += (text, stack, type) =>
		{
			Log.Add(text);
			if (type == LogType.Exception) Thrown = Thrown ?? text + "\n" + stack;
		};
		UnityEngine.Random.InitState(7);
	}

	/// <summary>What the game's messages threw during the test; the engine only logs it, as Unity does.</summary>
	protected string Thrown;

	public void Dispose()
	{
		Engine.Clear();
		Directory.Delete(Application.persistentDataPath, true);
		Assert.Null(Thrown);
	}

	protected static void Run(float seconds)
	{
		Engine.Frames((int)Math.Ceiling(seconds / Frame), Frame);
	}

	protected static void Online()
	{
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	/// <summary>A weapon on the player's camera, wired before it wakes as a prefab's would be.</summary>
	protected static Weapon Arm(Scenes.Level level, Type type, ShopManager.IAPid sku)
	{
		GameObject go = Scenes.Inactive(type.Name, level.Player.transform);
		Weapon weapon = (Weapon)go.AddComponent(type);
		weapon.GoogleIAPKey = sku;
		weapon.Muzzle = go.transform;
		weapon.MuzzleFlash = Scenes.Material<PhysicMaterial>("PhysicsMaterials/MuzzleFlash");
		weapon.ShotSounds.Add(AudioClip.Create("Shot", 4410, 1, 44100, false));
		go.SetActive(true);
		level.Player.CurrentWeapon = weapon;
		return weapon;
	}

	protected static T Arm<T>(Scenes.Level level, ShopManager.IAPid sku) where T : Weapon
	{
		return (T)Arm(level, typeof(T), sku);
	}

	/// <summary>How many effects of a kind are out of their pool.</summary>
	protected static Transform[] Shown(string effect)
	{
		return Array.FindAll(Resources.FindObjectsOfTypeAll<Transform>(), t => t.name.StartsWith(effect + "_") && t.name.EndsWith("(Clone)") && t.gameObject.activeInHierarchy);
	}
}
