/*
 * Drives one row of a list adorner, showing an index, icon and label. The row acts in one of three
 * ways: as a toggle that selects a value, as a button for a special option that runs an Action, or
 * as a button that drills into a nested adorner. SetSelected is the hub: on a user change it
 * writes the parent list's ParameterRawValue, may close the container or run an Action, and
 * colours the row. It also passes the state to ParentElement without side effects and asks the
 * list to re-sync every row. GetWidthForLabel supplies the label widths the root list uses to size
 * the whole hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Model;
using BlockDefs;
using Managers;
using TMPro;

namespace Views
{
    /// <summary>
    /// Controller for an individual element of a list adorner.
    /// </summary>
    public class ListAdornerElement : MonoBehaviour, ISelectableAdornerElement
    {
        /// <summary>
        /// Parent list adorner
        /// </summary>
        public ListAdorner ListAdorner  { get; set; }
        public Image Icon;

        public Image DrillDownIcon;

        public Image ToggleGraphic;
        public TextMeshProUGUI Text;
        public TextMeshProUGUI IndexDisplay;
        public LayoutElement IconLE;
        public LayoutElement IndexLE;
        public HorizontalLayoutGroup LayoutGroup;
        /// <summary>
        /// Built only when null, so a row reused from the pool keeps its nested adorner.
        /// </summary>
        public BaseAdorner DrillDownAdorner;

        /// <summary>
        /// Set on each row of a nested list to the drill-down row that owns it, so selecting in the
        /// nested list also marks that row.
        /// </summary>
        public ISelectableAdornerElement ParentElement { get; set; }
        static LEGO.WelraLor.Logger.ILog logger = LEGO.WelraLor.Logger.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        bool selected = false;
        int index = 1;
        bool hasIcons = true;
        /// <summary>
        /// Set by AlignItems; iconPos is not changed when icons are off, so it keeps its last
        /// value.
        /// </summary>
        float indexPos, iconPos, labelPos;
        bool hasIndex;

        AdornerListOption option;
        bool HasCloseOnClick;

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
                // Shows the raw index; CreateElements counts from 0, so the first row displays 0.
                IndexDisplay.text = value.ToString();
            }
        }

        public string Label
        {
            get
            {
                return Text.text;
            }
            set
            {
                Text.text = value;
            }
        }

        public string Description
        {
            get {return option.Description; }
        }

        public object ReturnValue { get; set; }

        public bool HasIndex
        {
            get
            {
                return hasIndex;
            }
            set
            {
                hasIndex = value;
                IndexDisplay.gameObject.SetActive(value);
            }
        }

        /// <summary>
        ///  Switch to show icons
        /// </summary>
        public bool HasIcons
        {
            get
            {
                return hasIcons;
            }
            set
            {
                hasIcons = value;
                Icon.gameObject.SetActive(value);
            }
        }

        protected float minWidth;
        public float MinWidth { get { return minWidth; } }

        /// <summary>
        /// The flags are assigned before AlignItems, which positions parts from them.
        /// SetSelected(false, false) then resets any colours and graphic a pooled row may still
        /// show.
        /// </summary>
        public void Initialize(ListAdorner listAdorner, AdornerListOption option, int index, bool hasIcons, bool hasIndex, bool hasCloseOnClick)
        {
            ListAdorner = listAdorner;
            this.option = option;
            Label = option.Label;
            ReturnValue = option.ReturnValue;
            Index = index;
            HasIcons = hasIcons;
            // Special options never show an index, whatever the list's flag.
            HasIndex = hasIndex && !option.SpecialOption;
            HasCloseOnClick = hasCloseOnClick;

            AlignItems();
            SetSelected(false, false);

            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0f);
            if (!option.IsDrillDown)
            {
                if (!option.SpecialOption)
                {
                    Toggle toggle = GetComponent<Toggle>();
                    toggle.group = listAdorner.Container.GetComponent<ToggleGroup>();
                    // Listeners are cleared before isOn is set so the change runs none left from
                    // earlier use. The new listener is added only afterwards, which makes the
                    // initial state a display-only change.
                    toggle.onValueChanged.RemoveAllListeners();
                    // Since && binds tighter than ||, the row is selected when the option asks for
                    // it, or when the list's current value is non-null and equals this row's
                    // value.
                    if (option.SelectOnCreate || ListAdorner.ParameterRawValue != null && ListAdorner.ParameterRawValue.Equals(ReturnValue))
                    {
                        toggle.isOn = true;
                        SetSelected(true, false);
                    }
                    else
                    {
                        toggle.isOn = false;
                    }
   
                    toggle.onValueChanged.AddListener(isTrue => SetSelected(isTrue));
                    // The icon is active while minWidth is measured below and hidden again
                    // afterwards, so a toggle row's minWidth includes the icon width.
                    DrillDownIcon.gameObject.SetActive(true);
                }
                else
                {
                    // Special entry that acts as a button
                    if (ReturnValue is Action)
                    {
                        Button button = GetComponent<Button>();
                        button.onClick.RemoveAllListeners();
                        button.onClick.AddListener(() => ((Action)ReturnValue).Invoke());
                    }
                    Text.color = UI.Consts.GrayTextColor;
                    IndexDisplay.color = UI.Consts.GrayTextColor;
                    SetToggleGraphic(false);
                }
            }
            else
            {
                if (DrillDownAdorner == null)
                {
                    DrillDownAdorner = CreateDrillDownAdorner(hasIcons, hasIndex);
                }
                if (option.SelectOnCreate)
                {
                    SetSelected(true, false);
                }
                Button button = GetComponent<Button>();
                button.onClick.AddListener(() => DrillDown());
            }

            if (hasIcons)
            {
                SetIconSprite();
            }

            // Rounded up; ListAdornerMultiSelect widens its list with this value.
            minWidth = Mathf.Ceil(GetWidthForLabel(Label));

            if (!option.IsDrillDown)
                DrillDownIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Width is label offset + text width + drill-down icon width if shown + a 15 margin.
        /// Example: with icons and index, labelPos is 40, so a 60-wide text gives 115, or 131 with
        /// a 16-wide icon shown. The offset and icon state come from this row even when measuring
        /// another option's label.
        /// </summary>
        public float GetWidthForLabel(string label)
        {
            float width = labelPos;
            width += Text.GetWidthForString(label);
            if (DrillDownIcon.gameObject.activeSelf)
            {
                width += DrillDownIcon.rectTransform.rect.width;
            }

            return width + 15;
        }

        /// <summary>
        /// Shows the sprite at 1.25 times its size in units; for example, a 32-pixel-wide sprite at
        /// 1 pixel per unit becomes 40 wide.
        /// </summary>
        protected void SetIconsSize()
        {
            float originalWidth = Icon.sprite.rect.width / Icon.pixelsPerUnit;
            float originalHeight = Icon.sprite.rect.height / Icon.pixelsPerUnit;
            Icon.rectTransform.sizeDelta = new Vector4(originalWidth * 1.25f, originalHeight * 1.25f);
        }

        /// <summary>
        /// A callAction of true means a user change: the value is written to the list, the
        /// container may close, an Action value is run and the list re-syncs all rows. With false,
        /// only the look and state of this row and its parent change.
        /// </summary>
        public void SetSelected(bool isTrue, bool callAction = true)
        {
            if (isTrue)
            {
                if (callAction)
                {
                    ListAdorner.ParameterRawValue = ReturnValue;
                }
                Text.color = UI.Consts.BlueTextColor;
                IndexDisplay.color = UI.Consts.BlueTextColor;
                if (callAction && HasCloseOnClick)
                {
                    ListAdorner.Container.DestroySelf();
                }
                // An Action value is run and the container closed regardless of hasCloseOnClick.
                if (callAction && ReturnValue is Action)
                {
                    ((Action)ReturnValue).Invoke();
                    ListAdorner.Container.DestroySelf();
                }
                
            }
            else
            {
                Text.color = UI.Consts.GrayTextColor;
                IndexDisplay.color = UI.Consts.GrayTextColor;
            }
            SetToggleGraphic(isTrue);

            selected = isTrue;
            // Passing false stops the owning drill-down row from writing its own value over the
            // one just set.
            if (ParentElement != null)
            {
                ParentElement.SetSelected(isTrue, false);
            }

            // The list then calls SetSelected(..., false) on every row, lighting matches and
            // clearing the rest, and those calls cannot come back here.
            if (callAction)
                ListAdorner.OnSwitchToAdorner();
        }

        public bool Selected
        {
            get
            {
                return selected;
            }
        }

        protected void SetToggleGraphic(bool enabled)
        {
            // ToggleGraphic is optional; without it only the text colour shows the state.
            if (ToggleGraphic != null)
            {
                ToggleGraphic.enabled = enabled;
            }
        }

        protected void DrillDown()
        {
            ListAdorner.DrillDown(DrillDownAdorner);
        }

        /// <summary>
        /// Builds the nested adorner through the factory in the same container, with this row's
        /// list as parent, from the option's drill-down type, label and DrillDownOptions plus the
        /// icon and index flags. An IDrillDown result gets ParentListAdorner, and if it is also a
        /// collection, each nested row gets this row as ParentElement. Any other result only logs a
        /// warning and is still returned and used.
        /// </summary>
        protected BaseAdorner CreateDrillDownAdorner(bool hasIcons, bool hasIndex)
        {
            String label = option.Label;
            List<AdornerListOption> options = option.DrillDownOptions;
            var adornerTypeDefinition = new AdornerTypeDefinition(option.DrillDownAdornerType, null, AdornerSpawnDirection.Down, label, float.MinValue, float.MaxValue, true, false, false, false, options, null);
            adornerTypeDefinition.ListAdornerShowIcons = hasIcons;
            adornerTypeDefinition.ListAdornerShowIndex = hasIndex;
            GameObject view = AppManager.Instance.AdornerViewFactory.CreateAdorner(ListAdorner.Container, ListAdorner.IAdornable, adornerTypeDefinition, false, ListAdorner);
            BaseAdorner adorner = view.GetComponent<BaseAdorner>();

            if (adorner is IDrillDown)
            {
                DrillDownAdorner = adorner;
                var drillDown = adorner as IDrillDown;
                drillDown.ParentListAdorner = ListAdorner;
                if (adorner is ICollectionAdorner)
                {
                    var collectionAdorner = adorner as ICollectionAdorner;
                    foreach (var element in collectionAdorner.Elements)
                    {
                        element.ParentElement = this;
                    }
                }
            }
            else
            {
                logger.Warn("Trying to drill down to an adoner of type " + adorner.GetType() + ", which doesn't implement IDrillDown");
            }

            return adorner;
        }

        // INTERFACES
        // ISelectableAdornerElement

        public bool IsOrContainsOption(object value)
        {
            // Recursive: true when this row's value equals the argument or any row in its nested
            // collection adorner reports a match.
            if (ReturnValue.Equals(value))
            {
                return true;
            }
            if (option.IsDrillDown && DrillDownAdorner is ICollectionAdorner)
            {
                var collectionAdorner = DrillDownAdorner as ICollectionAdorner;
                foreach (var element in collectionAdorner.Elements)
                {
                    if (element.IsOrContainsOption(value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        protected void AlignItems()
        {
            // Positions by flags: with neither, the label sits at 12; index only, 25; icons only,
            // icon 17 and label 30; both, icon 27 and label 40. The index always sits at 12.
            indexPos = 12;
            if (!hasIcons && !hasIndex)
            {
                labelPos = 12;
            }
            else if (!hasIcons && hasIndex)
            {
                labelPos = 25;
            }
            else if (hasIcons && !hasIndex)
            {
                iconPos = 17;
                labelPos = 30;
            }
            else if (hasIcons && hasIndex)
            {
                iconPos = 27;
                labelPos = 40;
            }

            IndexDisplay.rectTransform.anchoredPosition3D = new Vector3(indexPos, 0, 0);
            Icon.rectTransform.anchoredPosition3D = new Vector3(iconPos, 0, 0);
            Text.rectTransform.anchoredPosition3D = new Vector3(labelPos, 0, 0);
        }

        private void SetIconSprite()
        {
            var spriteManager = AppManager.Instance.SpriteManager;
            // An empty path or a failed load disables the Icon image; a loaded sprite is applied
            // and resized.
            if (!string.IsNullOrEmpty(option.IconPath))
            {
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
            else
            {
                logger.Warn("Iconpath is null for " + option.Label);
                Icon.enabled = false;
            }
        }

        /// <summary>
        /// Swaps in a new option in place, refreshing label, value and icon and rewiring a special
        /// row's button. Index, selection and any nested adorner stay as they were, and the icon is
        /// reloaded even when icons are off.
        /// </summary>
        public void UpdateOption(AdornerListOption newOption)
        {
            option = newOption;
            ReturnValue = newOption.ReturnValue;
            Label = newOption.Label;
            SetIconSprite();
            if (option.SpecialOption)
            {
                Button button = GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                if (ReturnValue is Action)
                {
                    button.onClick.AddListener(() => ((Action)ReturnValue).Invoke());
                } 
            }
        }

        /// <summary>
        /// Depth-first: returns this row first if its value equals the argument, even for a
        /// drill-down row, then searches its nested rows; null when nothing matches.
        /// </summary>
        public ISelectableAdornerElement FindMatchingLeaf(object value)
        {
            if (ReturnValue.Equals(value))
            {
                return this;
            }

            if (option.IsDrillDown && DrillDownAdorner is ICollectionAdorner)
            {
                var collectionAdorner = DrillDownAdorner as ICollectionAdorner;
                foreach (var element in collectionAdorner.Elements)
                {
                    var foundElement = element.FindMatchingLeaf(value);
                    if (foundElement != null)
                    {
                        return foundElement;
                    }
                }
            }

            return null;
        }

    }

}
