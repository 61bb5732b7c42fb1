using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LEGO.WelraLor.Logger;
using System;
using BlockDefs;
using Messaging;
using EV3Programs.Common;
using Managers;
using Analytics;
using UI.Dialogs;
using EV3Programs.Compiler;

namespace UI
{

	/// <summary>
	/// Owns the shared web view and a stack of open dialog panels, top = most recently opened;
	/// every dialog is built as a base panel with a type-specific container parented inside it.
	/// </summary>
	public class DialogController : MonoBehaviour
	{
		
		#region Serialized fields - make Inspector pretty

		public CanvasGroup BackgroundImage;
		public Sprite whiteBackgroundSprite;
		
		[Header ("DialogPrefabs")]
		public GameObject BaseDialogPrefab;
		public GameObject WebDialogContainer;
		public GameObject LangDialogContainer;
		public GameObject ConnectionDialogContainer;
		public GameObject StandardDialogPrefab;
		public GameObject YesNoDialogPrefab;
		public GameObject HelpDialogPrefab;
		UniWebView uniWebView;
		#endregion

		/// <summary>
		/// One entry of the web page history: what to reopen, in which web dialog layout, and for
		/// which robot.
		/// </summary>
		public class WebURLStackItem
		{
			public string WebURL;
			public WebDialog.DialogType DialogType;
			public string RobotName;
		}

		static readonly LEGO.WelraLor.Logger.ILog logger = LEGO.WelraLor.Logger.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary> Dialog sizes </summary>
		readonly Vector2 StandardDialogDimensions = new Vector2(150f, 110f);
		readonly Vector2 WideErrorDialogDimensions = new Vector2(185f, 110f);
		readonly Vector2 ConnectionDialogDimensions = new Vector2(185f, 175f);
		readonly Vector2 TermsDialogDimensions = new Vector2(245f, 290f);
		readonly Vector2 LangDialogDimensions = new Vector2(260f, 270f);
		readonly Vector2 TutorialsDimensions = new Vector2 (355f, 290f);
		readonly Vector2 HelpDialogDimensions = new Vector2 (355f, 290f);
		
		/// <summary>
		/// Every panel is pushed on creation, but closing does not pop it; only DestroyAllDialogs
		/// empties this stack.
		/// </summary>
		Stack<DialogPanel> activeDialogs = new Stack<DialogPanel>();
		/// <summary>
		/// Web pages that can be reopened later with ShowWebURLFromStack, independent of which
		/// dialogs are on screen.
		/// </summary>
		Stack<WebURLStackItem> webURLsStack = new Stack<WebURLStackItem>();

		/// <summary>
		/// Gets the current panel.
		/// </summary>
		/// <value>The current panel.</value>
		public DialogPanel CurrentPanel {
			get { return activeDialogs.Count > 0 ? activeDialogs.Peek() : null; }
		}

		public string emptyPageURLPath {
			get { return "file:///android_asset/emptyPage.html"; }
		}

		/// <summary>
		/// A single web view is created once and handed to every web dialog, so all web dialogs
		/// share its page, insets and visibility.
		/// </summary>
		void Awake() {
			GameObject uniWebViewGameObject = new GameObject();
			uniWebView = uniWebViewGameObject.AddComponent<UniWebView>();

			// A top inset equal to the full screen height leaves no visible area, so the view
			// stays out of sight until a dialog sets its own insets.
			uniWebView.insets = new UniWebViewEdgeInsets (0, 0, Screen.height, 0);
			uniWebView.ShowToolBar(false);
			uniWebView.zoomEnable = false;
			uniWebView.SetShowSpinnerWhenLoading(false);
			uniWebView.backButtonEnable = true;
			uniWebView.Load(emptyPageURLPath);
		}

		void Update(){
			// The Android back button closes only the topmost dialog, and only if that panel
			// contains a BaseDialog.
			if (Input.GetKeyDown (KeyCode.Escape)
				&& CurrentPanel != null) {
				BaseDialog baseDialog = CurrentPanel.GetComponentInChildren<BaseDialog> ();
				if (baseDialog != null) {
					baseDialog.Close ();
				}
			}
		}

		/// <summary>
		/// Replaces the dialog type in stack.
		/// </summary>
		/// <param name="webURLStackItem">Web URL stack item.</param>
		/// <param name="dialogTypeToReplace">Dialog type to replace.</param>
		public void ReplaceDialogTypeInStack(WebURLStackItem webURLStackItem, WebDialog.DialogType dialogTypeToReplace) {
			// ToArray lists the top element first, while the Stack constructor pushes in array
			// order, so the array is reversed before the stack is rebuilt from it; e.g.
			// top-to-bottom A,B,C stays A,B,C.
			WebURLStackItem[] array = webURLsStack.ToArray ();
			for (int arrayIndex = 0; arrayIndex < array.Length; arrayIndex++) {
				// Only the first match from the top is replaced; if no item has that type, the new
				// item goes on top instead.
				if (array [arrayIndex].DialogType == dialogTypeToReplace) {
					array [arrayIndex] = webURLStackItem;
					Array.Reverse (array);
					webURLsStack.Clear ();
					webURLsStack = new Stack<WebURLStackItem> (array);
					return;
				}
			}
			webURLsStack.Push (webURLStackItem);
		}

		/// <summary>
		/// Pops the WebURL stack and shows the WebURL and dialog type.
		/// </summary>
		public void ShowWebURLFromStack() {
			if (webURLsStack.Count > 0) {
				WebURLStackItem webURLStackItem = webURLsStack.Pop ();
				DisplayWebDialogFromStackItem (webURLStackItem);
			}
		}

		/// <summary>
		/// Clears the WebURL stack.
		/// </summary>
		public void ClearWebURLsStack(){
			webURLsStack.Clear ();
		}

		/// <summary>
		/// Peeks the WebURL stack and shows the current index WebURL.
		/// </summary>
		public WebURLStackItem PeekWebURLsStack() {
			if (webURLsStack.Count > 0) {
				return webURLsStack.Peek ();
			}
			return null;
		}

		/// <summary>
		/// Pops the element from WebURL stack.
		/// </summary>
		public void PopElementFromWebURLsStack() {
			// Throws InvalidOperationException when the stack is empty; check with
			// PeekWebURLsStack first.
			webURLsStack.Pop ();
		}

		/// <summary>
		/// Sets up a dialog box from the prefab BaseDialogPrefab.
		/// </summary>
		private GameObject CreateBaseDialog(Vector2 dimensions, bool animate)
		{
			GameObject dialog = Instantiate(BaseDialogPrefab) as GameObject;
			// worldPositionStays false keeps the prefab's local layout relative to the dialog
			// canvas instead of its world position.
			dialog.transform.SetParent(AppManager.Instance.GUIManager.DialogCanvas.transform, false);
			DialogPanel panel = dialog.GetComponent<DialogPanel>();
			RectTransform rectTransform = panel.transform as RectTransform;
			// Size has to be set before OpenDialog, which uses the height to place the panel below
			// the screen.
			rectTransform.sizeDelta = dimensions;
			dialog.SetActive(true);
			panel.OpenDialog(animate);
			// Pushed after OpenDialog, yet OpenDialog runs its BaseDialog lookup a frame later, so
			// the container added by the caller is in place by then.
			activeDialogs.Push(panel);
			return dialog;
		}

		private WebDialog CreateWebDialog(Vector2 dimensions, bool animate = true)
		{
			GameObject container = CreateDialogContainer(dimensions, WebDialogContainer, animate);
			WebDialog dialog = container.GetComponent<WebDialog>();
			dialog.UniWebView = uniWebView;
			return dialog;
		}

		/// <summary>
		/// Displays the web dialog.
		/// </summary>
		public void DisplayWebDialog(WebDialog.DialogType type)
		{
			logger.Info("Open Dialog of type: Web");
			WebDialog webDialog = CreateWebDialog(TermsDialogDimensions);
			webDialog.InitializeWebDialog(type);
		}

		/// <summary>
		/// Displays the tutorials web dialog.
		/// </summary>
		public void DisplayTutorialsWebDialog(string robotName)
		{
			logger.Info("Open Dialog of type: Web.Tutorial");
			var eventParams = new Dictionary<string, string>();
			eventParams.Add("robotName",robotName);
			AppManager.Instance.Flurry.LogEvent("Lobby Open Tutorial", eventParams);
			WebDialog webDialog = CreateWebDialog(TutorialsDimensions);
			webDialog.InitializeTutorialsWebDialog(robotName);
		}
		
		/// <summary>
		/// Displays the PDF web dialog.
		/// </summary>
		/// <param name="pdfURL">Pdf URL.</param>
		public void DisplayPDFWebDialog(string pdfURL)
		{
			logger.Info("Open Dialog of type: Web.PDF");
			// PDFs use the whole screen in canvas units, worked out afresh on each call so it
			// follows the current screen size.
			Vector2 pdfDialogSize = GetPDFWebDialogSize();
			WebDialog webDialog = CreateWebDialog(pdfDialogSize);
			webDialog.InitializePDFWebDialog(pdfURL);
		}

		/// <summary>
		/// Displays the web dialog from stack.
		/// </summary>
		/// <param name="webURLStackItem">Web URL stack item.</param>
		private void DisplayWebDialogFromStackItem(WebURLStackItem webURLStackItem) {
			logger.Info("Open Dialog of from stack");
			// Layout follows the stored type, so a reopened page gets the same size it had when
			// first shown.
			Vector2 dialogDimensions = Vector2.zero;
			switch (webURLStackItem.DialogType) {
			case WebDialog.DialogType.Tutorials:
				dialogDimensions = TutorialsDimensions;
				break;
			case WebDialog.DialogType.PDF:
				dialogDimensions = GetPDFWebDialogSize();
				break;
			default:
				dialogDimensions = TermsDialogDimensions;
				break;
			}
			WebDialog webDialog = CreateWebDialog(dialogDimensions);
			webDialog.InitializeWebDialogFromStack(webURLStackItem);
		}

		/// <summary>
		/// Creates the dialog container, depeding on the type of the desired 
		/// dialog to display i.e. DeviceManager for example.
		/// </summary>
		/// <returns>The dialog container.</returns>
		/// <param name="dimensions">Dimensions.</param>
		/// <param name="animate">If set to <c>true</c> animate.</param>
		private GameObject CreateDialogContainer(Vector2 dimensions, GameObject dialogContainerPrefab, bool animate = true)
		{
			// The canvas is enabled before the panel is created so the panel can read the canvas
			// height when it positions itself.
			AppManager.Instance.GUIManager.EnableDialogCanvas(true);
			GameObject dialog = CreateBaseDialog(dimensions, animate);
			GameObject container = Instantiate(dialogContainerPrefab) as GameObject;
			container.transform.SetParent(dialog.transform, false);
			return container;
		}

		/// <summary>
		/// Gets the standard localized dialog with the given texts.
		/// </summary>
		/// <returns>The standard localized dialog.</returns>
		/// <param name="closeButtonText">Close button text.</param>
		/// <param name="headerText">Header text.</param>
		/// <param name="bodyText">Body text.</param>
		private StandardDialog GetStandardLocalizedDialog(string closeButtonText, string headerText, string bodyText)
		{
			GameObject container = CreateDialogContainer(StandardDialogDimensions, StandardDialogPrefab);
			var dialog = container.GetComponent<StandardDialog>();
			dialog.SetText(closeButtonText, headerText, bodyText);
			return dialog;
		}

		/// <summary>
		/// Displays the language dialog.
		/// </summary>
		public void DisplayLanguageDialog()
		{
			logger.Info("Open Dialog of type: Language");
			CreateDialogContainer(LangDialogDimensions, LangDialogContainer);
		}

		/// <summary>
		/// Displays the compile error dialog.
		/// </summary>
		/// <param name="cr">Compilation result.</param>
		public void DisplayCompileErrorDialog(CompilationResult cr)
		{
			logger.Info ("Open Dialog of type: CompileError");
			ILocalizationHelper localization = BuildConfigurationManager.Instance.LocalizationHelper;

			// A duplicate case warning wins over an unreachable case warning; with neither, the
			// dialog opens with an empty body.
			string warningText = string.Empty;

			if (cr.warnings.Any(warning => warning is DuplicateSwitchValueWarning)){
				warningText = localization.LocalizedString("MessagesWarningsErrors.DuplicateCaseError");
			} else if (cr.warnings.Any(warning => warning is UnreachableSwitchTabWarning)){
				warningText = localization.LocalizedString("TabletStrings.CaseHasInvalidValueError");
			} else {
				warningText = string.Empty;
			}

			GetStandardLocalizedDialog(
				localization.LocalizedString("TabletStrings.DownloadProgressHideButton"),
				localization.LocalizedString("TabletStrings.DownloadProgressTitle"),
				warningText);
		}

		/// <summary>
		/// Displays the file load error dialog.
		/// </summary>
		public void DisplayFileLoadErrorDialog()
		{
			logger.Info("Open Dialog of type: FileLoadError");

			ILocalizationHelper localization = BuildConfigurationManager.Instance.LocalizationHelper;
			StandardDialog dialog = 
				GetStandardLocalizedDialog(
					localization.LocalizedString("TabletStrings.DownloadProgressHideButton"), 
					localization.LocalizedString("TabletStrings.DownloadProgressTitle"),
					localization.LocalizedString("TabletStrings.DownloadHelpContentErrorMessage"));
			// The dialog sends the user back to the lobby on close instead of just dismissing.
			dialog.ReturnToLobby = true;
		}

		/// <summary>
		/// Displays the yes no dialog - YES confirms the action, NO does
		/// not!
		/// </summary>
		/// <param name="yesLabelKey">Yes label key.</param>
		/// <param name="noLabelKey">No label key.</param>
		/// <param name="headerKey">Header key.</param>
		/// <param name="bodyKey">Body key.</param>
		/// <param name="yesCallback">Yes callback.</param>
		/// <param name="noCallback">No callback.</param>
		public void DisplayYesNoDialog(string yesLabelKey, string noLabelKey, 
			string headerKey, string bodyKey, Action yesCallback = null, Action noCallback = null)
		{
			logger.Info("Open Dialog of type: YesNo");
			var container = CreateDialogContainer(WideErrorDialogDimensions, YesNoDialogPrefab);
			ILocalizationHelper localization = BuildConfigurationManager.Instance.LocalizationHelper;
			var dialog = container.GetComponent<YesNoDialog>();
			// The owning panel comes from the parent hierarchy, which the YesNo dialog needs to
			// close itself.
			dialog.Init(container.GetComponentInParent<DialogPanel>(),
				localization.LocalizedString(yesLabelKey),
				localization.LocalizedString(noLabelKey),
				localization.LocalizedString(headerKey),
				localization.LocalizedString(bodyKey), 
				yesCallback,
				noCallback);
		}

		/// <summary>
		/// Displays the program error dialog, this is fired in the case of a critical error i..e. program
		/// is corrupt or cannot interpret the .xml used by our editor, as such this screen is unique
		/// as it does not use a close button but a ReturnToLobby label and returns the user to our main
		/// lobby area thus killing the editor session.
		/// </summary>
		public void DisplayProgramErrorDialog()
		{
			logger.Info("Open Dialog of type: ProgramError");
			ILocalizationHelper localization = BuildConfigurationManager.Instance.LocalizationHelper;
			StandardDialog dialog = 
				GetStandardLocalizedDialog(
					localization.LocalizedString("TabletStrings.UnsupportedProjectVersionCloseButtonLabel"), 
					localization.LocalizedString("TabletStrings.UnsupportedProjectVersionErrorTitle"),
					localization.LocalizedString("Android.UnsupportedProjectErrorText"));
			dialog.ReturnToLobby = true;
		}

		public void DisplayProgramNamingErrorDialog(string programName)
		{
			logger.Info("Open Dialog of type: ProgramNamingError");
			ILocalizationHelper localization = BuildConfigurationManager.Instance.LocalizationHelper;
			StandardDialog dialog = 
				GetStandardLocalizedDialog(
					localization.LocalizedString("GeneralEditor.OkButton"), 
					localization.LocalizedString(
						"TabletStrings.LobbyFileNameLengthErrorLabel",new string[] { 24.ToString() }),
					localization.LocalizedString(
						"TabletStrings.LobbyCopyProgramErrorLabel", new string[] {programName}));
		}

		public void DisplayKillApplicationDialog(string titleText, string bodyText, string closeText)
		{
			logger.Info("Open Dialog of type: KillApplication");
			var dialog = GetStandardLocalizedDialog(closeText, titleText, bodyText);
			// Closing this dialog quits the application.
			dialog.onCancelCallback = new Action (Application.Quit);
		}

		/// <summary>
		/// Displays the connection dialog.
		/// </summary>
		public void DisplayConnectionDialog()
		{
			logger.Info("Open Dialog of type: ConnectionHub");
			CreateDialogContainer(ConnectionDialogDimensions, ConnectionDialogContainer);
		}

		/// <summary>
		/// Displays the help dialog.
		/// </summary>
		/// <param name="bodyText">Body text.</param>
		public void DisplayHelpDialog(string bodyText)
		{
			logger.Info("Open Dialog of type: HelpDialog");
			var container = CreateDialogContainer(HelpDialogDimensions, HelpDialogPrefab);
			// The white sprite goes on the first Image found from the container upward, which may
			// be the container's own Image and not the panel's.
			container.GetComponentInParent<Image>().sprite = whiteBackgroundSprite;
			ILocalizationHelper localization = BuildConfigurationManager.Instance.LocalizationHelper;
			var dialog = container.GetComponent<StandardDialog>();
			dialog.SetText(localization.LocalizedString("TabletStrings.DownloadProgressHideButton"), //close
				localization.LocalizedString("TabletStrings.EV3HelpTitle"), bodyText);
		}

		/// <summary>
		/// Displays the nesting level error dialog, either for the canvas or
		/// for program loading.
		/// </summary>
		/// <param name="canvasError">If set to <c>true</c> canvas error.</param>
		public void DisplayNestingLevelErrorDialog(bool canvasError)
		{
			logger.Info("Open Dialog of type: NestingLevelErrror");
			ILocalizationHelper localization = BuildConfigurationManager.Instance.LocalizationHelper;
			StandardDialog dialog = GetStandardLocalizedDialog(
				localization.LocalizedString("TabletStrings.DownloadProgressHideButton"), 
				localization.LocalizedString("TabletStrings.UnableToCompileErrorTitle"),
				localization.LocalizedString(canvasError ? "Android.NestingLevelExceededCanvas" 
					: "Android.NestingLevelExceededLoad")
				);
			// A nesting error while loading a program returns to the lobby; one on the canvas only
			// closes the dialog.
			dialog.ReturnToLobby = !canvasError;
		}

		/// <summary>
		/// Displays the error dialog - the generic wrapper to show a dialog with
		/// confirmation and a header text.
		/// </summary>
		/// <param name="titleKey">Title key.</param>
		/// <param name="messageKey">Message key.</param>
		/// <param name="closeButtonTextKey">Close button text key.</param>
		/// <param name="actionWhenCloseClicked">Action when close clicked.</param>
		public void DisplayErrorDialog(string titleKey, string messageKey, 
			string closeButtonTextKey = "GeneralEditor.OkButton", Action actionWhenCloseClicked = null)
		{
			GameObject container = CreateDialogContainer(WideErrorDialogDimensions, StandardDialogPrefab);
			ILocalizationHelper localization = BuildConfigurationManager.Instance.LocalizationHelper;
			var dialog = container.GetComponent<StandardDialog>();
			dialog.SetText(localization.LocalizedString(closeButtonTextKey),
				localization.LocalizedString(titleKey),
				localization.LocalizedString(messageKey));
			// A null action leaves the dialog with no close callback.
			dialog.onCancelCallback = actionWhenCloseClicked;
		}

		/// <summary>
		/// Displays the enable bluetooth dialog.
		/// </summary>
		/// <param name="okAction">Ok action.</param>
		/// <param name="cancelAction">Cancel action.</param>
		public void DisplayEnableBluetoothDialog(Action okAction, Action cancelAction)
		{
			logger.Info("Showing Enable Bluetooth Dialog");
			DisplayYesNoDialog("Android.EnableBluetoothYesButtonText", "Android.EnableBluetoothNoButtonText", 
				"Android.EnableBluetoothTitle", "Android.EnableBluetoothMessage", okAction, cancelAction);
		}

		/// <summary>
		/// Displays the reset bluetooth dialog.
		/// </summary>
		/// <param name="okAction">Ok action.</param>
		/// <param name="cancelAction">Cancel action.</param>
		public void DisplayResetBluetoothDialog(Action okAction, Action cancelAction)
		{
			logger.Info("ShowResetBluetooth");
			// CurrentPanel is null when no dialog was ever opened. If a YesNo dialog is already on
			// top, nothing is shown.
			if (CurrentPanel == null || !(CurrentPanel
				.transform.GetComponentInChildren<BaseDialog>() is YesNoDialog))
			{
				// We need to close all dialogs before displaying this
				// dialog otherwise the YesNoDialog controller will pick the wrong callbacks/actions.
				CloseAllDialogs(true, () => {
					DisplayYesNoDialog("Android.ResetBluetoothYesButtonText", 
						"Android.ResetBluetoothNoButtonText", "Android.ResetBluetoothTitle", "Android.ResetBluetooth", okAction, cancelAction);
				});
			}
		}

		/// <summary>
		/// Destroies all dialogs.
		/// </summary>
		public void DestroyAllDialogs()
		{
			// Destroys without animation and without the close callbacks, so the dialog canvas is
			// not disabled here.
			while (activeDialogs.Count > 0)
			{
				DialogPanel dialogPanel = activeDialogs.Pop();
				Destroy(dialogPanel.gameObject);
			}
		}
		
		/// <summary>
		/// Closes the dialog.
		/// </summary>
		/// <param name="dialogToClose">Dialog to close.</param>
		/// <param name="animate">If set to <c>true</c> animate.</param>
		/// <param name="doneAnimating">Done animating.</param>
		public void CloseDialog(BaseDialog dialogToClose, bool animate = true, System.Action doneAnimating = null)
		{
			// ElementAt walks the stack from the top, so the newest panel holding the dialog is
			// closed; panels that already closed are still listed.
			for (int i = 0; i < activeDialogs.Count; ++i)
			{
				DialogPanel dialogPanel = activeDialogs.ElementAt(i);
				BaseDialog[] dialogs = dialogPanel.transform.GetComponentsInChildren<BaseDialog>();
				if ((dialogs != null) && dialogs.Contains(dialogToClose))
				{
					dialogPanel.CloseDialog(animate, doneAnimating);
					break;
				}
			}
		}

		/// <summary>
		/// Closes all dialogs.
		/// </summary>
		/// <param name="animate">If set to <c>true</c> animate.</param>
		/// <param name="doneAnimating">Done animating.</param>
		public void CloseAllDialogs(bool animate = true, System.Action doneAnimating = null)
		{
			// With no panel open, closing is done at once.
			if (activeDialogs.Count == 0)
			{
				if (doneAnimating != null)
					doneAnimating();
				return;
			}
			// Each panel that finishes closing empties the stack, so doneAnimating runs once: after
			// the last animated panel, or after the first one without animation.
			int closing = animate ? activeDialogs.Count : 1;
			for (int i = 0; i < activeDialogs.Count; ++i)
			{
				DialogPanel dialogPanel = activeDialogs.ElementAt(i);
				dialogPanel.CloseDialog(animate, () => {
					if (--closing == 0 && doneAnimating != null)
						doneAnimating();
				}, HideWebViewOnFullyClosed);
			}
		}
		
		private void ResizeWebView()
		{
			// Loading stops before the view is moved off screen; if a real page was shown, loading
			// the empty page drops it, otherwise the view is hidden.
			uniWebView.Stop ();
			uniWebView.insets = new UniWebViewEdgeInsets (0, 0, Screen.height, 0);
			if (uniWebView.currentUrl != emptyPageURLPath) {
				logger.Info ("Load emptyPage.html");
				uniWebView.Load (emptyPageURLPath);
			}
			else {
				logger.Info ("Hide webview instead");
				uniWebView.Hide ();
			}
		}

		private void HideWebViewOnFullyClosed() {
			if (uniWebView != null) {
				uniWebView.Hide ();
			}
		}

		/// <summary>
		/// Gets the PDF web dialog size.
		/// </summary>
		/// <returns>The PDF web dialog size.</returns>
		private Vector2 GetPDFWebDialogSize()
		{
			Vector2 fullScreenSize = new Vector2(Screen.width, Screen.height);
			CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
			if (canvasScaler == null) {
				logger.Error ("No CanvasScaler component found on game object '" + gameObject.name + "' ");
				// Without a CanvasScaler the PDF dialog falls back to a 1x1 size.
				return Vector2.one;
			}
			// Dividing pixels by the scale factor gives canvas units; e.g. 2048x1536 at scale 2 is
			// 1024x768.
			fullScreenSize = fullScreenSize / canvasScaler.scaleFactor;
			return fullScreenSize;
		}
	}
}
