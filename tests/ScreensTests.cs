using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BlockDefs;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class DevSettingsScreenTests
    {
        [Fact]
        public void TypedHeightThresholdMovesTheSliderAndTheThreshold()
        {
            float threshold = UIScaleController.HeightThreshold;
            GameObject go = new GameObject("UIScalerDevSettings");
            UIScalerDevSettings settings = go.AddComponent<UIScalerDevSettings>();
            settings.InputField = go.AddComponent<InputField>();
            settings.Slider = go.AddComponent<Slider>();
            settings.Slider.maxValue = 10;
            settings.InputField.onValueChanged.AddListener(settings.OnInputFieldChange);
            settings.Slider.onValueChanged.AddListener(settings.OnSliderChange);
            try
            {
                settings.InputField.text = "6";

                Assert.Equal(6f, settings.Slider.value);
                Assert.Equal(6f, UIScaleController.HeightThreshold);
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
            go.SetActive(false);
            AudioRecorder recorder = go.AddComponent<AudioRecorder>();
            recorder.Record = AudioClip.Create(string.Empty, 1000, 1, 8000, false);
            recorder.Record.SetData(Enumerable.Repeat(sample, 1000).ToArray(), 0);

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
        private readonly AppManager previousApp = AppManager.Instance;
        private readonly List<GameObject> made = new List<GameObject>();
        private readonly AppManager app;
        private readonly Transform canvas;

        public CanvasTests()
        {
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
            app.SelectionManager.RemoveAll();
            for (int i = made.Count - 1; i >= 0; i--)
            {
                Object.DestroyImmediate(made[i]);
            }
            Set(typeof(AppManager), "Instance", previousApp);
        }

        private GameObject Made(string name, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            made.Add(go);
            return go;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent.transform);
            return child;
        }

        private static void Set(object target, string member, object value)
        {
            Type type = target as Type ?? target.GetType();
            object owner = target is Type ? null : target;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            PropertyInfo property = type.GetProperty(member, flags);
            if (property != null)
            {
                property.SetValue(owner, value);
            }
            else
            {
                type.GetField(member, flags).SetValue(owner, value);
            }
        }

        private Views.CommentView Comment(string id)
        {
            return app.InstructionBlockViewFactory.CreateCommentView(
                new Persistence.Comment(0, 0, 200, 100, EV3Programs.Representation.CommentColor.Yellow, "Note", id));
        }

        private int Resizers()
        {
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
            Assert.Equal(1, Resizers());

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
            colours.AddValue(colours.AllowedValues[2]);
            colours.AddValue(colours.AllowedValues[3]);
            GameObject go = Made("Parameter", typeof(RectTransform));
            Views.ParameterBlockView view = go.AddComponent<Views.ParameterBlockView>();
            GameObject icons = Child(go, "Icons");
            view.IconImage = Child(icons, "Icon").AddComponent<Image>();
            view.InputFieldImage = Child(go, "Input").AddComponent<Image>();
            view.Text = Child(go, "Text").AddComponent<TextMeshProUGUI>();
            view.Initialize(colours);
            Assert.Equal(colours.CountSetValues(), icons.transform.childCount);

            foreach (BlockDefs.EnumValue colour in colours.ToEnumValueArray())
            {
                colours.RemoveValue(colour);
            }
            EngineLoop.RunFrame();

            Assert.Equal("[]", view.Text.text);
            Assert.Equal(1, icons.transform.childCount);
        }

        [Fact]
        public void RecordingAnUnchangedBlockAtAFractionalPositionGivesNoUndoStep()
        {
            Model.Instruction start = Model.InstructionFactory.Instance.CreateInstruction(BlockDefShortcuts.Instance.Start, "start");
            GameObject go = new GameObject("start");
            go.SetActive(false);
            go.transform.SetParent(canvas);
            go.transform.position = new Vector3(100.6f, -40.6f, 0f);
            Views.InstructionBlockView view = go.AddComponent<Views.InstructionBlockView>();
            Views.BlockViewContainer container = go.AddComponent<Views.BlockViewContainer>();
            view.Instruction = start;
            start.View = view;
            container.BlockView = view;
            Set(view, "BlockViewContainer", container);
            app.InstructionManager.AddId(start.Id, start);
            Undo.ActionManager.Instance.Clear();
            app.PersistenceManager.UpdateSavedReference();
            try
            {
                Undo.ActionManager.Instance.RecordAction();

                Assert.False(Undo.ActionManager.Instance.CanUndo);
            }
            finally
            {
                Undo.ActionManager.Instance.Clear();
            }
        }
    }
}
