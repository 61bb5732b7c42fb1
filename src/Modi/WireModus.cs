/*
 * Runs the wiring mode of the programming canvas. Pushing it slides the palette, port view and
 * zoom-to-fit button by the palette height, fades the palette gradient and tabs, and fades in the
 * wire panel. It then places one output nub at the wire start and one input nub on each candidate
 * instruction. A pointer-up wires the start either to the hovered input nub's instruction or to
 * the first wirable instruction shape under the pointer, and then finishes the mode. KillGraphics
 * reverses the animation and returns the nubs to the pool; its graphicsKilled flag lets
 * FinishModus and OnPop both call it while it runs once.
 */
namespace Modi
{
  using System;
  using System.Collections.Generic;
  using Model;
  using UI;
  using Undo;
  using UnityEngine;
  using Utils;
  using Managers;
  using Views;

  public class WireModus : EditModus
  {
    /// <summary>
    /// Source of the wire. Its Instruction and IsInner choose the candidates in OnPush and decide
    /// the wirability test in HandlePointerUpEvent.
    /// </summary>
    readonly WireStart WireStart;
    /// <summary>
    /// Nubs taken from the ObjectPool in OnPush. KillGraphics hands each one back and empties the
    /// list.
    /// </summary>
    readonly List<WireNub> WireNubs;
    /// <summary>
    /// Nub under the pointer, set on enter or press and cleared on exit. HandlePointerUpEvent wires
    /// directly to it only when it is an input nub.
    /// </summary>
    WireNub activeNub;
    bool pressStarted;

    readonly Managers.WireManager WireManager;
    readonly int layerMask;

    public RectTransform PaletteGradientImage;
    public RectTransform PaletteLineSeparatorImage;
    public RectTransform PalettePortView;
    public RectTransform ZoomToFitButton;
    public RectTransform PaletteContents;
    public CanvasGroup PaletteGradientImageCG;
    public CanvasGroup PaletteTabsCG;
    public CanvasGroup WirePanel;

    /// <summary>
    /// Shared tween settings. The position configs move relatively by minus and plus the palette
    /// height, so a push and a pop cancel out. The alpha configs fade to 0 and to 1.
    /// </summary>
    GoTweenConfig inConfig, outConfig, inConfigAlpha, outConfigAlpha;
    /// <summary>
    /// Flow animating the palette elements. A running flow is completed and destroyed before a new
    /// one starts, so each relative move begins from a settled position.
    /// </summary>
    GoTweenFlow activeTween;
    RectTransform whiteThing;
    /// <summary>
    /// Set once KillGraphics has run, so its second call (from OnPop after FinishModus) returns at
    /// once.
    /// </summary>
    bool graphicsKilled;
    /// <summary>
    /// Set by FinishModus so that pointer-ups arriving before the deferred pop are ignored.
    /// </summary>
    bool ignoreInput;

    Type[] whiteRectPars = new Type[] { typeof(UnityEngine.UI.Image) };

    public WireModus(WireStart wireStart)
    {
      this.WireStart = wireStart;
      this.WireNubs = new List<WireNub>();

      this.WireManager = AppManager.Instance.WireManager;
      // Mask with only the InstructionShape layer bit set. If that layer had index 8, the mask
      // would be 1 << 8 = 256. The overlap test on pointer-up uses this mask.
      this.layerMask = 1 << LayerMask.NameToLayer("InstructionShape");

      var guiMgr = AppManager.Instance.GUIManager;

      this.PaletteContents = guiMgr.PanelContainer.transform.parent as RectTransform;
      this.PaletteLineSeparatorImage = guiMgr.PaletteTabs.transform.parent as RectTransform;
      this.PaletteGradientImage = this.PaletteLineSeparatorImage.parent.FindChild("PaletteGradientImage") as RectTransform;
      this.PalettePortView = guiMgr.PortViewCanvas.transform.FindChild("ScaleObject") as RectTransform;
      this.ZoomToFitButton = guiMgr.PortViewCanvas.transform.FindChild("ZoomToFit") as RectTransform;

      this.WirePanel = AppManager.Instance.WireManager.WirePanel.GetComponent<CanvasGroup>();

      this.PaletteGradientImageCG = this.PaletteGradientImage.GetComponent<CanvasGroup>();
      this.PaletteTabsCG = guiMgr.PaletteTabs.GetComponent<CanvasGroup>();

      var contentSizeMgr = AppManager.Instance.CanvasContentSizeManager;
      // The white backdrop is built only when a content size manager exists. KillGraphics destroys
      // it when the wire panel fade completes.
      if (contentSizeMgr != null)
      {
        Vector3[] corners = new Vector3[4];
          
        this.PaletteContents.GetWorldCorners(corners);
        var paletteContentsRect = PositionHelper.WorldCornersToRect(corners);
          
        this.PalettePortView.GetWorldCorners(corners);
        var rectForPortView = PositionHelper.WorldCornersToRect(corners);
        // Grows the palette rect to also cover the port view, so the backdrop height spans both.
        PositionHelper.ExpandRectToAccommodateRect(ref paletteContentsRect, rectForPortView);
          
        this.whiteThing = new UnityEngine.GameObject("whitebg", whiteRectPars).transform as RectTransform;
        this.whiteThing.SetParent(contentSizeMgr.transform);
        // Sibling index 0 places the backdrop first among its siblings, so it is drawn behind the
        // rest of that content.
        this.whiteThing.SetSiblingIndex(0);
        this.whiteThing.anchorMin = Vector2.zero;
        this.whiteThing.anchorMax = Vector2.zero;
        // Centred horizontally on the content area and vertically on the combined palette rect. It
        // is sized to the content area's width and that rect's height.
        this.whiteThing.position = new Vector3(contentSizeMgr.ContentArea.center.x, paletteContentsRect.center.y, 0);
        this.whiteThing.sizeDelta = new Vector2(contentSizeMgr.ContentArea.width, paletteContentsRect.height);
        this.whiteThing.GetComponent<UnityEngine.UI.Image>().color = Color.white;
      }


      // The palette height is read once, here. For a palette 120 units high, inConfig moves each
      // element by -120 and outConfig later moves it by +120, back to where it started.
      this.inConfig = new GoTweenConfig()
        .localPosition(new Vector3(0, -this.PaletteContents.rect.height), true)
        .setEaseType(GoEaseType.QuadOut);
      
      this.outConfig = new GoTweenConfig()
        .localPosition(new Vector3(0, this.PaletteContents.rect.height), true)
        .setEaseType(GoEaseType.QuadOut);

      this.inConfigAlpha = new GoTweenConfig()
        .floatProp("alpha", 0, false)
        .setEaseType(GoEaseType.QuadOut);

      this.outConfigAlpha = new GoTweenConfig()
        .floatProp("alpha", 1, false)
        .setEaseType(GoEaseType.QuadOut);
    }

    public override bool AcceptsModusChildren { get { return true; } }

    public override void OnPush()
    {
      // Completing a running flow snaps every element to its end position before the new relative
      // moves are queued.
      if(this.activeTween != null && this.activeTween.state == GoTweenState.Running) {
        this.activeTween.complete();
        this.activeTween.destroy();
      }

      this.activeTween = new GoTweenFlow();
      this.activeTween.insert(0, Go.to(this.PaletteGradientImage, 0.2f, this.inConfig));
      this.activeTween.insert(0, Go.to(this.PaletteLineSeparatorImage, 0.2f, this.inConfig));
      this.activeTween.insert(0, Go.to(this.PalettePortView, 0.2f, this.inConfig));
      this.activeTween.insert(0, Go.to(this.ZoomToFitButton, 0.2f, this.inConfig));
      this.activeTween.insert(0, Go.to(this.PaletteContents, 0.2f, this.inConfig));

      this.activeTween.insert(0, Go.to(this.PaletteGradientImageCG, 0.2f, this.inConfigAlpha));
      this.activeTween.insert(0, Go.to(this.PaletteTabsCG, 0.2f, this.inConfigAlpha));

      this.activeTween.autoRemoveOnComplete = true;
      this.activeTween.play();

      // The panel is activated before its alpha tween so the fade to 1 can be seen.
      AppManager.Instance.WireManager.WirePanel.SetActive(true);
      Go.to(this.WirePanel, 0.4f, new GoTweenConfig()
        .floatProp("alpha", 1, false)
        .setEaseType(GoEaseType.CubicOut))
        .autoRemoveOnComplete = true;

      // The nubs are only added after this check; with no candidates the mode pops itself with no
      // nubs made, and the overlay then takes its place.
      var possibles = WireManager.GetWiringCandidates(this.WireStart.Instruction, this.WireStart.IsInner);

      // In this case the pop happens immediately, unlike in FinishModus, which defers it by one
      // frame.
      if (possibles.Count == 0) {
        ProgrammingCanvasModus pcModus;
        AppManager.UIMainModus.IsInProgrammingCanvasMode(out pcModus);
        pcModus.EditModus.PopModus();
        AppManager.Instance.GUIManager.ShowWiringOverlay();
        return;
      }

      // The single output nub sits on the start instruction's view at the WireStart position.
      // Because IsInput is false, a release after pressing it falls through to the shape hit test
      // instead of wiring to it.
      var oneNub = ObjectPool.Instantiate(this.WireManager.WireNubRight) as GameObject;
      var rt = oneNub.transform as RectTransform;
      rt.SetParent(this.WireStart.Instruction.View.transform);
      rt.localScale = Vector3.one;
      rt.position = this.WireStart.transform.position;
      var wn = oneNub.GetComponent<WireNub>();
      wn.IsInput = false;
      wn.WireModus = this;
      this.WireNubs.Add(wn);

      // Each candidate gets an input nub at its left wire terminal. The nub keeps the instruction
      // so that a press and release on it can wire to it directly.
      foreach (var instr in possibles) {
        var nub = ObjectPool.Instantiate(this.WireManager.WireNubLeft) as GameObject;
        rt = nub.transform as RectTransform;
        rt.SetParent(instr.View.transform);
        rt.localScale = Vector3.one;
        rt.position = instr.View.LeftWireTerminal.transform.position;

        wn = nub.GetComponent<WireNub>();
        wn.Instruction = instr;
        wn.WireTerminal = instr.View.LeftWireTerminal.transform as RectTransform;
        wn.WireModus = this;
        this.WireNubs.Add(wn);
      }
    }

    public override void OnPop()
    {
      this.KillGraphics();
    }

    /// <summary>
    /// Reverses OnPush. The same elements slide back by the palette height, the gradient and tabs
    /// fade to 1, and the wire panel fades to 0.
    /// </summary>
    void KillGraphics()
    {
      if(this.graphicsKilled) { return; }

      if(this.activeTween != null && this.activeTween.state == GoTweenState.Running) {
        this.activeTween.complete();
        this.activeTween.destroy();
      }

      this.activeTween = new GoTweenFlow();
      this.activeTween.insert(0, Go.to(this.PaletteGradientImage, 0.2f, this.outConfig));
      this.activeTween.insert(0, Go.to(this.PaletteLineSeparatorImage, 0.2f, this.outConfig));
      this.activeTween.insert(0, Go.to(this.PalettePortView, 0.2f, this.outConfig));
      this.activeTween.insert(0, Go.to(this.ZoomToFitButton, 0.2f, this.outConfig));
      this.activeTween.insert(0, Go.to(this.PaletteContents, 0.2f, this.outConfig));

      this.activeTween.insert(0, Go.to(this.PaletteGradientImageCG, 0.2f, this.outConfigAlpha));
      this.activeTween.insert(0, Go.to(this.WirePanel, 0.2f, this.inConfigAlpha));
      this.activeTween.insert(0, Go.to(this.PaletteTabsCG, 0.2f, this.outConfigAlpha));

      this.activeTween.autoRemoveOnComplete = true;
      this.activeTween.play();
      AppManager.Instance.WireManager.WirePanel.SetActive(false);

      // When this fade completes, the panel object is deactivated and the white backdrop, if one
      // was built, is destroyed.
      Go.to(this.WirePanel, 0.4f, new GoTweenConfig()
        .floatProp("alpha", 0, false)
        .setEaseType(GoEaseType.CubicOut)
        .onComplete(tween => {
          this.WirePanel.gameObject.SetActive(false);

          if(this.whiteThing != null) {
            UnityEngine.Object.Destroy(this.whiteThing.gameObject);
          }
        })
      );

      // Every nub is returned to the pool, and then the list is emptied.
      foreach(var nub in this.WireNubs) {
        ObjectPool.Destroy(nub.gameObject);
      }

      this.WireNubs.Clear();

      this.graphicsKilled = true;
    }

    /// <summary>
    /// Press and drag are accepted without action; returning this keeps the mode active.
    /// </summary>
    public override EditModus HandlePointerDownEvent(int touchCount, Vector2 p1, Vector2 p2)
    {
      return this;
    }

    public override EditModus HandlePointerEvent(int touchCount, Vector2 p1, Vector2 p2)
    {
      return this;
    }

    public override EditModus HandlePointerUpEvent(int touchCount, Vector2 p1, Vector2 p2)
    {
      ProgrammingCanvasModus pcModus;

      // Outside the programming canvas mode the event is ignored and the mode stays.
      if(!AppManager.UIMainModus.IsInProgrammingCanvasMode(out pcModus)) {
        return this;
      }

      if(this.ignoreInput) {
        return this;
      }

      // A press on an input nub followed by a release wires to that nub's instruction. Otherwise
      // the release point is tested against instruction shapes.
      if(this.activeNub != null && this.pressStarted && this.activeNub.IsInput) {
        this.EndWire(activeNub.Instruction);
      }
      else {
        // Converts the screen point to world coordinates with the main camera, then collects every
        // collider on the InstructionShape layer at that point.
        Vector2 p = Camera.main.ScreenToWorldPoint(p1);
        var colliders = Physics2D.OverlapPointAll(p, this.layerMask);

        if(colliders != null) {
          for (int i = 0; i < colliders.Length; i++) {
            Collider2D coll = colliders[i];
            var container = coll.transform.gameObject.GetComponentInParent<BlockViewContainer>();

            // Only the first collider whose container holds an instruction the start can be wired
            // to is used; the loop stops after making one wire.
            if(container != null && this.WireStart.Instruction.CanBeWired(container.BlockView.Instruction, this.WireStart.IsInner)) {
              this.EndWire(container.BlockView.Instruction);
              break;
            }
          }
        }
      }

      // The mode finishes whether or not a wire was made. It returns the canvas's current modus,
      // because the pop itself happens on the next frame.
      this.FinishModus();
      return pcModus.EditModus.Modus;
    }

    /// <summary>
    /// Blocks further input, tears the graphics down at once, and defers the pop to the next frame
    /// through DoNextFrame. When OnPop runs later, it finds graphicsKilled already set.
    /// </summary>
    public void FinishModus()
    {
      this.ignoreInput = true;
      this.KillGraphics();
      ProgrammingCanvasModus pcModus;
      
      if(AppManager.UIMainModus.IsInProgrammingCanvasMode(out pcModus)) {
        AppManager.Instance.DoNextFrame(pcModus.EditModus.PopModus);
      }
    }

    void EndWire(Instruction target)
    {
      Instruction start = this.WireStart.Instruction;
      // Adds the start as a previous wire of the target, then records a ProgramDiffAction with the
      // ActionManager.
      target.AddPrevWire(start);

      ActionManager.Instance.RecordAction(ProgramDiffAction.Get());
    }

    public void OnNubPressed(WireNub nub)
    {
      // Marks the nub as pressed and pushes a DragCreateWireModus onto the canvas edit stack.
      // pressStarted lets the later pointer-up wire to this nub if it is an input nub.
      this.activeNub = nub;
      nub.EnablePressed(true);
      this.pressStarted = true;

      ProgrammingCanvasModus pc;
      AppManager.UIMainModus.IsInProgrammingCanvasMode(out pc);

      pc.EditModus.PushModus(new DragCreateWireModus());
    }

    public void OnNubEnter(WireNub nub)
    {
      this.activeNub = nub;
    }

    public void OnNubExit(WireNub nub)
    {
      // Clears the hovered nub, whichever nub was exited.
      this.activeNub = null;
    }
  }
}
