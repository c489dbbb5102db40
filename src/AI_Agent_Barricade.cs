/*
 * Barricade agent. Damage lowers Health, and Die disables the sibling
 * InteractionTarget_Barricade's interaction and starts its cooldown.
 */
using UnityEngine;

public class AI_Agent_Barricade : AI_Agent
{

	private InteractionTarget_Barricade Barricade;

	public override void Init()
	{
		Barricade = Barricade ?? GetComponent<InteractionTarget_Barricade>();
	}

	public override void TakeDamage(int DamageValue)
	{
		Health -= DamageValue;
	}

	private void Hit(int DamageValue)
	{
		Health -= DamageValue;
	}

	public override void Die()
	{
		Barricade.Interactable = false;
		Barricade.CoolDown();
	}

}
