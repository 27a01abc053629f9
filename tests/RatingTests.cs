/*
 * Checks when a rating is asked for after a level-up: only after a server event token that has not
 * been acted on, not again once a review is recorded, and not within seven days of the last
 * showing, even across a restart. Every test starts the game on its own data folder and waits 61
 * seconds before leveling up through LevelUpAsks.
 */
using System;
using System.Globalization;
using IXBERO.Networking;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;
using Xunit;

public class RatingTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets a fresh folder.
	/// </summary>
	private readonly string data = NewDataFolder();

	public RatingTests()
	{
		this.Start(this.data);
		Wait(61f);
	}

	/// <summary>
	/// Reaches the next level, closes its popup and tells whether a rating is asked for soon after.
	/// </summary>
	private bool LevelUpAsks(float seconds = 10f)
	{
		// Earns exactly the XP still missing, e.g. a threshold of 300 with a balance of 100 earns
		// 200.
		this.State.Earn(new Currencies { { "XP", this.State.Levels[this.State.Level].XP - this.Balance("XP") } });
		Click("LevelUpPopup/BlackOverlayButton");
		// Callers expecting no popup pass 40 seconds to rule out a late one.
		Wait(seconds);
		return Shown("GenericPopup");
	}

	[Fact]
	public void RatingAfterATokenIsRecordedAndNeverAskedAgain()
	{
		EdwinServerEventHandler.HandleEventToken("first");
		Assert.True(this.LevelUpAsks());
		Assert.Equal("Enjoying the city?", Text("GenericPopup/titleLabel"));
		Click("GenericPopup/greenButton");
		Assert.Contains("Store page: market://details?id=com.example.citybuilder", this.Log.ToString());
		Assert.Contains("Track: Rating screen / RateGame", this.Log.ToString());
		Assert.Equal(12, Storage.Get(StorageLifecycle.Player).Root["LastVersionReviewed_persistentkey"]);
		// Backdating past the seven-day wait leaves only the recorded review to block the next
		// ask.
		Storage.Get(StorageLifecycle.Player).Root["LastShown_persistentkey"] = DateTime.UtcNow.AddDays(-8).ToString();
		EdwinServerEventHandler.HandleEventToken("second");
		Assert.False(this.LevelUpAsks(40f));
	}

	[Fact]
	public void WithoutATokenNothingIsAskedAndLaterWaitsForTheNextOne()
	{
		Assert.False(this.LevelUpAsks(40f));
		EdwinServerEventHandler.HandleEventToken("first");
		Assert.True(this.LevelUpAsks());
		Click("GenericPopup/redButton");
		// The repeated token "first" is ignored, while a new one asks again.
		Storage.Get(StorageLifecycle.Player).Root["LastShown_persistentkey"] = DateTime.UtcNow.AddDays(-8).ToString();
		EdwinServerEventHandler.HandleEventToken("first");
		Assert.False(this.LevelUpAsks(40f));
		EdwinServerEventHandler.HandleEventToken("second");
		Assert.True(this.LevelUpAsks());
	}

	[Fact]
	public void OnceAskedItWaitsSevenDaysAlsoAfterARestart()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			EdwinServerEventHandler.HandleEventToken("first");
			Assert.True(this.LevelUpAsks());
			EngineHost.Quit();
			// The device's culture changes between the two runs.
			CultureInfo.CurrentCulture = new CultureInfo("th-TH");
			this.Start(this.data);
			Wait(61f);
			EdwinServerEventHandler.HandleEventToken("second");
			Assert.False(this.LevelUpAsks(40f));
		}
		finally
		{
			// Restores the culture so later tests are unaffected.
			CultureInfo.CurrentCulture = culture;
		}
	}
}
