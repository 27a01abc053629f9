/*
 * Keeps one tree of values per lifecycle as a JSON file under persistentDataPath. Get caches a
 * Storage per lifecycle and loads its file on first use. Callers read and change Root directly,
 * and Sync lets OnSync subscribers copy their values in before it rewrites the whole file. Numbers
 * round-trip through tagged objects, so each one reads back as its stored type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace IXBERO.Storage
{
	public enum StorageLifecycle
	{
		Player,
		Forever
	}

	/// <summary>
	/// Marks a field that AbstractState and StatefulSingleton copy into storage on every sync.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class PersistentAttribute : Attribute
	{
	}

	/// <summary>
	/// A tree of values kept in a file under persistentDataPath, one per lifecycle. Numbers are
	/// written with their type, so each value reads back as the type it was stored with.
	/// </summary>
	public class Storage
	{
		/// <summary>
		/// One cached instance per lifecycle, shared by every caller of Get.
		/// </summary>
		private static Dictionary<StorageLifecycle, Storage> storages = new Dictionary<StorageLifecycle, Storage>();

		private readonly string path;

		public event Action OnSync;

		public Dictionary<string, object> Root { get; private set; }

		private Storage(string path)
		{
			this.path = path;
			// A missing file starts an empty tree, so a first run needs no file.
			this.Root = File.Exists(path) ? (Dictionary<string, object>)Read(JsonDocument.Parse(File.ReadAllText(path)).RootElement) : new Dictionary<string, object>();
		}

		public static Storage Get(StorageLifecycle lifecycle)
		{
			// The file is named after the enum member, such as Player.json.
			string path = Path.Combine(Application.persistentDataPath, lifecycle + ".json");
			Storage storage;
			// Another data folder is another storage.
			if(!storages.TryGetValue(lifecycle, out storage) || storage.path != path)
			{
				// Replacing the cached instance drops the old Root with any changes not yet
				// synced, and handlers subscribed to the old OnSync stay on it.
				storage = new Storage(path);
				storages[lifecycle] = storage;
			}
			return storage;
		}

		public Dictionary<string, object> GetDictionary(string key)
		{
			object value;
			// A missing key, or one holding another kind of value, is replaced by an empty
			// dictionary stored under that key, so writes into the result land in Root.
			if(!this.Root.TryGetValue(key, out value) || !(value is Dictionary<string, object>))
			{
				value = new Dictionary<string, object>();
				this.Root[key] = value;
			}
			return (Dictionary<string, object>)value;
		}

		/// <summary>
		/// Lets the subscribers write their values into Root, then writes Root to the file.
		/// </summary>
		public void Sync()
		{
			if(this.OnSync != null)
			{
				// Subscribers run first, so Root holds their latest values before it is written.
				this.OnSync();
			}
			Directory.CreateDirectory(Path.GetDirectoryName(this.path));
			// File.Create truncates, so each sync rewrites the file whole from Root.
			using(FileStream file = File.Create(this.path))
			using(Utf8JsonWriter writer = new Utf8JsonWriter(file, new JsonWriterOptions { Indented = true }))
			{
				Write(writer, this.Root);
			}
		}

		// Strings, booleans, dictionaries and lists are plain JSON; other values are tagged
		// with their type, such as {"$int": 5}.
		private static void Write(Utf8JsonWriter writer, object value)
		{
			if(value == null)
			{
				writer.WriteNullValue();
			}
			else if(value is string)
			{
				writer.WriteStringValue((string)value);
			}
			else if(value is bool)
			{
				writer.WriteBooleanValue((bool)value);
			}
			else if(value is Dictionary<string, object>)
			{
				writer.WriteStartObject();
				foreach(KeyValuePair<string, object> pair in (Dictionary<string, object>)value)
				{
					writer.WritePropertyName(pair.Key);
					Write(writer, pair.Value);
				}
				writer.WriteEndObject();
			}
			else if(value is List<object>)
			{
				writer.WriteStartArray();
				foreach(object item in (List<object>)value)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else
			{
				writer.WriteStartObject();
				// The tag is the runtime type's short name, so an int becomes $Int32, which Read
				// matches.
				writer.WritePropertyName("$" + value.GetType().Name);
				if(value is int)
				{
					writer.WriteNumberValue((int)value);
				}
				else if(value is long)
				{
					writer.WriteNumberValue((long)value);
				}
				else if(value is float)
				{
					writer.WriteNumberValue((float)value);
				}
				else if(value is double)
				{
					writer.WriteNumberValue((double)value);
				}
				else if(value is decimal)
				{
					writer.WriteNumberValue((decimal)value);
				}
				else
				{
					// Any other type, such as an enum or a custom class, throws here and ends Sync
					// with an exception.
					throw new NotSupportedException("Storage cannot keep a " + value.GetType());
				}
				writer.WriteEndObject();
			}
		}

		private static object Read(JsonElement element)
		{
			switch(element.ValueKind)
			{
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.True:
			case JsonValueKind.False:
				return element.GetBoolean();
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach(JsonElement item in element.EnumerateArray())
				{
					list.Add(Read(item));
				}
				return list;
			case JsonValueKind.Object:
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				foreach(JsonProperty property in element.EnumerateObject())
				{
					switch(property.Name)
					{
					// A tag property makes the whole object read back as that number and discards
					// entries read before it; Write emits the tag as the object's only property.
					case "$Int32":
						return property.Value.GetInt32();
					case "$Int64":
						return property.Value.GetInt64();
					case "$Single":
						return property.Value.GetSingle();
					case "$Double":
						return property.Value.GetDouble();
					case "$Decimal":
						return property.Value.GetDecimal();
					}
					dictionary[property.Name] = Read(property.Value);
				}
				return dictionary;
			default:
				// Null and untagged JSON numbers both read back as null.
				return null;
			}
		}
	}
}
