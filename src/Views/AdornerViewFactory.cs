/*
 * Instantiates adorner views for an adornable item and places them in a container on the adorner
 * canvas. A root call creates and sets up the container, then hands off to the overload that picks
 * a prefab by adorner type; nested calls reuse an existing container. Each view is initialized,
 * parented into the container's adorner area and registered with the container before it is
 * post-initialized, so post-initialization sees a populated container. Slider and brick display
 * types are paired with a dial pad in the same container.
 */
using System;
using LEGO.WelraLor.Logger;
using System.Reflection;

using Managers;
using Model;
using UnityEngine;

namespace Views
{
    public class AdornerViewFactory : Manager
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each prefab field below needs to carry the matching adorner component, because the
        /// GetComponent result is used without a null check.
        /// </summary>
        public GameObject AdornerContainerViewPrefab;

        public GameObject SliderAdornerPrefab;

        public GameObject DialPadAdornerPrefab;

        public GameObject ListAdornerPrefab;

        public GameObject ListAdornerMultiSelectPrefab;
        
        public GameObject PortSelectionAdornerPrefab;
        
        public GameObject ImageGridAdornerPrefab;
        
        public GameObject BrickDisplayXYAdornerPrefab;
        
        public GameObject TextAdornerPrefab;
        
        public GameObject ConnectHelpAdornerPrefab;
        
        public GameObject SoundRecordingAdornerPrefab;
        
        public GameObject ShareHelpAdornerPrefab;

        public RectTransform AdornerCanvas;

        /// <summary>
        /// Caches the GUI manager's adorner canvas as a RectTransform; the root overload parents
        /// new containers to it, so this has to run before that overload is used.
        /// </summary>
        public override void Initialize()
        {
            AdornerCanvas = AppManager.Instance.GUIManager.AdornerCanvas.transform as RectTransform;
        }

        /// <summary>
        /// Short form for a root adorner: wraps the type in a definition with a null second
        /// argument, a downward spawn direction and a title taken from the adornable.
        /// </summary>
        public GameObject CreateAdorner(RectTransform parameterViewTransform, IAdornable iAdornable, AdornerType adornerType, out AdornerContainerView container) {
            return CreateAdorner(parameterViewTransform, iAdornable,
              new AdornerTypeDefinition(adornerType, null, AdornerSpawnDirection.Down, AdornerTitle(iAdornable)),
              out container);
        }

        /// <summary>
        /// The title is the localized display name of a parameter's or brick list's definition. Any
        /// other adornable, including null, gets the fixed "Param Name" text.
        /// </summary>
        private string AdornerTitle(IAdornable iAdornable) {
            if (iAdornable is IParameter) {
                var parm = iAdornable as IParameter;
                return parm.Definition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper);
            }

            if (iAdornable is IBrickList) {
                var lst = iAdornable as IBrickList;
                return lst.Definition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper);
            }

            return "Param Name";
        }

        public GameObject CreateAdorner(RectTransform parameterViewTransform, IAdornable iAdornable,
                                        AdornerTypeDefinition adornerTypeDefinition,
                                        out AdornerContainerView container,
                                        AdornerContainerView.AdjustPosition adjustPosition =
                                          AdornerContainerView.AdjustPosition.ProgrammingCanvas) {
            // The transform, title and position mode are assigned before container.Initialize
            // runs, so it sees them already set; the spawn direction is applied only afterwards.
            container = CreateAdornerContainer();
            container.transform.SetParent(AdornerCanvas);
            container.ParameterViewTransform = parameterViewTransform;
            container.ParameterTitle.text = adornerTypeDefinition.Title;
            container.adjustPosition = adjustPosition;
            container.Initialize();
            container.PivotDirection = adornerTypeDefinition.SpawnDirection;

            // isRoot is true here, so a list, multi-select, sound recording or help adorner
            // becomes the container's shown adorner.
            return CreateAdorner(container, iAdornable, adornerTypeDefinition, true);
        }

        /// <summary>
        /// Builds the view for one definition inside the given container and returns its
        /// GameObject. isRoot controls whether the container switches to the new adorner, and
        /// parentList links a nested list to its parent list.
        /// </summary>
        public GameObject CreateAdorner(AdornerContainerView container, IAdornable iAdornable,
            AdornerTypeDefinition adornerTypeDefinition, bool isRoot = false, ListAdorner parentList = null) {

            if (adornerTypeDefinition == null) {
                logger.Error("AdornerType cannot be null.");
            }

            GameObject adorner = null;
            BaseAdorner adornerViewScript = null;

            // Copies the adornable's range into the definition so the adorner's Initialize can
            // read it from there. This changes the caller's definition object; with a null
            // adornable the definition keeps its own range.
            if (iAdornable != null) {
                adornerTypeDefinition.MinValue = iAdornable.MinValue;
                adornerTypeDefinition.MaxValue = iAdornable.MaxValue;
            }
            
            switch (adornerTypeDefinition.AdornerType)
            {
                // A slider comes with a dial pad in the same container and a toggle between the
                // two. Both are added before either is post-initialized, slider first. The dial
                // pad's GameObject is returned, because adorner is reassigned.
                case AdornerType.Slider:
                    adorner = Instantiate(SliderAdornerPrefab);
                    adornerViewScript = adorner.GetComponent<SliderAdorner>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);

                    var sliderAdorner = adornerViewScript;

                    // add dial pad
                    adorner = Instantiate(DialPadAdornerPrefab);
                    adornerViewScript = adorner.GetComponent<DialPadAdorner>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);
                    container.EnableSliderDialPadToggleButton();

                    sliderAdorner.PostFactoryInitialize();
                    adornerViewScript.PostFactoryInitialize();
                    break;
                // Text is the only type here that turns off the container's context help, and it
                // does so before post-initialization.
                case AdornerType.Text:
                    adorner = Instantiate(TextAdornerPrefab);
                    adornerViewScript = adorner.GetComponent<TextAdorner>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);

                    container.DisableContextHelp();
                    adornerViewScript.PostFactoryInitialize();
                    break;
                // Both dial pad types use the same prefab; the positive variant differs only by
                // the AdornerType carried in the definition.
                case AdornerType.DialPad:
                case AdornerType.DialPadPositive:
                    adorner = Instantiate(DialPadAdornerPrefab);
                    adornerViewScript = adorner.GetComponent<DialPadAdorner>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);
                    adornerViewScript.PostFactoryInitialize();
                    break;
                case AdornerType.List:
                    adorner = Instantiate(ListAdornerPrefab);
                    adornerViewScript = adorner.GetComponent<ListAdorner>();
                    // The parent link is set before Initialize runs; without parentList it is left
                    // untouched.
                    if (parentList != null) {
                        (adornerViewScript as ListAdorner).ParentListAdorner = parentList;
                    }
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);
                    // Only the root list is switched to here. Nested lists, built with isRoot
                    // false, are added to the container without being shown.
                    if (isRoot) {
                        container.SwitchToAdorner(adornerViewScript);
                    }
                    adornerViewScript.PostFactoryInitialize();
                    break;
                case AdornerType.ListMultiSelect:
                    adorner = Instantiate(ListAdornerMultiSelectPrefab);
                    adornerViewScript = adorner.GetComponent<ListAdornerMultiSelect>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);
                    if (isRoot) {
                        container.SwitchToAdorner(adornerViewScript);
                    }
                    adornerViewScript.PostFactoryInitialize();
                    break;
                case AdornerType.ImageGrid:
                    adorner = Instantiate(ImageGridAdornerPrefab);
                    adornerViewScript = adorner.GetComponent<ImageGridAdorner>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);
                    adornerViewScript.PostFactoryInitialize();
                    break;
                // X and Y share one prefab and are paired with a dial pad as in the slider case,
                // so again the dial pad's GameObject is returned.
                case AdornerType.BrickDisplayX:
                case AdornerType.BrickDisplayY:
                    adorner = Instantiate(BrickDisplayXYAdornerPrefab);
                    adornerViewScript = adorner.GetComponent<BrickDisplayXYAdorner>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);
                    var displayAdorner = adornerViewScript;

                    adorner = Instantiate(DialPadAdornerPrefab);
                    adornerViewScript = adorner.GetComponent<DialPadAdorner>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);
                    container.EnableSliderDialPadToggleButton();

                    displayAdorner.PostFactoryInitialize();
                    adornerViewScript.PostFactoryInitialize();
                    break;
                // All four port types share one selection prefab; the definition's AdornerType
                // tells them apart.
                case AdornerType.PortInput:
                case AdornerType.PortDualInput:
                case AdornerType.PortOutput:
                case AdornerType.PortDualOutput:
                    adorner = Instantiate(PortSelectionAdornerPrefab);
                    adornerViewScript = adorner.GetComponent<PortSelectionAdorner>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);
                    adornerViewScript.PostFactoryInitialize();
                    break;
                case AdornerType.Piano:
                    // No prefab is used here: a new GameObject named PianoView is created with the
                    // PianoView component already added.
                    adorner = new GameObject("PianoView", typeof(PianoView));
                    adornerViewScript = adorner.GetComponent<PianoView>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);
                    adornerViewScript.PostFactoryInitialize();
                    break;
                case AdornerType.ConnectHelp:
                    adorner = Instantiate(ConnectHelpAdornerPrefab);
                    adornerViewScript = adorner.GetComponent<ConnectHelpAdorner>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);
                    if (isRoot) {
                        container.SwitchToAdorner(adornerViewScript);
                    }
                    // The help button is destroyed only after post-initialization, so
                    // PostFactoryInitialize still runs while the button is present.
                    adornerViewScript.PostFactoryInitialize();
                    // Help button doesn't work yet.
                    Destroy(container.HelpButton.gameObject);
                    break;
                case AdornerType.SoundRecording:
                    adorner = Instantiate(SoundRecordingAdornerPrefab);
                    adornerViewScript = adorner.GetComponent<SoundRecordingAdorner>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);
                    if (isRoot) {
                        container.SwitchToAdorner(adornerViewScript);
                    }
                    adornerViewScript.PostFactoryInitialize();
                    break;
                case AdornerType.ShareHelp:
                    adorner = Instantiate(ShareHelpAdornerPrefab);
                    adornerViewScript = adorner.GetComponent<Views.Adorners.LobbyShareHelpAdorner>();
                    adornerViewScript.Initialize(iAdornable, adornerTypeDefinition, container);
                    AddAdornerToContainer(adorner, adornerViewScript, container);
                    if (isRoot) {
                        container.SwitchToAdorner(adornerViewScript);
                    }
                    adornerViewScript.PostFactoryInitialize();
                    // Help button doesn't work yet.
                    Destroy(container.HelpButton.gameObject);
                    break;
                // Any type not listed above throws instead of returning null.
                default:
                    throw new ArgumentException("Adorner not implemented: " + adornerTypeDefinition.AdornerType);
            }

            // For the paired types this is the second view created, the dial pad.
            return adorner;
        }

        /// <summary>
        /// Parents the view into the container's adorner area before registering it, so the
        /// container receives an adorner that is already in place.
        /// </summary>
        private void AddAdornerToContainer(GameObject adorner, BaseAdorner adornerViewScript, AdornerContainerView container) {
            var adornerTransform = adorner.transform as RectTransform;
            adornerTransform.SetParent(container.AdornerArea);

            // So AdornerContainerView can call its interfaces.
            adorner.AddComponent<CanvasGroup>();

            container.AddAdorner(adornerViewScript);
        }

        /// <summary>
        /// Returns the container component of a fresh prefab instance; the caller does the
        /// parenting and the setup.
        /// </summary>
        private AdornerContainerView CreateAdornerContainer()
        {
            var container = Instantiate(AdornerContainerViewPrefab);
            return container.GetComponent<AdornerContainerView>();
        }

    }
}
