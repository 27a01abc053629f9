using System;
using System.Collections.Generic;
using LanvoRix;
using LanvoRix.ConfigModels;
using UnityEngine;

/// <summary>
/// A building standing in the city, made from its definition in the game's data asset.
/// </summary>
public class CIGBuilding : MonoBehaviour
{
	/// <summary>Whether the HUD's upgrade view shows every building's level label.</summary>
	public static bool ShowLevels;

	public BuildingDefinition Definition;

	public int CurrentLevel = 1;

	/// <summary>Set once its placement is confirmed.</summary>
	public bool Activated;

	public UILabel LevelLabel;

	private float upgradeEnd;

	private bool demolished;

	public string LocalName
	{
		get { return this.Definition.LocalName; }
	}

	public bool CanActivate
	{
		get { return !this.Activated; }
	}

	public bool IsUpgrading
	{
		get { return this.upgradeEnd > 0f; }
	}

	public int maximumLevel
	{
		get { return this.Definition.Upgrades.Length + 1; }
	}

	public bool CanUpgrade
	{
		get { return this.Activated && !this.IsUpgrading && this.CurrentLevel < this.maximumLevel; }
	}

	public bool movable
	{
		get { return this.Definition.Movable; }
	}

	public bool destructible
	{
		get { return this.Definition.Destructible; }
	}

	public double UpgradeTimeLeft
	{
		get { return this.IsUpgrading ? Math.Max(0.0, this.upgradeEnd - Time.time) : 0.0; }
	}

	/// <summary>One gold for each ten minutes or part of them left.</summary>
	public decimal SpeedupCostGold
	{
		get { return Math.Ceiling((decimal)this.UpgradeTimeLeft / 600m); }
	}

	/// <summary>A hundred cash for each minute or part of one left.</summary>
	public decimal SpeedupCostCash
	{
		get { return Math.Ceiling((decimal)this.UpgradeTimeLeft / 60m) * 100m; }
	}

	public UpgradeDefinition NextUpgrade
	{
		get { return this.CurrentLevel < this.maximumLevel ? this.Definition.Upgrades[this.CurrentLevel - 1] : null; }
	}

	public Sprite Icon
	{
		get { return this.Definition.Icon; }
	}

	// Stats grow with the level.
	public int Housing
	{
		get { return this.Definition.Housing * this.CurrentLevel; }
	}

	public int Jobs
	{
		get { return this.Definition.Jobs * this.CurrentLevel; }
	}

	public int Happiness
	{
		get { return this.Definition.Happiness * this.CurrentLevel; }
	}

	public int Power
	{
		get { return this.Definition.Power * this.CurrentLevel; }
	}

	/// <summary>
	/// Every building of the city, hidden ones too, but not those being demolished.
	/// </summary>
	public static List<CIGBuilding> InCity()
	{
		return new List<CIGBuilding>(Array.FindAll(FindObjectsOfType<CIGBuilding>(true), b => !b.demolished));
	}

	public static CIGBuilding Create(BuildingDefinition definition, Transform city, Vector3 position)
	{
		int number = 1;
		while(InCity().Exists(b => b.name == definition.Name + number))
		{
			number++;
		}
		GameObject go = new GameObject(definition.Name + number);
		go.transform.parent = city;
		go.transform.position = position;
		Type type = definition.Type == "TradingCenter" ? typeof(CIGTradingCenter) : definition.Type == "CurrencyExchangeOffice" ? typeof(CIGCurrencyExchangeOffice) : typeof(CIGBuilding);
		CIGBuilding building = (CIGBuilding)go.AddComponent(type);
		building.Definition = definition;
		GameObject label = new GameObject("LevelLabel");
		label.transform.parent = go.transform;
		building.LevelLabel = label.AddComponent<UILabel>();
		label.SetActive(ShowLevels);
		building.UpdateLevelLabel();
		return building;
	}

	/// <summary>
	/// A placed building as Load makes it again, with the time its upgrade has left.
	/// </summary>
	public Dictionary<string, object> Save()
	{
		return new Dictionary<string, object>
		{
			{ "Name", this.name },
			{ "Building", this.Definition.Name },
			{ "X", this.transform.position.x },
			{ "Y", this.transform.position.y },
			{ "Flipped", this.transform.localScale.x < 0f },
			{ "Level", this.CurrentLevel },
			{ "UpgradeTimeLeft", (float)this.UpgradeTimeLeft }
		};
	}

	/// <summary>
	/// The building that Save kept; its upgrade goes on for the time it had left.
	/// </summary>
	public static CIGBuilding Load(Dictionary<string, object> saved, Transform city)
	{
		CIGBuilding building = Create(GameConfig.Instance.GetBuilding((string)saved["Building"]), city, new Vector3((float)saved["X"], (float)saved["Y"], 0f));
		building.name = (string)saved["Name"];
		building.Activated = true;
		building.CurrentLevel = (int)saved["Level"];
		building.UpdateLevelLabel();
		if((bool)saved["Flipped"])
		{
			building.Flip();
		}
		if((float)saved["UpgradeTimeLeft"] > 0f)
		{
			building.upgradeEnd = Time.time + (float)saved["UpgradeTimeLeft"];
		}
		return building;
	}

	public void StartUpgrade()
	{
		this.upgradeEnd = Time.time + this.NextUpgrade.Duration;
	}

	/// <summary>
	/// Raises the level and grants the upgrade's XP.
	/// </summary>
	public void FinishUpgrade()
	{
		UpgradeDefinition upgrade = this.NextUpgrade;
		this.upgradeEnd = 0f;
		this.CurrentLevel++;
		this.UpdateLevelLabel();
		CIGGameState.Instance.Earn(new Currencies { { "XP", upgrade.XP } });
	}

	public void Demolish()
	{
		this.demolished = true;
		Destroy(this.gameObject);
	}

	public void Flip()
	{
		this.transform.localScale = new Vector3(-this.transform.localScale.x, this.transform.localScale.y, this.transform.localScale.z);
	}

	private void UpdateLevelLabel()
	{
		this.LevelLabel.text = string.Format(Localization.Get("level_short"), this.CurrentLevel);
	}

	private void Update()
	{
		if(this.IsUpgrading && Time.time >= this.upgradeEnd)
		{
			this.FinishUpgrade();
		}
	}

	/// <summary>
	/// A tap; popups and placement keep taps from the city.
	/// </summary>
	private void OnClick()
	{
		if(!GUIState.Idle || GUIState.Get<HUDState>().TryDemolish(this))
		{
			return;
		}
		this.OnTapped();
	}

	protected virtual void OnTapped()
	{
		GUIState.Get<BuildingPopupState>().OpenPopup(this);
	}

	/// <summary>
	/// Only the building being placed follows a drag.
	/// </summary>
	private void OnDrag(Vector2 delta)
	{
		if(GUIState.Get<HUDConfirmState>().IsPlacing(this))
		{
			this.transform.position = this.transform.position + new Vector3(delta.x, delta.y, 0f);
		}
	}
}

/// <summary>
/// The city's trading center: it upgrades up to its maximum level.
/// </summary>
public class CIGTradingCenter : CIGBuilding
{
}
