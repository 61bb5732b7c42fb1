/*
 * Builds the Unity objects for program blocks, switch case tabs, comments and block resizers from
 * prefabs assigned on this manager. A new block is made model first: an Instruction is created
 * from the block definition, then the prefab matching that definition is instantiated, its snap
 * and shape colliders are created under the container, the view is initialized, and sprites are
 * loaded by name for background, outline, ghost, icon and dot strip. Action definitions get action
 * styling and all others get flow-control styling, with Start handled as its own case in both
 * styling and prefab choice. Comment views are rebuilt from persisted data by loading a
 * Model.Comment and binding it to a new view in both directions.
 */
using BlockDefs;


using Managers;

using Model;

using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using UI;

namespace Views
{
	public class InstructionBlockViewFactory : Manager
	{
		public GameObject InstructionBlockViewPrefab;
		public GameObject RunBlockViewPrefab;
		public GameObject LoopInstructionBlockViewPrefab;
		public GameObject WaitInstructionBlockViewPrefab;
		public GameObject SwitchInstructionBlockViewPrefab;
		public GameObject SwitchCaseViewPrefab;
		public GameObject CommentViewPrefab;
		public GameObject BlockResizerPrefab;

		public ColliderInfo ColliderInfoPrefab;
		/// <summary>
		/// Component types passed to new GameObject, so each shape collider object is created with
		/// a BoxCollider2D already attached; the shape collider methods read it back with
		/// GetComponent.
		/// </summary>
		System.Type[] shapeColliderPars = { typeof(BoxCollider2D) };

		public InstructionBlockViewFactory () {}

		public override void Initialize()
		{
		}


		/// ---------------------------------- Create BlockViewContainers-related things ------------------------------------------ ///

		/// <summary>
		/// Creates the instruction block view.
		/// This one should be used by new instructions
		/// </summary>
		/// <returns>The instruction block view.</returns>
		/// <param name="blockDefinition">Block.</param>
		/// <param name="id"></param>
		public BlockView CreateInstructionBlockView(BlockViewContainer view, IBlockDefinition blockDefinition, string id = null )
		{
			// The model comes first because the prefab, colliders and sprites are all chosen from
			// instruction.BlockDefinition; id is forwarded to the instruction factory as given,
			// including null.
			Instruction instruction = Model.InstructionFactory.Instance.CreateInstruction(blockDefinition, id);
			BlockView block = CreateInstructionBlockWithInstruction(view, instruction);
			// Runs only after CreateBlock has finished colliders, view initialization and every
			// sprite assignment.
			block.PostFactoryInitialize();

			return block;
		}

		public SwitchCaseView InstantiateSwitchCaseView(SwitchInstructionBlockView switchInstructionBlockView, SwitchTab switchTab,
		                                                string blockModeDefID, Transform tabContainer, bool isLeftMost = false)
		{
			// Parenting happens before Initialize, so the case view already sits under
			// tabContainer when it initializes; isLeftMost defaults to false.
			var r = GameObject.Instantiate (SwitchCaseViewPrefab).GetComponent<SwitchCaseView> ();
			r.transform.SetParent (tabContainer);
			r.Initialize (switchInstructionBlockView, switchTab, blockModeDefID, isLeftMost);
			return r;
		}

		/// <summary>
		/// Creates the instruction block with instruction.
		/// This one can be used to show saved instructions
		/// </summary>
		/// <returns>The instruction block with instruction.</returns>
		/// <param name="instruction">Instruction.</param>
		private BlockView CreateInstructionBlockWithInstruction(BlockViewContainer view, Instruction instruction)
		{
			BlockView block = null;
			block = this.CreateBlock( view, instruction );

			return block;
		}


		/// Actual implementation of creation	
		private BlockView CreateBlock(BlockViewContainer blockViewContainer, Instruction instruction)
		{
			// The view must exist and be initialized before decoration, since every Decorate
			// method writes into images of the returned BlockView.
			BlockView block = CreateInstructionBlockView(blockViewContainer, instruction);

			// Selects sprite name variants: an action block gets "DotStrip_Action" and
			// "SpecialTerminal_Action", any other block the "_FlowControl" names.
			String postfix = ( instruction.BlockDefinition is IActionBlockDefinition )
				? "_Action"
				: "_FlowControl";

			Boolean isAction = instruction.BlockDefinition is IActionBlockDefinition;

			if (isAction)
			{
				DecorateActionBlock(block, "BlockStripedBackground_Action", "BlockSelectionOutline", "BlockGhost");
			}
			else
			{
				DecorateFlowBlock(block);
			}

			// Start gets only a fixed icon and dot strip; the buttons background, warning icon and
			// mode images are set just for the other blocks.
			if (instruction.BlockDefinition == BlockDefShortcuts.Instance.Start)
			{
				DecorateBlockIcon(block, "PolyGroup_StartBlock_Diagram");
				DecorateBlockDotStripImage(block, "DotStrip_StartBlock");
			}
			else
			{
				// The cast throws unless every non-Start prefab's BlockView component is an
				// InstructionBlockView.
				DecorateBlockIcon(block, ((InstructionBlockView)block).ModeIconFileName());
				DecorateBlockButtonsBackground(block, "SpecialTerminalBackground");
				DecorateBlockDotStripImage(block, "DotStrip" + postfix);
				DecorateWarningImage(block);
				block.UpdateActiveModeImages( "SpecialTerminal" + postfix );
			}

			return block;
		}




		/// <summary>
		/// just a wrapper around instantiation of prefab
		/// </summary>
		/// <returns>The instruction block view.</returns>
		private BlockView CreateInstructionBlockView( BlockViewContainer blockViewContainer, Instruction instruction)
		{
			GameObject blockObject;
			// Definitions are compared by reference against the shortcut instances; anything that
			// is not Start, Loop, Wait or Switch uses the generic InstructionBlockViewPrefab.
			if (instruction.BlockDefinition == BlockDefShortcuts.Instance.Start)
			{
				blockObject = GameObject.Instantiate(this.RunBlockViewPrefab);
			}
			else if (instruction.BlockDefinition == BlockDefShortcuts.Instance.Loop)
			{
				blockObject = GameObject.Instantiate(this.LoopInstructionBlockViewPrefab);
			}
			else if (instruction.BlockDefinition == BlockDefShortcuts.Instance.Wait)
			{
				blockObject = GameObject.Instantiate(this.WaitInstructionBlockViewPrefab);
			}
			else if (instruction.BlockDefinition == BlockDefShortcuts.Instance.Switch)
			{
				blockObject = GameObject.Instantiate(this.SwitchInstructionBlockViewPrefab);
			}
			else
			{
				blockObject = GameObject.Instantiate(this.InstructionBlockViewPrefab);
			}
			// The object name is built with the English localization helper plus an " IBV" suffix.
			blockObject.name = instruction.BlockDefinition.DisplayName(BuildConfigurationManager.Instance.EnLocalizationHelper) + " IBV";

			BlockView block = blockObject.GetComponent<BlockView>();
			// The instruction is linked to its view before colliders are added and before
			// Initialize, so code reached from those steps can go from the instruction to its
			// view.
			instruction.View = block;

			this.AddColliders (blockViewContainer, instruction);

			// Colliders are parented under the container first, so FindColliderInfos can find the
			// new ColliderInfo children before block.Initialize runs.
			blockViewContainer.FindColliderInfos();
			block.Initialize(blockViewContainer, instruction);
		

			// The container is linked to its view only after Initialize has completed.
			blockViewContainer.BlockView = block;

			return block;
		}

		/// This methods instantiates the colliders, INSTANTIATION ONLY
		private void AddColliders(BlockViewContainer blockViewContainer, Instruction instruction) {
			IBlockDefinition bd = instruction.BlockDefinition;

			// Counts per kind: Start gets one snap collider, Loop five, Switch seven, every other
			// block three; Loop and Switch also get an inner canvas shape collider, and every
			// block gets a shape collider.
			if (bd == BlockDefShortcuts.Instance.Start)
			{
				this.AddCollider(blockViewContainer, SnapArea.Right);
			}
			else if (bd == BlockDefShortcuts.Instance.Loop || bd == BlockDefShortcuts.Instance.Switch)
			{
				this.AddCollider(blockViewContainer, SnapArea.Left);
				this.AddCollider(blockViewContainer, SnapArea.Right);
				this.AddCollider(blockViewContainer, SnapArea.InsideLeft);
				this.AddCollider(blockViewContainer, SnapArea.InsideRight);
				this.AddCollider(blockViewContainer, SnapArea.OuterLeft);
				if (bd == BlockDefShortcuts.Instance.Switch)
				{
					this.AddCollider(blockViewContainer, SnapArea.Middle);
					this.AddCollider(blockViewContainer, SnapArea.Left2);
				}
				this.AddInnerCanvasShapeCollider(blockViewContainer);
			}
			else
			{
				this.AddCollider(blockViewContainer, SnapArea.Left);
				this.AddCollider(blockViewContainer, SnapArea.Middle);
				this.AddCollider(blockViewContainer, SnapArea.Right);
			}
			this.AddShapeCollider(blockViewContainer);
		}

		private void AddCollider(BlockViewContainer blockViewContainer, SnapArea snapArea)
		{
			// Each snap area is its own ColliderInfo instance parented to the container; only its
			// SnapArea is set here, and its size and offset are set later by the block view.
			ColliderInfo info = GameObject.Instantiate(this.ColliderInfoPrefab);
			info.transform.SetParent(blockViewContainer.transform);
			info.SnapArea = snapArea;
		}

		private void AddShapeCollider(BlockViewContainer blockViewContainer)
		{
			GameObject shapeCollider = new GameObject("ShapeCollider", this.shapeColliderPars);
			blockViewContainer.ShapeCollider = shapeCollider.GetComponent<BoxCollider2D>();
			// As a trigger the collider reports overlaps without any physical collision response.
			blockViewContainer.ShapeCollider.isTrigger = true;
			shapeCollider.transform.SetParent(blockViewContainer.transform);
			// Block shapes sit on the "InstructionShape" layer and inner canvas shapes on
			// "InnerCanvasShape", so layer-filtered queries can tell them apart.
			shapeCollider.layer = LayerMask.NameToLayer("InstructionShape");
		}

		private void AddInnerCanvasShapeCollider(BlockViewContainer blockViewContainer)
		{
			GameObject innerCanvasShapeCollider = new GameObject("InnerCanvasShapeCollider", this.shapeColliderPars);
			blockViewContainer.InnerCanvasShapeCollider = innerCanvasShapeCollider.GetComponent<BoxCollider2D>();
			blockViewContainer.InnerCanvasShapeCollider.isTrigger = true;
			innerCanvasShapeCollider.transform.SetParent(blockViewContainer.transform);
			innerCanvasShapeCollider.layer = LayerMask.NameToLayer("InnerCanvasShape");
		}

		private void DecorateBlockIcon(BlockView block, String iconName)
		{
			// Every sprite in this factory is loaded by name with the BaseSpriteManager.use4x
			// flag.
			block.IconImage.sprite = AppManager.Instance.SpriteManager.Load(iconName, BaseSpriteManager.use4x);
		}

		private void DecorateActionBlock(BlockView block,
		                                 String backgroundName = "BlockStripedBackground_Action",
		                                 String highlightName = "BlockSelectionOutline",
		                                 String ghostName = "BlockGhost")
		{
			block.OutlineImage.sprite = AppManager.Instance.SpriteManager.Load(highlightName, BaseSpriteManager.use4x);
			block.BackgroundImage.sprite = AppManager.Instance.SpriteManager.Load(backgroundName, BaseSpriteManager.use4x);
			// Only the first ghost image is set, so GhostImages needs at least one element.
			block.Ghost.GhostImages[0].sprite = AppManager.Instance.SpriteManager.Load(ghostName, BaseSpriteManager.use4x);
			// Background size is recomputed after the new background sprite is assigned.
			block.SetBackgroundSize();
		}

		private void DecorateFlowBlock(BlockView block)
		{
			String backgroundName = "BlockStripedBackground_FlowControl";

			// Start reuses DecorateActionBlock with its own sprite names, so for Start
			// SetBackgroundSize runs twice, once in there and once at the end of this method.
			if (block.Instruction.BlockDefinition == BlockDefShortcuts.Instance.Start)
			{
				DecorateActionBlock(block, "StartBlockBackground", "StartBlockSelectionOutline", "StartBlockGhost");
			}
			else
			{
				if (block.Instruction.BlockDefinition == BlockDefShortcuts.Instance.Wait)
				{
					// Among flow blocks only Wait gets its ghost sprite set here; Loop and Switch
					// keep whatever ghost sprite their prefab has.
					block.Ghost.GhostImages[0].sprite = AppManager.Instance.SpriteManager.Load("BlockGhost", BaseSpriteManager.use4x);
				}

				block.OutlineImage.sprite = AppManager.Instance.SpriteManager.Load("BlockSelectionOutline", BaseSpriteManager.use4x);
				block.BackgroundImage.sprite = AppManager.Instance.SpriteManager.Load(backgroundName, BaseSpriteManager.use4x);
			}
			block.SetBackgroundSize();
		}

		private void DecorateBlockButtonsBackground(BlockView block, String textureName)
		{
			block.ButtonsBackgroundSprite = AppManager.Instance.SpriteManager.Load(textureName, BaseSpriteManager.use4x);
		}

		private void DecorateBlockDotStripImage(BlockView block, String textureName)
		{
			block.DotStripImage.sprite = AppManager.Instance.SpriteManager.Load(textureName, BaseSpriteManager.use4x);
			// Tiled makes the dot strip repeat along the block instead of stretching when the
			// block is resized.
			block.DotStripImage.type = Image.Type.Tiled;
		}

		private void DecorateWarningImage(BlockView block)
		{
			block.WarningImage.sprite = AppManager.Instance.SpriteManager.Load("BlockPortWarningIcon", BaseSpriteManager.use4x);
		}

		/// ---------------------------------- Create CommentView-related things --------------------------------- ///

		/// <summary>
		/// Creates a comment view from the Persistence. (
		/// This takes care of all the dependencies of CommentView,
		/// Which are the Model, the UI.CommentHeader and the UI.CommentDescription
		/// </summary>
		/// <param name="comment">Comment.</param>
		public CommentView CreateCommentView(Persistence.Comment comment)
		{
			// The model is built and loaded from the persisted comment before any view exists,
			// then the view is initialized with it, sized from the saved width and height, and
			// finally linked back through commentModel.View.
			Model.Comment commentModel = new Model.Comment(comment.id);
			commentModel.Load(comment);

			GameObject commentViewGameObject = GameObject.Instantiate(this.CommentViewPrefab);
			CommentView commentView = commentViewGameObject.GetComponent<CommentView>();
			commentView.Initialize(commentModel);
			commentView.Resize(comment.width, comment.height);
			commentModel.View = commentView;
		
			return commentView;
		}	

		public UI.BlockResizer CreateBlockResizer(IResizable resizable)
		{
			GameObject blockResizerGameObject = GameObject.Instantiate(this.BlockResizerPrefab);

			UI.BlockResizer blockResizer = blockResizerGameObject.GetComponent<UI.BlockResizer>();
		
			// The resizer is bound only through IResizable, so it works with any resizable view.
			blockResizer.Initialize(resizable);

			return blockResizer;
		}


	   
		/// ---------------------------------- End Create CommentView-related things ------------------------------- ///

	}
}
