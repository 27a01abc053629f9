// Stands in for the JSON library (Boomlagoon.JSON): only the members the game calls. Parsing is
// handed to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public enum JSONValueType
	{
		String,
		Number,
		Object,
		Array,
		Boolean,
		Null
	}

	public class JSONValue
	{
		public JSONValue(JSONObject obj)
		{
			this.Type = obj == null ? JSONValueType.Null : JSONValueType.Object;
			this.Obj = obj;
		}

		public JSONValue(string str)
		{
			// A missing string is sent as JSON null rather than failing.
			this.Type = str == null ? JSONValueType.Null : JSONValueType.String;
			this.Str = str;
		}

		public JSONValue(double number)
		{
			this.Type = JSONValueType.Number;
			this.Number = number;
		}

		public JSONValue(bool boolean)
		{
			this.Type = JSONValueType.Boolean;
			this.Boolean = boolean;
		}

		public JSONValue(JSONArray array)
		{
			this.Type = array == null ? JSONValueType.Null : JSONValueType.Array;
			this.Array = array;
		}

		public JSONValueType Type { get; private set; }

		public JSONObject Obj { get; private set; }

		public string Str { get; private set; }

		public double Number { get; private set; }

		public bool Boolean { get; private set; }

		public JSONArray Array { get; private set; }

		public override string ToString()
		{
			switch(this.Type)
			{
				case JSONValueType.String:
					return JsonSerializer.Serialize(this.Str);
				case JSONValueType.Number:
					return this.Number.ToString("R", CultureInfo.InvariantCulture);
				case JSONValueType.Object:
					return this.Obj.ToString();
				case JSONValueType.Array:
					return this.Array.ToString();
				case JSONValueType.Boolean:
					return this.Boolean ? "true" : "false";
				default:
					return "null";
			}
		}

		internal static JSONValue From(JsonElement element)
		{
			switch(element.ValueKind)
			{
				case JsonValueKind.Object:
					JSONObject obj = new JSONObject();
					foreach(JsonProperty property in element.EnumerateObject())
					{
						obj.Add(property.Name, From(property.Value));
					}
					return new JSONValue(obj);
				case JsonValueKind.Array:
					JSONArray array = new JSONArray();
					foreach(JsonElement item in element.EnumerateArray())
					{
						array.Add(From(item));
					}
					return new JSONValue(array);
				case JsonValueKind.String:
					return new JSONValue(element.GetString());
				case JsonValueKind.Number:
					return new JSONValue(element.GetDouble());
				case JsonValueKind.True:
				case JsonValueKind.False:
					return new JSONValue(element.GetBoolean());
				default:
					return new JSONValue((string)null);
			}
		}
	}

	/// <summary>
	/// Enumerable only so collection initializers can call Add.
	/// </summary>
	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

		/// <summary>
		/// Null for text that is not JSON or whose top level is not an object.
		/// </summary>
		public static JSONObject Parse(string text)
		{
			try
			{
				using(JsonDocument document = JsonDocument.Parse(text ?? string.Empty))
				{
					return document.RootElement.ValueKind == JsonValueKind.Object ? JSONValue.From(document.RootElement).Obj : null;
				}
			}
			catch(JsonException)
			{
				return null;
			}
			catch(FormatException)
			{
				// A number too large for a double.
				return null;
			}
		}

		public void Add(string key, JSONValue value)
		{
			// The last of repeated keys wins, as with parsed duplicates.
			this.values[key] = value;
		}

		public bool ContainsKey(string key)
		{
			return this.values.ContainsKey(key);
		}

		public JSONValue GetValue(string key)
		{
			JSONValue value;
			return this.values.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>
		/// 0 when the key is missing or holds no number.
		/// </summary>
		public double GetNumber(string key)
		{
			JSONValue value = this.GetValue(key);
			return value != null && value.Type == JSONValueType.Number ? value.Number : 0;
		}

		/// <summary>
		/// Null when the key is missing or holds no string.
		/// </summary>
		public string GetString(string key)
		{
			JSONValue value = this.GetValue(key);
			return value != null && value.Type == JSONValueType.String ? value.Str : null;
		}

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
		{
			return this.values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder text = new StringBuilder("{");
			foreach(KeyValuePair<string, JSONValue> pair in this.values)
			{
				text.Append(text.Length > 1 ? "," : string.Empty).Append(JsonSerializer.Serialize(pair.Key)).Append(':').Append(pair.Value);
			}
			return text.Append('}').ToString();
		}
	}

	public class JSONArray
	{
		private readonly List<JSONValue> values = new List<JSONValue>();

		public void Add(JSONValue value)
		{
			this.values.Add(value);
		}

		public JSONValue this[int index]
		{
			get { return this.values[index]; }
		}

		public int Length
		{
			get { return this.values.Count; }
		}

		public override string ToString()
		{
			return "[" + string.Join(",", this.values) + "]";
		}
	}
}
