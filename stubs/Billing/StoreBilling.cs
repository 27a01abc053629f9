// Stand-in for the app store's billing, which is not rebuilt: every purchase answers unpaid,
// unless a test's own call sets Pays.
using System;
using UnityEngine;

namespace Billing
{
	public static class StoreBilling
	{
		/// <summary>Only a test sets this.</summary>
		public static bool Pays;

		public static void Purchase(string productId, Action<bool> done)
		{
			Debug.Log("Billing: " + productId + (Pays ? " paid" : " not paid"));
			done(Pays);
		}
	}
}
