using System;
using UnityEngine;

/// <summary>
/// A message with an icon and up to two buttons, each closing the popup and running its action.
/// </summary>
public class GenericPopupState : PopupBaseState
{
	public bool overlayDismisses;

	private Action greenAction;

	private Action redAction;

	/// <summary>
	/// The icon is an atlas sprite name or a sprite; an empty button text hides that button.
	/// </summary>
	public void OpenPopup(string nguiIcon, Sprite icon, string title, string body, string greenText, Action greenAction, string redText, Action redAction, bool overlayDismisses)
	{
		this.greenAction = greenAction;
		this.redAction = redAction;
		this.overlayDismisses = overlayDismisses;
		this.OpenView();
		((GenericPopupView)this.View).UpdateInfo(nguiIcon, icon, title, body, greenText, redText);
	}

	public void GreenButton()
	{
		this.ClosePopup();
		if(this.greenAction != null)
		{
			this.greenAction();
		}
	}

	public void RedButton()
	{
		this.ClosePopup();
		if(this.redAction != null)
		{
			this.redAction();
		}
	}
}
