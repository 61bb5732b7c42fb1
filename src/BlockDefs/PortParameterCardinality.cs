/**
 * The PortParameterCardinality value represents the direction(input or output) of the port in which the parameter
 * uses and whether or not multiple ports can be used. There are constraints as to which BlockModeDefinitions can have a "Port"
 * parameter with any given PortParameterCardinality. For example, see BlockDefinitions:Move_ActionBlockDefinition.IsPortAllowed().
 */
namespace BlockDefs
{
	/// <summary>
	/// A port is one output, one input or two outputs; there is no two-input option.
	/// </summary>
	public enum PortParameterCardinality {
		ONE_OUTPUT_PORT,  // Maybe SPEED OUTPUT ... could be sound or visual display.
		ONE_INPUT_PORT,   // Like SENSOR INPUT
		TWO_OUTPUT_PORTS
	}
}
