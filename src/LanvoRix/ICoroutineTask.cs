namespace LanvoRix
{
	///<summary> A task run as a coroutine: it can be stopped, checked and yielded until done </summary>
	public interface ICoroutineTask
	{
		void Stop();

		bool Running { get; }

		bool IsDone { get; }

		/// <summary>Rethrows an exception the task ended with.</summary>
		void CheckForException();

		/// <summary>Yield this from a coroutine to resume when the task ends.</summary>
		object YieldUntilDone();
	}

	public interface ICoroutineTask<T> : ICoroutineTask
	{
		T Value { get; }
	}
}
