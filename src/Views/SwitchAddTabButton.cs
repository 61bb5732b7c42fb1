/*
 * Adds a new case to a switch block and shows one of four tab sprites: normal, highlighted,
 * disabled or disabled-highlighted. Initialize stores the owning block view and loads the four
 * sprites, so it must run before SetDisabledOverlay or OnCaseViewTabClicked, which both read that
 * view. SetDisabledOverlay and SetHighlight each leave exactly one image enabled. The disabled
 * flag stored by SetDisabledOverlay decides which pair SetHighlight picks from.
 */
using Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    public class SwitchAddTabButton : MonoBehaviour
    {
        public Image TabImage;
        public Image TabHighlightImage;
        public Image TabDisabledImage;
        public Image TabDisabledHighlightImage;

        private SwitchInstructionBlockView switchInstructionBlockView;
        /// <summary>
        /// Written only by SetDisabledOverlay and starts false, so until that call SetHighlight
        /// chooses between the normal pair.
        /// </summary>
        private bool isDisabled;

        public void Initialize(SwitchInstructionBlockView switchInstructionBlockView)
        {
            this.switchInstructionBlockView = switchInstructionBlockView;
            // Appends to the GameObject name, so a second Initialize call would add the suffix
            // again.
            name += ": Add";

            SpriteManager spriteManager = AppManager.Instance.SpriteManager;
            TabImage.sprite = spriteManager.Load("AddTab", SpriteManager.use4x);
            TabHighlightImage.sprite = spriteManager.Load("AddTabHighlight", SpriteManager.use4x);
            TabDisabledImage.sprite = spriteManager.Load("AddTabDisabled", SpriteManager.use4x);
            TabDisabledHighlightImage.sprite = spriteManager.Load("AddTabHighlightDisabled", SpriteManager.use4x);
        }

        public void OnCaseViewTabClicked()
        {
            switchInstructionBlockView.AddCaseView();
            // Runs after AddCaseView, so the recorded action follows the added case.
            Undo.ActionManager.Instance.RecordAction();
        }

        public void SetDisabledOverlay(bool isVisible)
        {
            isDisabled = isVisible;

            // Highlight comes from the block view, not from a stored flag. For example, when the
            // block is highlighted and isVisible is true, only TabDisabledHighlightImage stays on.
            if (switchInstructionBlockView.IsHighlight)
            {
                TabImage.enabled = false;
                TabHighlightImage.enabled = !isVisible;
                TabDisabledImage.enabled = false;
                TabDisabledHighlightImage.enabled = isVisible;
            }
            else
            {
                TabImage.enabled = !isVisible;
                TabHighlightImage.enabled = false;
                TabDisabledImage.enabled = isVisible;
                TabDisabledHighlightImage.enabled = false;
            }
        }

        public void SetHighlight(bool enable)
        {
            // For example, when isDisabled is true and enable is false, only TabDisabledImage is
            // shown.
            if (isDisabled)
            {
                TabImage.enabled = false;
                TabHighlightImage.enabled = false;
                TabDisabledImage.enabled = !enable;
                TabDisabledHighlightImage.enabled = enable;
            }
            else
            {
                TabImage.enabled = !enable;
                TabHighlightImage.enabled = enable;
                TabDisabledImage.enabled = false;
                TabDisabledHighlightImage.enabled = false;
            }
        }
    }
}
