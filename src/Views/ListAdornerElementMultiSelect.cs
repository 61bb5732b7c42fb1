/*
 * A list row for multi-select lists: each toggle adds or removes its own value in the list's set
 * instead of replacing a single value.
 */
using BlockDefs;
using Managers;
using Model;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    public class ListAdornerElementMultiSelect : ListAdornerElement
    {
        /// <summary>
        /// Hides the inherited ListAdorner property; inherited code that reads ListAdorner sees the
        /// base property, which this Initialize leaves unset.
        /// </summary>
        public new ListAdornerMultiSelect ListAdorner;
        public void Initialize(ListAdornerMultiSelect listAdorner, AdornerListOption option, int index, bool hasIcons, bool hasIndex)
        {
            ListAdorner = listAdorner;
            Label = option.Label;
            ReturnValue = option.ReturnValue;
            Index = index;
            HasIcons = hasIcons;
            HasIndex = hasIndex;

            AlignItems();
            // Within this class the one-argument call binds to the private SetSelected below, not
            // the inherited one.
            GetComponent<Toggle>().onValueChanged.AddListener(isTrue => SetSelected(isTrue));

            if (hasIcons)
            {
                var spriteManager = AppManager.Instance.SpriteManager;
                Sprite sprite = spriteManager.Load(option.IconPath);
                if (sprite != null)
                {
                    Icon.sprite = sprite;
                    SetIconsSize();
                }
                else
                {
                    Icon.enabled = false;
                }
            }

            minWidth = Mathf.Ceil(GetWidthForLabel(Label));
        }

        /// <summary>
        /// Only edits the set and the row's look; it does not close the container or notify any
        /// parent.
        /// </summary>
        private void SetSelected(bool isTrue)
        {
            if (isTrue)
            {
                ListAdorner.AddParameterRawValue(ReturnValue);
                Text.color = UI.Consts.BlueTextColor;
                IndexDisplay.color = UI.Consts.BlueTextColor;
            }
            else
            {
                ListAdorner.RemoveParameterRawValue(ReturnValue);
                Text.color = UI.Consts.GrayTextColor;
                IndexDisplay.color = UI.Consts.GrayTextColor;
            }
            SetToggleGraphic(isTrue);

        }
    }
}
