/*
 * Shows the popup for one tapped building. OpenPopup keeps the building, opens the view and fills
 * it. Update refills it every frame while the popup is open, so the time left and the speedup
 * prices follow the clock. Upgrade and the gold and cash speedups check the building's state, pay
 * through Pay, then start or finish the upgrade and refresh. Destroy and relocate close the popup
 * first, then demolish the building or hand it to placement with a null price.
 */
using LanvoRix;
using LanvoRix.Ads;
using UnityEngine;

/// <summary>
/// The popup of a tapped building: upgrade, speedups, relocate and destroy.
/// </summary>
public class BuildingPopupState : PopupBaseState
{
	private CIGBuilding building;

	private BuildingPopupView Popup
	{
		get { return (BuildingPopupView)this.View; }
	}

	public void OpenPopup(CIGBuilding building)
	{
		this.building = building;
		this.OpenView();
		this.UpdateView();
	}

	// The upgrade's timer runs while the popup is open.
	private void Update()
	{
		if(!this.Closed && this.building != null)
		{
			this.UpdateView();
		}
	}

	private void UpdateView()
	{
		this.Popup.UpdateInfo(this.building);
		this.Popup.SetSpeedupState(this.building.IsUpgrading);
		string info = string.Format(Localization.Get("building_info"), this.building.CurrentLevel, this.building.maximumLevel);
		if(this.building.IsUpgrading)
		{
			// Costs are read fresh on each refresh, because they shrink as UpgradeTimeLeft falls.
			info += "\n" + string.Format(Localization.Get("upgrade_time_left"), CIGUtilities.TimeLeft(this.building.UpgradeTimeLeft));
			info += "\n" + string.Format(Localization.Get("speedup_costs"), Formatter.Instance.GameCurrency(this.building.SpeedupCostGold), Formatter.Instance.GameCurrency(this.building.SpeedupCostCash));
		}
		else if(this.building.CanUpgrade)
		{
			info += "\n" + string.Format(Localization.Get("upgrade_cost"), CIGUtilities.PriceText(this.building.NextUpgrade.Cost));
		}
		this.Popup.SetInfo(info);
		this.Popup.SetSprite(this.building.Icon);
	}

	public void UpgradeBuilding()
	{
		if(this.building.CanUpgrade && this.Pay(this.building.NextUpgrade.Cost))
		{
			this.building.StartUpgrade();
			this.UpdateView();
		}
	}

	public void SpeedupGold()
	{
		this.Speedup("Gold", this.building.SpeedupCostGold);
	}

	public void SpeedupCash()
	{
		this.Speedup("Cash", this.building.SpeedupCostCash);
	}

	private void Speedup(string currency, decimal cost)
	{
		// The price has one key, for example { "Gold", 2 }. Nothing happens unless an upgrade is
		// running and Pay succeeds.
		if(this.building.IsUpgrading && this.Pay(new Currencies { { currency, cost } }))
		{
			this.building.FinishUpgrade();
			this.UpdateView();
		}
	}

	/// <summary>
	/// The upgrade finishes once the video has been watched to the end.
	/// </summary>
	public void SpeedupVideo()
	{
		// The callback acts on the building from when the video started, even if the popup has
		// since moved to another building.
		CIGBuilding upgrading = this.building;
		Singleton<DefaultVideoManager>.Instance.ShowVideo(watched =>
		{
			if(watched && upgrading.IsUpgrading)
			{
				Singleton<VideoRewards2Manager>.Instance.RecordReward();
				upgrading.FinishUpgrade();
			}
			// The popup refreshes only if it is still open when the video ends.
			if(!this.Closed)
			{
				this.UpdateView();
			}
		});
	}

	public void DestroyBuilding()
	{
		this.ClosePopup();
		this.building.Demolish();
	}

	public void RelocateBuilding()
	{
		this.ClosePopup();
		GUIState.Get<HUDConfirmState>().StartPlacement(this.building, null);
	}
}
