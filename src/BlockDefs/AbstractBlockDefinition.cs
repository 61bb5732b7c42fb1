/*
 * Describes blocks for the block menus. Each block definition holds a localization key, an icon
 * name, a menu of modes and a default mode. Action and condition blocks also store a delegate that
 * performs visitor dispatch and returns its result. Mode submenus compute their display name and
 * icon name from a block ID and a category ID, according to the SubMenuType they were built with.
 * No display text is stored here: every DisplayName call asks the supplied ILocalizationHelper,
 * keyed by these IDs.
 */
namespace BlockDefs {
	/// <summary>
	/// All four values are fixed at construction and returned as given. The modes menu is handed
	/// out by reference.
	/// </summary>
	public class AbstractBlockDefinition : IBlockDefinition {
		private readonly string id;
		private readonly string iconFileName;

		private readonly Menu<IBlockModeDefinition, IBlockModeSubMenu> modes;
		private readonly IBlockModeDefinition defaultMode;

		public AbstractBlockDefinition (string id, string iconFileName, Menu<IBlockModeDefinition, IBlockModeSubMenu> modes, IBlockModeDefinition defaultMode) {
			this.id = id;
			this.iconFileName = iconFileName;
			this.modes = modes;
			this.defaultMode = defaultMode;
		}

		#region IBlockDefinition implementation

		public string DisplayName ( ILocalizationHelper helper )
		{
			// The id serves as the localization key, not as display text.
			return helper.BlockDisplayName (id);
		}


		public string IconFileName () {
			return iconFileName;
		}

		public Menu<IBlockModeDefinition, IBlockModeSubMenu> BlockModes ()
		{
			return modes;
		}

		public IBlockModeDefinition DefaultMode () {
			return defaultMode;
		}

		#endregion
	}

	internal class ActionBlockDefinition : AbstractBlockDefinition, IBlockDefinition, IActionBlockDefinition {
		public delegate object VisitImpl (IActionBlockVisitor visitor, object arg);

		/// <summary>
		/// The delegate supplies the block-specific visit, so one class serves every action block,
		/// and VisitWith returns whatever the delegate returns.
		/// </summary>
		private readonly VisitImpl visitImpl;

		public ActionBlockDefinition (string id, string iconFileName, Menu<IBlockModeDefinition, IBlockModeSubMenu> modes, IBlockModeDefinition defaultMode, VisitImpl visitImpl)
		: base (id, iconFileName, modes, defaultMode) {
			this.visitImpl = visitImpl;
		}

		public object VisitWith(IActionBlockVisitor visitor, object arg) {
			return visitImpl (visitor, arg);
		}
	}

	public class ConditionBlockDefinition : AbstractBlockDefinition, IBlockDefinition, IConditionBlockDefinition {
		public delegate object VisitImpl (IConditionBlockVisitor visitor, object arg);

		/// <summary>
		/// Works the same way as the action delegate but takes an IConditionVisitor, which keeps
		/// condition blocks on their own visitor interface.
		/// </summary>
		private readonly VisitImpl visitImpl;

		public ConditionBlockDefinition (string id, string iconFileName, Menu<IBlockModeDefinition, IBlockModeSubMenu> modes, IBlockModeDefinition defaultMode, VisitImpl visitImpl)
		: base (id, iconFileName, modes, defaultMode) {

			this.visitImpl = visitImpl;
		}

		public object VisitWith(IConditionBlockVisitor visitor, object arg) {
			return visitImpl (visitor, arg);
		}
	}

	/// <summary>
	/// Block mode submenu which has the name and icon of either the block or
	/// the block mode's category
	/// </summary>
	internal class BlockModeSubMenu : IBlockModeSubMenu {
		private readonly string blockID;
		private readonly string catID;
		private readonly SubMenuType what;

		/// <summary>
		/// Without a third argument the submenu behaves as MODE_CATEGORY.
		/// </summary>
		public BlockModeSubMenu(string blockID, string catID, SubMenuType what = SubMenuType.MODE_CATEGORY) {
			this.blockID = blockID;
			this.catID = catID;
			this.what = what;
		}

		#region IBlockModeSubMenu implementation

		public string DisplayName (ILocalizationHelper helper)
		{
			// Any SubMenuType value outside the three named cases falls back to the MODE_CATEGORY
			// lookup.
			switch (this.what) {
			case SubMenuType.BLOCK:
				return helper.BlockDisplayName (this.blockID);
			case SubMenuType.CATEGORY:
				// The key has no separator before the suffix: catID "Y" gives "Blocks.YCategory".
				return helper.LocalizedString("Blocks."+this.catID+"Category");
			case SubMenuType.MODE_CATEGORY:
				return helper.BlockModeSubMenuDisplayName (this.blockID, this.catID);
			default:
				return helper.BlockModeSubMenuDisplayName (this.blockID, this.catID);
			}
		}

		public string IconFileName () {
			// With blockID "X" and catID "Y", BLOCK gives "PolyGroup_X_Category" and CATEGORY
			// gives "BlockInterface_Y_Category". MODE_CATEGORY, or any other value, gives
			// "PolyGroup_X_PolyCategory_Y".
			switch (this.what) {
			case SubMenuType.BLOCK:
				return "PolyGroup_" + this.blockID + "_Category";
			case SubMenuType.CATEGORY:
				return "BlockInterface_" + this.catID + "_Category";
			case SubMenuType.MODE_CATEGORY:
				return "PolyGroup_" + this.blockID + "_PolyCategory_" + this.catID;
			default:
				return "PolyGroup_" + this.blockID + "_PolyCategory_" + this.catID;
			}
			
		}

		#endregion
	}
}
