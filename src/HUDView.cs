/*
 * Drives the main HUD: the level and XP progress bar, cash and gold, happiness, population, jobs
 * and power bars, a column of achievement buttons, the sale icon and a tutorial arrow. Click
 * handlers forward to the HUDState held in State, and some of them send a TimedClick tracking
 * event first. Achievement buttons are found by a linear search on their type, which returns null
 * when nothing matches. UpdateAchievements renames and shows the ordinary achievement buttons
 * within a slot budget. That budget shrinks when the video, invite or Christmas buttons are
 * visible.
 */
using System.Collections.Generic;
using CIGEnums;
using IXBERO.Core;
using LanvoRix;
using LanvoRix.ConfigModels;
using LanvoRix.Tracking;
using UnityEngine;

public class HUDView : GUIView
{
    /// <summary>
    /// Total slots in the achievement column; each of the video, invite and Christmas buttons takes
    /// one slot away when visible.
    /// </summary>
    public const int MAX_VISIBLE_ACHIEVEMENTS = 6;

    public UILabel LevelLabel;

    public UILabel LevelProgressLabel;

    public UILabel MoneyLabel;

    public UILabel GoldLabel;

    public UILabel HappynessLabel;

    public UILabel PopulationLabel;

    public UILabel JobsLabel;

    public UILabel PowerLabel;

    public UIProgressBar LevelProgressbar;

    public UIProgressBar MoneyProgressbar;

    public UIProgressBar GoldProgressbar;

    public UIProgressBar HappynessProgressbar;

    public UIProgressBar PopulationProgressbar;

    public UIProgressBar JobsProgressbar;

    public UIProgressBar PowerProgressbar;

    public UISprite HappynessSprite;

    public UISprite PowerSprite;

    public UIGridPivot Grid;

    public AchievementButton[] AchievementButtons;

    public UIWidget[] TutorialButtons;

    public GameObject QuitTutorialButton;

    public UIWidget AttentionArrow;

    public UIButton SaleIcon;

    public UILabel SaleLabel;

    public GameObject facebookButton;
	public GameObject timewarpButton;

	public override void Open()
	{
		base.Open();
		// Opening the HUD re-applies the Christmas button's visibility from the current settings.
		this.SetChristmasButton();
	}

	public void OnAddCurrencyClicked()
	{
        // The cash and gold bars open the same currency popup and differ only in the tracking
        // label sent.
        LanvoRix.Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Cash currency bar"));
        ((HUDState)this.State).OpenCurrencyPopup();
	}

	public void OnAddGoldClicked()
	{
        LanvoRix.Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Gold currency bar"));
        ((HUDState)this.State).OpenCurrencyPopup();
	}

	public void OnSettingsClicked()
	{
		((HUDState)this.State).OpenSettingsPopup();
	}

	public void OnEyeClicked()
	{
		((HUDState)this.State).ToggleBuildingsHidden();
	}

	public void OnShowUpgradesClicked()
	{
		((HUDState)this.State).ToggleUpgradeLevelView();
	}

	public void OnSpeedUpTimeClicked()
	{
		((HUDState)this.State).SpeedUpTime();
	}

	public void OnFacebookClicked()
	{
		((HUDState)this.State).OpenFacebook();
	}

	public void OnShopClicked()
	{
		((HUDState)this.State).OpenShopPopup();
	}

	public void OnRoadsClicked()
	{
		((HUDState)this.State).OpenRoadSelectionPopup();
	}

	public void OnDemolishClicked()
	{
		((HUDState)this.State).StartDestroying();
	}

	public void OnRewardsClicked()
	{
		((HUDState)this.State).OpenRewardsPopup();
	}

	public void OnCityAdvisorClicked()
	{
		((HUDState)this.State).OpenCityAdvisorPopup();
	}

	public void OnSocialClicked()
	{
		((HUDState)this.State).OpenSocialPopup();
	}

	public void OnProgressHappinessClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.CitizenSmiles);
	}

	public void OnProgressGiftsClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.CitizenGifts);
	}

	public void OnProgressChristmasGiftsClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.ChristmasGifts);
	}

	public void OnProgressCitizensClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.Population);
	}

	public void OnProgressEmployeesClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.Employees);
	}

	public void OnProgressHoursPlayedClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.MinutesPlayed);
	}

	public void OnProgressBuildingsClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.Buildings);
	}

	public void OnProgressExpansionsClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.Expansions);
	}

	public void OnProgressUpgradesClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.Upgrades);
	}

	public void OnProgressVideosClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.WatchVideoAds);
	}

	public void OnProgressSpeedupsClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.Speedups);
	}

	public void OnProgressRemoveRocksClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.Remove_Rocks);
	}

	public void OnProgressInviteFriendsClicked()
	{
		((HUDState)this.State).OpenAchievementPopup(AchievementType.InviteFriends);
	}

	public void OnSaleClicked()
	{
		// The tracking label records whether a sale was running when the market icon was clicked.
		if(SingletonMonobehaviour<CIGSaleManager>.InstanceAs<CIGSaleManager>().CurrentSale.HasSale)
		{
            LanvoRix.Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Market icon (sale)"));
		}
		else
		{
            LanvoRix.Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Market icon"));
		}
		((HUDState)this.State).OpenSalePopup();
	}

	public void OnQuitTutorialClicked()
	{
		((HUDState)this.State).QuitTutorial();
	}

	public void UpdateLevel(CIGGameState state)
	{
		this.LevelLabel.text = Formatter.Instance.Integer(state.Level);
		this.UpdateLevelProgress(state);
	}

	public void UpdateLevelProgress(CIGGameState state)
	{
		float progress;
		// At or beyond the last level the bar is full; otherwise Levels[Level-1] holds the current
		// threshold and Levels[Level] the next one, so Level is expected to be at least 1.
		if(state.Level >= state.Levels.Length)
		{
			progress = 1f;
		}
		else
		{
			float xp = (float)state.Balance.GetValue("XP");
			float currentThreshold = state.Levels[state.Level - 1].XP;
			float nextThreshold = state.Levels[state.Level].XP;
			// For example, at level 2 with thresholds 100 and 300 and 200 XP, progress is
			// (200-100)/(300-100) = 0.5.
			progress = (xp - currentThreshold) / (nextThreshold - currentThreshold);
		}
		// Clamped to 0..1 so that XP outside the two thresholds cannot push the bar or the
		// percentage out of range.
		if(progress < 0f)
		{
			progress = 0f;
		}
		else if(progress > 1f)
		{
			progress = 1f;
		}
		this.LevelProgressLabel.text = Formatter.Instance.Percentage(progress);
		this.LevelProgressbar.value = progress;
	}

	public void UpdateBalance(CIGGameState state)
	{
		this.MoneyLabel.text = Formatter.Instance.GameCurrency(state.Balance.GetValue("Cash"), 0);
		this.GoldLabel.text = Formatter.Instance.GameCurrency(state.Balance.GetValue("Gold"), 0);
		// The balance holds XP as well, so the level bar is refreshed together with the
		// currencies.
		this.UpdateLevelProgress(state);
	}

	public void UpdateHappiness(float progress, int happiness, int housing)
	{
		string spriteName;
		// With zero housing the division is skipped and the HUD shows 0% with the neutral smiley;
		// the incoming progress argument is overwritten on both paths.
		if(housing == 0)
		{
			progress = 0f;
			spriteName = "smiley_ok";
		}
		else
		{
			// For example, 60/100 gives 0.6, which is below 0.75 and shows sad; 120/100 gives 1.2
			// and shows happy; exactly 1.0 stays ok.
			progress = Mathf.Max(0f, (float)happiness / housing);
			if(progress < 0.75f)
			{
				spriteName = "smiley_sad";
			}
			else if(progress > 1f)
			{
				spriteName = "smiley_happy";
			}
            else
            {
                spriteName = "smiley_ok";
            }
		}
		this.HappynessLabel.text = Formatter.Instance.Percentage(progress);
		this.HappynessSprite.spriteName = spriteName;
		this.HappynessProgressbar.value = progress;
	}

	public void UpdatePopulation(float progress, int population, int housing)
	{
		this.PopulationLabel.text = string.Format("{0}/{1}", population, housing);
		this.PopulationProgressbar.value = progress;
	}

	public void UpdateEmployees(float progress, int employees, int jobs)
	{
		this.JobsLabel.text = string.Format("{0}/{1}", employees, jobs);
		this.JobsProgressbar.value = progress;
	}

	public void UpdatePower(float progress, string percentage)
	{
		this.PowerLabel.text = percentage;
		this.PowerProgressbar.value = progress;
		// Any progress below 1 shows the power-needed icon.
		this.PowerSprite.spriteName = ((progress < 1f) ? "icon_power_needed" : "power");
	}

	public void UpdateAchievements(List<AchievementDefinition> sortedAchievements)
	{
		int shown = 0;
		bool videoVisible = false;
		bool inviteVisible = false;
		try
		{
			// If either button is missing, GetButtonFor returns null and the property access
			// throws; the exception is logged and both flags keep false, and the invite flag is
			// not read when the video lookup fails.
			videoVisible = this.GetButtonFor(AchievementType.WatchVideoAds).LocalGO.activeSelf;
			inviteVisible = this.GetButtonFor(AchievementType.InviteFriends).LocalGO.activeSelf;
		}
		catch(System.Exception e)
		{
			Debug.LogError(e);
		}
		// For example, with video and invite visible during Christmas, the column gets 6 - 1 - 1 -
		// 1 = 3 slots for other achievements.
		int slots = (!videoVisible) ? MAX_VISIBLE_ACHIEVEMENTS : (MAX_VISIBLE_ACHIEVEMENTS - 1);
		slots = ((!inviteVisible) ? slots : (slots - 1));
		slots = ((!CIGSettings.Instance.IsChristmas) ? slots : (slots - 1));
		for(int i = 0; i < sortedAchievements.Count; i++)
		{
			// Each Key must match an AchievementType name exactly, or Enum.Parse throws.
			AchievementType achievementType = (AchievementType)System.Enum.Parse(typeof(AchievementType), sortedAchievements[i].Key);
			AchievementButton button = this.GetButtonFor(achievementType);
			if(button != null)
			{
				if(achievementType == AchievementType.ChristmasGifts)
				{
					// The Christmas, invite and video buttons get fixed name prefixes 0, 1 and 2,
					// and their visibility is left to their own setters.
					button.LocalGO.name = "0" + button.Achievement.ToString();
				}
				else if(achievementType == AchievementType.InviteFriends)
				{
					button.LocalGO.name = "1" + button.Achievement.ToString();
				}
				else if(achievementType == AchievementType.WatchVideoAds)
				{
					button.LocalGO.name = "2" + button.Achievement.ToString();
				}
				else
				{
					// Integer addition runs before string concatenation, so at i = 0 the name
					// begins with "3" and at i = 4 with "7".
					button.LocalGO.name = i + 3 + button.Achievement.ToString();
					// An achievement shows only if it is active and a slot remains, so list order
					// decides which ones fill the column.
					bool state = sortedAchievements[i].IsActive && shown < slots;
					button.LocalGO.SetActive(state);
					if(state)
					{
						shown++;
					}
				}
			}
		}
		// The grid is repositioned with the HUD object active, and the HUD's prior active state is
		// then restored.
		bool activeSelf = base.gameObject.activeSelf;
		if(!activeSelf)
		{
            base.gameObject.SetActive(true);
		}
		this.Grid.repositionNow = true;
		this.Grid.Reposition();
        base.gameObject.SetActive(activeSelf);
	}

	public void SetSale(string type)
	{
        // Null, empty and "market" all give the plain market icon, "private", "gold" and
        // "offerwall" share sale_gold, and any other type leaves the icon unchanged.
        if (string.IsNullOrEmpty(type) || type == "market")
		{
			this.SaleIcon.normalSprite = "market";
		}
        else if (type == "private")
		{
			this.SaleIcon.normalSprite = "sale_gold";
		}
        else if (type == "cash")
		{
			this.SaleIcon.normalSprite = "sale_cash";
		}
        else if (type == "gold")
		{
			this.SaleIcon.normalSprite = "sale_gold";
		}
        else if (type == "offerwall")
		{
			this.SaleIcon.normalSprite = "sale_gold";
		}
        else if (type == "expansions")
		{
            this.SaleIcon.normalSprite = CIGMarketManager.TYPE_OVERRIDE_EXPANSIONS;
		}
	}

	public void UpdateSaleExpiration(string timeleft)
	{
		// An empty time hides the expiration label; any other value shows it with that text.
		if(string.IsNullOrEmpty(timeleft))
		{
			if(this.SaleLabel.cachedGameObject.activeInHierarchy)
			{
				this.SaleLabel.cachedGameObject.SetActive(false);
			}
		}
		else
		{
			if(!this.SaleLabel.cachedGameObject.activeInHierarchy)
			{
				this.SaleLabel.cachedGameObject.SetActive(true);
			}
			this.SaleLabel.text = timeleft;
		}
	}

	public void ShowArrowAboveButtonIndex(int index)
	{
		// An out-of-range index logs a warning and hides the arrow instead of throwing.
		if(index < 0 || index >= this.TutorialButtons.Length)
		{
			Debug.LogWarning(string.Format("ShowArrowAboveButtonIndex: incorrect index {0}", index));
			this.HideArrow();
			return;
		}
		this.AttentionArrow.cachedGameObject.SetActive(true);
		// The arrow takes the tutorial button's world position.
		this.AttentionArrow.cachedTransform.position = this.TutorialButtons[index].cachedTransform.position;
	}

	public void HideArrow()
	{
		this.AttentionArrow.cachedGameObject.SetActive(false);
	}

	public void SetTutorialButton(bool state)
	{
		this.QuitTutorialButton.SetActive(state);
	}

	public void AchievementShown(AchievementDefinition achievement, bool animated)
	{
		AchievementButton button = this.GetButtonFor((AchievementType)System.Enum.Parse(typeof(AchievementType), achievement.Key));
		// The mark stays on until the achievement has been Shown.
		button.SetMark(!achievement.Shown, animated);
	}

    private AchievementButton GetButtonFor(AchievementType achievement)
    {
        for (int i = 0; i < this.AchievementButtons.Length; i++)
        {
            if (this.AchievementButtons[i].Achievement == achievement)
            {
                return this.AchievementButtons[i];
            }
        }
        return null;
    }

	public void SetVideoButton(bool state)
	{
		AchievementButton button = this.GetButtonFor(AchievementType.WatchVideoAds);
		button.LocalGO.SetActive(state);
	}

	public void SetInviteButton(bool state)
	{
		AchievementButton button = this.GetButtonFor(AchievementType.InviteFriends);
		// The mark is set only when the button goes from hidden to visible, not when it stays
		// visible.
		if(!button.LocalGO.activeSelf && state)
		{
			button.SetMark(true, false);
		}
		button.LocalGO.SetActive(state);
	}

	public void SetChristmasButton()
	{
		AchievementButton button = this.GetButtonFor(AchievementType.ChristmasGifts);
		// Unlike the other setters, this one tolerates a missing Christmas button.
		if(button != null)
		{
			button.gameObject.SetActive(CIGSettings.Instance.IsChristmas);
		}
	}
}
