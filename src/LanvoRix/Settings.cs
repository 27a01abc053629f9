using System.Collections.Generic;

namespace LanvoRix
{
	/// <summary>
	/// Settings keys with their values, as baked into a SettingsObject's asset.
	/// </summary>
	public class PlatformDependentSettings
	{
		public Dictionary<string, string> Values = new Dictionary<string, string>();

		public PlatformDependentSettings()
		{
		}

		public PlatformDependentSettings(List<string> keys)
		{
			foreach(string key in keys)
			{
				this.Values[key] = string.Empty;
			}
		}

		/// <summary>
		/// Null for a key the settings lack.
		/// </summary>
		public string GetSetting(string key)
		{
			string value;
			this.Values.TryGetValue(key, out value);
			return value;
		}
	}
}
