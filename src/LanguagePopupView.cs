using LanvoRix;
using UnityEngine;

/// <summary>
/// Language picker: only languages the game allows are shown.
/// </summary>
public class LanguagePopupView : PopupBaseView
{
	public override void Open()
	{
		base.Open();
		LanguageItem[] componentsInChildren = base.GetComponentsInChildren<LanguageItem>();
		foreach(LanguageItem languageItem in componentsInChildren)
		{
			languageItem.gameObject.SetActive(Singleton<GameInterface>.Instance.IsLanguageAllowed(languageItem.language));
		}
		UIGridPivot componentInChildren = base.GetComponentInChildren<UIGridPivot>();
		if(componentInChildren != null)
		{
			// Hidden items are activated or deactivated first, so the grid closes the gaps they
			// leave.
			componentInChildren.Reposition();
		}
	}

	public void OnLanguageSelected(GameObject go)
	{
		LanguageItem component = go.GetComponent<LanguageItem>();
		// Clicks from objects without a LanguageItem are ignored.
		if(component != null)
		{
			((LanguagePopupState)this.State).SelectLanguage(Language.Get(component.language));
		}
	}
}
