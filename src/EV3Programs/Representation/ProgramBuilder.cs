using System;

namespace EV3Programs.Representation {
    /// <summary>
    /// An implementation of this interface explains how to build some level
    /// of a program by assembling the pieces.
    /// </summary>
    public interface ProgramBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram>
        where TSeq : class
        where TMotorDur : struct
    {
        /// <summary>
        /// Opens a build; OnEnd closes it and is the only member that returns a TProgram.
        /// </summary>
        void OnBegin();
        TProgram OnEnd();
        /// <summary>
        /// Top-level scope for sequences and comments; nested loop and branch bodies come from
        /// CreateScope instead.
        /// </summary>
        TScope GetRootScope();

        /// <summary>
        /// Creates a new "sequence" in the given scope, returning the nonempty
        /// Seq representing it.  Sequences can be connected by passing a previous sequence
        /// via predecessor.
        /// </summary>
        NonNull<TSeq> AddSequence(TScope scope, int x0, int y0, String id, TSeq predecessor);
        /// <summary>
        /// Returns nothing, so unlike a sequence a comment cannot be passed as a predecessor or
        /// referred to later.
        /// </summary>
        void AddComment(TScope scope, int x0, int y0, int w, int h, CommentColor color, string comment, string id);

        TScope CreateScope();
        /// <summary>
        /// Loop and branch bodies take only this connected form, which ties a scope to its entry
        /// and exit sequences.
        /// </summary>
        TConnectedScope CreateConnectedScope(TScope scope, TSeq entry, TSeq exit);
        /// <summary>
        /// Adds a step to the given sequence.
        /// </summary>
        void AddStepToSequence(TSeq seq, TStep step, String step_id);

        // Motor related Step Builders

        /// <summary>
        /// Adds a motor step
        /// </summary>
        TStep AddMotorStep(MotorType type, OutputPort port, MotorOn? on, TMotorDur? duration, MotorOff? off);
        /// <summary>
        /// TMotorDur is constrained to struct so the motor steps can take it as a nullable
        /// TMotorDur?. The unit comes from which factory is called.
        /// </summary>
        TMotorDur NewTimeMotorDuration(double seconds);
        TMotorDur NewRotationsMotorDuration(double rotations);
        TMotorDur NewDegreesMotorDuration(double degrees);

        /// <summary>
        /// Adds a move steering step
        /// </summary>
        TStep AddMoveSteeringStep(OutputPort port1, OutputPort port2,
                                  MotorSteeringOn? on, TMotorDur? duration, MotorOff? off);

        /// <summary>
        /// Adds a move tank step
        /// </summary>
        TStep AddMoveTankStep(OutputPort port1, OutputPort port2,
                              DualMotorOn? power, TMotorDur? duration, MotorOff? off);

        // Sound related Step Builders
        
        /// <summary>
        /// Adds a play tone sound step
        /// </summary>
        TStep AddPlayToneStep(float freq, float duration, float volume, SoundPlayMode playMode);
        /// <summary>
        /// Adds a play note step
        /// </summary>
        TStep AddPlayNoteStep(String noteName, float duration, float volume, SoundPlayMode playMode);
        /// <summary>
        /// Adds a play sound file step
        /// </summary>
        TStep AddPlaySoundFileStep(String fileName, SoundType soundType, float volume, SoundPlayMode playMode);
        /// <summary>
        /// Adds a stop sound step
        /// </summary>
        TStep AddStopSoundStep();
        
        // Brick Light related Step Builders

        /// <summary>
        /// Adds a brick light step
        /// </summary>
        TStep AddBrickLightStep(BrickLEDColor color, BrickLEDPattern pattern);
        
        // Brick Display related Step Builders
        
        /// <summary>
        /// Adds a clear the display step.
        /// </summary>
        TStep AddDrawClearStep();
        /// <summary>
        /// Adds a draw point step.
        /// </summary>
        TStep AddDrawPointStep(float x, float y, bool clear, bool reverse);
        /// <summary>
        /// Adds a draw line step.
        /// </summary>
        TStep AddDrawLineStep(float x1, float y1, float x2, float y2, bool clear, bool reverse);
        /// <summary>
        /// Adds a draw rectangle step.
        /// </summary>
        TStep AddDrawRectangleStep(float x, float y, float w, float h, bool fill, bool clear, bool reverse);
        /// <summary>
        /// Adds a draw circle step.
        /// </summary>
        TStep AddDrawCircleStep(float x, float y, float r, bool fill, bool clear, bool reverse);
        /// <summary>
        /// Adds a draw text step.
        /// </summary>
        TStep AddDrawTextStep(String text, FontID font, ScreenUnit unit, float x, float y, bool clear, bool reverse);
        /// <summary>
        /// Adds a draw image step.
        /// </summary>
        TStep AddDrawImageStep(String file, float x, float y, bool clear, bool reverse);

        /// <summary>
        /// Adds a start step.
        /// </summary>
        TStep AddStartStep();
        /// <summary>
        /// Adds a wait step.
        /// </summary>
        TStep AddWaitStep(TCond until_cond);
        /// <summary>
        /// Adds a loop step.
        /// </summary>
        TStep AddLoopStep(TCond until_cond, TConnectedScope bodyScope, StretchableDimensions dims);
        /// <summary>
        /// Adds an if-then step.
        /// </summary>
        TStep AddIfThenBranchStep(TCond cond, TConnectedScope thenScope, TConnectedScope elseScope, BranchCase<TConnectedScope>[] extra_cases, int selected_case, StretchableDimensions dims);
        /// <summary>
        /// Adds a multi-way branch step.
        /// </summary>
        TStep AddMultiWayBranchStep(TDiscreteSrc src, out TMultiWayBranch branch, StretchableDimensions dims);

        /// <summary>
        /// Adds a case to an existing multi-way branch.
        /// </summary>
        void AddMultiWayCase(TMultiWayBranch branch, BranchCase<TConnectedScope> caseToAdd);
        /// <summary>
        /// Closes a multi-way branch.
        /// </summary>
        void CloseMultiWayBranch(TMultiWayBranch branch, int default_case, int selected_case);

        // Condition Builders

        TCond NewNeverCondition();
        /// <summary>
        /// These conditions are shared by AddWaitStep, AddLoopStep and AddIfThenBranchStep alike.
        /// </summary>
        TCond NewCountCondition(int count);
        TCond NewTimeCondition(double seconds);
        /// <summary>
        /// is_in_bitmask is a 32-bit uint, so one membership test can name at most 32 bits.
        /// </summary>
        TCond NewDiscreteMembershipCondition(TDiscreteSrc src, uint is_in_bitmask);
        TCond NewDiscreteChangeCondition(TDiscreteSrc src);
        /// <summary>
        /// Takes only analog sources; discrete sources are tested through the membership and
        /// discrete change conditions instead.
        /// </summary>
        TCond NewCompareCondition(TAnalogSrc src, Comparison comparison, double threshold);
        TCond NewChangeCondition(TAnalogSrc src, ChangeDirection direction, double amount);

        // Sensor Source Builders

        TAnalogSrc NewReflectedLightIntensitySource(InputPort port);
        TAnalogSrc NewAmbientLightIntensitySource(InputPort port);
        TAnalogSrc NewIRProximitySource(InputPort port);
        /// <summary>
        /// The IR beacon and IR remote sources also take a channel alongside the port.
        /// </summary>
        TAnalogSrc NewIRBeaconHeadingSource(InputPort port, int channel);
        TAnalogSrc NewIRBeaconProximitySource(InputPort port, int channel);
        /// <summary>
        /// Only the ultrasonic distance source takes a LengthUnit.
        /// </summary>
        TAnalogSrc NewUltrasonicDistanceSource(InputPort port, LengthUnit unit);
        TAnalogSrc NewGyroAngleSource(InputPort port);
        TAnalogSrc NewGyroRateSource(InputPort port);
        /// <summary>
        /// Motor sources read an OutputPort; the sensor sources read an InputPort.
        /// </summary>
        TAnalogSrc NewMotorRotationsSource(OutputPort port);
        TAnalogSrc NewMotorDegreesSource(OutputPort port);
        TAnalogSrc NewMotorSpeedSource(OutputPort port);

        /// <summary>
        /// Discrete sources feed the membership and discrete change conditions and
        /// AddMultiWayBranchStep, never the compare or analog change conditions.
        /// </summary>
        TDiscreteSrc NewTouchSource(InputPort port);
        TDiscreteSrc NewColorSource(InputPort port);
        TDiscreteSrc NewUltrasonicPresenceSource(InputPort port);
        TDiscreteSrc NewIRRemoteSource(InputPort port, int channel);
        /// <summary>
        /// The two brick button sources are the only ones that take no port.
        /// </summary>
        TDiscreteSrc NewPressedBrickButtonSource();
        TDiscreteSrc NewBrickButtonsCheckSource(uint buttonSet, ButtonCheckType check);
    }
}
