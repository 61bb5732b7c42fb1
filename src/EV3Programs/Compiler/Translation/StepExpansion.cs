/*
 * Lowers a Model2 program into Model3 steps by walking each sequence chain and expanding
 * high-level steps into primitive ones. Translate allocates the global scope and a master sync
 * object, DoRootScope forks one named thread per start sequence, and DoSequence flattens a
 * sequence chain into trace, step and fork steps. SequenceContext is the Model2 visitor that
 * collects the expanded steps in emission order. Loops, ifs and switches build nested jump scopes
 * whose bodies are filled in after the scopes are created, and ConditionTranslater turns each
 * condition into init, decide and jump phases aimed at a given label. Every part shares one
 * GlobalContext, which is passed down to each nested sequence.
 */
using EV3Programs.Common;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Model1;
using EV3Programs.Compiler.Model2;
using EV3Programs.Compiler.Model3;
using EV3Programs.Representation;
using System.Collections.Generic;
using Program = EV3Programs.Compiler.Model3.Program;
using Sequence = EV3Programs.Compiler.Model3.Sequence;

namespace EV3Programs.Compiler.Translation
{
    /**
     * <summary>Translates from Model2 to Model3 by expanding complicated steps into their constituent steps.
     * </summary>
     * <p>
     * <b>Note</b>: Shadow trace. The start of a script first appears as a "shadow trace" effect, followed by a
     * wait until the trace becomes nonzero. See the use of WaitForTraceNonZeroStep for details.
     * </p>
     */
    public class StepExpansion
    {
        /// <summary>
        /// Sentinel empty sequence that DoSequence recognises by reference, not by content, and
        /// turns into a single YieldStep. WaitStep uses it as the body of a polling loop, so a
        /// fresh empty Model2.Sequence would not be treated the same way.
        /// </summary>
        private static Model2.Sequence YIELD_BODY = new Model2.Sequence(new List<StepWithID>(0), false);

        /// <summary>
        /// Builds the program as: reset, global initialization, a forward-jump scope that forks the
        /// start sequences unless singleStartMode is nonzero, and then a trigger and wait on the
        /// master sync object. The order matters, because BuildInitialization is called only after
        /// DoRootScope has expanded every step that might register globals.
        /// </summary>
        public static Program Translate(Model2.Program prg)
        {
            GlobalScope globalScope = new GlobalScope();
            // Global flag that the program-level jump tests; when it is nonzero, the forks of all
            // start sequences are skipped.
            VariableDecl singleStartModeVar = globalScope.Allocate(DataType.INT8, "singleStartMode");
            SyncObject masterSyncObj = new SyncObject();
            // This first increment accounts for the SyncTriggerStep that the main sequence itself
            // emits near the end of Translate. DoRootScope adds one more per start sequence, so
            // with two start sequences the trigger count ends at 3, matching the three
            // SyncTriggerSteps aimed at this object.
            masterSyncObj.IncrementTriggerCount();

            GlobalContext globalCtx = new GlobalContext(globalScope);

            Sequence body = DoRootScope(prg.startSeqs, globalCtx, masterSyncObj);

            List<SimpleStep> sequence = new List<SimpleStep>();
            sequence.Add(new ResetStep());
            sequence.Add(globalCtx.BuildInitialization());

            List<SimpleStep> loopBody = new List<SimpleStep>();
            ForthJumpScope looper = new ForthJumpScope(new CompositeStep(loopBody));
            // The jump targets looper, a ForthJumpScope, so taking it lands after looper's body
            // and passes over the forks added on the next line.
            loopBody.Add(new JumpOnComparisonStep(singleStartModeVar, EV3Programs.Representation.Comparison.NotEqual, new IntConstant(0), DataType.INT8, false, looper));
            loopBody.Add(body.body);
            sequence.Add(looper);
            // The main thread triggers its own share of the master object before waiting on it,
            // alongside the trigger each forked start sequence emits when it finishes.
            sequence.Add(new SyncTriggerStep(masterSyncObj));
            sequence.Add(new SyncWaitStep(masterSyncObj));

            return new Program(new Sequence(new CompositeStep(sequence)), globalScope, singleStartModeVar);
        }

        /// <summary>
        /// Handles the full toplevel scope, for which each start sequence is appropriately forked.
        /// </summary>
        private static Sequence DoRootScope(List<StartSequence> entrySeqs, GlobalContext globalCtx, SyncObject endingObj)
        {
            // The steps here are NamedForkSteps only; the start sequences' own steps are expanded
            // inside each fork body.
            SequenceContext ctx = new SequenceContext(globalCtx);
            foreach (StartSequence seq in entrySeqs)
            {
                // Each start sequence becomes its own fork body with its own fork-join and tracing
                // scope, and it is tagged with seq.StartID through NamedForkStep.
                SimpleStep body = DoSequenceWrappedBody(seq, globalCtx);
                // The trigger is appended after the wrapped body, so it fires only once that
                // sequence, including any forks it joins, has run to its end.
                body = new CompositeStep(body, new SyncTriggerStep(endingObj));
                // Incremented once per emitted trigger, so the count stays equal to the number of
                // SyncTriggerSteps aimed at endingObj.
                endingObj.IncrementTriggerCount();
                ctx.Emit(new NamedForkStep(seq.StartID, new Sequence(body)));
            }
            // The forks are grouped in a ForkOnlyScope rather than the ForkJoinScope used
            // elsewhere; their completion is tracked through the SyncTriggerStep each fork body
            // ends with.
            return new Sequence(new ForkOnlyScope(new CompositeStep(ctx.GetSteps())));
        }

        /// <summary>
        /// Handles an arbitrary sequence by wrapping it in a fork-join scope, and in a tracing scope if it
        /// contains any steps. This is used for both toplevel sequences and forked sequences.
        /// </summary>
        private static Sequence DoSequenceWrapped(Model2.Sequence seq, GlobalContext globalCtx)
        {
            // Used for successor branches that DoSequence forks, so each branch gets the same
            // fork-join and optional tracing wrapping as a start sequence.
            return new Sequence(DoSequenceWrappedBody(seq, globalCtx));
        }

        /// <summary>
        /// Wraps the flattened sequence in a ForkJoinScope in every case, and in a TracingScope
        /// only if at least one step was seen anywhere along the sequence chain. An empty sequence,
        /// or the YIELD_BODY sentinel, therefore gets a fork-join scope but no tracing scope.
        /// </summary>
        private static SimpleStep DoSequenceWrappedBody(Model2.Sequence seq, GlobalContext globalCtx)
        {
            bool anySteps;
            SimpleStep result = DoSequence(seq, globalCtx, out anySteps);
            result = new ForkJoinScope(result);
            if (anySteps)
            {
                result = new TracingScope(result);
            }
            return result;
        }

        /// <summary>
        /// Each sequence translates to a flat list of steps, but with embedded fork and trace steps.
        /// </summary>
        private static SimpleStep DoSequence(Model2.Sequence seq, GlobalContext globalCtx, out bool anySteps)
        {
            // Reference comparison: only the shared YIELD_BODY instance takes this path, reporting
            // no steps so the caller adds no tracing scope.
            if (object.ReferenceEquals(seq, YIELD_BODY))
            {
                anySteps = false;
                return new YieldStep();
            }

            SequenceContext ctx = new SequenceContext(globalCtx);
            anySteps = false;

            // Walks the chain of segments linked by naturalSuccessor and flattens them all into
            // one ctx. For each segment its steps come first, then one fork per successor branch,
            // so branches start only after the segment's own steps have been emitted.
            do
            {
                foreach (StepWithID step in seq.steps)
                {
                    // Set on every step seen, so one step in any segment of the chain is enough
                    // for the caller to add a tracing scope.
                    anySteps = true;
                    // Self-tracing steps get their ID assigned instead of a preceding TraceStep;
                    // every other step is preceded by a TraceStep carrying its ID.
                    if (step.step is StepWhichHandlesItsOwnTracing)
                    {
                        ((StepWhichHandlesItsOwnTracing)(step.step)).StepID = step.id;
                    }
                    else
                    {
                        ctx.Emit(new TraceStep(step.id));
                    }
                    // Dispatches to the matching visitor method below, which appends the expansion
                    // to ctx after the trace step just emitted.
                    ctx.DoStep(step.step);
                }

                foreach (Model2.Sequence nestedSeq in seq.successors)
                {
                    // Each successor branch is expanded recursively with the shared global context
                    // and forked as an independent Sequence.
                    Sequence nested = DoSequenceWrapped(nestedSeq, globalCtx);
                    ctx.Emit(new ForkStep(nested));
                }

                // A null natural successor ends the chain; a chain of three linked segments
                // produces their steps and forks in that order inside one CompositeStep.
                seq = seq.naturalSuccessor;
            } while (seq != null);

            return new CompositeStep(ctx.GetSteps());
        }

        // Tracking state while expanding Model2 into Model3
        private class SequenceContext : Model2.StepVisitor
        {

            /// <summary>
            /// Steps in the order Emit was called; GetSteps hands this same list out rather than a
            /// copy.
            /// </summary>
            private readonly List<SimpleStep> dest = new List<SimpleStep>();
            private readonly GlobalContext globalContext;

            public SequenceContext(GlobalContext globalContext)
            {
                this.globalContext = globalContext;
            }

            public List<SimpleStep> GetSteps()
            {
                return this.dest;
            }

            public void DoStep(Model1.Step step)
            {
                step.Visit(this);
            }



            // VISITOR ///////////////////////////////////////////////////////////

            public override void StartStep(Model2.StartStep step)
            {
                // The shadow trace must come before the wait, since the wait is for the trace to
                // become nonzero.
                Emit(new ShadowTraceStep(step.StepID));
                Emit(new WaitForTraceNonZeroStep());
            }

            /// <summary>
            /// Accepts three parameter combinations: on alone (run until told otherwise), on with
            /// duration and off (a bounded run), or off alone (stop). Any other combination throws
            /// InternalCompilerException. The result is wrapped in an OutputPortMappingScope for
            /// the step's port.
            /// </summary>
            public override void MotorStep(MotorStep step)
            {
                List<SimpleStep> expansion = new List<SimpleStep>(2);
                if (step.on != null)
                {
                    MotorOn on = step.on.Value;
                    if (step.duration == null)
                    {
                        if (step.off != null)
                        {
                            throw new InternalCompilerException("Bad motor param combo");
                        }
                        // Unbounded run: the motor is switched on at the given power with no wait,
                        // so the sequence continues at once.
                        expansion.Add(new SetOutputOn(step.port, on.power));
                    }
                    else
                    {
                        if (step.off == null)
                        {
                            throw new InternalCompilerException("Bad motor param combo");
                        }
                        MotorDur duration = step.duration.Value;
                        DoBoundedMotorStep(step.port, on, duration, step.off.Value, expansion);
                    }
                }
                else
                {
                    if (step.duration != null)
                    {
                        throw new InternalCompilerException("Bad motor param combo");
                    }
                    if (step.off == null)
                    {
                        throw new InternalCompilerException("Bad motor param combo");
                    }
                    // Stop only: brake comes from the off parameter.
                    expansion.Add(new SetOutputOff(step.port, step.off.Value.brake));
                }

                Emit(new OutputPortMappingScope(step.port, new CompositeStep(expansion)));
            }

            /// <summary>
            /// Picks the output command from the runtime type of the duration. Time maps to a timed
            /// command, while rotations and degrees both map to a degree-based command, with
            /// rotations scaled by 360, so 1.5 rotations becomes 540 degrees. A WaitForOutputIdle
            /// is then always appended, making a bounded motor step block until the port is idle.
            /// An unknown duration type throws.
            /// </summary>
            private void DoBoundedMotorStep(OutputPort port, MotorOn on, MotorDur duration, MotorOff off, List<SimpleStep> dest)
            {
                if (duration.dur is TimeMotorDur)
                {
                    TimeMotorDur timeMotorDur = duration.dur as TimeMotorDur;
                    dest.Add(new SetOutputTimeSpeed(port, on.power, timeMotorDur.seconds, off.brake));
                }
                else if (duration.dur is RotationsMotorDur)
                {
                    RotationsMotorDur rotMotorDur = duration.dur as RotationsMotorDur;
                    dest.Add(new SetOutputDegreesSpeed(port, on.power, 360.0d * rotMotorDur.rotations, off.brake));
                }
                else if (duration.dur is DegreesMotorDur)
                {
                    DegreesMotorDur degMotorDur = duration.dur as DegreesMotorDur;
                    dest.Add(new SetOutputDegreesSpeed(port, on.power, degMotorDur.degrees, off.brake));
                }
                else
                {
                    throw new InternalCompilerException("Unknown MotorDur");
                }
                dest.Add(new WaitForOutputIdle(port));
            }

            /// <summary>
            /// Same parameter combinations as MotorStep, but for two synced ports and with steering
            /// turned into a difference value.
            /// </summary>
            public override void MoveSteeringStep(MoveSteeringStep step)
            {
                List<SimpleStep> expansion = new List<SimpleStep>(2);
                if (step.on != null)
                {
                    MotorSteeringOn on = step.on.Value;
                    float powerWant = on.power;
                    // The steering value is doubled to get the difference passed on, so steering
                    // 50 becomes 100 and steering -25 becomes -50.
                    float differenceWant = 2.0f * on.steering;
                    if (step.duration == null)
                    {
                        if (step.off != null)
                        {
                            throw new InternalCompilerException("Bad motor param combo");
                        }
                        DualMotorMove(step.port1, step.port2, powerWant, differenceWant, null, null, expansion);
                    }
                    else
                    {
                        // The off parameter is not checked here; DualMotorMove throws if the
                        // duration is set but off is missing.
                        DualMotorMove(step.port1, step.port2, powerWant, differenceWant, step.duration, step.off, expansion);
                    }
                }
                else
                {
                    if (step.duration != null)
                    {
                        throw new InternalCompilerException("Bad motor param combo");
                    }
                    if (step.off == null)
                    {
                        throw new InternalCompilerException("Bad motor param combo");
                    }
                    // Stop only: both ports are switched off together with the brake setting from
                    // the off parameter.
                    expansion.Add(new SetSyncedOutputsOff(step.port1, step.port2, step.off.Value.brake));
                }
                Emit(new OutputPortMappingScope(step.port1, step.port2, new CompositeStep(expansion)));
            }

            /// <summary>
            /// Converts separate left and right powers into one power and a difference ratio for
            /// synced movement, using the same valid parameter combinations as the other motor
            /// steps.
            /// </summary>
            public override void MoveTankStep(MoveTankStep step)
            {
                List<SimpleStep> expansion = new List<SimpleStep>(2);
                if (step.on != null)
                {
                    DualMotorOn on = step.on.Value;
                    float leftAbs = System.Math.Abs(on.power_left);
                    float rightAbs = System.Math.Abs(on.power_right);
                    // The side with the larger magnitude supplies the power, and a tie goes to the
                    // left side. For left -30 and right 60, power is 60.
                    float powerWant = leftAbs >= rightAbs ? on.power_left : on.power_right;
                    float differenceWant = on.power_left - on.power_right;
                    int truncatedPower = (int)powerWant;
                    float powerWantNew = powerWant;
                    // Ratio is 100 times the difference over the truncated power. For left 50 and
                    // right 25, it is 100*25/50 = 50; for left -30 and right 60, it is
                    // 100*(-90)/60 = -150. When the chosen power truncates to 0, for example 0.5,
                    // the ratio is forced to 0 instead of dividing by zero.
                    float differenceWantNew = truncatedPower == 0 ? 0.0f : 100.0f * differenceWant / truncatedPower;

                    if (step.duration == null)
                    {
                        if (step.off != null)
                        {
                            throw new InternalCompilerException("Bad motor param combo");
                        }
                        DualMotorMove(step.port1, step.port2, powerWantNew, differenceWantNew, null, null, expansion);
                    }
                    else
                    {
                        DualMotorMove(step.port1, step.port2, powerWantNew, differenceWantNew, step.duration, step.off, expansion);
                    }
                }
                else
                {
                    if (step.duration != null)
                    {
                        throw new InternalCompilerException("Bad motor param combo");
                    }
                    if (step.off == null)
                    {
                        throw new InternalCompilerException("Bad motor param combo");
                    }
                    expansion.Add(new SetSyncedOutputsOff(step.port1, step.port2, step.off.Value.brake));
                }

                // The stop and move expansions alike are wrapped for both ports.
                Emit(new OutputPortMappingScope(step.port1, step.port2, new CompositeStep(expansion)));
            }

            /// <summary>
            /// Shared by MoveSteeringStep and MoveTankStep. It checks the duration/off pairing
            /// again, so no duration requires no off and a duration requires an off. It then emits
            /// either an unbounded synced-on step or a bounded synced step followed by a wait.
            /// </summary>
            private static void DualMotorMove(OutputPort port1, OutputPort port2, float power, float differenceRatio, MotorDur? duration, MotorOff? off, List<SimpleStep> steps)
            {

                if (duration == null)
                {
                    if (off != null)
                    {
                        throw new InternalCompilerException("Bad motor param combo");
                    }
                    steps.Add(new SetSyncedOutputsOn(port1, port2, power, differenceRatio));
                }
                else
                {
                    if (off == null)
                    {
                        throw new InternalCompilerException("Bad motor param combo");
                    }
                    DoBoundedSyncedMotorStep(port1, port2, power, differenceRatio, duration.Value, off.Value, steps);
                }
            }

            /// <summary>
            /// Synced counterpart of DoBoundedMotorStep: time, rotations (times 360) or degrees
            /// select the command, and WaitForOutputsIdle on both ports always follows, so the step
            /// blocks until both ports are idle.
            /// </summary>
            private static void DoBoundedSyncedMotorStep(OutputPort port1, OutputPort port2, double power, double differenceRatio, MotorDur duration, MotorOff off, List<SimpleStep> dest)
            {
                if (duration.dur is TimeMotorDur)
                {
                    TimeMotorDur timeMotorDur = duration.dur as TimeMotorDur;
                    dest.Add(new SetSyncedOutputsTimeSpeed(port1, port2, power, differenceRatio, timeMotorDur.seconds, off.brake));
                }
                else if (duration.dur is RotationsMotorDur)
                {
                    RotationsMotorDur rotMotorDur = duration.dur as RotationsMotorDur;
                    dest.Add(new SetSyncedOutputsDegreesSpeed(port1, port2, power, differenceRatio, 360.0d * rotMotorDur.rotations, off.brake));
                }
                else if (duration.dur is DegreesMotorDur)
                {
                    DegreesMotorDur degMotorDur = duration.dur as DegreesMotorDur;
                    dest.Add(new SetSyncedOutputsDegreesSpeed(port1, port2, power, differenceRatio, degMotorDur.degrees, off.brake));
                }
                else
                {
                    throw new InternalCompilerException("Unknown MotorDur");
                }
                dest.Add(new WaitForOutputsIdle(port1, port2));
            }


            /// <summary>
            /// A relative time wait becomes a single timer wait. Every other condition becomes a
            /// polling loop whose body is YIELD_BODY, so each round yields once and then re-checks
            /// the condition.
            /// </summary>
            public override void WaitStep(WaitStep step)
            {
                Condition cond = step.untilCond;
                if (cond is TimeRelativeCondition)
                {
                    TimeRelativeCondition timeRel = cond as TimeRelativeCondition;
                    Emit(new TimerWaitStep(timeRel.seconds));
                }
                else
                {
                    Model2.LoopStep loop = new Model2.LoopStep(YIELD_BODY, cond);
                    // Passing false leaves out the loop's own trace steps, because a wait is not a
                    // Model2 loop with a step ID of its own here.
                    LoopStep(loop, false);
                }
            }


            public override void PlayToneStep(PlayToneStep step)
            {
                // The frequency is truncated toward zero into an integer constant, so 440.9 Hz is
                // played as 440.
                int frequencyAsInt = (int)step.frequency;
                IntConstant freqOp = new IntConstant(frequencyAsInt);
                this.PlayFrequencyCommon(freqOp, step.duration, step.volume, step.playMode);
            }

            public override void PlayNoteStep(PlayNoteStep step)
            {
                string noteName = step.noteName;
                // The note's frequency comes from a global constant variable keyed by "notefreq:"
                // plus the note name, declared as INT16. The delegate supplies the
                // ConvertNoteToFrequency step that fills that variable.
                VariableDecl freqHz = globalContext.globalConstants.VariableForConstant(
                    "notefreq:" + noteName, 
                    DataType.INT16, 
                    delegate (VariableDecl variable) { return new ConvertNoteToFrequency(noteName, variable); }
                    );
                this.PlayFrequencyCommon(freqHz, step.duration, step.volume, step.playMode);
            }

            private void PlayFrequencyCommon(Operand freqOp, float duration, float volume, SoundPlayMode playMode)
            {
                // A zero or negative duration emits nothing in the modes that use it; Repeat
                // ignores the duration.
                if (duration <= 0.0f && playMode != SoundPlayMode.Repeat)
                {
                    return;
                }
                // A play mode not listed here falls out of the switch and emits nothing.
                switch (playMode)
                {
                    case SoundPlayMode.WaitForCompletion:
                        // Only WaitForCompletion follows the tone with a wait, so Once lets the
                        // sequence continue while the tone is still playing.
                        Emit(new PlayToneForDuration(freqOp, volume, duration));
                        Emit(new WaitForSoundDone());
                        break;
                    case SoundPlayMode.Once:
                        Emit(new PlayToneForDuration(freqOp, volume, duration));
                        break;
                    case SoundPlayMode.Repeat:
                        Emit(new PlayToneIndefinitely(freqOp, volume));
                        break;
                }
            }

            public override void PlaySoundFileStep(PlaySoundFileStep step)
            {
                // The repeat flag is set only for Repeat, and only WaitForCompletion adds a wait
                // after it.
                Emit(new PlaySoundFile(step.fileName, step.volume, step.playMode == SoundPlayMode.Repeat));
                if (step.playMode == SoundPlayMode.WaitForCompletion)
                {
                    Emit(new WaitForSoundDone());
                }
            }

            public override void StopSoundStep(StopSoundStep step)
            {
                Emit(new StopSound());
            }

            public override void BrickLightStep(BrickLightStep step)
            {
                Emit(new SetBrickLightPattern(step.color, step.pattern));
            }


            public override void DrawClearStep(DrawClearStep step)
            {
                Emit(new ClearDisplay());
            }

            /// <summary>
            /// Every drawing step clears first when asked, draws, and then emits UpdateDisplay so
            /// the change is shown at once. Float coordinates are truncated to int, so 12.7 becomes
            /// 12.
            /// </summary>
            public override void DrawPointStep(DrawPointStep step)
            {
                if (step.clear)
                {
                    Emit(new ClearDisplay());
                }
                Emit(new DrawPoint((int)step.x, (int)step.y, step.reverse));
                Emit(new UpdateDisplay());
            }

            public override void DrawLineStep(DrawLineStep step)
            {
                if (step.clear)
                {
                    Emit(new ClearDisplay());
                }
                Emit(new DrawLine((int)step.x1, (int)step.y1, (int)step.x2, (int)step.y2, step.reverse));
                Emit(new UpdateDisplay());
            }

            public override void DrawRectangleStep(DrawRectangleStep step)
            {
                if (step.clear)
                {
                    Emit(new ClearDisplay());
                }
                Emit(new DrawRectangle((int)step.x, (int)step.y, (int)step.w, (int)step.h, step.fill, step.reverse));
                Emit(new UpdateDisplay());
            }

            public override void DrawCircleStep(DrawCircleStep step)
            {
                if (step.clear)
                {
                    Emit(new ClearDisplay());
                }
                Emit(new DrawCircle((int)step.x, (int)step.y, (int)step.r, step.fill, step.reverse));
                Emit(new UpdateDisplay());
            }

            /// <summary>
            /// Unlike the other drawing steps, text coordinates go through ScaleScreenCoordinates,
            /// so grid units can be used. The font is selected before every DrawText, so each text
            /// step sets its own font.
            /// </summary>
            public override void DrawTextStep(DrawTextStep step)
            {
                int x_in_pixels;
                int y_in_pixels;
                ScaleScreenCoordinates(step.unit, step.x, step.y, out x_in_pixels, out y_in_pixels);
                if (step.clear)
                {
                    Emit(new ClearDisplay());
                }
                Emit(new SelectFont(step.font));
                Emit(new DrawText(step.text, x_in_pixels, y_in_pixels, step.reverse));
                Emit(new UpdateDisplay());
            }

            public override void DrawImageStep(DrawImageStep step)
            {
                if (step.clear)
                {
                    Emit(new ClearDisplay());
                }
                Emit(new DrawImage(step.fileName, (int)step.x, (int)step.y, step.reverse));
                Emit(new UpdateDisplay());
                Emit(new YieldStep());  // (Buys time to load image; image drawing is kind of slow)
            }

            /// <summary>
            /// Pixel units are truncated as they are, while grid units are 8 pixels wide and 10
            /// pixels tall, so grid (3, 2) becomes pixel (24, 20) and grid (1.5, 0.5) becomes (12,
            /// 5). Any other unit throws.
            /// </summary>
            private void ScaleScreenCoordinates(ScreenUnit unit, float x, float y, out int x_in_pixels, out int y_in_pixels)
            {
                switch (unit)
                {
                    case ScreenUnit.PIXELS:
                        x_in_pixels = (int)x;
                        y_in_pixels = (int)y;
                        break;
                    case ScreenUnit.GRID:
                        x_in_pixels = (int)(8.0f * x);
                        y_in_pixels = (int)(10.0f * y);
                        break;
                    default:
                        throw new InternalCompilerException("Bad screen unit: " + unit);
                }
            }

            /// <summary>
            /// Model2 loops always get their trace steps; only WaitStep calls the private overload
            /// with false.
            /// </summary>
            public override void LoopStep(Model2.LoopStep step)
            {
                LoopStep(step, true);
            }

            /// <summary>
            /// Builds the loop as a VariableScope holding the condition's init phase and then a
            /// BackJumpScope. The BackJumpScope holds a fork-join, traced block with the body, the
            /// loop's trace and the decide phase, followed by the jump phase. The jump phase jumps
            /// back while the condition is unmet. Because the check follows the body, the body
            /// always runs at least once.
            /// </summary>
            private void LoopStep(Model2.LoopStep step, bool addTraceSteps)
            {

                List<SimpleStep> modBodySteps = new List<SimpleStep>();
                // The body list is filled in after the scope is created, since the condition
                // translator needs the scope as its jump target first.
                BackJumpScope backJumpScope = new BackJumpScope(new CompositeStep(modBodySteps));

                List<SimpleStep> guardedExitSteps = new List<SimpleStep>();

                // Temporaries the condition allocates, such as a counter or a start time, live in
                // this scope, around the whole loop.
                VariableScope conditionalExitStepsGuard = new VariableScope(new CompositeStep(guardedExitSteps));
                SETranslationContext ctx = new SETranslationContext(globalContext);
                ConditionTranslater condXlater = new ConditionTranslater(backJumpScope, conditionalExitStepsGuard, ctx);
                // Translating the condition first yields its init, decide and jump phases; the
                // body is expanded only afterwards.
                ConditionTranslationResult condSteps = step.untilCond.Visit(condXlater);

                bool anyBodySteps;
                SimpleStep body = DoSequence(step.entry, globalContext, out anyBodySteps);
                List<SimpleStep> loopBodyParts = new List<SimpleStep>();
                loopBodyParts.Add(body);
                if (addTraceSteps)
                {
                    // The loop's own trace is set after each pass of the body and before the
                    // condition is checked.
                    loopBodyParts.Add(new TraceStep(step.StepID));
                }
                if (condSteps.decidePhase != null)
                {
                    loopBodyParts.Add(condSteps.decidePhase);
                }

                modBodySteps.Add(new ForkJoinScope(new TracingScope(new CompositeStep(loopBodyParts))));
                modBodySteps.Add(condSteps.jumpPhase);

                if (addTraceSteps && step.StepID != null)
                {
                    // Explicitly wipe out the loop's trace so that none is left
                    // behind for it.
                    guardedExitSteps.Add(new TraceStep(null));
                }

                // The init phase runs once, before the BackJumpScope, so a Count loop's counter or
                // a Change loop's first reading is not reset on each pass.
                if (condSteps.initPhase != null)
                {
                    guardedExitSteps.Add(condSteps.initPhase);
                }
                guardedExitSteps.Add(backJumpScope);

                SimpleStep loopSkeleton = conditionalExitStepsGuard;

                // Wraps the whole loop in whatever port mapping the condition's sensor reads
                // recorded in ctx.
                loopSkeleton = ctx.WrapInPortMapping(loopSkeleton);
                Emit(loopSkeleton);
            }



            /// <summary>
            /// Lays out an if as: trace, condition init and decide, trace cleared, then a
            /// forward-jump scope. Inside it an inner scope holds the jump phase and the then
            /// branch, followed by the else branch. When the condition is unmet, the jump phase
            /// jumps to the end of ifGuard, landing on the else branch. Otherwise the then branch
            /// runs, and its trailing unconditional jump leaves forthJumper so the else branch is
            /// skipped.
            /// </summary>
            public override void IfSwitchStep(Model2.IfSwitchStep step)
            {
                List<SimpleStep> forthJumperBody = new List<SimpleStep>();
                ForthJumpScope forthJumper = new ForthJumpScope(new CompositeStep(forthJumperBody));

                List<SimpleStep> ifGuardBody = new List<SimpleStep>();
                ForthJumpScope ifGuard = new ForthJumpScope(new CompositeStep(ifGuardBody));

                List<SimpleStep> guardedParts = new List<SimpleStep>();

                VariableScope guardedScope = new VariableScope(new CompositeStep(guardedParts));
                SETranslationContext ctx = new SETranslationContext(globalContext);
                // The condition jumps to ifGuard, whose end is the start of the else branch. With
                // a Never condition, this means the else branch always runs.
                ConditionTranslater condXlater = new ConditionTranslater(ifGuard, guardedScope, ctx);
                ConditionTranslationResult condSteps = step.cond.Visit(condXlater);

                // Whether a branch has steps is not used; both branches always get a tracing
                // scope.
                bool dummy;
                SimpleStep thenBranch = new ForkJoinScope(new TracingScope(DoSequence(step.thenSeq, globalContext, out dummy)));
                SimpleStep elseBranch = new ForkJoinScope(new TracingScope(DoSequence(step.elseSeq, globalContext, out dummy)));

                ifGuardBody.Add(condSteps.jumpPhase);
                ifGuardBody.Add(thenBranch);
                ifGuardBody.Add(new UnconditionalJumpStep(forthJumper));

                forthJumperBody.Add(ifGuard);
                forthJumperBody.Add(elseBranch);

                guardedParts.Add(new TraceStep(step.StepID));
                // Both phases run once, back to back, because an if checks its condition only
                // once.
                if (condSteps.initPhase != null)
                {
                    guardedParts.Add(condSteps.initPhase);
                }
                if (condSteps.decidePhase != null)
                {
                    guardedParts.Add(condSteps.decidePhase);
                }
                // This causes the trace to be erased right after the value check, but before the
                // branch part is executed.
                guardedParts.Add(new TraceStep(null));
                guardedParts.Add(forthJumper);

                SimpleStep result = guardedScope;
                result = ctx.WrapInPortMapping(result);
                Emit(result);
            }

            /// <summary>
            /// Reads the discriminant once, then nests one ForthJumpScope per non-default case
            /// around an initially empty list of compare-and-jump steps. A match jumps to the end
            /// of that case's labeler, where its body starts. After the body comes the next outer
            /// labeler's jump to the end of switchGuard. If nothing matches, control falls through
            /// to the default body.
            /// </summary>
            public override void CaseSwitchStep(Model2.CaseSwitchStep step)
            {
                List<SimpleStep> switchGuardBody = new List<SimpleStep>();
                ForthJumpScope switchGuard = new ForthJumpScope(new CompositeStep(switchGuardBody));

                List<SimpleStep> guardedParts = new List<SimpleStep>();
                VariableScope guardedScope = new VariableScope(new CompositeStep(guardedParts));


                List<SimpleStep> switchBody = new List<SimpleStep>();
                // This list is both the innermost part of the nesting and the place where AddCase
                // appends one equality jump per non-default case, so all comparisons run before
                // any body.
                CompositeStep switchStep = new CompositeStep(switchBody);

                DiscreteSource discriminant = step.disc;
                SETranslationContext ctx = new SETranslationContext(globalContext);


                VariableDecl discriminantVar;
                var discReader = discriminant.Visit(SensorExpansion.CALC_DISCRETE_SOURCE_READER_FOR_COMPARISON);
                // The discriminant variable is allocated in guardedScope, so it is visible to
                // every comparison and body in the switch.
                SimpleStep discriminantSteps = discReader.Read(guardedScope, out discriminantVar, ctx);

                SimpleStep iter = switchStep;
                Model2.Case isDefault = step.cases[step.defaultCaseIndex];
                // The default case is added first with no comparison and no exit jump. Its labeler
                // wraps only the comparison list, so falling past every comparison runs the
                // default body.
                iter = this.AddCase(isDefault, null, iter, null, null);
                for (int i = 0; i < step.cases.Length; ++i)
                {
                    Model2.Case c = step.cases[i];
                    // Cases are skipped by value, not by index, so any other case whose value
                    // equals the default's value gets no comparison and no body.
                    if (c.caseValue == isDefault.caseValue)
                    {
                        continue;
                    }
                    // For cases with values 1 (the default), 2 and 3, the result is
                    // [labeler3{[labeler2{[labeler1{comparisons}], body1, jump-end}], body2,
                    // jump-end}], body3]. A value of 7 matches nothing and runs body1 before the
                    // jump to the end.
                    iter = this.AddCase(step.cases[i], discriminantVar, iter, switchBody, switchGuard);
                }
                switchGuardBody.Add(iter);

                guardedParts.Add(new TraceStep(step.StepID));
                guardedParts.Add(discriminantSteps);
                guardedParts.Add(new TraceStep(null));
                // The trace is cleared after the discriminant is read and before any branch runs.
                guardedParts.Add(switchGuard);

                SimpleStep result = guardedScope;
                result = ctx.WrapInPortMapping(result);
                Emit(result);
            }

            /// <summary>
            /// Wraps acc in a new forward-jump labeler and puts this case's body after it. When
            /// branchSeq is given, it appends an equality jump to that labeler, so a match lands on
            /// the body. The optional exit jump goes after acc inside the labeler, which ends the
            /// body of the previously added case.
            /// </summary>
            private SimpleStep AddCase(Model2.Case theCase, VariableDecl discVar, SimpleStep acc, List<SimpleStep> branchSeq, LabelingScope esacJumpOpt)
            {
                List<SimpleStep> accumSeq = new List<SimpleStep>();
                ForthJumpScope caseLabeler = new ForthJumpScope(new CompositeStep(accumSeq));
                if (branchSeq != null)
                {
                    // Comparisons are appended in case order, so if two non-default cases share a
                    // value, the first one added wins.
                    branchSeq.Add(new JumpOnComparisonStep(discVar, EV3Programs.Representation.Comparison.Equal, new IntConstant(theCase.caseValue), discVar.type, false, caseLabeler));
                }
                accumSeq.Add(acc);
                if (esacJumpOpt != null)
                {
                    accumSeq.Add(new UnconditionalJumpStep(esacJumpOpt));
                }
                bool dummy;
                SimpleStep body = new ForkJoinScope(new TracingScope(DoSequence(theCase.seq, globalContext, out dummy)));
                return new CompositeStep(caseLabeler, body);
            }


            internal void Emit(SimpleStep step)
            {
                dest.Add(step);
            }

            /// <summary>
            /// The three parts of a translated condition. initPhase runs once before checking
            /// starts, decidePhase computes the value at each check, and jumpPhase jumps to the
            /// target when the condition is not yet met. initPhase and decidePhase may be null, and
            /// callers leave them out when they are.
            /// </summary>
            struct ConditionTranslationResult
            {
                public readonly SimpleStep initPhase;
                public readonly SimpleStep decidePhase;
                public readonly SimpleStep jumpPhase;

                public ConditionTranslationResult(SimpleStep initPhase, SimpleStep decidePhase, SimpleStep jumpPhase)
                {
                    this.initPhase = initPhase;
                    this.decidePhase = decidePhase;
                    this.jumpPhase = jumpPhase;
                }
            }

            /// <summary>
            /// Translates each condition kind into phases that jump to jumpTarget while the
            /// condition is unmet. It allocates its temporaries in varScope and reads sensors
            /// through ctx. A loop passes its BackJumpScope as the target, meaning "go around
            /// again", while an if passes the scope ending just before the else branch.
            /// </summary>
            private class ConditionTranslater : ConditionVisitor<ConditionTranslationResult>
            {
                private readonly LabelingScope jumpTarget;
                private readonly VariableScope varScope;
                private readonly SETranslationContext ctx;
                public ConditionTranslater(LabelingScope jumpTarget, VariableScope varScope, SETranslationContext ctx)
                {
                    this.jumpTarget = jumpTarget;
                    this.varScope = varScope;
                    this.ctx = ctx;
                }

                public override ConditionTranslationResult Never(NeverCondition cond)
                {
                    // Never is met, so the jump is unconditional: a loop built on it runs forever,
                    // and an if always takes the else branch.
                    UnconditionalJumpStep intro = new UnconditionalJumpStep(jumpTarget);
                    return new ConditionTranslationResult(null, null, intro);
                }

                public override ConditionTranslationResult Count(CountCondition cond)
                {
                    // The counter is set to 0 once, then each check increments it and jumps back
                    // while it is below the count. With count 3, the checks see 1, 2 and 3, so the
                    // body runs three times. With count 0 or less, the body still runs once.
                    VariableDecl count = varScope.Allocate(DataType.INT32, "count");
                    AssignmentStep initializer = new AssignmentStep(new IntConstant(0), count);
                    CompositeStep deciderBody = new CompositeStep(
                        new ComputationStep(count, BinOp.ADD, new IntConstant(1), count),
                        new JumpOnComparisonStep(count, EV3Programs.Representation.Comparison.LessThan, new IntConstant(cond.count), DataType.INT32, false, jumpTarget));
                    return new ConditionTranslationResult(initializer, null, deciderBody);
                }

                public override ConditionTranslationResult TimeRelative(TimeRelativeCondition cond)
                {
                    /* 
                    _time_rel_loop_:
                        _time_now_ = clock_ms()
                        _time_diff_ = _time_now_ - init_time
                        if _time_diff_ >= INTERVAL goto _post_loop_
                        <body>
                        goto _time_rel_loop_
                    _post_loop_:
                    */

                    // NOTE: Measuring time in ms instead of seconds, to avoid drift errors
                    int thresholdInMs = (int)System.Math.Round(1000.0d * cond.seconds);
                    // Start time is read once in the init phase; each decide phase overwrites tmp
                    // with the elapsed milliseconds since then.
                    VariableDecl initTimeVar = varScope.Allocate(DataType.INT32, "init_time");
                    VariableDecl tmp = varScope.Allocate(DataType.INT32, "now");

                    ReadTimerStep init = new ReadTimerStep(initTimeVar);
                    CompositeStep computeTime = new CompositeStep(
                        new ReadTimerStep(tmp),
                        new ComputationStep(tmp, BinOp.SUB, initTimeVar, tmp));
                    // Jumps back while elapsed ms is below the threshold. For 2.5 seconds the
                    // threshold is 2500, so at 2499 ms the loop repeats and at 2500 ms it exits.
                    JumpOnComparisonStep checkLoopExit = new JumpOnComparisonStep(tmp, EV3Programs.Representation.Comparison.LessThan, new IntConstant(thresholdInMs), DataType.INT32, false, jumpTarget);
                    return new ConditionTranslationResult(init, computeTime, checkLoopExit);
                }

                public override ConditionTranslationResult Compare(CompareCondition cond)
                {
                    VariableDecl value;
                    // The sensor is read in the decide phase, so it is read again at every check.
                    SimpleStep preamble = this.ReadAnalogSensor(cond.source, out value, SensorUsageContext.Comparison);
                    JumpOnComparisonStep jump =
                            new JumpOnComparisonStep(value, cond.comparison.Invert(), new IntConstant((int)cond.threshold), value.type, true, jumpTarget);
                    return new ConditionTranslationResult(null, preamble, jump);
                }

                public override ConditionTranslationResult Change(ChangeCondition cond)
                {
                    VariableDecl val1, val2;
                    // Two readings from the same source: val1 is read once as the baseline in the
                    // init phase, and val2 is read at every check.
                    SimpleStep init = this.ReadAnalogSensor(cond.source, out val1, SensorUsageContext.Change);
                    SimpleStep decide = this.ReadAnalogSensor(cond.source, out val2, SensorUsageContext.Change);

                    // INT8 readings are copied into INT32 temporaries before the subtraction, so
                    // differences are computed in the wider type.
                    this.EnsureBroadType(ref init, ref val1);
                    this.EnsureBroadType(ref decide, ref val2);

                    List<SimpleStep> dest = new List<SimpleStep>();
                    Comparison cmp;
                    switch (cond.direction)
                    {
                        case ChangeDirection.Increase:
                            // Increase computes val2 - val1, Decrease computes val1 - val2, and
                            // AnyChange computes the absolute value of val1 - val2; each result is
                            // stored in val2. With baseline 40, a reading of 55 and an amount of
                            // 10, Increase gives 15, which is at least 10, so checking stops.
                            // Decrease gives -15 and keeps going.
                            dest.Add(new ComputationStep(val2, BinOp.SUB, val1, val2));
                            cmp = Comparison.GreaterThanOrEqual;
                            break;
                        case ChangeDirection.Decrease:
                            dest.Add(new ComputationStep(val1, BinOp.SUB, val2, val2));
                            cmp = Comparison.GreaterThanOrEqual;
                            break;
                        case ChangeDirection.AnyChange:
                            dest.Add(new ComputationStep(val1, BinOp.SUB, val2, val2));
                            dest.Add(new UnOpComputationStep(UnOp.ABS, val2, val2));
                            cmp = Comparison.GreaterThanOrEqual;
                            break;
                        default:
                            throw new InternalCompilerException("Bad change-dir: " + cond.direction);
                    }
                    // Jumps while the difference is below the amount; the amount is truncated to
                    // int.
                    dest.Add(new JumpOnComparisonStep(val2, cmp.Invert(), new IntConstant((int)cond.amount), val2.type, true, jumpTarget));

                    CompositeStep dummyInitPhase = new CompositeStep(dest);
                    return new ConditionTranslationResult(init, decide, dummyInitPhase);
                }


                /// <summary>
                /// Only INT8 is widened; other types pass through unchanged. The new variable gets
                /// the converted value after the original step, and both ref arguments are
                /// replaced.
                /// </summary>
                private void EnsureBroadType(ref SimpleStep step, ref VariableDecl varDecl)
                {
                    if (varDecl.type == DataType.INT8)
                    {
                        VariableDecl newDecl = varScope.Allocate(DataType.INT32, "broad");
                        step = new CompositeStep(step, new ConversionStep(varDecl, newDecl));
                        varDecl = newDecl;
                    }
                }

                private SimpleStep ReadAnalogSensor(AnalogSource source, out VariableDecl readingVar, SensorUsageContext usageContext)
                {
                    // The Change and Comparison usage contexts select different reader factories
                    // from SensorExpansion.
                    AnalogSourceVisitor<AnalogSourceReader> expander = (usageContext == SensorUsageContext.Change ? SensorExpansion.CALC_ANALOG_SOURCE_READER_FOR_CHANGE : SensorExpansion.CALC_ANALOG_SOURCE_READER_FOR_COMPARISON);
                    AnalogSourceReader reader = source.Visit(expander);
                    return reader.Read(varScope, out readingVar, ctx);
                }

                public override ConditionTranslationResult DiscreteEquality(DiscreteEqualityCondition cond)
                {
                    VariableDecl value;
                    SimpleStep preamble = this.ReadDiscreteSensor(cond.source, out value, SensorUsageContext.Comparison);
                    CompositeStep jumpStep = new CompositeStep(
                        new JumpOnComparisonStep(value, EV3Programs.Representation.Comparison.NotEqual, new IntConstant(cond.value), value.type, false, jumpTarget)
                        );
                    return new ConditionTranslationResult(null, preamble, jumpStep);
                }

                public override ConditionTranslationResult DiscreteMembership(DiscreteMembershipCondition cond)
                {
                    VariableDecl value;
                    SimpleStep preamble = this.ReadDiscreteSensor(cond.source, out value, SensorUsageContext.Comparison);
                    // Turns the reading into a single bit by RL of 1 by the reading, keeps only
                    // the bits also in the bitmask, and jumps while the result is 0. For reading 3
                    // and bitmask 10, 1 RL 3 is 8 and 8 AND 10 is 8, so the condition is met. A
                    // reading of 2 gives 4 AND 10, which is 0, so the jump is taken.
                    CompositeStep init = new CompositeStep(
                        new ComputationStep(new IntConstant(1), BinOp.RL, value, value),
                        new ComputationStep(value, BinOp.AND, new IntConstant((int)cond.bitmask), value),
                        new JumpOnComparisonStep(value, EV3Programs.Representation.Comparison.Equal, new IntConstant(0), value.type, false, jumpTarget));
                    return new ConditionTranslationResult(null, preamble, init);
                }

                public override ConditionTranslationResult DiscreteChange(DiscreteChangeCondition cond)
                {
                    VariableDecl val1, val2;
                    SimpleStep init = this.ReadDiscreteSensor(cond.source, out val1, SensorUsageContext.Change);
                    SimpleStep decide = this.ReadDiscreteSensor(cond.source, out val2, SensorUsageContext.Change);
                    // val1 is read once in init and val2 at each check; the jump repeats while
                    // they are still equal, so any change in the reading meets the condition.
                    JumpOnComparisonStep jump = new JumpOnComparisonStep(val2, EV3Programs.Representation.Comparison.Equal, val1, val2.type, false, jumpTarget);
                    return new ConditionTranslationResult(init, decide, jump);
                }

                private SimpleStep ReadDiscreteSensor(DiscreteSource source, out VariableDecl readingVar, SensorUsageContext usageContext)
                {
                    DiscreteSourceVisitor<DiscreteSourceReader> expander = (usageContext == SensorUsageContext.Change ? SensorExpansion.CALC_DISCRETE_SOURCE_READER_FOR_CHANGE : SensorExpansion.CALC_DISCRETE_SOURCE_READER_FOR_COMPARISON);
                    DiscreteSourceReader reader = source.Visit(expander);
                    return reader.Read(varScope, out readingVar, ctx);
                }
            }

            /// <summary>
            /// Base for hooks that emit steps into a SequenceContext before and after a loop; ctx
            /// is the context they emit into.
            /// </summary>
            private abstract class LoopEmitter
            {
                protected SequenceContext ctx;
                public abstract void EmitBefore();
                public abstract void EmitAfter();
                protected LoopEmitter(SequenceContext ctx)
                {
                    this.ctx = ctx;
                }
            }

            private class DummyLoopEmitter : LoopEmitter
            {
                /// <summary>
                /// Both hooks do nothing, so a null context is never used.
                /// </summary>
                public DummyLoopEmitter() : base(null)
                {

                }
                public override void EmitBefore()
                {

                }
                public override void EmitAfter()
                {

                }
            }

            /// <summary>
            /// Emits nothing before the loop and a timer wait of the given seconds after it.
            /// </summary>
            private class SimpleWaitLoopEmitter : LoopEmitter
            {
                private double seconds;
                public SimpleWaitLoopEmitter(SequenceContext ctx, double seconds) : base(ctx)
                {
                    this.seconds = seconds;
                }

                public override void EmitBefore()
                {
                }

                public override void EmitAfter()
                {
                    ctx.Emit(new TimerWaitStep(seconds));
                }
            }
        }
    }
}
