/*
 * Turns the XML nodes of an EV3G program diagram into calls on a shared ProgramBuilder and returns
 * the Step, Cond or scope values that the builder produces. BuildStep looks at each node's X3
 * element name and sends start, action, wait, loop and case-structure nodes to their builders. For
 * terminal and border nodes it returns a default Step, with flags telling the caller whether to
 * skip descendants or emission. Action and condition nodes first gather their ConfigurableTerminal
 * children into a Parameters dictionary, then choose a builder call by their "Target" attribute.
 * Loop and case bodies are imported recursively by a fresh ScopeImporter that shares this builder,
 * and their layout sizes are computed from node bounds. Unrecognized node, action, condition or
 * selector types throw IOException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EV3Programs.Representation;

namespace ProgramConversion
{
    /// <summary>
    /// Parses XML nodes in an EV3G program VI to generate their corresponding EV3 program steps.
    /// Note that some nodes (sequence nodes and configurable terminals) correspond to steps that
    /// do not make their own IEV3ProgramEmitter method calls. In this case, the returned Step
    /// object should be "falsy" as per the ProgramBuilder.Step.BOOL operator.
    /// </summary>
    public class StepImporter<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg> where Seq : class where Dur : struct
    { 
        private const float NI_SEQUENCE_IN_HOTSPOT_Y  = 91f;   // assume 88 and 3px y from bounds to allow for the X3 stretchy boi
        private const float NORMAL_BLOCK_HEIGHT       = 276f;  // see EV3GSDK.parts.program... / Custom_ProgramDiagramTheme.CS_EV3GSDK_ProgramNormalBlockOutput (includes 3px)
        private const float SEQUENCE_IN_HOTSPOT_Y     = 94f;   // assume 91 and 3px y from bounds to allow for the X3+PF stretchy boi
        private const float CASE_TAB_HEIGHT           = 60f;   // see EV3GSDK.parts.program... / Custom_ProgramDiagramTheme.CS_EV3GSDK_ProgramCaseStructure.DownTab

        /// <summary>
        /// Receives every Add/New call made here, and the same instance is handed to each nested
        /// ScopeImporter, so nested loop and case bodies are built into the same program.
        /// </summary>
        private readonly ProgramBuilder<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg> builder;
        /// <summary>
        /// Not read by this class except in DoSubscope, which passes it on to each nested
        /// ScopeImporter.
        /// </summary>
        private readonly BundleBuilder<byte[]> bundleBuilder;

        #region public interface

        /// <summary>
        /// Stores both builders as given, with no null checks; every later build call depends on
        /// them.
        /// </summary>
        public StepImporter(
            ProgramBuilder<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg> builder,
            BundleBuilder<byte[]> bundleBuilder)
        {
            this.builder = builder;
            this.bundleBuilder = bundleBuilder;
        }

        /// <summary>
        /// Given the XML element of a node from a program VI, generates a corresponding program step
        /// by invoking the builder. If the node corresponds to a step that makes no IEV3ProgramEmitter
        /// method calls, then the returned Step value should be "falsy". Other contextual parameters,
        /// such as that a node should be ignored, are set via out parameters.
        /// </summary>
        /// <param name="block">block info holding the XML element representing the node</param>
        /// <param name="ignore">instructs importer to skip child and descendant nodes; true [false] for Case Blocks [other]</param>
        /// <param name="skipEmit">tells caller that no step was added to the containing scope; false [true] for Loop Blocks [sequence node]</param>
        /// <returns>a program step for this node or a falsy value to indicate the caller should skip it and not call emitter functions</returns>
        internal Step BuildStep(BlockInfo block, out bool ignore, out bool skipEmit)
        {
            // The XML element is the only part of BlockInfo read for most node kinds; bounds and
            // the paired node are read only for loops and case structures.
            XElement blockElem = block.node;
            // Both flags start false, so start, action, wait, loop and case-structure nodes report
            // a normal step that the caller should emit and whose descendants it should visit.
            ignore = skipEmit = false;
            // Only elements in the X3 namespace are recognized; an element in any other namespace
            // skips the inner switch and reaches the throw below.
            switch (blockElem.Name.NamespaceName)
            {
                case "http://www.ni.com/X3":
                    switch (blockElem.Name.LocalName)
                    {
                        case "StartBlock":
                            return BuildStartStep(blockElem);

                        case "ConfigurableMethodCall":
                            return BuildActionStep(blockElem);

                        case "ConfigurableWaitFor":
                            return BuildWaitStep(blockElem);

                        case "ConfigurableWhileLoop":
                            // The loop needs both its own block bounds and the total bounds to
                            // split its stretchable height in CalcLoopDimensions.
                            return BuildLoopStep(blockElem, block.BlockBounds, block.Bounds);

                        case "ConfigurableCaseStructure":
                            // The paired node supplies the if-then condition or the multi-way
                            // selector source, and its bounds feed the case layout.
                            return BuildSwitchStep(blockElem, block.pairedBlock.node, 
                                block.BlockBounds, block.Bounds);

                        case "ConfigurableWhileLoopCondition":
                        case "ConfigurableWhileLoopIteration":
                        case "SequenceBorderNode":
                            // These terminals and border nodes are read directly by BuildLoopStep
                            // and CalcLoopDimensions from the loop element, so the caller must
                            // neither descend into them nor emit anything.
                            ignore = true;
                            skipEmit = true;
                            return default(Step);

                        case "SequenceNode":
                        case "BuiltInConfigurableMethodCallLoopIndex":
                        case "BuiltInConfigurableMethodCallStopCondition":
                            // Descendants of these nodes are still visited, but the node itself
                            // adds no step to the containing scope.
                            ignore = false;
                            skipEmit = true;
                            return default(Step);
                    }
                    // A recognized namespace with an unknown local name also falls through to the
                    // throw.
                    break;
            }
            // Any node type not handled above stops the whole import instead of being silently
            // dropped.
            throw new IOException("Unrecognized block type: " + blockElem.Name);
        }

        #endregion

        #region node builders

        /// <summary>
        /// Build step from start block of program.
        /// Returns false-y step value.
        /// </summary>
        public Step BuildStartStep(XElement blockElem)
        {
            return builder.AddStartStep();
        }

        /// <summary>
        /// Build step corresponding to a block that exercises one of the main modes of EV3 functionality (motor, sound, image, ...).
        /// </summary>
        public Step BuildActionStep(XElement blockElem)
        {
            // The case labels contain a literal backslash before the dot, because "\\." in C# is
            // backslash-dot, so Target values must match that escaped form exactly.
            String targetVI = (String)blockElem.Attribute("Target");
            // Parameters are gathered once here and shared by whichever branch of the switch runs.
            Parameters parameters = GatherParameters(blockElem);
            switch (targetVI)
            {
                // motor actions

                case "MediumMotorStop\\.gvi":
                    // Stop variants pass no on phase and no duration, only the off phase with the
                    // brake flag from "Brake At End".
                    return DoMotorStep(parameters, /* gviName: */ targetVI, /* withOn: */ false, /* duration: */ null, /* withOff: */ true);
                case "MotorStop\\.gvi":
                    return DoMotorStep(parameters, targetVI, /* withOn: */ false, /* duration: */ null, /* withOff: */ true);

                case "MediumMotorUnlimited\\.gvi":
                    // Unlimited variants switch the motor on and pass no duration and no off
                    // phase, so the motor keeps running after the step.
                    return DoMotorStep(parameters, targetVI, /* withOn: */ true, /* duration: */ null, /* withOff: */ false);
                case "MotorUnlimited\\.gvi":
                    return DoMotorStep(parameters, targetVI, /* withOn: */ true, /* duration: */ null, /* withOff: */ false);

                case "MediumMotorTime\\.gvi":
                    // Timed variants read "Seconds" into a time duration and stop the motor at the
                    // end.
                    return DoMotorStep(parameters, targetVI, /* withOn: */ true, /* duration: */ DoMotorTimeDur(parameters, "Seconds"), /* withOff: */ true);
                case "MotorTime\\.gvi":
                    return DoMotorStep(parameters, targetVI, /* withOn: */ true, /* duration: */ DoMotorTimeDur(parameters, "Seconds"), /* withOff: */ true);

                case "MediumMotorDistance\\.gvi":
                    // Degree variants read "Degrees" into a degree duration and stop the motor at
                    // the end.
                    return DoMotorStep(parameters, targetVI, /* withOn: */ true, /* duration: */ DoMotorDegreesDur(parameters, "Degrees"), /* withOff: */ true);
                case "MotorDistance\\.gvi":
                    return DoMotorStep(parameters, targetVI, /* withOn: */ true, /* duration: */ DoMotorDegreesDur(parameters, "Degrees"), /* withOff: */ true);

                case "MediumMotorDistanceRotations\\.gvi":
                    // Rotation variants read "Rotations" into a rotation duration and stop the
                    // motor at the end.
                    return DoMotorStep(parameters, targetVI, /* withOn: */ true, /* duration: */ DoMotorRotationsDur(parameters, "Rotations"), /* withOff: */ true);
                case "MotorDistanceRotations\\.gvi":
                    return DoMotorStep(parameters, targetVI, /* withOn: */ true, /* duration: */ DoMotorRotationsDur(parameters, "Rotations"), /* withOff: */ true);

                // move motor actions

                case "MoveStop\\.gvi":
                    // The move-steering variants follow the same stop, unlimited, time, degrees
                    // and rotations pattern as the single-motor cases above, but they work on a
                    // port pair.
                    return DoMoveSteeringStep(parameters, /* withOn: */ false, /* duration: */ null, /* withOff: */ true);

                case "MoveUnlimited\\.gvi":
                    return DoMoveSteeringStep(parameters, /* withOn: */ true, /* duration: */ null, /* withOff: */ false);

                case "MoveTime\\.gvi":
                    return DoMoveSteeringStep(parameters, /* withOn: */ true, /* duration: */ DoMotorTimeDur(parameters, "Seconds"), /* withOff: */ true);

                case "MoveDistance\\.gvi":
                    return DoMoveSteeringStep(parameters, /* withOn: */ true, /* duration: */ DoMotorDegreesDur(parameters, "Degrees"), /* withOff: */ true);

                case "MoveDistanceRotations\\.gvi":
                    return DoMoveSteeringStep(parameters, /* withOn: */ true, /* duration: */ DoMotorRotationsDur(parameters, "Rotations"), /* withOff: */ true);

                // move tank actions

                case "MoveTankStop\\.gvi":
                    // The tank variants also follow the stop, unlimited, time, degrees and
                    // rotations pattern; "MoveTankMode" is the unlimited one.
                    return DoMoveTankStep(parameters, /* withOn: */ false, /* duration: */ null, /* withOff: */ true);

                case "MoveTankMode\\.gvi":
                    return DoMoveTankStep(parameters, /* withOn: */ true, /* duration: */ null, /* withOff: */ false);

                case "MoveTankTime\\.gvi":
                    return DoMoveTankStep(parameters, /* withOn: */ true, /* duration: */ DoMotorTimeDur(parameters, "Seconds"), /* withOff: */ true);

                case "MoveTankDistance\\.gvi":
                    return DoMoveTankStep(parameters, /* withOn: */ true, /* duration: */ DoMotorDegreesDur(parameters, "Degrees"), /* withOff: */ true);

                case "MoveTankDistanceRotations\\.gvi":
                    return DoMoveTankStep(parameters, /* withOn: */ true, /* duration: */ DoMotorRotationsDur(parameters, "Rotations"), /* withOff: */ true);
                    
                // sound actions

                case "PlaySoundStop\\.gvi":
                    // Sound, display and light actions each have their own helper, because their
                    // parameters differ.
                    return DoPlaySoundStop(parameters);

                case "PlayTone\\.gvi":
                    return DoPlaySoundTone(parameters);

                case "PlayNote\\.gvi":
                    return DoPlaySoundNote(parameters);

                case "PlaySoundFile\\.gvi":
                    return DoPlaySoundFile(parameters);

                case "PlayRecordedSoundFile\\.gvi":
                    // The recorded sound bytes come from the block's own "SoundData" attribute as
                    // base64 text, not from a configurable terminal.
                    return DoPlaySoundRecording(parameters, (String)blockElem.Attribute("SoundData"));

                // image actions

                case "DisplayFile\\.gvi":
                    return DoDisplayFile(parameters);

                case "DisplayString\\.gvi":
                    return DoDisplayString(parameters);

                case "DisplayStringGrid\\.gvi":
                    return DoDisplayStringGrid(parameters);

                case "DisplayLine\\.gvi":
                    return DoDisplayLine(parameters);

                case "DisplayCircle\\.gvi":
                    return DoDisplayCircle(parameters);

                case "DisplayRect\\.gvi":
                    return DoDisplayRect(parameters);

                case "DisplayPoint\\.gvi":
                    return DoDisplayPoint(parameters);

                case "DisplayClear\\.gvi":
                    return DoDisplayClear(parameters);

                // light actions

                case "LedOff\\.gvi":
                    // Turning the light off is expressed as a constant black light.
                    return builder.AddBrickLightStep(BrickLEDColor.BLACK, BrickLEDPattern.CONSTANT);

                case "LedReset\\.gvi":
                    // A light reset uses a fixed green pulse and reads no parameters.
                    return builder.AddBrickLightStep(BrickLEDColor.GREEN, BrickLEDPattern.PULSE);

                case "LedOn\\.gvi":
                    return DoLedOn(parameters);
            }
            // An action gvi that has no case above stops the import.
            throw new IOException("Unrecognized action block type: " + targetVI);
        }

        private Step DoMotorStep(Parameters parameters, String gviName, Boolean withOn, Dur? duration, Boolean withOff)
        {
            // The motor type comes only from the gvi name prefix: "MediumMotorTime\\.gvi" starts
            // with "Medium" and casts 1 to MotorType, while "MotorTime\\.gvi" casts 0.
            MotorType motorType = (MotorType)(gviName.StartsWith("Medium") ? 1 : 0);

            // The single port comes from the "MotorPort" terminal, parsed by ImportUtil.
            OutputPort motorPort = DoOutputPort(parameters, "MotorPort");

            // A null on phase tells the builder that this step does not start the motor.
            MotorOn? motorOn = withOn ? DoMotorOn(parameters, "Speed") : null;

            // A null off phase tells the builder to leave the motor running after the step.
            MotorOff? motorOff = withOff ? DoMotorOff(parameters, "Brake At End") : null;

            // The duration argument has already been computed by the caller and is null for stop
            // and unlimited variants.
            return builder.AddMotorStep(motorType, motorPort, motorOn, duration, motorOff);
        }

        private Step DoMoveTankStep(Parameters parameters, Boolean withOn, Dur? duration, Boolean withOff)
        {
            OutputPort leftPort, rightPort;
            // The "Ports" terminal holds one spec for both motors, which ImportUtil splits into
            // left and right.
            DoOutputPorts(parameters, "Ports", out leftPort, out rightPort);

            // Left and right speeds come from separate terminals, so tank moves can drive each
            // motor at its own speed.
            DualMotorOn? dualMotorOn = withOn ? DoDualMotorOn(parameters, "Speed Left", "Speed Right") : null;

            MotorOff? motorOff = withOff ? DoMotorOff(parameters, "Brake At End") : null;

            return builder.AddMoveTankStep(leftPort, rightPort, dualMotorOn, duration, motorOff);
        }
        
        private Step DoMoveSteeringStep(Parameters parameters, Boolean withOn, Dur? duration, Boolean withOff)
        {
            OutputPort leftPort, rightPort;
            DoOutputPorts(parameters, "Ports", out leftPort, out rightPort);

            // The steering on phase combines a steering value with a single speed for both motors.
            MotorSteeringOn? steeringOn = withOn ? DoSteeringOn(parameters, "Steering", "Speed") : null;

            MotorOff? motorOff = withOff ? DoMotorOff(parameters, "Brake At End") : null;

            // The builder receives the same on, duration and off triple as for single-motor and
            // tank steps.
            return builder.AddMoveSteeringStep(leftPort, rightPort, steeringOn, duration, motorOff);
        }

        private MotorOn? DoMotorOn(Parameters parameters, String paramName)
        {
            // The explicit float conversion of XAttribute parses the attribute text and throws
            // FormatException on non-numeric text.
            return new MotorOn((float)GetParameter(parameters, paramName));
        }

        private DualMotorOn? DoDualMotorOn(Parameters parameters, String paramNameL, String paramNameR)
        {
            // The left speed is passed first and the right speed second, matching the parameter
            // names given by the caller.
            return new DualMotorOn((float)GetParameter(parameters, paramNameL), (float)GetParameter(parameters, paramNameR));
        }

        private MotorSteeringOn? DoSteeringOn(Parameters parameters, String paramNameSteering, String paramNameSpeed)
        {
            // The constructor receives speed first and steering second, which is the reverse of
            // this method's parameter order.
            return new MotorSteeringOn((float)GetParameter(parameters, paramNameSpeed), (float)GetParameter(parameters, paramNameSteering));
        }

        private MotorOff? DoMotorOff(Parameters parameters, String paramName)
        {
            // The brake flag is true only when the terminal's text is exactly "True".
            return new MotorOff(GetBoolParameter(parameters, paramName));
        }

        private Dur DoMotorTimeDur(Parameters parameters, String paramName)
        {
            // Durations are created by the builder so the Dur type stays generic; the struct
            // constraint on Dur is what lets callers pass Dur? as null.
            return builder.NewTimeMotorDuration((float)GetParameter(parameters, paramName));
        }

        private Dur DoMotorDegreesDur(Parameters parameters, String paramName)
        {
            // The "Degrees" value is passed to the builder as a float without any range check.
            return builder.NewDegreesMotorDuration((float)GetParameter(parameters, paramName));
        }

        private Dur DoMotorRotationsDur(Parameters parameters, String paramName)
        {
            // Rotation counts are passed as floats, so fractional turns such as 1.5 are kept.
            return builder.NewRotationsMotorDuration((float)GetParameter(parameters, paramName));
        }

        private Step DoLedOn(Parameters parameters)
        {
            // The integer color code is mapped to BrickLEDColor by ImportUtil.
            BrickLEDColor color = ImportUtil.BrickLEDColorFromInt((int)GetParameter(parameters, "Color"));
            // A "Pulse" value of "True" selects a pulsing light; any other text gives a constant
            // light.
            BrickLEDPattern pattern = GetBoolParameter(parameters, "Pulse") ? BrickLEDPattern.PULSE : BrickLEDPattern.CONSTANT;
            return builder.AddBrickLightStep(color, pattern);
        }

        private Step DoPlaySoundStop(Parameters parameters)
        {
            // Stopping sound takes no parameters.
            return builder.AddStopSoundStep();
        }

        private Step DoPlaySoundTone(Parameters parameters)
        {
            // Tones share duration, volume and play mode parsing with notes, and the frequency is
            // read as a float.
            return builder.AddPlayToneStep(
                freq: (float)GetParameter(parameters, "Frequency"),
                duration: DoSoundDuration(parameters),
                volume: DoSoundVolume(parameters),
                playMode: DoSoundPlayMode(parameters));
        }

        private Step DoPlaySoundNote(Parameters parameters)
        {
            // The note name is passed as the raw terminal text, without any parsing here.
            return builder.AddPlayNoteStep(
                noteName: (String)GetParameter(parameters, "Note"),
                duration: DoSoundDuration(parameters),
                volume: DoSoundVolume(parameters),
                playMode: DoSoundPlayMode(parameters));
        }

        private Step DoPlaySoundFile(Parameters parameters)
        {
            // StockSound marks the file name as a built-in sound, so no sound bytes are attached.
            return builder.AddPlaySoundFileStep(
                fileName: (String)GetParameter(parameters, "Name"),
                soundType: new StockSound(),
                volume: DoSoundVolume(parameters),
                playMode: DoSoundPlayMode(parameters));
        }

        private Step DoPlaySoundRecording(Parameters parameters, String base64EncodedSoundData)
        {
            // Convert.FromBase64String throws FormatException on malformed text and
            // ArgumentNullException when the SoundData attribute is missing.
            byte[] soundData = Convert.FromBase64String(base64EncodedSoundData);

            // remove RSF header bytes
            Utils.MediaUtil.RemoveRSFHeader(ref soundData);
            // The terminal value only names the recorded sound, while the audio itself travels
            // inside the CustomSound.
            String filenameHint = (String)GetParameter(parameters, "RecordedSound");
            return builder.AddPlaySoundFileStep(
                fileName: filenameHint,
                soundType: new CustomSound(soundData),
                volume: DoSoundVolume(parameters),
                playMode: DoSoundPlayMode(parameters));
        }

        private Single DoSoundDuration(Parameters parameters)
        {
            // The duration is read as a Single, the same type as float.
            return (Single)GetParameter(parameters, "Duration");
        }

        private Single DoSoundVolume(Parameters parameters)
        {
            // The volume is passed as a float without clamping.
            return (float)GetParameter(parameters, "Volume");
        }

        private SoundPlayMode DoSoundPlayMode(Parameters parameters)
        {
            // The integer "Play Type" is mapped to SoundPlayMode by ImportUtil.
            return ImportUtil.SoundPlayModeFromInt((int)GetParameter(parameters, "Play Type"));
        }

        private Step DoDisplayFile(Parameters parameters)
        {
            // X and Y are read as integers here, unlike the text and shape steps, which read float
            // coordinates, and reverse is always false for images.
            return builder.AddDrawImageStep(
                file: (string)GetParameter(parameters, "Filename"),
                x: (int)GetParameter(parameters, "X"),
                y: (int)GetParameter(parameters, "Y"),
                clear: GetBoolParameter(parameters, "Clear Screen"),
                reverse: false); // unused by G-app
        }

        /// <summary>
        /// Position is in pixels from "X" and "Y", and the "Size" integer is cast straight to
        /// FontID.
        /// </summary>
        private Step DoDisplayString(Parameters parameters)
        {
            // FontID is a byte both here and in G-Code yet described as 
            // an extensible enum, so casting should work, but hit wall 
            // regards using expected enum names in Representation.FontID

            //  STRONG MESSAGE: Use an integer index in all languages over the small range of 0-3.

            return builder.AddDrawTextStep(
                text: (string)GetParameter(parameters, "Text"),
                font: (FontID)((int)GetParameter(parameters, "Size")),
                unit: ScreenUnit.PIXELS,
                x: (float)GetParameter(parameters, "X"),
                y: (float)GetParameter(parameters, "Y"),
                clear: GetBoolParameter(parameters, "Clear Screen"),
                reverse: GetBoolParameter(parameters, "Invert Color"));
        }

        /// <summary>
        /// This is the same text step as DoDisplayString, but "Column" and "Row" are passed as x
        /// and y in grid units.
        /// </summary>
        private Step DoDisplayStringGrid(Parameters parameters)
        {
            // see note in DoDisplayString regards direct casting

            return builder.AddDrawTextStep(
                text: (string)GetParameter(parameters, "Text"),
                font: (FontID)((int)GetParameter(parameters, "Size")),
                unit: ScreenUnit.GRID,
                x: (float)GetParameter(parameters, "Column"),
                y: (float)GetParameter(parameters, "Row"),
                clear: GetBoolParameter(parameters, "Clear Screen"),
                reverse: GetBoolParameter(parameters, "Invert Color"));
        }

        private Step DoDisplayLine(Parameters parameters)
        {
            // The line runs from (X1, Y1) to (X2, Y2), and both screen flags are read from the
            // same terminals as the other drawing steps.
            return builder.AddDrawLineStep(
                 x1: (float)GetParameter(parameters, "X1"),
                 y1: (float)GetParameter(parameters, "Y1"),
                 x2: (float)GetParameter(parameters, "X2"),
                 y2: (float)GetParameter(parameters, "Y2"),
                 clear: GetBoolParameter(parameters, "Clear Screen"),
                 reverse: GetBoolParameter(parameters, "Invert Color"));
        }

        private Step DoDisplayCircle(Parameters parameters)
        {
            // The circle is centered at (X, Y) with the given radius, and "Fill" chooses filled or
            // outlined.
            return builder.AddDrawCircleStep(
                 x: (float)GetParameter(parameters, "X"),
                 y: (float)GetParameter(parameters, "Y"),
                 r: (float)GetParameter(parameters, "Radius"),
                 fill: GetBoolParameter(parameters, "Fill"),
                 clear: GetBoolParameter(parameters, "Clear Screen"),
                 reverse: GetBoolParameter(parameters, "Invert Color"));
        }

        private Step DoDisplayRect(Parameters parameters)
        {
            // The rectangle is given by its (X, Y) position plus "Width" and "Height".
            return builder.AddDrawRectangleStep(
                 x: (float)GetParameter(parameters, "X"),
                 y: (float)GetParameter(parameters, "Y"),
                 w: (float)GetParameter(parameters, "Width"),
                 h: (float)GetParameter(parameters, "Height"),
                 fill: GetBoolParameter(parameters, "Fill"),
                 clear: GetBoolParameter(parameters, "Clear Screen"),
                 reverse: GetBoolParameter(parameters, "Invert Color"));
        }

        private Step DoDisplayPoint(Parameters parameters)
        {
            // A point needs only its position and the two screen flags.
            return builder.AddDrawPointStep(
                 x: (float)GetParameter(parameters, "X"),
                 y: (float)GetParameter(parameters, "Y"),
                 clear: GetBoolParameter(parameters, "Clear Screen"),
                 reverse: GetBoolParameter(parameters, "Invert Color"));
        }

        private Step DoDisplayClear(Parameters parameters)
        {
            // Clearing the screen reads no parameters.
            return builder.AddDrawClearStep();
        }

        /// <summary>
        /// Build step from wait block.
        /// </summary>
        public Step BuildWaitStep(XElement blockElem)
        {
            // A wait block's own element carries the condition's Target and terminals, so it is
            // passed straight to BuildCond.
            return builder.AddWaitStep(BuildCond(blockElem));
        }

        /// <summary>
        /// Builds the stop condition from the loop's child element, then imports the loop body as a
        /// connected scope and sizes the loop before adding the loop step.
        /// </summary>
        public Step BuildLoopStep(XElement blockElem, Bounds blockBounds, Bounds totalBounds)
        {
            // The trace lines in this method write to the console only and do not change the
            // result.
            Console.WriteLine("DB| BuildLoopStep: " + blockElem);
            
            // gets us the Id of the BuiltInMethodLoopIndex for While version of the loop 
            // and the values are unused; originally intended to detect a For version of
            // loop, but not entirely clear that's even a thing programmers would use, so
            // leaving for now in case code changes but nevery finished implementing
            String loopIndexID = (String)blockElem.Attribute("BuiltInMethodLoopIndex");
             
            // The loop's attribute names the Id of the child element that configures its stop
            // condition.
            String condID = (String)blockElem.Attribute("BuiltInMethodStopCondition");
            Console.WriteLine("DB| condID=" + condID);
            // Single throws InvalidOperationException when no child, or more than one child, has
            // that Id.
            XElement condElem = (
                    from e in blockElem.Elements(X3Name("BuiltInConfigurableMethodCallStopCondition"))
                    where (String)e.Attribute("Id") == condID
                    select e
                ).Single<XElement>();
            Console.WriteLine("DB| condElem=" + condElem);
            
            // The stop condition is parsed exactly like a wait block's condition, from the child's
            // Target and terminals.
            Cond condition = BuildCond(condElem);

            Console.WriteLine("/-------------------- Loop scope \\");
            // The loop index and stop condition node IDs are passed as the entry and exit IDs of
            // the body scope.
            CSc loopScope = DoSubscope(blockElem, loopIndexID, condID);
            Console.WriteLine("\\-------------------- Loop scope /");

            // Layout is computed after the body has been imported and is independent of the body's
            // contents.
            StretchableDimensions dims = CalcLoopDimensions(blockElem, blockBounds, totalBounds);
            Console.WriteLine("Loop dimensions: w=" + dims.w + "  htop=" + dims.htop + "  hbot=" + dims.hbot);

            // The condition and body are built before the loop step is added, so their builder
            // calls come first.
            return builder.AddLoopStep(condition, loopScope, dims);
        }

        /// <summary>
        /// Splits the loop's height into a part above and a part below the sequence input hotspot,
        /// so the loop can stretch around its body.
        /// </summary>
        private StretchableDimensions CalcLoopDimensions(XElement blockElem, 
            Bounds blockBounds, Bounds totalBounds)
        {
            // The loop must have exactly one input SequenceBorderNode, otherwise Single throws.
            XElement seqInElem = (
                    from e in blockElem.Elements(X3Name("SequenceBorderNode"))
                    where (String)e.Attribute("Direction") == "Input"
                    select e
                ).Single<XElement>();

            String raw = (String)seqInElem.Attribute("Bounds");
            // The bounds text is parsed by ImportUtil into an origin and a size.
            Bounds inBounds = ImportUtil.DoBounds(raw);
            Console.WriteLine("DB| Loop dims: seqInElem=" + seqInElem.Name.LocalName + 
                " raw bounds: " + raw);

            Console.WriteLine("DB| Loop dims: before adjust: in=" + inBounds +
                " parent=" + blockBounds);
            
            // The origin is passed by ref, so inBounds is updated in place relative to the loop's
            // own block bounds.
            ImportUtil.AdjustYCoordinateInParentScope(blockBounds, ref inBounds.origin);
            Console.WriteLine("DB| Loop dims: after adjust: in=" + inBounds);

            // The vertical center of the input border node is used as the hotspot position.
            float hsy0 = inBounds.CenterY;
            Console.WriteLine("DB| Loop dims: hsy0=" + hsy0);

            // Example: hsy0 = 100 gives 100 + (276 - 94) = 282; a block origin y of 40 with a
            // total origin y of 10 adds 30, so hbot = 312.
            float hbot = hsy0 + (NORMAL_BLOCK_HEIGHT - SEQUENCE_IN_HOTSPOT_Y) + (blockBounds.origin.y - totalBounds.origin.y);
            // Continuing the example, a total height of 500 leaves htop = 500 - 312 = 188.
            float htop = totalBounds.h - hbot;

            Console.WriteLine("DB| Loop dims: htop=" + htop + "  hbot=" + hbot);
            // The width is the full width of the total bounds, so the loop stretches across its
            // whole extent.
            return new StretchableDimensions(totalBounds.w, htop, hbot);
        }

        /// <summary>
        /// Builds every case body first, records the 1-based default and selected case numbers, and
        /// then dispatches on the structure's DataType to a multi-way or an if-then step.
        /// </summary>
        public Step BuildSwitchStep(XElement blockElem, XElement pairedNode, 
            Bounds blockBounds, Bounds totalBounds)
        {
            Console.WriteLine("DB| BuildSwitchStep for " + (String)blockElem.Attribute("Id"));
            
            // The selector lives in the LabVIEW.VI namespace, and exactly one must exist.
            XElement selectorElem = blockElem.Elements(LVName("CaseStructure.Selector")).Single();

            // The branch IDs come in selector terminal order, and that order sets the case
            // numbering rather than the order of the case elements.
            List<String> branchIDs = DoSelectorTerminals((String)selectorElem.Attribute("Terminals"));
            Console.WriteLine("DB| case selector: " + selectorElem);
            foreach (String branchID in branchIDs)
            {
                Console.WriteLine("DB| - branch ID: " + branchID);
            }

            IEnumerable<XElement> caseElems =
                from e in blockElem.Elements(X3Name("ConfigurableCaseStructure.Case"))
                select e;

            // Dictionary.Add throws ArgumentException if two case elements share an Id.
            Dictionary<string, XElement> caseMap = new Dictionary<string, XElement>();
            foreach (XElement caseElem in caseElems)
            {
                caseMap.Add((String)caseElem.Attribute("Id"), caseElem);
            }

            // The array has one entry per branch terminal, so its length is the number of cases.
            ConnectedScopeWithPattern[] cases = new ConnectedScopeWithPattern[branchIDs.Count];

            // the two kinds of switch statement weirdnesses
            String defaultCaseID = (String)blockElem.Attribute("Default");
            // Stays -1 when no branch matches the Default attribute, which if-then structures do
            // not have.
            int defaultCaseNr = -1;

            // only need to track case number since building all cases up front; the IDs serve to detect
            // pattern like "True" and "False" for If-then blocks and the default case for Multiway blocks
            String selectedCaseID = (String)blockElem.Attribute("Selected");
            // Stays -1 when no branch matches the Selected attribute.
            int selectedCaseNr = -1;
            /*  BTW, default case rule is attribute overridden by explicit selection or pattern match; for
                if-then switches there is no default attribute, but explicit case selection activates 
                corresponding case; such explicit selection only available when debugging; note that the
                editor forces all patterns to be say an integer when the ifthen/multiway closing block is
                toggled to multiway; the pattern values for an ifthen are left behind if toggled to a
                multiway and the user _must_ delete the true/ false cases and redefine patterns
             */

            Console.WriteLine("DB| Doing cases... for " + (String)blockElem.Attribute("Id"));
            for (int c = 0; c < cases.Length; c++)
            {
                Console.WriteLine("DB| Doing case $" + c);
                String bid = branchIDs[c];
                // Throws KeyNotFoundException when the selector lists an ID that has no case
                // element.
                XElement caseElem = caseMap[bid];
                // Pattern is null when the attribute is missing, and the multi-way builder treats
                // null or empty as the default case.
                String pattern = (String)caseElem.Attribute("Pattern");
                // Attributes: PortDisplayMode, Label, Pattern, Id, Bounds, TopLeft, Size

                // note the pattern can be either "True" or "False" for the default case
                // in tha case and reuse of the number for selected case is where selected
                // gets tested first, overriding default then matching pattern
                cases[c] = new ConnectedScopeWithPattern() { 
                    scope = DoSwitchCase(caseElem), pattern = pattern };

                if (bid == defaultCaseID)
                {
                    Console.WriteLine("DB| defaultCaseNr=" + (c + 1) + 
                        " because defaultCaseID=" + defaultCaseID +
                        " and branchIDs[" + c + "] = " + bid);
                    // Case numbers are 1-based: with branch IDs [a, b, c] and a default of b, c is
                    // 1 here and defaultCaseNr becomes 2.
                    defaultCaseNr = c + 1;
                }
                if (bid == selectedCaseID)
                {
                    Console.WriteLine("DB| selectedCaseNr=" + (c + 1) + 
                        " because selectedCaseID=" + selectedCaseID +
                        " and branchIDs[" + c + "] = " + bid);
                    // The selected number uses the same 1-based rule as the default number.
                    selectedCaseNr = c + 1;
                }
            }

            // Layout uses the paired node as the selector element.
            StretchableDimensions dims = CalcCaseDimensions(blockElem, pairedNode, blockBounds, totalBounds);
            Console.WriteLine("Case dimensions: w=" + dims.w +
                "  htop=" + dims.htop + "  hbot=" + dims.hbot);
            
            String selectorType = (String)blockElem.Attribute("DataType");
            Console.WriteLine("DB| selector type: " + selectorType);
            // Only "Int32" selects a multi-way step; any other type, or a missing attribute,
            // builds an if-then step.
            if (selectorType == "Int32")
            {
                return BuildMultiwaySwitchStep(pairedNode, cases, dims, selectedCaseNr, defaultCaseNr);
            }
            else
            {
                return BuildIfThenSwitchStep(pairedNode, cases, dims, selectedCaseNr);
            }
        }

        /// <summary>
        /// Requires exactly one "True" case and one "False" case, and turns every other pattern
        /// into a numbered BranchCase.
        /// </summary>
        private Step BuildIfThenSwitchStep(XElement pairedNode, ConnectedScopeWithPattern[] cases,
            StretchableDimensions dims, int selectedCaseNr)
        {

            // The condition is read from the paired node, in the same way as a wait block.
            Cond condition = BuildCond(pairedNode);
            Console.WriteLine("DB| case condition: " + condition);
            
            bool hasTrueBranch = false, hasFalseBranch = false;
            CSc trueBranch = default(CSc), falseBranch = default(CSc);

            // The array is sized for every case except one True and one False, so two cases give
            // an empty array, and fewer than two cases give a negative size, which throws
            // OverflowException.
            BranchCase<CSc>[] cases2 = new BranchCase<CSc>[cases.Length - 2];
            int i2 = 0;

            foreach (ConnectedScopeWithPattern anycase in cases)
            {
                if (anycase.pattern == "True")
                {
                    hasTrueBranch = true;
                    trueBranch = anycase.scope;
                }
                else if (anycase.pattern == "False")
                {
                    hasFalseBranch = true;
                    falseBranch = anycase.scope;
                }
                else
                {
                    // Convert.ToInt32 throws FormatException on non-numeric text and turns a null
                    // pattern into 0.
                    cases2[i2++] = new BranchCase<CSc>(Convert.ToInt32(anycase.pattern), anycase.scope);
                }
            }
            // Example: patterns True, False and 3 give a one-slot array with i2 = 1 and pass. The
            // patterns True, True and False leave i2 at 0 against a length of 1, so they throw.
            if (!hasTrueBranch || !hasFalseBranch || i2 != cases2.Length)
            {
                throw new IOException("Bad pattern set for if-then switch");
            }

            // The true and false scopes are passed apart from the numbered extras, together with
            // the selected case number and the dimensions.
            return builder.AddIfThenBranchStep(condition, trueBranch, falseBranch, cases2, 
                selectedCaseNr, dims);
        }

        /// <summary>
        /// Multi-way branches are built in three calls that must come in order: add the branch
        /// step, add each case in selector order, then close with the default and selected numbers.
        /// </summary>
        private Step BuildMultiwaySwitchStep(XElement pairedNode, ConnectedScopeWithPattern[] cases,
            StretchableDimensions dims, int selectedCaseNr, int defaultCaseNr)
        {

            Console.WriteLine("DB| Multi-way switch: defaultCaseNr=" + defaultCaseNr);
            
            // The selector source is chosen by the paired node's Target.
            DSrc selector = BuildSelectorSource(pairedNode);

            Branch branch;
            // The step is added before its cases, and the out branch is the handle the later case
            // and close calls need.
            Step step = builder.AddMultiWayBranchStep(selector, out branch, dims);
            
            // BranchCase type sez about string Pattern but ignoring it as a string since just a number
            // and not coded yet for default case (n.b., the gui is editing the same way - when toggled
            // to a multiple branch structure, the editor forces all the true/ false patterns to just be
            // an integer); so just check for empty string (true for the default case) and indicate that
            // is the default either as n==0 here or explicit because it's the right argument type below
            foreach (var anycase in cases)
            {
                // An empty or missing pattern becomes a null case number; a pattern of "2" becomes
                // 2.
                int? caseNr = String.IsNullOrEmpty(anycase.pattern) 
                    ? (int?)null : Convert.ToInt32(anycase.pattern);
                builder.AddMultiWayCase(branch, new BranchCase<CSc>(caseNr, anycase.scope));
            }      
            // Both numbers are 1-based positions in the cases array, or -1 when none matched.
            builder.CloseMultiWayBranch(branch, defaultCaseNr, selectedCaseNr);

            return step;
        }

        /// <summary>
        /// Splits a case structure's height into the part above its paired block and the part below
        /// it, removing the tab strip.
        /// </summary>
        private StretchableDimensions CalcCaseDimensions(XElement blockElem, XElement selectorElem,
            Bounds blockBounds, Bounds totalBounds)
        {
            String raw = (String)selectorElem.Attribute("Bounds");
            // The paired node's bounds are parsed and adjusted into the parent's coordinates in
            // the same way as for loops.
            Bounds selectorBounds = ImportUtil.DoBounds(raw);

            ImportUtil.AdjustYCoordinateInParentScope(blockBounds, ref selectorBounds.origin);

            // Example: a total origin y of 0 and a block origin y of 40 give hbot = 276 - 40 =
            // 236, the value used in the example below.
            float hbot = NORMAL_BLOCK_HEIGHT + (totalBounds.origin.y - blockBounds.origin.y);
            // The case tab strip is taken off the top part of the structure itself; the total
            // also spans the paired block below it. Example: blockBounds.h = 500 and hbot = 236
            // give htop = 500 - 236 - 60 = 204.
            float htop = blockBounds.h - hbot - CASE_TAB_HEIGHT;

            // As with loops, the width is the full width of the total bounds.
            return new StretchableDimensions(totalBounds.w, htop, hbot);
        }

        /// <summary>
        /// Finds the two SequenceNode borders of a case and imports the case contents between them
        /// as a connected scope.
        /// </summary>
        private CSc DoSwitchCase(XElement caseElem)
        {
            // Only SequenceNode children are considered border nodes; each is told apart by its
            // Terminal's Direction.
            IEnumerable<XElement> borderNodes =
                from e in caseElem.Elements(X3Name("SequenceNode"))
                select e;
            
            // Throws if a SequenceNode has no Terminal child, or if there is not exactly one Input
            // node.
            XElement entryBlock =
                (from e in borderNodes
                 where
                    (String)e.Element(PFName("Terminal")).
                        Attribute("Direction") == "Input"
                        select e).Single();

            // Exactly one Output border node must exist, otherwise Single throws.
            XElement exitBlock =
                (from e in borderNodes
                 where
                    (String)e.Element(PFName("Terminal")).
                        Attribute("Direction") == "Output"
                        select e).Single();

            String entryBlockID = (String)entryBlock.Attribute("Id");
            String exitBlockID = (String)exitBlock.Attribute("Id");

            Console.WriteLine("/-------------------- Case scope \\");
            // The Output node's ID goes in DoSubscope's entry position and the Input node's ID in
            // its exit position.
            CSc caseScope = DoSubscope(caseElem, exitBlockID, entryBlockID);
            Console.WriteLine("\\-------------------- Case scope /");

            return caseScope;
        }

        /// <summary>
        /// The two mappings carry only block IDs when passed in; afterwards their sequence fields
        /// are read back to connect the scope's entry and exit.
        /// </summary>
        private CSc DoSubscope(XElement blockElem, String entryBlockID, String exitBlockID)
        {
            BlockToSeqMapping<Seq> entryBlockToSeq = new BlockToSeqMapping<Seq>();
            entryBlockToSeq.blockID = entryBlockID;
            BlockToSeqMapping<Seq> exitBlockToSeq = new BlockToSeqMapping<Seq>();
            exitBlockToSeq.blockID = exitBlockID;
            BlockToSeqMapping<Seq>[] blockToSeqs = new BlockToSeqMapping<Seq>[] { entryBlockToSeq, exitBlockToSeq };

            // Each nested body gets its own ScopeImporter, but it shares this builder and bundle
            // builder, so nesting recurses through BuildStep.
            ScopeImporter<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg> scopeImporter =
                new ScopeImporter<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg>(
                    builder, bundleBuilder);
            // The scope must exist before its contents are imported into it.
            Sc scope = builder.CreateScope();
            // The entry ID is passed again as the block the import starts from.
            scopeImporter.DoScopeContents(blockElem, scope, blockToSeqs, entryBlockID);

            Console.WriteLine("DB| Creating connected scope: entry=" + entryBlockID + 
                " => " + entryBlockToSeq.sequence);

            Console.WriteLine("DB| Creating connected scope: exit=" + exitBlockID + 
                " => " + exitBlockToSeq.sequence);
            // NB: since not all diagram nodes map to sequence nodes, some scopes consisting of
            //  independent diagram branches can end up mapping the entry and exit sequence nodes
            //  to the same value here
            CSc caseScope = builder.CreateConnectedScope(scope,
                entryBlockToSeq.sequence, exitBlockToSeq.sequence);
            
            // The caller receives the connected scope; the scope itself is held only through it.
            return caseScope;
        }

        /// <summary>
        /// When a program has a Case Block for an empty Then (True) or Else (False) case.
        /// </summary>
        private CSc EmptyConnectedScope()
        {
            Sc scope = builder.CreateScope();
            // The sequence is added with zero values and null links before being read from the
            // returned value.
            Seq seq = builder.AddSequence(scope, 0, 0, null, null).value;
            return builder.CreateConnectedScope(scope, seq, seq);
        }

        #endregion

        #region utility methods

        private static XName X3Name(String localName)
        {
            // this is a large family of XML nodes; probably stands for X3 gui framework in G toolkit
            return XName.Get(localName, "http://www.ni.com/X3");
        }

        /// <summary>
        /// Builds names in the LabVIEW.VI namespace, used for the case selector.
        /// </summary>
        private static XName LVName(String localName)
        {
            return XName.Get(localName, "http://www.ni.com/LabVIEW.VI");
        }

        /// <summary>
        /// Builds names in the PlatformFramework namespace, used for sequence node terminals.
        /// </summary>
        private static XName PFName(String localName)
        {
            return XName.Get(localName, "http://www.ni.com/PlatformFramework");
        }


        /// <summary>
        /// Reads the paired node's Target and terminals and hands them to the string overload.
        /// </summary>
        private DSrc BuildSelectorSource(XElement sourceElem)
        {
            String gviName = (String)sourceElem.Attribute("Target");
            Parameters parameters = GatherParameters(sourceElem);
            return BuildSelectorSource(gviName, parameters);
        }

        private DSrc BuildSelectorSource(String gviName, Parameters parameters)
        {
            switch (gviName)
            {
                // Pressed-button selectors need no port.
                case "ButtonValue\\.gvi":
                    return builder.NewPressedBrickButtonSource();

                case "ColorValue\\.gvi":
                    // Color selectors read their sensor port from the "Port" terminal.
                    return builder.NewColorSource(DoInputPort(parameters, "Port"));

                case "IRRemote\\.gvi":
                    // IR remote selectors also read an integer "Channel".
                    return builder.NewIRRemoteSource(DoInputPort(parameters, "Port"), (int)GetParameter(parameters, "Channel"));
            }
            // Only these three selector types are supported; any other stops the import.
            throw new IOException("Unrecognized selector type: " + gviName);
        }

        /// <summary>
        /// Reads the Target and terminals of a wait block, a loop stop condition or a paired
        /// if-then node.
        /// </summary>
        private Cond BuildCond(XElement condElem)
        {
            String gviName = (String)condElem.Attribute("Target");
            Parameters parameters = GatherParameters(condElem);
            return BuildCond(gviName, parameters);
        }

        /// <summary>
        /// Each compare gvi maps to a threshold, membership or equality condition, and each change
        /// gvi maps to a relative or discrete change condition, on a source chosen by sensor.
        /// </summary>
        private Cond BuildCond(String gviName, Parameters parameters)
        {
            switch (gviName)
            {
                case "ButtonCompare\\.gvi":
                    // The "!bool!" marker fixes the membership set to bit 1 instead of reading it
                    // from a terminal; buttons also read their set and check type from "Buttons"
                    // and "Action".
                    return BuildDiscreteMembershipCond(parameters, "!bool!", 
                        builder.NewBrickButtonsCheckSource(
                            DoValueSet(parameters, "Buttons"), DoButtonCheckType(parameters, "Action")));

                case "ButtonChange\\.gvi":                    
                    // Discrete change conditions need only the source and read no thresholds.
                    return BuildDiscreteChangeCond(parameters, builder.NewPressedBrickButtonSource());

                case "ColorCompare\\.gvi":
                    // Color membership reads its allowed colors from the "Set of colors" terminal
                    // as a bitset.
                    return BuildDiscreteMembershipCond(
                        parameters, "Set of colors", builder.NewColorSource(DoInputPort(parameters, "Port")));

                case "ColorReflectedIntensityCompare\\.gvi":
                    return BuildAbsoluteCond(
                        parameters, builder.NewReflectedLightIntensitySource(DoInputPort(parameters, "Port")));

                case "ColorAmbientIntensityCompare\\.gvi":
                    return BuildAbsoluteCond(
                        parameters, builder.NewAmbientLightIntensitySource(DoInputPort(parameters, "Port")));

                case "ColorChange\\.gvi":
                    return BuildDiscreteChangeCond(parameters, builder.NewColorSource(DoInputPort(parameters, "Port")));

                case "ColorReflectedIntensityChange\\.gvi":
                    return BuildRelativeCond(
                        parameters, builder.NewReflectedLightIntensitySource(DoInputPort(parameters, "Port")));

                case "ColorAmbientIntensityChange\\.gvi":
                    return BuildRelativeCond(
                        parameters, builder.NewAmbientLightIntensitySource(DoInputPort(parameters, "Port")));

                case "GyroAngleCompare\\.gvi":
                    return BuildAbsoluteCond(
                        parameters, builder.NewGyroAngleSource(DoInputPort(parameters, "Port")));

                case "GyroRateCompare\\.gvi":
                    return BuildAbsoluteCond(
                        parameters, builder.NewGyroRateSource(DoInputPort(parameters, "Port")));

                case "DeltaWaitGyroAngle\\.gvi":
                    return BuildRelativeCond(
                        parameters, builder.NewGyroAngleSource(DoInputPort(parameters, "Port")));

                case "DeltaWaitGyroRate\\.gvi":
                    return BuildRelativeCond(
                        parameters, builder.NewGyroRateSource(DoInputPort(parameters, "Port")));

                case "IRProximityCompare\\.gvi":
                    return BuildAbsoluteCond(
                        parameters, builder.NewIRProximitySource(DoInputPort(parameters, "Port")));

                case "IRTrackerCompareHeading\\.gvi":
                    // The beacon heading reads its threshold from "HeadingThreshold" instead of
                    // the default "Threshold".
                    return BuildAbsoluteCond(
                        parameters, builder.NewIRBeaconHeadingSource(DoInputPort(parameters, "Port"), (int)GetParameter(parameters, "Channel")),
                        "HeadingThreshold");

                case "IRTrackerCompareProximity\\.gvi":
                    return BuildAbsoluteCond(
                        parameters, builder.NewIRBeaconProximitySource(DoInputPort(parameters, "Port"), (int)GetParameter(parameters, "Channel")));

                case "IRRemoteCompare\\.gvi":
                    return BuildDiscreteMembershipCond(
                        parameters, "Set of remote button IDs", builder.NewIRRemoteSource(DoInputPort(parameters, "Port"), (int)GetParameter(parameters, "Channel")));

                case "IRProximityChange\\.gvi":
                    return BuildRelativeCond(
                        parameters, builder.NewIRProximitySource(DoInputPort(parameters, "Port")));

                case "IRTrackerChangeHeading\\.gvi":
                    return BuildRelativeCond(
                        parameters, builder.NewIRBeaconHeadingSource(DoInputPort(parameters, "Port"), (int)GetParameter(parameters, "Channel")));

                case "IRTrackerChangeProximity\\.gvi":
                    return BuildRelativeCond(
                        parameters, builder.NewIRBeaconProximitySource(DoInputPort(parameters, "Port"), (int)GetParameter(parameters, "Channel")));

                case "IRRemoteChange\\.gvi":
                    return BuildDiscreteChangeCond(parameters, builder.NewIRRemoteSource(
                        DoInputPort(parameters, "Port"), (int)GetParameter(parameters, "Channel")));

                case "RotationDegreesCompare\\.gvi":
                    // Motor sources use output ports from "MotorPort" and their own threshold
                    // terminal names.
                    return BuildAbsoluteCond(
                        parameters, builder.NewMotorDegreesSource(DoOutputPort(parameters, "MotorPort")), "ThresholdDegrees");

                case "RotationRotationsCompare\\.gvi":
                    return BuildAbsoluteCond(
                        parameters, builder.NewMotorRotationsSource(DoOutputPort(parameters, "MotorPort")), "ThresholdRotations");

                case "MotorSpeedCompare\\.gvi":
                    return BuildAbsoluteCond(
                        parameters, builder.NewMotorSpeedSource(DoOutputPort(parameters, "MotorPort")), "ThresholdSpeed");

                case "RotationDegreesChange\\.gvi":
                    return BuildRelativeCond(parameters, builder.NewMotorDegreesSource(DoOutputPort(parameters, "MotorPort")));

                case "RotationRotationsChange\\.gvi":
                    return BuildRelativeCond(parameters, builder.NewMotorRotationsSource(DoOutputPort(parameters, "MotorPort")));

                case "MotorSpeedChange\\.gvi":
                    return BuildRelativeCond(parameters, builder.NewMotorSpeedSource(DoOutputPort(parameters, "MotorPort")));

                case "TouchCompare\\.gvi":
                    // Touch uses an equality condition, so one integer state becomes a single-bit
                    // set.
                    return BuildDiscreteEqualityCond(
                        parameters, "Pressed, Released or Bumped", builder.NewTouchSource(DoInputPort(parameters, "Port")));

                case "TouchChange\\.gvi":
                    return BuildDiscreteChangeCond(parameters, builder.NewTouchSource(DoInputPort(parameters, "Port")));

                case "DistanceCMCompare\\.gvi":
                    // The unit comes from the gvi name, not from a terminal.
                    return BuildAbsoluteCond(parameters,
                        builder.NewUltrasonicDistanceSource(DoInputPort(parameters, "Port"), LengthUnit.Cm));

                case "DistanceInchesCompare\\.gvi":
                    return BuildAbsoluteCond(parameters,
                        builder.NewUltrasonicDistanceSource(DoInputPort(parameters, "Port"), LengthUnit.Inch));

                case "DistanceListenCompare\\.gvi":
                    // Ultrasonic presence uses the same fixed bit-1 set as the button compare.
                    return BuildDiscreteMembershipCond(parameters, "!bool!", builder.NewUltrasonicPresenceSource(DoInputPort(parameters, "Port")));

                case "DeltaWaitDistanceCM\\.gvi":
                    return BuildRelativeCond(parameters,
                        builder.NewUltrasonicDistanceSource(DoInputPort(parameters, "Port"), LengthUnit.Cm));

                case "DeltaWaitDistanceInches\\.gvi":
                    return BuildRelativeCond(parameters,
                        builder.NewUltrasonicDistanceSource(DoInputPort(parameters, "Port"), LengthUnit.Inch));

                case "StopAfterNumberIterations\\.gvi":
                    // The loop count is read from "Iterations To Run".
                    return BuildCountCond(parameters);

                case "StopNever\\.gvi":
                    // A never condition reads no parameters.
                    return BuildNeverCond(parameters);

                case "TimeCompare\\.gvi":
                case "TimeCompareLoop\\.gvi":
                    // The wait and loop time variants share one builder, which reads "How Long".
                    return BuildTimeCond(parameters);
            }
            // Unknown condition gvis stop the import.
            throw new IOException("Unrecognized condition type: " + gviName);
        }

        private Cond BuildAbsoluteCond(Parameters parameters, ASrc src)
        {
            // Most threshold sources use a terminal named "Threshold".
            return BuildAbsoluteCond(parameters, src, "Threshold");
        }

        private Cond BuildAbsoluteCond(Parameters parameters, ASrc src, String thresholdParamName)
        {
            // The integer comparison code is mapped by ImportUtil, and the threshold is parsed as
            // a double.
            Comparison comparison = ImportUtil.ComparisonFromInt((int)GetParameter(parameters, "Comparison"));
            double value = (double)GetParameter(parameters, thresholdParamName);

            return builder.NewCompareCondition(src, comparison, value);
        }

        private Cond BuildRelativeCond(Parameters parameters, ASrc src)
        {
            // The change amount is taken from the first of these four terminals that exists, in
            // the order shown.
            XAttribute changeStringAttrib = TryGetParameter(parameters, "Change");
            if (changeStringAttrib == null) changeStringAttrib = TryGetParameter(parameters, "Amount");
            if (changeStringAttrib == null) changeStringAttrib = TryGetParameter(parameters, "HeadingAmount");
            if (changeStringAttrib == null) changeStringAttrib = TryGetParameter(parameters, "AmountRotations");

            // If none of the four terminals exists, the attribute is null and the double
            // conversion throws ArgumentNullException.
            double change = (double)changeStringAttrib;
            // Direction is always read from the "Direction" terminal, whichever amount terminal
            // was found.
            ChangeDirection direction = ImportUtil.ChangeDirectionFromInt((int)GetParameter(parameters, "Direction"));

            return builder.NewChangeCondition(src, direction, change);
        }

        private Cond BuildDiscreteMembershipCond(Parameters parameters, String setParamName, DSrc src)
        {            
            // With "!bool!" the set is 2, that is 1 << 1; otherwise the set is built from the
            // named terminal's integer list.
            uint valueBitset = (setParamName == "!bool!") ? 2 : DoValueSet(parameters, setParamName);
            return builder.NewDiscreteMembershipCondition(src, valueBitset);
        }

        private Cond BuildDiscreteEqualityCond(Parameters parameters, String valueParamName, DSrc src)
        {            
            int value = (int)GetParameter(parameters, valueParamName);
            // Example: a value of 2 gives a bitset of 4. For uint, C# masks the shift count to 5
            // bits, so 33 also gives bit 1.
            uint valueBitset = 1U << value;
            return builder.NewDiscreteMembershipCondition(src, valueBitset);
        }

        private Cond BuildDiscreteChangeCond(Parameters parameters, DSrc src)
        {
            // Parameters are ignored; only the source defines the change.
            return builder.NewDiscreteChangeCondition(src);
        }

        private Cond BuildNeverCond(Parameters parameters)
        {
            return builder.NewNeverCondition();
        }

        private Cond BuildCountCond(Parameters parameters)
        {
            // The iteration count is parsed as an int, with no check for zero or negative values.
            int iterations = (int)GetParameter(parameters, "Iterations To Run");

            return builder.NewCountCondition(iterations);
        }

        private Cond BuildTimeCond(Parameters parameters)
        {
            // The time is passed as a float.
            Single duration = (float)GetParameter(parameters, "How Long");
            return builder.NewTimeCondition(duration);
        }

        private InputPort DoInputPort(Parameters parameters, String paramName)
        {
            // The port text is handed to ImportUtil, which chooses the InputPort.
            String value = (String)GetParameter(parameters, paramName);
            return ImportUtil.ParseInputPortSpec(value);
        }

        private OutputPort DoOutputPort(Parameters parameters, String paramName)
        {
            String value = (String)GetParameter(parameters, paramName);
            // Parses a single output port spec, as used by the motor blocks and motor conditions.
            return ImportUtil.ParseOutputPortSpec(value);
        }

        private void DoOutputPorts(Parameters parameters, String paramName, out OutputPort port1, out OutputPort port2)
        {
            // One terminal holds both ports, which ImportUtil splits into the two out values.
            String value = (String)GetParameter(parameters, paramName);
            ImportUtil.ParseOutputPortPairSpec(value, out port1, out port2);
        }

        /// <summary>
        /// Turns a list of integers into a bitmask: the list [1, 3] gives 0b1010, which is 10, an
        /// empty list gives 0, and duplicates set the same bit.
        /// </summary>
        private UInt32 DoValueSet(Parameters parameters, String paramName)
        {
            List<int> value = ImportUtil.ParseIntegerList((String)GetParameter(parameters, paramName));
            UInt32 bitset = 0;
            foreach (int v in value)
            {
                // Masking with 0x1f keeps each shift within 0 to 31, so 33 sets bit 1.
                bitset |= 1U << (v&0x1f);
            }
            return bitset;
        }

        private ButtonCheckType DoButtonCheckType(Parameters parameters, String paramName)
        {
            int value = (int)GetParameter(parameters, paramName);
            // Cast directly to ButtonCheckType with no range check.
            return (ButtonCheckType)value;
        }

        private static List<String> DoSelectorTerminals(String terminalsText)
        {
            // Example: [s, a, b] becomes [a, b]; an empty list makes RemoveAt throw
            // ArgumentOutOfRangeException.
            List<String> value = ImportUtil.ParseIDList(terminalsText);
            value.RemoveAt(0);
            return value;
        }

        /// <summary>
        /// Builds a map from terminal Id, with backslashes removed, to its ConfiguredValue
        /// attribute, which may be null when a terminal has no configured value.
        /// </summary>
        private Parameters GatherParameters(XElement blockElem)
        {
            Parameters parameters = new Parameters();
            IEnumerable<XElement> paramElems = blockElem.Elements(X3Name("ConfigurableTerminal"));
            // Example: an Id of "Brake\ At\ End" is stored under "Brake At End"; two Ids that are
            // equal after stripping make Add throw ArgumentException.
            foreach (XElement paramElem in paramElems)
            {
                // removing caption marks
                parameters.Add(
                    ((String)paramElem.Attribute("Id")).Replace("\\", String.Empty),
                    paramElem.Attribute("ConfiguredValue"));
            }
            return parameters;
        }

        private XAttribute GetParameter(Parameters parameters, String paramName)
        {
            // The indexer throws KeyNotFoundException when the block has no terminal with that
            // name.
            return parameters[paramName];
        }

        private XAttribute TryGetParameter(Parameters parameters, String paramName)
        {
            // Returns null for a missing terminal, so callers such as BuildRelativeCond can try
            // other names.
            return parameters.ContainsKey(paramName) ? parameters[paramName] : null;
        }

        private bool GetBoolParameter(Parameters parameters, String paramName)
        {
            // Compares the text case-sensitively, so "true" or a null value gives false, while a
            // missing key still throws.
            return ((String)(parameters[paramName])) == "True";
        }

        private static XElement FindConfigurableTerminal(XElement blockNode, String paramName)
        {
            // Matches the raw Id, backslashes included, and returns null when no terminal matches;
            // more than one match throws.
            XElement param = blockNode.Elements(X3Name("ConfigurableTerminal"))
                            .Where(ct => (String)ct.Attribute("Id") == paramName)
                            .SingleOrDefault();
            return param;
        }
        #endregion

        #region private types

        /// <summary>
        /// A dictionary keyed by cleaned terminal Id, created with an initial capacity of 5.
        /// </summary>
        private class Parameters : Dictionary<String, XAttribute>
        {
            public Parameters()
                : base(5)
            {
            }
        }
        
        /// <summary>
        /// Pairs a built case scope with its raw Pattern text until the if-then or multi-way
        /// builder interprets that text.
        /// </summary>
        private struct ConnectedScopeWithPattern
        {
            public CSc scope;
            public String pattern;
        }

        #endregion
    }
}
