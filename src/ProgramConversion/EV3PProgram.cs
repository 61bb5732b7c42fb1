/*
 * Wraps the XML document being exported and hands out element IDs from one counter per program, so
 * all of the program's numbered IDs differ. The tablet and desktop subclasses each locate the
 * block diagram element in their own template and choose an ID prefix. The tablet form uses no
 * prefix. The desktop form uses "w" for elements named Wire and "n" for all others.
 */
using System;
using System.Xml;

namespace ProgramConversion {
	public abstract class EV3PProgram {
		protected readonly XmlDocument document;
		
		public abstract XmlElement BlockDiagramNode();
		public abstract string IdPrefix();
		
		/// <summary>
		/// Starts at 20 and is shared by AssignID and CreateID.
		/// </summary>
		protected readonly IDGenerator idGen = new IDGenerator();
		
		protected EV3PProgram (XmlDocument doc) {
			this.document = doc;
		}
		
		public virtual string AssignID(XmlElement node) {
			return this.idGen.AssignID(node);
		}
		
		public virtual string CreateID() {
			// The prefix is added only to the returned string, e.g. "n20" for a first desktop
			// call.
			return this.IdPrefix()+this.idGen.CreateID();
		}
		
		public virtual XmlElement CreateElement(string localName, string namespc) {
			return this.document.CreateElement(localName, namespc);
		}
		
		public string ToXmlString() {
			return ExporterUtil.DocToString (this.document);
		}
		
		public XmlDocument GetXML() {
			return this.document;
		}
	}
	
	internal class EV3PTabletProgram : EV3PProgram {
		private NamespacesTablet NS;
		
		public EV3PTabletProgram(XmlDocument doc) : base(doc) {
			this.NS = new NamespacesTablet();
		}

		public override XmlElement BlockDiagramNode() {
			// The two-argument indexer returns the first child element with that name and
			// namespace, or null when the template lacks it.
			return document.DocumentElement ["VirtualInstrument", NS.LV_NS]
						   ["BlockDiagram", NS.LV_NS];
		}
		
		public override string IdPrefix() {
			return String.Empty;
		}
	}
	
	internal class EV3PDesktopProgram : EV3PProgram {
		private NamespacesDesktop NS;
		
		public EV3PDesktopProgram(XmlDocument doc) : base(doc) {
			this.NS = new NamespacesDesktop();
		}
		
		public override XmlElement BlockDiagramNode() { 
			return document.DocumentElement ["Namespace", NS.D_SOURCE_NS]
						   ["VirtualInstrument", NS.D_VIRT_NS]
						   ["BlockDiagram", this.NS.D_VIRT_NS] ;
		}
		
		public override string IdPrefix() {
			return "n";
		}
		
		public override string AssignID(XmlElement node) {
			// The counter is shared across prefixes: a node given n20 followed by a wire gives
			// w21.
			string idPrefix = node.Name == "Wire" ? "w" : this.IdPrefix();
			return this.idGen.AssignID(node, idPrefix);
		}
	}
}
