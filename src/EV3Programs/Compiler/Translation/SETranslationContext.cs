/*
 * Collects the input and output ports used during translation, then wraps a translated step in one
 * mapping scope per recorded port.
 */
using EV3Programs.Compiler.Model3;
using EV3Programs.Representation;
using System.Collections.Generic;

namespace EV3Programs.Compiler.Translation
{

    class SETranslationContext
    {
        public readonly GlobalContext globalContext;
        public readonly List<InputPort> usedInputPorts;
        public readonly List<OutputPort> usedOutputPorts;

        public SETranslationContext(GlobalContext globalContext)
        {
            this.globalContext = globalContext;
            this.usedInputPorts = new List<InputPort>(1);
            this.usedOutputPorts = new List<OutputPort>(1);
        }

        public void AddUsedInputPort(InputPort port)
        {
            // Duplicates are kept, so a port added twice is wrapped twice.
            usedInputPorts.Add(port);
        }

        public void AddUsedOutputPort(OutputPort port)
        {
            usedOutputPorts.Add(port);
        }

        /// <summary>
        /// Each wrap encloses the previous result, so input scopes sit inside output scopes and the
        /// last port added is outermost. For example, inputs [A, B] and outputs [C] give
        /// OutputPortMappingScope(C, InputPortMappingScope(B, InputPortMappingScope(A, step))).
        /// </summary>
        public SimpleStep WrapInPortMapping(SimpleStep step)
        {
            foreach (InputPort port in usedInputPorts)
            {
                step = new InputPortMappingScope(port, step);
            }
            foreach (OutputPort port in usedOutputPorts)
            {
                step = new OutputPortMappingScope(port, step);
            }

            return step;
        }

    }
}
