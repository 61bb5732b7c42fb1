using System.Xml;

namespace ProgramConversion {
	/**
	 * An EV3P scope which hosts a SubProgram: a step in a Scope that creates a
	 * sub-Scope and a Scope entry point and exit point to which the current
	 * Sequence should connect. The Scope may need to connect its own body from
	 * its entry point and exit point if the parent scope corresponds to only
	 * part of the body of the subscope, such as a then-block within the body of
	 * an if block from a Flat-Sequence block.
	 */
	public class EV3PConnectedScope {
		public readonly EV3PScope Scope;
		private readonly EV3PSequence entrySeq;
		private readonly EV3PSequence exitSeq;

		public EV3PConnectedScope(EV3PScope scope, EV3PSequence entrySeq, EV3PSequence exitSeq) {
			this.Scope = scope;
			this.entrySeq = entrySeq;
			this.exitSeq = exitSeq;
		}

		/// <summary>
		/// Only the body exit is wired to the scope exit here. The entry side is wired by the entry
		/// sequence through its fallback predecessor connector.
		/// </summary>
		public void Build(XmlElement scopeElement, float deltax, float deltay,
			Connector entryScopeConn, WiringBlockInfo entryBlock,
			Connector exitScopeConn, WiringBlockInfo exitBlock) {
			// The entry sequence is laid out from the scope origin, whatever position it was given
			// when it was created.
			entrySeq.SetPosition(0, 0);
			entrySeq.SetFallbackPredecessorLastConn(entryScopeConn);
			Scope.Build(scopeElement, deltax, deltay, delegate(IWiringScope wiringScope) {
				wiringScope.AddBlock(entryBlock);
				wiringScope.AddBlock(exitBlock);
				ConnectSubScopeToParent(entryScopeConn, entrySeq.FirstBlockConn, exitSeq.LastBlockConn, exitScopeConn, wiringScope);
			});
		}

		private static void ConnectSubScopeToParent(Connector scopeEntry, Connector bodyEntry, Connector bodyExit, Connector scopeExit, IWiringScope wiringScope) {
			XmlElement scopeElement = wiringScope.ScopeElement;
			EV3PProgram program = wiringScope.Program;
			// If the exit sequence has no steps, its LastBlockConn falls back to its predecessor
			// or fallback connector. That connector is wired to the exit instead.
			Connector.Connect(bodyExit, scopeExit, scopeElement, program).WireWithin(wiringScope);
		}
	}
}
