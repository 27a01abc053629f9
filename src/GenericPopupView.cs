/*
 * Configures a general-purpose popup with an optional title, body text, an icon given either as an
 * atlas sprite name or as a Sprite, and optional green and red buttons. Each element is hidden
 * when its input is null or empty. Grid, body container and background are then repositioned in
 * that order. Button clicks reach GenericPopupState only while the popup is open. A click on the
 * overlay closes the popup only when the state's overlayDismisses is set.
 */
using LanvoRix;
using UnityEngine;

public class GenericPopupView : PopupBaseView
{
	public UIButton greenButton;

	public UIButton redButton;

	public UILabel bodyLabel;

	public UILabel titleLabel;

	public UI2DSprite iconSprite;

	public UISprite nguiSprite;

	public UIGridPivot Grid;

	public UICenteredContainer BodyContainer;

	public UIEncapsulate BackgroundScaler;

	/// <summary>
	/// A 220 by 220 bounding box shared by both kinds of icon.
	/// </summary>
	private Rect maxSize = new Rect(0f, 0f, 220f, 220f);

	public override void OnBlackOverlayClicked()
	{
		if((this.State as GenericPopupState).overlayDismisses)
		{
			base.OnBlackOverlayClicked();
		}
	}

	public void OnGreenButtonClicked()
	{
		if(this.PopupState.Closed == false)
		{
			((GenericPopupState)this.State).GreenButton();
		}
	}

	public void OnRedButtonClicked()
	{
		if(this.PopupState.Closed == false)
		{
			((GenericPopupState)this.State).RedButton();
		}
	}

	public void UpdateInfo(string nguiIcon, Sprite icon, string title, string bodytext, string greentext, string redtext)
	{
		this.titleLabel.cachedGameObject.SetActive(!string.IsNullOrEmpty(title));
		this.titleLabel.text = title;
		this.bodyLabel.text = bodytext;
		// Body text is left-aligned when either kind of icon is present and centered otherwise.
		this.bodyLabel.pivot= ((!string.IsNullOrEmpty(nguiIcon) || icon != null) ? UIWidget.Pivot.Left : UIWidget.Pivot.Center);
		if(!string.IsNullOrEmpty(nguiIcon))
		{
			this.nguiSprite.spriteName = nguiIcon;
			UISpriteData atlasSprite = this.nguiSprite.GetAtlasSprite();
			// If the name is not found in the atlas, the sprite keeps its previous size but is
			// still shown.
			if(atlasSprite != null)
			{
				Rect rect = CIGUtilities.KeepRectInsideBoundsWhileKeepingAspectRatio(this.maxSize, new Rect(0f, 0f, (float)atlasSprite.width, (float)atlasSprite.height));
				// Here the size is truncated to int, while the Sprite branch below rounds with
				// Mathf.RoundToInt.
				this.nguiSprite.width = (int)rect.width;
				this.nguiSprite.height = (int)rect.height;
			}
		}
		this.nguiSprite.cachedGameObject.SetActive(!string.IsNullOrEmpty(nguiIcon));
		if(icon != null)
		{
			this.iconSprite.sprite2D = icon;
			Rect rect = CIGUtilities.ScaleSprite(this.maxSize, icon);
			this.iconSprite.width = Mathf.RoundToInt(rect.width);
			this.iconSprite.height = Mathf.RoundToInt(rect.height);
		}
		this.iconSprite.cachedGameObject.SetActive(icon != null);
		// A button's label text is changed only when the button is shown, so a hidden button keeps
		// its old text.
		this.greenButton.gameObject.SetActive(!string.IsNullOrEmpty(greentext));
		if(!string.IsNullOrEmpty(greentext))
		{
			this.greenButton.GetComponentInChildren<UILabel>().text = greentext;
		}
		this.redButton.gameObject.SetActive(!string.IsNullOrEmpty(redtext));
		if(!string.IsNullOrEmpty(redtext))
		{
			this.redButton.GetComponentInChildren<UILabel>().text = redtext;
		}
		this.Grid.enabled = true;
		this.Grid.Reposition();
		this.BodyContainer.enabled = true;
		this.BodyContainer.Reposition();
		this.BackgroundScaler.Reposition();
	}
}
