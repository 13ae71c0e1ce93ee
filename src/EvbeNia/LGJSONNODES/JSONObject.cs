using System;
using System.Collections;
using System.Globalization;
using System.Text;


namespace EvbeNia.LGJSON
{
	/// <summary>
	/// One node of an ordered JSON tree, used for the runtime vars and the server message. Objects
	/// keep their keys in order (and repeated keys) in the parallel lists keys/list, so a tree
	/// prints back the way it was read. Every child knows its parent.
	/// </summary>
	public class JSONObject
	{
		public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

		// Nesting deeper than this is treated as malformed text.
		private const int MaxDepth = 512;

		public Type type = Type.NULL;
		/// <summary>
		/// The object or array holding this node; null for a root.
		/// </summary>
		public JSONObject parent;
		/// <summary>
		/// Children (JSONObject) of an object or array; empty, never null, for anything else.
		/// </summary>
		public ArrayList list = new ArrayList();
		/// <summary>
		/// Names of an object's children: keys[i] names list[i]. Empty for arrays.
		/// </summary>
		public ArrayList keys = new ArrayList();
		/// <summary>
		/// Value of a STRING node (unescaped); null for the other types.
		/// </summary>
		public string str;
		public double n;
		public bool b;

		/// <summary>
		/// An empty node of the type; a STRING starts as "".
		/// </summary>
		public JSONObject(Type t)
		{
			type = t;
			if (t == Type.STRING)
			{
				str = string.Empty;
			}
		}

		public JSONObject(bool b)
		{
			type = Type.BOOL;
			this.b = b;
		}

		public JSONObject(double n)
		{
			type = Type.NUMBER;
			this.n = n;
		}

		/// <summary>
		/// Parses JSON text: "\"abc\"" gives a STRING abc, "1.5" a NUMBER, true/false a BOOL,
		/// objects and arrays their tree. Text in quotes that is not a valid JSON string (raw
		/// quotes inside) still gives a STRING of what lies between the outer quotes. Null, empty or
		/// other malformed text gives a NULL node.
		/// </summary>
		public JSONObject(string jsonText)
		{
			string text = jsonText == null ? string.Empty : jsonText;
			int index = 0;
			global::JSON.SkipWhitespace(text, ref index);
			bool ok = ParseInto(this, text, ref index, 0);
			if (ok)
			{
				global::JSON.SkipWhitespace(text, ref index);
				ok = index == text.Length;
			}
			if (!ok)
			{
				Reset();
				string trimmed = text.Trim();
				if (trimmed.Length >= 2 && trimmed[0] == '"' && trimmed[trimmed.Length - 1] == '"')
				{
					type = Type.STRING;
					str = global::JSON.UnescapeLoose(trimmed.Substring(1, trimmed.Length - 2));
				}
			}
		}

		/// <summary>
		/// Adds a STRING child holding value as it is (no JSON parsing); a null value adds a NULL.
		/// </summary>
		public void AddField(string name, string value)
		{
			JSONObject node = new JSONObject(value == null ? Type.NULL : Type.STRING);
			if (value != null)
			{
				node.str = value;
			}
			AddFieldAndReturn(name, node);
		}

		public void AddField(string name, double value)
		{
			AddFieldAndReturn(name, new JSONObject(value));
		}

		public void AddField(string name, JSONObject obj)
		{
			AddFieldAndReturn(name, obj);
		}

		/// <summary>
		/// Appends obj under name (a repeated name is appended again, see SetField) and returns it,
		/// with its parent set to this. A NULL or scalar node turns into an OBJECT first; an ARRAY
		/// appends obj and drops the name. A null obj adds a NULL node.
		/// </summary>
		public JSONObject AddFieldAndReturn(string name, JSONObject obj)
		{
			if (obj == null)
			{
				obj = new JSONObject(Type.NULL);
			}
			if (type == Type.ARRAY)
			{
				list.Add(obj);
			}
			else
			{
				if (type != Type.OBJECT)
				{
					BecomeContainer(Type.OBJECT);
				}
				keys.Add(name);
				list.Add(obj);
			}
			obj.parent = this;
			return obj;
		}

		/// <summary>
		/// Appends a value without a name (an array element). How the value becomes a node: a
		/// JSONObject is added itself; bool gives BOOL; any number gives NUMBER; a string is read
		/// as JSON text (callers pass strings already quoted, "\"abc\"" gives the STRING abc), and
		/// a string that is not JSON at all is kept as a STRING as it is; null gives NULL.
		/// </summary>
		public void AddField<T>(T value)
		{
			Add(NodeFromValue(value));
		}

		/// <summary>
		/// Replaces the child under name in place (first match, case-sensitive), or adds it when
		/// there is none. The new child's parent is this.
		/// </summary>
		public void SetField(string name, JSONObject obj)
		{
			if (obj == null)
			{
				obj = new JSONObject(Type.NULL);
			}
			if (type == Type.OBJECT)
			{
				for (int i = 0; i < keys.Count && i < list.Count; i++)
				{
					if ((keys[i] as string) == name)
					{
						list[i] = obj;
						obj.parent = this;
						return;
					}
				}
			}
			AddFieldAndReturn(name, obj);
		}

		/// <summary>
		/// Appends obj as an array element, parent set to this. A NULL or scalar node turns into an
		/// ARRAY first; an OBJECT names the new child by its position ("0", "1", ...).
		/// </summary>
		public void Add(JSONObject obj)
		{
			if (obj == null)
			{
				obj = new JSONObject(Type.NULL);
			}
			if (type == Type.OBJECT)
			{
				keys.Add(list.Count.ToString(CultureInfo.InvariantCulture));
			}
			else if (type != Type.ARRAY)
			{
				BecomeContainer(Type.ARRAY);
			}
			list.Add(obj);
			obj.parent = this;
		}

		/// <summary>
		/// Removes every child (and key); the node keeps its type.
		/// </summary>
		public void Clear()
		{
			list.Clear();
			keys.Clear();
		}

		/// <summary>
		/// Compact JSON text of this node and everything under it, ASCII only, numbers in the
		/// invariant culture; the string constructor reads it back to the same tree.
		/// </summary>
		public string print()
		{
			StringBuilder builder = new StringBuilder();
			Print(builder, 0);
			return builder.ToString();
		}

		// ----------------------------------------------------------------

		private void Print(StringBuilder builder, int depth)
		{
			if (depth > MaxDepth)
			{
				throw new InvalidOperationException("JSONObject.print: nesting too deep (a cycle?)");
			}

			switch (type)
			{
				case Type.STRING:
					global::JSON.AppendString(builder, str == null ? string.Empty : str);
					break;
				case Type.NUMBER:
					if (double.IsNaN(n))
					{
						builder.Append("NaN");
					}
					else if (double.IsInfinity(n))
					{
						builder.Append(n > 0 ? "Infinity" : "-Infinity");
					}
					else
					{
						builder.Append(global::JSON.FormatNumber(n));
					}
					break;
				case Type.BOOL:
					builder.Append(b ? "true" : "false");
					break;
				case Type.OBJECT:
					builder.Append('{');
					for (int i = 0; i < list.Count; i++)
					{
						if (i > 0)
						{
							builder.Append(',');
						}
						// A child put straight into list without a key is named by its position.
						object key = i < keys.Count ? keys[i] : null;
						global::JSON.AppendString(builder, key != null ? key.ToString() : i.ToString(CultureInfo.InvariantCulture));
						builder.Append(':');
						PrintChild(builder, list[i], depth);
					}
					builder.Append('}');
					break;
				case Type.ARRAY:
					builder.Append('[');
					for (int i = 0; i < list.Count; i++)
					{
						if (i > 0)
						{
							builder.Append(',');
						}
						PrintChild(builder, list[i], depth);
					}
					builder.Append(']');
					break;
				default:
					builder.Append("null");
					break;
			}
		}

		private static void PrintChild(StringBuilder builder, object child, int depth)
		{
			JSONObject node = child as JSONObject;
			if (node != null)
			{
				node.Print(builder, depth + 1);
			}
			else
			{
				builder.Append("null");
			}
		}

		private void Reset()
		{
			type = Type.NULL;
			list.Clear();
			keys.Clear();
			str = null;
			n = 0;
			b = false;
		}

		private void BecomeContainer(Type containerType)
		{
			Reset();
			type = containerType;
		}

		private static JSONObject NodeFromValue(object value)
		{
			if (value == null)
			{
				return new JSONObject(Type.NULL);
			}
			if (value is JSONObject)
			{
				return (JSONObject)value;
			}
			if (value is bool)
			{
				return new JSONObject((bool)value);
			}
			if (value is string)
			{
				string text = (string)value;
				JSONObject parsed = new JSONObject(text);
				if (parsed.type == Type.NULL && text.Trim() != "null")
				{
					parsed.type = Type.STRING;
					parsed.str = text;
				}
				return parsed;
			}
			if (value is double || value is float || value is decimal || value is int || value is long ||
				value is short || value is sbyte || value is uint || value is ulong || value is ushort || value is byte)
			{
				return new JSONObject(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			}
			JSONObject node = new JSONObject(Type.STRING);
			node.str = Convert.ToString(value, CultureInfo.InvariantCulture);
			return node;
		}

		/// <summary>
		/// Fills node from the value starting at index; children get node as their parent.
		/// </summary>
		private static bool ParseInto(JSONObject node, string text, ref int index, int depth)
		{
			if (index >= text.Length || depth > MaxDepth)
			{
				return false;
			}

			char c = text[index];
			if (c == '{')
			{
				node.type = Type.OBJECT;
				index++;
				global::JSON.SkipWhitespace(text, ref index);
				if (index < text.Length && text[index] == '}')
				{
					index++;
					return true;
				}
				while (index < text.Length)
				{
					string key;
					if (!global::JSON.ParseString(text, ref index, out key))
					{
						return false;
					}
					global::JSON.SkipWhitespace(text, ref index);
					if (index >= text.Length || text[index] != ':')
					{
						return false;
					}
					index++;
					global::JSON.SkipWhitespace(text, ref index);

					JSONObject child = new JSONObject(Type.NULL);
					if (!ParseInto(child, text, ref index, depth + 1))
					{
						return false;
					}
					child.parent = node;
					node.keys.Add(key);
					node.list.Add(child);

					int step = global::JSON.NextSeparator(text, ref index, '}');
					if (step != 0)
					{
						return step > 0;
					}
				}
				return false;
			}
			if (c == '[')
			{
				node.type = Type.ARRAY;
				index++;
				global::JSON.SkipWhitespace(text, ref index);
				if (index < text.Length && text[index] == ']')
				{
					index++;
					return true;
				}
				while (index < text.Length)
				{
					JSONObject child = new JSONObject(Type.NULL);
					if (!ParseInto(child, text, ref index, depth + 1))
					{
						return false;
					}
					child.parent = node;
					node.list.Add(child);

					int step = global::JSON.NextSeparator(text, ref index, ']');
					if (step != 0)
					{
						return step > 0;
					}
				}
				return false;
			}
			if (c == '"')
			{
				string s;
				if (!global::JSON.ParseString(text, ref index, out s))
				{
					return false;
				}
				node.type = Type.STRING;
				node.str = s;
				return true;
			}
			if (global::JSON.MatchWord(text, ref index, "true"))
			{
				node.type = Type.BOOL;
				node.b = true;
				return true;
			}
			if (global::JSON.MatchWord(text, ref index, "false"))
			{
				node.type = Type.BOOL;
				node.b = false;
				return true;
			}
			if (global::JSON.MatchWord(text, ref index, "null"))
			{
				node.type = Type.NULL;
				return true;
			}

			double d;
			if (!global::JSON.ParseNumber(text, ref index, out d))
			{
				return false;
			}
			node.type = Type.NUMBER;
			node.n = d;
			return true;
		}
	}
}
