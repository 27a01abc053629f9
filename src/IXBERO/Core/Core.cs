using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace IXBERO.Core
{
	/// <summary>
	/// A MonoBehaviour of which one lives at a time; Instance is set when it wakes.
	/// </summary>
	public abstract class SingletonMonobehaviour<T> : MonoBehaviour where T : SingletonMonobehaviour<T>
	{
		public static T Instance { get; private set; }

		public static U InstanceAs<U>() where U : class
		{
			return Instance as U;
		}

		protected virtual void Awake()
		{
			Instance = (T)this;
		}

		protected virtual void OnDestroy()
		{
			if(Instance == this)
			{
				Instance = null;
			}
		}
	}

	/// <summary>
	/// Delivers a message to the handlers subscribed for its type.
	/// </summary>
	public class Messenger
	{
		private Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

		public void Subscribe<T>(Action<T> handler)
		{
			if(!this.handlers.ContainsKey(typeof(T)))
			{
				this.handlers[typeof(T)] = new List<Delegate>();
			}
			this.handlers[typeof(T)].Add(handler);
		}

		public void Invoke<T>(T message)
		{
			List<Delegate> subscribed;
			if(this.handlers.TryGetValue(typeof(T), out subscribed))
			{
				foreach(Delegate handler in subscribed.ToArray())
				{
					((Action<T>)handler)(message);
				}
			}
		}
	}
}

namespace IXBERO.Core.Utilities
{
	public static class TypeExtensions
	{
		public static TypeInfo GetCompatibleTypeInfo(this Type type)
		{
			return type.GetTypeInfo();
		}
	}
}
