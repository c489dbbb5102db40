using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UpdatePanelSize : MonoBehaviour
{
	/// <summary>
	/// Fits the panel's height to its active children.
	/// </summary>
	public void SetTransform()
	{
		float height = 0;

		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf)
			{
				height += child.GetComponent<RectTransform>().sizeDelta.y;
			}
		}

		RectTransform panel = GetComponent<RectTransform>();
		panel.sizeDelta = new Vector2(panel.sizeDelta.x, height);
	}
}
