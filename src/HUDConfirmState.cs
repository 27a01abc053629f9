using LanvoRix;
using UnityEngine;

/// <summary>
/// Placement of a relocated or a bought building: drag it, then OK keeps the new place and
/// cancel undoes it.
/// </summary>
public class HUDConfirmState : GUIState
{
	private CIGBuilding building;

	private Vector3 startPosition;

	private Vector3 startScale;

	/// <summary>The price of a bought building, refunded on cancel; null for a relocation.</summary>
	private Currencies refund;

	public bool Placing
	{
		get { return this.building != null; }
	}

	public bool IsPlacing(CIGBuilding building)
	{
		return this.Placing && this.building == building;
	}

	public void StartPlacement(CIGBuilding building, Currencies refund)
	{
		// A placement still running ends as cancel would, so no bought building is left unpaid-back.
		if(this.Placing)
		{
			this.CancelClicked();
		}
		this.building = building;
		this.refund = refund;
		this.startPosition = building.transform.position;
		this.startScale = building.transform.localScale;
		GUIState.Get<HUDState>().Close();
		HUDConfirmView view = (HUDConfirmView)this.View;
		view.Open();
		view.SetHintText(Localization.Get("placement_hint"));
		view.SetFlipButtonVisible(building.Definition.CanFlip);
	}

	public void OKClicked()
	{
		this.building.Activated = true;
		this.Finish();
	}

	public void CancelClicked()
	{
		if(this.refund != null)
		{
			this.building.Demolish();
			this.GameState.Earn(this.refund);
		}
		else
		{
			this.building.transform.position = this.startPosition;
			this.building.transform.localScale = this.startScale;
		}
		this.Finish();
	}

	public void FlipClicked()
	{
		this.building.Flip();
	}

	private void Finish()
	{
		this.building = null;
		this.View.Close();
		GUIState.Get<HUDState>().Open();
	}
}
