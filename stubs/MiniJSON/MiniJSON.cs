// Stand-in for MiniJSON (the global class MiniJSON, Hashtable/ArrayList era): JSON text to and from Hashtable, ArrayList,
// double, string, bool and null. System.Text.Json does the parsing; numbers come back as double, as MiniJSON gives them.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

public static partial class MiniJSON
{
	// Returns null when the text is null or is not JSON.
	public static object JsonDecode(string json)
	{
		if (json == null)
			return null;
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return Decode(document.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Decode(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
					table[property.Name] = Decode(property.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(Decode(item));
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	// Dictionaries become objects, other collections arrays, numbers numbers; any other value is written as its text.
	public static string JsonEncode(object json)
	{
		StringBuilder builder = new StringBuilder();
		Encode(json, builder);
		return builder.ToString();
	}

	static void Encode(object value, StringBuilder builder)
	{
		if (value == null)
			builder.Append("null");
		else if (value is string)
			EncodeString((string)value, builder);
		else if (value is bool)
			builder.Append((bool)value ? "true" : "false");
		else if (value is IDictionary)
		{
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				if (!first)
					builder.Append(',');
				first = false;
				EncodeString(entry.Key.ToString(), builder);
				builder.Append(':');
				Encode(entry.Value, builder);
			}
			builder.Append('}');
		}
		else if (value is IEnumerable)
		{
			builder.Append('[');
			bool first = true;
			foreach (object item in (IEnumerable)value)
			{
				if (!first)
					builder.Append(',');
				first = false;
				Encode(item, builder);
			}
			builder.Append(']');
		}
		else if (value is char)
			EncodeString(value.ToString(), builder);
		else if (IsNumber(value))
			builder.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
		else
			EncodeString(value.ToString(), builder);
	}

	static bool IsNumber(object value)
	{
		return value is double || value is float || value is int || value is long || value is short || value is byte
			|| value is uint || value is ulong || value is ushort || value is sbyte || value is decimal;
	}

	// Printable ASCII as is, everything else escaped, like MiniJSON.
	static void EncodeString(string text, StringBuilder builder)
	{
		builder.Append('"');
		foreach (char c in text)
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
					if (c >= 32 && c <= 126)
						builder.Append(c);
					else
						builder.Append("\\u").Append(((int)c).ToString("x4"));
					break;
			}
		}
		builder.Append('"');
	}
}
