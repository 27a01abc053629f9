using UnityEngine;

/// <summary>
/// A screen of the GUI; its State does the work and the view shows it.
/// </summary>
public class GUIView : MonoBehaviour
{
	public GUIState State;

	/// <summary>
	/// Runs once, after the view's widgets are in place and before it first opens.
	/// </summary>
	public virtual void Init()
	{
	}

	public virtual void Open()
	{
		this.gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		this.gameObject.SetActive(false);
	}
}

public class PopupBaseView : GUIView
{
	public PopupBaseState PopupState
	{
		get { return (PopupBaseState)this.State; }
	}

	public virtual void OnBlackOverlayClicked()
	{
		this.PopupState.ClosePopup();
	}
}
