using Model;
using UnityEngine;

namespace Views
{
    /// <summary>
    /// A factory that can create views for block parameters.
    /// </summary>
    public class ParameterBlockViewFactory : Managers.Manager
    {
        /// <summary>
        /// Prefab to use when an input view is needed.
        /// </summary>
        public GameObject ParameterBlockViewPrefab;

        /// <summary>
        /// Prefab to use required when needing to create a special input view (for parameters of type <c>SpecialParameterBlockView</c>).
        /// </summary>
        public GameObject SpecialParameterBlockViewPrefab;

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
        }

        /// <summary>
        /// Sets the sprite to use as the block's background.
        /// </summary>
        /// <param name="block">The block to set the background sprite to.</param>
        /// <param name="inputFieldBackgroundName">The name for the background sprite to set.</param>
        private void DecorateParameterBlockBackground(ParameterBlockView block, string inputFieldBackgroundName)
        {
            block.InputFieldBackgroundImage.sprite = Managers.AppManager.Instance.SpriteManager.Load(inputFieldBackgroundName, BaseSpriteManager.use4x);
        }

        /// <summary>
        /// Creates the view for the specified parameter.
        /// </summary>
        /// <returns>The new view.</returns>
        /// <param name="parameter">Parameter.</param>
        public ParameterBlockView CreateView(IParameter parameter)
        {
            // Determine if the param is a special view one. If so use the special prefab.
            GameObject viewGameObject;
            // SPECIAL parameters use their own prefab; every other visibility uses the standard
            // one.
            BlockDefs.ParameterVisibility visibility = parameter.Definition.Visibility();
            switch(visibility)
            {
            case BlockDefs.ParameterVisibility.SPECIAL:
                viewGameObject = Instantiate(this.SpecialParameterBlockViewPrefab) as GameObject;
                break;
            default:
                viewGameObject = Instantiate(this.ParameterBlockViewPrefab) as GameObject;
                break;
            }
            // The GameObject is named from the current language's parameter name, with the suffix
            // " PBV".
            viewGameObject.name = Managers.CurrentLanguage.GetParameterName(parameter.Definition) + " PBV";

            ParameterBlockView parameterBlockView = viewGameObject.GetComponent<ParameterBlockView>();

            // Only NORMAL parameters get a socket background and a highlight; special and other
            // views keep their prefab sprites.
            if (visibility == BlockDefs.ParameterVisibility.NORMAL)
            {
                BlockDefs.ParameterType pType = parameter.Definition.ParameterType();
                string spriteName;
                if(pType is BlockDefs.EnumParameterType)
                {
                    BlockDefs.EnumParameterType eType = pType as BlockDefs.EnumParameterType;
                    // Boolean enums get the bool socket, and every other type, enum or not, gets
                    // the numeric one.
                    if(eType.IsBool())
                    {
                        spriteName = "TerminalSocket_Bool";
                    }
                    else
                    {
                        spriteName = "TerminalSocket_Numeric";
                    }
                }
                else
                {
                    spriteName = "TerminalSocket_Numeric";
                }
                this.DecorateParameterBlockBackground(parameterBlockView, spriteName);
                parameterBlockView.SelectedOverlayImage.sprite = Managers.AppManager.Instance.SpriteManager.Load("Terminal_Highlight", BaseSpriteManager.use4x);
            }

            // Set before Initialize, because UpdateParameterDisplay reads the View of sibling
            // parameters to redraw them.
            parameter.View = parameterBlockView;
            parameterBlockView.Initialize(parameter);
            return parameterBlockView;
        }
    }
}
