/*
 * Translates the compiler's step model into symbolic EV3 bytecode for one thread. Each step is
 * dispatched through step.Visit(this), which calls back into the matching method here, and that
 * method emits instructions through the inherited Emit helpers. Scope steps push state onto stacks
 * kept by the base context (locals, variable mappings, port mappings, trace maps, forkee lists and
 * labels), visit their body, then pop that state in reverse order, so nested steps resolve against
 * their innermost enclosing scope. Motor and sensor steps rely on an enclosing port mapping scope
 * that has already emitted the runtime port lookup into local variables. Program-wide objects such
 * as subroutine instances, forked threads, block objects, trace maps and post-initialization code
 * are created or registered through the shared program builder.
 */
using System;
using System.Collections.Generic;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Model3;
using EV3Programs.Compiler.SymbolicBytecode;
using EV3Programs.Representation;

namespace EV3Programs.Compiler.BCTranslation
{
    /// <summary>
    /// Emits into the thread builder it was constructed with, while the program builder passed
    /// alongside it is shared with other threads and holds program-wide objects.
    /// </summary>
    class TranslationVisitor : TranslationContext, StepVisitor
    {
        public TranslationVisitor(ProgramBuilder prgBuilder, ThreadBuilder threadBuilder): base(prgBuilder, threadBuilder) {
        
        }

        /// <summary>
        /// Only the sequence body is translated here; the visitor does no extra setup or teardown
        /// around a sequence.
        /// </summary>
        public void DoSequence(Sequence seq) {
            DoStep(seq.body);
        }

        public void DoSteps(List<SimpleStep> steps) {
            foreach (SimpleStep step in steps) {
                DoStep(step);
            }
        }

        /// <summary>
        /// Double dispatch: the step picks which visitor method runs, and that method may call
        /// DoStep again for nested bodies.
        /// </summary>
        public void DoStep(SimpleStep step) {
            step.Visit(this);
        }

        /// <summary>
        /// Resets the outputs first and then clears all input devices, both with the fixed literal
        /// arguments shown, so a reset leaves motors and sensors in their initial runtime state.
        /// </summary>
        public void ResetStep() {
            Emit(Opcode.OUTPUT_RESET, 
                new IntLit(0),
                new IntLit(15));
            Emit(SubOpcode.INPUT_DEVICE_CLR_ALL,
                new IntLit(-1));
        }

        // Kind of a hack, but this is the only way to combine declarative programming & the constraint to put
        // the state reset at the beginning of the ROBOT_POST_INIT.
        public void PostInitializationStep() {
            // Splices in whatever post-initialization code the program builder holds at the moment
            // this step is visited; ShadowTraceStep is one of the steps that adds instructions to
            // that code.
            Emit(prgBuilder.GetPostInitializationCode());
        }

        /// <summary>
        /// Behaves the same as DoSteps: children are visited in list order, so their instructions
        /// appear in that order.
        /// </summary>
        public void CompositeStep(List<SimpleStep> steps) {
            foreach (SimpleStep step in steps) {
                step.Visit(this);
            }
        }

        /// <summary>
        /// Picks a same-width move from the destination type and forces the source to that same
        /// type, so no conversion happens here. For example, an INT16 destination with constant 5
        /// gives MOVE16_16 with IntLit(5) and the destination. A variable source of another width
        /// fails in ExpectVariableType, and a FLOAT destination is rejected by the default case.
        /// </summary>
        public void AssignmentStep(Operand srcOp, VariableDecl destVar) {
            DataType srcType;
            Opcode opcode;
            switch (destVar.type) {
                case DataType.INT8:
                    srcType = DataType.INT8;
                    opcode = Opcode.MOVE8_8;
                    break;
                case DataType.INT16:
                    srcType = DataType.INT16;
                    opcode = Opcode.MOVE16_16;
                    break;
                case DataType.INT32:
                    srcType = DataType.INT32;
                    opcode = Opcode.MOVE32_32;
                    break;
                default:
                    throw new Common.InternalCompilerException("Unhandled operand datatype: " + destVar.type);
            }

            Emit(opcode,
                OperandToParameter(srcOp, srcType),
                FindVariable(destVar));
        }

        /// <summary>
        /// Only three conversions are accepted: INT32 to INT8, FLOAT to INT32 and INT8 to INT32.
        /// Every other pairing, including an INT16 destination and same-type copies, throws. Both
        /// sides must be variables; constants are not accepted here.
        /// </summary>
        public void ConversionStep(VariableDecl srcVar, VariableDecl destVar) {
            Opcode opcode;
            switch (destVar.type) {
                case DataType.INT8:
                    switch (srcVar.type) {
                        case DataType.INT32:
                            opcode = Opcode.MOVE32_8;
                            break;

                        default:
                            throw new Common.InternalCompilerException("Unhandled source operand datatype: " + srcVar.type);
                    }
                    break;

                case DataType.INT32:
                    switch (srcVar.type) {
                        case DataType.FLOAT:
                            opcode = Opcode.MOVEF_32;
                            break;
                        case DataType.INT8:
                            opcode = Opcode.MOVE8_32;
                            break;
                        case DataType.INT16:
                        case DataType.INT32:
                        default:
                            throw new Common.InternalCompilerException("Unhandled source operand datatype: " + srcVar.type);
                    }
                    break;
                case DataType.INT16:
                default:
                    throw new Common.InternalCompilerException("Unhandled destination datatype: " + destVar.type);
            }

            Emit(opcode,
                FindVariable(srcVar),
                FindVariable(destVar));
        }

        /// <summary>
        /// The destination type selects both the opcode family and the type that both operands are
        /// coerced to. For example, ADD with an INT32 destination emits ADD32 a, b, dest. FLOAT
        /// supports only the four arithmetic operations, so AND, OR, XOR and RL on floats throw,
        /// and INT16 destinations are not handled.
        /// </summary>
        public void ComputationStep(Operand a, BinOp operation, Operand b, VariableDecl destVar) {
            DataType type = destVar.type;
            switch (type) {
                case DataType.INT8: {
                        Opcode opcode;
                        switch (operation) {
                            case BinOp.ADD: opcode = Opcode.ADD8; break;
                            case BinOp.SUB: opcode = Opcode.SUB8; break;
                            case BinOp.MUL: opcode = Opcode.MUL8; break;
                            case BinOp.DIV: opcode = Opcode.DIV8; break;
                            case BinOp.AND: opcode = Opcode.AND8; break;
                            case BinOp.OR: opcode = Opcode.OR8; break;
                            case BinOp.XOR: opcode = Opcode.XOR8; break;
                            case BinOp.RL: opcode = Opcode.RL8; break;
                            default:
                                throw new Common.InternalCompilerException("Unhandled operation: " + operation);

                        }
                        Emit(opcode,
                            OperandToParameter(a, type),
                            OperandToParameter(b, type),
                            FindVariable(destVar));
                        break;
                    }
                case DataType.INT32: {
                        Opcode opcode;
                        switch (operation) {
                            case BinOp.ADD: opcode = Opcode.ADD32; break;
                            case BinOp.SUB: opcode = Opcode.SUB32; break;
                            case BinOp.MUL: opcode = Opcode.MUL32; break;
                            case BinOp.DIV: opcode = Opcode.DIV32; break;
                            case BinOp.AND: opcode = Opcode.AND32; break;
                            case BinOp.OR: opcode = Opcode.OR32; break;
                            case BinOp.XOR: opcode = Opcode.XOR32; break;
                            case BinOp.RL: opcode = Opcode.RL32; break;
                            default:
                                throw new Common.InternalCompilerException("Unhandled operation: " + operation);
                        }
                        Emit(opcode,
                            OperandToParameter(a, type),
                            OperandToParameter(b, type),
                            FindVariable(destVar));
                        break;
                    }
                case DataType.FLOAT: {
                        Opcode opcode;
                        switch (operation) {
                            case BinOp.ADD: opcode = Opcode.ADDF; break;
                            case BinOp.SUB: opcode = Opcode.SUBF; break;
                            case BinOp.MUL: opcode = Opcode.MULF; break;
                            case BinOp.DIV: opcode = Opcode.DIVF; break;
                            default:
                                throw new Common.InternalCompilerException("Unhandled operation: " + operation);
                        }
                        Emit(opcode,
                            OperandToParameter(a, type),
                            OperandToParameter(b, type),
                            FindVariable(destVar));
                        break;
                    }
                default:
                    throw new Common.InternalCompilerException("Unhandled operand datatype: " + destVar.type);
            }
        }

        /// <summary>
        /// FLOAT absolute value maps to a single math sub-opcode, while INT32 absolute value is
        /// built from a branch and a subtraction. Every other type or operator throws.
        /// </summary>
        public void UnOpComputationStep(UnOp operation, Operand a, VariableDecl destVar) {
            DataType type = destVar.type;
            switch (type) {
                case DataType.FLOAT: {
                        SubOpcode opcode;
                        switch (operation) {
                            case UnOp.ABS: opcode = SubOpcode.MATH_ABS; break;
                            default:
                                throw new Common.InternalCompilerException("Unhandled operation: " + operation);
                        }
                        Emit(opcode,
                            OperandToParameter(a, type),
                            FindVariable(destVar));
                        break;
                    }
                case DataType.INT32: {
                        switch (operation) {
                            case UnOp.ABS:
                                {
                                    // The sequence copies src into dest, skips to lExit if src is
                                    // not negative, and otherwise overwrites dest with 0 - src.
                                    // Tracing src = -7: the branch is not taken and SUB32 stores
                                    // 7. The subtraction reads src rather than dest, so the result
                                    // is right even when the copy is skipped.
                                    Param src = OperandToParameter(a, type);
                                    Var dest = FindVariable(destVar);
                                    Label lExit = new Label();
                                    // The copy is skipped only when the operand resolves to the
                                    // same parameter object as the destination.
                                    if (src != dest) {
                                        Emit(Opcode.MOVE32_32,
                                            src,
                                            dest);
                                    }
                                    Emit(Opcode.JR_GTEQ32,
                                        src,
                                        new IntLit(0),
                                        lExit);
                                    Emit(Opcode.SUB32,
                                        new IntLit(0),
                                        src,
                                        dest);
                                    Emit(lExit);
                                    break;
                                }
                            default:
                                throw new Common.InternalCompilerException("Unhandled operation: " + operation);
                        }
                        break;
                    }
                default:
                    throw new Common.InternalCompilerException("Unhandled operand datatype: " + destVar.type);
            }
        }

        /// <summary>
        /// A variable operand must already have exactly the expected type. An integer constant
        /// adapts to the target: it becomes a FloatLit when FLOAT is expected and an IntLit
        /// otherwise, so one constant can serve operations of any width. Any other operand kind
        /// throws.
        /// </summary>
        Param OperandToParameter(Operand operand, DataType expectedType) {
            if (operand is VariableDecl) {
                VariableDecl v = operand as VariableDecl;
                return FindVariable(ExpectVariableType(v, expectedType));
            } else if (operand is IntConstant) {
                if (expectedType == DataType.FLOAT) {
                    return new FloatLit((operand as IntConstant).value);
                } else {
                    IntConstant c = operand as IntConstant;
                    return new IntLit(c.value);
                }
            } else {
                throw new Common.InternalCompilerException("Unknown operand sort: " + operand.GetType().Name);
            }
        }

        /// <summary>
        /// Returns the same variable so the check can be chained inside a FindVariable call.
        /// </summary>
        VariableDecl ExpectVariableType(VariableDecl v, DataType expectedType) {
            if (v.type != expectedType) {
                throw new Common.InternalCompilerException("Variable not of expected type " + expectedType + " but " + v.type);
            }
            return v;
        }

        /// <summary>
        /// The target is the per-thread instance of the subroutine; TranslateSubroutine is passed
        /// along as the way to translate it. The CALL parameters are laid out as the object
        /// reference, the argument count, and then each actual argument coerced to its formal
        /// parameter's type. With two arguments, for example, paramSet has four entries. The loop
        /// indexes formalParameters by the actual argument position.
        /// </summary>
        public void CallSubroutine(InstantiatedSubroutine subroutine, Operand[] parameters) {
            SubroutineAliasObject target = prgBuilder.SubroutineInstanceForThread(subroutine, ThreadID, BytecodeTranslation.TranslateSubroutine);
            Param[] paramSet = new Param[2 + parameters.Length];
            paramSet[0] = new ObjectRef(target);
            paramSet[1] = new IntLit(parameters.Length);
            for (int i = 0; i < parameters.Length; ++i) {
                paramSet[2 + i] = OperandToParameter(parameters[i], subroutine.template.formalParameters[i].type);
            }
            Emit(Opcode.CALL,
                paramSet);
        }

        public void ReturnFromSubroutine() {
            Emit(Opcode.RETURN);
        }

        /// <summary>
        /// Each declaration gets a fresh local in a newly pushed scope and is mapped to it before
        /// the body runs. Afterwards the mappings are removed before the locals are popped, so no
        /// mapping outlives the storage it points to.
        /// </summary>
        public void VariableScope(List<VariableDecl> decls, SimpleStep body) {
            LocalVariableScope locals = PushLocals();
            foreach (VariableDecl decl in decls) {
                Var localVar = Alloc(locals, decl.type, decl.name);
                AddVariableMapping(decl, localVar);
            }

            DoStep(body);

            foreach (VariableDecl decl in decls) {
                RemoveVariableMapping(decl);
            }
            PopLocals();
        }

        /// <summary>
        /// The element type selects the create and init sub-opcodes, and FLOAT arrays are rejected.
        /// The array is created with the value count into the handle variable and then filled from
        /// index 0. For example, values {4, 7} emit create(2, handle) followed by init(handle, 0,
        /// 2, 4, 7).
        /// </summary>
        public void CreateInitializedArray(DataType type, int[] values, VariableDecl destVar) {
            SubOpcode sopCreate, sopInitialize;
            switch (type) {
                case DataType.INT8:
                    sopCreate = SubOpcode.ARRAY_CREATE8;
                    sopInitialize = SubOpcode.ARRAY_INIT8;
                    break;
                case DataType.INT16:
                    sopCreate = SubOpcode.ARRAY_CREATE16;
                    sopInitialize = SubOpcode.ARRAY_INIT16;
                    break;
                case DataType.INT32:
                    sopCreate = SubOpcode.ARRAY_CREATE32;
                    sopInitialize = SubOpcode.ARRAY_INIT32;
                    break;
                default:
                    throw new Common.InternalCompilerException("Array type not supported: " + type);
            }
            Var handle = FindVariable(destVar);
            IntLit size = new IntLit(values.Length);
            Emit(sopCreate,
                size,
                handle);
            Param[] paramSet = new Param[3 + values.Length];
            paramSet[0] = handle;
            paramSet[1] = new IntLit(0);
            paramSet[2] = size;
            for (int i = 0; i < values.Length; ++i) {
                paramSet[3 + i] = new IntLit(values[i]);
            }
            Emit(sopInitialize,
                paramSet);
        }

        /// <summary>
        /// Reads the element at the runtime index into the destination. No type checks are done
        /// here, unlike most other steps.
        /// </summary>
        public void ArrayLookup(VariableDecl handleVar, VariableDecl indexVar, VariableDecl destVar) {
            Emit(Opcode.cARRAYREAD,
                FindVariable(handleVar),
                FindVariable(indexVar),
                FindVariable(destVar));
        }

        /// <summary>
        /// Records the step id in the innermost trace map at compile time and, at runtime, adds 1
        /// to that map's trace variable each time the step executes.
        /// </summary>
        public void TraceStep(String step_id) {
            SeqTraceMap sMap = CurrentTraceMap();
            Var traceVar = sMap.GetTraceVariable();
            sMap.AddStepTraceValue(step_id);
            Emit(Opcode.ADD32,
                traceVar, new IntLit(1), traceVar);
        }

        /// <summary>
        /// The bookkeeping is the same as in TraceStep, but the increment is appended to the
        /// program's post-initialization code rather than to this thread's instruction stream.
        /// </summary>
        public void ShadowTraceStep(String step_id) {
            SeqTraceMap sMap = CurrentTraceMap();
            Var traceVar = sMap.GetTraceVariable();
            sMap.AddStepTraceValue(step_id);
            prgBuilder.EmitPostInitializationCode(
                new NormalInstruction(Opcode.ADD32, traceVar, new IntLit(1), traceVar)
            );
        }

        /// <summary>
        /// Loops until the trace variable becomes nonzero, executing YIELD on each failed check so
        /// other threads can run while this one waits.
        /// </summary>
        public void WaitForTraceNonZeroStep() {
            SeqTraceMap sMap = CurrentTraceMap();
            Var traceVar = sMap.GetTraceVariable();
            Label lExit = new Label();
            Label lRetry = new Label();
            Emit(lRetry);
            Emit(Opcode.JR_NEQ32, traceVar, new IntLit(0), lExit);
            Emit(Opcode.YIELD);
            Emit(Opcode.JR, lRetry);
            Emit(lExit);
        }

        /// <summary>
        /// Creates a new trace map in the program builder and makes it current only while the body
        /// is translated, so trace steps inside register with it. The map is frozen after the body
        /// has added all its step values, and only then is its skip amount read and added to the
        /// trace variable at runtime.
        /// </summary>
        public void TracingScope(SimpleStep body) {
            SeqTraceMap sMap = prgBuilder.AddSeqTraceMap();
            PushTraceMap(sMap);
            DoStep(body);
            PopTraceMap();
            sMap.Freeze();
            Var traceVar = sMap.GetTraceVariable();
            Emit(Opcode.ADD32, traceVar, new IntLit(sMap.GetSkipAmount()), traceVar);
        }

        /// <summary>
        /// ForkStep adds each thread it forks to the innermost forkee list. After the body, this
        /// scope joins those threads in fork order, so execution continues only when all of them
        /// have finished.
        /// </summary>
        public void ForkJoinScope(SimpleStep body) {
            List<ThreadObject> forkees = new List<ThreadObject>();
            PushForkeeList(forkees);
            DoStep(body);
            PopForkeeList();
            foreach (ThreadObject thr in forkees) {
                Emit(Opcode.JOIN,
                    new ObjectRef(thr));
            }
        }

        /// <summary>
        /// A list is still pushed so ForkStep has somewhere to record its threads, but the list is
        /// dropped without emitting any JOIN.
        /// </summary>
        public void ForkOnlyScope(SimpleStep body) {
            List<ThreadObject> forkees = new List<ThreadObject>();
            PushForkeeList(forkees);
            DoStep(body);
            PopForkeeList();
            // nothing to JOIN in fork-only mode
        }

        /// <summary>
        /// The forked sequence is translated as a separate thread object in the program builder,
        /// and this thread only emits the FORK. The thread is added to the innermost forkee list so
        /// an enclosing join scope can wait for it. It is registered under forkID only when an id
        /// is given.
        /// </summary>
        public void ForkStep(Sequence forkeeSeq, string forkID) {
            ThreadObject forkeeThread = BytecodeTranslation.DoThread(forkeeSeq, prgBuilder);
            Emit(Opcode.FORK,
                new ObjectRef(forkeeThread));
            CurrentForkeeList().Add(forkeeThread);
            if (forkID != null) {
                prgBuilder.RegisterThread(forkID, forkeeThread);
            }
        }

        /// <summary>
        /// FindOrCreateBlockObject is used on both the trigger side and the wait side, so both
        /// resolve to one shared block object for the same sync object, whichever side is
        /// translated first.
        /// </summary>
        public void SyncTriggerStep(SyncObject syncee) {
            BlockObject block = prgBuilder.FindOrCreateBlockObject(syncee);
            Emit(Opcode.TRIGGER,
                new ObjectRef(block));
        }

        /// <summary>
        /// The wait is a JOIN on the same block object that SyncTriggerStep triggers.
        /// </summary>
        public void SyncWaitStep(SyncObject syncee) {
            BlockObject block = prgBuilder.FindOrCreateBlockObject(syncee);
            Emit(Opcode.JOIN,
                new ObjectRef(block));
        }

        // ------------------
        // SENSOR OPERATIONS
        // ------------------

        public void OutputPortMappingScope(OutputPort port1, OutputPort? port2, SimpleStep body) {
            // Allocates three INT8 locals and emits a runtime lookup that fills in layer, bit
            // field and inversion flag for one motor port or for a pair of them; port2 is null for
            // a single port. Motor steps in the body find these variables through the pushed
            // mapping. The mapping is popped before the locals, mirroring the order in which they
            // were pushed.
            LocalVariableScope locals = PushLocals();
            Var layerVar = locals.AllocINT8("port_layer");
            Var bitsVar = locals.AllocINT8("port_bits");
            Var invVar = locals.AllocINT8("port_inv");
            PushOutputPortMapping(new OutputPortMapping(port1, port2, layerVar, bitsVar, invVar));

            Emit(Opcode.GET_OUTPUT_PORT_BIT_FIELD,
                new IntLit(PortUtil.PortSpecFor(port1, port2)),
                layerVar, bitsVar, invVar);
            body.Visit(this);

            PopOutputPortMapping();
            PopLocals();
        }

        /// <summary>
        /// Works like the output mapping scope but fills only the layer and the port number. Sensor
        /// reads in the body use those two variables through the pushed mapping.
        /// </summary>
        public void InputPortMappingScope(InputPort port, SimpleStep body) {
            LocalVariableScope locals = PushLocals();
            Var layerVar = locals.AllocINT8("port_layer");
            Var bitsVar = locals.AllocINT8("port_bits");
            PushInputPortMapping(new InputPortMapping(port, layerVar, bitsVar));

            Emit(Opcode.GET_INPUT_PORT_NUMBER,
                new IntLit(PortUtil.PortSpecFor(port)),
                layerVar, bitsVar);
            body.Visit(this);

            PopInputPortMapping();
            PopLocals();
        }

        /// <summary>
        /// The power is truncated toward zero by the sbyte cast, so 75.9 becomes 75. The speed is
        /// set before the start command, so the motor starts at that speed.
        /// </summary>
        public void SetOutputOn(OutputPort port, double power) {
            OutputPortMapping m = FindOutputPortMapping(port);
            Emit(Opcode.OUTPUT_SET_MAIN_SPEED,
                m.layerVar, m.bitfieldVar, new IntLit((sbyte)power));
            Emit(Opcode.OUTPUT_START_MAIN,
                m.layerVar, m.bitfieldVar);
        }

        /// <summary>
        /// The brake flag is passed to the stop command as 1 or 0.
        /// </summary>
        public void SetOutputOff(OutputPort port, bool brake) {
            OutputPortMapping m = FindOutputPortMapping(port);
            Emit(Opcode.OUTPUT_STOP_MAIN,
                m.layerVar, m.bitfieldVar,
                new IntLit(brake ? 1 : 0));
        }

        /// <summary>
        /// The duration is rounded to whole milliseconds, and if it comes out at zero or less,
        /// nothing is emitted. For example, 0.0004 s rounds to 0 ms and the step disappears.
        /// </summary>
        public void SetOutputTimeSpeed(OutputPort port, double power, double seconds, bool brake) {
            int ms = (int)Math.Round(1000 * seconds);
            if (ms <= 0) {
                return;
            }
            OutputPortMapping m = FindOutputPortMapping(port);
            Emit(Opcode.SET_OUTPUT_TIME,
                m.layerVar, m.bitfieldVar,
                new IntLit((sbyte)(power)),
                new IntLit(0), // speedSteps, needed for built-in ease-in + ease-out, not exposed in GUI
                new IntLit(ms),
                new IntLit(0), // rampDownSteps, needed for built-in ease-in + ease-out, not exposed in GUI (!!ensure > 0)
                new IntLit(brake ? 1 : 0));
        }

        /// <summary>
        /// A negative degree count is turned into a positive step count with the power sign
        /// flipped; for example, -90 degrees at power 50 becomes 90 degrees at power -50. Braking
        /// is dropped when power is zero, and degrees are rounded to whole numbers.
        /// </summary>
        public void SetOutputDegreesSpeed(OutputPort port, double power, double degrees, bool brake) {
            OutputPortMapping m = FindOutputPortMapping(port);
            if (degrees < 0) {
                degrees = -degrees;
                power = -power;
            }
            brake = brake && power != 0;
            Emit(Opcode.SET_OUTPUT_STEP,
                m.layerVar, m.bitfieldVar,
                new IntLit((sbyte)(power)),
                new IntLit(0), // speedSteps, needed for built-in ease-in + ease-out, not exposed in GUI
                new IntLit((int)Math.Round(degrees)),
                new IntLit(0), // rampDownSteps, needed for built-in ease-in + ease-out, not exposed in GUI (!!ensure > 0)
                new IntLit(brake ? 1 : 0));
        }

        /// <summary>
        /// Waits on the layer and bit field taken from the mapping scope, so it covers exactly the
        /// ports that the scope resolved.
        /// </summary>
        public void WaitForOutputIdle(OutputPort port) {
            OutputPortMapping m = FindOutputPortMapping(port);
            Emit(Opcode.OUTPUT_READY,
                m.layerVar, m.bitfieldVar);
        }

        /// <summary>
        /// An unlimited run is expressed as a timed sync with 0 milliseconds and braking requested;
        /// the shared helper clears the brake when power is zero.
        /// </summary>
        public void SetSyncedOutputsOn(OutputPort port1, OutputPort port2, double power, double differenceRatio) {
            SetSyncedOutputs_TimeOrUnlimited(port1, port2, power, differenceRatio, 0, true);
        }

        public void SetSyncedOutputsOff(OutputPort port1, OutputPort port2, bool brake) {
            OutputPortMapping m = FindOutputPortMapping(port1, port2);
            Emit(Opcode.OUTPUT_STOP_MAIN,
                m.layerVar, m.bitfieldVar,
                new IntLit(brake ? 1 : 0));
        }

        /// <summary>
        /// The turn ratio is built at runtime in a temporary 16-bit local: SELECT16 picks -1 or 1
        /// according to the pair's inversion flag, and MUL16 multiplies that by the rounded ratio,
        /// giving ±50 for a ratio of 50. Degrees are normalised as in the single-motor degree step.
        /// </summary>
        public void SetSyncedOutputsDegreesSpeed(OutputPort port1, OutputPort port2, double power, double differenceRatio, double degrees, bool brake) {
            OutputPortMapping m = FindOutputPortMapping(port1, port2);
            if (degrees < 0) {
                degrees = -degrees;
                power = -power;
            }
            brake = brake && power != 0;
            LocalVariableScope locals = PushLocals();
            Var16 diffRatioVar = locals.AllocINT16("diffRatio");
            Emit(Opcode.SELECT16,
                m.invertedVar, new IntLit(-1), new IntLit(1),
                diffRatioVar);
            Emit(Opcode.MUL16,
                new IntLit((int)Math.Round(differenceRatio)), diffRatioVar, diffRatioVar);
            Emit(Opcode.SET_OUTPUT_SYNC_STEP,
                m.layerVar, m.bitfieldVar,
                new IntLit((sbyte)(power)),
                diffRatioVar, new IntLit((int)Math.Round(degrees)),
                new IntLit(brake ? 1 : 0));
            PopLocals();
        }

        /// <summary>
        /// Same millisecond rounding and zero-or-less skip as the single-motor timed step.
        /// </summary>
        public void SetSyncedOutputsTimeSpeed(OutputPort port1, OutputPort port2, double power, double differenceRatio, double seconds, bool brake) {
            int ms = (int)Math.Round(1000 * seconds);
            if (ms <= 0) {
                return;
            }
            SetSyncedOutputs_TimeOrUnlimited(port1, port2, power, differenceRatio, ms, brake);
        }

        /// <summary>
        /// Computes the ratio the same way as the degree variant but does not touch the sign of
        /// power. millis is passed through unchanged, which is how SetSyncedOutputsOn requests 0.
        /// </summary>
        public void SetSyncedOutputs_TimeOrUnlimited(OutputPort port1, OutputPort port2, double power, double differenceRatio, int millis, bool brake) {
            OutputPortMapping m = FindOutputPortMapping(port1, port2);
            brake = brake && power != 0;
            LocalVariableScope locals = PushLocals();
            Var16 diffRatioVar = locals.AllocINT16("diffRation");
            Emit(Opcode.SELECT16, m.invertedVar, new IntLit(-1), new IntLit(1), diffRatioVar);
            Emit(Opcode.MUL16, new IntLit((int)Math.Round(differenceRatio)), diffRatioVar, diffRatioVar);
            Emit(Opcode.SET_OUTPUT_SYNC_TIME,
                m.layerVar, m.bitfieldVar,
                new IntLit((sbyte)(power)),
                diffRatioVar, new IntLit(millis),
                new IntLit(brake ? 1 : 0));
            PopLocals();
        }

        /// <summary>
        /// Waits on the combined bit field that the mapping scope resolved for both ports.
        /// </summary>
        public void WaitForOutputsIdle(OutputPort port1, OutputPort port2) {
            OutputPortMapping m = FindOutputPortMapping(port1, port2);
            Emit(Opcode.OUTPUT_READY,
                m.layerVar, m.bitfieldVar);
        }

        /// <summary>
        /// Requires an enclosing input mapping scope for the port and always passes a device type
        /// of 0.
        /// </summary>
        public void ReadSensor(InputPort port, SensorReader sensor, VariableDecl destVar) {
            InputPortMapping m = FindInputPortMapping(port);
            Var destVarTarget = FindVariable(destVar);
            ReadSensorCommon(
                sensor.readingMethod,
                m.layerVar, m.portNrVar,
                /* deviceType = */ 0, sensor.deviceMode,
                sensor.outputIndex, sensor.nanIndex,
                destVarTarget
            );
        }

        /// <summary>
        /// Needs no mapping scope: it resolves the port into its own locals and adds 16 to the
        /// fetched port number before reading. The destination is resolved before the new locals
        /// scope is pushed.
        /// </summary>
        public void ReadOutputSensor(OutputPort port, SensorReader sensor, VariableDecl destVar) {
            Var destVarTarget = FindVariable(destVar);
            LocalVariableScope locals = PushLocals();
            Var layerVar = locals.AllocINT8("port_layer");
            Var portNrVar = locals.AllocINT8("port_bits");
            Emit(Opcode.GET_INPUT_PORT_NUMBER,
                new IntLit(PortUtil.PortSpecFor(port, null)),
                layerVar, portNrVar);
            Emit(Opcode.ADD8,
                    portNrVar, new IntLit(16), portNrVar);
            ReadSensorCommon(
                sensor.readingMethod,
                layerVar, portNrVar,
                /* deviceType = */ 0, sensor.deviceMode,
                sensor.outputIndex, sensor.nanIndex,
                destVarTarget
            );
            PopLocals();
        }

        /// <summary>
        /// Checks that the destination type matches the reading method and that NaN propagation is
        /// used only with FLOAT. It then builds one device-ready call that returns numOutputValues
        /// readings: layer, port, device type, mode and count, followed by one variable per reading
        /// slot.
        /// </summary>
        void ReadSensorCommon(SensorReadingMethod readingMethod,
            Var layerVar, Var portNrVar,
            int deviceType, int deviceMode,
            int outputIndex, int nanIndex,
            Var destVar) {

            if (destVar.type != SensorReader.DataTypeForReadingMethod(readingMethod)) {
                throw new Common.InternalCompilerException("Sensor datatype does not match reading method: " + destVar.type);
            }
            if (nanIndex >= 0 && destVar.type != DataType.FLOAT) {
                throw new Common.InternalCompilerException("Sensor datatype can't be used with NaN controller: " + destVar.type);
            }

            SubOpcode sopReady;
            switch (readingMethod) {
                case SensorReadingMethod.SI:
                    sopReady = SubOpcode.INPUT_DEVICE_READY_SI;
                    break;
                case SensorReadingMethod.PCT:
                    sopReady = SubOpcode.INPUT_DEVICE_READY_PCT;
                    break;
                default:
                    throw new Common.InternalCompilerException("Invalid SensorReadingMethod:" + readingMethod);
            }

            // The call must return enough values to reach the higher of the two wanted indices.
            // For example, outputIndex 2 and nanIndex -1 gives 3.
            int numOutputValues = 1 + Math.Max(outputIndex, nanIndex);
            Param[] paramSet = new Param[5 + numOutputValues];
            int i = 0;
            paramSet[i++] = layerVar;
            paramSet[i++] = portNrVar;
            paramSet[i++] = new IntLit(deviceType);
            paramSet[i++] = new IntLit(deviceMode);
            paramSet[i++] = new IntLit(numOutputValues);

            bool undoScope;
            Var nanController;
            // With a single slot the destination is passed directly and no scope is pushed.
            // Otherwise slots are filled in a temporary scope: the output slot gets the
            // destination, the NaN slot gets a controller variable, and every other slot shares
            // one lazily allocated padding variable. For example, outputIndex 2 and nanIndex 0
            // give controller, padding, destination.
            if (numOutputValues == 1) {
                undoScope = false;
                nanController = null;
                paramSet[i++] = destVar;
            } else {
                LocalVariableScope locals = PushLocals();
                undoScope = true;
                nanController = nanIndex < 0 ? null : locals.Alloc(destVar.type, "nan_controller");
                Var padding = null;
                for (int x = 0; x < numOutputValues; ++x) {
                    Var varAtX;
                    if (x == outputIndex) {
                        varAtX = destVar;
                    } else if (x == nanIndex) {
                        varAtX = nanController;
                    } else  {
                        if (padding == null) {
                            padding = locals.Alloc(destVar.type, "skipped_reading");
                        }
                        varAtX = padding;
                    }
                    paramSet[i++] = varAtX;
                }
            }

            Emit(sopReady, paramSet);

            // Runs after the read, so the controller already holds the reading it was meant to
            // capture.
            if (nanController != null) {
                PropagateNanFromTo(nanController, destVar);
            }

            if (undoScope) {
                PopLocals();
            }
        }

        /// <summary>
        /// Under IEEE 754 arithmetic, x - x is 0 for a finite x and NaN when x is NaN or infinite.
        /// Adding that result to the destination therefore leaves it unchanged or makes it NaN,
        /// which carries an invalid controller reading into the destination.
        /// </summary>
        void PropagateNanFromTo(Var nanControllerVar, Var destVar) {
            Emit(Opcode.SUBF,
                nanControllerVar, nanControllerVar, nanControllerVar);
            Emit(Opcode.ADDF,
                destVar, nanControllerVar, destVar);
        }

        /// <summary>
        /// The destination must be INT8 and is set to whether the change count read from the device
        /// is nonzero. The changes are cleared only when that flag is true, and the branch skips
        /// the clear otherwise.
        /// </summary>
        public void GetAndClearChanges(InputPort port, VariableDecl destVar) {
            if (destVar.type != DataType.INT8) {
                throw new Common.InternalCompilerException("INV:GACG");
            }

            InputPortMapping m = FindInputPortMapping(port);
            LocalVariableScope locals = PushLocals();
            Var destVarTarget = FindVariable(destVar);
            Var changeCount = locals.Alloc(DataType.FLOAT, "change_count");
            Emit(SubOpcode.INPUT_DEVICE_GET_CHANGES,
                m.layerVar, m.portNrVar,
                changeCount);
            Emit(Opcode.CP_NEQF,
                changeCount, new FloatLit(0),
                destVarTarget);
            Label lSkipClear = new Label();
            Emit(Opcode.JR_FALSE,
                destVarTarget,
                lSkipClear);
            Emit(SubOpcode.INPUT_DEVICE_CLR_CHANGES,
                m.layerVar, m.portNrVar);
            Emit(lSkipClear);
            PopLocals();
        }
    
        // ---------------------
        // BUTTON OPERATIONS
        // ---------------------

        public void ReadButtonPressed(Operand buttonNr, VariableDecl destVar) {
            // The button number is coerced to INT8, so a constant becomes an IntLit and a variable
            // must be INT8.
            Emit(SubOpcode.UI_READ_BUTTON,
                OperandToParameter(buttonNr, DataType.INT8),
                FindVariable(destVar));
        }

        public void ReadButtonBumped(Operand buttonNr, VariableDecl destVar) {
            Emit(SubOpcode.UI_READ_BUTTON_BUMPED,
                OperandToParameter(buttonNr, DataType.INT8),
                FindVariable(destVar));
        }

        // ---------------------
        // SOUND OPERATIONS
        // ---------------------

        public void PlayToneForDuration(Operand freqOp, float volume, float seconds) {
            // Unlike the motor steps, volume and duration are truncated, not rounded; for example,
            // 0.2505 s gives 250 ms. The frequency operand is coerced to INT16.
            int volumeInt = (int)volume;
            int millis = (int)(1000d * seconds);
            Emit(SubOpcode.SOUND_TONE,
                new IntLit(volumeInt),
                OperandToParameter(freqOp, DataType.INT16),
                new IntLit(millis)
            );
        }

        /// <summary>
        /// Reuses the tone command with a duration of 0, which is what distinguishes the indefinite
        /// form from the timed one.
        /// </summary>
        public void PlayToneIndefinitely(Operand freqOp, float volume) {
            int volumeInt = (int)volume;
            Emit(SubOpcode.SOUND_TONE,
                new IntLit(volumeInt),
                OperandToParameter(freqOp, DataType.INT16),
                new IntLit(0)
            );
        }

        /// <summary>
        /// The repeat flag picks the looping play sub-opcode over the single play, and the file
        /// name is registered as a sound asset after the play command.
        /// </summary>
        public void PlaySoundFile(string fileName, float volume, bool repeat) {
            int volumeInt = (int)volume;
            SubOpcode opc = repeat ? SubOpcode.SOUND_REPEAT : SubOpcode.SOUND_PLAY;
            Emit(
                opc,
                new IntLit(volumeInt),
                new StringLit(fileName)
            );
            RegisterAsset(Common.AssetType.Sound, fileName);
        }

        public void WaitForSoundDone() {
            Emit(Opcode.SOUND_READY);
        }

        /// <summary>
        /// The destination must be an INT16 variable; the note name is passed as a string literal.
        /// </summary>
        public void ConvertNoteToFrequency(string noteName, VariableDecl destVar) {
            Emit(Opcode.cNOTE_TO_FREQ,
                new StringLit(noteName),
                FindVariable(ExpectVariableType(destVar, DataType.INT16)));
        }

        public void StopSound() {
            Emit(SubOpcode.SOUND_STOP);
        }

        /// <summary>
        /// For example, with color value 1 and pattern value 2 the id is 1 + 3 * 2 = 7.
        /// </summary>
        public void SetBrickLightPattern(BrickLEDColor color, BrickLEDPattern pattern) {
            int paId;
            if (color == BrickLEDColor.BLACK) {
                paId = 0;
            } else {
                // Colors are numbered within a pattern and patterns step by 3. Black (off) overrides any
                // pattern and yields 0.
                paId = (int)color + 3 * (int)pattern;
            }
            Emit(SubOpcode.UI_SET_LED,
                new IntLit(paId)
            );
        }

        /// <summary>
        /// The top line is disabled first and the screen is cleaned afterwards.
        /// </summary>
        public void ClearDisplay() {
            Emit(SubOpcode.UI_DRAW_TOPLINE,
                new IntLit(0)); // disable top line
            Emit(SubOpcode.UI_DRAW_CLEAN);
        }

        /// <summary>
        /// The draw steps only emit draw commands; this separate update command is what the program
        /// uses to show their results.
        /// </summary>
        public void UpdateDisplay() {
            Emit(SubOpcode.UI_DRAW_UPDATE);
        }

        /// <summary>
        /// The font enum value is passed through unchanged.
        /// </summary>
        public void SelectFont(FontID font) {
            Emit(SubOpcode.UI_DRAW_SELECT_FONT,
                new IntLit((int)font)
            );
        }

        /// <summary>
        /// Every draw step maps reverse to color id 0 and normal drawing to 1.
        /// </summary>
        public void DrawText(string text, int x, int y, bool reverse) {
            int colorId = reverse ? 0 : 1;
            Emit(SubOpcode.UI_DRAW_TEXT,
                new IntLit(colorId),
                new IntLit(x),
                new IntLit(y),
                new StringLit(text)
            );
        }

        public void DrawImage(string fileName, int x, int y, bool reverse) {
            int colorId = reverse ? 0 : 1;
            Emit(SubOpcode.UI_DRAW_IMAGE,
                new IntLit(colorId),
                new IntLit(x),
                new IntLit(y),
                new StringLit(fileName)
            );
            // The file name is registered as an image asset after the draw command.
            RegisterAsset(Common.AssetType.Image, fileName);
        }

        public void DrawPoint(int x, int y, bool reverse) {
            int colorId = reverse ? 0 : 1;
            Emit(SubOpcode.UI_DRAW_PIXEL,
                new IntLit(colorId),
                new IntLit(x),
                new IntLit(y)
            );
        }

        public void DrawLine(int x1, int y1, int x2, int y2, bool reverse) {
            int colorId = reverse ? 0 : 1;
            Emit(SubOpcode.UI_DRAW_LINE,
                new IntLit(colorId),
                new IntLit(x1),
                new IntLit(y1),
                new IntLit(x2),
                new IntLit(y2)
            );
        }

        public void DrawRectangle(int x, int y, int w, int h, bool fill, bool reverse) {
            int colorId = reverse ? 0 : 1;
            // The fill flag only selects between the filled and outline sub-opcodes; the arguments
            // are identical.
            SubOpcode draw = fill ? SubOpcode.UI_DRAW_FILLRECT : SubOpcode.UI_DRAW_RECT;
            Emit(draw,
                new IntLit(colorId),
                new IntLit(x),
                new IntLit(y),
                new IntLit(w),
                new IntLit(h)
            );
        }

        public void DrawCircle(int x, int y, int r, bool fill, bool reverse) {
            int colorId = reverse ? 0 : 1;
            // The fill flag only selects between the filled and outline circle sub-opcodes.
            SubOpcode draw = fill ? SubOpcode.UI_DRAW_FILLCIRCLE : SubOpcode.UI_DRAW_CIRCLE;
            Emit(draw,
                new IntLit(colorId),
                new IntLit(x),
                new IntLit(y),
                new IntLit(r)
            );
        }

        // ----------------------
        // FLOW CONTROL AND CONCURRENCY
        // ----------------------

        public void TimerWaitStep(double seconds) {
            // The timer variable is allocated in the current locals scope rather than a newly
            // pushed one, so it lives as long as the enclosing scope. The wait is started and then
            // blocked on with TIMER_READY. The milliseconds are rounded, and unlike the motor
            // steps there is no skip for zero or less.
            Var tvar = CurrentLocals().AllocINT32("timer");
            int ms = (int)Math.Round(1000 * seconds);

            Emit(Opcode.TIMER_WAIT,
                new IntLit(ms), tvar);
            Emit(Opcode.TIMER_READY, tvar);
        }

        public void YieldStep() {
            Emit(Opcode.YIELD);
        }

        /// <summary>
        /// TIMER_READ writes the timer value into the variable mapped to timerVar.
        /// </summary>
        public void ReadTimerStep(VariableDecl timerVar) {
            Var tvar = FindVariable(timerVar);
            Emit(Opcode.TIMER_READ, tvar);
        }

        /// <summary>
        /// The target label comes from the enclosing back or forth jump scope that registered it.
        /// </summary>
        public void UnconditionalJumpStep(LabelingScope jumpTarget) {
            Emit(Opcode.JR,
                FindLabel(jumpTarget));
        }

        /// <summary>
        /// Without jumpOnNaN, the branch is taken only when the comparison holds. With it, the
        /// inverted comparison skips over an unconditional jump, so the target is taken whenever
        /// the inverted test fails, including when it fails because an operand is NaN, as IEEE
        /// comparisons do. Both operands are coerced to the given datatype.
        /// </summary>
        public void JumpOnComparisonStep(Operand a, Comparison relation, Operand b, DataType datatype, Boolean jumpOnNaN, LabelingScope target) {
            if (jumpOnNaN) {
                Label lAfter = new Label();
                Comparison rRel = RepresentationUtil.Invert(relation);
                Opcode ropc = BranchOpcode(rRel, datatype);
                Emit(ropc,
                    OperandToParameter(a, datatype),
                    OperandToParameter(b, datatype),
                    lAfter);
                Emit(Opcode.JR,
                    FindLabel(target));
                Emit(lAfter);
            } else {
                Opcode opc = BranchOpcode(relation, datatype);
                Emit(opc,
                    OperandToParameter(a, datatype),
                    OperandToParameter(b, datatype),
                    FindLabel(target));
            }
        }

        /// <summary>
        /// Picks the INT8 branch opcode for the relation and then offsets it by the type. This
        /// relies on the INT8, INT16, INT32 and FLOAT variants of each comparison being consecutive
        /// in the Opcode enum in that order. For example, GreaterThan on FLOAT yields JR_GT8 + 3.
        /// </summary>
        private static Opcode BranchOpcode(Comparison relation, DataType type) {
            Opcode baseOpc;
            switch (relation) {
                case Comparison.Equal: baseOpc = Opcode.JR_EQ8; break;
                case Comparison.NotEqual: baseOpc = Opcode.JR_NEQ8; break;
                case Comparison.GreaterThan: baseOpc = Opcode.JR_GT8; break;
                case Comparison.GreaterThanOrEqual: baseOpc = Opcode.JR_GTEQ8; break;
                case Comparison.LessThan: baseOpc = Opcode.JR_LT8; break;
                case Comparison.LessThanOrEqual: baseOpc = Opcode.JR_LTEQ8; break;
                default:
                    throw new Common.InternalCompilerException("Invalid relation: " + relation);
            }
            int typeDiff;
            switch (type) {
                case DataType.INT8: typeDiff = 0; break;
                case DataType.INT16: typeDiff = 1; break;
                case DataType.INT32: typeDiff = 2; break;
                case DataType.FLOAT: typeDiff = 3; break;
                default:
                    throw new Common.InternalCompilerException("Invalid type: " + type);
            }
            return baseOpc + typeDiff;
        }

        /// <summary>
        /// The label is emitted before the body, so jumps to this scope go back to its start. A
        /// null trace map is current while the body is translated, so trace steps inside do not
        /// register with the enclosing map.
        /// </summary>
        public void BackJumpScope(BackJumpScope jumpScope) {
            Label lScope = new Label();
            PushLabel(jumpScope, lScope);
            Emit(lScope);
            PushNullTraceMap();
            jumpScope.body.Visit(this);
            PopTraceMap();
            PopLabel(jumpScope);
        }

        /// <summary>
        /// The label is emitted after the body, so jumps to this scope leave it forward. The null
        /// trace map is pushed around the body as in BackJumpScope.
        /// </summary>
        public void ForthJumpScope(ForthJumpScope jumpScope) {
            Label lScope = new Label();
            PushLabel(jumpScope, lScope);
            PushNullTraceMap();
            jumpScope.body.Visit(this);
            PopTraceMap();
            Emit(lScope);
            PopLabel(jumpScope);
        }
    }
}
