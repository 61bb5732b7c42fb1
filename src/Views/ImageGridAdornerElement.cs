using Managers;
using Model;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    /// <summary>
    /// One selectable image cell. Its ReturnValue must be an ImageFileValue, whose text names the
    /// sprite to load.
    /// </summary>
    public class ImageGridAdornerElement : MonoBehaviour, ISelectableAdornerElement
    {
        public ImageGridAdorner ImageGridAdorner { get; set; }
        public Image 			Icon;
        public Image            ToggleGraphic;
        public Vector2          RootSize        = Vector2.zero;

        #region ISelectableAdornerElement

        public ISelectableAdornerElement ParentElement { get; set; }

        private int index = 1;
        public int Index {
            get { return index; }
            set { index = value; }
        }

        public object ReturnValue { get; set; }
        #endregion

        public void Initialize(ImageGridAdorner imageGridAdorner, AdornerListOption option, int index)
        {
            this.ImageGridAdorner = imageGridAdorner;
            ReturnValue = option.ReturnValue;
            // A ReturnValue of another type turns into null and throws on ToString.
            string newFile = (ReturnValue as BlockDefs.ImageFileValue).ToString();
            Index = index;

            // default load the 1x version of the sprite
            Icon.sprite = AppManager.Instance.SpriteManager.Load(newFile,BaseSpriteManager.use1x);

            // The call to the BaseSpriteManager will return the canvas specific version of the image
            // SizeDelta needs to be expanded to take into account any possible padding with the image asset.

            float horizontalMarginScale = Icon.sprite.textureRect.width / 178f;
            float verticalMarginScale = Icon.sprite.textureRect.height / 128f;

            // Capture the original RT size defined in prefab
            if (RootSize == Vector2.zero)
                RootSize = Icon.rectTransform.sizeDelta;

            // Rescale it to take the marginAmount into account
            Icon.rectTransform.sizeDelta = new Vector2(
                RootSize.x * horizontalMarginScale,
                RootSize.y * verticalMarginScale
            );

            Toggle toggle = GetComponent<Toggle>();
            toggle.group = imageGridAdorner.Container.GetComponent<ToggleGroup>();
            // Adds a listener on every Initialize; a pooled element that is used again keeps its
            // earlier listeners.
            toggle.onValueChanged.AddListener((isTrue) =>
            {
                SetSelected(isTrue,true);
            });
        }

        public void SetSelected(bool enabled, bool callAction=true)
        {
            if (enabled)
            {
                // Only selecting writes the value; deselecting leaves it as it is.
                ImageGridAdorner.ParameterRawValue = ReturnValue;
            }

            // for color toggling
            if (ToggleGraphic != null)
            {
                ToggleGraphic.color = enabled ?
                                Consts.LightBlueColor :
                                Consts.GrayTextColor;
            }

            // set parents as being selected too
            if (ParentElement != null)
            {
                // Parents only mirror the state, and false stops the call from going on to their
                // actions.
                ParentElement.SetSelected(enabled, false);
            }
        }

        public bool IsOrContainsOption(object value)
        {
            // Throws if ReturnValue is null.
            return ReturnValue.Equals(value) ?
                    true : false;
        }

        public ISelectableAdornerElement FindMatchingLeaf(object value)
        {
            if (IsOrContainsOption(value))
            {
                return this;
            }
            return null;
        }

    }
}
