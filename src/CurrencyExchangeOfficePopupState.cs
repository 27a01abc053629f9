using UnityEngine;

/// <summary>
/// Lists an exchange office's deals and trades one currency for another.
/// </summary>
public class CurrencyExchangeOfficePopupState : PopupBaseState
{
	public void OpenPopup(CIGCurrencyExchangeOffice office)
	{
		this.OpenView();
		((CurrencyExchangeOfficePopupView)this.View).DisplayDeals(office.Deals);
	}

	/// <summary>
	/// Pays what the deal takes and credits what it gives.
	/// </summary>
	public void Exchange(CIGCurrencyExchangeOffice.ExchangeDeal deal)
	{
		if(deal.Active && this.Pay(deal.Takes))
		{
			this.GameState.Earn(deal.Gives);
			Debug.Log("Exchanged " + CIGUtilities.PriceText(deal.Takes) + " for " + CIGUtilities.PriceText(deal.Gives));
		}
	}
}
