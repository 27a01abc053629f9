/*
 * A singleton popup that lists purchase options. UpdateInfo destroys the previously spawned
 * buttons and creates one button per option, passing the option as its Data. It then repositions
 * the grid and, two frames later, fits the background around the content. Buy, bank and close
 * clicks go to the MoreCashGoldPopupState held in State.
 */
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

public class MoreCashGoldPopupView : SingletonMonobehaviour<MoreCashGoldPopupView>
{
    public MoreCashGoldPopupState State;

    public UILabel TitleLabel;

    public UIGridPivot Grid;

    public UIEnvelopContent Background;

    public GameObject PaymentButtonPrefab;

    private BuyMoreCurrencyButton.BuyMoreCurrency[] paymentButtons;

    /// <summary>
    /// Holds the buttons spawned by the last UpdateInfo call, so the next call can remove exactly
    /// those.
    /// </summary>
    private List<GameObject> instances = new List<GameObject>();

    public void UpdateInfo(string title, string spriteName, string IAP, BuyMoreCurrencyButton.BuyMoreCurrency[] paymentOptions)
	{
		this.TitleLabel.text = title;
		this.paymentButtons = paymentOptions;
		// Iterates backwards so RemoveAt never shifts an index still to be visited. Each button is
		// detached from its parent first because Destroy is deferred to the end of the frame, and
		// the grid reposition below must not count it.
		for(int i = this.instances.Count - 1; i > -1; i--)
		{
			this.instances[i].transform.parent = null;
			Object.Destroy(this.instances[i]);
			this.instances.RemoveAt(i);
		}
		for(int j = 0; j < this.paymentButtons.Length; j++)
		{
			GameObject buttonObject = NGUITools.AddChild(this.Grid.gameObject, this.PaymentButtonPrefab);
			buttonObject.GetComponent<BuyMoreCurrencyButton>().Data = this.paymentButtons[j];
			this.instances.Add(buttonObject);
		}
		this.Grid.enabled = true;
		this.Grid.Reposition();
		base.StartCoroutine(this.WaitOneFrame());
	}

	private IEnumerator WaitOneFrame()
	{
		// Waits two frames after the grid reposition before the background envelope is
		// recalculated.
		yield return null;
		yield return null;
		this.Background.Execute();
		yield break;
	}

	public void OnBuyClicked()
	{
		this.State.BuyIAP();
	}

	public void OnGoToBankClicked()
	{
		this.State.OpenBank();
	}

	public void OnCloseClicked()
	{
		this.State.ClosePopup(false, false);
	}
}
