/*
 * Holds compilation-wide state for subroutine instantiation: the global constant registry and a
 * cache of instantiated subroutines. Subroutines receive this object as their
 * ISubroutineInstantiationContext, so constants they request go into the same registry that
 * BuildInitialization later emits.
 */
using EV3Programs.Common;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Model3;
using System.Collections.Generic;

namespace EV3Programs.Compiler.Translation
{
    public class GlobalContext : ISubroutineInstantiationContext
    {
        public readonly GlobalConstants globalConstants;

        public readonly Dictionary<Model3InstatiableSubroutine, InstantiatedSubroutine> usedSubroutines;

        public GlobalContext(GlobalScope globalScope)
        {
            this.globalConstants = new GlobalConstants(globalScope);
            // Keys compare by reference, so two distinct subroutine objects are cached separately
            // even if Equals treats them as equal.
            this.usedSubroutines = new Dictionary<Model3InstatiableSubroutine, InstantiatedSubroutine>(new IdentityEqualityComparer<Model3InstatiableSubroutine>());
        }

        #region Global constants implementation

        /// <summary>
        /// Emits the constant initializations followed by a PostInitializationStep; constants
        /// registered after this call are not included.
        /// </summary>
        public CompositeStep BuildInitialization()
        {
            CompositeStep init = new CompositeStep();
            globalConstants.EmitInitialization(init.steps);
            init.steps.Add(new PostInitializationStep());
            return init;
        }

        #endregion

        #region Implementation of ISubroutineInstantiationContext

        public VariableDecl VariableForConstant(string constantID, DataType type, ConstantInitializer initializer)
        {
            return globalConstants.VariableForConstant(constantID, type, initializer);
        }

        public InstantiatedSubroutine InstantiateSubroutine(Model3InstatiableSubroutine sub)
        {
            InstantiatedSubroutine iSub;
            if (!usedSubroutines.TryGetValue(sub, out iSub))
            {
                // Each subroutine object is instantiated at most once; the result is stored only
                // after Instantiate returns.
                iSub = sub.Instantiate(this);
                usedSubroutines.Add(sub, iSub);
            }
            return iSub;
        }

        #endregion

    }

}
