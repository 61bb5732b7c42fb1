/*
 * Arranges one button per user program, plus a leading new-program button, into horizontally
 * scrolling grid pages with page dots, and handles paging by drag, edit-mode selection and folding
 * the program panel between a one-row and a multi-row height. Program manager events and canvas
 * rescales trigger rebuilds: CalculateUISizes derives columns, rows and spacing from the canvas,
 * then UpdatePages destroys and recreates the pages and dots and reparents the surviving buttons
 * into them. programButtonsById is the registry that every operation reads, and selectedForEdit
 * holds the buttons toggled in edit mode. UpdatePageListHeights must run before layout, because
 * the sizing and panel positions read programsLessY and programsMoreY.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Managers;
using Modi;
using LEGO.WelraLor.Logger;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Vectrosity;

namespace UI
{
    public class LobbyProgramContainer : MonoBehaviour
        , IBeginDragHandler
        , IDragHandler
        , IEndDragHandler
    {
        private static LEGO.WelraLor.Logger.ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public delegate void OnUpdatedButtonCount(int count);
        public delegate void OnUpdatedEditCount();

        /// <summary>
        /// In OnEndDrag, a release faster than this horizontal velocity flips one page, unless the
        /// drag already crossed into another page.
        /// </summary>
        private const float velocityThreshold = 75f;
        /// <summary>
        /// Sets programsLessY to this value minus the panel height, so the slim position depends on
        /// the panel height.
        /// </summary>
        private const float programsLessFixedHeight = 110f;
        private const float programsMorePctY = 0.8f;
        private const float gridLayoutPaddingLeft = 20f;
        /// <summary>
        /// Width given to each page dot when the dot row is resized in CreatePageDot.
        /// </summary>
        private const float pageButtonWidth = 5f;

        public RectTransform pagePrefab;
        public PageDot pageDotPrefab;
        public GameObject programButtonPrefab;
        public GameObject newProgramButtonPrefab;


        private CanvasGroup canvasGroup;
        private RectTransform rectTransform;
        public RectTransform pageDotRoot;


        /// <summary>
        /// Both counts are recomputed by CalculateUISizes, and rowsPerPage becomes 1 in slim mode.
        /// </summary>
        private int columnsPerPage = 5;
        private int rowsPerPage = 3;
        private Vector2 canvasSize = Vector2.zero;
        private Vector2 spacing = Vector2.zero;
        private Vector2 availableCanvasSize = Vector2.zero;

        private bool slimMode = true;
        private float programsLessY = programsLessFixedHeight;

        /// <summary>
        /// Button size and minimum gaps feed SetButtonCountForDimension and the spacing formula in
        /// CalculateUISizes.
        /// </summary>
        private Vector2 buttonSize = new Vector2(78f, 40f);
        private Vector2 minSpacing = new Vector2(3, 51f);

        private RectTransform lobbyCanvasTransform;
        public RectTransform lobbyBackgroundRectTransform;
        public RectTransform logoRectTransform;
        public RectTransform programBackgroundRectTransform;
        public ScrollRect scrollRect;
        public GameObject lessButton;
        public GameObject moreButton;

        public ProgramNameEditor programNameEditor;
        public EditBar editBar;

        /// <summary>
        /// Pages are stored in scroll order, and each dot is keyed by its zero-based page index.
        /// </summary>
        private List<Transform> pages = new List<Transform>();
        private Dictionary<int, PageDot> pageDots = new Dictionary<int, PageDot>();

        public float programsAnimTimeInSecs;
        public AnimationCurve foldingAnimationCurve;

        public float animSecondsPerPage;
        public AnimationCurve pageAnimationCurve;

        /// <summary>
        /// Set when scrolling moves the active page during a drag, so OnEndDrag skips the velocity
        /// flick; reset after each drag and flip.
        /// </summary>
        private bool changedPage;
        /// <summary>
        /// Both page indices are zero-based. CreatePage's pageIndex is one-based.
        /// </summary>
        public int targetPage;
        public int activePage;

        public int childCount = 1;
        /// <summary>
        /// Used both as the registry key and as the button's text.
        /// </summary>
        private readonly string newProgramButtonId = "NewProgram";
        /// <summary>
        /// Keyed by program name; holds the new-program button too, so ProgramButtonCount includes
        /// it.
        /// </summary>
        private Dictionary<string, ProgramButton> programButtonsById = new Dictionary<string, ProgramButton>();
        private List<ProgramButton> selectedForEdit = new List<ProgramButton>();

        private bool isAnimatingPrograms;
        /// <summary>
        /// Panel y for the expanded state; UpdatePageListHeights keeps it at or below zero.
        /// </summary>
        private float programsMoreY;

        // Delegates
        public OnUpdatedEditCount onUpdatedEditCount;

        public OnUpdatedButtonCount onUpdatedButtonCount;

        /// <summary>
        /// First entry of the sorted list at the last page rebuild; UserProgramUpdated compares
        /// saves against it.
        /// </summary>
        private UserProgram newestProgram;


        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            // The root canvas supplies the widths and heights that all layout math reads.
            lobbyCanvasTransform = transform.root as RectTransform;

            rectTransform = transform as RectTransform;
            canvasGroup = transform.GetComponentInParent<CanvasGroup>();

            // Replaces any inspector-assigned scroll rect with the one on this object.
            scrollRect = GetComponent<ScrollRect>();
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        private void Start()
        {
            // Both handlers run on every rescale. UpdatePageListHeights is registered first, so
            // DoProgramListUpdate lays out with the heights of this rescale.
            UIScaleController.onRescaled += UpdatePageListHeights;
            UIScaleController.onRescaled += DoProgramListUpdate;

            // New programs get buttons, and saves or renames refresh the pages.
            FindObjectOfType<UserProgramManager>().onProgramAdded += CreateUserProgramButton;
            FindObjectOfType<UserProgramManager>().onProgramSaved += UserProgramUpdated;
            // Heights must exist before ShowPrograms, which lays out pages and positions the panel
            // at programsLessY.
            UpdatePageListHeights();
            ShowPrograms(false);
            isAnimatingPrograms = false;
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        private void OnDestroy()
        {
            UIScaleController.onRescaled -= UpdatePageListHeights;
            UIScaleController.onRescaled -= DoProgramListUpdate;
        }

        #region PAGES

        /// <summary>
        /// Creates the page.
        /// </summary>
        /// <returns>The page.</returns>
        /// <param name="pageIndex">Page index.</param>
        private RectTransform CreatePage(int pageIndex)
        {
            RectTransform page = Instantiate(pagePrefab);
            page.name = "Page" + pageIndex;
            page.SetParent(scrollRect.content);
            page.localScale = Vector3.one;
            page.anchoredPosition3D = Vector3.zero;
            // pageIndex is one-based, so with a canvas 1024 wide page 1 sits at x 0 and page 3 at
            // x 2048 inside the content.
            page.anchoredPosition = new Vector2((pageIndex - 1) * canvasSize.x, 0); // position relative to content
            page.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, canvasSize.x);
            page.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, availableCanvasSize.y);

            GridLayoutGroup gridLayout = page.GetComponent<GridLayoutGroup>();
            gridLayout.spacing = spacing;
            // Half a gap on each side plus the gaps between columns fill the width exactly. With a
            // width of 1024 and 12 columns, spacing is (1024 − 12·78)/12 ≈ 7.33, so padding
            // truncates to 3.
            int horizontalPadding = (int)(spacing.x * 0.5f);
            gridLayout.padding.left = horizontalPadding;
            gridLayout.padding.right = horizontalPadding;

            return page;
        }

        /// <summary>
        /// Updates the pages.
        /// </summary>
        private void UpdatePages()
        {
            List<UserProgram> sortedList = AppManager.Instance.UserProgramManager.GetSortedList();

            if (sortedList.Count > 0)
            {
                // Kept empty-safe: with no programs, newestProgram keeps its previous value.
                newestProgram = sortedList[0];
            }

            // Buttons are moved to the content before their old pages are destroyed, so they
            // survive the rebuild.
            ClearPages();

            // Must be positive, because zero makes the modulo in CheckPageCount throw.
            int itemsPerPage = columnsPerPage * rowsPerPage;
            int buttonIndex = 0;

            int pageIndex = 1;
            RectTransform page = null;
            // buttonIndex is 0 here, so this always creates the first page.
            CheckPageCount(ref page, ref pageIndex, buttonIndex, itemsPerPage);


            // NewProgram button
            AddButtonToPage(programButtonsById[newProgramButtonId], page, ref buttonIndex);
            foreach (UserProgram up in sortedList)
            {
                // A page opens whenever buttonIndex reaches a multiple of itemsPerPage. With 5 per
                // page, the new-program button and 9 programs fill indices 0–9, which makes 2
                // pages.
                CheckPageCount(ref page, ref pageIndex, buttonIndex, itemsPerPage);

                // Programs without a registered button are skipped and take no slot.
                if (programButtonsById.ContainsKey(up.Name))
                {
                    AddButtonToPage(programButtonsById[up.Name], page, ref buttonIndex);
                }

            }

            // Dots exist only when there are two or more pages, so a single page activates none.
            if (pageDots.Count > 0)
            {
                targetPage = 0;
                pageDots[targetPage].Activate();
            }
        }

        /// <summary>
        /// Adds the button to page.
        /// </summary>
        /// <param name="programButton">Program button.</param>
        /// <param name="page">Page.</param>
        /// <param name="buttonIndex">Button index.</param>
        private void AddButtonToPage(ProgramButton programButton, RectTransform page, ref int buttonIndex)
        {
            programButton.transform.SetParent(page);
            programButton.transform.SetAsLastSibling();
            buttonIndex++;
        }

        /// <summary>
        /// Checks the page count.
        /// </summary>
        /// <param name="page">Page.</param>
        /// <param name="pageIndex">Page index.</param>
        /// <param name="buttonIndex">Button index.</param>
        /// <param name="itemsPerPage">Items per page.</param>
        private void CheckPageCount(ref RectTransform page, ref int pageIndex, int buttonIndex, int itemsPerPage)
        {
            // Runs before each add, so a page is created only when a button actually needs it.
            if (buttonIndex % itemsPerPage == 0)
            {
                page = CreatePage(pageIndex);
                pages.Add(page);

                // Add first page indicator
                if (pageIndex == 2)
                {
                    CreatePageDot(1);
                }

                if (pageIndex >= 2)
                {
                    CreatePageDot(pageIndex);
                }

                pageIndex++;
            }
        }

        /// <summary>
        /// Clears the pages.
        /// </summary>
        private void ClearPages()
        {
            // Clear page indicator
            foreach (Transform t in pageDotRoot)
            {
                if (t != this.pageDotRoot)
                {
                    // Unity's Destroy is deferred to the end of the frame, so the children being
                    // enumerated stay in place during this loop.
                    Destroy(t.gameObject);
                }
            }

            pageDots.Clear();

            // Hide ProgramButtons
            foreach (KeyValuePair<string, ProgramButton> kv in programButtonsById)
            {
                // Moves the buttons out of the pages about to be destroyed, which would otherwise
                // take the buttons with them.
                kv.Value.transform.SetParent(scrollRect.content);
            }

            // Clear pages
            foreach (Transform page in pages)
            {
                Destroy(page.gameObject);
            }
            // The list is cleared so that the page count and normalized positions reflect only the
            // pages built next.
            pages.Clear();
        }

        /// <summary>
        /// Creates the page dot.
        /// </summary>
        /// <param name="pageIndex">Page index.</param>
        private void CreatePageDot(int pageIndex)
        {
            PageDot pageDot = Instantiate(pageDotPrefab);
            pageDot.transform.SetParent(pageDotRoot);
            pageDot.transform.SetAsLastSibling();
            pageDot.transform.localPosition = Vector3.zero;
            pageDot.transform.localScale = Vector3.one;
            // Dots are keyed zero-based, so page 3 gets key 2, matching activePage and targetPage.
            pageDots.Add(pageIndex - 1, pageDot);

            // Resize page indicator rect depending on page indicator count
            HorizontalLayoutGroup layoutGroup = pageDotRoot.GetComponent<HorizontalLayoutGroup>();

            // pages already includes the new page here. For example, 3 pages with a layout spacing
            // of 10 give a width of 3·5 + 2·10 = 35.
            pageDotRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                pages.Count * pageButtonWidth + (pages.Count - 1) * layoutGroup.spacing);
        }

        /// <summary>
        /// Sets the index of the active page, the active page dot & physical page.
        /// </summary>
        /// <param name="index">Index.</param>
        private void SetActivePage(int index)
        {
            foreach (KeyValuePair<int, PageDot> kv in pageDots)
            {
                kv.Value.Deactivate();
            }

            activePage = index;
            if (pageDots.Count > 0)
            {
                // Throws if index has no dot, so callers clamp the index to 0 through pages.Count
                // − 1 first.
                pageDots[activePage].Activate();
            }
        }

        /// <summary>
        /// Performs the page flip, assumes valid target ID.
        /// </summary>
        /// <param name="pTargetPage">P target page.</param>
        private void FlipPages(int pTargetPage)
        {
            float newNormPos = 0;
            if (pages.Count > 1)
            {
                // Maps a page to the scroll position from 0 to 1. With 4 pages, target 2 gives 2/3
                // ≈ 0.667. A single page stays at 0.
                newNormPos = (float)pTargetPage / (float)(pages.Count - 1);
            }

            if (!Mathf.Approximately(scrollRect.horizontalNormalizedPosition, newNormPos))
            {
                // Both calls use the string overload, so a running flip is stopped before the new
                // one starts and only one animates.
                StopCoroutine("AnimatePageFlip");
                StartCoroutine("AnimatePageFlip", newNormPos);
            }
        }

        /// <summary>
        /// Updates page indicator and flips to specified program page.
        /// </summary>
        private void AdjustPagesOnButtonCountChange()
        {
            // Keeps the current page when it still exists. If page 3 was active but only 2 pages
            // remain, page 1 is chosen.
            targetPage = Mathf.Clamp(activePage, 0, pages.Count - 1);
            // The content width is updated before flipping, so the normalized position maps onto
            // the new page count.
            SetScrollRectSize();
            FlipPages(targetPage);
            SetActivePage(targetPage);
        }

        #endregion PAGES

        #region PROGRAM_DISPLAY

        private void AddNewProgramButton()
        {
            ProgramButton newProgramButton = CreateProgramButton(newProgramButtonId, newProgramButtonPrefab);
            newProgramButton.SetSelection(false);
        }

        public void RemoveUserProgramButton(UserProgram userProgram, bool updatePages)
        {
            RemoveProgramButton(userProgram.Name);

            if (updatePages)
            {
                UpdatePages();
            }
        }

        public void UserProgramUpdated(UserProgram userProgram, string renamedFrom)
        {
            if (String.IsNullOrEmpty(renamedFrom))
            {
                // A plain save rebuilds the pages unless the saved program has the same name as
                // newestProgram. A null program or no newest program always rebuilds.
                if (newestProgram == null || userProgram == null ||
                    !userProgram.Name.Equals(newestProgram.Name))
                {
                    logger.Debug("User program '" + (userProgram != null ? userProgram.Name : null) + "' saved - updating pages");
                    UpdatePages();
                }
            }
            else
            {
                logger.Debug("User program '" + renamedFrom + "' renamed to " + userProgram.Name +
                             " - button for old name exists: " + programButtonsById.ContainsKey(renamedFrom) +
                             " - button for new name exists: " + programButtonsById.ContainsKey(userProgram.Name));
                // On a rename, a button is created under the new name and the pages are rebuilt,
                // unless a button with that name already exists.
                CreateUserProgramButton(userProgram, true);
            }
        }

        public void CreateUserProgramButton(UserProgram userProgram, bool updatePages)
        {
            // Duplicate names are ignored with no callback and no rebuild, which keeps one button
            // per name.
            if (programButtonsById.ContainsKey(userProgram.Name))
            {
                return;
            }

            ProgramButton newButton = CreateProgramButton(userProgram.Name);
            newButton.onEditToggled += OnEditModeButtonToggled;
            newButton.onEditNameActivated += OnEditNameActivated;
            // Name editing notifies both the name editor and the edit bar.
            newButton.onEditNameActivated += editBar.OnEditNameActivated;

            // New buttons adopt whichever lobby mode is current.
            if (LobbyManager.IsInLobbyEditModus())
            {
                newButton.SetEditMode();
            }
            else
            {
                newButton.SetDefaultMode();
            }   
            

            if (updatePages)
            {
                UpdatePages();
            }

            // Fires even when updatePages is false, so batch adds report each count.
            CallUpdatedButtonCountDelegate();
        }

        public void PopulateUserPrograms(List<UserProgram> userPrograms)
        {
            ClearProgramButtons();
            // Recreated first, because UpdatePages indexes the new-program key directly.
            AddNewProgramButton();
            AddProgramButtons(userPrograms);

            // Sticky new program
            programButtonsById[newProgramButtonId].SetDefaultMode();

            CallUpdatedButtonCountDelegate();
        }

        private ProgramButton CreateProgramButton(string programName)
        {
            return CreateProgramButton(programName, programButtonPrefab);
        }

        private ProgramButton CreateProgramButton(string buttonId, GameObject buttonPrefab)
        {
            GameObject button = Instantiate(buttonPrefab);
            ProgramButton programButton;
            // Only the new-program id gets the NewProgramButton component; every other id gets a
            // plain ProgramButton.
            if (buttonId.Equals(newProgramButtonId))
            {
                programButton = button.AddComponent<NewProgramButton>();
            }
            else
            {
                programButton = button.AddComponent<ProgramButton>();
            }
            RectTransform rt = programButton.transform as RectTransform;
            rt.SetParent(scrollRect.content);
            rt.anchoredPosition3D = Vector3.zero;
            rt.localScale = Vector3.one;

            programButton.SetText(buttonId);
            // Dictionary.Add throws on an existing id, so callers must make sure the id is absent.
            programButtonsById.Add(buttonId, programButton);
            return programButton;
        }

        public void AddProgramButtons(List<UserProgram> userPrograms)
        {
            foreach (UserProgram up in userPrograms)
            {
                CreateUserProgramButton(up, false);
            }
        }

        public void RemoveProgramButton(string key)
        {
            if (programButtonsById.ContainsKey(key))
            {
                // The key is removed right away, although Destroy only takes effect at the end of
                // the frame.
                Destroy(programButtonsById[key].gameObject);
                programButtonsById.Remove(key);
            }
            else
            {
                logger.Warn("Trying to remove button with key " + key + ", but key wasn't found");
            }

            // The count callback fires even when the key was missing.
            CallUpdatedButtonCountDelegate();
        }

        public void ClearProgramButtons()
        {
            foreach (KeyValuePair<string, ProgramButton> kv in programButtonsById)
            {
                Destroy(kv.Value.gameObject);
            }

            programButtonsById.Clear();
        }

// ===============
// EDIT MODE FUNCS
// ===============

        /// <summary>
        /// Sets all buttons to selected or not.
        /// </summary>
        /// <param name="activate">If set to <c>true</c> buttons will be selected and registered in the
        /// selectedForEditMode List.</param>
        public void ToggleProgramButton(string programName, bool activate)
        {
            // SetSelection is called only when the requested state differs from membership in
            // selectedForEdit. An unknown name throws KeyNotFoundException.
            if ((activate && !selectedForEdit.Contains(programButtonsById[programName])) ||
                (!activate && selectedForEdit.Contains(programButtonsById[programName])))
            {
                programButtonsById[programName].SetSelection(activate);
            }
        }

        /// <summary>
        /// Selects or deselects all program buttons.
        /// </summary>
        /// <param name="activate">If set to <c>true</c> all buttons will be be selected and all will be de-selected
        /// if <c>false</c>.</param>
        /// <returns>The number of program buttons.</returns>
        public int ToggleAllProgramButtons(bool activate)
        {
            foreach (KeyValuePair<string, ProgramButton> kv in programButtonsById)
            {
                // The new-program button is never selectable.
                if (kv.Key == newProgramButtonId)
                {
                    continue;
                }

                ToggleProgramButton(kv.Key, activate);
            }

            // Excludes the new-program button, so 8 registered buttons return 7.
            return programButtonsById.Count - 1;
        }


        public void DuplicateSelectedPrograms()
        {
            foreach (ProgramButton programButton in selectedForEdit)
            {
                string programName = programButton.ProgramName;
                // A null result means the copy failed, and the user is shown a naming error for
                // that program.
                if (AppManager.Instance.UserProgramManager.DuplicateUserProgram(programName) == null)
                {
                    AppManager.Instance.GUIManager.DialogController.DisplayProgramNamingErrorDialog(programName);
                }
            }

            // Clears the selection before the rebuild, then clamps back to the current page.
            ToggleAllProgramButtons(false);
            CallUpdatedEditCountDelegate();
            CallUpdatedButtonCountDelegate();
            UpdatePages();
            AdjustPagesOnButtonCountChange();
        }

        public void ShowExportForSelectedProgram(bool exportForTablet)
        {
            // Export needs exactly one selected program; any other count just clears the
            // selection.
            if (SelectedForEditCount == 1)
            {
                UserProgram up = AppManager.Instance.UserProgramManager.GetSavedUserProgram(selectedForEdit[0].ProgramName);

                logger.Debug("Exporting program - " + up.Path);
                string filepath = UserProgramManager.ExportUserProgramToEV3Format(up, exportForTablet);

                // Uses Android JNI to pass the exported file as a java.io.File, along with the
                // program name and an empty string, to a static Java sharing method.
                AndroidJavaObject file = new AndroidJavaObject("java.io.File", filepath);
                AndroidJavaClass fileUtil = new AndroidJavaClass("com.quariro.ev3.sharing.ShareUtil");
                fileUtil.CallStatic("shareProgram", up.Name, string.Empty, file);
            }
            else
            {
                ToggleAllProgramButtons(false);
            }
        }

        public void DeleteSelectedPrograms()
        {
            foreach (ProgramButton programButton in selectedForEdit)
            {
                string programName = programButton.ProgramName;
                AppManager.Instance.UserProgramManager.RemoveUserProgram(programName);
                // Removes entries directly instead of through RemoveProgramButton, so no warning
                // or per-item count callback fires.
                programButtonsById.Remove(programName);
                Destroy(programButton.gameObject);
            }

            // Cleared after the loop, because the list cannot change while it is being enumerated.
            selectedForEdit.Clear();
            CallUpdatedEditCountDelegate();
            CallUpdatedButtonCountDelegate();
            UpdatePages();
            AdjustPagesOnButtonCountChange();
        }

        public void AddDefaultModeListeners()
        {
            foreach (KeyValuePair<string, ProgramButton> kv in programButtonsById)
            {
                // Applies to every button, the new-program button included.
                kv.Value.SetDefaultMode();
            }
        }

        public void AddEditModeListeners()
        {
            foreach (KeyValuePair<string, ProgramButton> kv in programButtonsById)
            {
                kv.Value.SetEditMode();
            }
        }

        #endregion PROGRAM_DISPLAY

        #region ScrollRect

        public void OnScrollValueChanged()
        {
            // Returns early when there is a single page or the position is at or left of the first
            // page.
            if (pageDots.Count == 0 || scrollRect.horizontalNormalizedPosition <= 0)
            {
                return;
            }
            
            float normPos = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition);

            // For example, with 3 pages a position of 0.3 gives round(0.6) = page 1.
            int newPage = Mathf.RoundToInt((pages.Count - 1) * normPos);
            if (newPage != activePage)
            {
                changedPage = true;
                SetActivePage(newPage);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Buttons on this canvas group and the palette top stop taking input until the drag
            // ends.
            ToggleScrollingInteraction(false);
        }

        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            ToggleScrollingInteraction(true);

            // A single page never flips.
            if (activePage == 0 && pages.Count == 1)
            {
                return;
            }

            targetPage = activePage;
            if (!changedPage)
            {
                // Positive x velocity means the content moves right, so a flick goes to the
                // previous page. A velocity of 120 goes back one page; −120 goes forward one.
                if (scrollRect.velocity.x > velocityThreshold)
                {
                    targetPage -= 1;
                }
                else if (scrollRect.velocity.x < -velocityThreshold)
                {
                    targetPage += 1;
                }
            }

            changedPage = false;

            // Keeps a flick at either end on a real page.
            targetPage = Mathf.Clamp(targetPage, 0, pages.Count - 1);

            FlipPages(targetPage);
        }

        #endregion ScrollRect

// ===============
// EDIT MODE STUFF
// ===============

        /// <summary>
        /// Called by the program buttons when toggled between edit and default mode.
        /// </summary>
        /// <param name="programName">Program name.</param>
        /// <param name="activated">If set to <c>true</c> activated.</param>
        private void OnEditModeButtonToggled(string programName, bool activated)
        {
            if (activated)
            {
                // List.Add accepts duplicates; ToggleProgramButton only calls SetSelection when
                // the state differs.
                selectedForEdit.Add(programButtonsById[programName]);
            }
            else
            {
                selectedForEdit.Remove(programButtonsById[programName]);
            }

            CallUpdatedEditCountDelegate();
        }

        /// <summary>
        /// Called by the program button when an edit namegfield is activated.
        /// </summary>
        /// <param name="programName">Program name.</param>
        private void OnEditNameActivated(string programName)
        {
            programNameEditor.Activate(programName);
        }

        #region PROGRAM_CONTAINER_POSITIONING

        public bool IsSlimMode
        {
            get { return slimMode; }
        }

        public bool IsAnimatingPrograms
        {
            get { return isAnimatingPrograms; }
        }

        /// <summary>
        /// Shows the programs - ignoring program container position changes.
        /// </summary>
        /// <param name="more">Submit <c>true</c> if you want to show more than one row at a time (scaled if needed)
        /// programs. Use <c>false</c> for a single row of programs.</param>
        public void ShowPrograms(bool more)
        {
            ToggleMoreLessButtons(more);

            if (more)
            {
                ShowTall();
            }
            else
            {
                ShowSlim();
            }

            // Jumps to the final y at once, unlike AnimateShowPrograms.
            SetContainerPosition(more ? programsMoreY : programsLessY);
        }

        /// <summary>
        /// Animates the show program container.
        /// </summary>
        /// <param name="more">Set <c>true</c> if you show more than one row of programs; <c>false</c> if only
        /// one row is desired.</param>
        public void AnimateShowPrograms(bool more)
        {
            ToggleMoreLessButtons(more);

            if (more)
            {
                // The layout is rebuilt for the new height before the panel starts moving.
                ShowTall();
            }
            else
            {
                ShowSlim();
            }

            isAnimatingPrograms = true;
            StartCoroutine(DoAnimateShowPrograms(more));
        }

        private void ToggleMoreLessButtons(bool more)
        {
            lessButton.SetActive(more);
            moreButton.SetActive(!more);
        }

        private void ShowTall()
        {
            slimMode = false;
            DoProgramListUpdate();
        }

        private void ShowSlim()
        {
            slimMode = true;
            DoProgramListUpdate();
        }

        private void DoProgramListUpdate()
        {
            // Sizes must come before the page rebuild, and the rebuild before the scroll rect
            // size, which depends on pages.Count. The view then resets to the first page.
            CalculateUISizes();
            UpdatePages();
            SetScrollRectSize();

            SetActivePage(0);
            scrollRect.horizontalNormalizedPosition = 0;
        }

        private IEnumerator DoAnimateShowPrograms(bool more)
        {
            Modi.LobbyModus lobbyModus = AppManager.UIMainModus.Modus as Modi.LobbyModus;
            // The current main modus must be a LobbyModus. An animation modus stays pushed until
            // the loop ends and is popped afterwards.
            lobbyModus.EditModus.PushModus(new LobbyAnimationModus(this));

            float lerpValue = 0f;
            float actualLerp = lerpValue;

            bool firstRun = true;
            // The loop ends only when GetLerpValue sets lerpValue to exactly 1.
            while (lerpValue != 1f)
            {
                actualLerp = GuiUtil.GetLerpValue(ref lerpValue, ref firstRun, programsAnimTimeInSecs, !more);
                // The curve-shaped value moves y between the slim and expanded positions.
                float newY = Mathf.Lerp(programsLessY, programsMoreY,
                    foldingAnimationCurve.Evaluate(actualLerp));
                
                SetContainerPosition(newY);
                yield return null;
            }

            isAnimatingPrograms = false;
            lobbyModus.EditModus.PopModus();
        }


        #endregion PROGRAMM_CONTAINER

        /// <summary>
        /// Animates the page flip.
        /// </summary>
        /// <returns>The page flip.</returns>
        /// <param name="nextNormPos">Normalized position of the target page.</param>
        private IEnumerator AnimatePageFlip(float nextNormPos)
        {
            float prevNormPos = scrollRect.horizontalNormalizedPosition;

            float lerpValue = 0;
            float actualLerp = lerpValue;
            bool firstRun = false;
            
            float normalizedDist = Mathf.Abs(prevNormPos - nextNormPos);
            // Converts the distance into pages. Going from 0 to 0.5 with 5 pages covers 2 pages,
            // so the duration is 2 × animSecondsPerPage.
            float dist = normalizedDist * (pages.Count - 1);
            
            // Adjust time for distance, so page turning will take the same time regardless of distance moved
            while (lerpValue != 1f)
            {
                actualLerp = GuiUtil.GetLerpValue(ref lerpValue, ref firstRun, animSecondsPerPage * Mathf.Abs(dist), false);
                float newNormPos = Mathf.Lerp(prevNormPos, nextNormPos, pageAnimationCurve.Evaluate(actualLerp));
                scrollRect.horizontalNormalizedPosition = newNormPos;
                yield return null;
            }

            // Cleared again so the next drag can use the velocity flick.
            changedPage = false;
        }

        public void ToggleInteraction(bool interactable)
        {
            canvasGroup.interactable = interactable;
        }

        #region UI_SIZING

        private void SetScrollRectSize()
        {
            float contentWidth = canvasSize.x * pages.Count;
            float contentHeight = programBackgroundRectTransform.rect.height;
            if (IsSlimMode)
            {
                // Slim mode subtracts the part of the panel pushed down. With a panel height of
                // 400, programsLessY is 110 − 400 = −290, which leaves 110.
                contentHeight -= Mathf.Abs(programsLessY);
            }
            SetScrollRectSize(contentWidth, contentHeight);
        }

        private void SetScrollRectSize(float contentWidth, float contentHeight)
        {
            // The container spans the whole canvas width; the content is one canvas width per
            // page.
            rectTransform.sizeDelta = new Vector2(lobbyCanvasTransform.rect.width, contentHeight);
            scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentWidth);
            scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);
        }

        private void SetContainerPosition(float newY)
        {
            programBackgroundRectTransform.anchoredPosition =
                new Vector2(programBackgroundRectTransform.anchoredPosition.x, newY);
        }

        /// <summary>
        /// Calculates the UI sizes.
        /// </summary>
        private void CalculateUISizes()
        {
            canvasSize = new Vector2(lobbyCanvasTransform.rect.width, lobbyCanvasTransform.rect.height);

            lobbyBackgroundRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, canvasSize.y);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, canvasSize.x);

            // The usable height is the panel height, plus programsMoreY and the content's y
            // offset, minus the dot row and 4 more units.
            availableCanvasSize = new Vector2(canvasSize.x,
                programBackgroundRectTransform.rect.height + programsMoreY + scrollRect.content.anchoredPosition.y -
                pageDotRoot.rect.height - 4);

            // Columns treat the sides as spacing, and the leftover width becomes the gaps via the
            // spacing formula below.
            SetButtonCountForDimension(ref columnsPerPage, availableCanvasSize.x,
                buttonSize.x, minSpacing.x, true);

            if (slimMode)
            {
                rowsPerPage = 1;
            }
            else
            {
                SetButtonCountForDimension(ref rowsPerPage, availableCanvasSize.y,
                    buttonSize.y, minSpacing.y, false);
            }

            // Splits the leftover width evenly across the columns, while the vertical gap stays at
            // its minimum.
            spacing = new Vector2((availableCanvasSize.x - columnsPerPage * buttonSize.x) / columnsPerPage, minSpacing.y);

            SetScrollRectSize();
        }

        private void SetButtonCountForDimension(ref int pButtonCount, float pAvailableCanvasSize,
            float pButtonSize, float pSpacing, bool countSidesAsSpacing)
        {
            // Without side spacing, one extra gap is added because n buttons need only n − 1 gaps.
            // For rows with 200 available, the value is 251 and each item is 91, so 2 rows fit.
            float value = countSidesAsSpacing ? pAvailableCanvasSize : pAvailableCanvasSize + pSpacing;
            float itemSize = pButtonSize + pSpacing;
            pButtonCount = 0;
            // The comparison is strict, so an exact fit is not counted. For columns, a width of
            // 1024 with items of 81 gives 12.
            while (value > itemSize)
            {
                value -= itemSize;
                pButtonCount++;
            }
        }

        #endregion UI_SIZING

        #region INTERFACE_FUNCTIONS

        public bool DoesProgramNameExist(string programName)
        {
            return programButtonsById.ContainsKey(programName);
        }

        public void RenameProgram(string currentName, string newName)
        {
            // Throws KeyNotFoundException if currentName has no button.
            ProgramButton programButton = programButtonsById[currentName];
            // The old key is dropped before the rename call and put back only if the rename is
            // refused.
            programButtonsById.Remove(currentName);
            if (!AppManager.Instance.UserProgramManager.RenameUserProgram(currentName, newName))
            {
                // A refused name (e.g. the same name once trimmed) leaves the program's button.
                programButtonsById.Add(currentName, programButton);
                return;
            }
            GameObject.Destroy(programButton);

            // Re-applies the dot state for the unchanged page.
            SetActivePage(activePage);
        }

        #endregion

        private void UpdatePageListHeights()
        {
            Rect programsBgRect = programBackgroundRectTransform.rect;
            float userProgramsHeight = programsBgRect.height;
            float availableHeight = userProgramsHeight - lobbyCanvasTransform.rect.height -
                                    lobbyBackgroundRectTransform.anchoredPosition.y - logoRectTransform.anchoredPosition.y +
                                    logoRectTransform.rect.height;
            // Positions the slim panel below its resting place by its height minus 110. A height
            // of 400 gives −290.
            programsLessY = programsLessFixedHeight - userProgramsHeight;
            // Never positive: a negative available height clamps the expanded y to 0.
            programsMoreY = Mathf.Min(0f, -availableHeight);
        }
        
        private void CallUpdatedEditCountDelegate()
        {
            // The delegates may have no subscribers, so they are checked for null before invoking.
            if (onUpdatedEditCount != null)
            {
                onUpdatedEditCount();
            }
        }

        private void CallUpdatedButtonCountDelegate()
        {
            if (onUpdatedButtonCount != null)
            {
                onUpdatedButtonCount(ProgramButtonCount);
            }
        }

        private void ToggleScrollingInteraction(bool interactable)
        {
            ToggleInteraction(interactable);
            // The palette top canvas is toggled together with this container.
            AppManager.Instance.GUIManager.PaletteTopCanvasGroup.interactable = interactable;
        }

        #region GETTER/SETTER

        public Vector2 Spacing
        {
            get { return spacing; }
        }

        public Vector2 ButtonSize
        {
            get { return buttonSize; }
        }

        public int ProgramButtonCount
        {
            // Counts the new-program button as well.
            get { return programButtonsById.Count; }
        }

        public int SelectedForEditCount
        {
            get { return selectedForEdit.Count; }
        }

        #endregion
    }
}
