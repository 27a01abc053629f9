// Stand-in for the UI toolkit's layout helpers: grids, centered containers and the helpers that
// size a widget around its content. They place and size widgets; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 100f;

	public float cellHeight = 0f;

	public bool repositionNow;

	/// <summary>
	/// Places the active children one cell apart, in name order.
	/// </summary>
	public void Reposition()
	{
		this.repositionNow = false;
		List<Transform> children = new List<Transform>();
		for(int i = 0; i < this.transform.childCount; i++)
		{
			if(this.transform.GetChild(i).gameObject.activeSelf)
			{
				children.Add(this.transform.GetChild(i));
			}
		}
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for(int i = 0; i < children.Count; i++)
		{
			children[i].position = this.transform.position + new Vector3(i * this.cellWidth, -i * this.cellHeight, 0f);
		}
	}

	private void Update()
	{
		if(this.repositionNow)
		{
			this.Reposition();
		}
	}
}

public class UIGridPivot : UIGrid
{
}

/// <summary>
/// Stacks its active child widgets from top to bottom, centered on itself.
/// </summary>
public class UICenteredContainer : MonoBehaviour
{
	public void Reposition()
	{
		List<UIWidget> widgets = Layout.ChildWidgets(this.transform);
		float total = 0f;
		foreach(UIWidget widget in widgets)
		{
			total += widget.height;
		}
		float top = this.transform.position.y + total / 2f;
		foreach(UIWidget widget in widgets)
		{
			widget.transform.position = new Vector3(this.transform.position.x, top - widget.height / 2f, 0f);
			top -= widget.height;
		}
	}
}

/// <summary>
/// Sizes its widget around the active widgets below it.
/// </summary>
public class UIEncapsulate : MonoBehaviour
{
	public int padding = 10;

	public void Reposition()
	{
		Layout.Envelop(this.GetComponent<UIWidget>(), this.transform, this.padding);
	}
}

public class UIEnvelopContent : MonoBehaviour
{
	public int padding = 10;

	public void Execute()
	{
		Layout.Envelop(this.GetComponent<UIWidget>(), this.transform, this.padding);
	}
}

internal static class Layout
{
	internal static List<UIWidget> ChildWidgets(Transform parent)
	{
		List<UIWidget> widgets = new List<UIWidget>();
		for(int i = 0; i < parent.childCount; i++)
		{
			UIWidget widget = parent.GetChild(i).GetComponent<UIWidget>();
			if(widget != null && widget.gameObject.activeSelf)
			{
				widgets.Add(widget);
			}
		}
		return widgets;
	}

	internal static void Envelop(UIWidget target, Transform parent, int padding)
	{
		if(target == null)
		{
			return;
		}
		float left = float.MaxValue, right = float.MinValue, bottom = float.MaxValue, top = float.MinValue;
		foreach(UIWidget widget in parent.GetComponentsInChildren<UIWidget>())
		{
			if(widget == target)
			{
				continue;
			}
			Vector3 p = widget.transform.position;
			left = Mathf.Min(left, p.x - widget.width / 2f);
			right = Mathf.Max(right, p.x + widget.width / 2f);
			bottom = Mathf.Min(bottom, p.y - widget.height / 2f);
			top = Mathf.Max(top, p.y + widget.height / 2f);
		}
		if(left <= right)
		{
			target.width = Mathf.CeilToInt(right - left) + 2 * padding;
			target.height = Mathf.CeilToInt(top - bottom) + 2 * padding;
		}
	}
}
