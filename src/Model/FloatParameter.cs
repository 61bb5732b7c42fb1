/*
 * A numeric parameter whose current and default raw values both start at the float type's default
 * for the running app type.
 */
using BlockDefs;

namespace Model
	{
	public class FloatParameter : Parameter
		{
		public FloatParameter (IParameterDefinition definition, Instruction instruction) 
			: base(definition, instruction) 
			{
			FloatNumericParameterType paramType = definition.ParameterType() as FloatNumericParameterType;
            RawValue = DefaultRawValue = paramType.DefaultValue(BuildConfigurationManager.Instance.AppType);
			}
		}
	}
