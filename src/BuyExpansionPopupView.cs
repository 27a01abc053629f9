/*
 * Shows an expansion's price in gold and in cash. Each buy button passes its currency key to
 * BuyExpansionPopupState, but only while the popup is open.
 */
using CIGEnums;
using LanvoRix;
using LanvoRix.ConfigModels;
using UnityEngine;

public class BuyExpansionPopupView : PopupBaseView
{
	public UILabel GoldLabel;

	public UILabel CashLabel;

	public void SetPrice(LanvoRix.Currencies price)
	{
		// Each amount is formatted, then inserted into a localized template via string.Format; the
		// gold label uses the "buy_with_diamonds" key.
		string gold = LanvoRix.Formatter.Instance.GameCurrency(price.GetValue("Gold"));
		string cash = LanvoRix.Formatter.Instance.GameCurrency(price.GetValue("Cash"));
		this.GoldLabel.text = string.Format(Localization.Get("buy_with_diamonds"), gold);
		this.CashLabel.text = string.Format(Localization.Get("buy_with_cash"), cash);
	}

	public void OnBuyWithGoldClicked()
	{
		if(this.PopupState.Closed == false)
		{
			((BuyExpansionPopupState)this.State).BuyWith("Gold");
		}
	}

	public void OnBuyWithCashClicked()
	{
		if(this.PopupState.Closed == false)
		{
			((BuyExpansionPopupState)this.State).BuyWith("Cash");
		}
	}
}
