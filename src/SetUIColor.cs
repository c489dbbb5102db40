/*
 * Colours the Image and/or Text on the same object from a fixed palette and opacity setting. The
 * colour is applied in Awake and again whenever UpdateUIColor is called after the fields change.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu ("DraveTec/SetUIColor &`")]
public class SetUIColor : MonoBehaviour {

	public UIColor ElementColor;
	public UITransparency ElementTransparency;

	public enum UIColor
	{
		MainColor,
		BlackColor,
		WhiteColor,
		RedColor,
		GreenColor,
		OrangeColor,
		CyanColor,
		GrayColor
	}

	/// <summary>
	/// The digits give the opacity in percent: _75 gives alpha 0.75, and _0 is fully transparent.
	/// </summary>
	public enum UITransparency
	{
		_100,
		_75,
		_50,
		_25,
		_10,
		_0
	}

	void Awake () 
	{
		UpdateUIColor();
	}

	public void UpdateUIColor()
	{

		// If both an Image and a Text are present, both get the colour; with neither present,
		// nothing changes.
		Image thisImage = GetComponent<Image>();
		if (thisImage != null)
				thisImage.color = getColor(ElementColor, ElementTransparency);
		
		Text thisText = GetComponent<Text>();
		if (thisText != null)
			thisText.color = getColor(ElementColor, ElementTransparency);
		
	}

	//! Get UI Color in RGB format 
	private Color getColor (UIColor uicolor, UITransparency uitransparency)
	{
		//Get Color transparency
		float colorTransparency;
		// Any value outside the enum falls back to full opacity.
		switch (uitransparency)
		{
		        case UITransparency._100:
		                colorTransparency = 1f;
		                break;
		        case UITransparency._75:
		                colorTransparency = 0.75f;
		                break;
		        case UITransparency._50:
		                colorTransparency = 0.5f;
		                break;
		        case UITransparency._25:
		                colorTransparency = 0.25f;
		                break;
		        case UITransparency._10:
		                colorTransparency = 0.1f;
		                break;
		        case UITransparency._0:
		                colorTransparency = 0f;
		                break;
		        default:
		                colorTransparency = 1f;
		                break;
		}

		//Get Color
		switch (uicolor)
		{
		// The components are given on a 0–255 scale and divided by 255 in getColorFromFloats, so
		// MainColor (250, 220, 20) becomes about (0.98, 0.86, 0.08).
		case UIColor.MainColor:
			return getColorFromFloats(250, 220, 20, colorTransparency);
		case UIColor.OrangeColor:
			return getColorFromFloats(250, 165, 25, colorTransparency);
		case UIColor.WhiteColor:
			return getColorFromFloats(255f, 255f, 255f, colorTransparency);
		case UIColor.BlackColor:
			return getColorFromFloats(0f, 0f, 0f, colorTransparency);
		case UIColor.RedColor:
			return getColorFromFloats(255f, 0f, 0f, colorTransparency);
		case UIColor.GreenColor:
			return getColorFromFloats(0f, 255f, 0f, colorTransparency);
		case UIColor.CyanColor:
			return getColorFromFloats(0f, 255f, 255f, colorTransparency);
		case UIColor.GrayColor:
			return getColorFromFloats(50f, 50f, 50f, colorTransparency);
		// An unlisted colour returns opaque white and ignores the chosen transparency.
		default:
			return Color.white;
		}


	}

	private Color getColorFromFloats (float r, float g, float b, float a)
	{
		return new Color (r/255f, g/255f, b/255f, a);
	}

}
