using BlockDefs;
using UnityEngine;

namespace Views
{
	/// <summary>
	/// Factory for creating block views not tied to a block. E.g. Program Start block, handle block, ....
	/// </summary>
	public class BlockViewContainerFactory : Managers.Manager
	{
		public GameObject BlockViewContainerPrefab;

		public override void Initialize()
		{
			//Nothing to do
		}

		/// <summary>
		/// The name is built from the English display name plus an " IV" suffix, which keeps names
		/// independent of the user's language.
		/// </summary>
		public GameObject CreateView(IBlockDefinition blockDefinition)
		{
			var newBlockViewContainer = Instantiate(BlockViewContainerPrefab);
			newBlockViewContainer.AddComponent(typeof(BlockViewContainer));
			newBlockViewContainer.name = blockDefinition.DisplayName(BuildConfigurationManager.Instance.EnLocalizationHelper) + " IV";

			return newBlockViewContainer;
		}
	}
}
