/*
 * Achievement kinds that the HUD's shortcut buttons are keyed by.
 */
namespace CIGEnums
{
	public enum AchievementType
	{
		CitizenSmiles,
		CitizenGifts,
		ChristmasGifts,
		Population,
		Employees,
		MinutesPlayed,
		Buildings,
		Expansions,
		Upgrades,
		WatchVideoAds,
		Speedups,
		Remove_Rocks,
		InviteFriends
	}
}
