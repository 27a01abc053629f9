using CIGEnums;
using UnityEngine;

/// <summary>
/// A HUD shortcut to an achievement, with a mark while it has not been looked at.
/// </summary>
public class AchievementButton : MonoBehaviour
{
	public AchievementType Achievement;

	public GameObject LocalGO;

	public GameObject Mark;

	public void SetMark(bool visible, bool animated)
	{
		this.Mark.SetActive(visible);
	}
}

/// <summary>
/// One deal of the exchange office's popup.
/// </summary>
public class ExchangeButton : MonoBehaviour
{
	public UILabel TakesLabel;

	public UILabel GivesLabel;

	public UIButton Button;

	public UIPanel Panel;

	private CIGCurrencyExchangeOffice.ExchangeDeal deal;

	private PopupBaseState state;

	/// <summary>
	/// Hidden while the deal before it is not active; clickable only while its own is.
	/// </summary>
	public void SetExchangeDeal(CIGCurrencyExchangeOffice.ExchangeDeal deal, PopupBaseState state, bool previousActive)
	{
		this.deal = deal;
		this.state = state;
		this.TakesLabel.text = CIGUtilities.PriceText(deal.Takes);
		this.GivesLabel.text = CIGUtilities.PriceText(deal.Gives);
		this.Button.isEnabled = deal.Active;
		this.gameObject.SetActive(previousActive);
	}

	public void OnExchangeClicked()
	{
		((CurrencyExchangeOfficePopupState)this.state).Exchange(this.deal);
	}
}

/// <summary>
/// One currency pack of the more cash/gold popup.
/// </summary>
public class BuyMoreCurrencyButton : MonoBehaviour
{
	public class BuyMoreCurrency
	{
		/// <summary>The app store's product id.</summary>
		public string Id;

		public string Currency;

		public decimal Amount;

		/// <summary>The store's price text.</summary>
		public string Price;
	}

	public UILabel AmountLabel;

	public UILabel PriceLabel;

	private BuyMoreCurrency data;

	public BuyMoreCurrency Data
	{
		get { return this.data; }
		set
		{
			this.data = value;
			// Named after its product, so each pack can be told apart.
			this.name = value.Id;
			this.AmountLabel.text = CIGUtilities.PriceText(new LanvoRix.Currencies { { value.Currency, value.Amount } });
			this.PriceLabel.text = value.Price;
		}
	}
}

public class LanguageItem : MonoBehaviour
{
	/// <summary>The language's code, such as en.</summary>
	public string language;
}
