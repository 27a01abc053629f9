/*
 * Checks what survives a restart on the same data folder: city changes, balances, a running
 * upgrade's time left, language, video rewards and raw Storage values. Restarts go through
 * GameTest, which resets the engine and drops the storage held in memory, so reads after a restart
 * come from the files. The later tests check that a value is raised only when it changes and that
 * settings fall back to a default.
 */
using System.Collections.Generic;
using IXBERO.Storage;
using LanvoRix;
using LanvoRix.Ads;
using LanvoRix.ConfigModels;
using UnityEngine;
using Xunit;

public class PersistenceTests : GameTest
{
	[Fact]
	public void ProgressAndLanguageAreKeptByTheNextRun()
	{
		string data = NewDataFolder();
		// The first run upgrades house1 with cash and switches to the nl language. The second run
		// closes the level-up popup, taps house1 and prints the screen.
		this.RunExample(data, "tap house1\nclick BuildingPopup/UpgradeButton\nclick BuildingPopup/SpeedupCashButton\nopen language\nclick LanguagePopup/Grid/nl\nquit\n");
		string output = this.RunExample(data, "click LevelUpPopup/BlackOverlayButton\ntap house1\nshow\nquit\n");
		// Log keeps the output of both runs, so only the last printed screen is searched, and it
		// belongs to the second run.
		Assert.Contains("HUD/LevelLabel: \"2\"", output.Substring(output.LastIndexOf("--- screen")));
		Assert.Contains("HUD/MoneyLabel: \"2,700\"", output.Substring(output.LastIndexOf("--- screen")));
		Assert.Contains("BuildingPopup/TitleLabel: \"Huis\"", output);
	}

	[Fact]
	public void TheCityIsKeptByTheNextRun()
	{
		string data = NewDataFolder();
		this.Start(data);
		Click("house1");
		Click("BuildingPopup/UpgradeButton");
		// Leaves the upgrade running 200 s in when the game quits.
		Wait(200f);
		Click("BuildingPopup/BlackOverlayButton");
		Click("house2");
		Click("BuildingPopup/DestroyButton");
		Click("house3");
		Click("BuildingPopup/RelocateButton");
		Find("house3").gameObject.SendMessage("OnDrag", new Vector2(50f, 30f));
		Click("HUDConfirm/flipButton");
		Click("HUDConfirm/okButton");
		Click("expansion3");
		Click("BuyExpansionPopup/BuyWithCashButton");
		// Bought buildings left unplaced, by a second purchase or by quitting, are refunded.
		for(int i = 0; i < 2; i++)
		{
			GUIState.Get<BuyBuildingPopupState>().OpenPopup(GameConfig.Instance.GetBuilding("house"));
			Click("BuyBuildingPopup/BuildButton");
		}
		EngineHost.Quit();
		this.Start(data);
		Assert.Null(Find("house2"));
		Assert.Null(Find("house4"));
		// 250,30 is the old position plus the 50,30 drag, and the flip leaves scale x at −1.
		Assert.Equal(new Vector3(250f, 30f, 0f), Find("house3").position);
		Assert.Equal(-1f, Find("house3").localScale.x);
		Assert.Null(Find("expansion3"));
		Assert.NotNull(Find("expansion1"));
		// 5,000 minus 300 for the upgrade and 2,000 for the expansion; both unplaced houses were
		// refunded.
		Assert.Equal(2700m, this.Balance("Cash"));
		// The upgrade goes on with the time it had left.
		Assert.InRange(Building("house1").UpgradeTimeLeft, 995.0, 1000.0);
		Wait(1000f);
		EngineHost.Quit();
		this.Start(data);
		// The upgrade finished during the second run, and its new level was saved.
		Assert.Equal(2, Building("house1").CurrentLevel);
	}

	[Fact]
	public void VideoRewardsOfTheDayAreKept()
	{
		string data = NewDataFolder();
		this.Start(data);
		Singleton<VideoRewards2Manager>.Instance.RecordReward();
		EngineHost.Quit();
		this.Start(data);
		Assert.Equal(1, Singleton<VideoRewards2Manager>.Instance.RewardsToday);
	}

	[Fact]
	public void OnlyANewValueRaisesValueChanged()
	{
		int changes = 0;
		this.State.ValueChangedEvent += (key, oldValue, newValue) => changes++;
		this.State.SetValue("Expansions", 1);
		this.State.SetValue("Expansions", 1);
		// Setting the same value twice raises ValueChangedEvent once, both on the game state and
		// on the video rewards.
		Assert.Equal(1, changes);
		VideoRewards2Manager videos = Singleton<VideoRewards2Manager>.Instance;
		videos.ValueChangedEvent += (key, oldValue, newValue) => changes++;
		videos.SetValue("Count", 3);
		videos.SetValue("Count", 3);
		Assert.Equal(2, changes);
	}

	[Fact]
	public void StorageReadsEachValueBackWithItsType()
	{
		Storage storage = Storage.Get(StorageLifecycle.Forever);
		Dictionary<string, object> values = storage.GetDictionary("values");
		values["string"] = "text";
		values["bool"] = true;
		values["int"] = 1;
		values["long"] = 2L;
		values["float"] = 1.5f;
		values["double"] = 2.5;
		values["decimal"] = 3.25m;
		values["list"] = new List<object> { 4, "five", new Dictionary<string, object> { { "six", 6L } } };
		storage.Sync();
		// Sync writes the files and ForgetStorage drops the cached storages, so the next Get reads
		// a new dictionary from disk.
		ForgetStorage();
		Dictionary<string, object> read = Storage.Get(StorageLifecycle.Forever).GetDictionary("values");
		Assert.NotSame(values, read);
		Assert.Equal(values.Count, read.Count);
		foreach(string key in new[] { "string", "bool", "int", "long", "float", "double", "decimal" })
		{
			Assert.Equal(values[key], read[key]);
		}
		List<object> list = (List<object>)read["list"];
		// Values inside the list keep their types too: 4 as int and the nested 6L as long.
		Assert.Equal(4, list[0]);
		Assert.Equal(6L, ((Dictionary<string, object>)list[2])["six"]);
	}

	[Fact]
	public void SettingsComeFromTheirAssetAndAMissingOneGivesTheDefault()
	{
		Assert.Equal("com.example.citybuilder", CIGSettings.Instance.AppId);
		Assert.Equal(12, CIGSettings.Instance.BuildVersion);
		Assert.False(CIGSettings.Instance.IsChristmas);
		Assert.False(Shown("HUD/Grid/ChristmasGifts"));
		// An unknown setting returns the given default and logs that it did.
		Assert.Equal("fallback", CIGSettings.Instance.GetSetting("Unknown", "fallback"));
		Assert.Contains("Returning default value ('fallback') for setting 'Unknown'", this.Log.ToString());
	}
}
