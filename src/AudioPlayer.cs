/*
 * Plays one-shot clips from its list on the required AudioSource, picked by exact name or at
 * random among the names that contain a filter; a name or filter with no match plays nothing.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioPlayer : MonoBehaviour
{
	public List<AudioClip> Clips = new List<AudioClip>();

	public void PlaySound(string name)
	{
		AudioClip clip = Clips.Find(query => query.name == name);

		if (clip != null)
		{
			GetComponent<AudioSource>().PlayOneShot(clip);
		}
	}

	/// <summary>
	/// Plays a random clip whose name holds the filter.
	/// </summary>
	public void PlaySoundRandomFiltered(string filter)
	{
		List<AudioClip> found = Clips.FindAll(query => query.name.Contains(filter));

		if (found.Count > 0)
		{
			// RandomRange includes both bounds, so 0 to Count - 1 can pick any match.
			GetComponent<AudioSource>().PlayOneShot(found[Utils.RandomRange(0, found.Count - 1)]);
		}
	}
}
