namespace BlockDefs
{
	/**
	 * AppType represents the app version being run. Since the app can be downloaded from either the
	 * Play Store or the iTunes app store and can be for either General Public or Educator users, we
	 * have four app versions to account for. This enum helps us differentiate between the Retail and
	 * Education app builds. RETAIL can mean either one of the iTunes or Play Store apps but not the
	 * Education app.
	 */
	public enum AppType
	{
		/// <summary>
		/// RETAIL is 0, so an unset AppType field reads as the retail build.
		/// </summary>
		RETAIL,
		EDU
	}
}
