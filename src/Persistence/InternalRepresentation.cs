using System;
using System.Collections.Generic;
using EV3Programs.Representation;

namespace Persistence {
	/// <summary>
	/// Display drawing image expression.
	/// </summary>
	/// <param name="fileName">Image file name on EV3 device, possibly empty.</param>
	public class DrawImageStep: BaseDisplayStep {
		public readonly string fileName;

		public DrawImageStep(string fileName, float x, float y, bool clear, bool reverse): base(x, y, clear, reverse) {
			this.fileName = fileName;
		}

		protected override BlockDefs.IBlockModeDefinition DisplayBlockModeDefinition() {
			return BlockDefs.BlockDefs.m_Display_File;
		}
	}

    /// <summary>
    /// EV3 brick light statement.
    /// </summary>
    /// <remarks>
    /// Applies to the EV3 brick's own indicator light.
    /// To a program on the EV3 brick, it is a write output.
    /// </remarks>
    public class BrickLightStep: Step {
		public readonly BrickLEDColor color;
		public readonly BrickLEDPattern pattern;

		public BrickLightStep(BrickLEDColor color, BrickLEDPattern pattern) {
			this.color = color;
			this.pattern = pattern;
		}

		public override BlockDefs.IBlockDefinition GetBlockDefinition() {
			return BlockDefShortcuts.Instance.LED;
		}

		public override BlockDefs.IBlockModeDefinition GetBlockModeDefinition() {
			// BLACK, the colour the off mode is saved as, is tested first, so it maps to the off mode
			// whatever the pattern is.
			if (color == BrickLEDColor.BLACK) {
				return BlockDefs.BlockDefs.m_LED_Off;
			} else if (color == BrickLEDColor.GREEN && pattern == BrickLEDPattern.PULSE) {
				// Green with the pulse pattern is shown as the reset mode rather than as an
				// ordinary on mode with those settings.
				return BlockDefs.BlockDefs.m_LED_Reset;
			} else {
				return BlockDefs.BlockDefs.m_LED_On;
			}
		}
	}

	/// <summary>
	/// Sound output block.
	/// </summary>
	public abstract class BaseSoundStep: ActionStep {
		public override BlockDefs.IBlockDefinition GetBlockDefinition() {
			return BlockDefShortcuts.Instance.Sound;
		}

		public override BlockDefs.IBlockModeDefinition GetBlockModeDefinition() {
			return SoundBlockModeDefinition();
		}

		protected abstract BlockDefs.IBlockModeDefinition SoundBlockModeDefinition();
		protected BaseSoundStep() {
		}
	}

	/// <summary>
	/// Stop sound output.
	/// </summary>
	public class StopSoundStep: BaseSoundStep {
		public StopSoundStep() {
		}

		protected override BlockDefs.IBlockModeDefinition SoundBlockModeDefinition() {
			return BlockDefs.BlockDefs.m_Sound_Stop;
		}
	}

	/// <summary>
	/// Play a single synthesized frequency sound output block.
	/// </summary>
	/// <param name="frequency">Frequency in Hz.</param>
	/// <param name="duration">Duration in seconds. (1 second == 1000 ms)</param>
	/// <param name="volume">Volume percent.</param>
	public class PlayToneStep: BaseSoundStep {
		public readonly float frequency;
		public readonly float duration;
		public readonly float volume;
		public readonly SoundPlayMode playMode;

		public PlayToneStep(float frequency, float duration, float volume, SoundPlayMode playMode) {
			this.frequency = frequency;
			this.duration = duration;
			this.volume = volume;
			this.playMode = playMode;
		}

		protected override BlockDefs.IBlockModeDefinition SoundBlockModeDefinition() {
			return BlockDefs.BlockDefs.m_Sound_Tone;
		}
	}

	/// <summary>
	/// Play a single note as if playing on a virtual instrument.
	/// </summary>
	/// <param name="noteName">EV3 note name, for example "E6".</param>
	/// <param name="duration">Duration in seconds.</param>
	/// <param name="volume">Volume percent.</param>
	public class PlayNoteStep: BaseSoundStep {
		public readonly string noteName;
		public readonly float duration;
		public readonly float volume;
		public readonly SoundPlayMode playMode;

		public PlayNoteStep(string noteName, float duration, float volume, SoundPlayMode playMode) {
			this.noteName = noteName;
			this.duration = duration;
			this.volume = volume;
			this.playMode = playMode;
		}

		protected override BlockDefs.IBlockModeDefinition SoundBlockModeDefinition() {
			return BlockDefs.BlockDefs.m_Sound_Note;
		}
	}

	/// <summary>
	/// Play sound from a sound file (*.rsf) on the EV3 device.
	/// </summary>
	/// <param name="fileName">File name of sound file on EV3 device.</param>
	/// <param name="volume">Volume percent.</param>
	public class PlaySoundFileStep: BaseSoundStep {
		public readonly string fileName;
		public readonly SoundType soundType;
		public readonly float volume;
		public readonly SoundPlayMode playMode;

		public PlaySoundFileStep(string fileName, SoundType soundType, float volume, SoundPlayMode playMode) {
			this.fileName = fileName;
			this.soundType = soundType;
			this.volume = volume;
			this.playMode = playMode;
		}

		protected override BlockDefs.IBlockModeDefinition SoundBlockModeDefinition() {
			// A CustomSound is shown as the record mode; every other sound type is shown as the
			// file mode, although both play a file.
			return soundType is CustomSound ? BlockDefs.BlockDefs.m_Sound_Record : BlockDefs.BlockDefs.m_Sound_File;
		}
	}

	public class WaitStep: Step {
		public readonly Condition untilCond;

		public WaitStep(Condition untilCond) {
			this.untilCond = untilCond;
		}

		public override BlockDefs.IBlockDefinition GetBlockDefinition() {
			return BlockDefs.BlockDefs.b_Wait;
		}

		/// <summary>
		/// One mapper per step type, created once and shared by all instances; it is built with the
		/// wait block so modes come from that block's definitions.
		/// </summary>
		private static readonly ConditionVisitor<BlockDefs.IBlockModeDefinition> cond2mode = new ConditionToMode(BlockDefs.BlockDefs.b_Wait);

		public override BlockDefs.IBlockModeDefinition GetBlockModeDefinition() {
			// untilCond must not be null, since the dispatch runs on it.
			return untilCond.Visit<BlockDefs.IBlockModeDefinition>(cond2mode);
		}

		public override string ToString() {
			return GetType().Name + "(cond=" + untilCond + ")";
		}
	}

	/// <summary>
	/// For a stack block which is stretchable: can have dynamic height and width.
	/// </summary>
	public abstract class StretchableStep: Step {
		public readonly StretchableDimensions dims;

		public StretchableStep(StretchableDimensions dims) {
			this.dims = dims;
		}
	}

	/// <summary>
	/// A loop block is a do-while loop,
	/// or to explicitly support this "repetition mode",
	/// a wait-loop.
	/// </summary>
	public class LoopStep: StretchableStep {
		public readonly ConnectedScope bodyScope;
		public readonly Condition untilCond;

		public LoopStep(ConnectedScope bodyScope, Condition untilCond, StretchableDimensions dims): base(dims) {
			this.bodyScope = bodyScope;
			this.untilCond = untilCond;
		}

		public override BlockDefs.IBlockDefinition GetBlockDefinition() {
			return BlockDefShortcuts.Instance.Loop;
		}

		/// <summary>
		/// Built with the loop block, so the same condition type gives a loop mode here and a wait
		/// mode in WaitStep.
		/// </summary>
		private static readonly ConditionVisitor<BlockDefs.IBlockModeDefinition> cond2mode = new ConditionToMode(BlockDefShortcuts.Instance.Loop);

		public override BlockDefs.IBlockModeDefinition GetBlockModeDefinition() {
			// A NeverCondition gives the repeat-forever mode and a CountCondition gives a fixed
			// count; the mapper makes that choice.
			return untilCond.Visit<BlockDefs.IBlockModeDefinition>(cond2mode);
		}
	}

	/// <summary>
	/// A switch block can switch on: a boolean condition.
	/// </summary>
	public class IfThenSwitchStep: StretchableStep {
		public readonly Condition cond;
		public readonly ConnectedScope thenScope;
		public readonly ConnectedScope elseScope;
		// support for additional cases in the switch
		public readonly BranchCase<ConnectedScope>[] extraCases;
		/// <summary>
		/// The index of the case shown in the editor; it is stored without any range check against
		/// the then, else and extra cases.
		/// </summary>
		public readonly int selectedCase;

		public IfThenSwitchStep(
			Condition cond, ConnectedScope thenScope, ConnectedScope elseScope,
		    BranchCase<ConnectedScope>[] extraCases, int selectedCase,
		    StretchableDimensions dims
		): base(dims) {
			this.cond = cond;
			this.thenScope = thenScope;
			this.elseScope = elseScope;
			this.extraCases = extraCases;
			this.selectedCase = selectedCase;
		}

		public override BlockDefs.IBlockDefinition GetBlockDefinition() {
			return BlockDefShortcuts.Instance.Switch;
		}

		private static readonly ConditionToMode cond2mode = new ConditionToMode(BlockDefShortcuts.Instance.Switch);

		public override BlockDefs.IBlockModeDefinition GetBlockModeDefinition() {
			return cond.Visit<BlockDefs.IBlockModeDefinition>(cond2mode);
		}
	}

	public class MultiWayBranch {
		// When scope:
		public readonly System.Nullable<int> when_value; // null is for the "Otherwise" case
		public readonly ConnectedScope scope;

		public MultiWayBranch(System.Nullable<int> when_value, ConnectedScope scope) {
			this.when_value = when_value;
			this.scope = scope;
		}
	}

	public class CaseSwitchStep: StretchableStep {
		public readonly DiscreteMeasurementSource selector;
		public readonly List<MultiWayBranch> branches;

		/// <summary>
		/// Both numbers stay 0 until SetDefaultCaseNr is called, and they are not checked against
		/// the number of branches.
		/// </summary>
		public int DefaultCaseNr { get; private set; }
		public int SelectedCaseNr { get; private set; }

		public CaseSwitchStep(DiscreteMeasurementSource selector, StretchableDimensions dims): base(dims) {
			this.selector = selector;
			this.branches = new List<MultiWayBranch>();
		}

		/// <summary>
		/// Branches keep their insertion order, and the case numbers refer to that order. Duplicate
		/// values are not rejected.
		/// </summary>
		public void AddCase(System.Nullable<int> when_value, ConnectedScope scope) {
			branches.Add(new MultiWayBranch(when_value, scope));
		}

		/// <summary>
		/// The default and selected case numbers are set together, so a caller that changes one
		/// must pass the current value of the other.
		/// </summary>
		public void SetDefaultCaseNr(int defaultCaseNr, int selectedCaseNr) {
			this.DefaultCaseNr = defaultCaseNr;
			this.SelectedCaseNr = selectedCaseNr;
		}

		public override BlockDefs.IBlockDefinition GetBlockDefinition() {
			return BlockDefShortcuts.Instance.Switch;
		}

		private static readonly ConditionToMode cond2mode = new ConditionToMode(BlockDefShortcuts.Instance.Switch);

		public override BlockDefs.IBlockModeDefinition GetBlockModeDefinition() {
			// The mode comes from the selector source and not from a Condition, which is why this
			// step has no condition field.
			return cond2mode.SelectorMode(selector);
		}
	}

	/// <summary>
	/// Scope that is connected in the statement block sequence.
	/// </summary>
	public class ConnectedScope: Scope {
		public readonly Sequence entry;
		public readonly Sequence exit;

		/// <summary>
		/// The scope's sequences and comments are passed to the base constructor from org, and
		/// entry and exit mark where the scope joins the surrounding sequence.
		/// </summary>
		public ConnectedScope(Scope org, Sequence entry, Sequence exit): base(org.sequences, org.comments) {
			this.entry = entry;
			this.exit = exit;
		}
	}

	/// <summary>
	/// Wraps the abstract duration in a struct so a motor duration field always has a value holder;
	/// dur can still be null.
	/// </summary>
	public struct MotorDur: ISerializedObject {
		public readonly ConcreteMotorDur dur;

		public MotorDur(ConcreteMotorDur dur) {
			this.dur = dur;
		}
	}

	/// <summary>
	/// The subclass type sets the unit: seconds, rotations or degrees.
	/// </summary>
	public abstract class ConcreteMotorDur: ISerializedObject {
	}

	public class TimeMotorDur: ConcreteMotorDur {
		public readonly double seconds;

		public TimeMotorDur(double seconds) {
			this.seconds = seconds;
		}
	}

	public class RotationsMotorDur: ConcreteMotorDur {
		public readonly double rotations;

		public RotationsMotorDur(double rotations) {
			this.rotations = rotations;
		}
	}

	public class DegreesMotorDur: ConcreteMotorDur {
		public readonly double degrees;

		public DegreesMotorDur(double degrees) {
			this.degrees = degrees;
		}
	}

	/// <summary>
	/// Each subclass's Visit calls exactly one visitor method, so adding a condition type means
	/// adding an abstract method to ConditionVisitor and handling it in every visitor.
	/// </summary>
	public abstract class Condition: ISerializedObject {
		// Visitor Pattern
		public abstract R Visit<R>(ConditionVisitor<R> v);
	}

	public class NeverCondition: Condition {
		public NeverCondition() {
		}

		// Visitor Pattern
		public override R Visit<R>(ConditionVisitor<R> v) {
			return v.Never(this);
		}
	}

	/// <summary>
	/// Block pass count == value
	/// </summary>
	public class CountCondition: Condition {
		public readonly int count;

		public CountCondition(int count) {
			this.count = count;
		}

		// Visitor Pattern
		public override R Visit<R>(ConditionVisitor<R> v) {
			return v.Count(this);
		}
	}

	public class TimeRelativeCondition: Condition {
		public readonly double seconds;

		public TimeRelativeCondition(double seconds) {
			this.seconds = seconds;
		}

		// Visitor Pattern
		public override R Visit<R>(ConditionVisitor<R> v) {
			return v.TimeRelative(this);
		}
	}

	public class CompareCondition: Condition {
		public readonly AnalogMeasurementSource source;
		public readonly Comparison comparison;
		public readonly double threshold;

		public CompareCondition(AnalogMeasurementSource source, Comparison comparison, double threshold) {
			this.source = source;
			this.comparison = comparison;
			this.threshold = threshold;
		}

		// Visitor Pattern
		public override R Visit<R>(ConditionVisitor<R> v) {
			return v.Compare(this);
		}
	}

	public class ChangeCondition: Condition {
		public readonly AnalogMeasurementSource source;
		public readonly ChangeDirection changeDirection;
		public readonly double amount;

		public ChangeCondition(AnalogMeasurementSource source, ChangeDirection changeDirection, double amount) {
			this.source = source;
			this.changeDirection = changeDirection;
			this.amount = amount;
		}

		// Visitor Pattern
		public override R Visit<R>(ConditionVisitor<R> v) {
			return v.Change(this);
		}

		public override string ToString() {
			return GetType().Name + "(src=" + source + " dir=" + changeDirection + " amount=" + amount +")";
		}
	}

	public class DiscreteMembershipCondition: Condition {
		public readonly DiscreteMeasurementSource source;
		/// <summary>
		/// Each set bit selects one discrete value the reading may match; for example 0b101 accepts
		/// values 0 and 2.
		/// </summary>
		public readonly uint bitmask;

		public DiscreteMembershipCondition(DiscreteMeasurementSource source, uint bitmask) {
			this.source = source;
			this.bitmask = bitmask;
		}

		// Visitor Pattern
		public override R Visit<R>(ConditionVisitor<R> v) {
			return v.DiscreteMembership(this);
		}
	}

	public class DiscreteChangeCondition: Condition {
		public readonly DiscreteMeasurementSource source;

		public DiscreteChangeCondition(DiscreteMeasurementSource source) {
			this.source = source;
		}

		// Visitor Pattern
		public override R Visit<R>(ConditionVisitor<R> v) {
			return v.DiscreteChange(this);
		}
	}

	/// <summary>
	/// Analog measurement source descriptor,
	/// with a selected port, depending on the sensor type.
	/// </summary>
	public struct AnalogMeasurementSource {
		public readonly BlockDefs.IAnalogMeasurementSource type;
		public readonly InputPort? port;
		public readonly OutputPort? portOut;
		public readonly int channel;

		/// <summary>
		/// Input-port constructor: portOut is always null here, so at most one of port and portOut
		/// is set.
		/// </summary>
		public AnalogMeasurementSource(BlockDefs.IAnalogMeasurementSource type, InputPort? port, int channel = 1) {
			this.type = type;
			this.port = port;
			this.portOut = null;
			this.channel = channel;
		}

		/// <summary>
		/// Output-port constructor, used for motor readings: port is always null here.
		/// </summary>
		public AnalogMeasurementSource(BlockDefs.IAnalogMeasurementSource type, OutputPort? portOut, int channel = 1) {
			this.type = type;
			this.portOut = portOut;
			this.port = null;
			this.channel = channel;
		}
	}

	/// <summary>
	/// Discrete measurement source descriptor,
	/// with a selected port, depending on the sensor type.
	/// </summary>
	public struct DiscreteMeasurementSource {
		public readonly BlockDefs.IDiscreteMeasurementSource type;
		public readonly InputPort? port;
		public readonly int channel;
		public readonly uint buttonSet;
		public readonly ButtonCheckType? check;

		/// <summary>
		/// For sensors that are reached via input ports.
		/// </summary>
		public DiscreteMeasurementSource(BlockDefs.IDiscreteMeasurementSource type, InputPort? port, int channel = 1) {
			this.type = type;
			this.port = port;
			this.channel = channel;
			this.check = null;
			// No button set for port-based sensors, and check stays null.
			this.buttonSet = 0;
		}

		/// <summary>
		/// For sensors that don't have hardware ports,
		/// for example the brick's buttons.
		/// </summary>
		public DiscreteMeasurementSource(BlockDefs.IDiscreteMeasurementSource type, uint buttonSet, ButtonCheckType? check) {
			this.type = type;
			this.check = check;
			this.buttonSet = buttonSet;
			this.channel = 1;
			this.port = null;
		}
	}

	public abstract class ConditionVisitor<R> {
		public abstract R Never(NeverCondition cond);
		public abstract R Count(CountCondition cond);
		public abstract R TimeRelative(TimeRelativeCondition cond);
		public abstract R Compare(CompareCondition cond);
		public abstract R Change(ChangeCondition cond);
		public abstract R DiscreteMembership(DiscreteMembershipCondition cond);
		public abstract R DiscreteChange(DiscreteChangeCondition cond);
	}

// ModelDiff is a structure of representation changes between two persisted "models"

	// changes towards different representation objects (Comment, Step)
	public class ModelDiff {
		public readonly Dictionary<string, BlockChange>    Blocks      = new Dictionary<string, BlockChange>();
		public readonly Dictionary<string, WireChange>     Wires       = new Dictionary<string, WireChange>();
		/// <summary>
		/// One block can have several tab changes, so each block ID maps to a list instead of to a
		/// single change.
		/// </summary>
		public readonly Dictionary<string, List<TabChange>> Tabs       = new Dictionary<string, List<TabChange>>();
		public readonly Dictionary<string, PrevChange>     Predecessors   = new Dictionary<string, PrevChange>();
		public readonly Dictionary<string, ParentChange>      Parents        = new Dictionary<string, ParentChange>();
		/// <summary>
		/// Keyed by block ID; each entry carries its own ScopeNr, so one block can change the main
		/// street of several scopes.
		/// </summary>
		public readonly Dictionary<string, List<MainStreetChange>> MainStreets = new Dictionary<string, List<MainStreetChange>>();

		public readonly Dictionary<string, PositionChange> Positions = new Dictionary<string, PositionChange>();
		public readonly Dictionary<string, SizeChange>     Sizes     = new Dictionary<string, SizeChange>();

		public readonly Dictionary<string, CommentChange>  Comments   = new Dictionary<string, CommentChange>();
		public readonly Dictionary<string, ParentChange>      CommentParents = new Dictionary<string, ParentChange>();

		/// <summary>
		/// CommentParents is checked here too, so a diff whose only entries are comment parent
		/// changes does not report empty.
		/// </summary>
		public bool IsEmpty => Blocks.Count == 0 && Wires.Count == 0 && Tabs.Count == 0 && Predecessors.Count == 0 && Parents.Count == 0 && MainStreets.Count == 0 && Positions.Count == 0 && Comments.Count == 0 && Sizes.Count == 0 && CommentParents.Count == 0;
	}

	// block changes (Step -> Step)
	public class BlockChange {
		public readonly Step Old;
		public readonly Step New;

		/// <summary>
		/// Old is null for a newly added block and New is null for a removed one, as with the other
		/// change records.
		/// </summary>
		public BlockChange(Step Old, Step New) {
			this.Old = Old;
			this.New = New;
		}
	}

	public class CommentChange {
		public readonly Comment Old;
		public readonly Comment New;

		public CommentChange(Comment Old, Comment New) {
			this.Old = Old;
			this.New = New;
		}
	}

	public class WireChange {
		public readonly string OldID;
		public readonly string NewID;

		public WireChange(string OldID, string NewID) {
			this.OldID = OldID;
			this.NewID = NewID;
		}
	}

	// change state of tab(s) on block
	public class TabChange {}

	// value in tab changed
	public class TabValueChange: TabChange {
		public readonly int Nr;
		public readonly int? Old;
		public readonly int? New;

		public TabValueChange(int Nr, int? Old, int? New) {
			this.Nr = Nr;
			this.Old = Old;
			this.New = New;
		}
	}

	// default or selected index was changed
	public class TabsetChange: TabChange {
		public readonly OldNewPair<int?> Default;
		public readonly OldNewPair<int?> Selected;

		/// <summary>
		/// Passing null for both values of a pair leaves that field null instead of holding an
		/// empty pair.
		/// </summary>
		public TabsetChange(int? defaultOld, int? defaultNew, int? selectedOld, int? selectedNew) {
			// A pair such as (null, 2) is kept, so a new default index that had none before still
			// appears as a change.
			if (defaultOld.HasValue || defaultNew.HasValue)
				this.Default = new OldNewPair<int?>(defaultOld, defaultNew);
			// Each pair is created only when at least one side has a value, so Default or Selected
			// stays null when neither the old nor the new index is known.
			if (selectedOld.HasValue || selectedNew.HasValue)
				this.Selected = new OldNewPair<int?>(selectedOld, selectedNew);
		}
	}

	public class OldNewPair<T> {
		public readonly T Old;
		public readonly T New;
		public OldNewPair(T Old, T New) {
			this.Old = Old;
			this.New = New;
		}
	}

	// predecessor change (null -> something for addition)
	public class PrevChange {
		public readonly string OldID;
		public readonly string NewID;

		public PrevChange(string OldID, string NewID) {
			this.OldID = OldID;
			this.NewID = NewID;
		}
	}

	// main street change (null -> something for addition)
	public class MainStreetChange {
		public readonly int ScopeNr;
		public readonly string OldID;
		public readonly string NewID;

		public MainStreetChange(int ScopeNr, string OldID, string NewID) {
			this.ScopeNr = ScopeNr;
			this.OldID = OldID;
			this.NewID = NewID;
		}
	}

	public class ParentScope {
		public readonly string ParentID;
		public readonly int ScopeNr;
		public ParentScope(string ParentID, int ScopeNr) {
			this.ParentID = ParentID;
			this.ScopeNr = ScopeNr;
		}

		public bool Equals(ParentScope other) {
			// A null argument compares as unequal instead of throwing.
			if (other == null) return false;
			// This is an overload and not an override of object.Equals, so hash-based collections
			// and == still use reference identity. ParentID must not be null or this call throws.
			return ParentID.Equals(other.ParentID) && ScopeNr.Equals(other.ScopeNr);
		}
	}

	// parent change (null -> something for addition)
	public class ParentChange {
		public readonly ParentScope Old;
		public readonly ParentScope New;

		public ParentChange(ParentScope Old, ParentScope New) {
			this.Old = Old;
			this.New = New;
		}
	}

	public class PositionChange {
		public readonly Position Old;
		public readonly Position New;

		public PositionChange(Position Old, Position New) {
			this.Old = Old;
			this.New = New;
		}
	}

	public class Position {
		public readonly float X0;
		public readonly float Y0;

		public Position(float X0, float Y0) {
			this.X0 = X0;
			this.Y0 = Y0;
		}
	}

	public class SizeChange {
		public readonly StretchableDimensions? Old;
		public readonly StretchableDimensions? New;
		
		public SizeChange(StretchableDimensions? Old, StretchableDimensions? New) {
			this.Old = Old;
			this.New = New;
		}
	}
}
