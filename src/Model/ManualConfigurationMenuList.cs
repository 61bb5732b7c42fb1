/*
 * Fixed menu list of three localized entries with values "0", "1" and "2" under a localized title.
 * The entries are shown in a list adorner that opens downward, without index numbers or icons, and
 * closes once an option is picked. Its definition is created here rather than passed in.
 */
using System.Collections.Generic;
using Model;
using Managers;
using BlockDefs;

namespace Model
{
	public class ManualConfigurationMenuList : IAdornable, IMenuList
	{
		private List<AdornerListOption> options;
		
		public ManualConfigurationMenuList()
		{
			// The false argument is passed to MenuListDefinition unexplained, so its meaning stays
			// with that type.
			Definition = new MenuListDefinition(false);

			options = new List<AdornerListOption>();
			options.Add(new AdornerListOption(BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyExtrasHelpLabel"), "0", string.Empty,  AdornerType.Unknown, false, false, string.Empty));
			options.Add(new AdornerListOption(BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyExtrasTermsOfUseLabel"), "1", string.Empty,  AdornerType.Unknown, false, false, string.Empty));
			options.Add(new AdornerListOption(BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LanguagesMenuLabel"), "2", string.Empty, AdornerType.Unknown, false, false, string.Empty));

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
