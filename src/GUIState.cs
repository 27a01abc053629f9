using System;
using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

/// <summary>
/// Base of the states behind the GUI's views. One of each kind lives at a time, found by its
/// class, so the game can open any screen.
/// </summary>
public class GUIState : MonoBehaviour
{
	private static Dictionary<Type, GUIState> states = new Dictionary<Type, GUIState>();

	public GUIView View;

	public static T Get<T>() where T : GUIState
	{
		GUIState state;
		states.TryGetValue(typeof(T), out state);
		return (T)state;
	}

	/// <summary>
	/// No popup is open and no building is being placed, so the city takes taps.
	/// </summary>
	public static bool Idle
	{
		get { return !PopupBaseState.AnyOpen && !Get<HUDConfirmState>().Placing; }
	}

	protected static IEnumerable<GUIState> All
	{
		get { return states.Values; }
	}

	protected virtual void Awake()
	{
		states[this.GetType()] = this;
	}

	protected CIGGameState GameState
	{
		get { return CIGGameState.Instance; }
	}

	/// <summary>
	/// Pays the price; when the balance falls short, the more cash/gold popup opens instead.
	/// </summary>
	protected bool Pay(Currencies price)
	{
		if(this.GameState.Spend(price))
		{
			return true;
		}
		GUIState.Get<MoreCashGoldPopupState>().OpenPopup(Localization.Get("more_currency_title"), null);
		return false;
	}
}

public class PopupBaseState : GUIState
{
	public bool Closed = true;

	/// <summary>
	/// Whether any popup is open now.
	/// </summary>
	public static bool AnyOpen
	{
		get
		{
			foreach(GUIState state in All)
			{
				if(state != null && state is PopupBaseState && !((PopupBaseState)state).Closed)
				{
					return true;
				}
			}
			return false;
		}
	}

	protected void OpenView()
	{
		this.Closed = false;
		this.ShowView(true);
	}

	public virtual void ClosePopup()
	{
		if(!this.Closed)
		{
			this.Closed = true;
			this.ShowView(false);
		}
	}

	protected virtual void ShowView(bool show)
	{
		if(show)
		{
			this.View.Open();
		}
		else
		{
			this.View.Close();
		}
	}
}
