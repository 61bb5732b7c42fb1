/*
 * Converts the compiler's output and input port enums into integer port codes. Output ports A to D
 * count as 1 to 4, and input ports 1 to 4 map directly to 101 to 104. An unknown enum value raises
 * InternalCompilerException.
 */
using EV3Programs.Common;
using EV3Programs.Representation;

namespace EV3Programs.Compiler.BCTranslation
{
    class PortUtil
    {
        public PortUtil()
        {
        }

        /// <summary>
        /// A single port becomes 100 plus its number, so B alone gives 102. A pair puts the first
        /// port in the tens place, so A with C gives 100 + 10*1 + 3 = 113.
        /// </summary>
        public static int PortSpecFor(OutputPort port1, OutputPort? port2)
        {
            int portNr1 = PortNumber(port1);
            if (port2 == null) return 100 + portNr1;
            int portNr2 = PortNumber(port2.Value);
            return 100 + 10 * portNr1 + portNr2;
        }

        public static int PortNumber(OutputPort port)
        {
            switch (port)
            {
                case OutputPort.PortA: return 1;
                case OutputPort.PortB: return 2;
                case OutputPort.PortC: return 3;
                case OutputPort.PortD: return 4;
                default: throw new InternalCompilerException("Invalid output port: '" + port + "'");
            }
        }

        public static int PortSpecFor(InputPort port)
        {
            switch (port)
            {
                case InputPort.Port1: return 101;
                case InputPort.Port2: return 102;
                case InputPort.Port3: return 103;
                case InputPort.Port4: return 104;
                default: throw new InternalCompilerException("Invalid input port: '" + port + "'");
            }
        }
    }
}
