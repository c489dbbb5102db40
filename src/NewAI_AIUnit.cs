/*
 * Runs one AI unit as a state machine for idling, walking, chasing, attacking, being hit,
 * crawling, eating and dying. Each Set method records State, crossfades to a randomly picked clip,
 * installs that state's detectors and usually arms Timer as the per-frame action. The timer
 * callback, or a detector, stores the next Set method in AIDecision, which NewAI.Update invokes
 * after the detectors run. Init must run once the components are assigned, because it reads every
 * clip length from the animator controller before entering the first state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class NewAI : Singleton<NewAI>
{
	/// <summary>
	/// Of these values, SetDie checks for Crawl and Wander checks for Walk.
	/// </summary>
	public enum AIUnitState
	{
		Idle,
		Walk,
		Wander,
		Chase,
		Attack,
		Damage,
		Eat,
		Crawl,
		Dead
	}

	public delegate void AIActionDelegate();

	public delegate void AIDecisionDelegate();

	/// <summary>
	/// Enter and exit callbacks receive the per-frame action being entered or left.
	/// </summary>
	public delegate void OnStateEnterDelegate(AIActionDelegate action);

	public delegate void OnStateExitDelegate(AIActionDelegate action);

	[Serializable]
	public class AIUnit
	{
		public delegate void TimerEvent();

		public GameObject go;

		public Animator anim;

		public NavMeshAgent agent;

		public AI_Agent aiAgent;

		private AudioPlayer audio;

		/// <summary>
		/// CrossFade sets this value. SetAttack, SetHit and neutral SetIdle then pass it to
		/// SetTimer, so CrossFade must run before SetTimer.
		/// </summary>
		private float CurrentAnimationLenght;

		public AIUnitState State;

		private OnStateEnterDelegate OnStateEnter;

		private OnStateExitDelegate OnStateExit;

		private AIActionDelegate CurrentAIAction;

		private AIDecisionDelegate InternalAIDecision;

		private List<AnimationClip> AllClips = new List<AnimationClip>();

		/// <summary>
		/// Each length array lines up index-for-index with its hash array. For example,
		/// IdleEnemyLenght[1] is the length of clip Idle1, played through hashIdleEnemy[1].
		/// </summary>
		private float[] IdleEnemyLenght;

		private float[] IdleNeutralLenght;

		private float[] WalkEnemyLenght;

		private float[] WalkNeutralLenght;

		private float[] HitLenght;

		private float[] DeathLenght;

		private float[] AttackLenght;

		private float EatIntroLenght;

		private float FallDownLenght;

		private float DieCrawlLenght;

		/// <summary>
		/// These are full-path state hashes, and their order must match the clip names used for the
		/// length arrays in Init.
		/// </summary>
		private readonly int[] hashIdleEnemy = new int[3]
		{
			Animator.StringToHash("Base.Idle0"),
			Animator.StringToHash("Base.Idle1"),
			Animator.StringToHash("Base.Idle2")
		};

		private readonly int[] hashIdleNeutral = new int[1] { Animator.StringToHash("Base.IdleThinking") };

		private readonly int[] hashEnemyWalk = new int[4]
		{
			Animator.StringToHash("Base.Walk0"),
			Animator.StringToHash("Base.Walk1"),
			Animator.StringToHash("Base.Walk2"),
			Animator.StringToHash("Base.Walk3")
		};

		private readonly int[] hashNeutralWalk = new int[1] { Animator.StringToHash("Base.Walk4") };

		private readonly int[] hashHit = new int[2]
		{
			Animator.StringToHash("Base.HitL"),
			Animator.StringToHash("Base.HitR")
		};

		private readonly int[] hashDie = new int[3]
		{
			Animator.StringToHash("Base.Death0"),
			Animator.StringToHash("Base.Death1"),
			Animator.StringToHash("Base.Death2")
		};

		private readonly int[] hashEnemyRun = new int[1] { Animator.StringToHash("Base.Run0") };

		private readonly int[] hashNeutralRun = new int[2]
		{
			Animator.StringToHash("Base.Run1"),
			Animator.StringToHash("Base.Run2")
		};

		private readonly int[] hashAttack = new int[3]
		{
			Animator.StringToHash("Base.Attack0"),
			Animator.StringToHash("Base.Attack1"),
			Animator.StringToHash("Base.Attack2")
		};

		private readonly int hashEatIntro = Animator.StringToHash("Base.EatIntro");

		private readonly int hashEat = Animator.StringToHash("Base.Eat");

		private readonly int hashFallDown = Animator.StringToHash("Base.FallDown");

		private readonly int hashCrawl = Animator.StringToHash("Base.Crawl");

		private readonly int hashDieCrawl = Animator.StringToHash("Base.DieCrawl");

		private Vector3 AttackLookPos;

		private GameObject AttackTarget;

		private AI_Agent AttackTargetAgent;

		private GameObject ChaseTarget;

		private RaycastHit ChaseHit;

		public int LegsCount;

		public bool CanShootSecondLeg;

		private int CrawlHealth;

		private GameObject CrawlTarget;

		private GameObject EatTarget;

		private Vector3 EatLookPos;

		private int HitHealthCache;

		/// <summary>
		/// -100 is the disarmed value. Timer only fires while the value is between -99 and 0.
		/// </summary>
		private float timer = -100f;

		public TimerEvent OnTimerEvent;

		/// <summary>
		/// NewAI.Update calls these every frame after AIAction. Most state entries replace the
		/// whole list.
		/// </summary>
		public List<AIActionDelegate> Detectors = new List<AIActionDelegate>();

		private bool DetectFOV = true;

		private bool DetectHear = true;

		/// <summary>
		/// Rotating index into AITargets. TargetDetector tests one target per call and then
		/// increments it, and GetTargetFromArray wraps it back to 0.
		/// </summary>
		private int DetectorPass;

		private float DetectorDistance;

		private Vector3 DetectorForward;

		private Vector3 DetectorOrigin;

		private Vector3 DetectorDirection;

		private RaycastHit DetectorHit;

		private Vector3 DetectorTargetPosition;

		private Vector3 DetectorAgentPosition;

		private int WanderIterator;

		private Transform WanderTarget;

		private Transform WanderLastTarget;

		private Quaternion WanderBaseRotation;

		private Quaternion WanderLookRotation;

		private bool WanderArrived;

		/// <summary>
		/// Progress from 0 to 1 of the turn toward the waypoint's facing. It grows by deltaTime, so
		/// the turn takes about one second.
		/// </summary>
		private float WanderT;

		private bool UseWaypoints = true;

		/// <summary>
		/// If any required component is missing, the constructor logs and returns with the fields
		/// left null, and NewAI.Update then skips the unit. The audio player is optional.
		/// </summary>
		public AIUnit(GameObject gameobject, Animator animator, NavMeshAgent navmeshagent, AI_Agent aiagent, AudioPlayer audioplayer)
		{
			if (gameobject == null)
			{
				Debug.LogError("Unit has no object");
				return;
			}
			if (animator == null)
			{
				Debug.LogError("Unit has no Animator");
				return;
			}
			if (navmeshagent == null)
			{
				Debug.LogError("Unit has no NavMeshAgent");
				return;
			}
			if (aiagent == null)
			{
				Debug.LogError("Unit has no AIAgent");
				return;
			}
			go = gameobject;
			anim = animator;
			agent = navmeshagent;
			aiAgent = aiagent;
			audio = audioplayer;
			Init();
		}

		public AIUnit(GameObject gameobject)
		{
			go = gameobject;
		}

		/// <summary>
		/// This is a one-shot slot. NewAI.Update invokes it and then sets it to null.
		/// </summary>
		public AIDecisionDelegate AIDecision
		{
			get
			{
				return InternalAIDecision;
			}
			set
			{
				InternalAIDecision = value;
			}
		}

		private void DetectorAdd(AIActionDelegate detector)
		{
			Detectors.Add(detector);
		}

		private void DetectorsClear()
		{
			Detectors.Clear();
		}

		/// <summary>
		/// Unlike DetectorsClear, this keeps any DieDetector entries, using delegate equality.
		/// </summary>
		public void ClearDetectors()
		{
			Detectors.RemoveAll((AIActionDelegate query) => query != DieDetector);
		}

		/// <summary>
		/// Enter and exit fire only when the target method changes. Reassigning Timer while Timer
		/// is already running calls neither.
		/// </summary>
		public AIActionDelegate AIAction
		{
			get
			{
				return CurrentAIAction;
			}
			private set
			{
				if (OnStateExit != null && CurrentAIAction != null && (value == null || CurrentAIAction.Method != value.Method))
				{
					OnStateExit(CurrentAIAction);
				}
				if (OnStateEnter != null && value != null && (CurrentAIAction == null || CurrentAIAction.Method != value.Method))
				{
					OnStateEnter(value);
				}
				CurrentAIAction = value;
			}
		}

		public void SetNewAIState(OnStateEnterDelegate OnEnterMethod, AIActionDelegate OnUpdateMethod, OnStateExitDelegate OnExitMethod)
		{
			// The enter handler is set before the action assignment, but the exit handler only
			// after it. As a result, the assignment calls the previous state's exit and the new
			// state's enter. Example: during Chase, SetAttack reaches SetTimer, which triggers
			// ChaseExit and so unsubscribes from OnTargetChanged.
			OnStateEnter = OnEnterMethod ?? OnEnterGeneric;
			AIAction = OnUpdateMethod;
			OnStateExit = OnExitMethod ?? OnExitGeneric;
		}

		public void CrossFade(int hash, float length, string name = "")
		{
			if (anim != null)
			{
				anim.CrossFade(hash, 0.1f);
			}
			CurrentAnimationLenght = length;
		}

		/// <summary>
		/// The same random index picks both the hash and the length. A null length array, as
		/// SetChase passes, leaves CurrentAnimationLenght unchanged.
		/// </summary>
		public void CrossFade(int[] hash, float[] length, string name = "")
		{
			int index = Utils.RandomRange(0, hash.Length - 1);
			if (anim != null)
			{
				anim.CrossFade(hash[index], 0.1f);
			}
			if (length != null)
			{
				CurrentAnimationLenght = length[index];
			}
		}

		private void OnEnterGeneric(AIActionDelegate action)
		{
		}

		private void OnExitGeneric(AIActionDelegate action)
		{
		}

		/// <summary>
		/// AttackExit queues SetAttack again, so attacks repeat clip after clip until a detector
		/// queues another state. AttackEnter is called directly because Timer is the action
		/// installed here.
		/// </summary>
		public void SetAttack()
		{
			State = AIUnitState.Attack;
			if (agent.isActiveAndEnabled && agent.isOnNavMesh)
			{
				agent.Stop();
			}
			CrossFade(hashAttack, AttackLenght, "Attack");
			AttackEnter(null);
			SetTimer(CurrentAnimationLenght, AttackExit);
		}

		private void AttackEnter(AIActionDelegate action)
		{
			DetectorsClear();
			DetectorAdd(AttackDetector);
			DetectorAdd(HitDetector);
			DetectorAdd(CrawlDetector);
			DetectorAdd(DieDetector);
			if (audio != null)
			{
				audio.PlaySoundRandomFiltered("rage");
			}
			// The target is captured once when the attack starts. AttackDetector compares against
			// this captured copy.
			AttackTarget = aiAgent.CurrentTarget;
			if (AttackTarget != null)
			{
				AttackTargetAgent = aiAgent.CurrentTarget.GetComponent<AI_Agent>();
			}
		}

		private void AttackExit()
		{
			AIDecision = SetAttack;
		}

		private void AttackDetector()
		{
			// Tolerance widens the range. With AttackRange 2 and tolerance 1.5, chase resumes once
			// the squared distance passes 2·2·1.5·1.5 = 9, that is beyond 3 units.
			if (AttackTarget != null && AttackTargetAgent != null && (go.transform.position - AttackTarget.transform.position).sqrMagnitude > aiAgent.AttackRange * aiAgent.AttackRange * aiAgent.AttackRangeTolerance * aiAgent.AttackRangeTolerance)
			{
				AIDecision = SetChase;
			}
			if (AttackTarget != null && AttackTargetAgent.Health > 0)
			{
				// The look vector is flattened so the unit only turns around its vertical axis.
				// Using deltaTime as the Slerp fraction makes the turn gradual.
				AttackLookPos = AttackTarget.transform.position - go.transform.position;
				if (AttackLookPos.y != 0f)
				{
					AttackLookPos.y = 0f;
				}
				if (AttackLookPos != Vector3.zero)
				{
					go.transform.rotation = Quaternion.Slerp(go.transform.rotation, Quaternion.LookRotation(AttackLookPos), Time.deltaTime);
				}
			}
			else if (!aiAgent.ArenaMode)
			{
				aiAgent.CurrentTarget = null;
				AttackTarget = null;
				AttackTargetAgent = null;
				ChaseTarget = null;
				// AIOff clears Detectors while NewAI.Update is still looping over them. Update
				// rereads Count on every pass, so the remaining detectors are skipped this frame.
				AIOff();
				AIDecision = SetIdle;
			}
			else
			{
				AIOff();
				aiAgent.Init();
			}
		}

		public void SetChase()
		{
			State = AIUnitState.Chase;
			if (agent.isActiveAndEnabled)
			{
				agent.Resume();
			}
			agent.speed = 5f;
			CrossFade(hashEnemyRun, null, "Run");
			// Entering through SetNewAIState lets ChaseEnter subscribe to OnTargetChanged and
			// ChaseExit unsubscribe when the state changes.
			SetNewAIState(ChaseEnter, Chase, ChaseExit);
		}

		private void ChaseEnter(AIActionDelegate action)
		{
			DetectorsClear();
			DetectorAdd(ChaseDetector);
			DetectorAdd(HitDetector);
			DetectorAdd(CrawlDetector);
			DetectorAdd(DieDetector);
			if (audio != null)
			{
				audio.PlaySoundRandomFiltered("rage");
			}
			aiAgent.OnTargetChanged += SetChaseTarget;
			SetChaseTarget();
		}

		private void Chase()
		{
			if (ChaseTarget != null && agent.enabled && agent.isOnNavMesh)
			{
				// The destination is refreshed every frame so the unit follows a moving target.
				agent.destination = ChaseTarget.transform.position;
			}
		}

		private void ChaseExit(AIActionDelegate action)
		{
			aiAgent.OnTargetChanged -= SetChaseTarget;
		}

		private void SetChaseTarget()
		{
			ChaseTarget = aiAgent.CurrentTarget;
			if (ChaseTarget != null && agent.enabled && agent.isOnNavMesh)
			{
				agent.SetDestination(ChaseTarget.transform.position);
			}
		}

		private void ChaseDetector()
		{
			// The target must be within AttackRange. A 2-unit ray cast from 1 unit above the feet
			// must also first hit a collider tagged neither Untagged nor Enemy. Walls and other
			// enemies in between therefore keep the unit chasing.
			if (ChaseTarget != null && agent.enabled && (go.transform.position - ChaseTarget.transform.position).sqrMagnitude <= aiAgent.AttackRange * aiAgent.AttackRange && Physics.Raycast(go.transform.position + Vector3.up, ChaseTarget.transform.position - (go.transform.position + Vector3.up), out ChaseHit, 2f) && !ChaseHit.collider.CompareTag("Untagged") && !ChaseHit.collider.CompareTag("Enemy"))
			{
				AIDecision = SetAttack;
			}
		}

		private void CrawlDetector()
		{
			// LegsCount is public and set outside this class, while Init resets it to 2.
			if (LegsCount == 1)
			{
				AIDecision = SetCrawlIntro;
			}
		}

		private void CrawlDieDetector()
		{
			// A crawler dies on any damage below the health captured in Fall, or once its path is
			// within AttackRange.
			if (aiAgent.Health < CrawlHealth || (agent.enabled && agent.isOnNavMesh && agent.remainingDistance <= aiAgent.AttackRange))
			{
				AIDecision = SetDie;
			}
		}

		private void CrawlEnter(AIActionDelegate action)
		{
			DetectorsClear();
			DetectorAdd(DieDetector);
			DetectorAdd(CrawlDieDetector);
		}

		private void Crawl()
		{
			if (agent.enabled && CrawlTarget != null)
			{
				agent.destination = CrawlTarget.transform.position;
			}
		}

		private void SetCrawlIntro()
		{
			// SetNull removes the current action first, so the old state's exit handler runs
			// before the crawl detectors are installed.
			SetNull();
			State = AIUnitState.Crawl;
			if (agent.isActiveAndEnabled && agent.isOnNavMesh)
			{
				agent.Stop();
			}
			CrossFade(hashFallDown, FallDownLenght, "FallDown");
			CrawlEnter(null);
			SetTimer(FallDownLenght, Fall);
		}

		private void Fall()
		{
			CanShootSecondLeg = true;
			// The health snapshot here is the threshold CrawlDieDetector compares against.
			CrawlHealth = aiAgent.Health;
			// -1 marks a looping clip. No timer follows it.
			CrossFade(hashCrawl, -1f, "Crawl");
			AIDecision = SetCrawl;
		}

		private void SetCrawl()
		{
			if (agent.isActiveAndEnabled)
			{
				agent.Resume();
			}
			agent.speed = 0.5f;
			SetCrawlTarget();
			// Generic enter and exit handlers are used, so the detectors installed by CrawlEnter
			// stay in place.
			SetNewAIState(null, Crawl, null);
		}

		private void SetCrawlTarget()
		{
			CrawlTarget = aiAgent.CurrentTarget;
			if (agent.enabled && agent.isOnNavMesh && CrawlTarget != null)
			{
				agent.SetDestination(CrawlTarget.transform.position);
			}
		}

		private void DieDetector()
		{
			if (aiAgent.Health <= 0)
			{
				AIDecision = SetDie;
			}
		}

		private void SetDie()
		{
			// State stays Crawl from SetCrawlIntro onward, which selects the crawling death clip.
			if (State != AIUnitState.Crawl)
			{
				SetDieNormal();
			}
			else
			{
				SetDieCrawl();
			}
		}

		private void SetDieNormal()
		{
			State = AIUnitState.Dead;
			if (audio != null)
			{
				audio.PlaySoundRandomFiltered("death");
			}
			if (agent.isActiveAndEnabled && agent.isOnNavMesh)
			{
				agent.Stop();
			}
			CrossFade(hashDie, DeathLenght, "Die");
			// With detectors and the action both cleared, the unit stops reacting. Only
			// aiAgent.Die handles what follows.
			Detectors.Clear();
			AIOff();
			aiAgent.Die();
		}

		private void SetDieCrawl()
		{
			State = AIUnitState.Dead;
			if (audio != null)
			{
				audio.PlaySoundRandomFiltered("death");
			}
			if (agent.isActiveAndEnabled && agent.isOnNavMesh)
			{
				agent.Stop();
			}
			CrossFade(hashDieCrawl, DieCrawlLenght, "DieCrawl");
			Detectors.Clear();
			AIOff();
			aiAgent.Die();
		}

		public void SetEat()
		{
			SetNull();
			State = AIUnitState.Eat;
			CrossFade(hashEatIntro, EatIntroLenght, "EatIntro");
			EatIntro(null);
			SetTimer(EatIntroLenght, EatStart);
		}

		private void EatIntro(AIActionDelegate action)
		{
			DetectorsClear();
			DetectorAdd(TargetDetector);
			DetectorAdd(HitDetector);
			DetectorAdd(CrawlDetector);
			DetectorAdd(DieDetector);
		}

		private void EatStart()
		{
			// The eat target is read when the intro clip ends, not when SetEat is called.
			EatTarget = aiAgent.EatTarget;
			CrossFade(hashEat, -1f, "Eat");
			SetNewAIState(null, Eat, null);
		}

		private void Eat()
		{
			EatLookPos = EatTarget.transform.position - go.transform.position;
			EatLookPos.y = 0f;
			// When the offset is zero, LookRotation is skipped, and so is setting the destination.
			if (EatLookPos.magnitude > 0f)
			{
				go.transform.rotation = Quaternion.Slerp(go.transform.rotation, Quaternion.LookRotation(EatLookPos), Time.deltaTime);
				agent.SetDestination(EatTarget.transform.position);
			}
		}

		private void HitDetector()
		{
			// Example: with 100 cached, a drop to 80 queues SetHit and caches 80. Because Init
			// sets the cache to 0, the first call only records the current health.
			if (aiAgent.Health < HitHealthCache)
			{
				AIDecision = SetHit;
				HitHealthCache = aiAgent.Health;
			}
			else
			{
				HitHealthCache = aiAgent.Health;
			}
		}

		public void SetHit()
		{
			State = AIUnitState.Damage;
			if (audio != null)
			{
				audio.PlaySoundRandomFiltered("shot");
			}
			if (agent.isActiveAndEnabled && agent.isOnNavMesh)
			{
				agent.Stop();
			}
			CrossFade(hashHit, HitLenght, "Hit");
			HitEnter(null);
			SetTimer(CurrentAnimationLenght, HitExit);
		}

		private void HitEnter(AIActionDelegate action)
		{
			// HitDetector is left out, so more damage during the hit clip does not restart it.
			// HitExit refreshes the cache so that damage is not counted later.
			DetectorsClear();
			DetectorAdd(CrawlDetector);
			DetectorAdd(DieDetector);
		}

		private void HitExit()
		{
			HitHealthCache = aiAgent.Health;
			// After any hit, the unit chases the main camera's object.
			aiAgent.CurrentTarget = Camera.main.gameObject;
			AIDecision = SetChase;
		}

		public void SetIdle()
		{
			State = AIUnitState.Idle;
			IdleStart(null);
			if (audio != null)
			{
				audio.PlaySoundRandomFiltered("idle");
			}
			if (aiAgent.AIType == AI_Agent._AI_Type.Enemy_AI)
			{
				CrossFade(hashIdleEnemy, IdleEnemyLenght, "Idle");
			}
			else
			{
				CrossFade(hashIdleNeutral, IdleNeutralLenght, "Idle");
			}
			if (agent.isActiveAndEnabled && agent.isOnNavMesh)
			{
				agent.Stop();
			}
			// Enemies idle for a random 3 to 5 seconds. Neutral units idle for the length of the
			// chosen clip.
			if (aiAgent.AIType == AI_Agent._AI_Type.Enemy_AI)
			{
				SetTimer(UnityEngine.Random.Range(3f, 5f), IdleEnd);
			}
			else
			{
				SetTimer(CurrentAnimationLenght, IdleEnd);
			}
		}

		private void IdleStart(AIActionDelegate action)
		{
			DetectorsClear();
			DetectorAdd(TargetDetector);
			DetectorAdd(HitDetector);
			DetectorAdd(CrawlDetector);
			DetectorAdd(DieDetector);
		}

		private void IdleEnd()
		{
			AIDecision = SetWalk;
		}

		public void Init()
		{
			if (anim == null || agent == null || aiAgent == null)
			{
				return;
			}
			// AIOff drops any previous state before the unit is set up again.
			AIOff();
			if (AllClips.Count <= 0)
			{
				AllClips.AddRange(anim.runtimeAnimatorController.animationClips);
			}
			// The ?? keeps arrays from an earlier Init. Every named clip must exist in the
			// controller, because Find returns null otherwise and reading .length then throws.
			IdleEnemyLenght = IdleEnemyLenght ?? new float[3]
			{
				AllClips.Find((AnimationClip query) => query.name == "Idle0").length,
				AllClips.Find((AnimationClip query) => query.name == "Idle1").length,
				AllClips.Find((AnimationClip query) => query.name == "Idle2").length
			};
			IdleNeutralLenght = IdleNeutralLenght ?? new float[1] { AllClips.Find((AnimationClip query) => query.name == "IdleThinking").length };
			WalkEnemyLenght = WalkEnemyLenght ?? new float[4]
			{
				AllClips.Find((AnimationClip query) => query.name == "Walk0").length,
				AllClips.Find((AnimationClip query) => query.name == "Walk1").length,
				AllClips.Find((AnimationClip query) => query.name == "Walk2").length,
				AllClips.Find((AnimationClip query) => query.name == "Walk3").length
			};
			WalkNeutralLenght = WalkNeutralLenght ?? new float[1] { AllClips.Find((AnimationClip query) => query.name == "Walk4").length };
			HitLenght = HitLenght ?? new float[2]
			{
				AllClips.Find((AnimationClip query) => query.name == "HitL").length,
				AllClips.Find((AnimationClip query) => query.name == "HitR").length
			};
			DeathLenght = DeathLenght ?? new float[3]
			{
				AllClips.Find((AnimationClip query) => query.name == "Death0").length,
				AllClips.Find((AnimationClip query) => query.name == "Death1").length,
				AllClips.Find((AnimationClip query) => query.name == "Death2").length
			};
			AttackLenght = AttackLenght ?? new float[3]
			{
				AllClips.Find((AnimationClip query) => query.name == "Attack0").length,
				AllClips.Find((AnimationClip query) => query.name == "Attack1").length,
				AllClips.Find((AnimationClip query) => query.name == "Attack2").length
			};
			FallDownLenght = AllClips.Find((AnimationClip query) => query.name == "FallDown").length;
			// A length within Epsilon of zero counts as not yet loaded. FallDownLenght, by
			// contrast, is re-read on every call.
			EatIntroLenght = (Mathf.Abs(EatIntroLenght) > Mathf.Epsilon) ? EatIntroLenght : AllClips.Find((AnimationClip query) => query.name == "EatIntro").length;
			DieCrawlLenght = (Mathf.Abs(DieCrawlLenght) > Mathf.Epsilon) ? DieCrawlLenght : AllClips.Find((AnimationClip query) => query.name == "DieCrawl").length;
			agent.angularSpeed = 720f;
			// Dividing by the x scale offsets the transform scale. For example, at scale 2 the
			// agent is set to radius 0.15 and height 0.75.
			agent.radius = 0.3f / agent.transform.localScale.x;
			agent.height = 1.5f / agent.transform.localScale.x;
			LegsCount = 2;
			CanShootSecondLeg = false;
			AttackTarget = null;
			AttackTargetAgent = null;
			AttackLookPos = Vector3.zero;
			// A cache of 0 makes the first HitDetector call record health instead of treating the
			// current health as a hit.
			HitHealthCache = 0;
			WanderTarget = null;
			WanderLastTarget = null;
			WanderIterator = 0;
			ChaseTarget = null;
			CrawlTarget = null;
			CrawlHealth = 0;
			EatTarget = null;
			EatLookPos = Vector3.zero;
			DetectorPass = 0;
			DetectorDistance = 0f;
			DetectorForward = Vector3.zero;
			DetectorOrigin = Vector3.zero;
			DetectorDirection = Vector3.zero;
			DetectorTargetPosition = Vector3.zero;
			DetectorAgentPosition = Vector3.zero;
			if (aiAgent.ArenaMode)
			{
				// Arena units skip idling and go straight for the main camera.
				Arena();
			}
			else
			{
				SetIdle();
			}
		}

		public void Arena()
		{
			aiAgent.CurrentTarget = Camera.main.gameObject;
			SetChase();
		}

		/// <summary>
		/// The callback usually stores the next Set method in AIDecision, so the change happens
		/// through NewAI.Update.
		/// </summary>
		public void SetTimer(float timervalue, TimerEvent OnTimer)
		{
			timer = timervalue;
			OnTimerEvent = OnTimer;
			SetNewAIState(null, Timer, null);
		}

		private void Timer()
		{
			// Example: after SetTimer(0.5f), frames of 0.2 s give 0.3, 0.1 and then -0.1, so the
			// callback fires on the third frame. Resetting to -100 then keeps it from firing
			// again.
			timer -= Time.deltaTime;
			if (timer < 0f && timer > -99f)
			{
				timer = -100f;
				OnTimerEvent();
			}
		}

		public void AIOff()
		{
			// Both handlers are nulled before SetNewAIState, so no exit callback runs. ChaseExit
			// is therefore skipped, which is why the unsubscribe is done explicitly here.
			Detectors.Clear();
			aiAgent.OnTargetChanged -= SetChaseTarget;
			OnStateEnter = null;
			OnStateExit = null;
			SetNewAIState(null, null, null);
		}

		/// <summary>
		/// Unlike AIOff, this keeps the detectors and does call the current exit handler.
		/// </summary>
		public void SetNull()
		{
			SetNewAIState(null, null, null);
		}

		private void TargetDetector()
		{
			// Checking runs only when the unit is not neutral and both the target and enemy lists
			// are non-empty.
			if (aiAgent.AIType != AI_Agent._AI_Type.Neutral_AI && Singleton<NewAI>.GetInstance().AITargets.Count != 0 && Singleton<NewAI>.GetInstance().AIEnemies.Count != 0)
			{
				DetectorAgentPosition = go.transform.position;
				DetectorForward = go.transform.forward;
				GetTargetPosition();
				Check();
				DetectorPass++;
			}
		}

		private void Check()
		{
			for (int i = 0; i < aiAgent.FieldsOfView.Length; i++)
			{
				DetectorDistance = (DetectorTargetPosition - DetectorAgentPosition).sqrMagnitude;
				// Squared distances are compared. Entries beyond their Distance are skipped.
				if (!(DetectorDistance < aiAgent.FieldsOfView[i].Distance * aiAgent.FieldsOfView[i].Distance))
				{
					continue;
				}
				if (aiAgent.FieldsOfView[i].isHear && DetectHear)
				{
					// Hearing entries detect regardless of direction. Found may run several times
					// in one pass when entries overlap.
					Found();
				}
				if (!aiAgent.FieldsOfView[i].isHear && DetectFOV)
				{
					// eulerAngles.y lies in [0, 360). With Angle 90 the half angle is 45, so a
					// target 30° to the left reads about 330, which exceeds 315 and counts as
					// seen.
					float angle = Mathf.Abs(Quaternion.FromToRotation(DetectorForward, DetectorTargetPosition - DetectorAgentPosition).eulerAngles.y);
					float halfAngle = aiAgent.FieldsOfView[i].Angle / 2f;
					if (angle < halfAngle || angle > 360f - halfAngle)
					{
						Found();
					}
				}
			}
		}

		private void GetTargetPosition()
		{
			if (aiAgent.AIType == AI_Agent._AI_Type.Enemy_AI)
			{
				GetTargetFromArray(ref Singleton<NewAI>.GetInstance().AITargets);
			}
		}

		private void GetTargetFromArray(ref List<AIUnit> Array)
		{
			if (DetectorPass >= Array.Count)
			{
				DetectorPass = 0;
			}
			// An empty list leaves the previous target position in place.
			if (Array.Count > 0)
			{
				DetectorTargetPosition = Array[DetectorPass].go.transform.position;
			}
		}

		private void Found()
		{
			DetectorOrigin = DetectorAgentPosition + Vector3.up * 2.5f;
			DetectorDirection = Vector3.Normalize(DetectorTargetPosition - DetectorOrigin);
			// A ray cast from 2.5 units above the feet that first hits an Untagged collider blocks
			// sight. For enemies, a first hit on an Enemy-tagged collider blocks it too. A ray
			// that hits nothing within 20 units does not block.
			if (Physics.Raycast(DetectorOrigin, DetectorDirection, out DetectorHit, 20f) && (DetectorHit.collider.CompareTag("Untagged") || (aiAgent.AIType == AI_Agent._AI_Type.Enemy_AI && DetectorHit.collider.CompareTag("Enemy"))))
			{
				return;
			}
			// An existing target is kept. Only a unit without one takes the target just tested.
			if (aiAgent.CurrentTarget == null && aiAgent.AIType == AI_Agent._AI_Type.Enemy_AI && Singleton<NewAI>.GetInstance().AITargets.Count > DetectorPass)
			{
				aiAgent.CurrentTarget = Singleton<NewAI>.GetInstance().AITargets[DetectorPass].go;
			}
			if (aiAgent.AIType == AI_Agent._AI_Type.Enemy_AI)
			{
				AIDecision = SetChase;
			}
		}

		public void SetWalk()
		{
			State = AIUnitState.Walk;
			UseWaypoints = true;
			if (agent.isActiveAndEnabled)
			{
				agent.Resume();
			}
			// There is no walking timer here. The spent idle timer stays installed but stays below
			// -99, so only WanderDetector ends a waypoint walk.
			if (aiAgent.Waypoints != null && aiAgent.Waypoints.Count != 0)
			{
				WalkStart(null);
				return;
			}
			WalkStart(null);
			SetTimer(UnityEngine.Random.Range(3f, 5f), WalkEnd);
		}

		private void Wander()
		{
			// Picks a random point up to 3 units away on x and z at the current height.
			Wander(go.transform.position + new Vector3(UnityEngine.Random.Range(-3f, 3f), 0f, UnityEngine.Random.Range(-3f, 3f)));
		}

		private void Wander(Vector3 Target)
		{
			// Only units in the Walk state get a new destination.
			if (State == AIUnitState.Walk)
			{
				if (audio != null)
				{
					audio.PlaySoundRandomFiltered("idle");
				}
				if (agent.enabled && agent.isOnNavMesh)
				{
					agent.SetDestination(Target);
				}
			}
		}

		private void WalkStart(AIActionDelegate action)
		{
			DetectorsClear();
			DetectorAdd(WanderDetector);
			DetectorAdd(TargetDetector);
			DetectorAdd(HitDetector);
			DetectorAdd(CrawlDetector);
			DetectorAdd(DieDetector);
			if (aiAgent.Waypoints == null || aiAgent.Waypoints.Count == 0)
			{
				Wander();
			}
			else
			{
				// Patrols wrap back to the first waypoint after the last.
				if (aiAgent.Patrol && WanderIterator >= aiAgent.Waypoints.Count)
				{
					WanderIterator = 0;
				}
				// Draws again until the waypoint differs from the previous one, unless it is the only
				// one; a patrol steps on to the next.
				while (WanderTarget == null || (WanderTarget == WanderLastTarget && aiAgent.Waypoints.Count > 1))
				{
					// Non-patrol units draw a random waypoint, while patrols take the current
					// index.
					WanderTarget = aiAgent.Waypoints[(!aiAgent.Patrol) ? Utils.RandomRange(0, aiAgent.Waypoints.Count - 1) : WanderIterator];
					if (aiAgent.Patrol && WanderTarget == WanderLastTarget)
					{
						WanderIterator = (WanderIterator + 1) % aiAgent.Waypoints.Count;
					}
				}
				WanderLastTarget = WanderTarget;
				Wander(WanderTarget.position);
			}
			// Enemies walk at 0.5 and neutral units at 1.
			if (aiAgent.AIType == AI_Agent._AI_Type.Enemy_AI)
			{
				CrossFade(hashEnemyWalk, WalkEnemyLenght, "Walk");
				agent.speed = 0.5f;
			}
			else
			{
				CrossFade(hashNeutralWalk, WalkNeutralLenght, "Walk");
				agent.speed = 1f;
			}
		}

		private void WalkEnd()
		{
			AIDecision = SetIdle;
		}

		private void WanderDetector()
		{
			if (aiAgent.Waypoints == null || aiAgent.Waypoints.Count == 0 || !UseWaypoints)
			{
				// In random-wander mode, a new point is picked once the unit is within 1 unit.
				// Checking for more than 0 skips frames where remainingDistance reads 0.
				if (agent.enabled && agent.isOnNavMesh && agent.remainingDistance > 0f && agent.remainingDistance < 1f)
				{
					Wander();
				}
				return;
			}
			if (agent.enabled && agent.isOnNavMesh && !agent.hasPath)
			{
				// While the agent has no path, the base rotation is re-read from the current
				// rotation each frame.
				WanderBaseRotation = go.transform.rotation;
				WanderLookRotation = Quaternion.LookRotation(WanderTarget.forward);
				WanderArrived = true;
			}
			if (!WanderArrived)
			{
				return;
			}
			if (WanderT < 1f)
			{
				go.transform.rotation = Quaternion.Slerp(WanderBaseRotation, WanderLookRotation, WanderT);
				WanderT += Time.deltaTime;
				return;
			}
			WanderT = 0f;
			WanderArrived = false;
			// Patrols step to the next waypoint, and WalkStart wraps the index when the next walk
			// begins.
			if (aiAgent.Patrol)
			{
				WanderIterator++;
			}
			AIDecision = SetIdle;
		}
	}
}
