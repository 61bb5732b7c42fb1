/*
 * Restores a saved step into an existing Model.Instruction. Load picks the instruction's active
 * mode that matches the step's mode definition. RestoreParameters then has BlockModeDeserializer
 * fill parallel arrays of parameter values and port strings, which SetParameterValues and
 * SetPortValues copy into the active mode's parameters and port. Inner sequences of stretchable
 * steps are loaded through LoaderUtil unless suppressed, and the view is refreshed last. The
 * instruction is fixed at construction, and every call writes into it.
 */
using System;
using System.Linq;
using BlockDefs;
using EV3Programs.Representation;
using Model;

namespace Persistence {

    /// Loads settings from a condition into a given IBlockDefinition and Model.Instruction.
    public class BlockLoader {
        /// <summary>
        /// Target of every load; its ActiveMode, parameters, port and view are overwritten in
        /// place.
        /// </summary>
        private readonly Model.Instruction instruction;

        // Constructor where to load.
        public BlockLoader(Model.Instruction instruction) {
            this.instruction = instruction;
        }

        /// Loads params from a given condition
        ///
        /// <param name="step">A step to retrieve params from.</param>
        /// <param name="ignoreChildren">Don't load inner sequences if true.</param>
        public void Load(WorkState workState, Step step, bool ignoreChildren = false) {
            IBlockModeDefinition modeDefinition = step.GetBlockModeDefinition();
            if (modeDefinition != null) {
                // FirstOrDefault yields null when no available mode has this definition, and
                // RestoreParameters then returns without setting anything.
                instruction.ActiveMode = instruction.AvailableModes
                    .FirstOrDefault((setting) => setting.Definition == modeDefinition);
            }
            RestoreParameters(step);
            // Only stretchable steps hold inner sequences; ignoreChildren lets a caller restore
            // just this block's own settings.
            if (!ignoreChildren && step is StretchableStep) {
                LoaderUtil.HandleInnerSequences(workState, step as StretchableStep, instruction);
            }
            
            // Runs after parameters and children are set, so the view reflects the restored mode
            // and values.
            instruction.View.UpdateUIForMode();
        }

        // Sets values in parameters and ports of the active mode from the step.
        private void RestoreParameters(Step step) {
            IBlockMode activeMode = instruction.ActiveMode;
            if (activeMode == null || activeMode.Parameters == null)
                return;

            IBlockModeDefinition modeDefinition = activeMode.Definition;
            IParameter[] parameters = activeMode.Parameters;
            Port port = activeMode.Port;

            // Sized to the mode's parameter list so PrepareParameters fills it index for index;
            // SetParameterValues pairs parameters[i] with parameterValues[i].
            object[] parameterValues = new object[parameters.Length];
            // first entry = from port
            // second entry = To port
            string[] portValues = new string[] {null, null} ;
            BlockModeDeserializer.PrepareParameters(step, modeDefinition, portValues, parameterValues);

            SetParameterValues(parameters, parameterValues);
            // Port strings are applied after the parameters, and the mode definition's port
            // parameter decides how many of the two slots are read.
            SetPortValues(modeDefinition.PortParameter(), port, portValues);
        }

        
        private void SetParameterValues(IParameter[] parameters, object[] parameterValues) {
            for (int i = 0; i < parameters.Length; ++i) {
                IParameter parameter = parameters[i];
                object parameterValue = parameterValues[i];
                // File parameters are matched by the text of each allowed value. A saved value
                // equal to none of them, including one that is not a string, throws
                // ArgumentException rather than leaving the previous value.
                if (parameter is ImageFileParameter) {
                    ImageFileValue[] allowed = ((ImageFileParameter)parameter).AllowedValues;
                    bool setValue = false;

                    foreach (ImageFileValue value in allowed) {
                        if (value.ToString().Equals(parameterValue)) {
                            parameter.RawValue = value;
                            setValue = true;
                            break;
                        }
                    }

                    if (!setValue) {
                        throw new ArgumentException("SetParameterValues: Can't convert " + parameterValue + " to ImageFileParameter value");
                    }
                }

                else if (parameter is SoundFileParameter) {
                    SoundFileValue[] allowed = ((SoundFileParameter)parameter).AllowedValues;
                    bool setValue = false;

                    foreach (SoundFileValue value in allowed) {
                        if (value.ToString().Equals(parameterValue)) {
                            parameter.RawValue = value;
                            setValue = true;
                            break;
                        }
                    }

                    if (!setValue) {
                        throw new ArgumentException("SetParameterValues: Can't convert " + parameterValue + " to SoundFileParameter value");
                    }
                }

                else if (parameter is EnumParameter) {
                    EnumValue[] allowed = ((EnumParameter)parameter).AllowedValues;
                    int value;
                    // A uint is read as a one-hot mask whose bit position is the index, so 4
                    // (binary 100) gives index 2; an int is the index itself.
                    if (parameterValue is uint)
                    {
                        // Blocks with and enum type that have bit mask as an index

                        uint bitmask = (uint)parameterValue;
                        if (!ContainsExactlyOneBit(bitmask, out value))
                        {
                            throw new ArgumentException("bit mask does not have exactly one bit set: " + bitmask);
                        }
                    }
                    else if (parameterValue is int)
                    {
                        value = (int)parameterValue;
                    }
                    else {
                        throw new ArgumentException("SetParameterValues: Can't convert type " 
                            + parameterValue.GetType().Name + " to enum value number");
                    }
                    // An index outside AllowedValues makes the array access throw
                    // IndexOutOfRangeException.
                    parameter.RawValue = allowed[value];
                }
                else {
                    // Other parameter kinds take the deserialized object unchanged.
                    parameter.RawValue = parameterValue;
                }
            }
        }

        /// Checks if a bit mask contains exactly one set bit and returns the position of the bit if so.
        /// <param name="bitmask"> mask to check </param>
        public static bool ContainsExactlyOneBit(uint bitmask, out int value) {
            // Clearing the lowest set bit leaves zero only for powers of two: 8 & 7 = 0, but 6 & 5
            // = 4. Zero itself is rejected by the bitmask != 0 test.
            uint exclusion = bitmask & (bitmask - 1);
            // x && !(y & (y-1)) is true iff x contains exactly one set bit
            if (bitmask != 0 && exclusion == 0)
            {
                // get number from bitmask:
                value = 0;
                // Counts right shifts until the single bit falls off: 8 shifts to 4, 2, 1 and then
                // 0, giving value 3.
                while ((bitmask = bitmask >> 1) != 0)
                {
                    ++value;
                }
                return true;
            }
            else
            {
                // -1 marks failure; callers must check the return value.
                value = -1;
                return false;
            }
        }
        
        
        public static void SetPortSelectionValues(
            IPortParameterDefinition portParameterDefinition, PortSelection portSelection, string[] portValues)
        {
            // Blocks without a port parameter have nothing to set.
            if (portParameterDefinition == null) 
                return;

            BlockDefs.PortParameterType portType = portParameterDefinition.ParameterType();
            // Reads only the slots the cardinality needs: slot 0 for one port, and slots 0 and 1
            // for two output ports. Any other cardinality leaves portSelection unchanged.
            switch (portType.Cardinality())
            {
                case PortParameterCardinality.ONE_OUTPUT_PORT:
                    portSelection.OutputPort1 = RepresentationUtil.OutputPortFromString(portValues[0]);
                    break;
                case PortParameterCardinality.TWO_OUTPUT_PORTS:
                    portSelection.OutputPort1 = RepresentationUtil.OutputPortFromString(portValues[0]);
                    portSelection.OutputPort2 = RepresentationUtil.OutputPortFromString(portValues[1]);
                    break;
                case PortParameterCardinality.ONE_INPUT_PORT:
                    portSelection.InputPort = RepresentationUtil.InputPortFromString(portValues[0]);
                    break;
            }
        }

        // sets port values.
        private void SetPortValues(IPortParameterDefinition portParameterDefinition, Model.Port port, string[] portValues)
        {
            // note: this looks like it'd be identical for all kinds of ports.
            PortSelection portSelection = port.RawValue as PortSelection;
            BlockLoader.SetPortSelectionValues(portParameterDefinition, portSelection, portValues);
        }

        
    }
}
