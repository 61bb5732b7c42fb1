/*
 * Shows a secondary sensor icon on the wait block for every mode except the timer mode, loading it
 * from the mode's sensor icon file name. The base class then applies the rest of the mode UI.
 */
using UnityEngine;
using UnityEngine.UI;
using Model;
using BlockDefs;

namespace Views
{
    /// <summary>
    /// Block representing a wait instruction in a program
    /// </summary>
    public class WaitInstructionBlockView : InstructionBlockView
    {
        #region Serialized Fields
        [SerializeField]
        public Image SecondaryIconImage;
        #endregion

        #region Methods
        public override void UpdateUIForMode()
        {
            var activeMode = Instruction.ActiveMode.Definition;
            var iconPath = activeMode.SensorIconFileName();
            // The icon path is read for every mode but only loaded for non-timer modes; the timer
            // mode hides the image.
            if (activeMode != BlockDefs.BlockDefs.m_Wait_Wait_Timer)
            {
                SecondaryIconImage.gameObject.SetActive(true);
                SecondaryIconImage.sprite = Managers.AppManager.Instance.SpriteManager.Load(iconPath, BaseSpriteManager.use4x);
            }
            else
            {
                SecondaryIconImage.gameObject.SetActive(false);
            }
            base.UpdateUIForMode();
        }
        #endregion
    }

}
