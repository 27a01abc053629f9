/*
 * Shows one building's title, info text and sprite, and decides which action buttons are visible.
 * Each click is forwarded to the BuildingPopupState held in State, but only while the popup is not
 * closed. UpdateInfo stores the building that SetSpeedupState later reads, so UpdateInfo must run
 * first or SetSpeedupState dereferences a null building. Init records the sprite widget's laid-out
 * size, and SetSprite scales every later sprite into that box. Text changes re-center the layout
 * through UpdateContainer.
 */
using CIGEnums;
using LanvoRix;
using LanvoRix.Ads;
using UnityEngine;

public class BuildingPopupView : PopupBaseView
{
	public UILabel InfoLabel;

	public UILabel TitleLabel;

	public UIButton ActivateButton;

	public UIButton UpgradeButton;

	public UIButton RelocateButton;

	public UIButton DestroyButton;

	public UIButton SpeedupCashButton;

	public UIButton SpeedupGoldButton;

	public UIButton SpeedupVideoButton;

	public UI2DSprite BuildingSprite;

	public UICenteredContainer Container;

	public UIEncapsulate[] Scalers;


	/// <summary>
	/// Captured once in Init because SetSprite overwrites the widget's width and height; later
	/// sprites are still fitted into the original box.
	/// </summary>
	private int iconWidth;

	private int iconHeight;

	private CIGBuilding building;

	public override void Init()
	{
		base.Init();
		this.iconWidth = BuildingSprite.width;
		this.iconHeight = BuildingSprite.height;
	}

	public void UpdateInfo(CIGBuilding building)
	{
		this.SetTitle(building.LocalName);
		// Activate shows only for a building not yet activated and Upgrade only for an activated
		// one; SetSpeedupState can override both.
		this.ActivateButton.gameObject.SetActive(!building.Activated);
		this.UpgradeButton.gameObject.SetActive(building.Activated);
		this.building = building;
		this.UpdateContainer();
	}

	public void SetSpeedupState(bool speedupState)
	{
		// While speedupState is true, Activate, Upgrade and Relocate are hidden whatever the
		// building's flags say.
		this.ActivateButton.gameObject.SetActive(!speedupState && this.building.CanActivate && !this.building.IsUpgrading);
		// A CIGTradingCenter shows Upgrade by comparing CurrentLevel with maximumLevel instead of
		// reading CanUpgrade.
		if(this.building is CIGTradingCenter)
		{
			this.UpgradeButton.gameObject.SetActive(!speedupState && !this.building.CanActivate && this.building.CurrentLevel < this.building.maximumLevel);
		}
		else
		{
			this.UpgradeButton.gameObject.SetActive(!speedupState && !this.building.CanActivate && this.building.CanUpgrade);
		}
		this.RelocateButton.gameObject.SetActive(!speedupState && !this.building.CanActivate && this.building.movable);
		// Destroy depends only on speedupState and destructible, so it can show even while
		// CanActivate is true.
		this.DestroyButton.gameObject.SetActive(!speedupState && this.building.destructible);
		// The video button replaces both paid speedups only when all of these hold: the building
		// is upgrading, UpgradeTimeLeft is at most 1800, the gold cost is at most 1.0, and a video
		// reward is both allowed and loaded.
		if(speedupState && this.building.IsUpgrading && this.building.UpgradeTimeLeft <= 1800.0 && this.building.SpeedupCostGold <= 1.0m && Singleton<VideoRewards2Manager>.Instance.CanGetVideoRewardNow() && Singleton<DefaultVideoManager>.Instance.VideoAvailable)
		{
			this.SpeedupGoldButton.gameObject.SetActive(false);
			this.SpeedupCashButton.gameObject.SetActive(false);
			// This branch is reached only with speedupState true, so the video button is always
			// shown here.
			this.SpeedupVideoButton.gameObject.SetActive(speedupState);
		}
		else
		{
			// Outside the video case, both paid speedups follow speedupState together and the
			// video button is hidden.
			this.SpeedupGoldButton.gameObject.SetActive(speedupState);
			this.SpeedupCashButton.gameObject.SetActive(speedupState);
			this.SpeedupVideoButton.gameObject.SetActive(false);
		}
	}

	public void SetTitle(string text)
	{
		this.TitleLabel.text = text;
	}

	public void SetInfo(string text)
	{
		this.InfoLabel.text = text;
		this.UpdateContainer();
	}

	public void SetSprite(Sprite sprite)
	{
		// ScaleSprite fits the sprite into the Init-time box, and the result is rounded to whole
		// pixels for the widget.
		Rect rect = CIGUtilities.ScaleSprite(new Rect(0f, 0f, this.iconWidth, this.iconHeight), sprite);
		this.BuildingSprite.sprite2D = sprite;
		this.BuildingSprite.width = Mathf.RoundToInt(rect.width);
		this.BuildingSprite.height = Mathf.RoundToInt(rect.height);
	}

	private void UpdateContainer()
	{
		// The container is enabled and repositioned first, then each scaler in array order; with
		// an empty Scalers array only the container is updated.
		this.Container.enabled = true;
		this.Container.Reposition();
		for(int i = 0; i < this.Scalers.Length; i++)
		{
			this.Scalers[i].enabled = true;
			this.Scalers[i].Reposition();
		}
	}

	public void OnDestroyClicked()
	{
		// Clicks that arrive after the popup has closed are dropped rather than sent to the state.
		if(this.PopupState.Closed == false)
		{
			((BuildingPopupState)this.State).DestroyBuilding();
		}
	}

	public void OnRelocateClicked()
	{
		if(this.PopupState.Closed == false)
		{
			((BuildingPopupState)this.State).RelocateBuilding();
		}
	}

	public void OnUpgradeClicked()
	{
		if(this.PopupState.Closed == false)
		{
			((BuildingPopupState)this.State).UpgradeBuilding();
		}
	}

	public void OnSpeedupGoldClicked()
	{
		if(this.PopupState.Closed == false)
		{
			((BuildingPopupState)this.State).SpeedupGold();
		}
	}

	public void OnSpeedupCashClicked()
	{
		if(this.PopupState.Closed == false)
		{
			((BuildingPopupState)this.State).SpeedupCash();
		}
	}

	public void OnSpeedupVideoClicked()
	{
		if(this.PopupState.Closed == false)
		{
			((BuildingPopupState)this.State).SpeedupVideo();
		}
	}
}
