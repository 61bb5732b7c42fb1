using TMPro;
using UnityEngine;

/// <summary>
/// Measures strings with the font and settings of a text component, without changing the text it
/// shows. Used to size labels, dialogs and popups to their localized text.
/// </summary>
public static class TMPTextExtensions
{
	/// <summary>
	/// Size limit that bounds nothing, as the text plug-in uses for an unconstrained measure.
	/// </summary>
	private const float Unbounded = 32767f;

	/// <summary>
	/// Width the string needs on one line, wrapping ignored; callers compare it with the width
	/// they have, e.g. to truncate with dots.
	/// </summary>
	public static float GetWidthForString(this TMP_Text textComponent, string s)
	{
		return textComponent.GetPreferredValues(s, Unbounded, Unbounded).x;
	}

	/// <summary>
	/// Size the string needs when laid out within the current width of the component's rect, so a
	/// component that wraps gets the height of the wrapped text.
	/// </summary>
	public static Vector2 GetSizeForString(this TMP_Text textComponent, string s)
	{
		return textComponent.GetPreferredValues(s, textComponent.rectTransform.rect.width, Unbounded);
	}
}
