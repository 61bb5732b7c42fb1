/*
 * Base for subroutines. It stores a name and formal parameters and, on construction, checks that
 * parameter types come in non-increasing alignment order (32-bit, then 16-bit, then 8-bit),
 * throwing InternalCompilerException otherwise. SubroutineParameter records each parameter's name,
 * type and direction.
 */
using EV3Programs.Common;
using EV3Programs.Compiler.Constants;

namespace EV3Programs.Compiler.Subroutines
{
    public abstract class SubroutineBase
    {
        public readonly string name;
        public readonly SubroutineParameter[] formalParameters;

        public SubroutineBase(string name, params SubroutineParameter[] formalParameters)
        {
            this.name = name;
            this.formalParameters = formalParameters;
            VerifyFormalParameterSequence(formalParameters);
        }

        /// <summary>
        /// last starts at 32, so the first parameter may have any type, and each later one must not
        /// need more alignment than the one before it. For example, (INT32, INT8) passes and (INT8,
        /// INT16) throws. An empty sequence passes.
        /// </summary>
        private static void VerifyFormalParameterSequence(SubroutineParameter[] formals)
        {
            int last = 32;
            for (int i = 0; i < formals.Length; i++)
            {
                int cur = TypeToAlignment(formals[i].type);
                if (cur > last)
                {
                    throw new InternalCompilerException("Malformed formal parameter sequence");
                }
                last = cur;
            }
        }

        private static int TypeToAlignment(DataType type)
        {
            switch (type)
            {
                case DataType.INT32: return 32;
                case DataType.FLOAT: return 32;
                case DataType.INT16: return 16;
                case DataType.INT8: return 8;
                // A parameter of any other type makes the constructor throw.
                default: throw new InternalCompilerException("Invalid data type: " + type);
            }
        }
    }

    public struct SubroutineParameter
    {
        public readonly string name;
        public readonly DataType type;
        public readonly bool isOutParameter;

        public SubroutineParameter(string name, DataType type, bool isOutParameter)
        {
            this.name = name;
            this.type = type;
            this.isOutParameter = isOutParameter;
        }
    }
}
