/*
 * Lazily creates one shared T through its parameterless constructor on the first Instance read. A
 * TargetInvocationException from that constructor is rethrown with the type name and the inner
 * exception.
 */
using System;
using System.Reflection;
using IXBERO.Core.Utilities;

namespace LanvoRix
{
	public abstract class Singleton<T> where T : Singleton<T>, new()
	{
		private static T _instance;
		
		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					try {
						_instance = new T();
					}
					catch (TargetInvocationException ex) {
						throw new Exception("Exception in initializer: " + typeof(T).GetCompatibleTypeInfo().FullName + "\n" + ex.InnerException);
					}
				}
				return _instance;
			}			
		}
	}
}
