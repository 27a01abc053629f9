/*
 * Rebuilds a grid of exchange buttons from an array of deals. All buttons made by the previous
 * call are destroyed first, and the grid is repositioned one frame later by a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using CIGEnums;
using LanvoRix;
using LanvoRix.ConfigModels;
using UnityEngine;

public class CurrencyExchangeOfficePopupView : PopupBaseView
{
	public UIGrid Grid;

	public GameObject ExchangeCurrencyButtonPrefab;

	/// <summary>
	/// Tracks this view's own spawned buttons so that the next DisplayDeals call can remove exactly
	/// those.
	/// </summary>
	private List<GameObject> instantiatedObjects = new List<GameObject>();


	public void DisplayDeals(CIGCurrencyExchangeOffice.ExchangeDeal[] deals)
	{
		foreach(GameObject instantiatedObject in this.instantiatedObjects)
		{
			GameObject.Destroy(instantiatedObject);
		}
		this.instantiatedObjects.Clear();
		for(int i = 0; i < deals.Length; i++)
		{
			GameObject buttonObject = NGUITools.AddChild(this.Grid.gameObject, this.ExchangeCurrencyButtonPrefab);
			this.instantiatedObjects.Add(buttonObject);
			// The index is prefixed to each clone's name, so the third button's name begins with
			// "2".
			buttonObject.name = i + buttonObject.name;
			ExchangeButton exchangeButton = buttonObject.GetComponent<ExchangeButton>();
			// The last argument is whether the previous deal is Active; the first deal has no
			// predecessor and gets true.
			exchangeButton.SetExchangeDeal(deals[i], (PopupBaseState)this.State, (i > 0) ? deals[i - 1].Active : true);
			exchangeButton.Panel.depth = 101;
		}
		base.StartCoroutine(this.WaitOneFrame());
	}

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so waiting one frame means the old
	/// buttons are gone before the grid repositions.
	/// </summary>
	private IEnumerator WaitOneFrame()
	{
		yield return null;
		this.Grid.enabled = true;
		this.Grid.Reposition();
		yield break;
	}
}
