/*
 * Writes a decoded JSON value to the Unity log as one text block, built by recursing through
 * Hashtables and ArrayLists, with each key and each plain value on its own line, indented two
 * spaces per level.
 */
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Logs what JSON.JsonDecode gave back, as an indented tree of tables, lists and values.
/// </summary>
public static class ResultLogger
{
	public static void logObject(object result)
	{
		StringBuilder sb = new StringBuilder();
		Append(sb, result, 0);
		Debug.Log(sb.ToString());
	}

	private static void Append(StringBuilder sb, object value, int depth)
	{
		string indent = new string(' ', depth * 2);
		if (value is Hashtable)
		{
			foreach (DictionaryEntry entry in (Hashtable)value)
			{
				sb.Append(indent).Append(entry.Key).Append(':').AppendLine();
				Append(sb, entry.Value, depth + 1);
			}
		}
		else if (value is ArrayList)
		{
			// A list writes no line of its own. Its items go one level deeper, so a list under key
			// k at depth 0 puts its items at depth 2 (four spaces).
			foreach (object item in (ArrayList)value)
			{
				Append(sb, item, depth + 1);
			}
		}
		else
		{
			sb.Append(indent).Append(value == null ? "null" : value.ToString()).AppendLine();
		}
	}
}
