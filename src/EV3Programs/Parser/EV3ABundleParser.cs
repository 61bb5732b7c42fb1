using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EV3Programs.Common;
using EV3Programs.Representation;
using ProgramConversion;
using System.Collections;
using LitJson;

namespace EV3Programs.Parser
{
	public class EV3ABundleParser
	{
		public EV3ABundleParser()
		{
		}

		/// <summary>
		/// Wraps the array in a MemoryStream and runs the same steps as the stream overload.
		/// </summary>
		public static TBundle ParseBundle<TBundle>(byte[] bundle, BundleBuilder<TBundle> builder)
		{
			return ParseBundle (new MemoryStream(bundle), builder);
		}

		/// <summary>
		/// The builder sees OnBegin, SetProgram, SetViewState, one AddSound per .rsf, one AddImage
		/// per .rgf, then OnEnd, whose result is returned; the zip reader is disposed on both
		/// return and exception.
		/// </summary>
		public static TBundle ParseBundle<TBundle>(Stream stream, BundleBuilder<TBundle> builder)
		{
			using(ZipReader zipReader = new ZipReader(stream)){
				builder.OnBegin ();
				builder.SetProgram(new EV3JProgramSource (GetProgram (zipReader)));
				float x, y, scale;
				GetViewState (zipReader, out x, out y, out scale);
				builder.SetViewState (x, y, scale);
				foreach (string str in zipReader.FilenamesEndingWith(".rsf")) {
					// Cuts the four-character extension and keeps everything before it, e.g.
					// "beep.rsf" becomes "beep".
					builder.AddSound (str.Substring (0, str.Length - ".rsf".Length), zipReader.ReadFile (str));
				}
				foreach (string str in zipReader.FilenamesEndingWith(".rgf")) {
					builder.AddImage (str.Substring (0, str.Length - ".rgf".Length), zipReader.ReadFile (str));
				}

				return builder.OnEnd();
			}
		}

		private static string GetProgram(ZipReader zipReader)
		{
			return ReadFileAsString (zipReader, "Program.ev3j");
		}

		/// <summary>
		/// Reads the view state, stripping comments first. Falls back to defaults if it cannot be read.
		/// </summary>
		/// <param name="zipReader">Zip reader.</param>
		private static void GetViewState(ZipReader zipReader, out float x, out float y, out float scale)
		{
			// The file read, JsonReader setup and StripComments all run before the try, so their
			// exceptions reach the caller; only JSON mapping and the three number reads fall back
			// to defaults.
			string jsonWithComments = ReadFileAsString (zipReader, "Viewstate");
			string json = JSONCommentStripper.StripComments(jsonWithComments);
			JsonReader reader = new JsonReader (json);

			try {
				JsonData data = JsonMapper.ToObject (reader);
				// takeNumber throws if a key is absent or not numeric, which lands in the catch
				// below; any extra keys are ignored. The double is narrowed to float.
				x = (float) JsonParserUtil.takeNumber (data, "x0");
				y = (float) JsonParserUtil.takeNumber (data, "y0");
				scale = (float) JsonParserUtil.takeNumber (data, "scale");
			} catch (Exception) {
				// don't crash because of a failed viewstate
				x = 0f;
				// All three values are reset even if some were already read, so a half-read
				// Viewstate never mixes with the defaults of origin and scale 1.
				y = 0f;
				scale = 1f;
			}
		}

		private static string ReadFileAsString(ZipReader zipReader, String filename)
		{
			byte[] fileAsBytes = zipReader.ReadFile (filename);
			// Decodes the raw entry bytes as UTF-8.
			return Encoding.UTF8.GetString (fileAsBytes);
		}
	}


	public class JSONCommentStripper
	{
		public JSONCommentStripper ()
		{
		}

		/// <summary>
		/// SEEN_SLASH waits for the second character of a comment opener; IN_STRING_ESCAPE skips
		/// exactly one character after a backslash.
		/// </summary>
		private enum State {
			NORMAL,
			SEEN_SLASH,
			IN_STRING,
			IN_STRING_ESCAPE,
			IN_LINE_COMMENT,
			IN_BLOCK_COMMENT
		};

		/// <summary>
		/// Works in place on a copy of the text and only ever turns characters into spaces, so
		/// length and positions stay the same. Comment markers inside strings are left alone
		/// because of the string states.
		/// </summary>
		public static string StripComments (String json)
		{
			StringBuilder sb = new StringBuilder (json);

			State state = State.NORMAL;
			int length = sb.Length;
			// length is read once, which is safe because nothing is inserted or removed.
			for (int i = 0; i < length; ++i) {
				char c = sb [i];
				switch (state) {
				case State.NORMAL:
					switch (c) {
					case '/':
						state = State.SEEN_SLASH;
						break;
					case '"':
						state = State.IN_STRING;
						break;
					default:
						// Do nothing
						break;
					}
					break;
				case State.SEEN_SLASH:
					switch (c) {
					case '/':
						state = State.IN_LINE_COMMENT;
						// The slash seen one step earlier is blanked too, e.g. `a // b\n` becomes
						// `a      \n`.
						sb [i - 1] = ' ';
						sb [i] = ' ';
						break;
					case '*':
						state = State.IN_BLOCK_COMMENT;
						sb [i - 1] = ' ';
						sb [i] = ' ';
						break;
					default:
						// Any slash outside a string that does not open a comment is rejected,
						// e.g. `1/2`.
						throw new Exception ("Unexpected slash at " + i);
					}
					break;
				case State.IN_LINE_COMMENT:
					switch (c) {
					case '\n':
					case '\r':
						state = State.NORMAL;
						break;
					// Tabs and the ending line break are kept, so line and column positions seen
					// by the JSON parser still match the source.
					case '\t':
						break;
					default:
						sb [i] = ' ';
						break;
					}
					break;
				case State.IN_BLOCK_COMMENT:
					if (c == '*' && i < length - 1 && sb [i + 1] == '/') {
						sb [i] = ' ';
						sb [i + 1] = ' ';
						++i;
						state = State.NORMAL;
					} else {
						switch (c) {
						case '\n':
						case '\r':
						case '\t':
							break;
						default:
							sb [i] = ' ';
							break;
						}
					}
					break;
				// Only an unescaped quote closes the string, so `"a\"b"` stays one string.
				case State.IN_STRING:
					switch (c) {
					case '"':
						state = State.NORMAL;
						break;
					case '\\':
						state = State.IN_STRING_ESCAPE;
						break;
					default:
						break;
					}
					break;
				case State.IN_STRING_ESCAPE:
					state = State.IN_STRING;
					break;
				}
			}

			// Ending inside a string or block comment throws, as does a line comment with no final
			// line break, or a trailing lone slash.
			if (state != State.NORMAL) {
				throw new Exception ("Bad state at EOF: " + state);
			}
			return sb.ToString ();
		}
	}

	/// <summary>
	/// Helpers to read JSON objects in a statically typed way. The "takeX" methods remove the values
	/// they read from the object. After reading out all required values from an object, 
	/// "assertNoExtraKeys" may be called: all remaining keys are considered UNKNOWN and thus errors.
	/// </summary>
    public static class JsonParserUtil
	{
		/// <summary>
		/// Returns the same JsonData seen as an IDictionary, so take calls on the result remove
		/// keys from the original object.
		/// </summary>
		public static IDictionary assertObject (JsonData obj)
		{
			if (obj.IsObject) {
				return obj;
			} else {
				throw new ProgramValidityException ("Not an object: " + obj + "/" + obj.GetType());
			}
		}

		public static IList assertArray (JsonData obj){
			if (obj.IsArray) {
				return obj;
			} else {
				throw new ProgramValidityException ("Not an array: " + obj);
			}
		}

		/// <summary>
		/// A null JsonData gives null, which takeMandatoryString then treats as an absent field.
		/// </summary>
		public static String assertString (JsonData obj)
		{
			if (obj == null) {
				return null;
			}
			if (obj.IsString) {
				return (String)obj;
			} else {
				throw new ProgramValidityException ("Not a string but a " + obj.GetType ().Name + ": " + obj);
			}
		}

		public static int assertInteger (JsonData obj)
		{
			double val = assertNumber (obj);
			// Rounds to the nearest int and allows a 0.01 gap: 2.999 gives 3, but 2.98 is 0.02
			// away and throws.
			int rslt = (int)System.Math.Round (val);

			// The number is not an integer but a floating point number in most cases. Be a bit
			// lenient/imprecise here:
			if (System.Math.Abs(val - (double) rslt) >= 0.01 )
				throw new ProgramValidityException ("Not an integer: " + val);
			return rslt;
		}

		/** Please note that numbers (just as all othre dynamically typed elements) may be null in JSON. */
		public static double assertNumber (JsonData obj)
		{
			if (obj == null) {
				throw new ProgramValidityException ("Numeric field is null.");
			}
			// LitJson keeps longs, ints and doubles apart, so each is checked and widened to
			// double.
			if (obj.IsLong) {
				return (long)obj;
			}
			if (obj.IsInt) {
				return (int)obj;
			}
			if (obj.IsDouble) {
				return (double)obj;
			}
			throw new ProgramValidityException ("Not a number but a " + obj.GetType ().Name + ": " + obj);
		}

		public static bool assertBoolean (JsonData obj)
		{
			if (obj == null) {
				throw new ProgramValidityException ("Boolean field is null.");
			}
			if (obj.IsBoolean) {
				return (bool)obj;
			}
			throw new ProgramValidityException ("Not a boolean but a " + obj.GetType ().Name + ": " + obj);
		}

		/// <summary>
		/// Break if the dictionary is not empty.
		/// </summary>
        public static void assertNoExtraKeys(IDictionary obj)
        {
            // Throws on the first key left over; an ArgumentException raised while iterating is
            // rethrown with all keys listed.
            if (obj.Count == 0)
            {
                return;
            }

            try
            {
                foreach (DictionaryEntry entry in obj)
                {
                    throw new ProgramValidityException("Unrecognized field: '" + entry.Key + "'");
                }
            }
            catch (ArgumentException e)
            {
                string[] keys = new string[obj.Keys.Count];
                obj.Keys.CopyTo(keys, 0);
                throw new Exception("Unable to iterate dictionary " + obj + " with " + obj.Keys.Count + " keys: " + string.Join(", ", keys), e);
            }
        }


		// _______________________________________________________________________________________

		public static IDictionary takeObject (IDictionary parent, string key, bool required = false)
		{
			// Absent gives null unless required is true; a present value that is not an object
			// throws.
			if (!parent.Contains (key)) {
				if (required) {
					throw new ProgramValidityException ("Missing field: '" + key + "'");
				} else {
					return null;
				}
			}

			JsonData ret = (JsonData) parent [key];
			// The key is removed before the type check, so it is gone even when the assertion
			// throws.
			parent.Remove (key);
			return assertObject (ret);
		}

		public static IList takeArray (IDictionary parent, string key)
		{
			if (!parent.Contains (key)) {
				return null;
			}
			
			JsonData ret = (JsonData) parent [key];
			parent.Remove (key);
			return assertArray (ret);
		}
		
		/// <summary>
		/// Throws both when the key is absent and when its value is JSON null.
		/// </summary>
		public static string takeMandatoryString (IDictionary parent, string key)
		{
			string rslt = takeString (parent, key);
			if (rslt == null) {
				throw new ProgramValidityException ("String field is absent: " + key);
			}
			return rslt;
		}
		
		public static string takeString (IDictionary parent, string key)
		{
			if (!parent.Contains (key)) {
				return null;
			}
			
			JsonData ret = (JsonData) parent [key];
			parent.Remove (key);
			return assertString (ret);
		}

		public static int takeInteger (IDictionary parent, string key)
		{
			// The double from takeNumber goes back through LitJson's conversion to JsonData so the
			// integer tolerance check can run on it.
			return assertInteger ((JsonData) takeNumber (parent, key));
		}

		/// <summary>
		/// Unlike the string and array readers, an absent numeric key throws rather than giving a
		/// default.
		/// </summary>
		public static double takeNumber (IDictionary parent, string key)
		{
			if (!parent.Contains (key)) {
				throw new ProgramValidityException ("Numeric field is absent: " + key);
			}

			JsonData ret = (JsonData)parent[key];
			parent.Remove (key);
			return assertNumber (ret);
		}

		public static bool takeBoolean (IDictionary parent, string key)
		{
			if (!parent.Contains (key)) {
				throw new ProgramValidityException ("Boolean field is absent: " + key);
			}
			
			JsonData ret = (JsonData)parent [key];
			parent.Remove (key);
			return assertBoolean (ret);
		}

		/// <summary>
		/// The default is used only when the key is absent; a present value that is not boolean
		/// throws.
		/// </summary>
		public static bool takeOptionalBoolean(IDictionary parent, string key, bool defaultValue)
		{
			if (!parent.Contains(key))
			{
				return defaultValue;
			}

			JsonData ret = (JsonData)parent[key];
			parent.Remove(key);
			return assertBoolean(ret);
		}

		/// <summary>
		/// The default is used only when the key is absent; a present value is checked with the
		/// same 0.01 integer tolerance.
		/// </summary>
		public static int takeOptionalInteger(IDictionary parent, string key, int defaultValue)
		{
			if (!parent.Contains(key))
			{
				return defaultValue;
			}

			JsonData ret = (JsonData)parent[key];
			parent.Remove(key);
			return assertInteger(ret);
		}
	}
}
