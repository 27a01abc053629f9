/*
 * Opens the level-up popup whenever the game state's Level value changes. It subscribes in Awake
 * and unsubscribes in OnDestroy. The popup shows up to two buildings the new level unlocks or,
 * when it unlocks none, one currency line for each reward entry.
 */
using LanvoRix;
using LanvoRix.ConfigModels;

/// <summary>
/// Shows a new level: the first two buildings it unlocks, or else its currency reward.
/// </summary>
public class LevelUpPopupState : PopupBaseState
{
	protected override void Awake()
	{
		base.Awake();
		CIGGameState.Instance.ValueChangedEvent += this.OnGameStateChanged;
	}

	private void OnDestroy()
	{
		// The game state can already be gone when this popup is destroyed, and then there is
		// nothing to unsubscribe from.
		if(CIGGameState.Instance != null)
		{
			CIGGameState.Instance.ValueChangedEvent -= this.OnGameStateChanged;
		}
	}

	private void OnGameStateChanged(string key, object oldValue, object newValue)
	{
		if(key == "Level")
		{
			// The new value is unboxed straight to int, so any other boxed type stored under Level
			// throws here.
			this.OpenPopup((int)newValue);
		}
	}

	public void OpenPopup(int level)
	{
		LevelDefinition definition = this.GameState.Levels[level - 1];
		LevelUpPopupView view = (LevelUpPopupView)this.View;
		string title = string.Format(Localization.Get("level_up_title"), level);
		this.OpenView();
		if(definition.Buildings.Length > 0)
		{
			BuildingDefinition first = GameConfig.Instance.GetBuilding(definition.Buildings[0]);
			// With only one building, the second icon and name are passed as null.
			BuildingDefinition second = definition.Buildings.Length > 1 ? GameConfig.Instance.GetBuilding(definition.Buildings[1]) : null;
			view.ShowBuildings(title, Localization.Get("level_up_subtitle"), first.Icon, first.LocalName, second == null ? null : second.Icon, second == null ? null : second.LocalName);
		}
		else
		{
			foreach(string currency in definition.Reward.Keys)
			{
				view.ShowCurrency(title, Formatter.Instance.GameCurrency(definition.Reward[currency]), currency.ToLowerInvariant());
			}
		}
	}
}
