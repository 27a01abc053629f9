/*
 * When opened, shows only the language items that GameInterface allows and repositions a child
 * grid if there is one. A selected item's language goes through Language.Get to the
 * LanguagePopupState.
 */
using LanvoRix;
using UnityEngine;

public class LanguagePopupView : PopupBaseView
{
	public override void Open()
	{
		base.Open();
		foreach(LanguageItem languageItem in base.GetComponentsInChildren<LanguageItem>())
		{
			languageItem.gameObject.SetActive(Singleton<GameInterface>.Instance.IsLanguageAllowed(languageItem.language));
		}
		UIGridPivot grid = base.GetComponentInChildren<UIGridPivot>();
		if(grid != null)
		{
			grid.Reposition();
		}
	}

	public void OnLanguageSelected(GameObject go)
	{
		LanguageItem item = go.GetComponent<LanguageItem>();
		// Clicks on objects without a LanguageItem are ignored.
		if(item != null)
		{
			((LanguagePopupState)this.State).SelectLanguage(Language.Get(item.language));
		}
	}
}
