// Stand-in for the UI toolkit's widgets: labels, sprites, buttons, bars and panels, with no
// drawing. The host clicks a button by sending it OnClick, as the toolkit's touch handling does.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	public int width = 100;

	public int height = 100;

	public Pivot pivot = Pivot.Center;

	public GameObject cachedGameObject
	{
		get { return this.gameObject; }
	}

	public Transform cachedTransform
	{
		get { return this.transform; }
	}

	public virtual void MakePixelPerfect()
	{
	}
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
}

public class UIProgressBar : UIWidget
{
	public float value;
}

public class UISpriteData
{
	public string name;

	public int width;

	public int height;
}

/// <summary>
/// Sprite names with their sizes; no pixels.
/// </summary>
public class UIAtlas : Object
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		return this.spriteList.Find(s => s.name == name);
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;

	public string spriteName = string.Empty;

	public UISpriteData GetAtlasSprite()
	{
		return this.atlas == null ? null : this.atlas.GetSprite(this.spriteName);
	}

	/// <summary>
	/// Takes the sprite's size in the atlas.
	/// </summary>
	public override void MakePixelPerfect()
	{
		UISpriteData data = this.GetAtlasSprite();
		if(data != null)
		{
			this.width = data.width;
			this.height = data.height;
		}
	}
}

public class UIPanel : MonoBehaviour
{
	public int depth;
}

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose onClick runs now.</summary>
	public static UIButton current;

	public string normalSprite = string.Empty;

	public bool isEnabled = true;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	private void OnClick()
	{
		if(this.isEnabled)
		{
			UIButton previous = current;
			current = this;
			EventDelegate.Execute(this.onClick);
			current = previous;
		}
	}

	internal override void Remap(Dictionary<Object, Object> map)
	{
		base.Remap(map);
		List<EventDelegate> copies = new List<EventDelegate>();
		foreach(EventDelegate del in this.onClick)
		{
			copies.Add(del.Remapped(map));
		}
		this.onClick = copies;
	}
}

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback callback;

	private readonly MonoBehaviour target;

	private readonly string methodName;

	public EventDelegate(Callback call)
	{
		this.callback = call;
	}

	/// <summary>
	/// Calls the target's method by name, so a copied prefab calls its own copy.
	/// </summary>
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		list.Add(new EventDelegate(callback));
	}

	public void Execute()
	{
		if(this.callback != null)
		{
			this.callback();
		}
		else if(this.target != null)
		{
			this.target.GetType().GetMethod(this.methodName).Invoke(this.target, null);
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach(EventDelegate del in list.ToArray())
		{
			del.Execute();
		}
	}

	internal EventDelegate Remapped(Dictionary<Object, Object> map)
	{
		Object copy;
		if(this.target != null && map.TryGetValue(this.target, out copy))
		{
			return new EventDelegate((MonoBehaviour)copy, this.methodName);
		}
		return this;
	}
}

public static class NGUITools
{
	/// <summary>
	/// A copy of the prefab under the parent.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return Object.Instantiate(prefab, parent.transform);
	}
}
