/*
 * Supplies the model-object side of the program builder. The generic abstract base turns each
 * motor, sound, light, display, wait, condition and sensor callback into the matching Step,
 * Condition or measurement-source object. It leaves scopes, sequences, comments and control flow
 * to subclasses, and UnityModelProgramBuilder fills these in with Scope, Sequence and
 * CaseSwitchStep. OnBegin creates the root scope that OnEnd and GetRootScope return, and a
 * multiway branch is built in three calls: create, add cases, close.
 */
using Persistence;
using BlockDefs;
using EV3Programs.Representation;
using System;
using Model;

namespace Persistence
{
    /// <summary>
    /// An implementation of EV3Program's ProgramBuilder for Unity.
    /// Possibly empty scopes are contained in ConnectedScopes, which store a scope together with its entry and exit sequences.
    /// </summary>
    public abstract class LowlevelUnityModelProgramBuilder<TConnectedScope, TScope, TSequence, TMultiwayBranch, TProgram> :
        ProgramBuilder<
            TConnectedScope,
            TScope,
            TSequence,
            Step,
            MotorDur,
            Condition,
            TMultiwayBranch,
            AnalogMeasurementSource,
            DiscreteMeasurementSource,
            TProgram
            >
            where TSequence : class
    {
        /// <summary>
        /// In the concrete builder this creates the root scope, so it has to run before anything
        /// reads that scope.
        /// </summary>
        public abstract void OnBegin();
        /// <summary>
        /// The concrete builder returns the root scope itself as the program.
        /// </summary>
        public abstract TProgram OnEnd();
        public abstract TScope GetRootScope();
        /// <summary>
        /// Appends a new sequence to the given scope; the concrete builder generates an id when
        /// none is given.
        /// </summary>
        public abstract NonNull<TSequence> AddSequence(TScope scope, int x0, int y0, string id, TSequence predecessor);
        public abstract void AddComment(TScope scope, int x0, int y0, int w, int h, CommentColor color, string comment, string id);
        public abstract TScope CreateScope();
        /// <summary>
        /// Pairs a body scope with its entry and exit sequences, the form in which loop and branch
        /// bodies are handed to the steps below.
        /// </summary>
        public abstract TConnectedScope CreateConnectedScope(TScope scope, TSequence entry, TSequence exit);
        public abstract void AddStepToSequence(TSequence seq, Step step, string step_id);
        public abstract Step AddLoopStep(Condition untilCond, TConnectedScope bodyScope, StretchableDimensions dims);
        public abstract Step AddIfThenBranchStep(Condition cond, TConnectedScope thenScope, TConnectedScope elseScope, BranchCase<TConnectedScope>[] extraCases, int selected_case, StretchableDimensions dims);
        /// <summary>
        /// The branch object comes back through the out parameter so AddMultiWayCase and
        /// CloseMultiWayBranch can reach it later.
        /// </summary>
        public abstract Step AddMultiWayBranchStep(DiscreteMeasurementSource src, out TMultiwayBranch branch, StretchableDimensions dims);
        public abstract void AddMultiWayCase(TMultiwayBranch branch, BranchCase<TConnectedScope> caseToAdd);
        public abstract void CloseMultiWayBranch(TMultiwayBranch branch, int default_case, int selected_case);
        

        /// <summary>
        /// Protected, so only subclasses create instances.
        /// </summary>
        protected LowlevelUnityModelProgramBuilder() { }

        public Step AddMotorStep(
            MotorType type,
            OutputPort port,
            MotorOn? on,
            MotorDur? duration,
            MotorOff? off)
        {
            // Null on, duration or off parts are passed to the MotorStep as they are.
            return new MotorStep(type, port, on, duration, off);
        }


        public MotorDur NewTimeMotorDuration(double seconds)
        {
            // Each duration kind is wrapped in MotorDur, so the motor, steering and tank steps
            // accept time, rotations or degrees through one parameter.
            return new MotorDur(new TimeMotorDur(seconds));
        }

        public MotorDur NewRotationsMotorDuration(double rotations)
        {
            return new MotorDur(new RotationsMotorDur(rotations));
        }

        public MotorDur NewDegreesMotorDuration(double degrees)
        {
            return new MotorDur(new DegreesMotorDur(degrees));
        }


        public Step AddMoveSteeringStep(
            OutputPort port1,
            OutputPort port2,
            MotorSteeringOn? on,
            MotorDur? duration,
            MotorOff? off)
        {
            // Steering and tank steps both take two output ports and differ in the kind of
            // on-settings they carry.
            return new MoveSteeringStep(port1, port2, on, duration, off);
        }

        public Step AddMoveTankStep(
            OutputPort port1,
            OutputPort port2,
            DualMotorOn? on,
            MotorDur? duration,
            MotorOff? off)
        {
            return new MoveTankStep(port1, port2, on, duration, off);
        }

        public Step AddPlayToneStep(float freq, float duration, float volume, SoundPlayMode playMode)
        {
            return new PlayToneStep(freq, duration, volume, playMode);
        }

        public Step AddPlayNoteStep(string noteName, float duration, float volume, SoundPlayMode playMode)
        {
            return new PlayNoteStep(noteName, duration, volume, playMode);
        }

        /// <summary>
        /// Virtual, like AddDrawImageStep: these are the two steps that refer to a resource by file
        /// name, and a subclass may override them.
        /// </summary>
        public virtual Step AddPlaySoundFileStep(string fileName, SoundType soundType, float volume,
            SoundPlayMode playMode)
        {
            return new PlaySoundFileStep(fileName, soundType, volume, playMode);
        }

        public Step AddStopSoundStep()
        {
            return new StopSoundStep();
        }


        public Step AddBrickLightStep(BrickLEDColor color, BrickLEDPattern pattern)
        {
            return new BrickLightStep(color, pattern);
        }


        public Step AddDrawClearStep()
        {
            return new DrawClearStep();
        }

        public Step AddDrawPointStep(float x, float y, bool clear, bool reverse)
        {
            return new DrawPointStep(x, y, clear, reverse);
        }

        public Step AddDrawLineStep(float x1, float y1, float x2, float y2, bool clear, bool reverse)
        {
            return new DrawLineStep(x1, y1, x2, y2, clear, reverse);
        }

        public Step AddDrawRectangleStep(float x, float y, float w, float h, bool fill, bool clear, bool reverse)
        {
            return new DrawRectangleStep(x, y, w, h, fill, clear, reverse);
        }

        public Step AddDrawCircleStep(float x, float y, float r, bool fill, bool clear, bool reverse)
        {
            return new DrawCircleStep(x, y, r, fill, clear, reverse);
        }

        public Step AddDrawTextStep(string text, FontID font, ScreenUnit unit, float x, float y, bool clear, bool reverse)
        {
            return new DrawTextStep(text, font, unit, x, y, clear, reverse);
        }

        public virtual Step AddDrawImageStep(string fileName, float x, float y, bool clear, bool reverse)
        {
            return new DrawImageStep(fileName, x, y, clear, reverse);
        }

        public Step AddStartStep()
        {
            return new StartStep();
        }

        public Step AddWaitStep(Condition until_cond)
        {
            // The wait step holds only the given condition.
            return new WaitStep(until_cond);
        }


        public Condition NewNeverCondition()
        {
            return new NeverCondition();
        }

        public Condition NewCountCondition(int count)
        {
            return new CountCondition(count);
        }

        public Condition NewTimeCondition(double seconds)
        {
            return new TimeRelativeCondition(seconds);
        }

        public Condition NewDiscreteMembershipCondition(DiscreteMeasurementSource src, uint is_in_bitmask)
        {
            // The bitmask is passed through unchanged to the condition.
            return new DiscreteMembershipCondition(src, is_in_bitmask);
        }

        public Condition NewDiscreteChangeCondition(DiscreteMeasurementSource src)
        {
            return new DiscreteChangeCondition(src);
        }

        public Condition NewCompareCondition(AnalogMeasurementSource src, Comparison comparison, double threshold)
        {
            return new CompareCondition(src, comparison, threshold);
        }

        public Condition NewChangeCondition(AnalogMeasurementSource src, ChangeDirection direction, double amount)
        {
            return new ChangeCondition(src, direction, amount);
        }


        public AnalogMeasurementSource NewReflectedLightIntensitySource(InputPort port)
        {
            // Each measurement source combines a BlockDefs definition with a port and a channel;
            // sources without a channel choice use channel 1.
            return new AnalogMeasurementSource(BlockDefs.BlockDefs.ams_ReflectedLight, port, 1);
        }

        public AnalogMeasurementSource NewAmbientLightIntensitySource(InputPort port)
        {
            return new AnalogMeasurementSource(BlockDefs.BlockDefs.ams_AmbientLight, port, 1);
        }

        public AnalogMeasurementSource NewIRProximitySource(InputPort port)
        {
            return new AnalogMeasurementSource(BlockDefs.BlockDefs.ams_IRProximity, port, 1);
        }

        public AnalogMeasurementSource NewIRBeaconHeadingSource(InputPort port, int channel)
        {
            // Only the IR beacon sources and the IR remote take their channel from the caller.
            return new AnalogMeasurementSource(BlockDefs.BlockDefs.ams_IRBeaconHeading, port, channel);
        }

        public AnalogMeasurementSource NewIRBeaconProximitySource(InputPort port, int channel)
        {
            return new AnalogMeasurementSource(BlockDefs.BlockDefs.ams_IRBeaconProximity, port, channel);
        }

        /// <summary>
        /// Any unit other than Cm is treated as inches.
        /// </summary>
        public AnalogMeasurementSource NewUltrasonicDistanceSource(InputPort port, LengthUnit unit)
        {
            IAnalogMeasurementSource source;
            if (unit == LengthUnit.Cm)
            {
                source = BlockDefs.BlockDefs.ams_USDistanceCentimeters;
            }
            else
            {
                source = BlockDefs.BlockDefs.ams_USDistanceInches;
            }
            // The unit only chooses the definition; the port and channel 1 are the same for both
            // units.
            return new AnalogMeasurementSource(source, port, 1);
        }

        public AnalogMeasurementSource NewGyroAngleSource(InputPort port)
        {
            return new AnalogMeasurementSource(BlockDefs.BlockDefs.ams_GyroAngle, port, 1);
        }

        public AnalogMeasurementSource NewGyroRateSource(InputPort port)
        {
            return new AnalogMeasurementSource(BlockDefs.BlockDefs.ams_GyroRate, port, 1);
        }


        public AnalogMeasurementSource NewMotorRotationsSource(OutputPort port)
        {
            // Motor sources pass an OutputPort where sensor sources pass an InputPort.
            return new AnalogMeasurementSource(BlockDefs.BlockDefs.ams_MotorRotations, port, 1);
        }

        public AnalogMeasurementSource NewMotorDegreesSource(OutputPort port)
        {
            return new AnalogMeasurementSource(BlockDefs.BlockDefs.ams_MotorDegrees, port, 1);
        }

        public AnalogMeasurementSource NewMotorSpeedSource(OutputPort port)
        {
            return new AnalogMeasurementSource(BlockDefs.BlockDefs.ams_MotorSpeed, port, 1);
        }


        public DiscreteMeasurementSource NewUltrasonicPresenceSource(InputPort port)
        {
            return new DiscreteMeasurementSource(BlockDefs.BlockDefs.dms_USPresence, port, 1);
        }

        public DiscreteMeasurementSource NewTouchSource(InputPort port)
        {
            return new DiscreteMeasurementSource(BlockDefs.BlockDefs.dms_Touch, port, 1);
        }

        public DiscreteMeasurementSource NewColorSource(InputPort port)
        {
            return new DiscreteMeasurementSource(BlockDefs.BlockDefs.dms_Color, port, 1);
        }

        public DiscreteMeasurementSource NewIRRemoteSource(InputPort port, int channel)
        {
            return new DiscreteMeasurementSource(BlockDefs.BlockDefs.dms_IRRemote, port, channel);
        }

        public DiscreteMeasurementSource NewPressedBrickButtonSource()
        {
            // The brick buttons have no sensor port; casting null to InputPort? gives it a type,
            // so the call binds to the port-based constructor.
            return new DiscreteMeasurementSource(BlockDefs.BlockDefs.dms_PressedBrickButton, (InputPort?)null, 1);
        }

        public DiscreteMeasurementSource NewBrickButtonsCheckSource(uint buttonSet, ButtonCheckType check)
        {
            // Here the button set and check type stand in for the port and channel used by the
            // other sources.
            return new DiscreteMeasurementSource(BlockDefs.BlockDefs.dms_BrickButtonsCheck, buttonSet, check);
        }

    }

    /// <summary>
    /// Concrete builder over Scope, Sequence and CaseSwitchStep; the program type is Scope too, so
    /// the finished program is just its root scope.
    /// </summary>
    public class UnityModelProgramBuilder : LowlevelUnityModelProgramBuilder<
            ConnectedScope,
            Scope,
            Sequence,
            CaseSwitchStep,
            Scope
            >
    {
        /// <summary>
        /// Set by OnBegin; until then it is null, and OnEnd and GetRootScope return null.
        /// </summary>
        private Scope rootScope;

        public UnityModelProgramBuilder() : base() { }

        public override void OnBegin()
        {
            rootScope = new Scope();
        }

        public override Scope OnEnd()
        {
            return rootScope;
        }

        public override Scope GetRootScope()
        {
            return rootScope;
        }

        public override NonNull<Sequence> AddSequence(Scope scope, int x0, int y0, string id, Sequence predecessor)
        {
            // A missing id becomes a new GUID string, so every sequence created here has an id.
            if (id == null)
                id = System.Guid.NewGuid().ToString();
            var seq = new Sequence(id, x0, y0, predecessor);
            // The sequence is added to the scope passed in, which need not be the root scope.
            scope.sequences.Add(seq);
            return new NonNull<Sequence>(seq);
        }

        public override void AddComment(Scope scope, int x0, int y0, int w, int h, CommentColor color, string comment, string id)
        {
            // Unlike sequences, a comment keeps a null id as it is.
            scope.comments.Add(new Comment(x0, y0, w, h, color, comment, id));
        }

        public override Scope CreateScope()
        {
            return new Scope();
        }

        public override ConnectedScope CreateConnectedScope(Scope scope, Sequence entry, Sequence exit)
        {
            return new ConnectedScope(scope, entry, exit);
        }

        public override void AddStepToSequence(Sequence seq, Step step, string step_id)
        {
            // The step is paired with step_id as given; no id is generated here.
            seq.steps.Add(new StepWithID(step, step_id));
        }

        public override Step AddLoopStep(Condition untilCond, ConnectedScope bodyScope, StretchableDimensions dims)
        {
            // The LoopStep constructor takes the body first and the condition second, the reverse
            // of this method's parameters.
            return new LoopStep(bodyScope, untilCond, dims);
        }

        public override Step AddIfThenBranchStep(Condition cond, ConnectedScope thenScope, ConnectedScope elseScope, BranchCase<ConnectedScope>[] extraCases, int selected_case, StretchableDimensions dims)
        {
            // All arguments go straight to the step, including extraCases and selected_case.
            return new IfThenSwitchStep(cond, thenScope, elseScope, extraCases, selected_case, dims);
        }

        public override Step AddMultiWayBranchStep(DiscreteMeasurementSource src, out CaseSwitchStep branch, StretchableDimensions dims)
        {
            // The returned step and the out handle are the same CaseSwitchStep, so cases added
            // later through the handle appear in the returned step.
            branch = new CaseSwitchStep(src, dims);
            return branch;
        }

        public override void AddMultiWayCase(CaseSwitchStep branch, BranchCase<ConnectedScope> caseToAdd)
        {
            // Only the case's when_value and body are forwarded.
            branch.AddCase(caseToAdd.when_value, caseToAdd.body);
        }

        public override void CloseMultiWayBranch(CaseSwitchStep branch, int default_case, int selected_case)
        {
            // The default and selected case numbers are stored together on the switch step.
            branch.SetDefaultCaseNr(default_case, selected_case);
        }
    }
}
