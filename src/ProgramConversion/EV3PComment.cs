/*
 * Turns one stored comment box into an XML child of a scope element, in the shape the given
 * program type expects. Build picks the tag and namespace from the program's runtime type, appends
 * the element and records its shifted bounds with the wiring scope. It then adds tablet-only or
 * desktop-only content. Any other program type throws before anything is added.
 */
using System.Xml;

namespace ProgramConversion {
	// A comment for an EV3 program
	class EV3PComment : IScopeInhabitant {
		private readonly float x0;
		private readonly float y0;
		private readonly float w;
		private readonly float h;
		private readonly string color;
		private readonly string comment;

		private readonly Namespaces NS;

		public EV3PComment(float x0, float y0, float w, float h, string color, string comment) {
			this.x0 = x0;
			this.y0 = y0;
			this.w = w;
			this.h = h;
			this.color = color;
			this.comment = comment;
			this.NS = new NamespacesTablet();
		}

		public void Build(XmlElement scopeElement, EV3PProgram program, IWiringScope wiringScope, float deltax, float deltay) {
			string ns = null;
			string tag = null;
			if (program is EV3PTabletProgram) {
				tag = "X3Comment";
				ns = NS.X3_NS;
			} else if (program is EV3PDesktopProgram) {
				tag = "Comment";
				ns = NS.D_VIRT_NS;
			} else {
				throw new System.NotSupportedException("EV3PProgram type '" + program + "' is not supported");
			}
			XmlElement commentElt = ExporterUtil.AddChild(scopeElement, tag, ns);
			// The stored position is moved by the caller's deltas, and y by a further fixed -138,
			// before the bounds are written and registered.
			wiringScope.AddBlock(ExporterUtil.SetBoundsRaw(commentElt, x0 + deltax, y0 + deltay - 138f, w, h, 0f));

			if (program is EV3PTabletProgram) {
				program.AssignID(commentElt);
				ExporterUtil.AddChild(commentElt, "p.CommentColor", ns, color);
				ExporterUtil.AddChild(commentElt, "p.FontSize", ns, "14");
				ExporterUtil.AddChild(commentElt, "p.Text", ns, EscapeComment(comment));
			}

			if (program is EV3PDesktopProgram) {
				// ignored color
				commentElt.SetAttribute("SizeMode", "User");
				commentElt.SetAttribute("AttachStyle", "Free");
				ExporterUtil.AddChild(commentElt, "Content", ns, comment);
			}
		}

		private static readonly char[] CHARS_TO_ESCAPE = new char[] { '\n', '\"' };
		/// <summary>
		/// Text holding a newline or double quote has those characters backslash-escaped and is
		/// wrapped in double quotes, so say "hi" becomes "say \"hi\"". Text with neither comes back
		/// unchanged.
		/// </summary>
		private string EscapeComment(string comment) {
			if (comment.IndexOfAny(CHARS_TO_ESCAPE) >= 0) {
				comment = comment.Replace("\"", "\\\"").Replace("\n", "\\n");
				return "\"" + comment + "\"";
			} else {
				return comment;
			}
		}
	}
}
