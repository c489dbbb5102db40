using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Класс модели Штурмовой Винтовки.
/// </summary>
public class WeaponRifle : Weapon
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
        // Half the summed stats, with the fraction dropped: Caliber 5 and ProjectileWeight 4 give
        // 4.
        BaseDamage = (int)((Caliber + ProjectileWeight) / 2);
        // There is no extra multiplier here. BaseDamage 4, FireRate 700 and ClipSize 30 give 4 ×
        // 0.7 × 0.75 = 2.1. The f divisors keep the ratios from truncating to 0.
        Spread = BaseDamage * (FireRate / 1000f) * (ClipSize / 40f);
        CalculateExtraParameters();
    }

    protected override void ReloadAnimation()
    {
        AnimatorChange("ReloadEmpty");
    }

    protected override void FireNow()
    {
        // The round is spent and Shots counted before the raycast, so a miss still counts as a
        // shot.
        AnimateStatAmmo();
        GetLocalDirections();

        if (RaycastShot())
        {
            StatisticsManager.GetInstance().Hits++;
        }
    }

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
         // With rounds left, no more than the gap to ClipSize is filled, and the reserve cost is
         // capped at what is filled.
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
        // The Reloading check prevents a second reload from starting over the current one.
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
        // Id 0 reloads without reducing Ammo.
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
            // An empty clip with ClipSize 30 and Ammo 9 ends with Clip 9 and Ammo 0.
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
