using System;
using System.Collections;
using System.Globalization;
using System.Text;


/// <summary>
/// Plain JSON text reader and writer, in the global namespace so every file reaches it without a
/// using. Decoding gives Hashtable for objects, ArrayList for arrays, int or float for numbers,
/// string, bool, and null. JSONObject (EvbeNia.LGJSON) reuses the internal scanning helpers.
/// </summary>
public static class JSON
{
	// Nesting deeper than this fails the decode instead of overflowing the stack.
	private const int MaxDepth = 512;

	/// <summary>
	/// Returns null for null or empty text, for malformed text, and for text with anything but
	/// whitespace after the value; the literal "null" also gives null.
	/// </summary>
	public static object JsonDecode(string json)
	{
		if (json == null)
		{
			return null;
		}

		int index = 0;
		object value;
		SkipWhitespace(json, ref index);
		if (!ParseValue(json, ref index, 0, out value))
		{
			return null;
		}
		SkipWhitespace(json, ref index);
		if (index != json.Length)
		{
			return null;
		}
		return value;
	}

	/// <summary>
	/// UTF-8 bytes, with or without a byte order mark. Null gives null.
	/// </summary>
	public static object JsonDecode(byte[] json)
	{
		if (json == null)
		{
			return null;
		}
		return JsonDecode(Encoding.UTF8.GetString(json));
	}

	/// <summary>
	/// Compact JSON text, ASCII only (other characters become \u escapes, so base64 of it through
	/// ASCII loses nothing). Dictionaries become objects, other enumerables arrays, numbers use the
	/// invariant culture, enums their name; NaN and infinities become null, and any other object
	/// its ToString() as a string.
	/// </summary>
	public static string JsonEncode(object json)
	{
		StringBuilder builder = new StringBuilder();
		EncodeValue(builder, json, 0);
		return builder.ToString();
	}

	// ----------------------------------------------------------------
	// Decoding

	private static bool ParseValue(string json, ref int index, int depth, out object value)
	{
		value = null;
		if (index >= json.Length || depth > MaxDepth)
		{
			return false;
		}

		char c = json[index];
		switch (c)
		{
			case '{':
				return ParseObject(json, ref index, depth + 1, out value);
			case '[':
				return ParseArray(json, ref index, depth + 1, out value);
			case '"':
				string s;
				if (ParseString(json, ref index, out s))
				{
					value = s;
					return true;
				}
				return false;
			case 't':
				if (MatchWord(json, ref index, "true"))
				{
					value = true;
					return true;
				}
				return false;
			case 'f':
				if (MatchWord(json, ref index, "false"))
				{
					value = false;
					return true;
				}
				return false;
			case 'n':
				return MatchWord(json, ref index, "null");
			default:
				double d;
				int start = index;
				if (ParseNumber(json, ref index, out d))
				{
					// Whole numbers come back as int and numbers with a fraction or exponent as float,
					// the types the typed array nodes hold; a whole number past int stays double.
					string literal = json.Substring(start, index - start);
					if (literal.IndexOfAny(new char[] { '.', 'e', 'E', 'I', 'N' }) >= 0)
					{
						value = (float)d;
					}
					else if (d >= int.MinValue && d <= int.MaxValue)
					{
						value = (int)d;
					}
					else
					{
						value = d;
					}
					return true;
				}
				return false;
		}
	}

	private static bool ParseObject(string json, ref int index, int depth, out object value)
	{
		value = null;
		Hashtable table = new Hashtable();
		index++; // {
		SkipWhitespace(json, ref index);
		if (index < json.Length && json[index] == '}')
		{
			index++;
			value = table;
			return true;
		}

		while (index < json.Length)
		{
			string key;
			if (json[index] != '"' || !ParseString(json, ref index, out key))
			{
				return false;
			}
			SkipWhitespace(json, ref index);
			if (index >= json.Length || json[index] != ':')
			{
				return false;
			}
			index++;
			SkipWhitespace(json, ref index);

			object member;
			if (!ParseValue(json, ref index, depth, out member))
			{
				return false;
			}
			// A repeated key keeps the last value.
			table[key] = member;

			int step = NextSeparator(json, ref index, '}');
			if (step != 0)
			{
				value = table;
				return step > 0;
			}
		}
		return false;
	}

	/// <summary>
	/// After a member or element: 0 when a comma leads to the next one, 1 when the closing mark ends
	/// the object or array (both are stepped over), -1 when the text is broken.
	/// </summary>
	internal static int NextSeparator(string json, ref int index, char close)
	{
		SkipWhitespace(json, ref index);
		if (index < json.Length && json[index] == ',')
		{
			index++;
			SkipWhitespace(json, ref index);
			return 0;
		}
		if (index < json.Length && json[index] == close)
		{
			index++;
			return 1;
		}
		return -1;
	}

	private static bool ParseArray(string json, ref int index, int depth, out object value)
	{
		value = null;
		ArrayList array = new ArrayList();
		index++; // [
		SkipWhitespace(json, ref index);
		if (index < json.Length && json[index] == ']')
		{
			index++;
			value = array;
			return true;
		}

		while (index < json.Length)
		{
			object element;
			if (!ParseValue(json, ref index, depth, out element))
			{
				return false;
			}
			array.Add(element);

			int step = NextSeparator(json, ref index, ']');
			if (step != 0)
			{
				value = array;
				return step > 0;
			}
		}
		return false;
	}

	// ----------------------------------------------------------------
	// Scanning helpers, shared with EvbeNia.LGJSON.JSONObject

	/// <summary>
	/// JSON whitespace, plus any other Unicode space and a byte order mark.
	/// </summary>
	internal static void SkipWhitespace(string json, ref int index)
	{
		while (index < json.Length && (char.IsWhiteSpace(json[index]) || json[index] == '\uFEFF'))
		{
			index++;
		}
	}

	internal static bool MatchWord(string json, ref int index, string word)
	{
		if (string.CompareOrdinal(json, index, word, 0, word.Length) != 0)
		{
			return false;
		}
		index += word.Length;
		return true;
	}

	/// <summary>
	/// Reads a quoted string starting at the opening quote and leaves index after the closing one.
	/// Raw control characters inside are accepted; a bad escape or a missing end fails.
	/// </summary>
	internal static bool ParseString(string json, ref int index, out string value)
	{
		value = null;
		if (index >= json.Length || json[index] != '"')
		{
			return false;
		}
		index++;

		StringBuilder builder = new StringBuilder();
		while (index < json.Length)
		{
			char c = json[index];
			if (c == '"')
			{
				index++;
				value = builder.ToString();
				return true;
			}
			if (c == '\\')
			{
				if (!ReadEscape(json, ref index, builder))
				{
					return false;
				}
			}
			else
			{
				builder.Append(c);
				index++;
			}
		}
		return false;
	}

	/// <summary>
	/// Decodes the escapes of text that is not valid JSON string content (such as a quoted value
	/// that holds raw quotes); a backslash that starts no valid escape is kept as it is.
	/// </summary>
	internal static string UnescapeLoose(string text)
	{
		StringBuilder builder = new StringBuilder(text.Length);
		int index = 0;
		while (index < text.Length)
		{
			if (text[index] == '\\' && ReadEscape(text, ref index, builder))
			{
				continue;
			}
			builder.Append(text[index]);
			index++;
		}
		return builder.ToString();
	}

	// index is on the backslash; on success it moves past the escape.
	private static bool ReadEscape(string json, ref int index, StringBuilder builder)
	{
		if (index + 1 >= json.Length)
		{
			return false;
		}

		char e = json[index + 1];
		switch (e)
		{
			case '"': builder.Append('"'); break;
			case '\\': builder.Append('\\'); break;
			case '/': builder.Append('/'); break;
			case 'b': builder.Append('\b'); break;
			case 'f': builder.Append('\f'); break;
			case 'n': builder.Append('\n'); break;
			case 'r': builder.Append('\r'); break;
			case 't': builder.Append('\t'); break;
			case 'u':
				int code;
				if (index + 6 > json.Length ||
					!int.TryParse(json.Substring(index + 2, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
				{
					return false;
				}
				// Surrogate pairs come as two escapes and join up again in the string.
				builder.Append((char)code);
				index += 6;
				return true;
			default:
				return false;
		}
		index += 2;
		return true;
	}

	/// <summary>
	/// Reads a JSON number (and the tokens NaN, Infinity, -Infinity that JSONObject writes).
	/// </summary>
	internal static bool ParseNumber(string json, ref int index, out double value)
	{
		value = 0;
		int start = index;
		int i = index;
		if (i < json.Length && json[i] == '-')
		{
			i++;
		}

		if (string.CompareOrdinal(json, i, "Infinity", 0, 8) == 0)
		{
			value = (i > start) ? double.NegativeInfinity : double.PositiveInfinity;
			index = i + 8;
			return true;
		}
		if (i == start && string.CompareOrdinal(json, i, "NaN", 0, 3) == 0)
		{
			value = double.NaN;
			index = i + 3;
			return true;
		}

		int digits = 0;
		while (i < json.Length && json[i] >= '0' && json[i] <= '9')
		{
			i++;
			digits++;
		}
		if (i < json.Length && json[i] == '.')
		{
			i++;
			while (i < json.Length && json[i] >= '0' && json[i] <= '9')
			{
				i++;
				digits++;
			}
		}
		if (digits == 0)
		{
			return false;
		}
		if (i < json.Length && (json[i] == 'e' || json[i] == 'E'))
		{
			int expStart = i;
			i++;
			if (i < json.Length && (json[i] == '+' || json[i] == '-'))
			{
				i++;
			}
			int expDigits = 0;
			while (i < json.Length && json[i] >= '0' && json[i] <= '9')
			{
				i++;
				expDigits++;
			}
			if (expDigits == 0)
			{
				// Not an exponent after all; the number ends before the 'e'.
				i = expStart;
			}
		}

		if (!double.TryParse(json.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return false;
		}
		index = i;
		return true;
	}

	// ----------------------------------------------------------------
	// Encoding

	/// <summary>
	/// Quoted and escaped; everything outside printable ASCII becomes a \u escape.
	/// </summary>
	internal static void AppendString(StringBuilder builder, string value)
	{
		builder.Append('"');
		if (value != null)
		{
			foreach (char c in value)
			{
				switch (c)
				{
					case '"': builder.Append("\\\""); break;
					case '\\': builder.Append("\\\\"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					default:
						if (c < ' ' || c > '~')
						{
							builder.Append("\\u");
							builder.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
		}
		builder.Append('"');
	}

	/// <summary>
	/// Shortest text that reads back to the same double, invariant culture (1, -2.5, 1E+21).
	/// </summary>
	internal static string FormatNumber(double value)
	{
		return value.ToString("R", CultureInfo.InvariantCulture);
	}

	private static void EncodeValue(StringBuilder builder, object value, int depth)
	{
		if (depth > MaxDepth)
		{
			throw new InvalidOperationException("JSON.JsonEncode: nesting too deep (a cycle?)");
		}

		if (value == null)
		{
			builder.Append("null");
		}
		else if (value is string)
		{
			AppendString(builder, (string)value);
		}
		else if (value is bool)
		{
			builder.Append((bool)value ? "true" : "false");
		}
		else if (value is char)
		{
			AppendString(builder, value.ToString());
		}
		else if (value is Enum)
		{
			AppendString(builder, value.ToString());
		}
		else if (value is double)
		{
			double d = (double)value;
			builder.Append(double.IsNaN(d) || double.IsInfinity(d) ? "null" : FormatNumber(d));
		}
		else if (value is float)
		{
			float f = (float)value;
			builder.Append(float.IsNaN(f) || float.IsInfinity(f) ? "null" : f.ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is decimal || value is int || value is long || value is short || value is sbyte ||
			value is uint || value is ulong || value is ushort || value is byte)
		{
			builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
		}
		else if (value is IDictionary)
		{
			IDictionary table = (IDictionary)value;
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in table)
			{
				if (!first)
				{
					builder.Append(',');
				}
				first = false;
				AppendString(builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
				builder.Append(':');
				EncodeValue(builder, entry.Value, depth + 1);
			}
			builder.Append('}');
		}
		else if (value is IEnumerable)
		{
			builder.Append('[');
			bool first = true;
			foreach (object element in (IEnumerable)value)
			{
				if (!first)
				{
					builder.Append(',');
				}
				first = false;
				EncodeValue(builder, element, depth + 1);
			}
			builder.Append(']');
		}
		else
		{
			AppendString(builder, Convert.ToString(value, CultureInfo.InvariantCulture));
		}
	}
}
