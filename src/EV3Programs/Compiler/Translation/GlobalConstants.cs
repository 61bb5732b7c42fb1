/*
 * Deduplicates compiler-generated constants by string ID. The first request for an ID allocates a
 * variable in the global scope and keeps the initialization step built for it; later requests
 * return that same variable. EmitInitialization copies all stored steps into a caller's step list.
 */
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Model3;
using System.Collections.Generic;

namespace EV3Programs.Compiler.Translation
{
    public class GlobalConstants
    {
        private readonly Dictionary<string, Constant> constants;
        private readonly GlobalScope globalScope;

        public GlobalConstants(GlobalScope globalScope)
        {
            this.globalScope = globalScope;
            this.constants = new Dictionary<string, Constant>();
        }

        public VariableDecl VariableForConstant(string constantID,
            DataType type, ConstantInitializer initializer)
        {
            Constant c;
            // When an ID is repeated, type and initializer are ignored and the initializer is not
            // run again.
            if (constants.TryGetValue(constantID, out c))
            {
                return c.variable;
            }
            else
            {
                // The constant ID also serves as the variable name.
                VariableDecl var = globalScope.Allocate(type, constantID);
                SimpleStep step = initializer(var);
                constants[constantID] = new Constant(var, step);
                return var;
            }
        }

        /// <summary>
        /// Only constants registered before this call are emitted.
        /// </summary>
        public void EmitInitialization(List<SimpleStep> steps)
        {
            foreach (KeyValuePair<string, Constant> pair in constants)
            {
                steps.Add(pair.Value.initialization);
            }
        }

        private class Constant
        {
            public readonly VariableDecl variable;
            public readonly SimpleStep initialization;

            public Constant(VariableDecl variable, SimpleStep initialization)
            {
                this.variable = variable;
                this.initialization = initialization;
            }
        }
    }
}
