/*
 * Popup offering Cut, Copy, Delete and Select-to-end for the selection, or only Paste, depending
 * on Mode. Initialize must run before Start, because Start localizes the buttons by Mode, sizes
 * the popup from the visible labels, then fades and scales it in. Every click runs its action and
 * then removes the popup, which pops the copy-paste mode. If that mode is left some other way,
 * OnModeLeave removes the popup without popping again.
 */
using System.Linq;
using BlockDefs;
using Managers;
using Model;
using Modi;
using TMPro;
using UnityEngine;
using Views;

namespace UI.Dialogs
{
  public class CopyPastePopup : Popup
  {
    public enum PopupMode
    {
      Selected,
      CutCopy,
      Paste
    }

    public TextMeshProUGUI[]            Buttons;
    public ScopeView                    CallingScopeView;
    public CopyPasteModus               UiMode;
    CanvasView                          parentView;
    public CanvasView ParentView
    {
      get
      {
        return this.parentView;
      }
      set
      {
        this.parentView = value;
      }
    }

    public PopupMode Mode { get; set; }

    SelectionManager                    selectManager;

    private void Start()
    {
      Localize ();

      float width = 0;
      foreach (TextMeshProUGUI button in Buttons)
      {
        // Add padding to width to account for space between words.
        if (button.isActiveAndEnabled)
        {
          // Width adds each visible label's text width plus 18, then 14 in total; for example
          // labels 40 and 50 wide give 40+18+50+18+14 = 140.
          width += (button.GetSizeForString (button.text).x + 18f);
        }
      }

      width += 14f;

      RectTransform rectTransform = this.transform as RectTransform;
      rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);

      // Fade-in animation
      var cg = GetComponent<CanvasGroup>();
      cg.alpha = 0.0f;
      Go.to (cg, 0.2f, new GoTweenConfig ().floatProp ("alpha", 1, false).setEaseType (GoEaseType.CubicOut));

      // Scale animation
      transform.localScale = Vector3.one;
      // Go.from tweens from 0.8 scale up to the full scale set just above.
      Go.from (transform, 0.2f, new GoTweenConfig ().scale(Vector3.one * 0.8f, true).setEaseType (GoEaseType.CubicOut));
    }

    public void Initialize(PopupMode mode, CanvasView view, CopyPasteModus uiMode)
    {
      parentView = view;
      UiMode = uiMode;
      Mode = mode;
      selectManager = AppManager.Instance.SelectionManager;
      // When the mode transitions away, this handler removes the popup without touching the mode
      // stack.
      UiMode.TransitionAway += OnModeLeave;
    }

    void OnModeLeave()
    {
      Remove(false);
    }

    public void OnClick(int id)
    {
      if (Mode == PopupMode.CutCopy)
      {
        // Ids 0 to 3 follow the Buttons order set in Localize; any other id runs nothing but still
        // removes the popup.
        switch (id)
        {
        case 0:
          OnClickedCut ();
          break;
        case 1:
          OnClickedCopy ();
          break;
        case 2:
          OnClickedDelete ();
          break;
        case 3:
          OnClickedSelectEnd ();
          break;
        }
      }
      else if (Mode == PopupMode.Paste)
      {
        OnClickedPaste ();
      }


      Remove (true);
    }

    void OnClickedCut()
    {
      // Copy runs first, and the delete step then clears the selection.
      OnClickedCopy ();
      OnClickedDelete();
    }

    void OnClickedCopy()
    {
      AppManager.Instance.ClipboardManager.AddInstructionsFromSelection ();
    }

    void OnClickedDelete()
    {
      deleteViews(selectManager.Selection.ToArray ());
      selectManager.RemoveAll ();
    }

    void OnClickedSelectEnd()
    {
      // The cast expects a BlockView, which Localize checks before it shows this button. The loop
      // selects the popup's block and then each block reached through NextInstruction to the end
      // of the chain.
      var inst = (parentView as BlockView).Instruction;
      AppManager.Instance.SelectionManager.AddItem (inst.View);
      while (inst.NextInstruction != null)
      {
        inst = inst.NextInstruction;
        AppManager.Instance.SelectionManager.AddItem (inst.View);
      }
    }

    void OnClickedPaste()
    {
      if (CallingScopeView != null)
      {
        AppManager.Instance.ClipboardManager.Paste (this.transform, CallingScopeView);
      }
      else
      {
        AppManager.Instance.ClipboardManager.Paste (this.transform, null);
      }
    }

    void Remove(bool changemode = true)
    {
      if (changemode)
      {
        ProgrammingCanvasModus programmingUIMode;
        if (!AppManager.UIMainModus.IsInProgrammingCanvasMode (out programmingUIMode))
        {
          return;
        }

        // Pops only while a copy-paste mode is still on the edit stack.
        if (programmingUIMode.EditModus.ContainsModus (typeof(CopyPasteModus)))
        {
          programmingUIMode.EditModus.PopModus ();
        }
      }

      CanvasGroup cg = GetComponent<CanvasGroup> ();
      if (cg)
      {
        // Input is cut off at once, and the object is destroyed when the 0.2 s shrink to 0.1 scale
        // ends.
        cg.interactable = false;
        cg.blocksRaycasts = false;
        Go.to (cg, 0.2f, new GoTweenConfig().floatProp ("alpha", 0, false).setEaseType (GoEaseType.CubicOut));
      }

      Go.to (this.transform, 0.2f, new GoTweenConfig ().scale (Vector3.one * 0.1f, true).setEaseType (GoEaseType.CubicOut).onComplete (delegate(AbstractGoTween tween) {
        Destroy (gameObject);
      }));
    }

    /// <summary>
    /// Close uses changemode true, so it pops the copy-paste mode.
    /// </summary>
    public override void Close()
    {
      Remove ();
    }

    void Localize()
    {
      ILocalizationHelper locHelper = BuildConfigurationManager.Instance.LocalizationHelper;

      if (Mode == PopupMode.CutCopy)
      {
        Buttons [0].text = locHelper.LocalizedString ("MenuStrings.EditCut", new string[0]);
        Buttons [0].gameObject.SetActive (true);
        Buttons [1].text = locHelper.LocalizedString ("MenuStrings.EditCopy", new string[0]);
        Buttons [1].gameObject.SetActive (true);
        Buttons [2].text = locHelper.LocalizedString ("TabletStrings.EditMenuDelete", new string[0]);
        Buttons [2].gameObject.SetActive (true);
        Buttons [3].text = locHelper.LocalizedString ("TabletStrings.SelectBlock", new string[0]);
        // Select-to-end shows only for a block view that has a following instruction, with at most
        // one item selected.
        Buttons [3].gameObject.SetActive ((parentView is BlockView) 
          && (parentView as BlockView).Instruction.NextInstruction != null 
          && !(selectManager.Count > 1));

      }
      else if (Mode == PopupMode.Paste)
      {
        Buttons [0].text = locHelper.LocalizedString ("MenuStrings.EditPaste", new string[0]);
        Buttons [0].gameObject.SetActive (true);
        Buttons [1].gameObject.SetActive (false);
        Buttons [2].gameObject.SetActive (false);
        Buttons [3].gameObject.SetActive (false);
      }
    }

    void deleteView(CanvasView view)
    {
      deleteViews (new CanvasView[]{ view });

    }

    void deleteViews(CanvasView[] views)
    {
      foreach (CanvasView view in views)
      {
        if (view is BlockView)
        {
          // Block views are unsnapped from their neighbours before they are destroyed.
          view.DragAndDrop.Unsnap ();
          (view as BlockView).Snap = null;
        }
        Destroy (view.Transform().gameObject);
      }

      // The undo snapshot waits one frame because Unity applies Destroy at the end of the current
      // frame.
      AppManager.Instance.DoNextFrame (() => {
        Undo.ActionManager.Instance.RecordAction(Undo.ProgramDiffAction.Get());
      });
    }
  }
}
