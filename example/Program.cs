using System;
using UnityEngine;

/// <summary>
/// Plays Unity's part: loads the menu, then the level, and runs their frames. The optional argument
/// sets how many frames each scene runs (60 a second).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
		const float Frame = 1f / 60f;

		Console.WriteLine("== Menu");
		Scenes.BuildMenu();
		Engine.Frames(frames / 4, Frame);

		Console.WriteLine("== Level");
		Engine.Clear();
		Scenes.Level level = Scenes.BuildLevel(4);
		int health = level.Player.Health;
		NewAI.AIUnitState[] states = new NewAI.AIUnitState[level.Zombies.Count];
		for (int i = 0; i < frames; i++)
		{
			Engine.Frame(Frame);

			for (int z = 0; z < level.Zombies.Count; z++)
			{
				if (level.Zombies[z].GetUnit().State != states[z])
				{
					states[z] = level.Zombies[z].GetUnit().State;
					Console.WriteLine((i * Frame).ToString("F2") + " s: zombie " + z + " " + states[z]);
				}
			}

			// The attack clip's animation event, every 1.5 s for a zombie that is attacking.
			if (i % 90 == 89)
			{
				foreach (AI_Agent_Enemy zombie in level.Zombies)
				{
					if (zombie.gameObject.activeSelf && zombie.GetUnit().State == NewAI.AIUnitState.Attack)
					{
						zombie.Damage(0);
					}
				}
			}
			if (level.Player.Health != health)
			{
				health = level.Player.Health;
				Console.WriteLine("Player health " + health);
			}
		}

		Console.WriteLine("Player health " + level.Player.Health + ", " + StatisticsManager.GetInstance().time.ToString("F1") + " s played");
		Engine.Clear();
		return 0;
	}
}
