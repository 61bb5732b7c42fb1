/*
 * Builds the JSON text of a program by answering the generic builder callbacks with JSON
 * fragments. OnBegin must run first to create the root scope. Sequences and comments are then
 * added to scopes, and steps are built on their own and attached to sequences with
 * AddStepToSequence. Conditions and sources are built as fragments that steps and other conditions
 * embed, and nested scopes from CreateScope are embedded as loop bodies or branch cases. OnEnd
 * writes the root scope's JSON tree to a string.
 */
using System;
using System.Collections;
using JSON = LitJson;
using Rep = EV3Programs.Representation;
using EV3Programs.Representation;

namespace EV3Programs.Unparser {

    public class SerializingProgramBuilder : ProgramBuilder<SerializerScope, SerializerScope, SerializerSequence, SerializerStep, SerializerMotorDur, SerializerCondition, SerializerBranch, SerializerSource, SerializerSource, string> {

        /// <summary>
        /// Set by OnBegin and read by GetRootScope and OnEnd; calling OnEnd before OnBegin
        /// dereferences null.
        /// </summary>
        private SerializerScope rootScope;

        public SerializingProgramBuilder() : base() { }

        /// <summary>
        /// Replaces any earlier root scope, so each call starts a fresh program.
        /// </summary>
        public void OnBegin() {
            rootScope = new SerializerScope();
        }

        public SerializerScope GetRootScope() {
            return rootScope;
        }

        /// <summary>
        /// Serializes the whole tree under the root scope with LitJson's JsonWriter; the writer's
        /// ToString returns the accumulated JSON text.
        /// </summary>
        public string OnEnd() {
            var sb = new JSON.JsonWriter();
            rootScope.AsJsonData.ToJson(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Creates a sequence at its canvas position and registers it in the scope's sequence list.
        /// A non-null predecessor is recorded only by its id under "wire_from", so the
        /// predecessor's id must be set for that link to mean anything. The new sequence is
        /// returned wrapped in NonNull.
        /// </summary>
        public NonNull<SerializerSequence> AddSequence(SerializerScope scope, int x0, int y0, string id, SerializerSequence predecessor) {
            var seq = new SerializerSequence(id);
            var seq_dict = seq.AsDict;
            seq_dict["x0"] = x0;
            seq_dict["y0"] = y0;
            if (predecessor != null)
                seq_dict["wire_from"] = predecessor.id;
            scope.AddSequence(seq.AsJsonData);
            return new NonNull<SerializerSequence>(seq);
        }

        /// <summary>
        /// Comments go into the scope's comment list rather than its sequences; the color is stored
        /// as its EnumTranslations name, and the id key is written only when an id is given.
        /// </summary>
        public void AddComment(SerializerScope scope, int x0, int y0, int w, int h, Rep.CommentColor color, string comment, string id) {
            var entry = new JSON.JsonData();
            var entryDict = entry as IDictionary;
            entryDict["x0"] = x0;
            entryDict["y0"] = y0;
            entryDict["w"] = w;
            entryDict["h"] = h;
            entryDict["color"] = EnumTranslations.Convert(color);
            entryDict["text"] = comment;
            if (id != null)
                entryDict["id"] = id;
            scope.AddComment(entry);
        }

        /// <summary>
        /// Creates an empty scope that is not attached anywhere; it reaches the output only once it
        /// is embedded, for example as a loop body or a branch case.
        /// </summary>
        public SerializerScope CreateScope() {
            return new SerializerScope();
        }
        /// <summary>
        /// Gives a scope a fixed entry and exit. The entry sequence is removed from the scope's
        /// sequence list, loses its x0 and y0 position, and is stored under "entry". The exit
        /// sequence is referenced only by its id under "exit_from". The same scope object is
        /// changed and returned.
        /// </summary>
        public SerializerScope CreateConnectedScope(SerializerScope scope, SerializerSequence entry, SerializerSequence exit) {
            var scope_dict = scope.AsDict;
            entry.AsDict.Remove("x0");
            entry.AsDict.Remove("y0");
            scope.RemoveSequence(entry.AsJsonData);
            scope_dict["entry"] = entry.AsJsonData;
            scope_dict["exit_from"] = exit.id;
            return scope;
        }
        /// <summary>
        /// A null step_id leaves the step without an id key; the step is then handed to the
        /// sequence's AddStep.
        /// </summary>
        public void AddStepToSequence(SerializerSequence seq, SerializerStep step, string step_id) {
            if (step_id != null)
                step.AsDict["id"] = step_id;
            seq.AddStep(step.AsJsonData);
        }

        /// <summary>
        /// The three duration factories differ only in the kind and key names passed to
        /// SerializerMotorDur; the motor steps store the resulting JSON under "dur" through
        /// PutMotorDur.
        /// </summary>
        public SerializerMotorDur NewTimeMotorDuration(double seconds) {
            return new SerializerMotorDur("time", "seconds", seconds);
        }
        public SerializerMotorDur NewRotationsMotorDuration(double rotations) {
            return new SerializerMotorDur("rotations", "rotations", rotations);
        }
        public SerializerMotorDur NewDegreesMotorDuration(double degrees) {
            return new SerializerMotorDur("degrees", "degrees", degrees);
        }
        /// <summary>
        /// Every motor step writes its port or ports, then the optional on, dur and off parts, each
        /// only when a value is given; any motor type other than Medium is named "Large-Motor".
        /// </summary>
        public SerializerStep AddMotorStep(Rep.MotorType type, Rep.OutputPort port, Rep.MotorOn? on, 
                                           SerializerMotorDur? duration, Rep.MotorOff? off) {
            var exprName = (type == MotorType.Medium ? "Medium" : "Large") + "-Motor";
            var step = new SerializerStep(exprName);
            var step_dict = step.AsDict;
            PutPort(step_dict, port);
            if (on.HasValue) {
                var on_value = (Rep.MotorOn)on;
                var on_dict = new JSON.JsonData(); 
                on_dict["power"] = (double) on_value.power;
                step_dict["on"] = on_dict;
            }
            PutMotorDur(step_dict, duration);
            PutMotorOff(step_dict, off);
            return step;
        }
        public SerializerStep AddMoveSteeringStep (Rep.OutputPort port1, Rep.OutputPort port2,
                                                   Rep.MotorSteeringOn? on, SerializerMotorDur? duration, Rep.MotorOff? off) {
            var step = new SerializerStep("Move-Steering");
            var step_dict = step.AsDict;
            // Steering and tank steps drive two output ports, written as port1 and port2.
            PutPorts(step_dict, port1, port2);
            if (on.HasValue) {
                var on_value = (Rep.MotorSteeringOn)on;
                var on_dict = new JSON.JsonData();
                on_dict["steering"] = (double) on_value.steering;
                on_dict["power"] = (double) on_value.power;
                step_dict["on"] = on_dict;
            }
            PutMotorDur(step_dict, duration);
            PutMotorOff(step_dict, off);
            return step;
        }
        public SerializerStep AddMoveTankStep (Rep.OutputPort port1, Rep.OutputPort port2,
                                               Rep.DualMotorOn? on, SerializerMotorDur? duration, Rep.MotorOff? off) {
            var step = new SerializerStep("Move-Tank");
            var step_dict = step.AsDict;
            PutPorts(step_dict, port1, port2);
            if (on.HasValue) {
                var on_value = (Rep.DualMotorOn)on;
                var on_dict = new JSON.JsonData();
                // Tank steps store separate left and right powers instead of one power with a
                // steering value.
                on_dict["left"] = (double) on_value.power_left;
                on_dict["right"] = (double) on_value.power_right;
                step_dict["on"] = on_dict;
            }
            PutMotorDur(step_dict, duration);
            PutMotorOff(step_dict, off);
            return step;
        }

        /// <summary>
        /// Both helpers leave the key out entirely when the optional value is absent, so the output
        /// has no dur or off key rather than a null.
        /// </summary>
        private void PutMotorDur (IDictionary dest, SerializerMotorDur? duration) {
            if (duration.HasValue) {
                var dur_value = (SerializerMotorDur)duration;
                dest["dur"] = dur_value.jsonData;
            }
        }
        private void PutMotorOff (IDictionary dest, Rep.MotorOff? off) {
            if (off.HasValue) {
                var off_value = (Rep.MotorOff)off;
                var off_dict = new JSON.JsonData();
                off_dict["brake"] = off_value.brake;
                dest["off"] = off_dict;
            }
        }

        /// <summary>
        /// Frequency, duration and volume are stored as doubles, and the play mode as wait, once or
        /// repeat through EnumTranslations.
        /// </summary>
        public SerializerStep AddPlayToneStep(float freq, float duration, float volume, Rep.SoundPlayMode playMode) {
            var step = new SerializerStep("Play-Tone");
            var step_dict = step.AsDict;
            step_dict["freq"] = (double)freq;
            step_dict["dur"] = (double)duration;
            step_dict["vol"] = (double)volume;
            step_dict["mode"] = EnumTranslations.Convert(playMode);
            return step;
        }
        public SerializerStep AddPlayNoteStep(string noteName, float duration, float volume, Rep.SoundPlayMode playMode) {
            var step = new SerializerStep("Play-Note");
            var step_dict = step.AsDict;
            step_dict["note"] = noteName;
            step_dict["dur"] = (double) duration;
            step_dict["vol"] = (double) volume;
            step_dict["mode"] = EnumTranslations.Convert(playMode);
            return step;
        }
        public SerializerStep AddPlaySoundFileStep(string fileName, Rep.SoundType soundType, float volume, Rep.SoundPlayMode playMode) {
            var step = new SerializerStep("Play-Sound-File");
            var step_dict = step.AsDict;
            step_dict["file"] = fileName;
            var json_type = new JSON.JsonData();
            string sndtype;
            // Only CustomSound carries audio: its bytes get the RSF header and are embedded as
            // base64 under type.soundData. Any other sound type is marked stock and is identified
            // by the file name alone.
            if (soundType is Rep.CustomSound) {
                var soundData = ((Rep.CustomSound)soundType).SoundData;
                sndtype = "custom";
                // AddRSFHeader takes the array by ref, so it may put a different array into this
                // local; the base64 text is taken from whatever the local holds afterwards.
                byte[] soundDataBytes = soundData;
                Utils.MediaUtil.AddRSFHeader(ref soundDataBytes);
                json_type["soundData"] = System.Convert.ToBase64String(soundDataBytes);
            } else {
                sndtype = "stock";
            }
            json_type["sndtype"] = sndtype;
            step_dict["type"] = json_type;
            step_dict["vol"] = (double) volume;
            step_dict["mode"] = EnumTranslations.Convert(playMode);
            return step;
        }
        public SerializerStep AddStopSoundStep() {
            return new SerializerStep("Stop-Sound");
        }

        public SerializerStep AddBrickLightStep(Rep.BrickLEDColor color, Rep.BrickLEDPattern pattern) {
            var step = new SerializerStep("Brick-Light");
            var step_dict = step.AsDict;
            step_dict["color"] = EnumTranslations.Convert(color);
            step_dict["pattern"] = EnumTranslations.Convert(pattern);
            return step;
        }

        public SerializerStep AddDrawClearStep() {
            return new SerializerStep("Draw-Clear");
        }
        public SerializerStep AddDrawPointStep(float x, float y, bool clear, bool reverse) {
            var step = new SerializerStep("Draw-Point");
            var step_dict = step.AsDict;
            step_dict["x"] = (double)x;
            step_dict["y"] = (double)y;
            // The draw steps write the clear, reverse and fill flags only when true, so an absent
            // flag means false.
            if (clear)
                step_dict["clear"] = true;
            if (reverse)
                step_dict["reverse"] = true;
            return step;
        }
        public SerializerStep AddDrawLineStep(float x1, float y1, float x2, float y2, 
                                              bool clear, bool reverse) {
            var step = new SerializerStep("Draw-Line");
            var step_dict = step.AsDict;
            step_dict["x1"] = (double)x1; 
            step_dict["y1"] = (double)y1;
            step_dict["x2"] = (double)x2;
            step_dict["y2"] = (double)y2;
            if (clear)
                step_dict["clear"] = true;
            if (reverse)
                step_dict["reverse"] = true;
            return step;
        }
        public SerializerStep AddDrawRectangleStep(float x, float y, float w, float h, 
                                                   bool fill, bool clear, bool reverse) {
            var step = new SerializerStep("Draw-Rect");
            var step_dict = step.AsDict;
            step_dict["x"] = (double)x;
            step_dict["y"] = (double)y;
            step_dict["w"] = (double)w;
            step_dict["h"] = (double)h;
            if (fill)
                step_dict["fill"] = true;
            if (clear)
                step_dict["clear"] = true;
            if (reverse)
                step_dict["reverse"] = true;
            return step;
        }
        public SerializerStep AddDrawCircleStep(float x, float y, float r, 
                                                bool fill, bool clear, bool reverse) {
            var step = new SerializerStep("Draw-Circle");
            var step_dict = step.AsDict;
            step_dict["x"] = (double)x;
            step_dict["y"] = (double)y;
            step_dict["r"] = (double)r;
            if (fill)
                step_dict["fill"] = true;
            if (clear)
                step_dict["clear"] = true;
            if (reverse)
                step_dict["reverse"] = true;
            return step;
        }
        public SerializerStep AddDrawTextStep(string text, FontID font, ScreenUnit unit,
                                              float x, float y, bool clear, bool reverse) {
            var step = new SerializerStep("Draw-Text");
            var step_dict = step.AsDict;
            var pos_dict = new JSON.JsonData();
            step_dict["text"] = text;
            step_dict["font"] = EnumTranslations.Convert(font);
            pos_dict["x"] = (double)x;
            pos_dict["y"] = (double)y;
            // Any unit other than GRID is written as "pixels"; the text position goes in its own
            // pos object instead of top-level x and y keys.
            pos_dict["unit"] = unit == ScreenUnit.GRID ? "grid" : "pixels";
            step_dict["pos"] = pos_dict;
            if (clear)
                step_dict["clear"] = true;
            if (reverse)
                step_dict["reverse"] = true;
            return step;
        }
        public SerializerStep AddDrawImageStep(string file, float x, float y, bool clear, bool reverse) {
            var step = new SerializerStep("Draw-Image");
            var step_dict = step.AsDict;
            // Unlike the other draw steps, this one writes clear and reverse even when they are
            // false.
            step_dict["clear"] = clear;
            step_dict["reverse"] = reverse;
            step_dict["x"] = (double)x;
            step_dict["y"] = (double)y;
            step_dict["file"] = file; 
            return step;
        }

        public SerializerStep AddStartStep() {
            return new SerializerStep("Start");
        }

        public SerializerStep AddWaitStep(SerializerCondition until_cond) {
            var step = new SerializerStep("Wait");
            var step_dict = step.AsDict;
            step_dict["cond"] = until_cond.AsJsonData;
            return step;
        }
        /// <summary>
        /// The until condition and the body scope are embedded as JSON values, followed by the
        /// stretch dimensions w, htop and hbot.
        /// </summary>
        public SerializerStep AddLoopStep(SerializerCondition until_cond, SerializerScope bodyScope, StretchableDimensions dims) {
            var step = new SerializerStep("Loop");
            var step_dict = step.AsDict;
            step_dict["until"] = until_cond.AsJsonData;
            step_dict["body"] = bodyScope.AsJsonData;
            PutDims(step_dict, dims);
            return step;
        }
        /// <summary>
        /// The then and else scopes are always written. Extra cases are written only when the array
        /// is non-empty, and the array must not be null because its Length is read.
        /// </summary>
        public SerializerStep AddIfThenBranchStep(SerializerCondition cond, SerializerScope thenScope, SerializerScope elseScope,
                                                  BranchCase<SerializerScope>[] extra_cases, int selected_index, 
                                                  StretchableDimensions dims) {
            var step = new SerializerStep("If-Switch");
            var step_dict = step.AsDict;
            step_dict["cond"] = cond.AsJsonData;
            step_dict["then"] = thenScope.AsJsonData;
            step_dict["else"] = elseScope.AsJsonData;
            if (extra_cases.Length > 0) {
                var extra_cases_json = JsonObject.CreateList();
                foreach (var branch_case in extra_cases)
                    extra_cases_json.Add(SerializeBranchCase(branch_case));
                step_dict["extra_cases"] = extra_cases_json;
            }
            step_dict["selected"] = selected_index;
            PutDims(step_dict, dims);
            return step;
        }
        /// <summary>
        /// Unlike the other step methods, this returns the branch object itself as the step and
        /// also hands it out through branch. Its cases are not known yet: the caller adds them with
        /// AddMultiWayCase and finishes with CloseMultiWayBranch, which writes the default and
        /// selected indexes.
        /// </summary>
        public SerializerStep AddMultiWayBranchStep(SerializerSource src, out SerializerBranch branch, 
                                                    StretchableDimensions dims) {
            var the_branch = branch = new SerializerBranch();
            var the_branch_dict = the_branch.AsDict;
            the_branch_dict["disc"] = src.AsJsonData;
            PutDims(the_branch_dict, dims);
            return the_branch;
        }
        /// <summary>
        /// Each case is serialized when it is added and then passed to the branch's AddCase.
        /// </summary>
        public void AddMultiWayCase(SerializerBranch branch, BranchCase<SerializerScope> caseToAdd) {
            branch.AddCase(SerializeBranchCase(caseToAdd));
        }
        public void CloseMultiWayBranch(SerializerBranch branch, int default_case, int selected_index) {
            var branch_dict = branch.AsDict;
            branch_dict["default"] = default_case;
            branch_dict["selected"] = selected_index;
        }
        
        private void PutDims(IDictionary dest, StretchableDimensions dims) {
            dest["w"] = (double)dims.w;
            dest["htop"] = (double)dims.htop;
            dest["hbot"] = (double)dims.hbot;
        }
        /// <summary>
        /// A case with no when_value gets no when key. Otherwise the nullable value is cast to int;
        /// for example, a when_value of 3 gives {"when":3,"then":{...}}.
        /// </summary>
        private JSON.JsonData SerializeBranchCase(BranchCase<SerializerScope> theCase) {
            var res = new JSON.JsonData();
            if (theCase.when_value != null) {
                res["when"] = (int)theCase.when_value;
            }
            res["then"] = theCase.body.AsJsonData;
            return res;
        }

        public SerializerCondition NewNeverCondition() {
            return new SerializerCondition("Never");
        }
        public SerializerCondition NewCountCondition(int count) {
            var cond = new SerializerCondition("Count");
            cond.AsDict["count"] = count;
            return cond;
        }
        /// <summary>
        /// Seconds are stored under amount, whereas the Count condition stores its number under
        /// count.
        /// </summary>
        public SerializerCondition NewTimeCondition(double seconds) {
            var cond = new SerializerCondition("Time-Elapsed");
            cond.AsDict["amount"] = seconds;
            return cond;
        }
        /// <summary>
        /// The set of accepted discrete values arrives as a bitmask and is written as a list of bit
        /// positions.
        /// </summary>
        public SerializerCondition NewDiscreteMembershipCondition(SerializerSource src, uint is_in_bitmask) {
            var cond = new SerializerCondition("Discrete");
            var cond_dict = cond.AsDict;
            cond_dict["source"] = src.AsJsonData;
            cond_dict["is_in"] = BitMaskToIntegerList(is_in_bitmask);
            return cond;
        }
        public SerializerCondition NewDiscreteChangeCondition(SerializerSource src) {
            var cond = new SerializerCondition("Discrete-Change");
            cond.AsDict["source"] = src.AsJsonData;
            return cond;
        }
        /// <summary>
        /// Compare conditions are written as "Absolute" with source, comparison symbol and
        /// threshold; change conditions below are written as "Relative" with source, direction
        /// under type, and amount.
        /// </summary>
        public SerializerCondition NewCompareCondition(SerializerSource src, Comparison comparison, double threshold) {
            var cond = new SerializerCondition("Absolute");
            var cond_dict = cond.AsDict;
            cond_dict["source"] = src.AsJsonData;
            cond_dict["comparison"] = EnumTranslations.Convert(comparison);
            cond_dict["threshold"] = threshold;
            return cond;
        }
        public SerializerCondition NewChangeCondition(SerializerSource src, ChangeDirection direction, double amount) {
            var cond = new SerializerCondition("Relative");
            var cond_dict = cond.AsDict;
            cond_dict["source"] = src.AsJsonData;
            cond_dict["type"] = EnumTranslations.Convert(direction);
            cond_dict["amount"] = amount;
            return cond;
        }

        /// <summary>
        /// Scans bit positions upward from 0, adding each set position to the list and clearing it,
        /// so the loop stops once no higher bits remain. For mask 10 (binary 1010): bit 0 is clear;
        /// bit 1 is added and cleared, leaving 8; bit 2 is clear; bit 3 is added and cleared,
        /// leaving 0. The list is [1, 3]. Mask 0 gives an empty list, and bit 31 is the highest
        /// position reached.
        /// </summary>
        private JSON.JsonData BitMaskToIntegerList(uint mask) {
            var list = JsonObject.CreateList();
            for (int i = 0; mask > 0; i++) {
                var i_flag = (1U << i);
                if ((mask & i_flag) != 0) {
                    list.Add(i);
                    mask &= ~i_flag;
                }
            }
            return (JSON.JsonData)list;
        }
        public SerializerSource NewReflectedLightIntensitySource(Rep.InputPort port) {
            var src = new SerializerSource("Reflected-Light");
            PutPort(src.AsDict, port);
            return src;
        }
        public SerializerSource NewAmbientLightIntensitySource(Rep.InputPort port) {
            var src = new SerializerSource("Ambient-Light");
            PutPort(src.AsDict, port);
            return src;
        }
        public SerializerSource NewIRProximitySource(Rep.InputPort port) {
            var src = new SerializerSource("IR-Proximity");
            PutPort(src.AsDict, port);
            return src;
        }
        /// <summary>
        /// The IR beacon and remote sources add the channel number next to the port.
        /// </summary>
        public SerializerSource NewIRBeaconHeadingSource(Rep.InputPort port, int channel) {
            var src = new SerializerSource("IR-Beacon-Heading");
            PutPort(src.AsDict, port);
            src.AsDict["channel"] = channel;
            return src;
        }
        public SerializerSource NewIRBeaconProximitySource(Rep.InputPort port, int channel) {
            var src = new SerializerSource("IR-Beacon-Proximity");
            PutPort(src.AsDict, port);
            src.AsDict["channel"] = channel;
            return src;
        }
        /// <summary>
        /// Inch is written as "inch"; any other unit is written as "cm".
        /// </summary>
        public SerializerSource NewUltrasonicDistanceSource(Rep.InputPort port, LengthUnit unit) {
            var src = new SerializerSource("US-Distance");
            PutPort(src.AsDict, port);
            src.AsDict["units"] = unit == LengthUnit.Inch ? "inch" : "cm";
            return src;
        }
        public SerializerSource NewGyroAngleSource(Rep.InputPort port) {
            var src = new SerializerSource("Gyro-Angle");
            PutPort(src.AsDict, port);
            return src;
        }
        public SerializerSource NewGyroRateSource(Rep.InputPort port) {
            var src = new SerializerSource("Gyro-Rate");
            PutPort(src.AsDict, port);
            return src;
        }
        public SerializerSource NewMotorRotationsSource(Rep.OutputPort port) {
            var src = new SerializerSource("Motor-Rotations");
            PutPort(src.AsDict, port);
            return src;
        }
        public SerializerSource NewMotorDegreesSource(Rep.OutputPort port) {
            var src = new SerializerSource("Motor-Degrees");
            PutPort(src.AsDict, port);
            return src;
        }
        public SerializerSource NewMotorSpeedSource(Rep.OutputPort port) {
            var src = new SerializerSource("Motor-Speed");
            PutPort(src.AsDict, port);
            return src;
        }
        public SerializerSource NewTouchSource(Rep.InputPort port) {
            var src = new SerializerSource("Touch");
            PutPort(src.AsDict, port);
            return src;
        }
        public SerializerSource NewColorSource(Rep.InputPort port) {
            var src = new SerializerSource("Color");
            PutPort(src.AsDict, port);
            return src;
        }
        public SerializerSource NewUltrasonicPresenceSource(Rep.InputPort port) {
            var src = new SerializerSource("US-Presence");
            PutPort(src.AsDict, port);
            return src;
        }
        public SerializerSource NewIRRemoteSource(Rep.InputPort port, int channel) {
            var src = new SerializerSource("IR-Remote");
            PutPort(src.AsDict, port);
            src.AsDict["channel"] = channel;
            return src;
        }
        /// <summary>
        /// This source has no port or settings; only its kind name is written.
        /// </summary>
        public SerializerSource NewPressedBrickButtonSource() {
            return new SerializerSource("Pressed-Brick-Button");
        }
        /// <summary>
        /// The button set is a bitmask turned into a list of bit positions, as in the discrete
        /// condition, stored next to the check type's name.
        /// </summary>
        public SerializerSource NewBrickButtonsCheckSource(uint buttonSet, ButtonCheckType check) {
            var src = new SerializerSource("Brick-Buttons-Check");
            var src_dict = src.AsDict;
            src_dict["check"] = EnumTranslations.Convert(check);
            src_dict["buttons"] = BitMaskToIntegerList(buttonSet);
            return src;
        }

        /// <summary>
        /// Input and output ports share the port key; EnumTranslations gives digits for input ports
        /// and letters for output ports, so the two kinds stay distinguishable.
        /// </summary>
        private void PutPort(IDictionary dest, Rep.InputPort port) {
            dest["port"] = EnumTranslations.Convert(port);
        }
        private void PutPort(IDictionary dest, Rep.OutputPort port) {
            dest["port"] = EnumTranslations.Convert(port);
        }
        private void PutPorts(IDictionary dest, Rep.OutputPort port1, Rep.OutputPort port2) {
            dest["port1"] = EnumTranslations.Convert(port1);
            dest["port2"] = EnumTranslations.Convert(port2);
        }

    }

} // end namespace EV3Programs.Unparser
