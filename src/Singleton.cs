using UnityEngine;

/// <summary>
/// Keeps the live instance of T: the one that woke last, else the one in the scene, else a new object.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T Instance;

	public static T GetInstance()
	{
		if (Instance == null)
		{
			Instance = FindObjectOfType<T>();
		}

		if (Instance == null)
		{
			Instance = new GameObject(typeof(T).Name).AddComponent<T>();
		}

		return Instance;
	}

	protected virtual bool Persistent { get { return true; } }

	void Awake()
	{
		Instance = this as T;

		if (Persistent)
		{
			DontDestroyOnLoad(gameObject);
		}

		InitOnAwake();
	}

	protected virtual void InitOnAwake()
	{
	}
}
