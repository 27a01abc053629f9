// Stand-in for the game engine's assets (UnityEngine): scriptable objects read from JSON files
// under the output's Resources folder, and blank placeholder sprites (a size, no pixels).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instance.name = type.Name;
			return instance;
		}
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }

		public static Sprite Create(Rect rect)
		{
			return new Sprite { rect = rect };
		}
	}

	public static class Resources
	{
		private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip };

		/// <summary>
		/// The asset of the class with this name, read from Resources/NAME.json into its public
		/// fields; null when there is none.
		/// </summary>
		public static Object Load(string path)
		{
			Object asset;
			if(loaded.TryGetValue(path, out asset))
			{
				return asset;
			}
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			Type type = FindType(Path.GetFileName(path));
			if(!File.Exists(file) || type == null)
			{
				return null;
			}
			asset = (Object)JsonSerializer.Deserialize(File.ReadAllText(file), type, options);
			asset.name = Path.GetFileName(path);
			loaded[path] = asset;
			return asset;
		}

		internal static void Clear()
		{
			loaded.Clear();
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}

		private static Type FindType(string name)
		{
			foreach(Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach(Type type in assembly.GetTypes())
				{
					if(type.Name == name && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
					{
						return type;
					}
				}
			}
			return null;
		}
	}
}
