using System.Collections;
using UnityEngine;

public class InteractionTarget_Barricade : MonoBehaviour
{
	public bool Interactable = true;
	public float CoolDownTime = 10f;

	/// <summary>
	/// Makes the barricade interactable again after CoolDownTime.
	/// </summary>
	public void CoolDown()
	{
		StartCoroutine(WaitCoolDown());
	}

	IEnumerator WaitCoolDown()
	{
		yield return new WaitForSeconds(CoolDownTime);
		Interactable = true;
	}
}
