using System;
using System.Collections;
using UnityEngine;

namespace IXBERO.Scheduling
{
	/// <summary>
	/// Game time, and coroutines whose yields mean: a double, wait at least a frame until time
	/// reaches it; null, the next frame; an IEnumerator, run it first; a Func&lt;bool&gt;, wait
	/// until it is true.
	/// </summary>
	public static class Timing
	{
		private static MonoBehaviour runner;

		public static double time
		{
			get { return Time.time; }
		}

		public static Coroutine Run(IEnumerator routine)
		{
			if(runner == null)
			{
				runner = new GameObject("Timing").AddComponent<MonoBehaviour>();
			}
			return runner.StartCoroutine(Translate(routine));
		}

		private static IEnumerator Translate(IEnumerator routine)
		{
			while(routine.MoveNext())
			{
				object yielded = routine.Current;
				// A time already reached still waits a frame, so a loop of waits cannot spin.
				if(yielded is double)
				{
					do
					{
						yield return null;
					}
					while(time < (double)yielded);
				}
				else if(yielded is IEnumerator)
				{
					yield return Translate((IEnumerator)yielded);
				}
				else if(yielded is Func<bool>)
				{
					while(!((Func<bool>)yielded)())
					{
						yield return null;
					}
				}
				else
				{
					yield return yielded;
				}
			}
		}
	}
}
