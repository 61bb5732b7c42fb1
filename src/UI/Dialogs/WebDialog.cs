using Managers;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using LEGO.WelraLor.Logger;
using System.Collections.Generic;
using System.IO;

namespace UI.Dialogs
{
    public class WebDialog : BaseDialog
    {
        /// <summary>
        /// Robot whose tutorials are shown; it also becomes the Tutorials header and is stored with
        /// the page in the URL stack.
        /// </summary>
        private string robotName = string.Empty;

        /// <summary>
        /// URL loaded for the PDF type, and the page that OnFullyClosed reopens in a new PDF dialog
        /// when this one closes as PDF.
        /// </summary>
        private string pdfURL = string.Empty;
        /// <summary>
        /// Page kind; it picks the labels, the URL built in LoadWebview, the layout and what
        /// OnFullyClosed does. None routes OnFullyClosed to the URL stack instead of reopening a
        /// PDF.
        /// </summary>
        public enum DialogType
        {
            Helper,
            Copyright,
            TermsOfUse,
            Tutorials,
            PDF,
            None
        }

        public TMPro.TextMeshProUGUI HeaderText;
        public TMPro.TextMeshProUGUI RightText;
        public TMPro.TextMeshProUGUI LeftText;

        public GameObject BackButton;

        public GameObject ContentContainer;

        public GameObject TutorialsBackground;

        public HorizontalLayoutGroup HeaderHorizontalLayoutGroup;

        public GameObject loader;

        /// <summary>
        /// Must be assigned before any Initialize method runs, since Initialize subscribes to its
        /// events.
        /// </summary>
        public UniWebView UniWebView { get; set; }

        /// <summary>
        /// Pairs of script file URL and JavaScript call; InjectJavascript loads each file, then
        /// runs its call, and an empty part is skipped.
        /// </summary>
        private Queue<KeyValuePair<string, string>> javascriptInjectionQueue = new Queue<KeyValuePair<string, string>>();

        private DialogType type;

        /// <summary>
        /// Set only when reopened from the URL stack; its URL then replaces the one LoadWebview
        /// builds from the type.
        /// </summary>
        private DialogController.WebURLStackItem webURLStackItem = null;

        /// <summary>
        /// Asset folder of the current page, kept because OpenProject builds the program's path
        /// from it.
        /// </summary>
        private string sharedPath = string.Empty;

        /// <summary>
        /// Insets applied by ShowWebView. A bottom inset equal to the screen height leaves the view
        /// no height, so this starting value keeps it hidden until CalcWebViewSize fills in real
        /// ones.
        /// </summary>
        private UniWebViewEdgeInsets uniWebViewEdgeInsets = new UniWebViewEdgeInsets(0, 0, Screen.height, 0);

        /// <summary>
        /// Close settings saved by Hide and read when the blank page finishes loading.
        /// </summary>
        private bool clearWebURLsStack = true;
        private bool animateHide = true;
        /// <summary>
        /// True between Hide and the close; it lets OnLoadCompleteDelegate tell a requested close
        /// from the blank page appearing any other way.
        /// </summary>
        private bool shutdown = false;

        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Blank page loaded by Hide; this page finishing its load is the signal to close.
        /// </summary>
        private string emptyPageURLPath
        {
            get { return "file:///android_asset/emptyPage.html"; }
        }

        /// <summary>
        /// Labels stay empty, and the back button and tutorial background stay hidden, until a type
        /// is set.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            HeaderText.text = string.Empty;
            RightText.text = string.Empty;
            LeftText.text = string.Empty;
       
            BackButton.SetActive(false);
            TutorialsBackground.SetActive(false);
        }

        public void InitializePDFWebDialog(string pdfURL)
        {
            this.pdfURL = pdfURL;
            Initialize(DialogType.PDF);
        }

        public void InitializeTutorialsWebDialog(string robotName)
        {
            this.robotName = robotName;
            Initialize(DialogType.Tutorials);
        }

        public void InitializeWebDialog(DialogType type)
        {
            Initialize(type);
        }

        /// <summary>
        /// Restores a page from the URL stack: the stored URL goes into pdfURL and also stays in
        /// webURLStackItem, which LoadWebview loads in preference.
        /// </summary>
        public void InitializeWebDialogFromStack(DialogController.WebURLStackItem webURLStackItem)
        {
            this.webURLStackItem = webURLStackItem;
            this.robotName = webURLStackItem.RobotName;
            this.type = webURLStackItem.DialogType;
            this.pdfURL = webURLStackItem.WebURL; // pdfURL is actually the webURL for the type PDF but does the same thing
            Initialize(type);
        }

        /// <summary>
        /// All public Initialize methods end here. Events are added on each call and removed only
        /// when the blank page from Hide finishes loading.
        /// </summary>
        private void Initialize(DialogType type)
        {
            this.type = type;

            UpdateLabels();

            UniWebView.OnReceivedMessage += ReceivedMessageDelegate;
            UniWebView.OnLoadComplete += OnLoadCompleteDelegate;
        }

        /// <summary>
        /// PDF pages drop the layout's left and right padding so the content area spans the full
        /// width.
        /// </summary>
        public override void OnBeforeOpen()
        {
            if (type == DialogType.PDF)
            {
                VerticalLayoutGroup vlg = gameObject.GetComponent<VerticalLayoutGroup>();
                vlg.padding.left = vlg.padding.right = 0;
            }
        }

        /// <summary>
        /// Sizing runs after opening so the container's on-screen rect is final.
        /// </summary>
        public override void OnFullyOpened()
        {
            PostInit();
            Show();
        }

        /// <summary>
        /// A dialog closed as a PDF dialog (OpenLocalPDF sets that type and pdfURL; the close
        /// button and a failed load clear the type) opens another PDF dialog on pdfURL. Any other
        /// type shows the top of the URL stack, if any.
        /// </summary>
        public override void OnFullyClosed()
        {
            if (type == DialogType.PDF)
            {
                AppManager.Instance.GUIManager.DialogController.DisplayPDFWebDialog(pdfURL);
            }
            else
            {
                AppManager.Instance.GUIManager.DialogController.ShowWebURLFromStack();
            }
            // Resets the close flag so a later blank page is not taken for a requested close.
            shutdown = false;
        }

        // Handle resume of game
        private void OnApplicationPause(bool paused)
        {
            // On pause the native view is hidden. On resume full screen is restored, which the
            // playVideo message turns off before playing a movie.
            if (paused)
            {
                UniWebView.Hide();            
            }
            else
            {
                Screen.fullScreen = true;
                UniWebView.Show();
            }
        }

        /// <summary>
        /// Computes the real insets into uniWebViewEdgeInsets but keeps the view collapsed to zero
        /// height until ShowWebView applies them after the page load starts.
        /// </summary>
        private void PostInit()
        {
            CalcWebViewSize();

            UniWebViewEdgeInsets hiddenInsets = new UniWebViewEdgeInsets(0, 0, Screen.height, 0);

            UniWebView.insets = hiddenInsets;
        }

        /// <summary>
        /// Close button. A PDF keeps the URL stack and pops its own entry if it is on top, so
        /// OnFullyClosed shows the page below it; any other type clears the whole stack. Setting
        /// the type to None stops OnFullyClosed from reopening a PDF.
        /// </summary>
        public void OnClickRight()
        {
            bool clearWebURLsStack = true;

            if (type == DialogType.PDF)
            {
                clearWebURLsStack = false;
                DialogController.WebURLStackItem peekWebURLStackItem = AppManager.Instance.GUIManager.DialogController.PeekWebURLsStack();
                if (peekWebURLStackItem != null)
                {
                    if (peekWebURLStackItem.DialogType == DialogType.PDF)
                    {
                        AppManager.Instance.GUIManager.DialogController.PopElementFromWebURLsStack();
                    }
                }
            }            

            type = DialogType.None;

            Hide(animateHide: true, clearWebURLsStack: clearWebURLsStack);
        }

        public void OnClickLeft()
        {
            if (type != DialogType.TermsOfUse)
            {
                return;
            }

            type = DialogType.Copyright;
            // The stored page was terms of use; copyright is loaded from its type.
            webURLStackItem = null;
            Show();
        }

        public void Show()
        {
            UpdateLabels();
            LoadWebview();
        }

        private void LoadWebview()
        {
            string localeString = BuildConfigurationManager.Instance.Locale;

            string sharedFolder = BuildConfigurationManager.Instance.AppType == BlockDefs.AppType.RETAIL
                ? "Retail"
                : "Education";
            
            if (type == DialogType.Tutorials)
            {
                sharedPath =
                    "Tutorials/ContentPacks/" + sharedFolder + "/BaseContentPack/Tutorials/" + robotName + "/";
            }
            else
            {
                sharedPath = "EditorHelp/" + sharedFolder + "/";
            }

            sharedPath += localeString;
            string url = "file:///android_asset/";

            switch (type)
            {
                case DialogType.Copyright:
                    url += sharedPath + "/copyrights.html";
                    break;

                case DialogType.Helper:
                    url += sharedPath + "/help.html";
                    break;

                case DialogType.TermsOfUse:
                    url += sharedPath + "/termsofuse.html";
                    break;

                case DialogType.Tutorials:
                    url += sharedPath + "/index.html";
                    break;
                case DialogType.PDF:
                    // PDF replaces the whole URL, not just the file name; None leaves the URL at
                    // the asset root.
                    url = pdfURL;
                    break;
            }

            // A stack item's URL wins over the URL built from the type.
            if (webURLStackItem != null)
            {
                UniWebView.Load(webURLStackItem.WebURL);
            }
            else
            {
                UniWebView.Load(url);
            }

            ShowWebView();
        }

        /// <summary>
        /// Starts closing without closing yet: it hides the tutorial background, resets the insets
        /// to the hidden value and loads the blank page. OnLoadCompleteDelegate finishes the close
        /// with the flags saved here.
        /// </summary>
        public void Hide(bool animateHide = true, bool clearWebURLsStack = true)
        {
            TutorialsBackground.SetActive(false);

            uniWebViewEdgeInsets = new UniWebViewEdgeInsets(0, 0, Screen.height, 0);

            this.clearWebURLsStack = clearWebURLsStack;
            this.animateHide = animateHide;
            this.shutdown = true;

            UniWebView.Load(emptyPageURLPath);
        }

        /// <summary>
        /// Every type except None gets the close label on the right; only TermsOfUse gets a left
        /// label and the back button, and TermsOfUse and PDF have no header. None leaves all labels
        /// empty.
        /// </summary>
        private void UpdateLabels()
        {
            string headerLabel = string.Empty;
            string rightLabel = string.Empty;
            string leftLabel = string.Empty;
            bool showBackButton = false;
            
            if (type == DialogType.Copyright)
            {
                headerLabel = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyExtrasTermsOfUseLabel");
                rightLabel = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("GeneralEditor.CloseButton");
            }
            else if (type == DialogType.Helper)
            {
                headerLabel = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.EV3HelpTitle");
                rightLabel = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("GeneralEditor.CloseButton");                

            }
            else if (type == DialogType.TermsOfUse)
            {
                rightLabel = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("GeneralEditor.CloseButton");
                leftLabel = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyExtrasTermsOfUseLabel");
                showBackButton = true;
            }
            else if (type == DialogType.Tutorials)
            {
                headerLabel = robotName;
                rightLabel = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("GeneralEditor.CloseButton");
            }
            else if (type == DialogType.PDF)
            {
                rightLabel = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("GeneralEditor.CloseButton");
            }

            HeaderText.text = headerLabel;
            RightText.text = rightLabel;
            LeftText.text = leftLabel;

            BackButton.SetActive(showBackButton);

            RightText.color = Consts.BlueTextColor;
        }

        /// <summary>
        /// Adjusts the content container by fixed offsets, then turns its on-screen rect into
        /// insets measured from each screen edge. The offsets act on the current size, so each call
        /// changes the container again; here it runs once per opening via PostInit.
        /// </summary>
        private void CalcWebViewSize()
        {
            RectTransform contentContainerRectTransform = ContentContainer.transform as RectTransform;

            Vector2 desiredSizeDelta = Vector2.zero;
            Vector2 desiredPosition = Vector2.zero;

            if (type == DialogType.Tutorials)
            {
                desiredSizeDelta = new Vector2(contentContainerRectTransform.sizeDelta.x - 22,
                    contentContainerRectTransform.sizeDelta.y - 12);

                desiredPosition =
                    new Vector3(contentContainerRectTransform.localPosition.x,
                        contentContainerRectTransform.localPosition.y + .66f,
                        contentContainerRectTransform.localPosition.z);
            }
            else
            {
                desiredSizeDelta = new Vector2(contentContainerRectTransform.sizeDelta.x - 1, contentContainerRectTransform.sizeDelta.y + 5.5f);
                desiredPosition = new Vector3(contentContainerRectTransform.localPosition.x, contentContainerRectTransform.localPosition.y + 2f, contentContainerRectTransform.localPosition.z);
            }

            contentContainerRectTransform.sizeDelta = desiredSizeDelta;
            contentContainerRectTransform.localPosition = desiredPosition;

            Rect onScreenRect = PositionHelper.RectTransformRectOnScreen(contentContainerRectTransform);

            // Example on a 1920x1080 screen with the rect at x 100, y 50, 1720 wide and 900 high:
            // top is 1080 - 950 = 130, left 100, bottom 50, right 1920 - 1820 = 100.
            uniWebViewEdgeInsets = new UniWebViewEdgeInsets((int)(Screen.height - (onScreenRect.y + onScreenRect.height)), (int)onScreenRect.x, (int)(onScreenRect.y), (int) (Screen.width - (onScreenRect.x + onScreenRect.width)));

            // A PDF keeps only the top inset and reaches the other three screen edges.
            if (type == DialogType.PDF)
            {
                uniWebViewEdgeInsets.left = uniWebViewEdgeInsets.right = uniWebViewEdgeInsets.bottom = 0;
            }
        }

        /// <summary>
        /// Messages from the injected scripts. For link, the url argument is split on colons; the
        /// second part picks the action and later parts are its arguments.
        /// </summary>
        private void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message)
        {
            if (message.path == "link")
            {
                string url = message.args["url"];

                // Example: a url like x:OpenEndpoint:userguidelink splits into three parts, with
                // the action OpenEndpoint at index 1 and the endpoint at index 2. A url with no
                // colon gives one part and switches the page to terms of use.
                string[] urlComponents = url.Split(':');
              
                // has proper length
                if (urlComponents.Length > 1)
                {
                    // send off to appropriate controller
                    switch (urlComponents[1])
                    {
                        // External links open outside the app and close the dialog while keeping
                        // the URL stack for OnFullyClosed.
                        case "PrivacyPolicy":
                            Application.OpenURL(AppManager.Instance.ConfigurationEndPointManager.ConfigurationData.commonconfigurations.privacypolicy.endpoints.privacypolicy);
                            Hide(animateHide: true, clearWebURLsStack: false);
                            break;

                        case "CookiePolicy":
                            Application.OpenURL(AppManager.Instance.ConfigurationEndPointManager.ConfigurationData.commonconfigurations.privacypolicy.endpoints.cookiepolicy);
                            Hide(animateHide: true, clearWebURLsStack: false);
                            break;

                        case "CustomerService":
                            Application.OpenURL(AppManager.Instance.ConfigurationEndPointManager.ConfigurationData.endpoints.customerservice);
                            Hide(animateHide: true, clearWebURLsStack: false);
                            break;

                        // Opening a project is the only link action that also clears the URL
                        // stack, through Hide's default.
                        case "OpenProject":
                            OpenProject(urlComponents);
                            Hide(animateHide: true);
                            break;

                        case "OpenRemotePdf":
                            Hide(animateHide: true, clearWebURLsStack: false);
                            OpenRemotePDF(urlComponents);
                            break;

                        case "OpenEndpoint":
                            Hide(animateHide: true, clearWebURLsStack: false);
                            OpenEndpoint(urlComponents);
                            break;

                        // OpenLocalPDF sets the PDF type and pdfURL, which OnFullyClosed reads
                        // when the close finishes, so a new PDF dialog opens on that page.
                        case "OpenLocalPdf":
                            Hide(animateHide: true, clearWebURLsStack: false);
                            OpenLocalPDF(urlComponents);
                            break;
                    }
                }
                else
                {
                    type = DialogType.TermsOfUse;
                    Show();
                }
            }
            else if (message.path == "playVideo")
            {
                // The file/android_asset/ prefix is removed from the argument, and the remaining
                // path is passed to the movie player.
                string fileURL = message.args["file"].Replace("file/android_asset/", string.Empty);
                logger.Info(fileURL);

                UniWebView.Hide();
                Screen.fullScreen = false;
                Handheld.PlayFullScreenMovie(fileURL, Color.black, FullScreenMovieControlMode.Minimal, FullScreenMovieScalingMode.AspectFit);
            }
            else if (message.path == "doneLoadingPDF")
            {
                // Sent by the PDF page once it has loaded; this calls that page's initialize
                // function.
                UniWebView.EvaluatingJavaScript("initialize()");
            }
        }

        /// <summary>
        /// Routes each finished load: the blank page means close or back out, any other page is
        /// recorded in the URL stack and gets scripts injected, and a failure closes everything.
        /// </summary>
        private void OnLoadCompleteDelegate(UniWebView webView, bool success, string errorMessage)
        {
            if (success)
            {
                // This elif-statement catches user backing out of webview, using android back buttons
                if (webView.currentUrl == emptyPageURLPath)
                {
                    // Without a pending Hide, the blank page counts as leaving and is handled like
                    // the close button.
                    if (!shutdown)
                    {
                        logger.Info("Backbutton was used to leave the page");
                        OnClickRight(); // Go back to prev page
                    }
                    else
                    {
                        // Unhooking here pairs with the subscription in Initialize, so a reused
                        // dialog does not get each event twice.
                        UniWebView.OnReceivedMessage -= ReceivedMessageDelegate;
                        UniWebView.OnLoadComplete -= OnLoadCompleteDelegate;                        
                        UniWebView.Hide();

                        if (clearWebURLsStack)
                        {
                            AppManager.Instance.GUIManager.DialogController.ClearWebURLsStack();
                        }

                        Close(animateHide, OnFullyClosed);
                    }
                    return;
                }
                else if (webView.currentUrl.Contains("copyrights.html") && type != DialogType.Copyright)
                {
                    type = DialogType.Copyright;
                    UpdateLabels();
                }
                
                // Push web url onto stack
                DialogController.WebURLStackItem webURLStackItem;
                DialogType oppositeDialogType;
                // PDF entries carry pdfURL and get no scripts; other pages store the view's
                // current URL.
                if (type == DialogType.PDF)
                {
                    webURLStackItem = new DialogController.WebURLStackItem { WebURL = pdfURL, DialogType = type };
                    AppManager.Instance.GUIManager.DialogController.ReplaceDialogTypeInStack(webURLStackItem, type);
                }
                else
                {
                    // provide opposite web url for flip button
                    if (type == DialogType.Copyright)
                    {
                        webURLStackItem = new DialogController.WebURLStackItem { WebURL = UniWebView.currentUrl, DialogType = this.type };
                        oppositeDialogType = DialogType.TermsOfUse;
                    }
                    else if (type == DialogType.TermsOfUse)
                    {
                        webURLStackItem = new DialogController.WebURLStackItem { WebURL = UniWebView.currentUrl, DialogType = this.type };
                        oppositeDialogType = DialogType.Copyright;
                    }
                    else
                    {
                        webURLStackItem = new DialogController.WebURLStackItem { WebURL = UniWebView.currentUrl, DialogType = this.type, RobotName = this.robotName };
                        oppositeDialogType = type;
                    }

                    AppManager.Instance.GUIManager.DialogController.ReplaceDialogTypeInStack(webURLStackItem, oppositeDialogType);
                    
                    // inject javascript
                    string url = string.Empty;
                    // Both scripts are read from the APK's assets through a jar URL, and each call
                    // is run only after its file has been added.
                    url = "jar:file://" + Application.dataPath + "!/assets/ReplaceAllLinks.js_";
                    var javascriptBundle = new KeyValuePair<string, string>(url, "setLinks();");
                    javascriptInjectionQueue.Enqueue(javascriptBundle);
                    url = "jar:file://" + Application.dataPath + "!/assets/VideoHookIn.js_";
                    javascriptBundle = new KeyValuePair<string, string>(url, "setupVideoTags();");
                    javascriptInjectionQueue.Enqueue(javascriptBundle);
                }

                // Also started for PDF, where it only drains whatever is still queued.
                StartCoroutine(InjectJavascript());
            }
            else 
            {
                // A failed load closes the dialog and clears the whole URL stack. The type is
                // cleared as the close button does, so a PDF that fails does not reopen itself.
                type = DialogType.None;
                Hide(animateHide: true, clearWebURLsStack: true);
            }            
        }

        /// <summary>
        /// Runs one pair at a time and waits for the script file to download before adding it, so
        /// its call only runs once the code is in the page.
        /// </summary>
        private System.Collections.IEnumerator InjectJavascript()
        {
            while (javascriptInjectionQueue.Count > 0)
            {
                KeyValuePair<string, string> kvp = javascriptInjectionQueue.Dequeue();
                if (!string.IsNullOrEmpty(kvp.Key))
                {
                    WWW data = new WWW(kvp.Key);
                    yield return data;
                    UniWebView.AddJavaScript(data.text);
                }

                if (!string.IsNullOrEmpty(kvp.Value))
                {
                    UniWebView.EvaluatingJavaScript(kvp.Value);
                }
            }
        }

        private void OpenRemotePDF(string[] urlComponents)
        {
            // Index 2 holds the asset name, so a link with fewer than three parts throws; only
            // userguide is handled, and other names do nothing.
            string path = urlComponents[2];
            switch (path)
            {
                case "userguide":
                    Application.OpenURL(AppManager.Instance.ConfigurationEndPointManager.ConfigurationData.assets.userguide);
                    break;
            }
        }

        private void OpenLocalPDF(string[] urlComponents)
        {
            type = DialogType.PDF;

            // The second-to-last part is cut to its file name with the extension changed to html;
            // for example, docs/model.pdf gives model.html under the local building instructions
            // folder.
            string path = urlComponents[urlComponents.Length - 2];
            path = Path.GetFileName(path);
            logger.Info("OpenLocalPDF: " + path);
            pdfURL = "file://" + AppManager.Instance.ConfigurationEndPointManager.LocalBuildingInstructionsFolderPath + "/" +
                Path.ChangeExtension(path, ".html");

            Hide(animateHide: true, clearWebURLsStack: false);
        }

        private void OpenEndpoint(string[] urlComponents)
        {
            string endpoint = urlComponents[2];
            // Unknown endpoints are logged as errors; the dialog closes either way.
            switch (endpoint)
            {
                case "userguidelink":
                    string url = AppManager.Instance.ConfigurationEndPointManager.ConfigurationData.endpoints.userguidelink;
                    Application.OpenURL(url);
                    break;
                default:
                    logger.Error("Unable to open endpoint " + endpoint + ", does not know that endpoint type");
                    break;
            }

            Hide(animateHide: true, clearWebURLsStack: false);
        }

        private void OpenProject(string[] urlComponents)
        {
            // The program file name is the last part of the link and is read from the APK, next to
            // the current page's assets.
            string programFileName = urlComponents[urlComponents.Length - 1];
            string assetsPath = null;

            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

                logger.Debug(" Context.getPackageResourcePath: " + jo.Call<string>("getPackageResourcePath"));
                assetsPath = "jar:file://" + jo.Call<string>("getPackageResourcePath") + "!/assets/" + sharedPath + "/" + programFileName;
            }

            // The name needs at least 14 characters: the first 9 and the last 5 (.ev3m) are cut,
            // and a shorter name makes Substring throw.
            string programName = programFileName.Substring(9); // Remove the file name prefix
            programName = programName.Substring(0, programName.Length - 5); // Remove .ev3m

            Analytics.FlurryClient client = AppManager.Instance.Flurry;
            string eventName = "Tutorial Open Program";
            var options = new Dictionary<string, string>();
            options.Add("programName", programName);

            client.LogEvent(eventName, options);
            StartCoroutine(LoadProgram(assetsPath, programName));
        }

        private System.Collections.IEnumerator LoadProgram(string programPath, string programName)
        {
            // Downloads the bundled .ev3m file, converts it to EV3A bytes, then adds, saves and
            // opens the program in the programming canvas.
            WWW www = new WWW(programPath);
            yield return www;

            Stream programStream = new MemoryStream(www.bytes);
            byte[] programBundleBytes = Persistence.PersistenceUtil.ConvertEV3MToEV3A(programStream);
            UserProgram userProgram =
                AppManager.Instance.UserProgramManager.CreateNewUserProgramFromByteArray(programBundleBytes, programName);
            AppManager.Instance.UserProgramManager.AddUserProgram(userProgram, string.Empty);
            AppManager.Instance.UserProgramManager.SaveUserProgram(userProgram);
            AppManager.Instance.LobbyManager.ShowProgrammingCanvas(userProgram);
        }

        private void ShowWebView()
        {
            loader.gameObject.SetActive(false);

            TutorialsBackground.SetActive(type == DialogType.Tutorials);

            // The real insets are only applied here, after Load, so the view stays collapsed until
            // a page has been requested.
            UniWebView.insets = uniWebViewEdgeInsets; // we set it here to make sure it works
            UniWebView.Show();
        }
    }
}
