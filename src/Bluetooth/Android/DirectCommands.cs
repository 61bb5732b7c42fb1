/*
 * Builds EV3 direct commands as symbolic bytecode, assembles them, frames them with a sequence
 * number and sends them over the brick connection. Each nested command class makes fresh global
 * and local variable scopes, appends instructions, and passes them to GetAssembledCmdBytes, which
 * returns the bytecode along with the global and local sizes. The public methods at the end hand
 * that bytecode to GetCmdBytes for framing, register the caller's reply handler under the new
 * sequence number, and then send it. Several command classes keep their sizes and result variables
 * in static fields, so code reading a reply sees the values of the latest build.
 * BrickInformationCmd and DownloadCompleteCmd build their bytes only once, when the class is first
 * used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.SymbolicBytecode;
using Bluetooth.EV3;
using System.Reflection;
using DeviceTypes;
using LEGO.WelraLor.Logger;
using EV3Programs.Compiler;

using Managers;



namespace Bluetooth.Android
{
    public static class DirectCommands
    {
        /// <summary>
        /// One logger for the whole class, named after the declaring type that reflection finds at
        /// type initialisation.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps a brick port number to the wrapper's Port object. Input ports 0–3 become the names
        /// "1"–"4", and output ports 16–19 become "A"–"D". Any other number logs a warning and
        /// returns null, as does a name the wrapper does not resolve.
        /// </summary>
        private static Port GetPort(int portNo)
        {
            string portName = null;
            if (portNo >= 0 && portNo < 4) // Input
            {
                // Input names are one-based. For example, portNo 2 gives "3".
                portName = string.Empty + (portNo + 1);
            }
            else if (portNo >= 16 && portNo < 20) // Output
            {
                // Output names count up from 'A'. For example, portNo 17 gives 'A' + 1 = 'B'.
                int lower_nameChar = 'A' + portNo - 16;
                portName = char.ConvertFromUtf32(lower_nameChar);
            }

            if (!string.IsNullOrEmpty(portName))
            {
                return EV3Wrapper.Instance.GetPortByName(portName);
            }
            logger.Warn("Found no Port object for portNo: " + portNo);
            return null;
        }

        /// <summary>
        /// Builds a single OUTPUT_CLR_COUNT instruction with fixed literals. It needs no variables,
        /// so both scopes stay empty.
        /// </summary>
        public static class ClearCountCmd
        {
            /// <summary>
            /// These hold the sizes of the latest build. ClearCount passes them as the out targets
            /// of GetCommands. Inside GetCommands, the out parameters of the same names hide these
            /// fields.
            /// </summary>
            public static int gvSize, lvSize;
            public static byte[] GetCommands(out int lvSize, out int gvSize)
            {
                GlobalVariableScope gvs = new GlobalVariableScope(null);
                LocalVariableScope lvs = new LocalVariableScope(null);
                List<Instruction> ins = new List<Instruction>();
                IntLit portNum = new IntLit(0);
                IntLit layer = new IntLit(15);
                ins.Add(new NormalInstruction(Opcode.OUTPUT_CLR_COUNT, portNum, layer));
                return GetAssembledCmdBytes(gvs, lvs, ins, out lvSize, out gvSize);
            }
        }

        /// <summary>
        /// Builds the instructions for input ports 0–3 only. A port with a gyro in angle mode is
        /// read again in its current type and mode, followed by an INPUT_WRITE to that port. Any
        /// other port that has a device connected, was not added manually, and is not a gyro in
        /// rate mode gets INPUT_DEVICE_CLR_CHANGES. Ports matching neither case get no instruction.
        /// </summary>
        public static class ClearGyroCmd
        {
            /// <summary>
            /// These hold the sizes of the latest build, which ClearGyros fills. A null build sets
            /// both to 0.
            /// </summary>
            public static int gvSize, lvSize;
            public static byte[] GetCommands(out int lvSize, out int gvSize)
            {
                GlobalVariableScope gvs = new GlobalVariableScope(null);
                LocalVariableScope lvs = new LocalVariableScope(null);
                List<Instruction> ins = new List<Instruction>();
                IntLit layer = new IntLit(0);
                // The loop index is both the literal port number and the key for GetPort. That
                // works because input ports are numbered 0–3 in both places.
                for (int i = 0; i < 4; i++)
                {
                    IntLit portNum = new IntLit(i);
                    Port port = GetPort(i);
                    bool hasGyroAngle = EV3Wrapper.Instance.PortHasGyroConnected(port, DeviceType_Gyro.MODE_MEASURE_ANGLE);
                    if (hasGyroAngle)
                    {
                        IntLit startModeByte = new IntLit(1);
                        // Each port in angle mode gets its own float global, named by index, for
                        // example "port_2_value". Every one that is allocated adds to gvSize.
                        EV3Programs.Compiler.SymbolicBytecode.VarF target = gvs.AllocFloat("port" + "_" + i + "_value");
                        // The device's own type and mode IDs are sent back, so the read does not
                        // change the port's configuration.
                        IntLit typeByte = new IntLit(port.DeviceType.TypeID);
                        IntLit modeByte = new IntLit(port.ModeID.Value);
                        ins.Add(new SubInstruction(SubOpcode.INPUT_DEVICE_READY_SI, layer, portNum, typeByte, modeByte, startModeByte, target));
                        ins.Add(new NormalInstruction(Opcode.INPUT_WRITE, layer, portNum, new IntLit(1), new IntLit(17)));
                    }
                    else if (
                        port.HasAnythingConnected
                        && !port.IsDeviceManuallyAdded
                        && !EV3Wrapper.Instance.PortHasGyroConnected(
                            port,
                            DeviceType_Gyro.MODE_MEASURE_RATE))
                    {
                        ins.Add(
                            new SubInstruction(
                            SubOpcode.INPUT_DEVICE_CLR_CHANGES,
                            layer,
                            portNum));
                    }
                }
                // When no port needed anything, no command is assembled. Null with zero sizes
                // tells ClearGyros to skip sending.
                if (ins.Count == 0)
                {
                    lvSize = 0;
                    gvSize = 0;
                    return null;
                }
                return GetAssembledCmdBytes(gvs, lvs, ins, out lvSize, out gvSize);
            }
        }

        /// <summary>
        /// Builds one command, once, that reads the low-battery state, brick name, firmware version
        /// and memory usage into globals. The Var fields let reply code locate each value inside
        /// the returned global area.
        /// </summary>
        public static class BrickInformationCmd
        {
            public static int gvSize, lvSize;
            /// <summary>
            /// These are set by the static initializer below. They describe the single build stored
            /// in BRICK_INFORMATION_COMMAND_BYTES, and that build is never redone.
            /// </summary>
            public static EV3Programs.Compiler.SymbolicBytecode.Var32 memoryTotal, memoryFree, fwVersion, brickName;
            public static EV3Programs.Compiler.SymbolicBytecode.Var8 lbat;
            /// <summary>
            /// A static field initializer, so it runs once, when the type is first accessed. Its
            /// out arguments fill the fields declared above before any caller reads them.
            /// </summary>
            public static byte[] BRICK_INFORMATION_COMMAND_BYTES = GetBrickInformationCommands(
                out lvSize,
                out gvSize,
                out brickName,
                out lbat,
                out memoryTotal,
                out memoryFree,
                out fwVersion);


            private static byte[] GetBrickInformationCommands(
                out int lvSize, 
                out int gvSize,
                out EV3Programs.Compiler.SymbolicBytecode.Var32 brickName,
                out EV3Programs.Compiler.SymbolicBytecode.Var8 lbat,
                out EV3Programs.Compiler.SymbolicBytecode.Var32 memoryTotal,
                out EV3Programs.Compiler.SymbolicBytecode.Var32 memoryFree,
                out EV3Programs.Compiler.SymbolicBytecode.Var32 fwVersion)
            {
                GlobalVariableScope gvs = new GlobalVariableScope(null);
                LocalVariableScope lvs = new LocalVariableScope(null);
                List<Instruction> ins = new List<Instruction>();
                // Only the first of the four INT32 globals for the name is returned. The three
                // allocated after it are not referenced again, so their only effect is 12 extra
                // bytes of global space after brickName.
                brickName = gvs.AllocINT32("destBrickName");

                gvs.AllocINT32("destBrickName1");
                gvs.AllocINT32("destBrickName2");
                gvs.AllocINT32("destBrickName3");

                // This works the same way as the name: fwVersion is returned, and five more INT32
                // globals, never referenced, take 20 further bytes after it.
                fwVersion = gvs.AllocINT32("destFw");

                gvs.AllocINT32("destFw1");
                gvs.AllocINT32("destFw2");
                gvs.AllocINT32("destFw3");
                gvs.AllocINT32("destFw4");
                gvs.AllocINT32("destFw5");

                memoryTotal = gvs.AllocINT32("total");
                memoryFree = gvs.AllocINT32("free");

                // This is allocated last and is the only one-byte global. Every value before it is
                // allocated as INT32.
                lbat = gvs.AllocINT8("lbat");

                ins.Add(new SubInstruction(SubOpcode.UI_READ_GET_LBATT, lbat));

                // The numeric literals passed with the name and version reads are kept exactly as
                // given. Changing them changes what the brick is asked to return.
                EV3Programs.Compiler.SymbolicBytecode.Param param = new IntLit(13);
                ins.Add(new SubInstruction(SubOpcode.COM_GET_GET_BRICKNAME, param, brickName));

                param = new IntLit(21);
                ins.Add(new SubInstruction(SubOpcode.UI_READ_GET_FW_VERS, param, fwVersion));

                ins.Add(new NormalInstruction(Opcode.MEMORY_USAGE, memoryTotal, memoryFree));
                return GetAssembledCmdBytes(gvs, lvs, ins, out lvSize, out gvSize);
            }
        }


        /// <summary>
        /// Builds one command that reads the type, mode and current value of the four input ports
        /// and the four output ports, then the brick name. It also records, per port number, which
        /// globals hold each port's results.
        /// </summary>
        public static class InputDeviceTypeAndModeCmd
        {
            public static int gvSize, lvSize;

            /// <summary>
            /// These suffixes go into global variable names through VarName, for example
            /// "Port_3_Type".
            /// </summary>
            public static readonly string TYPE = "_Type";
            public static readonly string MODE = "_Mode";
            public static readonly string VALUE = "_Value";
            public static readonly string BRICKNAME_VARNAME = "brickName";
            public static EV3Programs.Compiler.SymbolicBytecode.Var32 BrickNameVar { get; private set; }
            /// <summary>
            /// Indexed directly by port number, so only slots 0–3 and 16–19 are ever filled. Slots
            /// 4–15 keep the default struct, whose variable fields are null. Each call to
            /// GetCommands overwrites the filled slots with the variables of the newest scope.
            /// </summary>
            public static readonly PortInfoVars[] PortVars = new PortInfoVars[20];

            public static byte[] GetCommands(out int lvSize, out int gvSize)
            {
                GlobalVariableScope gvs = new GlobalVariableScope(null);
                LocalVariableScope lvs = new LocalVariableScope(null);
                List<Instruction> ins = new List<Instruction>();

                for (int i = 0; i < 4; i++)
                {
                    PortVars[i] = AddVarsAndInstructionForPort(i, gvs, ins);
                }

                for (int i = 16; i < 20; i++)
                {
                    PortVars[i] = AddVarsAndInstructionForPort(i, gvs, ins);
                }

                // Allocated after all the port globals, so the name's offset follows the eight
                // ports' data. As in BrickInformationCmd, three INT32 globals that are not
                // referenced again follow it.
                BrickNameVar = gvs.AllocINT32(BRICKNAME_VARNAME);

                gvs.AllocINT32("destBrickName1");
                gvs.AllocINT32("destBrickName2");
                gvs.AllocINT32("destBrickName3");

                EV3Programs.Compiler.SymbolicBytecode.Param param = new IntLit(13);
                ins.Add(new SubInstruction(SubOpcode.COM_GET_GET_BRICKNAME, param, BrickNameVar));

                return GetAssembledCmdBytes(gvs, lvs, ins, out lvSize, out gvSize);
            }

            /// <summary>
            /// Bundles the three globals allocated for one port: one byte each for the type and
            /// mode, and a float for the value.
            /// </summary>
            public struct PortInfoVars
            {
                public readonly EV3Programs.Compiler.SymbolicBytecode.Var8 typeVar, modeVar;
                public readonly EV3Programs.Compiler.SymbolicBytecode.VarF valueVar;

                public PortInfoVars(
                    EV3Programs.Compiler.SymbolicBytecode.Var8 typeVar,
                    EV3Programs.Compiler.SymbolicBytecode.Var8 modeVar,
                    EV3Programs.Compiler.SymbolicBytecode.VarF valueVar)
                {
                    this.typeVar = typeVar;
                    this.modeVar = modeVar;
                    this.valueVar = valueVar;
                }
            }

            /// <summary>
            /// Allocates the three globals for one port and appends two instructions. The first
            /// reads the device's type and mode. The second reads its value, leaving the type
            /// unchanged, either in a manually configured mode or with -1 for autodetection.
            /// </summary>
            private static PortInfoVars AddVarsAndInstructionForPort(
                int portNo, 
                GlobalVariableScope gvs, 
                List<Instruction> ins)
            {
                IntLit portNum = new IntLit(portNo);
                IntLit layer = new IntLit(0);
                IntLit unchanged = new IntLit(0);
                // This command tries to detect which sensor / motor is attached to the corresponding port.
                // If a device type / mode for this port is applied with ManuallySetConfiguredMode,
                // this value will be set accordingly. Otherwise, negative values will result
                // in autodetection from the connected device. 
                IntLit manuallySetConfiguredMode;

                Port port = GetPort(portNo);

                // A manual mode is used only when the port exists, is marked as manually
                // configured, has a known device type, and that type supports the mode. In every
                // other case the mode falls back to -1.
                if (port != null
                    && port.IsModeManuallyConfigured
                    && port.DeviceType != null
                    && port.DeviceType.SupportsMode((byte)port.ManuallyConfiguredModeID))
                {
                    manuallySetConfiguredMode = 
                        new IntLit(Convert.ToInt16(port.ManuallyConfiguredModeID));

                    // The configured mode is cleared once it has been put into a command. Unless
                    // it is set again, the next build of this command sends -1.
                    port.ManuallyConfiguredModeID = null;
                }
                else
                {
                    manuallySetConfiguredMode = new IntLit(-1);
                }

                IntLit readAgainTrue = new IntLit(1);
                // With one byte each for type and mode plus a float value, every port adds three
                // globals. Eight ports give 24 globals before the brick name.
                EV3Programs.Compiler.SymbolicBytecode.Var8 type = gvs.AllocINT8(VarName(portNo, TYPE));
                EV3Programs.Compiler.SymbolicBytecode.Var8 mode = gvs.AllocINT8(VarName(portNo, MODE));
                EV3Programs.Compiler.SymbolicBytecode.VarF value = gvs.AllocFloat(VarName(portNo, VALUE));

                // Commands
                ins.Add(new SubInstruction(SubOpcode.INPUT_DEVICE_GET_TYPEMODE, layer, portNum, type, mode));
                ins.Add(new SubInstruction(SubOpcode.INPUT_DEVICE_READY_SI, layer, portNum, unchanged, manuallySetConfiguredMode, readAgainTrue, value));
                return new PortInfoVars(type,
                    mode,
                    value);
            }

            /// <summary>
            /// Joins "Port_", the number and the suffix, for example VarName(17, "_Mode") gives
            /// "Port_17_Mode". A null suffix gives just "Port_17".
            /// </summary>
            private static string VarName(int portNumber, string suffix)
            {
                return "Port_" + portNumber + (suffix ?? string.Empty);
            }
        }

        public static class ProgramStartCmd
        {
            /// <summary>
            /// The user slot holds the loaded program. The debug slot is stopped alongside it
            /// before each load.
            /// </summary>
            public static readonly byte USER_SLOT = 0x01;
            public static readonly byte DEBUG_USER_SLOT = 0x04;

            /// <summary>
            /// Plain start without single-start handling. It passes null for both the single-start
            /// info and the block ID, so neither optional step in the shared builder is taken.
            /// </summary>
            public static byte[] GetCommandBytes(
                string path,
                out int lvSize,
                out int gvSize,
                out EV3Programs.Compiler.SymbolicBytecode.Var32 size,
                out EV3Programs.Compiler.SymbolicBytecode.Var32 addr)
            {
                return GetCommandBytes(
                    path,
                    null,
                    null,
                    out lvSize,
                    out gvSize,
                    out size,
                    out addr);
            }

            /// <summary>
            /// Used for the first start of a program. With non-null singleStartInfo, it also sets
            /// the single-start flag in program memory and, when startBlockID is given, starts that
            /// block's object.
            /// </summary>
            public static byte[] GetFirstSingleStartCommandBytes(
                string path,
                EV3Programs.Compiler.SingleStartInfo singleStartInfo,
                string startBlockID,
                out int lvSize,
                out int gvSize,
                out EV3Programs.Compiler.SymbolicBytecode.Var32 size,
                out EV3Programs.Compiler.SymbolicBytecode.Var32 addr)
            {
                return GetCommandBytes(
                    path,
                    singleStartInfo,
                    startBlockID,
                    out lvSize,
                    out gvSize,
                    out size,
                    out addr);
            }

            /// <summary>
            /// The emitted order matters. Stop both slots, load the image, which fills the size and
            /// address globals, start the program using those two globals, and then start objects.
            /// The size and address are passed as globals so the load can hand its results to the
            /// start within one command.
            /// </summary>
            private static byte[] GetCommandBytes(
                string path,
                EV3Programs.Compiler.SingleStartInfo singleStartInfo,
                string startBlockID,
                out int lvSize,
                out int gvSize,
                out EV3Programs.Compiler.SymbolicBytecode.Var32 size,
                out EV3Programs.Compiler.SymbolicBytecode.Var32 addr)
            {
                // The check is case-sensitive. For example, "Demo" becomes "Demo.rbf", while
                // "Demo.RBF" becomes "Demo.RBF.rbf".
                if (!path.EndsWith(".rbf"))
                {
                    path += ".rbf";
                }

                GlobalVariableScope gvs = new GlobalVariableScope(null);
                LocalVariableScope lvs = new LocalVariableScope(null);
                List<Instruction> ins = new List<Instruction>();

                size = gvs.AllocINT32("SIZE");
                addr = gvs.AllocINT32("IP");

                IntLit slot = new IntLit((int)USER_SLOT);
                IntLit debugSlot = new IntLit((int)DEBUG_USER_SLOT);
                StringLit fileName = new StringLit(path);
                // This option value is passed to PROGRAM_START, and the one below is passed to the
                // first PROGRAM_INFO_OBJ_START.
                IntLit optBreakAtStart = new IntLit(2);
                IntLit optRunInTypeTrace = new IntLit(1);

                /* The file might still be open from some previous failed download.
                 * Therefore ensure that the program is not running, and close first.
                 * If the program is not running, the closing of files is not done.
                 * Therefore have to reset the program slot explicitly.
                 * Also have to reset the debug user slot, since there is a possibility
                 * that user program, executed in normal manner, is left
                 * in debug mode. */
                ins.Add(new NormalInstruction(Opcode.PROGRAM_STOP, slot));
                ins.Add(new NormalInstruction(Opcode.PROGRAM_STOP, debugSlot));
                // Load Program
                ins.Add(new SubInstruction(SubOpcode.FILE_LOAD_IMAGE, slot, fileName, size, addr));
                // Start Program
                ins.Add(new NormalInstruction(Opcode.PROGRAM_START, slot, size, addr, optBreakAtStart));

                ins.Add(new NormalInstruction(Opcode.NOP));

                if (singleStartInfo != null)
                {
                    // The value 1 is first moved into a local variable, because MEMORY_WRITE takes
                    // its data from a variable. This is the only local allocated in this file, so
                    // only single-start builds have a non-zero lvSize from it.
                    Var32 one = lvs.AllocINT32("one");
                    ins.Add(new NormalInstruction(Opcode.MOVE8_8, new IntLit(1), one));

                    // Writes one byte from "one" into the user slot's memory, at the offset that
                    // the compiler's SingleStartInfo records for the single-start flag.
                    ins.Add(
                        new NormalInstruction(
                            Opcode.MEMORY_WRITE,
                            slot,
                            new IntLit(0),
                            new IntLit(singleStartInfo.SingleStartModeFlagOffset),
                            new IntLit(1),
                            one));
                }

                // Run with trace
                ins.Add(new SubInstruction(SubOpcode.PROGRAM_INFO_OBJ_START, slot, optRunInTypeTrace));

                // The object start is added only when both the info and a non-empty block ID are
                // present. The ID must be a key in ThreadIDsByStartBlockID, or the dictionary
                // lookup throws KeyNotFoundException before any bytes are built.
                if (singleStartInfo != null && !string.IsNullOrEmpty(startBlockID))
                {
                    int startObjID = singleStartInfo.ThreadIDsByStartBlockID[startBlockID];

                    ins.Add(new SubInstruction(SubOpcode.PROGRAM_INFO_OBJ_START, slot, new IntLit(startObjID)));
                }
                return GetAssembledCmdBytes(gvs, lvs, ins, out lvSize, out gvSize);
            }

            /// <summary>
            /// For starting another start block of a program already started by
            /// GetFirstSingleStartCommandBytes. It only sends PROGRAM_INFO_OBJ_START for that
            /// block's object in the user slot. singleStartInfo must not be null, and startBlockID
            /// must be a key in its map.
            /// </summary>
            public static byte[] GetRestSingleStartCommandBytes(
                EV3Programs.Compiler.SingleStartInfo singleStartInfo,
                string startBlockID,
                out int lvSize,
                out int gvSize)
            {
                GlobalVariableScope gvs = new GlobalVariableScope(null);
                LocalVariableScope lvs = new LocalVariableScope(null);
                List<Instruction> ins = new List<Instruction>();

                IntLit slot = new IntLit((int)USER_SLOT);


                int startObjID = singleStartInfo.ThreadIDsByStartBlockID[startBlockID];

                ins.Add(new SubInstruction(SubOpcode.PROGRAM_INFO_OBJ_START, slot, new IntLit(startObjID)));

                return GetAssembledCmdBytes(gvs, lvs, ins, out lvSize, out gvSize);
            }
        }

        /// <summary>
        /// Builds the command that reads the user program's result byte and, optionally, trace
        /// data. traceVar and programResult stay in static fields so the reply can be decoded after
        /// sending.
        /// </summary>
        public static class ProgramStatusCmd
        {
            public static int gvSize, lvSize;
            public static EV3Programs.Compiler.SymbolicBytecode.VarS traceVar;
            public static EV3Programs.Compiler.SymbolicBytecode.Var8 programResult;

            public static byte[] GetCommands(
                ExecutionHighlight.TraceInterpreter traceInterpreter,
                out int lvSize,
                out int gvSize,
                out EV3Programs.Compiler.SymbolicBytecode.Var8 programResult)
            {
                GlobalVariableScope gvs = new GlobalVariableScope(null);
                LocalVariableScope lvs = new LocalVariableScope(null);
                List<Instruction> ins = new List<Instruction>();
                // The first global allocated, so it comes before any globals the trace interpreter
                // allocates in the same scope.
                programResult = gvs.AllocINT8("prgresult");

                IntLit slot = new IntLit((int)ProgramStartCmd.USER_SLOT);
                ins.Add(new SubInstruction(SubOpcode.PROGRAM_INFO_GET_PRGRESULT, slot, programResult));

                // Appended after the result read, so the trace data's globals come after
                // prgresult. Without an interpreter only the result is read.
                traceVar = null;
                if (traceInterpreter != null)
                    traceInterpreter.EmitGatheringCommand(ins, gvs, out traceVar);
                
                return GetAssembledCmdBytes(gvs, lvs, ins, out lvSize, out gvSize);
            }
        }

        /// <summary>
        /// Built once, at type initialisation, because it takes no input. DownloadComplete reuses
        /// COMMAND_BYTES and the sizes stored beside it for every send.
        /// </summary>
        public static class DownloadCompleteCmd
        {
            public static int gvSize, lvSize;
            public static byte[] COMMAND_BYTES = GetCommands(out lvSize, out gvSize);

            private static byte[] GetCommands(out int lvSize, out int gvSize)
            {
                GlobalVariableScope gvs = new GlobalVariableScope(null);
                LocalVariableScope lvs = new LocalVariableScope(null);
                List<Instruction> ins = new List<Instruction>();
                ins.Add(new SubInstruction(SubOpcode.UI_WRITE_DOWNLOAD_END));
                return GetAssembledCmdBytes(gvs, lvs, ins, out lvSize, out gvSize);
            }
        }

        public static class BrickNameCmd
        {
            public static int gvSize, lvSize;
            public static EV3Programs.Compiler.SymbolicBytecode.Var32 brickName;

            /// <summary>
            /// Sends the name as a string literal inside the instruction, so it needs no variables.
            /// Length checks are done by SetBrickName.
            /// </summary>
            public static byte[] GetSetBrickNameCommandBytes(string brickName, out int lvSize, out int gvSize)
            {
                GlobalVariableScope gvs = new GlobalVariableScope(null);
                LocalVariableScope lvs = new LocalVariableScope(null);
                List<Instruction> ins = new List<Instruction>();


                EV3Programs.Compiler.SymbolicBytecode.Param param = new EV3Programs.Compiler.SymbolicBytecode.StringLit(brickName);
                ins.Add(new SubInstruction(SubOpcode.COM_SET_SET_BRICKNAME, param));
                return GetAssembledCmdBytes(gvs, lvs, ins, out lvSize, out gvSize);
            }
        }

        /// <summary>
        /// The assembler's out parameters come in the order global size, then local size, while
        /// this helper declares local first. Because out arguments bind by name, each size still
        /// reaches the right variable.
        /// </summary>
        private static byte[] GetAssembledCmdBytes(EV3Programs.Compiler.SymbolicBytecode.GlobalVariableScope gvs, LocalVariableScope lvs,
            List<Instruction> ins, out int lvSize, out int gvSize)
        {
            return CompilerAPI.AssembleDirectCommand(ins, gvs, lvs, out gvSize, out lvSize);
        }

        /// <summary>
        /// Wraps assembled bytecode in the framing of the Java EV3DirectCommand with a fresh
        /// sequence number. The Java constructor, like the brick's command header, takes the
        /// global size first and the local size second. Off Android there is no Java side, and the
        /// editor's simulated brick frames the command the same way.
        /// </summary>
        private static byte[] GetCmdBytes(byte[] directCommandBytecodes, int gvSize, int lvSize, out int seqNr)
        {
            // The sequence number is taken before framing, so the same value goes into the frame
            // and back to the caller, who uses it to register the reply handler.
            seqNr = Managers.AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.GetSeqNr();
            if (!PlatformHelper.isAndroidPlatform())
            {
                return EditorEV3CommServer.DirectCommand(seqNr, gvSize, lvSize, directCommandBytecodes, true);
            }
            // The constructor arguments are in the same order as the EditorEV3CommServer call
            // above, so both platforms build the frame from identical inputs.
            AndroidJavaObject ev3DirectMsgJNI = new AndroidJavaObject("com.lego.lms.ev3.comm.EV3DirectCommand",
                new object[] { seqNr, gvSize, lvSize, directCommandBytecodes, true });
            return ev3DirectMsgJNI.Call<byte[]>("getBytes");
        }

        /// <summary>
        /// Every public send method below follows the same steps. It builds or reuses bytecode,
        /// frames it, registers the handler under seqNr, and sends. Registering before SendData
        /// means the handler is already in place when the reply for seqNr comes back.
        /// </summary>
        public static void ClearCount(out int seqNr, MessageReplyHandler responseHandler)
        {
            // The sizes are written into ClearCountCmd's static fields, so they remain readable
            // after this call.
            byte[] tmp = ClearCountCmd.GetCommands(
                out ClearCountCmd.lvSize, 
                out ClearCountCmd.gvSize);

            byte[] packedCmd = GetCmdBytes(tmp, ClearCountCmd.gvSize, ClearCountCmd.lvSize, out seqNr);
            Managers.AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.RegisterReplyListener(seqNr, responseHandler);
            Managers.AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.SendData(packedCmd);
        }

        /// <summary>
        /// When no port needed a gyro or change-clear instruction, nothing is registered or sent
        /// and seqNr is -1. Callers must treat -1 as "no command issued".
        /// </summary>
        public static void ClearGyros(out int seqNr, MessageReplyHandler responseHandler)
        {
            byte[] tmp = ClearGyroCmd.GetCommands(
                out ClearGyroCmd.lvSize,
                out ClearGyroCmd.gvSize);

            if (tmp == null)
            {
                seqNr = -1;
                return;
            }

            byte[] packedCmd = GetCmdBytes(tmp, ClearGyroCmd.gvSize, ClearGyroCmd.lvSize, out seqNr);
            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .RegisterReplyListener(seqNr, responseHandler);

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .SendData(packedCmd);
        }

        /// <summary>
        /// Reuses the bytes built once in BrickInformationCmd, with a new sequence number each
        /// time. The reply's global layout always matches BrickInformationCmd's static Var fields.
        /// </summary>
        public static void BrickInformation(out int seqNr, MessageReplyHandler responseHandler)
        {
            byte[] packedCmd = GetCmdBytes(
                BrickInformationCmd.BRICK_INFORMATION_COMMAND_BYTES,
                BrickInformationCmd.gvSize,
                BrickInformationCmd.lvSize,
                out seqNr);

            Managers.AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.RegisterReplyListener(seqNr, responseHandler);
            Managers.AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.SendData(packedCmd);
        }

        /// <summary>
        /// Each call rebuilds the command, because manual port modes and connections can change.
        /// That also replaces the variables stored in PortVars and BrickNameVar.
        /// </summary>
        public static void InputDeviceTypeAndMode(out int seqNr, MessageReplyHandler responseHandler)
        {
            byte[] tmp = InputDeviceTypeAndModeCmd.GetCommands(
                out InputDeviceTypeAndModeCmd.lvSize,
                out InputDeviceTypeAndModeCmd.gvSize);

            byte[] packedCmd = GetCmdBytes(
                tmp,
                InputDeviceTypeAndModeCmd.gvSize,
                InputDeviceTypeAndModeCmd.lvSize,
                out seqNr);

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .RegisterReplyListener(seqNr, responseHandler);

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .SendData(packedCmd);
        }

        /// <summary>
        /// Always goes through the single-start builder. With null singleStartInfo, the result is
        /// the same as the plain GetCommandBytes overload.
        /// </summary>
        public static void ProgramStart(
            string path,
            out int seqNr,
            MessageReplyHandler responseHandler,
            EV3Programs.Compiler.SingleStartInfo singleStartInfo,
            string startBlockID)
        {
            // These sizes are locals here, unlike the status and clear commands that store theirs
            // in static fields. The size and address variables are not kept after framing.
            int lvSize;
            int gvSize;
            EV3Programs.Compiler.SymbolicBytecode.Var32 size;
            EV3Programs.Compiler.SymbolicBytecode.Var32 addr;
            byte[] tmp = null;

            tmp = ProgramStartCmd.GetFirstSingleStartCommandBytes(
                path,
                singleStartInfo,
                startBlockID,
                out lvSize,
                out gvSize,
                out size,
                out addr);

            byte[] packedCmd = GetCmdBytes(tmp, gvSize, lvSize, out seqNr);

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .RegisterReplyListener(seqNr, responseHandler);

            logger.Debug("---- Starting ProgramStartCmd - seqNr: " + seqNr + " ----");

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .SendData(packedCmd);
        }

        /// <summary>
        /// Starts a further start block's object in the running program. It adds no stop, load or
        /// start steps, so it relies on ProgramStart having loaded the program into the user slot.
        /// </summary>
        public static void ProgramRestStart(
            out int seqNr,
            MessageReplyHandler responseHandler,
            EV3Programs.Compiler.SingleStartInfo singleStartInfo,
            string startBlockID)
        {
            int lvSize;
            int gvSize;
            
            var directCommandBytecodes = ProgramStartCmd.GetRestSingleStartCommandBytes(
                singleStartInfo,
                startBlockID,
                out lvSize,
                out gvSize);

            byte[] packedCmd = GetCmdBytes(directCommandBytecodes, gvSize, lvSize, out seqNr);

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .RegisterReplyListener(seqNr, responseHandler);

            logger.Debug("---- Starting ProgramStartCmd - seqNr: " + seqNr + " ----");

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .SendData(packedCmd);
        }

        /// <summary>
        /// Rejects a null name, a name that is empty or whitespace only after trimming, or a
        /// trimmed name longer than 12 characters. For these it logs an error, sets seqNr to -1,
        /// and sends nothing.
        /// </summary>
        public static void SetBrickName(
            string brickName,
            out int seqNr,
            MessageReplyHandler responseHandler)
        {
            if (brickName == null || brickName.Trim().Length == 0 || brickName.Trim().Length > 12)
            {
                logger.Error("Invalid brick name '" + brickName + "' - command aborted");
                seqNr = -1;
                return;
            }

            // Only the trimmed form is sent. For example, "  Robo  " goes out as "Robo", and a
            // 13-character name is rejected above.
            brickName = brickName.Trim();

            int lvSize;
            int gvSize;
            byte[] tmp = BrickNameCmd.GetSetBrickNameCommandBytes(brickName, out lvSize, out gvSize);
            byte[] packedCmd = GetCmdBytes(tmp, gvSize, lvSize, out seqNr);

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .RegisterReplyListener(seqNr, responseHandler);

            logger.Debug("---- Starting SetBrickName '" + brickName + "' - seqNr: " + seqNr + " ----");

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .SendData(packedCmd);
        }

        /// <summary>
        /// The trace interpreter may be null, in which case only the program result is requested.
        /// The sizes, result variable and trace variable are left in ProgramStatusCmd's static
        /// fields for decoding the reply.
        /// </summary>
        public static void ProgramStatus(
            ExecutionHighlight.TraceInterpreter traceInterpreter,
            out int seqNr,
            MessageReplyHandler responseHandler)
        {
            byte[] tmp = ProgramStatusCmd.GetCommands(
                    traceInterpreter,
                    out ProgramStatusCmd.lvSize,
                    out ProgramStatusCmd.gvSize, 
                    out ProgramStatusCmd.programResult);

            byte[] packedCmd = GetCmdBytes(
                    tmp, 
                    ProgramStatusCmd.gvSize, 
                    ProgramStatusCmd.lvSize, 
                    out seqNr);

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .RegisterReplyListener(seqNr, responseHandler);

            logger.Debug("---- Starting ProgramStatusCmd - seqNr: " + seqNr + " ----");

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .SendData(packedCmd);
        }

        /// <summary>
        /// Sends the same prebuilt download-end bytes each time, and only the sequence number
        /// changes. The handler is registered under that number before sending.
        /// </summary>
        public static void DownloadComplete(out int seqNr, MessageReplyHandler responseHandler)
        {
            byte[] packedCmd = GetCmdBytes(
                DownloadCompleteCmd.COMMAND_BYTES, 
                DownloadCompleteCmd.gvSize,
                DownloadCompleteCmd.lvSize, 
                out seqNr);

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .RegisterReplyListener(seqNr, responseHandler);

            logger.Debug("---- Starting DownloadCompleteCmd - seqNr: " + seqNr + " ----");

            Managers.AppManager.Instance.BluetoothManager
                .BluetoothManagerWrapper.EV3CommServer
                .SendData(packedCmd);
        }
    }
}
