/*
 * Keeps a shared registry of AI units and runs them every frame. The register methods wrap a
 * GameObject and its components in an AIUnit and place it in AIUnits, with index 0 kept for the
 * human. They also add it to the enemy list or the target list. Update then runs each usable
 * unit's action, then its detectors, then any decision those detectors queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class NewAI : Singleton<NewAI>
{
	/// <summary>
	/// Slot 0 belongs to the human. Enemy and neutral units get slots from 1 upward, and null or
	/// destroyed entries are reused.
	/// </summary>
	public List<AIUnit> AIUnits = new List<AIUnit>();

	public List<AIUnit> AIEnemies;

	public List<AIUnit> AITargets;

	/// <summary>
	/// Example: with [human, A, null, B], FindLastIndex returns 2 and the new unit fills that slot.
	/// With no free slot above 0, the unit is appended. An empty list first gets a null placeholder
	/// so that no enemy lands at index 0.
	/// </summary>
	public int RegisterEnemyUnit(GameObject unit)
	{
		if (AIUnits.Count <= 0)
		{
			AIUnits.Add(null);
		}
		AIEnemies.RemoveAll((AIUnit query) => query.go == null);
		int slot = AIUnits.FindLastIndex((AIUnit query) => query == null || query.go == null);
		if (slot > 0)
		{
			AIUnits[slot] = new AIUnit(unit, unit.GetComponent<Animator>(), unit.GetComponent<NavMeshAgent>(), unit.GetComponent<AI_Agent>(), unit.GetComponent<AudioPlayer>());
			AIEnemies.Add(AIUnits[slot]);
			return slot;
		}
		AIUnits.Add(new AIUnit(unit, unit.GetComponent<Animator>(), unit.GetComponent<NavMeshAgent>(), unit.GetComponent<AI_Agent>(), unit.GetComponent<AudioPlayer>()));
		AIEnemies.Add(AIUnits[AIUnits.Count - 1]);
		return AIUnits.Count - 1;
	}

	/// <summary>
	/// RemoveAll shifts later entries down, so indices returned earlier may no longer point at the
	/// same units afterwards.
	/// </summary>
	public void RemoveEnemyUnit(GameObject unit)
	{
		AIUnits.RemoveAll((AIUnit query) => query != null && query.go == unit);
		AIEnemies.RemoveAll((AIUnit query) => query.go == unit);
	}

	public int RegisterNeutralUnit(GameObject unit)
	{
		if (AIUnits.Count <= 0)
		{
			AIUnits.Add(null);
		}
		int slot = AIUnits.FindLastIndex((AIUnit query) => query == null || query.go == null);
		if (slot > 0)
		{
			AIUnits[slot] = new AIUnit(unit, unit.GetComponent<Animator>(), unit.GetComponent<NavMeshAgent>(), unit.GetComponent<AI_Agent>(), unit.GetComponent<AudioPlayer>());
			return slot;
		}
		AIUnits.Add(new AIUnit(unit, unit.GetComponent<Animator>(), unit.GetComponent<NavMeshAgent>(), unit.GetComponent<AI_Agent>(), unit.GetComponent<AudioPlayer>()));
		return AIUnits.Count - 1;
	}

	public void RemoveNeutralUnit(GameObject unit)
	{
		AITargets.RemoveAll((AIUnit query) => query.go == unit);
	}

	public int RegisterHuman(GameObject unit)
	{
		if (AIUnits.Count <= 0)
		{
			AIUnits.Add(null);
		}
		AIUnits[0] = new AIUnit(unit);
		AITargets.Add(AIUnits[0]);
		return 0;
	}

	private void Update()
	{
		for (int i = 0; i < AIUnits.Count; i++)
		{
			// The one-argument AIUnit has no Animator, agent or AI_Agent, and a failed constructor
			// leaves them null, so such units are skipped here.
			if (AIUnits[i] != null && AIUnits[i].go != null && AIUnits[i].anim != null && AIUnits[i].agent != null && AIUnits[i].aiAgent != null && AIUnits[i].go.activeSelf)
			{
				if (AIUnits[i].AIAction != null)
				{
					AIUnits[i].AIAction();
				}
				if (AIUnits[i].Detectors.Count > 0)
				{
					for (int j = 0; j < AIUnits[i].Detectors.Count; j++)
					{
						if (AIUnits[i].Detectors[j] != null)
						{
							AIUnits[i].Detectors[j]();
						}
					}
				}
				// Detectors only queue a decision. It runs once after all of them and is then
				// cleared, so the last detector to assign one in a frame wins.
				if (AIUnits[i].AIDecision != null)
				{
					AIUnits[i].AIDecision();
					AIUnits[i].AIDecision = null;
				}
			}
		}
	}
}
