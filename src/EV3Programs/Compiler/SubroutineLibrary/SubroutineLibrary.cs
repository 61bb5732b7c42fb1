/*
 * Builds brick-button subroutines on demand from templates. Each public static field pairs a name
 * and formal parameters with a Create_ function. Model3InstatiableSubroutineImpl.Instantiate
 * allocates the parameters in a fresh root scope, calls that function with the instantiation
 * context, and places the returned step after them. The generated code loops over button indices
 * and reads button state with ReadButtonPressed or ReadButtonBumped. It translates between two
 * button numberings through constant tables requested from context.VariableForConstant, so under
 * GlobalContext each table is allocated once and shared by every subroutine that asks for it.
 */
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Model3;
using EV3Programs.Compiler.Subroutines;
using EV3Programs.Representation;
using System;
using System.Collections.Generic;

namespace EV3Programs.Compiler.SubroutineLibrary
{
    class Model3InstatiableSubroutineImpl : Model3InstatiableSubroutine
    {
        /// <summary>
        /// Builds the subroutine body from the context and the parameter variables, passed in
        /// formal order.
        /// </summary>
        private readonly SubroutineImplementation implementationFun;

        public Model3InstatiableSubroutineImpl(string name, SubroutineParameter[] formalParameters, SubroutineImplementation implementationFun)
            : base(name, formalParameters)
        {
            this.implementationFun = implementationFun;
        }

        /// <summary>
        /// Each call builds a new body; any caching of the result is up to the caller, as
        /// GlobalContext.InstantiateSubroutine does.
        /// </summary>
        public override InstantiatedSubroutine Instantiate(ISubroutineInstantiationContext context)
        {
            Console.WriteLine("Instantiating subroutine " + name);
            List<SimpleStep> bodySteps = new List<SimpleStep>();
            // The scope is built around bodySteps while the list is still empty; the generated
            // body is appended to it below, once the parameters exist.
            VariableScope rootScope = new VariableScope(new CompositeStep(bodySteps));

            // Parameters are allocated first so the implementation can reference them; its own
            // locals go into the nested scope it returns.
            VariableDecl[] parameters = CreateParametersFor(rootScope, formalParameters);
            SimpleStep bodyContent = implementationFun.Invoke(context, parameters);
            bodySteps.Add(bodyContent);
            return new InstantiatedSubroutine(this, rootScope);
        }

        /// <summary>
        /// Allocates one variable per formal in index order, so parameters[i] matches formals[i]
        /// and the Create_ functions can read parameters[0] and parameters[1] by position.
        /// </summary>
        private static VariableDecl[] CreateParametersFor(VariableScope parameterScope, SubroutineParameter[] formals)
        {
            VariableDecl[] parameters = new VariableDecl[formals.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                SubroutineParameter formal = formals[i];
                parameters[i] = parameterScope.Allocate(formal.type, formal.name);
            }
            return parameters;
        }
    }

    public class SubroutineLibrary
    {
        /// <summary>
        /// Produces the step that reads the state of button buttonNrVar into destVar, which lets
        /// one loop serve the pressed, released and bumped checks.
        /// </summary>
        private delegate SimpleStep ButtonCheckCodeGen(VariableDecl buttonNrVar, VariableDecl destVar);


        /// <summary>
        /// Out parameter button receives the table entry for the first pressed index, or the entry
        /// at index 0 when none is pressed.
        /// </summary>
        public static Model3InstatiableSubroutine ReadFirstPressedBrickButton
            = new Model3InstatiableSubroutineImpl("ReadFirstPressedBrickButton", new SubroutineParameter[] { Out("button", DataType.INT8) }, Create_ReadFirstPressedBrickButton);

        /// <summary>
        /// Sets result to 1 if any button whose bit is set in buttons reads as 0 (not pressed),
        /// otherwise 0.
        /// </summary>
        public static Model3InstatiableSubroutine CheckReleasedButtonsInMask
            = new Model3InstatiableSubroutineImpl("CheckReleasedButtonsInMask", new SubroutineParameter[] { In("buttons", DataType.INT8), Out("result", DataType.INT8) }, Create_CheckReleasedButtonsInMask);

        /// <summary>
        /// Same loop, but matches a button whose pressed reading is nonzero.
        /// </summary>
        public static Model3InstatiableSubroutine CheckPressedButtonsInMask
            = new Model3InstatiableSubroutineImpl("CheckPressedButtonsInMask", new SubroutineParameter[] { In("buttons", DataType.INT8), Out("result", DataType.INT8) }, Create_CheckPressedButtonsInMask);

        /// <summary>
        /// Same loop, but uses the bumped reading instead of the pressed one.
        /// </summary>
        public static Model3InstatiableSubroutine CheckBumpedButtonsInMask
            = new Model3InstatiableSubroutineImpl("CheckBumpedButtonsInMask", new SubroutineParameter[] { In("buttons", DataType.INT8), Out("result", DataType.INT8) }, Create_CheckBumpedButtonsInMask);


        private static SubroutineParameter In(string name, DataType type)
        {
            return new SubroutineParameter(name, type, isOutParameter: false);
        }

        private static SubroutineParameter Out(string name, DataType type)
        {
            return new SubroutineParameter(name, type, isOutParameter: true);
        }

        /// <summary>
        /// Scans indices 1 to 5 in i and stops at the first index whose ReadButtonPressed result is
        /// nonzero, then maps that index through the VM-to-UI table into the out parameter. For
        /// example, if indices 3 and 4 both read pressed, the loop exits with i = 3 and entry 3 is
        /// returned. If none is pressed, i reaches 6, the back jump is not taken, i is reset to 0,
        /// and entry 0 is returned. Index 0 itself is never tested.
        /// </summary>
        private static SimpleStep Create_ReadFirstPressedBrickButton(ISubroutineInstantiationContext context, params VariableDecl[] parameters)
        {
            VariableDecl buttonParameter = parameters[0];

            VariableDecl brickButtonNr2Data = Constant_brickButtonNr2_VM_to_UI(context);

            List<SimpleStep> bodySteps = new List<SimpleStep>();
            VariableScope rootScope = new VariableScope(new CompositeStep(bodySteps));

            VariableDecl testVar = rootScope.Allocate(DataType.INT8, "i");
            VariableDecl checkVar = rootScope.Allocate(DataType.INT8, "pressed");
            // ArrayLookup is given a 32-bit index, so the 8-bit counter is widened into this
            // temporary before the lookup.
            VariableDecl testVar32Var = rootScope.Allocate(DataType.INT32, "tmp32");


            List<SimpleStep> body = new List<SimpleStep>();
            BackJumpScope loopTarget = new BackJumpScope(new CompositeStep(body));
            // Jumping to this target leaves the loop scope it wraps and continues at the
            // conversion step that follows it.
            ForthJumpScope quitLoopTarget = new ForthJumpScope(loopTarget);
            body.Add(new ReadButtonPressed(testVar, checkVar));
            // A nonzero reading exits the loop with i still pointing at the pressed index.
            body.Add(new JumpOnComparisonStep(checkVar, Comparison.NotEqual, new IntConstant(0), DataType.INT8, jumpOnNaN: false, target: quitLoopTarget));
            body.Add(new ComputationStep(testVar, BinOp.ADD, new IntConstant(1), testVar));
            // Loops while i <= 5; once i is 6, execution falls through.
            body.Add(new JumpOnComparisonStep(testVar, Comparison.LessThanOrEqual, new IntConstant(5), DataType.INT8, jumpOnNaN: false, target: loopTarget));
            body.Add(new AssignmentStep(new IntConstant(0), testVar));
            // The counter is set to 1 before the loop, which is entered through quitLoopTarget.
            bodySteps.Add(new AssignmentStep(new IntConstant(1), testVar));
            bodySteps.Add(quitLoopTarget);
            bodySteps.Add(new ConversionStep(testVar, testVar32Var));
            bodySteps.Add(new ArrayLookup(brickButtonNr2Data, testVar32Var, buttonParameter));

            return rootScope;
        }

        private static SimpleStep Create_CheckReleasedButtonsInMask(ISubroutineInstantiationContext context, params VariableDecl[] parameters)
        {
            VariableDecl buttonsMask = parameters[0];
            VariableDecl testStatus = parameters[1];
            return Create_CommonCheckButtonsInMask(context, buttonsMask, testStatus,
                (buttonNrVar, checkVar) => new ReadButtonPressed(buttonNrVar, checkVar), Comparison.Equal, new IntConstant(0));
        }

        private static SimpleStep Create_CheckPressedButtonsInMask(ISubroutineInstantiationContext context, params VariableDecl[] parameters)
        {
            VariableDecl buttonsMask = parameters[0];
            VariableDecl testStatus = parameters[1];
            return Create_CommonCheckButtonsInMask(context, buttonsMask, testStatus,
                (buttonNrVar, checkVar) => new ReadButtonPressed(buttonNrVar, checkVar), Comparison.NotEqual, new IntConstant(0));
        }

        private static SimpleStep Create_CheckBumpedButtonsInMask(ISubroutineInstantiationContext context, params VariableDecl[] parameters)
        {
            VariableDecl buttonsMask = parameters[0];
            VariableDecl testStatus = parameters[1];
            return Create_CommonCheckButtonsInMask(context, buttonsMask, testStatus,
                (buttonNrVar, checkVar) => new ReadButtonBumped(buttonNrVar, checkVar), Comparison.NotEqual, new IntConstant(0));
        }


        /// <summary>
        /// Walks indices i = 0 to 5. For each index whose bit is set in buttonsMaskVar, it maps i
        /// through the UI-to-VM table and reads the button with checkCodeGen. If checkVar compared
        /// with checkOperand under checkComparison holds, it jumps out of the loop, so
        /// readingIntVar becomes 1. If no index matches, readingIntVar gets 0 and the subroutine
        /// returns before the assignment of 1. An empty mask therefore always yields 0.
        /// </summary>
        private static SimpleStep Create_CommonCheckButtonsInMask(ISubroutineInstantiationContext context, VariableDecl buttonsMaskVar, VariableDecl readingIntVar,
            ButtonCheckCodeGen checkCodeGen, Comparison checkComparison, Model3.Operand checkOperand)
        {
            VariableDecl brickButtonNr2Data = Constant_brickButtonNr2_UI_to_VM(context);

            List<SimpleStep> bodySteps = new List<SimpleStep>();
            VariableScope rootScope = new VariableScope(new CompositeStep(bodySteps));

            VariableDecl testVar32 = rootScope.Allocate(DataType.INT32, "i");
            VariableDecl buttonNrVar = rootScope.Allocate(DataType.INT8, "vmButtonNrVar");
            VariableDecl checkVar = rootScope.Allocate(DataType.INT8, "check");


            List<SimpleStep> body = new List<SimpleStep>();
            BackJumpScope loopTargetScope = new BackJumpScope(new CompositeStep(body));
            ForthJumpScope quitLoopTarget = new ForthJumpScope(loopTargetScope);


            List<SimpleStep> ifBranch = new List<SimpleStep>();
            // Jumping here skips the rest of the branch and continues at the increment, so an
            // unselected button is skipped.
            ForthJumpScope keepLoopingTarget = new ForthJumpScope(new CompositeStep(ifBranch));
            ifBranch.Add(new ConversionStep(testVar32, checkVar));
            // Builds the single-bit mask for index i (i = 2 gives 4); the AND with the caller's
            // mask is 0 when that button is not selected.
            ifBranch.Add(new ComputationStep(new IntConstant(1), BinOp.RL, checkVar, checkVar));
            ifBranch.Add(new ComputationStep(buttonsMaskVar, BinOp.AND, checkVar, checkVar));
            ifBranch.Add(new JumpOnComparisonStep(checkVar, Comparison.Equal, new IntConstant(0), DataType.INT8, jumpOnNaN: false, target: keepLoopingTarget));
            // The mask bit position is used as the table index; the lookup result is the button
            // number handed to the read step.
            ifBranch.Add(new ArrayLookup(brickButtonNr2Data, testVar32, buttonNrVar));
            ifBranch.Add(checkCodeGen(buttonNrVar, checkVar));
            ifBranch.Add(new JumpOnComparisonStep(checkVar, checkComparison, checkOperand, DataType.INT8, jumpOnNaN: false, target: quitLoopTarget));

            body.Add(keepLoopingTarget);
            body.Add(new ComputationStep(testVar32, BinOp.ADD, new IntConstant(1), testVar32));
            body.Add(new JumpOnComparisonStep(testVar32, Comparison.LessThanOrEqual, new IntConstant(5), DataType.INT32, jumpOnNaN: false, target: loopTargetScope));
            // Reached only when no selected button matched; the return keeps execution from
            // reaching the assignment of 1 after the loop.
            body.Add(new AssignmentStep(new IntConstant(0), readingIntVar));
            body.Add(new ReturnFromSubroutine());

            // i starts at 0, so bit 0 of the mask is tested as well.
            bodySteps.Add(new AssignmentStep(new IntConstant(0), testVar32));
            bodySteps.Add(quitLoopTarget);
            bodySteps.Add(new AssignmentStep(new IntConstant(1), readingIntVar));

            return rootScope;
        }

        /// <summary>
        /// Requests the table under a fixed ID; with GlobalConstants the initializer runs only the
        /// first time that ID is seen.
        /// </summary>
        private static VariableDecl Constant_brickButtonNr2_VM_to_UI(ISubroutineInstantiationContext context)
        {
            return context.VariableForConstant("brickButtonNr2_VM_to_UI", DataType.INT8, (variable) =>
            {
                return new CreateInitializedArray(DataType.INT8, variable, new int[] { 0, 4, 2, 5, 3, 1 });
            });
        }

        /// <summary>
        /// Indexed by mask bit position in Create_CommonCheckButtonsInMask; the result is the
        /// button number passed to the read step.
        /// </summary>
        private static VariableDecl Constant_brickButtonNr2_UI_to_VM(ISubroutineInstantiationContext context)
        {
            //VM indexing has a different order: left, up, enter, right, down, back
            // but 'enter' should still be 2.
            return context.VariableForConstant("brickButtonNr2_UI_to_VM", DataType.INT8, (variable) =>
            {
                return new CreateInitializedArray(DataType.INT8, variable, new int[] { 0, 5, 2, 4, 1, 3 });
            });
        }
    }
}
