/*
 * Wraps an IEnumerator in a Unity coroutine that starts at construction and steps it by hand.
 * Manual stepping lets a thrown exception be stored and rethrown later by CheckForException or
 * Value, and lets Stop end the run at the next step. The generic version ends as soon as the
 * wrapped routine yields an object whose exact type is T, and keeps that object as the result.
 * YieldUntilDone returns the Unity Coroutine so a caller can yield on it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace LanvoRix
{
	[Obsolete()]
	public class UnityCoroutineTask<T> : ICoroutineTask<T>
	{
		private T _return;
		private bool _running;
		private Exception _exception;
		
		private IEnumerator _coroutine;
		private Coroutine _unityCoroutine;
		private bool _isDone;
		
		public UnityCoroutineTask(IEnumerator coroutine, MonoBehaviour runner)
		{
			_coroutine = coroutine;
			_return = default(T);
			_isDone = false;

			_running = true;
			// Unity runs InternalRoutine up to its first yield right away, so the wrapped
			// routine's first step runs inside this constructor and can already set the result or
			// the exception.
			_unityCoroutine = runner.StartCoroutine(InternalRoutine());
		}
		
		public T Value
		{
			// A stored exception is thrown here, so reading Value after a failure rethrows it
			// instead of returning default(T).
			get { CheckForException(); return _return; }
		}

		public void Stop()
		{
			// The flag is checked only when InternalRoutine resumes, so the wrapped routine gets
			// no further MoveNext. IsDone stays false after a stop.
			_running = false;
		}

		public bool Running
		{
			get { return _running; }
		}

		public bool IsDone
		{
			get { return _isDone; }
		}

		public void CheckForException()
		{
			if (_exception!=null) {
				throw _exception;
			}
		}

		public object YieldUntilDone()
		{
			return _unityCoroutine;
		}

		private IEnumerator InternalRoutine()
		{
			while (_running)
			{
				try
				{
					// Only MoveNext sits in the try block, because C# does not allow yield return
					// inside a try that has a catch; Current is therefore read and yielded
					// afterwards.
					if (!_coroutine.MoveNext())
					{
						_running = false;
						_isDone = true;
						break;
					}
				}
				catch (Exception e)
				{
					_exception = e;
					_running = false;
					_isDone = true;
					break;
				}
				
				var yielded = _coroutine.Current;
				// The type must match exactly: a subclass of T, or a boxed value of another
				// numeric type, is handed to Unity as an ordinary yield instead.
				if (yielded != null && yielded.GetType() == typeof(T))
				{
					_return = (T) yielded;
					_running = false;
					_isDone = true;
					yield break;
				}
				
				// Values that are not results go to Unity unchanged, so Unity's own yield
				// instructions such as WaitForSeconds still pause the wrapped routine.
				yield return _coroutine.Current;
			}
		}
	}
	
	///<summary> A task that can be stopped, continued when done or yielded</summary>
	[Obsolete()]
	public class UnityCoroutineTask : ICoroutineTask
	{
		private bool _running;
		private bool _isDone;
		private Exception _exception;
		
		private IEnumerator _coroutine;
		private Coroutine _unityCoroutine;
		
		public UnityCoroutineTask(IEnumerator coroutine, MonoBehaviour runner)
		{
			_coroutine = coroutine;
			
			_running = true;
			_isDone = false;
			_unityCoroutine = runner.StartCoroutine(InternalRoutine());
		}
		
		public void CheckForException()
		{
			if (_exception!=null) {
				throw _exception;
			}
		}
		
		public void Stop()
		{
			_running = false;
		}
		
		public bool Running
		{
			get { return _running; }
		}
		
		public bool IsDone
		{
			get { return _isDone; }
		}
		
		public object YieldUntilDone()
		{
			return _unityCoroutine;	
		}
		
		private IEnumerator InternalRoutine()
		{
			while (_running)
			{
				try
				{
					// Normal completion and a thrown exception both set IsDone, so a caller must
					// call CheckForException to tell them apart.
					if (!_coroutine.MoveNext())
					{
						_running = false;
						_isDone = true;
						break;
					}
				}
				catch (Exception e)
				{
					_exception = e;
					_running = false;
					_isDone = true;
					break;
				}
				
				// Each yielded value is handed to Unity unchanged, so the wrapped routine waits
				// exactly as it would if run directly.
				yield return _coroutine.Current;
			}
		}
	}
}
