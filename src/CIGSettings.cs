using System.Collections.Generic;
using LanvoRix;

/// <summary>
/// The game's baked-in settings, from Settings/Resources/CIGSettings.json.
/// </summary>
public class CIGSettings : SettingsObject<CIGSettings>
{
	public bool IsChristmas
	{
		get { return this.GetSetting("IsChristmas", "false") == "true"; }
	}

	/// <summary>The store's id of the app, for the rating request.</summary>
	public string AppId
	{
		get { return this.GetSetting("AppId"); }
	}

	/// <summary>The game's id at the account server.</summary>
	public string GameId
	{
		get { return this.GetSetting("GameId"); }
	}

	public int BuildVersion
	{
		get { return int.Parse(this.GetSetting("BuildVersion", "1")); }
	}

	public string FacebookPage
	{
		get { return this.GetSetting("FacebookPage"); }
	}

	public override List<string> GetKeys()
	{
		return new List<string> { "IsChristmas", "AppId", "GameId", "BuildVersion", "FacebookPage" };
	}
}
