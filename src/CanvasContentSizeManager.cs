using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Managers;
using Views;
using Modi;
using Utils;
using Persistence;
using UnityEngine.EventSystems;
using EV3Programs.Representation;

using Logger = LEGO.WelraLor.Logger;

public partial class CanvasContentSizeManager : MonoBehaviour,IBeginDragHandler
{
	public const float ReferenceDPI = 140f;

	private static Logger.ILog logger = Logger.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
	private bool doAutoCanvasUpdate = true;

	/// <summary>
	/// Cache of the last unsnapped camera position plus the panel offset that was in effect when it
	/// was set; reading this back instead of the camera transform keeps pixel snapping from
	/// accumulating drift.
	/// </summary>
	public RectTransform ProgrammingCanvas = null;
	public RectTransform topPanel = null;
	public RectTransform bottomPanel = null;
	public RectTransform CanvasGhostParent = null;
    public GameObject CanvasBackgroundImage = null;
	public CanvasGroup ZoomToFitButton = null;
	public RectTransform CanvasContentBackground = null;

	public Rect ActualContentSize;
	public Rect ContentArea;

	private ScopeClickHandler scopeClickHandler;

	public float MaxScale = 2f;
	public float MinScale = 0.25f;

	#region Private variables
	private float maxOverscaleFactor = 2f;
	private float absoluteMinScale = 0.25f;

	//constant canvas sizes in UI scale space
	private float baseCanvasWidth;
	private float baseCanvasHeight;
	private float baseHeightTop;
	private float baseHeightBot;
	private float viewAspectRatio;

	private float baseCameraSize;
	private float referenceCameraSizeAtBaseDPI = 384;
	private float referenceCameraSizeAtUIScalerDPI = 499.19998f;
	private float referenceScreenHeight = 384f;

	private Vector2 baseCanvasSizeAtMinCameraScale;

	private Vector4 ZoomToFitTriggerBorder = new Vector4(0, 100, 0, 0);
	private Vector4 ZoomToFitMoveBorder = new Vector4(80, 180, 80, 80);

	private Vector3 currentCenterOffset;
	private Vector3 cameraPosition;

	private AbstractGoTween activeTween;
	private float decelerationRate = 0.015f;
	Vector2 dragVelocity = Vector2.zero;
	#endregion

	#region Properties
	/// <summary>
	/// Changes the camera size at once and does not preserve CameraCenterPosition. Callers use it
	/// to simulate a scale for a calculation and then restore the old value. A value of 0 is
	/// ignored to avoid division by zero.
	/// </summary>
	private float TempCameraScale
	{
		get { return baseCameraSize / DragCamera.orthographicSize; }

		set
		{
			if (value == 0)
				return;
			DragCamera.orthographicSize = baseCameraSize / value;
		}
	}

	/// <summary>
	/// Setting this only takes effect at the end of the frame, through _changeCameraSize. The
	/// getter returns the old value until then. Use TempCameraScale when a calculation needs the
	/// new size right away.
	/// </summary>
	public float CameraScale
	{
		get { return baseCameraSize / DragCamera.orthographicSize; }

		set
		{
			if (value == 0)
				return;
			StartCoroutine(_changeCameraSize(baseCameraSize / value));
		}
	}

	/// <summary>
	/// Reads the center before resizing and writes it back afterwards. cameraCenterOffset depends
	/// on the scale, so without this step the view would jump whenever the zoom changes.
	/// </summary>
	private IEnumerator _changeCameraSize(float value) {
		yield return new WaitForEndOfFrame ();
		if (DragCamera.orthographicSize != value) {
			Vector3 p = CameraCenterPosition;
			DragCamera.orthographicSize = value;
			CameraCenterPosition = p;
		}
	}

	public Vector3 CameraCenterPosition
	{
		get {
			return cameraPosition - currentCenterOffset;
		}

		set
		{
			// Only the transform is snapped. cameraPosition keeps the exact value, so the getter
			// returns what was set, minus the offset stored with it.
			cameraPosition = value + cameraCenterOffset;
			currentCenterOffset = cameraCenterOffset;
			// World units per screen pixel. For example, orthographicSize 384 on a 768 px tall
			// screen gives 1 unit, so the camera moves in whole-unit steps and the canvas is drawn
			// on the pixel grid.
			float screenPixel = (DragCamera.orthographicSize * 2) / Screen.height;
			DragCamera.transform.position = new Vector3(
				Mathf.Floor(cameraPosition.x/screenPixel) * screenPixel,
				Mathf.Floor(cameraPosition.y/screenPixel) * screenPixel,
				cameraPosition.z);
		}
	}

	/// <summary>
	/// Gets the center of the camera frustum as an offset scaled to worldspace of the canvasContainer.
	/// This is 0 when both panels have the same height.
	/// </summary>
	/// <value>The center offset.</value>
	private Vector3 cameraCenterOffset
	{
		// Shifts the view center down by half the difference of the panel heights, scaled by zoom.
		// For example, bottom 100 and top 40 at scale 1 give y = -30, which centers the area
		// between the panels.
		get
		{
			return new Vector3(0, -(baseHeightBot - baseHeightTop) / CameraScale * 0.5f, 0);
		}
	}

	//absolute screen coordinates, world space
	public Rect ContentAreaInWorld
	{
		get
		{
			Vector3 min = transform.TransformPoint(ContentArea.min);
			Vector3 max = transform.TransformPoint(ContentArea.max);
			return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
		}
	}

	public Rect CameraWorldViewRect
	{
		get
		{
			float cx = cameraPosition.x;
			float cy = cameraPosition.y;

			float cs = DragCamera.orthographicSize;

			float hw = cs * DragCamera.aspect;

			// Panel heights are converted into world units and subtracted from the half height.
			// The rect therefore covers only the area between the top and bottom panels, not the
			// whole camera frustum.
			float topUIScaleY = cs - topPanel.parent.TransformVector(new Vector3(topPanel.rect.height, 0, 0)).x;
			float bottomUIScaleY = cs - bottomPanel.parent.TransformVector(new Vector3(bottomPanel.rect.height, 0, 0)).x;

			return Rect.MinMaxRect(cx - hw, cy - bottomUIScaleY, cx + hw, cy + topUIScaleY);
		}
	}
	#endregion
	
	void Start()
	{
        DragCamera = Camera.main;
		scopeClickHandler = GetComponent<ScopeClickHandler>();
    }

    private Camera DragCamera;

	#region Methods
	/// <summary>
	/// Initialize the ContentSizeManager with all needed Canvas relevant sizes.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="scale">Scale.</param>
	public void Initialize(Vector3 position, float scale = 1)
	{
		topPanel = GameObject.FindGameObjectWithTag ("TopPanel").transform as RectTransform;
		bottomPanel = GameObject.FindGameObjectWithTag ("BottomPanel").transform as RectTransform;
		Transform canvasTransform = topPanel.parent;

		//get the corios canvas outline values with the UI scaler in mind
		float heightTop = canvasTransform.TransformVector(new Vector3(topPanel.rect.height, 0, 0)).x;
		float heightBot = bottomPanel.parent.TransformVector(new Vector3(bottomPanel.rect.height, 0, 0)).x;

		//get the view aspect ratio with a fixed default camera size in mind
		float screenHeightInch = Screen.height / Screen.dpi;
		float referenceScreenHeightInch = referenceScreenHeight / ReferenceDPI;
		float referenceCameraSizeAtScaledDPI = UIScaleController.CurrentScaleLevel == 1 ? referenceCameraSizeAtBaseDPI : referenceCameraSizeAtUIScalerDPI;
		baseCameraSize = referenceCameraSizeAtScaledDPI * screenHeightInch / referenceScreenHeightInch;

		float orginialCameraSize = DragCamera.orthographicSize;

		//rescale the canvas outline offsets with respect to the default camera size
		heightTop = (heightTop * baseCameraSize / orginialCameraSize);
		heightBot = (heightBot * baseCameraSize / orginialCameraSize);

		//set camera size accordingly
		DragCamera.orthographicSize = baseCameraSize;

		ContentArea = new Rect(0, 0, 0, 0);

		//adjust camera frustum to be incicative of the actual unity-side canvas bounds
		float canvasHeightInWorldCoordinates = DragCamera.orthographicSize * 2;
		float canvasWidthInWorldCoordinates = canvasHeightInWorldCoordinates * DragCamera.aspect;
		canvasHeightInWorldCoordinates -= heightTop;
		canvasHeightInWorldCoordinates -= heightBot;

		//compute a "worldspace aspect ratio" of the Canvas's inner area, this stays constant throughout the whole app
		viewAspectRatio = canvasWidthInWorldCoordinates / canvasHeightInWorldCoordinates;

		// The inner area as it would appear at absoluteMinScale. Once content grows past this
		// size, ContentArea stops being padded to the aspect ratio.
		baseCanvasSizeAtMinCameraScale = new Vector2(canvasWidthInWorldCoordinates, canvasHeightInWorldCoordinates) / absoluteMinScale;

		//get the constant canvas size in UI scale space
		Vector3 size = ProgrammingCanvas.InverseTransformVector(new Vector3(canvasWidthInWorldCoordinates, canvasHeightInWorldCoordinates, 0));
		baseCanvasWidth = size.x;
		baseCanvasHeight = size.y;
		baseHeightBot = heightBot;
		baseHeightTop = heightTop;

		//set center position and scale
		transform.localPosition = position;
        transform.localScale = Vector3.one * scale;

		//Setup Zoom To Fit Button
        if (ZoomToFitButton != null)
        {
            Button button = ZoomToFitButton.GetComponent<Button>();
            // Listeners are cleared first so that calling Initialize more than once does not run
            // ZoomToFit several times per click.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(ZoomToFit);
        }

		//set camera pos
		Vector3 camCenter = DragCamera.transform.position;
		camCenter.x = 0;
		camCenter.y = 0;
		// The center is set while the camera is at baseCameraSize, so the stored offset matches
		// the base scale.
		CameraCenterPosition = camCenter;

        Undo.ActionManager.Instance.CollectionChanged += RegisterChange;

        //set camera to its original world view size
        DragCamera.orthographicSize = orginialCameraSize;
		StartCoroutine(_changeCameraSize(baseCameraSize));
    }

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		//check modus
		if (Managers.AppManager.UIMainModus == null)
			return;
		ProgrammingCanvasModus c;

		if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out c))
		{
			return;
		}

		//input piping to argon modi system
		Vector2 touch0Position = PositionHelper.GetTouchPosition(0);
		Vector2 touch1Position = PositionHelper.GetTouchPosition(1);

		EditModus em = c.EditModus.Modus;

        // These modes move the camera directly, so momentum is applied only when none of them is
        // active.
        bool isDragging = em is PanEditModus || em is ScaleEditModus || em is DragNoCoordinatesYetEditModus;

		if (!isDragging && dragVelocity != Vector2.zero)
        {
            ApplyAcceleration();
        }

		//if a PaletteView is currently dragged around, do not communicate on this modus.
		if (em is DragBlockModus || (em is PaletteSelectionEditModus && ((PaletteSelectionEditModus)em).PaletteDragIcon != null))
		{
			return;
		}

		EditModus newEm = em.HandlePointerEvent(Input.touchCount, touch0Position, touch1Position);
		if (!ReferenceEquals(newEm, em))
			c.EditModus.PushModus(newEm);

		//toggle drawing of debug bounds
		bool shouldShowCanvasBoundsDebugging = AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_CANVAS_BOUNDS);

		if(isCanvasDebugBoundsOn!=shouldShowCanvasBoundsDebugging)
			EnableCanvasDebugBounds(shouldShowCanvasBoundsDebugging);

		//debug draw contentsize in canvas space
		if (isCanvasDebugBoundsOn)
		{
			dbg_camCenter.sizeDelta = new Vector2(10, 10);
			dbg_actualContentSize.sizeDelta = ActualContentSize.size;
			dbg_contentArea.sizeDelta = ContentArea.size;
			dbg_camViwRect.sizeDelta = CameraWorldViewRect.size;

			dbg_camCenter.position = this.CameraCenterPosition + new Vector3(0, 0, 50);
			dbg_actualContentSize.position = new Vector3(ActualContentSize.center.x, ActualContentSize.center.y);
			dbg_contentArea.position = new Vector3(ContentArea.center.x, ContentArea.center.y);
			dbg_camViwRect.position = new Vector3(CameraWorldViewRect.center.x, CameraWorldViewRect.center.y);
		}
	}

    /// <summary>
    /// Glide after a pan is released. Velocity is multiplied by 0.015^dt, which leaves 1.5% after
    /// one second, or about 0.93 per frame at 60 fps. An axis below 1 unit/s stops. A new touch
    /// stops the glide, and so does hitting the content border on an axis.
    /// </summary>
    private void ApplyAcceleration()
    {
        float deltaTime = Time.unscaledDeltaTime;
        Vector3 pos = CameraCenterPosition;
        if (InputUtil.IsTouchOrMouseDown())
        {
            dragVelocity = Vector2.zero;
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                dragVelocity[i] *= Mathf.Pow(decelerationRate, deltaTime);
                if (Mathf.Abs(dragVelocity[i]) < 1)
                {
                    dragVelocity[i] = 0;
                }
                pos[i] += dragVelocity[i] * deltaTime;
            }
        }

        // GetCameraMoveDeltaForPos also clears dragVelocity when the position is out of bounds.
        // The per-axis zeroing below is kept explicit anyway.
        Vector3 dpos = GetCameraMoveDeltaForPos(pos);
        if (dpos.x != 0)
        {
            dragVelocity.x = 0;
            pos.x = pos.x + dpos.x;
        }
        if (dpos.y != 0)
        {
            dragVelocity.y = 0;
            pos.y = pos.y + dpos.y;
        }
        CameraCenterPosition = pos;
    }

    bool isCanvasDebugBoundsOn = false;

	RectTransform dbg_camCenter;
	RectTransform dbg_contentArea;
	RectTransform dbg_actualContentSize;
	RectTransform dbg_camViwRect;

	Type[] colorRectPars = new Type[]{typeof(Image), typeof(CanvasGroup)};

	/// <summary>
	/// Toggle the Debug Bounds of this instance
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> show.</param>
	void EnableCanvasDebugBounds(bool enabled)
	{
		isCanvasDebugBoundsOn = enabled;
		if(enabled)
		{
			dbg_camCenter = new GameObject("dbg_camCenter", colorRectPars).transform as RectTransform;
			dbg_camCenter.GetComponent<Image>().color = new Color(0, 0, 0, 0.2f);
			dbg_camCenter.GetComponent<CanvasGroup>().blocksRaycasts = false;
			dbg_camCenter.SetParent(ProgrammingCanvas);

			dbg_actualContentSize = new GameObject("dbg_actualContentSize", colorRectPars).transform as RectTransform;
			dbg_actualContentSize.GetComponent<Image>().color = new Color(1, 0, 0, 0.2f);
			dbg_actualContentSize.GetComponent<CanvasGroup>().blocksRaycasts = false;
			dbg_actualContentSize.SetParent(ProgrammingCanvas);

			dbg_contentArea = new GameObject("dbg_contentArea", colorRectPars).transform as RectTransform;
			dbg_contentArea.GetComponent<Image>().color = new Color(0, 1, 0, 0.2f);
			dbg_contentArea.GetComponent<CanvasGroup>().blocksRaycasts = false;
			dbg_contentArea.SetParent(ProgrammingCanvas);

			dbg_camViwRect = new GameObject("dbg_camViwRect", colorRectPars).transform as RectTransform;
			dbg_camViwRect.GetComponent<Image>().color = new Color(0, 0, 1, 0.2f);
			dbg_camViwRect.GetComponent<CanvasGroup>().blocksRaycasts = false;
			dbg_camViwRect.SetParent(ProgrammingCanvas);
		}
		else
		{
			Destroy(dbg_contentArea.gameObject);
			Destroy(dbg_actualContentSize.gameObject);
			Destroy(dbg_camCenter.gameObject);
			Destroy(dbg_camViwRect.gameObject);
		}
		
	}

	public void UpdateCanvasSizeAtEndOfFrame()
	{
		StartCoroutine(DelayedUpdateCanvasSize());
	}

	private IEnumerator DelayedUpdateCanvasSize()
	{
		yield return new WaitForEndOfFrame();
		UpdateCanvasSize();
	}

	private void RegisterChange(object sender, EventArgs e)
	{
		UpdateCanvasSizeAtEndOfFrame();
    }

	/// <summary>
	/// Update the Canvas size.
	/// </summary>
	public void UpdateCanvasSize()
	{
		Bounds b = GetBounds();

		//convert to local space to compute canvas size
		Vector2 virtualMin = transform.InverseTransformPoint(b.min);
		Vector2 virtualMax = transform.InverseTransformPoint(b.max);

		//set actual content size by taking empty workspaces (150x150) is the minimum into account (standard canvas size)
		ActualContentSize = new Rect(virtualMin.x, virtualMin.y, Mathf.Max(virtualMax.x - virtualMin.x, 150), Mathf.Max(virtualMax.y - virtualMin.y, 150));

		// Half a base canvas of padding is added on each side, so content can be scrolled to the
		// middle of the view. For example, content 150 wide with baseCanvasWidth 1000 gives a
		// range of 1150, starting 500 left of the content.
		float contentWidth = ActualContentSize.width + baseCanvasWidth;
		float contentHeight = ActualContentSize.height + baseCanvasHeight;
		float virtualX = ActualContentSize.x - baseCanvasWidth * .5f;
		float virtualY = ActualContentSize.y - baseCanvasHeight * .5f;
		float virtualBoundsMaxX = ActualContentSize.x - baseCanvasWidth * .5f + contentWidth;
		float virtualBoundsMaxY = ActualContentSize.y - baseCanvasHeight * .5f + contentHeight;

		//insert camera view into the equation: content size always encompasses the worldview area
		Rect cameraView = CameraWorldViewRect;
		virtualX = Mathf.Min(virtualX, cameraView.xMin);
		virtualY = Mathf.Min(virtualY, cameraView.yMin);
		virtualBoundsMaxX = Mathf.Max(virtualBoundsMaxX, cameraView.xMax);
		virtualBoundsMaxY = Mathf.Max(virtualBoundsMaxY, cameraView.yMax);

		contentWidth = virtualBoundsMaxX - virtualX;
		contentHeight = virtualBoundsMaxY - virtualY;

		// Below the min-scale canvas size, the area is grown on one axis to viewAspectRatio so
		// zooming out shows no uncovered background. Above that size, each axis is only floored at
		// m.
		Vector2 m = baseCanvasSizeAtMinCameraScale;
		if(contentWidth >= m.x || contentHeight >= m.y)
		{
			contentWidth = Mathf.Max(contentWidth, m.x);
			contentHeight = Mathf.Max(contentHeight, m.y);
		}
		else if(contentWidth/contentHeight > viewAspectRatio)
		{
			contentHeight = contentWidth / viewAspectRatio;
		}
		else
		{
			contentWidth = contentHeight * viewAspectRatio;
		}

		// The top edge is kept fixed, so any extra height is added at the bottom.
		ContentArea = new Rect(virtualX, virtualBoundsMaxY - contentHeight, contentWidth, contentHeight);
		// The zoom-out limit is the scale at which ContentArea width fills the base canvas, but
		// never below absoluteMinScale.
		MinScale = Mathf.Max((baseCanvasWidth / contentWidth), absoluteMinScale);
		
		// Turned off while ZoomToFit animates, so the background does not resize mid-tween. It is
		// turned back on in the tween's onComplete.
		if(doAutoCanvasUpdate)
		{
			UpdateBackgroundVisuals();
		}
		UpdateZoomToFitButton();
	}

	/// <summary>
	/// Gets the bounds of all instructions currently in the workspace.
	/// </summary>
	/// <returns>The bounds.</returns>
	private Bounds GetBounds()
	{
		IList<BlockView> allInstrs = AppManager.Instance.InstructionManager.GetBlockViewsInScene();
		IList<CommentView> allComments = AppManager.Instance.InstructionManager.GetCommentViewsInScene();

		// Tracks whether any rect has been added yet. When there are no blocks or comments, the
		// default zero Bounds is returned.
		bool set = false;
		Bounds boundsSize = new Bounds();

		//iterate instructions and add their (spread) size to the global bounds
		foreach (BlockView view in allInstrs)
		{
			AddRectToBounds(view.VisualBounds, ref boundsSize, ref set);
		}
		foreach (CommentView view in allComments)
		{
			AddRectToBounds(view.VisualBounds, ref boundsSize, ref set);
		}
		return boundsSize;
	}

	/// <summary>
	/// Called when pointer was clicked on top of UI
	/// </summary>
	public void OnPointerClick()
	{
		Vector3 pos = PositionHelper.GetTouchPosition(0);

		ProgrammingCanvasModus c;
		if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out c))
		{
			return;
		}
        
        if (c.EditModus.Modus is ParameterEditModus)
        {
            c.EditModus.ReplaceTopModus(new IdleEditModus());
        }
	        
		scopeClickHandler.OnPointerClick();

		if (c.EditModus.Modus is PaletteSelectionEditModus)
		{
			PaletteSelectionEditModus em = c.EditModus.Modus as PaletteSelectionEditModus;
			if (em.PaletteDragIcon != null)
			{
				// only create a block by clicking when the palette is short ("icon mode")
				return;
			}
			// An item is created only if the palette item was released and no more fingers are
			// down than the maximum seen during the selection.
			if (!em.IsPressed && em.MaxTouchCount >= Input.touchCount)
			{
				if (em.SelectedPaletteView is CommentPaletteView)
				{
					AppManager.Instance.ViewManager.InstantiateCommentFromClick(pos,em.TakeCommentInstantiation());
				}
				else
				{
					AppManager.Instance.ViewManager.InstantiateBlockFromClick(pos, em.TakeInstantiation());
				}
				c.EditModus.ReplaceTopModus(new IdleEditModus());
			}
		}
	}

	public void OnBeginDrag(BaseEventData e)
	{
		OnBeginDrag(e as PointerEventData);
	}

	/// <summary>
	/// Raises the begin drag event issued by an EventTrigger
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnBeginDrag(PointerEventData eventData)
	{
		logger.Debug("Canvas drag begin event received." + eventData.pointerId);
		ProgrammingCanvasModus c;
		if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out c))
		{
			return;
		}
		
		//while a palette item is being dragged, no canvas drag is started, so no phantom block is picked up
		if(c.CanTransitionTo(typeof(DragNoCoordinatesYetEditModus)) && !(c.EditModus.Modus is PaletteSelectionEditModus && ((PaletteSelectionEditModus)c.EditModus.Modus).PaletteDragIcon != null))
			c.EditModus.AddModusAuto(new DragNoCoordinatesYetEditModus(this));
	}

	public void OnDrag(BaseEventData e)
	{
	}

	/// <summary>
	/// Given a camera position, this function will shift it along linear movement borders, setting it directly at the border if it is too far outside the view area.
	/// </summary>
	/// <returns>The camera position.</returns>
	private Vector3 panFunc(Vector3 p)
	{
		Vector3 dp = GetCameraMoveDeltaForPos(p);
		p += dp;
		if(dp != Vector3.zero)
		{
			float np3Y = DragCamera.orthographicSize * 2;
			float np3X = np3Y * DragCamera.aspect;
			float dirX = Mathf.Clamp(dp.x, -np3X, np3X);
			float dirY = Mathf.Clamp(dp.y, -np3Y, np3Y);

			float signX = Mathf.Sign(dirX);
			dirX *= signX / np3X;
			float signY = Mathf.Sign(dirY);
			dirY *= signY / np3Y;

			dirX = MathUtil.Bezier3(0, 0.4f, 0.5f, dirX) * np3X;
			dirY = MathUtil.Bezier3(0, 0.4f, 0.5f, dirY) * np3Y;

			dp.x = dirX * signX;
			dp.y = dirY * signY;
		}
		return p - dp;
	}

	private Vector3 invPanFunc(Vector3 p)
	{
		Vector3 dp = GetCameraMoveDeltaForPos(p);
		p += dp;
		if(dp != Vector3.zero)
		{
			float np3Y = DragCamera.orthographicSize * 2;
			float np3X = np3Y * DragCamera.aspect;
			float dirX = Mathf.Clamp(dp.x, -np3X, np3X);
			float dirY = Mathf.Clamp(dp.y, -np3Y, np3Y);

			float signX = Mathf.Sign(dirX);
			dirX *= signX / np3X;
			float signY = Mathf.Sign(dirY);
			dirY *= signY / np3Y;

			dirX = MathUtil.InvBezier3(0, 0.4f, 0.5f, dirX) * np3X;
			dirY = MathUtil.InvBezier3(0, 0.4f, 0.5f, dirY) * np3Y;

			dp.x = dirX * signX;
			dp.y = dirY * signY;
		}
		return p - dp;
	}

	/// <summary>
	/// Executes input changes for the canvas to allow panning at the canvas borders
	/// and sets the canvas position in regards to given arguments.
	/// </summary>
	public void PanningAdjustment(Vector2 oldDragPoint, Vector2 newDragPoint)
	{
		Vector3 cenPos = CameraCenterPosition;
		DragCamera.transform.position = cenPos;
		RectTransform thisRt = transform.parent as RectTransform;
		Vector2 p1old = PositionHelper.GetScreenToRectTransformPoint(oldDragPoint, thisRt);
		Vector2 p1new = PositionHelper.GetScreenToRectTransformPoint(newDragPoint, thisRt);
		Vector3 delta = thisRt.TransformVector(p1new - p1old);

		// The drag is applied in uncompressed space and then compressed again. This way successive
		// drag deltas add up linearly and releasing the drag reverses them exactly.
		Vector3 pos = panFunc(invPanFunc(CameraCenterPosition) - delta);

		//canvas panning
		CameraCenterPosition = pos;

		//appy acceleration
		Vector3 vel = (pos - cenPos) / Time.unscaledDeltaTime;
		// Velocity is smoothed toward the current drag speed with about 10 per second blending, so
		// a single jittery frame does not cause a fling.
		dragVelocity = Vector2.Lerp(dragVelocity, vel, Time.unscaledDeltaTime * 10);
	}
		
    /// <summary>
    /// Elastic zoom limits. Beyond MaxScale, the excess is compressed over a span of
    /// MaxScale*(maxOverscaleFactor-1)*2, which is 4 with the defaults 2 and 2. Below MinScale, the
    /// scale approaches but never reaches 0.
    /// </summary>
    private float scaleFunc(float x)
	{
		if (x > MaxScale)
		{
			float ys = MaxScale * (maxOverscaleFactor - 1) * 2;
			x = (x - MaxScale) / ys;
			return MathUtil.Bezier3(0, 0.4f, 0.5f, x) * ys + MaxScale;
		}
		else if (x < MinScale)
		{
			x = (MinScale - x) / MinScale;
			return MinScale - MathUtil.Bezier3(0, 0.4f, 0.5f, x) * MinScale;
		}
		return x;
	}

	private float invScaleFunc(float x)
	{
		if (x > MaxScale)
		{
			float ys = MaxScale * (maxOverscaleFactor - 1) * 2;
			x = (x -MaxScale) / ys;
			return MathUtil.InvBezier3(0, 0.4f, 0.5f, x) * ys + MaxScale;
		}
		else if (x < MinScale)
		{
			x = (MinScale - x) / MinScale;
			return MinScale - MathUtil.InvBezier3(0, 0.4f, 0.5f, x) * MinScale;
		}
		return x;
	}

    public void ScalingAdjustment(Vector2 oldDragPoint1, Vector2 oldDragPoint2, Vector2 newDragPoint1, Vector2 newDragPoint2)
	{
		// The pinch center is measured at the new scale via TempCameraScale. The scale is then
		// restored and applied through CameraScale, which also preserves the center at the end of
		// the frame.
		DragCamera.transform.position = CameraCenterPosition;
		RectTransform thisRt = transform.parent as RectTransform;
		RectTransform thisRt2 = transform as RectTransform;
		Vector2 oldDism2d = (oldDragPoint1 + oldDragPoint2) * .5f;

		Vector2 pCentero = PositionHelper.GetScreenToRectTransformPoint(oldDism2d, thisRt2);

		float scaleMod, oldScale, newScale, res;

		Vector2 newDist = newDragPoint2 - newDragPoint1;
		Vector2 oldDist = oldDragPoint2 - oldDragPoint1;

		// If the old touch points coincide, oldDist is 0 and scaleMod is 0, so the scale is kept.
		scaleMod  = oldDist.magnitude > 0 ? newDist.magnitude / oldDist.magnitude : 0;
		oldScale = CameraScale;
		newScale = oldScale;

		if(scaleMod != 0)
        {
            res = invScaleFunc(oldScale) * scaleMod;
            newScale = scaleFunc(res);

		    TempCameraScale = newScale;
		}

		pCentero = (Vector2)PositionHelper.GetPointRelativeToOtherTransform(pCentero, thisRt2, thisRt);

		Vector2 pCen = PositionHelper.GetScreenToRectTransformPoint((newDragPoint1 + newDragPoint2) * .5f, thisRt2);
		
		pCen = (Vector2)PositionHelper.GetPointRelativeToOtherTransform(pCen, thisRt2, thisRt);

		Vector3 delta = thisRt.TransformVector(pCen - pCentero);
		CameraCenterPosition = panFunc(invPanFunc(CameraCenterPosition) - delta);

		if(scaleMod != 0)
		{
			TempCameraScale = oldScale;
			CameraScale = newScale;
		}
	}

	#region Camera Position Methods

	/// <summary>
	/// The camera is moved temporarily, because GetAdjustedCameraPosition reads the live position,
	/// and is then restored. It returns the correction needed to bring p inside ContentArea.
	/// </summary>
	private Vector3 GetCameraMoveDeltaForPos(Vector3 p)
	{
		Vector3 oldp = CameraCenterPosition;
		CameraCenterPosition = p;
		Vector3 newp = GetAdjustedCameraPosition() - p;
		CameraCenterPosition = oldp;

		return newp;
	}

	//Corrects camera position to ensure no out-of-border backgrounds
	private Vector3 GetAdjustedCameraPosition()
	{
		Vector3 offset = Vector3.zero;

		Rect contentAreaInWorld = ContentAreaInWorld;

		float cameraOrgX = cameraPosition.x;
		float cameraOrgY = cameraPosition.y;

		float cameraSize = DragCamera.orthographicSize;

		float halfWidth = cameraSize * DragCamera.aspect;
		float halfHeightTop = cameraSize - baseHeightTop /CameraScale;
		float halfHeightBot = cameraSize - baseHeightBot / CameraScale;

		// The right and top checks run after the left and bottom ones. When the content is smaller
		// than the view, the right and top edges therefore take priority.
		if (cameraOrgX - halfWidth + offset.x < contentAreaInWorld.xMin)
		{
			offset.x = contentAreaInWorld.xMin - cameraOrgX + halfWidth;
		}
		if (cameraOrgX + halfWidth + offset.x > contentAreaInWorld.xMax)
		{
			offset.x = contentAreaInWorld.xMax - cameraOrgX - halfWidth;
		}
		if (cameraOrgY - halfHeightBot + offset.y < contentAreaInWorld.yMin)
		{
			offset.y = contentAreaInWorld.yMin - cameraOrgY + halfHeightBot;
		}
		if (cameraOrgY + halfHeightTop + offset.y > contentAreaInWorld.yMax)
		{
			offset.y = contentAreaInWorld.yMax - cameraOrgY - halfHeightTop;
		}

		// Any correction cancels momentum, so a glide stops at the border instead of pushing
		// against it.
		if (offset != Vector3.zero)
        {
            dragVelocity = Vector2.zero;
        }

		return CameraCenterPosition + offset;
    }
	#endregion

	#region Canvas Background Update Methods

	/// <summary>
	/// Creates and/or modifies the visual canvas content background
	/// </summary>
	private void UpdateBackgroundVisuals()
	{
		CanvasContentBackground.offsetMin = ContentArea.min;
		CanvasContentBackground.offsetMax = ContentArea.max;
	}

	#endregion

	#region Zoom-To-Fit Methods

	public void AdjustOverdragAndOverscroll()
	{
		// A destroyed zoom-to-fit tween never turns background updates back on, so it is done here.
		if (activeTween != null)
			activeTween.destroy();
		doAutoCanvasUpdate = true;

		float scale = CameraScale;
		Vector3 pos = CameraCenterPosition;

		// The target position is computed at the clamped scale, because the border correction
		// depends on the view size. The current scale is then restored and the change is animated.
		float adjustedScale = Mathf.Clamp(scale, MinScale, MaxScale);
		Vector3 keepPos = CameraCenterPosition;
		TempCameraScale = adjustedScale;
		CameraCenterPosition = keepPos;

		Vector3 adjustedPos = GetAdjustedCameraPosition();

		TempCameraScale = scale;
		UpdateZoomToFitButton();

		if (adjustedPos != pos || scale != adjustedScale)
			AnimateCameraTo(adjustedPos, adjustedScale, 0.2f, false, GoEaseType.QuintOut);
	}
	
	/// <summary>
	/// Zooms to fit all the instructions on the canvas.
	/// </summary>
	public void ZoomToFit()
	{
		ProgrammingCanvasModus c;
		if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out c))
		{
			return;
		}
		
		if(c.CanTransitionTo(typeof(DragNoCoordinatesYetEditModus)))
			ZoomToFit(ZoomToFitMoveBorder);
	}

	/// <summary>
	/// Zooms to fit all the instructions on the canvas.
	/// </summary>
	/// <param name="border">Border in zoom canvas coordinates.</param>
	public void ZoomToFit(Vector4 border)
	{
		ProgrammingCanvasModus c;
		if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out c))
		{
			return;
		}
		
		if (c.EditModus.Modus is ParameterEditModus || c.EditModus.Modus is CopyPasteModus)
		{
			c.EditModus.ReplaceTopModus(new IdleEditModus());
		}

		// Background updates are paused until the tween's onComplete turns them back on.
		doAutoCanvasUpdate = false;

		if (activeTween != null)
			activeTween.destroy();

		//simulate forced pose update
		UpdateCanvasSize();

		float scale = CameraScale;
		Vector3 cPos = CameraCenterPosition;
		// The border order is x = left, y = bottom, z = right, w = top. The side sums shrink the
		// usable area. The default move border adds 160 horizontally and 260 vertically.
		float vcw = border.x + border.z;
		float vch = border.y + border.w;

		float w = baseCanvasWidth - vcw;
		float h = baseCanvasHeight - vch;
		// The fit scale is capped at 1, so zoom-to-fit never enlarges small content. It is also
		// floored at MinScale.
		float scaleMod = Mathf.Min(new float[]{
			w / ActualContentSize.width,
			h / ActualContentSize.height,
			1f
		});

		scaleMod = Mathf.Max(scaleMod, MinScale);

		Vector3 offset = new Vector3((border.x - border.z) / scale / 2, (border.y - border.w) / scale / 2);

		Vector3 vectorContLeftTop = ActualContentSize.center;

		// When the content cannot fit even at MinScale, the view is anchored to the left or top
		// edge instead of centered.
		if (w / ActualContentSize.width < MinScale)
			vectorContLeftTop.x = ActualContentSize.xMin + (w * .5f / scaleMod);
		if (h / ActualContentSize.height < MinScale)
			vectorContLeftTop.y = ActualContentSize.yMax - (h * .5f / scaleMod);

		vectorContLeftTop = transform.TransformPoint(vectorContLeftTop);

		vectorContLeftTop.z = cPos.z;
		vectorContLeftTop -= offset;

		//simulate scale change - it's needed for the calculation of the canvas bounds
		CameraCenterPosition = vectorContLeftTop;
		TempCameraScale = scaleMod;

		//simulate the outer border of the canvas
		Vector3 adjustedPost = GetAdjustedCameraPosition();

		CameraCenterPosition = cPos;
		TempCameraScale = scale;
		UpdateZoomToFitButton();

		AnimateCameraTo(adjustedPost, scaleMod, 0.35f, true, GoEaseType.QuintOut);
	}

	/// <summary>
	/// Tween target accessed by name via GoKit vector3Prop, as CameraScale is via floatProp.
	/// Renaming either breaks AnimateCameraTo. The setter applies at the end of the frame.
	/// </summary>
	public Vector3 delayedCameraPos
	{
		get
		{ 
			return CameraCenterPosition;
		}

		set
		{
			StartCoroutine (_delayedCameraPosRoutine (value));
		}
	}

	private IEnumerator _delayedCameraPosRoutine(Vector3 value)
	{
		yield return new WaitForEndOfFrame ();
		CameraCenterPosition = value;
	}

	/// <summary>
	/// Any running camera tween is destroyed first, so only one animation ever drives the camera.
	/// </summary>
	private AbstractGoTween AnimateCameraTo(Vector3 targetPosition, float targetScale, float time = 0.2f, bool updateBackgroundAtEnd = false, GoEaseType easeType = GoEaseType.QuintOut)
	{
		// Background updates stay paused only for a tween that turns them back on at its end.
		if (activeTween != null)
			activeTween.destroy();
		doAutoCanvasUpdate = !updateBackgroundAtEnd;

		GoTweenConfig conf = new GoTweenConfig()
			.floatProp("CameraScale", targetScale)
			.vector3Prop("delayedCameraPos", targetPosition)
			.setEaseType(easeType);

		if (updateBackgroundAtEnd)
			conf.onComplete(delegate(AbstractGoTween obj) {
				doAutoCanvasUpdate = true;
				UpdateCanvasSize();
			});

		activeTween = Go.to(this, time, conf);
		activeTween.play();

		return activeTween;
	}
	#endregion

	#region ZoomTo Fit Button Methods
	/// <summary>
	/// Determines whether this whole canvas is visible.
	/// </summary>
	/// <returns><c>true</c> if this whole canvas is visible; otherwise, <c>false</c>.</returns>
	private bool IsWholeCanvasVisible()
	{
		Rect cRct = ActualContentSize;
		Rect vRct = CameraWorldViewRect;
		// The trigger border is divided by the scale, so it is a constant screen margin. With the
		// defaults, only the bottom requires 100 units of clearance.
		Vector4 border = ZoomToFitTriggerBorder / CameraScale;
		
		if (cRct.xMin < vRct.xMin + border.x)
			return false;
		
		if (cRct.yMin < vRct.yMin + border.y)
			return false;
		
		if (cRct.xMax > vRct.xMax - border.z)
			return false;
		
		if (cRct.yMax > vRct.yMax - border.w)
			return false;
		
		return true;
	}

	private AbstractGoTween ZoomToFitTween;

	/// <summary>
	/// Updates the zoom to fit button.
	/// </summary>
	private void UpdateZoomToFitButton()
	{
		if (ZoomToFitButton == null)
			return;

		SetZoomToFitButtonEnabledState(!IsWholeCanvasVisible());
	}

	private void SetZoomToFitButtonEnabledState(bool isEnabled)
	{
		// The early return avoids restarting the fade tween on every size update.
		if (ZoomToFitButton.interactable == isEnabled)
			return;

		if(ZoomToFitTween != null)
			ZoomToFitTween.destroy();
		ZoomToFitTween = Go.to(ZoomToFitButton, 0.1f, new GoTweenConfig().floatProp("alpha", isEnabled ? 1 : 0));
		ZoomToFitTween.play();

		ZoomToFitButton.interactable = isEnabled;
		ZoomToFitButton.blocksRaycasts = isEnabled;
	}
#endregion

	#region File Relevant Methods

	public ViewState ToViewState()
	{
		ViewState viewState = new ViewState();
		
		viewState.x0 = CameraCenterPosition.x;
		viewState.y0 = CameraCenterPosition.y;
		
		viewState.scale = this.CameraScale;
		
		return viewState;
	}

	private IEnumerator InitCameraPositionAfterLoad(Vector3 position)
	{
		yield return new WaitForEndOfFrame ();
		CameraCenterPosition = position;
		UpdateCanvasSize();
	}

	public void Load (ISerializedObject obj)
	{
		if (!(obj is ViewState))
		{
			logger.Error("Load was called with an object that is not a ViewState object");
			return;
		}
		
		ViewState viewState = obj as ViewState;
		
		Vector3 tempCamPos = Vector3.zero;
		
		tempCamPos.x = viewState.x0;
		tempCamPos.y = viewState.y0;
		tempCamPos.z = Camera.main.transform.position.z;
		
		float scale = viewState.scale;

		// CameraScale is deferred to the end of the frame. The position coroutine below also waits
		// for the end of the frame, and it is started after the scale one.
		CameraScale = scale;

		StartCoroutine(InitCameraPositionAfterLoad(tempCamPos));
	}
	#endregion


	#endregion

	Rigidbody2D[] tempRigidBodies;
	public void TogglePhysicsOnCanvas(bool isTrue){
		tempRigidBodies = this.GetComponentsInChildren<Rigidbody2D>();
		logger.Debug("TogglePhysicsOnCanvas: got "+tempRigidBodies.Length+" Rigidbody2Ds");
		foreach(Rigidbody2D rigid in tempRigidBodies){
			rigid.simulated = isTrue;
		}
	}

	/// <summary>
	/// Ensures that the given rect entirely fits onto the canvas.
	/// If space to that needs to be ensured, the canvas is animated accordingly, in which case tween will be set.
	/// </summary>
	public bool EnsureSpaceForRect(Rect r, ref AbstractGoTween tween)
	{
		Rect camWorldRect = CameraWorldViewRect;

		Vector3 findSpaceMove = Vector3.zero;
		// When the rect is larger than the view, the right and top checks override the left and
		// bottom ones.
		if(r.xMin < camWorldRect.xMin)
			findSpaceMove.x = camWorldRect.xMin - r.xMin;
		if(r.xMax > camWorldRect.xMax)
			findSpaceMove.x = camWorldRect.xMax - r.xMax;
		if(r.yMin < camWorldRect.yMin)
			findSpaceMove.y = camWorldRect.yMin - r.yMin;
		if(r.yMax > camWorldRect.yMax)
			findSpaceMove.y = camWorldRect.yMax - r.yMax;

		if(findSpaceMove != Vector3.zero)
		{
			// The camera is moved to the target temporarily so UpdateCanvasSize grows ContentArea
			// to include it. Otherwise the border clamp could stop the tween short.
			Vector3 origCenter = CameraCenterPosition;
			CameraCenterPosition = origCenter - findSpaceMove;
			UpdateCanvasSize();
			CameraCenterPosition = origCenter;
			tween = AnimateCameraTo(origCenter - findSpaceMove, CameraScale, 0.3f);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Ensures that the given rect entirely fits onto the canvas.
	/// If space to that needs to be ensured, the canvas is animated accordingly, in which case tween will be set.
	/// </summary>
	public bool EnsureSpaceForRect(Rect r)
	{
		AbstractGoTween tween = null;
		return EnsureSpaceForRect(r, ref tween);
	}

	public void ReceiveDragEvent(PointerEventData eventData)
	{
		logger.Debug("Forwarding OnBeginDrag to CanvasContentSizeManager gameObject: " + gameObject);
		// The canvas is selected before the begin-drag event is forwarded to it, so OnBeginDrag
		// handles drags that started on other objects.
		EventSystem.current.SetSelectedGameObject(gameObject);
		ExecuteEvents.Execute(gameObject,eventData,ExecuteEvents.beginDragHandler);
	}
}
