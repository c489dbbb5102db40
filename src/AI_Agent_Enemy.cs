/*
 * Pooled enemy agent. Init runs from the base OnEnable and does several things: it resets the
 * colliders, the burn shader value and the animator controller; it sets health scaled by player
 * level; and it registers with NewAI or re-initialises the existing unit. When Health falls to 0,
 * CheckDie calls Die, which disables the colliders and starts DieEnemy. DieEnemy counts a kill,
 * waits, spawns sparks, fades the burn value, and then returns the object to the RespawnManager
 * pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AI_Agent_Enemy : AI_Agent
{
	public PhysicMaterial FireSparks;
	
	private bool DieState;
	private Animator Animator;
	
	private List<Collider> Colliders = new List<Collider>();

	/// <summary>
	/// Stays -1 until the first registration. The id is kept across pool reuse, so later Init calls
	/// re-initialise the same NewAI unit instead of registering a new one.
	/// </summary>
	public int NewAIid = -1;
	
	private Material ZombieMaterial;

	public override void Init()
	{
	
		// The colliders are collected once, including inactive children, so SetColliders can
		// toggle them all later.
		if (Colliders.Count == 0)
		{
			Colliders.AddRange(GetComponentsInChildren<Collider>(true));
		}
		
		if ((Health == 0) && !DieState)
		{
			Health = BaseHealth + Singleton<StatisticsManager>.GetInstance().PlayerLevel * 10;
		}

		root_bone = root_bone ?? GetComponentInChildren<SkinnedMeshRenderer>().rootBone.gameObject;
	
		if (Animator == null)
		{
			Animator = GetComponent<Animator>();
		}
		
		AIType = _AI_Type.Enemy_AI;
		
		if (Animator.runtimeAnimatorController == null)
		{
			Animator.runtimeAnimatorController = Resources.Load("AINew") as RuntimeAnimatorController;
		}
		
		gameObject.tag = "Enemy";
		
		SphereCollider TheCollider = GetComponent<SphereCollider>();
		ZombieMaterial = ZombieMaterial ?? GetComponentInChildren<SkinnedMeshRenderer>().material;
		
		TheCollider.isTrigger = false;
		TheCollider.radius = 0.5f;
		TheCollider.enabled = true;
		
		CurrentTarget = null;
		
		// Assigning here raises OnHealthChanged. Example: BaseHealth 100 and PlayerLevel 3 give
		// 130.
		Health = BaseHealth + Singleton<StatisticsManager>.GetInstance().PlayerLevel * 10;
		
		SetColliders(true);
		DieState = false;
		// Resets the burn amount that DieEnemy drives from 0 toward 1.
		ZombieMaterial.SetFloat("_Value", 0);
		
		// DieEnemy removes this handler after the burn, so an enemy that died and is re-enabled
		// holds a single subscription.
		OnHealthChanged += CheckDie;
		
		if (NewAIid < 0)
		{
			NewAIid = Singleton<NewAI>.GetInstance().RegisterEnemyUnit(gameObject);
		}
		else
		{
			Singleton<NewAI>.GetInstance().AIUnits[NewAIid].Init();
		}
	}

	private void CheckDie()
	{
		if (Health <= 0)
		{
			Die ();
		}
	}

	public override void TakeDamage(int DamageValue)
	{
		// Being hit while the unit is in the Crawl state unlocks an achievement before the damage
		// is applied.
		if (Singleton<NewAI>.GetInstance().AIUnits[NewAIid].State == NewAI.AIUnitState.Crawl)
		{
			Singleton<Achievement_Unlocker>.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_stay_away);
		}
		
		Health -= DamageValue;
	}
	
	public override void Die()
	{
		// DieState is set before Health = 0. That assignment re-enters Die through CheckDie, and
		// the flag makes the second call return without restarting the coroutine.
		if (!DieState)
		{
			DieState = true;
			
			Health = 0;
			SetColliders(false);
					
			StartCoroutine(DieEnemy());
		}
	}
	
	IEnumerator DieEnemy()
	{
		Singleton<StatisticsManager>.GetInstance().Kills++;

		yield return new WaitForSeconds(1);
		
		float Burn = 0;
		Singleton<EffectManager>.GetInstance().InstantiateEffect(FireSparks, root_bone.transform.position, root_bone.transform.up, null);
		
		while (Burn < 1)
		{
			ZombieMaterial.SetFloat("_Value", Mathf.Clamp(Burn, 0f, 1f));
			
			yield return null;
			// Burn rises by 2 per second, so the fade takes about half a second after the 1-second
			// wait. The last value written is the last Burn below 1.
			Burn += Time.deltaTime * 2f;
		}
		
		PutBackToPool();
		
		//! remove mod
		OnHealthChanged -= CheckDie;
		
	}

	private void SetColliders(bool isOn)
	{
		foreach (Collider Coll in Colliders)
		{
			Coll.enabled = isOn;
		}
	}

	public void PutBackToPool()
	{
		gameObject.SetActive(false);
		Singleton<RespawnManager>.GetInstance().EnemiesPool.Add(gameObject);
	}

	public NewAI.AIUnit GetUnit()
	{
		return Singleton<NewAI>.GetInstance().AIUnits[NewAIid];
	}
}
