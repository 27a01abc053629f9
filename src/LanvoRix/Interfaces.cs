namespace LanvoRix
{
	public interface IRatingRequestManager
	{
		bool UserInterestingForReview { get; set; }

		bool UserHasReviewed { get; }

		void NotifyInterestingEvent();
	}

	/// <summary>
	/// Calls into the device's own code.
	/// </summary>
	public interface INativeBindings
	{
		/// <summary>Opens the app's page in the device's store.</summary>
		void RateThisApp(string appID, string title, string message);
	}
}
