/*
 * Two static helpers that turn a sequence into one string, placing a separator between items but
 * never before the first or after the last. Join works on any element type through
 * StringBuilder.Append, and HexDump writes each byte as two hex digits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EV3Programs.Common
{
    /// <summary>
    /// Provides truly pure compiler-independent utility functions.
    /// </summary>
    public class CompilerUtils
    {
        public static string Join<T>(string delim, IEnumerable<T> coll)
        {
            var sb = new StringBuilder();
            // Marks the first item, so the separator goes before every later item: items "a", "b",
            // "c" with "," give "a,b,c", and an empty collection gives "".
            bool first = true;
            foreach (var item in coll)
            {
                if (first)
                    first = false;
                else
                    sb.Append(delim);
                sb.Append(item);
            }
            return sb.ToString();
        }

        public static string HexDump(byte[] data)
        {
            var sb = new StringBuilder();
            bool first = true;
            foreach (var b in data)
            {
                if (first)
                    first = false;
                else
                    sb.Append(" ");
                // "X2" gives two uppercase hex digits, so bytes {10, 255} become "0A FF".
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
