namespace BlockDefs
{
	public interface IBaseParameterDefinition {
		/** Returns the ID defined in the xml BlockDefs. */
		string XmlID ();
		/** Returns the parameter IDs enum. */
		ParameterID ID ();
		/// <summary>
		/// Localized through the helper, so the text follows the active language.
		/// </summary>
		string DisplayName (ILocalizationHelper helper);
		string Description (ILocalizationHelper helper);
		ParameterVisibility Visibility ();
	}
}
