/*
 * Instruction kind that identifies as the start, which blocks moving or snapping it elsewhere.
 */
namespace Model
{
    public class StartInstruction : Instruction
    {
        public StartInstruction(BlockDefs.IBlockDefinition blockDefinition, string id)
            : base(blockDefinition,id)
        {
        }

        public override bool IsStart
        {
            get { return true; }
        }
    }
}
