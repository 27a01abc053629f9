/*
 * Keeps the HUD's level, balance, city stats, sale, video button, achievements and tutorial arrow
 * in step with the game, and carries out its buttons. Open subscribes once to the game state's
 * value changes, which refresh the level and balance, and then fills the widgets. Update
 * recomputes the city stats from the buildings each frame and lays out the achievements again when
 * the video button appears or goes. Demolish mode is a flag: StartDestroying sets it and
 * TryDemolish uses it up on the next building tap.
 */
using System.Collections.Generic;
using CIGEnums;
using LanvoRix;
using LanvoRix.Ads;
using LanvoRix.ConfigModels;
using UnityEngine;

/// <summary>
/// Keeps the HUD current with the game state and the city, and carries out its buttons.
/// </summary>
public class HUDState : GUIState
{
	/// <summary>
	/// Time.timeScale while the clock is sped up.
	/// </summary>
	private const float TimeWarpScale = 10f;

	/// <summary>
	/// Set on the first Open, so reopening the HUD adds no second handler; OnDestroy reads it to
	/// unsubscribe.
	/// </summary>
	private bool subscribed;

	private bool buildingsHidden;

	private bool destroying;

	private bool videoButtonShown;

	private HUDView HUD
	{
		get { return (HUDView)this.View; }
	}

	public void Open()
	{
		if(!this.subscribed)
		{
			this.subscribed = true;
			this.GameState.ValueChangedEvent += this.OnGameStateChanged;
		}
		this.View.Open();
		this.HUD.UpdateLevel(this.GameState);
		this.HUD.UpdateBalance(this.GameState);
		this.HUD.SetInviteButton(false);
		// Remembered so that Update can tell when readiness changes.
		this.videoButtonShown = this.VideoRewardReady;
		this.HUD.SetVideoButton(this.videoButtonShown);
		this.UpdateAchievements();
		this.UpdateTutorial();
		this.Update();
	}

	public void Close()
	{
		this.View.Close();
	}

	private void OnDestroy()
	{
		if(this.subscribed && this.GameState != null)
		{
			this.GameState.ValueChangedEvent -= this.OnGameStateChanged;
		}
	}

	/// <summary>
	/// Level refreshes the level display; Cash, Gold and XP refresh the balance; other keys are
	/// ignored.
	/// </summary>
	private void OnGameStateChanged(string key, object oldValue, object newValue)
	{
		if(key == "Level")
		{
			this.HUD.UpdateLevel(this.GameState);
		}
		else if(key == "Cash" || key == "Gold" || key == "XP")
		{
			this.HUD.UpdateBalance(this.GameState);
		}
	}

	private bool VideoRewardReady
	{
		// Ready only while the daily reward cap is not reached and a video can be played.
		get { return Singleton<VideoRewards2Manager>.Instance.CanGetVideoRewardNow() && Singleton<DefaultVideoManager>.Instance.VideoAvailable; }
	}

	/// <summary>
	/// The city's stats and the sale follow the buildings and the clock, so they refresh every
	/// frame.
	/// </summary>
	private void Update()
	{
		// Housing and jobs count all buildings in the city, but population, happiness and power
		// count only activated ones, so a building still being placed adds capacity but no
		// residents.
		int housing = 0, population = 0, jobs = 0, happiness = 0, supply = 0, demand = 0;
		foreach(CIGBuilding building in CIGBuilding.InCity())
		{
			housing += building.Housing;
			jobs += building.Jobs;
			if(building.Activated)
			{
				population += building.Housing;
				happiness += building.Happiness;
				// Power is split by sign: a building with 5 adds 5 to supply, and one with -3 adds
				// 3 to demand.
				supply += building.Power > 0 ? building.Power : 0;
				demand += building.Power < 0 ? -building.Power : 0;
			}
		}
		// Only as many residents as there are jobs can work: population 10 and jobs 4 give 4
		// employees and a full 4/4 bar.
		int employees = System.Math.Min(population, jobs);
		this.HUD.UpdateHappiness(0f, happiness, population);
		// A city with no housing or no jobs shows 0 rather than dividing by zero.
		this.HUD.UpdatePopulation(housing == 0 ? 0f : (float)population / housing, population, housing);
		this.HUD.UpdateEmployees(jobs == 0 ? 0f : (float)employees / jobs, employees, jobs);
		// The bar is capped at 1 but the label is not: supply 150 against demand 100 gives a full
		// bar and 150%. A city with no demand counts as fully powered.
		float power = demand == 0 ? 1f : Mathf.Min(1f, (float)supply / demand);
		this.HUD.UpdatePower(power, Formatter.Instance.Percentage(demand == 0 ? 1f : (float)supply / demand));
		CIGSaleManager.Sale sale = CIGSaleManager.Instance.CurrentSale;
		this.HUD.SetSale(sale.HasSale ? sale.Type : null);
		this.HUD.UpdateSaleExpiration(sale.HasSale ? CIGUtilities.TimeLeft(sale.TimeLeft) : null);
		// A change of the video button changes the slots left for achievements.
		if(this.videoButtonShown != this.VideoRewardReady)
		{
			this.videoButtonShown = !this.videoButtonShown;
			this.HUD.SetVideoButton(this.videoButtonShown);
			this.UpdateAchievements();
		}
	}

	private void UpdateAchievements()
	{
		// The list copies only references, so setting Shown changes the config's own definitions.
		List<AchievementDefinition> achievements = new List<AchievementDefinition>(GameConfig.Instance.Achievements);
		foreach(AchievementDefinition achievement in achievements)
		{
			achievement.Shown = this.GameState.IsAchievementShown(achievement.Key);
		}
		this.HUD.UpdateAchievements(achievements);
		foreach(AchievementDefinition achievement in achievements)
		{
			this.HUD.AchievementShown(achievement, false);
		}
	}

	private void UpdateTutorial()
	{
		if(this.GameState.TutorialQuit)
		{
			this.HUD.HideArrow();
		}
		else
		{
			// While the tutorial runs, the arrow points at the HUD button with index 0.
			this.HUD.ShowArrowAboveButtonIndex(0);
		}
		this.HUD.SetTutorialButton(!this.GameState.TutorialQuit);
	}

	public void OpenCurrencyPopup()
	{
		GUIState.Get<MoreCashGoldPopupState>().OpenPopup(Localization.Get("more_currency_title"), null);
	}

	public void OpenSalePopup()
	{
		// The sale button opens the same more cash/gold popup as the currency button.
		this.OpenCurrencyPopup();
	}

	public void ToggleBuildingsHidden()
	{
		this.buildingsHidden = !this.buildingsHidden;
		foreach(CIGBuilding building in CIGBuilding.InCity())
		{
			building.gameObject.SetActive(!this.buildingsHidden);
		}
	}

	public void ToggleUpgradeLevelView()
	{
		CIGBuilding.ShowLevels = !CIGBuilding.ShowLevels;
		foreach(CIGBuilding building in CIGBuilding.InCity())
		{
			building.LevelLabel.gameObject.SetActive(CIGBuilding.ShowLevels);
		}
	}

	public void SpeedUpTime()
	{
		// Switches between normal speed and TimeWarpScale; any scale other than 1, such as 0.5,
		// goes back to 1.
		Time.timeScale = Time.timeScale == 1f ? TimeWarpScale : 1f;
		Debug.Log("Game clock speed: " + Time.timeScale);
	}

	public void OpenFacebook()
	{
		Application.OpenURL(CIGSettings.Instance.FacebookPage);
	}

	/// <summary>
	/// The next tap on a building goes to TryDemolish instead of its popup.
	/// </summary>
	public void StartDestroying()
	{
		this.destroying = true;
		Debug.Log("Demolish: tap a building");
	}

	/// <summary>
	/// In demolish mode, the tapped building is demolished if it can be, and the mode ends.
	/// </summary>
	public bool TryDemolish(CIGBuilding building)
	{
		if(!this.destroying)
		{
			return false;
		}
		// The mode lasts for one tap. It ends even when the building cannot be demolished, and
		// true tells the caller that the tap was used.
		this.destroying = false;
		if(building.destructible)
		{
			building.Demolish();
		}
		else
		{
			Debug.LogWarning(building.LocalName + " cannot be demolished");
		}
		return true;
	}

	public void OpenAchievementPopup(AchievementType type)
	{
		// The type is matched by its name against Key. With no match, nothing is marked and only
		// the warning is logged.
		AchievementDefinition achievement = System.Array.Find(GameConfig.Instance.Achievements, a => a.Key == type.ToString());
		if(achievement != null)
		{
			this.GameState.SetAchievementShown(achievement.Key);
			achievement.Shown = true;
			this.HUD.AchievementShown(achievement, true);
		}
		NoScreen("Achievements (" + type + ")");
	}

	public void QuitTutorial()
	{
		this.GameState.TutorialQuit = true;
		this.UpdateTutorial();
	}

	public void OpenSettingsPopup()
	{
		NoScreen("Settings");
	}

	public void OpenShopPopup()
	{
		NoScreen("Shop");
	}

	public void OpenRoadSelectionPopup()
	{
		NoScreen("Roads");
	}

	public void OpenRewardsPopup()
	{
		NoScreen("Rewards");
	}

	public void OpenCityAdvisorPopup()
	{
		NoScreen("City advisor");
	}

	public void OpenSocialPopup()
	{
		NoScreen("Social");
	}

	private static void NoScreen(string screen)
	{
		Debug.LogWarning(screen + " screen asked for: it is not in this source");
	}
}
