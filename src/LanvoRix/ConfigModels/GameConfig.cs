using UnityEngine;

namespace LanvoRix.ConfigModels
{
	/// <summary>
	/// The game's data asset: levels, achievements, buildings, the starting city, expansion
	/// prices and currency packs.
	/// </summary>
	public class GameConfig : ScriptableObject
	{
		public LevelDefinition[] Levels;

		public AchievementDefinition[] Achievements;

		public BuildingDefinition[] Buildings;

		public CityBuilding[] City;

		public Currencies StartBalance;

		/// <summary>The price of each expansion in turn, in gold and in cash.</summary>
		public Currencies[] ExpansionPrices;

		public BuyMoreCurrencyButton.BuyMoreCurrency[] CurrencyPacks;

		public static GameConfig Instance
		{
			get { return Resources.Load<GameConfig>("GameConfig"); }
		}

		public BuildingDefinition GetBuilding(string name)
		{
			return System.Array.Find(this.Buildings, b => b.Name == name);
		}
	}

	/// <summary>
	/// Levels[0] is level 1; XP is the threshold that reaches the level.
	/// </summary>
	public class LevelDefinition
	{
		public int XP;

		public string[] Buildings = new string[0];

		public Currencies Reward = new Currencies();
	}

	public class AchievementDefinition
	{
		/// <summary>An AchievementType name.</summary>
		public string Key;

		public bool IsActive;

		/// <summary>Whether the player has looked at it; kept by CIGGameState.</summary>
		public bool Shown;
	}

	public class BuildingDefinition
	{
		public string Name;

		/// <summary>Empty for a plain building, else TradingCenter or CurrencyExchangeOffice.</summary>
		public string Type = string.Empty;

		public int IconWidth = 100;

		public int IconHeight = 100;

		public Currencies Price = new Currencies();

		/// <summary>Upgrades[i] leads from level i + 1 to level i + 2.</summary>
		public UpgradeDefinition[] Upgrades = new UpgradeDefinition[0];

		public bool Movable = true;

		public bool Destructible = true;

		public bool CanFlip = true;

		public int Housing;

		public int Jobs;

		public int Happiness;

		/// <summary>Positive supplies power, negative needs it.</summary>
		public int Power;

		public CIGCurrencyExchangeOffice.ExchangeDeal[] Deals = new CIGCurrencyExchangeOffice.ExchangeDeal[0];

		public string LocalName
		{
			get { return Localization.Get("building_" + this.Name); }
		}

		/// <summary>Blank placeholder art of the icon's size.</summary>
		public Sprite Icon
		{
			get { return Sprite.Create(new Rect(0f, 0f, this.IconWidth, this.IconHeight)); }
		}
	}

	public class UpgradeDefinition
	{
		public Currencies Cost = new Currencies();

		public float Duration;

		public int XP;
	}

	public class CityBuilding
	{
		public string Building;

		public float X;

		public float Y;
	}
}
