/*
 * Exercises the game's popups by driving the UI with path strings through the GameTest helpers
 * Click, Text, Shown and Find. It covers a generic popup whose buttons run the callbacks given to
 * OpenPopup, a language picker whose choice must survive a restart on the same data folder, and
 * the level-up popup with either unlocked buildings or a currency reward.
 */
using LanvoRix;
using UnityEngine;
using Xunit;

public class PopupTests : GameTest
{
	[Fact]
	public void GenericPopupButtonsRunTheirOwnActions()
	{
		string pressed = null;
		GenericPopupState popup = GUIState.Get<GenericPopupState>();
		popup.OpenPopup("rate_icon", null, "Title", "Body", "Yes", () => pressed = "green", "No", () => pressed = "red", false);
		Assert.Equal("Yes", Text("GenericPopup/greenButton/Label"));
		// 440x220 in the atlas, fitted into 220x220.
		Assert.Equal(110, Find("GenericPopup/nguiSprite").GetComponent<UISprite>().height);
		// With the last OpenPopup argument false, clicking the overlay leaves the popup open.
		Click("GenericPopup/BlackOverlayButton");
		Assert.True(Shown("GenericPopup"));
		Click("GenericPopup/redButton");
		Assert.Equal("red", pressed);
		Assert.False(Shown("GenericPopup"));
		// A null title and null red label hide the title label and the red button.
		popup.OpenPopup(null, null, null, "Body", "Yes", () => pressed = "green", null, null, true);
		Assert.False(Shown("GenericPopup/titleLabel") || Shown("GenericPopup/redButton"));
		Click("GenericPopup/greenButton");
		Assert.Equal("green", pressed);
		// With the last argument true, the overlay click closes the popup even with no green
		// callback.
		popup.OpenPopup(null, null, null, "Body", "Yes", null, null, null, true);
		Click("GenericPopup/BlackOverlayButton");
		Assert.False(Shown("GenericPopup"));
	}

	[Fact]
	public void AChosenLanguageSwitchesTheTextsAndIsKept()
	{
		string data = NewDataFolder();
		this.Start(data);
		GUIState.Get<LanguagePopupState>().OpenPopup();
		Assert.True(Shown("LanguagePopup/Grid/en") && Shown("LanguagePopup/Grid/nl"));
		Assert.False(Shown("LanguagePopup/Grid/de"));
		Click("LanguagePopup/Grid/nl");
		Click("expansion1");
		Assert.Equal("Koop voor 2,000 geld", Text("BuyExpansionPopup/CashLabel"));
		// Restarting on the same data folder checks that the chosen language was stored there.
		EngineHost.Quit();
		this.Start(data);
		Assert.Equal("Dutch", Localization.language);
	}

	[Fact]
	public void LevelUpsShowUnlockedBuildingsOrPayTheirReward()
	{
		// 100 XP reaches level 2, which lists its unlocked buildings.
		this.State.Earn(new Currencies { { "XP", 100 } });
		Assert.Equal("Level 2!", Text("LevelUpPopup/TitleLabel"));
		Assert.Equal("Shop", Text("LevelUpPopup/Building1/Label"));
		Assert.Equal("Factory", Text("LevelUpPopup/Building2/Label"));
		Assert.True(Shown("LevelUpPopup/AvailableLabel"));
		Click("LevelUpPopup/BlackOverlayButton");
		// 200 more XP reaches level 3, which shows no buildings and pays a reward of 5 instead.
		this.State.Earn(new Currencies { { "XP", 200 } });
		Assert.Equal("Level 3!", Text("LevelUpPopup/TitleLabel"));
		Assert.Equal("5", Text("LevelUpPopup/CurrencyLabel"));
		Assert.False(Shown("LevelUpPopup/Building1") || Shown("LevelUpPopup/AvailableLabel"));
		Assert.Equal(64, Find("LevelUpPopup/CurrencyIcon").GetComponent<UISprite>().width);
		Assert.Equal(6m, this.Balance("Gold"));
	}
}
