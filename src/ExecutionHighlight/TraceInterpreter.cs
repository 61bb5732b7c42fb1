/*
 * Keeps one tracker per trace variable and turns successive samples of those variables into
 * highlight and unhighlight calls on a TraceObserver. The constructor finds the smallest byte
 * window covering every 4-byte variable and gives each tracker its offset inside it;
 * EmitGatheringCommand appends a MEMORY_READ copying that window into a string buffer, whose bytes
 * go to HandleQueryResult. Each tracker's counter uses its low StepIDBits bits to pick an entry of
 * StepIDByStepValue, and each new sample is compared with the two before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EV3Programs.Compiler;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.SymbolicBytecode;
using LEGO.WelraLor.Logger;

namespace ExecutionHighlight
{
    /// <summary>
    /// TraceInterpreter is used to translate a raw trace into blockly
    /// highlights and unhighlights.
    /// 
    /// It first sets up some queries for the resulting program to run,
    /// the results of which are then fed to HandleQueryResult.
    /// </summary>
    public class TraceInterpreter
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static readonly byte USER_SLOT = 1;

        TraceObserver observer;

        private VarTracker[] varTrackers;
        /// <summary>
        /// MinAddress is the lowest variable offset and MaxAddress is one past the last byte of the
        /// highest variable, so their difference is the buffer size.
        /// </summary>
        private int MinAddress;
        private int MaxAddress;

        public TraceInterpreter(ProgramTraceInfo traceInfo, TraceObserver observer)
        {
            this.observer = observer;

            CalcMemoryRange(traceInfo, out MinAddress, out MaxAddress);

            varTrackers = new VarTracker[traceInfo.TraceVarInfos.Count];
            for (int i = 0; i < varTrackers.Length; ++i)
            {
                // Offsets are made relative to MinAddress so they index straight into the buffer
                // that HandleQueryResult receives.
                varTrackers[i] = new VarTracker(
                    traceInfo.TraceVarInfos[i].TraceVarOffset - MinAddress,
                    traceInfo.TraceVarInfos[i].Interpretation
                );
            }

            // With both sample fields still zero, this unhighlights the entry at position 0, so
            // StepIDByStepValue must not be empty.
            Reset();
        }

        private static void CalcMemoryRange(ProgramTraceInfo traceInfo, out int min, out int max)
        {
            // With no variables the loop leaves min at Int32.MaxValue and max at Int32.MinValue,
            // which the check below turns into an empty 0..0 window.
            min = Int32.MaxValue;
            max = Int32.MinValue;

            foreach (TraceVarInfo info in traceInfo.TraceVarInfos)
            {
                int first = info.TraceVarOffset;
                min = Math.Min(min, first);
                max = Math.Max(max, first + 4);
            }

            logger.Debug("tracevar count: " + traceInfo.TraceVarInfos.Count + " min=" + min + " max=" + max);
            // Small hack.
            // If there were no variables used, make min/max 0
            if (max < 0)
            {
                max = min = 0;
            }
        }

        public void EmitGatheringCommand(List<Instruction> code, GlobalVariableScope gvs, out VarS bufferVar)
        {
            // Example: variables at offsets 8 and 20 give MinAddress 8, MaxAddress 24 and a
            // 16-byte buffer, with trackers at offsets 0 and 12.
            int size = MaxAddress - MinAddress;
            bufferVar = gvs.AllocString("tracevars", size);

            Emit(code, Opcode.MEMORY_READ, new IntLit(USER_SLOT), new IntLit(0), new IntLit(MinAddress), new IntLit(size), bufferVar);
        }

        private void Emit(List<Instruction> code, Opcode opcode, params Param[] parameters)
        {
            code.Add(new NormalInstruction(opcode, parameters));
        }

        public void Reset()
        {
            for (int i = 0; i < varTrackers.Length; i++)
            {
                varTrackers[i].Reset(observer);
            }
        }

        /**
         * Move near to integer overflow if flavour true, else move near to
         * integer underflow.
         */
        public void ResetNearOverflow(bool flavour)
        {
            for (int i = 0; i < varTrackers.Length; i++)
            {
                varTrackers[i].ResetNearOverflow(observer, flavour);
            }
        }

        public void HandleQueryResult(byte[] data)
        {
            // Tracker offsets only fit the exact window emitted by EmitGatheringCommand.
            if (data.Length != MaxAddress - MinAddress)
            {
                throw new ArgumentException("Not the right amount of data");
            }
            for (int i = 0; i < varTrackers.Length; i++)
            {
                var tracker = varTrackers[i];
                logger.Debug("HQR: got " + data.Length + " bytes, decoding at " + tracker.Offset);
                int value = Var32.DecodeFromAt(data, tracker.Offset);
                tracker.HandleTraceVarValue(value, observer);
            }
        }

        private class VarTracker
        {
            public readonly int Offset;
            private readonly TraceVarInterpretation interpretation;

            private int nextLastValue;
            private int lastValue;

            public VarTracker(int offset, TraceVarInterpretation interpretation)
            {
                Offset = offset;
                this.interpretation = interpretation;
            }

            /// <summary>
            /// Counter values whose low bits are ValueCount or more are skipped by Next and Prev.
            /// Example: StepIDBits 2 with 3 step values gives Period 4, LowMask 3 and SkipAmount 1,
            /// so the counter runs 0, 1, 2, 4, 5, 6, 8.
            /// </summary>
            public int Period
            {
                get { return 1 << interpretation.StepIDBits; }
            }

            public int LowMask
            {
                get { return Period - 1; }
            }

            public int ValueCount
            {
                get { return interpretation.StepIDByStepValue.Length; }
            }

            public int SkipAmount
            {
                get { return Period - ValueCount; }
            }

            public void Reset(TraceObserver observer)
            {
                int period = Period;
                int lowMask = LowMask;

                int lv = lastValue;
                // When the last two samples are equal, stepping back one value still lets the loop
                // clear the last entry; the range is capped at one period.
                int nlv = (nextLastValue != lastValue)
                    ? nextLastValue
                    : Prev(nextLastValue);

                if ((lv - nlv) >= period)
                {
                    nlv = lv - period;
                }

                for (int i = lv; i != nlv; i = Prev(i))
                {
                    UnHighlight(i & lowMask, observer);
                }

                nextLastValue = lastValue = 0;
            }

            /**
             * Move near to integer overflow if flavour true, else move near to
             * integer underflow.
             */
            public void ResetNearOverflow(TraceObserver observer, bool flavour)
            {
                Reset(observer);
                // Both samples go two periods below v; for flavour true the subtraction wraps, in
                // C#'s default unchecked arithmetic, to just below Int32.MaxValue, otherwise the
                // result is just below zero.
                int v = flavour ? Int32.MinValue : 0;
                nextLastValue = lastValue = (v - 2 * Period);
            }

            public void HandleTraceVarValue(int newValue, TraceObserver observer)
            {
                // InformObserver must run before the history shifts, because it compares newValue
                // with the two samples kept so far.
                InformObserver(newValue, observer);

                nextLastValue = lastValue;
                lastValue = newValue;
            }

            private void InformObserver(int newValue, TraceObserver observer)
            {
                if ((newValue == lastValue) && (lastValue == nextLastValue))
                {
                    // No new value: nothing to do
                    return;
                }

                int period = Period;
                int lowMask = LowMask;

                if (((newValue - lastValue) >= period) && ((lastValue - nextLastValue) >= period))
                {
                    // We've just read data we can't possibly be correct, because there
                    // will have been many transitions (more than the period) between
                    // the oldest two samples.
                    // This happens on first startup, since we don't know what data to
                    // expect.  We just need to wait for valid data.
                    return;
                }

                // If the value repeats, lv steps back so the current entry stays highlighted while
                // older ones are cleared; if the two older samples match, nlv steps back so the
                // entry at lastValue is still cleared.
                int lv = lastValue   != newValue   ? lastValue   : Prev(lastValue);
                int nlv = nextLastValue != lastValue ? nextLastValue : Prev(nextLastValue);
                int nv = newValue;
                int nextChange;
                int priorChange;

                // Both gaps are clamped to one period, so neither loop visits a slot twice after a
                // long jump between samples.
                if ((nv - lv) >= period)
                {
                    nv = lv + period;
                }
                if ((lv - nlv) >= period)
                {
                    nlv = lv - period;
                }
                // Walks back from lv clearing entries highlighted up to the previous sample,
                // stopping at nlv or at the slot one period behind nv.
                for (int i = lv; i != nlv && i != (nv - period); i = Prev(i))
                {
                    UnHighlight(i & lowMask, observer);
                }

                if (newValue != lastValue)
                {
                    // We don't need to do any highlighting if this is just a repeat
                    // of the same value.
                    nextChange = lv;
                    priorChange = nlv + period;

                    // Highlights each entry after lv up to and including nv, stopping early at nlv
                    // plus one period. Example: samples 0, 1, then 4 with Period 4 and 3 values
                    // unhighlight slot 1, then highlight slots 2 and 0.
                    int i = nextChange;
                    while (i != nv && i != priorChange)
                    {
                        i = Next(i);
                        Highlight(i & lowMask, observer);
                    }
                }
            }

            private int Prev(int x)
            {
                // Stepping back from a period start first skips the unused values. Example:
                // Prev(4) is 2 when Period is 4 and ValueCount is 3.
                if ((x & LowMask) == 0)
                {
                    x -= SkipAmount;
                }
                return x - 1;
            }

            private int Next(int x)
            {
                x++;
                // Next(2) lands on 3, whose low bits equal ValueCount, so it jumps to 4.
                if ((x & LowMask) == ValueCount)
                {
                    x += SkipAmount;
                }
                return x;
            }

            private void Highlight(int pos, TraceObserver observer)
            {
                var stepID = interpretation.StepIDByStepValue[pos];
                if (stepID != null)
                {
                    observer.Highlight(stepID);
                }
                else
                {
                    logger.Debug("No stepID found to Highlight for pos: '" + pos + "'");
                }
            }

            private void UnHighlight(int pos, TraceObserver observer)
            {
                var stepID = interpretation.StepIDByStepValue[pos];

                if (stepID != null)
                {
                    observer.UnHighlight(stepID);
                }
                else
                {
                    logger.Debug("No stepID found to UnHighlight for pos: '" + pos + "'");
                }
            }
        }
    }
}
