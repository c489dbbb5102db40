/*
 * Hit zone for a leg. Damage is tripled both for the shoot-off check and for TakeDamage. A
 * torn-off leg lowers LegsCount on this enemy's entry in NewAI's AIUnits.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Zombie_Leg : Zombie_Damager
{
    private const int BaseChanse = 30;
    private const int DamageMultiplier = 3;

    public PhysicMaterial ShootOffEffect;
    public PhysicMaterial Blow;

    public override void Hit(int damage)
    {
        if (GetShootOff(damage * DamageMultiplier, BaseChanse))
        {
            LegBlow();
        }
        Agent.TakeDamage(damage * DamageMultiplier);
        StatisticsManager.GetInstance().LegShots++;
    }

    public override void Explosion(Vector3 position)
    {
        transform.localScale = Epsilon;
    }

    void LegBlow()
    {
        // AIUnitId stays 0 until the GetAIid wait ends. The last leg stays unless the unit allows
        // the second leg to be shot off; otherwise a successful roll does nothing.
        if (Singleton<NewAI>.GetInstance().AIUnits[AIUnitId].LegsCount == 1 && !Singleton<NewAI>.GetInstance().AIUnits[AIUnitId].CanShootSecondLeg)
        {
            return;
        }
        Singleton<NewAI>.GetInstance().AIUnits[AIUnitId].LegsCount--;

        Singleton<Achievement_Unlocker>.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_break_it);

        Singleton<EffectManager>.GetInstance().InstantiateEffect(ShootOffEffect, transform.position - transform.up * 0.2f, transform.up, transform.parent);

        Singleton<EffectManager>.GetInstance().InstantiateEffect(Blow, transform.position, transform.up, null);

        transform.localScale = Epsilon;
    }
}
