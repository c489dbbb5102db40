using System.Collections.Generic;
using UnityEngine;

public class RespawnManager : Singleton<RespawnManager>
{
	public List<GameObject> EnemiesPool = new List<GameObject>();
	public float RespawnTime = 5f;

	private float Timer;

	/// <summary>
	/// Every RespawnTime one pooled enemy comes back at a random spawn point; activating it runs its Init.
	/// </summary>
	void Update()
	{
		if (EnemiesPool.Count == 0)
		{
			Timer = 0;
			return;
		}

		Timer += Time.deltaTime;
		GameObject[] SpawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");

		if (Timer < RespawnTime || SpawnPoints.Length == 0)
		{
			return;
		}

		Timer = 0;
		GameObject Enemy = EnemiesPool[0];
		EnemiesPool.RemoveAt(0);
		Enemy.transform.position = SpawnPoints[Utils.RandomRange(0, SpawnPoints.Length - 1)].transform.position;
		Enemy.SetActive(true);
	}
}
