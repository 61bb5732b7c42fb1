/*
 * Declares the visitor over the Model3 simple steps, with one method per step kind whose
 * parameters carry that step's data. Leaf steps pass only values, ports and variables.
 * CompositeStep gets its child steps as a list, and each scope method gets its nested body as a
 * SimpleStep. An implementation therefore reaches nested steps by visiting those arguments itself,
 * and it chooses what to do before and after each body.
 */
using System;
using System.Collections.Generic;
using EV3Programs.Compiler.Constants;
using EV3Programs.Representation;

namespace EV3Programs.Compiler.Model3 {
	/// <summary>
	/// Visits the simple steps of a Model3 program: each step's Visit calls the one method of its kind.
	/// </summary>
	public interface StepVisitor {
		void ResetStep();
		void PostInitializationStep();
		void TraceStep(String step_id);
		void ShadowTraceStep(String step_id);
		void WaitForTraceNonZeroStep();
		void AssignmentStep(Operand srcOp, VariableDecl destVar);
		void ConversionStep(VariableDecl srcVar, VariableDecl destVar);
		/// <summary>
		/// The result of a operation b goes into destVar. The operand order matters for SUB, DIV
		/// and RL.
		/// </summary>
		void ComputationStep(Operand a, BinOp operation, Operand b, VariableDecl destVar);
		/// <summary>
		/// UnOp has only ABS, so this receives a single operand.
		/// </summary>
		void UnOpComputationStep(UnOp operation, Operand a, VariableDecl destVar);
		void CallSubroutine(InstantiatedSubroutine subroutine, Operand[] parameters);
		void ReturnFromSubroutine();
		/// <summary>
		/// The values come as ints whatever the element type is. ArrayLookup reads an array through
		/// a handle variable and an index variable.
		/// </summary>
		void CreateInitializedArray(DataType type, int[] values, VariableDecl destVar);
		void ArrayLookup(VariableDecl handleVar, VariableDecl indexVar, VariableDecl destVar);
		void SetOutputOn(OutputPort port, double power);
		void SetOutputOff(OutputPort port, bool brake);
		void SetOutputTimeSpeed(OutputPort port, double power, double seconds, bool brake);
		void SetOutputDegreesSpeed(OutputPort port, double power, double degrees, bool brake);
		void WaitForOutputIdle(OutputPort port);
		void WaitForOutputsIdle(OutputPort port1, OutputPort port2);
		/// <summary>
		/// The power and the difference ratio apply to both ports together, not to each port alone.
		/// </summary>
		void SetSyncedOutputsOn(OutputPort port1, OutputPort port2, double power, double differenceRatio);
		void SetSyncedOutputsOff(OutputPort port1, OutputPort port2, bool brake);
		void SetSyncedOutputsTimeSpeed(OutputPort port1, OutputPort port2, double power, double differenceRatio, double seconds, bool brake);
		void SetSyncedOutputsDegreesSpeed(OutputPort port1, OutputPort port2, double power, double differenceRatio, double degrees, bool brake);
		void ReadSensor(InputPort port, SensorReader sensor, VariableDecl destVar);
		void ReadOutputSensor(OutputPort port, SensorReader sensor, VariableDecl destVar);
		void GetAndClearChanges(InputPort port, VariableDecl destVar);
		void ReadButtonPressed(Operand buttonNr, VariableDecl destVar);
		void ReadButtonBumped(Operand buttonNr, VariableDecl destVar);
		void ForkStep(Sequence forkeeSeq, string forkID);
		void SyncTriggerStep(SyncObject syncee);
		void SyncWaitStep(SyncObject syncee);
		void PlayToneForDuration(Operand freqOp, float volume, float seconds);
		void PlayToneIndefinitely(Operand freqOp, float volume);
		void PlaySoundFile(string fileName, float volume, bool repeat);
		void WaitForSoundDone();
		void StopSound();
		void ConvertNoteToFrequency(string noteName, VariableDecl destVar);
		/// <summary>
		/// The BLACK colour turns the brick light off.
		/// </summary>
		void SetBrickLightPattern(BrickLEDColor color, BrickLEDPattern pattern);
		void ClearDisplay();
		void UpdateDisplay();
		void SelectFont(FontID font);
		void DrawPoint(int x, int y, bool reverse);
		void DrawLine(int x1, int y1, int x2, int y2, bool reverse);
		void DrawRectangle(int x, int y, int w, int h, bool fill, bool reverse);
		void DrawCircle(int x, int y, int r, bool fill, bool reverse);
		void DrawText(string text, int x, int y, bool reverse);
		void DrawImage(string fileName, int x, int y, bool reverse);
		void TimerWaitStep(double seconds);
		void YieldStep();
		void ReadTimerStep(VariableDecl timerVar);
		/// <summary>
		/// The target is a LabelingScope, the same kind of target that JumpOnComparisonStep takes.
		/// </summary>
		void UnconditionalJumpStep(LabelingScope jumpTarget);
		/// <summary>
		/// The datatype tells how a and b are compared. The jumpOnNaN flag decides whether a
		/// comparison involving NaN takes the jump.
		/// </summary>
		void JumpOnComparisonStep(Operand a, Comparison relation, Operand b, DataType datatype, Boolean jumpOnNaN, LabelingScope target);
		void CompositeStep(List<SimpleStep> steps);
		void VariableScope(List<VariableDecl> decls, SimpleStep body);
		void TracingScope(SimpleStep body);
		void ForkJoinScope(SimpleStep body);
		void ForkOnlyScope(SimpleStep body);
		/// <summary>
		/// When port2 is null, the scope maps only port1.
		/// </summary>
		void OutputPortMappingScope(OutputPort port1, OutputPort? port2, SimpleStep body);
		void InputPortMappingScope(InputPort port, SimpleStep body);
		void BackJumpScope(BackJumpScope jumpScope);
		void ForthJumpScope(ForthJumpScope jumpScope);
	}
}
