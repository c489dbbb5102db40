using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Класс модели Пистолета.
/// </summary>
public class WeaponPistol : Weapon
{
    /// <summary>
    /// Звук выхода патронов из рожка.
    /// </summary>
    public AudioClip ClipOutSound;

    /// <summary>
    /// Звук ухода патронов в рожок.
    /// </summary>
    public AudioClip ClipInSound;

    /// <summary>
    /// Звук потягения затвора.
    /// </summary>
    public AudioClip SlidePullSound;

    /// <summary>
    /// Звук выдергивания затвора.
    /// </summary>
    public AudioClip SlideReleaseSound;

    protected override void Init()
    {
    }

    public override void CalculateWeaponParameters()
    {
        // A quarter of the summed stats, with the fraction dropped: Caliber 9 and ProjectileWeight
        // 8 give 4.
        BaseDamage = (int)((Caliber + ProjectileWeight) / 4);
        // The float divisors keep the ratios fractional. BaseDamage 4, FireRate 300 and ClipSize
        // 12 give 4 × 0.3 × 0.3 = 0.36, which is doubled to 0.72 next.
        Spread = BaseDamage * (FireRate / 1000f) * (ClipSize / 40f);
        Spread *= 2f;
        CalculateExtraParameters();
    }

    protected override void ReloadAnimation()
    {
        AnimatorChange("ReloadEmpty");
    }

    protected override void FireNow()
    {
        // Ammo is spent and Shots counted before the raycast, so misses count as shots and Hits
        // rises only on a reported hit.
        AnimateStatAmmo();
        GetLocalDirections();

        if (RaycastShot())
        {
            StatisticsManager.GetInstance().Hits++;
        }
    }

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
         // A partly full clip is topped up toward ClipSize, and the reserve cost is capped at the gap.
         if (Clip > 0)
        {
            count = Mathf.Min(ClipSize - Clip, count);
            AmmoDecrement = Mathf.Min(count, AmmoDecrement);
        }

        Clip += count;
        Ammo -= AmmoDecrement;

        ReloadEnd();
    }

    protected override void ReloadIfEmpty()
    {
        // This is skipped while Reloading, so it does not restart a reload already in progress.
        if (Clip == 0 && !Reloading)
        {
            Reload();
        }
    }

    protected override void AnimateStatAmmo()
    {
        PlayRandomShotSound();
        MuzzleFlashShow();
        AnimatorChange("Fire");
        Clip--;
        StatisticsManager.GetInstance().Shots++;
    }

    /// <summary>
    /// Вызывается после окончания анимации перезарядки.
    /// </summary>
    public void ReloadDone()
    {
        // Id 0 reloads without touching the reserve.
        if (CollectableClipID == 0)
        {
            LoadAmmoIntoClip(ClipSize, 0);
            return;
        }

        if (Ammo >= ClipSize)
        {
            LoadAmmoIntoClip(ClipSize, ClipSize);
        }
        else if (Ammo < ClipSize)
        {
            // An empty clip with ClipSize 12 and Ammo 5 ends with Clip 5 and Ammo 0.
            LoadAmmoIntoClip(Ammo, Ammo);
        }

    }

    /// <summary>
    /// Воспроизведение звука ухода патронов в рожок.
    /// </summary>
    public void PlayClipInSound()
    {
        PlaySound(ClipInSound);
    }

    /// <summary>
    /// Воспроизведение звука выхода патронов из рожка.
    /// </summary>
    public void PlayClipOutSound()
    {
        PlaySound(ClipOutSound);
    }

    /// <summary>
    /// Воспроизведение звука потягения затвора.
    /// </summary>
    public void PlaySlidePullSound()
    {
        PlaySound(SlidePullSound);
    }

    /// <summary>
    /// Воспроизведение звука выдергивания затвора.
    /// </summary>
    public void PlaySlideReleaseSound()
    {
        PlaySound(SlideReleaseSound);
    }
}
