/*
 * Base for steps the exporter builds itself: Build writes the step's XML elements and reports its
 * width and connectors, while the block definition lookups used for ordinary steps throw.
 */
using System;
using System.Xml;
using Persistence;

namespace ProgramConversion {
	public abstract class ExporterInternalStep : Step {
		public abstract XmlElement[] Build(EV3PProgram program, IWiringScope wiringScope, float x0, float y0, out float width, out Connector inConn, out Connector outConn, int xOffset = 0);
		
		protected ExporterInternalStep() {}
		
		public override BlockDefs.IBlockDefinition GetBlockDefinition() {
			throw new Exception("shouldn't-happen");
		}
		
		public override BlockDefs.IBlockModeDefinition GetBlockModeDefinition() {
			throw new Exception("shouldn't-happen");
		}
	}
}
