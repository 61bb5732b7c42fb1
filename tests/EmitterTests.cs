/*
 * Checks the bytecode assembler and the step optimizer directly on hand-made input. Each bytecode
 * test builds a short instruction list, assembles it as a direct command with an empty local
 * scope, and compares the leading bytes with the expected encoding. The layout test reads back the
 * addresses given to globals. The last test runs Model3Optimizer over a step list and checks which
 * display updates became Nop.
 */
using System.Collections.Generic;
using System.Linq;
using EV3Programs.Compiler;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Optimization;
using EV3Programs.Compiler.SymbolicBytecode;
using Xunit;
using M3 = EV3Programs.Compiler.Model3;

namespace Tests
{
    /// <summary>
    /// The rules the bytecode rests on: parameter encodings, jump distances, variable layout and
    /// the optimizer.
    /// </summary>
    public class EmitterTests
    {
        /// <summary>
        /// The local size is dropped because these tests use globals only; globalSize reports the
        /// bytes the globals take.
        /// </summary>
        private static byte[] Assemble(List<Instruction> code, GlobalVariableScope globals, out int globalSize)
        {
            int localSize;
            return CompilerAPI.AssembleDirectCommand(code, globals, new LocalVariableScope(null), out globalSize, out localSize);
        }

        /// <summary>
        /// Small values fit in the first byte: 5 is 0x05, and −1 is 0x3F, the low six bits of −1.
        /// Larger values take a prefix byte giving the width, then the value low byte first: 1000 =
        /// 0x03E8 gives 0x82 E8 03, and 100000 = 0x0186A0 gives 0x83 A0 86 01 00.
        /// </summary>
        [Theory]
        [InlineData(5, new byte[] { 0x05 })]
        [InlineData(-1, new byte[] { 0x3F })]
        [InlineData(100, new byte[] { 0x81, 0x64 })]
        [InlineData(1000, new byte[] { 0x82, 0xE8, 0x03 })]
        [InlineData(100000, new byte[] { 0x83, 0xA0, 0x86, 0x01, 0x00 })]
        public void EncodesConstantsInTheShortestForm(int value, byte[] encoded)
        {
            var globals = new GlobalVariableScope(null);
            Var32 dest = globals.AllocINT32("dest");
            int size;
            byte[] code = Assemble(new List<Instruction> { new NormalInstruction(Opcode.MOVE32_32, new IntLit(value), dest) }, globals, out size);

            var expected = new List<byte> { (byte)Opcode.MOVE32_32 };
            expected.AddRange(encoded);
            expected.Add(0x60); // global variable at offset 0
            Assert.Equal(expected.ToArray(), code.Take(expected.Count).ToArray());
        }

        [Fact]
        public void EncodesSubOpcodesAsOpcodeThenSubCode()
        {
            int size;
            byte[] code = Assemble(new List<Instruction> { new SubInstruction(SubOpcode.UI_DRAW_UPDATE) }, new GlobalVariableScope(null), out size);
            Assert.Equal(new byte[] { 0x84, 0x00 }, code.Take(2).ToArray());
        }

        /// <summary>
        /// Each NOP is one byte, so the offset equals the NOP count: 10 fits the short form, 100
        /// takes one more byte, and 300 = 0x012C takes two. The jump's own growing length does not
        /// change the offset.
        /// </summary>
        [Theory]
        [InlineData(10, new byte[] { 0x40, 0x0A })]
        [InlineData(100, new byte[] { 0x40, 0x81, 0x64 })]
        [InlineData(300, new byte[] { 0x40, 0x82, 0x2C, 0x01 })]
        public void JumpsForwardOverTheCodeBetween(int nops, byte[] jump)
        {
            var target = new Label();
            var code = new List<Instruction> { new NormalInstruction(Opcode.JR, target) };
            code.AddRange(Enumerable.Range(0, nops).Select(i => (Instruction)new NormalInstruction(Opcode.NOP)));
            code.Add(new LabelInstruction(target));
            int size;
            byte[] bytes = Assemble(code, new GlobalVariableScope(null), out size);
            Assert.Equal(jump, bytes.Take(jump.Length).ToArray());
        }

        [Fact]
        public void JumpsBackwardFromTheEndOfTheJump()
        {
            var target = new Label();
            var code = new List<Instruction> { new LabelInstruction(target),
                new NormalInstruction(Opcode.NOP), new NormalInstruction(Opcode.NOP), new NormalInstruction(Opcode.NOP),
                new NormalInstruction(Opcode.JR, target) };
            int size;
            byte[] bytes = Assemble(code, new GlobalVariableScope(null), out size);
            // Three NOPs and the two bytes of the jump itself: -5 as a short constant.
            Assert.Equal(new byte[] { 0x01, 0x01, 0x01, 0x40, 0x3B }, bytes.Take(5).ToArray());
        }

        /// <summary>
        /// Allocated as small, wide, half, real, but laid out by width. The two 4-byte variables
        /// sit at 0 and 4 in allocation order, the 16-bit one at 8 and the byte at 10, for 11 bytes
        /// with no padding at the end.
        /// </summary>
        [Fact]
        public void LaysOutGlobalsWidestFirstAndAligned()
        {
            var globals = new GlobalVariableScope(null);
            Var8 small = globals.AllocINT8("small");
            Var32 wide = globals.AllocINT32("wide");
            Var16 half = globals.AllocINT16("half");
            VarF real = globals.AllocFloat("real");
            int size;
            Assemble(new List<Instruction>(), globals, out size);

            Assert.Equal(0, wide.address.GetAddress());
            Assert.Equal(4, real.address.GetAddress());
            Assert.Equal(8, half.address.GetAddress());
            Assert.Equal(10, small.address.GetAddress());
            Assert.Equal(11, size);
        }

        /// <summary>
        /// The update at index 1 has only a draw before the next update, so it is dropped. The one
        /// at 3 stays because a yield comes before the next update, and the last one has none after
        /// it.
        /// </summary>
        [Fact]
        public void OptimizerDropsDisplayUpdatesThatAnotherFollowsAfterDrawingOnly()
        {
            var steps = new List<M3.SimpleStep> {
                new M3.DrawPoint(1, 1, false), new M3.UpdateDisplay(),
                new M3.DrawPoint(2, 2, false), new M3.UpdateDisplay(),
                new M3.YieldStep(), new M3.UpdateDisplay() };

            Model3Optimizer.DoStepList(steps);

            Assert.IsType<M3.Nop>(steps[1]);
            Assert.IsType<M3.UpdateDisplay>(steps[3]);
            Assert.IsType<M3.UpdateDisplay>(steps[5]);
        }
    }
}
