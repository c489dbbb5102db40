/*
 * Shared base for the enemy, neutral and barricade agents. Each time the object is enabled,
 * OnEnable resets the view cones, ranges and base health to fixed defaults and then calls the
 * subclass's Init, which can rely on those values. Setting CurrentTarget sends a "hasTargeted"
 * message to the new target, so that agent's hasTargeted raises its own OnTargeted. Every Health
 * assignment raises OnHealthChanged, which the subclasses use to react to death. Damage passes a
 * hit on to the current target through a "TakeDamage" message, but only when the target is in
 * range.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//!The base class for AI_Agent_Enemys and Neutrals and muthafuckas

public abstract class AI_Agent : MonoBehaviour
{

	[Serializable]
	public class FOV
	{
		[Range(1f, 100f)] public float Distance;
		[Range(1f, 179)] public float Angle;
		public bool isHear;

		public FOV(float distance, float angle, bool ishear)
		{
			this.Distance = distance;
			this.Angle = angle;
			this.isHear = ishear;
		}
	}

	public enum _AI_Type
	{
		Enemy_AI,
		Neutral_AI,
	}

	const float rad = 0.01745f; // 2 * PI / 360

	[Header("Arena")]
	public bool ArenaMode = false;

	/// <summary>
	/// OnEnable overwrites these fields on every enable, so values assigned before enabling do not
	/// survive.
	/// </summary>
	[HideInInspector]public _AI_Type AIType;
	[HideInInspector]public FOV[] FieldsOfView;
	[HideInInspector]public float AttackRange;
	[HideInInspector]public float AttackRangeTolerance;
	[HideInInspector]public float WanderRange;
	[HideInInspector]public float LostRange;
	[HideInInspector]public int BaseHealth;

	public List<Transform> Waypoints = new List<Transform>();

	public bool ShowOnRadar = true;
	public bool Patrol = false;

	GameObject Target;
	/// <summary>
	/// Assigning null skips the message to the target but still raises OnTargetChanged. The target
	/// is notified before the local event fires.
	/// </summary>
	public GameObject CurrentTarget
	{
		get
		{
			return Target;
		}
		set
		{
			Target = value;

			if (Target != null)
			{
				Target.SendMessage("hasTargeted", SendMessageOptions.DontRequireReceiver);
			}

			if (OnTargetChanged != null)
			{
				OnTargetChanged();
			}
		}
	}
	
	public GameObject EatTarget { get; set; }
	
	private int _Health;
	/// <summary>
	/// ShowOnRadar turns false once health is 0 or below. OnHealthChanged fires on every
	/// assignment, even one that leaves the value unchanged.
	/// </summary>
	public virtual int Health
	{
		get
		{
			return _Health;
		}
		set
		{
			_Health = value;
			ShowOnRadar = _Health > 0;

			if (OnHealthChanged != null)
			{
				OnHealthChanged();
			}
		}
	}

	public Action OnHealthChanged;
	public Action OnTargetChanged;
	public Action OnTargeted;

	protected GameObject root_bone = null;

	void Awake()
	{

	}

	public abstract void Init();

	#region GenericHandlerz
	/// <summary>
	/// Because this runs on every enable, an object re-enabled from a pool gets fresh defaults and
	/// a new Init call. Init comes last so it sees BaseHealth 100 and the other defaults.
	/// </summary>
	void OnEnable()
	{
		FieldsOfView = new FOV[]
		{
			new FOV(20f, 15, false),
			new FOV(12f, 50, false),
			new FOV(6f, 179, false),
			new FOV(4f, 0, true),
		};
		
		AttackRange = 3f;
		AttackRangeTolerance = 1.1f;
		WanderRange = 5f;
		LostRange = 20f;
		BaseHealth = 100;
		
		Init();
	}

	void OnTriggerEnter(Collider other)
	{
		TriggerEnterAction(other);
	}

	protected virtual void TriggerEnterAction(Collider other) { }

	/// <summary>
	/// Receives the message sent by another agent's CurrentTarget setter when that agent picks this
	/// object.
	/// </summary>
	void hasTargeted()
	{
		if (OnTargeted != null)
		{
			OnTargeted();
		}
	}
	#endregion
	/// <summary>
	/// A DamageValue of 0 means the damage is rolled: Utils.RandomRange(1, 7) plus the player's
	/// level. The range test compares squared distances to avoid a square root. With the defaults,
	/// 3 × 1.1 = 3.3, so the target must be closer than 3.3 units (squared 10.89).
	/// </summary>
	public void Damage(int DamageValue)
	{
		if (DamageValue == 0)
		{
			DamageValue = Utils.RandomRange(1, 7) + Singleton<StatisticsManager>.GetInstance().PlayerLevel;
		}
		
		if ((CurrentTarget != null) && (Vector3.SqrMagnitude(transform.position - CurrentTarget.transform.position) < AttackRange * AttackRange * AttackRangeTolerance * AttackRangeTolerance))
		{
			CurrentTarget.transform.SendMessage("TakeDamage", DamageValue, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public abstract void TakeDamage(int DamageValue);
	public abstract void Die();

	/// <summary>
	/// The |= can only switch the sphere collider on, once health is 0 or below; it never switches
	/// it off.
	/// </summary>
	protected void EatTrigger()
	{
		SphereCollider TheCollider = gameObject.GetComponent<SphereCollider>();
		TheCollider.enabled |= Health <= 0;
	}

}
