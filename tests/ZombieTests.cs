/*
 * Drives zombie behaviour in a level built fresh for each test. The tests cover part damage,
 * dismemberment and explosions, death with burn and pooled respawn, and the AI states for chasing,
 * wandering, patrolling, hearing, crawling and eating. They also cover NewAI's id slots, attacks,
 * and barricades. FarZombie places a zombie at z = -40 turned toward z = -80, so it neither sees
 * nor reaches the player unless a test moves it. State reads the unit's current AI state through
 * GetUnit. Time-based checks use Run to let states play out; single Engine frames are used where
 * one update is enough.
 */
using UnityEngine;
using Xunit;

public class ZombieTests : Play
{
	readonly Scenes.Level Level;

	public ZombieTests()
	{
		Level = Scenes.BuildLevel(0);
		Engine.Frame(Frame);
	}

	static AI_Agent_Enemy FarZombie()
	{
		return Scenes.Zombie(new Vector3(0, 0, -40), new Vector3(0, 0, -80));
	}

	static NewAI.AIUnitState State(AI_Agent_Enemy zombie)
	{
		return zombie.GetUnit().State;
	}

	[Fact]
	public void EachPartTakesItsShareOfTheHit()
	{
		AI_Agent_Enemy zombie = FarZombie();
		StatisticsManager stats = StatisticsManager.GetInstance();
		// Base health is 110 while XP is left untouched.
		Assert.Equal(110, zombie.Health);

		// A hit of 5 costs 10 on an arm, 15 on a leg, and 5 on the pelvis or body. Only the arm
		// and leg hits are counted as part shots.
		zombie.GetComponentInChildren<Zombie_Arm>().Hit(5);
		Assert.Equal(100, zombie.Health);
		zombie.GetComponentInChildren<Zombie_Leg>().Hit(5);
		Assert.Equal(85, zombie.Health);
		zombie.GetComponentInChildren<Zombie_Pelvis>().Hit(5);
		Assert.Equal(80, zombie.Health);
		zombie.GetComponentInChildren<Zombie_Body>().Hit(5);
		Assert.Equal(75, zombie.Health);
		Assert.Equal(1, stats.ArmShots);
		Assert.Equal(1, stats.LegShots);

		// A head hit of 1 removes the remaining 75 and kills, counting one headshot and one kill.
		zombie.GetComponentInChildren<Zombie_Head>().Hit(1);
		Assert.Equal(0, zombie.Health);
		Assert.Equal(1, stats.HeadShots);
		Assert.Equal(1, stats.Kills);
	}

	[Fact]
	public void OverwhelmingDamageAndTheSniperAlwaysShootOff()
	{
		// 2 x 221 = 442 is over four times the health of 110: the arm comes off whatever the roll.
		AI_Agent_Enemy zombie = FarZombie();
		Zombie_Arm arm = zombie.GetComponentInChildren<Zombie_Arm>();
		arm.Hit(221);
		// A part that is shot off is scaled to nearly zero, and one Gore effect is shown.
		Assert.True(arm.transform.localScale.x < 0.001f);
		Assert.Equal(1, Shown("Gore").Length);

		// Below that the roll decides, but a sniper rifle takes the part off every time.
		zombie = FarZombie();
		// With the sniper equipped, every one of five fresh zombies loses its head to a hit of 1.
		Arm<WeaponSniperRifle>(Level, ShopManager.IAPid.weapon_sr_l96a1);
		Engine.Frame(Frame);
		for (int i = 0; i < 5; i++)
		{
			Zombie_Head head = FarZombie().GetComponentInChildren<Zombie_Head>();
			head.Hit(1);
			Assert.True(head.transform.localScale.x < 0.001f);
		}
	}

	[Fact]
	public void TheLastLegStaysUntilTheUnitCrawls()
	{
		Arm<WeaponSniperRifle>(Level, ShopManager.IAPid.weapon_sr_l96a1);
		AI_Agent_Enemy zombie = FarZombie();
		zombie.GetUnit().Arena();
		Engine.Frame(Frame);
		Zombie_Leg[] legs = zombie.GetComponentsInChildren<Zombie_Leg>();

		// The first leg comes off. The second hit leaves the last leg at scale 1 while the unit is
		// still standing.
		legs[0].Hit(1);
		Assert.Equal(1, zombie.GetUnit().LegsCount);
		legs[1].Hit(1);
		Assert.Equal(1, zombie.GetUnit().LegsCount);
		Assert.Equal(1f, legs[1].transform.localScale.x);

		// On one leg the unit falls and crawls; then the second leg can go too.
		Run(2f);
		Assert.Equal(NewAI.AIUnitState.Crawl, State(zombie));
		Assert.True(zombie.GetUnit().CanShootSecondLeg);

		// The crawler heads for its target wherever it goes.
		Level.Player.transform.position = new Vector3(6, 1.7f, -4);
		Engine.Frame(Frame);
		// The nav agent's destination follows the player's new position within one frame.
		Assert.Equal(Level.Player.transform.position, zombie.GetComponent<NavMeshAgent>().destination);
		legs[1].Hit(1);
		Assert.Equal(0, zombie.GetUnit().LegsCount);
	}

	[Fact]
	public void ExplosionsHideOrKillEachPart()
	{
		AI_Agent_Enemy zombie = FarZombie();
		// Explosions on the head, arm and leg hide the part and leave health at 110. A pelvis
		// explosion kills.
		zombie.GetComponentInChildren<Zombie_Head>().Explosion(Vector3.zero);
		zombie.GetComponentInChildren<Zombie_Arm>().Explosion(Vector3.zero);
		zombie.GetComponentInChildren<Zombie_Leg>().Explosion(Vector3.zero);
		Assert.Equal(110, zombie.Health);
		Assert.True(zombie.GetComponentInChildren<Zombie_Head>().transform.localScale.x < 0.001f);

		zombie.GetComponentInChildren<Zombie_Pelvis>().Explosion(Vector3.zero);
		Assert.Equal(0, zombie.Health);

		// A body explosion on a second zombie also kills, bringing the total to two kills.
		FarZombie().GetComponentInChildren<Zombie_Body>().Explosion(Vector3.zero);
		Assert.Equal(2, StatisticsManager.GetInstance().Kills);
	}

	[Fact]
	public void ADeadEnemyBurnsReturnsToThePoolAndRespawns()
	{
		// At 2500 XP the zombie's health is 130 instead of 110.
		PlayerDataManager.XP = 2500;
		AI_Agent_Enemy zombie = FarZombie();
		Assert.Equal(130, zombie.Health);
		Assert.Equal(2, zombie.NewAIid);
		Material skin = zombie.GetComponentInChildren<SkinnedMeshRenderer>().material;

		zombie.TakeDamage(200);
		Assert.Equal(1, StatisticsManager.GetInstance().Kills);
		Run(1.3f);
		// Between 1.3 and 1.8 seconds after death, the skin's _Value is partway through the burn.
		// By 1.8 s the zombie is inactive and back in the pool.
		Assert.InRange(skin.GetFloat("_Value"), 0.1f, 0.9f);
		Run(0.5f);
		Assert.False(zombie.gameObject.activeSelf);
		Assert.Contains(zombie.gameObject, RespawnManager.GetInstance().EnemiesPool);

		// Five seconds later it respawns from the pool at a spawn point. It has full health, a
		// reset _Value and the same NewAI id.
		Run(5f);
		Assert.True(zombie.gameObject.activeSelf);
		Assert.Empty(RespawnManager.GetInstance().EnemiesPool);
		Assert.Equal(130, zombie.Health);
		Assert.Equal(0f, skin.GetFloat("_Value"));
		Assert.Contains(GameObject.FindGameObjectsWithTag("SpawnPoint"), p => p.transform.position == zombie.transform.position);
		Assert.Equal(2, zombie.NewAIid);
	}

	[Fact]
	public void AZombieSeesThePlayerChasesAndAttacks()
	{
		AI_Agent_Enemy zombie = Scenes.Zombie(new Vector3(0, 0, 10), Vector3.zero);

		Engine.Frame(Frame);
		// Facing the player from 10 m away, it sees and chases within one frame. Within 2 s it is
		// close enough to attack.
		Assert.Equal(NewAI.AIUnitState.Chase, State(zombie));
		Assert.Same(Level.Player.gameObject, zombie.CurrentTarget);

		Run(2f);
		Assert.Equal(NewAI.AIUnitState.Attack, State(zombie));
		Assert.True(zombie.transform.position.z < 3f);
	}

	[Fact]
	public void ZombiesWanderPatrolAndHear()
	{
		// Facing away, it idles, then walks.
		AI_Agent_Enemy zombie = Scenes.Zombie(new Vector3(0, 0, 10), new Vector3(0, 0, 20));
		Engine.Frame(Frame);
		Assert.Equal(NewAI.AIUnitState.Idle, State(zombie));
		// It idles first and has started walking by 5.1 s.
		Run(5.1f);
		Assert.Equal(NewAI.AIUnitState.Walk, State(zombie));
		Object.DestroyImmediate(zombie.gameObject);

		// A patrol walks its waypoints in turn and idles at each.
		GameObject[] points = { new GameObject("A"), new GameObject("B") };
		points[0].transform.position = new Vector3(30, 0, 30);
		points[1].transform.position = new Vector3(30, 0, 31);
		zombie = Scenes.Zombie(new Vector3(30, 0, 30.5f), new Vector3(30, 0, 40));
		zombie.Patrol = true;
		zombie.Waypoints.AddRange(new[] { points[0].transform, points[1].transform });
		zombie.GetUnit().SetWalk();
		// After 2.5 s it has reached A, half a metre away, and is idling. The later runs each
		// cover an idle plus the one-metre walk to the next point.
		Run(2.5f);
		Assert.Equal(NewAI.AIUnitState.Idle, State(zombie));
		Assert.True(points[0].transform.position == zombie.transform.position);
		Run(8.5f);
		Assert.True(points[1].transform.position == zombie.transform.position);
		Run(7f);
		Assert.True(points[0].transform.position == zombie.transform.position);
		Object.DestroyImmediate(zombie.gameObject);

		// Behind it but within 4 m, it hears the player.
		zombie = Scenes.Zombie(new Vector3(0, 0, 3.5f), new Vector3(0, 0, 20));
		Engine.Frame(Frame);
		Assert.Equal(NewAI.AIUnitState.Chase, State(zombie));
	}

	[Fact]
	public void APatrolStepsOnOnceAndALoneWaypointIsWalkedAgain()
	{
		GameObject[] points = { new GameObject("A"), new GameObject("B"), new GameObject("C") };
		for (int i = 0; i < points.Length; i++) points[i].transform.position = new Vector3(30, 0, 30 + i);
		AI_Agent_Enemy zombie = Scenes.Zombie(new Vector3(30, 0, 29.5f), new Vector3(30, 0, 40));
		zombie.Patrol = true;
		zombie.Waypoints.AddRange(System.Array.ConvertAll(points, p => p.transform));
		zombie.GetUnit().SetWalk();

		// The game pauses, as a dialogue does, on the frame the patrol reaches a waypoint.
		for (int i = 0; i < 120 && zombie.transform.position != points[0].transform.position; i++) Engine.Frame(Frame);
		Time.timeScale = 0f;
		Engine.Frame(Frame);
		Time.timeScale = 1f;
		Run(8.5f);
		// After the paused frame it still moves on to B, neither skipping nor repeating a
		// waypoint.
		Assert.True(points[1].transform.position == zombie.transform.position);

		Object.DestroyImmediate(zombie.gameObject);

		// A single waypoint is walked to again after each idle.
		zombie = Scenes.Zombie(new Vector3(30, 0, 29.5f), new Vector3(30, 0, 40));
		zombie.Waypoints.Add(points[0].transform);
		zombie.GetUnit().SetWalk();
		// After 16 s it is back on its only waypoint and idling.
		Run(16f);
		Assert.True(points[0].transform.position == zombie.transform.position);
		Assert.Equal(NewAI.AIUnitState.Idle, State(zombie));
	}

	[Theory]
	[InlineData(7f, true)]
	[InlineData(8f, false)]
	[InlineData(-7f, true)]
	[InlineData(-8f, false)]
	public void TheNarrowFieldOfViewEndsAtHalfItsAngle(float degrees, bool seen)
	{
		// 16 m away only the 20 m field of 15 degrees reaches: 7.5 degrees on each side.
		AI_Agent_Enemy zombie = FarZombie();
		zombie.transform.position = new Vector3(0, 0, 16);
		// LookRotation of the back direction turned by the test's angle. 7 degrees falls inside
		// the 7.5 limit and 8 falls outside, on either side.
		zombie.transform.rotation = Quaternion.LookRotation(Quaternion.Euler(0, degrees, 0) * -Vector3.forward);

		Engine.Frame(Frame);

		Assert.Equal(seen ? NewAI.AIUnitState.Chase : NewAI.AIUnitState.Idle, State(zombie));
	}

	[Fact]
	public void HitsCrawlingEatingAndDeathTakeOver()
	{
		// Connecting play services lets the achievement unlock be checked below.
		GooglePlayConnection.Instance.connect();
		AI_Agent_Enemy zombie = FarZombie();
		Engine.Frame(Frame);

		// A hit of 10 puts the unit in Damage for a frame. A second later it is chasing the
		// player.
		zombie.TakeDamage(10);
		Engine.Frame(Frame);
		Assert.Equal(NewAI.AIUnitState.Damage, State(zombie));
		Run(1f);
		Assert.Equal(NewAI.AIUnitState.Chase, State(zombie));
		Assert.Same(Level.Player.gameObject, zombie.CurrentTarget);

		// With LegsCount set to 1, it crawls within 2 s. A hit while crawling unlocks the
		// achievement, and the next frame it is Dead.
		zombie.GetUnit().LegsCount = 1;
		Run(2f);
		Assert.Equal(NewAI.AIUnitState.Crawl, State(zombie));
		zombie.TakeDamage(10);
		Assert.Contains("CgkIzd2EAIQAg", GooglePlayManager.Instance.UnlockedAchievements);
		Engine.Frame(Frame);
		Assert.Equal(NewAI.AIUnitState.Dead, State(zombie));

		AI_Agent_Enemy eater = FarZombie();
		// Even while eating, enough damage moves the unit to Dead.
		eater.GetUnit().SetEat();
		Assert.Equal(NewAI.AIUnitState.Eat, State(eater));
		eater.TakeDamage(500);
		Engine.Frame(Frame);
		Assert.Equal(NewAI.AIUnitState.Dead, State(eater));

		zombie = FarZombie();
		// In arena mode, Init starts a chase on the player at once, despite the 40 m distance.
		zombie.ArenaMode = true;
		zombie.GetUnit().Init();
		Assert.Equal(NewAI.AIUnitState.Chase, State(zombie));
		Assert.Same(Level.Player.gameObject, zombie.CurrentTarget);
	}

	[Fact]
	public void NewAIKeepsIndexZeroForThePlayerAndReusesFreedSlots()
	{
		NewAI ai = NewAI.GetInstance();
		Assert.Same(Level.Player.gameObject, ai.AIUnits[0].go);
		AI_Agent_Enemy first = FarZombie(), second = FarZombie();
		// With the player at 0, two new enemies take ids 2 and 3. Destroying the first frees 2 for
		// the next enemy.
		Assert.Equal(new[] { 2, 3 }, new[] { first.NewAIid, second.NewAIid });

		Object.DestroyImmediate(first.gameObject);
		Assert.Equal(2, FarZombie().NewAIid);

		// Even with the player gone, an enemy never takes index 0.
		Object.DestroyImmediate(Level.Player.gameObject);
		// With 2 and 3 taken and the player destroyed, slot 0 is still skipped and the next enemy
		// gets 4.
		Assert.Equal(4, FarZombie().NewAIid);
	}

	[Fact]
	public void EnemiesAwakeBeforeThePlayerStillRun()
	{
		// The scene is rebuilt with services and NewAI but no player. The first enemies then take
		// ids 1 and 2, and still start walking after 5.1 s.
		Engine.Clear();
		Scenes.Services(out GameObject loader);
		new GameObject("NewAI").AddComponent<NewAI>();

		AI_Agent_Enemy first = FarZombie(), second = FarZombie();
		Assert.Equal(new[] { 1, 2 }, new[] { first.NewAIid, second.NewAIid });
		Run(5.1f);

		Assert.Equal(NewAI.AIUnitState.Walk, State(first));
	}

	[Fact]
	public void AnAttackHurtsTheTargetInRange()
	{
		AI_Agent_Enemy zombie = Scenes.Zombie(new Vector3(0, 0, 2), Vector3.zero);
		zombie.CurrentTarget = Level.Player.gameObject;

		// At 2 m, Damage(10) removes exactly 10. Damage(0) still removes between 2 and 8.
		zombie.Damage(10);
		Assert.Equal(90, Level.Player.Health);

		zombie.Damage(0);
		Assert.InRange(Level.Player.Health, 82, 88);

		// At 4 m the target is out of range, and Damage leaves health unchanged.
		zombie.transform.position = new Vector3(0, 0, 4);
		int health = Level.Player.Health;
		zombie.Damage(10);
		Assert.Equal(health, Level.Player.Health);
	}

	[Fact]
	public void AKilledNeutralDrawsAnEnemyToEat()
	{
		AI_Agent_Neutral neutral = Level.Neutral;
		SphereCollider trigger = neutral.GetComponent<SphereCollider>();
		// The neutral's trigger is off while it is alive and turns on when it dies.
		Assert.False(trigger.enabled);

		neutral.TakeDamage(1);
		Assert.Equal(0, neutral.Health);
		Assert.True(trigger.enabled);

		AI_Agent_Enemy zombie = Scenes.Zombie(neutral.transform.position + new Vector3(0, 0, 5), neutral.transform.position + new Vector3(0, 0, 10));
		Engine.Frame(Frame);
		// Moved to 1 m from the body, the zombie switches to Eat with the neutral as its
		// EatTarget.
		zombie.transform.position = neutral.transform.position + new Vector3(0, 0, 1);
		Engine.Frame(Frame);

		Assert.Equal(NewAI.AIUnitState.Eat, State(zombie));
		Assert.Same(neutral.transform.gameObject, zombie.EatTarget);
	}

	[Fact]
	public void ABarricadeTakesDamageAndCoolsDownAfterItFalls()
	{
		AI_Agent_Barricade barricade = Level.Barricade;
		InteractionTarget_Barricade target = barricade.GetComponent<InteractionTarget_Barricade>();
		AI_Agent_Enemy zombie = Scenes.Zombie(barricade.transform.position + new Vector3(0, 0, 2), barricade.transform.position);
		zombie.CurrentTarget = barricade.gameObject;
		int health = barricade.Health;

		// Damage goes to the barricade as the current target. After Die it cannot be interacted
		// with until CoolDownTime has passed.
		zombie.Damage(25);
		Assert.Equal(health - 25, barricade.Health);

		barricade.Die();
		Assert.False(target.Interactable);
		Run(target.CoolDownTime + 0.1f);
		Assert.True(target.Interactable);
	}
}
