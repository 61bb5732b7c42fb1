/*
 * Pairs a parameter format with its default value, held as a string; both fields are readonly and
 * set only in the constructor.
 */
namespace Model
{
	public class ParameterFormatDefinition
	{
		/// <param name="format">Parameter format</param>
		/// <param name="defaultValue">Default parameter value</param>
		public ParameterFormatDefinition(ParameterFormat format, string defaultValue)
		{
			this.SupportedFormat = format;
			this.DefaultValue = defaultValue;
		}

		public readonly ParameterFormat SupportedFormat;

		public readonly string DefaultValue;
	}
}
