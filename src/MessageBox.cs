using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : SingletonTemporary<MessageBox>
{
	public GameObject Box;
	public Text Message;

	public void ShowMessage(string text)
	{
		ShowMessage(text, 3f);
	}

	/// <summary>
	/// Shows the box with the text and hides it after the given seconds.
	/// </summary>
	public void ShowMessage(string text, float seconds)
	{
		StopAllCoroutines();
		Message.text = text;
		Box.SetActive(true);
		StartCoroutine(HideAfter(seconds));
	}

	IEnumerator HideAfter(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		Box.SetActive(false);
	}
}
