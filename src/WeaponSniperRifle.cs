using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Класс модели Снайперской Винтовки.
/// </summary>
public class WeaponSniperRifle : Weapon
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
        // Ten times the summed stats, truncated: Caliber 8 and ProjectileWeight 10 give 180.
        BaseDamage = (int)((Caliber + ProjectileWeight) * 10);
        // Spread depends only on FireRate, not on damage or clip size: FireRate 30 gives 0.05 and
        // 60 gives 0.1. The float divisor keeps rates below 30 from becoming 0.
        Spread = 0.05f * (FireRate / 30f);
        CalculateExtraParameters();
    }

    protected override void ReloadAnimation()
    {
        AnimatorChange("ReloadEmpty");
    }

    protected override void FireNow()
    {
        // The shot is counted and the round spent before the raycast, so Hits can only trail
        // Shots.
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
        // This is guarded by Reloading so an empty clip does not retrigger a reload in progress.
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
        // Id 0 refills the clip with no reserve cost.
        if (CollectableClipID == 0)
        {
            LoadAmmoIntoClip(ClipSize, 0);
            return;
        }

        if (Ammo >= ClipSize)
        {
            // ClipSize 5, an empty clip and Ammo 20 end with Clip 5 and Ammo 15.
            LoadAmmoIntoClip(ClipSize, ClipSize);
        }
        else if (Ammo < ClipSize)
        {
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
