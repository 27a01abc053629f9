using IXBERO.Storage;
using LanvoRix;

/// <summary>
/// Chooses the language of the game's texts; the choice is kept for the next start.
/// </summary>
public class LanguagePopupState : PopupBaseState
{
	public const string LanguageKey = "language";

	public void OpenPopup()
	{
		this.OpenView();
	}

	public void SelectLanguage(Language language)
	{
		Localization.language = language.Name;
		Storage.Get(StorageLifecycle.Forever).Root[LanguageKey] = language.Code;
		this.ClosePopup();
	}

	/// <summary>
	/// Puts back the language chosen before, if there was one.
	/// </summary>
	public static void RestoreLanguage()
	{
		object code;
		Language language = Storage.Get(StorageLifecycle.Forever).Root.TryGetValue(LanguageKey, out code) ? Language.Get((string)code) : null;
		if(language != null)
		{
			Localization.language = language.Name;
		}
	}
}
