/*
 * Generates translation steps that read a sensor or brick-button value into a freshly allocated
 * integer variable for event and comparison code. Each reader's Read allocates that output
 * variable in the caller's scope and returns a single step for the caller to insert: either a
 * scope holding a step list, or a subroutine call. The tristate touch reader wraps the plain
 * discrete sensor read and adds bump detection after it. SensorExpansion only holds shared visitor
 * instances that choose a reader for analog or discrete sources, in comparison or change mode.
 */
using System;
using System.Collections.Generic;
using EV3Programs.Common;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Model1;
using EV3Programs.Compiler.Model3;
using EV3Programs.Compiler.SubroutineLibrary;
using EV3Programs.Representation;
using Operand = EV3Programs.Compiler.Model3.Operand;

namespace EV3Programs.Compiler.Translation {
	/// <summary>
	/// Abstract superclass of sensor expansions.
	/// </summary>
	public abstract class SensorExpansion {

		#region Analog sources

		/// <summary>
		/// Static shared instances, one per mode, so callers reuse the same visitor rather than
		/// constructing a new one for each source.
		/// </summary>
		internal static AnalogSourceVisitor<AnalogSourceReader> CALC_ANALOG_SOURCE_READER_FOR_COMPARISON = new AnalogSensorReaderForComparison();
		internal static AnalogSourceVisitor<AnalogSourceReader> CALC_ANALOG_SOURCE_READER_FOR_CHANGE = new AnalogSensorReaderForChange();

		#endregion

		#region Discrete sources

		internal static DiscreteSourceVisitor<DiscreteSourceReader> CALC_DISCRETE_SOURCE_READER_FOR_COMPARISON = new CalcDiscreteSourceReaderForComparison();
		internal static DiscreteSourceVisitor<DiscreteSourceReader> CALC_DISCRETE_SOURCE_READER_FOR_CHANGE = new CalcDiscreteSourceReaderForChange();


		#endregion
	}

	internal class DiscreteSensorSourceReader : DiscreteSourceReader {
		internal readonly SensorReader sensor;
		internal readonly InputPort port;

		public DiscreteSensorSourceReader(SensorReader sensor, InputPort port) {
			this.sensor = sensor;
			this.port = port;
		}

		/// <summary>
		/// Marks the port as used, reads the sensor into a temporary of the sensor's own data type,
		/// then converts it into the INT32 output. The temporary lives in the returned scope, while
		/// the output lives in the caller's varScope so it is still visible after the step ends.
		/// </summary>
		public override SimpleStep Read(VariableScope varScope, out VariableDecl readingIntVar, SETranslationContext ctx) {
			ctx.AddUsedInputPort(port);

			readingIntVar = varScope.Allocate(DataType.INT32, "sensor_reading_int");
			List<SimpleStep> steps = new List<SimpleStep>();
			VariableScope result = new VariableScope(new CompositeStep(steps));
			VariableDecl readingFloatVar = result.Allocate(sensor.readingDataType, "sensor_reading_float");

			steps.Add(new ReadSensor(port, sensor, readingFloatVar));
			steps.Add(new ConversionStep(readingFloatVar, readingIntVar));

			return result;
		}
	}

	internal class TristateTouchSensorSourceReader : DiscreteSensorSourceReader {
		public TristateTouchSensorSourceReader(InputPort port) : base(CalcDiscreteSourceReader.TOUCH_SENSOR, port) {
		}

		/// <summary>
		/// Worked cases: reading 1 jumps straight out and keeps 1. Reading 0 with no recorded
		/// change jumps out and keeps 0. Reading 0 with a change overwrites the output with 2.
		/// </summary>
		public override SimpleStep Read(VariableScope varScope, out VariableDecl readingIntVar, SETranslationContext ctx) {
			// when used as an event detector, the touch sensor's event signal level depends
			// on the kind of event we're interested in: pressed or bumped.
			// if pressed, the value returned by the sensor; if bumped, 2.

			List<SimpleStep> steps1 = new List<SimpleStep>(2);
			VariableScope result = new VariableScope(new CompositeStep(steps1));

			// The base read must come first, because the checks below depend on readingIntVar
			// being assigned.
			steps1.Add(base.Read(varScope, out readingIntVar, ctx));

			List<SimpleStep> steps2 = new List<SimpleStep>(2);
			ForthJumpScope outerScope = new ForthJumpScope(new CompositeStep(steps2));
			steps1.Add(outerScope);

			// if the reading is nonzero there's no point in even looking for bumps
			steps2.Add(new JumpOnComparisonStep(readingIntVar, Comparison.NotEqual, new IntConstant(0), readingIntVar.type, false, outerScope));

			VariableDecl bumpedVar = result.Allocate(DataType.INT8, "bumped");
			// Fetches the port's change count into bumpedVar; a zero count means nothing happened,
			// so the output stays 0.
			steps2.Add(new GetAndClearChanges(port, bumpedVar));
			steps2.Add(new JumpOnComparisonStep(bumpedVar, Comparison.Equal, new IntConstant(0), bumpedVar.type, false, outerScope));

			steps2.Add(new AssignmentStep(new IntConstant(2), readingIntVar));

			return result;
		}
	}

	internal class PressedBrickButtonSourceReader : DiscreteSourceReader {
		public override SimpleStep Read(VariableScope varScope, out VariableDecl readingIntVar, SETranslationContext ctx) {
			readingIntVar = varScope.Allocate(DataType.INT8, "pressedButton");

			// The subroutine is instantiated through the global context, and the call writes its
			// result into readingIntVar, passed as its only operand.
			InstantiatedSubroutine subInst = ctx.globalContext.InstantiateSubroutine(SubroutineLibrary.SubroutineLibrary.ReadFirstPressedBrickButton);
			return new CallSubroutine(subInst, new Operand[] { readingIntVar });
		}
	}

	internal class BrickButtonsCheckSourceReader : DiscreteSourceReader {
		private readonly uint buttonSet;
		private readonly ButtonCheckType check;

		public BrickButtonsCheckSourceReader(uint buttonSet, ButtonCheckType check) {
			this.buttonSet = buttonSet;
			this.check = check;
		}

		/// <summary>
		/// Picks the library subroutine that matches the check kind and calls it with the button
		/// mask as the first operand and the output variable second. Any other check value throws
		/// before anything is instantiated.
		/// </summary>
		public override SimpleStep Read(VariableScope varScope, out VariableDecl readingIntVar, SETranslationContext ctx) {
			readingIntVar = varScope.Allocate(DataType.INT8, "pressedButton");

			Model3InstatiableSubroutine sub;
			switch (check) {
				case ButtonCheckType.Released:
					sub = SubroutineLibrary.SubroutineLibrary.CheckReleasedButtonsInMask;
					break;
				case ButtonCheckType.Pressed:
					sub = SubroutineLibrary.SubroutineLibrary.CheckPressedButtonsInMask;
					break;
				case ButtonCheckType.Bumped:
					sub = SubroutineLibrary.SubroutineLibrary.CheckBumpedButtonsInMask;
					break;
				default:
					throw new ArgumentException("check");
			}

			InstantiatedSubroutine subInst = ctx.globalContext.InstantiateSubroutine(sub);
			return new CallSubroutine(subInst, new Operand[] { new IntConstant((int)buttonSet), readingIntVar });
		}
	}
}
