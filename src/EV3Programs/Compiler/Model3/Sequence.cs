/*
 * Flat step model in which each SimpleStep is a single operation, such as an assignment, a
 * computation, a motor command, a sensor read, a subroutine call, a fork or a sync trigger. Each
 * Visit calls the one StepVisitor method for its kind, passing the step's fields as arguments. A
 * Sequence wraps a single body step. Steps hold only readonly fields, while SyncObject keeps a
 * counter that grows through IncrementTriggerCount. CallSubroutine is the only step that checks
 * its arguments, and it does so in its constructor.
 */
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Model2;
using EV3Programs.Compiler.Subroutines;

using EV3Programs.Representation;
using EV3Programs.Common;

namespace EV3Programs.Compiler.Model3 {
	public class Sequence {
		/// <summary>
		/// Holds exactly one step, and ToString shows only that step.
		/// </summary>
		public readonly SimpleStep body;
		public Sequence(SimpleStep body) {
			this.body = body;
		}

		public override string ToString ()
		{
			return "seq {" + body + "}";
		}
	}
			
	public abstract class SimpleStep {
		public abstract void Visit(StepVisitor v);
	}
	
	/// <summary>
	/// Carries no data; the visitor call is all it does.
	/// </summary>
	public class ResetStep : SimpleStep {
		public ResetStep() {}
		public override void Visit (StepVisitor v) {
			v.ResetStep();
		}

	}
	
	public class PostInitializationStep : SimpleStep {
		public PostInitializationStep() {}
		public override void Visit (StepVisitor v) {
			v.PostInitializationStep();
		}

	}

	public class Nop : SimpleStep {
		public Nop() {}
	    /// <summary>
	    /// Dispatches nothing, so a visitor never sees a Nop.
	    /// </summary>
	    public override void Visit (StepVisitor v) {}		

	}
	
	public class TraceStep : SimpleStep {
		public readonly string step_id;
		public TraceStep(string step_id) {
			this.step_id = step_id;
		}
		
		/// <summary>
		/// Uses the runtime type name, so a ShadowTraceStep prints as ShadowTraceStep(id).
		/// </summary>
		public override string ToString ()
		{
			return this.GetType().Name + "(" + step_id + ")";
		}

		public override void Visit (StepVisitor v)
		{	
			v.TraceStep(step_id);
		}
		
	}
	
	public class ShadowTraceStep : TraceStep {
		public ShadowTraceStep(string step_id) : base(step_id) {
		}

		/// <summary>
		/// Overrides the inherited dispatch so that visitors receive ShadowTraceStep rather than
		/// TraceStep, even though the two share the step_id field.
		/// </summary>
		public override void Visit (StepVisitor v)
		{	
			v.ShadowTraceStep(step_id);
		}
		
	}
	
	public class WaitForTraceNonZeroStep : SimpleStep {
		public WaitForTraceNonZeroStep() {}
		public override void Visit (StepVisitor v) {
			v.WaitForTraceNonZeroStep();
		}

	}
	
	/// <summary>
	/// The source is an Operand, so either a constant or a variable; ConversionStep below differs
	/// in taking only a variable as its source.
	/// </summary>
	public class AssignmentStep : SimpleStep {
		public readonly Operand srcOp;
		public readonly VariableDecl destVar;
		public AssignmentStep(Operand srcOp, VariableDecl destVar) {
			this.srcOp = srcOp;
			this.destVar = destVar;
		}
		public override void Visit (StepVisitor v) {
			v.AssignmentStep(srcOp, destVar);
		}

	}
	
	public class ConversionStep : SimpleStep {
		public readonly VariableDecl srcVar;
		public readonly VariableDecl destVar;
		public ConversionStep(VariableDecl srcVar, VariableDecl destVar) {
			this.srcVar = srcVar;
			this.destVar = destVar;
		}
		public override void Visit (StepVisitor v) {
			v.ConversionStep(srcVar, destVar);
		}

	}
	
	/// <summary>
	/// The constructor takes its arguments in infix order a, operation, b, the same order used by
	/// the visitor call and by ToString, which prints (dest := a op b).
	/// </summary>
	public class ComputationStep : SimpleStep {
		public readonly Operand a;
		public readonly Operand b;
		public readonly VariableDecl destVar;
		public readonly BinOp operation;
		
		public ComputationStep(Operand a, BinOp operation, Operand b, VariableDecl destVar) {
			this.a = a;
			this.b = b;
			this.destVar = destVar;
			this.operation = operation;
		}
		public override void Visit (StepVisitor v) {
			v.ComputationStep(a, operation, b, destVar);
		}
		
		public override string ToString ()
		{
			return "(" + destVar + " := " + a + " " + operation + " " + b + ")";
		}
	}
	
	public class UnOpComputationStep : SimpleStep {
		public readonly Operand a;
		public readonly Operand b;
		public readonly VariableDecl destVar;
		public readonly UnOp operation;
		
		public UnOpComputationStep(UnOp operation, Operand a, VariableDecl destVar) {
			this.a = a;
			this.destVar = destVar;
			this.operation = operation;
		}
		public override void Visit (StepVisitor v) {
			v.UnOpComputationStep(operation, a, destVar);
		}
		
		/// <summary>
		/// Prints the operator before its single operand, as (dest := op a).
		/// </summary>
		public override string ToString ()
		{
			return "(" + destVar + " := " + operation + " " + a + ")";
		}
	}
	
	/// <summary>
	/// The constructor checks the actual arguments against subroutine.FormalParameters, so an
	/// incompatible call throws InternalCompilerException when the step is created rather than when
	/// it is visited.
	/// </summary>
	public class CallSubroutine : SimpleStep {
		public readonly InstantiatedSubroutine subroutine;
		public readonly Operand[] parameters;
		public CallSubroutine(InstantiatedSubroutine subroutine, params Operand[] parameters) {
			this.subroutine = subroutine;
			this.parameters = parameters;
			VerifyParameterCompatibility(subroutine.FormalParameters, parameters);
		}

		/// <summary>
		/// The counts must match first: 2 formals and 3 actuals fail with the text 2/3. Then each
		/// pair is checked in order, and the first failure throws with its zero-based index.
		/// </summary>
		private void VerifyParameterCompatibility(SubroutineParameter[] formals, Operand[] actuals)
		{
			int len_formals = formals.Length;
			int len_actuals = actuals.Length;
			if(len_formals != len_actuals) {
				throw new InternalCompilerException("Subroutine call: wrong number of parameters: " + len_formals + "/" + len_actuals);
			}
			for(int i = 0; i < len_formals; i++) {
				string errText;
				if(!ParameterIsCompatible(formals[i], actuals[i], out errText)) {
					throw new InternalCompilerException("Subroutine call: parameter #" + i + " is incompatible: " + errText);
				}
			}
		}
		
		/// <summary>
		/// An out parameter needs a VariableDecl. A VariableDecl must have exactly the formal's
		/// type, an IntConstant is accepted for any formal type except FLOAT, and any other operand
		/// is rejected. For example, an IntConstant passed to a FLOAT formal fails, while a FLOAT
		/// VariableDecl passed to it succeeds.
		/// </summary>
		private bool ParameterIsCompatible(SubroutineParameter formal, Operand actual, out string errText) {
			// Language limitation: out-parameters must be variables.
			if(formal.isOutParameter) {
				if(actual is VariableDecl) {
					// fine.
				} else {
					errText = "using non-variable for out parameter";
					return false;
				}
			}
			// Out parameters that passed the first check also reach this type test.
			if(actual is VariableDecl) {
				VariableDecl actualVarDecl = actual as VariableDecl;
				if(actualVarDecl.type == formal.type) {
					errText = null;
					return true;
				} else {
					errText = "using variable of wrong type.";
					return false;
				}
			} else if(actual is IntConstant) {
				if(formal.type != DataType.FLOAT) {
					errText = null;
					return true;
				} else {
					errText = "using literal of wrong type";
					return false;
				}
			} else {
				errText = "using literal of wrong type";
				return false;
			}
		}
		public override void Visit (StepVisitor v)
		{
			v.CallSubroutine(subroutine, parameters);
		}
		
		/// <summary>
		/// Prints only the template name and leaves out the arguments.
		/// </summary>
		public override string ToString ()
		{
			return "CallSubroutine \"" + subroutine.template.name + "\"(...)";
		}
	}
	
	public class ReturnFromSubroutine : SimpleStep {
		public ReturnFromSubroutine() {}
		public override void Visit (StepVisitor v)
		{
			v.ReturnFromSubroutine();
		}

	}
	
	/// <summary>
	/// The initial values are given as ints and passed, together with the element type and the
	/// destination, straight to the visitor.
	/// </summary>
	public class CreateInitializedArray : SimpleStep {
		public readonly DataType type;
		public readonly int[] values;
		public readonly VariableDecl destVar;
		public CreateInitializedArray(DataType type, VariableDecl destVar, params int[] values) {
			this.type = type;
			this.values = values;
			this.destVar = destVar;
		}
		public override void Visit (StepVisitor v) {
			v.CreateInitializedArray(type, values, destVar);
		}

	}
	
	public class ArrayLookup : SimpleStep {
		public readonly VariableDecl handleVar;
		public readonly VariableDecl indexVar;
		public readonly VariableDecl destVar;
		public ArrayLookup(VariableDecl handleVar, VariableDecl indexVar, VariableDecl destVar) {
			this.handleVar = handleVar;
			this.indexVar = indexVar;
			this.destVar = destVar;
		}
		public override void Visit (StepVisitor v) {
			v.ArrayLookup(handleVar, indexVar, destVar);
		}

	}
	
	/// <summary>
	/// Base of the single-port motor steps; the visitor receives this port first, followed by the
	/// step's own values.
	/// </summary>
	public abstract class AbstractOutputStep : SimpleStep {
		public readonly OutputPort port;
		public AbstractOutputStep(OutputPort port) {
			this.port = port;
		}
	}
	
	public class SetOutputOn : AbstractOutputStep {
		public readonly double power;
		public SetOutputOn(OutputPort port, double power) : base(port) {
			this.power = power;
		}
		public override void Visit (StepVisitor v) {
			v.SetOutputOn(port, power);
		}
	}
	
	public class SetOutputOff : AbstractOutputStep {
		public readonly bool brake;
		public SetOutputOff(OutputPort port, bool brake) : base(port) {
			this.brake = brake;
		}
		public override void Visit (StepVisitor v) {
			v.SetOutputOff(port, brake);
		}
	}
	
	/// <summary>
	/// The time and degree variants carry a brake flag as well as power, while SetOutputOn has no
	/// brake flag and SetOutputOff has only the flag.
	/// </summary>
	public class SetOutputTimeSpeed : AbstractOutputStep {
		public readonly double power;
		public readonly double seconds;
		public readonly bool brake;
		
		public SetOutputTimeSpeed(OutputPort port, double power, double seconds, bool brake) : base(port) {
			this.power = power;
			this.seconds = seconds;
			this.brake = brake;
		}
		public override void Visit (StepVisitor v) {
			v.SetOutputTimeSpeed(port, power, seconds, brake);
		}
	}

	public class SetOutputDegreesSpeed : AbstractOutputStep {
		public readonly double power;
		public readonly double degrees;
		public readonly bool brake;
		
		public SetOutputDegreesSpeed(OutputPort port, double power, double degrees, bool brake) : base(port) {
			this.power = power;
			this.degrees = degrees;
			this.brake = brake;
		}
		public override void Visit (StepVisitor v) {
			v.SetOutputDegreesSpeed(port, power, degrees, brake);
		}
	}
	
	public class WaitForOutputIdle : AbstractOutputStep {
		public WaitForOutputIdle(OutputPort port) : base(port) {}
		public override void Visit (StepVisitor v) {
			v.WaitForOutputIdle(port);
		}
	}
	
	/// <summary>
	/// Declared before its base class AbstractDualOutputStep, which C# allows; like the synced
	/// steps, it forwards both ports in order.
	/// </summary>
	public class WaitForOutputsIdle : AbstractDualOutputStep {
		public WaitForOutputsIdle(OutputPort port1, OutputPort port2) : base(port1, port2) { }

		public override void Visit (StepVisitor v) {
			v.WaitForOutputsIdle(port1, port2);
		}
	}
	
	public abstract class AbstractDualOutputStep : SimpleStep {
		public readonly OutputPort port1;
		public readonly OutputPort port2;
		public AbstractDualOutputStep(OutputPort port1, OutputPort port2) {
			this.port1 = port1;
			this.port2 = port2;
		}
	}
	
	/// <summary>
	/// Synced steps drive two ports together, and differenceRatio is forwarded as given alongside
	/// power.
	/// </summary>
	public class SetSyncedOutputsOn : AbstractDualOutputStep {
		public readonly double power;
		public readonly double differenceRatio;
		public SetSyncedOutputsOn(OutputPort port1, OutputPort port2, double power, double differenceRatio) : base(port1, port2) {
			this.power = power;
			this.differenceRatio = differenceRatio;
		}
		public override void Visit (StepVisitor v) {
			v.SetSyncedOutputsOn(port1, port2, power, differenceRatio);
		}
	}
	
	public class SetSyncedOutputsOff : AbstractDualOutputStep {
		public readonly bool brake;
		public SetSyncedOutputsOff(OutputPort port1, OutputPort port2, bool brake) : base(port1, port2) {
			this.brake = brake;
		}
		public override void Visit (StepVisitor v) { 
			v.SetSyncedOutputsOff(port1, port2, brake);
		}
	}
	
	public class SetSyncedOutputsTimeSpeed : AbstractDualOutputStep {
		public readonly double power;
		public readonly double differenceRatio;
		public readonly double seconds;
		public readonly bool brake;
		
		public SetSyncedOutputsTimeSpeed(OutputPort port1, OutputPort port2, double power, double differenceRatio, double seconds, bool brake) :
			base(port1, port2) {
			this.power = power;
			this.differenceRatio = differenceRatio;
			this.seconds = seconds;
			this.brake = brake;
		}
		public override void Visit (StepVisitor v) {
			v.SetSyncedOutputsTimeSpeed(port1, port2, power, differenceRatio, seconds, brake);
		}
	}

	public class SetSyncedOutputsDegreesSpeed : AbstractDualOutputStep {
		public readonly double power;
		public readonly double differenceRatio;
		public readonly double degrees;
		public readonly bool brake;
		
		public SetSyncedOutputsDegreesSpeed(OutputPort port1, OutputPort port2, double power, double differenceRatio, double degrees, bool brake) :
			base(port1, port2) {
			this.power = power;
			this.differenceRatio = differenceRatio;
			this.degrees = degrees;
			this.brake = brake;
		}
		public override void Visit (StepVisitor v) {
			v.SetSyncedOutputsDegreesSpeed(port1, port2, power, differenceRatio, degrees, brake);
		}
	}

	public abstract class AbstractInputStep : SimpleStep {
		public readonly InputPort port;
		public AbstractInputStep(InputPort port) {
			this.port = port;
		}
	}
	
	/// <summary>
	/// Pairs a SensorReader with a destination variable; the port comes from the base class.
	/// </summary>
	public class ReadSensor : AbstractInputStep {
		public readonly SensorReader sensor;
		public readonly VariableDecl destVar;
		public ReadSensor(InputPort port, SensorReader sensor, VariableDecl destVar) : base(port) {
			this.sensor = sensor;
			this.destVar = destVar;
		}
		public override void Visit(StepVisitor v) {
			v.ReadSensor(port, sensor, destVar);
		}
	}
	
	/// <summary>
	/// Reads a sensor through an OutputPort, so it derives from AbstractOutputStep instead of
	/// AbstractInputStep.
	/// </summary>
	public class ReadOutputSensor : AbstractOutputStep {
		public readonly SensorReader sensor;
		public readonly VariableDecl destVar;
		
		public ReadOutputSensor(OutputPort port, SensorReader sensor, VariableDecl destVar) : base(port) {
			this.sensor = sensor;
			this.destVar = destVar;
		}

		public override void Visit (StepVisitor v)
		{
			v.ReadOutputSensor(port, sensor, destVar);
		}
	}
	
	public class GetAndClearChanges : AbstractInputStep {
		public readonly VariableDecl destVar;
		public GetAndClearChanges(InputPort port, VariableDecl destVar) : base(port) {
			this.destVar = destVar;
		}

		public override void Visit (StepVisitor v)
		{
			v.GetAndClearChanges(port, destVar);
		}
	}
	
	/// <summary>
	/// The pressed and bumped reads differ only in the visitor method they call; the button number
	/// is an Operand, so it can be a constant or a variable.
	/// </summary>
	public class ReadButtonPressed : SimpleStep {
		public readonly Operand buttonNr;
		public readonly VariableDecl destVar;
		public ReadButtonPressed(Operand buttonNr, VariableDecl destVar) {
			this.buttonNr = buttonNr;
			this.destVar = destVar;
		}
		public override void Visit (StepVisitor v) {
			v.ReadButtonPressed(buttonNr, destVar);
		}

	}

	public class ReadButtonBumped : SimpleStep {
		public readonly Operand buttonNr;
		public readonly VariableDecl destVar;
		public ReadButtonBumped(Operand buttonNr, VariableDecl destVar) {
			this.buttonNr = buttonNr;
			this.destVar = destVar;
		}
		public override void Visit (StepVisitor v) {
			v.ReadButtonBumped(buttonNr, destVar);
		}

	}
	
	/// <summary>
	/// Visit passes a null ID, which lets visitors tell an unnamed fork apart from a NamedForkStep,
	/// whose override passes its ID.
	/// </summary>
	public class ForkStep : SimpleStep {
		public readonly Sequence forkee;
		public ForkStep(Sequence forkee) {
			this.forkee = forkee;
		}

		public override string ToString ()
		{
			return this.GetType().Name + "(" + forkee + ")";
		}

		
		public override void Visit (StepVisitor v)
		{	
			v.ForkStep(forkee, null);
		}
	}
	
	public class NamedForkStep : ForkStep {
		public readonly string ID;
 		public NamedForkStep(string id, Sequence forkee) : base(forkee) { 
			ID = id;
		}

 		public override void Visit(StepVisitor v)
		{
			v.ForkStep(forkee, ID);
		}
	}
	
	/// <summary>
	/// Starts at 0 and changes only through IncrementTriggerCount, by one per call; the count can
	/// be read but not reset.
	/// </summary>
	public class SyncObject {
		int triggerCount;
		public SyncObject() {
		}
	
		public int TriggerCount {
			get {
				return triggerCount;
			}
		}
		public void IncrementTriggerCount() {
			triggerCount++;
		}
	}
	
	/// <summary>
	/// Holds a reference to a SyncObject, so several trigger steps can point at one shared object;
	/// ToString uses that object's default ToString, since SyncObject does not override it.
	/// </summary>
	public class SyncTriggerStep : SimpleStep {
		public readonly SyncObject syncee;
		public SyncTriggerStep(SyncObject syncee) {
			this.syncee = syncee;
		}

		public override string ToString ()
		{
			return this.GetType().Name + "(" + syncee + ")";
		}

		public override void Visit(StepVisitor v)
		{
			v.SyncTriggerStep(syncee);
		}
	}

}
