/*
 * Adapts the base rating request manager to this game. It counts a moment as convenient only while
 * the GUI is idle, and it shows the request through the generic popup.
 */
using System;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

/// <summary>
/// Asks for a rating through the generic popup, while no other popup is open.
/// </summary>
public class CIGRatingRequestManager : RatingRequestManager
{
	public CIGRatingRequestManager(MonoBehaviour anyMonoBehaviour, INativeBindings nativeBindings, Messenger messenger, string appID, int buildVersion) : base(anyMonoBehaviour, nativeBindings, messenger, appID, buildVersion)
	{
	}

	protected override bool IsRatingRequestPopupConvenient
	{
		get { return GUIState.Idle; }
	}

	protected override void ShowRatingRequestPopup(Action<bool> answerCallback)
	{
		// Yes answers true and later answers false, each after the popup has closed;
		// overlayDismisses is passed as false.
		GUIState.Get<GenericPopupState>().OpenPopup("rate_icon", null, Localization.Get("rate_title"), Localization.Get("rate_body"), Localization.Get("rate_yes"), () => answerCallback(true), Localization.Get("rate_later"), () => answerCallback(false), false);
	}
}
