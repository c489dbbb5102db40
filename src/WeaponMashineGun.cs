using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Класс модели Пулемёта.
/// </summary>
public class WeaponMashineGun : Weapon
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

    /// <summary>
    /// Звук открывания.
    /// </summary>
    public AudioClip Open;

    /// <summary>
    /// Звук закрывания.
    /// </summary>
    public AudioClip Close;

    protected override void Init()
    {
    }

    /// <summary>
    /// Damage and spread come only from the weapon stats, and CalculateExtraParameters runs last so
    /// it works from the final BaseDamage and Spread.
    /// </summary>
    public override void CalculateWeaponParameters()
    {
        // The cast drops any fraction: Caliber 7 and ProjectileWeight 10 give 8.
        BaseDamage = (int)((Caliber + ProjectileWeight) / 2);
        // The f divisors keep both ratios fractional. BaseDamage 8, FireRate 600 and ClipSize 100
        // give 8 × 0.6 × 1.25 = 6, which becomes 9 on the next line.
        Spread = BaseDamage * (FireRate / 1000f) * (ClipSize / 80f);
        Spread *= 1.5f;
        CalculateExtraParameters();
    }

    protected override void ReloadAnimation()
    {
        AnimatorChange("ReloadEmpty");
    }

    protected override void FireNow()
    {
        // The round is spent and the shot counted before the raycast, so Shots includes misses and
        // Hits rises only when RaycastShot returns true.
        AnimateStatAmmo();
        GetLocalDirections();

        if (RaycastShot())
        {
            StatisticsManager.GetInstance().Hits++;
        }
    }

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
        // A partly full clip takes no more than the gap to ClipSize or the rounds on offer, and the
        // reserve cost is capped at that: ClipSize 30 with Clip 12 and Ammo 100 gives count 18.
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
        // The Reloading check stops an automatic reload from restarting one that is already
        // underway.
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
        // Id 0 refills the clip at a reserve cost of 0, so Ammo is left unchanged.
        if (CollectableClipID == 0)
        {
            LoadAmmoIntoClip(ClipSize, 0);
            return;
        }

        if (Ammo >= ClipSize)
        {
            // ClipSize 30, an empty clip and Ammo 100 end with Clip 30 and Ammo 70.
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

    /// <summary>
    /// Воспроизведение звука открывания.
    /// </summary>
    public void PlayOpenSound()
    {
        PlaySound(Open);
    }

    /// <summary>
    /// Воспроизведение звука закрывания.
    /// </summary>
    public void PlayCloseSound()
    {
        PlaySound(Close);
    }
}
