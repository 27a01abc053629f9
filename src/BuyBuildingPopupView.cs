/*
 * Shows a building offered for purchase: a title, body text and an icon scaled into the size the
 * sprite widget had at Init. It then re-lays out the centered container and each scaler in turn.
 * The build button calls BuyBuilding on the BuyBuildingPopupState held in State.
 */
using CIGEnums;
using LanvoRix;
using UnityEngine;

public class BuyBuildingPopupView : PopupBaseView
{
	public UILabel TitleLabel;

	public UILabel InfoLabel;

	public UI2DSprite BuildingSprite;

	public UICenteredContainer Container;

	public UIEncapsulate[] Scalers;

	private CIGBuilding building;

	/// <summary>
	/// Init-time widget size, kept because SetInfo overwrites the widget's width and height with
	/// each icon's scaled size.
	/// </summary>
	private int iconWidth;

	private int iconHeight;

	public override void Init()
	{
		base.Init();
		this.iconWidth = BuildingSprite.width;
		this.iconHeight = BuildingSprite.height;
	}

	public void SetInfo(string title, string body, Sprite icon)
	{
		this.TitleLabel.text = title;
		this.InfoLabel.text = body;
		// The icon is fitted into the original box and rounded to whole pixels before the layout
		// is refreshed.
		Rect rect = CIGUtilities.ScaleSprite(new Rect(0f, 0f, this.iconWidth, this.iconHeight), icon);
		this.BuildingSprite.sprite2D = icon;
		this.BuildingSprite.width = Mathf.RoundToInt(rect.width);
		this.BuildingSprite.height = Mathf.RoundToInt(rect.height);
		this.UpdateContainer();
	}

	private void UpdateContainer()
	{
		this.Container.enabled = true;
		this.Container.Reposition();
		for(int i = 0; i < this.Scalers.Length; i++)
		{
			this.Scalers[i].enabled = true;
			this.Scalers[i].Reposition();
		}
	}

    public void OnBuildClicked()
    {
        ((BuyBuildingPopupState)this.State).BuyBuilding();
    }
}
