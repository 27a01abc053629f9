using UnityEngine;

/// <summary>
/// A locked plot of land next to the city; a tap offers the next expansion.
/// </summary>
public class CIGExpansion : MonoBehaviour
{
	private void OnClick()
	{
		if(GUIState.Idle)
		{
			GUIState.Get<BuyExpansionPopupState>().OpenPopup(this);
		}
	}

	public void Unlock()
	{
		Destroy(this.gameObject);
	}
}
