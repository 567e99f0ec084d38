// Stand-in for the Facebook SDK's MiniJSON (Facebook.MiniJSON.Json): JSON text to Dictionary<string, object>,
// List<object>, string, long (whole numbers), double, bool and null. System.Text.Json does the parsing.
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static partial class Json
	{
		// Returns null when the text is null or is not JSON.
		public static object Deserialize(string json)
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
					Dictionary<string, object> table = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
						table[property.Name] = Decode(property.Value);
					return table;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
						list.Add(Decode(item));
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					if (element.TryGetInt64(out whole))
						return whole;
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
