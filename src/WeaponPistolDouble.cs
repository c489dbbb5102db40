using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Класс модели Спаренных Пистолетов.
/// </summary>
public class WeaponPistolDouble : Weapon
{
    /// <summary>
    /// Стреляет левым стволом?
    /// </summary>
    private bool FireLeft;

    /// <summary>
    /// Вторичная точка выстрела.
    /// </summary>
    public Transform SecondaryMuzzle;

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
        // Caliber 9 and ProjectileWeight 8 give 17 / 4 = 4 after truncation.
        BaseDamage = (int)((Caliber + ProjectileWeight) / 4);
        // BaseDamage 4, FireRate 400 and ClipSize 24 give 4 × 0.4 × 0.6 = 0.96, which is
        // multiplied by 4 to 3.84 on the next line.
        Spread = BaseDamage * (FireRate / 1000f) * (ClipSize / 40f);
        Spread *= 4f;
        CalculateExtraParameters();
    }

    protected override void ReloadAnimation()
    {
        AnimatorChange("ReloadEmpty");
    }

    protected override void FireNow()
    {
        // Both sides draw from one Clip, so each call spends a single round whichever side fires.
        AnimateStatAmmo();
        GetLocalDirections();

        if (RaycastShot())
        {
            StatisticsManager.GetInstance().Hits++;
        }
    }

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
        // A partly full clip is only topped up toward ClipSize, and the reserve cost is capped at
        // that gap.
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
        // The Reloading guard keeps a running reload from being started again.
        if (Clip == 0 && !Reloading)
        {
            Reload();
        }
    }

    protected override void AnimateStatAmmo()
    {
        PlayRandomShotSound();

        // FireLeft starts false, so the first shot uses the main muzzle and the "FireRight"
        // trigger. The flush and the trigger always come from the same side.
        if (!FireLeft)
        {
            MuzzleFlashShow();
        }
        else
        {
            MuzzleFlashShow(SecondaryMuzzle);
        }

        if (FireLeft)
        {
            AnimatorChange("FireLeft");
        }
        else
        {
            AnimatorChange("FireRight");
        }

        Clip--;
        StatisticsManager.GetInstance().Shots++;

        // The flip happens after the effects, so consecutive calls alternate right, left, right.
        FireLeft = !FireLeft;
    }

    /// <summary>
    /// Вызывается после окончания анимации перезарядки.
    /// </summary>
    public void ReloadDone()
    {
        // Id 0 refills the clip at no reserve cost.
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
            // An empty clip with ClipSize 20 and Ammo 6 ends with Clip 6 and Ammo 0.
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
