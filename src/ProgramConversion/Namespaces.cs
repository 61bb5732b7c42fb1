/*
 * Supplies the XML namespace URIs used when writing exported documents. The shared ones come back
 * as fixed strings from concrete getters, while the four abstract properties let each subclass
 * choose namespaces for loops, blocks, terminals and selectors.
 */
namespace ProgramConversion {
	// Namespaces relevant for exporting
	public abstract class Namespaces {
		public string LV_NS {
			get {
				return "http://www.ni.com/LabVIEW.VI";
			}
		}
		public string X3_NS {
			get {
				return "http://www.ni.com/X3";
			}
		}
		public string PF_NS {
			get {
				return "http://www.ni.com/PlatformFramework";
			}
		}
		public string D_PROJ_NS {
			get {
				return "http://www.ni.com/Project.xsd";
			}
		}
		public string D_SOURCE_NS {
			get {
				return "http://www.ni.com/SourceModel.xsd";
			}
		}
		public string D_EXTFILE_NS {
			get {
				return "http://www.ni.com/ExternalFile.xsd";
			}
		}
		public string D_VIRT_NS {
			get {
				return "http://www.ni.com/VirtualInstrument.xsd";
			}
		}
		public abstract string WhileLoopNamespace { get; }
		public abstract string BlockNamespace { get; }
		public abstract string TerminalNamespace { get; }
		public abstract string SelectorNamespace { get; }
	}
}
