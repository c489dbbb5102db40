using UnityEngine;

/// <summary>
/// The player, on the main camera: the zombies' target.
/// </summary>
public class Agent_Human : AI_Agent
{
	public Weapon CurrentWeapon;

	public override void Init()
	{
		Health = BaseHealth;
		Singleton<NewAI>.GetInstance().RegisterHuman(gameObject);
	}

	public override void TakeDamage(int DamageValue)
	{
		Health -= DamageValue;

		if (Health <= 0)
		{
			Die();
		}
	}

	public override void Die()
	{
		CurrentWeapon.EndFire();
		CurrentWeapon.enabled = false;
	}
}
