/*
 * Exposes ObscuredPrefs keys as static properties with defaults. Every setter, SetOfflinePurchase
 * and Exterminatus raise UpdatePlayer after writing, so listeners read the new value.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The saved player data. UpdatePlayer is raised whenever it changes.
/// </summary>
public static class PlayerDataManager
{
	public static event Action UpdatePlayer;

	public static string PlayerName
	{
		get { return ObscuredPrefs.GetString("PlayerName", string.Empty); }
		set { ObscuredPrefs.SetString("PlayerName", value); Changed(); }
	}

	public static int XP
	{
		get { return ObscuredPrefs.GetInt("XP", 0); }
		set { ObscuredPrefs.SetInt("XP", value); Changed(); }
	}

	public static int Arena
	{
		get { return ObscuredPrefs.GetInt("Arena", 0); }
		set { ObscuredPrefs.SetInt("Arena", value); Changed(); }
	}

	public static string LightWeapon
	{
		// The defaults are the enum names of the default SKUs, the same strings weapons are keyed
		// by.
		get { return ObscuredPrefs.GetString("LightWeapon", ShopManager.IAPid.defaultLightWeapon.ToString()); }
		set { ObscuredPrefs.SetString("LightWeapon", value); Changed(); }
	}

	public static string HeavyWeapon
	{
		get { return ObscuredPrefs.GetString("HeavyWeapon", ShopManager.IAPid.defaultHeavyWeapon.ToString()); }
		set { ObscuredPrefs.SetString("HeavyWeapon", value); Changed(); }
	}

	public static bool GetOfflinePurchase(string SKU)
	{
		// Each SKU has its own flag under "Offline_" plus the SKU, and it reads false until it is
		// set.
		return ObscuredPrefs.GetBool("Offline_" + SKU, false);
	}

	public static void SetOfflinePurchase(string SKU, bool purchased)
	{
		ObscuredPrefs.SetBool("Offline_" + SKU, purchased);
		Changed();
	}

	/// <summary>
	/// Wipes all saved player data.
	/// </summary>
	public static void Exterminatus()
	{
		// Once every key is deleted, each getter falls back to its default.
		ObscuredPrefs.DeleteAll();
		Changed();
	}

	private static void Changed()
	{
		// With no subscribers the event is null, so it is only raised when someone listens.
		if (UpdatePlayer != null)
		{
			UpdatePlayer();
		}
	}
}
