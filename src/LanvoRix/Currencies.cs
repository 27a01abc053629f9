using System.Collections.Generic;

namespace LanvoRix
{
	/// <summary>
	/// Amounts by currency name, such as Cash, Gold and XP.
	/// </summary>
	public class Currencies : Dictionary<string, decimal>
	{
		public decimal GetValue(string name)
		{
			decimal value;
			// A currency that is not named holds nothing.
			this.TryGetValue(name, out value);
			return value;
		}
	}
}
