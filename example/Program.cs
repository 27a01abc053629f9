/*
 * Runs the game in a console. It picks a data folder, gives the host the account server's handler
 * and creates the start object, then runs one frame and prints the screen. After that it reads
 * commands from standard input one line at a time, and each command is followed by one frame.
 * Touch commands find an object by its path under the city or the GUI and send it a message. Show
 * prints the same paths, so its output can be typed back as a tap or click target. Input ends on
 * quit or end of stream, and then the host quits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXBERO.Networking;
using LanvoRix;
using LanvoRix.Ads;
using LanvoRix.ConfigModels;
using UnityEngine;

/// <summary>
/// The engine's part: it makes the start's object, runs frames, passes the player's touches and
/// what reaches the game from outside, and prints what is on screen.
/// Usage: dotnet run --project example [-- --data FOLDER], commands on standard input.
/// </summary>
public static class Program
{
	private const float FrameSeconds = 0.02f;

	public static int Main(string[] args)
	{
		int data = Array.IndexOf(args, "--data");
		// Example: with args "--data save", the index is 0 and 0 + 1 < 2, so the full path of save
		// is used. A trailing "--data" with no value falls back to CityBuilder under
		// LocalApplicationData.
		EngineHost.Reset(data >= 0 && data + 1 < args.Length ? Path.GetFullPath(args[data + 1]) : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CityBuilder"));
		// AccountServer.Handle is given to the host under the name accounts.example, next to the
		// account command's flow.
		EngineHost.Serve("accounts.example", new AccountServer().Handle);
		// Adding the component runs CIGStart.Awake, which builds the state, GUI and city before
		// the first frame.
		new GameObject("Start").AddComponent<CIGStart>();
		EngineHost.Frame(FrameSeconds);
		Show();
		string line;
		while((line = Console.ReadLine()) != null)
		{
			// Empty entries are dropped, so "tap  House1" still gives two words.
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0)
			{
				continue;
			}
			if(words[0] == "quit")
			{
				break;
			}
			try
			{
				Run(words);
			}
			catch(Exception e) when(e is IndexOutOfRangeException || e is FormatException)
			{
				Console.WriteLine("? " + line);
			}
			EngineHost.Frame(FrameSeconds);
		}
		EngineHost.Quit();
		return 0;
	}

	private static void Run(string[] words)
	{
		switch(words[0])
		{
		case "show":
			Show();
			break;
		case "tap":
			// tap and drag look under the city and click looks under the GUI, so a path is
			// relative to that root.
			Touch(CIGStart.Instance.City, words[1], "OnClick", null);
			break;
		case "drag":
			Touch(CIGStart.Instance.City, words[1], "OnDrag", new Vector2(Number(words[2]), Number(words[3])));
			break;
		case "click":
			Touch(CIGStart.Instance.GUI.transform, words[1], "OnClick", null);
			break;
		case "wait":
			EngineHost.Run(Number(words[1]));
			break;
		case "open":
			Open(words);
			break;
		case "token":
			EdwinServerEventHandler.HandleEventToken(words[1]);
			break;
		case "video":
			Singleton<DefaultVideoManager>.Instance.MakeVideoAvailable();
			break;
		case "account":
			AccountCommand.Run(CIGStart.Instance, CIGSettings.Instance.GameId, CIGSettings.Instance.BuildVersion, words[1], words[2]);
			break;
		default:
			Console.WriteLine("Commands: show, tap NAME, drag NAME DX DY, click PATH, wait SECONDS, open buybuilding NAME, open language, token TOKEN, video, account NAME PASSWORD, quit");
			break;
		}
	}

	private static float Number(string text)
	{
		// Invariant culture makes "0.5" parse the same under any system locale.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// What the screens this source lacks would open: the shop's buy popup and the settings'
	/// language popup.
	/// </summary>
	private static void Open(string[] words)
	{
		// An unknown building name falls to the last branch, which prints "No such popup:
		// buybuilding NAME". A bare "open" ends in the IndexOutOfRangeException handled in Main.
		if(words[1] == "buybuilding" && GameConfig.Instance.GetBuilding(words[2]) != null)
		{
			GUIState.Get<BuyBuildingPopupState>().OpenPopup(GameConfig.Instance.GetBuilding(words[2]));
		}
		else if(words[1] == "language")
		{
			GUIState.Get<LanguagePopupState>().OpenPopup();
		}
		else
		{
			Console.WriteLine("No such popup: " + string.Join(" ", words, 1, words.Length - 1));
		}
	}

	/// <summary>
	/// A touch on what is on screen at this path.
	/// </summary>
	private static void Touch(Transform root, string path, string message, object value)
	{
		Transform target = root.Find(path);
		// An object that is inactive, or under an inactive parent, counts as not on screen.
		if(target == null || !target.gameObject.activeInHierarchy)
		{
			Console.WriteLine("Nothing on screen at " + path);
			return;
		}
		target.gameObject.SendMessage(message, value);
	}

	private static void Show()
	{
		Console.WriteLine("--- screen ---");
		Print(CIGStart.Instance.GUI.transform, string.Empty);
		Console.WriteLine("--- city ---");
		Print(CIGStart.Instance.City, string.Empty);
		Console.WriteLine("---");
	}

	private static void Print(Transform parent, string path)
	{
		// Inactive objects are skipped together with their whole subtree, because the continue
		// comes before the recursive call.
		for(int i = 0; i < parent.childCount; i++)
		{
			GameObject go = parent.GetChild(i).gameObject;
			if(!go.activeSelf)
			{
				continue;
			}
			List<string> parts = new List<string>();
			UILabel label = go.GetComponent<UILabel>();
			if(label != null && label.text.Length > 0)
			{
				parts.Add("\"" + label.text.Replace("\n", " / ") + "\"");
			}
			UISprite sprite = go.GetComponent<UISprite>();
			if(sprite != null && sprite.spriteName.Length > 0)
			{
				parts.Add("sprite " + sprite.spriteName);
			}
			UI2DSprite image = go.GetComponent<UI2DSprite>();
			if(image != null && image.sprite2D != null)
			{
				parts.Add(string.Format("image {0}x{1}", image.width, image.height));
			}
			UIProgressBar bar = go.GetComponent<UIProgressBar>();
			if(bar != null)
			{
				parts.Add("bar " + bar.value.ToString("0.00", CultureInfo.InvariantCulture));
			}
			UIButton button = go.GetComponent<UIButton>();
			if(button != null)
			{
				parts.Add("[button" + (button.normalSprite.Length > 0 ? " " + button.normalSprite : string.Empty) + (button.isEnabled ? "]" : " disabled]"));
			}
			UIWidget widget = go.GetComponent<UIWidget>();
			// Only a plain UIWidget counts as a marker; subclasses such as UILabel and UISprite
			// are listed above.
			if(widget != null && widget.GetType() == typeof(UIWidget))
			{
				parts.Add("marker at " + go.transform.position);
			}
			CIGBuilding building = go.GetComponent<CIGBuilding>();
			if(building != null)
			{
				// A negative x scale is what CIGBuilding.Flip sets, and "unplaced" means placement
				// is not yet confirmed.
				parts.Add("building at " + go.transform.position + (go.transform.localScale.x < 0f ? " flipped" : string.Empty) + (building.Activated ? string.Empty : " unplaced") + (building.IsUpgrading ? " upgrading" : string.Empty));
			}
			if(go.GetComponent<CIGExpansion>() != null)
			{
				parts.Add("locked land");
			}
			if(parts.Count > 0)
			{
				Console.WriteLine(path + go.name + ": " + string.Join(" ", parts));
			}
			Print(go.transform, path + go.name + "/");
		}
	}
}
