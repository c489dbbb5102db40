/*
 * Neutral agent. When a living Enemy collider with no target and no eat target enters its trigger,
 * that enemy receives this agent's root bone as EatTarget and is switched to eating. Any damage
 * zeroes Health, which turns the sphere collider on through EatTrigger.
 */
using UnityEngine;

public class AI_Agent_Neutral : AI_Agent 
{
	
	public override void Init()
	{
		
		if (root_bone == null)
		{
			root_bone = GetComponentInChildren<SkinnedMeshRenderer>().rootBone.gameObject;
		}
		
		AIType = _AI_Type.Neutral_AI;
		
		GetComponent<Animator>().runtimeAnimatorController = Resources.Load("AINew") as RuntimeAnimatorController;
		
		OnHealthChanged += EatTrigger;
		
		Health = BaseHealth;
		
		Singleton<NewAI>.GetInstance().RegisterNeutralUnit(gameObject);
		
	}

	protected override void TriggerEnterAction(Collider other)
	{
		
		if (other.tag == "Enemy")
		{
			
			AI_Agent_Enemy Enemy = other.GetComponentInParent<AI_Agent_Enemy>();

			if (
			    (Enemy.Health > 0) && 
			    (Enemy.CurrentTarget == null) &&
			    (Enemy.EatTarget == null)
			    )
			{
				Enemy.EatTarget = root_bone;

				Enemy.GetUnit().SetEat();
			}
		}
		
	}

	public override void TakeDamage(int DamageValue)
	{
		Health = 0;
	}

	public override void Die()
	{
	}

	void OnDestroy()
	{

	}

}
