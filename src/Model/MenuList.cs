/*
 * Menu list that uses a caller-supplied definition but always builds the same three localized
 * options ("0", "1", "2") and title. It shows them in a downward list adorner without index or
 * icons that closes on selection.
 */
using System.Collections.Generic;
using Model;
using Managers;
using BlockDefs;

namespace Model
{
	public class MenuList : IAdornable, IMenuList
	{
		private List<AdornerListOption> options;
		
		/// <summary>
		/// The definition is only stored; it does not affect the options or title built below.
		/// </summary>
		public MenuList(IMenuListDefinition Definition)
		{
			this.Definition = Definition;

			options = new List<AdornerListOption>();
			options.Add(new AdornerListOption(BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyExtrasHelpLabel"), "0", string.Empty, AdornerType.Unknown, false, false, string.Empty));
			options.Add(new AdornerListOption(BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyExtrasTermsOfUseLabel"), "1", string.Empty, AdornerType.Unknown, false, false, string.Empty));
			options.Add(new AdornerListOption(BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LanguagesMenuLabel"),  "2", string.Empty, AdornerType.Unknown, false, false, string.Empty));

			string title = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyExtrasMenuTitle");

			// The float min/max pair and the four flags go straight to AdornerTypeDefinition; only
			// the list display settings below are set by name.
			AdornerTypeDefinition = new AdornerTypeDefinition(AdornerType.List, null, AdornerSpawnDirection.Down, title, float.MinValue, float.MaxValue, true, false, false, false, options);
			AdornerTypeDefinition.ListAdornerShowIndex = false;
			AdornerTypeDefinition.ListAdornerShowIcons = false;
            AdornerTypeDefinition.ListAdornerCloseOnSelect = true;
		}

		public AdornerType AdornerType { get; set; }
		
		public AdornerTypeDefinition AdornerTypeDefinition { get; private set; }
		
		public IMenuListDefinition Definition { get; set; }
		
		public object RawValue { get; set; }
		
		public object DefaultRawValue { get; protected set; }
		
		/// <summary>
		/// MinValue and MaxValue report the whole float range, so no numeric limit applies.
		/// </summary>
		public float MinValue
		{
			get
			{
				return float.MinValue;
			}
		}
		
		public float MaxValue
		{
			get
			{
				return float.MaxValue;
			}
		}
	}
}
