/*
 * Tests spending in the starting city: expansions bought with cash or gold, the exchange office's
 * deals, and the bank popup's packs. StoreBilling.Pays decides whether a pack purchase succeeds;
 * GameTest turns it off on every start. Balances start from the fresh game's 5,000 cash and 1
 * gold, as the asserts below imply.
 */
using Billing;
using LanvoRix;
using UnityEngine;
using Xunit;

public class EconomyTests : GameTest
{
	[Fact]
	public void ExpansionsCostTheirPriceInEitherCurrencyAndAreKept()
	{
		string data = NewDataFolder();
		// A data folder is given so that a quit and restart reload the same city.
		this.Start(data);
		Click("expansion1");
		Assert.Equal("Buy for 5 gold", Text("BuyExpansionPopup/GoldLabel"));
		Assert.Equal("Buy for 2,000 cash", Text("BuyExpansionPopup/CashLabel"));
		Click("BuyExpansionPopup/BuyWithCashButton");
		// 2,000 cash out of 5,000, and the plot disappears.
		Assert.Equal(3000m, this.Balance("Cash"));
		Assert.Null(Find("expansion1"));
		Click("expansion2");
		Click("BuyExpansionPopup/BuyWithGoldButton");
		// 5 gold is more than the player has, so the popup for more currency opens and expansion2
		// stays.
		Assert.True(Shown("MoreCashGoldPopup"));
		Assert.NotNull(Find("expansion2"));
		EngineHost.Quit();
		this.Start(data);
		Click("expansion2");
		// After the reload, expansion2 is priced at 5,000 cash.
		Assert.Equal("Buy for 5,000 cash", Text("BuyExpansionPopup/CashLabel"));
	}

	[Fact]
	public void TheExchangeOfficeTradesByItsActiveDeals()
	{
		Click("exchangeoffice1");
		// One more short frame before the grid's labels are read.
		EngineHost.Frame(0.02f);
		Assert.Equal("1,000 cash", Text("CurrencyExchangeOfficePopup/Grid/0ExchangeButton/TakesLabel"));
		Assert.Equal("800 cash", Text("CurrencyExchangeOfficePopup/Grid/1ExchangeButton/GivesLabel"));
		// The third follows an inactive deal, so it is hidden.
		Assert.False(Shown("CurrencyExchangeOfficePopup/Grid/2ExchangeButton"));
		Click("CurrencyExchangeOfficePopup/Grid/0ExchangeButton");
		// Deal 0 takes 1,000 cash and gives 1 gold.
		Assert.Equal(4000m, this.Balance("Cash"));
		Assert.Equal(2m, this.Balance("Gold"));
		Click("CurrencyExchangeOfficePopup/Grid/1ExchangeButton");
		Assert.Equal(2m, this.Balance("Gold"));
		// At the starting level, deal 1 changes nothing and its button is disabled.
		Assert.False(Find("CurrencyExchangeOfficePopup/Grid/1ExchangeButton").GetComponent<UIButton>().isEnabled);
		// The player's level opens the next deal.
		this.State.Earn(new Currencies { { "XP", 100m } });
		GUIState.Get<CurrencyExchangeOfficePopupState>().OpenPopup((CIGCurrencyExchangeOffice)Building("exchangeoffice1"));
		EngineHost.Frame(0.02f);
		Click("CurrencyExchangeOfficePopup/Grid/1ExchangeButton");
		// Once XP raises the level, deal 1 gives 800 cash for 1 gold, and deal 2 becomes visible
		// but stays disabled.
		Assert.Equal(4800m, this.Balance("Cash"));
		Assert.Equal(1m, this.Balance("Gold"));
		Assert.True(Shown("CurrencyExchangeOfficePopup/Grid/2ExchangeButton"));
		Assert.False(Find("CurrencyExchangeOfficePopup/Grid/2ExchangeButton").GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void UnpaidPacksCreditNothingAndBankAndCloseClose()
	{
		bool bought = true, bank = false;
		// The callback records whether a pack was bought and whether the bank was chosen.
		GUIState.Get<MoreCashGoldPopupState>().OpenPopup("title", (b, k) => { bought = b; bank = k; });
		Click("MoreCashGoldPopup/Grid/gold_small");
		// With Pays off, the pack credits nothing and the popup stays open.
		Assert.Equal(1m, this.Balance("Gold"));
		Assert.True(Shown("MoreCashGoldPopup"));
		Click("MoreCashGoldPopup/GoToBankButton");
		Assert.False(Shown("MoreCashGoldPopup"));
		Assert.False(bought);
		Assert.True(bank);
		Click("HUD/AddGoldButton");
		Click("MoreCashGoldPopup/CloseButton");
		Assert.False(Shown("MoreCashGoldPopup"));
	}

	[Fact]
	public void APaidPackIsCredited()
	{
		StoreBilling.Pays = true;
		bool bought = false;
		GUIState.Get<MoreCashGoldPopupState>().OpenPopup("title", (b, k) => bought = b);
		Click("MoreCashGoldPopup/Grid/cash_small");
		// The cash pack adds 5,000 to the starting 5,000, reports bought, and closes the popup.
		Assert.Equal(10000m, this.Balance("Cash"));
		Assert.True(bought);
		Assert.False(Shown("MoreCashGoldPopup"));
	}
}
