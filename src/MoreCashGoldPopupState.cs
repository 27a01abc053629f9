using System;
using Billing;
using LanvoRix;
using LanvoRix.ConfigModels;
using UnityEngine;

/// <summary>
/// Offers the currency packs of the app store; opened when a payment falls short or from the HUD.
/// </summary>
public class MoreCashGoldPopupState : PopupBaseState
{
	private Action<bool, bool> onClose;

	private MoreCashGoldPopupView Popup
	{
		get { return MoreCashGoldPopupView.Instance; }
	}

	/// <summary>
	/// onClose hears whether a pack was bought and whether the bank was asked for.
	/// </summary>
	public void OpenPopup(string title, Action<bool, bool> onClose)
	{
		this.onClose = onClose;
		this.OpenView();
		this.Popup.UpdateInfo(title, string.Empty, string.Empty, GameConfig.Instance.CurrencyPacks);
	}

	protected override void ShowView(bool show)
	{
		this.Popup.gameObject.SetActive(show);
	}

	/// <summary>
	/// Asks the app store's billing for the clicked pack; its currency is credited once paid.
	/// </summary>
	public void BuyIAP()
	{
		BuyMoreCurrencyButton button = UIButton.current == null ? null : UIButton.current.GetComponent<BuyMoreCurrencyButton>();
		if(button == null)
		{
			return;
		}
		BuyMoreCurrencyButton.BuyMoreCurrency pack = button.Data;
		StoreBilling.Purchase(pack.Id, paid =>
		{
			if(paid)
			{
				this.GameState.Earn(new Currencies { { pack.Currency, pack.Amount } });
				this.ClosePopup(true, false);
			}
		});
	}

	/// <summary>
	/// The bank has no screen in this source: the popup closes with its bank flag.
	/// </summary>
	public void OpenBank()
	{
		Debug.LogWarning("Bank screen asked for: it is not in this source");
		this.ClosePopup(false, true);
	}

	public void ClosePopup(bool bought, bool bank)
	{
		base.ClosePopup();
		if(this.onClose != null)
		{
			Action<bool, bool> closed = this.onClose;
			this.onClose = null;
			closed(bought, bank);
		}
	}

	public override void ClosePopup()
	{
		this.ClosePopup(false, false);
	}
}
