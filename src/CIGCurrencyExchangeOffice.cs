using LanvoRix;

/// <summary>
/// A building that trades one currency for another; a tap lists its deals.
/// </summary>
public class CIGCurrencyExchangeOffice : CIGBuilding
{
	public class ExchangeDeal
	{
		public Currencies Takes = new Currencies();

		public Currencies Gives = new Currencies();

		/// <summary>The player's level from which the deal can be used.</summary>
		public int Level = 1;

		public bool Active;
	}

	/// <summary>
	/// The deals of the definition, active by the player's level.
	/// </summary>
	public ExchangeDeal[] Deals
	{
		get
		{
			ExchangeDeal[] deals = new ExchangeDeal[this.Definition.Deals.Length];
			for(int i = 0; i < deals.Length; i++)
			{
				ExchangeDeal deal = this.Definition.Deals[i];
				deals[i] = new ExchangeDeal { Takes = deal.Takes, Gives = deal.Gives, Level = deal.Level, Active = CIGGameState.Instance.Level >= deal.Level };
			}
			return deals;
		}
	}

	protected override void OnTapped()
	{
		GUIState.Get<CurrencyExchangeOfficePopupState>().OpenPopup(this);
	}
}
