/*
 * Block view for an instruction that owns one mode view, builds parameter views for a mode, and
 * lays out its buttons, stripes and background from that mode's width. Initialize creates the mode
 * view under ModesView, builds parameter views for the default mode and makes that mode active.
 * Start instructions skip this and keep BlockModeView null, so the width and layout methods fall
 * back to the base view. The mode and port buttons open adorners by replacing the top edit modus
 * with a parameter edit modus, or return to idle when the matching overlay is already showing.
 * UpdateUIForMode sizes every child from the usable mode width and ends in OnPostModeSizeChanged,
 * which repositions the block, resizes the ghost and recomputes the button background UVs.
 */
using System.Collections.Generic;
using LEGO.WelraLor.Logger;
using Model;
using BlockDefs;
using Managers;
using Modi;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

namespace Views 
{
	public class InstructionBlockView : BlockView
	{
		private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	    /// <summary>
	    /// Parent transform for the mode view created in Initialize; UpdateUIForMode also sets its
	    /// width to the usable block width.
	    /// </summary>
	    public Transform ModesView;

	    /// <summary>
	    /// Inset applied on each side of the dot strip; UpdateUIForMode subtracts twice this value,
	    /// so with the default 10 and a usable width of 200 the strip is 180 wide.
	    /// </summary>
	    public float DotStripInset = 10f;
	    public override float VisualSizeX
        {
	        // Follows the mode view width when one exists; start instructions have no mode view,
	        // so they keep the base width.
	        get { return BlockModeView != null ? BlockModeView.BlockModeWidth : base.VisualSizeX; }
	    }

	    public override void Initialize(BlockViewContainer instructionView, Instruction instruction)
		{            
            // Base initialization runs first; start instructions return right after, so they get
            // no mode view, no parameter views, and their active mode stays as it was.
            Initialize(instruction.Id,instruction,instructionView);	    	

		    if (instruction.IsStart)
                return;

		    // The new mode view is parented under ModesView and placed at its local origin.
		    BlockModeView = AppManager.Instance.BlockModeViewFactory.CreateView();
			BlockModeView.name = Managers.CurrentLanguage.GetBlockModeName(instruction.ActiveMode.Definition);
		    BlockModeView.transform.SetParent(ModesView);
		    BlockModeView.transform.localPosition = Vector3.zero;

		    // Parameter views are built for the default mode, and that mode then becomes active,
		    // replacing whatever mode the instruction had.
		    CreateParametersForMode(instruction.DefaultMode as BlockMode);
		    instruction.ActiveMode = instruction.DefaultMode;
		}

        public void CreateParametersForMode(BlockMode blockMode)
		{
            // Views are created only for parameters that have none yet, so a second call for the
            // same mode adds no duplicates. Float numeric parameters with a dependency are
            // collected and refreshed only after the loop, once every view for the mode exists and
            // the mode definition's port parameter has been queried.
            List<IParameter> parametersThatNeedUpdatePortString = new List<IParameter>();
            foreach (IParameter parameter in blockMode.Parameters)
            {
                if (parameter.View == null)
                {
                    ParameterBlockView myPB = AppManager.Instance.ParameterBlockViewFactory.CreateView(parameter);
                    myPB.name = Managers.CurrentLanguage.GetParameterName(parameter.Definition)+" MBV";
                    // Parameter views are parented to the block itself without keeping their world
                    // position.
                    myPB.transform.SetParent(transform, false);
                    myPB.transform.localPosition = Vector3.zero;
                    parameter.View = myPB;

                    if (parameter.Definition.ParameterType() is FloatNumericParameterType 
                        && (parameter.Definition.ParameterType() as FloatNumericParameterType).HasDependency())
                        parametersThatNeedUpdatePortString.Add(parameter);
                }
            }
    	    blockMode.Definition.PortParameter();
            for (int i = 0; i < parametersThatNeedUpdatePortString.Count; i++)
                parametersThatNeedUpdatePortString[i].View.UpdateParameterDisplay();
    	}

        public virtual string ModeIconFileName()
        {
            // The diagram icon name is the block definition's icon file name with "_Diagram"
            // appended; subclasses may override it.
            return Instruction.BlockDefinition.IconFileName() + "_Diagram";
        }

	    protected override void ConfigureGhostSize() 
        {
			// The ghost copies the canvas view rect's current size, so it must run after that rect
			// is resized, as OnPostModeSizeChanged does.
			ghostRectTransform.sizeDelta = CanvasViewRectTransform.sizeDelta;            
		}

		#region Button click handlers

		/// Called when the mode-change button
		/// is pressed by the user.
        public void SelectModePressed() {
			ProgrammingCanvasModus pcm;
			// Does nothing outside programming canvas mode.
			if( !AppManager.UIMainModus.IsInProgrammingCanvasMode( out pcm )) {
				return;
			}

			// In a select modus the press first selects the view; if the modus is still a select
			// modus afterwards, the press counted only as a selection and no adorner opens.
			if( pcm.EditModus.Modus is SelectModi ) {
				SelectView();

				if( pcm.EditModus.Modus is SelectModi ) {
					// we also tried to select - just exit
					return;
				}
			}

			// The adorner opens only when the canvas modus may move to parameter editing.
			if( !pcm.CanTransitionTo( typeof( ParameterEditModus ))) {
				logger.Debug( "Parameter: Rejecting qua modus" );
				return;
			}

			// make sure that view is selected also after view and program model selection
			SelectView();

            //modes adorner generation
            if (!SelectModeOverlayImage.gameObject.activeSelf)
            {
                // The list adorner anchors to the modes button, spawns to the left and is titled
                // with the block's localized display name, with mode options generated from the
                // localization helper.
                RectTransform relativeRect = InstructionModesButton.transform as RectTransform;
                List<AdornerListOption> options = GenerateModeAdornerListOptions(
                    BuildConfigurationManager.Instance.LocalizationHelper);

                AdornerSpawnDirection dir = AdornerSpawnDirection.Left;

                var adornerDef = new AdornerTypeDefinition(
                AdornerType.List,
                 null,
                 dir,
                 Instruction.BlockDefinition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper),
                 float.MinValue,
                 float.MaxValue,
                 true, // updateOnChange
                 false, // hasUnsavedValue (triggers on cancellation for the time being)
                 false,
                 false, // Prevent Selecting Program Canvas
                 options, // list options
                 null);

                AdornerContainerView createdContainer;
                AppManager.Instance.AdornerViewFactory.CreateAdorner(relativeRect,
                                                                                        Instruction, // adornable
                                                                                        adornerDef, // the definition
                                                                                        out createdContainer,
                                                                                        AdornerContainerView.AdjustPosition.ProgrammingCanvas);
                // The new parameter edit modus takes the adorner container, the mode overlay image
                // and this instruction.
                pcm.EditModus.ReplaceTopModus(new ParameterEditModus(createdContainer, new GameObject[]
                {
                    SelectModeOverlayImage.gameObject
                }, Instruction));
            }
            else
            {
                // When the mode overlay is already active, the press acts as a toggle and returns
                // to idle editing.
                pcm.EditModus.ReplaceTopModus(new IdleEditModus());
            }
        }
        
	    public void SpecialButtonPressed() {
	        // Public entry for the port button; it forwards to PortPressed.
	        PortPressed();
	    }

	    /// Called when the port-change button
		/// is pressed by the user.
		private void PortPressed() {
			ProgrammingCanvasModus pcm;
			// Applies the same canvas mode, select modus and transition checks as
			// SelectModePressed before opening anything.
			if( !AppManager.UIMainModus.IsInProgrammingCanvasMode( out pcm )) {
				return;
			}

			if( pcm.EditModus.Modus is SelectModi ) {
				SelectView();

				if( pcm.EditModus.Modus is SelectModi ) {
					// we also tried to select - just exit
					return;
				}
			}

			if( !pcm.CanTransitionTo( typeof( ParameterEditModus ))) {
				logger.Debug( "PortPressed: Rejecting qua modus" );
				return;
			}

			SelectView();

            //ports adorner generation
		    if (!SpecialModeOverlayImage.gameObject.activeSelf)
		    {

		        RectTransform relativeRect = SpecialModeButton.transform as RectTransform;
		        // Ports whose adorner type is Unknown open nothing, and the mode stays unchanged.
		        if (Instruction.ActiveMode.Port.AdornerType == AdornerType.Unknown)
		        {
		            return;
		        }

		        // The port adorner anchors to the special mode button and spawns to the right.
		        AdornerSpawnDirection dir = AdornerSpawnDirection.Right;
                
                // Unlike the mode adorner, its type comes from the active port and no list options
                // are passed; the adornable is the port rather than the instruction.
                var adornerDef = new AdornerTypeDefinition(
                Instruction.ActiveMode.Port.AdornerType,
                 null,
                 dir,
                 Instruction.ActiveMode.Port.Definition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper),
                 float.MinValue,
                 float.MaxValue,
                 true, // updateOnChange
                 false, // hasUnsavedValue (triggers on cancellation for the time being)
                 false,
                 false, // Prevent Selecting Program Canvas
                 null, // list options
                 null);
                AdornerContainerView createdContainer;
                 AppManager.Instance.AdornerViewFactory.CreateAdorner(relativeRect,
                                                                      Instruction.ActiveMode.Port, // adornable
                                                                      adornerDef, // the definition
                                                                      out createdContainer,
                                                                      AdornerContainerView.AdjustPosition.ProgrammingCanvas);
		        // Both the port overlay and its stripe image are handed to the edit modus.
		        pcm.EditModus.ReplaceTopModus(new ParameterEditModus(createdContainer, new GameObject[]
		        {SpecialModeOverlayImage.gameObject, SpecialModeStripeImage.gameObject}, Instruction));
		    }

		    else
		    {
                pcm.EditModus.ReplaceTopModus(new IdleEditModus());
            }
            
		}

		#endregion

        /// 
        /// Resizes the background image of the instruction with respect
        /// to the current mode.
        /// 
        public override void SetBackgroundSize() 
		{
			// Does nothing without a canvas rect. With a mode view, width is the mode width and
			// height comes from SpriteHeight of the background sprite with 100 as argument;
			// without one the base sizing applies.
			if (CanvasViewRectTransform) 
			{
			    if (BlockModeView != null)
			        CanvasViewRectTransform.sizeDelta = new Vector2(
                        BlockModeView.BlockModeWidth,
                        Managers.SpriteManager.SpriteHeight(BackgroundImage.sprite, 100f));
			    else
			        base.SetBackgroundSize();
            }
		}

	    public virtual void InstructionDidBeginExecution(Instruction instruction)
	    {
            // Shows the dot strip animation while this instruction executes;
            // InstructionDidEndExecution hides it again.
            DotStripAnimationRectTransform.gameObject.SetActive(true);
	    }

	    public virtual void InstructionDidEndExecution(Instruction instruction)
	    {
            DotStripAnimationRectTransform.gameObject.SetActive(false);
	    }

	    public override void UpdateActiveModeImages(string buttonBackgroundName)
	    {
	        // Needs a mode view, because the mode icon is read from it; the port button background
	        // is loaded by the given name.
	        ModeIconImage.sprite = BlockModeView.BlockModeIconImage;
	        SpecialModeButton.image.sprite = Managers.AppManager.Instance.SpriteManager.Load(buttonBackgroundName, BaseSpriteManager.use4x);
        }

	    public override void UpdateActivePortString() {
			// Acts only when the active mode has ports. It fetches the port button's text child on
			// each call, writes the port string and then refreshes the warning.
			if( Instruction.ActiveMode.HasPorts ) {
		        SpecialModeText = SpecialModeButton.GetComponentInChildren<TextMeshProUGUI>();				
		        SpecialModeText.text = Instruction.ActiveMode.Port.GetPortString();
                UpdatePortWarningVisibility();
            }
          }
		

		/// 
		/// if the used port doesn't support the deviceIO mode then change the sprite to red
		/// so that the user is aware of the error
		/// 
		public override void UpdatePortWarningVisibility() {
		    logger.Debug("UpdatePortWarningVisibility");
			if( !Instruction.ActiveMode.HasPorts )
			    return;

			BlockDefs.IBlockModeDefinition blockModeKey = Instruction.ActiveMode.Definition;
		    // The check reads port state from the brick held by the Bluetooth manager.
		    Bluetooth.EV3.EV3Wrapper brick = AppManager.Instance.BluetoothManager.Brick;

		    // Ports with nothing connected are skipped. The first connected device whose type ID
		    // the mode definition does not support shows the warning and ends the method. If none
		    // fail, including when no port has a device, the warning is hidden.
		    foreach (string portName in Instruction.ActiveMode.Port.GetPortParameters()) {
		        Bluetooth.EV3.Port instructionPort = brick.GetPortByName(portName);
                logger.Debug("Instruction port: "+portName+", brick port: "+instructionPort+ ", definition: "+blockModeKey);

				// Check that a brick is present on this port and that it supports the current mode
		        if (!instructionPort.HasAnythingConnected)
		            continue;
		        if (!blockModeKey.SupportsDeviceID(instructionPort.DeviceType.TypeID)) {
		            SetWarningVisible(true);
                    return;
                }
			}
		    SetWarningVisible(false);
		}

        public override void UpdateButtonsBackgroundSize() 
		{			
            Sprite lBottomSprite = ButtonsBackgroundSprite;
            // A missing sprite leaves the current UV rect unchanged.
            if(lBottomSprite == null)
                return; // safety check for null sprites , might happen when switching more than 1 programs at once

            float lXoffset = -1.7f * lBottomSprite.pixelsPerUnit; // hardcoded so it matches the UVs sizes on bottom bg material
            Rect lBlockRect = ButtonsBackgroundImage.rectTransform.rect;		
            
            Rect lPositionInUVCoord = lBottomSprite.textureRect;
            float lUVwidth = lBottomSprite.texture.width;
            float lUVheight = lBottomSprite.texture.height;
            // Ratio compares the block width in units of 100 with the sprite width in world units;
            // for a 300-wide block and a 200-pixel sprite at 100 pixels per unit it is 3 / 2 =
            // 1.5.
            float lRatio = (lBlockRect.width / 100.0f)/(lBottomSprite.textureRect.width/(lBottomSprite.pixelsPerUnit)) ;	
            // The texture rect becomes normalized UVs, shifted by the offset and stretched by the
            // ratio. With the numbers above, a 1024-wide texture and xMin 0, x is -170 / 1024 ≈
            // -0.166 and width is 200 / 1024 * 1.5 ≈ 0.293.
            lPositionInUVCoord.Set( (lXoffset + lPositionInUVCoord.xMin) / lUVwidth, lPositionInUVCoord.yMin / lUVheight, lPositionInUVCoord.width / lUVwidth * lRatio,lPositionInUVCoord.height / lUVheight);
            ButtonsBackgroundImage.uvRect = lPositionInUVCoord;
		}
				
		public override void UpdateUIForMode() {
			// Start instructions have no mode view and are left alone.
			if( BlockModeView == null ) {
				return;
			}

            // Parameter positions are updated before any sizes below are derived.
            BlockModeView.UpdateParameterBlockViewsPositions(Instruction.ActiveMode);

		    // Usable width: for a mode width of 400 with side whitespace 20 and 30, sval is 350,
		    // so the port stripe gets 350 - 80 = 270 and the dot strip 350 - 20 = 330 with the
		    // default inset.
		    float sval = BlockModeView.BlockModeWidth - LeftSideWhitespace - RightSideWhitespace;
            if (BlockModeView.SpecialParameterView != null)
            {
                BlockModeView.SpecialParameterView.UpdateSizeInBlockView(this, sval);
            }
			// The background takes the mode width before UpdateColliders runs.
			SetBackgroundSize();

			ModeIconImage.sprite = BlockModeView.BlockModeIconImage;

			UpdateColliders();

            RectTransform iconRtf = IconImage.GetComponent<RectTransform>();
		    iconRtf.anchoredPosition = new Vector2(LeftSideWhitespace,
                iconRtf.anchoredPosition.y);


            Sprite modeBackground = null;
            Sprite modeBackgroundHighlight = null;

		    // Wide modes use the full mode background sprites and others the simple ones; each
		    // choice pairs a background with the highlight used by the mode overlay.
		    if (Views.BlockModeView.BlockModeIsWide(Instruction.ActiveMode))
		    {
                modeBackground = AppManager.Instance.SpriteManager.Load("ModeBackground", BaseSpriteManager.use4x);
                modeBackgroundHighlight = AppManager.Instance.SpriteManager.Load("ModeBackground_Highlight", BaseSpriteManager.use4x);
		    }
		    else
		    {
		        modeBackground = AppManager.Instance.SpriteManager.Load("ModeSimpleBackground", BaseSpriteManager.use4x);
                modeBackgroundHighlight = AppManager.Instance.SpriteManager.Load("ModeSimpleBackground_Highlight", BaseSpriteManager.use4x);
		    }

            // The port button is shown only for modes with ports.
            SpecialModeButton.gameObject.SetActive(Instruction.ActiveMode.HasPorts);
            InstructionModesButton.GetComponent<Image>().sprite = modeBackground;
		        SelectModeOverlayImage.sprite = modeBackgroundHighlight;

		    RectTransform modeRtf = InstructionModesButton.GetComponent<RectTransform>();
            modeRtf.anchoredPosition = new Vector3(LeftSideWhitespace,
                InstructionModesButton.GetComponent<RectTransform>().anchoredPosition.y);
		    // The modes button width is taken from the sprite just assigned above.
		    modeRtf.sizeDelta = new Vector2(SpriteManager.SpriteWidth(InstructionModesButton.image.sprite),
                modeRtf.sizeDelta.y);

            RectTransform modesViewTransform = ModesView.transform as RectTransform;
		    modesViewTransform.sizeDelta = new Vector2(sval, modesViewTransform.sizeDelta.y);

            BlockModeView.SettingRectTransform.sizeDelta = modesViewTransform.sizeDelta;

            RectTransform portRtf = SpecialModeButton.GetComponent<RectTransform>();
            portRtf.anchoredPosition = new Vector2(-RightSideWhitespace, 
                portRtf.anchoredPosition.y);
		    // The port button has a fixed width of 80, which the stripe width subtracts from sval.
		    portRtf.sizeDelta = new Vector2(80,
                SpriteManager.SpriteHeight(SpecialModeButton.image.sprite));
            
            RectTransform portStripeRtf = SpecialModeStripeImage.GetComponent<RectTransform>();
		    portStripeRtf.anchoredPosition = new Vector2(0, portStripeRtf.anchoredPosition.y);
		    portStripeRtf.sizeDelta = new Vector2(sval - 80, portStripeRtf.sizeDelta.y);

		    float insetwidth = DotStripInset*2;

            RectTransform dotStripRtf = DotStripImage.GetComponent<RectTransform>();
		    dotStripRtf.sizeDelta = new Vector2(sval - insetwidth, dotStripRtf.sizeDelta.y);
		    // The animated strip copies the dot strip size, and the strip's parent mask gets the
		    // same width.
		    DotStripAnimationRectTransform.sizeDelta = dotStripRtf.sizeDelta;

		    RectTransform dotStripMaskRtf = DotStripImage.transform.parent.GetComponent<RectTransform>();
		    dotStripMaskRtf.sizeDelta = new Vector2(sval - insetwidth, dotStripMaskRtf.sizeDelta.y);

			// Port text and warning refresh last, followed by the post-size hook that repositions
			// the block.
			UpdateActivePortString();
			OnPostModeSizeChanged();
		}	

		public override void OnPostModeSizeChanged() {
			base.OnPostModeSizeChanged();
			// After the base hook, the current position is re-applied with UPDATE_MODE_ALL, then
			// the ghost and the button background UVs are recomputed from the new sizes.
			SetPosition(UPDATE_MODE_ALL, Position());
			ConfigureGhostSize();
			UpdateButtonsBackgroundSize();
		}

		public override Model.Scope GetContainingScope() {
			// The containing scope comes from the instruction model.
			return Instruction.ContainingScope;
		}
	}
}
