/*
 * Defines the node types of a step tree. Each step stores its inputs in readonly fields set by its
 * constructor, and its Visit method calls the StepVisitor method of the same name, so a visitor
 * walks the tree by double dispatch. A composite step holds a list of steps run one after another.
 * Scope steps wrap a single body in a context such as variables, ports, forking or a jump label,
 * and jump steps name such a labeling scope as their target. VariableScope creates the variable
 * declarations that operands refer to, SensorReader fixes its data type from its reading method,
 * and InstantiatedSubroutine pairs a template with its built step.
 */
using EV3Programs.Common;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Subroutines;
using EV3Programs.Representation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EV3Programs.Compiler.Model3
{
	public class SyncWaitStep : SimpleStep
	{
		public readonly SyncObject syncee;

		public SyncWaitStep(SyncObject syncee)
		{
			this.syncee = syncee;
		}

		public override string ToString()
		{
			// Uses the runtime type name, so the text is the step class name followed by the sync
			// object in parentheses.
			return GetType().Name + "(" + syncee + ")";
		}

		override public void Visit(StepVisitor v)
		{
			v.SyncWaitStep(syncee);
		}
	}
	public class PlayToneForDuration : SimpleStep
	{
		/// <summary>
		/// An Operand rather than a number, so the frequency can be an IntConstant or a
		/// VariableDecl, for example the destination variable of a ConvertNoteToFrequency step.
		/// </summary>
		public readonly Operand frequency;
		public readonly float volume;
		/// <summary>
		/// The duration in seconds is passed to the visitor exactly as given.
		/// </summary>
		public readonly float seconds;

		public PlayToneForDuration(Operand frequency, float volume, float seconds)
		{
			this.frequency = frequency;
			this.volume = volume;
			this.seconds = seconds;
		}

		override public void Visit(StepVisitor v)
		{
			v.PlayToneForDuration(frequency, volume, seconds);
		}
	}

	/// <summary>
	/// Has the same fields as PlayToneForDuration minus the duration, so the step alone records no
	/// point at which the tone ends.
	/// </summary>
	public class PlayToneIndefinitely : SimpleStep
	{
		public readonly Operand frequency;
		public readonly float volume;

		public PlayToneIndefinitely(Operand frequency, float volume)
		{
			this.frequency = frequency;
			this.volume = volume;
		}

		override public void Visit(StepVisitor v)
		{
			v.PlayToneIndefinitely(frequency, volume);
		}
	}

	public class PlaySoundFile : SimpleStep
	{
		public readonly string fileName;
		public readonly float volume;
		/// <summary>
		/// Passed through to the visitor together with the file name and volume.
		/// </summary>
		public readonly bool repeat;

		public PlaySoundFile(string fileName, float volume, bool repeat)
		{
			this.fileName = fileName;
			this.volume = volume;
			this.repeat = repeat;
		}

		override public void Visit(StepVisitor v)
		{
			v.PlaySoundFile(fileName, volume, repeat);
		}
	}

	/// <summary>
	/// Carries no data; the only meaning of this step is which visitor method its Visit calls.
	/// </summary>
	public class WaitForSoundDone : SimpleStep
	{
		public WaitForSoundDone()
        {
        }

		override public void Visit(StepVisitor v)
		{
			v.WaitForSoundDone();
		}
	}

	public class StopSound : SimpleStep
	{
		public StopSound()
        {
        }

		override public void Visit(StepVisitor v)
		{
			v.StopSound();
		}
	}

	public class ConvertNoteToFrequency : SimpleStep
	{
		public readonly string noteName;
		/// <summary>
		/// This step only records the note name and the destination variable, and computes nothing
		/// itself.
		/// </summary>
		public readonly VariableDecl destVar;

		public ConvertNoteToFrequency(string noteName, VariableDecl destVar)
		{
			this.noteName = noteName;
			this.destVar = destVar;
		}

		override public void Visit(StepVisitor v)
		{
			v.ConvertNoteToFrequency(noteName, destVar);
		}
	}


	public class SetBrickLightPattern : SimpleStep
	{
		public readonly BrickLEDColor color;
		public readonly BrickLEDPattern pattern;

		public SetBrickLightPattern(BrickLEDColor color, BrickLEDPattern pattern)
		{
			this.color = color;
			this.pattern = pattern;
		}

		override public void Visit(StepVisitor v)
		{
			v.SetBrickLightPattern(color, pattern);
		}
	}

	public class ClearDisplay : SimpleStep
	{
		public ClearDisplay()
        {
        }

		override public void Visit(StepVisitor v)
		{
			v.ClearDisplay();
		}
	}

	public class UpdateDisplay : SimpleStep
	{
		public UpdateDisplay()
        {
        }

		override public void Visit(StepVisitor v)
		{
			v.UpdateDisplay();
		}
	}

	public class SelectFont : SimpleStep
	{
		public readonly FontID font;

		public SelectFont(FontID font)
		{
			this.font = font;
		}

		override public void Visit(StepVisitor v)
		{
			v.SelectFont(font);
		}
	}

	public class DrawPoint : SimpleStep
	{
		public readonly int x;
		public readonly int y;
		public readonly bool reverse;

		public DrawPoint(int x, int y, bool reverse)
		{
			this.x = x;
			this.y = y;
			this.reverse = reverse;
		}

		override public void Visit(StepVisitor v)
		{
			v.DrawPoint(x, y, reverse);
		}
	}

	public class DrawLine : SimpleStep
	{
		public readonly int x1;
		public readonly int y1;
		public readonly int x2;
		public readonly int y2;
		public readonly bool reverse;

		public DrawLine(int x1, int y1, int x2, int y2, bool reverse)
		{
			this.x1 = x1;
			this.y1 = y1;
			this.x2 = x2;
			this.y2 = y2;
			this.reverse = reverse;
		}

		override public void Visit(StepVisitor v)
		{
			v.DrawLine(x1, y1, x2, y2, reverse);
		}
	}

	public class DrawRectangle : SimpleStep
	{
		public readonly int x;
		public readonly int y;
		/// <summary>
		/// Width and height, not a second corner as in DrawLine.
		/// </summary>
		public readonly int w;
		public readonly int h;
		public readonly bool fill;
		public readonly bool reverse;

		public DrawRectangle(int x, int y, int w, int h, bool fill, bool reverse)
		{
			this.x = x;
			this.y = y;
			this.w = w;
			this.h = h;
			this.fill = fill;
			this.reverse = reverse;
		}

		override public void Visit(StepVisitor v)
		{
			v.DrawRectangle(x, y, w, h, fill, reverse);
		}
	}

	public class DrawCircle : SimpleStep
	{
		public readonly int x;
		public readonly int y;
		/// <summary>
		/// Radius, with x and y as the centre argument pair passed to the visitor.
		/// </summary>
		public readonly int r;
		public readonly bool fill;
		public readonly bool reverse;

		public DrawCircle(int x, int y, int r, bool fill, bool reverse)
		{
			this.x = x;
			this.y = y;
			this.r = r;
			this.fill = fill;
			this.reverse = reverse;
		}

		override public void Visit(StepVisitor v)
		{
			v.DrawCircle(x, y, r, fill, reverse);
		}
	}

	public class DrawText : SimpleStep
	{
		public readonly string text;
		public readonly int x;
		public readonly int y;
		public readonly bool reverse;

		public DrawText(string text, int x, int y, bool reverse)
		{
			this.text = text;
			this.x = x;
			this.y = y;
			this.reverse = reverse;
		}

		override public void Visit(StepVisitor v)
		{
			v.DrawText(text, x, y, reverse);
		}
	}

	public class DrawImage : SimpleStep
	{
		public readonly string fileName;
		public readonly int x;
		public readonly int y;
		public readonly bool reverse;

		public DrawImage(string fileName, int x, int y, bool reverse)
		{
			this.fileName = fileName;
			this.x = x;
			this.y = y;
			this.reverse = reverse;
		}

		override public void Visit(StepVisitor v)
		{
			v.DrawImage(fileName, x, y, reverse);
		}
	}

	public class TimerWaitStep : SimpleStep
	{
		/// <summary>
		/// Stored as a double, unlike the float durations of the sound steps.
		/// </summary>
		public readonly double seconds;

		public TimerWaitStep(double seconds)
		{
			this.seconds = seconds;
		}

		override public void Visit(StepVisitor v)
		{
			v.TimerWaitStep(seconds);
		}
	}

	public class YieldStep : SimpleStep
	{
		public YieldStep()
		{
		}

		override public void Visit(StepVisitor v)
		{
			v.YieldStep();
		}
	}

	public class ReadTimerStep : SimpleStep
	{
		public readonly VariableDecl timerVar;

		public ReadTimerStep(VariableDecl timerVar)
		{
			this.timerVar = timerVar;
		}

		override public void Visit(StepVisitor v)
		{
			v.ReadTimerStep(timerVar);
		}

		public override string ToString() 
		{
			// Adds the timer variable in parentheses after whatever the base class prints.
			return base.ToString() + "(" + timerVar + ")";
		}
	}

	/// <summary>
	/// Base class of the jumps: every jump holds the labeling scope object it targets rather than a
	/// label number.
	/// </summary>
	public abstract class JumpStep : SimpleStep
	{
		public readonly LabelingScope target;

		public JumpStep(LabelingScope target)
		{
			this.target = target;
		}
	}

	public class UnconditionalJumpStep : JumpStep
	{
		public UnconditionalJumpStep(LabelingScope target) : base(target)
		{
		}

		override public void Visit(StepVisitor v)
		{
			v.UnconditionalJumpStep(target);
		}

		public override string ToString()
		{
			// The label number is the target's hash code, the same number BackJumpScope and
			// ForthJumpScope print after lbl_, so a printed jump can be matched to its scope.
			return GetType().Name + "(lbl_" + target.GetHashCode() + ")";
		}
	}

	// If the comparison is true, perform the jump, otherwise go to next step.
	public class JumpOnComparisonStep : JumpStep
	{
		public readonly Operand a;
		public readonly Operand b;
		public readonly Comparison relation;
		public readonly DataType datatype;
		/// <summary>
		/// Passed to the visitor with the operands, so the outcome of a comparison involving NaN is
		/// chosen per step.
		/// </summary>
		public readonly bool jumpOnNaN;

		/// <summary>
		/// The arguments follow the order a, relation, b, as the comparison reads, not the order in
		/// which the fields are declared.
		/// </summary>
		public JumpOnComparisonStep(Operand a, Comparison relation, Operand b, DataType datatype, bool jumpOnNaN, LabelingScope target) : base(target)
		{
			this.a = a;
			this.b = b;
			this.relation = relation;
			this.datatype = datatype;
			this.jumpOnNaN = jumpOnNaN;
		}

		override public void Visit(StepVisitor v)
		{
			v.JumpOnComparisonStep(a, relation, b, datatype, jumpOnNaN, target);
		}

		public override string ToString()
		{
			// Prints the target as its bare hash code, without the lbl_ prefix used by
			// UnconditionalJumpStep.
			return GetType().Name + "(" + a + " " + relation + " " + b + ", " + target.GetHashCode() + ")";
		}
	}

	// steps -- evaluates the steps in the list, one after the other.
	public class CompositeStep : SimpleStep
	{
		public readonly List<SimpleStep> steps;

		/// <summary>
		/// Stores the caller's list itself, not a copy, so in-place edits show through this step,
		/// such as Model3Optimizer replacing entries with Nop.
		/// </summary>
		public CompositeStep(List<SimpleStep> steps)
		{
			this.steps = steps;
		}

		/// <summary>
		/// Copies the arguments into a new list that this step alone holds.
		/// </summary>
		public CompositeStep(params SimpleStep[] steps)
		{
			this.steps = new List<SimpleStep>(steps);
		}

		public override string ToString()
		{
			return "{" + CompilerUtils.Join<SimpleStep>("; ", steps) + "}";
		}

		override public void Visit(StepVisitor v)
		{
			v.CompositeStep(steps);
		}
	}

	public abstract class ScopeStep : SimpleStep
	{
		public readonly SimpleStep body;

		public ScopeStep(SimpleStep body)
        {
			this.body = body;
        }

		public override string ToString()
		{
			// Prints the class name and the body's text in braces; subclasses with ports or labels
			// override this to add them.
			return GetType().Name + " {" + body + "}";
		}
	}

	public class VariableScope : ScopeStep
	{
		/// <summary>
		/// Filled only through Allocate, and handed to the visitor as the same list object.
		/// </summary>
		readonly List<VariableDecl> decls = new List<VariableDecl>();

		public VariableScope(SimpleStep body) : base(body)
        {
        }

		override public void Visit(StepVisitor v)
		{
			v.VariableScope(decls, body);
		}

		/// <summary>
		/// Every call adds a new declaration, even for a name already used, so two calls with "x"
		/// give two distinct variables bound to this scope.
		/// </summary>
		public VariableDecl Allocate(DataType type, string name)
        {
			var d = new VariableDecl(this, type, name);
			decls.Add(d);
			return d;
		}
	}

	/// <summary>
	/// Empty base for the values a step can read; in this file IntConstant and VariableDecl derive
	/// from it.
	/// </summary>
	public abstract class Operand { }

	// variable declaration
	public class VariableDecl : Operand
	{
		/// <summary>
		/// Back-reference to the scope that allocated this variable.
		/// </summary>
		public readonly VariableScope scope;
		public readonly DataType type;
		public readonly string name;

		/// <summary>
		/// Internal, so within this assembly declarations are meant to come from
		/// VariableScope.Allocate, which also registers them.
		/// </summary>
		internal VariableDecl(VariableScope scope, DataType type, string name)
		{
			this.scope = scope;
			this.type = type;
			this.name = name;
		}

		public override string ToString()
		{
			// The hash code suffix tells apart variables that share a name, for example two named
			// "x".
			return "var:" + name + "_" + GetHashCode();
		}
	}

	// constant: just a reading of some datum.
	public class IntConstant : Operand
	{
		public readonly int value;

		public IntConstant(int value)
		{
			this.value = value;
		}

		public override string ToString()
		{
			// Concatenating with the empty string turns the int into its decimal text.
			return "" + value;
		}
	}

	// TracingScope (for Trace debugging expressions)
	public class TracingScope : ScopeStep
	{
		public TracingScope(SimpleStep body) : base(body)
		{
		}

		override public void Visit(StepVisitor v)
		{
			v.TracingScope(body);
		}
	}

	public class ForkJoinScope : ScopeStep
	{
		public ForkJoinScope(SimpleStep body) : base(body)
		{
		}

		override public void Visit(StepVisitor v)
		{
			v.ForkJoinScope(body);
		}
	}

	public class ForkOnlyScope : ScopeStep
	{
		public ForkOnlyScope(SimpleStep body) : base(body)
		{
		}

		override public void Visit(StepVisitor v)
		{
			v.ForkOnlyScope(body);
		}
	}

	public class OutputPortMappingScope : ScopeStep
	{
		public readonly OutputPort port1;
		/// <summary>
		/// Null when the scope maps a single port.
		/// </summary>
		public readonly OutputPort? port2;

		public OutputPortMappingScope(OutputPort port, SimpleStep body) : base(body)
		{
			this.port1 = port;
			this.port2 = default(OutputPort?);
		}

		public OutputPortMappingScope(OutputPort port1, OutputPort? port2, SimpleStep body) : base(body)
		{
			this.port1 = port1;
			this.port2 = port2;
		}

		public override string ToString()
		{
			// A null port2 prints as empty text, giving "(port,) {...}" for a single-port scope.
			return GetType().Name + "(" + port1 + "," + port2 + ") {" + body + "}";
		}

		override public void Visit(StepVisitor v)
		{
			v.OutputPortMappingScope(port1, port2, body);
		}
	}

	public class InputPortMappingScope : ScopeStep
	{
		public readonly InputPort port;

		public InputPortMappingScope(InputPort port, SimpleStep body) : base(body)
		{
			this.port = port;
		}

		public override string ToString()
		{
			return GetType().Name + "(" + port + ") {" + body + "}";
		}

		override public void Visit(StepVisitor v)
		{
			v.InputPortMappingScope(port, body);
		}
	}

	// A scope that contains a possible target for a jump.
	public abstract class LabelingScope : ScopeStep
	{
		public LabelingScope(SimpleStep body) : base(body)
		{
		}
	}

	public class BackJumpScope : LabelingScope
	{
		public BackJumpScope(SimpleStep body) : base(body)
		{
		}

		override public void Visit(StepVisitor v)
		{
			v.BackJumpScope(this);
		}

		public override string ToString()
		{
			return GetType().Name + "(lbl_" + GetHashCode()+ ") {" + body + "}";
		}
	}

	public class ForthJumpScope : LabelingScope
	{
		public ForthJumpScope(SimpleStep body) : base(body)
		{
		}

		override public void Visit(StepVisitor v)
		{
			v.ForthJumpScope(this);
		}

		public override string ToString()
		{
			return GetType().Name + "(lbl_" + GetHashCode()+ ") {" + body + "}";
		}
	}

	public class SensorReader
	{
		public readonly int deviceMode;
		public readonly bool isOutputPort;
		public readonly SensorReadingMethod readingMethod;
		public readonly DataType readingDataType;
		public readonly int outputIndex;
		public readonly int nanIndex;

		/// <summary>
		/// Shorthand for output index 0 and no NaN index, which is marked by -1.
		/// </summary>
		public SensorReader(int deviceMode, SensorReadingMethod readingMethod) : this(deviceMode, readingMethod, 0, -1) { }

		public SensorReader(int deviceMode, SensorReadingMethod readingMethod, int outputIndex, int nanIndex = -1)
		{
			this.deviceMode = deviceMode;
			this.readingMethod = readingMethod;
			// Derived once here, so an unsupported reading method fails when the reader is
			// constructed rather than when it is used.
			this.readingDataType = DataTypeForReadingMethod(readingMethod);
			this.outputIndex = outputIndex;
			this.nanIndex = nanIndex;
		}

		public int DeviceMode()
		{
			return deviceMode;
		}

		public DataType ReadingDataType()
		{
			return readingDataType;
		}

		public static DataType DataTypeForReadingMethod(SensorReadingMethod met)
		{

			// SI readings map to FLOAT and PCT readings to INT8; any other value throws an
			// InternalCompilerException.
			switch (met)
			{
				case SensorReadingMethod.SI:
					return DataType.FLOAT;
				case SensorReadingMethod.PCT:
					return DataType.INT8;
				default:
					throw new InternalCompilerException("Invalid SensorReadingMethod:" + met);
			}
		}
	}

	public abstract class Model3InstatiableSubroutine : SubroutineBase
	{
		/// <summary>
		/// Produces the concrete step body for one use of the subroutine, given the caller's
		/// instantiation context.
		/// </summary>
		public abstract InstantiatedSubroutine Instantiate(ISubroutineInstantiationContext context);

		public Model3InstatiableSubroutine(string name, params SubroutineParameter[] formalParameters) : base(name, formalParameters) { }
	}

	public class InstantiatedSubroutine
	{
		public readonly Model3InstatiableSubroutine template;
		public readonly SimpleStep implementation;

		public InstantiatedSubroutine(Model3InstatiableSubroutine template, SimpleStep implementation)
		{
			this.template = template;
			this.implementation = implementation;
		}

		/// <summary>
		/// Read from the template on each access, so it always matches the template's parameters.
		/// </summary>
		public SubroutineParameter[] FormalParameters { get { return template.formalParameters; } }
	}

}
