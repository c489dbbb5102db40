using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Класс модели Пистолета-Пулемёта.
/// </summary>
public class WeaponSubMashineGun : Weapon
{
    /// <summary>
    /// Стреляет двумя стволами?
    /// </summary>
    [Space(10)]
    public bool TwoHands;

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
        // Caliber 9 and ProjectileWeight 7 give 16 / 4 = 4.
        BaseDamage = (int)((Caliber + ProjectileWeight) / 4);
        // FireRate plays no part here, and with the halving the result equals BaseDamage ×
        // ClipSize / 40: BaseDamage 4 and ClipSize 40 give 8, then 4.
        Spread = BaseDamage * 2f * (ClipSize / 40f);
        Spread *= 0.5f;
        CalculateExtraParameters();
    }

    protected override void ReloadAnimation()
    {
        AnimatorChange("ReloadEmpty");
    }

    protected override void FireNow()
    {
        // Rounds and Shots are updated before any raycast.
        AnimateStatAmmo();
        GetLocalDirections();

        if (RaycastShot())
        {
            StatisticsManager.GetInstance().Hits += 1;
        }
        // The && skips the second raycast unless TwoHands is set. Each raycast may add a hit, so
        // with two hands Hits can exceed Shots.
        if (TwoHands && RaycastShot())
        {
            StatisticsManager.GetInstance().Hits += 1;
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
        // The Reloading check keeps a running reload from restarting.
        if (Clip == 0 && !Reloading)
        {
            Reload();
        }
    }

    protected override void AnimateStatAmmo()
    {
        PlayRandomShotSound();
        MuzzleFlashShow();
        if (TwoHands)
        {
            MuzzleFlashShow(SecondaryMuzzle);
        }
        AnimatorChange("Fire");
        // With TwoHands a call spends two rounds, or the last one, but raises Shots by one.
        Clip--;
        if (TwoHands && Clip > 0) Clip--;

        StatisticsManager.GetInstance().Shots++;
    }

    /// <summary>
    /// Вызывается после окончания анимации перезарядки.
    /// </summary>
    public void ReloadDone()
    {
        // Id 0 refills the clip without reducing Ammo.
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
