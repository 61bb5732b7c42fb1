/*
 * Exercises the editor's brick side against a simulated brick: scanning and connecting, downloads,
 * running and stopping programs with block highlighting, direct commands and their replies,
 * renaming and the port view. App returns early whenever AppManager.Instance is already set, so
 * the app, canvas program and brick connection it builds are shared by the tests that follow. Each
 * test instance records notification-center events in its own list. The constructor reconnects the
 * brick named Foo whenever an earlier test left it disconnected. Log text goes to the static
 * logged list, which the constructor clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bluetooth;
using Bluetooth.Android;
using Bluetooth.EV3;
using DeviceTypes;
using EV3Programs.Compiler;
using ExecutionHighlight;
using LEGO.WelraLor.Logger;
using Managers;
using Messaging;
using Modi;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.TestEnvironment;

namespace Tests
{
    /// <summary>
    /// The brick jobs on the editor's simulated brick. The scene would supply the managers, the
    /// canvas with its blocks and the canvas modus; here they are set in place.
    /// </summary>
    public class BrickTests
    {
        /// <summary>
        /// Project directory on the brick for the program named Robot; the download tests list,
        /// upload and delete files by joining a file name to it.
        /// </summary>
        private const string ProgDir = "/home/root/lms2012/prjs/Robot/";

        /// <summary>
        /// First start block (b1), followed in the model by b2 and b3; DownloadWith appends blocks
        /// after b3, and the run tests start it by reference.
        /// </summary>
        private static Model.Instruction start;
        /// <summary>
        /// A second start block (b4) with nothing after it, so the compiled program has a second
        /// thread with its own trace counter.
        /// </summary>
        private static Model.Instruction secondStart;
        /// <summary>
        /// Static because the appender added in App is created once and outlives every test
        /// instance; it writes here and the constructor clears it.
        /// </summary>
        private static readonly List<string> logged = new List<string>();

        /// <summary>
        /// xUnit makes a new instance for each test, and its constructor subscribes fresh handlers
        /// that write here, so assertions on this list see only that test's events.
        /// </summary>
        private readonly List<string> events = new List<string>();

        public BrickTests()
        {
            // App must run before NotificationCenter.Instance and the Bluetooth manager are
            // touched below.
            App();
            NotificationCenter nc = NotificationCenter.Instance;
            nc.ExecutionWasStarted += (s, e) => events.Add("started");
            nc.ExecutionWasStopped += (s, e) => events.Add("stopped");
            // Execution steps are logged with their step id, as in "highlight b1".
            nc.DidStartExecutingInstructionNotification += (s, e) => events.Add("highlight " + e.StepID);
            nc.DidStopExecutingInstructionNotification += (s, e) => events.Add("unhighlight " + e.StepID);
            // A test may leave the brick disconnected; it is then scanned for and connected by its
            // list entry, which carries name, type and address.
            if (!Comm.IsConnected)
            {
                AppManager.Instance.BluetoothManager.StartPollingForEV3s();
                AppManager.Instance.BluetoothManager.ConnectPBrick("Foo (Type: EV3): FooAddress");
            }
            logged.Clear();
        }

        /// <summary>
        /// Comm server behind the Bluetooth wrapper; tests use it to check the connection and to
        /// read, write and delete files on the brick directly.
        /// </summary>
        private static IEV3CommServer Comm
        {
            get { return AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer; }
        }

        /// <summary>
        /// Builds the app, its managers and the canvas program the tests rely on; it does nothing
        /// while AppManager.Instance is set.
        /// </summary>
        private static void App()
        {
            if (AppManager.Instance != null)
            {
                return;
            }
            var go = new GameObject("App");
            // Inactive before AddComponent, so AppManager's Awake does not run; its managers are
            // assigned by hand below instead.
            go.SetActive(false);
            AppManager app = go.AddComponent<AppManager>();
            Set(typeof(AppManager), "Instance", app);
            foreach (Type t in new[] { typeof(FeatureManager), typeof(SpriteManager), typeof(EV3ResourcesManager), typeof(BluetoothManager),
                                       typeof(UserProgramManager), typeof(PersistenceManager), typeof(GUIManager) })
            {
                // Each manager gets its own active GameObject and is stored in the AppManager
                // member named after its type.
                Set(app, t.Name, new GameObject(t.Name).AddComponent(t));
            }
            app.SpriteManager.Initialize();
            DownloadAndRunManager.Initialize();
            app.EV3ResourcesManager.Initialize();
            // The current program is named Robot, matching ProgDir and the Robot.rbf the downloads
            // produce, and holds TestPrograms.Full packed as a bundle.
            Set(app.UserProgramManager, "CurrentUserProgram", new UserProgram("Robot", TestPrograms.PackEV3A(TestPrograms.Full)));
            Set(app.GUIManager, "ProgrammingCanvasContent", new GameObject("Canvas"));
            // Canvas program: b1 (start), then b2 (LED), then b3 (sound), plus the lone start b4;
            // only b1 and b4 get views, the chained blocks exist in the model alone.
            start = Block(BlockDefShortcuts.Instance.Start, "b1", null);
            Block(BlockDefShortcuts.Instance.Sound, "b3", Block(BlockDefShortcuts.Instance.LED, "b2", start));
            secondStart = Block(BlockDefShortcuts.Instance.Start, "b4", null);

            ShowCanvas(new ProgrammingCanvasModus("Robot"));

            // Debug level lets messages down to Debug reach ListAppender, where Sent reads the
            // download lines.
            LogManager.RootLevel = LogLevel.Debug;
            LogManager.AddAppender(new ListAppender());
            EngineLoop.RunFrame();
        }

        /// <summary>A block on the canvas, or next of another block.</summary>
        private static Model.Instruction Block(BlockDefs.IBlockDefinition def, string id, Model.Instruction after)
        {
            Model.Instruction ins = Model.InstructionFactory.Instance.CreateInstruction(def, id);
            if (after != null)
            {
                ins.SetToNextOf(after);
                return ins;
            }
            // Inactive, so the view's Awake and OnEnable do not run on a half-wired object.
            var go = new GameObject(id);
            go.SetActive(false);
            go.transform.SetParent(AppManager.Instance.GUIManager.ProgrammingCanvasContent.transform);
            var view = go.AddComponent<Views.InstructionBlockView>();
            var container = go.AddComponent<Views.BlockViewContainer>();
            view.Instruction = ins;
            ins.View = view;
            container.BlockView = view;
            Set(view, "BlockViewContainer", container);
            return ins;
        }

        /// <summary>
        /// Keeps the text of every message it is given in the static logged list.
        /// </summary>
        private class ListAppender : ILogAppender
        {
            public LogLevel LevelFilter { get; set; }

            public void Print(ILogMessage message)
            {
                logged.Add(message.Text);
            }
        }

        [Fact]
        public void ScansConnectsAndDisconnectsASimulatedBrick()
        {
            BluetoothManager bm = AppManager.Instance.BluetoothManager;
            // Starts from a disconnected state: no comm connection and no brick on the wrapper.
            bm.BluetoothManagerWrapper.DisconnectEV3();
            Assert.False(Comm.IsConnected);
            Assert.Null(EV3Wrapper.Instance.PBrick);
            int reports = 0;
            // Counts AvailableEV3sChanged reports; one scan must raise exactly one.
            NotificationCenter.Instance.AvailableEV3sChanged += (s, e) => reports++;

            bm.StartPollingForEV3s();
            // The simulated scan finds two bricks; addresses are sorted because list order is not
            // asserted.
            Assert.Equal(new[] { "BarAddress", "FooAddress" }, bm.AvailableEV3s.Select(b => b.Address).OrderBy(a => a));
            Assert.Equal(1, reports);
            // Connecting to Bar must put an EditorPBrick named Bar on the wrapper and end polling.
            bm.ConnectPBrick("Bar (Type: EV3): BarAddress");

            Assert.IsType<EditorPBrick>(EV3Wrapper.Instance.PBrick);
            Assert.Equal("Bar", Comm.PBrick.Name);
            Assert.False(bm.IsPollingForEV3s);
        }

        /// <summary>How many handlers of the notification center's event belong to the target.</summary>
        private static int Handlers(string eventName, object target)
        {
            // Reads the event's private backing field by name, so eventName must match it, or
            // GetField returns null and the call throws. Counts invocation-list entries whose
            // Target is target; a null field, with no subscribers, gives 0.
            return ((Delegate)typeof(NotificationCenter).GetField(eventName,
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(NotificationCenter.Instance))
                ?.GetInvocationList().Count(d => d.Target == target) ?? 0;
        }

        [Fact]
        public void StoppedScansLeaveNoResetDialogHandlerBehind()
        {
            BluetoothManager bm = AppManager.Instance.BluetoothManager;
            // Polling is stopped first, so before counts the handlers of a scan-free state.
            bm.StopPollingForEV3s();
            Func<int> handlers = () => Handlers("ScanForEV3sCouldNotBeStarted", bm);
            int before = handlers();

            // Two start-stop rounds: a handler left behind by each start would raise the count by
            // two.
            for (int i = 0; i < 2; i++)
            {
                bm.StartPollingForEV3s();
                bm.StopPollingForEV3s();
            }

            Assert.Equal(before, handlers());
        }

        [Fact]
        public void TheHardwarePageEnteredAgainAfterADisableHearsABrickOnce()
        {
            // Entering the hardware page, then disabling and re-enabling the updater and entering
            // again, must not stack PBrickConnected handlers.
            HWP_GFXUpdater updater = new GameObject("HardwarePage").AddComponent<HWP_GFXUpdater>();
            var hardwarePage = new NotificationCenter.ModusEventArgs(new HardwarePageModus());
            NotificationCenter.Instance.OnModusEnter(hardwarePage);
            updater.enabled = false;
            updater.enabled = true;

            NotificationCenter.Instance.OnModusEnter(hardwarePage);
            // Counted before leaving and destroying, and asserted after the cleanup, so a failed
            // check leaves no updater subscribed.
            int handlers = Handlers("PBrickConnected", updater);
            NotificationCenter.Instance.OnModusLeave(hardwarePage);
            UnityEngine.Object.DestroyImmediate(updater.gameObject);

            Assert.Equal(1, handlers);
        }

        [Fact]
        public void AfterADisconnectNoBrickIsListedAndThePortsStayEmpty()
        {
            BluetoothManager bm = AppManager.Instance.BluetoothManager;
            // The poller stays active so frames drive it; one frame lets it start before the brick
            // goes away.
            var poller = new GameObject("Poller").AddComponent<DetailsAndDevicesPoller>();
            EngineLoop.RunFrame();
            // Connected afresh, so the simulation's next update falls after the poller clears
            // the ports on the disconnect below.
            bm.BluetoothManagerWrapper.DisconnectEV3();
            // Twenty frames let the disconnect settle before the fresh scan and connect.
            EngineLoop.RunFrames(20);
            bm.StartPollingForEV3s();
            bm.ConnectPBrick("Foo (Type: EV3): FooAddress");
            Assert.Single(bm.ConnectedEV3s);

            bm.BluetoothManagerWrapper.DisconnectEV3();
            // Sixty frames give the poller and the simulation time to react to the disconnect.
            EngineLoop.RunFrames(60);

            EV3Wrapper brick = EV3Wrapper.Instance;
            Assert.Empty(bm.ConnectedEV3s);
            // All eight ports, numbered and lettered, must report no device type.
            Assert.All(new[] { brick.Port1, brick.Port2, brick.Port3, brick.Port4, brick.PortA, brick.PortB, brick.PortC, brick.PortD }, p => Assert.Null(p.DeviceType));
            UnityEngine.Object.DestroyImmediate(poller.gameObject);
        }

        [Fact]
        public void DownloadsTheProgramThenOnlyWhatChanged()
        {
            // Both files are deleted first, so the first download has nothing on the brick to
            // compare against and must send both.
            Comm.DeleteFile(ProgDir + "Robot.rbf", null);
            Comm.DeleteFile(ProgDir + "MINDSTORMS.rsf", null);

            DownloadAndRunManager.Instance.Download();
            var files = Comm.ListFiles(ProgDir).ToDictionary(f => f.Name);
            Assert.Equal(new[] { "MINDSTORMS.rsf", "Robot.rbf" }, files.Keys.OrderBy(n => n));
            byte[] rbf = Comm.UploadFile(ProgDir + "Robot.rbf");
            // The listed size and checksum must match the uploaded bytes: MD5 as uppercase hex,
            // with the dashes BitConverter puts between bytes removed.
            Assert.Equal("LEGO", System.Text.Encoding.ASCII.GetString(rbf, 0, 4));
            Assert.Equal(rbf.Length, files["Robot.rbf"].Size);
            Assert.Equal(BitConverter.ToString(System.Security.Cryptography.MD5.HashData(rbf)).Replace("-", ""), files["Robot.rbf"].MD5Checksum);

            // Clearing the log before each later download lets Sent see only that download's
            // transfers.
            logged.Clear();
            DownloadAndRunManager.Instance.Download();
            // Unchanged, the second download resends only Robot.rbf and skips MINDSTORMS.rsf.
            Assert.Equal(new[] { ProgDir + "Robot.rbf" }, Sent());
            // Overwriting MINDSTORMS.rsf with two other bytes makes it differ, so the next
            // download sends it again, before Robot.rbf.
            Comm.DownloadFile(new byte[] { 1, 0 }, ProgDir + "MINDSTORMS.rsf");
            logged.Clear();
            DownloadAndRunManager.Instance.Download();
            Assert.Equal(new[] { ProgDir + "MINDSTORMS.rsf", ProgDir + "Robot.rbf" }, Sent());
        }

        private static IEnumerable<string> Sent()
        {
            // Keeps the log lines starting with "Downloading " and returns the text between their
            // first two single quotes: a line like Downloading 'X' gives X.
            return logged.Where(m => m.StartsWith("Downloading ")).Select(m => m.Split('\'')[1]);
        }

        /// <summary>
        /// Downloads the canvas program with the blocks added after its sound block and returns
        /// the brick's files; the blocks are taken off and the files deleted again.
        /// </summary>
        private static Dictionary<string, byte[]> DownloadWith(params Model.Instruction[] added)
        {
            // b3, the sound block after start and b2; added blocks are chained after it in
            // argument order.
            Model.Instruction last = start.NextInstruction.NextInstruction;
            foreach (Model.Instruction ins in added)
            {
                ins.SetToNextOf(last);
                last = ins;
            }
            // The finally runs even when download or listing throws: the added blocks come off the
            // canvas program and the project directory is emptied. At least one block must be
            // passed, as added[0] is read there.
            try
            {
                DownloadAndRunManager.Instance.Download();
                // Each listed file is uploaded, keyed by name, before the finally deletes it.
                return Comm.ListFiles(ProgDir).ToDictionary(f => f.Name, f => Comm.UploadFile(ProgDir + f.Name));
            }
            finally
            {
                added[0].DisconnectFromGraph();
                foreach (IEV3FileListElement file in Comm.ListFiles(ProgDir))
                {
                    Comm.DeleteFile(ProgDir + file.Name, null);
                }
            }
        }

        [Fact]
        public void ARecordedSoundReachesTheBrickWithItsHeader()
        {
            Model.Instruction sound = Model.InstructionFactory.Instance.CreateInstruction(BlockDefShortcuts.Instance.Sound, "b5");
            // Switches the sound block to record mode by that mode's unique id, so its file
            // parameter takes a recorded value.
            sound.RawValue = BlockDefs.BlockDefs.m_Sound_Record.UniqueID();
            // Four sample bytes named Beep; the download must write them as Beep.rsf, matching
            // TestPrograms.CustomSoundRsf byte for byte.
            sound.ActiveMode.Parameters[0].RawValue = new BlockDefs.SoundRecordValue("Beep", new byte[] { 0x80, 0x81, 0x82, 0x83 });

            Assert.Equal(TestPrograms.CustomSoundRsf, DownloadWith(sound)["Beep.rsf"]);
        }

        [Fact]
        public void TheDisplayBlocksDefaultImageAndAChosenStockSoundAreDownloaded()
        {
            Model.Instruction sound = Model.InstructionFactory.Instance.CreateInstruction(BlockDefShortcuts.Instance.Sound, "b5");
            var file = (Model.SoundFileParameter)sound.ActiveMode.Parameters[0];
            // Picks the stock sound whose allowed value prints as Hello.
            file.RawValue = file.AllowedValues.First(v => v.ToString() == "Hello");
            // A display block at its defaults; its default image must arrive as MINDSTORMS.rgf.
            Model.Instruction display = Model.InstructionFactory.Instance.CreateInstruction(BlockDefShortcuts.Instance.Display, "b6");

            Dictionary<string, byte[]> files = DownloadWith(sound, display);

            Assert.Equal(new byte[] { 0x01, 0x00, 0x00, 0x00, 0x1F, 0x40, 0x00, 0x00 }, files["Hello.rsf"]);
            Assert.Equal(new byte[] { 1, 1, 0 }, files["MINDSTORMS.rgf"]);
        }

        [Fact]
        public void RefusesToDownloadWhenNotConnected()
        {
            // Disconnected first; DownloadProgram must call the failure callback at once, with no
            // frame run, and not the completion callback.
            AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.DisconnectEV3();
            bool completed = false, failed = false;

            AppManager.Instance.EV3ResourcesManager.DownloadProgram(cr => completed = true, () => failed = true);

            Assert.True(failed);
            Assert.False(completed);
        }

        [Fact]
        public void RunsWithTheRunningBlockHighlightedUntilTheProgramEnds()
        {
            DownloadAndRunManager dar = DownloadAndRunManager.Instance;
            // On an idle manager DownloadAndRun starts the program; IsRunning is true before any
            // frame or reply.
            dar.DownloadAndRun();
            Assert.True(dar.IsRunning);
            // The reply below uses the sequence number after the current one, the number the next
            // command sent, the status poll, takes.
            int statusSeqNr = Comm.GetSeqNr() + 1;
            EngineLoop.RunFrame();

            // The brick answers the status poll: busy, the first thread's trace counter at 1.
            var payload = new byte[DirectCommands.ProgramStatusCmd.gvSize];
            // Each value is written at its variable's address within the global payload.
            payload[DirectCommands.ProgramStatusCmd.programResult.address.GetAddress()] = 1;
            BitConverter.GetBytes(1).CopyTo(payload, DirectCommands.ProgramStatusCmd.traceVar.address.GetAddress());
            // Raised on the notification center directly with the poll's number, so the events
            // follow without a frame.
            NotificationCenter.Instance.OnMessageReplyReceived(new NotificationCenter.MessageReceivedEventArgs(statusSeqNr, payload));
            Assert.Equal(new[] { "started", "highlight b1" }, events);

            // The next poll's zeroed reply says the program ended.
            EngineLoop.RunFrames(3);
            Assert.Equal(new[] { "started", "highlight b1", "unhighlight b1", "stopped" }, events);
            Assert.False(dar.IsRunning);
        }

        [Fact]
        public void StopsARunningProgram()
        {
            DownloadAndRunManager dar = DownloadAndRunManager.Instance;
            dar.DownloadAndRun();
            // A second DownloadAndRun while running stops the program; IsRunning stays true until
            // the frames below.
            dar.DownloadAndRun();
            Assert.True(dar.IsRunning);

            // Three frames let the stop complete; no block highlight is recorded between started
            // and stopped.
            EngineLoop.RunFrames(3);
            Assert.Equal(new[] { "started", "stopped" }, events);
            Assert.False(dar.IsRunning);
        }

        [Fact]
        public void StartsOneStartBlockAndAnotherOnlyOnce()
        {
            DownloadAndRunManager dar = DownloadAndRunManager.Instance;
            // The first run is started before before is read, so only the three later calls are
            // counted.
            dar.DownloadAndRun(start);
            int before = Comm.GetSeqNr();
            dar.DownloadAndRun(start);
            dar.DownloadAndRun(secondStart);
            dar.DownloadAndRun(secondStart);
            // Those three calls send two commands in all.
            Assert.Equal(before + 2, Comm.GetSeqNr());

            // After three frames the program has ended, and the first event recorded is started.
            EngineLoop.RunFrames(3);
            Assert.Equal("started", events.First());
            Assert.False(dar.IsRunning);
        }

        [Fact]
        public void RenamesTheBrickAndShowsTheNameWithoutTheBytesAfterIt()
        {
            int okSeqNr = -1;
            int seqNr;
            // A name with spaces around it is accepted; its reply handler runs only once a frame
            // passes, with the command's sequence number.
            DirectCommands.SetBrickName(" Robo ", out seqNr, new MessageReplyHandler((s, p) => okSeqNr = s, null));
            Assert.Equal(-1, okSeqNr);
            EngineLoop.RunFrame();
            Assert.Equal(seqNr, okSeqNr);
            // A thirteen-character name is refused: seqNr comes back as -1.
            DirectCommands.SetBrickName("ThirteenChars", out seqNr, null);
            Assert.Equal(-1, seqNr);

            // The poller reads the name the brick reports, cut at its end.
            DirectCommands.InputDeviceTypeAndModeCmd.GetCommands(out _, out _);
            // 64 bytes, the same global size InputDeviceTypeAndMode replies carry in the replies
            // test.
            var payload = new byte[64];
            // Bytes after the first NUL, here two tildes, must not reach BrickName.
            System.Text.Encoding.ASCII.GetBytes("Robo\0\0~~").CopyTo(payload, DirectCommands.InputDeviceTypeAndModeCmd.BrickNameVar.address.GetAddress());
            var poller = new GameObject("Poller");
            // Inactive, so the poller's own updates never run; ResponseHandler gets this payload
            // directly with sequence number 0.
            poller.SetActive(false);
            poller.AddComponent<DetailsAndDevicesPoller>().ResponseHandler(0, payload);
            Assert.Equal("Robo", EV3Wrapper.Instance.BrickInformation.BrickName);
        }

        [Fact]
        public void TheNameEditorRenamesTheBrickAndRefusesAnInvalidName()
        {
            // Objects are wired while inactive and go is activated only after the editor's fields
            // are set, so any Awake or OnEnable runs against complete fields.
            var holder = new GameObject("NameEditor");
            var bar = new GameObject("EditBar");
            bar.SetActive(false);
            bar.transform.SetParent(holder.transform);
            var go = new GameObject("BrickNameEditor");
            go.SetActive(false);
            go.transform.SetParent(holder.transform);
            go.AddComponent<Image>();
            var editor = go.AddComponent<UI.BrickNameEditor>();
            editor.customInputField = go.AddComponent<UI.CustomInputField>();
            editor.customInputField.textComponent = new GameObject("Text").AddComponent<Text>();
            editor.displayText = new GameObject("Display").AddComponent<Text>();
            editor.errorText = new GameObject("Error").AddComponent<TextMeshProUGUI>();
            editor.editBar = bar.AddComponent<EditBar>();
            editor.editBar.defaultTopBar = new GameObject("TopBar");
            // Saved so the finally can restore the brick's name for later tests.
            string name = EV3Wrapper.Instance.Name;
            go.SetActive(true);
            try
            {
                // A space is not allowed; the error text ends with the digits, underscore and
                // hyphen.
                editor.customInputField.text = "Robo 1";
                Assert.False(editor.IsValid);
                Assert.EndsWith("0123456789_-", editor.errorText.text);

                editor.customInputField.text = "Robo_1";
                // Activating then deselecting ends the edit; after a frame the name must be on
                // both the brick information and the wrapper.
                editor.customInputField.ActivateInputField();
                editor.customInputField.Deselect();
                EngineLoop.RunFrame();

                Assert.True(editor.IsValid);
                Assert.Equal("Robo_1", EV3Wrapper.Instance.BrickInformation.BrickName);
                Assert.Equal("Robo_1", EV3Wrapper.Instance.Name);
            }
            finally
            {
                EV3Wrapper.Instance.Name = name;
                UnityEngine.Object.DestroyImmediate(holder);
            }
        }

        [Fact]
        public void ResetsMotorCountersAndGyrosInAngleMode()
        {
            var answers = new List<int>();
            int countSeqNr, gyroSeqNr;
            EV3Wrapper brick = EV3Wrapper.Instance;
            foreach (Port input in new[] { brick.Port1, brick.Port2, brick.Port3, brick.Port4 })
            {
                // With no device on any input port, ClearGyros gets -1 as its sequence number.
                input.DeviceType = null;
            }
            Port port1 = brick.Port1;
            DirectCommands.ClearGyros(out gyroSeqNr, new MessageReplyHandler((s, p) => answers.Add(p.Length), null));
            Assert.Equal(-1, gyroSeqNr);

            // Port 1 gets the device type with id 0x20 in the gyro's angle mode.
            port1.DeviceType = DeviceTypeModes.Instance.GetDeviceType(0x20);
            port1.ModeID = DeviceType_Gyro.MODE_MEASURE_ANGLE;
            // ClearCount and ClearGyros then get consecutive sequence numbers; after one frame
            // their replies carry 0 and 4 payload bytes, in that order.
            DirectCommands.ClearCount(out countSeqNr, new MessageReplyHandler((s, p) => answers.Add(p.Length), null));
            DirectCommands.ClearGyros(out gyroSeqNr, new MessageReplyHandler((s, p) => answers.Add(p.Length), null));
            EngineLoop.RunFrame();

            Assert.Equal(countSeqNr + 1, gyroSeqNr);
            Assert.Equal(new[] { 0, 4 }, answers);
        }

        [Fact]
        public void ThePortViewShowsThePortsAsTheSimulationSetsThem()
        {
            // Sixteen frames let the simulation set a device on at least one port; First throws if
            // none has one.
            EngineLoop.RunFrames(16);
            EV3Wrapper brick = EV3Wrapper.Instance;
            Port port = new[] { brick.Port1, brick.Port2, brick.Port3, brick.Port4, brick.PortA, brick.PortB, brick.PortC, brick.PortD }.First(p => p.DeviceType != null);
            var go = new GameObject("Port");
            foreach (string name in new[] { "TypeImg", "ModeImg", "Port " + port.Name })
            {
                new GameObject(name).AddComponent<Image>().transform.SetParent(go.transform);
            }
            new GameObject("Value").AddComponent<TextMeshProUGUI>().transform.SetParent(go.transform);

            // UpdateState must write the port's current value into the only TextMeshProUGUI child.
            new EV3UI.UIPort(go, port).UpdateState();

            Assert.Equal(port.Value.Value.ToString(), go.GetComponentInChildren<TextMeshProUGUI>().text);
            // The name the simulation gives the brick must also appear in the brick information.
            Assert.Equal(brick.PBrick.Name, brick.BrickInformation.BrickName);
        }

        [Fact]
        public void RepliesGoToTheirHandlersOnTheNextFrameWithTheGlobalSizeAsked()
        {
            var answers = new List<string>();
            int first, second = -1;
            // The status handler sends the second command from inside itself, so second is set
            // only when the first reply arrives.
            DirectCommands.ProgramStatus(null, out first, new MessageReplyHandler((s, p) =>
            {
                answers.Add("status " + s + " " + p.Length);
                DirectCommands.InputDeviceTypeAndMode(out second, new MessageReplyHandler((s2, p2) => answers.Add("ports " + s2 + " " + p2.Length), null));
            }, null));
            // Replies are not delivered on sending; each needs a frame.
            Assert.Empty(answers);

            EngineLoop.RunFrame();
            // First frame: the status reply with one global byte.
            Assert.Equal(new[] { "status " + first + " 1" }, answers);
            EngineLoop.RunFrame();
            // Second frame: the command sent from within the handler, 64 bytes, numbered right
            // after the first.
            Assert.Equal("ports " + second + " 64", answers[1]);
            Assert.Equal(first + 1, second);
        }

        [Fact]
        public void AnErrorReplyGoesToTheErrorHandlerOnce()
        {
            var answers = new List<string>();
            int seqNr;
            DirectCommands.DownloadComplete(out seqNr, new MessageReplyHandler((s, p) => answers.Add("ok"), (s, p) => answers.Add("error")));

            // The error reply is raised directly; after a frame the success handler must not run
            // as well, nor the error handler twice.
            NotificationCenter.Instance.OnMessageErrorReplyReceived(new NotificationCenter.MessageReceivedEventArgs(seqNr, new byte[0]));
            EngineLoop.RunFrame();

            Assert.Equal(new[] { "error" }, answers);
        }

        [Theory]
        [InlineData(0, 0, 0x00, 0x00)]
        [InlineData(8, 4, 0x08, 0x10)]
        [InlineData(1023, 63, 0xFF, 0xFF)]
        public void TheFrameHeaderHoldsTheGlobalSizeFirst(int gvSize, int lvSize, byte low, byte high)
        {
            byte[] frame = EditorEV3CommServer.DirectCommand(0x1234, gvSize, lvSize, new byte[] { 0x01 }, true);

            // Two-byte little-endian length of the rest (6), sequence 0x1234 low byte first, one
            // byte, two size bytes, then the command byte. The global size's low eight bits fill
            // the first size byte; its top two bits plus the local size shifted left by two fill
            // the second: 1023 and 63 give 0xFF and 3 + 63 × 4 = 255, 8 and 4 give 0x08 and 0x10.
            Assert.Equal(new byte[] { 6, 0, 0x34, 0x12, 0x00, low, high, 0x01 }, frame);
        }

        [Fact]
        public void TraceCountersHighlightEachStepPassedAndRefuseDataOfTheWrongSize()
        {
            // Save(null) gives the canvas program as JSON; the trace info compiled from it drives
            // the interpreter, whose observer raises the highlight notifications that fill events.
            string json = AppManager.Instance.PersistenceManager.Save(null);
            CompilationResult cr = CompilerAPI.CompileJson(json, new KeepNameRenamer());
            var interpreter = new TraceInterpreter(cr.traceInfo, new NotifyingTraceObserver());

            // One counter per thread: the first start block's sequence (b1, b2, b3), then b4's.
            interpreter.HandleQueryResult(new byte[] { 1, 0, 0, 0, 0, 0, 0, 0 });
            // Moving the first counter from 1 to 3 ends b1 and passes b2 and b3: b2 is highlighted
            // and unhighlighted again, b3 stays lit.
            interpreter.HandleQueryResult(new byte[] { 3, 0, 0, 0, 0, 0, 0, 0 });
            // The same counters again add no events.
            interpreter.HandleQueryResult(new byte[] { 3, 0, 0, 0, 0, 0, 0, 0 });

            Assert.Equal(new[] { "highlight b1", "unhighlight b1", "highlight b2", "highlight b3", "unhighlight b2" }, events);
            // Four bytes cannot hold both threads' counters and are refused.
            Assert.Throws<ArgumentException>(() => interpreter.HandleQueryResult(new byte[4]));
            // Reset ends the still-highlighted b3.
            interpreter.Reset();
            Assert.Equal("unhighlight b3", events.Last());
        }
    }
}
