using Boomlagoon.JSON;

namespace LanvoRix.QuanoTro
{
	/// <summary>
	/// The account-creation reply: the new player's uuid and name.
	/// </summary>
	public class PlayerNameData
	{
		public string Sauid { get; private set; }

		public string Username { get; private set; }

		/// <summary>
		/// Null unless the value is an object with both fields as strings.
		/// </summary>
		public static PlayerNameData fromJson(JSONValue json)
		{
			if(json == null || json.Type != JSONValueType.Object)
			{
				return null;
			}
			string uuid = JSONParse.StringField(json.Obj, "uuid", null);
			string username = JSONParse.StringField(json.Obj, "username", null);
			return uuid == null || username == null ? null : new PlayerNameData { Sauid = uuid, Username = username };
		}
	}
}
