/*
 * Lays out the parameter views of one block mode in a row and works out how wide the block mode
 * must be. UpdateParameterBlockViewsPositions loads the mode's diagram icon and calls
 * UpdateWidths. It then reparents every non-special parameter view under this object and spaces
 * the views evenly around the centre. A special parameter is only remembered in
 * SpecialParameterView. BlockModeIsWide decides whether the wider minimum and the extra parameter
 * slot apply.
 */
using UnityEngine;

using EV3Programs.Representation;
using Managers;

namespace Views {
	using BlockDefs;
	using UnityEngine.UI;
	using Utils;

	public class BlockModeView : MonoBehaviour {
		public const float ParameterWidth = 70.0f;
		public const int MinBlockWidth = 220;
		public const int MinWideBlockWidth = 316;
		public const int MinSpecialBlockWidth = 406;
		public const float SpecialBlockModeWidth = 80.0f;

		public float BlockModeWidth { get; private set; }
		public Sprite BlockModeIconImage { get; set; }
		public RectTransform SettingRectTransform { get; set; }
		public SpecialParameterBlockView SpecialParameterView { get; private set; }

		public void Initialize() {
			SettingRectTransform = GetComponent<RectTransform>();
		}

		public void UpdateParameterBlockViewsPositions(Model.IBlockMode blockMode) {
			BlockModeIconImage = AppManager.Instance.SpriteManager.Load(blockMode.Definition.IconFileName() + "_Diagram", BaseSpriteManager.use4x);

			UpdateWidths(blockMode);

			// With no parameters, only the icon and the width are updated, and
			// SpecialParameterView keeps whatever it held before.
			if (blockMode.Parameters.Length == 0) {
				return;
			}

			if (blockMode.Parameters.Length == 1 && blockMode.Parameters[0].Definition.Visibility() == ParameterVisibility.SPECIAL) {
				SpecialParameterView = blockMode.Parameters[0].View as SpecialParameterBlockView;
				return;
			}
				
			// Every non-special parameter is spaced by the width of this first non-special one.
			// The single-special case has already returned, so index 1 exists here.
			Model.IParameter param = blockMode.Parameters[0];
			if (param.Definition.Visibility() == ParameterVisibility.SPECIAL) {
				param = blockMode.Parameters[1];
			}

	        float blockModeWidth = blockMode.Instruction.View.BlockModeView.BlockModeWidth;
	        float parameterWidth = param.View.ParameterRectTransform.sizeDelta.x;
			int parameterCount = blockMode.Parameters.Length;
			if (blockMode.HasSpecialParameter) {
				parameterCount--;
			}

			float parametersWidth = parameterWidth * parameterCount;
			// This is the start offset that centres the row. A 316-wide block mode with three
			// 70-wide parameters gives (316 - 210) * 0.5 = 53, and the parameters sit at 53, 123
			// and 193.
			float currentParameterX = (blockModeWidth - parametersWidth) * 0.5f;

			SpecialParameterView = null;
			foreach (var p in blockMode.Parameters) {
				if (p.Definition.Visibility() == ParameterVisibility.SPECIAL) {
					SpecialParameterView = p.View as SpecialParameterBlockView;
				}
				else {
					p.View.transform.SetParent(transform, false);
					p.View.transform.localPosition = Vector3.zero;
					p.View.ParameterRectTransform.anchoredPosition = new Vector2(currentParameterX, 0.0f);
					currentParameterX += parameterWidth;
					p.View.UpdateParameterDisplay();
				}
			}
		}

		private void UpdateWidths(Model.IBlockMode blockMode) {
			// Wide modes reserve one extra 70 slot and a 316 minimum, and any special parameter
			// lifts the minimum to 406. The larger of the summed widths and the minimum wins: two
			// 70-wide parameters in a narrow mode sum to 140 and yield 220.
			float blockModeParamWidth = BlockModeIsWide(blockMode) ? BlockModeView.ParameterWidth : 0;
		    float blockModeMinWidth = BlockModeIsWide(blockMode) ? BlockModeView.MinWideBlockWidth : BlockModeView.MinBlockWidth;

			foreach (var instructionParam in blockMode.Parameters) {
				if (instructionParam.Definition.Visibility() == ParameterVisibility.SPECIAL) {
					blockModeMinWidth = BlockModeView.MinSpecialBlockWidth;
				}
				else {
					blockModeParamWidth += instructionParam.View.ParameterRectTransform.rect.width;											
				}
			}

			BlockModeWidth = Mathf.Max(blockModeParamWidth, blockModeMinWidth);
		}
		
		public static bool BlockModeIsWide(Model.IBlockMode blockMode) {
			return BlockModeIsWide(blockMode.Definition);
		}

		public static bool BlockModeIsWide(IBlockModeDefinition blockModeDef) {
			// A mode counts as wide if it has a port parameter or more than two parameters.
			return blockModeDef.PortParameter() != null || blockModeDef.Parameters().Length > 2;
		}
	}
}
