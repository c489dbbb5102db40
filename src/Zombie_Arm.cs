/*
 * Hit zone for an arm. A hit doubles the damage to the parent enemy and counts an arm shot. It may
 * also shoot the arm off, which unlocks an achievement, spawns two effects and shrinks the arm to
 * near-zero scale.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Zombie_Arm : Zombie_Damager
{
    private const int BaseChanse = 30;
    private const int DamageMultiplier = 2;

    public PhysicMaterial ShootOffEffect;
    public PhysicMaterial Blow;

    public override void Hit(int damage)
    {
        // The check uses the doubled damage and a base chance of 30, so damage 10 is tested as 20.
        if (GetShootOff(damage * DamageMultiplier, BaseChanse))
        {
            ArmBlow();
        }

        Agent.TakeDamage(damage * DamageMultiplier);
        StatisticsManager.GetInstance().ArmShots++;
    }

    public override void Explosion(Vector3 position)
    {
        // An explosion only hides the arm, with no effects and no damage.
        transform.localScale = Epsilon;
    }

    void ArmBlow()
    {
        Singleton<Achievement_Unlocker>.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_break_it);

        Singleton<EffectManager>.GetInstance().InstantiateEffect(ShootOffEffect, transform.position - transform.up * 0.2f, transform.up, transform.parent);


        Singleton<EffectManager>.GetInstance().InstantiateEffect(Blow, transform.position, transform.up, null);

        transform.localScale = Epsilon;
    }
}
