using System;
using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

public static class CIGUtilities
{
	/// <summary>
	/// The sprite's size fitted into the box, keeping its aspect.
	/// </summary>
	public static Rect ScaleSprite(Rect box, Sprite sprite)
	{
		float scale = Mathf.Min(box.width / sprite.rect.width, box.height / sprite.rect.height);
		return new Rect(box.x, box.y, sprite.rect.width * scale, sprite.rect.height * scale);
	}

	/// <summary>
	/// The rect shrunk into the bounds, keeping its aspect; one that fits stays as it is.
	/// </summary>
	public static Rect KeepRectInsideBoundsWhileKeepingAspectRatio(Rect bounds, Rect rect)
	{
		float scale = Mathf.Min(1f, Mathf.Min(bounds.width / rect.width, bounds.height / rect.height));
		return new Rect(rect.x, rect.y, rect.width * scale, rect.height * scale);
	}

	public static string TimeLeft(double seconds)
	{
		return TimeSpan.FromSeconds(Math.Ceiling(seconds)).ToString(@"hh\:mm\:ss");
	}

	/// <summary>
	/// Amounts in the current language, such as "500 cash, 2 gold".
	/// </summary>
	public static string PriceText(Currencies price)
	{
		List<string> parts = new List<string>();
		foreach(KeyValuePair<string, decimal> amount in price)
		{
			parts.Add(string.Format(Localization.Get("amount_" + amount.Key), Formatter.Instance.GameCurrency(amount.Value)));
		}
		return string.Join(", ", parts);
	}
}
