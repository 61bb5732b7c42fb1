/*
 * Turns one scope element of a program's XML into builder calls: it reads blocks, wires and
 * comments into a ScopeInfo, then chains the blocks into sequences. DoScopeContents reads each
 * child element. Blocks are stored with their in and out hotspots, wires become target-to-source
 * predecessor links, and comments go straight to the builder. GroupAndAddBlocks then merges paired
 * blocks into their structures and derives successor lists. It repeatedly takes the head of a
 * remaining chain and follows successors whose in hotspot touches the current out hotspot, turning
 * each block into a step through StepImporter. Blocks are removed from ScopeInfo as they are
 * consumed, which ends the loop, and the resulting block-to-sequence map fills the caller's
 * outSeqMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using EV3Programs;
using EV3Programs.Representation;
namespace ProgramConversion {
	/// <summary>
	/// Each DoScopeContents call makes a fresh ScopeInfo, while the builder and step importer are
	/// shared across calls.
	/// </summary>
	public class ScopeImporter<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg> 
		where Seq : class
			where Dur : struct {
		/// <summary>
		/// Subtracted from the entry block's out hotspot y in DoScopeContents to give the origin
		/// that sequence positions are made relative to.
		/// </summary>
		private const float SEQUENCE_IN_HOTSPOT_Y = 94;
		/// <summary>
		/// Subtracted in DoComment when turning a comment's bounds into the y value given to the
		/// builder.
		/// </summary>
		private const float NORMAL_BLOCK_HEIGHT = 276;
	private readonly ProgramBuilder<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg>
	builder;
	private readonly StepImporter<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg>
	stepImporter;
	public ScopeImporter(ProgramBuilder<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg> builder, BundleBuilder<byte[]> bundleBuilder) {
		this.builder = builder;
		// The step importer is given the same builder, so the steps it creates and the sequences
		// made here go into one program.
		stepImporter = new StepImporter<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg>(builder, bundleBuilder);
	}
	/// <summary>
	/// Keeps a built step with its block id, so that after grouping the id can be mapped to its
	/// sequence and passed along with the step.
	/// </summary>
	private class StepWithID {
		public Step step;
		public string id;
	}
	/// <summary>
	/// Per-scope working state; blockInfoById shrinks as GroupAndAddBlocks consumes blocks, so a
	/// block still in it has not yet been placed in a chain.
	/// </summary>
	internal class ScopeInfo {
		public readonly Sc scope;
		public readonly Dictionary<string, BlockInfo> blockInfoById = new Dictionary<string, BlockInfo>();
		/// <summary>
		/// Maps a wire's target id to its source id, so each block has at most one predecessor;
		/// DoWire uses Add, so a second incoming wire to the same block throws.
		/// </summary>
		public readonly Dictionary<string, string> predecessorById = new Dictionary<string, string>();
		/// <summary>
		/// Filled as sequences are built; both included and skipped blocks map to the sequence of
		/// their chain.
		/// </summary>
		public readonly Dictionary<string, NonNull<Seq>>
		sequenceByBlockId = new Dictionary<string, NonNull<Seq>>();
		/// <summary>
		/// Holds the chain from the latest backward walk, with the earliest ancestor on top;
		/// entries go stale once their block has been consumed.
		/// </summary>
		private readonly Stack<BlockInfo>
		seqStarterCandidates = new Stack<BlockInfo>();
		public ScopeInfo(Sc scope) {
			this.scope = scope;
		}
		/// <summary>
		/// Returns null when the block has no incoming wire; the returned id may name a block
		/// already consumed.
		/// </summary>
		public string GetPredecessorBlockID(BlockInfo block) {
			string pred;
			string result = predecessorById.TryGetValue(block.id, out pred) ? pred : null;
			Console.WriteLine("DB| Pred of #" + block.id + " is " + pred);
			return result;
		}
		/// <summary>
		/// Returns null for a block not yet placed, or one that was never placed because it was
		/// ignored.
		/// </summary>
		public Seq GetSequenceByBlockId(string blockID) {
			NonNull<Seq> sequence;
			return sequenceByBlockId.TryGetValue(blockID, out sequence)
				? sequence.value : null;
		}
		/// <summary>
		/// Pairing must run first: it rewires and removes paired blocks, and successor lists are
		/// then built only from the rewired links and the blocks that remain.
		/// </summary>
		public void Prepare() {
			BindPairedStructures();
			CalculateSuccessors();
		}
		/// <summary>
		/// A link with either end missing from blockInfoById, such as one into a removed paired
		/// block, adds no successor.
		/// </summary>
		private void CalculateSuccessors() {
			foreach (KeyValuePair<string, string> entry in predecessorById) {
				BlockInfo successor;
				BlockInfo pred;
				if (blockInfoById.TryGetValue(entry.Key, out successor) && blockInfoById.TryGetValue(entry.Value, out pred)) {
					pred.successors.Add(successor);
				}
			}
		}
		/// <summary>
		/// Each PairedConfigurableMethodCall block is merged into the block named by its
		/// PairedStructure attribute, which must exist or the dictionary indexer throws. The
		/// structure takes over the paired block's inputs and origin and the paired block is
		/// dropped; removals wait for the second loop because blockInfoById is being enumerated.
		/// </summary>
		private void BindPairedStructures() {
			List<string> removeBlocks = new List<string>();
			foreach (KeyValuePair<string, BlockInfo> entry in blockInfoById) {
				BlockInfo block = entry.Value;
				XElement node = block.node;
				if (node.Name == X3Name("PairedConfigurableMethodCall")) {
					string structId = (string)node.Attribute("PairedStructure");
					BlockInfo structure = blockInfoById[structId];
					if (structure.pairedBlock != null) {
						throw new System.IO.IOException("Block is paired with two structures: id='" + block.id + "'");
					}
					structure.pairedBlock = block;
					string pred;
					predecessorById.TryGetValue(block.id, out pred);
					Console.WriteLine("Rewiring #" + pred + " -> #" + block.id + " -> #" + structId);
					// The structure takes over the paired block's incoming wire, so a chain A -> P
					// -> S becomes A -> S. An unwired paired block leaves the structure unwired.
					if (pred != null) {
						predecessorById[structId] = pred;
					}
					structure.SetInputsFrom(block);
					structure.SetOriginFromAdjustingSize(block);
					// The structure now carries the incoming link, so the paired block's own entry
					// is dropped.
					predecessorById.Remove(block.id);
					removeBlocks.Add(block.id);
				}
			}
			foreach (string blockId in removeBlocks) {
				Console.WriteLine("Removing paired block #" + blockId);
				blockInfoById.Remove(blockId);
			}
		}
		/// <summary>
		/// Returns false only once every block has been consumed. Stale stack entries are discarded
		/// first; if none is live, a new backward walk refills the stack, and its top is present
		/// because every pushed block came from blockInfoById.
		/// </summary>
		public bool GetSequenceStarterCandidate(out BlockInfo candidate) {
			if (blockInfoById.Count == 0) {
				seqStarterCandidates.Clear();
				candidate = null;
				return false;
			}
			BlockInfo candidateCandidate;
			while (seqStarterCandidates.Count > 0) {
				candidateCandidate = seqStarterCandidates.Pop();
				if (blockInfoById.ContainsKey(candidateCandidate.id)) {
					candidate = candidateCandidate;
					return true;
				}
			}
			PopulateSeqStarterCandidates();
			candidateCandidate = seqStarterCandidates.Pop();
			if (blockInfoById.ContainsKey(candidateCandidate.id)) {
				candidate = candidateCandidate;
				return true;
			}
			throw new Exception("Invariant breakage - should not happen");
		}
		/// <summary>
		/// Starts at the first block in dictionary order and follows predecessor links backwards
		/// while the predecessor is still present, pushing each block. For example, with wires A to
		/// B and B to C and C found first, the pushes are C, B, A, so A is popped first.
		/// </summary>
		private void PopulateSeqStarterCandidates() {
			BlockInfo runningCandidate = System.Linq.Enumerable.First(blockInfoById).Value;
			do {
				seqStarterCandidates.Push(runningCandidate);
				string predId;
				BlockInfo pred;
				if (predecessorById.TryGetValue(runningCandidate.id, out predId)
				&& blockInfoById.TryGetValue(predId, out pred)) {
					runningCandidate = pred;
				} else {
					break;
				}
			} while (true);
		}
		/// <summary>
		/// A null list does nothing; each requested block id must already be placed in a sequence,
		/// or the dictionary indexer throws.
		/// </summary>
		public void SetSequencesForIDs(IList<BlockToSeqMapping<Seq>> kvList) {
			if (kvList == null) {
				return;
			}
			foreach (BlockToSeqMapping<Seq> kvp in kvList) {
				kvp.sequence = sequenceByBlockId[kvp.blockID].value;
			}
		}
	}
		/// <summary>
		/// Matches the first N(token:token) group and captures everything after it, so DoJoints can
		/// apply it again to the rest; "N(a:SequenceOut)N(b:SequenceIn)" gives a, SequenceOut and
		/// the remainder "N(b:SequenceIn)".
		/// </summary>
		private static string NEXT_NODE = "N\\((\\w+):(\\w+)\\)(.*)\\s*$";
		/// <summary>
		/// outSeqMap may be null; entryID, when given, must name a block in this scope, because its
		/// out hotspot sets the origin for all sequence positions. A child element in any other
		/// namespace throws IOException.
		/// </summary>
		public void DoScopeContents(XElement scopeNode, Sc scope,
			IList<BlockToSeqMapping<Seq>> outSeqMap, string entryID) {
		Console.WriteLine("/---------- Scope " + (string)scopeNode.Attribute("Id"));
		ScopeInfo scopeInfo = new ScopeInfo(scope);
		foreach (XElement node in scopeNode.Elements()) {
			switch (node.Name.NamespaceName) {
				case "http://www.ni.com/PlatformFramework":
					switch (node.Name.LocalName) {
						case "Wire":
							DoWire(node, scopeInfo);
							break;
						default:
							break;
					}
					break;
				case "http://www.ni.com/X3":
					switch (node.Name.LocalName) {
						case "X3Comment":
							DoComment(node, scopeInfo);
							break;
						default:
							DoBlock(node, scopeInfo);
							break;
					}
					break;
				default:
					throw new System.IO.IOException("Unrecognized element: " + node.Name);
			}
		}
		// The origin is read before grouping, which removes blocks from blockInfoById. For
		// example, an entry out hotspot of (300, 500) gives origin (300, 406), and a chain head at
		// (350, 420) is then placed at (50, 14).
		IntPoint scopeOrigin = entryID != null ?
			scopeInfo.blockInfoById[entryID].OutHotspot - new IntPoint(0, (int)SEQUENCE_IN_HOTSPOT_Y) :
			new IntPoint(0, 0);
		GroupAndAddBlocks(scopeInfo, outSeqMap, scopeOrigin);
		// Runs after grouping so that every block listed in outSeqMap already has its sequence.
		scopeInfo.SetSequencesForIDs(outSeqMap);
		Console.WriteLine("\\---------- Scope");
	}
	/// <summary>
	/// A block with no recognized in or out terminal gets hotspot (0, 0) on that side; a duplicate
	/// id throws from Dictionary.Add.
	/// </summary>
	private void DoBlock(XElement blockNode, ScopeInfo scopeInfo) {
		Point inHotspot = DoTerminalHotspot(FindInTerminal(blockNode));
		Point outHotspot = DoTerminalHotspot(FindOutTerminal(blockNode));
		BlockInfo info = new BlockInfo(blockNode, inHotspot, outHotspot);
		string id = info.id;
		Console.WriteLine("Block #" + id + ": " + blockNode.Name);
		scopeInfo.blockInfoById.Add(id, info);
	}
	/// <summary>
	/// Invisible-facade wires add no link; a visible wire adds one predecessor link per target, all
	/// sharing the wire's single source.
	/// </summary>
	private void DoWire(XElement wire, ScopeInfo scopeInfo) {
		Console.WriteLine("Wire Facade:" + wire.Attribute("Facade") + " #" + (int?)wire.Attribute("Id") + ": " + wire.Attribute("Joints"));
		XAttribute facade = wire.Attribute("Facade");
		if (facade != null && "WireInvisibleFacade".Equals(facade.Value)) {
			Console.WriteLine("Skipping Wire with Facade='WireInvisibleFacade'");
			return;
		}
		string fromNodeId;
		string fromTerminalType;
		List<string> toNodeIds;
		List<string> toTerminalTypes;
		// A Joints value with no target group returns false, and the wire then adds no link.
		bool didDoExtraJoints = DoJoints((string)wire.Attribute("Joints"), out fromNodeId, out fromTerminalType, out toNodeIds, out toTerminalTypes);
		if (didDoExtraJoints) {
			Console.WriteLine("Wire: " + fromNodeId + ":" + fromTerminalType + " -> " + toNodeIds + ":" + toTerminalTypes);
			// When the second token is not a sequence or data terminal name, that token itself is
			// used as the block id: N(x:SequenceOut) yields x, while N(x:b7) yields b7.
			if (fromTerminalType != "SequenceOut" && fromTerminalType != "Output") {
				fromNodeId = fromTerminalType;
			}
			for (int i = 0; i < toNodeIds.Count; i++) {
				string toNodeId = toNodeIds [i];
				string toTerminalType = toTerminalTypes [i];
				if (toTerminalType != "SequenceIn" && toTerminalType != "Input") {
					toNodeId = toTerminalType;
				}
				Console.WriteLine("Wire from " + fromNodeId + " to " + toNodeId);
				scopeInfo.predecessorById.Add(toNodeId, fromNodeId);
			}
		}
	}
	/// <summary>
	/// Comments go straight to the builder and take no part in sequence grouping.
	/// </summary>
	private void DoComment(XElement comment, ScopeInfo scopeInfo) {
		Console.WriteLine("Comment #" + (int?)comment.Attribute("Id") + ":");
		string bounds = (string)comment.Attribute("Bounds");
		Bounds b = ImportUtil.DoBounds(bounds);
		CommentColor colorStr = DoCommentColor((string)comment.Element(X3Name("p.CommentColor")));
		string textStr = DoCommentText((string)comment.Element(X3Name("p.Text")));
		Console.WriteLine("DB| Comment: " + b + " / " + colorStr + " : <" + textStr + ">");
		// The y value is the top edge minus a normal block height (276), as the exporter places a
		// comment one block height above its y. For example, origin.y 100 with h 50 gives
		// 100 + 50 - 276 = -126.
		builder.AddComment(scopeInfo.scope, (int)b.origin.x, (int)(b.origin.y + b.h - NORMAL_BLOCK_HEIGHT), (int)b.w, (int)b.h, colorStr, textStr, null);
	}
	private string SequenceID(BlockInfo block) {
		return "seq" + block.id;
	}
	/// <summary>
	/// mustAddSeqs lists block ids whose sequence must exist even when the block produced only a
	/// skipped step.
	/// </summary>
	private void GroupAndAddBlocks(ScopeInfo scopeInfo, IList<BlockToSeqMapping<Seq>> mustAddSeqs, IntPoint scopeOrigin) {
		List<string> mustAddSeqIDs = new List<string>();
		if (mustAddSeqs != null) {
			foreach (BlockToSeqMapping<Seq> mapping in mustAddSeqs) {
				mustAddSeqIDs.Add(mapping.blockID);
			}
		}
		foreach (KeyValuePair<string, BlockInfo> e in scopeInfo.blockInfoById) {
			Console.WriteLine("DB| block: #" + e.Key + " -> " + e.Value.node.Name);
		}
		foreach (KeyValuePair<string, string> e in scopeInfo.predecessorById) {
			Console.WriteLine("DB| wire: #" + e.Value + " -> " + e.Key);
		}
		scopeInfo.Prepare();
		BlockInfo seqStarter;
		// Each pass consumes one chain from its head, and the loop ends when
		// GetSequenceStarterCandidate finds blockInfoById empty.
		while (scopeInfo.GetSequenceStarterCandidate(out seqStarter)) {
			Console.WriteLine("DB| SeqStarter: #" + seqStarter.id);
			string seqID = SequenceID(seqStarter);
			string precBlockID = scopeInfo.GetPredecessorBlockID(seqStarter);
			// Null when the head has no incoming wire or its predecessor produced no sequence; a
			// non-null value is passed to AddSequence.
			Seq precSeq = precBlockID != null ? scopeInfo.GetSequenceByBlockId(precBlockID) : null;
			Console.WriteLine("DB| predSeq: " + precSeq);
			List<StepWithID> includeSteps = new List<StepWithID>();
			List<StepWithID> skipStepsBackup = new List<StepWithID>();
			bool includesSetRangerLightColorStep = false;
			BlockInfo block = seqStarter;
			do {
				BlockInfo has = block;
				Console.WriteLine("DB| Group: processing block #" + has.id);
				bool ignoreStepAndBlock;
				bool skipStep;
				// ignoreStepAndBlock ends the chain here and leaves the block with no sequence;
				// skipStep keeps the block in the chain but its step is not added.
				Step step = stepImporter.BuildStep(has, out ignoreStepAndBlock, out skipStep);
				Console.WriteLine("DB| Adding step: " + step + " // " + ignoreStepAndBlock + "," + skipStep);
				if (ignoreStepAndBlock) {
					block = null;
				} else {
					List<StepWithID> list = skipStep ? skipStepsBackup : includeSteps;
					list.Add(new StepWithID {
						step = step,
						id = has.id
					});
					// A skipped block that the caller needs mapped forces a sequence to be kept
					// even when the chain has no included step.
					if (skipStep && mustAddSeqIDs.Contains(has.id)) {
						includesSetRangerLightColorStep = true;
					}
					// Only a successor whose in hotspot touches this block's out hotspot continues
					// the chain; any others stay in blockInfoById and start their own chains
					// later.
					block = FindNaturalSuccessor(has);
					Console.WriteLine("DB| Add block: #" + has.id);
				}
				// Every visited block is removed, ignored ones too, so each pass shrinks
				// blockInfoById and the outer loop ends.
				scopeInfo.blockInfoById.Remove(has.id);
			} while (block != null);
			if (includeSteps.Count > 0 || includesSetRangerLightColorStep) {
				IntPoint seqOrigin = seqStarter.Origin - scopeOrigin;
				// A new sequence is added when there are included steps or no preceding sequence;
				// a chain of only skipped steps after an existing sequence is mapped onto that
				// sequence instead.
				NonNull<Seq> wrapper = (includeSteps.Count != 0 || precSeq == null)
			? builder.AddSequence(scopeInfo.scope, seqOrigin.x, seqOrigin.y, seqID, precSeq)
			: new NonNull<Seq>(precSeq);
				foreach (StepWithID sid in includeSteps) {
					scopeInfo.sequenceByBlockId.Add(sid.id, wrapper);
					builder.AddStepToSequence(wrapper.value, sid.step, sid.id);
				}
				// Skipped blocks are mapped to the sequence, but their steps are not added to it.
				foreach (StepWithID sid in skipStepsBackup) {
					Console.WriteLine("DB| Included skipped step: " + sid.id);
					scopeInfo.sequenceByBlockId.Add(sid.id, wrapper);
				}
			} else {
				// With no included step and no forced mapping, the chain makes no sequence and its
				// skipped blocks stay unmapped.
				foreach (StepWithID sid in skipStepsBackup) {
					Console.WriteLine("DB| Excluded skipped step: " + sid.id);
				}
			}
		}
	}
	/// <summary>
	/// Returns the first successor in list order whose in hotspot exactly equals this block's out
	/// hotspot, or null if none does.
	/// </summary>
	private BlockInfo FindNaturalSuccessor(BlockInfo block) {
		Console.WriteLine("DB| FindNaturalSuccessor: #" + block.id + " has " + block.successors.Count + " candidates");
		foreach (BlockInfo successor in block.successors) {
			Console.WriteLine("DB| succ test: " + block.OutHotspot + " vs " + successor.InHotspot);
			if (block.OutHotspot == successor.InHotspot) {
				return successor;
			} else {
				Console.WriteLine("DB| Skipping successor candidate #" + successor.id);
			}
		}
		return null;
	}
		/// <summary>
		/// Orange maps to Yellow; any other value, including null from a missing element, falls
		/// back to Purple.
		/// </summary>
		private static CommentColor DoCommentColor(string v) {
		switch (v) {
			case "Green":
				return CommentColor.Green;
			case "Orange":
				return CommentColor.Yellow;
			case "Purple":
				return CommentColor.Purple;
			default:
				return CommentColor.Purple;
		}
	}
	/// <summary>
	/// Only a fully quoted value is unquoted, and only then are the exporter's escapes undone: a
	/// literal backslash-n becomes a newline and a backslash-quote a quote.
	/// </summary>
	private static string DoCommentText(string v) {
		Console.WriteLine("DB| DoCommentText: v='" + v + "'");
		// remove quotation marks around the string
		Match match = Regex.Match(v, "^\"(.*)\"$");
		if (match.Success) {
			v = match.Groups [1].Value;
			v = v.Replace("\\n", "\n").Replace("\\\"", "\"");
		}
		return v;
	}
		/// <summary>
		/// Targets are read by matching the captured remainder again until a match fails. The
		/// method returns true only when at least one target follows the source group.
		/// </summary>
		private static bool DoJoints(string v, out string fromId, out string fromType,
			out List<string> toIds, out List<string> toTypes) {
			Match match = Regex.Match(v, NEXT_NODE);
			if (match != null) {
				fromId = match.Groups [1].Value;
				fromType = match.Groups [2].Value;
				toIds = new List<string>(4);
				toTypes = new List<string>(4);
				bool foundAny = false;
				while (true) {
					match = Regex.Match(match.Groups [3].Value, NEXT_NODE);
					if (match == null || !match.Success) {
						break;
					}
					foundAny = true;
					toIds.Add(match.Groups [1].Value);
					toTypes.Add(match.Groups [2].Value);
				}
				return foundAny;
			} else {
				fromId = fromType = null;
				toIds = toTypes = null;
				return false;
			}
		}
	/// <summary>
	/// Tries the SequenceIn terminal, then Input, then a left-docked SequenceBorderNode;
	/// SingleOrDefault throws if any step finds more than one match, and null means no in terminal
	/// was found.
	/// </summary>
	private static XElement FindInTerminal(XElement blockNode) {
		XElement inTerm = FindTerminal(blockNode, "SequenceIn");
		if (inTerm == null) {
			inTerm = FindTerminal(blockNode, "Input");
		}
		if (inTerm == null) {
			inTerm = blockNode.Elements(X3Name("SequenceBorderNode")).Where(e =>
			(string)e.Attribute("Docking") == "Left").SingleOrDefault();
		}
		return inTerm;
	}
	/// <summary>
	/// Same search as FindInTerminal, using SequenceOut, then Output, then a right-docked border
	/// node.
	/// </summary>
	private static XElement FindOutTerminal(XElement blockNode) {
		XElement outTerm = FindTerminal(blockNode, "SequenceOut");
		if (outTerm == null) {
			outTerm = FindTerminal(blockNode, "Output");
		}
		if (outTerm == null) {
			outTerm = blockNode.Elements(X3Name("SequenceBorderNode")).Where(e =>
			(string)e.Attribute("Docking") == "Right").SingleOrDefault();
		}
		return outTerm;
	}
	private static XElement FindTerminal(XElement blockNode, string terminalID) {
		XElement terminal = blockNode.Elements("{http://www.ni.com/PlatformFramework}Terminal").
		Where(ct => (string)ct.Attribute("Id") == terminalID).SingleOrDefault();
		return terminal;
	}
	/// <summary>
	/// A border node's hotspot is the center of the docked edge of its bounds, or the bounds center
	/// for any other docking value; a terminal uses its own Hotspot coordinate.
	/// </summary>
	private static Point DoTerminalHotspot(XElement terminalNode) {
		if (terminalNode == null) {
			return new Point(0, 0);
		}
		if (terminalNode.Name.LocalName == "SequenceBorderNode") {
			string bounds = (string)terminalNode.Attribute("Bounds");
			Bounds b = ImportUtil.DoBounds(bounds);
			string docking = (string)terminalNode.Attribute("Docking");
		switch (docking) {
			case "Left":
				return b.LeftCenter();
			case "Right":
				return b.RightCenter();
			default:
				return b.Center();
		}
		} else {
			string hotspot = (string)terminalNode.Attribute("Hotspot");
			return ImportUtil.DoCoordinate(hotspot);
		}
	}
	private static System.Xml.Linq.XName X3Name(string localName) {
		return System.Xml.Linq.XName.Get(localName, "http://www.ni.com/X3");
	}
	}
}
