using UnityEngine;

namespace LanvoRix.Tracking
{
	public class TrackingEvent
	{
		public TrackingEvent(string category, string label)
		{
			this.Category = category;
			this.Label = label;
		}

		public string Category { get; private set; }

		public string Label { get; private set; }
	}

	/// <summary>
	/// A click, with the seconds since the start at which it came.
	/// </summary>
	public class TimedClick : TrackingEvent
	{
		public TimedClick(string category, string label) : base(category, label)
		{
			this.Time = UnityEngine.Time.realtimeSinceStartup;
		}

		public float Time { get; private set; }
	}

	public class Trackers : Singleton<Trackers>
	{
		/// <summary>
		/// No analytics service runs here, so events go to the log.
		/// </summary>
		public void Track(TrackingEvent trackingEvent)
		{
			Debug.Log(string.Format("Track: {0} / {1}", trackingEvent.Category, trackingEvent.Label));
		}
	}
}
