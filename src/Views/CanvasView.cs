/*
 * Shared base for items on the programming canvas: selection, highlight, position and scaled size.
 * Initialize must run first; it caches the view and selection managers and sibling components and
 * hooks the long-press trigger. Outside a select modus a click selects the view and flips its
 * cut/copy/delete menu, while a long press enters a SelectModi rooted at this view, after which
 * clicks on views in the same scope toggle them in the selection. Subclasses supply scope, bounds
 * and relative positioning, and OnDestroy hands clean-up to CleanUpBeforeDestroy.
 */
using System.Reflection;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Modi;
using Model;
using UnityEngine.Assertions;
using LEGO.WelraLor.Logger;

namespace Views
{
	/**
	 * Base class for all views on the canvas c.f. blocks and comments.
	 */
	[RequireComponent(typeof(LongPressPointerEventTrigger))]
	public abstract class CanvasView : MonoBehaviour, IEventSystemHandler, IPointerClickHandler
	{
		[System.NonSerialized]
		public CutCopyDeleteMenu CutCopyDelete;

		[System.NonSerialized]
		public DragAndDrop DragAndDrop;

		[System.NonSerialized]
		public bool WasDropped = false; // set to true for UploadBlocker by DragAndDrop.end

        [System.NonSerialized]
		public RectTransform CanvasViewRectTransform;

		public Image BackgroundImage;
		public Image OutlineImage;

		protected Managers.ViewManager ViewManager;
	    protected Managers.SelectionManager SelectManager;

        private SelectModi selectModi;

		private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Initialize()
        {
			gameObject.AddComponent<CanvasGroup>();
			ViewManager = Managers.AppManager.Instance.ViewManager;
            SelectManager = Managers.AppManager.Instance.SelectionManager;
            DragAndDrop = GetComponent<DragAndDrop>();
            CutCopyDelete = GetComponent<CutCopyDeleteMenu>();
            CanvasViewRectTransform = GetComponent<RectTransform>();
            GetComponent<LongPressPointerEventTrigger>().onLongPress.AddListener(HandleLongPress);
        }

        /// <summary>
        /// Acts only in programming-canvas mode, when a drag modus is reachable and the pointer
        /// lies inside this view's rectangle. In a select modus the click only changes the
        /// selection; otherwise the edit modus is reset to idle, the view is selected and its menu
        /// is flipped between open and closed.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
          if (Managers.AppManager.UIMainModus.IsInProgrammingCanvasMode(out ProgrammingCanvasModus programModus) &&
                programModus.CanTransitionTo(typeof(DragBlockModus)) &&
                HitCorrect(eventData))
            {
                logger.Debug("Pointer Click (touch up inside) detected");

                //Remove select modis
                if (programModus.EditModus.Modus is SelectModi modusSelectModi)
                {
                    SelectView();
                }
                else
                {
                    //If not already in idle edit modus, go there
                    if (!(programModus.EditModus.Modus is IdleEditModus))
                    {
                        programModus.EditModus.ReplaceTopModus(new IdleEditModus());
                    }

                    SelectView();

                    if(CutCopyDelete != null)
                    {
                        if (CutCopyDelete.IsOpen())
                        {
                            CutCopyDelete.Close();
                        }
                        else
                        {
                            CutCopyDelete.Open();
                        }
                    }
                }
            }
        }

	    /// <summary>
	    /// Leaves the select modus only when this view is its root, replacing it with an idle edit
	    /// modus and dropping the cached selectModi reference.
	    /// </summary>
	    private bool CheckAndLeaveSelectMode() /// Returns true is select Modus was left
        {
            if (!Managers.AppManager.UIMainModus.IsInProgrammingCanvasMode(out ProgrammingCanvasModus programModus))
            {
                return false;
            }
            SelectModi modusSelectModi = programModus.EditModus.Modus as SelectModi;

            if (modusSelectModi != null &&
                modusSelectModi.RootElement == this)
            {
                selectModi = null;
                programModus.EditModus.ReplaceTopModus(new IdleEditModus());
                return true;
            }
            return false;
        }

		public bool HitCorrect(PointerEventData eventData)
		{
			return HitCorrect(eventData.position);
		}

		public virtual bool HitCorrect(Vector2 position)
        {
            // Tests the screen point against this RectTransform as seen by the main camera.
            return RectTransformUtility.RectangleContainsScreenPoint(transform as RectTransform, new Vector2(position.x, position.y), Camera.main);
        }

        public void HandleLongPress()
        {
            // Ignored when already selecting or when the modus cannot switch to SelectModi. The
            // new modus replaces the top one; an unselected view is passed to AddAsSingleItem, an
            // already selected one leaves the selection as it is, and in both cases the view
            // becomes the selection root.
            if (Managers.AppManager.UIMainModus.IsInProgrammingCanvasMode(out ProgrammingCanvasModus programModus) &&
                !(programModus.EditModus.Modus is SelectModi) &&
                programModus.CanTransitionTo(typeof(SelectModi)))
            {
                programModus.EditModus.ReplaceTopModus(selectModi = new SelectModi());

                if (!SelectManager.HasItem(this))
                    SelectManager.AddAsSingleItem(this);

                selectModi.RootElement = this;
            }
        }

		public virtual void SelectView()
		{
			if (!Managers.AppManager.UIMainModus.IsInProgrammingCanvasMode(out ProgrammingCanvasModus programModus)) return;

			SelectModi selectModus = programModus.EditModus.Modus as SelectModi;

			if (selectModus != null)
			{
				// Clicking the root itself ends the select modus without touching the selection.
				bool leftSelectModus = CheckAndLeaveSelectMode();

				if (leftSelectModus)
				{
					return;
				}

				// Selections are confined to one scope: a view outside the root's scope is removed
				// rather than toggled, and an error is logged.
				if (selectModus.RootElement.GetContainingScope() == GetContainingScope())
				{
					SelectManager.ToggleItem(this);
				}
				else
				{
					SelectManager.TryRemoveItem(this);
					Debug.LogError("Canvas view was selected, but not in the same scope as root of selection");
				}
			}
			else if (!SelectManager.HasItem(this))
            {
				SelectManager.AddAsSingleItem(this);
            }
		}

        public void DeselectView()
        {
            SelectManager.TryRemoveItem(this);
        }

		public virtual void SetHighlight(bool enable)
		{
			// The highlight is the outline's active flag, which IsHighlight reads back; removing
			// it also closes an open menu.
			OutlineImage.gameObject.SetActive(enable);
			if (!enable && CutCopyDelete != null && CutCopyDelete.IsOpen())
			{
				CutCopyDelete.Close();
			}
		}

		/// <summary>
		/// Position and VisualPosition coincide here; CommentView separates them with a local
		/// offset.
		/// </summary>
		public virtual Vector3 Position()
		{
			return transform.position;
		}

		public virtual Vector3 VisualPosition()
		{
			return transform.position;
		}

		public virtual void SetPosition(Vector3 position)
		{
			if (transform.position != position)
			{
				transform.position = position;
			}
		}

		public virtual void SetVisualPosition(Vector3 position)
		{
			if (transform.position != position)
			{
				transform.position = position;
			}
		}

		public virtual Vector3 GetLocalOffset()
		{
			return Vector3.zero;
		}

		public virtual Transform ParentTransform()
		{
			return transform.parent;
		}

		public virtual void SetParentTransform(Transform newTransform)
		{
			transform.SetParent(newTransform);
		}

		public virtual Transform Transform()
		{
			return this.transform;
		}

		public bool IsHighlight
		{
			get { return OutlineImage.gameObject.activeSelf; }
		}

        public Vector3 GetWorldPosition(Vector3 size, Vector3 screenPosition)
        {
            // Adds the size to the screen position before converting, so the result is the world
            // point of that shifted screen point.
            return Camera.main.ScreenToWorldPoint(size + screenPosition);
        }

        public virtual Vector3 ScaledVisualSize
		{
            get
            {
                float width, height;
                // Fixed at 1, so the result is the rect size times the view scale factor; e.g. a
                // 200 x 100 rect at factor 0.5 gives (100, 50, 0).
                float scaling = 1.0f;

                width = CanvasViewRectTransform.rect.width * scaling * Managers.AppManager.Instance.ViewManager.viewScaleFactor;
                height = CanvasViewRectTransform.rect.height * scaling * Managers.AppManager.Instance.ViewManager.viewScaleFactor;

                return new Vector3(width, height, 0.0f);
            }
		}

        public abstract Vector3 RelativePosition { get; set; }
        public abstract Vector3 ToAbsolutePosition(Vector3 relativePos);
        public abstract void CleanUpBeforeDestroy();
        public abstract void PostFirstPlacement();
        public abstract Scope GetContainingScope();
        public abstract Rect Bounds { get; }
        public virtual void DestroySelf()
        {
		    Destroy(this.Transform().gameObject);
        }

        /// <summary>
        /// Unity calls this on destruction, so subclass clean-up runs after DestroySelf as well as
        /// on other destruction of the object.
        /// </summary>
        private void OnDestroy()
        {
            CleanUpBeforeDestroy();
        }
    }
}
