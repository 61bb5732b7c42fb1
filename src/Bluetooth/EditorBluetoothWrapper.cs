/*
 * Simulates the Bluetooth layer in the Unity editor so the app can run without a real brick.
 * EditorBluetoothWrapper answers the wrapper interface with fixed values and offers two made-up
 * bricks. It reports scans, pairing, connects and disconnects back to BluetoothManager through
 * SendMessage. On each connect notification it picks random devices for the eight ports, and a
 * coroutine rewrites their modes and values every half second. EditorEV3CommServer, a singleton,
 * stands in for the link: it keeps files and folders in memory and parses frames passed to
 * SendData, queuing replies that its own coroutine delivers through NotificationCenter on a later
 * frame. Both coroutines run on BluetoothManager, and most server commands need StartEV3Server to
 * have set the brick first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Bluetooth.EV3;
using DeviceTypes;
using LEGO.WelraLor.Logger;
using Managers;
using Messaging;
using UnityEngine;
using LitJson;
using EV3Programs.Compiler;

namespace Bluetooth {
    /// <summary>
    /// Answers the IBluetoothManagerWrapper calls with simulated results. Results travel back
    /// through Unity's SendMessage on BluetoothManager's GameObject, which names the receiving
    /// method by string, so those names must match methods on a component of that object.
    /// </summary>
    public class EditorBluetoothWrapper : IBluetoothManagerWrapper {
        private static readonly ILog logger = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);

        /// <summary>
        /// The brick ConnectEV3 last took. DisconnectEV3 and the PBrickDisconnected notification
        /// clear it, and IsPairedEV3Brick and DisconnectEV3 read it.
        /// </summary>
        private PBrick connectedPBrick;
        /// <summary>
        /// Handle of the UpdateValues coroutine, null while none runs; StartSimulatingDevices
        /// starts one only when this is null, so at most one runs at a time.
        /// </summary>
        private Coroutine coroutine;
        private BluetoothManager bluetoothManager;

        /// <summary>
        /// The two made-up bricks the available list always holds; they differ by address, which is
        /// what PBrick equality uses.
        /// </summary>
        private PBrick FooBrick = new EditorPBrick ("Foo", "FooAddress");
        private PBrick BarBrick = new EditorPBrick ("Bar", "BarAddress");

        // Used only for Editor
        private List<PBrick> currentlyAvailablePBricks = new List<PBrick> ();
        /// <summary>
        /// Reused by BondedPBricks, which clears and refills it on every read.
        /// </summary>
        private HashSet<PBrick> bondedPBricks = new HashSet<PBrick> ();

        // The simulated devices on this EV3
        DeviceTypes.IDeviceType port1DT;
        DeviceTypes.IDeviceType port2DT;
        DeviceTypes.IDeviceType port3DT;
        DeviceTypes.IDeviceType port4DT;
        /// <summary>
        /// Motor ports A to D; as with the sensor ports, null stands for an empty port.
        /// </summary>
        DeviceTypes.IDeviceType portADT;
        DeviceTypes.IDeviceType portBDT;
        DeviceTypes.IDeviceType portCDT;
        DeviceTypes.IDeviceType portDDT;

        /// <summary>
        /// Each instance adds its own two anonymous handlers to the NotificationCenter singleton.
        /// They aren't stored anywhere, so they stay subscribed for the life of that singleton.
        /// </summary>
        public EditorBluetoothWrapper (BluetoothManager bluetoothManager) {
            this.bluetoothManager = bluetoothManager;

            // Register to changes in connection state
            NotificationCenter.Instance.PBrickDisconnected += delegate (object sender, NotificationCenter.PBrickEventArgs e) {
                // Goes through whatever wrapper the manager currently holds, not through this
                // instance, before forgetting the connected brick.
                bluetoothManager.BluetoothManagerWrapper.EV3CommServer.Disconnect ();
                connectedPBrick = null;
            };
            NotificationCenter.Instance.PBrickConnected += delegate (object sender, NotificationCenter.PBrickConnectedEventArgs e) {
                // Every connect notification draws a new random device set for all eight ports.
                StartSimulatingDevices ();
            };
        }

        /// <summary>
        /// All wrapper instances share the one EditorEV3CommServer.
        /// </summary>
        IEV3CommServer IBluetoothManagerWrapper.EV3CommServer {
            get {
                return EditorEV3CommServer.Instance;
            }
        }

        bool IBluetoothManagerWrapper.ShouldContinueScanning {
            get {
                return true;
            }
        }

        /// <summary>
        /// Nothing is added to the list here; it is filled when CurrentlyAvailableEV3sAsPBrickList
        /// is read.
        /// </summary>
        void IBluetoothManagerWrapper.StartScanningForEV3s () {
            logger.Debug ("startScanningForEV3s");
            // The simulated bricks are found at once; the list is reported as the device's
            // scanner reports it.
            bluetoothManager.gameObject.SendMessage ("onListOfAvailableEV3sChanged", String.Empty);
        }

        void IBluetoothManagerWrapper.StopScanningForEV3s () {
            logger.Debug ("stopScanningForEV3s");
        }

        /// <summary>
        /// Only the currently connected brick counts as paired, matched by address string, so Foo
        /// stays unpaired until ConnectEV3 takes it.
        /// </summary>
        bool IBluetoothManagerWrapper.IsPairedEV3Brick (PBrick pBrick) {
            logger.Debug ("isPairedEV3Brick (" + pBrick + ")");

            return connectedPBrick != null && connectedPBrick.EqualsAddress (pBrick);
        }

        /// <summary>
        /// Adds Foo and Bar on the first read and returns the live list, so bricks added by
        /// PairPBrick stay in it. Contains goes through PBrick.Equals, which compares address hash
        /// codes, so a second brick with Foo's address is not added again.
        /// </summary>
        List<PBrick> IBluetoothManagerWrapper.CurrentlyAvailableEV3sAsPBrickList {
            get {
                if (!currentlyAvailablePBricks.Contains (FooBrick)) {
                    currentlyAvailablePBricks.Add (FooBrick);
                }
                if (!currentlyAvailablePBricks.Contains (BarBrick)) {
                    currentlyAvailablePBricks.Add (BarBrick);
                }

                return currentlyAvailablePBricks;
            }
        }

        /// <summary>
        /// Pairing always succeeds at once. The values are strings: "" + false becomes "False", so
        /// for Foo the JSON holds ev3Address "FooAddress", pairingStarted "True" and the other
        /// three flags "False".
        /// </summary>
        void IBluetoothManagerWrapper.PairPBrick (PBrick pBrick) {
            if (!currentlyAvailablePBricks.Contains (pBrick)) {
                currentlyAvailablePBricks.Add (pBrick);
            }

            var pairingResult = new Dictionary<string, object> ();
            pairingResult.Add ("ev3Address", pBrick == null ? String.Empty : pBrick.Address);
            pairingResult.Add ("wrongMode", "" + false);
            pairingResult.Add ("pairingFailed", "" + false);
            pairingResult.Add ("pairingStarted", "" + true);
            pairingResult.Add ("pairingCancelled", "" + false);
            bluetoothManager.gameObject.SendMessage ("onPairingCompleted", JsonMapper.ToJson (pairingResult));
        }

        /// <summary>
        /// Reports the connection before recording it. No link is made, and the comm server only
        /// learns of the brick when StartEV3Server reads it from the app's Brick.
        /// </summary>
        void IBluetoothManagerWrapper.ConnectEV3 (PBrick pBrick) {
            logger.Debug ("connectEV3: " + pBrick.toString);

            bluetoothManager.gameObject.SendMessage ("onPBrickConnected", pBrick.Address);
            connectedPBrick = pBrick;
            // connections is static, so bricks stay in it across wrapper instances until
            // DisconnectEV3 takes them out.
            if (!connections.Contains (pBrick)) {
                connections.AddLast (pBrick);
            }
        }

        /// <summary>
        /// The reported address comes from connectedPBrick if it is set, otherwise from the app's
        /// Brick, otherwise it stays empty. In every case the app's Brick is cleared and the comm
        /// server disconnected.
        /// </summary>
        void IBluetoothManagerWrapper.DisconnectEV3 () {
            logger.Debug ("disconnectEV3");

            String address = String.Empty;
            if (connectedPBrick != null) {
                address = connectedPBrick.Address;
                connectedPBrick = null;
            } else if (AppManager.Instance.BluetoothManager.Brick.PBrick != null) {
                address = AppManager.Instance.BluetoothManager.Brick.Address;
            }
            AppManager.Instance.BluetoothManager.Brick.PBrick = null;

            EditorEV3CommServer.Instance.Disconnect ();
            // The simulated server holds one brick at a time, so none is left connected.
            connections.Clear ();
            // Sent last, after all state is cleared, so a receiver that reads that state sees
            // nothing connected.
            bluetoothManager.gameObject.SendMessage ("onPBrickDisconnected", address);
        }

        /// <summary>
        /// Bluetooth is always reported as on, and enabling or resetting it always succeeds.
        /// </summary>
        bool IBluetoothManagerWrapper.EnableBluetooth () {
            return true;
        }

        bool IBluetoothManagerWrapper.ResetBluetooth () {
            return true;
        }

        bool IBluetoothManagerWrapper.IsBluetoothEnabled {
            get {
                return true;
            }
        }

        bool IBluetoothManagerWrapper.IsBluetoothDisabled {
            get {
                return false;
            }
        }

        /// <summary>
        /// Holds at most the comm server's current brick. The same set object is returned each time
        /// and rebuilt on the next read, so a caller that keeps it sees it change.
        /// </summary>
        HashSet<PBrick> IBluetoothManagerWrapper.BondedPBricks {
            get {
                bondedPBricks.Clear ();
                if (EditorEV3CommServer.Instance.PBrick != null) {
                    bondedPBricks.Add (EditorEV3CommServer.Instance.PBrick);
                }
                return bondedPBricks;
            }
        }

        // Only in Editor

        private void StopSimulatingDevices () {
            // Stops the coroutine only if one runs; the ports keep the devices and values they
            // last got.
            if (coroutine != null) {
                bluetoothManager.StopCoroutine (coroutine);
                coroutine = null;
                logger.Info ("Stopped coroutine for simulating Sensors and Actions");
            }
        }

        /// <summary>
        /// Draws the devices before starting the coroutine, because Unity runs a coroutine's first
        /// pass inside StartCoroutine. SimulateDevices then runs again, even when a coroutine was
        /// already running.
        /// </summary>
        private void StartSimulatingDevices () {
            port1DT = RandomSensorDevice ();
            port2DT = RandomSensorDevice ();
            port3DT = RandomSensorDevice ();
            port4DT = RandomSensorDevice ();

            portADT = RandomMotorDevice ();
            portBDT = RandomMotorDevice ();
            portCDT = RandomMotorDevice ();
            portDDT = RandomMotorDevice ();

            if (coroutine == null) {
                coroutine = bluetoothManager.StartCoroutine (UpdateValues (0.5f));
                logger.Info ("Started coroutine for simulating Sensors and Actions");
            }

            SimulateDevices ();
        }

        /// <summary>
        /// NextDouble returns a value in [0, 1), so about half the calls leave the port empty;
        /// otherwise one of the two listed type codes is looked up in DeviceTypeModes, each with
        /// equal chance.
        /// </summary>
        private DeviceTypes.IDeviceType RandomMotorDevice () {
            if (rnd.NextDouble () >= 0.5) {
                return null;
            }

            byte[] possibleTypes = { 0x07, 0x08 };
            int index = rnd.Next (possibleTypes.Length);
            byte type = possibleTypes[index];

            return DeviceTypeModes.Instance.GetDeviceType (type);
        }
        private DeviceTypes.IDeviceType RandomSensorDevice () {
            // Don't always return device type (to test empty ports)
            if (rnd.NextDouble () >= 0.5) {
                return null;
            }

            // Nine candidate type codes, each equally likely when the port isn't left empty; the
            // code is passed to DeviceTypeModes unchanged.
            byte[] possibleTypes = { 0x00, 0x03, 0x06, 0x10, 0x1D, 0x1E, 0x20, 0x21, 0x63 };
            int index = rnd.Next (0, possibleTypes.Length);
            byte type = possibleTypes[index];

            return DeviceTypeModes.Instance.GetDeviceType (type);
        }

        /// <summary>
        /// Logs, then starts the simulation, as the connect notification registered in the
        /// constructor does.
        /// </summary>
        private void PBrickConnected (object sender, object e) {
            logger.Debug ("Connected -- Sender: " + sender + " - args: " + e);
            StartSimulatingDevices ();
        }
        /// <summary>
        /// Logs, then stops the device coroutine; the port values are not reset.
        /// </summary>
        private void PBrickDisconnected (object sender, object e) {
            logger.Debug ("Disconnected -- Sender: " + sender + " - args: " + e);
            StopSimulatingDevices ();
        }

        /// <summary>
        /// Each pass re-checks the app's Brick. With no brick, it calls StopSimulatingDevices,
        /// which stops this coroutine and clears its handle so the next connect starts a new one;
        /// with a brick, it rewrites all ports. An interval of zero or less makes the loop run a
        /// single pass.
        /// </summary>
        private System.Collections.IEnumerator UpdateValues (float updateIntervalSeconds) {
            while (true) {
                if (AppManager.Instance.BluetoothManager.Brick.PBrick == null) {
                    StopSimulatingDevices ();
                } else {
                    SimulateDevices ();
                }

                if (updateIntervalSeconds > 0) {
                    yield return new WaitForSeconds (updateIntervalSeconds);
                } else {
                    yield break;
                }
            }
        }
        /// <summary>
        /// Each port gets its drawn device, a random mode of that device and a random value.
        /// </summary>
        private void SimulateDevices () {
            // Simulate Sensor Ports
            SimulateValueOnConnectedDevice (port1DT, bluetoothManager.Brick.Port1);
            SimulateValueOnConnectedDevice (port2DT, bluetoothManager.Brick.Port2);
            SimulateValueOnConnectedDevice (port3DT, bluetoothManager.Brick.Port3);
            SimulateValueOnConnectedDevice (port4DT, bluetoothManager.Brick.Port4);

            // Simulate Motor Ports
            SimulateValueOnConnectedDevice (portADT, bluetoothManager.Brick.PortA);
            SimulateValueOnConnectedDevice (portBDT, bluetoothManager.Brick.PortB);
            SimulateValueOnConnectedDevice (portCDT, bluetoothManager.Brick.PortC);
            SimulateValueOnConnectedDevice (portDDT, bluetoothManager.Brick.PortD);

            // The brick reports its name with every poll on the device.
            bluetoothManager.Brick.BrickInformation.BrickName = bluetoothManager.Brick.Name;
        }

        /// <summary>
        /// Picks a mode at random from the device's ModeSprites keys. With a null dt the key set is
        /// empty: Next(0) returns 0, ModeID keeps its old value, DeviceType becomes null and Value
        /// is left as it was. With keys {0, 1, 2}, index is 0, 1 or 2, and ModeID takes the key at
        /// that position in enumeration order.
        /// </summary>
        private void SimulateValueOnConnectedDevice (DeviceTypes.IDeviceType dt, EV3.Port port) {
            Dictionary<byte, string>.KeyCollection modes = (dt == null) ? new Dictionary<byte, string> ().Keys : dt.ModeSprites.Keys;

            byte[] modesArray = new byte[modes.Count];

            int index = new System.Random ().Next (modes.Count);

            modes.CopyTo (modesArray, 0);

            if (modesArray.Length > 0) {
                port.ModeID = modesArray[index];
            }

            port.DeviceType = dt;
            if (dt != null) {
                // Random.Next(-500, 500) excludes the upper bound, so values run from -500 to 499.
                port.Value = (float) rnd.Next (-500, 500);
            }
        }

        /// <summary>
        /// Assisting steps are never shown in the editor, so these do nothing and the query always
        /// answers false.
        /// </summary>
        public void ShowAssistingSteps (string title, string firstPart, string secondPart) { }
        public void DismissAssistingSteps () { }
        public bool IsAssistingStepsShown () {
            return false;
        }

        /// <summary>
        /// Returns the static list itself, shared by every instance; ConnectEV3 adds to it and
        /// DisconnectEV3 empties it.
        /// </summary>
        public LinkedList<PBrick> Connections {
            get {
                return connections;
            }
        }
        /// <summary>
        /// One generator shared by the device draws and the port values;
        /// SimulateValueOnConnectedDevice makes its own for the mode index.
        /// </summary>
        private static readonly System.Random rnd = new System.Random ();

        private static readonly LinkedList<PBrick> connections = new LinkedList<PBrick> ();
    }

    /// <summary>
    /// A brick with a settable name, a fixed address and the type "EV3"; its equality comes from
    /// PBrick and goes by address.
    /// </summary>
    public class EditorPBrick : PBrick {
        private String address;
        private readonly String type = "EV3";

        public EditorPBrick (String name, String address) {
            this.Name = name;
            this.address = address;
        }

        public override String Name { get; set; }

        public override String Address {
            get {
                return this.address;
            }
        }

        public override String Type {
            get {
                return this.type;
            }
        }

    }

    /// <summary>
    /// Singleton comm server standing in for the brick. It reads the frame of each direct command
    /// and answers it, OK with a zeroed global area of the size asked, on the next frame through
    /// the same notification as the device's replies; it keeps downloaded files per path. It runs
    /// no bytecode.
    /// </summary>
    class EditorEV3CommServer : IEV3CommServer {
        private static readonly ILog logger = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);

        // Command types of the brick's frame (byte 4).
        private const byte DIRECT_COMMAND_REPLY = 0x00;
        /// <summary>
        /// SendData queues a reply only for DIRECT_COMMAND_REPLY frames; this value is written only
        /// by DirectCommand.
        /// </summary>
        private const byte DIRECT_COMMAND_NO_REPLY = 0x80;

        // Prevents a default instance of the EditorEV3CommServer class from being created.
        private EditorEV3CommServer () {
            logger.Debug ("EditorEV3CommServer()");
        }

        /// <summary>
        /// The brick the server acts for. Null means disconnected, and most commands then log and
        /// return without effect.
        /// </summary>
        private PBrick pBrick;
        /// <summary>
        /// Next sequence number, kept in the range 0 to 65535.
        /// </summary>
        private int seqNr;

        /// <summary>
        /// Matches the replies to the handlers registered under their sequence numbers, as on the
        /// device.
        /// </summary>
        private readonly Bluetooth.Android.MessageReceiver receiver = new Bluetooth.Android.MessageReceiver ();

        /// <summary>
        /// Replies in the order their commands were sent, with the global area each one returns.
        /// </summary>
        private readonly List<KeyValuePair<int, byte[]>> replies = new List<KeyValuePair<int, byte[]>> ();

        /// <summary>
        /// The brick's files by full path, and its folders (paths ending in "/").
        /// </summary>
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]> ();
        private readonly HashSet<string> folders = new HashSet<string> ();

        /// <summary>
        /// Handle of the SendReplies coroutine, which runs on BluetoothManager; null when stopped.
        /// </summary>
        private Coroutine replier;

        void IEV3CommServer.StartEV3Server () {
            logger.Debug ("startEV3Server");
            // Takes the brick from the app's Brick, so that has to be set before the server
            // starts. Sequence numbers go on from the last connection, so a handler still waiting
            // from then can never take a new reply.
            pBrick = AppManager.Instance.BluetoothManager.Brick.PBrick;
            // Drops replies queued for an earlier connection and stops any earlier replier, so
            // only one coroutine runs at a time.
            StopReplying ();
            replier = AppManager.Instance.BluetoothManager.StartCoroutine (SendReplies ());
        }

        /// <summary>
        /// Forgets the brick and drops pending replies; the stored files and folders are kept for
        /// the next connection.
        /// </summary>
        void IEV3CommServer.Disconnect () {
            pBrick = null;
            StopReplying ();
        }

        /// <summary>
        /// Does the same as Disconnect.
        /// </summary>
        void IEV3CommServer.DisconnectHard () {
            pBrick = null;
            StopReplying ();
        }

        /// <summary>
        /// Takes the command without queuing a reply, unlike SendData; GetResponse below always
        /// returns an empty array.
        /// </summary>
        void IEV3CommServer.SendDirectCommand (byte[] b, int gv, int lv, bool reply) {
        }

        byte[] IEV3CommServer.GetResponse (int valSeqNr) {
            return new byte[0];
        }

        /// <summary>
        /// Acts only when the address matches the current brick; otherwise nothing changes.
        /// </summary>
        void IEV3CommServer.Disconnect (String ev3Address) {
            if ((pBrick != null) && pBrick.Address.Equals (ev3Address)) {
                pBrick = null;
                StopReplying ();
            }
        }

        /// <summary>
        /// Reads the frame as the brick does: bytes 0-1 the length, 2-3 the sequence number, 4 the
        /// command type, 5-6 the header with the global size in its low 10 bits and the local size
        /// in its upper 6 bits, then the bytecode. A command that asks for a reply gets one.
        /// </summary>
        void IEV3CommServer.SendData (byte[] buffer) {
            if (pBrick == null) {
                logger.Info ("Not connected to brick - data will not be sent");
                return;
            }
            // Example: bytes 2-3 = 05 00 and bytes 5-6 = 04 0C give sequence number 5 and header
            // 0x0C04, whose low 10 bits give a global size of 4, so four zero bytes are queued
            // under number 5. Frames shorter than 7 bytes, or of any other type, get no reply.
            if (buffer != null && buffer.Length >= 7 && buffer[4] == DIRECT_COMMAND_REPLY) {
                int replySeqNr = buffer[2] | (buffer[3] << 8);
                int globalSize = (buffer[5] | (buffer[6] << 8)) & 0x3FF;
                replies.Add (new KeyValuePair<int, byte[]> (replySeqNr, new byte[globalSize]));
            }
        }

        /// <summary>
        /// Each call takes the next number; the frame holds 16 bits of it.
        /// </summary>
        int IEV3CommServer.GetSeqNr () {
            int nr = seqNr;
            // Example: when seqNr is 65535, the call returns 65535 and the next one returns 0.
            seqNr = (seqNr + 1) & 0xFFFF;
            return nr;
        }

        /// <summary>
        /// Calls go through Instance, this same singleton seen through the interface, so the
        /// connection checks of the other members apply to both steps.
        /// </summary>
        void IEV3CommServer.DownloadFile (byte[] fileData, string filePath, byte[] completionByteCode, int lvSize, int gvSize) {
            Instance.DownloadFile (fileData, filePath);
            // Like the device, the completion command follows the file and asks for no reply.
            Instance.SendData (DirectCommand (Instance.GetSeqNr (), gvSize, lvSize, completionByteCode, false));
        }

        void IEV3CommServer.DownloadFile (byte[] fileData, String filePath) {
            if (pBrick == null) {
                logger.Info ("Not connected to brick - cannot download file");
                return;
            }
            // Stores a copy, so later changes to the caller's array don't alter the file. An
            // existing path is overwritten, and no folder entry is created for it.
            files[filePath] = (byte[]) fileData.Clone ();
        }

        byte[] IEV3CommServer.UploadFile (String filePath) {
            byte[] data;
            // Hands back a copy, or an empty array for an unknown path, and reads the store even
            // with no brick connected.
            return files.TryGetValue (filePath, out data) ? (byte[]) data.Clone () : new byte[0];
        }

        /// <summary>
        /// Lists the files and folders right inside the folder path; folder names end in "/".
        /// </summary>
        List<IEV3FileListElement> IEV3CommServer.ListFiles (string path) {
            List<IEV3FileListElement> list = new List<IEV3FileListElement> ();
            if (pBrick == null) {
                logger.Info ("Not connected to brick - cannot list files");
                return list;
            }
            // Example: files /a/b.rbf and /a/c/d.rbf and folder /a/c/, listed under "/a", give
            // b.rbf and c/; d.rbf sits inside a subfolder and is skipped. A folder appears only if
            // CreateDir added it, not because files sit under it.
            string dir = path.EndsWith ("/") ? path : path + "/";
            foreach (KeyValuePair<string, byte[]> file in files) {
                string name = file.Key.StartsWith (dir) ? file.Key.Substring (dir.Length) : null;
                if (!string.IsNullOrEmpty (name) && !name.Contains ("/")) {
                    list.Add (new EditorEV3FileListElement (name, file.Value));
                }
            }
            foreach (string folder in folders) {
                string name = folder.StartsWith (dir) ? folder.Substring (dir.Length) : null;
                if (!string.IsNullOrEmpty (name) && name.IndexOf ('/') == name.Length - 1) {
                    list.Add (new EditorEV3FileListElement (name, null));
                }
            }
            return list;
        }

        void IEV3CommServer.CreateDir (string path, MessageReplyHandler handler) {
            if (pBrick == null) {
                logger.Info ("Not connected to brick - cannot createDir");
                return;
            }
            // Stored with a trailing "/", so "/a" and "/a/" name the same folder; adding it twice
            // changes nothing.
            folders.Add (path.EndsWith ("/") ? path : path + "/");
            SystemReply (handler);
        }

        void IEV3CommServer.DeleteFile (string path, MessageReplyHandler handler) {
            if (pBrick == null) {
                logger.Info ("Not connected to brick - cannot deleteFile");
                return;
            }
            // Removes the path both as a file and as a folder; files stored under a removed folder
            // stay.
            files.Remove (path);
            folders.Remove (path.EndsWith ("/") ? path : path + "/");
            SystemReply (handler);
        }

        /// <summary>
        /// DirectCommands.ProgramStart hands back the sequence number it used through startSeqNr,
        /// and that number is returned; -1 means no brick.
        /// </summary>
        int IEV3CommServer.StartProgram (string path, MessageReplyHandler handler, SingleStartInfo singleStartInfo,
            string startBlockID) {
            if (pBrick == null) {
                logger.Info ("Not connected to brick - cannot start Program");
                return -1;
            }
            int startSeqNr;
            Bluetooth.Android.DirectCommands.ProgramStart (path, out startSeqNr, handler, singleStartInfo, startBlockID);
            return startSeqNr;
        }

        /// <summary>
        /// Both shorter overloads reach the full one through Instance, with the missing arguments
        /// null.
        /// </summary>
        int IEV3CommServer.StartProgram (string path, MessageReplyHandler handler) {
            return Instance.StartProgram (path, handler, null, null);
        }

        int IEV3CommServer.StartProgram (string path) {
            return Instance.StartProgram (path, null);
        }

        int IEV3CommServer.StopProgram (MessageReplyHandler handler) {
            if (pBrick == null) {
                logger.Info ("Not connected to brick - cannot stop program");
                return -1;
            }
            // The listener is registered before the frame is sent, so it is in place when
            // SendReplies delivers the reply that SendData queued, on a later frame. The frame
            // asks for a reply only when there is a handler; a global size of 0 makes that reply's
            // data empty.
            int stopSeqNr = Instance.GetSeqNr ();
            if (handler != null) {
                RegisterReplyListener (stopSeqNr, handler);
            }
            byte[] stopUserSlot = { (byte) EV3Programs.Compiler.Constants.Opcode.PROGRAM_STOP, Bluetooth.Android.DirectCommands.ProgramStartCmd.USER_SLOT };
            Instance.SendData (DirectCommand (stopSeqNr, 0, 0, stopUserSlot, handler != null));
            return stopSeqNr;
        }

        int IEV3CommServer.StopProgram () {
            return Instance.StopProgram (null);
        }

        bool IEV3CommServer.IsConnected {
            get {
                return pBrick != null;
            }
        }

        PBrick IEV3CommServer.PBrick {
            get {
                return pBrick;
            }
        }

        /// <summary>
        /// Created on first access to Instance and kept from then on, so files and sequence numbers
        /// carry over across connections.
        /// </summary>
        private static EditorEV3CommServer instance;

        public static IEV3CommServer Instance {
            get {
                if (instance == null) {
                    instance = new EditorEV3CommServer ();
                }
                return instance;
            }
        }

        /// <summary>
        /// Public rather than part of the interface. Like StartProgram, it returns the number that
        /// ProgramRestStart reports, or -1 with no brick.
        /// </summary>
        public int StartRestProgram (MessageReplyHandler handler, SingleStartInfo singleStartInfo,
            string startBlockID) {
            if (pBrick == null) {
                logger.Info ("Not connected to brick - cannot start Program");
                return -1;
            }
            int restSeqNr;
            Bluetooth.Android.DirectCommands.ProgramRestStart (out restSeqNr, handler, singleStartInfo, startBlockID);
            return restSeqNr;
        }

        public void RegisterReplyListener (int seqNr, MessageReplyHandler handler) {
            receiver.RegisterReceiver (seqNr, handler);
        }

        public void RemoveReplyListener (int seqNr) {
            receiver.RemoveReceiver (seqNr);
        }

        /// <summary>
        /// The frame of a direct command, as the device's command class builds it: the global size
        /// goes in the low 10 bits of the header and the local size in the upper 6.
        /// </summary>
        public static byte[] DirectCommand (int seqNr, int gvSize, int lvSize, byte[] byteCode, bool reply) {
            // Example: two bytecode bytes, seqNr 0x0102, gvSize 4 and lvSize 3 give a 9-byte
            // frame: 07 00, 02 01, 00, then header 0x0C04 as 04 0C. The length excludes its own
            // two bytes, and bits of lvSize above the sixth are lost in the byte casts.
            byte[] frame = new byte[7 + byteCode.Length];
            int length = frame.Length - 2;
            int header = (gvSize & 0x3FF) | (lvSize << 10);
            frame[0] = (byte) length;
            frame[1] = (byte) (length >> 8);
            frame[2] = (byte) seqNr;
            frame[3] = (byte) (seqNr >> 8);
            frame[4] = reply ? DIRECT_COMMAND_REPLY : DIRECT_COMMAND_NO_REPLY;
            frame[5] = (byte) header;
            frame[6] = (byte) (header >> 8);
            byteCode.CopyTo (frame, 7);
            return frame;
        }

        /// <summary>
        /// A system command answers with an empty payload, and only when a handler waits for it.
        /// </summary>
        private void SystemReply (MessageReplyHandler handler) {
            // Takes a fresh sequence number here, rather than one from a frame, and registers the
            // handler under it; with no handler, nothing is queued and no number is taken.
            if (handler != null) {
                int replySeqNr = Instance.GetSeqNr ();
                RegisterReplyListener (replySeqNr, handler);
                replies.Add (new KeyValuePair<int, byte[]> (replySeqNr, new byte[0]));
            }
        }

        /// <summary>
        /// A brick that is gone answers nothing more.
        /// </summary>
        private void StopReplying () {
            // Pending replies are cleared even when no coroutine is running.
            replies.Clear ();
            if (replier != null) {
                AppManager.Instance.BluetoothManager.StopCoroutine (replier);
                replier = null;
            }
        }

        /// <summary>
        /// Once a frame, answers the commands sent before it; replies to commands sent from inside
        /// a reply handler wait for the next frame. A handler that throws is logged, as the engine
        /// logs a message that throws, and the other replies still go out.
        /// </summary>
        private IEnumerator SendReplies () {
            while (true) {
                // Waits one frame before the first delivery, so no reply reaches its handler
                // inside the call that sent the command.
                yield return null;
                // Handlers may add to replies while they run; copying and clearing first keeps the
                // foreach from seeing the list change.
                List<KeyValuePair<int, byte[]>> due = new List<KeyValuePair<int, byte[]>> (replies);
                replies.Clear ();
                foreach (KeyValuePair<int, byte[]> reply in due) {
                    try {
                        // Each reply is raised as a NotificationCenter message carrying its
                        // sequence number and payload.
                        NotificationCenter.Instance.OnMessageReplyReceived (new NotificationCenter.MessageReceivedEventArgs (reply.Key, reply.Value));
                    } catch (Exception e) {
                        logger.Error ("Reply handler for seqNr " + reply.Key + " failed", e);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Bundles an optional success action and an optional failure action; a null action makes that
    /// outcome a no-op.
    /// </summary>
    public class MessageReplyHandler {
        private readonly Action<int, byte[]> okAction;
        private readonly Action<int, byte[]> failAction;

        public MessageReplyHandler (Action<int, byte[]> okAction, Action<int, byte[]> failAction) {
            this.okAction = okAction;
            this.failAction = failAction;
        }

        public void HandleOK (int seqNr, byte[] reply) {
            if (okAction != null) {
                okAction (seqNr, reply);
            }
        }

        public void HandleError (int seqNr, byte[] reply) {
            if (failAction != null) {
                failAction (seqNr, reply);
            }
        }
    }

    /// <summary>
    /// Failures go to a null action and are ignored.
    /// </summary>
    public class SuccessOnlyReplyHandler : MessageReplyHandler {
        public SuccessOnlyReplyHandler (Action<int, byte[]> okAction) : base (okAction, null) { }
    }

    /// <summary>
    /// Successes go to a null action and are ignored.
    /// </summary>
    public class ErrorOnlyReplyHandler : MessageReplyHandler {
        public ErrorOnlyReplyHandler (Action<int, byte[]> errorAction) : base (null, errorAction) { }
    }
    /// <summary>
    /// Base brick whose identity is its address: Equals and GetHashCode depend on Address only, so
    /// Name can change without moving a brick within a HashSet.
    /// </summary>
    public abstract class PBrick {
        public abstract String Name { get; set; }
        public abstract string Type { get; }
        public abstract string Address { get; }

        /// <summary>
        /// Example: Foo gives "Foo (Type: EV3): FooAddress".
        /// </summary>
        public string toString {
            get {
                return Name + " (Type: " + Type + "): " + Address;
            }
        }

        /// <summary>
        /// Casts and hands off to Equals(PBrick); anything that isn't a PBrick is unequal.
        /// </summary>
        public override bool Equals (object obj) {
            if (obj == null) {
                return false;
            }

            PBrick other = obj as PBrick;
            if (other == null) {
                return false;
            }

            return this.Equals (other);
        }

        /// <summary>
        /// Derived from the address string alone, so two bricks with equal addresses always share a
        /// hash code.
        /// </summary>
        public override int GetHashCode () {
            return this.Address.GetHashCode () * 42;
        }
        public bool EqualsAddress (PBrick other) {
            if (other == null) {
                return false;
            }

            return this.Address.Equals (other.Address);
        }

        /// <summary>
        /// Two bricks are equal when their address hash codes match, which holds for every pair
        /// with the same address.
        /// </summary>
        public bool Equals (PBrick other) {
            if (other == null) {
                return false;
            }

            return this.GetHashCode () == other.GetHashCode ();
        }

        /// <summary>
        /// GetCurrentMethod reports PBrick as the declaring type even for a subclass, so an
        /// EditorPBrick prints as PBrick@&lt;hash&gt;[ Name: Foo, Address: FooAddress, Type: EV3 ].
        /// </summary>
        public override string ToString () {
            return (MethodBase.GetCurrentMethod ().DeclaringType.Name +
                "@" + GetHashCode () +
                "[ Name: " + Name + ", Address: " + Address + ", Type: " + Type + " ]"
            );
        }
    }
}
