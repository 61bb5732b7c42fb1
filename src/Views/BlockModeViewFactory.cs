/*
 * Builds block mode views from a prefab and calls Initialize on each one, so its
 * SettingRectTransform is set before the caller uses it.
 */
using UnityEngine;

namespace Views {
	using Managers;
	
	public class BlockModeViewFactory : Manager {
		public GameObject BlockModeViewPrefab;
		
		public override void Initialize() {
		}
		
		public BlockModeView CreateView() {
			var newBlockModeGO = (GameObject)Instantiate(BlockModeViewPrefab);
			BlockModeView newBlockModeView = newBlockModeGO.GetComponent<BlockModeView>();
			newBlockModeView.Initialize();
			return newBlockModeView;
		}
	}
}
