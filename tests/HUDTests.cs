/*
 * Checks the HUD of the starting city: its labels, the shortcut grid, and the buttons for sales,
 * view toggles, time warp, demolish and the tutorial. Most tests read labels and visibility
 * through the GameTest helpers after a click or a frame. The first test instead drives the example
 * program and reads the screen it prints.
 */
using System.Collections.Generic;
using LanvoRix;
using LanvoRix.Ads;
using UnityEngine;
using Xunit;

public class HUDTests : GameTest
{
	[Fact]
	public void ExampleShowsTheStartingHUDAndAReadyVideo()
	{
		// The commands ask for a video, print the screen, then quit.
		string output = this.RunExample(NewDataFolder(), "video\nshow\nquit\n");
		Assert.Contains("HUD/LevelLabel: \"1\"", output);
		Assert.Contains("HUD/LevelProgressLabel: \"0%\"", output);
		Assert.Contains("HUD/MoneyLabel: \"5,000\"", output);
		Assert.Contains("HUD/PopulationLabel: \"30/30\"", output);
		Assert.Contains("house1: building at (0, 0)", output);
		// An ad network has a video ready: the HUD offers it.
		Assert.Contains("HUD/Grid/2WatchVideoAds: [button]", output);
	}

	[Fact]
	public void StatusFollowsTheGameStateAndTheCity()
	{
		// 150 XP reaches level 2, and 7,000 cash on top of 5,000 gives 12,000.
		this.State.Earn(new Currencies { { "XP", 150 }, { "Cash", 7000 } });
		Assert.Equal("2", Text("HUD/LevelLabel"));
		// Thresholds 100 and 300 with 150 XP.
		Assert.Equal("25%", Text("HUD/LevelProgressLabel"));
		Assert.Equal("12,000", Text("HUD/MoneyLabel"));
		Assert.Equal("27/27", Text("HUD/JobsLabel"));
		Assert.Equal("167%", Text("HUD/PowerLabel"));
		Assert.Equal("smiley_sad", Find("HUD/HappynessSprite").GetComponent<UISprite>().spriteName);
	}

	/// <summary>
	/// Lists the grid children that are active themselves and sorts them ordinally. The digit
	/// prefixes in their names make that order match the slots.
	/// </summary>
	private static List<string> Shortcuts()
	{
		Transform grid = Find("HUD/Grid");
		List<string> shown = new List<string>();
		for(int i = 0; i < grid.childCount; i++)
		{
			if(grid.GetChild(i).gameObject.activeSelf)
			{
				shown.Add(grid.GetChild(i).name);
			}
		}
		shown.Sort(System.StringComparer.Ordinal);
		return shown;
	}

	[Fact]
	public void AtMostSixAchievementShortcutsInOrderAndAVideoTakesASlot()
	{
		Assert.Equal(new[] { "3Population", "4Employees", "5CitizenSmiles", "6Buildings", "7Upgrades", "8Expansions" }, Shortcuts());
		Singleton<DefaultVideoManager>.Instance.MakeVideoAvailable();
		EngineHost.Frame(0.02f);
		// With a video available, 2WatchVideoAds takes a slot and 8Expansions drops out, so six
		// shortcuts still show.
		Assert.Equal(new[] { "2WatchVideoAds", "3Population", "4Employees", "5CitizenSmiles", "6Buildings", "7Upgrades" }, Shortcuts());
	}

	[Fact]
	public void AnAchievementsClickClearsItsMark()
	{
		Assert.True(Shown("HUD/Grid/3Population/Mark"));
		Click("HUD/Grid/3Population");
		// Clicking clears the mark, marks the achievement as shown in the state, and the screen
		// request only goes to the log.
		Assert.False(Shown("HUD/Grid/3Population/Mark"));
		Assert.True(this.State.IsAchievementShown("Population"));
		Assert.Contains("Achievements (Population) screen asked for", this.Log.ToString());
	}

	[Fact]
	public void CurrencyBarIsTrackedAndOpensMoreCashGold()
	{
		Click("HUD/AddCurrencyButton");
		Assert.Contains("Track: Currency menu / Cash currency bar", this.Log.ToString());
		Assert.True(Shown("MoreCashGoldPopup/Grid/gold_small"));
	}

	[Fact]
	public void SaleIconAndCountdownFollowTheSale()
	{
		Assert.Equal("market", Find("HUD/SaleIcon").GetComponent<UIButton>().normalSprite);
		Assert.False(Shown("HUD/SaleLabel"));
		// A 90 s cash sale changes the icon and shows 00:01:30. After 91 s it has ended and the
		// countdown hides.
		CIGSaleManager.Instance.StartSale("cash", 90f);
		EngineHost.Frame(0.02f);
		Assert.Equal("sale_cash", Find("HUD/SaleIcon").GetComponent<UIButton>().normalSprite);
		Assert.Equal("00:01:30", Text("HUD/SaleLabel"));
		Click("HUD/SaleIcon");
		Assert.Contains("Market icon (sale)", this.Log.ToString());
		Wait(91f);
		Assert.False(Shown("HUD/SaleLabel"));
	}

	[Fact]
	public void EyeHidesAndShowsTheBuildingsAndUpgradeViewTheirLevels()
	{
		Click("HUD/EyeButton");
		Assert.False(Shown("house1"));
		// Hiding the buildings leaves the population label unchanged.
		Assert.Equal("30/30", Text("HUD/PopulationLabel"));
		Click("HUD/EyeButton");
		Click("HUD/ShowUpgradesButton");
		Assert.True(Shown("house1"));
		// The upgrades view shows a level label on house1, and a second click hides it.
		Assert.Equal("Lv 1", Text("house1/LevelLabel"));
		Click("HUD/ShowUpgradesButton");
		Assert.False(Shown("house1/LevelLabel"));
	}

	[Fact]
	public void TimeWarpFinishesAnUpgradeSooner()
	{
		Click("house1");
		Click("BuildingPopup/UpgradeButton");
		Click("HUD/SpeedUpTimeButton");
		// With the time warp on, 121 s finish an upgrade that without it is still running after
		// 1,190 s.
		Wait(121f);
		Assert.Equal(2, Building("house1").CurrentLevel);
	}

	[Fact]
	public void DemolishRemovesTheNextTappedDestructibleBuilding()
	{
		Click("HUD/DemolishButton");
		Click("tradingcenter1");
		// The trading center survives the demolish tap and no popup opens. After demolish is
		// clicked again, house1 is removed, and the next tap on house2 opens its popup as usual.
		Assert.True(Shown("tradingcenter1"));
		Assert.False(Shown("BuildingPopup"));
		Click("HUD/DemolishButton");
		Click("house1");
		Assert.Null(Find("house1"));
		Assert.Equal("20/20", Text("HUD/PopulationLabel"));
		Click("house2");
		Assert.True(Shown("BuildingPopup"));
	}

	[Fact]
	public void QuitTutorialHidesArrowAndButtonForGood()
	{
		string data = NewDataFolder();
		this.Start(data);
		Assert.True(Shown("HUD/AttentionArrow"));
		Click("HUD/QuitTutorialButton");
		// Quitting the tutorial is saved, so after a restart on the same folder the arrow and the
		// button stay hidden.
		Assert.False(Shown("HUD/AttentionArrow"));
		Assert.False(Shown("HUD/QuitTutorialButton"));
		EngineHost.Quit();
		this.Start(data);
		Assert.False(Shown("HUD/AttentionArrow"));
		Assert.False(Shown("HUD/QuitTutorialButton"));
	}

	[Fact]
	public void ScreensThisSourceLacksAreOnlyLogged()
	{
		Click("HUD/ShopButton");
		Click("HUD/facebookButton");
		Assert.Contains("Shop screen asked for", this.Log.ToString());
		// Both clicks are only logged: the shop as a screen request, the other button as an
		// OpenURL line.
		Assert.Contains("OpenURL: https://www.facebook.com/citybuildergame", this.Log.ToString());
	}
}
