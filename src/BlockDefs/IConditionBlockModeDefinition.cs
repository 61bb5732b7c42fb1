namespace BlockDefs
{
	/**
	 * All IConditionBlockMode's are derived from IBlockDefinition and BlockWaitMode. All
	 * subselection types like EV3Brick, ColorSensor, IRSensor, etc.
	 * are subtypes of IConditionBlockMode. Even though they do not have a
	 * daughter block, they themselves get marshaled in order to facilite
	 * things like PBC generation.
	 *   
	 * I can always create a new class that is NOT derived from IConditionBlockMode,
	 * but that hierarchy doesn't provide any real value anyway--just makes the
	 * BlockDefinitions.cs (hierarchy) more complicated.
	 * I will likely change the names of these IConditionBlockMode classes, but I want
	 * to keep the name the same so that the diff-generator (comparison utility) doesn't
	 * crash from duplicates.
	 */
	public interface IConditionBlockModeDefinition
	{
		/// <summary>
		/// Returns this mode's condition, which callers inspect through an IConditionVisitor rather
		/// than by type checks.
		/// </summary>
		ICondition Condition();
	}
}
