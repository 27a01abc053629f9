using LanvoRix;
using LanvoRix.ConfigModels;
using UnityEngine;

/// <summary>
/// Confirms buying a building chosen in the shop; buying pays it and starts its placement.
/// </summary>
public class BuyBuildingPopupState : PopupBaseState
{
	private BuildingDefinition definition;

	public void OpenPopup(BuildingDefinition definition)
	{
		this.definition = definition;
		this.OpenView();
		string body = string.Format(Localization.Get("buy_building_body"), CIGUtilities.PriceText(definition.Price));
		((BuyBuildingPopupView)this.View).SetInfo(definition.LocalName, body, definition.Icon);
	}

	public void BuyBuilding()
	{
		this.ClosePopup();
		if(this.Pay(this.definition.Price))
		{
			CIGBuilding building = CIGBuilding.Create(this.definition, CIGStart.Instance.City, new Vector3(0f, 0f, 0f));
			GUIState.Get<HUDConfirmState>().StartPlacement(building, this.definition.Price);
		}
	}
}
