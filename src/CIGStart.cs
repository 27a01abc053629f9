/*
 * Builds the whole game in Awake, in a fixed order. It restores the language, creates the game
 * state and sale manager, and sets up the messenger and rating manager, which hear about level
 * changes. It then builds the GUI and the city and opens the HUD. Each screen is a child of GUI
 * with its view and state linked to each other. An optional prepare step makes its special
 * widgets, and Bind uses reflection to fill the rest and wire its On...Clicked handlers. On pause
 * or quit, Sync writes the placed buildings into the game state and syncs both storages.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CIGEnums;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using LanvoRix.ConfigModels;
using LanvoRix.Tracking;
using UnityEngine;

/// <summary>
/// The game's start, the object the engine's scene holds: it makes the game state, the managers,
/// the GUI with every screen as the scene and prefabs would hold them, and the city from the
/// game's data asset, then opens the HUD.
/// </summary>
public class CIGStart : SingletonMonobehaviour<CIGStart>
{
	// The handler that each achievement shortcut of the HUD calls.
	private static readonly Dictionary<AchievementType, string> AchievementHandlers = new Dictionary<AchievementType, string>
	{
		{ AchievementType.CitizenSmiles, "OnProgressHappinessClicked" },
		{ AchievementType.CitizenGifts, "OnProgressGiftsClicked" },
		{ AchievementType.ChristmasGifts, "OnProgressChristmasGiftsClicked" },
		{ AchievementType.Population, "OnProgressCitizensClicked" },
		{ AchievementType.Employees, "OnProgressEmployeesClicked" },
		{ AchievementType.MinutesPlayed, "OnProgressHoursPlayedClicked" },
		{ AchievementType.Buildings, "OnProgressBuildingsClicked" },
		{ AchievementType.Expansions, "OnProgressExpansionsClicked" },
		{ AchievementType.Upgrades, "OnProgressUpgradesClicked" },
		{ AchievementType.WatchVideoAds, "OnProgressVideosClicked" },
		{ AchievementType.Speedups, "OnProgressSpeedupsClicked" },
		{ AchievementType.Remove_Rocks, "OnProgressRemoveRocksClicked" },
		{ AchievementType.InviteFriends, "OnProgressInviteFriendsClicked" }
	};

	// The languages the language popup offers; those the localization table lacks stay hidden.
	private static readonly string[] Languages = { "en", "nl", "de" };

	/// <summary>
	/// Root of every building and expansion plot; set by BuildCity and used as the root for taps
	/// and drags.
	/// </summary>
	public Transform City;

	/// <summary>
	/// Root of every screen; each screen is a direct child named after the screen.
	/// </summary>
	public GameObject GUI;

	public Messenger Messenger;

	public IRatingRequestManager RatingRequestManager;

	private GameObject prefabs;

	private UIAtlas atlas;

	/// <summary>
	/// CIGGameState must exist before the level subscription and before BuildCity reads the saved
	/// city. The GUI must exist before the HUD opens.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// Runs first, so the language it restores is in place before the GUI and city below are
		// built.
		LanguagePopupState.RestoreLanguage();
		GameObject game = new GameObject("Game");
		game.AddComponent<CIGGameState>();
		game.AddComponent<CIGSaleManager>();
		this.Messenger = new Messenger();
		// Each rating screen event is tracked as "Rating screen" with that screen's name.
		this.Messenger.Subscribe<RatingRequestManager.RatingScreenEvent>(e => Singleton<Trackers>.Instance.Track(new TrackingEvent("Rating screen", e.ScreenName)));
		this.RatingRequestManager = new CIGRatingRequestManager(this, new NativeBindings(), this.Messenger, CIGSettings.Instance.AppId, CIGSettings.Instance.BuildVersion);
		// A new level is an interesting moment to ask for a rating.
		CIGGameState.Instance.ValueChangedEvent += (key, oldValue, newValue) =>
		{
			// Earn may raise Level several times in one call, and each step sends its own notice.
			if(key == "Level")
			{
				this.RatingRequestManager.NotifyInterestingEvent();
			}
		};
		this.BuildGUI();
		this.BuildCity();
		GUIState.Get<HUDState>().Open();
	}

	private void OnApplicationPause(bool paused)
	{
		// Only the change to paused syncs; resuming does nothing.
		if(paused)
		{
			Sync();
		}
	}

	private void OnApplicationQuit()
	{
		// A building still being placed ends as cancel would, so a bought one is refunded.
		HUDConfirmState placement = GUIState.Get<HUDConfirmState>();
		if(placement.Placing)
		{
			placement.CancelClicked();
		}
		Sync();
	}

	private static void Sync()
	{
		// Only buildings with confirmed placement are saved; one still being placed is left out.
		List<object> city = new List<object>();
		foreach(CIGBuilding building in CIGBuilding.InCity())
		{
			if(building.Activated)
			{
				city.Add(building.Save());
			}
		}
		CIGGameState.Instance.City = city;
		Storage.Get(StorageLifecycle.Player).Sync();
		Storage.Get(StorageLifecycle.Forever).Sync();
	}

	private void BuildCity()
	{
		GameConfig config = GameConfig.Instance;
		this.City = new GameObject("City").transform;
		// Null only before the first Sync. An empty saved list, for example after every building
		// is demolished, gives an empty city rather than the starting one.
		List<object> saved = CIGGameState.Instance.City;
		// Only a new game starts with the data asset's city.
		if(saved == null)
		{
			foreach(CityBuilding entry in config.City)
			{
				// Starting buildings count as placed right away, so the next Sync saves them.
				CIGBuilding.Create(config.GetBuilding(entry.Building), this.City, new Vector3(entry.X, entry.Y, 0f)).Activated = true;
			}
		}
		else
		{
			foreach(object building in saved)
			{
				CIGBuilding.Load((Dictionary<string, object>)building, this.City);
			}
		}
		// Bought expansions are part of the city; the rest stay plots to tap.
		for(int i = 0; i < config.ExpansionPrices.Length; i++)
		{
			// The names expansion1, expansion2 and so on are what BuyExpansionPopupState marks as
			// bought through the plot's object name.
			string name = "expansion" + (i + 1);
			if(CIGGameState.Instance.IsExpansionBought(name))
			{
				continue;
			}
			GameObject plot = Child(this.City.gameObject, name);
			// Positions follow the index even when earlier plots are bought: expansion1 sits at x
			// -200 and expansion2 at x -400.
			plot.transform.position = new Vector3(-200f - 200f * i, 0f, 0f);
			plot.AddComponent<CIGExpansion>();
		}
	}

	private void BuildGUI()
	{
		this.GUI = new GameObject("GUI");
		this.prefabs = new GameObject("Prefabs");
		// Inactive, so the prefab templates under it never show or run on screen.
		this.prefabs.SetActive(false);
		this.atlas = new UIAtlas();
		this.atlas.spriteList.Add(new UISpriteData { name = "rate_icon", width = 440, height = 220 });
		this.atlas.spriteList.Add(new UISpriteData { name = "gold", width = 64, height = 64 });
		this.atlas.spriteList.Add(new UISpriteData { name = "cash", width = 64, height = 64 });

		HUDView hud = this.Screen<HUDView, HUDState>("HUD", this.PrepareHUD);
		// Find depends on the Screen call above having already made the ShopButton child.
		hud.TutorialButtons = new UIWidget[] { hud.transform.Find("ShopButton").gameObject.AddComponent<UISprite>() };
		hud.HappynessSprite.atlas = this.atlas;
		this.Screen<HUDConfirmView, HUDConfirmState>("HUDConfirm", null);
		this.Screen<BuildingPopupView, BuildingPopupState>("BuildingPopup", v => v.Scalers = new UIEncapsulate[] { this.Scaler(v.gameObject) });
		this.Screen<BuyBuildingPopupView, BuyBuildingPopupState>("BuyBuildingPopup", v => v.Scalers = new UIEncapsulate[] { this.Scaler(v.gameObject) });
		this.Screen<BuyExpansionPopupView, BuyExpansionPopupState>("BuyExpansionPopup", null);
		this.Screen<CurrencyExchangeOfficePopupView, CurrencyExchangeOfficePopupState>("CurrencyExchangeOfficePopup", v => v.ExchangeCurrencyButtonPrefab = this.ExchangeButtonPrefab());
		GenericPopupView generic = this.Screen<GenericPopupView, GenericPopupState>("GenericPopup", null);
		// The green and red buttons were made by Bind inside Screen, so their labels can only be
		// added afterwards.
		Add<UILabel>(generic.greenButton.gameObject, "Label");
		Add<UILabel>(generic.redButton.gameObject, "Label");
		generic.nguiSprite.atlas = this.atlas;
		this.Screen<LanguagePopupView, LanguagePopupState>("LanguagePopup", this.PrepareLanguages);
		LevelUpPopupView levelUp = this.Screen<LevelUpPopupView, LevelUpPopupState>("LevelUpPopup", v =>
		{
			// These are made in prepare, before Bind, so the fields are already set and Bind does
			// not replace them with flat children.
			v.BuildingIcon1 = Add<UI2DSprite>(Child(v.gameObject, "Building1"), "Icon");
			v.BuildingLabel1 = Add<UILabel>(v.BuildingIcon1.transform.parent.gameObject, "Label");
			v.BuildingIcon2 = Add<UI2DSprite>(Child(v.gameObject, "Building2"), "Icon");
			v.BuildingLabel2 = Add<UILabel>(v.BuildingIcon2.transform.parent.gameObject, "Label");
		});
		levelUp.CurrencyIcon.atlas = this.atlas;
		levelUp.AvailableLabel.gameObject.AddComponent<UILocalize>().key = "level_up_available";
		this.BuildMoreCashGoldPopup();
	}

	/// <summary>
	/// A screen under the GUI: its view and state, its widgets, and its buttons wired to the view.
	/// </summary>
	private V Screen<V, S>(string name, Action<V> prepare) where V : GUIView where S : GUIState
	{
		// Order matters here. prepare runs before Bind so its fields are kept, and Init runs once
		// every field is filled. The screen then starts inactive until it is opened.
		GameObject go = Child(this.GUI, name);
		V view = go.AddComponent<V>();
		S state = go.AddComponent<S>();
		view.State = state;
		state.View = view;
		if(prepare != null)
		{
			prepare(view);
		}
		Bind(view);
		view.Init();
		go.SetActive(false);
		return view;
	}

	private void PrepareHUD(HUDView hud)
	{
		hud.timewarpButton = Child(hud.gameObject, "SpeedUpTimeButton");
		hud.Grid = Add<UIGridPivot>(hud.gameObject, "Grid");
		List<AchievementButton> buttons = new List<AchievementButton>();
		foreach(KeyValuePair<AchievementType, string> handler in AchievementHandlers)
		{
			// Each button is named after its achievement under Grid. Its handler is found by name
			// on the HUD, since Bind skips handlers that start with OnProgress.
			AchievementButton button = Add<AchievementButton>(hud.Grid.gameObject, handler.Key.ToString());
			button.Achievement = handler.Key;
			button.LocalGO = button.gameObject;
			UISprite mark = Add<UISprite>(button.gameObject, "Mark");
			mark.spriteName = "mark";
			button.Mark = mark.gameObject;
			button.Mark.SetActive(false);
			Wire(button.gameObject, hud, hud.GetType().GetMethod(handler.Value));
			buttons.Add(button);
		}
		hud.AchievementButtons = buttons.ToArray();
	}

	private void PrepareLanguages(LanguagePopupView view)
	{
		UIGridPivot grid = Add<UIGridPivot>(view.gameObject, "Grid");
		foreach(string code in Languages)
		{
			GameObject item = Child(grid.gameObject, code);
			item.AddComponent<LanguageItem>().language = code;
			// The foreach variable is fresh in each pass, so each click sends its own item.
			EventDelegate.Add(item.AddComponent<UIButton>().onClick, () => view.OnLanguageSelected(item));
			Add<UILabel>(item, "Label").text = Language.Get(code).Name;
		}
	}

	private GameObject ExchangeButtonPrefab()
	{
		GameObject prefab = Child(this.prefabs, "ExchangeButton");
		ExchangeButton exchange = prefab.AddComponent<ExchangeButton>();
		exchange.Panel = prefab.AddComponent<UIPanel>();
		exchange.Button = prefab.AddComponent<UIButton>();
		// The click reaches OnExchangeClicked on this template's ExchangeButton, looked up by
		// method name.
		exchange.Button.onClick.Add(new EventDelegate(exchange, "OnExchangeClicked"));
		exchange.TakesLabel = Add<UILabel>(prefab, "TakesLabel");
		exchange.GivesLabel = Add<UILabel>(prefab, "GivesLabel");
		return prefab;
	}

	private void BuildMoreCashGoldPopup()
	{
		GameObject go = Child(this.GUI, "MoreCashGoldPopup");
		MoreCashGoldPopupView view = go.AddComponent<MoreCashGoldPopupView>();
		view.State = go.AddComponent<MoreCashGoldPopupState>();
		GameObject prefab = Child(this.prefabs, "PaymentButton");
		BuyMoreCurrencyButton payment = prefab.AddComponent<BuyMoreCurrencyButton>();
		payment.AmountLabel = Add<UILabel>(prefab, "AmountLabel");
		payment.PriceLabel = Add<UILabel>(prefab, "PriceLabel");
		EventDelegate.Add(prefab.AddComponent<UIButton>().onClick, view.OnBuyClicked);
		view.PaymentButtonPrefab = prefab;
		view.Background = Add<UISprite>(go, "Background").gameObject.AddComponent<UIEnvelopContent>();
		// OnBuyClicked is wired on the payment template instead, so Bind must not give it a button
		// of its own.
		Bind(view, "OnBuyClicked");
		go.SetActive(false);
	}

	private UIEncapsulate Scaler(GameObject view)
	{
		return Add<UISprite>(view, "Background").gameObject.AddComponent<UIEncapsulate>();
	}

	/// <summary>
	/// Gives each public widget field left empty a child named after it, and each public
	/// On...Clicked handler a button: the field's of that name, or a new child.
	/// </summary>
	private static void Bind(MonoBehaviour view, params string[] skip)
	{
		foreach(FieldInfo field in view.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Fields already set, by prepare or an earlier step, are left as they are. Types other
			// than GameObject and Component are never filled.
			if(field.GetValue(view) != null)
			{
				continue;
			}
			if(field.FieldType == typeof(GameObject))
			{
				field.SetValue(view, Child(view.gameObject, field.Name));
			}
			else if(typeof(Component).IsAssignableFrom(field.FieldType))
			{
				field.SetValue(view, Child(view.gameObject, field.Name).AddComponent(field.FieldType));
			}
		}
		foreach(MethodInfo method in view.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
		{
			string name = method.Name;
			// "Clicked" is seven letters and "On" is two, so nine are cut. Example:
			// "OnCloseClicked" has 14 letters, giving Substring(2, 5) = "Close".
			if(name.StartsWith("On") && name.EndsWith("Clicked") && !name.StartsWith("OnProgress") && method.GetParameters().Length == 0 && Array.IndexOf(skip, name) < 0)
			{
				Wire(ButtonObject(view, name.Substring(2, name.Length - 9)), view, method);
			}
		}
	}

	private static GameObject ButtonObject(MonoBehaviour view, string part)
	{
		// The first public field found whose name starts with the part, ignoring case, and that
		// holds a UIButton or GameObject is used. Otherwise an existing child such as
		// "CloseButton" is reused, or a new one is made.
		foreach(FieldInfo field in view.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object value = field.GetValue(view);
			if(field.Name.StartsWith(part, StringComparison.OrdinalIgnoreCase) && (value is UIButton || value is GameObject))
			{
				return value is UIButton ? ((UIButton)value).gameObject : (GameObject)value;
			}
		}
		Transform existing = view.transform.Find(part + "Button");
		return existing != null ? existing.gameObject : Child(view.gameObject, part + "Button");
	}

	private static void Wire(GameObject go, MonoBehaviour view, MethodInfo handler)
	{
		// An existing UIButton is reused, so one object can collect several handlers.
		UIButton button = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
		button.onClick.Add(new EventDelegate((EventDelegate.Callback)Delegate.CreateDelegate(typeof(EventDelegate.Callback), view, handler)));
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	private static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}
}
