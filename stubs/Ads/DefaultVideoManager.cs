// Stand-in for the video ad service, which is not rebuilt: no video is available unless the
// host or a test makes one available, and only that one is reported watched.
using System;

namespace LanvoRix.Ads
{
	public class DefaultVideoManager : Singleton<DefaultVideoManager>
	{
		public bool VideoAvailable { get; private set; }

		/// <summary>Only the host or a test calls this.</summary>
		public void MakeVideoAvailable()
		{
			this.VideoAvailable = true;
		}

		public void ShowVideo(Action<bool> watched)
		{
			bool shown = this.VideoAvailable;
			this.VideoAvailable = false;
			watched(shown);
		}
	}
}
