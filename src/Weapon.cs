using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The base class of every weapon: its figures from the weapons data file, the trigger, the shot's
/// raycast and effects, and the reload cycle that each weapon animates.
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AudioSource))]
public abstract class Weapon : MonoBehaviour
{
	public enum WeaponClassType
	{
		AssaultRifle,
		Shotgun,
		Mashinegun,
		SMG,
		Pistol,
		SniperRifle,
		Attachment
	}

	private const float ShotDistance = 200f;
	private const float MuzzleFlashTime = 0.1f;

	public ShopManager.IAPid GoogleIAPKey;
	public string WeaponName;
	public WeaponClassType WeaponClass;
	public Sprite WeaponShopIcon;
	public Sprite WeaponIcon;

	[Header("Figures")]
	public float Caliber;
	public float ProjectileWeight;
	public int FireRate;
	public int ClipSize;
	public int BaseDamage;
	public float Spread;

	[Header("Ammo")]
	public int Clip;
	public int Ammo;
	public int CollectableClipID;
	public bool Reloading;

	[Header("Scene")]
	public Transform Muzzle;
	public PhysicMaterial MuzzleFlash;
	public List<AudioClip> ShotSounds = new List<AudioClip>();

	private float ShotDelay;
	private float SpreadCone;
	private bool Firing;
	private float NextShot;
	private Vector3 ShotOrigin;
	private Vector3 ShotDirection;

	protected abstract void Init();
	public abstract void CalculateWeaponParameters();
	protected abstract void ReloadAnimation();
	protected abstract void FireNow();
	protected abstract void LoadAmmoIntoClip(int count, int AmmoDecrement);
	protected abstract void ReloadIfEmpty();
	protected abstract void AnimateStatAmmo();

	void Awake()
	{
		LoadCSVData();
		Init();
		Clip = ClipSize;
	}

	/// <summary>
	/// Reads this weapon's row of the weapons data file: name, class, caliber, projectile weight, fire
	/// rate, clip size, starting reserve and CollectableClipID.
	/// </summary>
	public void LoadCSVData()
	{
		foreach (string line in (Resources.Load("WeaponsData") as TextAsset).text.Split('\n'))
		{
			string[] row = line.Trim().Split(',');

			if (row[0] == GoogleIAPKey.ToString())
			{
				WeaponName = row[1];
				WeaponClass = (WeaponClassType)System.Enum.Parse(typeof(WeaponClassType), row[2]);
				Caliber = float.Parse(row[3], CultureInfo.InvariantCulture);
				ProjectileWeight = float.Parse(row[4], CultureInfo.InvariantCulture);
				FireRate = int.Parse(row[5]);
				ClipSize = int.Parse(row[6]);
				Ammo = int.Parse(row[7]);
				CollectableClipID = int.Parse(row[8]);
			}
		}

		CalculateWeaponParameters();
	}

	/// <summary>
	/// From the final figures: the delay between shots (FireRate is rounds a minute) and the spread cone,
	/// Spread degrees wide on each side.
	/// </summary>
	protected void CalculateExtraParameters()
	{
		ShotDelay = 60f / FireRate;
		SpreadCone = Spread;
	}

	/// <summary>
	/// Presses the trigger; EndFire releases it.
	/// </summary>
	public void Fire()
	{
		Firing = true;
	}

	public void EndFire()
	{
		Firing = false;
	}

	void Update()
	{
		// The time to the next shot carries over from frame to frame, but does not build up while idle.
		NextShot = Mathf.Max(NextShot - Time.deltaTime, -Time.deltaTime);

		if (!Firing || Reloading || NextShot > 0)
		{
			return;
		}

		if (Clip > 0)
		{
			FireNow();
			NextShot += ShotDelay;
		}

		ReloadIfEmpty();
	}

	public void Reload()
	{
		if (Reloading || Clip >= ClipSize || (Ammo <= 0 && CollectableClipID != 0))
		{
			return;
		}

		Reloading = true;
		ReloadAnimation();
	}

	public void ReloadEnd()
	{
		Reloading = false;
	}

	/// <summary>
	/// The shot leaves the main camera along its forward, turned at random within the spread cone.
	/// </summary>
	protected void GetLocalDirections()
	{
		Transform view = Camera.main.transform;
		Quaternion deviation = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Quaternion.Euler(Random.Range(0f, SpreadCone), 0, 0);

		ShotOrigin = view.position;
		ShotDirection = view.rotation * (deviation * Vector3.forward);
	}

	/// <summary>
	/// Casts the shot, places the impact effect of the surface hit and hits a zombie part; true on a
	/// zombie hit.
	/// </summary>
	protected bool RaycastShot()
	{
		RaycastHit hit;

		if (!Physics.Raycast(ShotOrigin, ShotDirection, out hit, ShotDistance))
		{
			return false;
		}

		Singleton<EffectManager>.GetInstance().InstantiateEffect(hit.collider.sharedMaterial, hit.point, hit.normal, null);

		Zombie_Damager part = hit.collider.GetComponent<Zombie_Damager>();

		if (part == null)
		{
			return false;
		}

		part.Hit(BaseDamage);
		return true;
	}

	protected void PlayRandomShotSound()
	{
		if (ShotSounds.Count > 0)
		{
			PlaySound(ShotSounds[Utils.RandomRange(0, ShotSounds.Count - 1)]);
		}
	}

	protected void MuzzleFlashShow()
	{
		MuzzleFlashShow(Muzzle);
	}

	protected void MuzzleFlashShow(Transform muzzle)
	{
		Singleton<EffectManager>.GetInstance().InstantiateEffect(MuzzleFlash, muzzle.position, muzzle.forward, muzzle, MuzzleFlashTime);
	}

	protected void AnimatorChange(string trigger)
	{
		GetComponent<Animator>().SetTrigger(trigger);
	}

	protected void PlaySound(AudioClip clip)
	{
		if (clip != null)
		{
			GetComponent<AudioSource>().PlayOneShot(clip);
		}
	}
}
