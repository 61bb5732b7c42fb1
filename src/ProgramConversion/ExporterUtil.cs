/*
 * Shared helpers for the exporters. They scale editor coordinates to document coordinates, compute
 * the bounds of stretchable blocks, and write Bounds attributes together with the matching wiring
 * block info. They also escape ID values, add child elements and serialize a document. All values
 * are halved, with y negated for positions but not for sizes.
 */
using System;
using System.IO;
using System.Xml;
using EV3Rep = EV3Programs.Representation;

namespace ProgramConversion {
	public static class ExporterUtil {
		public static float X_SCALE = 0.5f;
		public static float Y_SCALE = -0.5f;
		/// <summary>
		/// Takes X_SCALE's value at type initialization, so later changes to X_SCALE do not affect
		/// it.
		/// </summary>
		public static float Y_ABS_SCALE = X_SCALE;
		public static readonly string[] COMMENT_COLOR_NAMES = new string[] { "Green", "Orange", "Purple"	};
		
		public static readonly float NI_NORMAL_BLOCK_HEIGHT = 138.0f;
		public static readonly float NI_SEQUENCE_IN_HOTSPOT_Y = 47.0f;
		
		/// <summary>
		/// Backslash-escapes spaces, commas and dots, e.g. "a b.c" becomes "a\ b\.c".
		/// </summary>
		public static string EscapeIdAttrValue(string val) {
			string escaped = val.Replace(" ", "\\ ");
			escaped = escaped.Replace(",", "\\,");
			escaped = escaped.Replace(".", "\\.");

			return escaped;
		}
		
		public static void ConvertBounds(float ev3j_x0, float ev3j_y0, float ev3j_w, float ev3j_h,
												out float ev3p_x0, out float ev3p_y0, out float ev3p_w, out float ev3p_h)
		{
			ExporterUtil.ConvertCoordinates(ev3j_x0, ev3j_y0, out ev3p_x0, out ev3p_y0);
			ExporterUtil.ConvertSize(ev3j_w, ev3j_h, out ev3p_w, out ev3p_h);
		}
		
		public static void ConvertCoordinates(float ev3j_x, float ev3j_y,
											  out float ev3p_x, out float ev3p_y)
		{
			ev3p_x = X_SCALE * ev3j_x;
			ev3p_y = Y_SCALE * ev3j_y;
		}
		
		public static void ConvertSize(float ev3j_w, float ev3j_h,
											  out float ev3p_w, out float ev3p_h)
		{
			ev3p_w = X_SCALE * ev3j_w;
			ev3p_h = Y_ABS_SCALE * ev3j_h;
		}
		
		public static string DocToString(XmlDocument xmlDoc) {
			using (StringWriter sw = new StringWriter()) {
   				using (XmlTextWriter xtw = new XmlTextWriter(sw)) {
			        xtw.Formatting = Formatting.Indented;
			        xmlDoc.WriteTo(xtw);
			        return sw.ToString();
			    }
			}
		}
		
		internal static WiringBlockInfo SetBounds(XmlElement node, float x0, float y0, float w, float h, float wireHeight) {
			// Takes y0 as the bottom edge and converts it to the top, e.g. y0 100 and h 40 write a
			// top of 60.
			return SetBoundsRaw(node, x0, y0-h, w, h, wireHeight);
		}
		
		internal static WiringBlockInfo SetBoundsRaw(XmlElement node, float x0, float y0, float w, float h, float wireHeight) {
			// Invariant culture always writes a dot as the decimal separator, e.g. "12.5 -20 40
			// 138".
			string bounds = f2s(x0) + " " + f2s(y0) + " " + f2s(w) + " "+ f2s(h);
			node.SetAttribute ("Bounds", bounds);
			// The block ID is read back from the node's Id attribute, so it reflects whatever ID
			// was assigned before this call.
			return new WiringBlockInfo(node.GetAttribute("Id"), x0, y0, w, h, wireHeight);
		}

		private static string f2s(float v) {
			return Convert.ToString(v, System.Globalization.NumberFormatInfo.InvariantInfo);
		}
		
		public static void CalculateStretchableBounds (EV3Rep.StretchableDimensions dims, float yseq, out float width, out float y0, out float height) {
			ConvertSize(dims.w, (dims.htop + dims.hbot), out width, out height);
			// The top is yseq minus one normal block height minus the scaled top extension, e.g.
			// yseq 0 and htop 60 give 0 - 138 - 30 = -168.
			y0 = yseq - ExporterUtil.NI_NORMAL_BLOCK_HEIGHT- Y_ABS_SCALE*dims.htop;
		}
		
		public static XmlElement AddChild(XmlElement node, string elemName, string namespc) {
			XmlElement child = node.OwnerDocument.CreateElement(elemName, namespc);
			node.AppendChild(child);
			
			return child;
		}
		
		public static XmlElement AddChild(XmlElement node, string elemName, string namespc, string value) {
			XmlElement child = AddChild(node, elemName, namespc);
			
			var childDoc = node.OwnerDocument;
			// The value goes in as a text node, so it is escaped when the document is written out.
			child.AppendChild(childDoc.CreateTextNode(value));

			return child;
		}

	}
}
