// The engine stand-in's own host: it runs frames (Start, Update, coroutines, web requests,
// deferred destroys), quits (OnApplicationQuit) and resets everything for tests. Engine messages
// are found by name, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class EngineHost
	{
		private static List<Object> objects = new List<Object>();

		private static List<Object> toDestroy = new List<Object>();

		private static List<Coroutine> coroutines = new List<Coroutine>();

		private static List<WWW> requests = new List<WWW>();

		private static Dictionary<string, Func<string, Uri, string, (int status, string body)>> servers = new Dictionary<string, Func<string, Uri, string, (int, string)>>();

		private static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		static EngineHost()
		{
			Application.persistentDataPath = NewDataFolder();
		}

		/// <summary>
		/// Registers the in-process server that answers web requests for this host name.
		/// </summary>
		public static void Serve(string host, Func<string, Uri, string, (int status, string body)> server)
		{
			servers[host] = server;
		}

		/// <summary>
		/// Runs one frame of this many unscaled seconds.
		/// </summary>
		public static void Frame(float seconds)
		{
			Time.frameCount++;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += seconds;
			AnswerRequests();
			// Frame sends only Start and Update, unlike the engine, which also sends LateUpdate
			// and FixedUpdate to behaviours.
			foreach(MonoBehaviour behaviour in Find<MonoBehaviour>(false))
			{
				if(behaviour.enabled && !behaviour.started && behaviour != null)
				{
					behaviour.started = true;
					Send(behaviour, "Start");
				}
			}
			foreach(MonoBehaviour behaviour in Find<MonoBehaviour>(false))
			{
				if(behaviour.enabled && behaviour.started && behaviour.gameObject.activeInHierarchy && behaviour != null)
				{
					Send(behaviour, "Update");
				}
			}
			foreach(Coroutine coroutine in coroutines.ToArray())
			{
				if(!coroutine.done && coroutine.owner != null && Ready(coroutine))
				{
					Step(coroutine);
				}
			}
			coroutines.RemoveAll(c => c.done || c.owner == null);
			foreach(Object obj in toDestroy.ToArray())
			{
				DestroyNow(obj);
			}
			toDestroy.Clear();
		}

		/// <summary>
		/// Runs frames of at most a tenth of a second until this many unscaled seconds have passed.
		/// </summary>
		public static void Run(float seconds)
		{
			for(float left = seconds; left > 0.0001f; left -= 0.1f)
			{
				Frame(Math.Min(0.1f, left));
			}
		}

		public static void Quit()
		{
			foreach(MonoBehaviour behaviour in Find<MonoBehaviour>(true))
			{
				Send(behaviour, "OnApplicationQuit");
			}
		}

		/// <summary>
		/// Destroys every object at once and starts again at time 0, with its data in dataPath or,
		/// without one, in a new empty folder.
		/// </summary>
		public static void Reset(string dataPath = null)
		{
			foreach(Object obj in objects.ToArray())
			{
				if(obj is GameObject && ((GameObject)obj).transform.parent == null)
				{
					DestroyNow(obj);
				}
			}
			objects.Clear();
			toDestroy.Clear();
			coroutines.Clear();
			servers.Clear();
			// Requests still out fail, as when the connection is lost.
			AnswerRequests();
			Resources.Clear();
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Application.persistentDataPath = dataPath ?? NewDataFolder();
			Directory.CreateDirectory(Application.persistentDataPath);
		}

		private static string NewDataFolder()
		{
			return Path.Combine(Path.GetTempPath(), "engine-data-" + Guid.NewGuid().ToString("N"));
		}

		internal static void Register(Object obj)
		{
			objects.Add(obj);
		}

		internal static void DestroyLater(Object obj)
		{
			if(!ReferenceEquals(obj, null) && !toDestroy.Contains(obj))
			{
				toDestroy.Add(obj);
			}
		}

		private static void DestroyNow(Object obj)
		{
			if(obj.destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if(go != null)
			{
				foreach(Transform child in go.transform.children.ToArray())
				{
					DestroyNow(child.gameObject);
				}
				foreach(Component component in go.components.ToArray())
				{
					DestroyNow(component);
				}
				go.transform.parent = null;
			}
			else if(obj is MonoBehaviour)
			{
				Send((Component)obj, "OnDestroy");
			}
			obj.destroyed = true;
			objects.Remove(obj);
		}

		internal static T[] Find<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			foreach(Object obj in objects)
			{
				T component = obj as T;
				if(component != null && (includeInactive || component.gameObject.activeInHierarchy))
				{
					found.Add(component);
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// Calls the named engine message if the component's class has it. An exception is logged,
		/// as the engine does.
		/// </summary>
		internal static void Send(Component component, string name, object value = null)
		{
			Type type = component.GetType();
			string key = type.FullName + "." + name;
			MethodInfo method;
			if(!methods.TryGetValue(key, out method))
			{
				for(Type t = type; t != null && method == null; t = t.BaseType)
				{
					foreach(MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if(candidate.Name == name && candidate.GetParameters().Length <= 1)
						{
							method = candidate;
						}
					}
				}
				methods[key] = method;
			}
			if(method == null || component.destroyed)
			{
				return;
			}
			try
			{
				// An IEnumerator that a message such as Start returns is dropped here, so its body
				// never runs, unlike the engine, which runs such a Start as a coroutine.
				method.Invoke(component, method.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch(TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { owner = owner };
			coroutine.stack.Push(routine);
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach(Coroutine coroutine in coroutines)
			{
				if(coroutine.owner == owner)
				{
					coroutine.done = true;
				}
			}
		}

		private static bool Ready(Coroutine coroutine)
		{
			object waitingFor = coroutine.waitingFor;
			if(waitingFor is WaitForSeconds)
			{
				return Time.time >= coroutine.resumeTime;
			}
			if(waitingFor is Coroutine)
			{
				return ((Coroutine)waitingFor).done;
			}
			if(waitingFor is CustomYieldInstruction)
			{
				return !((CustomYieldInstruction)waitingFor).keepWaiting;
			}
			return Time.frameCount > coroutine.yieldFrame;
		}

		/// <summary>
		/// Runs the coroutine to its next wait; a yielded enumerator runs nested until it ends.
		/// </summary>
		private static void Step(Coroutine coroutine)
		{
			while(true)
			{
				IEnumerator top = coroutine.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch(Exception e)
				{
					Debug.LogError(e);
					coroutine.done = true;
					return;
				}
				if(!moved)
				{
					coroutine.stack.Pop();
					if(coroutine.stack.Count == 0)
					{
						coroutine.done = true;
						return;
					}
					continue;
				}
				if(top.Current is IEnumerator)
				{
					coroutine.stack.Push((IEnumerator)top.Current);
					continue;
				}
				coroutine.waitingFor = top.Current;
				coroutine.yieldFrame = Time.frameCount;
				if(top.Current is WaitForSeconds)
				{
					coroutine.resumeTime = Time.time + ((WaitForSeconds)top.Current).seconds;
				}
				return;
			}
		}

		internal static void Request(WWW www)
		{
			requests.Add(www);
		}

		private static void AnswerRequests()
		{
			WWW[] pending = requests.ToArray();
			requests.Clear();
			foreach(WWW www in pending)
			{
				Uri uri = new Uri(www.url);
				Func<string, Uri, string, (int, string)> server;
				// A request is answered in one step by the in-process server registered for its
				// host, and a host with none fails at once. Unlike the engine's WWW, no request
				// goes over the network.
				if(servers.TryGetValue(uri.Host, out server))
				{
					(int status, string body) reply = server(www.method, uri, Encoding.UTF8.GetString(www.body));
					www.responseHeaders["STATUS"] = "HTTP/1.1 " + reply.status;
					www.text = reply.body;
					www.error = reply.status >= 400 ? reply.status + " error" : null;
				}
				else
				{
					www.text = string.Empty;
					www.error = "Cannot resolve destination host: " + uri.Host;
				}
				www.isDone = true;
			}
		}
	}
}
