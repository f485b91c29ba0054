// Stand-in for the JSON helper NetworkController uses (JsonDecode/JsonEncode), handing on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSON
{
	/// <summary>
	/// Objects become Hashtable, arrays ArrayList, whole numbers boxed int (long if too large),
	/// other numbers double, true/false bool, strings string. Invalid JSON gives null.
	/// </summary>
	public static object JsonDecode(string json)
	{
		if (string.IsNullOrEmpty(json)) return null;
		try
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				JToken token = JToken.ReadFrom(reader);
				if (reader.Read()) return null;
				return FromToken(token);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>
	/// Writes dictionaries as objects (keys by ToString, so enum keys by name), lists as arrays,
	/// enum values by name.
	/// </summary>
	public static string JsonEncode(object json)
	{
		return ToToken(json).ToString(Formatting.None);
	}

	private static object FromToken(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				Hashtable table = new Hashtable();
				foreach (JProperty property in ((JObject)token).Properties())
				{
					table[property.Name] = FromToken(property.Value);
				}
				return table;
			case JTokenType.Array:
				ArrayList list = new ArrayList();
				foreach (JToken item in (JArray)token)
				{
					list.Add(FromToken(item));
				}
				return list;
			case JTokenType.Integer:
				object value = ((JValue)token).Value;
				if (value is long)
				{
					long number = (long)value;
					if (number >= int.MinValue && number <= int.MaxValue) return (int)number;
					return number;
				}
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			case JTokenType.Float:
				return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
			case JTokenType.Boolean:
				return (bool)((JValue)token).Value;
			case JTokenType.String:
				return (string)((JValue)token).Value;
			default:
				return null;
		}
	}

	private static JToken ToToken(object value)
	{
		if (value == null) return JValue.CreateNull();
		if (value is string) return new JValue((string)value);
		if (value is Enum) return new JValue(value.ToString());
		if (value is IDictionary)
		{
			JObject obj = new JObject();
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				obj[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToToken(entry.Value);
			}
			return obj;
		}
		if (value is IEnumerable)
		{
			JArray array = new JArray();
			foreach (object item in (IEnumerable)value)
			{
				array.Add(ToToken(item));
			}
			return array;
		}
		if (value is char) return new JValue(value.ToString());
		return new JValue(value);
	}
}
