/*
 * Default instruction kind for definitions the factory does not special-case.
 */
namespace Model
{
    public class RegularInstruction : Instruction
    {
        public RegularInstruction(BlockDefs.IBlockDefinition blockDefinition, string id)
            : base(blockDefinition, id)
        {
        }
    }
}
