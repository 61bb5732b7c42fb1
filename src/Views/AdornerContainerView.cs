/*
 * Hosts one or more adorner panels in a popup container attached to the edge of a parameter view,
 * and handles placing, sizing, showing, switching and closing that popup. Initialize creates the
 * adorner list and history stack, so it must run before AddAdorner; the first adorner added
 * becomes current and sets the container's size. On the first LateUpdate after creation the
 * container fades and scales in, optionally after a camera tween that makes room on the
 * programming canvas. SwitchToAdorner and DrillOut move between adorners through a history stack.
 * Closing reports the current adorner's raw value to the destroy callback.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using LEGO.WelraLor.Logger;
using Managers;

namespace Views
{
  public class AdornerContainerView : MonoBehaviour
  {
    /// <summary>
    /// Set by SetDestroyEvent, which replaces any earlier handler; DestroyAndNotify invokes it once
    /// with the current adorner's raw value and then clears it.
    /// </summary>
    private Action<object, AdornerContainerView> onDestroyed;
    /// <summary>
    /// Invoked by valueChanged and cleared when the container is destroyed.
    /// </summary>
    private Action<object, AdornerContainerView> onValueChange;

    /* Object Properties */
    private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Starts at width 100 and height 0; AddAdorner only grows it, to the largest MinWidth and
    /// MinHeight of the adorners added.
    /// </summary>
    private Vector2 minSize = new Vector2(100.0f, 0.0f);

    private SpriteManager spriteManager;
    public RectTransform AdornerArea;
    public RectTransform Triangle;
    public RectTransform VisibleArea;
    public TextMeshProUGUI ParameterTitle;
    public Button HelpButton;
    public Button ContextualButton;
    public Button BackButton;
    public RectTransform ParameterViewTransform { get; set; }

    /* Border Properties */
    public float Border
    {
      // The setter stores minus twice the border on both axes, e.g. Border 5 gives sizeDelta (-10,
      // -10); the getter reads only x and halves it back to 5.
      get { return -VisibleArea.sizeDelta.x * 0.5f; }
      set { VisibleArea.sizeDelta = new Vector2(value * -2.0f, value * -2.0f); }
    }

    /* Adorner Properties */
    private bool wasCreatedThisFrame = true;
    public BaseAdorner CurrentAdorner { get; private set; }
    public List<BaseAdorner> Adorners { get; private set; }
    /// <summary>
    /// Adorners left through SwitchToAdorner with pushToHistoryStack; DrillOut pops them.
    /// </summary>
    private Stack<BaseAdorner> adornerHistory;
    /// <summary>
    /// Index into Adorners of the visible adorner; it starts at 0, which is the first adorner
    /// AddAdorner makes current.
    /// </summary>
    private int currentAdornerIndex;

    public Vector2 MinSize { get { return minSize; } }

    /// <summary>
    /// ProgrammingCanvas asks the content size manager for room before showing and switching;
    /// Screen shifts the container back inside the canvas in Reposition; No does neither.
    /// </summary>
    public enum AdjustPosition
    {
      No,
      ProgrammingCanvas,
      Screen
    }

    public AdjustPosition adjustPosition = AdjustPosition.ProgrammingCanvas;

    private Model.AdornerSpawnDirection pivotDirection = Model.AdornerSpawnDirection.Up;

    /// <summary>
    /// Assigning a direction repositions at once, so ParameterViewTransform must already be set.
    /// </summary>
    public Model.AdornerSpawnDirection PivotDirection
    {
      get
      {
        return pivotDirection;
      }
      set
      {
        pivotDirection = value;
        Reposition();
      }
    }

    /// <summary>
    /// GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so each case picks
    /// the two corners of one edge of the parameter view. For example, Up uses corners 1 and 2, the
    /// top edge, with a bottom-centre pivot so the container sits above it.
    /// </summary>
    public void Reposition()
    {
      RectTransform rt = transform as RectTransform;
      // These defaults keep corners 0 and 3 and leave the pivot unchanged for any direction
      // without a case.
      int CornerIndex1 = 0;
      int CornerIndex2 = 3;
      Vector2 HelpersOffset = Vector2.zero;
      switch (pivotDirection)
      {
        // Controls outside the programming canvas and the available-bricks list (which BrickList
        // already turns to Left where it would pass the screen's edge) open the same way.
        case Model.AdornerSpawnDirection.Down:
        case Model.AdornerSpawnDirection.DownWorld:
        case Model.AdornerSpawnDirection.AvailibleBricksOverflow:
          rt.pivot = new Vector2(0.5f, 1.0f);
          Triangle.localRotation = new Quaternion() { eulerAngles = new Vector3(0.0f, 0.0f, 0) };
          // Offset of the triangle from the pivot point it is anchored to at the end.
          HelpersOffset = new Vector2(0f, -0.5f);
          CornerIndex1 = 0;
          CornerIndex2 = 3;
          break;
        case Model.AdornerSpawnDirection.Up:
        case Model.AdornerSpawnDirection.UpWorld:
          rt.pivot = new Vector2(0.5f, 0.0f);
          Triangle.localRotation = new Quaternion() { eulerAngles = new Vector3(0.0f, 0.0f, 180.0f) };
          HelpersOffset = new Vector2(0f, 0.5f);
          CornerIndex1 = 1;
          CornerIndex2 = 2;
          break;
        case Model.AdornerSpawnDirection.Right:
          rt.pivot = new Vector2(0.0f, 0.5f);
          Triangle.localRotation = new Quaternion() { eulerAngles = new Vector3(0.0f, 0.0f, 90) };
          HelpersOffset = new Vector2(0.5f, 0f);
          CornerIndex1 = 2;
          CornerIndex2 = 3;
          break;
        case Model.AdornerSpawnDirection.Left:
          rt.pivot = new Vector2(1.0f, 0.5f);
          Triangle.localRotation = new Quaternion() { eulerAngles = new Vector3(0.0f, 0.0f, 270.0f) };
          HelpersOffset = new Vector2(-0.5f, 0f);
          CornerIndex1 = 0;
          CornerIndex2 = 1;
          break;
      }

      Vector3[] corners = new Vector3[4];
      // Needs ParameterViewTransform to be set; the midpoint of the chosen corners is the attach
      // point.
      ParameterViewTransform.GetWorldCorners(corners);
      RectTransform prc = AppManager.Instance.GUIManager.AdornerCanvas.transform as RectTransform;
      // The world midpoint is converted into the adorner canvas's local space and rounded to whole
      // units, e.g. (120.4, -33.6) becomes (120, -34).
      Vector3 localPosition = prc.InverseTransformPoint((corners[CornerIndex1] + corners[CornerIndex2]) / 2.0f);
      localPosition.z = 0.0f;
      localPosition.x = Mathf.Round(localPosition.x);
      localPosition.y = Mathf.Round(localPosition.y);
      transform.localPosition = localPosition;

      // Only two edges are corrected. If offsetMin.y is -12, the container moves up 12 and the
      // triangle moves down 12. If offsetMax.x is 530 on a canvas 1000 wide, the container moves
      // left 30 and the triangle right 30. Either way the triangle keeps pointing at the same
      // spot.
      if (adjustPosition == AdjustPosition.Screen)
      {
        Vector2 anchoredPosition = rt.anchoredPosition;
        Vector2 helpersOffsetCopy = HelpersOffset;
        if (rt.offsetMin.y < 0)
        {
          float valueToAdd = Mathf.Abs(rt.offsetMin.y);
          anchoredPosition.y += valueToAdd;
          helpersOffsetCopy.y -= valueToAdd;
        }

        float halfWidth = prc.rect.width * 0.5f;
        if (rt.offsetMax.x > halfWidth)
        {
          float valueToSubtract = Mathf.Abs(rt.offsetMax.x - halfWidth);
          anchoredPosition.x -= valueToSubtract;
          helpersOffsetCopy.x += valueToSubtract;
        }

        rt.anchoredPosition = anchoredPosition;
        HelpersOffset = helpersOffsetCopy;
      }

      // Anchoring the triangle at the pivot keeps it on the edge that faces the parameter view.
      Triangle.anchorMin = rt.pivot;
      Triangle.anchorMax = Triangle.anchorMin;
      Triangle.anchoredPosition = HelpersOffset;
    }

    /// <summary>
    /// Leaves the container transparent and the contextual button hidden until AnimateShow and
    /// EnableSliderDialPadToggleButton. It also marks the container as new so the first LateUpdate
    /// shows it.
    /// </summary>
    public void Initialize()
    {
      Adorners = new List<BaseAdorner>();
      adornerHistory = new Stack<BaseAdorner>();
      this.spriteManager = Managers.AppManager.Instance.SpriteManager;
      HelpButton.gameObject.SetActive(true);
      HelpButton.onClick.AddListener(OnHelpButtonClicked);
      ContextualButton.onClick.AddListener(SwitchToNextAdorner);

      GetComponent<CanvasGroup>().alpha = 0f;
      ContextualButton.enabled = false;
      ContextualButton.GetComponent<Image>().enabled = false;
      ContentSizeManager = AppManager.Instance.CanvasContentSizeManager;
      wasCreatedThisFrame = true;
    }

    /// <summary>
    /// Shows help for whichever adorner is current at click time.
    /// </summary>
    private void OnHelpButtonClicked()
    {
      
      ContextHelp contextHelp = new ContextHelp(CurrentAdorner);
      contextHelp.DisplayHelp();
    }

    private void Update()
    {
      // Escape is ignored while any dialog is open. In parameter edit mode it pops that mode
      // instead of closing the container.
      if (Input.GetKeyDown(KeyCode.Escape) && 0 == AppManager.Instance.GUIManager.ActiveDialogs.Length)
      {
        Modi.ProgrammingCanvasModus progMod;
        if (AppManager.UIMainModus.IsInProgrammingCanvasMode(out progMod) && progMod.EditModus.Modus is Modi.ParameterEditModus)
        {
          progMod.EditModus.PopModus();
        } 
        else 
        {
          DestroySelf();
        }
      }
    }

    /// <summary>
    /// Runs after this frame's Update calls, so adorners added during the creation frame already
    /// set the size before the show. On the programming canvas the show waits for the camera tween
    /// when MoveCameraForAdorner reports one.
    /// </summary>
    private void LateUpdate()
    {
      if (wasCreatedThisFrame)
      {
        wasCreatedThisFrame = false;
        AbstractGoTween t = null;
        if (adjustPosition == AdjustPosition.ProgrammingCanvas)
        {
          bool moveCamera = MoveCameraForAdorner(ref t);
          if (!moveCamera)
          {
            Show();
          }
          else
          {
            Show(t);
          }
        }
        else
        {
          Show();
        }
      }
    }

    /// <summary>
    /// With no tween the show starts now; otherwise it starts from the tween's completion handler.
    /// </summary>
    public void Show(AbstractGoTween t = null)
    {
      if (t == null)
      {
        AnimateShow();
      }
      else
      {
        t.setOnCompleteHandler(tween =>
        {
          AnimateShow();
        });
      }
    }

    /// <summary>
    /// Fades alpha from 0 to 1 and scales from 0.8 to 1 over 0.2 seconds. Reposition runs before
    /// and after the scale tween so the final placement uses the full-size rect.
    /// </summary>
    private void AnimateShow()
    {
      Reposition();
      CanvasGroup cg = GetComponent<CanvasGroup>();
      cg.alpha = 0.0f;
      Go.to(cg, 0.2f, new GoTweenConfig().floatProp("alpha", 1.0f).setEaseType(GoEaseType.CubicOut));
      transform.localScale = Vector3.one;
      Go.from(transform, 0.2f, new GoTweenConfig().scale(Vector3.one * 0.8f, true).setEaseType(GoEaseType.CubicOut).onComplete(tween =>
      {
        Reposition();
      }));
    }

    /// <summary>
    /// With instant set, the popup is destroyed and the callback fires at once. Otherwise input is
    /// cut off at once, so it takes no clicks during the 0.2 second fade and shrink to 0.2 scale.
    /// Without a CanvasGroup only the scale animates.
    /// </summary>
    public void DestroySelf(bool instant = false)
    {
      if (instant)
      {
        DestroyAndNotify();
        return;
      }
      CanvasGroup cg = GetComponent<CanvasGroup>();
      if (cg)
      {
        cg.interactable = false;
        cg.blocksRaycasts = false;
        Go.to(cg, 0.2f, new GoTweenConfig().floatProp("alpha", 0.0f).setEaseType(GoEaseType.CubicOut));
      }
      Go.to(transform, 0.2f, new GoTweenConfig().scale(Vector3.one * 0.2f, true).setEaseType(GoEaseType.CubicOut).onComplete(tween =>
      {
        DestroyAndNotify();
      }));
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so CurrentAdorner can still be read after it.
    /// Clearing both callbacks means a later call notifies nobody, but CurrentAdorner must be
    /// non-null whenever a destroy handler is set.
    /// </summary>
    private void DestroyAndNotify()
    {
      Destroy(gameObject);
      if (onDestroyed != null)
      {
        onDestroyed(CurrentAdorner.IAdornable.RawValue, this);
      }
      onDestroyed = null;
      onValueChange = null;
    }

    /// <summary>
    /// Does nothing when no change handler is set.
    /// </summary>
    public void valueChanged()
    {
      if (onValueChange != null)
      {
        onValueChange(CurrentAdorner.IAdornable.RawValue, this);
      }
    }

    /// <summary>
    /// Reparents the adorner into AdornerArea at the origin with unit scale. The title text and
    /// width are set from every added adorner, so after several adds they show the last one while
    /// the first stays current. The title width is computed before minSize grows. Example for
    /// minSize: (100, 0) with MinWidth 180 and MinHeight 60 becomes (180, 60).
    /// </summary>
    public void AddAdorner(BaseAdorner adorner)
    {
      RectTransform rt = adorner.transform as RectTransform;
      rt.SetParent(AdornerArea);
      rt.anchoredPosition3D = Vector3.zero;
      rt.localScale = Vector3.one;

      ParameterTitle.text = adorner.Title;
      float min = GetMinWidthForTitle(adorner.Title);

      AdornerLayoutParams layoutParams = adorner.LayoutParams;
      minSize = new Vector2(Mathf.Max(layoutParams.MinWidth, minSize.x), Mathf.Max(layoutParams.MinHeight, minSize.y));

      ParameterTitle.rectTransform.sizeDelta = new Vector2(min, ParameterTitle.rectTransform.sizeDelta.y);

      Adorners.Add(adorner);
      // Only the first adorner becomes current and sizes the container. Later ones stay active but
      // get alpha 0 and no input through their CanvasGroup.
      if (Adorners.Count == 1)
      {
        CurrentAdorner = adorner;
        Resize(layoutParams);
        adorner.gameObject.SetActive(true);
        ConnectHelpAdorner connectHelpAdorner = CurrentAdorner as ConnectHelpAdorner;
        if (connectHelpAdorner != null && adjustPosition == AdjustPosition.ProgrammingCanvas)
        {
          connectHelpAdorner.OnInitCompleted = OnConnectHelpAdornerInitCompleted;
          // Postpones the first show until the connect-help adorner reports that its init is
          // complete.
          wasCreatedThisFrame = false;
        }
      }
      else
      {
        CanvasGroup cg = adorner.GetComponent<CanvasGroup>();
        cg.alpha = 0f;
        cg.interactable = false;
        cg.blocksRaycasts = false;
      }
    }

    private void OnConnectHelpAdornerInitCompleted()
    {
      wasCreatedThisFrame = true;
    }

    /// <summary>
    /// Applies the same padding as Resize but clamps only the width, to minSize.x. The padding is
    /// twice the border plus how much AdornerArea is inset, e.g. Border 4 and AdornerArea sizeDelta
    /// (-10, -40) give (18, 48).
    /// </summary>
    private void TemporaryResize(Vector2 targetSize)
    {
      RectTransform rt = transform as RectTransform;
      Vector2 sizeDiff = AdornerArea.sizeDelta;
      float diffW = -sizeDiff.x;
      float diffH = -AdornerArea.sizeDelta.y;
      Vector2 sizeOff = new Vector2(this.Border * 2.0f + diffW, this.Border * 2.0f + diffH);

      targetSize.x = Mathf.Max(targetSize.x, minSize.x);

      targetSize += sizeOff;
      rt.sizeDelta = targetSize;
    }

    /// <summary>
    /// Latest size tween; a new Resize during it replaces it with a tween over the remaining time.
    /// </summary>
    AbstractGoTween resizeTween;

    /// <summary>
    /// The preferred size is raised to the minimum (minSize and the title width) and then capped at
    /// the maximum, so the maximum wins when they conflict. For example, preferred (80, 300),
    /// minSize (100, 0), title width 140 and MaxHeight 250 give (140, 250) before padding. With
    /// time 0 and no running tween the size jumps at once.
    /// </summary>
    public void Resize(AdornerLayoutParams LayoutParams, float time = 0.0f)
    {
      Vector2 targetSize = LayoutParams.PreferredSize;

      RectTransform rt = transform as RectTransform;
      Vector2 sizeDiff = AdornerArea.sizeDelta;
      float diffW = -sizeDiff.x;
      float diffH = -AdornerArea.sizeDelta.y;
      Vector2 sizeOff = new Vector2(this.Border * 2.0f + diffW, this.Border * 2.0f + diffH);
      targetSize.x = Mathf.Max(targetSize.x, minSize.x, GetMinWidthForTitle());
      targetSize.y = Mathf.Max(targetSize.y, minSize.y);
      targetSize.x = Mathf.Min(targetSize.x, LayoutParams.MaxWidth);
      targetSize.y = Mathf.Min(targetSize.y, LayoutParams.MaxHeight);

      targetSize += sizeOff;

      bool alreadyTweening = resizeTween != null && resizeTween.state == GoTweenState.Running;

      if (time == 0.0f && !alreadyTweening)
      {
        rt.sizeDelta = targetSize;
      }
      else
      {
        // A running tween is replaced by one toward the new target over its remaining time, so a
        // resize that arrives mid-tween does not restart the full duration.
        if (alreadyTweening)
        {
          // calculate remaining time 
          time = resizeTween.totalDuration - resizeTween.totalElapsedTime;
          resizeTween.destroy();
        }

        resizeTween = Go.to(rt, time, new GoTweenConfig().vector2Prop("sizeDelta", targetSize).setEaseType(GoEaseType.QuadOut));
        resizeTween.play();
      }
      rt.localScale = Vector3.one;
    }

    /// <summary>
    /// Wraps around, e.g. with 3 adorners index 2 goes to 0. The switch updates currentAdornerIndex
    /// synchronously, so the icon shows the adorner after the new one. With 2 adorners at index 0,
    /// the switch goes to 1 and the icon shows adorner 0. This does not push history.
    /// </summary>
    public void SwitchToNextAdorner()
    {
      if (Adorners.Count <= 1) return;
      int targetIndex = (currentAdornerIndex + 1) % Adorners.Count;
      SwitchToAdorner(Adorners[targetIndex], 0.2f, true, false, AdornerContainerAnimation.Fade);
      ContextualButton.image.sprite = GetAdornerIcon((currentAdornerIndex + 1) % Adorners.Count);
    }

    private int GetAdornerIndex(BaseAdorner adorner)
    {
      return Adorners.IndexOf(adorner);
    }

    /// <summary>
    /// During the creation frame it resizes and swaps instantly, ignoring animation and history.
    /// Otherwise it measures the target's world rect and may ask for canvas room; when a camera
    /// tween starts, Reposition runs on each of its updates so the container follows.
    /// </summary>
    public void SwitchToAdorner(BaseAdorner target, float time = 0.2f, bool doResize = false, bool pushToHistoryStack = false, AdornerContainerAnimation animation = AdornerContainerAnimation.None)
    {
      CurrentAdorner = target;
      target.gameObject.SetActive(true);

      if (wasCreatedThisFrame)
      {
        Resize(target.LayoutParams);
        SwitchToAdornerNoAnimation(target);
        return;
      }

      if (pushToHistoryStack)
      {
        // Pushes the adorner at currentAdornerIndex, since CurrentAdorner already points at the
        // target. The back button is shown and the contextual button hidden.
        adornerHistory.Push(Adorners[currentAdornerIndex]);
        BackButton.enabled = true;
        BackButton.GetComponent<Image>().enabled = true;
        ContextualButton.enabled = false;
        ContextualButton.GetComponent<Image>().enabled = false;
      }
      RectTransform rt = transform as RectTransform;
      Vector2 prevSize = rt.sizeDelta;

      // Resizes only long enough to read the world corners and restores the size in the same
      // frame, before anything is drawn at the interim size.
      TemporaryResize((target.transform as RectTransform).rect.size);
      Vector3[] corners = new Vector3[4];
      rt.GetWorldCorners(corners);
      Rect targetSize = Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
      rt.sizeDelta = prevSize;

      AbstractGoTween t = null;
      if (adjustPosition == AdjustPosition.ProgrammingCanvas && ContentSizeManager.EnsureSpaceForRect(targetSize, ref t))
      {
        DoSwitchToAdorner(target, time, doResize, animation);

        t.setOnUpdateHandler(tween =>
        {
          Reposition();
        });
      }
      else
      {
        DoSwitchToAdorner(target, time, doResize, animation);
      }
    }

    /// <summary>
    /// Unregisters the outgoing adorner's callbacks and registers the incoming one's when they are
    /// IEfUpValuesAdorner, before the visual switch starts. The None animation sets time to 0, so a
    /// requested resize is instant too.
    /// </summary>
    private void DoSwitchToAdorner(BaseAdorner target, float time, bool doResize, AdornerContainerAnimation animation)
    {

      if (Adorners[currentAdornerIndex] is Views.Adorners.IEfUpValuesAdorner)
      {
        (Adorners[currentAdornerIndex] as Views.Adorners.IEfUpValuesAdorner).UnregisterCallback();
      }

      if (target is Views.Adorners.IEfUpValuesAdorner)
      {
        (target as Views.Adorners.IEfUpValuesAdorner).RegisterCallback();
      }
      target.OnSwitchToAdorner();

      target.gameObject.SetActive(true);

      switch (animation)
      {
        case AdornerContainerAnimation.None:
          SwitchToAdornerNoAnimation(target);
          time = 0.0f;
          break;
        case AdornerContainerAnimation.Fade:
          FadeToAdorner(target, time);
          break;
        case AdornerContainerAnimation.SwipeLeft:
          SwipeLeftToAdorner(target, time);
          break;
        case AdornerContainerAnimation.SwipeRight:
          SwipeRightToAdorner(target, time);
          break;
      }

      ParameterTitle.text = target.Title;
      // The title width is recomputed from the new text, at least minSize.x.
      ParameterTitle.rectTransform.sizeDelta = new Vector2(GetMinWidthForTitle(), ParameterTitle.rectTransform.sizeDelta.y);

      if (doResize)
      {
        Resize(target.LayoutParams, time);
      }
    }

    /// <summary>
    /// Swaps input and alpha instantly through the two CanvasGroups; the old adorner's GameObject
    /// stays active.
    /// </summary>
    private void SwitchToAdornerNoAnimation(BaseAdorner target)
    {
      int targetIndex = GetAdornerIndex(target);

      // Disable the old adorner
      CanvasGroup cg = Adorners[currentAdornerIndex].GetComponent<CanvasGroup>();
      cg.interactable = false;
      cg.blocksRaycasts = false;
      cg.alpha = 0f;

      // Enable our new adorner
      cg = target.GetComponent<CanvasGroup>();
      cg.interactable = true;
      cg.blocksRaycasts = true;
      cg.alpha = 1f;

      // Store the old index
      int oldAdornerIndex = currentAdornerIndex;

      // Update the index
      currentAdornerIndex = targetIndex;

      // Clean up the old adorner
      DisableOldAdorner(oldAdornerIndex);
    }

    /// <summary>
    /// Input moves to the new adorner at once, and currentAdornerIndex changes before the fades
    /// finish. Both fades run for the same time.
    /// </summary>
    private void FadeToAdorner(BaseAdorner target, float time = 0.2f)
    {
      int targetIndex = GetAdornerIndex(target);

      // Store the old index
      int oldAdornerIndex = currentAdornerIndex;

      // Fade out the old adorner
      CanvasGroup cg = Adorners[currentAdornerIndex].GetComponent<CanvasGroup>();
      cg.interactable = false;
      cg.blocksRaycasts = false;
      Go.to(cg, time, new GoTweenConfig().floatProp("alpha", 0.0f).onComplete(tween =>
      {
        DisableOldAdorner(oldAdornerIndex);
      }));

      // Fade in the new adorner
      cg = target.GetComponent<CanvasGroup>();
      Go.to(cg, time, new GoTweenConfig().floatProp("alpha", 1.0f));
      cg.interactable = true;
      cg.blocksRaycasts = true;

      // Update the index
      currentAdornerIndex = targetIndex;
    }

    /// <summary>
    /// The old adorner fades and slides left by its own width while the new one slides in from the
    /// right. Reposition runs on each fade update. The title is cloned; the original fades and
    /// slides out and is then destroyed, and the clone becomes ParameterTitle. DoSwitchToAdorner
    /// sets the new text on the clone after this returns.
    /// </summary>
    private void SwipeLeftToAdorner(BaseAdorner target, float time = 0.2f)
    {
      int targetIndex = GetAdornerIndex(target);

      // Store the old index
      int oldAdornerIndex = currentAdornerIndex;

      // Move the current adorner out to the left
      RectTransform rt = Adorners[currentAdornerIndex].transform as RectTransform;
      CanvasGroup cg = rt.GetComponent<CanvasGroup>();
      cg.interactable = false;
      cg.blocksRaycasts = false;
      Go.to(cg, time, new GoTweenConfig().floatProp("alpha", 0.0f).onUpdate(tween =>
      {
        Reposition();
      }).onComplete(tween =>
      {
        DisableOldAdorner(oldAdornerIndex);
      }));

      Go.to(rt, time, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(-rt.rect.width, 0)));

      // Move the new adorner in from the right
      rt = this.Adorners[targetIndex].transform as RectTransform;
      cg = rt.GetComponent<CanvasGroup>();
      Go.to(cg, time, new GoTweenConfig().floatProp("alpha", 1.0f));
      rt.anchoredPosition = Vector2.zero;
      Go.from(rt, time, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(rt.rect.width, 0)));
      cg.interactable = true;
      cg.blocksRaycasts = true;

      // Update the title by fading in/out
      GameObject oldTitleGo = Instantiate(ParameterTitle.gameObject);
      RectTransform newTitleRt = oldTitleGo.transform as RectTransform;
      RectTransform oldTitleRt = ParameterTitle.transform as RectTransform;
      newTitleRt.SetParent(oldTitleRt.parent);
      newTitleRt.localScale = oldTitleRt.localScale;
      newTitleRt.anchoredPosition3D = Vector3.zero;

      Color endColor = ParameterTitle.color;
      Color oldColor = new Color(endColor.r, endColor.g, endColor.b, endColor.a);
      endColor.a = 0f;

      // Any earlier title flow is finished and removed first, so quick repeated swipes do not
      // stack title tweens.
      if (titleTweenGroup != null)
      {
        if (titleTweenGroup.state == GoTweenState.Running)
        {
          titleTweenGroup.complete();
        }
        titleTweenGroup.destroy();
      }

      titleTweenGroup = new GoTweenFlow();
      // The old title fades out during the first half; tw3 fades the clone in during the second
      // half through its delay.
      GoTween tw1 = Go.to(ParameterTitle, time * 0.5f,
        new GoTweenConfig().colorProp("color", endColor));
      GoTween tw2 = Go.to(oldTitleRt, time, new GoTweenConfig().vector2Prop("anchoredPosition",
          new Vector2(-oldTitleRt.rect.width, 0f)).onComplete(tween =>
          {
            Destroy(oldTitleRt.gameObject);
          }));

      ParameterTitle = oldTitleGo.GetComponent<TextMeshProUGUI>();
      ParameterTitle.color = endColor;
      GoTween tw3 = Go.to(ParameterTitle, time * 0.5f,
        new GoTweenConfig().colorProp("color", oldColor).setDelay(time * 0.5f));
      GoTween tw4 = Go.from(newTitleRt, time, new GoTweenConfig().vector2Prop("anchoredPosition",
      new Vector2(newTitleRt.rect.width, 0f)));

      // All four tweens start at time 0 in the flow; only tw3's own delay staggers them.
      titleTweenGroup.insert(0, tw1).insert(0, tw3).insert(0, tw2).insert(0, tw4);

      titleTweenGroup.autoRemoveOnComplete = true;
      titleTweenGroup.play();

      // Update the index
      currentAdornerIndex = targetIndex;
    }

    /// <summary>
    /// Mirror of SwipeLeftToAdorner: the old adorner and title leave to the right, and the new ones
    /// enter from the left.
    /// </summary>
    private void SwipeRightToAdorner(BaseAdorner target, float time = 0.2f)
    {
      int targetIndex = GetAdornerIndex(target);

      // Store the old index
      int oldAdornerIndex = currentAdornerIndex;

      // Move the current adorner out to the right
      RectTransform rt = Adorners[currentAdornerIndex].transform as RectTransform;
      CanvasGroup cg = rt.GetComponent<CanvasGroup>();
      cg.interactable = false;
      cg.blocksRaycasts = false;
      Go.to(cg, time, new GoTweenConfig().floatProp("alpha", 0.0f).onUpdate(tween =>
      {
        Reposition();
      }).onComplete(tween =>
      {
        DisableOldAdorner(oldAdornerIndex);
      }));
      Go.to(rt, time, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(rt.rect.width, 0)));

      // Move the new adorner in from the left
      rt = target.transform as RectTransform;
      cg = rt.GetComponent<CanvasGroup>();
      Go.to(cg, time, new GoTweenConfig().floatProp("alpha", 1.0f));
      rt.anchoredPosition = Vector2.zero;
      Go.from(rt, time, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(-rt.rect.width, 0)));
      cg.interactable = true;
      cg.blocksRaycasts = true;

      // Update the title by fading in/out
      GameObject oldTitleGo = Instantiate(ParameterTitle.gameObject);
      RectTransform newTitleRt = oldTitleGo.transform as RectTransform;
      RectTransform oldTitleRt = ParameterTitle.transform as RectTransform;
      newTitleRt.SetParent(oldTitleRt.parent);
      newTitleRt.localScale = oldTitleRt.localScale;
      newTitleRt.anchoredPosition3D = Vector3.zero;

      Color endColor = ParameterTitle.color;
      Color oldColor = new Color(endColor.r, endColor.g, endColor.b, endColor.a);
      endColor.a = 0f;

      if (titleTweenGroup != null)
      {
        if (titleTweenGroup.state == GoTweenState.Running)
        {
          titleTweenGroup.complete();
        }
        titleTweenGroup.destroy();
      }

      titleTweenGroup = new GoTweenFlow();
      GoTween tw1 = Go.to(ParameterTitle, time * 0.5f,
        new GoTweenConfig().colorProp("color", endColor));
      GoTween tw2 = Go.to(oldTitleRt, time, new GoTweenConfig().vector2Prop("anchoredPosition",
          new Vector2(oldTitleRt.rect.width, 0f)).onComplete(tween =>
          {
            Destroy(oldTitleRt.gameObject);
          }));

      ParameterTitle = oldTitleGo.GetComponent<TextMeshProUGUI>();
      ParameterTitle.color = endColor;
      GoTween tw3 = Go.to(ParameterTitle, time * 0.5f,
        new GoTweenConfig().colorProp("color", oldColor).setDelay(time * 0.5f));
      GoTween tw4 = Go.from(newTitleRt, time, new GoTweenConfig().vector2Prop("anchoredPosition",
      new Vector2(-newTitleRt.rect.width, 0f)));

      titleTweenGroup.insert(0, tw1).insert(0, tw3).insert(0, tw2).insert(0, tw4);

      titleTweenGroup.autoRemoveOnComplete = true;
      titleTweenGroup.play();

      // Update the index
      currentAdornerIndex = targetIndex;
    }

    private void DisableOldAdorner(int oldAdornerIndex)
    {
      if (oldAdornerIndex == currentAdornerIndex) return;
    }

    /// <summary>
    /// Shows the contextual toggle and removes the back button. Its icon comes from index 1, the
    /// second adorner, which matches the first adorner being current.
    /// </summary>
    public void EnableSliderDialPadToggleButton()
    {
      ContextualButton.enabled = true;
      ContextualButton.GetComponent<Image>().enabled = true;
      BackButton.gameObject.SetActive(false);
      if (Adorners.Count > 1)
      {
        ContextualButton.image.sprite = GetAdornerIcon(1);
      }
    }

    /// <summary>
    /// The index wraps modulo the count; callers pass it only when more than one adorner exists.
    /// DialPad gets the keypad icon, Slider and both BrickDisplay types the slider icon, and any
    /// other type null.
    /// </summary>
    private Sprite GetAdornerIcon(int index)
    {
      index %= Adorners.Count;
      var adorner = Adorners[index];
      Sprite spriteIndex = null;
      switch (adorner.AdornerType)
      {
        case Model.AdornerType.DialPad:
          spriteIndex = spriteManager.Load("Icon_Keypad_White");
          break;
        case Model.AdornerType.Slider:
        case Model.AdornerType.BrickDisplayX:
        case Model.AdornerType.BrickDisplayY:
          spriteIndex = spriteManager.Load("Icon_Slider_White");
          break;
      }
      return spriteIndex;
    }

    /// <summary>
    /// Pops the previous adorner and swipes right to it without pushing history. It resizes only
    /// when leaving a ConnectHelp adorner. The back button hides once history is empty. With empty
    /// history it only logs an error.
    /// </summary>
    public void DrillOut()
    {
      if (adornerHistory.Count > 0)
      {
        BaseAdorner target = adornerHistory.Pop();
        bool conditionalAdorner = (CurrentAdorner.AdornerType == Model.AdornerType.ConnectHelp);
        bool doResize = conditionalAdorner;
        SwitchToAdorner(target, 0.2f, doResize, false, AdornerContainerAnimation.SwipeRight);

        if (adornerHistory.Count == 0)
        {
          BackButton.enabled = false;
          BackButton.GetComponent<Image>().enabled = false;
        }
      }
      else
      {
        logger.Error("Attempting to drill out of an adorner when there is nothing in the container's history (already at top level). THIS SILENTLY FAILS!");
      }
    }

    private CanvasContentSizeManager ContentSizeManager;
    private GoTweenFlow titleTweenGroup;

    /// <summary>
    /// Builds the world rect from the bottom-left and top-right corners and returns the manager's
    /// answer, which also decides whether t holds a tween.
    /// </summary>
    private bool MoveCameraForAdorner(ref AbstractGoTween t)
    {
      Vector3[] corners = new Vector3[4];
      (transform as RectTransform).GetWorldCorners(corners);
      Rect targetSize = Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
      return ContentSizeManager.EnsureSpaceForRect(targetSize, ref t);
    }

    public float GetMinWidthForTitle()
    {
      return GetMinWidthForTitle(ParameterTitle.text);
    }

    /// <summary>
    /// Text width plus the horizontal insets of the title's parent plus 10, at least minSize.x. For
    /// example, text 120 and insets 8 and 8 give 146; with minSize.x 100 the result stays 146.
    /// </summary>
    public float GetMinWidthForTitle(string title)
    {
      float min = ParameterTitle.GetWidthForString(title);
      RectTransform crt = ParameterTitle.transform.parent as RectTransform;
      min += Mathf.Abs(crt.offsetMax.x) + Mathf.Abs(crt.offsetMin.x) + 10;
      return Mathf.Max(minSize.x, min);
    }

    /// <summary>
    /// A click outside the container closes it with the animation.
    /// </summary>
    public void DestroyOnBackgroundClick()
    {
      AppManager.Instance.GUIManager.BlockInputBehindTransform(transform as RectTransform, () =>
      {
        DestroySelf();
      });
    }

    public void SetDestroyEvent(Action<object, AdornerContainerView> onDestroyed)
    {
      this.onDestroyed = onDestroyed;
    }

    public void SetChangeEvent(Action<object, AdornerContainerView> onValueChange)
    {
      this.onValueChange = onValueChange;
    }

    /// <summary>
    /// Hides the Header child of VisibleArea. For a single-option list AdornerArea fills almost all
    /// the space with a 0.5 inset. Otherwise it keeps its horizontal insets and gets 5 vertically.
    /// AdornerArea's first child must exist; its height is set to the container height minus 10.
    /// </summary>
    public void HideHeader(bool singleOptionList = true)
    {
      VisibleArea.FindChild("Header").gameObject.SetActive(false);
      if (singleOptionList)
      {
        AdornerArea.offsetMin = new Vector2(0.5f, 0.5f);
        AdornerArea.offsetMax = new Vector2(-0.5f, -0.5f);
      }
      else
      {
        AdornerArea.offsetMin = new Vector2(AdornerArea.offsetMin.x, 5f);
        AdornerArea.offsetMax = new Vector2(AdornerArea.offsetMax.x, -5f);
      }
      RectTransform listContainer = AdornerArea.GetChild(0) as RectTransform;
      listContainer.sizeDelta = new Vector2(listContainer.sizeDelta.x, (transform as RectTransform).sizeDelta.y - 10f);
    }

    /// <summary>
    /// Removes every click listener on the help button, OnHelpButtonClicked included, as well as
    /// hiding it.
    /// </summary>
    public void DisableContextHelp()
    {
      this.HelpButton.gameObject.SetActive(false);
      this.HelpButton.onClick.RemoveAllListeners();
    }
  }
}
