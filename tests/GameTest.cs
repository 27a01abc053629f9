using System;
using System.IO;
using System.Reflection;
using Billing;
using IXBERO.Storage;
using LanvoRix;
using LanvoRix.Ads;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game as the example does, on a reset engine, and acts as the player.
/// </summary>
[Collection("Game")]
public abstract class GameTest
{
	protected readonly StringWriter Log = new StringWriter();

	protected GameTest()
	{
		this.Start(null);
	}

	protected CIGGameState State
	{
		get { return CIGGameState.Instance; }
	}

	protected decimal Balance(string currency)
	{
		return this.State.Balance.GetValue(currency);
	}

	/// <summary>
	/// A start as after a new launch of the program: nothing is kept but the data folder.
	/// </summary>
	protected void Start(string dataPath)
	{
		ForgetProcess(dataPath);
		new GameObject("Start").AddComponent<CIGStart>();
		EngineHost.Frame(0.02f);
	}

	protected string RunExample(string dataPath, string input)
	{
		ForgetProcess(dataPath);
		Console.SetIn(new StringReader(input));
		Program.Main(new[] { "--data", dataPath });
		return this.Log.ToString();
	}

	private void ForgetProcess(string dataPath)
	{
		EngineHost.Reset(dataPath);
		ForgetStorage();
		typeof(Singleton<VideoRewards2Manager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(Singleton<DefaultVideoManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Localization.language = "English";
		StoreBilling.Pays = false;
		CIGBuilding.ShowLevels = false;
		Console.SetOut(this.Log);
		Console.SetError(this.Log);
	}

	/// <summary>
	/// Drops the storage held in memory, so the next Get reads the files.
	/// </summary>
	protected static void ForgetStorage()
	{
		typeof(Storage).GetField("storages", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Collections.Generic.Dictionary<StorageLifecycle, Storage>());
	}

	protected static string NewDataFolder()
	{
		return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
	}

	protected static CIGBuilding Building(string name)
	{
		return CIGStart.Instance.City.Find(name).GetComponent<CIGBuilding>();
	}

	protected static Transform Find(string path)
	{
		return CIGStart.Instance.GUI.transform.Find(path) ?? CIGStart.Instance.City.Find(path);
	}

	protected static bool Shown(string path)
	{
		Transform found = Find(path);
		return found != null && found.gameObject.activeInHierarchy;
	}

	protected static string Text(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	/// <summary>
	/// A click on a button on screen, or a tap on a building or plot, then a frame.
	/// </summary>
	protected static void Click(string path)
	{
		Assert.True(Shown(path), path + " is not on screen");
		Find(path).gameObject.SendMessage("OnClick");
		EngineHost.Frame(0.02f);
	}

	protected static void Wait(float seconds)
	{
		EngineHost.Run(seconds);
	}
}
