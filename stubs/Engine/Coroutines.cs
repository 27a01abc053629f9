// Stand-in for the game engine's coroutine yields (UnityEngine).
namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// A running coroutine; yielding it waits until it ends.
	/// </summary>
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;

		internal System.Collections.Generic.Stack<System.Collections.IEnumerator> stack = new System.Collections.Generic.Stack<System.Collections.IEnumerator>();

		internal object waitingFor;

		internal int yieldFrame;

		internal float resumeTime;

		internal bool done;
	}

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}
}
