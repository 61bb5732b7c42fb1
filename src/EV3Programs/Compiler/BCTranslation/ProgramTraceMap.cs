using System;
using System.Collections.Generic;
using System.Linq;
using EV3Programs.Compiler.SymbolicBytecode;
using EV3Programs.Compiler.BCTranslation;

namespace EV3Programs.Compiler.BCTranslation
{
    /// <summary>
    /// This document contains the bytecode translation-time version of the traceing metadata:
    /// Contains SeqTraceMaps (where a single trace variable is alloacted to each SeqTraceMaps).
    /// </summary>

    internal class ProgramTraceMap : ProgramTraceInfoBuilder
    {
        public readonly List<SeqTraceMap> seqTraceMaps = new List<SeqTraceMap>();
        private int nr = 0;
        private GlobalVariableScope traceVariableScope;

        public ProgramTraceMap(GlobalVariableScope traceVariableScope)
        {
            this.traceVariableScope = traceVariableScope;
        }

        public SeqTraceMap AddSeqTraceMap()
        {
            // Numbers run from 0 in creation order and give each trace variable a unique name,
            // such as trace_0 or trace_1.
            int traceMapNr = nr++;
            Var traceVar = traceVariableScope.AllocINT32("trace_" + traceMapNr);
            SeqTraceMap traceMap = new SeqTraceMap(traceVar);
            this.seqTraceMaps.Add(traceMap);
            return traceMap;
        }

        public ProgramTraceInfo BuildTraceInfo()
        {
            List<TraceVarInfo> varInfos = new List<TraceVarInfo>();
            foreach (SeqTraceMap traceMap in seqTraceMaps)
            {
                // Step values start at 1, so index 0 stays null. For example, 3 steps give an
                // array of 4 elements.
                string[] stepList = new string[1 + traceMap.MaxNrUsed];
                foreach (KeyValuePair<int, string> kv in traceMap.stepValueMap)
                {
                    stepList[kv.Key] = kv.Value;
                }
                TraceVarInterpretation interpretation = new TraceVarInterpretation(stepList, traceMap.GetStepIDBitCount());
                varInfos.Add(new TraceVarInfo(traceMap.traceVar.address.GetAddress(), interpretation));
            }
            return new ProgramTraceInfo(varInfos);
        }
    }

    /// <summary>
    /// A SeqTraceMap represents distinct trace information for a single code sequence. There is a single
    /// trace variable available at runtime per SeqTraceMap.
    /// A SeqTraceMap is constructed as follows:
    /// (1) Preparation: Various calls to AddStepTraceValue(). The client of this object is allowed to generate
    ///    up to 2^31 distinct 'step values'.
    /// (2) Call Freeze(). These counts cannot be changed afterwards.
    /// (3) The client program generates the actual code, using GetTraceVariable() for instructions which
    ///    modify or read the trace variable
    /// (4) Finalization: GetStepIDBitCount() returns the number of bits which are needed to encode all step
    ///    values in Step 1, as a non-negative number <= 32. The SeqTraceMap will contain a bit more step
    ///    values than you allocated in Step (1) to make the byte-encoding easier (so if you allocated 10
    ///    different step values, there may be 16 available => 4 bits).
    ///    GetSkipAmount() computes the number of 'unused' bit values which results from rounding up to a power
    ///    of 2. E.g. if you allocated 10 step values, that's 4 bits => 16 bit values available, so you need to
    ///    do a Dispatch with a skip amount of 6 when jumping to a BlockObject controlled by this SeqTraceMap.
    /// </summary>

    internal class SeqTraceMap
    {
        public readonly Var traceVar;
        private int nr = 0;
        public readonly Dictionary<int, string> stepValueMap = new Dictionary<int, string>();
        private int stepIDBits = -1;

        public SeqTraceMap(Var traceVar)
        {
            this.traceVar = traceVar;
        }

        public int MaxNrUsed => nr;

        public int AddStepTraceValue(string stepName)
        {
            if (stepIDBits >= 0) throw new Exception("AddStepTraceValue() called after Freeze()");
            // The first value is 1, leaving 0 unused, presumably to mean "no step".
            int value = ++nr;
            stepValueMap[value] = stepName;
            return value;
        }

        public Var GetTraceVariable()
        {
            return this.traceVar;
        }

        /// <summary>
        /// Must be called after all necessary step values have been registered using 'AddStepTraceValue'.
        /// After this method has been called, GetStepIDBitCount() and GetSkipAmount() get stable.
        /// </summary>

        public void Freeze()
        {
            int bits = 0;
            while ((1 << bits) < 1 + nr) bits++;
            stepIDBits = bits;
        }

        public int GetStepIDBitCount()
        {
            if (stepIDBits < 0) throw new Exception("GetStepIDBitCount() called before Freeze()");
            return stepIDBits;
        }

        public int GetSkipAmount()
        {
            if (stepIDBits < 0) throw new Exception("GetSkipAmount() called before Freeze()");
            // Counts unused codes beyond the steps: for nr=10, 16-10=6. Zero is included in the
            // 16, so the surplus is counted against the top.
            return (1 << stepIDBits) - nr;
        }
    }
}
