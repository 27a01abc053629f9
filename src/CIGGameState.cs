using System.Collections.Generic;
using IXBERO.Storage;
using LanvoRix;
using LanvoRix.ConfigModels;

/// <summary>
/// The player's progress: level, balance (Cash, Gold and XP), the city, expansions, achievements
/// looked at and the tutorial. Every change raises ValueChangedEvent with its key.
/// </summary>
public class CIGGameState : AbstractState<CIGGameState>
{
	private static readonly string[] BalanceKeys = { "Cash", "Gold", "XP" };

	[Persistent]
	private bool tutorialQuit;

	public int Level
	{
		get { return this.GetValue<int>("Level", 1); }
	}

	public LevelDefinition[] Levels
	{
		get { return GameConfig.Instance.Levels; }
	}

	public Currencies Balance
	{
		get
		{
			Currencies balance = new Currencies();
			foreach(string key in BalanceKeys)
			{
				balance[key] = this.GetValue<decimal>(key, 0m);
			}
			return balance;
		}
	}

	public int Expansions
	{
		get { return this.GetValue<int>("Expansions", 0); }
		set { this.SetValue("Expansions", value); }
	}

	/// <summary>
	/// The city's placed buildings as CIGBuilding.Save gives them; null until the first sync.
	/// </summary>
	public List<object> City
	{
		get { return this.GetValue<List<object>>("City", null); }
		set { this.SetValue("City", value); }
	}

	public bool IsExpansionBought(string plot)
	{
		return this.GetValue<bool>("Bought." + plot, false);
	}

	public void SetExpansionBought(string plot)
	{
		this.SetValue("Bought." + plot, true);
	}

	/// <summary>
	/// Once quit, the tutorial stays off for good.
	/// </summary>
	public bool TutorialQuit
	{
		get { return this.tutorialQuit; }
		set { this.tutorialQuit = value; }
	}

	public bool IsAchievementShown(string key)
	{
		return this.GetValue<bool>("Shown." + key, false);
	}

	public void SetAchievementShown(string key)
	{
		this.SetValue("Shown." + key, true);
	}

	public bool CanAfford(Currencies price)
	{
		Currencies balance = this.Balance;
		foreach(string key in price.Keys)
		{
			if(balance.GetValue(key) < price[key])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Takes the price, or nothing when the balance falls short of it.
	/// </summary>
	public bool Spend(Currencies price)
	{
		if(!this.CanAfford(price))
		{
			return false;
		}
		foreach(string key in price.Keys)
		{
			this.SetValue(key, this.GetValue<decimal>(key, 0m) - price[key]);
		}
		return true;
	}

	/// <summary>
	/// Adds the amounts; XP that reaches the next level's threshold raises the level and pays
	/// that level's reward.
	/// </summary>
	public void Earn(Currencies amounts)
	{
		foreach(string key in amounts.Keys)
		{
			this.SetValue(key, this.GetValue<decimal>(key, 0m) + amounts[key]);
		}
		while(this.Level < this.Levels.Length && this.GetValue<decimal>("XP", 0m) >= this.Levels[this.Level].XP)
		{
			this.SetValue("Level", this.Level + 1);
			this.Earn(this.Levels[this.Level - 1].Reward);
		}
	}

	protected override void OnNewGameState()
	{
		this.SetValue("Level", 1);
		foreach(string key in BalanceKeys)
		{
			this.SetValue(key, GameConfig.Instance.StartBalance.GetValue(key));
		}
	}

	protected override string GetStorageKey()
	{
		return "CIGGameState";
	}

	protected override StorageLifecycle GetLifecycle()
	{
		return StorageLifecycle.Player;
	}
}
