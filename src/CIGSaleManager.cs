using IXBERO.Core;
using UnityEngine;

/// <summary>
/// The sale now running. Sales come from the game's server, which this source lacks, so none
/// runs unless StartSale is called.
/// </summary>
public class CIGSaleManager : SingletonMonobehaviour<CIGSaleManager>
{
	public class Sale
	{
		/// <summary>market, private, cash, gold, offerwall or expansions.</summary>
		public string Type;

		public float Ends;

		public bool HasSale
		{
			get { return this.Type != null && Time.time < this.Ends; }
		}

		public double TimeLeft
		{
			get { return this.Ends - Time.time; }
		}
	}

	public Sale CurrentSale = new Sale();

	public void StartSale(string type, float seconds)
	{
		this.CurrentSale = new Sale { Type = type, Ends = Time.time + seconds };
	}
}

public class CIGMarketManager
{
	/// <summary>The sale icon of an expansions sale.</summary>
	public const string TYPE_OVERRIDE_EXPANSIONS = "sale_expansions";
}
