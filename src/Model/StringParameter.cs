/*
 * A text parameter whose raw and default values both start as the StringParameterType default for
 * the current app type; the cast expects a StringParameterType definition.
 */
using BlockDefs;

namespace Model
{
	public class StringParameter : Parameter
	{
		public StringParameter (IParameterDefinition definition, Instruction instruction) : base(definition, instruction)
		{
			StringParameterType stringParameterType = definition.ParameterType() as StringParameterType;
			DefaultRawValue = stringParameterType.DefaultValue(BuildConfigurationManager.Instance.AppType);
			RawValue = stringParameterType.DefaultValue(BuildConfigurationManager.Instance.AppType);
		}
	}
}
