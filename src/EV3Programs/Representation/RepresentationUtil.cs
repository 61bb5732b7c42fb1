/*
 * Helpers for the representation enums. Invert gives the logical negation of a comparison, and the
 * other four methods map port enum values to and from their one-character labels. Output ports use
 * "A" to "D" and input ports use "1" to "4". Any value outside these cases makes the method throw
 * ArgumentOutOfRangeException instead of returning a default.
 */
using System;

namespace EV3Programs.Representation
{
    public static class RepresentationUtil
    {
        /// <summary>
        /// An extension method, so it can be called as cmp.Invert().
        /// </summary>
        public static Comparison Invert(this Comparison cmp)
        {
            switch (cmp)
            {
                case Comparison.Equal: return Comparison.NotEqual;
                case Comparison.NotEqual: return Comparison.Equal;
                // Negation, not operand swap: for 3 versus 3, GreaterThan is false and its inverse
                // LessThanOrEqual is true, so the two always give opposite results.
                case Comparison.GreaterThan: return Comparison.LessThanOrEqual;
                case Comparison.GreaterThanOrEqual: return Comparison.LessThan;
                case Comparison.LessThan: return Comparison.GreaterThanOrEqual;
                case Comparison.LessThanOrEqual: return Comparison.GreaterThan;
            }
            // Reached only for a value that is none of the six named members, such as an integer
            // cast to Comparison.
            throw new ArgumentOutOfRangeException("Invalid relation: " + cmp);
        }

        public static OutputPort OutputPortFromString(string v)
        {
            // The match is exact and case-sensitive, so "a" or " A" throws.
            switch (v)
            {
                case "A": return OutputPort.PortA;
                case "B": return OutputPort.PortB;
                case "C": return OutputPort.PortC;
                case "D": return OutputPort.PortD;
            }
            throw new ArgumentOutOfRangeException(v);
        }

        public static InputPort InputPortFromString(string v)
        {
            switch (v)
            {
                case "1": return InputPort.Port1;
                case "2": return InputPort.Port2;
                case "3": return InputPort.Port3;
                case "4": return InputPort.Port4;
            }
            throw new ArgumentOutOfRangeException(v);
        }

        /// <summary>
        /// The inverse of OutputPortFromString, so converting a port to its label and back returns
        /// the same port.
        /// </summary>
        public static string OutputPortToString(OutputPort outputPort)
        {
            switch (outputPort)
            {
                case OutputPort.PortA: return "A";
                case OutputPort.PortB: return "B";
                case OutputPort.PortC: return "C";
                case OutputPort.PortD: return "D";
            }
            throw new ArgumentOutOfRangeException();
        }

        public static string InputPortToString(InputPort inputPort)
        {
            switch (inputPort)
            {
                case InputPort.Port1: return "1";
                case InputPort.Port2: return "2";
                case InputPort.Port3: return "3";
                case InputPort.Port4: return "4";
            }
            throw new ArgumentOutOfRangeException();
        }
    }
}
