/*
 * Acts as a process-wide hub that lets code reporting program execution, editor modes, brick
 * connections, Bluetooth state, downloads, replies and canvas panning reach interested listeners
 * without either side referencing the other. A publisher gets the shared object from Instance and
 * calls an On method, which forwards its argument unchanged to every handler attached to the
 * matching event, with the center as sender. The nested EventArgs classes carry the payloads: step
 * ids, byte counts, brick addresses, raw message bytes, modes and ports. The only state is the
 * single lazily created instance and the handler lists of its events. Nothing is queued or
 * replayed, so a listener only hears notifications raised after it subscribes.
 */
using System;
using System.Collections.Generic;
using Bluetooth;

namespace Messaging
{		
	public class NotificationCenter
	{
		#region private variables
		
		private static NotificationCenter instance;

		#endregion

		#region Constructors

		/// <summary>
		/// Private, so Instance is the only way to get a center and every publisher and subscriber
		/// meets on the same event lists.
		/// </summary>
		private NotificationCenter ()
		{
		}

		#endregion

		#region Events definition

		/// <summary>
		/// Start and stop are raised by two separate invocators, so nothing here makes sure each
		/// start is followed by a stop for the same StepID.
		/// </summary>
		public event EventHandler<ExecutingInstructionNotificationEventArgs> DidStartExecutingInstructionNotification;
		public event EventHandler<ExecutingInstructionNotificationEventArgs> DidStopExecutingInstructionNotification;

		public event EventHandler ExecutionWasStarted;
		public event EventHandler ExecutionWasStopped;
		public event EventHandler ProgramDidStopRunning;

		/// <summary>
		/// Enter and leave share ModusEventArgs, so a handler can test IsEditModus on either event.
		/// </summary>
		public event EventHandler<ModusEventArgs> ModusEnter;
		public event EventHandler<ModusEventArgs> ModusLeave;

		public event EventHandler<PBrickConnectedEventArgs> PBrickConnected;
		public event EventHandler<PBrickConnectFailureEventArgs> PBrickConnectFailure;
		/// <summary>
		/// Cancelled and disconnected share PBrickEventArgs, so one handler can serve both and use
		/// IsActiveBrickDisconnect to tell whether the current brick was affected.
		/// </summary>
		public event EventHandler<PBrickEventArgs> PBrickConnectCancelled;
		public event EventHandler<PBrickEventArgs > PBrickDisconnected;
		public event EventHandler<PBrickPortDeviceEventArgs> PBrickPortDeviceChanged;
		public event EventHandler BluetoothOn;
		public event EventHandler BluetoothOff;
		public event EventHandler BluetoothTurningOn;
		public event EventHandler BluetoothTurningOff;
		public event EventHandler PBrickPairingStarted;
		public event EventHandler PBrickPairingCompleted;
		public event EventHandler PBrickPairingWrongBluetoothMode;
		public event EventHandler PBrickPairingPossiblyWrongBluetoothMode;
		public event EventHandler PBrickPairingFailed;
		
		/// <summary>
		/// AboutToTransfer and Progress share DownloadProgressArgs, so a handler can read Total
		/// before any bytes are reported.
		/// </summary>
		public event EventHandler<DownloadProgressArgs> DownloadAboutToTransfer;
		public event EventHandler<DownloadProgressArgs> DownloadProgress;
		public event EventHandler<DownloadFailedArgs> DownloadFailed;
		public event EventHandler<DownloadProgressCompletedArgs> DownloadProgressCompleted;
		public event EventHandler DownloadCanceled;

		/// <summary>
		/// Normal and error replies share MessageReceivedEventArgs; only the event raised tells
		/// them apart.
		/// </summary>
		public event EventHandler<MessageReceivedEventArgs> MessageReplyReceived;
		public event EventHandler<MessageReceivedEventArgs> MessageErrorReplyReceived;
		public event EventHandler<AvailableEV3sChangedEventArgs> AvailableEV3sChanged;
		public event EventHandler ScanForEV3sCouldNotBeStarted;

		public event EventHandler CanvasDidStartPanning;
		public event EventHandler CanvasDidEndPanning;
		

		#endregion

		#region Properties

		/// <summary>Gets the singleton instance.</summary>
		/// <value>The singleton instance.</value>
		public static NotificationCenter Instance {
			get {
				// Created on the first read and kept afterwards, so every later read returns the
				// same object and the same handler lists.
				if (instance == null) {
					instance = new NotificationCenter ();
				}
				return instance;
			}
		}

		#endregion

		#region Events Argument classes

		public class AvailableEV3sChangedEventArgs : EventArgs
		{
			private List<PBrick> pBricks;
			public AvailableEV3sChangedEventArgs(List<PBrick> pBricks)
			{
				// The list reference is kept as given, not copied, so later changes the publisher
				// makes to it are visible to handlers.
				this.pBricks = pBricks;
			}
			public List<PBrick> PBricks{
				get {return pBricks;}
			}
		}

		public class ExecutingInstructionNotificationEventArgs : EventArgs
		{
			private string stepID;
			public ExecutingInstructionNotificationEventArgs (string stepID)
			{
				this.stepID = stepID;
			}
			public string StepID{
				get { return stepID;}
			}
		}

		/// <summary>
		/// Values are stored as given: nothing makes Transferred stay within Total or Total be
		/// non-zero, so a handler working out a percentage must guard against zero. For example,
		/// 512 of 2048 is 25%, but integer division 512 / 2048 gives 0 unless the numbers are
		/// scaled first.
		/// </summary>
		public class DownloadProgressArgs : EventArgs
		{
			private string path;
			private int totalBytes;
			private int transferredBytes;
			private int payloadSize;
			public DownloadProgressArgs(string path, int total, int transferred, int payloadSize){
				this.path = path;
				totalBytes = total;
				transferredBytes = transferred;
				this.payloadSize = payloadSize;
			} 

			public int Total { 
				get {return totalBytes;}
			}
			public int Transferred { 
				get {return transferredBytes;}
			}
			public int PayloadSize { 
				get {return payloadSize;}
			}
			public string Path {
				get { return path; }
			}
		}

		public class DownloadProgressCompletedArgs: EventArgs
		{
			private string path;
			private int totalBytesTransferred;
			private long transferTimeMillis;
			public DownloadProgressCompletedArgs(string path, int totalBytesTransferred, long transferTimeMillis){
				this.path = path;
				this.totalBytesTransferred = totalBytesTransferred; 
				this.transferTimeMillis = transferTimeMillis; 
			}
			public int TotalBytesTransferred { 
				get {return totalBytesTransferred;}
			}
			public long TransferTime { 
				// Returns the constructor's millisecond value; the property name leaves the unit
				// out.
				get {return transferTimeMillis;}
			}
			public string Path {
				get { return path; }
			}
		}
		
		public class DownloadFailedArgs: EventArgs
		{
			private string path;
			private byte[] ev3CommMessage ;
			public DownloadFailedArgs(string path, byte[] ev3CommMessage){
                this.path = path;
				// Keeps the caller's array reference, so the bytes can change if the publisher
				// reuses the buffer.
				this.ev3CommMessage = ev3CommMessage;
			}
			public byte[] EV3CommMessageBytes { 
				get {return ev3CommMessage;}
			}
			public string Path { get { return path; } }
		}
		
		/// <summary>
		/// Pairs the reply payload with the sequence number passed in, which lets a handler match a
		/// reply to the command it answers.
		/// </summary>
		public class MessageReceivedEventArgs: EventArgs
		{
			private int seqNr;
			private byte[] messagePayload;
			
			public MessageReceivedEventArgs(int seqNr, byte[] messagePayload)
			{
				this.seqNr = seqNr;
				this.messagePayload = messagePayload;
			}
			
			public byte[] MessagePayload{
				get { return messagePayload;}
			}
			
			public int SeqNr {
				get { return seqNr; }
			}
		}
		
		public class PBrickEventArgs: EventArgs
		{
			private string pBrick;
			private PBrick activeBrick;

			/// <summary>
			/// The address parameter is stored in PBrickAddress whether the event is a disconnect
			/// or a cancelled connect.
			/// </summary>
			public PBrickEventArgs (string disconnectedBrickAddr, PBrick activeBrick)
			{
				PBrickAddress = disconnectedBrickAddr;
				ActiveBrick = activeBrick;
			}

			public string PBrickAddress { get { return pBrick; } private set { pBrick = value; } }
			public PBrick ActiveBrick { get { return activeBrick; } private set { activeBrick = value; } }

			public bool IsActiveBrickDisconnect {
				get {
					// Both null checks come first, so a missing address or a missing active brick
					// gives false instead of an exception.
					return PBrickAddress != null && ActiveBrick != null && PBrickAddress.Equals (ActiveBrick.Address);
				} 
			}

			public override string ToString ()
			{
				// A null address or brick adds nothing to the text when concatenated, so the
				// output keeps its shape.
				return "PBrickEventArgs[ " 
					+ "DisconnectedBrick: " + PBrickAddress 
					+ ", ActiveBrick: " + activeBrick
					+ " ]"; 
			}
								
		}
		
		public class ModusEventArgs: EventArgs 
		{
			private Modi.Modus modus;
			
			public ModusEventArgs(Modi.Modus modus){
				this.modus = modus;
			}
			
			public Modi.Modus Modus{ 
				get {return modus;}
			}
			
			public bool IsEditModus{
				get {
					// The is test also accepts subclasses of EditModus and gives false for a null
					// modus.
					return modus is Modi.EditModus; 
				}
			}
		}

		public class PBrickConnectedEventArgs: EventArgs
		{
			private Bluetooth.IEV3CommServer ev3CommServer;

			public PBrickConnectedEventArgs (Bluetooth.IEV3CommServer ev3CommServer)
			{
				this.ev3CommServer = ev3CommServer;
			}
			
			public IEV3CommServer EV3CommServer { get { return ev3CommServer; } }
			/// <summary>
			/// Read through the server on every access, so it reflects whatever the server holds
			/// now. A null server makes this getter throw NullReferenceException.
			/// </summary>
			public Bluetooth.PBrick PBrick { get { return ev3CommServer.PBrick; } }
		}

		public class PBrickConnectFailureEventArgs: EventArgs
		{
			private string pBrickAddress;
			private string code;

			/// <summary>
			/// Code is kept as a plain string and is never checked or parsed here.
			/// </summary>
			public PBrickConnectFailureEventArgs (string pBrickAddress, string code)
			{
				PBrickAddress = pBrickAddress;
				Code = code;
			}

			public string PBrickAddress { get { return pBrickAddress; } private set { pBrickAddress = value; } }
			public string Code  { get { return code; } private set { code = value; } }
		}

		public class PBrickPortDeviceEventArgs: EventArgs
		{
			private string portName;
			
			public PBrickPortDeviceEventArgs (string portName)
			{
				this.PortName = portName;
			}
			
			public string PortName{ get { return portName; } private set { portName = value; } }
			
		}
	
		#endregion
		
		#region Event invocators
		
		/// <summary>
		/// Each invocator tests the event for null because raising one with no subscribers would
		/// throw NullReferenceException. Handlers run one after another on the calling thread, in
		/// subscription order. An exception from one handler skips the rest and reaches the caller.
		/// </summary>
		public void OnExecutionWasStarted(EventArgs e)
		{
			if (ExecutionWasStarted != null)
				ExecutionWasStarted(this, e);
		}
		public void OnExecutionWasStopped(EventArgs e)
		{
			if (ExecutionWasStopped != null)
				ExecutionWasStopped(this, e);
		}


		/// <summary>
		/// The argument is forwarded as is, so a null e reaches handlers unchanged.
		/// </summary>
		public void OnDidStartExecutingInstructionNotification(ExecutingInstructionNotificationEventArgs e)
		{
			if (DidStartExecutingInstructionNotification != null)
				DidStartExecutingInstructionNotification(this, e);
		}
		public void OnDidStopExecutingInstructionNotification(ExecutingInstructionNotificationEventArgs e)
		{
			if (DidStopExecutingInstructionNotification != null)
				DidStopExecutingInstructionNotification(this, e);
		}
		
		public void OnModusEnter(ModusEventArgs  e)
		{
			if (ModusEnter != null){
				ModusEnter(this, e);
			}
		}
		public void OnModusLeave(ModusEventArgs  e)
		{
			if (ModusLeave != null){
				ModusLeave(this, e);
			}
		}
		
		public void OnProgramDidStopRunning(EventArgs e)
		{
			if (ProgramDidStopRunning != null)
				ProgramDidStopRunning(this, e);
		}

		/// <summary>
		/// Raises DownloadProgress even though the method name says ProgressUpdate, so subscribers
		/// must attach to DownloadProgress.
		/// </summary>
		public void OnDownloadProgressUpdate(DownloadProgressArgs e) {
			if (DownloadProgress != null) 
				DownloadProgress (this, e); 
		}
			
		public void OnDownloadAboutToTransfer(DownloadProgressArgs e) {
			if (DownloadAboutToTransfer != null) 
				DownloadAboutToTransfer (this, e); 
		}
		
		public void OnDownloadProgressCompleted(DownloadProgressCompletedArgs e) {
			if (DownloadProgressCompleted != null) 
				DownloadProgressCompleted (this, e); 
		}
		
		public void OnDownloadCanceled(EventArgs e){
			if(DownloadCanceled != null)
				DownloadCanceled(this, e);
		}
		
		/// <summary>
		/// Raised with the path and the raw brick message bytes; no summary or text is derived from
		/// them here.
		/// </summary>
		public void OnDownloadFailed(DownloadFailedArgs e) {
			if (DownloadFailed != null)
				DownloadFailed (this, e);
		}

		/// <summary>
		/// Subscribers get the connected server and, through it, the brick.
		/// </summary>
		public void OnPBrickConnected(PBrickConnectedEventArgs eventArgs)
		{
			if (PBrickConnected != null)
			{
				PBrickConnected(this, eventArgs);
			}
		}

		public void OnPBrickConnectFailure(PBrickConnectFailureEventArgs e)
		{
			if (PBrickConnectFailure != null)
			{
				PBrickConnectFailure(this, e);
			}
		}


		public void OnPBrickConnectCancelled(PBrickEventArgs e)
		{
			if (PBrickConnectCancelled != null)
			{
				PBrickConnectCancelled(this, e);
			}
		}
		
		/// <summary>
		/// Shares PBrickEventArgs with OnPBrickConnectCancelled.
		/// </summary>
		public void OnPBrickDisconnected(PBrickEventArgs e)
		{
			if (PBrickDisconnected != null){
				PBrickDisconnected(this, e);
			}
		}
		
		public void OnPBrickPortDeviceChanged(PBrickPortDeviceEventArgs e)
		{
			if(PBrickPortDeviceChanged != null){
				PBrickPortDeviceChanged(this, e); 
			}
		}
		
		public void OnPBrickPairingStarted(EventArgs e)
		{
			if (PBrickPairingStarted != null){
				PBrickPairingStarted(this, e);	
			} 
		}

		
		public void OnPBrickPairingCompleted(EventArgs e)
		{
			if (PBrickPairingCompleted != null){
				PBrickPairingCompleted(this, e);
			} 
		}
		
		/// <summary>
		/// WrongBluetoothMode and PossiblyWrongBluetoothMode are separate events, so handlers of
		/// one do not hear the other.
		/// </summary>
		public void OnPBrickPairingWrongBluetoothMode(EventArgs e)
		{
			if (PBrickPairingWrongBluetoothMode != null){
				PBrickPairingWrongBluetoothMode(this, e);
			} 
		}
		public void OnPBrickPairingPossiblyWrongBluetoothMode(EventArgs e)
		{
			if (PBrickPairingPossiblyWrongBluetoothMode != null){
				PBrickPairingPossiblyWrongBluetoothMode(this, e);
			} 
		}
		public void OnPBrickPairingFailed(EventArgs e)
		{
			if (PBrickPairingFailed != null){
				PBrickPairingFailed(this, e);
			} 
		}
		/// <summary>
		/// The four Bluetooth invocators carry no payload, so subscribers learn the state only from
		/// which event fired.
		/// </summary>
		public void OnBluetoothOn(EventArgs e)
		{
			if (BluetoothOn != null){
				BluetoothOn(this, e);
			} 
		}
		public void OnBluetoothOff(EventArgs e)
		{
			if (BluetoothOff != null){
				BluetoothOff(this, e);
			} 
		}
		public void OnBluetoothTurningOn(EventArgs e)
		{
			if (BluetoothTurningOn != null){
				BluetoothTurningOn(this, e);
			} 
		}
		public void OnBluetoothTurningOff(EventArgs e)
		{
			if (BluetoothTurningOff != null){
				BluetoothTurningOff(this, e);
			} 
		}
		
		public void OnMessageReplyReceived(MessageReceivedEventArgs eventArgs)
		{
			if (MessageReplyReceived != null)
			{
				MessageReplyReceived(this, eventArgs);
			}
		}

		/// <summary>
		/// Same args type as OnMessageReplyReceived; only the event chosen marks the reply as an
		/// error.
		/// </summary>
		public void OnMessageErrorReplyReceived(MessageReceivedEventArgs eventArgs){
			if (MessageErrorReplyReceived != null)
			{
				MessageErrorReplyReceived(this, eventArgs);
			}
		}

		/// <summary>
		/// Carries the whole current list, not a change set, so handlers can replace their view
		/// outright.
		/// </summary>
		public void OnAvailableEV3sChanged(AvailableEV3sChangedEventArgs eventArgs)
		{
			if (AvailableEV3sChanged != null){
				AvailableEV3sChanged(this, eventArgs);
			}
		}

		public void OnScanForEV3sCouldNotBeStarted(EventArgs e)
		{
			if (ScanForEV3sCouldNotBeStarted != null) {
				ScanForEV3sCouldNotBeStarted (this, e);
			}
		}

        /// <summary>
        /// Start and end panning are independent events, and nothing here tracks whether panning is
        /// in progress.
        /// </summary>
        public void OnCanvasDidStartPanning(EventArgs e)
		{
			if (CanvasDidStartPanning != null) {
				CanvasDidStartPanning (this, e);
			}
		}

		public void OnCanvasDidEndPanning(EventArgs e)
		{
			if (CanvasDidEndPanning != null) {
                CanvasDidEndPanning (this, e);
			}
		}

		#endregion
		
	}
}
