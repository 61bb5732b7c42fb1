/*
 * Collects steps for one flat run of blocks and, on Build, lays them out left to right from its
 * start position plus the scope offset. Each step's elements are appended to the scope element and
 * chained to the previous step. The first in-connector and last out-connector are exposed so that
 * neighbours can wire to them. A predecessor must be built first, because its LastBlockConn is
 * read here.
 */
using System.Collections.Generic;
using System.Xml;

namespace ProgramConversion {
	// A class that builds a sequence of steps describing a flat sequence
	public class EV3PSequence {
		private readonly EV3PSequence predecessor;
		private float x0;
		private float y0;
		private Connector fallbackPredecessorLastConn;
		private readonly List<ExporterInternalStep> steps = new List<ExporterInternalStep>();

		public EV3PSequence(EV3PSequence predecessor, float x0, float y0) {
			this.predecessor = predecessor;
			this.x0 = x0;
			this.y0 = y0;
		}

		public Connector FirstBlockConn { get; private set; }
		public Connector LastBlockConn { get; private set; }

		public void SetPosition(float x0, float y0) {
			this.x0 = x0;
			this.y0 = y0;
		}

		public void AddStep(ExporterInternalStep step) {
			steps.Add(step);
		}

		public void SetFallbackPredecessorLastConn(Connector connector) {
			this.fallbackPredecessorLastConn = connector;
		}

		public void Build(EV3PScope.Builder scopeBuilder, float deltax, float deltay) {
			SeqBuilder seqBuilder = new SeqBuilder(scopeBuilder);

			float x = x0 + deltax;
			float y = y0 + deltay;
			// NOTE: do not include header height in y here
			if (steps.Count > 0) {
				foreach (ExporterInternalStep step in steps) {
					float w; Connector inConn, outConn;
					// Each step reports its width, which advances x so steps sit end to end;
					// widths 50 and 30 starting at x 10 place the steps at 10 and 60.
					XmlElement[] elements = step.Build(scopeBuilder.Program, scopeBuilder, x, y, out w, out inConn, out outConn, 23);
					seqBuilder.AddBlock(elements, inConn, outConn);

					x += w;
				}

				this.FirstBlockConn = seqBuilder.FirstBlockConn;
				this.LastBlockConn = seqBuilder.LastBlockConn;

				// hook this up to any predecessor
				if (this.predecessor != null) {
					// A predecessor takes priority, and the fallback connector is used only when
					// none was given.
					seqBuilder.AddWire(predecessor.LastBlockConn, FirstBlockConn).WireWithin(scopeBuilder);
				} else if (this.fallbackPredecessorLastConn != null) {
					seqBuilder.AddWire(this.fallbackPredecessorLastConn, FirstBlockConn).WireWithin(scopeBuilder);
				}
			} else {
				// An empty sequence adds no blocks but passes the incoming connector on as its own
				// LastBlockConn, so a successor still wires to whatever came before;
				// FirstBlockConn is not assigned here.
				this.LastBlockConn = this.predecessor == null
					? this.fallbackPredecessorLastConn : predecessor.LastBlockConn;
			}
		}

		private class SeqBuilder {
			private readonly EV3PScope.Builder scopeBuilder;
			private Connector firstBlockConn;
			private Connector lastBlockConn;

			public SeqBuilder(EV3PScope.Builder scopeBuilder) {
				this.scopeBuilder = scopeBuilder;
			}

			public Connector FirstBlockConn { get { return this.firstBlockConn; } }
			public Connector LastBlockConn { get { return this.lastBlockConn; } }

			public void AddBlock(XmlElement[] elements, Connector inConn, Connector outConn) {
				foreach (XmlElement element in elements) {
					this.scopeBuilder.ScopeElement.AppendChild(element);
				}
				UpdateConnectors(inConn, outConn);
			}

			private void UpdateConnectors(Connector inConn, Connector outConn) {
				// The first block only records its in-connector; each later block is wired
				// straight from the previous block's out-connector.
				if (firstBlockConn == null) {
					this.firstBlockConn = inConn;
				} else {
					AddWire(lastBlockConn, inConn).WireDirectly();
				}
				this.lastBlockConn = outConn;
			}

			public Wire AddWire(Connector fromConn, Connector toConn) {
				return Connector.Connect(fromConn, toConn, scopeBuilder.ScopeElement, scopeBuilder.Program);
			}
		}
	}
}
