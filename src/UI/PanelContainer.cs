/*
 * Stretches its own RectTransform by the workspace width, as PaletteTabs does, so that a 300-wide
 * workspace at scale 2 gives a right offset of -600, and then calls InitializeElement on the
 * assigned PalettePanel object.
 */
using UnityEngine;

namespace UI
{
	public class PanelContainer : BaseUIElement
	{
		public GameObject PalettePanel;

		public PanelContainer () {}
		
		public override void InitializeFromAwake()
		{
			RectTransform workspace = GameObject.FindWithTag("PortViewCanvas").transform.GetChild(0).transform as RectTransform;
			RectTransform ResizeBar = GetComponentInChildren<RectTransform>();
			
			float workspaceWidth = -1 * workspace.rect.width * workspace.localScale.x;
			
			ResizeBar.offsetMin = new Vector2(0f, ResizeBar.offsetMin.y);
			ResizeBar.offsetMax = new Vector2(workspaceWidth, ResizeBar.offsetMax.y);


			InitializeElement(PalettePanel);
		}
	}
}
