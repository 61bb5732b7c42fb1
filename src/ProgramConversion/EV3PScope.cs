/*
 * Holds the sequences and other items placed in one scope and writes them into a given XML
 * element. Build first builds every sequence, then every other inhabitant, then runs an optional
 * caller action, and only then routes wires. This order means every block and wire registered by
 * the earlier steps is known to the router. The nested Builder is the wiring scope handed to all
 * of them: it feeds blocks to a wire router, collects wires in a list, and routes each wire end in
 * RouteWires.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ProgramConversion {
	public class EV3PScope {
		public readonly EV3PProgram Program;
		public readonly List<EV3PSequence> sequences;
		public readonly List<IScopeInhabitant> inhabitants;
		
		public EV3PScope(EV3PProgram program) {
			this.Program = program;
			this.sequences = new List<EV3PSequence>();
			this.inhabitants = new List<IScopeInhabitant>();
		}
		
		public void AddSequence(EV3PSequence seq) {
			this.sequences.Add(seq);
		}
		
		public void Add(IScopeInhabitant item) {
			this.inhabitants.Add(item);
		}
		
		/// <summary>
		/// deltax and deltay are passed unchanged to each sequence and inhabitant as offsets for
		/// their positions.
		/// </summary>
		public void Build(XmlElement scopeElement, float deltax, float deltay,
						 Action<IWiringScope> actionWithinScope // this is used for layout Wire boards etc.
						) {
			// Each Build call creates a new Builder, so blocks and wires from one call are never
			// routed together with those of another.
			var buildInterface = new Builder(scopeElement, this.Program);
			foreach(EV3PSequence seq in this.sequences) {
				seq.Build(buildInterface, deltax, deltay);
			}
		
			foreach(IScopeInhabitant o in this.inhabitants) {
				o.Build(scopeElement, this.Program, buildInterface, deltax, deltay);
			}
			
			// custom stuff within the scope build
			if(actionWithinScope != null) {
				actionWithinScope(buildInterface);
			}

			// finish by computing wires
			buildInterface.RouteWires();
		}
		
	
		public class Builder : IWiringScope {
			/// <summary>
			/// All blocks are registered with the router under this one scope ID.
			/// </summary>
			const string SCOPE_ID = "";

			private readonly XmlElement scopeElement;
			private readonly EV3PProgram program;
		
			private readonly WireRouting.WireRouter wireRouter ;
			
			private readonly List<Wire> wires = new List<Wire>();
		
			public Builder(XmlElement scopeElement, EV3PProgram program) {
				this.scopeElement = scopeElement;
				this.program = program;
				this.wireRouter = new WireRouting.WireRouter(7.0f);
				// Each new builder clears Connector's static wire cache.
				Connector.ClearWireCache();
			}
			
			public XmlElement ScopeElement { get { return this.scopeElement; } }
			public EV3PProgram Program { get { return this.program; } }

			public void AddWire(Wire wire) {
				// Contains uses the wire's equality, so adding the same wire twice keeps a single
				// entry.
				if(!this.wires.Contains(wire))
					this.wires.Add(wire);
			}
			
			public void AddBlock(WiringBlockInfo block) {
				this.wireRouter.AddBlock(block.ID, SCOPE_ID, block.Rect, block.WireY);
				Console.WriteLine("DB| WireRouter block ID: " + block.ID + " in "+ this.GetHashCode());
			}
			
			public void RouteWires() {
				foreach(Wire wire in this.wires) {
					
					// Each destination is routed separately from the same source block. destIDs
					// and DestBlockIDs are paired by index, so DestBlockIDs needs at least as many
					// entries as destIDs.
					for (int i=0; i<wire.destIDs.Count; i++) { // there can be multiple ends to a wire
						string destPin = wire.destIDs[i];
						string destBlockID = wire.DestBlockIDs[i];
						
						var path = this.wireRouter.GetWirePath(wire.SrcBlockID, destBlockID);
						
						wire.WireRoutedToTarget(path, destPin);
						
						Console.WriteLine ("DB| RouteWires: mock routing: "+wire.WireElement.OuterXml);
						Console.WriteLine("DB| Wire IDs: '" + wire.SrcBlockID + "' -> '" + destBlockID + "'  in " + this.GetHashCode());
						Console.WriteLine("DB| Calculated route: " + path);
					}
				}
			}
		}
	}
}
