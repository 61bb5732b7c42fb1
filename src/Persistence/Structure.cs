/*
 * Defines the saved-program model that LoaderUtil reads. A Program holds a root Scope and a
 * ViewState; each Scope holds its Sequences and Comments; each Sequence holds ordered steps paired
 * with ids, plus an optional predecessor sequence. Step subclasses report which block and block
 * mode they become. Motor steps pick the mode by indexing a per-kind table with a mode derived
 * from their duration and off settings, while display steps share the Display block and differ in
 * mode. Fields are readonly, but the lists they refer to stay mutable and are filled after
 * construction.
 */
using System.Collections.Generic;
using System;
using EV3Programs.Representation;

namespace Persistence
{
    #region Program structure

    /// <summary>
    /// Top-level saved program: the root scope's content plus the canvas view state.
    /// </summary>
    public class Program : ISerializedObject
    {
        public readonly ViewState viewState;
        public readonly Scope rootScope;

        public Program(Scope rootScope, ViewState viewState)
        {
            this.rootScope = rootScope;
            this.viewState = viewState;
        }
    }
    /// <summary>
    /// Holds the loose sequences and comments of one scope.
    /// </summary>
    public class Scope : ISerializedObject
    {
        public readonly List<Sequence> sequences;
        public readonly List<Comment> comments;
        public Scope() {
            sequences = new List<Sequence>();
            comments = new List<Comment>();
        }

        /// <summary>
        /// Stores the given lists themselves, so later changes made through the caller's references
        /// show up here.
        /// </summary>
        public Scope(List<Sequence> sequences, List<Comment> comments) {
            this.sequences = sequences;
            this.comments = comments;
        }
    }

    public class ViewState : ISerializedObject
    {
        public ViewState() {}
        /// <summary>
        /// Origin at zero and scale 1. The fields are public and writable, so a change made through
        /// Default is seen by every other user of this shared instance.
        /// </summary>
        public static readonly ViewState Default = new ViewState() {x0 = 0, y0 = 0, scale = 1.0f};
        public float x0;
        public float y0;
        public float scale;
    }

    /// <summary>
    /// An ordered chain of steps at a saved canvas position. predecessor names the sequence whose
    /// last step, or the sequence itself when it has no steps, is wired to this one's first step
    /// during loading.
    /// </summary>
    public class Sequence : ISerializedObject
    {
        public readonly string id;
        public readonly Sequence predecessor;
        public readonly List<StepWithID> steps;
        public readonly float xpos;
        public readonly float ypos;

        /// <summary>
        /// Integer coordinates are stored as floats. steps starts empty and is filled through the
        /// list after construction.
        /// </summary>
        internal Sequence(string id, int x, int y, Sequence predecessor = null) {
            this.id = id;
            this.predecessor = predecessor;
            xpos = x;
            ypos = y;
            steps = new List<StepWithID>();
        }

        /// <summary>
        /// Public way to build a sequence, since the constructor is internal; the result comes
        /// wrapped in NonNull.
        /// </summary>
        public static NonNull<Sequence> Create(string id, int x, int y, Sequence predecessor = null) { return new NonNull<Sequence>(new Sequence(id, x, y, predecessor)); }

        public override string ToString()
        {
            return GetType().Name + "(id=" + id + " position=(" + xpos + "," + ypos + ") #steps=" + steps.Count + ")";
        }
    }

    /// <summary>
    /// Pairs a step with the id its block is registered under; the loader uses this id for every
    /// instruction lookup.
    /// </summary>
    public struct StepWithID : ISerializedObject
    {
        public readonly Step step;
        public readonly string id;

        public StepWithID(Step step, string id) {
            this.step = step;
            this.id = id;
        }

        public override string ToString()
        {
            return GetType().Name + "(id=" + id + " step= " + step + ")";
        }
    }

    
    #endregion

    #region Steps and constituents

    /// <summary>
    /// Maps a saved step to the block definition used when creating its view and to the mode within
    /// that block.
    /// </summary>
    public abstract class Step : ISerializedObject
    {
        protected Step() {
        }

        public abstract BlockDefs.IBlockDefinition GetBlockDefinition();
        public abstract BlockDefs.IBlockModeDefinition GetBlockModeDefinition();
    }

    /// <summary>
    /// Maps to the Start block and its start mode.
    /// </summary>
    public class StartStep : Step
    {
        public StartStep() { }

        public override BlockDefs.IBlockDefinition GetBlockDefinition() { return BlockDefShortcuts.Instance.Start; }
        public override BlockDefs.IBlockModeDefinition GetBlockModeDefinition() { return BlockDefs.BlockDefs.m_Start; }
    }

    public abstract class ActionStep : Step
    {
        protected ActionStep() { }

    }

    #region Comments

    // This is not really a step and as such does not belong here
    public class Comment
    {
        /// <summary>
        /// A missing id is replaced by a fresh GUID string, so every comment carries an id.
        /// </summary>
        public Comment(int x, int y, int w, int h, CommentColor color, string text, string id = null)
        {
            if (id == null) { id = Guid.NewGuid().ToString();}
            this.id = id;
            this.x = x;
            this.y = y;
            width = w;
            height = h;
            this.text = text;
            this.color = color;
        }
        public readonly string id;
        public readonly string text;
        public readonly int x;
        public readonly int y;
        public readonly int width;
        public readonly int height;
        public readonly CommentColor color;
    }

    #endregion

    #region Motor actions

    /// <summary>
    /// Shared motor behaviour: the mode is derived from duration and off, then used as an index
    /// into the subclass's five-entry table.
    /// </summary>
    public abstract class BaseMotorStep : ActionStep
    {
        /// <summary>
        /// Order matters: each member's numeric value indexes the mode tables, which list Stop,
        /// Unlimited, Time, Degrees and Rotations in the same order.
        /// </summary>
        private enum MotorMode { OFF, ON, ON_FOR_SECONDS, ON_FOR_DEGREES, ON_FOR_ROTATIONS }

        public readonly Nullable<MotorDur> duration;
        public readonly Nullable<MotorOff> off;

        /// <summary>
        /// Each table has one entry per MotorMode value, in enum order.
        /// </summary>
        protected static readonly BlockDefs.IBlockModeDefinition[] MOTOR_MODES_MEDIUM = new BlockDefs.IBlockModeDefinition[] { BlockDefs.BlockDefs.m_MediumMotor_Stop, BlockDefs.BlockDefs.m_MediumMotor_Unlimited, BlockDefs.BlockDefs.m_MediumMotor_Time, BlockDefs.BlockDefs.m_MediumMotor_Degrees, BlockDefs.BlockDefs.m_MediumMotor_Rotations };
        protected static readonly BlockDefs.IBlockModeDefinition[] MOTOR_MODES_LARGE = new BlockDefs.IBlockModeDefinition[] { BlockDefs.BlockDefs.m_Motor_Stop, BlockDefs.BlockDefs.m_Motor_Unlimited, BlockDefs.BlockDefs.m_Motor_Time, BlockDefs.BlockDefs.m_Motor_Degrees, BlockDefs.BlockDefs.m_Motor_Rotations };
        protected static readonly BlockDefs.IBlockModeDefinition[] MOTOR_MODES_STEERING = new BlockDefs.IBlockModeDefinition[] { BlockDefs.BlockDefs.m_Move_Stop, BlockDefs.BlockDefs.m_Move_Unlimited, BlockDefs.BlockDefs.m_Move_Time, BlockDefs.BlockDefs.m_Move_Degrees, BlockDefs.BlockDefs.m_Move_Rotations };
        protected static readonly BlockDefs.IBlockModeDefinition[] MOTOR_MODES_TANK = new BlockDefs.IBlockModeDefinition[] { BlockDefs.BlockDefs.m_MoveTank_Stop, BlockDefs.BlockDefs.m_MoveTank_Unlimited, BlockDefs.BlockDefs.m_MoveTank_Time, BlockDefs.BlockDefs.m_MoveTank_Degrees, BlockDefs.BlockDefs.m_MoveTank_Rotations };

        public BaseMotorStep(Nullable<MotorDur> duration, Nullable<MotorOff> off) {
            this.duration = duration;
            this.off = off;
        }

        public override string ToString()
        {
            return GetType().Name + "(duration=" + duration + " off=" + off + ")";
        }

        public override BlockDefs.IBlockModeDefinition GetBlockModeDefinition()
        {
            // Example: a RotationsMotorDur duration gives ON_FOR_ROTATIONS, value 4, which picks
            // the fifth entry, such as m_Motor_Rotations for a large motor.
            return BlockModeDefinitionTable()[(int)TheMotorMode()];
        }

        protected abstract BlockDefs.IBlockModeDefinition[] BlockModeDefinitionTable();
        /// <summary>
        /// duration takes priority over off, and with neither set the motor runs unlimited; the on
        /// settings never affect the mode.
        /// </summary>
        private MotorMode TheMotorMode()
        {
            if (duration.HasValue)
            {
                ConcreteMotorDur dur = duration.Value.dur;
                if (dur is TimeMotorDur) { return MotorMode.ON_FOR_SECONDS; }
                if (dur is RotationsMotorDur) { return MotorMode.ON_FOR_ROTATIONS; }
                if (dur is DegreesMotorDur) { return MotorMode.ON_FOR_DEGREES; }
                // A duration of any other subtype is rejected.
                throw new ArgumentException("duration");
            }
            else
            {
                if (off.HasValue)
                {
                    return MotorMode.OFF;
                }
                else
                {
                    return MotorMode.ON;
                }
            }
        }
    }

    /// <summary>
    /// A single large or medium motor on one port.
    /// </summary>
    public class MotorStep : BaseMotorStep
    {
        public readonly MotorType type;
        public readonly OutputPort port;
        public readonly Nullable<MotorOn> on;
        public MotorStep(MotorType type, OutputPort port, Nullable<MotorOn> on, Nullable<MotorDur> duration, Nullable<MotorOff> off) : base(duration, off) {
            this.type = type;
            this.port = port;
            this.on = on;
        }

        protected override BlockDefs.IBlockModeDefinition[] BlockModeDefinitionTable()
        {
            // Any type other than Large or Medium throws, both here and in GetBlockDefinition.
            switch (type)
            {
                case MotorType.Large: return MOTOR_MODES_LARGE;
                case MotorType.Medium: return MOTOR_MODES_MEDIUM;
                default: throw new ArgumentOutOfRangeException();
            }
        }
        public override string ToString()
        {
            return GetType().Name + "(type=" + type + " port=" + port + " on=" + on + " duration=" + duration + " off=" + off + ")";
        }
        public override BlockDefs.IBlockDefinition GetBlockDefinition()
        {
            switch (type)
            {
                case MotorType.Large: return BlockDefShortcuts.Instance.LargeMotor;
                case MotorType.Medium: return BlockDefShortcuts.Instance.MediumMotor;
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Two-port steering drive that uses the steering mode table.
    /// </summary>
    public class MoveSteeringStep : BaseMotorStep
    {
        public readonly OutputPort port1;
        public readonly OutputPort port2;
        public readonly Nullable<MotorSteeringOn> on;
        public MoveSteeringStep(OutputPort port1, OutputPort port2, Nullable<MotorSteeringOn> on, Nullable<MotorDur> duration, Nullable<MotorOff> off) : base(duration, off) {
            this.port1 = port1;
            this.port2 = port2;
            this.on = on;
        }

        protected override BlockDefs.IBlockModeDefinition[] BlockModeDefinitionTable() { return MOTOR_MODES_STEERING; }
        public override string ToString()
        {
            // Steering and power print as empty when on is absent.
            return GetType().Name + "(port1=" + port1 + " port2=" + port2 + " steering=" + (on.HasValue ? "" + on.Value.steering : "") + " power=" + (on.HasValue ? "" + on.Value.power : "") + " duration=" + duration + " off=" + off + ")";
        }
        public override BlockDefs.IBlockDefinition GetBlockDefinition() { return BlockDefShortcuts.Instance.MoveSteering; }
    }

    /// <summary>
    /// Two-port tank drive with separate left and right power.
    /// </summary>
    public class MoveTankStep : BaseMotorStep
    {
        public readonly OutputPort port1;
        public readonly OutputPort port2;
        public readonly Nullable<DualMotorOn> on;
        public MoveTankStep(OutputPort port1, OutputPort port2, Nullable<DualMotorOn> on, Nullable<MotorDur> duration, Nullable<MotorOff> off) : base(duration, off) {
            this.port1 = port1;
            this.port2 = port2;
            this.on = on;
        }

        protected override BlockDefs.IBlockModeDefinition[] BlockModeDefinitionTable() { return MOTOR_MODES_TANK; }
        public override string ToString()
        {
            return GetType().Name + "(port1=" + port1 + " port2=" + port2 + " left=" + (on.HasValue ? "" + on.Value.power_left : "") + " right=" + (on.HasValue ? "" + on.Value.power_right : "") + " duration=" + duration + " off=" + off + ")";
        }

        public override BlockDefs.IBlockDefinition GetBlockDefinition() { return BlockDefShortcuts.Instance.TankSteering; }
    }
    #endregion

    #region Display actions

    /// <summary>
    /// Every display step maps to the Display block. x, y, clear and reverse are common to all, and
    /// subclasses add shape data and pick the mode.
    /// </summary>
    public abstract class BaseDisplayStep : ActionStep
    {
        public readonly float x;
        public readonly float y;
        public readonly bool clear;
        public readonly bool reverse;
        public BaseDisplayStep(float x, float y, bool clear, bool reverse) {
            this.x = x;
            this.y = y;
            this.clear = clear;
            this.reverse = reverse;
        }

        public override BlockDefs.IBlockDefinition GetBlockDefinition() { return BlockDefShortcuts.Instance.Display; }
        public override BlockDefs.IBlockModeDefinition GetBlockModeDefinition() { return DisplayBlockModeDefinition(); }

        protected abstract BlockDefs.IBlockModeDefinition DisplayBlockModeDefinition();
    }

    public class DrawClearStep : BaseDisplayStep
    {
        /// <summary>
        /// Fixed arguments: origin, clear set, reverse off.
        /// </summary>
        public DrawClearStep() : base(0, 0, true, false) {
        }

        protected override BlockDefs.IBlockModeDefinition DisplayBlockModeDefinition()
        {
            return BlockDefs.BlockDefs.m_Display_Clear;
        }
    }

    public class DrawPointStep : BaseDisplayStep
    {
        public DrawPointStep(float x, float y, bool clear, bool reverse) : base(x, y, clear, reverse)
        { 
        }

        protected override BlockDefs.IBlockModeDefinition DisplayBlockModeDefinition()
        {
            return BlockDefs.BlockDefs.m_Display_Point;
        }
    }

    public class DrawLineStep : BaseDisplayStep
    {
        public readonly float x2;
        public readonly float y2;

        /// <summary>
        /// The start point is kept in the base x and y; x2 and y2 hold the end point.
        /// </summary>
        public DrawLineStep(float x1, float y1, float x2, float y2, bool clear, bool reverse) : base(x1, y1, clear, reverse)
        {
            this.x2 = x2;
            this.y2 = y2;
        }

        protected override BlockDefs.IBlockModeDefinition DisplayBlockModeDefinition()
        {
            return BlockDefs.BlockDefs.m_Display_Line;
        }
    }

    public class DrawRectangleStep : BaseDisplayStep
    {
        public readonly float w;
        public readonly float h;
        public readonly bool fill;

        public DrawRectangleStep(float x, float y, float w, float h, bool fill, bool clear, bool reverse) : base(x, y, clear, reverse)
        {
            this.w = w;
            this.h = h;
            this.fill = fill;
        }

        protected override BlockDefs.IBlockModeDefinition DisplayBlockModeDefinition()
        {
            return BlockDefs.BlockDefs.m_Display_Rectangle;
        }
    }

    public class DrawCircleStep : BaseDisplayStep
    {
        public readonly float r;
        public readonly bool fill;

        public DrawCircleStep(float x, float y, float r, bool fill, bool clear, bool reverse) : base(x, y, clear, reverse)
        {
            this.r = r;
            this.fill = fill;
        }

        protected override BlockDefs.IBlockModeDefinition DisplayBlockModeDefinition()
        {
            return BlockDefs.BlockDefs.m_Display_Circle;
        }
    }

    public class DrawTextStep : BaseDisplayStep
    {
        public readonly string text;
        public readonly FontID font;
        public readonly ScreenUnit unit;

        public DrawTextStep(string text, FontID font, ScreenUnit unit, float x, float y, bool clear, bool reverse) : base(x, y, clear, reverse)
        {
            this.text = text;
            this.font = font;
            this.unit = unit;
        }

        protected override BlockDefs.IBlockModeDefinition DisplayBlockModeDefinition()
        {
            BlockDefs.IBlockModeDefinition mode;
            // GRID units select the grid text mode; every other unit uses the plain text mode.
            if (unit == ScreenUnit.GRID)
            {
                mode = BlockDefs.BlockDefs.m_Display_StringGrid;
            }
            else
            {
                mode = BlockDefs.BlockDefs.m_Display_String;
            }
            return mode;
        }
    }
    #endregion
    #endregion
}
