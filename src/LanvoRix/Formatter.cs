using System.Globalization;
using UnityEngine;

namespace LanvoRix
{
	/// <summary>
	/// Numbers as the GUI shows them: thousands separators and whole percents.
	/// </summary>
	public class Formatter : Singleton<Formatter>
	{
		/// <summary>
		/// Without a number of decimals, only the decimals the amount has are shown.
		/// </summary>
		public string GameCurrency(decimal value, int decimals = -1)
		{
			string format = decimals < 0 ? "#,##0.##" : "N" + decimals;
			return value.ToString(format, CultureInfo.InvariantCulture);
		}

		public string Integer(int value)
		{
			return value.ToString("#,##0", CultureInfo.InvariantCulture);
		}

		public string Percentage(float fraction)
		{
			return Mathf.RoundToInt(fraction * 100f) + "%";
		}
	}
}
