/**
 * This enum lists the Uni web view orientations.
 */
public enum UniWebViewOrientation
{
	/// <summary>
	/// Portrait comes first, so it is 0 and the default for an unset value.
	/// </summary>
	Portrait,
	LandScape
};
