/*
 * Hit zone for the torso. Damage passes through unchanged. A shoot-off, with a base chance of 10,
 * or any explosion blows the body apart and calls Die on the enemy.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Zombie_Body : Zombie_Damager
{
    private const int BaseChanse = 10;
    private const int DamageMultiplier = 1;
    public PhysicMaterial Blow;

    public override void Hit(int damage)
    {
        if (GetShootOff(damage * DamageMultiplier, BaseChanse))
        {
            BodyBlow();
        }

        // On a shoot-off this runs after BodyBlow has already called Die.
        Agent.TakeDamage(damage * DamageMultiplier);
    }

    public override void Explosion(Vector3 position)
    {
        BodyBlow();
    }

    void BodyBlow()
    {
        Singleton<Achievement_Unlocker>.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_break_it);

        Singleton<EffectManager>.GetInstance().InstantiateEffect(Blow, transform.position + transform.up * 0.5f, transform.up, null);

        // Shrinking hides the body without disabling the object.
        transform.localScale = Epsilon;
        Agent.Die();
    }
}
