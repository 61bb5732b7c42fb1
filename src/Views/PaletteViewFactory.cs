using UnityEngine;
using System.Collections.Generic;
using BlockDefs;

namespace Views
{
    /// <summary>
    /// <c>PaletteViewFactory</c> is a manager which creates the views
    /// shown in the palettes.
    /// </summary>
    public class PaletteViewFactory : Managers.Manager
    {
        /// <summary>
        /// The object which contains an instance of the prefab to be used as a view for palette buttons.
        /// </summary>
        public GameObject PaletteViewPrefab;
        /// <summary>
        /// The object which contains an instance of the prefab to be used as a view for comment palette buttons.
        /// </summary>
        public GameObject CommentPaletteViewPrefab;
        /// <summary>
        /// Cached in Initialize, so the green tab reads it only after Initialize has run; the
        /// yellow tab fetches the definitions again itself.
        /// </summary>
        BlockDefs.BlockDefs blockDefs;

        /// <summary>
        /// See <see cref="Managers.Manager.Initialize()"/>
        /// </summary>
        public override void Initialize()
        {
            this.blockDefs = BlockDefShortcuts.Instance.BlockDefinitions;
        }

        /// <summary>
        /// Creates a list of all views for the blocks found on the green palette of the UI.
        /// </summary>
        /// <returns>The list of palette button views.</returns>
        public List<PaletteView> CreateGreenTabViews()
        {
            List<PaletteView> palletteViews = new List<PaletteView>();

            // Every green palette button shares one background and one highlight, so both sprites
            // are loaded once outside the loop.
            Sprite backgroundSprite = Managers.AppManager.Instance.SpriteManager.Load("Palette_Background_Green", string.Empty);
            Sprite highlightSprite = Managers.AppManager.Instance.SpriteManager.Load("Palette_Standard_Selected", string.Empty);

            foreach(IBlockDefinition definition in this.blockDefs.ActionBlockTypes())
            {
                // Blocks turned off by the feature manager get no palette button, so the returned
                // list can be shorter than the action block list.
                if (Managers.AppManager.Instance.FeatureManager.BlockDisabled(definition))
                {
                    continue;
                }

                palletteViews.Add(this.CreateView(definition, backgroundSprite, highlightSprite));
            }

            return palletteViews;
        }

        /// <summary>
        /// Creates a list of all views for the blocks found on the yellow palette of the UI.
        /// </summary>
        /// <returns>The list of palette button views.</returns>
        public List<PaletteView> CreateYellowTabViews()
        {
            List<PaletteView> palletteViews = new List<PaletteView>();
            Managers.SpriteManager spriteManager = Managers.AppManager.Instance.SpriteManager;
            BlockDefs.BlockDefs blockDefs = BlockDefShortcuts.Instance.BlockDefinitions;
            Sprite backgroundSprite;
            Sprite highlightSprite;

            foreach(IBlockDefinition definition in blockDefs.FlowBlockTypes())
            {
                if (Managers.AppManager.Instance.FeatureManager.BlockDisabled(definition))
                {
                    continue;
                }

                // Loop and Switch keep this icon-based background name; only Start and the plain
                // flow blocks replace it below.
                string backgroundSpriteName = definition.IconFileName() + "_Palette";
                string highlightSpriteName;
                // Start, Loop and Switch get their own selected sprites, and CreateView draws no
                // separate icon for these three, so their background sprite carries the picture.
                if(definition == BlockDefShortcuts.Instance.Start)
                {
                    backgroundSpriteName = "Palette_Start";
                    highlightSpriteName = "Palette_Start_Selected";
                }
                else if(definition == BlockDefShortcuts.Instance.Loop)
                {
                    highlightSpriteName = "Palette_Loop_Selected";
                }
                else if(definition == BlockDefShortcuts.Instance.Switch)
                {
                    highlightSpriteName = "Palette_Switch_Selected";
                }
                else
                {
                    // Any other flow block uses the shared orange background with the standard
                    // highlight, and CreateView adds its icon on top.
                    backgroundSpriteName = "Palette_Background_Orange";
                    highlightSpriteName = "Palette_Standard_Selected";
                }
                backgroundSprite = spriteManager.Load(backgroundSpriteName, string.Empty);
                highlightSprite = spriteManager.Load(highlightSpriteName, string.Empty);
                palletteViews.Add(this.CreateView(definition, backgroundSprite, highlightSprite));
            }

            return palletteViews;
        }

        /// <summary>
        /// Creates the palette button views for the purple palette tab.
        /// </summary>
        /// <returns>The list of palette button views.</returns>
        public List<PaletteView> CreatePurpleTabViews()
        {
            List<PaletteView> palletteViews = new List<PaletteView>();
            
            // One comment button per colour, added in the order green, yellow, purple; the yellow
            // colour uses the sprites named Orange.
            Sprite backgroundSprite = Managers.AppManager.Instance.SpriteManager.Load("Palette_Comment_Green", string.Empty);
            Sprite highlightSprite = Managers.AppManager.Instance.SpriteManager.Load("Palette_Comment_Green_Selected", string.Empty);
            palletteViews.Add(this.CreateCommentView(EV3Programs.Representation.CommentColor.Green, backgroundSprite, highlightSprite));
            backgroundSprite = Managers.AppManager.Instance.SpriteManager.Load("Palette_Comment_Orange", string.Empty);
            highlightSprite = Managers.AppManager.Instance.SpriteManager.Load("Palette_Comment_Orange_Selected", string.Empty);
            palletteViews.Add(this.CreateCommentView(EV3Programs.Representation.CommentColor.Yellow, backgroundSprite, highlightSprite));
            backgroundSprite = Managers.AppManager.Instance.SpriteManager.Load("Palette_Comment_Purple", string.Empty);
            highlightSprite = Managers.AppManager.Instance.SpriteManager.Load("Palette_Comment_Purple_Selected", string.Empty);
            palletteViews.Add(this.CreateCommentView(EV3Programs.Representation.CommentColor.Purple, backgroundSprite, highlightSprite));

            return palletteViews;
        }

        /// <summary>
        /// Creats a <see cref="PaletteView"/> for a given block definition.
        /// </summary>
        /// <param name="blockDefinition">The block definition for the palette element</param>
        /// <param name="backgroundSprite">The sprite to use as the background.</param>
        /// <param name="highlightSprite">The sprite to use as the highlight.</param>
        /// <returns>The view to display the palette icon.</returns>
        private PaletteView CreateView(IBlockDefinition blockDefinition, Sprite backgroundSprite, Sprite highlightSprite)
        {
            // The view's GameObject is named after the localized display name, so the name follows
            // the current language.
            GameObject viewGameObject = UnityEngine.Object.Instantiate(this.PaletteViewPrefab) as GameObject;
            viewGameObject.name = blockDefinition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper);

            PaletteView paletteView = viewGameObject.GetComponent<PaletteView>();
            paletteView.Initialize(blockDefinition);
            paletteView.SetBackgroundSprite(backgroundSprite);
            // The background sprite already shows these three blocks, so the icon is cleared to
            // avoid drawing it twice.
            if (blockDefinition == BlockDefShortcuts.Instance.Start || blockDefinition == BlockDefShortcuts.Instance.Loop || blockDefinition == BlockDefShortcuts.Instance.Switch)
            {
                paletteView.SetIconSprite(null);
            }
            else
            {
                // Icon names follow the pattern IconFileName() + "_Palette", the same name the
                // yellow tab uses as background for Loop and Switch.
                paletteView.SetIconSprite(Managers.AppManager.Instance.SpriteManager.Load(
                    blockDefinition.IconFileName() + "_Palette",
                    BaseSpriteManager.use4x));
            }
            // The highlight sprite is assigned directly to the image, with no setter method as for
            // background and icon.
            paletteView.HighlightImage.sprite = highlightSprite;
            return paletteView;
        }

        /// <summary>
        /// Creats a <see cref="PaletteView"/> for a given <see cref="Persistence.Comment"/>.
        /// </summary>
        /// <param name="commentColor">The color in which the comment should be shown.</param>
        /// <param name="backgroundSprite">The sprite to use as the background.</param>
        /// <param name="highlightSprite">The sprite to use as the highlight.</param>
        /// <returns>The view to display the palette icon.</returns>
        private PaletteView CreateCommentView(EV3Programs.Representation.CommentColor commentColor, Sprite backgroundSprite, Sprite highlightSprite)
        {
            GameObject viewGameObject = UnityEngine.Object.Instantiate(this.CommentPaletteViewPrefab) as GameObject;
            viewGameObject.name = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("Toolbar.TooltipComment");

            CommentPaletteView commentPaletteView = viewGameObject.GetComponent<CommentPaletteView>();
            // Each palette comment is a template of size 400 by 300 at the origin, holding the
            // localized default text.
            commentPaletteView.InitializeComment(new Persistence.Comment(0, 0, 400, 300, commentColor, BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.DefaultCommentText"), null));
            commentPaletteView.SetBackgroundSprite(backgroundSprite);
            commentPaletteView.SetIconSprite(null);
            commentPaletteView.HighlightImage.sprite = highlightSprite;
            return commentPaletteView;
        }
    }
}
