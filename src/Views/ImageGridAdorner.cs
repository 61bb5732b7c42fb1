/*
 * Grid popup of image options, with one pooled element per list option and one ToggleGroup on the
 * container, so only one image is selected at a time. Initialize copies the options and sizes the
 * adorner and its content from the grid's cell size, counting four cells to a row. It then spawns
 * the elements and turns on the one whose ReturnValue equals the current parameter. Selecting an
 * element writes its value back to ParameterRawValue. When the adorner is destroyed, its elements
 * go back to the pool.
 */
using Managers;
using Model;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    public class ImageGridAdorner : BaseAdorner, IDrillDown
    {
        public GameObject ImageGridAdornerElement;
        public RectTransform ContentArea;

        //layout params allow us to specify width in setup
        public float width = 150.0f;

        //layout params allow us to specify the max height
        public float maxHeight = 120.0f;

        //allow subclasses to specify displaying the icon and/or the index
        public bool hasIcons = true;
        public bool hasIndex = true;

        /// <summary>
        /// Fetched in Awake and read by ContentSize, so Awake must run before Initialize sizes the
        /// grid.
        /// </summary>
        private GridLayoutGroup gridComponent;
        /// <summary>
        /// ContentSize counts rows from this list, so it has to be filled before any sizing.
        /// </summary>
        private List<AdornerListOption> options = new List<AdornerListOption>();
        protected List<ImageGridAdornerElement> elements = new List<ImageGridAdornerElement>();
        public List<ImageGridAdornerElement> Elements { get { return elements; } }

        #region IDrillDown

        public ListAdorner ParentListAdorner { get; set; }

        #endregion

        private void Awake()
        {
            gridComponent = GetComponentInChildren<GridLayoutGroup>();
        }

        public override void Initialize(IAdornable iAdornable, AdornerTypeDefinition adornerTypeDefinition, AdornerContainerView container)
        {
            base.Initialize(iAdornable, adornerTypeDefinition, container);

            // The copy has to come before the next two lines, because TargetSize and ContentSize
            // count its rows.
            options = new List<AdornerListOption>(adornerTypeDefinition.ListAdornerOptions);
            (transform as RectTransform).sizeDelta = TargetSize;
            ContentArea.sizeDelta = ContentSize;

            // The elements look up this shared group on the container, which makes the selection
            // exclusive.
            if (container.gameObject.GetComponent<ToggleGroup>() == null)
            {
                container.gameObject.AddComponent<ToggleGroup>();
            }

            int index = 0;
            foreach (AdornerListOption option in adornerTypeDefinition.ListAdornerOptions)
            {
                GameObject newGameElement = ObjectPool.Instantiate(this.ImageGridAdornerElement) as GameObject;
                newGameElement.transform.SetParent(ContentArea);
                newGameElement.transform.localScale = Vector3.one; // getting scale issues if parented into other hierarchy
                ImageGridAdornerElement gameElement = newGameElement.GetComponent<ImageGridAdornerElement>();
                elements.Add(gameElement);

                // Passing in adornerListOption and the index
                gameElement.Initialize(this, option, index);

                // The element has already added its onValueChanged listener, so turning it on
                // calls SetSelected and writes the same value back.
                if (ParameterRawValue == option.ReturnValue)
                {
                    gameElement.GetComponent<Toggle>().isOn = true;
                }
                index++;
            }

            LayoutParams.MinWidth = width;
            LayoutRebuilder.MarkLayoutForRebuild(ContentArea);
        }

        public Vector2 TargetSize
        {
            get
            {
                Vector2 size = ContentSize;
                size.y = Mathf.Min(size.y, maxHeight);
                size.y += 5.0f; // padding to account for AdornerContainerView rect transform padding
                return size;
            }
        }

        private Vector2 ContentSize
        {
            get
            {
                float verticalPadding = gridComponent.padding.vertical;
                float verticalSpacing = gridComponent.spacing.y;
                float cellHeight = gridComponent.cellSize.y;
                // Integer division gives the number of four-column rows: 4 options give 1 row, 5
                // give 2 and 9 give 3. With padding 10, cell 40 and spacing 5, two rows are 10 +
                // 80 + 5 = 95 units tall, and TargetSize returns 100.
                int numRows = 1 + (options.Count - 1) / 4;

                return new Vector2(
                    width,
                    verticalPadding + cellHeight * numRows + verticalSpacing * (numRows - 1)
                );
            }
        }

        public void OnDestroy()
        {
            // Each spawned element is returned to the ObjectPool instead of being destroyed
            // outright.
            foreach (ImageGridAdornerElement elem in elements)
            {
                ObjectPool.Destroy(elem.gameObject);
            }
        }
    }
}
