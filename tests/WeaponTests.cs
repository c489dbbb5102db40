/*
 * Fires, reloads and loads figures for each weapon class, in a level built fresh for each test.
 * ZombieInFront puts the player at camera height facing a zombie one metre ahead, for tests that
 * need a hit. Arm takes the level, a weapon type and its shop SKU, and returns the equipped
 * weapon. Theories repeat the same checks over the six weapon classes. The medkit tests treat
 * healing as a weapon with a clip and a reserve.
 */
using UnityEngine;
using Xunit;

public class WeaponTests : Play
{
	readonly Scenes.Level Level;

	public WeaponTests()
	{
		Level = Scenes.BuildLevel(0);
		Engine.Frame(Frame);
	}

	AI_Agent_Enemy ZombieInFront()
	{
		// The camera looks along +z at the torso of a zombie a metre away.
		Level.Player.transform.position = new Vector3(0, 1.25f, 0);
		return Scenes.Zombie(new Vector3(0, 0, 1f), Vector3.zero);
	}

	[Theory]
	[InlineData(typeof(WeaponPistol), ShopManager.IAPid.defaultLightWeapon, "Fire", 1)]
	[InlineData(typeof(WeaponPistolDouble), ShopManager.IAPid.weapon_p_beretta92d, "FireRight", 1)]
	[InlineData(typeof(WeaponRifle), ShopManager.IAPid.defaultHeavyWeapon, "Fire", 1)]
	[InlineData(typeof(WeaponSubMashineGun), ShopManager.IAPid.weapon_smg_mp5, "Fire", 2)]
	[InlineData(typeof(WeaponMashineGun), ShopManager.IAPid.weapon_mg_hk21, "Fire", 1)]
	[InlineData(typeof(WeaponSniperRifle), ShopManager.IAPid.weapon_sr_l96a1, "Fire", 1)]
	public void FiringSpendsARoundAndHitsTheZombie(System.Type type, ShopManager.IAPid sku, string trigger, int rounds)
	{
		ZombieInFront();
		Weapon weapon = Arm(Level, type, sku);
		// The SMG fires from two muzzles only when TwoHands is on and a secondary muzzle is set.
		// Its own transform is enough here, and it then spends two rounds per shot.
		if (weapon is WeaponSubMashineGun smg)
		{
			smg.TwoHands = true;
			smg.SecondaryMuzzle = weapon.transform;
		}
		int clip = weapon.Clip;

		weapon.Fire();
		Engine.Frame(Frame);
		weapon.EndFire();

		StatisticsManager stats = StatisticsManager.GetInstance();
		Assert.Equal(clip - rounds, weapon.Clip);
		// One trigger pull counts as one shot in the statistics, even when two rounds are spent.
		Assert.Equal(1, stats.Shots);
		Assert.True(stats.Hits >= 1);
		Assert.Equal(trigger, weapon.GetComponent<Animator>().LastTrigger);
		Assert.Equal("Shot", weapon.GetComponent<AudioSource>().LastPlayed.name);
		Assert.True(Shown("Impact").Length >= 1);
		// There is one muzzle flash per round spent, so the SMG shows two.
		Assert.Equal(rounds, Shown("MuzzleFlash").Length);
	}

	[Fact]
	public void AShotAtALegHitsTheLeg()
	{
		AI_Agent_Enemy zombie = Scenes.Zombie(new Vector3(0, 0, 2.4f), Vector3.zero);
		Transform leg = zombie.GetComponentInChildren<Zombie_Leg>().transform;
		// The player is turned toward the leg so the ray lands on it.
		Level.Player.transform.rotation = Quaternion.LookRotation(leg.position - Level.Player.transform.position);
		WeaponPistol pistol = Arm<WeaponPistol>(Level, ShopManager.IAPid.defaultLightWeapon);
		int health = zombie.Health;

		pistol.Fire();
		Engine.Frame(Frame);

		// A leg hit costs three times BaseDamage, matching the leg's 5 to 15 in the zombie tests.
		Assert.Equal(health - 3 * pistol.BaseDamage, zombie.Health);
		Assert.Equal(1, StatisticsManager.GetInstance().Hits);
		Assert.Equal(1, StatisticsManager.GetInstance().LegShots);
	}

	[Fact]
	public void DoublePistolsAlternateMuzzles()
	{
		WeaponPistolDouble pistols = Arm<WeaponPistolDouble>(Level, ShopManager.IAPid.weapon_p_beretta92d);
		// The secondary muzzle is a bare object under the player, so its child count shows where
		// the second flash went.
		pistols.SecondaryMuzzle = new GameObject("Left") { transform = { parent = Level.Player.transform } }.transform;
		Animator animator = pistols.GetComponent<Animator>();

		pistols.Fire();
		Engine.Frame(Frame);
		// The right gun fires first, flashing under the weapon. After 0.2 seconds the left fires,
		// flashing under the secondary muzzle.
		Assert.Equal("FireRight", animator.LastTrigger);
		Assert.Equal(1, pistols.transform.childCount);
		Run(0.2f);
		Assert.Equal("FireLeft", animator.LastTrigger);
		Assert.Equal(1, pistols.SecondaryMuzzle.childCount);
	}

	[Fact]
	public void FiguresComeFromTheDataFile()
	{
		WeaponRifle rifle = Level.Rifle;

		// These figures come from the rifle's row in the weapon data file.
		Assert.Equal("M16", rifle.WeaponName);
		Assert.Equal(Weapon.WeaponClassType.AssaultRifle, rifle.WeaponClass);
		Assert.Equal(30, rifle.Clip);
		Assert.Equal(150, rifle.Ammo);
		Assert.Equal(4, rifle.BaseDamage);

		// 700 rounds a minute: held for a second, the rifle fires 12 times (at 0 s and every 60/700 s).
		rifle.Fire();
		Run(1f);
		Assert.Equal(12, StatisticsManager.GetInstance().Shots);
	}

	[Theory]
	[InlineData(typeof(WeaponPistol), ShopManager.IAPid.defaultLightWeapon, 4, 1.02f)]
	[InlineData(typeof(WeaponPistolDouble), ShopManager.IAPid.weapon_p_beretta92d, 4, 4.8f)]
	[InlineData(typeof(WeaponRifle), ShopManager.IAPid.defaultHeavyWeapon, 4, 2.1f)]
	[InlineData(typeof(WeaponSubMashineGun), ShopManager.IAPid.weapon_smg_mp5, 4, 3f)]
	[InlineData(typeof(WeaponMashineGun), ShopManager.IAPid.weapon_mg_hk21, 8, 12f)]
	[InlineData(typeof(WeaponSniperRifle), ShopManager.IAPid.weapon_sr_l96a1, 171, 0.05f)]
	public void EachClassWorksOutItsFigures(System.Type type, ShopManager.IAPid sku, int damage, float spread)
	{
		// The weapon sits on a bare prefab registered under Weapons/Prefab, so LoadCSVData runs
		// without a level. The results depend only on the class and the SKU.
		GameObject prefab = new GameObject("Prefab");
		Resources.Add("Weapons/Prefab", prefab);
		Weapon weapon = (Weapon)prefab.AddComponent(type);
		weapon.GoogleIAPKey = sku;

		weapon.LoadCSVData();

		Assert.Equal(damage, weapon.BaseDamage);
		// Spread is compared to three decimal places.
		Assert.Equal(spread, weapon.Spread, 3);
	}

	[Fact]
	public void AnEmptyClipReloadsOnTheAnimationEvent()
	{
		WeaponRifle rifle = Level.Rifle;
		// With one round left, the first shot empties the clip. Within 0.5 s the empty reload
		// starts and no second shot is counted.
		rifle.Clip = 1;

		rifle.Fire();
		Run(0.5f);

		Assert.True(rifle.Reloading);
		Assert.Equal("ReloadEmpty", rifle.GetComponent<Animator>().LastTrigger);
		Assert.Equal(1, StatisticsManager.GetInstance().Shots);

		// ReloadDone is called here as the animation event would call it. The clip refills to 30
		// from the 150 reserve, leaving 120.
		rifle.ReloadDone();
		Assert.False(rifle.Reloading);
		Assert.Equal(30, rifle.Clip);
		Assert.Equal(120, rifle.Ammo);
	}

	[Fact]
	public void ReloadTopsUpTheClipAtTheReserveCost()
	{
		WeaponRifle rifle = Level.Rifle;

		// A partly full clip is topped up; the reserve pays only the gap.
		rifle.Clip = 10;
		rifle.Reload();
		rifle.ReloadDone();
		Assert.Equal(30, rifle.Clip);
		// A clip of 10 needs 20 rounds, so the reserve drops from 150 to 130.
		Assert.Equal(130, rifle.Ammo);

		// An empty clip takes what is left of a short reserve.
		rifle.Clip = 0;
		rifle.Ammo = 9;
		rifle.Reload();
		rifle.ReloadDone();
		// With 9 in reserve, the clip fills to 9 and the reserve is emptied.
		Assert.Equal(9, rifle.Clip);
		Assert.Equal(0, rifle.Ammo);

		// With no reserve there is no reload, but CollectableClipID 0 reloads for nothing.
		rifle.Clip = 0;
		rifle.Reload();
		Assert.False(rifle.Reloading);
		WeaponPistol pistol = Arm<WeaponPistol>(Level, ShopManager.IAPid.defaultLightWeapon);
		pistol.Clip = 0;
		pistol.Ammo = 0;
		pistol.Reload();
		pistol.ReloadDone();
		// The pistol's full clip is 17, and the reserve stays at 0.
		Assert.Equal(17, pistol.Clip);
		Assert.Equal(0, pistol.Ammo);
	}

	[Theory]
	[InlineData(typeof(WeaponPistol), ShopManager.IAPid.defaultLightWeapon)]
	[InlineData(typeof(WeaponPistolDouble), ShopManager.IAPid.weapon_p_beretta92d)]
	[InlineData(typeof(WeaponRifle), ShopManager.IAPid.defaultHeavyWeapon)]
	[InlineData(typeof(WeaponSubMashineGun), ShopManager.IAPid.weapon_smg_mp5)]
	[InlineData(typeof(WeaponMashineGun), ShopManager.IAPid.weapon_mg_hk21)]
	[InlineData(typeof(WeaponSniperRifle), ShopManager.IAPid.weapon_sr_l96a1)]
	public void APartlyFullClipTakesOnlyWhatTheReserveHolds(System.Type type, ShopManager.IAPid sku)
	{
		Weapon weapon = Arm(Level, type, sku);
		// CollectableClipID 1 makes the reload draw on the reserve, unlike the free ID 0 case
		// above.
		weapon.CollectableClipID = 1;
		weapon.Clip = 2;
		weapon.Ammo = 1;

		weapon.Reload();
		// SendMessage reaches ReloadDone by name, the way an animation event does.
		weapon.SendMessage("ReloadDone");

		// In every class, 2 rounds in the clip plus the single reserve round make 3.
		Assert.Equal(3, weapon.Clip);
		Assert.Equal(0, weapon.Ammo);
	}

	[Fact]
	public void TwoHandsFireTheLastRoundAndReload()
	{
		WeaponSubMashineGun smg = Arm<WeaponSubMashineGun>(Level, ShopManager.IAPid.weapon_smg_mp5);
		smg.TwoHands = true;
		// With one round left, the two-handed SMG still fires it, and the empty clip starts a
		// reload in the same frame.
		smg.SecondaryMuzzle = smg.transform;
		smg.Clip = 1;

		smg.Fire();
		Engine.Frame(Frame);

		Assert.Equal(0, smg.Clip);
		Assert.True(smg.Reloading);
	}

	[Fact]
	public void MedkitHealsAndReloadsFromItsReserve()
	{
		Weapon_Medkit medkit = Level.Medkit;
		// From 40, one use heals to 100. The clip of one is refilled from a reserve of three,
		// leaving 2.
		Level.Player.Health = 40;

		medkit.Fire();
		Engine.Frame(Frame);

		Assert.Equal(100, Level.Player.Health);
		Assert.Equal(1, medkit.Clip);
		Assert.Equal(2, medkit.Ammo);
		Assert.Equal("Medkit_use", Level.Player.GetComponent<AudioSource>().LastPlayed.name);
	}

	[Fact]
	public void MedkitCapsAtBaseHealthThenOverheals()
	{
		Weapon_Medkit medkit = Level.Medkit;
		Level.Player.Health = 90;

		medkit.Fire();
		Run(1f);
		// From 90, the first use stops at 100 with no message. The second use adds 20 past that to
		// 120 and shows Overheal.
		Assert.Equal(100, Level.Player.Health);
		Assert.False(MessageBox.GetInstance().Box.activeSelf);

		medkit.Fire();
		Run(1f);
		Assert.Equal(120, Level.Player.Health);
		Assert.True(MessageBox.GetInstance().Box.activeSelf);
		Assert.Equal("Overheal", MessageBox.GetInstance().Message.text);

		// The reserve held three: the last use leaves nothing to reload.
		medkit.Fire();
		Run(1f);
		medkit.Fire();
		Run(1f);
		// Four uses in all: one from the clip and three from the reserve.
		Assert.Equal(0, medkit.Clip);
		Assert.Equal(0, medkit.Ammo);
	}
}
