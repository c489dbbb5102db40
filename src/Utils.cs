using System.Collections.Generic;
using System.Linq;

public static class Utils
{
	/// <summary>
	/// A random int from min to max, both included.
	/// </summary>
	public static int RandomRange(int min, int max)
	{
		return UnityEngine.Random.Range(min, max + 1);
	}

	/// <summary>
	/// Keeps the first of each equal item, in order.
	/// </summary>
	public static void RemoveDuplicates<T>(ref List<T> list)
	{
		list = list.Distinct().ToList();
	}
}
