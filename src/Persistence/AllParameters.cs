/*
 * Turns a block mode's settings into plain arrays for saving: its port parameters and one stored
 * value per parameter. The mode constructor chains into the array constructor, feeding it the
 * port's parameters and the result of ParameterValues. ParameterValues walks the parameters in
 * order and converts image files, sound files and enums into storable forms.
 */
using Model;
using System.Linq;
using EV3Programs.Representation;

namespace Persistence
{
    public struct AllParameters
    {
        public readonly string[] ports;
        public readonly object[] parameters;

        public AllParameters(string[] ports, object[] parameters)
        {
            // Both arrays are stored by reference, so later changes to the caller's arrays show
            // through this struct.
            this.ports = ports;
            this.parameters = parameters;
        }

        public AllParameters(IBlockMode mode) : this(mode.Port.GetPortParameters(), ParameterValues(mode.Parameters))
        {
        }

        public static object[] ParameterValues(IParameter[] parameters)
        {
            // The output has one slot per input parameter, at the same index.
            object[] value = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i] is ImageFileParameter)
                {
                    // Image and sound file values are stored as their string form rather than as
                    // the value objects.
                    value[i] = (parameters[i].RawValue as BlockDefs.ImageFileValue).ToString();
                }
                else if (parameters[i] is SoundFileParameter)
                {
                    value[i] = (parameters[i].RawValue as BlockDefs.SoundFileValue).ToString();
                }
                else if (parameters[i] is SoundRecordingParameter)
                {
                    value[i] = parameters[i].RawValue;
                }
                else if (parameters[i] is EnumParameter)
                {
                    EnumParameter enumParam = parameters[i] as EnumParameter;
                    // An enum value is stored as its position in the definition's allowed-value
                    // list; for example, the third allowed value is stored as 2, and a value not
                    // in the list gives -1.
                    value[i] = ((BlockDefs.EnumParameterType)enumParam.Definition.ParameterType()).AllowedValues().ToList().IndexOf((BlockDefs.EnumValue)parameters[i].RawValue);
                }
                else
                {
                    value[i] = parameters[i].RawValue;
                }
            }
            return value;
        }

    }
}
