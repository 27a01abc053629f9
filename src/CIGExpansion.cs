using UnityEngine;

/// <summary>
/// A locked plot of land next to the city; a tap offers the next expansion.
/// </summary>
public class CIGExpansion : MonoBehaviour
{
	private void OnClick()
	{
		if(!PopupBaseState.AnyOpen && !GUIState.Get<HUDConfirmState>().Placing)
		{
			GUIState.Get<BuyExpansionPopupState>().OpenPopup(this);
		}
	}

	public void Unlock()
	{
		Destroy(this.gameObject);
	}
}
