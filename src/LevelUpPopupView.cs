/*
 * Fills a level-up popup in one of two modes. ShowBuildings shows up to two building icons with
 * labels and clears the currency fields. ShowCurrency hides both building slots and shows a reward
 * amount with a currency icon. Init records BuildingIcon1's size, and both icon slots scale their
 * sprites into it. PrepareIcon shows a slot only when both a sprite and text are given.
 */
using LanvoRix;
using UnityEngine;

public class LevelUpPopupView : PopupBaseView
{
	public UILabel TitleLabel;

	public UILabel SubtitleLabel;

	public UI2DSprite BuildingIcon1;

	public UILabel BuildingLabel1;

	public UI2DSprite BuildingIcon2;

	public UILabel BuildingLabel2;

	public UIGridPivot Grid;

	public UILabel CurrencyLabel;

	public UISprite CurrencyIcon;

	public UILabel AvailableLabel;

	/// <summary>
	/// BuildingIcon1's size at Init; used as the box for both icons even if BuildingIcon2 is laid
	/// out differently.
	/// </summary>
	private Vector2 iconCanvas;

	public override void Init()
	{
		base.Init();
		this.iconCanvas = new Vector2(this.BuildingIcon1.width, this.BuildingIcon1.height);
	}

	public void ShowBuildings(string title, string subtitle, Sprite sprite1, string text1, Sprite sprite2, string text2)
	{
		this.TitleLabel.text = title;
		this.SubtitleLabel.text = subtitle;
		this.PrepareIcon(this.BuildingLabel1, this.BuildingIcon1, text1, sprite1);
		this.PrepareIcon(this.BuildingLabel2, this.BuildingIcon2, text2, sprite2);
		// Clears the currency area, which ShowCurrency may have filled earlier.
		this.CurrencyLabel.text = string.Empty;
		this.CurrencyIcon.spriteName = string.Empty;
		this.AvailableLabel.cachedGameObject.SetActive(true);
		this.Grid.enabled = true;
		this.Grid.Reposition();
	}

	public void ShowCurrency(string title, string reward, string currency)
	{
		this.TitleLabel.text = title;
		this.SubtitleLabel.text = string.Empty;
		this.AvailableLabel.cachedGameObject.SetActive(false);
		// Null inputs make PrepareIcon hide both building slots.
		this.PrepareIcon(this.BuildingLabel1, this.BuildingIcon1, null, null);
		this.PrepareIcon(this.BuildingLabel2, this.BuildingIcon2, null, null);
		this.CurrencyLabel.text = reward;
		this.CurrencyIcon.spriteName = currency;
		// Sizes the currency icon to its atlas sprite's native pixel dimensions.
		this.CurrencyIcon.MakePixelPerfect();
	}

	private void PrepareIcon(UILabel label, UI2DSprite iconSprite, string text, Sprite icon)
	{
		bool visible = icon != null && !string.IsNullOrEmpty(text);
		// Visibility is set on the icon's parent object, not on the sprite widget itself.
		iconSprite.cachedTransform.parent.gameObject.SetActive(visible);
		if(visible)
		{
			label.text = text;
			iconSprite.sprite2D = icon;
			Rect rect = CIGUtilities.ScaleSprite(new Rect(0f, 0f, this.iconCanvas.x, this.iconCanvas.y), icon);
			iconSprite.width = Mathf.RoundToInt(rect.width);
			iconSprite.height = Mathf.RoundToInt(rect.height);
		}
	}
}
