/*
 * Converts a saved condition back into the block's positional parameter values and port strings,
 * writing into arrays the caller allocates. Each Visit method casts the condition to its concrete
 * type and fills slots by index, and some measurement types shift or overwrite those slots. Ports
 * are stored as text through RepresentationUtil, and enums become fixed integer indexes.
 */
using System;
using BlockDefs;
using EV3Programs.Representation;

namespace Persistence
{
    class ConditionDeserializer : BlockDefs.IConditionVisitor<Condition> {

        /// <summary>
        /// Port strings written by the visit methods; only slot 0 is written here.
        /// </summary>
        private readonly string[] ports;
        private readonly object[] parameters;

        public ConditionDeserializer(string[] ports, object[] parameters) {
            this.ports = ports;
            this.parameters = parameters;
        }

        public void Visit_Never(Condition cond) {}

        public void Visit_Count(Condition cond){
            // Stored as a float, like the thresholds and amounts below.
            parameters[0] = (float)((CountCondition)cond).count;
        }

        public void Visit_TimeRelativeCondition(Condition cond) {
            parameters[0] = (float)((TimeRelativeCondition)cond).seconds;
        }

        public void Visit_AbsoluteCondition(Condition cond, IAnalogMeasurementSource src) {
            CompareCondition condition = (CompareCondition)cond;
            parameters[0] = ConvertComparisonToEnum(condition.comparison);
            parameters[1] = (float)condition.threshold;
            // IR beacon modes put the zero-based channel first, so channel 1 becomes 0 in slot 0.
            // The comparison and threshold then move to slots 1 and 2, overwriting what was
            // written above.
            if (src.MType() == "IR-Beacon-Heading" ||
                src.MType() == "IR-Beacon-Proximity") {
                parameters[0] = condition.source.channel - 1;
                parameters[1] = ConvertComparisonToEnum(condition.comparison);
                parameters[2] = (float)condition.threshold;
            }
            ports[0] = GetPortFromSource(condition.source);
        }

        public void Visit_RelativeCondition(Condition cond, IAnalogMeasurementSource src) {
        ChangeCondition condition = (ChangeCondition)cond;
        parameters[0] = ConvertChangeDIrectionToEnum(condition.changeDirection);
        parameters[1] = (float)condition.amount;
        if (src.MType() == "IR-Beacon-Heading" ||
            src.MType() == "IR-Beacon-Proximity")
        {
            parameters[0] = condition.source.channel - 1;
            parameters[1] = ConvertChangeDIrectionToEnum(condition.changeDirection);
            parameters[2] = (float)condition.amount;
        }
        ports[0] = GetPortFromSource(condition.source);
        }

        public void Visit_DiscreteMembershipCondition(Condition cond, IDiscreteMeasurementSource src) {
            DiscreteMembershipCondition condition = (DiscreteMembershipCondition)cond;
            // Button checks have no sensor port, so the method returns before any port string is
            // written.
            if (src.MType() == "Brick-Buttons-Check") {
                parameters[0] = condition.source.buttonSet;
                parameters[1] = ConvertGetButtonCheckToEnum((ButtonCheckType)condition.source.check);
                return;
            }
            // Guards modes that have no parameters, so slot 0 is written only when it exists.
            if (parameters.Length > 0)
            {
                // If this value is a uint, BlockLoader's SetParameterValues later reads it as a
                // one-bit mask that gives the enum index.
                parameters[0] = condition.bitmask;
            }
            ports[0] = ConvertInputPort((InputPort)condition.source.port);
            // IR remote modes move the bitmask to slot 1 and put the zero-based channel in slot 0.
            if (src.MType() == "IR-Remote")
            {
                parameters[0] = condition.source.channel - 1;
                parameters[1] = condition.bitmask;
            }
        }

        public void Visit_DiscreteChangeCondition(Condition cond, IDiscreteMeasurementSource src) {
            DiscreteChangeCondition condition = (DiscreteChangeCondition)cond;
            // The port is written only when the source has one; otherwise ports[0] keeps whatever
            // the caller put there.
            if (condition.source.port.HasValue) {
                ports[0] = ConvertInputPort((InputPort)condition.source.port);
            }
            if (src.MType() == "IR-Remote") {
                parameters[0] = condition.source.channel - 1;
            }
        }

        /// <summary>
        /// Maps comparisons to their fixed enum indexes 0 through 5; any other value throws
        /// ArgumentException.
        /// </summary>
        private static int ConvertComparisonToEnum(Comparison v) {
            switch (v) {
                case Comparison.Equal: return 0;
                case Comparison.NotEqual: return 1;
                case Comparison.GreaterThan: return 2;
                case Comparison.GreaterThanOrEqual: return 3;
                case Comparison.LessThan: return 4;
                case Comparison.LessThanOrEqual: return 5;
                default: throw new ArgumentException("" + v);
            }
        }

        private static int ConvertChangeDIrectionToEnum(ChangeDirection v) {
            switch (v)
            {
                case ChangeDirection.Increase: return 0;
                case ChangeDirection.Decrease: return 1;
                case ChangeDirection.AnyChange: return 2;
                default: throw new ArgumentException("" + v);
            }
        }

        public static int ConvertGetButtonCheckToEnum(ButtonCheckType v) {
            switch (v) {
                case ButtonCheckType.Released: return 0;
                case ButtonCheckType.Pressed: return 1;
                case ButtonCheckType.Bumped: return 2;
                default: throw new ArgumentException("" + v);
            }
        }

        private static string GetPortFromSource(AnalogMeasurementSource source) {
            // A source with an input port is written as that port; otherwise its output port is
            // used.
            if (source.port != null) {
                return ConvertInputPort((InputPort)source.port);
            } else {
                return ConvertOutputPort((OutputPort)source.portOut);
            }
        }
        private static string ConvertInputPort(InputPort port) {
            return RepresentationUtil.InputPortToString(port);
        }
        private static string ConvertOutputPort(OutputPort port) {
            return RepresentationUtil.OutputPortToString(port);
        }
    }
}
