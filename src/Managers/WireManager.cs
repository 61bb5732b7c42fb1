/*
 * Keeps wire routes up to date as blocks move, using a WireRouter that holds one bounding
 * rectangle per block id. Stretchable blocks also register a front part and a back part under the
 * ids id+"_A" and id+"_B". Block bounds are sent to the router again only when the block is marked
 * dirty and a wire touching it is routed. Wires are queued through ResetWireTerminals or
 * ScheduleUpdate. LateUpdate then routes either every wire, after UpdateWires, or only the queued
 * ones, and always empties the queue. Start must have found the programming canvas and created the
 * router before any block is registered or routed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

using System.Collections.Generic;
using LEGO.WelraLor.Logger;

using Views;
using UI;
using Model;
using Modi;

using BlockDefs;

using WireRouting;

namespace Managers
{
    public class WireManager : MonoBehaviour
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Spacing value handed to the WireRouter constructor in Start.
        /// </summary>
        [SerializeField]
        private const float offset = 15.0f;

        /// <summary>
        /// Holds the most recently computed path and is replaced on every routed wire.
        /// </summary>
        private List<Vector2> lineArray = new List<Vector2>();

        private Canvas canvas;
        private Transform wireParent;

        /// <summary>
        /// Every wire added through OnPostAdded; a full update routes exactly this list.
        /// </summary>
        [SerializeField]
        private List<AbstractWire> wires = new List<AbstractWire>();
        /// <summary>
        /// Wires to route in the next LateUpdate; being a set, a wire queued several times in one
        /// frame is routed only once.
        /// </summary>
        private HashSet<AbstractWire> scheduledWires = new HashSet<AbstractWire>();

        // collection of all instruction bounds per frame to optimize rerouting for updates
        private Dictionary<string, BlockWiringState> registeredBlocks = new Dictionary<string, BlockWiringState>();

        /// <summary>
        /// Overwritten in Start by a palette child with the matching name, if one exists.
        /// </summary>
        public GameObject WirePanel;
        public GameObject WireNubLeft;
        public GameObject WireNubRight;
        public GameObject WireStartBlob;
        public GameObject WireEndBlob;

        /// <summary>
        /// isDirty means the router's copy of this block's bounds is stale. The front and back ids
        /// stay null for blocks that are not stretchable.
        /// </summary>
        private class BlockWiringState
        {
            public bool isDirty;

            public string mainBlockId;
            public string frontBlockId;
            public string backBlockId;

            public BlockView view;
        }

        /// <summary>
        /// Created at the end of Start and stays null if Start returns early because no canvas was
        /// found.
        /// </summary>
        private WireRouter WireRouter;

        /// <summary>
        /// The canvas loop does not break, so if several canvases match the name, the last one
        /// found wins.
        /// </summary>
        private void Start()
        {
            Canvas[] objects = FindObjectsOfType<Canvas>();
            foreach (Canvas canvasObject in objects)
            {
                if (canvasObject.gameObject.name.Contains("ProgrammingCanvas"))
                {
                    canvas = canvasObject;
                }
            }
            if (canvas == null)
            {
                logger.Error("No correct Canvas found. Either rename to ProgrammingCanvas or change the string in the code.");
                return;
            }

            wireParent = GameObject.FindGameObjectWithTag("ProgrammingCanvasWireParent").transform;

            GameObject paletteCanvasTop = GameObject.FindGameObjectWithTag("PaletteTopCanvas");
            foreach (Transform child in paletteCanvasTop.transform)
            {
                if ("ScaleObject_WirePanel".Equals(child.gameObject.name))
                {
                    WirePanel = child.gameObject;
                }
            }

            WireRouter = new WireRouting.WireRouter(offset);
        }

        // Update is called once per frame
        void Update()
        {
            ProgrammingCanvasModus programmingCanvasView;
            // Escape leaves wire mode or a simple popup only while the programming canvas mode is
            // active; other edit modes ignore it.
            if (Input.GetKeyDown(KeyCode.Escape) && AppManager.UIMainModus.IsInProgrammingCanvasMode(out programmingCanvasView))
            {
                if (programmingCanvasView.EditModus.Modus is WireModus || programmingCanvasView.EditModus.Modus is SimplePopupModus)
                {
                    programmingCanvasView.EditModus.PopModus();
                }
            }
        }

        /// <summary>
        /// A new wire is recorded and also queued, so its first route is drawn in the next
        /// LateUpdate.
        /// </summary>
        public void OnPostAdded(AbstractWire wire)
        {
            wires.Add(wire);
            ResetWireTerminals(wire);
        }

        public void OnPostRemoved(AbstractWire wire)
        {
            wires.Remove(wire);
        }

        #region Wire optimization

        /// <summary>
        /// Registering an id that is already known replaces its entry. The bounds go to the router
        /// at once because the entry starts dirty. For example, a stretchable block with id "42"
        /// also gets the parts "42_A" and "42_B".
        /// </summary>
        public void RegisterBlockForWiring(BlockView view)
        {
            BlockWiringState wiring = new BlockWiringState();
            wiring.isDirty = true;

            String id = view.Instruction.Id;
            wiring.mainBlockId = id;

            wiring.view = view;

            this.registeredBlocks[id] = wiring;

            StretchableInstructionBlockView svo = view as StretchableInstructionBlockView;
            if (svo != null)
            {
                wiring.frontBlockId = id + "_A";
                wiring.backBlockId = id + "_B";
            }

            UpdateBlockIfDirty(id);
        }

        /// <summary>
        /// Uses the dictionary indexer, so the view must be registered; it removes the main id and
        /// any front and back part ids from the router.
        /// </summary>
        public void UnregisterBlockFromWiring(BlockView view)
        {
            String id = view.Instruction.Id;
            BlockWiringState wiring = this.registeredBlocks[id];

            this.WireRouter.RemoveBlock(wiring.mainBlockId);

            if (wiring.frontBlockId != null)
            {
                this.WireRouter.RemoveBlock(wiring.frontBlockId);
            }
            if (wiring.backBlockId != null)
            {
                this.WireRouter.RemoveBlock(wiring.backBlockId);
            }

            this.registeredBlocks.Remove(id);
        }

        /// <summary>
        /// An unknown block is registered first, which sends its bounds and clears the flag;
        /// setting isDirty afterwards makes the next routing pass that touches it send fresh bounds
        /// again.
        /// </summary>
        public void MarkAsDirty(BlockView view)
        {
            String id = view.Instruction.Id;

            if (!this.registeredBlocks.ContainsKey(id))
            {
                // variable size block
                RegisterBlockForWiring(view);
            }

            this.registeredBlocks[id].isDirty = true;
        }

        /// <summary>
        /// The indexer requires a registered id, so wire endpoints must belong to registered
        /// blocks. linkHeight is the world y of the right wire terminal minus the bottom of the
        /// visual bounds: a terminal at y 120 with yMin 80 gives 40. The main rectangle uses
        /// GhostBounds, while the front and back parts use their own bounds with the same terminal
        /// y.
        /// </summary>
        private void UpdateBlockIfDirty(String id)
        {
            BlockWiringState wiring = this.registeredBlocks[id];

            if (wiring == null || !wiring.isDirty)
            {
                return;
            }

            BlockView view = wiring.view;
            Rect visualRect = view.GhostBounds;
            float pathStart = view.RightWireTerminal.transform.position.y;
            float linkHeight = pathStart - view.VisualBounds.yMin;

            this.WireRouter.AddBlock(id, string.Empty, visualRect, linkHeight);

            StretchableInstructionBlockView svo = view as StretchableInstructionBlockView;
            if (svo != null)
            {
                visualRect = svo.FrontBlockVisualBounds;
                this.WireRouter.AddBlock(wiring.frontBlockId, string.Empty, visualRect, pathStart - visualRect.yMin);

                visualRect = svo.BackBlockVisualBounds;
                this.WireRouter.AddBlock(wiring.backBlockId, string.Empty, visualRect, pathStart - visualRect.yMin);
            }

            wiring.isDirty = false;
        }
        #endregion

        /// <summary>
        /// Creates the arrows for the terminals of the wire when a block is being placed or the wire is still not fully added to the program.
        /// </summary>
        public RectTransform InstantiateStartBlob()
        {
            return Instantiate(WireStartBlob).transform as RectTransform;
        }

        /// <summary>
        /// The cast returns null if the prefab's root transform is not a RectTransform.
        /// </summary>
        public RectTransform InstantiateEndBlob()
        {
            return Instantiate(WireEndBlob).transform as RectTransform;
        }

        /// <summary>
        /// Either EntryWire or ExitWire was moved on its scope, so we have to recalculate the LinkPoints of the attached wires.
        /// </summary>
        public void ResetWireTerminalsForInstruction(Model.Instruction instruction)
        {
            if (instruction.PreviousWire != null)
            {
                ResetWireTerminals(instruction.PreviousWire);
            }
            foreach (Wire nextWire in instruction.NextWires)
            {
                ResetWireTerminals(nextWire);
            }
            if (instruction.IsMainStreetEnd)
            {
                instruction.ContainingScope.ResetExitWire();
            }
            Model.ScopeOwningInstruction scopeInstruction = instruction as Model.ScopeOwningInstruction;
            if (scopeInstruction != null)
            {
                foreach (Scope scope in scopeInstruction.Scopes)
                {
                    scope.ResetExitWire();
                }
            }
        }

        /// <summary>
        /// Unlike ScheduleUpdate, this always queues the wire, even when a full update is already
        /// pending.
        /// </summary>
        public void ResetWireTerminals(AbstractWire wire)
        {
            wire.ResetVisualLinkPoints();
            this.scheduledWires.Add(wire);
        }

        /// <summary>
        /// A pending full update already routes every wire in the list, so the wire is not queued
        /// then.
        /// </summary>
        public void ScheduleUpdate(AbstractWire wire)
        {
            if (wireUpdateScheduled || scheduledWires.Contains(wire))
            {
                return;
            }
            this.scheduledWires.Add(wire);
        }

        /// <summary>
        /// A full update takes the place of the queued routes; either way the queue is emptied, so
        /// a queued wire that is not in the list is dropped on a full pass.
        /// </summary>
        private void LateUpdate()
        {
            if (wireUpdateScheduled)
            {
                this.UpdateWiresInternal();
                wireUpdateScheduled = false;
            }
            else
            {
                foreach (AbstractWire wire in this.scheduledWires)
                {
                    CalculateRouteToNewPoint(wire);
                }
            }

            this.scheduledWires.Clear();
        }

        private bool wireUpdateScheduled = false;

        public void UpdateWires()
        {
            wireUpdateScheduled = true;
        }

        private void UpdateWiresInternal()
        {
            foreach (AbstractWire wire in wires)
            {
                CalculateRouteToNewPoint(wire);
            }
        }

        /// <summary>
        /// Returns null for unknown ids instead of throwing like the indexer.
        /// </summary>
        private BlockWiringState GetBlockState(String id)
        {
            if (!this.registeredBlocks.ContainsKey(id))
            {
                return null;
            }

            return this.registeredBlocks[id];
        }

        /// <summary>
        /// Only Wire and ExitWire produce router ids; any other wire type leaves them null and
        /// returns without drawing. The too-close check runs before the visibility check, and both
        /// hide the wire rather than leave an old line showing.
        /// </summary>
        private void CalculateRouteToNewPoint(AbstractWire wire)
        {
            string origin = null;
            string target = null;

            Wire innerWire = wire as Wire;
            ExitWire exitWire = wire as ExitWire;

            if (innerWire != null)
            {
                origin = innerWire.VisualOrigin.Id;
                target = innerWire.VisualTarget.Id;

                UpdateBlockIfDirty(origin);
                UpdateBlockIfDirty(target);

                // go to second block because the first was autostitched
                if (innerWire.IsInnerWire && innerWire.VisualOrigin == innerWire.Origin)
                {
                    BlockWiringState originHandle = this.GetBlockState(origin);
                    origin = originHandle == null ? null : originHandle.frontBlockId;
                }
            }
            else if (exitWire != null)
            {
                // An exit wire always ends at the scope owner's back part. It starts from its
                // visual origin, or from the owner's front part when the visual origin is the
                // owner itself. The owner's bounds are then refreshed, which covers both parts.
                BlockWiringState targetHandle = this.GetBlockState(exitWire.WireScope().OwningInstruction.Id);
                target = (targetHandle == null) ? null : targetHandle.backBlockId;

                if (exitWire.VisualOrigin != exitWire.WireScope().OwningInstruction)
                {
                    origin = exitWire.VisualOrigin.Id;
                    UpdateBlockIfDirty(origin);
                }
                else
                {
                    origin = targetHandle == null ? null : targetHandle.frontBlockId;
                }

                if (targetHandle != null)
                {
                    UpdateBlockIfDirty(targetHandle.view.Instruction.Id);
                }
            }

            if (origin == null || target == null)
            {
                return;
            }

            if (this.WireRouter.AreEndPointsTooClose(origin, target))
            {
                wire.Hide();
                return;
            }

            if (!wire.ShouldBeVisible())
            {
                wire.Hide();
                return;
            }

            WireUI wireUI = wire.WireUI;

            lineArray = this.WireRouter.GetWirePath(origin, target);

            // Wires inside a scope are drawn under that scope view's wire parent; others go under
            // the canvas-wide wire parent found in Start.
            Transform parent = this.wireParent;
            Scope scope = wire.WireScope();
            if (scope != null)
            {
                parent = scope.View.WireParent;
            }

            wireUI.SetLine(parent, lineArray);
        }

        /// <summary>
        /// Returns a list of valid candidates for wiring for instructionview passed in argument
        /// </summary>
        public List<Instruction> GetWiringCandidates(Instruction instruction, bool inner=false)
        {
            List<Instruction> list = new List<Instruction>();
            //go through list of all instructionviews in program
            foreach (var otherBlockView in AppManager.Instance.InstructionManager.GetBlockViewsInScene())
            {
                var instructionView = otherBlockView.Instruction;
                if (instruction.CanBeWired(instructionView, inner))
                {
                    list.Add(instructionView);
                }
            }
            return list;
        }

        /// <summary>
        /// Registered, clean blocks are drawn magenta; unknown or dirty ones are drawn red. The
        /// _A/_B part ids are never dictionary keys, so front and back parts always appear red.
        /// Spheres of radius 10 mark each part's wire start and end points.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            foreach (var point in WireRouter.BlockPointClouds)
            {
                String id = point.id;
                BlockWiringState info = this.registeredBlocks.ContainsKey(id) ? this.registeredBlocks[id] : null;
                Gizmos.color = (info != null && !info.isDirty) ? Color.magenta : Color.red;
                this.DrawGizmoRect(point.rect);

                UnityEngine.Vector3 start = point.wireStartPos, end = point.wireEndPos;
                Gizmos.DrawWireSphere(new Vector3(start.x, start.y, 0f), 10f);
                Gizmos.DrawWireSphere(new Vector3(end.x, end.y, 0f), 10f);
            }
        }

        private void DrawGizmoRect(Rect r)
        {
            // Draws the rectangle's four edges at z 0.
            Gizmos.DrawLine(new Vector3(r.xMin, r.yMin, 0f), new Vector3(r.xMin, r.yMax, 0f));
            Gizmos.DrawLine(new Vector3(r.xMin, r.yMax, 0f), new Vector3(r.xMax, r.yMax, 0f));
            Gizmos.DrawLine(new Vector3(r.xMax, r.yMax, 0f), new Vector3(r.xMax, r.yMin, 0f));
            Gizmos.DrawLine(new Vector3(r.xMax, r.yMin, 0f), new Vector3(r.xMin, r.yMin, 0f));
        }
    }
}
