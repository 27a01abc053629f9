/*
 * Plays the starting city through its building popup: reading a house's info, upgrading with its
 * timer and speedups, relocating, destroying and buying a new building. Each test starts from the
 * fresh game set up by GameTest. The asserts assume 5,000 cash and 1 gold at start. Click advances
 * one short frame after each tap, so a popup's state is read right after it changes.
 */
using LanvoRix;
using LanvoRix.Ads;
using LanvoRix.ConfigModels;
using UnityEngine;
using Xunit;

public class BuildingTests : GameTest
{
	[Fact]
	public void TappingAHouseShowsItsPopup()
	{
		Click("house1");
		Assert.Equal("House", Text("BuildingPopup/TitleLabel"));
		// The label's line breaks are replaced by " / " so both lines are compared in one string.
		Assert.Equal("Level 1 of 3 / Upgrade: 300 cash", Text("BuildingPopup/InfoLabel").Replace("\n", " / "));
		Assert.True(Shown("BuildingPopup/UpgradeButton") && Shown("BuildingPopup/RelocateButton") && Shown("BuildingPopup/DestroyButton"));
		Assert.False(Shown("BuildingPopup/SpeedupGoldButton") || Shown("BuildingPopup/ActivateButton"));
		// The 200x100 icon fits the 100x100 box.
		Assert.Equal(50, Find("BuildingPopup/BuildingSprite").GetComponent<UI2DSprite>().height);
	}

	[Fact]
	public void AnUpgradePaysRunsItsTimerAndGrantsXP()
	{
		Click("house1");
		Click("BuildingPopup/UpgradeButton");
		// 5,000 at start minus the 300 upgrade cost.
		Assert.Equal(4700m, this.Balance("Cash"));
		Assert.True(Shown("BuildingPopup/SpeedupGoldButton") && Shown("BuildingPopup/SpeedupCashButton"));
		Assert.False(Shown("BuildingPopup/UpgradeButton") || Shown("BuildingPopup/SpeedupVideoButton"));
		// After 1,190 s the level is still 1, and 11 s later it is 2, so the upgrade ends between
		// those times; finishing grants 100 XP.
		Wait(1190f);
		Assert.Equal(1, Building("house1").CurrentLevel);
		Wait(11f);
		Assert.Equal(2, Building("house1").CurrentLevel);
		Assert.Equal(100m, this.Balance("XP"));
	}

	[Fact]
	public void SpeedupsPayAndAShortPaymentOpensMoreCashGold()
	{
		Click("house1");
		Click("BuildingPopup/UpgradeButton");
		// With too little gold the speedup opens MoreCashGoldPopup and leaves gold at 1.
		Click("BuildingPopup/SpeedupGoldButton");
		Assert.True(Shown("MoreCashGoldPopup"));
		Assert.Equal(1m, this.Balance("Gold"));
		Click("MoreCashGoldPopup/CloseButton");
		// 20 minutes left: 100 cash a minute.
		Click("BuildingPopup/SpeedupCashButton");
		// The cash speedup pays and finishes the upgrade in the same click.
		Assert.Equal(2700m, this.Balance("Cash"));
		Assert.Equal(2, Building("house1").CurrentLevel);
	}

	[Fact]
	public void AVideoSpeedsUpAnUpgradeWithLittleTimeLeft()
	{
		Singleton<DefaultVideoManager>.Instance.MakeVideoAvailable();
		Click("house1");
		Click("BuildingPopup/UpgradeButton");
		// Right after starting, the video button is hidden. After 600 s it is shown in place of
		// the gold and cash buttons.
		Assert.False(Shown("BuildingPopup/SpeedupVideoButton"));
		Wait(600f);
		Assert.True(Shown("BuildingPopup/SpeedupVideoButton"));
		Assert.False(Shown("BuildingPopup/SpeedupGoldButton") || Shown("BuildingPopup/SpeedupCashButton"));
		Click("BuildingPopup/SpeedupVideoButton");
		Assert.Equal(2, Building("house1").CurrentLevel);
		// Using the video counts as one reward for today.
		Assert.Equal(1, Singleton<VideoRewards2Manager>.Instance.RewardsToday);
	}

	[Fact]
	public void RelocationIsUndoneByCancelAndKeptByOK()
	{
		Click("house2");
		Click("BuildingPopup/RelocateButton");
		Assert.False(Shown("HUD"));
		Assert.Equal("Drag the building into place, then OK", Text("HUDConfirm/hintLabel"));
		// OnDrag moves the building by the given offset. Flip followed by cancel restores both the
		// position and the unflipped scale.
		Find("house2").gameObject.SendMessage("OnDrag", new Vector2(50f, 30f));
		Click("HUDConfirm/flipButton");
		Click("HUDConfirm/cancelButton");
		Assert.Equal(new Vector3(100f, 0f, 0f), Find("house2").position);
		Assert.Equal(1f, Find("house2").localScale.x);
		Click("house2");
		Click("BuildingPopup/RelocateButton");
		Find("house2").gameObject.SendMessage("OnDrag", new Vector2(50f, 30f));
		Click("HUDConfirm/okButton");
		// OK keeps the dragged position: 100,0 plus the 50,30 drag.
		Assert.Equal(new Vector3(150f, 30f, 0f), Find("house2").position);
		Assert.True(Shown("HUD"));
	}

	[Fact]
	public void DestroyRemovesTheBuilding()
	{
		Click("house3");
		Click("BuildingPopup/DestroyButton");
		Assert.Null(Find("house3"));
		// Population drops from the 30/30 shown at start.
		Assert.Equal("20/20", Text("HUD/PopulationLabel"));
	}

	[Fact]
	public void ABoughtBuildingIsPaidPlacedOrRefunded()
	{
		// The popup is opened directly with the house config.
		GUIState.Get<BuyBuildingPopupState>().OpenPopup(GameConfig.Instance.GetBuilding("house"));
		Assert.Equal("Build it for 500 cash?", Text("BuyBuildingPopup/InfoLabel"));
		Click("BuyBuildingPopup/BuildButton");
		Assert.Equal(4500m, this.Balance("Cash"));
		// The purchase pays at once and places house4 inactive. Only OK activates it, which also
		// raises population to 40/40.
		Assert.False(Building("house4").Activated);
		Click("HUDConfirm/okButton");
		Assert.True(Building("house4").Activated);
		Assert.Equal("40/40", Text("HUD/PopulationLabel"));
		GUIState.Get<BuyBuildingPopupState>().OpenPopup(GameConfig.Instance.GetBuilding("park"));
		Click("BuyBuildingPopup/BuildButton");
		// A building that cannot be afforded opens MoreCashGoldPopup instead.
		Assert.True(Shown("MoreCashGoldPopup"));
		Click("MoreCashGoldPopup/CloseButton");
		GUIState.Get<BuyBuildingPopupState>().OpenPopup(GameConfig.Instance.GetBuilding("house"));
		Click("BuyBuildingPopup/BuildButton");
		Click("HUDConfirm/cancelButton");
		// Cancel removes the pending house and refunds its 500 cash.
		Assert.Null(Find("house5"));
		Assert.Equal(4500m, this.Balance("Cash"));
	}

	[Fact]
	public void ARectIsShrunkIntoItsBoundsKeepingItsAspect()
	{
		// A 440x220 rect in a 220x220 box is scaled to width 220, so its height halves to 110. A
		// 50x40 rect already fits and keeps its width of 50.
		Rect rect = CIGUtilities.KeepRectInsideBoundsWhileKeepingAspectRatio(new Rect(0f, 0f, 220f, 220f), new Rect(0f, 0f, 440f, 220f));
		Assert.Equal(220f, rect.width);
		Assert.Equal(110f, rect.height);
		Assert.Equal(50f, CIGUtilities.KeepRectInsideBoundsWhileKeepingAspectRatio(new Rect(0f, 0f, 220f, 220f), new Rect(0f, 0f, 50f, 40f)).width);
	}
}
