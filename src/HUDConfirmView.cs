/*
 * A HUD bar with OK, cancel and flip buttons and a hint label. Each click is forwarded to the
 * HUDConfirmState held in State. Callers decide whether the flip button and the hint are visible,
 * and setting hint text also shows the hint.
 */
using UnityEngine;

public class HUDConfirmView : GUIView
{
	public UILabel hintLabel;

	public UIButton okButton;

	public UIButton cancelButton;

	public UIButton flipButton;

	public override void Init()
	{
		base.Init();
	}

	public override void Open()
	{
		base.Open();
	}

	public override void Close()
	{
		base.Close();
	}

	public void SetFlipButtonVisible(bool visible)
	{
		this.flipButton.gameObject.SetActive(visible);
	}

	public void OnOKButtonClicked()
	{
		((HUDConfirmState)this.State).OKClicked();
	}

	public void OnCancelButtonClicked()
	{
		((HUDConfirmState)this.State).CancelClicked();
	}

	public void OnFlipButtonClicked()
	{
		((HUDConfirmState)this.State).FlipClicked();
	}

	public void HideHint()
	{
		this.hintLabel.gameObject.SetActive(false);
	}

	public void SetHintText(string text)
	{
		// Showing the hint is bundled with setting its text, so HideHint is the only way to hide
		// it again.
		this.hintLabel.gameObject.SetActive(true);
		this.hintLabel.text = text;
	}
}
