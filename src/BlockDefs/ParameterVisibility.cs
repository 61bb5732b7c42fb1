namespace BlockDefs
{
	/**
	 * A given EngineerBlockDefs parameter, when used in an engineer app, can appear one of several different places in the app UI.
	 * 
	 * SPECIAL is used for the the parameters in the special blocks menu.
	 * NORMAL is used for most parameters in non-special blocks menus.
	 */
	public enum ParameterVisibility {
		/// <summary>
		/// NORMAL is 0, and so the default for an unset value.
		/// </summary>
		NORMAL,
		SPECIAL,
	}
}
