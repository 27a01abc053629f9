// Stand-in for the device's native bindings, which are not rebuilt: the store page that rating
// would open is written to the log.
using UnityEngine;

namespace LanvoRix
{
	public class NativeBindings : INativeBindings
	{
		public void RateThisApp(string appID, string title, string message)
		{
			Debug.Log("Store page: market://details?id=" + appID);
		}
	}
}
