/*
 * Runs compiled programs on the connected EV3 brick: downloading, starting, polling status until
 * the program ends, and stopping on request. DownloadAndRun works as a toggle keyed on
 * startedSeqNr: when it is null it asks the resources manager to download, and the completion
 * callback builds a TraceInterpreter and starts the program; when it is set it sends a stop
 * command instead. After a start reply, ProgramStatusHandler keeps re-querying while the brick
 * reports busy, feeding trace bytes to the interpreter, and ends the run through
 * BTRunCompleteCallback otherwise. Bluetooth connect and disconnect notifications, subscribed in
 * the constructor, refresh or drop the brick link and trace state.
 */
using System;
using System.Collections.Generic;
using Bluetooth;
using Bluetooth.Android;
using EV3Programs;
using LEGO.WelraLor.Logger;
using System.Reflection;
using ExecutionHighlight;
using UnityEngine;
using System.Collections;
using Modi;
using Model;

namespace Managers
{
	public class DownloadAndRunManager
	{
		/// <summary>
		/// Read without a lock in Instance; volatile keeps that first null check from seeing a
		/// stale reference.
		/// </summary>
		private static volatile DownloadAndRunManager instance;

		private static object syncRoot = new System.Object();

		private static ILog logger = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);

		private IEV3CommServer brickComm;

		/// <summary>
		/// Sequence number returned by the start command; non-null means a run is in progress,
		/// which drives IsRunning and the run/stop choice in DownloadAndRun.
		/// </summary>
		private int? startedSeqNr;

		private TraceInterpreter traceInterpreter;

		/// <summary>
		/// Set once a start has been issued and cleared on completion; together with isSingleStart
		/// it routes later start instructions into the single-start branch.
		/// </summary>
		private bool isRunning;

		private bool isSingleStart;

		/// <summary>
		/// Kept from the last single-start download so later start instructions can reuse its
		/// singleStartInfo without compiling again.
		/// </summary>
		private EV3Programs.Compiler.CompilationResult oldCompilationResult;

		/// <summary>
		/// Ids of start instructions already launched in the current run, so each one starts at
		/// most once until BTRunCompleteCallback clears the list.
		/// </summary>
		private List<string> singleStartIds = new List<string> ();

		private Instruction startInstruction;

		/*===============================
		 *  Functions
		 *==============================*/	

		private DownloadAndRunManager ()
		{
			// Subscribed once, since the constructor only runs when the singleton is first
			// created.
			Messaging.NotificationCenter.Instance.PBrickConnected += (object sender, Messaging.NotificationCenter.PBrickConnectedEventArgs e) => {
				BTConnectCallback();
			};
			Messaging.NotificationCenter.Instance.PBrickDisconnected += (object sender, Messaging.NotificationCenter.PBrickEventArgs e) => {
				PBrick pBrick = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.PBrick;

				// Only tear down when no brick is active any more or the disconnected brick is the
				// active one.
				if (pBrick == null || e.IsActiveBrickDisconnect)
				{
					BTDisconnectCallback(e.PBrickAddress);
				}
			};
		}

		public static void Initialize ()
		{
			if (instance==null) 
			{
				instance = new DownloadAndRunManager();
			}
		}

		public static DownloadAndRunManager Instance {
			get 
			{ 
				if (instance==null) {
					lock (syncRoot) {
						Initialize();
					} 
				}
					
				return instance; 
			} 
		}

		public bool IsRunning {
			get {
				return startedSeqNr != null && startedSeqNr.HasValue;
			}
		}


		/// <summary>
		///  Start-up procedure for running a program on a connected EV3 brick.
		/// </summary>
		public void DownloadAndRun(Instruction startInstruction = null)
		{
			this.startInstruction = startInstruction;


			// If the file ids is set, then start a not yet started start instruction
			if (startInstruction != null && isRunning && isSingleStart)
			{
					if (singleStartIds.Contains(startInstruction.Id))
						return;
					singleStartIds.Add(startInstruction.Id);

					// The start reply kicks off a status query, which continues through
					// ProgramStatusHandler's polling.
					SuccessOnlyReplyHandler statusResultHandler = new SuccessOnlyReplyHandler((int replySeqNr, byte[] generalPayload) => {
					int infoSeqNr;

					// Check program status
					DirectCommands.ProgramStatus(traceInterpreter, out infoSeqNr, new SuccessOnlyReplyHandler((int prgInfoSeqNr, byte[] payload) => {
						ProgramStatusHandler(prgInfoSeqNr, payload);
					})
						);
				});
				brickComm.StartRestProgram(statusResultHandler, oldCompilationResult.singleStartInfo, startInstruction.Id);
				return;
			}

			// If this controller has been initialized from the hardware page modus, then stay in the hardware page modus
			// otherwise enter the run modus 
			if (!IsHardwarePageModus ()) 
			{
				ProgrammingCanvasModus progrmmaingCanvasModus = AppManager.UIMainModus.Modus as ProgrammingCanvasModus;

				progrmmaingCanvasModus.EditModus.ReplaceTopModus ( new IdleEditModus());
			}

			// Check if program is running
			if (startedSeqNr != null) 
			{
				logger.Debug ("Stopped from App by clicking the stop icon: (started seqNr: " + startedSeqNr + ") - replace with the run icon");

				// Program is running
				if (brickComm != null) 
				{ 
					// Detach the start command's reply listener before stopping, so only the stop
					// reply's callback finishes the run.
					brickComm.RemoveReplyListener (startedSeqNr.Value);

					int stopSeqNr = brickComm.StopProgram(
							new MessageReplyHandler((int replySeqNr, byte[] rawMessage) => {
						logger.Debug ("Inside Stop callback - replySeqNr: " + replySeqNr);

						BTRunCompleteCallback ();
					}, null)
						);


					logger.Debug ("Invoked stop command with seqNr: " + stopSeqNr);
				}
			}
			else
			{ 
				// No program is running

				// Download and run files
				AppManager.Instance.EV3ResourcesManager.DownloadProgram(BTDownloadCompleteCallback, BTDownloadFailedCallback);
			}
		}


		public void Download()
		{
			// Downloads without starting anything; both callbacks are empty, so no run state
			// changes.
			AppManager.Instance.EV3ResourcesManager.DownloadProgram(DummyCompleteCallback, DummyFailedCallback);
		}
			
		public void DummyCompleteCallback(EV3Programs.Compiler.CompilationResult compilationResult)
		{
		
		}

		public void DummyFailedCallback()
		{

		}


		/// <summary>
		/// Callback which is being called when a Bluetooth device has been disconnected.
		/// </summary>
		public void BTDisconnectCallback(string brickAddress)
		{
			IEV3CommServer brickComm = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer;

			// Clear when the address matches the active brick, or when either address is unknown.
			if ((brickComm.PBrick != null && brickAddress != null && brickComm.PBrick.Address.Equals(brickAddress)) || 
			    (brickComm.PBrick == null || brickAddress == null)) 
			{
				if (traceInterpreter != null) 
				{
					traceInterpreter.Reset ();

					traceInterpreter = null;
				}

				this.brickComm = null;
			}
		}


		/// <summary>
		/// Callback which is being called when a Bluetooth device has been connected.
		/// </summary>
		public void BTConnectCallback()
		{
			// After a reconnect with a run still recorded, announce execution again and resume
			// polling with the existing trace interpreter.
			brickComm = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer;

			if (IsRunning) 
			{
				Messaging.NotificationCenter.Instance.OnExecutionWasStarted (System.EventArgs.Empty);

			
				int infoSeqNr;

				// Check program status
				DirectCommands.ProgramStatus(traceInterpreter, out infoSeqNr, new SuccessOnlyReplyHandler((int prgInfoSeqNr, byte[] payload) => {
					ProgramStatusHandler(prgInfoSeqNr, payload);

				}));
			}
		}


		/// <summary>
		/// Invoked on successful compilation and download to EV3.
		/// </summary>
		/// <remarks>
		/// Not suitable for informing of progress, because it is invoked once the files are downloaded, but the program may not halt.
		/// </remarks>
		public void BTDownloadCompleteCallback(EV3Programs.Compiler.CompilationResult cr)
		{
			traceInterpreter = new TraceInterpreter(cr.traceInfo, new NotifyingTraceObserver());


			SuccessOnlyReplyHandler statusResultHandler = new SuccessOnlyReplyHandler((int replySeqNr, byte[] generalPayload) => {
				int infoSeqNr;
				
				// Check program status
				DirectCommands.ProgramStatus(traceInterpreter, out infoSeqNr, new SuccessOnlyReplyHandler((int prgInfoSeqNr, byte[] payload) => {
					ProgramStatusHandler(prgInfoSeqNr, payload);
				})
				);
			});


			// As a crude man's approximation, we resume brick polling when compiled and downloaded to EV3, 
			// meaning that execution was initiated this point.

			if (startInstruction != null && cr.singleStartInfo != null) 
			{
				isSingleStart = true;
				singleStartIds.Add (startInstruction.Id);
				oldCompilationResult = cr;

				AppManager.Instance.StartCoroutine (Delay (0.1f));

				startedSeqNr = brickComm.StartProgram(
					AppManager.Instance.EV3ResourcesManager.TargetPathForCurrentProgram(),
					statusResultHandler,cr.singleStartInfo,
					startInstruction.Id
				);
			} 
			else {
				AppManager.Instance.StartCoroutine (Delay (0.1f));
				startedSeqNr = brickComm.StartProgram(
		            AppManager.Instance.EV3ResourcesManager.TargetPathForCurrentProgram(),
		            statusResultHandler
	            );
			}

			// Set whether or not a sequence number came back; the started notification below is
			// only sent when one did.
			isRunning = true;

			if (startedSeqNr != null && startedSeqNr.HasValue) 
			{
				Messaging.NotificationCenter.Instance.OnExecutionWasStarted (System.EventArgs.Empty);
			}
		}

		IEnumerator Delay(float millis)
		{
			// WaitForSeconds takes seconds, so the 0.1 passed in waits a tenth of a second.
			yield return new WaitForSeconds (millis);
		}

		public void BTDownloadFailedCallback()
		{
			// With startedSeqNr cleared, the next DownloadAndRun tries a fresh download instead of
			// a stop.
			startedSeqNr = null;

			traceInterpreter = null;
		}

		/// <summary>
		/// Ends a run: clears trace state and every run flag so the next DownloadAndRun downloads
		/// and starts again.
		/// </summary>
		public void BTRunCompleteCallback()
		{
			if (traceInterpreter != null) 
			{
				traceInterpreter.Reset ();

				traceInterpreter = null;
			}

			//Stopped
			startedSeqNr = null;

			Messaging.NotificationCenter.Instance.OnExecutionWasStopped(
				System.EventArgs.Empty
			);

			isRunning = false;
			isSingleStart = false;
			singleStartIds.Clear ();
		}

		private void ProgramStatusHandler(int replySeqNr, byte[] payload)
		{
			// The first status byte decides the branch; for example 2 sets
			// readyForCompleteCallback and leads to a stop command and BTRunCompleteCallback.
			byte programStatus = DirectCommands.ProgramStatusCmd.programResult.DecodeFrom (payload);
			logger.Debug ("==== ProgramStatus response - seqNr: " + replySeqNr + ". Payload size: " + payload.Length + " - Decoded value: "+programStatus+" ====");

			bool readyForCompleteCallback;

			// 0=OK, 1=BUSY, 2=FAIL
			switch (programStatus) 
			{
			case 0:
				logger.Debug ("Got prgResult OK - Program stopped");
				readyForCompleteCallback = true;
				break;
			case 1:
				readyForCompleteCallback = false;
				logger.Debug ("Got prgResult BUSY - Program running");

                // Poll tracevar
                if (traceInterpreter != null) 
				{
					try 
					{
						// If the trace bytes can't be decoded or handled, highlighting is dropped
						// but polling continues, because readyForCompleteCallback stays false.
						byte[] traceVarBytes = DirectCommands.ProgramStatusCmd.traceVar.DecodeAsArrayFrom (payload);

						traceInterpreter.HandleQueryResult (traceVarBytes);
					}
					catch (Exception e) 
					{
						// Drop highlighting because of error in understanding of trace code
						logger.Error ("Failed handling traceVar", e);

						traceInterpreter.Reset ();

						traceInterpreter = null;
					}
				}

				break;
			case 2:
				logger.Debug ("Got prgResult FAIL - Program stopped");
				readyForCompleteCallback = true;
				break;
			// Any unknown status is treated as finished.
			default:
				logger.Debug ("Got prgResult: " + programStatus + " - stopping program.");
				readyForCompleteCallback = true;
				break;
			}

			// Re-query only while busy and still started; if startedSeqNr was cleared, for example
			// by the stop path in DownloadAndRun, the else branch runs.
			if (!readyForCompleteCallback && startedSeqNr != null) 
			{
				int infoSeqNr;

				// Check program status
				DirectCommands.ProgramStatus(traceInterpreter, out infoSeqNr, new SuccessOnlyReplyHandler((int prgInfoSeqNr, byte[] newPayload) => {
					ProgramStatusHandler(prgInfoSeqNr, newPayload);
				})
				);
			} 
			else 
			{
				if (brickComm != null) 
				{
					logger.Debug ("Stopping program on EV3");
					// Sent without a reply handler; completion is handled directly on the next
					// line.
					brickComm.StopProgram ();
				}

				BTRunCompleteCallback ();
			}
		}

		private bool IsHardwarePageModus()
		{
			ProgrammingCanvasModus pcm = AppManager.UIMainModus.Modus as ProgrammingCanvasModus;

			// True when the programming canvas's current edit mode is the hardware page.
			return pcm.EditModus.Modus is HardwarePageModus;
		}
	}
}
