/*
 * Turns a JSON program description into a program by walking the JSON tree and calling a
 * ProgramBuilder for every scope, sequence, step, condition and sensor source it meets; the
 * builder decides what the generic scope, sequence, step and condition types actually are.
 * ParseJson strips comments and parses the text, and DoProgram then opens the builder, fills the
 * root scope and closes the builder. Within each scope an OrderingHelper builds sequences so that
 * a sequence's wire_from predecessor is always built before it, detects wiring cycles and tracks
 * which sequences are reachable from the scope's entry. Each node is range-checked field by field
 * and passed to assertNoExtraKeys once its expected keys are read, and every rejection is a
 * ProgramValidityException. Step and sequence IDs are recorded in parser-wide tables so duplicates
 * anywhere in the program are rejected.
 */
using EV3Programs.Common;
using EV3Programs.Representation;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;

namespace EV3Programs.Parser {

    /// <summary>
    /// The class constraint on TSeq lets null stand for both "no predecessor" and "sequence still
    /// being built" inside OrderingHelper. The struct constraint on TMotorDur is what allows
    /// TMotorDur? to be used for an absent duration in the motor steps.
    /// </summary>
    public class Parser<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram>
        where TSeq : class
        where TMotorDur : struct {

        /// <summary>
        /// Each context owns one bit, and DoCond tests a mask against 1 &lt;&lt; (int)
        /// ConditionContext. So WAIT_COND (0) maps to bit 1, LOOP_COND (1) maps to bit 2 and
        /// SWITCH_COND (2) maps to bit 4. The enum order and these values must stay in step.
        /// </summary>
        private const int ALLOWED_IN_WAIT = 1;
        private const int ALLOWED_IN_LOOP = 2;
        private const int ALLOWED_IN_SWITCH = 4;
        /// <summary>
        /// Combined masks are bitwise ORs of the single-context bits. For example, wait-and-loop is
        /// 1 | 2 = 3, and everywhere is 1 | 2 | 4 = 7.
        /// </summary>
        private const int ALLOWED_IN_WAIT_AND_LOOP = ALLOWED_IN_LOOP | ALLOWED_IN_WAIT;
        private const int ALLOWED_IN_WAIT_AND_SWITCH = ALLOWED_IN_WAIT | ALLOWED_IN_SWITCH;
        private const int ALLOWED_EVERYWHERE = ALLOWED_IN_WAIT | ALLOWED_IN_LOOP | ALLOWED_IN_SWITCH;

        /// <summary>
        /// Pairs a builder scope with a flag that is true only for the top-level scope that
        /// DoProgram creates. Scopes made by DoConnectedScope for loop bodies and switch cases get
        /// false, which is how DoStartStep rejects a Start step nested inside them.
        /// </summary>
        internal class ScopeInfo {
            public readonly TScope scope;
            public readonly bool isRootScope;

            public ScopeInfo(TScope scope, bool isRootScope) {
                this.scope = scope;
                this.isRootScope = isRootScope;
            }
        }

        /// <summary>
        /// Orders the construction of the sequences in one scope; DoSequences creates a fresh
        /// instance per scope, so its tables never mix sequences of different scopes. Sequences are
        /// built depth-first along wire_from links, so a predecessor is always handed to the
        /// builder before any sequence wired from it.
        /// </summary>
        internal class OrderingHelper {
            /// <summary>
            /// The raw JSON of every sequence in this scope that has an ID, keyed by ID, used to
            /// find a wire_from target that has not been built yet.
            /// </summary>
            private readonly Dictionary<string, IDictionary> namedSeqs;
            /// <summary>
            /// A key mapped to null means the sequence is currently being built, higher up the
            /// recursion. A non-null value is the finished sequence, and a missing key means it has
            /// not been started.
            /// </summary>
            private readonly Dictionary<string, TSeq> processedSeqs = new Dictionary<string, TSeq>();
            /// <summary>
            /// Used as a set of IDs: only the keys matter, and every value is the shared Void
            /// instance.
            /// </summary>
            private readonly Dictionary<string, EV3Programs.Common.Void> reachableFromEntry = new Dictionary<string, EV3Programs.Common.Void>();
            private readonly ScopeInfo scope;
            private readonly Parser<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> owner;

            internal OrderingHelper(Dictionary<string, IDictionary> namedSeqs,
                                    ScopeInfo scope,
                                    Parser<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> owner) {
                this.namedSeqs = namedSeqs;
                this.scope     = scope;
                this.owner     = owner;
            }

            /// <summary>
            /// Dictionary.Add throws on a key that is already present. The callers here mark the
            /// entry ID once before any sequence is built, and mark every other ID at most once,
            /// when that sequence is first processed.
            /// </summary>
            internal void MarkAsReachableFromEntry(string seqID) {
                this.reachableFromEntry.Add(seqID, EV3Programs.Common.Void.Instance);
            }

            /// <summary>
            /// Only the entry and sequences whose wire_from chain leads back to it are ever marked.
            /// Unnamed sequences are never marked because they have no ID.
            /// </summary>
            internal bool IsReachableFromEntry(string seqID) {
                return reachableFromEntry.ContainsKey(seqID);
            }

            /// <summary>
            /// Builds one sequence after its predecessor, and returns the already-built sequence if
            /// it is asked again. For example, if A is wired from B and B from A: processing A
            /// stores A→null, needs B, stores B→null, needs A, finds null and throws "Sequence loop
            /// involving 'A'". A null seqID marks an unnamed sequence, which is built without any
            /// bookkeeping.
            /// </summary>
            internal TSeq DoSequenceInOrder(string seqID,
                                            IDictionary seqNode) {
                // Reached when the top-level loop in DoSequences meets a sequence that was already
                // built as some other sequence's predecessor, or when a cycle leads back to a
                // sequence still in progress.
                if (seqID != null && processedSeqs.ContainsKey(seqID)) {
                    return SequenceLoopCheck(seqID, processedSeqs[seqID]);
                }
                string wire_from = JsonParserUtil.takeString(seqNode, "wire_from");
                // The null placeholder must be stored before the predecessor is resolved; without
                // it a cycle would recurse forever instead of being reported.
                if (seqID != null) {
                    processedSeqs.Add(seqID, null);
                }
                TSeq wire_from_seq;
                if (wire_from == null) {
                    wire_from_seq = null;
                } else {
                    // Resolving the predecessor may recursively build it, and its own
                    // predecessors, before this sequence continues.
                    wire_from_seq = GetProcessedSequence(wire_from);
                    // Reachability spreads along wire_from links. The predecessor has already been
                    // processed at this point, so its reachable mark is final when it is read
                    // here.
                    if (seqID != null && IsReachableFromEntry(wire_from)) {
                        MarkAsReachableFromEntry(seqID);
                    }
                }
                // The builder receives the finished predecessor, or null for an unwired sequence;
                // any loop or switch steps inside get their own scopes and their own helpers.
                TSeq result = owner.DoSequence(seqNode, seqID, scope, wire_from_seq);
                if (seqID != null) {
                    // Replaces the in-progress placeholder, so later lookups return the built
                    // sequence instead of reporting a loop.
                    processedSeqs[seqID] = result;
                }
                return result;
            }

            /// <summary>
            /// Returns a built predecessor, builds one that has not been started, or throws through
            /// SequenceLoopCheck if the predecessor is still in progress.
            /// </summary>
            private TSeq GetProcessedSequence(string seqID) {
                if (processedSeqs.ContainsKey(seqID)) {
                    TSeq seq = processedSeqs[seqID];
                    return SequenceLoopCheck(seqID, seq);
                }
                return DoSequenceInOrder(seqID, LookupUnprocessedSequence(seqID));
            }

            /// <summary>
            /// Used while resolving wire_from, so a reference to an ID that no sequence in this
            /// scope carries is reported here.
            /// </summary>
            private IDictionary LookupUnprocessedSequence(string seqID) {
                if (namedSeqs.ContainsKey(seqID)) {
                    return namedSeqs[seqID];
                }
                throw new ProgramValidityException("Reference to nonexistent sequence ID: '" + seqID + "'");
            }

            /// <summary>
            /// Called only after every sequence in the scope has been processed, to fetch the entry
            /// and exit sequences. A miss therefore means no sequence in the scope has that ID.
            /// </summary>
            internal TSeq LookupProcessedSequence(string seqID) {
                if (processedSeqs.ContainsKey(seqID)) {
                    return processedSeqs[seqID];
                }
                throw new ProgramValidityException("Reference to nonexistent sequence ID: '" + seqID + "'");
            }

            /// <summary>
            /// A stored null can only be the placeholder written by DoSequenceInOrder, so reaching
            /// it means the wire_from chain came back to a sequence still being built.
            /// </summary>
            private TSeq SequenceLoopCheck(string seqID, TSeq seq) {
                if (seq == null) {
                    throw new ProgramValidityException("Sequence loop involving '" + seqID + "'");
                }
                return seq;
            }

        }

        /// <summary>
        /// Receives every construction call; parsing order decides the order of these calls.
        /// </summary>
        private ProgramBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> builder;

        /// <summary>
        /// Holds both step IDs and comment IDs, so a comment and a step may not share an ID. It is
        /// created once in the constructor and not cleared anywhere in this class, so IDs seen by
        /// one ParseJson call stay recorded for later calls on the same instance.
        /// </summary>
        private Dictionary<string, bool> usedStepIDs;

        /// <summary>
        /// Holds sequence IDs across all scopes of the program. An ID used in a loop body therefore
        /// cannot be reused in the root scope or in another body.
        /// </summary>
        private Dictionary<string, bool> usedSequenceIDs;

        /// <summary>
        /// The numeric values (0, 1, 2) are used as bit positions in DoCond and must match the
        /// ALLOWED_IN_* constants.
        /// </summary>
        private enum ConditionContext {
            WAIT_COND,
            LOOP_COND,
            SWITCH_COND,
        };

        public Parser(ProgramBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> builder) {
            this.builder = builder;
            this.usedStepIDs = new Dictionary<string, bool>();
            this.usedSequenceIDs = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Comments are removed before LitJson sees the text, since the parser works only on the
        /// stripped string. A LitJson syntax error is rethrown as ProgramValidityException with its
        /// message prefixed by "Syntax error: ".
        /// </summary>
        public TProgram ParseJson(string json) {
            json = JSONCommentStripper.StripComments(json);
            JsonReader reader = new JsonReader(json);
            JsonData progNode;
            try {
                progNode = JsonMapper.ToObject(reader);
            } catch(JsonException ex) {
                throw new ProgramValidityException("Syntax error: " + ex.Message);
            }
            return DoProgram(progNode);
        }

        /// <summary>
        /// The builder calls follow a fixed order: OnBegin first, then the root scope is fetched
        /// and filled, and OnEnd produces the result only after all scopes have been parsed.
        /// </summary>
        public TProgram DoProgram(JsonData obj) {
            IDictionary progNode = JsonParserUtil.assertObject(obj);
            builder.OnBegin();
            TScope rootScope = builder.GetRootScope();
            // The view_state object is accepted when present, but its content is not used.
            JsonParserUtil.takeObject(progNode, "view_state", false);
            // The root scope is a plain scope: it needs no entry or exit_from, and it is the only
            // scope in which a Start step is allowed.
            DoPlainScope(progNode, new ScopeInfo(rootScope, true));
            // Runs after the root scope has read comments and sequences, so any other top-level
            // key fails here.
            JsonParserUtil.assertNoExtraKeys(progNode);
            return builder.OnEnd();
        }

        /// <summary>
        /// Parses a scope with no entry or exit, passing null for both. DoSequences therefore
        /// performs no reachability check, and the entry and exit results are discarded.
        /// </summary>
        private void DoPlainScope(IDictionary scopeNode,
                                  ScopeInfo scope) {
            DoComments(JsonParserUtil.takeArray(scopeNode, "comments"), scope);
            TSeq entrySeq, exitSeq;
            DoSequences(JsonParserUtil.takeArray(scopeNode, "sequences"), scope,
                        null, null, out entrySeq, out exitSeq);
        }

        /// <summary>
        /// Builds the body of a loop or a switch case as a new non-root scope with a required entry
        /// sequence and a required exit_from ID. The exit sequence must be reachable from the entry
        /// through wire_from links, or DoSequences throws. The scope, entry and exit are then
        /// joined by the builder.
        /// </summary>
        private TConnectedScope DoConnectedScope(IDictionary scopeNode) {
            TScope scope = builder.CreateScope();
            ScopeInfo capped = new ScopeInfo(scope, false);
            DoComments(JsonParserUtil.takeArray(scopeNode, "comments"), capped);
            // The entry is a sequence object of its own, kept apart from the sequences array;
            // DoSequences adds it to the scope with the others.
            IDictionary entrySeqObj = JsonParserUtil.takeObject(scopeNode, "entry", false);
            if (entrySeqObj == null) {
                throw new ProgramValidityException("Scope has no 'entry'.");
            }
            string exitFromID = JsonParserUtil.takeString(scopeNode, "exit_from");
            if (exitFromID == null) {
                throw new ProgramValidityException("Scope has no 'exit_from'.");
            }
            TSeq entrySeq, exitSeq;
            DoSequences(JsonParserUtil.takeArray(scopeNode, "sequences"), capped,
                        entrySeqObj, exitFromID, out entrySeq, out exitSeq);
            return builder.CreateConnectedScope(scope, entrySeq, exitSeq);
        }

        /// <summary>
        /// A missing comments array means the scope has no comments; each element must be a JSON
        /// object.
        /// </summary>
        private void DoComments(IList comments, ScopeInfo scope) {
            if (comments == null) {
                return;
            }
            foreach (JsonData comobj in comments) {
                DoComment(comobj, scope);
            }
        }

        /// <summary>
        /// Coordinates and size are read as numbers and cast to int, which truncates toward zero:
        /// 12.9 becomes 12 and -3.5 becomes -3. The id is optional; a null id is not recorded, so
        /// many comments may omit it.
        /// </summary>
        private void DoComment(JsonData obj, ScopeInfo scope) {
            IDictionary comnode = JsonParserUtil.assertObject(obj);
            CommentColor col = stringToCommentColor(JsonParserUtil.takeString(comnode, "color"));
            string text = JsonParserUtil.takeString(comnode, "text");
            string id = JsonParserUtil.takeString(comnode, "id");
            double x0 = JsonParserUtil.takeNumber(comnode, "x0");
            double y0 = JsonParserUtil.takeNumber(comnode, "y0");
            double w = JsonParserUtil.takeNumber(comnode, "w");
            double h = JsonParserUtil.takeNumber(comnode, "h");
            JsonParserUtil.assertNoExtraKeys(comnode);
            AddUsedStepID(id);
            builder.AddComment(scope.scope, (int) x0, (int) y0, (int) w, (int) h,
                               col, text, id);
        }

        /// <summary>
        /// Gathers the scope's sequences into named and unnamed groups and builds them all through
        /// one OrderingHelper. It then returns the entry and exit sequences when requested. For a
        /// connected scope, the exit_from ID must end up reachable from the entry. For example,
        /// entry E, X wired from E and Z wired from X gives exit Z reachable; an exit wired only
        /// from an unnamed sequence is not.
        /// </summary>
        private void DoSequences(IList sequences, ScopeInfo scope,
                                 IDictionary entrySeqObj, string exitFromID,
                                 out TSeq entrySeq, out TSeq exitSeq) {
            // A missing sequences array is treated as an empty scope, not as an error.
            if (sequences == null) {
                sequences = new List<IDictionary>();
            }
            Dictionary<string, IDictionary> namedSeqs = new Dictionary<string, IDictionary>();
            List<IDictionary> unnamedSeqs = new List<IDictionary>();
            string entryID;
            // The entry must carry an id so that other sequences can wire from it and so it can be
            // looked up at the end. It must not have a wire_from, because it is where the scope's
            // flow begins.
            if (entrySeqObj != null) {
                if (!entrySeqObj.Contains("id")) {
                    throw new ProgramValidityException("Scope entry has no 'id'.");
                }
                if (entrySeqObj.Contains("wire_from")) {
                    throw new ProgramValidityException("Scope entry has 'wire_from'.");
                }
                // The id is read directly, without removing it, so DistributeSequence can still
                // take it in the usual way on the next line.
                entryID = JsonParserUtil.assertString((JsonData) entrySeqObj["id"]);
                DistributeSequence(entrySeqObj, namedSeqs, unnamedSeqs);
                // set position of entry sequence to 0/0
                entrySeqObj["x0"] = 0;
                // This overwrite happens after DistributeSequence, and DoSequence reads x0/y0 only
                // later when the entry is built, so the entry always lands at 0/0 whatever the
                // JSON says.
                entrySeqObj["y0"] = 0;
            } else {
                entryID = null;
            }
            // Every element of the array must be a JSON object; each one is sorted by whether it
            // has an id.
            foreach (JsonData obj in sequences) {
                IDictionary seqNode = JsonParserUtil.assertObject(obj);
                DistributeSequence(seqNode, namedSeqs, unnamedSeqs);
            }
            OrderingHelper helper = new OrderingHelper(namedSeqs, scope, this);

            if (entryID != null) {
                // The entry is marked before any sequence is built, so sequences wired from it
                // inherit reachability however the named sequences are iterated.
                helper.MarkAsReachableFromEntry(entryID);
            }
            // The dictionary's enumeration order does not matter, because DoSequenceInOrder builds
            // predecessors on demand and skips sequences that are already built.
            foreach (KeyValuePair<string, IDictionary> kv in namedSeqs) {
                helper.DoSequenceInOrder(kv.Key, kv.Value);
            }
            // Unnamed sequences can be wired from named ones, but nothing can wire from them,
            // since wire_from takes an ID. They are built after every named sequence is done.
            foreach (IDictionary seqNode in unnamedSeqs) {
                helper.DoSequenceInOrder(null, seqNode);
            }

            // Lookup happens after all sequences are built. A missing exit_from ID therefore
            // throws "Reference to nonexistent sequence ID" before the reachability test runs.
            entrySeq = entrySeqObj != null ? helper.LookupProcessedSequence(entryID) : null;
            exitSeq = exitFromID != null ? helper.LookupProcessedSequence(exitFromID) : null;
            if (exitFromID != null && !helper.IsReachableFromEntry(exitFromID)) {
                throw new ProgramValidityException("Scope's exit is not reachable from its entry: " + exitFromID);
            }
        }

        /// <summary>
        /// Records the sequence ID in the parser-wide table before storing it for this scope, so a
        /// repeated ID fails even when its two uses are in different scopes.
        /// </summary>
        private void DistributeSequence(IDictionary seqNode,
                                        Dictionary<string, IDictionary> namedSeqs,
                                        List<IDictionary> unnamedSeqs) {
            string id = JsonParserUtil.takeString(seqNode, "id");
            if (id != null) {
                AddUsedSequenceID(id);
                if (namedSeqs.ContainsKey(id)) {
                    throw new ProgramValidityException("Duplicate sequence ID: '" + id + "'");
                }
                namedSeqs.Add(id, seqNode);
            } else {
                unnamedSeqs.Add(seqNode);
            }
        }

        /// <summary>
        /// Builds one sequence: places it from x0/y0, which are truncated to int, attaches its
        /// predecessor, and then parses its steps. The builder call comes first, so steps are added
        /// to an existing sequence object.
        /// </summary>
        private TSeq DoSequence(IDictionary seqNode,
                                string seqID, ScopeInfo scope,
                                TSeq wire_from_seq) {
            double x0 = JsonParserUtil.takeNumber(seqNode, "x0");
            double y0 = JsonParserUtil.takeNumber(seqNode, "y0");
            TSeq seq = builder.AddSequence(scope.scope, (int) x0, (int) y0, seqID, wire_from_seq).value;
            // A sequence wired from another does not begin a program flow, so DoSteps must not let
            // its first step be a Start step.
            bool hasPred = wire_from_seq != null;
            DoSteps(JsonParserUtil.takeArray(seqNode, "steps"), seq, scope, hasPred);
            // Runs after the steps are taken, so id, wire_from, x0, y0 and steps are all accepted
            // and anything else is rejected.
            JsonParserUtil.assertNoExtraKeys(seqNode);
            return seq;
        }

        /// <summary>
        /// Only the first step of a sequence with no predecessor gets isFirst true; every later
        /// step, and every step of a wired sequence, gets false. The step's id is recorded before
        /// the step is parsed, so a duplicate fails even when the step itself is valid.
        /// </summary>
        private void DoSteps(IList steps, TSeq seq, ScopeInfo scope, bool hasPred) {
            bool isFirst = !hasPred;
            foreach (JsonData stepNode0 in steps) {
                // The id is taken from the raw value before DoStep checks that the step is a JSON
                // object.
                string id = JsonParserUtil.takeString(stepNode0, "id");
                AddUsedStepID(id);
                TStep step = DoStep(stepNode0, scope, isFirst);
                builder.AddStepToSequence(seq, step, id);
                isFirst = false;
            }
        }

        /// <summary>
        /// Dispatches on the stype string; the match is exact and case-sensitive. Loop and switch
        /// steps recurse into DoConnectedScope, so nesting depth follows the JSON depth.
        /// </summary>
        private TStep DoStep(JsonData stepNode0, ScopeInfo scope, bool isFirst) {
            IDictionary stepNode = JsonParserUtil.assertObject(stepNode0);
            string stype = JsonParserUtil.takeString(stepNode, "stype");
            switch (stype) {
            case "Start":        return DoStartStep(stepNode, scope, isFirst);
            case "Large-Motor":  return DoMotorStep(stepNode, MotorType.Large);
            case "Medium-Motor": return DoMotorStep(stepNode, MotorType.Medium);
            case "Wait":         return DoWaitStep(stepNode);
            case "Move-Steering": return DoMoveSteeringStep(stepNode);
            case "Move-Tank":    return DoMoveTankStep(stepNode);
            case "Stop-Sound":   return DoStopSoundStep(stepNode);
            case "Play-Tone":    return DoPlayToneStep(stepNode);
            case "Play-Note":    return DoPlayNoteStep(stepNode);
            case "Play-Sound-File": return DoPlaySoundFileStep(stepNode);
            case "Brick-Light":  return DoBrickLightStep(stepNode);
            case "Draw-Clear":   return DoDrawClear(stepNode);
            case "Draw-Point":   return DoDrawPoint(stepNode);
            case "Draw-Line":    return DoDrawLine(stepNode);
            case "Draw-Rect":    return DoDrawRect(stepNode);
            case "Draw-Circle":  return DoDrawCircle(stepNode);
            case "Draw-Text":    return DoDrawText(stepNode);
            case "Draw-Image":   return DoDrawImage(stepNode);
            case "Loop":         return DoLoopStep(stepNode);
            case "If-Switch":    return DoIfSwitchStep(stepNode);
            case "Case-Switch":  return DoCaseSwitchStep(stepNode);
            default:
                throw new ProgramValidityException("Unknown step type '" + stype + "'");
            }
        }

        /// <summary>
        /// A Start step is valid only in the root scope and only as the first step of a sequence
        /// that has no wire_from. Any other placement, even a second Start in the same sequence,
        /// throws.
        /// </summary>
        private TStep DoStartStep(IDictionary stepNode, ScopeInfo scope, bool isFirst) {
            if (!scope.isRootScope) {
                throw new ProgramValidityException("Start step cannot occur in non-root scope.");
            }
            if (!isFirst) {
                throw new ProgramValidityException("Start step must occur as the first block in an unwired sequence.");
            }
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddStartStep();
        }

        /// <summary>
        /// The condition is checked in wait context, so only condition types whose mask includes
        /// the wait bit are accepted.
        /// </summary>
        private TStep DoWaitStep(IDictionary stepNode) {
            IDictionary condNode = JsonParserUtil.takeObject(stepNode, "cond", false);
            TCond cond = DoCond(condNode, ConditionContext.WAIT_COND);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddWaitStep(cond);
        }

        /// <summary>
        /// Reads the until condition in loop context, then the body as a connected scope, then the
        /// block's stretchable size. The body must exist because it is read as mandatory, and the
        /// builder receives all three together.
        /// </summary>
        private TStep DoLoopStep(IDictionary stepNode) {
            IDictionary condNode = JsonParserUtil.takeObject(stepNode, "until", false);
            TCond cond = DoCond(condNode, ConditionContext.LOOP_COND);
            IDictionary bodyNode = JsonParserUtil.takeObject(stepNode, "body", true);
            TConnectedScope body = DoConnectedScope(bodyNode);
            StretchableDimensions dimens = DoStretchableBlockDimensions(stepNode);
            TStep loopStep = builder.AddLoopStep(cond, body, dimens);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return loopStep;
        }

        /// <summary>
        /// Both then and else bodies are mandatory connected scopes, and extra_cases is optional
        /// and becomes an empty array when missing. Each extra case goes through DoCase, so it may
        /// carry a non-negative when value. The optional selected value defaults to 1 and is passed
        /// on without a range check here.
        /// </summary>
        private TStep DoIfSwitchStep(IDictionary stepNode) {
            IDictionary condNode = JsonParserUtil.takeObject(stepNode, "cond", false);
            TCond cond = DoCond(condNode, ConditionContext.SWITCH_COND);
            IDictionary thenNode = JsonParserUtil.takeObject(stepNode, "then", true);
            TConnectedScope thenCase = DoConnectedScope(thenNode);
            IDictionary elseNode = JsonParserUtil.takeObject(stepNode, "else", true);
            TConnectedScope elseCase = DoConnectedScope(elseNode);
            BranchCase<TConnectedScope>[] extraCases;
            IList extraCasesNode = JsonParserUtil.takeArray(stepNode, "extra_cases");
            if (extraCasesNode == null) {
                extraCases = new BranchCase<TConnectedScope>[0];
            } else {
                // Cases are parsed in array order, so their scopes and any sequence IDs inside
                // them are recorded in that order.
                extraCases = new BranchCase<TConnectedScope>[extraCasesNode.Count];
                for (int index = 0; index < extraCases.Length; index++) {
                    extraCases[index] = DoCase(JsonParserUtil.assertObject((JsonData) extraCasesNode[index]));
                }
            }
            StretchableDimensions dimens = DoStretchableBlockDimensions(stepNode);
            int isActiveBranch = JsonParserUtil.takeOptionalInteger(stepNode, "selected", 1);
            TStep ifThenStep = builder.AddIfThenBranchStep(cond, thenCase, elseCase, extraCases,
                                                           isActiveBranch,
                                                           dimens);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return ifThenStep;
        }

        /// <summary>
        /// The builder step is created before any case is parsed; each case is then added in array
        /// order, and the branch is closed last with the default and selected numbers. The default
        /// is 1-based: with 3 cases it must be 1, 2 or 3, and 0 or 4 throws. The selected case
        /// defaults to 1 and is passed to the builder unchecked.
        /// </summary>
        private TStep DoCaseSwitchStep(IDictionary stepNode) {
            int domSize;
            // The domain size from the discrete source is not used here; case values are only
            // checked to be non-negative in DoCase.
            TDiscreteSrc disc = DoDiscreteSource(JsonParserUtil.takeObject(stepNode, "disc", false), out domSize);
            StretchableDimensions dimens = DoStretchableBlockDimensions(stepNode);
            TMultiWayBranch multiWayBranch;
            TStep step = builder.AddMultiWayBranchStep(disc, out multiWayBranch, dimens);
            IList cases = JsonParserUtil.takeArray(stepNode, "cases");
            int casesCount = cases.Count;
            int defaultCase = JsonParserUtil.takeInteger(stepNode, "default");
            if (defaultCase <= 0 || defaultCase > casesCount) {
                throw new ProgramValidityException("Invalid default case number: " + defaultCase + " out of range [1;" + casesCount + "]");
            }
            int isActiveCase = JsonParserUtil.takeOptionalInteger(stepNode, "selected", 1);
            int numCase = 0;
            foreach (JsonData caseData in cases) {
                numCase++;
                BranchCase<TConnectedScope> branchCase = DoCase(JsonParserUtil.assertObject(caseData));
                // Cases are added one by one and must all be added before CloseMultiWayBranch,
                // which follows the loop.
                this.builder.AddMultiWayCase(multiWayBranch, branchCase);
            }
            this.builder.CloseMultiWayBranch(multiWayBranch, defaultCase, isActiveCase);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return step;
        }

        /// <summary>
        /// The when value is optional; without it the case carries null. A present value must be a
        /// non-negative integer, and the then body must be a connected scope.
        /// </summary>
        private BranchCase<TConnectedScope> DoCase(IDictionary caseNode) {
            int? whenValueOpt;
            if (caseNode.Contains("when")) {
                whenValueOpt = JsonParserUtil.takeInteger(caseNode, "when");
                if (whenValueOpt.HasValue && whenValueOpt.Value < 0) {
                    throw new ProgramValidityException("Case value is negative: " + whenValueOpt);
                }
            } else {
                whenValueOpt = null;
            }
            TConnectedScope body = DoConnectedScope(JsonParserUtil.takeObject(caseNode, "then", false));
            JsonParserUtil.assertNoExtraKeys(caseNode);
            return new BranchCase<TConnectedScope>(whenValueOpt, body);
        }

        /// <summary>
        /// Reads port, on, dur and off, where each of on, dur and off may be absent. The keys are
        /// checked for extras before the on/dur/off combination is validated, so an unknown key is
        /// reported first.
        /// </summary>
        private TStep DoMotorStep(IDictionary stepNode, MotorType mtype) {
            OutputPort port = DoOutputPort(JsonParserUtil.takeString(stepNode, "port"));
            MotorOn? on = DoMotorOn(JsonParserUtil.takeObject(stepNode, "on", false));
            TMotorDur? dur = DoMotorDur(JsonParserUtil.takeObject(stepNode, "dur", false));
            MotorOff? off = DoMotorOff(JsonParserUtil.takeObject(stepNode, "off", false));
            JsonParserUtil.assertNoExtraKeys(stepNode);
            VerifyMotorParameterCombination(on, dur, off);
            return builder.AddMotorStep(mtype, port, on, dur, off);
        }

        /// <summary>
        /// Like a motor step, but it drives two distinct output ports and its on part also carries
        /// a steering value.
        /// </summary>
        private TStep DoMoveSteeringStep(IDictionary stepNode) {

            OutputPort port1, port2;
            DoOutputPortPair(stepNode, out port1, out port2);
            MotorSteeringOn? on = DoMotorSteeringOn(JsonParserUtil.takeObject(stepNode, "on", false));
            TMotorDur? dur = DoMotorDur(JsonParserUtil.takeObject(stepNode, "dur", false));
            MotorOff? off = DoMotorOff(JsonParserUtil.takeObject(stepNode, "off", false));
            JsonParserUtil.assertNoExtraKeys(stepNode);
            VerifyMotorParameterCombination(on, dur, off);
            return builder.AddMoveSteeringStep(port1, port2, on, dur, off);
        }

        /// <summary>
        /// Like a motor step, but it drives two distinct output ports with separate left and right
        /// power values.
        /// </summary>
        private TStep DoMoveTankStep(IDictionary stepNode) {
            OutputPort port1, port2;
            DoOutputPortPair(stepNode, out port1, out port2);
            DualMotorOn? on = DoMotorTankOn(JsonParserUtil.takeObject(stepNode, "on", false));
            TMotorDur? dur = DoMotorDur(JsonParserUtil.takeObject(stepNode, "dur", false));
            MotorOff? off = DoMotorOff(JsonParserUtil.takeObject(stepNode, "off", false));
            JsonParserUtil.assertNoExtraKeys(stepNode);
            VerifyMotorParameterCombination(on, dur, off);
            return builder.AddMoveTankStep(port1, port2, on, dur, off);
        }

        /// <summary>
        /// The raw strings are kept only to build the error message; equal ports, for example "A"
        /// and "A", give "Invalid port pair: A+A".
        /// </summary>
        private void DoOutputPortPair(IDictionary stepNode,
                                      out OutputPort port1,
                                      out OutputPort port2) {
            string _port1;
            port1 = DoOutputPort(_port1 = JsonParserUtil.takeString(stepNode, "port1"));
            string _port2;
            port2 = DoOutputPort(_port2 = JsonParserUtil.takeString(stepNode, "port2"));
            if (port1 == port2) {
                throw new ProgramValidityException("Invalid port pair: " + _port1 + "+" + _port2);
            }
        }

        /// <summary>
        /// The three parts arrive boxed as object; an absent nullable value boxes to null, so a
        /// null check tells whether each part was present.
        /// </summary>
        private static void VerifyMotorParameterCombination(object on,
                                                            object dur,
                                                            object off) {
            // Each part contributes one decimal digit: on is the hundreds digit, dur the tens and
            // off the ones. Only off alone (1), on alone (100) or all three (111) pass. For
            // example, on with off but no duration gives 101 and throws "Invalid motor parameter
            // combination: on off.".
            int partsPresent = (on == null ? 0 : 100) + (dur == null ? 0 : 10) + (off == null ? 0 : 1);
            switch (partsPresent) {
            case 001:  /* nop */     break;
            case 100:  /* on only */ break;
            case 111:  /* all */     break;
            default:
                throw new ProgramValidityException(
                    "Invalid motor parameter combination:"
                    + (on  == null ? "" : " on")
                    + (dur == null ? "" : " duration")
                    + (off == null ? "" : " off")
                    + ".");
            }
        }

        /// <summary>
        /// A missing duration object yields null, which VerifyMotorParameterCombination judges
        /// together with on and off. Only the time kind is checked for a negative value; rotations
        /// and degrees are passed to the builder as read.
        /// </summary>
        private TMotorDur? DoMotorDur(IDictionary obj) {
            if (obj == null) {
                return null;
            }
            string dtype = JsonParserUtil.takeString(obj, "dtype");
            switch (dtype) {
            case "time":
                double seconds = JsonParserUtil.takeNumber(obj, "seconds");
                JsonParserUtil.assertNoExtraKeys(obj);
                if (seconds < 0.0d) {
                    throw new ProgramValidityException("Duration must not be negative: " + seconds);
                }
                return builder.NewTimeMotorDuration(seconds);
            case "rotations":
                double rotations = JsonParserUtil.takeNumber(obj, "rotations");
                JsonParserUtil.assertNoExtraKeys(obj);
                return builder.NewRotationsMotorDuration(rotations);
            case "degrees":
                double degrees = JsonParserUtil.takeNumber(obj, "degrees");
                JsonParserUtil.assertNoExtraKeys(obj);
                return builder.NewDegreesMotorDuration(degrees);
            default:
                throw new ProgramValidityException("Unknown motor duration type '" + dtype + "'");
            }
        }

        /// <summary>
        /// Power is checked against [-100;100] before the extra-key check, so an out-of-range power
        /// is reported ahead of an unknown key.
        /// </summary>
        private MotorOn? DoMotorOn(IDictionary obj) {
            if (obj == null) {
                return null;
            }
            double power = JsonParserUtil.takeNumber(obj, "power");
            VerifyPower(power);
            JsonParserUtil.assertNoExtraKeys(obj);
            return new MotorOn((float) power);
        }

        /// <summary>
        /// Both power and steering must lie in [-100;100] inclusive; for example, steering -100
        /// passes and -100.5 throws.
        /// </summary>
        private MotorSteeringOn? DoMotorSteeringOn(IDictionary obj) {
            if (obj == null) {
                return null;
            }
            double power = JsonParserUtil.takeNumber(obj, "power");
            VerifyPower(power);
            double steering = JsonParserUtil.takeNumber(obj, "steering");
            if (Math.Abs(steering) > 100.0d) {
                throw new ProgramValidityException("Steering " + steering + " is out of range [-100;100]");
            }
            JsonParserUtil.assertNoExtraKeys(obj);
            return new MotorSteeringOn((float) power, (float) steering);
        }

        /// <summary>
        /// Left and right are each checked separately against the power range, so either side may
        /// be negative while the other is positive.
        /// </summary>
        private DualMotorOn? DoMotorTankOn(IDictionary obj) {
            if (obj == null) {
                return null;
            }
            double left  = JsonParserUtil.takeNumber(obj, "left");
            double right = JsonParserUtil.takeNumber(obj, "right");
            VerifyPower(left);
            VerifyPower(right);
            JsonParserUtil.assertNoExtraKeys(obj);
            return new DualMotorOn((float) left, (float) right);
        }

        /// <summary>
        /// The bounds are inclusive on the absolute value: 100 and -100 pass, and 100.01 throws.
        /// </summary>
        private static void VerifyPower(double power) {
            if (Math.Abs(power) > 100.0d) {
                throw new ProgramValidityException("Power " + power + " is out of range [-100;100]");
            }
        }

        /// <summary>
        /// The brake flag is required whenever an off object is present.
        /// </summary>
        private MotorOff? DoMotorOff(IDictionary obj) {
            if (obj == null) {
                return null;
            }
            bool brake = JsonParserUtil.takeBoolean(obj, "brake");
            JsonParserUtil.assertNoExtraKeys(obj);
            return new MotorOff(brake);
        }

        /// <summary>
        /// Takes no parameters, so any key besides stype and id fails the extra-key check.
        /// </summary>
        private TStep DoStopSoundStep(IDictionary stepNode) {
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddStopSoundStep();
        }

        /// <summary>
        /// A missing type object selects the stock sound; volume and play mode are required.
        /// </summary>
        private TStep DoPlaySoundFileStep(IDictionary stepNode) {
            string file = JsonParserUtil.takeMandatoryString(stepNode, "file");
            SoundType type = DoSoundType(JsonParserUtil.takeObject(stepNode, "type", false));
            float volume = DoSoundVolume(stepNode);
            SoundPlayMode mode = DoSoundPlayMode(stepNode);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddPlaySoundFileStep(file, type, volume, mode);
        }

        /// <summary>
        /// The frequency is cast to float before the range check, so the value checked is the one
        /// passed to the builder.
        /// </summary>
        private TStep DoPlayToneStep(IDictionary stepNode) {
            float freq = (float) JsonParserUtil.takeNumber(stepNode, "freq");
            if (!IsValidFrequency(freq)) {
                throw new ProgramValidityException("Frequency is outside valid range: " + freq);
            }
            float dur = DoSoundDuration(stepNode);
            float volume = DoSoundVolume(stepNode);
            SoundPlayMode mode = DoSoundPlayMode(stepNode);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddPlayToneStep(freq, dur, volume, mode);
        }

        /// <summary>
        /// The range is inclusive at both ends: 250 and 10000 pass, and 249.9 fails.
        /// </summary>
        private static bool IsValidFrequency(float freq) {
            return freq >= 250 && freq <= 10000;
        }

        /// <summary>
        /// The note name is checked first, then duration, volume and play mode; all four are
        /// required.
        /// </summary>
        private TStep DoPlayNoteStep(IDictionary stepNode) {
            string note = JsonParserUtil.takeMandatoryString(stepNode, "note");
            ValidateNote(note);
            float dur = DoSoundDuration(stepNode);
            float volume = DoSoundVolume(stepNode);
            SoundPlayMode mode = DoSoundPlayMode(stepNode);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddPlayNoteStep(note, dur, volume, mode);
        }

        /// <summary>
        /// The first check needs a note letter, with an optional # on C, D, F, G or A, followed by
        /// digits. The second check needs the octave digits captured in group 2 to contain a 4, 5
        /// or 6. For example, "C#5" passes, while "A3" matches the pattern and then fails with
        /// "outside valid range".
        /// </summary>
        private static void ValidateNote(string noteName) {
            System.Text.RegularExpressions.Match noteMatch =
                System.Text.RegularExpressions.Regex.Match(noteName, "([CDFGA]#?|[EB])([0-9]+)");
            if (!noteMatch.Success) {
                throw new ProgramValidityException("Note is not valid: '" + noteName + "'");
            }
            string octave = noteMatch.Groups[2].Value;
            if (!System.Text.RegularExpressions.Regex.IsMatch(octave, "[4-6]")) {
                throw new ProgramValidityException("Note is outside valid range: '" + noteName + "'");
            }
        }

        /// <summary>
        /// Zero is allowed; only negative durations throw.
        /// </summary>
        private float DoSoundDuration(IDictionary stepNode) {
            double dur = JsonParserUtil.takeNumber(stepNode, "dur");
            if (dur < 0) {
                throw new ProgramValidityException("Duration must not be negative: " + dur);
            }
            return (float) dur;
        }

        /// <summary>
        /// The bounds are inclusive: 0 and 100 pass, and 100.5 throws.
        /// </summary>
        private float DoSoundVolume(IDictionary stepNode) {
            double volume = JsonParserUtil.takeNumber(stepNode, "vol");
            if (volume < 0) {
                throw new ProgramValidityException("Volume must not be negative: " + volume);
            }
            if (volume > 100) {
                throw new ProgramValidityException("Volume must not be more than 100: " + volume);
            }
            return (float) volume;
        }

        /// <summary>
        /// The mode string must be exactly "wait", "once" or "repeat".
        /// </summary>
        private SoundPlayMode DoSoundPlayMode(IDictionary stepNode) {
            string mode = JsonParserUtil.takeMandatoryString(stepNode, "mode");
            switch (mode) {
            case "wait":   return SoundPlayMode.WaitForCompletion;
            case "once":   return SoundPlayMode.Once;
            case "repeat": return SoundPlayMode.Repeat;
            default:
                throw new ProgramValidityException("Invalid play mode: '" + mode + "'");
            }
        }

        /// <summary>
        /// Custom sound data is Base64 in soundData; a missing value becomes the empty string,
        /// which decodes to an empty byte array. The decoded bytes are passed to RemoveRSFHeader by
        /// reference, so the array given to CustomSound is whatever that call leaves in data.
        /// </summary>
        private SoundType DoSoundType(IDictionary node) {
            if (node == null) {
                return new StockSound();
            }
            string sndtype = JsonParserUtil.takeMandatoryString(node, "sndtype");
            switch (sndtype) {
            case "stock":
                return new StockSound();
            case "custom":
                string soundData = JsonParserUtil.takeString(node, "soundData") ?? "";
                JsonParserUtil.assertNoExtraKeys(node);
                // Convert.FromBase64String throws FormatException for text that is not valid
                // Base64, and that exception is not a ProgramValidityException.
                byte[] data = Convert.FromBase64String(soundData);
                Utils.MediaUtil.RemoveRSFHeader(ref data);
                return new CustomSound(data);
            default:
                throw new ProgramValidityException("Invalid sound type: '" + sndtype + "'");
            }
        }

        /// <summary>
        /// The pattern is optional and the color is mandatory; both are mapped to enums before the
        /// builder call.
        /// </summary>
        private TStep DoBrickLightStep(IDictionary stepNode) {
            string patternStr = JsonParserUtil.takeString(stepNode, "pattern"); // optional
            BrickLEDPattern pattern = DoLEDPattern(patternStr);
            string colorStr = JsonParserUtil.takeMandatoryString(stepNode, "color");
            BrickLEDColor color = DoLEDColor(colorStr);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddBrickLightStep(color, pattern);
        }

        /// <summary>
        /// Only these four exact lower-case names are accepted.
        /// </summary>
        private BrickLEDColor DoLEDColor(string colorStr) {
            switch (colorStr) {
            case "black":  return BrickLEDColor.BLACK;
            case "green":  return BrickLEDColor.GREEN;
            case "red":    return BrickLEDColor.RED;
            case "orange": return BrickLEDColor.ORANGE;
            default:
                throw new ProgramValidityException("Invalid light color: '" + colorStr + "'");
            }
        }

        /// <summary>
        /// A missing pattern arrives as null and maps to CONSTANT, the same as an explicit
        /// "constant".
        /// </summary>
        private BrickLEDPattern DoLEDPattern(string patternStr) {
            switch (patternStr) {
            case null:
            case "constant": return BrickLEDPattern.CONSTANT;
            case "flash":    return BrickLEDPattern.FLASH;
            case "pulse":    return BrickLEDPattern.PULSE;
            default:
                throw new ProgramValidityException("Invalid light pattern: '" + patternStr + "'");
            }
        }

        private TStep DoDrawClear(IDictionary stepNode) {
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddDrawClearStep();
        }

        /// <summary>
        /// The clear and reverse flags default to false when absent, and the point must lie within
        /// the ±10000 screen bounds.
        /// </summary>
        private TStep DoDrawPoint(IDictionary stepNode) {
            bool clear = JsonParserUtil.takeOptionalBoolean(stepNode, "clear", false);
            bool reverse = JsonParserUtil.takeOptionalBoolean(stepNode, "reverse", false);
            float x = (float) JsonParserUtil.takeNumber(stepNode, "x");
            float y = (float) JsonParserUtil.takeNumber(stepNode, "y");
            ValidateScreenPosition(x, y);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddDrawPointStep(x, y, clear, reverse);
        }

        /// <summary>
        /// Both endpoints are checked separately against the same ±10000 bounds.
        /// </summary>
        private TStep DoDrawLine(IDictionary stepNode) {
            bool clear = JsonParserUtil.takeOptionalBoolean(stepNode, "clear", false);
            bool reverse = JsonParserUtil.takeOptionalBoolean(stepNode, "reverse", false);
            float x1 = (float) JsonParserUtil.takeNumber(stepNode, "x1");
            float y1 = (float) JsonParserUtil.takeNumber(stepNode, "y1");
            float x2 = (float) JsonParserUtil.takeNumber(stepNode, "x2");
            float y2 = (float) JsonParserUtil.takeNumber(stepNode, "y2");
            ValidateScreenPosition(x1, y1);
            ValidateScreenPosition(x2, y2);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddDrawLineStep(x1, y1, x2, y2, clear, reverse);
        }

        /// <summary>
        /// The position may be anywhere within ±10000, but width and height must each lie in
        /// [0;10000], so a zero-size rectangle is accepted.
        /// </summary>
        private TStep DoDrawRect(IDictionary stepNode) {
            bool clear = JsonParserUtil.takeOptionalBoolean(stepNode, "clear", false);
            bool reverse = JsonParserUtil.takeOptionalBoolean(stepNode, "reverse", false);
            bool fill = JsonParserUtil.takeOptionalBoolean(stepNode, "fill", false);
            float x = (float) JsonParserUtil.takeNumber(stepNode, "x");
            float y = (float) JsonParserUtil.takeNumber(stepNode, "y");
            ValidateScreenPosition(x, y);
            float width = (float) JsonParserUtil.takeNumber(stepNode, "w");
            float height = (float) JsonParserUtil.takeNumber(stepNode, "h");
            ValidateRectangleSize(width, height);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddDrawRectangleStep(x, y, width, height, fill, clear, reverse);
        }

        /// <summary>
        /// The centre uses the ±10000 bounds and the radius only has to be non-negative; zero is
        /// allowed.
        /// </summary>
        private TStep DoDrawCircle(IDictionary stepNode) {
            bool clear = JsonParserUtil.takeOptionalBoolean(stepNode, "clear", false);
            bool reverse = JsonParserUtil.takeOptionalBoolean(stepNode, "reverse", false);
            bool fill = JsonParserUtil.takeOptionalBoolean(stepNode, "fill", false);
            float x = (float) JsonParserUtil.takeNumber(stepNode, "x");
            float y = (float) JsonParserUtil.takeNumber(stepNode, "y");
            ValidateScreenPosition(x, y);
            float radius = (float) JsonParserUtil.takeNumber(stepNode, "r");
            if (radius < 0) {
                throw new ProgramValidityException("Radius " + radius + " is negative");
            }
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddDrawCircleStep(x, y, radius, fill, clear, reverse);
        }

        /// <summary>
        /// Text and font name are mandatory, and the position comes from a nested pos object whose
        /// unit decides the allowed coordinate range.
        /// </summary>
        private TStep DoDrawText(IDictionary stepNode) {
            string text = JsonParserUtil.takeMandatoryString(stepNode, "text");
            string fontName = JsonParserUtil.takeMandatoryString(stepNode, "font");
            FontID font = DoFontName(fontName);
            bool clear = JsonParserUtil.takeOptionalBoolean(stepNode, "clear", false);
            bool reverse = JsonParserUtil.takeOptionalBoolean(stepNode, "reverse", false);
            IDictionary posNode = JsonParserUtil.takeObject(stepNode, "pos", false);
            ScreenUnit unit;
            float x, y;
            // The pos object's own keys are read and checked inside this call, separately from the
            // step's keys.
            DoTextScreenPosition(posNode, out unit, out x, out y);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddDrawTextStep(text, font, unit, x, y, clear, reverse);
        }

        /// <summary>
        /// The image file name is mandatory; the position is checked against the ±10000 bounds
        /// before the optional flags are read.
        /// </summary>
        private TStep DoDrawImage(IDictionary stepNode) {
            string image = JsonParserUtil.takeMandatoryString(stepNode, "file");
            float x = (float) JsonParserUtil.takeNumber(stepNode, "x");
            float y = (float) JsonParserUtil.takeNumber(stepNode, "y");
            ValidateScreenPosition(x, y);
            bool clear = JsonParserUtil.takeOptionalBoolean(stepNode, "clear", false);
            bool reverse = JsonParserUtil.takeOptionalBoolean(stepNode, "reverse", false);
            JsonParserUtil.assertNoExtraKeys(stepNode);
            return builder.AddDrawImageStep(image, x, y, clear, reverse);
        }

        /// <summary>
        /// Only "normal", "bold" and "large" are accepted.
        /// </summary>
        private FontID DoFontName(string fontName) {
            switch (fontName) {
            case "normal": return FontID.NORMAL;
            case "bold":   return FontID.BOLD;
            case "large":  return FontID.LARGE;
            default:
                throw new ProgramValidityException("Invalid font name: '" + fontName + "'");
            }
        }

        /// <summary>
        /// The unit picks the bounds before x and y are read. Pixels allow -10000 to 10000 on both
        /// axes; grid allows x from 0 to 21 and y from 0 to 12, all inclusive. For example, grid x
        /// 21 passes and 22 throws.
        /// </summary>
        private void DoTextScreenPosition(IDictionary posNode, out ScreenUnit unit, out float x, out float y) {
            string unitKind = JsonParserUtil.takeString(posNode, "unit");
            int minX, minY, maxX, maxY;
            switch (unitKind) {
            case "pixels":
                unit = ScreenUnit.PIXELS;
                minX = minY = -10000;
                maxX = maxY =  10000;
                break;
            case "grid":
                unit = ScreenUnit.GRID;
                minX = minY = 0;
                maxX = 21;
                maxY = 12;
                break;
            default:
                throw new ProgramValidityException("Invalid screen unit: '" + unitKind + "'");
            }
            x = (float) JsonParserUtil.takeNumber(posNode, "x");
            y = (float) JsonParserUtil.takeNumber(posNode, "y");
            if (x < minX || x > maxX) {
                throw new ProgramValidityException("X coordinate " + x + " out of range [" + minX + ";" + maxX + "]");
            }
            if (y < minY || y > maxY) {
                throw new ProgramValidityException("Y coordinate " + y + " out of range [" + minY + ";" + maxY + "]");
            }
            JsonParserUtil.assertNoExtraKeys(posNode);
        }

        /// <summary>
        /// Shared by the point, line, rectangle, circle and image steps; the bounds are inclusive.
        /// </summary>
        private void ValidateScreenPosition(float x, float y) {
            const float minX = -10000f;
            const float minY = -10000f;
            const float maxX = 10000f;
            const float maxY = 10000f;
            if (x < minX || x > maxX) {
                throw new ProgramValidityException("X coordinate " + x + " out of range [" + minX + ";" + maxX + "]");
            }
            if (y < minY || y > maxY) {
                throw new ProgramValidityException("Y coordinate " + y + " out of range [" + minY + ";" + maxY + "]");
            }
        }

        /// <summary>
        /// Zero is a valid width or height; each dimension is checked on its own.
        /// </summary>
        private void ValidateRectangleSize(float w, float h) {
            const float minWH = 0f;
            const float maxWH = 10000f;
            if (w < minWH || w > maxWH) {
                throw new ProgramValidityException("Width " + w + " out of range [" + minWH + ";" + maxWH + "]");
            }
            if (h < minWH || h > maxWH) {
                throw new ProgramValidityException("Height " + h + " out of range [" + minWH + ";" + maxWH + "]");
            }
        }

        /// <summary>
        /// Builds the condition for its ctype and records which contexts that type may appear in,
        /// then rejects it if the current context's bit is not in the mask. For example, a Count
        /// condition in a wait step has mask 2 and is tested with bit 1 &lt;&lt; 0 = 1; since 2
        /// &amp; 1 = 0, it throws. The keys are checked for extras before the context test.
        /// </summary>
        private TCond DoCond(IDictionary condNode, ConditionContext ctx) {
            string ctype = JsonParserUtil.takeString(condNode, "ctype");
            TCond cond;
            int allowedContextMask;
            switch (ctype) {
            case "Never":
                allowedContextMask = ALLOWED_IN_LOOP;
                cond = builder.NewNeverCondition();
                break;
            case "Count":
                double iterations = JsonParserUtil.takeNumber(condNode, "count");
                if (iterations < 0) {
                    throw new ProgramValidityException("Iteration count must be non-negative: " + iterations);
                }
                allowedContextMask = ALLOWED_IN_LOOP;
                // The cast truncates a fractional count toward zero, so 2.7 iterations becomes 2.
                cond = builder.NewCountCondition((int) iterations);
                break;
            case "Time-Elapsed":
                double amount = JsonParserUtil.takeNumber(condNode, "amount");
                if (amount < 0) {
                    throw new ProgramValidityException("Time amount must be non-negative: " + amount);
                }
                allowedContextMask = ALLOWED_IN_WAIT_AND_LOOP;
                cond = builder.NewTimeCondition(amount);
                break;
            case "Absolute":
                double minRange1, maxRange1;
                TAnalogSrc src1 = DoAnalogSource(JsonParserUtil.takeObject(condNode, "source", false),
                    out minRange1, out maxRange1);
                Comparison comp = DoComparison(JsonParserUtil.takeString(condNode, "comparison"));
                double threshold = JsonParserUtil.takeNumber(condNode, "threshold");
                // The threshold must lie within the range that DoAnalogSource reports for the
                // chosen sensor; for example, 150 for Reflected-Light, whose range is [0;100],
                // throws.
                ValidateThreshold(threshold, minRange1, maxRange1);
                allowedContextMask = ALLOWED_EVERYWHERE;
                cond = builder.NewCompareCondition(src1, comp, threshold);
                break;
            case "Relative":
                double minRange2, maxRange2;
                TAnalogSrc src2 = DoAnalogSource(JsonParserUtil.takeObject(condNode, "source", false),
                    out minRange2, out maxRange2);
                ChangeDirection dir2 = DoChangeDirection(JsonParserUtil.takeString(condNode, "type"));
                double amount2 = JsonParserUtil.takeNumber(condNode, "amount");
                allowedContextMask = ALLOWED_IN_WAIT;
                cond = builder.NewChangeCondition(src2, dir2, amount2);
                break;
            case "Discrete":
                int domSize3;
                TDiscreteSrc src3 = DoDiscreteSource(JsonParserUtil.takeObject(condNode, "source", false), out domSize3);
                // is_in becomes a bitmask in which each allowed value sets one bit; its values are
                // checked against the source's domain size.
                uint set3 = DoDiscreteValueSet(JsonParserUtil.takeArray(condNode, "is_in"), domSize3);
                cond = builder.NewDiscreteMembershipCondition(src3, set3);
                allowedContextMask = ALLOWED_EVERYWHERE;
                break;
            case "Discrete-Change":
                int domSize4;
                TDiscreteSrc src4 = DoDiscreteSource(JsonParserUtil.takeObject(condNode, "source", false), out domSize4);
                cond = builder.NewDiscreteChangeCondition(src4);
                allowedContextMask = ALLOWED_EVERYWHERE;
                break;
            default:
                throw new ProgramValidityException("Invalid condition type: " + ctype);
            }
            JsonParserUtil.assertNoExtraKeys(condNode);
            // Shifting by the context's enum value gives its single bit. Time-Elapsed, with mask
            // 3, therefore passes in wait and loop but fails in a switch.
            if ((allowedContextMask & (1 << (int) ctx)) == 0) {
                throw new ProgramValidityException("Conditions of type '" + ctype + "' must not occur in"
                                                   + (ctx != ConditionContext.WAIT_COND ? " loop" : " wait")
                                                   + " context");
            }
            return cond;
        }

        /// <summary>
        /// The bounds are inclusive, and infinite bounds accept every finite threshold.
        /// </summary>
        private void ValidateThreshold(double threshold, double minRange, double maxRange) {
            if (threshold < minRange || threshold > maxRange) {
                throw new ProgramValidityException("Threshold value " + threshold + " is out of the valid range ["
                                                   + minRange + ";" + maxRange + "]");
            }
        }

        /// <summary>
        /// Returns the sensor source together with the value range that an Absolute threshold is
        /// checked against. IR beacon sources also require a channel from 1 to 4. Motor-based
        /// sources take an output port letter; every other source here takes an input port number.
        /// </summary>
        private TAnalogSrc DoAnalogSource(IDictionary srcNode, out double minRange, out double maxRange) {
            string mtype = JsonParserUtil.takeString(srcNode, "mtype");
            TAnalogSrc src;
            switch (mtype) {
            case "Reflected-Light":
                InputPort port1 = DoInputPort(JsonParserUtil.takeString(srcNode, "port"));
                src = builder.NewReflectedLightIntensitySource(port1);
                minRange = 0;
                maxRange = 100;
                break;
            case "Ambient-Light":
                InputPort port2 = DoInputPort(JsonParserUtil.takeString(srcNode, "port"));
                src = builder.NewAmbientLightIntensitySource(port2);
                minRange = 0;
                maxRange = 100;
                break;
            case "IR-Proximity":
                InputPort port3 = DoInputPort(JsonParserUtil.takeString(srcNode, "port"));
                src = builder.NewIRProximitySource(port3);
                minRange = 0;
                maxRange = 100;
                break;
            case "IR-Beacon-Heading":
                InputPort port4 = DoInputPort(JsonParserUtil.takeString(srcNode, "port"));
                int channel4 = DoIRChannel(JsonParserUtil.takeInteger(srcNode, "channel"));
                src = builder.NewIRBeaconHeadingSource(port4, channel4);
                minRange = -25;
                maxRange = 25;
                break;
            case "IR-Beacon-Proximity":
                InputPort port5 = DoInputPort(JsonParserUtil.takeString(srcNode, "port"));
                int channel5 = DoIRChannel(JsonParserUtil.takeInteger(srcNode, "channel"));
                src = builder.NewIRBeaconProximitySource(port5, channel5);
                minRange = 0;
                maxRange = 100;
                break;
            case "US-Distance":
                InputPort port6 = DoInputPort(JsonParserUtil.takeString(srcNode, "port"));
                LengthUnit unit6 = DoLengthUnit(JsonParserUtil.takeString(srcNode, "units"));
                src = builder.NewUltrasonicDistanceSource(port6, unit6);
                minRange = 0;
                // Distance has a lower bound of zero but no upper bound.
                maxRange = double.PositiveInfinity;
                break;
            case "Gyro-Angle":
                InputPort port7 = DoInputPort(JsonParserUtil.takeString(srcNode, "port"));
                src = builder.NewGyroAngleSource(port7);
                // Gyro and motor readings have no bounds, so any finite threshold passes
                // ValidateThreshold.
                minRange = double.NegativeInfinity;
                maxRange = double.PositiveInfinity;
                break;
            case "Gyro-Rate":
                InputPort port8 = DoInputPort(JsonParserUtil.takeString(srcNode, "port"));
                src = builder.NewGyroRateSource(port8);
                minRange = double.NegativeInfinity;
                maxRange = double.PositiveInfinity;
                break;
            case "Motor-Degrees":
                OutputPort port9 = DoOutputPort(JsonParserUtil.takeString(srcNode, "port"));
                src = builder.NewMotorDegreesSource(port9);
                minRange = double.NegativeInfinity;
                maxRange = double.PositiveInfinity;
                break;
            case "Motor-Rotations":
                OutputPort port10 = DoOutputPort(JsonParserUtil.takeString(srcNode, "port"));
                src = builder.NewMotorRotationsSource(port10);
                minRange = double.NegativeInfinity;
                maxRange = double.PositiveInfinity;
                break;
            case "Motor-Speed":
                OutputPort port11 = DoOutputPort(JsonParserUtil.takeString(srcNode, "port"));
                src = builder.NewMotorSpeedSource(port11);
                minRange = double.NegativeInfinity;
                maxRange = double.PositiveInfinity;
                break;
            default:
                throw new ProgramValidityException("Invalid analog source type: " + mtype);
            }
            JsonParserUtil.assertNoExtraKeys(srcNode);
            return src;
        }

        /// <summary>
        /// Returns the source together with its number of possible values, which callers use to
        /// bound value sets. For Brick-Buttons-Check, the buttons list is checked against 6 values,
        /// while the source itself reports a domain of 2.
        /// </summary>
        private TDiscreteSrc DoDiscreteSource(IDictionary srcNode, out int domainSize) {
            string mtype = JsonParserUtil.takeString(srcNode, "mtype");
            TDiscreteSrc src;
            switch (mtype) {
            case "Touch":
                InputPort port1 = DoInputPort(JsonParserUtil.takeString(srcNode, "port"));
                src = builder.NewTouchSource(port1);
                domainSize = 3;
                break;
            case "Color":
                InputPort port2 = DoInputPort(JsonParserUtil.takeString(srcNode, "port"));
                src = builder.NewColorSource(port2);
                domainSize = 8;
                break;
            case "US-Presence":
                InputPort port3 = DoInputPort(JsonParserUtil.takeString(srcNode, "port"));
                src = builder.NewUltrasonicPresenceSource(port3);
                domainSize = 2;
                break;
            case "IR-Remote":
                InputPort port4 = DoInputPort(JsonParserUtil.takeString(srcNode, "port"));
                int channel4 = DoIRChannel(JsonParserUtil.takeInteger(srcNode, "channel"));
                src = builder.NewIRRemoteSource(port4, channel4);
                domainSize = 12;
                break;
            case "Pressed-Brick-Button":
                src = builder.NewPressedBrickButtonSource();
                domainSize = 6;
                break;
            case "Brick-Buttons-Check":
                // The buttons set is validated against the 6-value button domain, which is
                // separate from the domain size this source reports.
                const int domainSize5 = 6;
                uint buttons = DoDiscreteValueSet(JsonParserUtil.takeArray(srcNode, "buttons"), domainSize5);
                ButtonCheckType check = DoButtonCheckType(JsonParserUtil.takeString(srcNode, "check"));
                src = builder.NewBrickButtonsCheckSource(buttons, check);
                domainSize = 2;
                break;
            default:
                throw new ProgramValidityException("Invalid discrete source type: " + mtype);
            }
            JsonParserUtil.assertNoExtraKeys(srcNode);
            return src;
        }

        /// <summary>
        /// The symbols must match exactly, so for example "!=" is rejected; "&lt;&gt;" is the
        /// not-equal form.
        /// </summary>
        private Comparison DoComparison(string comparisonStr) {
            switch (comparisonStr) {
            case "<":  return Comparison.LessThan;
            case ">":  return Comparison.GreaterThan;
            case "=":  return Comparison.Equal;
            case ">=": return Comparison.GreaterThanOrEqual;
            case "<=": return Comparison.LessThanOrEqual;
            case "<>": return Comparison.NotEqual;
            default:
                throw new ProgramValidityException("Invalid comparison type: '" + comparisonStr + "'");
            }
        }

        /// <summary>
        /// Only the three-letter codes "inc", "dec" and "chg" are accepted.
        /// </summary>
        private ChangeDirection DoChangeDirection(string dirStr) {
            switch (dirStr) {
            case "inc": return ChangeDirection.Increase;
            case "dec": return ChangeDirection.Decrease;
            case "chg": return ChangeDirection.AnyChange;
            default:
                throw new ProgramValidityException("Invalid change direction type: '" + dirStr + "'");
            }
        }

        /// <summary>
        /// The check type must be exactly "released", "pressed" or "bumped".
        /// </summary>
        private ButtonCheckType DoButtonCheckType(string checkStr) {
            switch (checkStr) {
            case "released": return ButtonCheckType.Released;
            case "pressed":  return ButtonCheckType.Pressed;
            case "bumped":   return ButtonCheckType.Bumped;
            default:
                throw new ProgramValidityException("Invalid button check type: '" + checkStr + "'");
            }
        }

        /// <summary>
        /// Each value sets bit number value in a 32-bit mask, so [0, 2] gives 1 | 4 = 5; repeated
        /// values set the same bit again and have no further effect. DoDiscreteValue keeps every
        /// value below the domain size, at most 12 here, so the &amp; 31 mask does not change any
        /// value that reaches the shift.
        /// </summary>
        private uint DoDiscreteValueSet(IList srcNode, int domainSize) {
            uint set = 0;
            foreach (object value0 in srcNode) {
                int value = DoDiscreteValue((JsonData) value0, domainSize);
                set |= 1u << (value & 31);
            }
            return set;
        }

        /// <summary>
        /// The value must be an integer from 0 to domainSize - 1; with a domain of 3, the value 3
        /// throws "out of range [0;2]: 3".
        /// </summary>
        private int DoDiscreteValue(JsonData value0, int domainSize) {
            int value = JsonParserUtil.assertInteger(value0);
            if (value < 0 || value >= domainSize) {
                throw new ProgramValidityException("Value in set is out of range [0;" + (domainSize - 1) + "]: " + value);
            }
            return value;
        }

        /// <summary>
        /// All three sizes must be strictly positive, so a zero width or height throws, unlike in
        /// ValidateRectangleSize.
        /// </summary>
        private StretchableDimensions DoStretchableBlockDimensions(IDictionary stepNode) {
            float w = (float) JsonParserUtil.takeNumber(stepNode, "w");
            float h_top = (float) JsonParserUtil.takeNumber(stepNode, "htop");
            float h_bot = (float) JsonParserUtil.takeNumber(stepNode, "hbot");
            if (w <= 0.0f || h_top <= 0.0f || h_bot <= 0.0f) {
                throw new ProgramValidityException("Invalid block dimensions: " + w + "/" + h_top + "/" + h_bot);
            }
            return new StretchableDimensions(w, h_top, h_bot);
        }

        /// <summary>
        /// A null ID is skipped, so steps and comments without an id never collide with each other.
        /// </summary>
        private void AddUsedStepID(string id) {
            if (id == null) {
                return;
            }
            if (usedStepIDs.ContainsKey(id)) {
                throw new ProgramValidityException("Duplicate step ID: '" + id + "'");
            }
            usedStepIDs.Add(id, true);
        }

        /// <summary>
        /// Same rule as AddUsedStepID but in a separate table, so a sequence and a step may share
        /// an ID.
        /// </summary>
        private void AddUsedSequenceID(string id) {
            if (id == null) {
                return;
            }
            if (usedSequenceIDs.ContainsKey(id)) {
                throw new ProgramValidityException("Duplicate sequence ID: '" + id + "'");
            }
            usedSequenceIDs.Add(id, true);
        }

        /// <summary>
        /// Input ports are the strings "1" to "4"; numbers or other spellings fail.
        /// </summary>
        private static InputPort DoInputPort(string v) {
            switch (v) {
            case "1": return InputPort.Port1;
            case "2": return InputPort.Port2;
            case "3": return InputPort.Port3;
            case "4": return InputPort.Port4;
            default:
                throw new ProgramValidityException("Invalid input port: '" + v + "'");
            }
        }

        /// <summary>
        /// Output ports are the upper-case letters "A" to "D".
        /// </summary>
        private static OutputPort DoOutputPort(string v) {
            switch (v) {
            case "A": return OutputPort.PortA;
            case "B": return OutputPort.PortB;
            case "C": return OutputPort.PortC;
            case "D": return OutputPort.PortD;
            default:
                throw new ProgramValidityException("Invalid output port: '" + v + "'");
            }
        }

        /// <summary>
        /// Channels 1 to 4 inclusive pass unchanged; 0 or 5 throws.
        /// </summary>
        private static int DoIRChannel(int v) {
            if (v >= 1 && v <= 4) {
                return v;
            }
            throw new ProgramValidityException("Invalid IR channel: " + v);
        }

        /// <summary>
        /// Only "cm" and "inch" are accepted.
        /// </summary>
        private static LengthUnit DoLengthUnit(string v) {
            switch (v) {
            case "cm":   return LengthUnit.Cm;
            case "inch": return LengthUnit.Inch;
            default:
                throw new ProgramValidityException("Invalid distance unit: '" + v + "'");
            }
        }

        /// <summary>
        /// A missing color arrives as null and fails like any unknown name.
        /// </summary>
        private static CommentColor stringToCommentColor(string s) {
            switch (s) {
            case "green":  return CommentColor.Green;
            case "yellow": return CommentColor.Yellow;
            case "purple": return CommentColor.Purple;
            default:
                throw new ProgramValidityException("Invalid comment color: " + s);
            }
        }

    }

}
