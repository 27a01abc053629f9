/*
 * Checks UnityCoroutineTask and Timing by stepping frames by hand with EngineHost, on a runner
 * made after each reset. The iterators yield null to wait a frame, a plain value as the result, or
 * a Wait object that holds the coroutine. Each test drives the frames itself, so the assertions
 * pin down on which step a task or wait completes.
 */
using System;
using System.Collections;
using IXBERO.Scheduling;
using LanvoRix;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class CoroutineTests
{
	private readonly MonoBehaviour runner;

	public CoroutineTests()
	{
		EngineHost.Reset();
		this.runner = new GameObject("runner").AddComponent<MonoBehaviour>();
	}

	/// <summary>
	/// Two null yields, then 5 as the task's value.
	/// </summary>
	private static IEnumerator TwoFramesThenFive()
	{
		yield return null;
		yield return null;
		yield return 5;
	}

	private static IEnumerator FrameThenThrow()
	{
		yield return null;
		throw new InvalidOperationException("broken");
	}

	private static IEnumerator Forever()
	{
		while(true)
		{
			yield return null;
		}
	}

	[Fact]
	public void ATaskYieldsItsValueAfterItsFrames()
	{
		UnityCoroutineTask<int> task = new UnityCoroutineTask<int>(TwoFramesThenFive(), this.runner);
		// The task is not done after one stepped frame and done after the second, with 5 as its
		// value.
		EngineHost.Frame(0.1f);
		Assert.False(task.IsDone);
		EngineHost.Frame(0.1f);
		Assert.True(task.IsDone);
		Assert.Equal(5, task.Value);
	}

	[Fact]
	public void ATaskKeepsItsException()
	{
		UnityCoroutineTask<int> task = new UnityCoroutineTask<int>(FrameThenThrow(), this.runner);
		EngineHost.Frame(0.1f);
		Assert.True(task.IsDone);
		// The exception thrown inside the iterator is kept and rethrown by both CheckForException
		// and Value.
		Assert.Throws<InvalidOperationException>(() => task.CheckForException());
		Assert.Throws<InvalidOperationException>(() => task.Value);
	}

	[Fact]
	public void StopEndsARunningTaskAndYieldUntilDoneResumesTheWaiter()
	{
		UnityCoroutineTask task = new UnityCoroutineTask(Forever(), this.runner);
		bool resumed = false;
		this.runner.StartCoroutine(this.WaitFor(task, () => resumed = true));
		EngineHost.Frame(0.1f);
		Assert.True(task.Running);
		// Stop ends the endless iterator by the next frame, and the coroutine waiting on
		// YieldUntilDone resumes one frame later.
		task.Stop();
		EngineHost.Frame(0.1f);
		Assert.False(task.Running);
		EngineHost.Frame(0.1f);
		Assert.True(resumed);
	}

	private IEnumerator WaitFor(ICoroutineTask task, Action then)
	{
		yield return task.YieldUntilDone();
		then();
	}

	private static IEnumerator Yielding(object wait, Action then)
	{
		yield return wait;
		then();
	}

	[Fact]
	public void TimingHonoursWaitsYields()
	{
		bool seconds = false, frames = false, condition = false, flag = false;
		// At 0.5 s per frame, the three-frame wait ends on the third frame. After the fourth
		// frame, both the 2 s wait and the condition, made true just before, are through.
		Timing.Run(Yielding(Wait.Seconds(2), () => seconds = true));
		Timing.Run(Yielding(Wait.Frames(3), () => frames = true));
		Timing.Run(Yielding(Wait.UntilTrue(() => flag), () => condition = true));
		EngineHost.Frame(0.5f);
		EngineHost.Frame(0.5f);
		Assert.False(frames);
		EngineHost.Frame(0.5f);
		Assert.True(frames);
		Assert.False(seconds || condition);
		flag = true;
		EngineHost.Frame(0.5f);
		Assert.True(seconds && condition);
	}

	[Fact]
	public void AConditionWaitWithIntervalsChecksEachIntervalUntilItHolds()
	{
		bool flag = false, done = false;
		// The condition is checked every 0.2 s. A second with the flag false leaves it waiting;
		// after the flag is set, two 0.1 s frames reach the next check.
		Timing.Run(Yielding(Wait.UntilTrue(() => flag, 0.2), () => done = true));
		EngineHost.Run(1f);
		Assert.False(done);
		flag = true;
		EngineHost.Frame(0.1f);
		EngineHost.Frame(0.1f);
		Assert.True(done);
	}
}
