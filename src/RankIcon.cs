using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class RankIcon : MonoBehaviour
{
	/// <summary>
	/// One sprite a rank, from rank 0 (none); higher ranks show the last.
	/// </summary>
	public Sprite[] Ranks;

	private int _Value;
	public int Value
	{
		get
		{
			return _Value;
		}
		set
		{
			_Value = value;
			GetComponent<Image>().sprite = Ranks.Length > 0 ? Ranks[Mathf.Clamp(value, 0, Ranks.Length - 1)] : null;
		}
	}
}
