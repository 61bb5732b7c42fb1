namespace Bluetooth.Android
{
    using System;
    using System.Collections.Generic;
    using EV3Programs.Compiler;
    using LEGO.WelraLor.Logger;
    using UnityEngine;

    /// <summary>
    /// Android implementation of the EV3CommServer
    /// 
    /// EV3CommServer is a singleton and is implemented to avoid multiple
    /// simultaneous connections
    /// </summary>
    public class AndroidEV3CommServer : IAndroidWrapper, IEV3CommServer
    {
        /// <summary>
        /// Every call on this class goes through this Java object, so nothing works until the
        /// constructor has filled it.
        /// </summary>
        private AndroidJavaObject javaObject;

        /// <summary>
        /// Created only in StartEV3Server, so registering or removing a reply listener before the
        /// server is started throws a NullReferenceException.
        /// </summary>
        private MessageReceiver receiver;

        /// <summary>
        /// Prevents a default instance of the <see cref="AndroidEV3CommServer"/> class from being created.
        /// </summary>
        private AndroidEV3CommServer()
        {
            // Runs during static initialisation of the singleton, so the Java class must already
            // be loadable when this type is first touched.
            this.initEv3CommServerInstance();
        }

        /// <summary>
        /// Static fields initialise in text order, so the logger is still null while the instance
        /// created below runs its constructor; the init method logs through it.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The singleton instance
        /// </summary>
        private static readonly AndroidEV3CommServer instance = new AndroidEV3CommServer();

        /// <summary>
        /// Gets the AndroidEV3CommServer instance
        /// </summary>
        public static AndroidEV3CommServer Instance
        {
            // Reading Instance can replace the Java object and re-register both error listeners as
            // a side effect.
            get
            {
                // Re-initialise if the java object has been released
                if (instance.JavaObject.GetRawObject() == IntPtr.Zero)
                {
                    // Only the Java object and its error listeners are renewed here; the receiver
                    // callback from StartEV3Server is not added again.
                    instance.initEv3CommServerInstance();
                }

                return instance;
            }
        }

        /// <summary>
        /// Method to initialise the EV3CommServer instance
        /// </summary>
        private void initEv3CommServerInstance()
        {
            // The using disposes only the class handle; the instance returned by getInstance is
            // kept in the field.
            using (AndroidJavaClass ev3CommServerClass = new AndroidJavaClass("com.lego.lms.ev3.comm.EV3CommServer"))
            {
                // getInstance is static on the Java side, so every re-initialisation wraps the
                // same server the Java code returns, not a new connection.
                this.javaObject = ev3CommServerClass.CallStatic<AndroidJavaObject>("getInstance");

                // Init onError handler
                logger.Debug("Setting EV3CommServer ConnectionErrorListener");
                // The listeners are set after the instance is fetched and before any command can
                // be sent, so early connection or send errors are not lost.
                this.javaObject.Call("setOnConnectionErrorListener", new OnConnectionErrorListener());

                // Init OnSendErrorListener
                this.javaObject.Call("setOnSendErrorListener", new OnSendErrorListener());
            }
        }

        /// <summary>
        /// start the ev3 comm server
        /// </summary>
        public void StartEV3Server()
        {
            // The connector must be passed in before the receiver callback is added, because the
            // callback list is read from the server object.
            this.javaObject.Call("startEV3Server", AndroidBluetoothManagerWrapper.GetPBrickAndroidConnector());

            // Add receiver callback
            if (AndroidEV3CommServer.Instance.JavaObject != null)
            {
                // Goes through Instance rather than this, which may re-initialise the Java object
                // first.
                AndroidJavaObject callbackList = AndroidEV3CommServer.Instance.JavaObject.Get<AndroidJavaObject>("receiveCallbacks");
                if (callbackList != null)
                {
                    // The list size is logged before adding, so a count above zero shows the
                    // callback was already added by an earlier start.
                    logger.Debug("Adding ReceiverCallback to 'receiveCallbacks' list with size: " + callbackList.Call<int>("size"));
                    // Each call to StartEV3Server adds one more callback; nothing here checks for
                    // duplicates.
                    AndroidEV3CommServer.Instance.JavaObject.Call("addReceiverCallback", new ReceiverCallbackImpl());
                }
                else
                {
                    logger.Warn("receiveCallbacks field is null - cannot add ReceiverCallback");
                }
            }

            // Replaces any earlier receiver, so reply listeners registered before a restart are
            // dropped.
            if (this.receiver != null)
            {
                this.receiver.Dispose();
            }
            this.receiver = new MessageReceiver();
        }

        /// <summary>
        /// Gets a value indicating whether the comm server is connected to an EV3 brick
        /// </summary>
        public bool IsConnected
        {
            get 
            { 
                // Every connection check is a round trip into Java; methods below call it once per
                // guard.
                return this.javaObject.Call<bool>("isConnected");
            }
        }

        /// <summary>
        /// Gets the PBrick the EV3CommServer is connected to
        /// </summary>
        public PBrick PBrick
        {
            get 
            {
                // A new wrapper is built on every read, so two reads never return the same object.
                if (this.IsConnected)
                {
                    AndroidJavaObject javaPBrick = AndroidBluetoothManagerWrapper.GetPBrickAndroidConnector().Call<AndroidJavaObject>("getPBrick");
                    return new AndroidPBrick(javaPBrick);
                }

                return null; 
            }
        }

        /// <summary>
        /// Softly disconnects from the brick
        /// </summary>
        public void Disconnect()
        {
            if (this.IsConnected)
            {
                // The address is read before disconnecting because PBrick returns null once
                // IsConnected turns false.
                string bluetoothAddress = Instance.PBrick.Address;

                logger.Debug("Softly disconnecting from PBrick: " + Instance.PBrick.toString);

                // The app is told of the disconnect right after the call, without waiting for the
                // brick to confirm it.
                this.javaObject.Call("softDisconnect");

                // Send async message
                UnityUtils.UnitySendMessage("onPBrickDisconnected", bluetoothAddress);
            }
        }

        /// <summary>
        /// Disconnect from brick - this method does cold turkey and closes disconnects from the brick
        /// by closing the socket connection to it - the preferred way is to send PowerOffCommand
        /// and let the brick close the connection when it powers off
        /// </summary>
        public void DisconnectHard()
        {
            if (this.IsConnected)
            {
                string bluetoothAddress = Instance.PBrick.Address;

                // Disconnect on network-level
                logger.Debug("Disconnecting from PBrick: " + Instance.PBrick.toString);

                // Same order as Disconnect: address first, then close, then notify the app.
                this.javaObject.Call("disconnect");

                // Send async message
                UnityUtils.UnitySendMessage("onPBrickDisconnected", bluetoothAddress);
            }
        }

        /// <summary>
        /// Disconnect from the specified EV3 bluetooth device address
        ///</summary>
        public void Disconnect(string ev3Address)
        {
            logger.Debug("Disconnecting from PBrick: " + ev3Address);

            // Goes to the connector, not the comm server, and runs without a connection check, so
            // it works for a brick that is not the current one.
            AndroidBluetoothManagerWrapper.GetPBrickAndroidConnector().Call("disconnect", ev3Address);
        }

        /// <summary>
        /// Sends the data.
        /// </summary>
        public void SendData(byte[] buffer)
        {
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - data will not be sent");
            }
            else
            {
                try
                {
                    // Exceptions from the Java call are logged and swallowed, so callers cannot
                    // tell a failed send from a successful one.
                    Instance.javaObject.Call("sendData", buffer);
                }
                catch (Exception e)
                {
                    logger.Error("sendData call failed with exception: " + e + " - '" + e.Message + "'");
                }
            }
        }

        /// <summary>
        /// Gets the Response
        /// </summary>
        /// <returns>The Response.</returns>
        /// <param name="valSeqNr">Value sequence number.</param>
        public byte[] GetResponse(int valSeqNr)
        {
            // Returns null both when not connected and when the fetch fails, so callers must treat
            // null as no response.
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - response cannot be fetched");
                return null;
            }

            byte[] retVal = null;
            try
            {
                // responseEV3CommMessage may be null
                AndroidJavaObject responseEV3CommMessage = this.JavaObject.Call<AndroidJavaObject>("getResponse", valSeqNr);
                // If getResponse returns null this line throws; the catch below logs it and null
                // is returned.
                logger.Debug("responseEV3CommMessage: " + responseEV3CommMessage.Call<string>("toString"));
                retVal = responseEV3CommMessage.Call<byte[]>("getBytes");
            }
            catch(Exception e)
            {
                logger.Error("getResponse call failed with exception: " + e + " - '" + e.Message + "'");
            }

            return retVal;
        }

        /// <summary>
        /// Sends the direct command.
        /// </summary>
        /// <param name="completionCommandByteCode">Completion command byte code.</param>
        /// <param name="lvSize">Lv size.</param>
        /// <param name="gvSize">Gv size.</param>
        /// <param name="reply">boolean reply</param>
        public void SendDirectCommand(
            byte[] completionCommandByteCode, 
            int lvSize, 
            int gvSize,
            bool reply = false)
        {
            // Create direct command
            AndroidJavaObject ev3CommMessage = new AndroidJavaObject(
                "com.lego.lms.ev3.comm.EV3DirectCommand", 
                this.GetSeqNr(), 
                gvSize, 
                lvSize, 
                completionCommandByteCode,
                reply);

            // Send command message
            this.SendMessage(ev3CommMessage);
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="ev3CommMessage">Ev3 comm message.</param>
        public void SendMessage(AndroidJavaObject ev3CommMessage)
        {
            // Unlike SendData, the Java call here is not wrapped in a try, so its exceptions reach
            // the caller.
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - no message will be sent");
            }
            else
            {   
                this.javaObject.Call("sendMessage", ev3CommMessage);            
            }
        }

        /// <summary>
        /// Gets the next SeqNr
        /// </summary>
        /// <returns>The next SeqNr.</returns>
        public int GetSeqNr()
        {
            // Each call asks Java for a fresh number, so callers fetch it once and reuse it for
            // both the listener and the command.
            return this.javaObject.Call<int>("getSeqNr");
        }

        /// <summary>
        /// Downloads the file and sends a completion direct command with it.
        /// </summary>
        /// <param name="fileData">File data.</param>
        /// <param name="filePath">File path - without .vms, .cfg...</param>
        /// <param name="completionCommandByteCode">Completion command byte code.</param>
        /// <param name="lvSize">Lv size.</param>
        /// <param name="gvSize">Gv size.</param>
        public void DownloadFile(byte[] fileData, string filePath, byte[] completionCommandByteCode, int lvSize, int gvSize)
        {            
            // When not connected the completion command is never built, so no sequence number is
            // used up.
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - cannot download file");
            }
            else
            {
                // Name used for display
                string shortFilename = filePath.Contains("/") ? filePath.Substring(filePath.LastIndexOf("/") + 1) : filePath;

                // Start the download
                logger.Info("Downloading program '" + shortFilename + "' - " + fileData.Length);

                // Built with reply false, so no reply listener is tied to this sequence number.
                AndroidJavaObject ev3DirectCommand = new AndroidJavaObject("com.lego.lms.ev3.comm.EV3DirectCommand", 
                                                    this.GetSeqNr(), 
                                                    gvSize, 
                                                    lvSize, 
                                                    completionCommandByteCode,
                                                    false);

                ProgressCallback progressCallback = new ProgressCallback();

                this.javaObject.Call("downloadFile", fileData, filePath, progressCallback, ev3DirectCommand);
            }
        }

        /// <summary>
        /// Downloads the file.
        /// </summary>
        /// <param name="fileData">File content</param>
        /// <param name="filePath">File path</param>
        public void DownloadFile(byte[] fileData, string filePath)
        {            
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - cannot download file");
            }
            else
            {
                ProgressCallback progressCallback = new ProgressCallback();

                // A null completion command means the file is sent with no follow-up command.
                this.javaObject.Call("downloadFile", fileData, filePath, progressCallback, null);
            }
        }

        /// <summary>
        /// Uploads a file from the EV3 brick
        /// </summary>
        /// <returns>The file content</returns>
        /// <param name="filePath">File path</param>
        public byte[] UploadFile(string filePath)
        {
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - cannot upload a file");
                return null;
            }
            else
            {            
                // Exceptions from the Java call are not caught here, unlike ListFiles.
                return this.javaObject.Call<byte[]>("uploadFile", filePath);
            }
        }

        /// <summary>
        /// Takes a path on the EV3 and returns the content as a list of EV3File objects
        /// (which can be either folders or file objects)
        /// </summary>
        /// <returns>The list files.</returns>
        /// <param name="path">Path.</param>
        public List<IEV3FileListElement> ListFiles(string path)
        {
            // Always returns a list; when not connected or on failure it is empty, never null.
            List<IEV3FileListElement> ev3FileList = new List<IEV3FileListElement>();
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - cannot list files");
            }
            else
            {
                try
                {
                    // Get the files form the brick
                    AndroidJavaObject ev3FileService = this.javaObject.Call<AndroidJavaObject>("listFiles", path);

                    // Fill list with EV3File objects
                    AndroidJavaObject listIterator = ev3FileService.Call<AndroidJavaObject>("iterator");
                    while (listIterator.Call<bool>("hasNext"))
                    {
                        AndroidJavaObject javaFile = listIterator.Call<AndroidJavaObject>("next");

                        ev3FileList.Add(new AndroidEV3FileListElement(javaFile));
                    }
                }
                catch (Exception exception)
                {
                    // Failures are only logged at Debug level, so an empty result can mean an
                    // empty folder or a failed listing.
                    logger.Debug("Failed listing files in path '" + path + "': " + exception);
                }
            }

            return ev3FileList;
        }

        /// <summary>
        /// Create a directory on the brick - the path should end in the
        /// name of the new directory
        /// 
        /// a '.' in the path will raise an exception
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="responseHandler">Response handler.</param>
        public void CreateDir(string path, MessageReplyHandler responseHandler)
        {
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - cannot createDir");
            }
            else
            {
                // Checked only when connected; with no connection the same path is silently
                // ignored instead of throwing.
                if (path.Contains("."))
                {
                    throw new System.ArgumentException("Illegal path '" + path + "' - '.'' is not allowed in dir name");
                }

                // The sequence number must be fetched before the listener is registered so the
                // reply can be matched to it.
                int seqNr = this.GetSeqNr();
                logger.Debug("createDir sequence nr: " + seqNr);

                bool reply = false;
                if (responseHandler != null)
                {
                    reply = true;
                    // The listener is registered before the command is sent, so a fast reply
                    // cannot arrive unmatched.
                    this.RegisterReplyListener(seqNr, responseHandler);
                }

                var createDir = new AndroidJavaClass("com.lego.lms.ev3.comm.EV3SystemCommand");

                byte[] buffer = createDir.CallStatic<byte[]>("createDir", seqNr, path, reply);

                // Sent straight to Java, bypassing SendData's exception logging.
                this.javaObject.Call("sendData", buffer);
            }
        }

        /// <summary>
        /// Deletes a file (or directory) on the EV3
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="responseHandler">Response handler.</param>
        public void DeleteFile(string path, MessageReplyHandler responseHandler)
        {
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - cannot deleteFile");
            }
            else
            {
                int seqNr = this.GetSeqNr();            
                bool reply = false;
                if (responseHandler != null)
                {
                    reply = true;
                    // Registered before sending for the same reason as in CreateDir.
                    this.RegisterReplyListener(seqNr, responseHandler);
                }

                var deleteFile = new AndroidJavaClass("com.lego.lms.ev3.comm.EV3SystemCommand");

                byte[] buffer = deleteFile.CallStatic<byte[]>("deleteFile", seqNr, path, reply);

                // Like CreateDir, this skips SendData, so Java exceptions reach the caller.
                this.javaObject.Call("sendData", buffer);
            }
        }

        /// <summary>
        /// Starts the program.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="handler">Handler.</param>
        public int StartProgram(string path, MessageReplyHandler handler, SingleStartInfo singleStartInfo, string startBlockID)
        {
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - cannot start Program");
                // Minus one marks not connected; it is never a real sequence number from this
                // method.
                return -1;
            }
            else
            {
                int seqNr;
                // DirectCommands fills in the sequence number it used, which is returned so
                // callers can match the reply.
                DirectCommands.ProgramStart(path, out seqNr, handler, singleStartInfo, startBlockID);

                return seqNr;
            }
        }

        /// <summary>
        /// Starts the program.
        /// </summary>
        /// <param name="path">Path.</param>
        public int StartProgram(string path, MessageReplyHandler handler)
        {
            return this.StartProgram(path, handler, null, null);
        }

        /// <summary>
        /// Starts the program.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="handler">Handler.</param>
        public int StartProgramOrig(string path, MessageReplyHandler handler)
        {
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - cannot start Program");
                return -1;
            }
            else
            {
                // Follows the same number, register, send order as StopProgram.
                int seqNr = this.GetSeqNr();

                bool reply = false;
                if (handler != null)
                {
                    reply = true;

                    // Add the reply listener and start the program    
                    this.RegisterReplyListener(seqNr, handler);
                }

                logger.Debug("Starting program: '" + path + "' on EV3 - seqNr: " + seqNr);

                var startProgram = new AndroidJavaClass("com.lego.lms.ev3.comm.EV3DirectCommand");

                // startProgram(int seqNr, String filename, boolean reply)
                byte[] buffer = startProgram.CallStatic<byte[]>("startProgram", seqNr, path, reply);
                // Goes through SendData, so a failed send is logged and seqNr is still returned.
                this.SendData(buffer);

                return seqNr;
            }
        }

        /// <summary>
        /// Starts the program.
        /// </summary>
        /// <param name="path">Path.</param>
        public int StartProgram(string path)
        {
            return this.StartProgram(path, null);
        }

        /// <summary>
        /// Starts the rest program 
        /// </summary>
        /// <param name="handler">Handler.</param>
        public int StartRestProgram(MessageReplyHandler handler, SingleStartInfo singleStartInfo, string startBlockID)
        {
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - cannot start Program");
                return -1;
            }
            else
            {
                int seqNr;
                // Uses the rest-program start with no path; the sequence number comes back through
                // out.
                DirectCommands.ProgramRestStart(out seqNr, handler, singleStartInfo, startBlockID);

                return seqNr;
            }
        }

        /// <summary>
        /// Stops the program.
        /// </summary>
        public int StopProgram()
        {
            // With a null handler no reply is requested and no listener is registered.
            return this.StopProgram(null);
        }

        /// <summary>
        /// Stops the program.
        /// </summary>
        /// <param name="handler">Handler.</param>
        public int StopProgram(MessageReplyHandler handler)
        {
            if (!this.IsConnected)
            {
                logger.Info("Not connected to brick - cannot stop program");
                return -1;
            }
            else
            {
                int seqNr = this.GetSeqNr();
                
                bool reply = false;
                if (handler != null)
                {
                    reply = true;
                    // Registered before the stop command is sent, so the reply cannot be missed.
                    this.RegisterReplyListener(seqNr, handler);
                }

                logger.Debug("Stopping program on EV3 - seqNr: " + seqNr);

                var stopProgram = new AndroidJavaClass("com.lego.lms.ev3.comm.EV3DirectCommand");

                byte[] buffer = stopProgram.CallStatic<byte[]>("stopProgram", seqNr, reply);

                this.SendData(buffer);

                return seqNr;
            }
        }

        /// <summary>
        /// Registers the reply listener.
        /// </summary>
        /// <param name="seqNr">Seq nr</param>
        /// <param name="handler">Handler</param>
        public void RegisterReplyListener(int seqNr, MessageReplyHandler handler)
        {
            // Throws if StartEV3Server has not run, since the receiver is created there.
            this.receiver.RegisterReceiver(seqNr, handler);
        }

        /// <summary>
        /// Removes the reply listener.
        /// </summary>
        /// <param name="seqNr">Seq nr</param>
        public void RemoveReplyListener(int seqNr)
        {
            this.receiver.RemoveReceiver(seqNr);
        }

        /// <summary>
        /// Gets the java object.
        /// </summary>
        public AndroidJavaObject JavaObject
        {
            get { return this.javaObject; }
        }
    }
}
