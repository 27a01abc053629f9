using LanvoRix;
using LanvoRix.ConfigModels;

/// <summary>
/// Offers the next land expansion for its price in gold or in cash.
/// </summary>
public class BuyExpansionPopupState : PopupBaseState
{
	private CIGExpansion expansion;

	/// <summary>
	/// Each expansion costs more than the one before; past the list the last price holds.
	/// </summary>
	private Currencies Price
	{
		get
		{
			Currencies[] prices = GameConfig.Instance.ExpansionPrices;
			return prices[System.Math.Min(this.GameState.Expansions, prices.Length - 1)];
		}
	}

	public void OpenPopup(CIGExpansion expansion)
	{
		this.expansion = expansion;
		this.OpenView();
		((BuyExpansionPopupView)this.View).SetPrice(this.Price);
	}

	public void BuyWith(string currency)
	{
		Currencies price = new Currencies { { currency, this.Price.GetValue(currency) } };
		this.ClosePopup();
		if(this.Pay(price))
		{
			this.GameState.Expansions++;
			this.GameState.SetExpansionBought(this.expansion.name);
			this.expansion.Unlock();
		}
	}
}
