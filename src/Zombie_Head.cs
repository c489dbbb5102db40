/*
 * Hit zone for the head. Any hit kills the parent enemy and counts a headshot. A shoot-off, with a
 * base chance of 80, also unlocks the headshot achievement, spawns two effects and shrinks the
 * head.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class Zombie_Head : Zombie_Damager
{
    private const int BaseChanse = 80;
    private const int DamageMultiplier = 1;

    public PhysicMaterial HeadBlowEffect;
    public PhysicMaterial ShootOffEffect;

    public override void Hit(int damage)
    {
        if (GetShootOff(damage * DamageMultiplier, BaseChanse))
        {
            HeadBlow();
        }

        // Death does not depend on the damage or the shoot-off result.
        Agent.Die();
        StatisticsManager.GetInstance().HeadShots++;
    }

    public override void Explosion(Vector3 position)
    {
        // An explosion only hides the head and does not kill.
        transform.localScale = Epsilon;
    }

    void HeadBlow()
    {
        Singleton<Achievement_Unlocker>.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_headshot);

        Singleton<EffectManager>.GetInstance().InstantiateEffect(ShootOffEffect, transform.position - transform.up * 0.2f, transform.up, transform.parent);

        Singleton<EffectManager>.GetInstance().InstantiateEffect(HeadBlowEffect, transform.position + transform.up * 0.2f, transform.up, null);

        transform.localScale = Epsilon;
    }
}
