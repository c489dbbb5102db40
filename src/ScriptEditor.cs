/*
 * Steps through a list of dialogue lines: Start shows the first, and each NextStep call moves
 * Current forward and shows that step; past the end, nothing is shown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's dialogue steps, shown one after another.
/// </summary>
public class ScriptEditor : Singleton<ScriptEditor>
{
	[System.Serializable]
	public class Step
	{
		public Dialogue.Actors Actor;
		public string Message;
	}

	public List<Step> Steps = new List<Step>();

	/// <summary>
	/// Starts at -1 so that the first NextStep lands on index 0.
	/// </summary>
	private int Current = -1;

	void Start()
	{
		NextStep();
	}

	public void NextStep()
	{
		Current++;

		if (Current < Steps.Count)
		{
			Dialogue.GetInstance().ShowDialogue(Steps[Current].Actor, Steps[Current].Message);
		}
	}
}
