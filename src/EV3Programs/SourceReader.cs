/*
 * Turns model sources into readers that emit one reading step into a new variable. The two visitor
 * bases, AnalogSensorReader and CalcDiscreteSourceReader, map each source kind to a reader that
 * pairs a SensorReader specification with a port, or with no port for brick buttons. When Read is
 * called on an analog reader, it records the port in the translation context, allocates a variable
 * of the specification's data type in the given scope, and returns a step that reads the sensor
 * into that variable. The comparison and change visitors differ only where they override the base:
 * IR beacon heading for change, and touch for comparison.
 */
using EV3Programs.Representation;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Model1;
using EV3Programs.Compiler.Model3;
using EV3Programs.Common;

namespace EV3Programs
{
    namespace Compiler
    {
        namespace Translation
        {
            /// <summary>
            /// Base class for objects that allow to read a particular value.
            /// </summary>
            abstract class SourceReader
            {
                /// <summary>
                /// Returns the step that updates the variable scope.
                /// </summary>
                /// <param name="varScope">variable scope in which to allocate variable for reading output</param>
                /// <param name="readingVar">returns variable in which reading is presented</param>
                /// <param name="ctx">used to record used ports</param>
                /// <returns>step that performs the reading</returns> 
                abstract public SimpleStep Read(VariableScope varScope, out VariableDecl readingVar, SETranslationContext ctx);
            }
            
            /// <summary>
            /// SourceReader that reads an analog value.
            /// </summary>
            abstract class AnalogSourceReader : SourceReader { }
            
            /// <summary>
            /// SourceReader that reads a discrete value.
            /// </summary>
            abstract class DiscreteSourceReader : SourceReader { }

            /// <summary>
            /// Visitor class that returns AnalogSourceReader objects for analog sources.
            /// </summary>
            abstract class AnalogSensorReader : AnalogSourceVisitor<AnalogSourceReader>
            {
                /// <summary>
                /// Static specifications shared by every visitor instance; each passes a number and
                /// a reading method to SensorReader. Reflected light and IR proximity are built
                /// from equal arguments but are separate objects.
                /// </summary>
                protected static readonly SensorReader REFLECTED_LIGHT_SENSOR = new SensorReader(0, SensorReadingMethod.PCT);
                protected static readonly SensorReader AMBIENT_LIGHT_SENSOR = new SensorReader(1, SensorReadingMethod.PCT);
                protected static readonly SensorReader IR_PROXIMITY_SENSOR = new SensorReader(0, SensorReadingMethod.PCT);

                /// <summary>
                /// The length unit decides which of these two is used; see USDistanceSource below.
                /// </summary>
                protected static readonly SensorReader US_DISTANCE_CM_SENSOR = new SensorReader(0, SensorReadingMethod.SI);
                protected static readonly SensorReader US_DISTANCE_INCH_SENSOR = new SensorReader(1, SensorReadingMethod.SI);
                
                protected static readonly SensorReader GYRO_ANGLE_SENSOR = new SensorReader(0, SensorReadingMethod.SI);
                protected static readonly SensorReader GYRO_RATE_SENSOR = new SensorReader(1, SensorReadingMethod.SI);

                /// <summary>
                /// The three motor specifications are paired with output ports and read through
                /// AnalogOutputSensorSourceReader, not the input-port reader.
                /// </summary>
                protected static readonly SensorReader MOTOR_DEGREES_SENSOR = new SensorReader(0, SensorReadingMethod.SI);
                protected static readonly SensorReader MOTOR_ROTATIONS_SENSOR = new SensorReader(1, SensorReadingMethod.SI);
                protected static readonly SensorReader MOTOR_SPEED_SENSOR = new SensorReader(2, SensorReadingMethod.SI);

                /// <summary>
                /// Each override only wraps a specification and a port in a reader; no reading
                /// happens until Read is called on the returned object.
                /// </summary>
                public override AnalogSourceReader ReflectedLightIntensitySource(InputPort port) { return new AnalogInputSensorSourceReader(REFLECTED_LIGHT_SENSOR, port); }
                public override AnalogSourceReader AmbientLightIntensitySource(InputPort port) { return new AnalogInputSensorSourceReader(AMBIENT_LIGHT_SENSOR, port); }
                public override AnalogSourceReader IRProximitySource(InputPort port) { return new AnalogInputSensorSourceReader(IR_PROXIMITY_SENSOR, port); }
                /// <summary>
                /// Specifications that depend on the channel are built anew on each call by the
                /// static helpers below, not taken from the shared fields.
                /// </summary>
                public override AnalogSourceReader IRBeaconHeadingSource(InputPort port, int channel) { return new AnalogInputSensorSourceReader(IR_BEACON_HEADING(channel), port); }
                public override AnalogSourceReader IRBeaconProximitySource(InputPort port, int channel) { return new AnalogInputSensorSourceReader(IR_BEACON_PROXIMITY(channel), port); }
                /// <summary>
                /// Only LengthUnit.Inch selects the inch specification; every other unit falls back
                /// to the centimetre one.
                /// </summary>
                public override AnalogSourceReader USDistanceSource(InputPort port, LengthUnit unit) { return new AnalogInputSensorSourceReader((unit==LengthUnit.Inch) ? US_DISTANCE_INCH_SENSOR : US_DISTANCE_CM_SENSOR, port); }
                public override AnalogSourceReader GyroAngleSource(InputPort port) { return new AnalogInputSensorSourceReader(GYRO_ANGLE_SENSOR, port); }
                public override AnalogSourceReader GyroRateSource(InputPort port) { return new AnalogInputSensorSourceReader(GYRO_RATE_SENSOR, port); }

                public override AnalogSourceReader MotorRotationsSource(OutputPort port) { return new AnalogOutputSensorSourceReader(MOTOR_ROTATIONS_SENSOR, port); }
                public override AnalogSourceReader MotorDegreesSource(OutputPort port) { return new AnalogOutputSensorSourceReader(MOTOR_DEGREES_SENSOR, port); }
                public override AnalogSourceReader MotorSpeedSource(OutputPort port) { return new AnalogOutputSensorSourceReader(MOTOR_SPEED_SENSOR, port); }

                /// <summary>
                /// Each channel takes a pair of consecutive indexes: channel 1 gives 0 and 1,
                /// channel 3 gives 4 and 5.
                /// </summary>
                protected static SensorReader IR_BEACON_HEADING(int channel)
                {
                    return new SensorReader(1, SensorReadingMethod.SI, 2 * (channel - 1), 2 * (channel - 1) + 1);
                }

                /// <summary>
                /// Same first index as IR_BEACON_HEADING but with -1 in place of the second; for
                /// channel 2 that is 2 and -1 instead of 2 and 3.
                /// </summary>
                protected static SensorReader IR_BEACON_HEADING_INVISIBLE_MEANS_ZERO(int channel)
                {
                    return new SensorReader(1, SensorReadingMethod.SI, 2 * (channel - 1), -1);
                }
                
                /// <summary>
                /// Uses the second index of the channel's pair on its own, followed by -1: channel
                /// 1 gives 1, and channel 4 gives 7.
                /// </summary>
                protected static SensorReader IR_BEACON_PROXIMITY(int channel)
                {
                    return new SensorReader(1, SensorReadingMethod.SI, 2 * (channel - 1) + 1, -1);
                }
            }

            /// <summary>
            /// Returns AnalogSourceReader objects for comparison use.
            /// </summary>
            class AnalogSensorReaderForComparison : AnalogSensorReader
            {
            }

            /// <summary>
            /// Returns AnalogSourceReader objects for change use.
            /// </summary>
            class AnalogSensorReaderForChange : AnalogSensorReader
            {
                /// <summary>
                /// For change detection, the heading specification with -1 as its second index
                /// replaces the two-index one. Every other analog source behaves as in the
                /// comparison visitor, which overrides nothing.
                /// </summary>
                public override AnalogSourceReader IRBeaconHeadingSource(InputPort port, int channel) { return new AnalogInputSensorSourceReader(IR_BEACON_HEADING_INVISIBLE_MEANS_ZERO(channel), port); }
            }


            /// <summary>
            /// SourceReader implementation for analog input sensors.
            /// </summary>
            class AnalogInputSensorSourceReader : AnalogSourceReader
            {
                /// <summary>
                /// Specification and port are fixed at construction, so each Read on one instance
                /// builds the same kind of step for the same port.
                /// </summary>
                readonly SensorReader sensor;
                readonly InputPort port;

                /// <summary>
                /// Creates a new AnalogInputSensorSourceReader.
                /// </summary>
                /// <param name="sensor">specification to read from</param>
                /// <param name="port">port the sensor is attached to</param>
                public AnalogInputSensorSourceReader(SensorReader sensor, InputPort port)
                {
                    this.sensor = sensor;
                    this.port = port;
                }
                
                /// <summary>
                /// Callback interface method.
                /// </summary>
                public override SimpleStep Read(VariableScope varScope, out VariableDecl readingVar, SETranslationContext ctx)
                {
                    // Records the input port in the translation context before the variable and
                    // step are built.
                    ctx.AddUsedInputPort(port);
                    // The variable takes the data type that the specification declares, so the
                    // ReadSensor step writes into a variable of matching type.
                    DataType type = sensor.readingDataType;
                    readingVar = varScope.Allocate(type, "sensor_reading");
                    return new ReadSensor(port, sensor, readingVar);
                }
            }

            /// <summary>
            /// SourceReader implementation for output port sensors.
            /// </summary>
            class AnalogOutputSensorSourceReader : AnalogSourceReader
            {
                readonly SensorReader sensor;
                readonly OutputPort port;

                /// <summary>
                /// Creates a new AnalogOutputSensorSourceReader.
                /// </summary>
                /// <param name="sensor">specification to read from</param>
                /// <param name="port">port the sensor is attached to</param>
                public AnalogOutputSensorSourceReader(SensorReader sensor, OutputPort port)
                {
                    this.sensor = sensor;
                    this.port = port;
                }

                /// <summary>
                /// Callback interface method.
                /// </summary>
                public override SimpleStep Read(VariableScope varScope, out VariableDecl readingVar, SETranslationContext ctx)
                {
                    // Same sequence as the input-port reader, but the port goes to the output-port
                    // record and the step is a ReadOutputSensor.
                    ctx.AddUsedOutputPort(port);
                    DataType type = sensor.readingDataType;
                    readingVar = varScope.Allocate(type, "sensor_reading");
                    return new ReadOutputSensor(port, sensor, readingVar);
                }
            }

            /// <summary>
            /// Visitor class that returns DiscreteSourceReader objects for discrete sources.
            /// </summary>
            abstract class CalcDiscreteSourceReader : DiscreteSourceVisitor<DiscreteSourceReader>
            {
                /// <summary>
                /// Static specifications for discrete sources. TOUCH_SENSOR is internal rather than
                /// protected, so code outside this class hierarchy within the assembly can reach
                /// it.
                /// </summary>
                protected static readonly SensorReader COLOR_SENSOR = new SensorReader(2, SensorReadingMethod.SI);
                internal static readonly SensorReader TOUCH_SENSOR = new SensorReader(0, SensorReadingMethod.SI);
                protected static readonly SensorReader US_LISTEN_SENSOR = new SensorReader(2, SensorReadingMethod.SI);

                public override DiscreteSourceReader IRRemoteSource(InputPort port, int channel) { return new DiscreteSensorSourceReader(IR_REMOTE_SENSOR(channel), port); }
                /// <summary>
                /// Brick button sources take no port or specification; their readers receive only
                /// the button arguments, if any.
                /// </summary>
                public override DiscreteSourceReader PressedBrickButtonSource() { return new PressedBrickButtonSourceReader(); }
                public override DiscreteSourceReader BrickButtonsCheckSource(uint buttonSet, ButtonCheckType check) { return new BrickButtonsCheckSourceReader(buttonSet, check); }
                public override DiscreteSourceReader TouchSource(InputPort port) { return new DiscreteSensorSourceReader(TOUCH_SENSOR, port); }
                public override DiscreteSourceReader ColorSource(InputPort port) { return new DiscreteSensorSourceReader(COLOR_SENSOR, port); }
                public override DiscreteSourceReader USPresenceSource(InputPort port) { return new DiscreteSensorSourceReader(US_LISTEN_SENSOR, port); }

                /// <summary>
                /// One index per channel, followed by -1: channel 1 gives 0, and channel 4 gives 3.
                /// </summary>
                protected static SensorReader IR_REMOTE_SENSOR(int channel)
                {
                    return new SensorReader(2, SensorReadingMethod.SI, channel - 1, -1);
                }
            }

            /// <summary>
            /// Returns DiscreteSourceReader objects for comparison use.
            /// </summary>
            class CalcDiscreteSourceReaderForComparison : CalcDiscreteSourceReader
            {
                /// <summary>
                /// In comparisons, a touch source is read by TristateTouchSensorSourceReader
                /// instead of the TOUCH_SENSOR specification; change detection keeps the base
                /// behaviour.
                /// </summary>
                public override DiscreteSourceReader TouchSource(InputPort port) { return new TristateTouchSensorSourceReader(port); }
            }

            /// <summary>
            /// Returns DiscreteSourceReader objects for change use.
            /// </summary>
            class CalcDiscreteSourceReaderForChange : CalcDiscreteSourceReader
            {
            }
        }
    }
}
