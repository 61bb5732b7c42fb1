/*
 * Hands out increasing integer IDs starting at 20 and writes them, prefixed and escaped, into an
 * element's Id attribute.
 */
using System.Xml;

namespace ProgramConversion {
	public class IDGenerator {
		private const int START_ID = 20;
		private int idCounter = START_ID;
		
		public IDGenerator() {}
		
		public int CreateID() {
			return this.idCounter++;
		}
		
		public string AssignID(XmlElement node, string prefix="") {
			string id = prefix + this.CreateID();
			node.SetAttribute("Id", ExporterUtil.EscapeIdAttrValue(id));
			return id;
		}
	}
}
