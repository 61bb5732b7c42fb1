/*
 * A visitor with separate overloads for BlockView and StretchableInstructionBlockView, chosen by
 * the argument's static type.
 */
namespace Views.Visitors
{
	public interface IBlockViewVisitor
	{
		void Visit(BlockView blockView);
		void Visit(StretchableInstructionBlockView stretchableInstructionBlockView);
	}
}
