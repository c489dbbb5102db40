/*
 * Hit zone for the pelvis. Hits pass damage through unchanged, and an explosion deals the enemy's
 * full remaining health.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Зона поражения таза.
/// </summary>
public class Zombie_Pelvis : Zombie_Damager
{
    public override void Hit(int damage)
    {
        Agent.TakeDamage(damage);
    }

    public override void Explosion(Vector3 position)
    {
        Agent.TakeDamage(Agent.Health);
    }
}
