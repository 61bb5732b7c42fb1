/*
 * Builds a list adorner from an AdornerTypeDefinition. Initialize copies the definition's options
 * and display flags, computes heights, then calls CreateElements, which adds one row per option
 * under ContentArea and picks a prefab by whether the option drills down or is special. When a
 * row's selection changes, it writes ParameterRawValue back and calls OnSwitchToAdorner. That
 * method re-highlights every row whose value is, or contains, the current value. Drill-down rows
 * own nested adorners in the same container, and the root list (ParentListAdorner null) measures
 * the widest label across the whole hierarchy and pushes its size down to every nested ListAdorner
 * through SetSublistSizes.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Model;
using Managers;

namespace Views
{
    /// <summary>
    /// The ListAdorner 
    /// </summary>
    public class ListAdorner : BaseAdorner, ICollectionAdorner, IDrillDown
    {
        /// <summary>
        /// Put onto the container's background when the list holds just one special option.
        /// </summary>
        public Sprite AdornerBackgroundWhite;
        public GameObject ListAdornerElementPrefab;
        public GameObject ListAdornerElementDrillDownPrefab;
        public GameObject ListAdornerElementSpecialOptionPrefab;
        public RectTransform ContentArea;
        /// <summary>
        /// Height of one row; Initialize uses it for the content height and caps the visible height
        /// at 5.5 rows.
        /// </summary>
        public float rowHeight = 24f;

        /// <summary>
        /// These three flags keep their defaults only until Initialize overwrites them from the
        /// definition; CreateElements passes them to each row.
        /// </summary>
        public bool hasCloseOnClick;
        public bool hasIcons = true;
        public bool hasIndex = true;

        public AdornerTypeDefinition adornerTypeDefinition;

        /// <summary>
        /// Initialize replaces this list with a copy of the definition's options. SetSize measures
        /// widths from it and HasDrillDown scans it, while rows are built from the definition
        /// itself.
        /// </summary>
        protected List<AdornerListOption> Options = new List<AdornerListOption>();
        /// <summary>
        /// Rows in creation order, so position i matches the definition's option i; UpdateElements
        /// depends on that.
        /// </summary>
        protected List<ISelectableAdornerElement> elements = new List<ISelectableAdornerElement>();
        public List<ISelectableAdornerElement> Elements { get { return elements; } }

        /// <summary>
        /// Set by the row that creates this list as its drill-down; null marks the root list, the
        /// only one SetSize measures.
        /// </summary>
        public ListAdorner ParentListAdorner { get; set; }

        /// <summary>
        /// Appends an option with a null return value; no row is created for it here.
        /// </summary>
        public void AddOption(string label, string iconPath = "")
        {
            Options.Add(new AdornerListOption(label, null, iconPath));
        }

        /// <summary>
        /// Initialize this instance
        /// </summary>
        public override void Initialize(IAdornable iAdornable, AdornerTypeDefinition adornerTypeDefinition, AdornerContainerView container)
        {
            this.adornerTypeDefinition = adornerTypeDefinition;

            base.Initialize(iAdornable, adornerTypeDefinition, container);
            transform.SetParent(container.transform);

            int numOptions = adornerTypeDefinition.ListAdornerOptions.Length;

            this.AdornerType = AdornerType.List;

            this.Options = new List<AdornerListOption>(adornerTypeDefinition.ListAdornerOptions);

            // Example: 3 options at 24 give 72, and the 5 padding makes 77. 8 options give 197,
            // which the 5.5-row cap below cuts to 132. A single option gets no padding, so it is
            // exactly one row tall.
            LayoutParams.PreferredHeight = rowHeight * this.Options.Count;
            if (numOptions != 1)
                LayoutParams.PreferredHeight = LayoutParams.PreferredHeight + 5;
            LayoutParams.MaxHeight = Mathf.Min(LayoutParams.MaxHeight, LayoutParams.PreferredHeight);
            LayoutParams.MaxHeight = Mathf.Min(LayoutParams.MaxHeight, rowHeight * 5.5f);

            hasIcons = adornerTypeDefinition.ListAdornerShowIcons;
            hasIndex = adornerTypeDefinition.ListAdornerShowIndex;
            hasCloseOnClick = adornerTypeDefinition.ListAdornerCloseOnSelect;

            // Must follow the flag assignments above, since each row reads hasIcons, hasIndex and
            // hasCloseOnClick when it is created.
            CreateElements(adornerTypeDefinition);

            if (numOptions == 1 && adornerTypeDefinition.ListAdornerOptions[0].SpecialOption == true)
            {
                // Only one special option. We want to make it look like a connected data field

                container.VisibleArea.FindChild("Background").GetComponent<Image>().sprite = AdornerBackgroundWhite;
                // The cast assumes the single row is a ListAdornerElement.
                ListAdornerElement tempElement = (ListAdornerElement)Elements[0];
                tempElement.transform.FindChild("BottomLine").gameObject.SetActive(false);
                tempElement.GetComponent<Image>().enabled = false;
            }

            // Force rebuild of layout so that we can set size correctly          
            LayoutRebuilder.MarkLayoutForRebuild(ContentArea);
            SetSize();
        }

        /// <summary>
        /// Checks only this list's direct options, not nested drill-down options.
        /// </summary>
        bool HasDrillDown()
        {
            foreach (AdornerListOption option in Options)
            {
                if (option.IsDrillDown)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Create the elements that go in the list (the content area)
        /// </summary>
        protected virtual void CreateElements(AdornerTypeDefinition adornerTypeDefinition)
        {
            // The ToggleGroup lives on the shared container and is added by the first list that
            // needs it. Nested drill-down lists are created in the same container, so their toggle
            // rows join this group and at most one is on at a time.
            var toggleGroup = Container.gameObject.GetComponent<ToggleGroup>();
            if (toggleGroup == null)
            {
                toggleGroup = Container.gameObject.AddComponent<ToggleGroup>();
            }

            int index = 0;

            foreach (AdornerListOption option in adornerTypeDefinition.ListAdornerOptions)
            {
                GameObject el;
                if (option.IsDrillDown)
                {
                    // Drill-down rows are instantiated directly and the others come from
                    // ObjectPool; OnDestroy hands every row back through ObjectPool.Destroy.
                    el = UnityEngine.Object.Instantiate(ListAdornerElementDrillDownPrefab);
                }
                else if (option.SpecialOption)
                {
                    el = ObjectPool.Instantiate(ListAdornerElementSpecialOptionPrefab) as GameObject;
                }
                else
                {
                    el = ObjectPool.Instantiate(ListAdornerElementPrefab) as GameObject;
                }
                el.transform.SetParent(ContentArea);
                // SetParent keeps world scale by default, which can leave a non-unit local scale,
                // so the row's scale is reset to one.
                el.transform.localScale = Vector3.one;
                var listAdornerElement = el.GetComponent<ListAdornerElement>();
                // Added before Initialize so that a row's position in elements equals its index.
                elements.Add(listAdornerElement);
                listAdornerElement.Initialize(this, option, index, hasIcons, hasIndex, hasCloseOnClick);

                // Checked after Initialize, which first clears selection. Passing false keeps this
                // from writing ParameterRawValue or closing the container.
                if (ParameterRawValue != null && option.MatchesValue(ParameterRawValue))
                {
                    listAdornerElement.SetSelected(true, false);
                }

                index++;
            }
        }

        /// <summary>
        /// Do anything that might need to get delivered later
        /// </summary>
        public override void PostFactoryInitialize()
        {
            // Nested drill-down adorners are finished first; then this list is widened to at least
            // the container's minimum width and resized.
            for (int i = 0; i < elements.Count; i++)
            {
                ListAdornerElement element = (ListAdornerElement)elements[i];
                if (element.DrillDownAdorner != null)
                {
                    element.DrillDownAdorner.PostFactoryInitialize();
                }
            }
            LayoutParams.MinWidth = Mathf.Max(LayoutParams.MinWidth, Container.MinSize.x);
            (transform as RectTransform).sizeDelta = new Vector2(LayoutParams.MinWidth, LayoutParams.MaxHeight);
        }

        /// <summary>
        /// Do whatever maintenance is necessary when switch currently shown adorner
        /// </summary>
        public override void OnSwitchToAdorner()
        {
            // Re-syncs highlights with the current value without side effects. A drill-down row
            // lights when any nested row matches, and all other rows clear. Rows call back here
            // only when their callAction is true, so passing false prevents recursion.
            foreach (var element in elements)
            {
                element.SetSelected(element.IsOrContainsOption(ParameterRawValue), false);
            }
        }

        /// <summary>
        /// Set size
        /// </summary>
        public override void SetSize()
        {
            // Only the root measures, finding the widest label anywhere in the hierarchy. The
            // first row serves as the measuring template, so its label offset and drill-down icon
            // state set the padding for every label.
            if (Elements.Count > 0 && ParentListAdorner == null)
            {
                LayoutParams.MinWidth = Mathf.Max(LayoutParams.MinWidth, GetRequiredWidthForListAdornerHierarchy(Options.ToArray(), elements[0] as ListAdornerElement));
                SetSublistSizes(LayoutParams.MinWidth, LayoutParams.MaxHeight);
            }

            (transform as RectTransform).sizeDelta = new Vector2(LayoutParams.MinWidth, LayoutParams.MaxHeight);
            // The content keeps the full row total while the adorner uses the capped MaxHeight,
            // e.g. 197 of content inside a 132-tall adorner.
            ContentArea.sizeDelta = new Vector2(0, LayoutParams.PreferredHeight);
        }

        /// <summary>
        /// Forces this list and every nested ListAdorner below it to the given size; each keeps its
        /// own PreferredHeight for its content area.
        /// </summary>
        public void SetSublistSizes(float width, float height)
        {
            LayoutParams.MinWidth = width;
            LayoutParams.MaxHeight = height;
            (transform as RectTransform).sizeDelta = new Vector2(LayoutParams.MinWidth, LayoutParams.MaxHeight);
            ContentArea.sizeDelta = new Vector2(0, LayoutParams.PreferredHeight);

            foreach (var element in elements)
            {
                var listElement = (ListAdornerElement)element;
                if (listElement.DrillDownAdorner != null && listElement.DrillDownAdorner is ListAdorner)
                {
                    (listElement.DrillDownAdorner as ListAdorner).SetSublistSizes(width, height);
                }
            }
        }
        /// <summary>
        /// Switch to drilled-down adorner
        /// </summary>
        public void DrillDown(BaseAdorner adorner)
        {
            // Every drill-down is pushed onto the history, so the Back button (DrillOut) returns to
            // this list, and uses a 0.2 second swipe to the left. Only a ConnectHelpAdorner target
            // resizes the panel, as DrillOut resizes only when leaving one.
            Container.SwitchToAdorner(adorner, 0.2f, adorner is ConnectHelpAdorner, true, AdornerContainerAnimation.SwipeLeft);
        }

        /// <summary>
        /// Return width required for this list's hierarchy going from options straigth down
        /// </summary>
        /// <param name="options"></param>
        /// <param name="prototypeElement"></param>
        float GetRequiredWidthForListAdornerHierarchy(IEnumerable<AdornerListOption> options, ListAdornerElement prototypeElement)
        {
            // Returns the largest label width at any depth. For example, top labels measuring 90
            // and 110 with a nested label of 140 give 140.
            float maxWidth = 0;
            foreach (var option in options)
            {
                maxWidth = Mathf.Max(maxWidth, prototypeElement.GetWidthForLabel(option.Label));
                if (option.IsDrillDown)
                {
                    maxWidth = Mathf.Max(maxWidth, GetRequiredWidthForListAdornerHierarchy(option.DrillDownOptions, prototypeElement));
                }
            }

            return maxWidth;
        }

        /// <summary>
        /// True if the option's value equals ParameterRawValue or, for drill-down options, any
        /// descendant's value does, searched depth-first.
        /// </summary>
        bool IsOptionSelectedOnCreate(AdornerListOption option)
        {
            if (option.ReturnValue.Equals(ParameterRawValue))
            {
                return true;
            }
            if (option.IsDrillDown)
            {
                foreach (var childOption in option.DrillDownOptions)
                {
                    if (IsOptionSelectedOnCreate(childOption))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Updates existing rows in place by position and creates or removes none, so Elements must
        /// hold at least as many rows as the new options. Options, heights and selection are left
        /// unchanged.
        /// </summary>
        public void UpdateElements(AdornerTypeDefinition pAdornerTypeDefinition)
        {
            adornerTypeDefinition = pAdornerTypeDefinition;

            for (int i = 0; i < pAdornerTypeDefinition.ListAdornerOptions.Length; i++)
            {
                var element = Elements[i] as ListAdornerElement;
                element.UpdateOption(pAdornerTypeDefinition.ListAdornerOptions[i]);
            }
        }

        /// <summary>
        /// Returns the first selected row among this list's own rows, or null; nested lists are not
        /// searched.
        /// </summary>
        public ListAdornerElement SelectedElement
        {
            get
            {
                foreach (ListAdornerElement element in elements)
                {
                    if (element.Selected) return element;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns a matching element in the view, or null if its not available.
        /// </summary>
        public ListAdornerElement FindMatchingLeaf()
        {
            // Depth-first search for the row whose value equals ParameterRawValue, checking each
            // row before its nested list; a match that is not a ListAdornerElement becomes null
            // through the cast.
            if (ParameterRawValue == null) return null;

            foreach (ListAdornerElement element in elements)
            {
                ISelectableAdornerElement foundElement = element.FindMatchingLeaf(ParameterRawValue);
                if (foundElement != null)
                {
                    return foundElement as ListAdornerElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns every row, drill-down rows included, to the pool when this list is destroyed.
        /// </summary>
        void OnDestroy()
        {
            foreach (var element in elements)
            {
                ObjectPool.Destroy((element as MonoBehaviour).gameObject);
            }
        }
    }
}
