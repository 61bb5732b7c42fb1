using System;
using System.Collections.Generic;
using EV3Programs.Parser;
using EV3Programs.Representation;
using EV3Programs.Compiler.Model1;
using EV3Programs.Common;

namespace EV3Programs.Compiler
{
    namespace Translation
    {
        /// <summary>
        /// ProgramBuilder implementation that constructs the model.
        /// </summary>
        public class ModelProgramBuilder : ProgramBuilder<ConnectedScope, Scope, Sequence, Step, MotorDur, Condition, MultiwayBranch, AnalogSource, DiscreteSource, Program>
        {
            private IResourceRenamer resourceRenamer;
            private Program program;
            List<CompilerWarning> warnings;

            /// <summary>
            /// Creates a new ModelProgramBuilder.
            /// </summary>
            /// <param name="resourceRenamer">IResourceRenamer reference directly passed along</param>
            public ModelProgramBuilder(IResourceRenamer resourceRenamer)
            {
                this.resourceRenamer = resourceRenamer;
            }

            /// <summary>
            /// Static utility method to create and build a model from source code.
            /// </summary>
            /// <param name="sourceCode">source code of the program</param>
            /// <param name="resourceRenamer">IResourceRenamer reference directly passed along</param>
            /// <param name="warnings">buffer for collected warnings</param>
            /// <returns>constructed Program (may raise ParserError)</returns>
            public static Program Parse(string sourceCode, IResourceRenamer resourceRenamer, out List<CompilerWarning> warnings)
            {
                ModelProgramBuilder builder = new ModelProgramBuilder(resourceRenamer);
                // The parser drives the callbacks of this builder, and Warnings is read only after
                // it returns, once OnBegin has created the list.
                Program program = ParserAPI.Parse(sourceCode, builder);
                warnings = builder.Warnings;
                return program;
            }

            /// <summary>
            /// Current warnings.
            /// </summary>
            public List<CompilerWarning> Warnings { get { return warnings; } }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public void OnBegin()
            {
                // Program and warnings are created here, not in the constructor, so Warnings is
                // null until the parser calls OnBegin.
                program = new Program();
                warnings = new List<CompilerWarning>();
            }
            
            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Program OnEnd()
            {
                return program;
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Scope GetRootScope()
            {
                return program.rootScope;
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public NonNull<Sequence> AddSequence(Scope scope, int x0, int y0 /* do not care */, string id, Sequence predecessor)
            {
                // The sequence keeps a reference to its predecessor. Coordinates are ignored
                // because the model does not depend on layout.
                Sequence seq = new Sequence(id, predecessor);
                scope.sequences.Add(seq);
                return new NonNull<Sequence>(seq);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public void AddComment(Scope scope, int x0, int y0, int w, int h /* do not care */, CommentColor color /* do not care */, string comment /* do not care */, string id /* do not care */) { /*SILENT IGNORE!*/ }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Scope CreateScope()
            {
                return new Scope();
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public ConnectedScope CreateConnectedScope(Scope scope, Sequence entry, Sequence exit)
            {
                return new ConnectedScope(scope, entry, exit);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public void AddStepToSequence(Sequence seq, Step step, string step_id)
            {
                // Step warnings carry no step ID when they are made (the IfSwitchStep warnings
                // pass null), so the ID is attached here, and they are collected before the step
                // joins the sequence.
                List<CompilerWarning> stepWs = step.Warnings;
                if(stepWs != null)
                    foreach(CompilerWarning w in stepWs)
                        warnings.Add(w.WithStepID(step_id));
                seq.steps.Add(new StepWithID(step, step_id));
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddMotorStep(MotorType type, OutputPort port,
                MotorOn? on, MotorDur? duration, MotorOff? off)
            {
                return new MotorStep(type, port, on, duration, off);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public MotorDur NewTimeMotorDuration(double seconds)
            {
                return new MotorDur(new TimeMotorDur(seconds));
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public MotorDur NewRotationsMotorDuration(double rotations)
            {
                return new MotorDur(new RotationsMotorDur(rotations));
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public MotorDur NewDegreesMotorDuration(double degrees)
            {
                return new MotorDur(new DegreesMotorDur(degrees));
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddMoveSteeringStep(OutputPort port1, OutputPort port2,
                MotorSteeringOn? on, MotorDur? duration, MotorOff? off)
            {
                return new MoveSteeringStep(port1, port2, on, duration, off);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddMoveTankStep(OutputPort port1, OutputPort port2,
                DualMotorOn? on, MotorDur? duration, MotorOff? off)
            {
                return new MoveTankStep(port1, port2, on, duration, off);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddPlayToneStep(float freq, float duration, float volume,
                SoundPlayMode playMode)
            {
                return new PlayToneStep(freq, duration, volume, playMode);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddPlayNoteStep(string noteName, float duration, float volume,
                SoundPlayMode playMode)
            {
                return new PlayNoteStep(noteName, duration, volume, playMode);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddPlaySoundFileStep(string fileName, SoundType soundType,
                float volume, SoundPlayMode playMode)
            {
                // Only custom sounds carry their own data, so only they get a name from the
                // renamer; built-in sounds keep the name they were given. The custom sound gets
                // its RSF header back before naming, so the named file is a whole sound file.
                if(soundType is CustomSound)
                {
                    byte[] data = ((CustomSound)soundType).SoundData;
                    Utils.MediaUtil.AddRSFHeader(ref data);
                    fileName = resourceRenamer.DetermineSoundFileName(fileName, data);
                }
                return new PlaySoundFileStep(fileName, soundType, volume, playMode);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddStopSoundStep()
            {
                return new StopSoundStep();
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddBrickLightStep(BrickLEDColor color, BrickLEDPattern pattern)
            {
                return new BrickLightStep(color, pattern);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddDrawClearStep()
            {
                return new DrawClearStep();
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddDrawPointStep(float x, float y, bool clear, bool reverse)
            {
                return new DrawPointStep(x, y, clear, reverse);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddDrawLineStep(float x1, float y1, float x2, float y2, bool clear, bool reverse)
            {
                return new DrawLineStep(x1, y1, x2, y2, clear, reverse);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddDrawRectangleStep(float x, float y, float w, float h, bool fill, bool clear, bool reverse)
            {
                return new DrawRectangleStep(x, y, w, h, fill, clear, reverse);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddDrawCircleStep(float x, float y, float r, bool fill, bool clear, bool reverse)
            {
                return new DrawCircleStep(x, y, r, fill, clear, reverse);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddDrawTextStep(string text, FontID font, ScreenUnit unit, float x, float y, bool clear, bool reverse)
            {
                return new DrawTextStep(text, font, unit, x, y, clear, reverse);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddDrawImageStep(string file, float x, float y, bool clear, bool reverse)
            {
                return new DrawImageStep(file, x, y, clear, reverse);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddStartStep()
            {
                return new StartStep();
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddWaitStep(Condition until_cond)
            {
                return new WaitStep(until_cond);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddLoopStep(Condition untilCond, ConnectedScope bodyScope,
                StretchableDimensions dims /* do not care */)
            {
                return new LoopStep(bodyScope, untilCond);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddIfThenBranchStep(Condition cond, ConnectedScope thenScope, ConnectedScope elseScope, BranchCase<ConnectedScope>[] extra_cases, int selected_case, StretchableDimensions dims /* do not care */)
            {
                IfSwitchStep step = new IfSwitchStep(cond, thenScope, elseScope);
                for(int i = 0; i < extra_cases.Length; i++)
                {
                    BranchCase<ConnectedScope> extraCase = extra_cases[i];
                    // A two-way branch only has values 0 and 1. An extra case repeating one of
                    // them is a duplicate; any other value can never match.
                    if(extraCase.when_value == 0 || extraCase.when_value == 1)
                        step.warnings.Add(new DuplicateSwitchValueWarning(null, extraCase.when_value.Value));
                    else
                        step.warnings.Add(new UnreachableSwitchTabWarning(null, 3 + i));
                }
                return step;
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Step AddMultiWayBranchStep(DiscreteSource src, out MultiwayBranch branch, StretchableDimensions dims /* do not care */)
            {
                CaseSwitchStep step = new CaseSwitchStep(src);
                // The same object serves as the step and the branch, so cases added later through
                // the branch land in the step returned here.
                branch = step;
                return step;
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public void AddMultiWayCase(MultiwayBranch branch, BranchCase<ConnectedScope> caseToAdd)
            {
                // A missing when_value becomes -1, which CloseMultiWayBranch treats as unreachable
                // unless this case is the default.
                MultiwayCase c = new MultiwayCase(caseToAdd.when_value ?? -1, caseToAdd.body);
                branch.cases.Add(c);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public void CloseMultiWayBranch(MultiwayBranch branch, int default_case_nr, int selected_case)
            {
                // default_case_nr is 1-based, so case 1 maps to index 0; every later index
                // adjustment works on this 0-based value.
                int defaultIndex = default_case_nr - 1;
                // Kept as a reference so the check after the loop can prove the index still points
                // at the same case once unreachable cases are removed.
                MultiwayCase defaultCase = branch.cases[defaultIndex];

                // Maps each case value to whether a duplicate warning has already been issued for
                // it, so a value repeated three times warns only once.
                Dictionary<int, bool /* warned */> usedCaseValues = new Dictionary<int, bool>();

                // Walks backwards so RemoveAt(i) never shifts cases not yet visited; it also makes
                // the last occurrence of a value the one that is kept, and earlier copies count as
                // duplicates.
                for(int i = branch.cases.Count - 1; i >= 0; i--)
                {
                    int v = branch.cases[i].caseValue;
                    // Negative values, including the -1 used for a missing value, are never
                    // counted as duplicates, so several valueless cases warn as unreachable and
                    // not as duplicates.
                    bool dup = v >= 0 && usedCaseValues.ContainsKey(v);
                    if(dup && !usedCaseValues[v])
                        branch.warnings.Add(new DuplicateSwitchValueWarning(null, v));
                    // The first sighting stores false, and a duplicate stores true, so a third
                    // copy sees true and adds no second warning.
                    usedCaseValues[v] = dup;

                    // The default case is never removed, even when its value is missing, out of
                    // range or duplicated, because it still catches every unmatched value. With
                    // DomainSize 3, values 3 and above can never match.
                    bool unreachable = i != defaultIndex && (v == -1 || v >= branch.DomainSize || dup);
                    // Duplicates already got a DuplicateSwitchValueWarning above, so they are
                    // removed without a second warning. The tab number is 1-based, to match
                    // default_case_nr.
                    if(unreachable && !dup)
                        branch.warnings.Add(new UnreachableSwitchTabWarning(null, 1 + i));

                    if(unreachable)
                    {
                        branch.cases.RemoveAt(i);
                        // Removing a case before the default shifts the default one slot down. For
                        // example, default at index 2 with index 0 removed moves to index 1.
                        // Removals after the default leave it in place.
                        if(i < defaultIndex)
                            defaultIndex--; // we removed a case before [default]; because of adjust
                    }
                }
                // A guard on the adjustment above: if the index drifted, the default would
                // silently point at another case.
                if(branch.cases[defaultIndex] != defaultCase)
                    throw new InternalCompilerException("Bad default case adjustment: "+default_case_nr+"->defaultIndex");

                branch.SetDefaultCaseIndex(defaultIndex);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Condition NewNeverCondition()
            {
                return new NeverCondition();
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Condition NewCountCondition(int count)
            {
                return new CountCondition(count);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Condition NewTimeCondition(double seconds)
            {
                return new TimeRelativeCondition(seconds);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Condition NewDiscreteMembershipCondition(DiscreteSource src, uint is_in_bitmask)
            {
                int value;
                // A mask with exactly one bit set becomes an equality test on that bit's index.
                // For example, 0b100 becomes equality with 2. An empty mask or one with several
                // bits set stays a membership test.
                return ContainsExactlyOneBit(is_in_bitmask, out value) ?
                    (Condition)new DiscreteEqualityCondition(src, value) :
                    (Condition)new DiscreteMembershipCondition(src, is_in_bitmask);
            }

            private bool ContainsExactlyOneBit(uint bitmask, out int value)
            {
                // x & (x - 1) clears the lowest set bit, so the result is zero only when at most
                // one bit was set. The nonzero check below rules out the empty mask.
                uint clearedLSB = bitmask & (bitmask - 1);
                if(bitmask != 0 && clearedLSB == 0)
                {
                    value = 0;
                    // Counts right shifts until the single bit falls off, which gives its index.
                    // For example, 8 gives 3.
                    while((bitmask = bitmask >> 1) != 0)
                        value++;
                    return true;
                }

                // -1 is never read by the caller, because the false result picks the membership
                // condition.
                value = -1;
                return false;
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Condition NewDiscreteChangeCondition(DiscreteSource src)
            {
                return new DiscreteChangeCondition(src);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Condition NewCompareCondition(AnalogSource src, Comparison comparison, double threshold)
            {
                return new CompareCondition(src, comparison, threshold);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public Condition NewChangeCondition(AnalogSource src, ChangeDirection direction, double amount)
            {
                return new ChangeCondition(src, direction, amount);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public AnalogSource NewReflectedLightIntensitySource(InputPort port)
            {
                return new ReflectedLightIntensitySource(port);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public AnalogSource NewAmbientLightIntensitySource(InputPort port)
            {
                return new AmbientLightIntensitySource(port);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public AnalogSource NewIRProximitySource(InputPort port)
            {
                return new IRProximitySource(port);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public AnalogSource NewIRBeaconHeadingSource(InputPort port, int channel)
            {
                return new IRBeaconHeadingSource(port, channel);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public AnalogSource NewIRBeaconProximitySource(InputPort port, int channel)
            {
                return new IRBeaconProximitySource(port, channel);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public AnalogSource NewUltrasonicDistanceSource(InputPort port, LengthUnit unit)
            {
                return new USDistanceSource(port, unit);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public AnalogSource NewGyroAngleSource(InputPort port)
            {
                return new GyroAngleSource(port);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public AnalogSource NewGyroRateSource(InputPort port)
            {
                return new GyroRateSource(port);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public AnalogSource NewMotorRotationsSource(OutputPort port)
            {
                return new MotorRotationsSource(port);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public AnalogSource NewMotorDegreesSource(OutputPort port)
            {
                return new MotorDegreesSource(port);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public AnalogSource NewMotorSpeedSource(OutputPort port)
            {
                return new MotorSpeedSource(port);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public DiscreteSource NewColorSource(InputPort port)
            {
                return new ColorSource(port);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public DiscreteSource NewUltrasonicPresenceSource(InputPort port)
            {
                return new USPresenceSource(port);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public DiscreteSource NewTouchSource(InputPort port)
            {
                return new TouchSource(port);
            }
            
            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public DiscreteSource NewIRRemoteSource(InputPort port, int channel)
            {
                return new IRRemoteSource(port, channel);
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public DiscreteSource NewPressedBrickButtonSource() 
            {
                return new PressedBrickButtonSource();
            }

            /// <summary>
            /// Callback by ParserAPI.
            /// </summary>
            public DiscreteSource NewBrickButtonsCheckSource(uint buttonSet, ButtonCheckType check)
            {
                return new BrickButtonsCheckSource(buttonSet, check);
            }
        }
    }
}
