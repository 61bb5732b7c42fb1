/*
 * Defines the first program tree the compiler builds. A Program owns a root Scope, whose Sequences
 * each have an id, a predecessor and an ordered list of steps paired with IDs. Each step and each
 * condition class dispatches itself to the matching method of a visitor, so passes over the tree
 * don't test types themselves. Steps that contain nested scopes, such as loops and switches, also
 * offer a second visit that returns a value. Motor steps share a generic base whose on, duration
 * and off parts may each be missing. A Sequence can also hold a mutable link to its Model2
 * counterpart.
 */
using System;
using System.Collections.Generic;
using EV3Programs.Common;
using EV3Programs.Compiler.Model2;
using EV3Programs.Representation;

namespace EV3Programs.Compiler.Model1
{
    public class Program
    {
        /// <summary>
        /// Every Program starts with its own empty root scope. The field is readonly, but the list
        /// inside it can still be filled.
        /// </summary>
        public readonly Scope rootScope = new Scope();
    }

    public class Scope
    {
        public readonly List<Sequence> sequences;

        /// <summary>
        /// Creates a fresh, empty list, so each such scope owns its sequences.
        /// </summary>
        public Scope()
        {
            this.sequences = new List<Sequence>();
        }

        /// <summary>
        /// Stores the caller's list reference without copying it. Scopes built this way, such as
        /// ConnectedScope, share their sequence list with the scope they came from.
        /// </summary>
        public Scope(List<Sequence> sequences)
        {
            this.sequences = sequences;
        }
    }

    public class Sequence
    {
        public readonly string id;
        public readonly Sequence predecessor;
        public readonly List<StepWithID> steps;

        /// <summary>
        /// This is the only mutable field of a Sequence. The constructor doesn't set it, so it is
        /// null until some later pass assigns the Model2 counterpart.
        /// </summary>
        public Model2.Sequence model2Version;

        /// <summary>
        /// The constructor is internal, so code outside this assembly can only get a Sequence
        /// through Create, which wraps it in NonNull.
        /// </summary>
        internal Sequence(string id, Sequence predecessor)
        {
            this.id = id;
            this.predecessor = predecessor;
            // Each sequence starts with no steps, and callers append StepWithID entries in
            // execution order.
            this.steps = new List<StepWithID>();
        }

        public static NonNull<Sequence> Create(string id, Sequence predecessor)
        {
            return new NonNull<Sequence>(new Sequence(id, predecessor));
        }
    }

    /// <summary>
    /// Keeps a step's ID next to the step, since Step itself has no id field.
    /// </summary>
    public struct StepWithID
    {
        public readonly Step step;
        public readonly string id;
        public StepWithID(Step step, string id)
        {
            this.step = step;
            this.id = id;
        }
    }

    public abstract class Step
    {
        protected Step() { }

        /// <summary>
        /// The base getter returns null rather than an empty list, and only IfSwitchStep and
        /// MultiwayBranch override it. Callers must check for null before reading warnings from any
        /// other step.
        /// </summary>
        public virtual List<CompilerWarning> Warnings
        {
            get { return null; }
        }
        
        /// <summary>
        /// This is double dispatch: each concrete step overrides it to call the single StepVisitor
        /// method named after its own class.
        /// </summary>
        public abstract void Visit(StepVisitor visitor);
    }

    public class StartStep : Step
    {
        public StartStep() { }

        public override void Visit(StepVisitor v)
        {
            v.StartStep(this);
        }
    }

    /// <summary>
    /// The constraint On : struct is needed because the on part is held as Nullable&lt;On&gt;,
    /// which only accepts value types.
    /// </summary>
    public abstract class MotorBaseStep<On> : Step where On : struct
    {
        /// <summary>
        /// Each of the three parts can be absent (HasValue false), independently of the other two.
        /// </summary>
        public readonly Nullable<On> on;
        public readonly Nullable<MotorDur> duration;
        public readonly Nullable<MotorOff> off;

        public MotorBaseStep(Nullable<On> on, Nullable<MotorDur> duration, Nullable<MotorOff> off)
        {
            this.on = on;
            this.duration = duration;
            this.off = off;
        }
    }

    public class MotorStep : MotorBaseStep<MotorOn>
    {
        public readonly MotorType type;
        public readonly OutputPort port;

        public MotorStep(MotorType type, OutputPort port, Nullable<MotorOn> on, Nullable<MotorDur> duration, Nullable<MotorOff> off)
            : base(on, duration, off)
        {
            this.type = type;
            this.port = port;
        }

        public override void Visit(StepVisitor v)
        {
            v.MotorStep(this);
        }
    }

    /// <summary>
    /// Shares the motor base but uses MotorSteeringOn for its on part and drives two output ports
    /// instead of one.
    /// </summary>
    public class MoveSteeringStep : MotorBaseStep<MotorSteeringOn>
    {
        public readonly OutputPort port1;
        public readonly OutputPort port2;

        public MoveSteeringStep(OutputPort port1, OutputPort port2, Nullable<MotorSteeringOn> on, Nullable<MotorDur> duration, Nullable<MotorOff> off)
            : base(on, duration, off)
        {
            this.port1 = port1;
            this.port2 = port2;
        }

        public override void Visit(StepVisitor v)
        {
            v.MoveSteeringStep(this);
        }
    }

    /// <summary>
    /// Has the same two-port shape as MoveSteeringStep, but its on part is DualMotorOn.
    /// </summary>
    public class MoveTankStep : MotorBaseStep<DualMotorOn>
    {
        public readonly OutputPort port1;
        public readonly OutputPort port2;

        public MoveTankStep(OutputPort port1, OutputPort port2, Nullable<DualMotorOn> on, Nullable<MotorDur> duration, Nullable<MotorOff> off)
            : base(on, duration, off)
        {
            this.port1 = port1;
            this.port2 = port2;
        }

        public override void Visit(StepVisitor v)
        {
            v.MoveTankStep(this);
        }
    }

    public class PlayToneStep : Step
    {
        /// <summary>
        /// These are stored as plain floats and are not range-checked here.
        /// </summary>
        public readonly float frequency;
        public readonly float duration;
        public readonly float volume;
        public readonly SoundPlayMode playMode;
        public PlayToneStep(float frequency, float duration, float volume, SoundPlayMode playMode)
        {
            this.frequency = frequency;
            this.duration = duration;
            this.volume = volume;
            this.playMode = playMode;
        }

        public override void Visit(StepVisitor v)
        {
            v.PlayToneStep(this);
        }
    }

    public class PlayNoteStep : Step
    {
        /// <summary>
        /// The note is given by name as a string and is not resolved or checked by this class.
        /// </summary>
        public readonly string noteName;
        public readonly float duration;
        public readonly float volume;
        public readonly SoundPlayMode playMode;
        public PlayNoteStep(string noteName, float duration, float volume, SoundPlayMode playMode)
        {
            this.noteName = noteName;
            this.duration = duration;
            this.volume = volume;
            this.playMode = playMode;
        }

        public override void Visit(StepVisitor v)
        {
            v.PlayNoteStep(this);
        }
    }

    public class PlaySoundFileStep : Step
    {
        /// <summary>
        /// The file name is stored as given; this class does not resolve it against the used
        /// assets.
        /// </summary>
        public readonly string fileName;
        public readonly SoundType soundType;
        public readonly float volume;
        public readonly SoundPlayMode playMode;
        public PlaySoundFileStep(string fileName, SoundType soundType, float volume, SoundPlayMode playMode)
        {
            this.fileName = fileName;
            this.soundType = soundType;
            this.volume = volume;
            this.playMode = playMode;
        }

        public override void Visit(StepVisitor v)
        {
            v.PlaySoundFileStep(this);
        }
    }

    public class StopSoundStep : Step
    {
        public StopSoundStep() { }

        public override void Visit(StepVisitor v)
        {
            v.StopSoundStep(this);
        }
    }

    public class BrickLightStep : Step
    {
        public readonly BrickLEDColor color;
        public readonly BrickLEDPattern pattern;

        public BrickLightStep(BrickLEDColor color, BrickLEDPattern pattern)
        {
            this.color = color;
            this.pattern = pattern;
        }

        public override void Visit(StepVisitor v)
        {
            v.BrickLightStep(this);
        }
    }

    public class DrawClearStep : Step
    {
        public DrawClearStep() { }

        public override void Visit(StepVisitor v)
        {
            v.DrawClearStep(this);
        }
    }

    public class DrawPointStep : Step
    {
        public readonly float x, y;
        /// <summary>
        /// The clear and reverse flags appear on every draw step except DrawClearStep, and they are
        /// stored without interpretation.
        /// </summary>
        public readonly bool clear, reverse;

        public DrawPointStep(float x, float y, bool clear, bool reverse)
        {
            this.x = x;
            this.y = y;
            this.clear = clear;
            this.reverse = reverse;
        }

        public override void Visit(StepVisitor v)
        {
            v.DrawPointStep(this);
        }
    }

    public class DrawLineStep : Step
    {
        public readonly float x1, y1, x2, y2;
        public readonly bool clear, reverse;

        public DrawLineStep(float x1, float y1, float x2, float y2, bool clear, bool reverse)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
            this.clear = clear;
            this.reverse = reverse;
        }

        public override void Visit(StepVisitor v)
        {
            v.DrawLineStep(this);
        }
    }

    public class DrawRectangleStep : Step
    {
        /// <summary>
        /// The rectangle is given by x, y, w and h rather than by two corners.
        /// </summary>
        public readonly float x, y, w, h;
        public readonly bool fill, clear, reverse;

        public DrawRectangleStep(float x, float y, float w, float h, bool fill, bool clear, bool reverse)
        {
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
            this.fill = fill;
            this.clear = clear;
            this.reverse = reverse;
        }

        public override void Visit(StepVisitor v)
        {
            v.DrawRectangleStep(this);
        }
    }

    public class DrawCircleStep : Step
    {
        public readonly float x, y, r;
        public readonly bool fill, clear, reverse;

        public DrawCircleStep(float x, float y, float r, bool fill, bool clear, bool reverse)
        {
            this.x = x;
            this.y = y;
            this.r = r;
            this.fill = fill;
            this.clear = clear;
            this.reverse = reverse;
        }

        public override void Visit(StepVisitor v)
        {
            v.DrawCircleStep(this);
        }
    }

    public class DrawTextStep : Step
    {
        /// <summary>
        /// The text, font, unit and position are all stored verbatim; this class does not measure
        /// or check the text layout.
        /// </summary>
        public readonly string text;
        public readonly FontID font;
        public readonly ScreenUnit unit;
        public readonly float x, y;
        public readonly bool clear, reverse;

        public DrawTextStep(string text, FontID font, ScreenUnit unit, float x, float y, bool clear, bool reverse)
        {
            this.text = text;
            this.font = font;
            this.unit = unit;
            this.x = x;
            this.y = y;
            this.clear = clear;
            this.reverse = reverse;
        }

        public override void Visit(StepVisitor v)
        {
            v.DrawTextStep(this);
        }
    }

    public class DrawImageStep : Step
    {
        public readonly string fileName;
        public readonly float x, y;
        public readonly bool clear, reverse;

        public DrawImageStep(string fileName, float x, float y, bool clear, bool reverse)
        {
            this.fileName = fileName;
            this.x = x;
            this.y = y;
            this.clear = clear;
            this.reverse = reverse;
        }

        public override void Visit(StepVisitor v)
        {
            v.DrawImageStep(this);
        }
    }

    public class WaitStep : Step
    {
        /// <summary>
        /// The only payload is the condition to wait for; which kind of wait it is depends on the
        /// Condition subclass.
        /// </summary>
        public readonly Condition untilCond;

        public WaitStep(Condition untilCond)
        {
            this.untilCond = untilCond;
        }

        public override void Visit(StepVisitor v)
        {
            v.WaitStep(this);
        }
    }

    /// <summary>
    /// Adds VisitWith, which returns a value, on top of the void Visit. Each subclass implements
    /// both, so a pass can choose either visitor.
    /// </summary>
    public abstract class StepWithSubSequences : Step
    {
        protected StepWithSubSequences() { }
        public abstract R VisitWith<R>(StepWithSubSequencesVisitor<R> v);
    }

    public class LoopStep : StepWithSubSequences
    {
        /// <summary>
        /// The loop body is a ConnectedScope, so it names both its entry and its exit sequence as
        /// well as listing its sequences.
        /// </summary>
        public readonly ConnectedScope bodyScope;
        /// <summary>
        /// The loop's stop condition is held as a Condition object and is dispatched through
        /// ConditionVisitor like any other.
        /// </summary>
        public readonly Condition untilCond;

        public LoopStep(ConnectedScope bodyScope, Condition untilCond)
        {
            this.bodyScope = bodyScope;
            this.untilCond = untilCond;
        }

        public override void Visit(StepVisitor v)
        {
            v.LoopStep(this);
        }

        public override R VisitWith<R>(StepWithSubSequencesVisitor<R> v)
        {
            return v.LoopStep(this);
        }
    }

    public class IfSwitchStep : StepWithSubSequences
    {
        /// <summary>
        /// Each instance gets its own warning list, and the Warnings override returns this same
        /// list, so passes can add to it through either access path.
        /// </summary>
        public readonly List<CompilerWarning> warnings = new List<CompilerWarning>();
        public readonly Condition cond;
        /// <summary>
        /// The two branch bodies are separate ConnectedScopes, each with its own entry and exit
        /// sequence.
        /// </summary>
        public readonly ConnectedScope thenScope, elseScope;

        public IfSwitchStep(Condition cond, ConnectedScope thenScope, ConnectedScope elseScope)
        {
            this.cond = cond;
            this.thenScope = thenScope;
            this.elseScope = elseScope;
        }

        public override List<CompilerWarning> Warnings
        {
            get { return warnings; }
        }

        public override void Visit(StepVisitor v)
        {
            v.IfSwitchStep(this);
        }

        public override R VisitWith<R>(StepWithSubSequencesVisitor<R> v)
        {
            return v.IfSwitchStep(this);
        }
    }

    /// <summary>
    /// Starts with no cases and an empty warning list; callers add MultiwayCase entries afterwards.
    /// </summary>
    public abstract class MultiwayBranch : StepWithSubSequences
    {
        public readonly List<MultiwayCase> cases = new List<MultiwayCase>();
        public readonly List<CompilerWarning> warnings = new List<CompilerWarning>();
        /// <summary>
        /// An int auto-property defaults to 0, so the first case is the default until
        /// SetDefaultCaseIndex is called.
        /// </summary>
        public int defaultCaseIndex { get; private set; }

        protected MultiwayBranch() { }

        /// <summary>
        /// The index is stored as given and is not compared with cases.Count.
        /// </summary>
        public void SetDefaultCaseIndex(int idx)
        {
            this.defaultCaseIndex = idx;
        }

        /// <summary>
        /// Subclasses state how many distinct values the branch can switch on; CaseSwitchStep takes
        /// this from its discrete source.
        /// </summary>
        public abstract int DomainSize { get; }

        public override List<CompilerWarning> Warnings
        {
            get { return warnings; }
        }
    }

    public class CaseSwitchStep : MultiwayBranch
    {
        public readonly DiscreteSource disc;

        public CaseSwitchStep(DiscreteSource disc)
        {
            this.disc = disc;
        }

        public override int DomainSize
        {
            // This forwards on every read, so the value follows the source rather than being
            // cached at construction.
            get { return disc.DomainSize; }
        }

        public override void Visit(StepVisitor v)
        {
            v.CaseSwitchStep(this);
        }

        public override R VisitWith<R>(StepWithSubSequencesVisitor<R> v)
        {
            return v.CaseSwitchStep(this);
        }
    }

    /// <summary>
    /// Reuses an existing scope's sequence list (the same list, not a copy) and marks two of its
    /// sequences as entry and exit.
    /// </summary>
    public class ConnectedScope : Scope
    {
        public readonly Sequence entry, exit;

        /// <summary>
        /// For example, given a scope holding sequences A, B and C, new ConnectedScope(scope, A, C)
        /// shares that three-element list, with A as entry and C as exit. Nothing here checks that
        /// entry and exit are in the list.
        /// </summary>
        public ConnectedScope(Scope org, Sequence entry, Sequence exit)
            : base(org.sequences)
        {
            this.entry = entry;
            this.exit = exit;
        }
    }

    public class MultiwayCase
    {
        /// <summary>
        /// This is the value the switch compares against, and it is separate from the case's
        /// position in the cases list.
        /// </summary>
        public readonly int caseValue;
        public readonly ConnectedScope scope;

        public MultiwayCase(int caseValue, ConnectedScope scope)
        {
            this.caseValue = caseValue;
            this.scope = scope;
        }
    }

    /// <summary>
    /// Base class for visitors over AST nodes.
    /// </summary>
    public abstract class StepVisitor
    {
        /// <summary>
        /// Has one abstract method for each of the twenty concrete step classes in this file.
        /// Adding a step type means adding a method here and to every visitor.
        /// </summary>
        protected StepVisitor() { }

        public abstract void StartStep(StartStep step);

        public abstract void MotorStep(MotorStep step);
        public abstract void MoveSteeringStep(MoveSteeringStep step);
        public abstract void MoveTankStep(MoveTankStep step);
        public abstract void WaitStep(WaitStep step);
        public abstract void PlayToneStep(PlayToneStep step);
        public abstract void PlayNoteStep(PlayNoteStep step);
        public abstract void PlaySoundFileStep(PlaySoundFileStep step);
        public abstract void StopSoundStep(StopSoundStep step);
        public abstract void BrickLightStep(BrickLightStep step);
        public abstract void DrawClearStep(DrawClearStep step);
        public abstract void DrawPointStep(DrawPointStep step);
        public abstract void DrawLineStep(DrawLineStep step);
        public abstract void DrawRectangleStep(DrawRectangleStep step);
        public abstract void DrawCircleStep(DrawCircleStep step);
        public abstract void DrawTextStep(DrawTextStep step);
        public abstract void DrawImageStep(DrawImageStep step);

        /// <summary>
        /// The nested-scope steps are also reached through this void visitor, besides
        /// StepWithSubSequencesVisitor.
        /// </summary>
        public abstract void LoopStep(LoopStep step);
        public abstract void IfSwitchStep(IfSwitchStep step);
        public abstract void CaseSwitchStep(CaseSwitchStep step);
    }

    /// <summary>
    /// Base class for visitors over sequence-containing AST nodes.
    /// </summary>
    public abstract class StepWithSubSequencesVisitor<R>
    {
        protected StepWithSubSequencesVisitor() { }

        /// <summary>
        /// These three methods match the three concrete StepWithSubSequences classes; the abstract
        /// MultiwayBranch has no method of its own.
        /// </summary>
        public abstract R LoopStep(LoopStep step);
        public abstract R IfSwitchStep(IfSwitchStep step);
        public abstract R CaseSwitchStep(CaseSwitchStep step);
    }

    #region AST sub-categories

    /// <summary>
    /// Wraps the class-based duration in a struct, so that motor steps can hold it as
    /// Nullable&lt;MotorDur&gt;.
    /// </summary>
    public struct MotorDur
    {
        public readonly ConcreteMotorDur dur;

        public MotorDur(ConcreteMotorDur dur)
        {
            this.dur = dur;
        }
    }

    /// <summary>
    /// The abstract root of the three duration kinds below, which measure time, rotations or
    /// degrees, each as a double.
    /// </summary>
    public abstract class ConcreteMotorDur
    {
        protected ConcreteMotorDur() { }
    }

    public class TimeMotorDur : ConcreteMotorDur
    {
        /// <summary> Duration in seconds. </summary>
        public readonly double seconds;

        public TimeMotorDur(double seconds)
        {
            this.seconds = seconds;
        }
    }

    public class RotationsMotorDur : ConcreteMotorDur
    {
        /// <summary>Duration in rotations.</summary>
        public readonly double rotations;

        public RotationsMotorDur(double rotations)
        {
            this.rotations = rotations;
        }
    }

    public class DegreesMotorDur : ConcreteMotorDur
    {
        /// <summary>Duration in degrees.</summary>
        public readonly double degrees;

        public DegreesMotorDur(double degrees)
        {
            this.degrees = degrees;
        }
    }

    /// <summary>
    /// Conditions dispatch through a generic visitor, so a pass can compute a value of any type R
    /// from a condition.
    /// </summary>
    public abstract class Condition
    {
        protected Condition() { }
        public abstract R Visit<R>(ConditionVisitor<R> v);
    }

    /// <summary>
    /// Has no data; a visitor's Never method decides what a condition that never holds turns into.
    /// </summary>
    public class NeverCondition : Condition
    {
        public NeverCondition() { }

        public override R Visit<R>(ConditionVisitor<R> v)
        {
            return v.Never(this);
        }
    }

    public class CountCondition : Condition
    {
        /// <summary>
        /// Stored as a plain int, which may be zero or negative; no check is made here.
        /// </summary>
        public readonly int count;

        public CountCondition(int count)
        {
            this.count = count;
        }

        public override R Visit<R>(ConditionVisitor<R> v)
        {
            return v.Count(this);
        }
    }

    public class TimeRelativeCondition : Condition
    {
        /// <summary> Duration in seconds. </summary>
        public readonly double seconds;

        public TimeRelativeCondition(double seconds)
        {
            this.seconds = seconds;
        }

        public override R Visit<R>(ConditionVisitor<R> v)
        {
            return v.TimeRelative(this);
        }
    }

    public class CompareCondition : Condition
    {
        public readonly AnalogSource source;
        public readonly Comparison comparison;
        /// <summary>
        /// The threshold is a double and is compared with the analog source through the Comparison
        /// value.
        /// </summary>
        public readonly double threshold;

        public CompareCondition(AnalogSource source, Comparison comparison, double threshold)
        {
            this.source = source;
            this.comparison = comparison;
            this.threshold = threshold;
        }

        public override R Visit<R>(ConditionVisitor<R> v)
        {
            return v.Compare(this);
        }
    }

    public class ChangeCondition : Condition
    {
        public readonly AnalogSource source;
        public readonly ChangeDirection direction;
        /// <summary>
        /// The amount is stored unsigned by convention only; it is a double, and its direction is
        /// carried separately.
        /// </summary>
        public readonly double amount;

        public ChangeCondition(AnalogSource source, ChangeDirection direction, double amount)
        {
            this.source = source;
            this.direction = direction;
            this.amount = amount;
        }

        public override R Visit<R>(ConditionVisitor<R> v)
        {
            return v.Change(this);
        }
    }

    public class DiscreteEqualityCondition : Condition
    {
        public readonly DiscreteSource source;
        /// <summary>
        /// An int compared for equality against the discrete source; it is not checked against the
        /// source's DomainSize.
        /// </summary>
        public readonly int value;

        public DiscreteEqualityCondition(DiscreteSource source, int value)
        {
            this.source = source;
            this.value = value;
        }

        public override R Visit<R>(ConditionVisitor<R> v)
        {
            return v.DiscreteEquality(this);
        }
    }

    public class DiscreteMembershipCondition : Condition
    {
        public readonly DiscreteSource source;
        /// <summary>
        /// A 32-bit unsigned mask, stored as given and not checked against the source's domain.
        /// </summary>
        public readonly uint bitmask;

        public DiscreteMembershipCondition(DiscreteSource source, uint bitmask)
        {
            this.source = source;
            this.bitmask = bitmask;
        }

        public override R Visit<R>(ConditionVisitor<R> v)
        {
            return v.DiscreteMembership(this);
        }
    }

    public class DiscreteChangeCondition : Condition
    {
        public readonly DiscreteSource source;

        /// <summary>
        /// Carries only the source; no threshold or target value is involved.
        /// </summary>
        public DiscreteChangeCondition(DiscreteSource source)
        {
            this.source = source;
        }

        public override R Visit<R>(ConditionVisitor<R> v)
        {
            return v.DiscreteChange(this);
        }
    }

    /// <summary>
    /// Base class for visitors over <see cref="Condition"/>.
    /// </summary>
    public abstract class ConditionVisitor<R>
    {
        protected ConditionVisitor() { }

        /// <summary>
        /// There is one method for each of the eight Condition subclasses in this file. A new
        /// condition type needs a matching method here.
        /// </summary>
        public abstract R Never(NeverCondition cond);
        public abstract R Count(CountCondition cond);
        public abstract R TimeRelative(TimeRelativeCondition cond);
        public abstract R Compare(CompareCondition cond);
        public abstract R Change(ChangeCondition cond);
        public abstract R DiscreteEquality(DiscreteEqualityCondition cond);
        public abstract R DiscreteMembership(DiscreteMembershipCondition cond);
        public abstract R DiscreteChange(DiscreteChangeCondition cond);
    }

    public abstract class AnalogIRChannelSource : AnalogSourceWithPort
    {
        public readonly int channel;

        /// <summary>
        /// Hands the port to AnalogSourceWithPort and keeps the channel number here; the channel's
        /// range is not checked.
        /// </summary>
        public AnalogIRChannelSource(InputPort port, int channel)
            : base(port)
        {
            this.channel = channel;
        }
    }

    #endregion
}
