/*
 * Drives screen components outside a scene: each test builds the objects, components and managers
 * a scene would hold, wires their fields by hand and runs engine frames where updates matter. The
 * settings and recorder classes each make one check: the scale threshold input, and the bytes of a
 * full-scale recording. CanvasTests and LobbyAndDialogScreenTests put an AppManager of their own
 * in AppManager.Instance in the constructor, destroy what they made and restore the earlier app in
 * Dispose; the lobby tests also swap UIMainModus. Objects are kept inactive while their fields are
 * set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BlockDefs;
using EV3Programs.Representation;
using Managers;
using Modi;
using Persistence;
using TMPro;
using UI;
using UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Views;
using Xunit;
using static Tests.TestEnvironment;
using Object = UnityEngine.Object;

namespace Tests
{
    public class DevSettingsScreenTests
    {
        [Fact]
        public void TypedHeightThresholdMovesTheSliderAndTheThreshold()
        {
            // Saved so the finally can restore the static threshold for other tests.
            float threshold = UIScaleController.HeightThreshold;
            GameObject go = new GameObject("UIScalerDevSettings");
            UIScalerDevSettings settings = go.AddComponent<UIScalerDevSettings>();
            settings.InputField = go.AddComponent<InputField>();
            settings.Slider = go.AddComponent<Slider>();
            // A new Slider's maximum defaults to 1; 10 keeps the value 6 from being clamped.
            settings.Slider.maxValue = 10;
            // Both handlers are wired here; setting the text below runs the input field's handler.
            settings.InputField.onValueChanged.AddListener(settings.OnInputFieldChange);
            settings.Slider.onValueChanged.AddListener(settings.OnSliderChange);
            try
            {
                settings.InputField.text = "6";

                Assert.Equal(6f, settings.Slider.value);
                Assert.Equal(6f, UIScaleController.HeightThreshold);
                // The text stays as typed after the slider has moved.
                Assert.Equal("6", settings.InputField.text);
            }
            finally
            {
                UIScaleController.HeightThreshold = threshold;
                Object.DestroyImmediate(go);
            }
        }
    }

    public class SoundRecorderTests
    {
        [Theory]
        [InlineData(-1f, 0, 1)]
        [InlineData(1f, 254, 255)]
        public void AFullScaleRecordingStaysAtTheEndOfTheByteRange(float sample, int low, int high)
        {
            var go = new GameObject("Recorder");
            // Inactive, so the recorder's Awake and update messages do not run.
            go.SetActive(false);
            AudioRecorder recorder = go.AddComponent<AudioRecorder>();
            // A mono clip of 1000 samples at 8000 Hz, every sample at the given full-scale value.
            recorder.Record = AudioClip.Create(string.Empty, 1000, 1, 8000, false);
            recorder.Record.SetData(Enumerable.Repeat(sample, 1000).ToArray(), 0);

            // Full negative scale must map to bytes 0 or 1 and full positive to 254 or 255,
            // without wrapping past either end of the byte range.
            Assert.All(recorder.GetAudioData(), b => Assert.InRange(b, low, high));
        }
    }

    /// <summary>
    /// Selection, parameter icons and undo steps on the canvas. The scene would supply the
    /// managers, the canvas and the prefabs; here they are set in place on an app object of the
    /// tests' own, and the app's own one (if any) is put back afterwards.
    /// </summary>
    public class CanvasTests : IDisposable
    {
        /// <summary>
        /// Captured by the field initializer, which runs before the constructor replaces
        /// AppManager.Instance; Dispose puts it back.
        /// </summary>
        private readonly AppManager previousApp = AppManager.Instance;
        /// <summary>
        /// Objects created through Made, destroyed in reverse order in Dispose.
        /// </summary>
        private readonly List<GameObject> made = new List<GameObject>();
        private readonly AppManager app;
        private readonly Transform canvas;

        public CanvasTests()
        {
            // The app object is inactive, so AppManager's Awake does not run while the managers
            // are assigned by hand.
            GameObject appObject = Made("App");
            appObject.SetActive(false);
            app = appObject.AddComponent<AppManager>();
            Set(typeof(AppManager), "Instance", app);
            foreach (Type t in new[] { typeof(FeatureManager), typeof(SpriteManager), typeof(SelectionManager), typeof(InstructionManager),
                                       typeof(Views.InstructionBlockViewFactory), typeof(WireManager), typeof(PersistenceManager), typeof(GUIManager) })
            {
                // Only the feature manager needs its Awake; the others serve as plain objects.
                GameObject manager = Made(t.Name);
                manager.SetActive(t == typeof(FeatureManager));
                Set(app, t.Name, manager.AddComponent(t));
            }
            app.SpriteManager.Initialize();
            app.SelectionManager.Initialize();
            canvas = Made("Canvas").transform;
            Set(app.GUIManager, "ProgrammingCanvasContent", canvas.gameObject);

            // Prefabs are kept under an inactive object: they get no messages, their copies do.
            GameObject prefabs = Made("Prefabs");
            prefabs.SetActive(false);
            // Inactive itself as well as under the inactive holder, so copies made from it start
            // inactive too.
            GameObject resizer = Child(prefabs, "BlockResizer");
            resizer.SetActive(false);
            resizer.AddComponent<UI.BlockResizer>();
            app.InstructionBlockViewFactory.BlockResizerPrefab = resizer;

            GameObject comment = Child(prefabs, "Comment");
            Views.CommentView commentView = comment.AddComponent<Views.CommentView>();
            commentView.BackgroundImage = comment.AddComponent<Image>();
            commentView.OutlineImage = Child(comment, "Outline").AddComponent<Image>();
            commentView.ShapeCollider = comment.AddComponent<BoxCollider2D>();
            Child(comment, "Text").AddComponent<TextMeshProUGUI>();
            Child(comment, "Input").AddComponent<InputField>();
            app.InstructionBlockViewFactory.CommentViewPrefab = comment;
        }

        public void Dispose()
        {
            // The selection is emptied before the objects go, so it holds no destroyed views.
            app.SelectionManager.RemoveAll();
            // Reverse order destroys objects made later first.
            for (int i = made.Count - 1; i >= 0; i--)
            {
                Object.DestroyImmediate(made[i]);
            }
            Set(typeof(AppManager), "Instance", previousApp);
        }

        /// <summary>
        /// Creates the object with the given components and records it for Dispose.
        /// </summary>
        private GameObject Made(string name, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            made.Add(go);
            return go;
        }

        /// <summary>
        /// A RectTransform child; not recorded in made, it is destroyed with its parent.
        /// </summary>
        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent.transform);
            return child;
        }

        private Views.CommentView Comment(string id)
        {
            // A comment at the origin, 200 by 100, yellow, reading Note, with the given id, built
            // by the factory from the comment prefab set in the constructor.
            return app.InstructionBlockViewFactory.CreateCommentView(
                new Persistence.Comment(0, 0, 200, 100, EV3Programs.Representation.CommentColor.Yellow, "Note", id));
        }

        private int Resizers()
        {
            // Counts BlockResizer components under the canvas, inactive ones included.
            return canvas.GetComponentsInChildren<UI.BlockResizer>(true).Length;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReselectingInTheSameFrameKeepsTheResizeHandles(bool comment)
        {
            Views.CanvasView view;
            if (comment)
            {
                view = Comment("c1");
            }
            else
            {
                // A loop block with the images its prefab and Awake give it.
                GameObject go = new GameObject("Loop", typeof(RectTransform));
                go.SetActive(false);
                go.transform.SetParent(canvas);
                Views.LoopInstructionBlockView loop = go.AddComponent<Views.LoopInstructionBlockView>();
                loop.OutlineImage = Child(go, "Outline").AddComponent<Image>();
                loop.DisabledOverlayImage = Child(go, "DisabledOverlay").AddComponent<Image>();
                Set(loop, "upperArrowImage", Child(go, "UpperArrow").AddComponent<Image>());
                Set(loop, "lowerArrowImage", Child(go, "LowerArrow").AddComponent<Image>());
                loop.Instruction = Model.InstructionFactory.Instance.CreateInstruction(BlockDefShortcuts.Instance.Loop, "loop");
                view = loop;
            }
            // Selecting the same view twice, a frame after each, must not add a second set of
            // handles.
            app.SelectionManager.AddAsSingleItem(view);
            EngineLoop.RunFrame();

            app.SelectionManager.AddAsSingleItem(view);
            EngineLoop.RunFrame();

            Assert.Equal(1, Resizers());
        }

        [Fact]
        public void ACommentDeselectedFromSeveralSelectedItemsLosesItsResizeHandles()
        {
            Views.CommentView first = Comment("c1");
            Views.CommentView second = Comment("c2");
            app.SelectionManager.AddAsSingleItem(first);
            app.SelectionManager.ToggleItem(second);
            EngineLoop.RunFrame();
            // Two comments selected together show one resizer.
            Assert.Equal(1, Resizers());

            // Toggling the first off must leave no resizer at all.
            app.SelectionManager.ToggleItem(first);
            EngineLoop.RunFrame();

            Assert.Equal(0, Resizers());
        }

        [Fact]
        public void UntickingEveryColourLeavesNoColourIcons()
        {
            Model.Instruction wait = Model.InstructionFactory.Instance.CreateInstruction(BlockDefShortcuts.Instance.Wait, "wait");
            wait.ActiveMode = wait.AvailableModes.First(m => m.Definition == BlockDefs.BlockDefs.m_Wait_ColorSensor_CompareColor);
            var colours = (Model.EnumSetParameter)wait.ActiveMode.Parameters.First(p => p.Definition.ID() == ParameterID.SET_OF_COLORS);
            // Two colours are ticked by index before the view is built.
            colours.AddValue(colours.AllowedValues[2]);
            colours.AddValue(colours.AllowedValues[3]);
            GameObject go = Made("Parameter", typeof(RectTransform));
            Views.ParameterBlockView view = go.AddComponent<Views.ParameterBlockView>();
            GameObject icons = Child(go, "Icons");
            view.IconImage = Child(icons, "Icon").AddComponent<Image>();
            view.InputFieldImage = Child(go, "Input").AddComponent<Image>();
            view.Text = Child(go, "Text").AddComponent<TextMeshProUGUI>();
            // Initialize must make one icon child per ticked colour.
            view.Initialize(colours);
            Assert.Equal(colours.CountSetValues(), icons.transform.childCount);

            // ToEnumValueArray gives the values to step through while each is removed from the
            // parameter.
            foreach (BlockDefs.EnumValue colour in colours.ToEnumValueArray())
            {
                colours.RemoveValue(colour);
            }
            // A frame lets the view refresh from the emptied set.
            EngineLoop.RunFrame();

            Assert.Equal("[]", view.Text.text);
            // Empty set: the text reads [] and Icons holds one child, as many as the Icon image
            // made above.
            Assert.Equal(1, icons.transform.childCount);
        }

        [Fact]
        public void ADecimalTypedOnTheDialPadUnderACommaCultureKeepsItsValue()
        {
            Model.Instruction wait = Model.InstructionFactory.Instance.CreateInstruction(BlockDefShortcuts.Instance.Wait, "wait");
            // The first float parameter of the wait block, taken as its seconds.
            Model.Parameter seconds = (Model.Parameter)wait.ActiveMode.Parameters.First(p => p.RawValue is float);
            GameObject go = Made("DialPad", typeof(RectTransform));
            DialPadAdorner dialPad = go.AddComponent<DialPadAdorner>();
            dialPad.InputText = Child(go, "Input").AddComponent<TextMeshProUGUI>();
            dialPad.DeleteAllButton = Child(go, "DeleteAll").AddComponent<Button>();
            dialPad.TextBorder = Child(go, "Border").AddComponent<Image>();
            Set(dialPad, "IAdornable", seconds);
            Set(dialPad, "Container", go.AddComponent<AdornerContainerView>());
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // German locale, whose culture writes decimals with a comma, so the comma key must be
            // read as the decimal separator.
            BuildConfigurationManager.Instance.Locale = "de";
            System.Globalization.CultureInfo.CurrentCulture = BuildConfigurationManager.Instance.CurrentCultureInfo;
            try
            {
                // Keys 1, comma, 5 must store 1.5.
                foreach (string key in new[] { "1", ",", "5" })
                {
                    dialPad.AppendString(key);
                }
            }
            finally
            {
                // Culture and locale are reset even if a key throws; the locale goes back to
                // en-US.
                System.Globalization.CultureInfo.CurrentCulture = culture;
                BuildConfigurationManager.Instance.Locale = "en-US";
            }

            Assert.Equal(1.5f, seconds.RawValue);
        }

        [Fact]
        public void ASelectedBlockIsHeldOnce()
        {
            Model.Instruction start = Model.InstructionFactory.Instance.CreateInstruction(BlockDefShortcuts.Instance.Start, "start");
            Model.Instruction wait = Model.InstructionFactory.Instance.CreateInstruction(BlockDefShortcuts.Instance.Wait, "wait");
            wait.SetToNextOf(start);
            // wait is chained after start; adding it to start's selection must list each block
            // once, start first.
            var selection = new Model.InstructionTreeSelection(start);

            selection.Add(wait);

            Assert.Equal(new[] { start, wait }, selection.Instructions);
        }

        [Fact]
        public void RecordingAnUnchangedBlockAtAFractionalPositionGivesNoUndoStep()
        {
            Model.Instruction start = Model.InstructionFactory.Instance.CreateInstruction(BlockDefShortcuts.Instance.Start, "start");
            GameObject go = new GameObject("start");
            go.SetActive(false);
            go.transform.SetParent(canvas);
            // A position off whole numbers must not count as a change.
            go.transform.position = new Vector3(100.6f, -40.6f, 0f);
            Views.InstructionBlockView view = go.AddComponent<Views.InstructionBlockView>();
            Views.BlockViewContainer container = go.AddComponent<Views.BlockViewContainer>();
            view.Instruction = start;
            start.View = view;
            container.BlockView = view;
            Set(view, "BlockViewContainer", container);
            // Registered by id with the instruction manager; the undo history is cleared and the
            // saved reference updated from this state before recording.
            app.InstructionManager.AddId(start.Id, start);
            Undo.ActionManager.Instance.Clear();
            app.PersistenceManager.UpdateSavedReference();
            try
            {
                Undo.ActionManager.Instance.RecordAction();

                // Nothing changed since the saved reference, so recording must give no undo step.
                Assert.False(Undo.ActionManager.Instance.CanUndo);
            }
            finally
            {
                // Cleared again so no undo step reaches other tests.
                Undo.ActionManager.Instance.Clear();
            }
        }
    }

    /// <summary>
    /// The programming canvas, lobby and dialog screens. The main scene would supply the app's
    /// managers and the screens' objects; here they are made in place, and the app other tests
    /// use is put back afterwards.
    /// </summary>
    public class LobbyAndDialogScreenTests : System.IDisposable
    {
        /// <summary>
        /// Both captured by field initializers before the constructor swaps them; Dispose restores
        /// both.
        /// </summary>
        private readonly AppManager previousApp = AppManager.Instance;
        private readonly UIMainModus previousModus = AppManager.UIMainModus;
        /// <summary>
        /// Root of every object made through Child; destroying it in Dispose removes them all.
        /// </summary>
        private readonly GameObject scene = new GameObject("Scene", typeof(RectTransform));
        private readonly AppManager app;
        private readonly GUIManager gui;

        public LobbyAndDialogScreenTests()
        {
            GameObject appObject = Child("AppManager");
            // Inactive app object, so AppManager's Awake does not run.
            appObject.SetActive(false);
            app = appObject.AddComponent<AppManager>();
            Set(typeof(AppManager), "Instance", app);
            // Cleared so each test starts with no main modus.
            Set(typeof(AppManager), "UIMainModus", null);
            // A simulated brick that other tests connected keeps polling the app's Bluetooth manager.
            Set(app, "BluetoothManager", previousApp != null ? previousApp.BluetoothManager : null);
            gui = Manager<GUIManager>();
            Set(gui, "ProgrammingCanvasContent", Child("ProgrammingCanvasContent"));
            Set(gui, "DialogCanvas", Child("DialogCanvas"));
            foreach (string group in new[] { "ProgrammingCanvasContentGroup", "PaletteCanvasGroup", "PaletteTopCanvasGroup",
                                             "PortViewCanvasGroup", "AdornerCanvasGroup", "DialogCanvasGroup" })
            {
                // Each named canvas group member of the GUI manager gets a CanvasGroup on its own
                // object.
                Set(gui, group, Child(group).AddComponent<CanvasGroup>());
            }
            Manager<UserProgramManager>().Initialize();
            // Tagged MainCamera, the tag Unity's Camera.main looks up.
            Child("MainCamera").AddComponent<Camera>().gameObject.tag = "MainCamera";
        }

        public void Dispose()
        {
            // User programs saved during a test are removed by name before the scene goes.
            foreach (UserProgram program in app.UserProgramManager.GetSortedList())
            {
                app.UserProgramManager.RemoveUserProgram(program.Name);
            }
            Object.DestroyImmediate(scene);
            // Web views are found and destroyed wherever they sit, not only under the scene.
            foreach (UniWebView webView in Object.FindObjectsOfType<UniWebView>())
            {
                Object.DestroyImmediate(webView.gameObject);
            }
            Set(typeof(AppManager), "Instance", previousApp);
            Set(typeof(AppManager), "UIMainModus", previousModus);
        }

        [Fact]
        public void BackToTheLobbyAfterAPaletteTapSavesNoPreview()
        {
            Manager<SpriteManager>().Initialize();
            Manager<PersistenceManager>();
            Manager<InstructionManager>();
            Manager<SelectionManager>().Initialize();
            Manager<ViewManager>();
            Manager<CanvasContentSizeManager>();
            // Start: the canvas size manager takes the main camera.
            EngineLoop.RunFrame();
            GameObject comment = Prefab("Comment");
            comment.AddComponent<BoxCollider2D>();
            CommentView commentView = comment.AddComponent<CommentView>();
            commentView.BackgroundImage = comment.AddComponent<Image>();
            commentView.ShapeCollider = comment.GetComponent<BoxCollider2D>();
            Child("Text", comment).AddComponent<TextMeshProUGUI>();
            Child("InputField", comment).AddComponent<InputField>();
            Manager<InstructionBlockViewFactory>().CommentViewPrefab = comment;
            GameObject portView = Child("PortViewCanvas");
            portView.tag = "PortViewCanvas";
            Child("Workspace", portView);
            // The tabs stay inactive until their three buttons are assigned.
            GameObject tabs = Child("PaletteTabs");
            tabs.SetActive(false);
            tabs.AddComponent<CanvasGroup>();
            gui.PaletteTabs = tabs.AddComponent<PaletteTabs>();
            gui.PaletteTabs.buttons = new[] { tabs.AddComponent<Button>(), tabs.AddComponent<Button>(), tabs.AddComponent<Button>() };
            tabs.SetActive(true);
            GameObject popover = Child("PalettePopover");
            popover.SetActive(false);
            gui.PalettePopover = popover.AddComponent<PalettePopover>();
            CommentPaletteView entry = Child("CommentEntry").AddComponent<CommentPaletteView>();
            entry.HighlightImage = Child("Highlight").AddComponent<Image>();
            entry.FadeImage = Child("Fade").AddComponent<Image>();
            // The palette entry holds a comment of its own: 200 by 100, yellow, reading Note, with
            // no id.
            entry.InitializeComment(new Persistence.Comment(0, 0, 200, 100, CommentColor.Yellow, "Note", null));
            var canvasModus = new ProgrammingCanvasModus("Robot");
            ShowCanvas(canvasModus);
            // The program saved and loaded holds one green comment reading Drive.
            UserProgram program = app.UserProgramManager.CreateNewUserProgramFromByteArray(TestPrograms.PackEV3A(
                @"{""comments"":[{""color"":""green"",""text"":""Drive"",""id"":""c1"",""x0"":10,""y0"":200,""w"":120,""h"":60}],""sequences"":[]}"), "Robot");
            app.UserProgramManager.SaveUserProgram(program);
            Assert.Equal(UserProgramManager.ProgramLoadResult.Success, app.UserProgramManager.LoadProgram(program));

            // Touching the palette entry puts the canvas in palette-selection edit modus; closing
            // the program right after must save nothing from that tap.
            entry.OnPointerDown(new PointerEventData(EventSystem.current));
            Assert.IsType<PaletteSelectionEditModus>(canvasModus.EditModus.Modus);
            app.UserProgramManager.CloseCurrentProgram();

            // The file is read back from disk: its root scope's comments must be just the Drive
            // one.
            Persistence.Program saved = PersistenceUtil.ParseEV3A(new MemoryStream(File.ReadAllBytes(program.Path)));
            Assert.Equal(new[] { "Drive" }, saved.rootScope.comments.Select(c => c.text));
        }

        [Fact]
        public void BackReopensTheWebPageThatWasOnTop()
        {
            DialogController dialogs = Dialogs();
            // Pages as their web dialogs record them on loading: a tutorial, the help, another help page.
            dialogs.ReplaceDialogTypeInStack(Page("tutorial.html", WebDialog.DialogType.Tutorials), WebDialog.DialogType.Tutorials);
            dialogs.ReplaceDialogTypeInStack(Page("help.html", WebDialog.DialogType.Helper), WebDialog.DialogType.Helper);
            dialogs.ReplaceDialogTypeInStack(Page("help.html#motors", WebDialog.DialogType.Helper), WebDialog.DialogType.Helper);

            // Must open the page on top of the stack, the last one recorded.
            dialogs.ShowWebURLFromStack();

            UniWebView webView = dialogs.CurrentPanel.GetComponentInChildren<WebDialog>().UniWebView;
            // Waits up to 100 frames for the web view to leave the empty page.
            Assert.True(EngineLoop.RunFramesUntil(() => webView.currentUrl != dialogs.emptyPageURLPath, 100));
            Assert.Equal("help.html#motors", webView.currentUrl);
        }

        [Fact]
        public void TermsOfUseReopenedFromTheStackSwitchToCopyright()
        {
            DialogController dialogs = Dialogs();
            dialogs.ReplaceDialogTypeInStack(Page("termsofuse.html", WebDialog.DialogType.TermsOfUse), WebDialog.DialogType.TermsOfUse);
            dialogs.ShowWebURLFromStack();
            WebDialog webDialog = dialogs.CurrentPanel.GetComponentInChildren<WebDialog>();
            Assert.True(EngineLoop.RunFramesUntil(() => webDialog.UniWebView.currentUrl == "termsofuse.html", 100));

            webDialog.OnClickLeft();
            EngineLoop.RunFrames(5);

            Assert.EndsWith("/copyrights.html", webDialog.UniWebView.currentUrl);
        }

        [Fact]
        public void APdfPageThatFailsToLoadClosesOnce()
        {
            DialogController dialogs = Dialogs();
            dialogs.DisplayPDFWebDialog("file:///instructions/robot.html");
            UniWebView webView = dialogs.CurrentPanel.GetComponentInChildren<WebDialog>().UniWebView;
            Assert.True(EngineLoop.RunFramesUntil(() => webView.currentUrl == "file:///instructions/robot.html", 100));

            // The web view reports the page as not loaded.
            var loadComplete = (UniWebView.LoadCompleteDelegate)typeof(UniWebView)
                .GetField("OnLoadComplete", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(webView);
            // OnLoadComplete is a private field read by reflection; it is called with false and a
            // message.
            loadComplete(webView, false, "not found");
            // Sixty frames for the dialog to close; afterwards no panel is current.
            EngineLoop.RunFrames(60);

            Assert.Null(dialogs.CurrentPanel);
        }

        [Fact]
        public void ResettingBluetoothWithNoDialogOpenAsksYesOrNo()
        {
            DialogController dialogs = Dialogs();
            // The yes/no prefab gets its header, body and button texts and two buttons before the
            // controller takes it.
            GameObject yesNo = Prefab("YesNoDialog");
            yesNo.AddComponent<VerticalLayoutGroup>();
            YesNoDialog dialog = yesNo.AddComponent<YesNoDialog>();
            GameObject texts = Child("Texts", yesNo);
            texts.AddComponent<LayoutElement>();
            dialog.headerText = Child("Header", texts).AddComponent<TextMeshProUGUI>();
            dialog.bodyText = Child("Body", texts).AddComponent<TextMeshProUGUI>();
            dialog.yesText = Child("YesText", yesNo).AddComponent<TextMeshProUGUI>();
            dialog.noText = Child("NoText", yesNo).AddComponent<TextMeshProUGUI>();
            dialog.yesButton = Child("Yes", yesNo).AddComponent<Button>();
            dialog.noButton = Child("No", yesNo).AddComponent<Button>();
            dialogs.YesNoDialogPrefab = yesNo;

            // No dialog is open and both callbacks are null; after two frames the current panel
            // must hold a YesNoDialog.
            dialogs.DisplayResetBluetoothDialog(null, null);
            EngineLoop.RunFrames(2);

            Assert.IsType<YesNoDialog>(dialogs.CurrentPanel.GetComponentInChildren<BaseDialog>());
        }

        [Fact]
        public void ClosingSeveralDialogsCallsBackOnce()
        {
            DialogController dialogs = Dialogs();
            // Two web dialogs open; closing all of them must call the callback once, not once per
            // dialog.
            dialogs.DisplayWebDialog(WebDialog.DialogType.Helper);
            dialogs.DisplayWebDialog(WebDialog.DialogType.TermsOfUse);
            int calls = 0;

            dialogs.CloseAllDialogs(true, () => calls++);
            EngineLoop.RunFrames(60);

            Assert.Equal(1, calls);
        }

        [Fact]
        public void ARescaleLaysTheOneRowLobbyListOutWithTheNewHeights()
        {
            Manager<SpriteManager>().Initialize();
            (scene.transform as RectTransform).sizeDelta = new Vector2(1024, 768);
            GameObject lobby = Child("LobbyProgramContainer");
            // The lobby is wired while inactive; its prefabs sit under inactive holders.
            lobby.SetActive(false);
            lobby.AddComponent<ScrollRect>().content = Child("Content").transform as RectTransform;
            LobbyProgramContainer container = lobby.AddComponent<LobbyProgramContainer>();
            container.lobbyBackgroundRectTransform = Child("LobbyBackground").transform as RectTransform;
            container.logoRectTransform = Child("Logo").transform as RectTransform;
            container.programBackgroundRectTransform = Child("ProgramBackground").transform as RectTransform;
            container.programBackgroundRectTransform.sizeDelta = new Vector2(1024, 600);
            container.pageDotRoot = Child("PageDots").transform as RectTransform;
            container.lessButton = Child("Less");
            container.moreButton = Child("More");
            container.pagePrefab = Prefab("Page").AddComponent<GridLayoutGroup>().transform as RectTransform;
            container.newProgramButtonPrefab = Prefab("NewProgram");
            container.newProgramButtonPrefab.AddComponent<Image>();
            Child("Button", container.newProgramButtonPrefab).AddComponent<Image>().gameObject.AddComponent<Button>();
            Child("Text", container.newProgramButtonPrefab).AddComponent<TextMeshProUGUI>();
            lobby.SetActive(true);
            // Populated from the sorted user program list and laid out by one frame.
            container.PopulateUserPrograms(app.UserProgramManager.GetSortedList());
            EngineLoop.RunFrame();
            // This is the height the rescale must keep.
            Assert.Equal(110f, (lobby.transform as RectTransform).sizeDelta.y);

            // The scalers give the lobby a new size, then the rescale is announced.
            container.programBackgroundRectTransform.sizeDelta = new Vector2(1024, 500);
            ((UIScaleController.OnRescaled)typeof(UIScaleController)
                .GetField("onRescaled", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))();

            // The background shrank to 500, yet the one-row list keeps its height.
            Assert.Equal(110f, (lobby.transform as RectTransform).sizeDelta.y);
        }

        [Fact]
        public void APanDuringZoomToFitLeavesTheBackgroundFollowingTheCanvas()
        {
            CanvasContentSizeManager sizes = Sizes();

            // Zoom to fit, overdrag and overscroll adjusted, sixty frames, then the camera jumps
            // far from the content.
            sizes.ZoomToFit(Vector4.zero);
            sizes.AdjustOverdragAndOverscroll();
            EngineLoop.RunFrames(60);
            sizes.CameraCenterPosition = new Vector3(5000, 5000, 0);
            sizes.UpdateCanvasSize();

            // After the pan, the background's top-right offset must equal the content area's max
            // corner.
            Assert.Equal(sizes.ContentArea.max, sizes.CanvasContentBackground.offsetMax);
        }

        [Fact]
        public void APinchFromTwoTouchesOnOnePointKeepsTheScale()
        {
            CanvasContentSizeManager sizes = Sizes();
            float scale = sizes.CameraScale;

            // The first two touch points coincide, spacing zero; the other pair is 40 apart. The
            // camera scale must not change.
            sizes.ScalingAdjustment(new Vector2(100, 100), new Vector2(100, 100), new Vector2(80, 100), new Vector2(120, 100));
            EngineLoop.RunFrame();

            Assert.Equal(scale, sizes.CameraScale);
        }

        /// <summary>The canvas size manager on the shown canvas, sized between the top and bottom panels.</summary>
        private CanvasContentSizeManager Sizes()
        {
            // The size manager uses the scene's RectTransform as the programming canvas.
            Manager<InstructionManager>();
            CanvasContentSizeManager sizes = Manager<CanvasContentSizeManager>();
            sizes.CanvasContentBackground = Child("Background").transform as RectTransform;
            sizes.ProgrammingCanvas = scene.transform as RectTransform;
            Child("TopPanel").tag = "TopPanel";
            Child("BottomPanel").tag = "BottomPanel";
            // A frame runs Start before Initialize, and another follows it before the canvas modus
            // is shown.
            EngineLoop.RunFrame();
            sizes.Initialize(Vector3.zero);
            EngineLoop.RunFrame();
            ShowCanvas(new ProgrammingCanvasModus("Robot"));
            return sizes;
        }

        /// <summary>
        /// Adds T on a new scene child named after the type and stores it in the app member of the
        /// same name, so that name must match an AppManager member.
        /// </summary>
        private T Manager<T>() where T : Component
        {
            T manager = Child(typeof(T).Name).AddComponent<T>();
            Set(app, typeof(T).Name, manager);
            return manager;
        }

        /// <summary>
        /// The dialog controller with the prefabs of its panel and web dialog, once its web view has
        /// loaded its first page.
        /// </summary>
        private DialogController Dialogs()
        {
            // Panel and web dialog prefabs sit under inactive holders, so only the controller's
            // copies run.
            GameObject panel = Prefab("BaseDialog");
            panel.AddComponent<DialogPanel>();
            GameObject web = Prefab("WebDialog");
            web.AddComponent<VerticalLayoutGroup>();
            WebDialog webDialog = web.AddComponent<WebDialog>();
            webDialog.HeaderText = Child("Header", web).AddComponent<TextMeshProUGUI>();
            webDialog.RightText = Child("Right", web).AddComponent<TextMeshProUGUI>();
            webDialog.LeftText = Child("Left", web).AddComponent<TextMeshProUGUI>();
            webDialog.BackButton = Child("Back", web);
            webDialog.ContentContainer = Child("Content", web);
            webDialog.TutorialsBackground = Child("TutorialsBackground", web);
            webDialog.loader = Child("Loader", web);
            // On an active object Awake runs inside AddComponent; the fields are set afterwards,
            // before the frame below runs Start.
            gui.DialogController = Child("DialogController").AddComponent<DialogController>();
            gui.DialogController.BackgroundImage = Child("Background").AddComponent<CanvasGroup>();
            gui.DialogController.BaseDialogPrefab = panel;
            gui.DialogController.WebDialogContainer = web;
            EngineLoop.RunFrame();
            return gui.DialogController;
        }

        private static DialogController.WebURLStackItem Page(string url, WebDialog.DialogType type)
        {
            return new DialogController.WebURLStackItem { WebURL = url, DialogType = type };
        }

        private GameObject Child(string name, GameObject parent = null)
        {
            // A RectTransform for UI layout; a null parent puts the child under the scene root.
            GameObject child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent((parent ?? scene).transform);
            return child;
        }

        /// <summary>A prefab: it waits under an inactive holder.</summary>
        private GameObject Prefab(string name)
        {
            // Each call makes its own inactive Prefabs holder under the scene.
            GameObject holder = Child("Prefabs");
            holder.SetActive(false);
            return Child(name, holder);
        }
    }
}
