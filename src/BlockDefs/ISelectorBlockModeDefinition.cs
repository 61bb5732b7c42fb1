/*
 * Exposes the discrete source that selects among the cases of a block mode.
 */
namespace BlockDefs
{
	public interface ISelectorBlockModeDefinition
	{
		IDiscreteMeasurementSource SelectorSource();
	}
}
