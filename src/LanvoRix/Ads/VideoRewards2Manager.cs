/*
 * Limits video rewards to MaxRewardsPerDay per UTC day, keeping the day and its count in the
 * player's stored state.
 */
using System;
using IXBERO.Storage;

namespace LanvoRix.Ads
{
	/// <summary>
	/// Counts the video rewards of the day, so a player gets at most MaxRewardsPerDay.
	/// </summary>
	public class VideoRewards2Manager : StatefulSingleton<VideoRewards2Manager>
	{
		public const int MaxRewardsPerDay = 10;

		private const string DayKey = "Day";

		private const string CountKey = "Count";

		private static string Today
		{
			get { return DateTime.UtcNow.ToString("yyyy-MM-dd"); }
		}

		public int RewardsToday
		{
			// A count stored for an earlier day reads as 0, so a new day resets the count without
			// a write.
			get { return (string)this.GetValue(DayKey) == Today ? (int)this.GetValue(CountKey, 0) : 0; }
		}

		public bool CanGetVideoRewardNow()
		{
			return this.RewardsToday < MaxRewardsPerDay;
		}

		public void RecordReward()
		{
			// With a stale day and a count of 7, the count becomes 1 and the day becomes today.
			this.SetValue(CountKey, this.RewardsToday + 1);
			this.SetValue(DayKey, Today);
		}

		protected override void OnNewGameState()
		{
			this.SetValue(DayKey, Today);
			this.SetValue(CountKey, 0);
		}

		protected override string GetStorageKey()
		{
			return "VideoRewards2Manager";
		}

		protected override StorageLifecycle GetLifecycle()
		{
			return StorageLifecycle.Player;
		}
	}
}
