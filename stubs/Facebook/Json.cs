// Stand-in for the Facebook SDK's MiniJSON (Facebook.MiniJSON.Json): JSON text to Dictionary<string, object>,
// List<object>, string, double, bool and null. The one decoder, the global MiniJSON stand-in, does the parsing.
using System.Collections;
using System.Collections.Generic;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Returns null when the text is null or is not JSON.
		public static object Deserialize(string json)
		{
			return Convert(global::MiniJSON.JsonDecode(json));
		}

		// MiniJSON's Hashtable and ArrayList as the dictionary and list that Facebook's gives.
		static object Convert(object value)
		{
			if (value is Hashtable)
			{
				Dictionary<string, object> table = new Dictionary<string, object>();
				foreach (DictionaryEntry entry in (Hashtable)value)
					table[(string)entry.Key] = Convert(entry.Value);
				return table;
			}
			if (value is ArrayList)
			{
				List<object> list = new List<object>();
				foreach (object item in (ArrayList)value)
					list.Add(Convert(item));
				return list;
			}
			return value;
		}
	}
}
